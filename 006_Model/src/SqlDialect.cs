/*
 * Acts as a clause builder with a fixed map from field identities to column names, and creates a
 * typed column definition for each mapped name. ResolveColumnName lower-cases the identity with
 * ModelHelpers.ToSysLower, returns the matching column name, or returns null when nothing matches.
 * FormatValue applies the same lookup to a schema field's code. CreateField turns those column
 * names into BigInt, Decimal or Int columns, and OnBeforeBuild marks which fields a query must
 * include.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Valraria.Model;

internal class SqlDialect : SqlClauseBuilder
{
#region Constructor
public SqlDialect(IAccessContext context, SqlCommand com, string alias = "FD") :
base(context, com, StringTableLoader.GetString(82186), alias)
{ 
} 
#endregion

#region SqlClauseBuilder Implementation
/// <summary>
/// Two different identities resolve to the same column name, so both read and write one column.
/// </summary>
protected override string ResolveColumnName(string fieldIdentity)
{
string key = ModelHelpers.ToSysLower(fieldIdentity);
if (key == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);
if (key == StringTableLoader.GetString(134944)) return StringTableLoader.GetString(134793);
if (key == StringTableLoader.GetString(134972)) return StringTableLoader.GetString(134821);
if (key == StringTableLoader.GetString(87463)) return StringTableLoader.GetString(154341);
if (key == StringTableLoader.GetString(134856)) return StringTableLoader.GetString(154341);
if (key == StringTableLoader.GetString(134866)) return StringTableLoader.GetString(134833);
if (key == StringTableLoader.GetString(134894)) return StringTableLoader.GetString(134733);
if (key == StringTableLoader.GetString(134904)) return StringTableLoader.GetString(134751);
return null;
}
protected override string FormatValue(MxFieldSchema f)
{
return this.ResolveColumnName(f.Code.ID);
}

/// <summary>
/// The strings compared here are the column names returned by ResolveColumnName, not the raw
/// identities.
/// </summary>
protected override SecureRecordBase.DataColumn CreateField(string fieldIdentity, int ordinal)
{
if (fieldIdentity == StringTableLoader.GetString(33363))
return new SecureRecordBase.DataColumn(this.ClauseContext, fieldIdentity, ordinal, SqlDbType.BigInt, false, -1);

if (fieldIdentity == StringTableLoader.GetString(134793) ||
fieldIdentity == StringTableLoader.GetString(134821))
return new SecureRecordBase.DataColumn(this.ClauseContext, fieldIdentity, ordinal, SqlDbType.Decimal, true, -1);

if (fieldIdentity == StringTableLoader.GetString(154341) ||
fieldIdentity == StringTableLoader.GetString(134733) ||
fieldIdentity == StringTableLoader.GetString(134751) ||
fieldIdentity == StringTableLoader.GetString(134833))
return new SecureRecordBase.DataColumn(this.ClauseContext, fieldIdentity, ordinal, SqlDbType.Int, false, -1);

// Any other name throws NotImplementedException, with the name placed in the message.
throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), fieldIdentity));
}
/// <summary>
/// The schema field is ignored, so the column type depends on the name alone.
/// </summary>
protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema f, string fieldIdentity, int ordinal)
{
return this.CreateField(fieldIdentity, ordinal);
}

/// <summary>
/// One field is always required. The other six are added only when recurse is true, as every setup
/// query in these access classes requests.
/// </summary>
public override void OnBeforeBuild(bool recurse = false)
{
this.RequireField(StringTableLoader.GetString(46830));
if (!recurse) return;
this.RequireField(StringTableLoader.GetString(134944));
this.RequireField(StringTableLoader.GetString(134972));
this.RequireField(StringTableLoader.GetString(87463));
this.RequireField(StringTableLoader.GetString(134866));
this.RequireField(StringTableLoader.GetString(134894));
this.RequireField(StringTableLoader.GetString(134904));
}
#endregion
}
