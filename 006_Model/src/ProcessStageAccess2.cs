/*
 * Moves process-stage values between database records, property objects and arrays indexed by
 * column ordinal, using the column bindings held in Fields. ReadObject builds a new object from
 * the schema loaded in the constructor. WriteObject copies an object's properties into a
 * caller-supplied array. WriteAuditFields fills the key and user columns of such an array before a
 * write, taking the key from an existing key or from a newly saved file record.
 */
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

using Valraria.Model;
using Valraria.Model.Access.Sql;

internal class ProcessStageAccess2 : AccessBase
{

protected ProcessStageSchema StageSchema;

protected IScope Scope;

protected List<SecureRecordBase.ColumnBinding> Fields;



public ProcessStageAccess2(IAccessContext c) : base(c)
{
this.StageSchema=ModelHelpers.GetSchema<ProcessStageSchema>(c);
}

public ProcessStageObject ReadObject(IDataRecord r, int offset = 0)
{
// Create new instance of the object based on our schema
ProcessStageObject o = this.StageSchema.CreateObject<ProcessStageObject>();

// Map values from raw database record to properties of our new object
if(this.Scope!=null)
{
// Each binding reads at its own ordinal shifted by offset, so the columns can sit later in a wider
// record; for example, ordinal 2 with offset 5 reads record column 7. When Scope is null nothing
// is copied and the object is returned as created.
foreach(SecureRecordBase.ColumnBinding p in this.Fields) p.ReadInto((ordinal)=>{return r[ordinal + offset];}, o[p.ID]);
}

return o;
}

public void WriteObject(IProcessStageObject o, IScope scope, object[] propertyValues)
{
// Each binding stores its value at its ordinal, so propertyValues must be at least one longer than
// the highest bound ordinal.
foreach(SecureRecordBase.ColumnBinding p in this.Fields) p.WriteFrom((ordinal,value)=>{propertyValues[ordinal]=value;}, o.Property<IValue>(p.ID));
}

protected void WriteAuditFields(SqlTransaction tx, SqlClauseBuilder c, object[] curValues, ProcessStageKey key)
{
// assign defaults where appropriate
if(key!=null && key.HasValue) {
// An existing key is written back as it stands, through two columns found or added on the builder.
SecureRecordBase.DataColumn.SetStringColumn((key.Id), (c.FindOrAddField(StringTableLoader.GetString(46884))), (ordinal, value) => { curValues[ordinal] = value; });
SecureRecordBase.DataColumn.SetIntColumn((key.Number), (c.FindOrAddField(StringTableLoader.GetString(46883))), (ordinal, value) => { curValues[ordinal] = value; });
} 
else {
// Without a key, a new identifier is taken from a file record saved inside the same transaction,
// and the number starts at 1.
SecureRecordBase.DataColumn.SetStringColumn((this.ProcessFileName(tx)), (c.FindOrAddField(StringTableLoader.GetString(46884))), (ordinal, value) => { curValues[ordinal] = value; });
SecureRecordBase.DataColumn.SetIntColumn(1, (c.FindOrAddField(StringTableLoader.GetString(46883))), (ordinal, value) => { curValues[ordinal] = value; });
} 
// Both user columns get the current user id.
SecureRecordBase.DataColumn.SetStringColumn((Context.CurrentUserId), (c.FindOrAddField(StringTableLoader.GetString(33485))), (ordinal, value) => { curValues[ordinal] = value; });
SecureRecordBase.DataColumn.SetStringColumn((Context.CurrentUserId), (c.FindOrAddField(StringTableLoader.GetString(72709))), (ordinal, value) => { curValues[ordinal] = value; });
}

protected string ProcessFileName(SqlTransaction tx)
{
// Saves the file record in tx and returns the string result of that save.
return (AccessBase.SaveFileRecord(tx, FileNumber.PROCESS_FILE, StringTableLoader.GetString(133122), StringTableLoader.GetString(133133)));
}
}
