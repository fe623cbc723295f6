/*
 * Turns data records into note and user objects, using a schema taken from the access context at
 * construction. With no scope set, only the key is read from column 0: as an integer for notes and
 * as a string for users. With a scope set, each column binding in Fields copies its column into
 * the matching member of the object. Derived code sets Fields and Scope, as UserSearcher does in
 * its Read, and Fields must be filled before a scoped read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valraria.Model;
using Valraria.Model.Security;

internal class NoteLoader : AccessBase
{
    protected NoteSecHandler? SecurityHandler;

    protected NoteSchema Schema;
    protected IScope Scope;
    protected List<SecureRecordBase.ColumnBinding> Fields;

    public NoteLoader(IAccessContext c) : base(c)
    {
        this.Schema = ModelHelpers.GetSchema<NoteSchema>(c);
    }
    /// <summary>
    /// Example: with Scope null, a record whose column 0 holds 42 yields a note keyed 42, and its
    /// other members keep the values CreateObject gave them.
    /// </summary>
    public NoteObject ReadNote(IDataRecord dataItems, int offset = 0)
    {
        var note = Schema.CreateObject<NoteObject>();
        if (this.Scope != null)
        {
            ApplyFields(i => dataItems[i], this.Scope, note);
        }
        else
        {
            note.Key.Assign(SecureRecordBase.DataColumn.ToInt32Value(dataItems[0], null));
        }

        return note;
    }

    public void ApplyFields(Func<int, object> reader, IScope scope, NoteObject note)
    {
        // copy to note object
        foreach (var mi in Fields)
        {
            // Each binding pulls its column through the reader and writes into the note member
            // found by the binding's ID.
            mi.ReadInto(reader, note[mi.ID]);
        }
    }

    /// <summary>
    /// Set security handler to the object
    /// </summary>
    /// <param name="ctx"></param>
    public void SetSecurity(ISecContext ctx)
    {
        this.SecurityHandler = new NoteSecHandler(ctx);
    }
}

internal class UserLoader : AccessBase
{
    protected UserSchema Schema;
    protected IScope Scope;
    protected List<SecureRecordBase.ColumnBinding> Fields;

    public UserLoader(IAccessContext c) : base(c)
    {
        this.Schema = ModelHelpers.GetSchema<UserSchema>(c);
    }

    public UserObject ReadUser(IDataRecord dataItems, int offset = 0)
    {
        var user = Schema.CreateObject<UserObject>();

        if (this.Scope != null)
            ApplyFields(i => dataItems[i], this.Scope, user);
        else if (!AssignKey(i => dataItems[i], user.Key))
        {
            return null;
        }

        return user;
    }

    public bool AssignKey(Func<int, object> reader, UserKey key)
    {
        var value = SecureRecordBase.DataColumn.ToStringValue(reader(0), null);
        key.Assign(value);
        return true;
    }

    public void ApplyFields(Func<int, object> reader, IScope scope, UserObject user)
    {
        // copy to user object
        foreach (var mi in Fields)
        {
            mi.ReadInto(reader, user[mi.ID]);
        }
    }
}
