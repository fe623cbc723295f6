/*
 * Creates, reads, updates and deletes custom objects directly against SQL Server through ADO.NET.
 * Each write runs under a ProcessLock named after the class and inside one SqlTransaction. It
 * builds a UdfObjectDescriptor with its own query-builder and client-code-table factories to carry
 * fields between the object and the record. An early return or exception inside the using blocks
 * disposes the transaction without Commit, which rolls it back. Read builds one SELECT through
 * QueryFieldBuilder and fills the object from the first row.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
internal class CustomObjectAccess : RecordMapper, ICustomAccess, IAccess, IDisposable
{
	private ErrorCode lastErrorCode;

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

	public CustomObjectAccess(IAccessContext c, Action<ICustomAccess> d = null)
		: base(c)
	{
		if (d != null)
		{
			d(this);
		}
	}

	/// <summary>
	/// Checks only that o is non-null and that CanCreate, called with no object, allows it. The
	/// descriptor creates a new record, loads and writes the field values, and saves. The generated
	/// id and number reach o.Key only after commit.
	/// </summary>
	public bool Create(ICustomObject o, IScope scope)
	{
		LastErrorCode = ErrorCode.Unknown;
		if (o == null)
		{
			LastErrorCode = ErrorCode.InvalidValue;
			return false;
		}
		// Replaced by the descriptor's key before use; if any step throws, o.Key is left
		// unchanged.
		int maximumNumber = 1;
		string id = string.Empty;
		if (!Context.Security.CustomHandler.CanCreate())
		{
			LastErrorCode = ErrorCode.CreateAccessDenied;
			return false;
		}
		using (new AccessBase.ProcessLock(Connection, GetType().FullName))
		{
			using (SqlTransaction txn = Connection.BeginTransaction())
			{
				UdfObjectDescriptor descriptor = new UdfObjectDescriptor(o.Schema, CreateQueryBuilder, CreateClientCodeTable);
				descriptor.CreateNewRecord(txn);
				descriptor.LoadFields(o, scope, false);
				descriptor.WriteFieldValues(o, scope, txn);
				descriptor.SaveRecord(txn, true);
				txn.Commit();
				id = descriptor.Key.Id;
				maximumNumber = descriptor.Key.Number;
			}
		}
		o.Key.Assign(id, maximumNumber);
		LastErrorCode = ErrorCode.Ok;
		return true;
	}

	/// <summary>
	/// Does not set LastErrorCode but returns the result. Only the first row is read into o.
	/// </summary>
	public ErrorCode Read(ICustomObject o, IScope scope, CustomKey key)
	{
		using (SqlCommand sqlCommand = Connection.CreateCommand())
		{
			StringBuilder stringBuilder = new StringBuilder(1024);
			QueryFieldBuilder builder = new QueryFieldBuilder(Context, sqlCommand, "Custom");
			builder.OnBeforeBuild(true);
			Fields = builder.BuildMultiValueProperties(o.Schema, scope);
			string fieldExpression = builder.ToSql(new MxEntityKeyClause("Customs", o.Schema[StringTableLoader.GetString(16533)] as KeySchema, (MxEntityKey)key));
			builder.AppendSelect(stringBuilder);
			builder.AppendTableHeader(stringBuilder);
			builder.AppendBlock2(stringBuilder, fieldExpression);
			sqlCommand.CommandText = stringBuilder.ToString();
			using (SqlDataReader r = sqlCommand.ExecuteReader())
			{
				if (r.HasRows && r.Read())
				{
					TryReadRecord(o, r, scope);
					return ErrorCode.Ok;
				}
			}
		}
		return ErrorCode.ObjectNotFound;
	}

	/// <summary>
	/// Requires a key. The existing row is loaded by key and checked for update access before the
	/// snapshot and write. With ReadAfterSave the object is re-read unless Scope.HasLessOrAll holds
	/// for the scope and the one listed name. The re-read's result is ignored, and Update still
	/// returns true.
	/// </summary>
	public bool Update(ICustomObject o, IScope scope, CustomAccessOptions opt)
	{
		LastErrorCode = ErrorCode.Unknown;
		if (o == null)
		{
			LastErrorCode = ErrorCode.InvalidValue;
			return false;
		}
		if (!o.Key.HasValue)
		{
			LastErrorCode = ErrorCode.InvalidKey;
			return false;
		}
		using (new AccessBase.ProcessLock(Connection, GetType().FullName))
		{
			using (SqlTransaction txn = Connection.BeginTransaction())
			{
				UdfObjectDescriptor descriptor = new UdfObjectDescriptor(o.Schema, CreateUpdateQueryBuilder, CreateUpdateClientCodeTable);
				descriptor.LoadFields(o, scope, true);
				if (!descriptor.TryLoadByKey(txn, o.Key))
				{
					LastErrorCode = ErrorCode.ObjectNotFound;
					return false;
				}
				if (!Context.Security.CustomHandler.CanUpdate(descriptor))
				{
					LastErrorCode = ErrorCode.UpdateAccessDenied;
					return false;
				}
				descriptor.SetKey(o.Key);
				descriptor.SnapshotData();
				descriptor.WriteFieldValues(o, scope, txn);
				descriptor.SaveRecord(txn, false);
				txn.Commit();
				LastErrorCode = ErrorCode.Ok;
			}
		}
		if (opt != null && opt.ReadAfterSave)
		{
			if (!Valraria.Model.Scope.HasLessOrAll(scope, new string[] { StringTableLoader.GetString(16879) }))
			{
				Read(o, scope, o.Key);
			}
		}
		return true;
	}

	/// <summary>
	/// A null object gives NotSupportedValue here rather than InvalidValue. After the key load and
	/// access check, the DeleteCustom stored procedure runs with the key's id and number. A nonzero
	/// return value throws MxAccessDeniedException, and the transaction rolls back.
	/// </summary>
	public bool Delete(ICustomObject o)
	{
		LastErrorCode = ErrorCode.Unknown;
		if (o == null)
		{
			LastErrorCode = ErrorCode.NotSupportedValue;
			return false;
		}
		CustomKey customKey = o.Key;
		if (!customKey.HasValue)
		{
			LastErrorCode = ErrorCode.InvalidKey;
			return false;
		}
		using (new AccessBase.ProcessLock(Connection, GetType().FullName))
		{
			using (SqlTransaction txn = Connection.BeginTransaction())
			{
				UdfObjectDescriptor descriptor = new UdfObjectDescriptor(o.Schema, CreateDeleteQueryBuilder, () => null);
				descriptor.EnsureData();
				if (!descriptor.TryLoadByKey(txn, o.Key))
				{
					LastErrorCode = ErrorCode.ObjectNotFound;
					return false;
				}
				if (!Context.Security.CustomHandler.CanDelete(descriptor))
				{
					LastErrorCode = ErrorCode.DeleteAccessDenied;
					return false;
				}
				SqlCommand sqlCommand = new SqlCommand("DeleteCustom", txn.Connection, txn);
				sqlCommand.CommandType = CommandType.StoredProcedure;
				using (SqlCommand sqlCommand2 = sqlCommand)
				{
					sqlCommand2.Parameters.Add(new SqlParameter("@ID", SqlDbType.NVarChar, 32)
					{
						Direction = ParameterDirection.Input,
						Value = customKey.Id
					});
					sqlCommand2.Parameters.Add(new SqlParameter("@NUMBER", SqlDbType.Int)
					{
						Direction = ParameterDirection.Input,
						Value = customKey.Number
					});
					sqlCommand2.Parameters.Add(new SqlParameter("@RET", SqlDbType.Int)
					{
						Direction = ParameterDirection.ReturnValue
					});
					sqlCommand2.ExecuteNonQuery();
					if ((int)sqlCommand2.Parameters["@RET"].Value != 0)
					{
						throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, (MxFieldSchema)o.Schema);
					}
					txn.Commit();
					LastErrorCode = ErrorCode.Ok;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Factories handed to UdfObjectDescriptor. The update and delete builders turn SearchMode off,
	/// and delete gets no client-code table.
	/// </summary>
	private QueryFieldBuilder CreateQueryBuilder()
	{
		return new QueryFieldBuilder(Context, null, "Custom");
	}

	private ClientCodeTable CreateClientCodeTable()
	{
		return new ClientCodeTable(Context, true);
	}

	private QueryFieldBuilder CreateUpdateQueryBuilder()
	{
		return new QueryFieldBuilder(Context, null, "Custom")
		{
			SearchMode = false
		};
	}

	private ClientCodeTable CreateUpdateClientCodeTable()
	{
		return new ClientCodeTable(Context, true);
	}

	private QueryFieldBuilder CreateDeleteQueryBuilder()
	{
		return new QueryFieldBuilder(Context, null, "Custom")
		{
			SearchMode = false
		};
	}
}
