/*
 * Runs one filtered, ordered attachment query and turns its rows into attachment objects. Read
 * builds the SQL from the schema, scope, clause and read option. It keeps the open reader and the
 * selected column bindings in fields. GetEnumerator then walks that reader and maps each row
 * through the inherited MapRecord. Read must run before enumerating, each Read replaces the
 * previous reader, and LastErrorCode records whether the last Read got through.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

/// <summary>
/// tracks attachments
/// </summary>
class AttachmentSearcher : DataRecordMapper, IAttachmentSearcher
{
  private ErrorCode lastErrorCode;
  protected AttachmentSchema attachmentSchema;
  protected List<SecureRecordBase.ColumnBinding> selectedFields;
  protected SqlDataReader dataReader;
  
  public ErrorCode LastErrorCode
  {
    get
    {
      return lastErrorCode;
    }
    protected set
    {
      lastErrorCode = value;
    }
  }

  public AttachmentSearcher(IAccessContext context, Action<IAttachmentSearcher> action = null) : base(context)
  {
    // Stays Unknown2 until a Read runs; the optional action is then called once with the new
    // instance.
    LastErrorCode = ErrorCode.Unknown2;
    while (action != null)
    {
      action(this);
      break;
    }
  }

  /// <summary>
  /// Reads the specified attachment information.
  /// </summary>
  /// <param name="schema">The schema.</param>
  /// <param name="scope">The scope.</param>
  /// <param name="q">The filter clause.</param>
  /// <param name="option">The read option.</param>
  /// <returns></returns>
  public bool Read(AttachmentSchema schema, IScope scope, Clause q, ReadOption option)
  {
    // Set to Failed first, so the code stays Failed if building or executing the query throws; it
    // becomes Ok only once the reader is open.
    this.LastErrorCode = ErrorCode.Failed;
    this.attachmentSchema = schema;
    using (SqlCommand sqlCommand = this.Connection.CreateCommand())
    {
      StringBuilder stringBuilder = new StringBuilder(1024);
      AttachmentSqlBuilder sql = new AttachmentSqlBuilder(this.Context, sqlCommand, "ATTACHMENTS");
      sql.SearchMode = true;
      // These bindings are kept because GetEnumerator maps every row using exactly these columns.
      this.selectedFields = sql.BuildMultiValueProperties(schema, scope);
      string filter = sql.ToSql(q);
      string order = sql.BuildOrderByClause(schema, option);
      sql.AppendSelect(stringBuilder);
      sql.AppendTableHeader(stringBuilder);
      sql.AppendBlock2(stringBuilder, filter);
      sql.AppendBlock(stringBuilder, order);
      sqlCommand.CommandText = stringBuilder.ToString();
      if (this.dataReader != null)
        this.dataReader.Dispose();
      // The reader outlives the command's using block; it stays open for GetEnumerator and is
      // released by the next Read or in Dispose.
      this.dataReader = sqlCommand.ExecuteReader();
    }
    this.LastErrorCode = ErrorCode.Ok;
    // True when the query matched at least one row; the rows themselves are consumed only by
    // enumeration.
    return this.dataReader.HasRows;
  }

  public void SetSecurity(ISecContext ctx)
  {
  }
		
  public IEnumerator<IAttachmentObject> GetEnumerator()
  {
    // Enumeration is forward-only over the single stored reader, so once the reader is exhausted a
    // new enumeration yields nothing until Read runs again.
    while (true)
    {
      if (this.dataReader.Read())
      {
        AttachmentObject c = this.attachmentSchema.CreateObject<AttachmentObject>();
        this.MapRecord(this.dataReader, this.selectedFields, c);
        yield return c;
        continue;
      }
      else
      {
        break;
      }
    }
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
    return this.GetEnumerator();
  }

  protected override void Dispose(bool disposing)
  {
    while (disposing)
    {
      if (this.dataReader != null)
      {
        this.dataReader.Dispose();
        break;
      }
      break;
    }
    base.Dispose(disposing);
  }
}
