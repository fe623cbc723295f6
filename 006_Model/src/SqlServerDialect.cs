/*
 * Maps field codes of one record type to SQL Server columns for a clause builder. Four codes map
 * to three columns, with two codes sharing the last column. Before a build, three of the codes are
 * registered as required fields.
 */
using System;
using System.Data.SqlClient;

using Valraria.Model;

using STD = System.Data.SqlDbType;

internal class SqlServerDialect : SqlClauseBuilder
{
  public SqlServerDialect(IAccessContext context, SqlCommand command, string alias = "NT") :
    base(context, command, StringTableLoader.GetString(189382), alias)
  {
  }

  protected override string ResolveColumnName(string fieldCode)
  {
    var _alias = ModelHelpers.ToSysLower(fieldCode);
    if (_alias == StringTableLoader.GetString(133037))
      return StringTableLoader.GetString(189392);
    if (_alias == StringTableLoader.GetString(133053))
      return StringTableLoader.GetString(189408);
    if (_alias == StringTableLoader.GetString(109819) || _alias == StringTableLoader.GetString(109752))
      return StringTableLoader.GetString(109696);

    // Any other code resolves to null, and FormatValue returns that null for fields outside the
    // mapping.
    return null;
  }

  protected override string FormatValue(MxFieldSchema field)
  {
    return ResolveColumnName(field.Code.ID);
  }

  public override void OnBeforeBuild(bool c = false)
  {
    RequireField(StringTableLoader.GetString(133037));
    RequireField(StringTableLoader.GetString(133053));
    RequireField(StringTableLoader.GetString(109819));
  }

  protected override SecureRecordBase.DataColumn CreateField(string columnName, int index)
  {
    // The two integer columns are created non-nullable and the text column nullable. Any other
    // column name throws, and the schema-based overload ignores the field and follows the same
    // rules.
    if (columnName == StringTableLoader.GetString(189392) || columnName == StringTableLoader.GetString(189408))
    {
      return new SecureRecordBase.DataColumn(ClauseContext, columnName, index, STD.Int, false, -1);
    }
    if (columnName == StringTableLoader.GetString(109696))
    {
      return new SecureRecordBase.DataColumn(ClauseContext, columnName, index, STD.VarChar, true, -1);
    }

    throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), columnName));
  }

  protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema field, string columnName, int index)
  {
    return CreateField(columnName, index);
  }
}
