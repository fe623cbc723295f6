/*
 * Builds sales team objects from data records: when a scope is set it reads each bound column into
 * the object through FillColumns, and otherwise it takes only the key from the first column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valraria.Model;
using Valraria.Model.Security;

internal class SalesTeamReader : AccessBase
{
    protected SalesTeamSchema SalesTeamSchema;
    protected IScope Scope;
    protected List<SecureRecordBase.ColumnBinding> Columns;

    #region Con/Destructors
    public SalesTeamReader(IAccessContext context) : 
        base(context)
    {
        SalesTeamSchema = ModelHelpers.GetSchema<SalesTeamSchema>(context);
    }
    #endregion

    #region IResultConvertor
    /// <summary>
    /// The offset parameter is not read; values are always fetched by absolute column index.
    /// </summary>
    public SalesTeamObject ReadRecord(IDataRecord rec, int offset = 0)
    {
        var obj = SalesTeamSchema.CreateObject<SalesTeamObject>();

        if (Scope != null)
        {
            FillColumns(
                (int i) => rec[i],
                Scope,
                obj);
        }
        else
        {
            obj.Key.Assign(SecureRecordBase.DataColumn.ToInt32Value(rec[0], null));
        }

        return obj;
    }

    public void FillColumns(Func<int, object> getValue, IScope scope, SalesTeamObject obj)
    {
        // Each binding pulls its own value through getValue and writes it into the object's field
        // whose ID matches the binding.
        foreach (SecureRecordBase.ColumnBinding column in Columns)
        {
            column.ReadInto(getValue, obj[column.ID]);
        }
    }
    #endregion
    #region Set Security
    public void SetSecurity(ISecContext ctx)
    {
        
    }
    #endregion
}
