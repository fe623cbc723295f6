/*
 * Holds shared logic for reading and writing security-group records. Reading turns a row into a
 * group object, either through the column bindings when a scope is set or from column 0 as a
 * string key. Writing fills an object array positioned by a clause builder, using fixed system
 * columns and values copied from the object's properties.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Valraria.Model;
using Valraria.Model.Security;

internal class SecGroupReaderBase : AccessBase
{
    protected SecGroupSecHandler securityHandler;
    protected SecGroupSchema secGroupSchema;
    protected IScope scope;
    protected List<SecureRecordBase.ColumnBinding> securityBindings;
    public SecGroupReaderBase(IAccessContext context) : base(context)
    {

    }

    protected void ReadSystemValues(ISecGroupObject o, SqlTransaction tx, SqlClauseBuilder p, object[] oInfo)
    {
        var saveAsOnDate = ((DateTimeSchema)o.Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;

        // Each setter stores its value at the index that FindOrAddField returns for that field, so
        // oInfo must be long enough for every field the builder holds. The date comes from the
        // schema's date-time context at the time of the call.
        SecureRecordBase.DataColumn.SetStringColumn("", p.FindOrAddField(StringTableLoader.GetString(67935)), (i, v) => oInfo[i] = v);
        SecureRecordBase.DataColumn.SetDateTimeColumn(saveAsOnDate, p.FindOrAddField(StringTableLoader.GetString(33707)), (i, v) => oInfo[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(p.Context.CurrentUserId, p.FindOrAddField(StringTableLoader.GetString(33485)), (i, v) => oInfo[i] = v);
        SecureRecordBase.DataColumn.SetIntColumn(3, p.FindOrAddField(StringTableLoader.GetString(33808)), (i, v) => oInfo[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn("", p.FindOrAddField(StringTableLoader.GetString(17891)), (i, v) => oInfo[i] = v);
    }

    public void CopyPropertyValues(ISecGroupObject o, IScope scope, object[] oInfo)
    {
        foreach(var column in securityBindings)
        {
            // One binding ID is skipped, so its property is never written into oInfo.
            if (column.ID == StringTableLoader.GetString(29955))
                continue;

            column.WriteFrom((i, v) => oInfo[i] = v,
                o.Property<IValue>(column.ID));
        }
    }

    public ISecGroupObject CreateObjectFromRecord(IDataRecord source, int startIndex = 0)
    {
        var o = secGroupSchema.CreateObject<SecGroupObject>();
        AssignKeyFromRecord(o, source, startIndex);
        return o;
    }

    public void AssignKeyFromRecord(ISecGroupObject o, IDataRecord source, int startIndex = 0)
    {
        var key = source;
        // Without a scope, the row's first column becomes the key, converted to a string with null
        // as the fallback.
        if (scope == null)
        {
            o.Key.Assign(SecureRecordBase.DataColumn.ToStringValue(key[0], null));

            return;
        }

        ApplyBindings(i => key[i], scope, o);
    }

    public void ApplyBindings(Func<int, object> key, IScope scope, ISecGroupObject o)
    {
        foreach (var column in securityBindings)
            column.ReadInto(key, o[column.ID]);
    }

    public void SetSecurity(ISecContext ctx)
    {
        securityHandler = new SecGroupSecHandler(ctx);
    }
}
