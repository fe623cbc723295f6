/*
 * Runs a filtered, grouped and ordered query for column setup records and streams each result row
 * as an object created from the schema. Read must be called before enumerating. It builds the SQL
 * through a filter object and opens the data reader. It also stores the schema, scope and column
 * bindings that GetEnumerator later uses to fill each object from the current row. The reader
 * stays open after Read returns and is released on the next Read or on Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class ColumnSetupReader : ColumnSetupMapper, IColumnSetupSearcher, IEnumerable<IColumnSetupObject>
{
  protected SqlDataReader dataReader;
  protected List<SecureRecordBase.ColumnBinding> readers;
  protected ColumnSetupSchema schema;
  protected IScope scope;

  public ErrorCode LastErrorCode { get; protected set; }

  /// <summary>
  /// The configure callback runs before LastErrorCode is assigned, so any value it sets there is
  /// overwritten with Unknown2.
  /// </summary>
  public ColumnSetupReader(IAccessContext context, Action<IColumnSetupSearcher> configure = null) : base (context)
  {
    if (configure != null)
    {
      configure(this);
    }
    LastErrorCode = ErrorCode.Unknown2;
  }

  public bool Read(ColumnSetupSchema schema, IScope scope, Clause q, ReadOption options)
  {
    // Set to Failed first so that an exception while building or executing the query leaves Failed
    // in place; only a completed run reaches Ok.
    LastErrorCode = ErrorCode.Failed;

    using (SqlCommand command = Connection.CreateCommand())
    {
      StringBuilder sql = new StringBuilder(1024);
      RecordAccessFilter filter = new RecordAccessFilter(Context, command, StringTableLoader.GetString(17144));
      filter.SearchMode = true;

      // The bindings are built before the WHERE, GROUP BY and ORDER BY parts and are kept in the
      // field, because GetEnumerator uses them for every row.
      readers = filter.BuildMultiValueProperties(schema, scope);
      string where = filter.ToSqlWithOption(q, options);
      string groupBy = filter.BuildGroupByList(schema, options);
      string orderBy = filter.BuildOrderByClause(schema, options);

      filter.AppendSelectWithOptions(sql, options);
      sql.AppendFormat(StringTableLoader.GetString(116725), filter.ClauseContext.Alias);
      filter.AppendBlock2(sql, where);
      filter.AppendClause(sql, groupBy);
      filter.AppendBlock(sql, orderBy);

      command.CommandText = sql.ToString();
      // Any reader left open by an earlier Read is disposed before the new one replaces it.
      if (dataReader != null)
        dataReader.Dispose();
      dataReader = command.ExecuteReader();
    }

    this.schema = schema;
    this.scope = scope;
    LastErrorCode = ErrorCode.Ok;
    return dataReader.HasRows;
  }

  public void SetSecurity(ISecContext ctx)
  {
  }

  public IEnumerator<IColumnSetupObject> GetEnumerator()
  {
    // Each pass advances the shared reader, so a second enumeration without a new Read only sees
    // the rows that remain.
    while (dataReader.Read())
    {
      IColumnSetupObject item = schema.CreateObject<ColumnSetupObject>();
      foreach (SecureRecordBase.ColumnBinding binding in readers)
      {
        binding.ReadInto(ReadColumn, item[binding.ID]);
      }
      yield return item;
    }
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }

  protected override string BuildConnectionString()
  {
    // MultipleActiveResultSets is turned on so the connection can run other commands while this
    // reader is still open.
    return DatabaseConnection.BuildConnectionString(Context.LoginString, Context.AddressBookKey,
      builder => builder.MultipleActiveResultSets = true);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      if (dataReader != null)
      {
        dataReader.Dispose();
      }
    }
    base.Dispose(disposing);
  }

  /// <summary>
  /// Handed to each binding as the row accessor; it returns the raw value at the ordinal of the
  /// current row, DBNull included.
  /// </summary>
  private object ReadColumn(int ordinal)
  {
    return dataReader[ordinal];
  }
}
