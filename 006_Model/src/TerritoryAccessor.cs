using System;
using System.Linq;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;

/// <summary>
/// Fully-functional implementation of ITerritoryAccess.
/// NOTE: This object is READ-ONLY at this time.
/// </summary>
partial class TerritoryAccessor : TerritoryAccessBase2, ITerritoryAccess
{
    public TerritoryAccessor(
        AccessContext c, Action<TerritoryAccessor> d)
        : base(c)
    {
        if (d != null) d(this);
    }


    #region ITerritoryAccess Members


    /// <summary>
    /// Reads a territory from Valraria by key.
    /// </summary>
    /// <param name="sch">Territory schema.</param>
    /// <param name="scope">Scope of fields to read.</param>
    /// <param name="key">Territory key to read using.</param>
    public ITerritoryObject Read
        (TerritorySchema sch, IScope scope, TerritoryKey key)
    {
        TerritoryList tlist = null;
        // A key without a value skips the data layer and returns a fresh empty object.
        var valid = key.HasValue;

        if(valid)
        {
            try
            {
                tlist = DataAccessor.ReadList(
                    MxSearchString.MakeKEY(key.Value));
            }
            catch (Exception x)
            {
                throw new DataLayerException(
                    ErrorCode.ReadFailValrariaDataLayer, sch, x);
            }
            if (tlist != null)
            {
                // Both a null list and an empty list return null, unlike the task read, which
                // returns an error code.
                if (tlist.Count == 0) return null;
            }
            else return null;
        }

        // Only the first match is loaded; tlist is non-empty here whenever valid is true.
        return valid
            ? LoadTerritoryObject(tlist[0], sch, scope)
            : sch.CreateObject<ITerritoryObject>();
    }


    // This accessor is read-only: the writes are refused.
    public bool Create(ITerritoryObject o, IScope scope)
    {
        throw new MxNotSupportedException(nameof(Create), GetType().Name);
    }

    public bool Update(ITerritoryObject o, IScope scope)
    {
        throw new MxNotSupportedException(nameof(Update), GetType().Name);
    }

    public void Delete(ITerritoryObject o)
    {
        throw new MxNotSupportedException(nameof(Delete), GetType().Name);
    }


    #endregion
    #region Disposable Members


    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }


    #endregion
}
