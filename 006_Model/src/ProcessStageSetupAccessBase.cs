/*
 * Serves as the shared base for setup access. It holds the setup schema loaded at construction, a
 * scope, and the SetupFields bindings that derived classes fill before use. ReadSetupObject and
 * WriteSetupValues move values between records, ordinal-indexed arrays and setup objects.
 * WriteSetupAudit fills the numbering and user columns before an insert, getting the next number
 * with a query inside the caller's transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

using Valraria.Model;

internal class ProcessStageSetupAccessBase : AccessBase
{

protected ProcessStageSetupSchema SetupSchema;

protected IScope SetupScope;

protected List<SecureRecordBase.ColumnBinding> SetupFields;



public ProcessStageSetupAccessBase(IAccessContext c) : base(c)
{
this.SetupSchema=ModelHelpers.GetSchema<ProcessStageSetupSchema>(c);
}

public ProcessStageSetupObject ReadSetupObject(IDataRecord r, int offset = 0)
{
// Create new instance of the object based on our schema
ProcessStageSetupObject o = this.SetupSchema.CreateObject<ProcessStageSetupObject>();

// Map values from raw database record to properties of our new object
if(this.SetupScope!=null)
{
// Here ordinals index the record directly, with no offset. When SetupScope is null no values are
// copied.
foreach(SecureRecordBase.ColumnBinding p in this.SetupFields) p.ReadInto((ordinal)=>{return r[ordinal];}, o[p.ID]);
}

return o;
}

public void WriteSetupValues(IProcessStageSetupObject o, IScope scope, object[] values)
{
// Every binding writes to its own ordinal, so values must be sized past the highest ordinal in
// SetupFields.
foreach(SecureRecordBase.ColumnBinding p in this.SetupFields) p.WriteFrom((ordinal,value)=>{values[ordinal]=value;}, o.Property<IValue>(p.ID));
}

protected void WriteSetupAudit(SqlTransaction tx, SqlClauseBuilder c, object[] values, IProcessStageSetupObject o)
{
// assign defaults where appropriate
SecureRecordBase.DataColumn.SetIntColumn((this.NextSetupNumber(tx, o.ParentKey.Id, c)), (c.FindOrAddField(StringTableLoader.GetString(82633))), (ordinal, value) => { values[ordinal] = value; });
// The same current user id goes into both user columns.
SecureRecordBase.DataColumn.SetStringColumn((Context.CurrentUserId), (c.FindOrAddField(StringTableLoader.GetString(33485))), (ordinal, value) => { values[ordinal] = value; });
SecureRecordBase.DataColumn.SetStringColumn((Context.CurrentUserId), (c.FindOrAddField(StringTableLoader.GetString(72709))), (ordinal, value) => { values[ordinal] = value; });
// This column always starts at 0 for a new setup.
SecureRecordBase.DataColumn.SetIntColumn(0, (c.FindOrAddField(StringTableLoader.GetString(135167))), (ordinal, value) => { values[ordinal] = value; });
}

protected int NextSetupNumber(SqlTransaction tx, string p, SqlClauseBuilder a)
{
using(SqlCommand cmd = new SqlCommand("", this.Connection, tx))
{
SecureRecordBase.DataColumn tID = a.FindOrAddField(StringTableLoader.GetString(82741));
// The parent id is bound as a parameter of size 24, using the database type of the resolved field.
cmd.Parameters.Add(new SqlParameter(StringTableLoader.GetString(134981), tID.DbType, 24) { Value = (object)p });
cmd.CommandText = StringTableLoader.GetString(134988);

object o = cmd.ExecuteScalar();
// A database NULL result starts numbering at 1. Otherwise the result must be an int and is
// increased by one, so 4 yields 5.
if(o.Equals(System.DBNull.Value)) return 1;
return (int)o + 1;
}
}
}
