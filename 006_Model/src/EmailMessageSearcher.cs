/*
 * Runs one email message query and streams the results. Read builds the statement with a filter
 * from q and an ordering from option, executes it and keeps the open reader, and enumeration turns
 * each remaining row into a new object. When the scope asked for the attachment list, each message
 * with a stored attachment reference gets its attachments queried over a second connection, opened
 * on first need and kept for later rows. Enumerators share the one reader, so a new Read disposes
 * the old results, and Dispose releases the reader and the second connection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Security;
using Valraria.Model.Access;

internal class EmailMessageSearcher : EmailMessageAccessBase, IEmailMessageSearcher
{
	private ErrorCode eLastErrorCode;
	private DatabaseConnection data;
	
	private AttachmentSchema pAttachmentSchema = null;
	
	protected EmailMessageSchema emailSchema;
	
	protected List<SecureRecordBase.ColumnBinding> fieldList;
	
	protected SqlDataReader reader;
	
	/// <summary>
	/// Starts as Unknown2 and is set to InvalidQuery at the start of each Read; it becomes Ok only
	/// after the query executed, so a throw leaves InvalidQuery.
	/// </summary>
	public ErrorCode LastErrorCode { get { return this.eLastErrorCode; } protected set { this.eLastErrorCode= value; } }
	public EmailMessageSearcher(IAccessContext context, Action<IEmailMessageSearcher> action = null) : base(context)
	{
		// The callback sees the searcher before data and LastErrorCode are initialised.
		if(action != null)
			action(this);
		this.data = null;
		this.LastErrorCode = ErrorCode.Unknown2;
	}
	public bool Read(EmailMessageSchema schema, IScope scope, Clause q, ReadOption option)
	{
		LastErrorCode = ErrorCode.InvalidQuery;
		this.emailSchema = schema;
		using (SqlCommand cmd = this.Connection.CreateCommand())
		{
			StringBuilder strSql = new StringBuilder(1024);
			EmailAccountMapper qb = new EmailAccountMapper(this.Context, cmd, StringTableLoader.GetString(182254));
			qb.SearchMode = true;
			if (scope.Contains(StringTableLoader.GetString(55452)))
			{
				// Remembered for GetEnumerator; null means attachments are not fetched for this
				// query.
				pAttachmentSchema = ((AttachmentEnumSchema)schema[StringTableLoader.GetString(55452)]).Item;
			}
			else
			{
				pAttachmentSchema = null;
			}
			fieldList = qb.BuildMultiValueProperties(schema, scope);
			string strWhere = qb.ToSql(q);
			string strOrderBy = qb.BuildOrderByClause(schema, option);
			qb.AppendSelect(strSql);
			qb.AppendTableHeader(strSql);
			qb.AppendBlock2(strSql, strWhere);
			qb.AppendBlock(strSql, strOrderBy);
			cmd.CommandText = strSql.ToString();
			if(this.reader != null)
				this.reader.Dispose();
			// The reader outlives the command and is kept open for enumeration, so it is released
			// by the next Read or in Dispose.
			this.reader = cmd.ExecuteReader();
		}
		LastErrorCode = ErrorCode.Ok;
		return this.reader.HasRows;
	}
	

	/// <summary>
	/// Ignores the context; searching applies no security handler here.
	/// </summary>
	public void SetSecurity(ISecContext ctx)
	{
	}
	/// <summary>
	/// Yields nothing when Read was never called; each row is mapped with the bindings and schema
	/// saved by the last Read.
	/// </summary>
	public IEnumerator<IEmailMessageObject> GetEnumerator()
	{
		if(this.reader != null)
		{
			while(this.reader.Read())
			{
				EmailMessageObject so = this.emailSchema.CreateObject<EmailMessageObject>();
				MapRecord(this.reader, fieldList, so);

				// Also requires the stored reference value on the message; messages without it get
				// no attachment query.
				if(pAttachmentSchema != null && so.Property<StringValue>(StringTableLoader.GetString(55538)).HasValue) 
				{
					Scope s = new Scope(new string[] {
							StringTableLoader.GetString(16533),
							StringTableLoader.GetString(53255),
							StringTableLoader.GetString(54801),
						 	StringTableLoader.GetString(53339)
						});

					if(this.data == null)
					{
						this.data = DatabaseConnection.OpenForAccessContext(this.Context, null);
					}

					using (SqlCommand cmd = this.data.Connection.CreateCommand())
					{
						AttachmentSqlBuilder attstorage = new AttachmentSqlBuilder(this.Context, cmd, StringTableLoader.GetString(109814));
						IEnumerable<IAttachmentObject> enumerable = attstorage.QueryAttachments(s, pAttachmentSchema, cmd, so.Property<StringValue>(StringTableLoader.GetString(55538)).Value);
					
						foreach(IAttachmentObject attachment in enumerable)
							so.Property<AttachmentEnumField>(StringTableLoader.GetString(55452)).Add(attachment);
					}
					
				}

				yield return so;
			}
			yield break;
		}
	}
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
	protected override void Dispose(bool disposing)
	{
		if(disposing)
		{
			if(this.reader != null)
			{
				this.reader.Dispose();
			}
			if(this.data != null)
			{
				this.data.Dispose();
			}
		}
		base.Dispose(disposing);
	}
}
