/*
 * Runs a permission-checked document search against SQL Server and exposes the rows as document
 * objects. Read builds the SQL text from the schema, scope, clause and read options, runs it, and
 * keeps the open SqlDataReader together with the schema, scope and column bindings it was built
 * from. Enumeration then turns each row into a DocumentObject through those stored bindings and
 * counts the rows in RowNumber for the next page key. Read must therefore come before enumeration
 * or ReadDocument, and each new Read replaces the previous reader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class DocumentSearcher : AccessBase, IDocumentSearcher, ISearcher<IDocumentObject>, IAccess, IDisposable, IEnumerable<IDocumentObject> {
  private ErrorCode lastErrorCode;
  protected DocumentSchema Schema;
  protected IScope Scope;
  protected List<SecureRecordBase.ColumnBinding> Columns;
  protected int RowNumber;
  protected SqlDataReader Reader;

  public ErrorCode LastErrorCode {
    get { return lastErrorCode; }
    protected set { lastErrorCode = value; }
  }

  /// <summary>
  /// The action runs on the new instance first; LastErrorCode is then set to Unknown2, so it holds
  /// that value until a Read call changes it.
  /// </summary>
  internal DocumentSearcher(IAccessContext context, Action<IDocumentSearcher> action = null) : base(context) {
    if (action != null) {
      action(this);
    }
    this.LastErrorCode = ErrorCode.Unknown2;
  }

  /// 'DocumentSearcher' class's 'Read' method sets a query and reads the search result from the database.
  /// - parameter schema:  The schema for the document object to read.
  /// - parameter q:       The query.
  /// - parameter top:     The maximum number of read the data.
  /// - returns:           A value indicating whether there's data from the query result.
  public bool Read(DocumentSchema schema, IScope scope, Clause q, int top = 0) {
    return Read(schema, scope, q, new ReadOption(0) { Top = top });
  }
  public bool Read(DocumentSchema schema, IScope scope, Clause q, ReadOption options) {
    // LastErrorCode moves from Unknown to Ok only once the query has run; a denied read leaves
    // CanReadAccessDenied and returns false without touching the current reader.
    LastErrorCode = ErrorCode.Unknown;
    if (!Context.Security.DocumentSecHandler.CanRead()) {
      LastErrorCode = ErrorCode.CanReadAccessDenied;
      return false;
    }
    using (var command = Connection.CreateCommand()) {
      var offset = 0;
      var builder = new StringBuilder(1024);
      var looper = new ExtendedFieldSqlMapper(Context, command, "doc");
      looper.ApplyReadOption(options, scope);
      Columns = looper.BuildMultiValueProperties(schema, scope);
      var wh = looper.ToSqlWithOption(q, options);
      var od = looper.BuildGroupByList(schema, options);
      var pg = looper.BuildOrderByClause(schema, options);
      // Paging needs both an ordering text and a usable page offset; otherwise it falls back to a
      // plain row limit of one page, e.g. PageSize 50 becomes Top 50 with PageSize 0, so only the
      // first 50 rows come back.
      if (options.HasPaging) {
        if (string.IsNullOrEmpty(pg) || !TryGetPageOffset(options, out offset)) {
          options.Top = options.PageSize;
          options.PageSize = 0;
        }
      }
      // Pieces are appended in SQL order: select list, table, WHERE text, the grouping text in od,
      // then the ordering text together with the page size and offset.
      looper.AppendSelectWithOptions(builder, options);
      looper.AppendTableHeader(builder);
      looper.AppendBlock2(builder, wh);
      looper.AppendClause(builder, od);
      looper.AppendIndentedLine(builder, pg, options.PageSize, offset);
      command.CommandText = builder.ToString();
      // The reader outlives the command's using block; a previous reader is closed before the new query runs.
      if (this.Reader != null) {
        this.Reader.Dispose();
        this.Reader = null;
      }
      this.Reader = command.ExecuteReader();
    }
    this.Schema = schema;
    this.Scope = scope;
    this.RowNumber = 0;
    LastErrorCode = ErrorCode.Ok;
    // HasRows reports whether any row exists without consuming one, so enumeration still starts at
    // the first row.
    return Reader.HasRows;
  }

  public override bool IsPagingSupported() {
    return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, "11");
  }
  public override string GetNextPageKey(ReadOption options) {
    return GetPageKey(options, this.RowNumber);
  }
  /// <summary>
  /// RowNumber is incremented only after the caller resumes past each yielded document, so it
  /// counts the rows handed out and feeds GetNextPageKey.
  /// </summary>
  public IEnumerator<IDocumentObject> GetEnumerator() {
    while (Reader != null && Reader.Read()) {
      yield return ReadDocument(Reader, 0);
      RowNumber++;
    }
  }
  IEnumerator IEnumerable.GetEnumerator() {
    return GetEnumerator();
  }
  public DocumentObject ReadDocument(IDataRecord record, int index = 0) {
    var getter = new Func<int, object>(i => record[i]);

    var document = Schema.CreateObject<DocumentObject>();
    // Without a scope only the key is filled, from column 0 as a nullable int; with a scope, every
    // binding built in Read copies its columns into the matching field.
    if (Scope != null) {
      ApplyFieldValues(getter, Scope, document);
    } else {
      document.Key.Assign(SecureRecordBase.DataColumn.ToInt32Value(record[0], default(int?)));
    }
    return document;
  }
  public void ApplyFieldValues(Func<int, object> getter, IScope scope, DocumentObject o) {
    foreach (SecureRecordBase.ColumnBinding fs in Columns) {
      fs.ReadInto(getter, o[fs.ID]);
    }
  }
  protected override void Dispose(bool disposing) {
    if (disposing) {
      if (Reader != null) Reader.Dispose();
    }
    base.Dispose(disposing);
  }
}
