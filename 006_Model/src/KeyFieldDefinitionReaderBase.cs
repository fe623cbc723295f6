/*
 * Turns one data record into a key field definition object through column bindings and a scope
 * that a subclass sets; with no scope, the object's fields are left unread.
 */
using System.Collections.Generic;
using System.Data;

using Valraria.Model;
using Valraria.Model.Security;

internal class KeyFieldDefinitionReaderBase : AccessBase
{
    protected KeyFieldDefinitionSchema Schema;
    protected IScope Scope;
    protected List<SecureRecordBase.ColumnBinding> Fields;

    public KeyFieldDefinitionReaderBase(IAccessContext ctx)
        : base(ctx)
    {
        // Default schema from the context; a searcher's Read later swaps in the schema it was
        // given.
        Schema = ModelHelpers.GetSchema<KeyFieldDefinitionSchema>(ctx);
    }

    public KeyFieldDefinitionObject ReadKeyFieldDefinition(IDataRecord recordReader, int index = 0)
    {
         KeyFieldDefinitionObject obj = Schema.CreateObject<KeyFieldDefinitionObject>();

        if (this.Scope != null)
        {
            // Each binding reads its column by position from the record into the object's field
            // with the same ID.
            foreach (SecureRecordBase.ColumnBinding f in Fields)
                f.ReadInto(delegate(int pos)
                {
                    return recordReader[pos];
                }, obj[f.ID]);
        }

        return obj;
    }

    public void SetSecurity(ISecContext ctx)
    {
    }
}
