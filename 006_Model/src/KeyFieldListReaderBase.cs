/*
 * Builds one key field list object from a data record, filling its fields through the column
 * bindings only after a subclass has set Scope and Fields.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class KeyFieldListReaderBase : AccessBase
{
    protected KeyFieldListSchema Schema;
    protected IScope Scope;
    protected List<SecureRecordBase.ColumnBinding> Fields;

    public KeyFieldListReaderBase(IAccessContext ctx)
        : base(ctx)
    {
        // Context schema by default; the searcher's Read replaces it with the schema passed in.
        this.Schema = ModelHelpers.GetSchema<KeyFieldListSchema>(ctx);
    }

    public KeyFieldListObject ReadKeyFieldList(IDataRecord recordReader, int index = 0)
    {
        KeyFieldListObject obj = Schema.CreateObject<KeyFieldListObject>();

        // The searcher assigns Fields before Scope, so once Scope is set the bindings are in
        // place.
        if (Scope != null)
        {
            foreach (SecureRecordBase.ColumnBinding f in Fields)
            {
                f.ReadInto(new Func<int, object>((pos) =>
                    {
                         return recordReader[pos];
                    }
                ), obj[f.ID]);
            }
        }

        return obj;
    }

    public void SetSecurity(ISecContext ctx)
    {
    }
}
