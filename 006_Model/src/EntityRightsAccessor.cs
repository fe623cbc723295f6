/*
 * Reads the full-access and read-access member lists stored for a key and returns them as new
 * string lists. The lookups go through a rights object that is created on first use from the
 * access context's login string and then reused for every later read. Disposal releases that
 * object before the base class is disposed. The constructor hands the new instance to an optional
 * callback.
 */
using System.Collections.Generic;
using System.Linq;
using Valraria.Data;
using Valraria.Model;

internal class EntityRightsAccessor : FieldMapper, IRecordSource
{
    protected EntityRightsAccess RightsAccess;

    public EntityRightsAccessor(AccessContext c, System.Action<IRecordSource> d) : base(c)
    {
        // The callback gets the instance before the constructor returns; the rights object does
        // not exist yet at that point and is created on the first read.
        d?.Invoke(this);
    }

    /// <summary>
    /// Returns false only when the key has no entry. An entry whose two member collections are both
    /// null or empty still returns true, with both outputs left null.
    /// </summary>
    public bool Read(string key, out List<string> fa, out List<string> ra)
    {
        fa = null;
        ra = null;

        var o = Rights.Read(key);

        if (o == null)
            return false;

        if (o.FullAccessMembers != null && o.FullAccessMembers.Count > 0)
            fa = new List<string>(o.FullAccessMembers.Cast<string>());

        if (o.ReadAccessMembers != null && o.ReadAccessMembers.Count > 0)
            ra = new List<string>(o.ReadAccessMembers.Cast<string>());

        return true;
    }

    /// <summary>
    /// Unlike Read, this returns false both for a missing entry and for empty read-access members,
    /// so a true result always comes with a non-empty list.
    /// </summary>
    public bool ReadLabels(string key, out List<string> fa)
    {
        fa = null;

        var o = Rights.Read(key);

        if (o == null)
            return false;

        if (o.ReadAccessMembers == null || o.ReadAccessMembers.Count <= 0)
            return false;

        fa = new List<string>(o.ReadAccessMembers.Cast<string>());

        return true;
    }

    /// <summary>
    /// Same contract as ReadLabels, but over the full-access members.
    /// </summary>
    public bool ReadSegments(string key, out List<string> fa)
    {
        fa = null;

        var o = Rights.Read(key);

        if (o == null)
            return false;

        if (o.FullAccessMembers == null || o.FullAccessMembers.Count <= 0)
            return false;

        fa = new List<string>(o.FullAccessMembers.Cast<string>());

        return true;
    }

    protected override void Dispose(bool disposing )
    {
        if (disposing)
        {
            if (RightsAccess != null)
            {
                RightsAccess.Dispose();
                // Clearing the field makes a later use of Rights create a new object instead of
                // handing out the disposed one.
                RightsAccess = null;
            }
        }

        base.Dispose(disposing);
    }

    protected EntityRightsAccess Rights => RightsAccess ?? (RightsAccess = accessContext.ValrariaData.CreateEntityRightsAccess(accessContext.LoginString));
}
