/*
 * Runs a case search against SQL Server and streams the resulting rows as case objects. Read
 * checks read access, builds one statement from the clause, scope and read options through a query
 * writer, executes it and keeps the open data reader. Enumeration then turns each row into a case
 * through the base reader and counts rows for the next page key. The reader outlives the command
 * and is released on Dispose or by the next Read.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class CaseSearch2 : CaseReaderBase, ICaseSearcher, ISearcher<ICaseObject>, IAccess, IDisposable, IEnumerable<ICaseObject>
{
  protected int RowsRead;
  protected SqlDataReader DataReader;

  public ErrorCode LastErrorCode { get; protected set; }

  public CaseSearch2(IAccessContext c, Action<ICaseSearcher> builder) :
    base(c)
  {
    // The code stays Unknown2 until Read runs; Read first sets Unknown and then ends with
    // ReadAccessDenied or Ok.
    LastErrorCode = ErrorCode.Unknown2;
    if (builder != null) builder(this);
  }

  public bool Read(CaseSchema schema, IScope scope, Clause q, int top)
  {
    return Read(schema, scope, q, new ReadOption(top));
  }

  public bool Read(CaseSchema schema, IScope scope, Clause q, ReadOption options)
  {
    LastErrorCode = ErrorCode.Unknown;

    // Preconditions
    if (!CheckReadAccess())
    {
      LastErrorCode = ErrorCode.ReadAccessDenied;
      return false;
    }

    // The main logic
    if (DataReader != null) { DataReader.Dispose(); }
    using (var command = Connection.CreateCommand())
    {
      var totalRecords = 0;
      var cmdb = new StringBuilder(1024);

      var queryBuilder = new CaseQueryWriter(Context, command, StringTableLoader.GetString(23439));
      queryBuilder.ApplyReadOption(options, scope);

      // The selected fields set here make ReadCase fill every bound property rather than only the
      // key.
      SelectedFields = queryBuilder.BuildMultiValueProperties(schema, scope);

      var qeClause = queryBuilder.ToSqlWithOption(q, options);
      var qeSegments = queryBuilder.BuildGroupByList(schema, options);
      var qeOrder = queryBuilder.BuildOrderByClause(schema, options);

      // Read page query
      if (options.HasPaging)
      {
        // Paging needs both an ORDER BY and a known offset, and without either the request falls
        // back to a first-page read; for example, PageSize 50 becomes Top 50 with PageSize 0.
        if (string.IsNullOrEmpty(qeOrder) || !TryGetPageOffset(options, out totalRecords))
        {
          options.Top = options.PageSize;
          options.PageSize = 0;
        }
      }

      queryBuilder.AppendHeaderSql(cmdb);
      queryBuilder.AppendSelectWithOptions(cmdb, options);
      queryBuilder.AppendTableHeader(cmdb);
      queryBuilder.AppendBlock2(cmdb, qeClause);
      queryBuilder.AppendClause(cmdb, qeSegments);
      queryBuilder.AppendIndentedLine(cmdb, qeOrder, options.PageSize, totalRecords);
      queryBuilder.AppendFooterSql(cmdb);

      command.CommandText = cmdb.ToString();
      DataReader = command.ExecuteReader();
    }
    // Schema and scope are replaced only after the query has run, so a denied read keeps the
    // previous values.
    Schema = schema;
    Scope = scope;

    RowsRead = 0;

    LastErrorCode = ErrorCode.Ok;

    return DataReader.HasRows;
  }

  public override bool IsPagingSupported()
  {
    return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));
  }

  public override string GetNextPageKey(ReadOption options)
  {
    return GetPageKey(options, RowsRead);
  }

  public IEnumerator<ICaseObject> GetEnumerator()
  {
    if (DataReader != null)
      while (DataReader.Read())
      {
        var row = ReadCase(DataReader);
        // Counted before the row is yielded, so a row the caller has taken is counted in the
        // next page key.
        this.RowsRead++;
        yield return row;
      }
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && DataReader != null) DataReader.Dispose();

    base.Dispose(disposing);
  }
}
