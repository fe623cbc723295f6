/*
 * Reads, creates, updates and deletes process-stage setup rows through SQL put together by
 * ProcessStageSetupSqlBuilder, always selecting the row by a key clause. Each write first takes an
 * AccessBase.ProcessLock named after this class, then opens a transaction and commits it only
 * after its command has run. Create and Read rebuild the inherited SetupFields bindings, which
 * WriteSetupValues and the row reader then use, so those bindings must be built before values are
 * copied. Update compares the new values against a snapshot from LoadCurrentValues, so a row with
 * no changes produces no UPDATE statement.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Data.SqlClient;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class ProcessStageSetupAccess : ProcessStageSetupAccessBase, IProcessStageSetupAccess
{

protected ISecContext SecContext;


public ProcessStageSetupAccess(IAccessContext c, Action<IProcessStageSetupAccess> a = null) : base(c)
{
this.SecContext=null;
}

public bool Read(IProcessStageSetupObject o, ProcessStageSetupKey key, IScope scope)
{
using(SqlCommand cmd = this.Connection.CreateCommand())
{
StringBuilder sql = new StringBuilder(1024);
ProcessStageSetupSqlBuilder a = new ProcessStageSetupSqlBuilder(this.Context, cmd, StringTableLoader.GetString(17144));
a.OnBeforeBuild(true);
// The bindings built for this scope are kept in SetupFields and decide which columns are copied
// into o.
this.SetupFields=a.BuildMultiValueProperties(o.Schema, scope);
string w = a.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16533)] as KeySchema, key));
a.AppendSelect(sql);
a.AppendTableHeader(sql);
a.AppendBlock2(sql, w);
cmd.CommandText=sql.ToString();
using(SqlDataReader r = cmd.ExecuteReader())
{
// Only the first returned row is used. When no row matches, false is returned and o is left
// untouched.
if(r.HasRows && r.Read()) {
// The row is read into the caller's object.
foreach(SecureRecordBase.ColumnBinding p in this.SetupFields) p.ReadInto((ordinal)=>{return r[ordinal];}, o[p.ID]);
return true;
}
}
}
return false;
}

public bool Create(IProcessStageSetupObject o, IScope scope)
{
// A null object is rejected before any database work. A parent key without an id is also rejected,
// because WriteSetupAudit numbers new setups by that id.
if(o==null) throw new ObjectNotFoundException(StringTableLoader.GetString(26319), ErrorCode.InvalidParameter);

// process stage key requires value
if(o.ParentKey.HasId==false) throw new InvalidKeyException(o.Schema, null);

// get defaults
object[] curValues=new object[10];

// access to sql server
using(new AccessBase.ProcessLock(this.Connection, this.GetType().FullName))
{
// begin transaction
using(SqlTransaction tx = this.Connection.BeginTransaction())
using(SqlCommand cmd = new SqlCommand("", this.Connection, tx))
{
// build insert command
List<SecureRecordBase.DataColumn> parameters = new List<SecureRecordBase.DataColumn>();
StringBuilder sql = new StringBuilder(1024);
ProcessStageSetupSqlBuilder a = new ProcessStageSetupSqlBuilder(this.Context, cmd, StringTableLoader.GetString(17144));
a.OnBeforeBuild(true);
this.SetupFields=a.BuildMultiValueProperties(o.Schema, scope);

// The audit step runs inside the lock and transaction so that its numbering query sees the same
// connection state as the insert. WriteSetupValues then depends on the bindings built just above.
this.WriteSetupAudit(tx, a, curValues, o);

this.WriteSetupValues(o, scope, curValues);

// These two fields are passed as the parameter list together with the value array.
parameters.Add(a.FindOrAddField(StringTableLoader.GetString(46192)));
parameters.Add(a.FindOrAddField(StringTableLoader.GetString(46725)));
a.AppendColumnsAndValues(sql, curValues, parameters);

// perform insert
cmd.CommandText = sql.ToString();
cmd.ExecuteNonQuery();

// commit transaction
tx.Commit();
} // sqlCommand
} // access

// The key is assigned only after a successful commit, from slots 0 and 1 of curValues. If the
// insert throws, the transaction is never committed and o.Key stays unset.
o.Key.Assign((SecureRecordBase.DataColumn.ToStringValue(curValues[0], null)), (SecureRecordBase.DataColumn.ToInt32Value(curValues[1], null)));

return true;
}

public bool Update(IProcessStageSetupObject o, IScope scope)
{
if(o==null) throw new ObjectNotFoundException(StringTableLoader.GetString(26319), ErrorCode.InvalidParameter);
// Update needs a key that already has a value, because both the snapshot and the WHERE clause are
// built from it.
if(!o.Key.HasValue) throw new InvalidKeyException(o.Schema, null);

// get existing values from sql server
object[] curValues=this.LoadCurrentValues(o.Schema, o.Key);
object[] prevValues;

// access to sql server
using(new AccessBase.ProcessLock(this.Connection, this.GetType().FullName))
{
// begin transaction
using(SqlTransaction tx = this.Connection.BeginTransaction())
using(SqlCommand cmd = new SqlCommand("", this.Connection, tx))
{
// build update command
StringBuilder sql = new StringBuilder(1024);
ProcessStageSetupSqlBuilder a = new ProcessStageSetupSqlBuilder(this.Context, cmd, StringTableLoader.GetString(17144)) { SearchMode = false };
a.OnBeforeBuild(true);

// take copy of existing values and determine those we allow write back for
prevValues=(object[])curValues.Clone();
// Only properties named in the scope are written into curValues, and a name the schema does not
// know throws. Bindings that resolve to null are skipped, so their stored values pass through
// unchanged.
foreach(string propertyName in scope.GetScope())
{
MxFieldSchema field = o.Schema[propertyName];
if(field==null) throw new System.InvalidOperationException(StringTableLoader.GetString(9074));
SecureRecordBase.ColumnBinding prop = a.ResolveFieldType(field, scope.GetPropertyScope(propertyName));

if(prop!=null) prop.WriteFrom((ordinal, value)=>{curValues[ordinal]=value;}, o[prop.ID]);
}

// only update if something changed
if(!curValues.SequenceEqual(prevValues))
{
// The timestamp and the modifying user are stamped only when some scoped value really changed. If
// every value matches, neither column is touched.
SecureRecordBase.DataColumn.SetDateTimeColumn((new DateTime?(((DateTimeSchema)o.Schema[StringTableLoader.GetString(17713)]).DateTimeContext.UtcNow)), (a.FindOrAddField(StringTableLoader.GetString(46725))), (ordinal, value) => { curValues[ordinal] = value; });
SecureRecordBase.DataColumn.SetStringColumn((Context.CurrentUserId), (a.FindOrAddField(StringTableLoader.GetString(72709))), (ordinal, value) => { curValues[ordinal] = value; });
}

string id = a.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), (KeySchema)o.Schema[StringTableLoader.GetString(16533)], o.Key));
// When no column differs, no statement runs, but the transaction is still committed and true is
// returned.
if(a.TryAppendChangedColumns(sql, curValues, prevValues, null)) {
a.AppendTableHeader(sql);
a.AppendBlock2(sql, id);
cmd.CommandText=sql.ToString();
   cmd.ExecuteNonQuery();
}

// commit transaction
tx.Commit();
} // sqlCommand
} // access

return true;
}

public void Delete(IProcessStageSetupObject o)
{
object[] curValues=this.LoadCurrentValues(o.Schema, o.Key);

// access to sql server
using(new AccessBase.ProcessLock(this.Connection, this.GetType().FullName))
{
// begin transaction
using(SqlTransaction tx = this.Connection.BeginTransaction())
using(SqlCommand cmd = new SqlCommand("", this.Connection, tx))
{
// build deletion command
StringBuilder sql = new StringBuilder(1024);
ProcessStageSetupSqlBuilder a = new ProcessStageSetupSqlBuilder(this.Context, cmd, StringTableLoader.GetString(17144));
a.AppendAlias(sql);
a.AppendTableHeader(sql);
// The row to delete is selected by a key clause built from o.Key.
string id = a.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key));
a.AppendBlock2(sql, id);

cmd.CommandText=sql.ToString();
cmd.ExecuteNonQuery();
// commit transaction
tx.Commit();
} // sqlCommand
} // access
}
public object[] LoadCurrentValues(ProcessStageSetupSchema s, ProcessStageSetupKey k)
{
object[] result = null;

// create a new command
using(SqlCommand cmd = this.Connection.CreateCommand())
{
// build query
StringBuilder sql = new StringBuilder(1024);
ProcessStageSetupSqlBuilder a = new ProcessStageSetupSqlBuilder(this.Context, cmd, StringTableLoader.GetString(17144));
a.OnBeforeBuild(true);
a.AppendSelect(sql);
a.AppendTableHeader(sql);
a.AppendBlock2(sql, a.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), (KeySchema)s[StringTableLoader.GetString(16879)], k)));
cmd.CommandText = sql.ToString();

// run query
using(SqlDataReader r2 = cmd.ExecuteReader())
{
// Returns null when no row matches. Otherwise the array holds every column in reader order, its
// length equal to the field count, and Update indexes into it by binding ordinal.
if(r2.HasRows && r2.Read()) {
result = new object[r2.FieldCount];
r2.GetValues(result);
} // read
} // dataReader
} // sqlCommand

return result;
}

/// <summary>
/// Replaces the security context held by this instance; the constructor starts it as null.
/// </summary>
public void SetSecurity(ISecContext sctx)
{
this.SecContext=sctx;
}
}
