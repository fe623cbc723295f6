/*
 * Reads, inserts, updates and deletes single import-template records using SQL assembled by
 * SqlImportTemplateQuery over the inherited connection. Each operation builds a fresh query and
 * calls OnBeforeBuild(true) to register required fields. Read and Create then store the scoped
 * property bindings in the inherited Columns list, which FillObject and CollectValues walk.
 * Inserts, updates and deletes run inside a ProcessLock keyed by the concrete type name and a
 * transaction that commits only after the command succeeds. Update compares against a row snapshot
 * from LoadValues so that only changed columns are written.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

internal class ImportTemplateAccess : ImportTemplateAccessBase, IImportTemplateAccess
{
	protected ISecContext SecurityContext;

	/// <summary>
	/// Starts with no security context; SetSecurity stores one later.
	/// </summary>
	public ImportTemplateAccess(IAccessContext context, Action<IImportTemplateAccess> init = null) : base(context)
	{
		SecurityContext = null;
	}

	/// <summary>
	/// Returns false and leaves obj untouched when no row matches the key. Columns is replaced
	/// here, so later FillObject or CollectValues calls on this instance use this scope's bindings.
	/// </summary>
	public bool Read(IImportTemplateObject obj, IScope scope, ImportTemplateKey key)
	{
		using (var command = Connection.CreateCommand())
		{
			var sqlStat = new StringBuilder(1024);

			var query = new SqlImportTemplateQuery(Context, command, StringTableLoader.GetString(181458));
			query.OnBeforeBuild(true);
			Columns = query.BuildMultiValueProperties(obj.Schema, scope);

			var whereClause = query.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), obj.Schema[StringTableLoader.GetString(16533)] as KeySchema, key));

			query.AppendSelect(sqlStat);
			query.AppendTableHeader(sqlStat);
			// The pieces are appended in select, table, where order to form one SELECT statement.
			query.AppendBlock2(sqlStat, whereClause);

			command.CommandText = sqlStat.ToString();

			using (var reader = command.ExecuteReader())
			{
				// Only the first matching row is read; any further rows are ignored.
				if (reader.HasRows && reader.Read())
				{
					FillObject(i => reader[i], scope, (ImportTemplateObject)obj);
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Inserts obj and writes the key returned by the statement back into obj.Key, throwing
	/// ObjectNotFoundException for a null obj.
	/// </summary>
	public bool Create(IImportTemplateObject obj, IScope scope)
	{
		if (obj == null)
		{
			throw new ObjectNotFoundException(StringTableLoader.GetString(57234), ErrorCode.InvalidParameter);
		}

		int key;
		// A fixed array of 19 slots addressed by the bindings' indices; slot 1 receives the
		// current user id.
		var storageValues = new object[19];

		// The lock is taken before the transaction begins and released after the transaction is
		// disposed, because using blocks dispose in reverse order.
		using (new ProcessLock(Connection, GetType().FullName))
		using (var transaction = Connection.BeginTransaction())
		{
			using (var command = new SqlCommand("", transaction.Connection, transaction))
			{
				var operations = new List<SecureRecordBase.DataColumn>();
				var sqlStat = new StringBuilder(1024);

				var query = new SqlImportTemplateQuery(Context, command, StringTableLoader.GetString(181458));
				query.OnBeforeBuild(true);
				Columns = query.BuildMultiValueProperties(obj.Schema, scope);

				AssignCurrentUser(null, storageValues);
				// Runs after AssignCurrentUser, so a binding whose index is 1 replaces the user
				// id.
				CollectValues(obj, scope, storageValues);
				operations.Add(query.FindOrAddField(StringTableLoader.GetString(46830)));
				// The second field joins the operation list only when obj has no property of that
				// name.
				if (!obj.Contains(StringTableLoader.GetString(46192)))
				{
					operations.Add(query.FindOrAddField(StringTableLoader.GetString(46192)));
				}

				query.AppendColumnsAndValues(sqlStat, storageValues, operations);

				command.CommandText = sqlStat.ToString();

				// ExecuteScalar yields the first column of the first row; Convert.ToInt32 turns
				// null into 0 and throws InvalidCastException for DBNull.
				key = Convert.ToInt32(command.ExecuteScalar());
			}

			transaction.Commit();
		}

		// The key is assigned only after the commit, so a failed insert leaves obj.Key unchanged.
		obj.Key.Assign(key);

		return true;
	}

	/// <summary>
	/// Requires a non-null obj with a key value. The current row is snapshotted before the lock is
	/// taken, each scoped property is overlaid on a copy, and only differing columns are written.
	/// Always returns true when no exception is thrown.
	/// </summary>
	public bool Update(IImportTemplateObject obj, IScope scope)
	{
		if (obj == null)
		{
			throw new ObjectNotFoundException(StringTableLoader.GetString(57234), ErrorCode.InvalidParameter);
		}

		if (!obj.Key.HasValue)
		{
			throw new InvalidKeyException(obj.Schema, null);
		}

		var orgStorageValues = LoadValues(obj.Schema, obj.Key);

		using (new ProcessLock(Connection, GetType().FullName))
		using (var transaction = Connection.BeginTransaction())
		using (var command = new SqlCommand("", transaction.Connection, transaction))
		{
			object[] storageValues;

			var sqlStat = new StringBuilder(1024);

			var query = new SqlImportTemplateQuery(Context, command, StringTableLoader.GetString(181458)) { SearchMode = false };
			query.OnBeforeBuild(true);

			// Cloning keeps orgStorageValues as the unmodified snapshot that
			// TryAppendChangedColumns compares against.
			storageValues = (object[])orgStorageValues.Clone();
			foreach (var scopedInfo in scope.GetScope())
			{
				var schema = obj.Schema[scopedInfo];
				// A scoped property unknown to the schema aborts the update before any SQL runs,
				// and the uncommitted transaction is disposed.
				if (schema == null) throw new InvalidOperationException(StringTableLoader.GetString(9074));

				var op = query.ResolveFieldType(schema, scope.GetPropertyScope(scopedInfo));
				if (op != null) op.WriteFrom((i, v) => { storageValues[i] = v; }, obj[op.ID]);
			}

			var whereClause = query.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), (KeySchema)obj.Schema[StringTableLoader.GetString(16533)], obj.Key));

			// When no column differs, no statement is executed, but the transaction still commits
			// and the method still returns true.
			if (query.TryAppendChangedColumns(sqlStat, storageValues, orgStorageValues, null))
			{
				query.AppendTableHeader(sqlStat);
				query.AppendBlock2(sqlStat, whereClause);

				command.CommandText = sqlStat.ToString();
				command.ExecuteNonQuery();
			}

			transaction.Commit();
		}

		return true;
	}

	/// <summary>
	/// Calls a stored procedure with the key id. A nonzero return value raises
	/// MxAccessDeniedException before Commit, so the transaction is disposed uncommitted.
	/// </summary>
	public void Delete(IImportTemplateObject obj)
	{
		using (new ProcessLock(Connection, GetType().FullName))
		using (var transaction = Connection.BeginTransaction())
		using (var command = new SqlCommand(StringTableLoader.GetString(181486), transaction.Connection, transaction) { CommandType = System.Data.CommandType.StoredProcedure })
		{
			command.Parameters.Add(new SqlParameter(StringTableLoader.GetString(133086), System.Data.SqlDbType.Int) { Direction = System.Data.ParameterDirection.Input, Value = obj.Key.Id });
			command.Parameters.Add(new SqlParameter(StringTableLoader.GetString(42789), System.Data.SqlDbType.Int) { Direction = System.Data.ParameterDirection.ReturnValue });

			command.ExecuteNonQuery();

			// The ReturnValue parameter is read only after ExecuteNonQuery completes; for example,
			// 0 lets the commit proceed, and any other value throws.
			var result = (int)command.Parameters[StringTableLoader.GetString(42789)].Value;
			if (result != 0)
			{
				throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, obj.Schema);
			}

			transaction.Commit();
		}
	}

	/// <summary>
	/// Returns every column of the first matching row as raw values in reader order, with
	/// DBNull.Value for SQL nulls, or returns null when no row matches.
	/// </summary>
	public object[] LoadValues(ImportTemplateSchema schema, ImportTemplateKey key)
	{
		object[] storageValues = null;

		using (var command = Connection.CreateCommand())
		{
			var sqlStat = new StringBuilder(1024);

			var query = new SqlImportTemplateQuery(Context, command, StringTableLoader.GetString(181458));
			query.OnBeforeBuild(true);

			query.AppendSelect(sqlStat);
			query.AppendTableHeader(sqlStat);

			var whereClause = query.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), (KeySchema)schema[StringTableLoader.GetString(16879)], key));

			query.AppendBlock2(sqlStat, whereClause);

			command.CommandText = sqlStat.ToString();

			using (var reader = command.ExecuteReader())
			{
				if (reader.HasRows && reader.Read())
				{
					storageValues = new object[reader.FieldCount];
					reader.GetValues(storageValues);
				}
			}
		}

		return storageValues;
	}

	public void SetSecurity(ISecContext sctx)
	{
		SecurityContext = sctx;
	}
}
