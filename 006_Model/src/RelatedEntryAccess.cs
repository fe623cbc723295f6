/*
 * Creates, updates and deletes related-entry rows over the access context's SQL connection. Each
 * operation sets LastErrorCode to Unknown, takes a ProcessLock named by this type's full name,
 * opens a transaction, and commits. It sets Ok only after the commit. If an exception escapes, the
 * code stays Unknown and the uncommitted transaction is rolled back when disposed. Create and
 * Update run through a RelatedEntryRecord, which gets its query and code-table objects from the
 * factory methods below; Delete issues its SQL directly.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class RelatedEntryAccess : AccessBase , IRelatedEntryAccess 
{
	#region Properties

	/// <summary>
	/// Result of the latest operation; the setter is open to derived classes.
	/// </summary>
	public ErrorCode LastErrorCode
	{
		get
		{
			return this.errorCode;
		}
		
		protected set
		{
			this.errorCode = value;
		}
		
	}
	
	#endregion

	#region Constructors

#pragma warning disable 109
	public RelatedEntryAccess(IAccessContext c, Action<IRelatedEntryAccess> d = null) : 
			base(c)
	{
		// Before any operation runs, this holds Unknown2, which differs from the Unknown each
		// operation sets on entry.
		this.LastErrorCode = ErrorCode.Unknown2;
		this.securityContext = null;
	}
	#pragma warning restore 109

	#endregion

	#region Public Methods

	/// <summary>
	/// Persists first, then loads the scope, copies values into o, and saves with a null baseline;
	/// o receives the new key only after the commit succeeds.
	/// </summary>
	public bool Create(IRelatedEntryObject o, IScope scope)
	{
		this.LastErrorCode = ErrorCode.Unknown;
		using (new AccessBase.ProcessLock(this.Connection, GetType().FullName))
		using (SqlTransaction transaction = this.Connection.BeginTransaction())
		using (RelatedEntryRecord record = new RelatedEntryRecord(this.Context, o.Schema) { Creator = this.CreateQuery, UdfCreator = this.CreateCodeTable })
		{
			record.Persist(transaction);
			record.LoadScope(scope);
			record.CopyValuesTo(o);
			record.SaveChanges(transaction, null);
			transaction.Commit();
			o.Key.Assign(record.Key);
		}
		this.LastErrorCode = ErrorCode.Ok;
		return true;
	}

	/// <summary>
	/// Rejects a null object (InvalidArgument) or a key without value (InvalidKey). A row not found
	/// by a Base-mode load returns ObjectNotFound, and the transaction is left uncommitted.
	/// </summary>
	public bool Update(IRelatedEntryObject o, IScope scope)
	{
		this.LastErrorCode = ErrorCode.Unknown;
		if (o == null)
		{
			this.LastErrorCode = ErrorCode.InvalidArgument;
			return false;
		}
		if (!ModelHelpers.HasValue(o.Key))
		{
			this.LastErrorCode = ErrorCode.InvalidKey;
			return false;
		}
		using (new AccessBase.ProcessLock(this.Connection, GetType().FullName))
		using (SqlTransaction transaction = this.Connection.BeginTransaction())
		using (RelatedEntryRecord record = new RelatedEntryRecord(this.Context, o.Schema) { Creator = this.CreateUpdateQuery, UdfCreator = this.CreateUpdateCodeTable })
		{
			// Scope is loaded from o itself; the scope argument is not read here.
			record.LoadScope(o);
			if (!record.TryLoad(transaction.Connection, transaction, o.Key, new ReadOption(ReadMode.Base)))
			{
				this.LastErrorCode = ErrorCode.ObjectNotFound;
				return false;
			}
			// Receives the loaded state through MergeInto and is passed to SaveChanges where
			// Create passes null.
			RelatedEntryRecord original = new RelatedEntryRecord(this.Context, o.Schema);
			record.MergeInto(original);
			record.CopyValuesTo(o);
			record.SaveChanges(transaction, original);
			transaction.Commit();
		}
		this.LastErrorCode = ErrorCode.Ok;
		return true;
	}

	/// <summary>
	/// Two statements run in one transaction, so both take effect or neither does.
	/// </summary>
	public bool Delete(IRelatedEntryObject o)
	{
		this.LastErrorCode = ErrorCode.Unknown;
		if (!o.Key.HasValue)
		{
			this.LastErrorCode = ErrorCode.InvalidKey;
			return false;
		}
		using (new AccessBase.ProcessLock(this.Connection, GetType().FullName))
		using (SqlTransaction transaction = this.Connection.BeginTransaction())
		using (SqlCommand command = new SqlCommand("", this.Connection, transaction))
		{
			StringBuilder sql = new StringBuilder(1024);
			ActivityFieldQuery query = new ActivityFieldQuery(this.Context, command);
			query.AppendAlias(sql);
			query.AppendTableHeader(sql);
			// The WHERE block comes from a key clause built from o's schema key field and o.Key.
			query.AppendBlock2(sql, query.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key)));
			command.CommandText = sql.ToString();
			command.ExecuteNonQuery();
			// The second statement is formatted with the numeric Id of o's key.
			command.CommandText = string.Format(StringTableLoader.GetString(185933), o.Key.Id);
			command.ExecuteNonQuery();
			transaction.Commit();
		}
		this.LastErrorCode = ErrorCode.Ok;
		return true;
	}

	public void SetSecurity(ISecContext sctx)
	{
		this.securityContext = sctx;
	}
	
	/// <summary>
	/// Each factory call returns a new instance, so every record gets its own query and code table.
	/// </summary>
	private ActivityQuery CreateQuery()
	{
		return new ActivityQuery(this.Context);
	}
	
	private ClientCodeTable CreateCodeTable()
	{
		return new ClientCodeTable(this.Context, true);
	}
	
	private ActivityQuery CreateUpdateQuery()
	{
		return new ActivityQuery(this.Context);
	}
	
	private ClientCodeTable CreateUpdateCodeTable()
	{
		return new ClientCodeTable(this.Context, true);
	}
	
	#endregion

	#region Class Data

	private ErrorCode errorCode;
	protected ISecContext securityContext;

	#endregion
}
