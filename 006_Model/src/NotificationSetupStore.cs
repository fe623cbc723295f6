/*
 * Creates, reads, updates and deletes notification-setup records in SQL Server over the connection
 * and context inherited from NotificationSetupLoader. Each write first asks a security handler,
 * built from the context supplied through SetSecurity, for permission. It then takes a process
 * lock named after the runtime type and runs its statements inside one transaction. The main row,
 * an optional ContactFolder clause tree rooted at a newly allocated identifier, and
 * NotificationTargetEnum child rows are written with commands bound to that transaction.
 * LoadValues returns the stored row as an object array, which Update diffs against to write
 * changed columns and from which Delete reads index 7 as the folder key.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

using Security = Valraria.Model.Security;

/// <summary>
/// Microsoft SQL access implementation of <see cref="INotificationSetupAccess"/>.
/// </summary>
/// <remarks>
/// The <see cref="NotificationSetupStore"/> class reads and writes to Microsoft SQL Server for 
/// retrieving and putting notificationsetup information and properties.
/// </remarks>
internal class NotificationSetupStore : NotificationSetupLoader, INotificationSetupAccess
{
	/// <summary>
	/// The security context this instance is operating under.
	/// </summary>
	protected Security.ISecContext securityContext;

	/// <summary>
	/// Initializes a new instance of the <see cref="NotificationSetupStore"/> class using the <see cref="IAccessContext"/>.
	/// </summary>
	public NotificationSetupStore(IAccessContext context, Action<INotificationSetupAccess> secHandler = null)
		: base(context)
	{
		// The security context stays null until SetSecurity assigns one.
		securityContext = null;
	}

	public bool Create(INotificationSetupObject o, IScope scope)
	{
		if (o == null)
			throw new ObjectNotFoundException(StringTableLoader.GetString(53485), ErrorCode.InvalidParameter);

		// Nineteen value slots are filled by SetDefaultValues, SetValues and the folder-key
		// setter, then handed to AppendColumnsAndValues for the INSERT.
		object[] oldVal = new object[19];

		var NotificationSetupSecHandler = new Security.NotificationSetupSecHandler(securityContext);
		if (!NotificationSetupSecHandler.CanCreate())
			throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, o.Schema);

		int id;
		// The lock name comes from GetType(), so a subclass locks under its own full name rather
		// than this class's.
		using (new AccessBase.ProcessLock(Connection, GetType().FullName))
		{
			using (var tr = Connection.BeginTransaction())
			using (var cmd = new SqlCommand("", Connection, tr))
			{
				var collist = new List<SecureRecordBase.DataColumn>();
				var sql = new StringBuilder(1024);

				var query = new SchemaColumnMapper(Context, cmd, StringTableLoader.GetString(189233));
				query.OnBeforeBuild(true);
				// Assigns the inherited FieldList, so it reflects whichever operation ran last on
				// this instance.
				FieldList = query.BuildMultiValueProperties(o.Schema, scope);

				// SetValues runs after the defaults, so a slot written by both ends up holding the
				// object's value.
				SetDefaultValues(o, query, oldVal);
				SetValues(o, scope, oldVal);

				// A new identifier becomes the root key of the folder clause tree and is stored in
				// the record's folder column.
				if (o.HasPropertyValue("ContactFolder"))
				{
					var currFolderRef = new SearchQueryBuilder(Context, cmd, null);
					int currFolderKey = (int)AccessBase.NextIdentifierForType(cmd, 125);

					currFolderRef.OnBeforeBuild(true);
					currFolderRef.BuildRootClause(currFolderKey, o.Property<IClauseField>("ContactFolder").Value);

					SecureRecordBase.DataColumn.SetIntColumn(currFolderKey, query.FindOrAddField(StringTableLoader.GetString(189350)), (idx, val) => oldVal[idx] = val);
				}

				// DateCreated is added to the column list only when the object does not already
				// carry it.
				collist.Add(query.FindOrAddField(StringTableLoader.GetString(133037)));
				if (!o.Contains("DateCreated"))
					collist.Add(query.FindOrAddField("DateCreated"));

				query.AppendColumnsAndValues(sql, oldVal, collist);

				cmd.CommandText = sql.ToString(); // Insert NotificationSetup information into the database
				// The scalar result becomes the new record's key; a DBNull result makes
				// Convert.ToInt32 throw, which abandons the transaction.
				id = Convert.ToInt32(cmd.ExecuteScalar());

				if (o.HasPropertyValue("NotificationTargetEnum"))
				{
					using (var cmd2 = new SqlCommand("", Connection, tr))
					{
						var NotificationTargetEnumAccess = new NotificationWriter(Context, ((NotificationTargetEnumSchema)(o.Schema["NotificationTargetEnum"])).Item, cmd2);
						NotificationTargetEnumAccess.InsertNotifications(id, o.Property<NotificationTargetEnumField>("NotificationTargetEnum"));
					}
				}
				else
				{
					// Throwing here, before Commit, discards the inserted row and any folder tree
					// with the uncommitted transaction.
					throw new MxException("NotificationTargetEnum must be defined in the class Schema in order to insert notificationsetup data.");
				}

				// Commit our changes to the database
				tr.Commit();
			}
		}

		// The key is assigned only after the commit succeeds, so a failed create leaves the
		// object's key unchanged.
		o.Key.Assign(id);
		// Create returns true once the record is committed.
		return true;
	}

	/// <summary>
	/// Fills the object from the first row matching the key and returns false when no row matches.
	/// </summary>
	public bool Read(INotificationSetupObject o, IScope scope, NotificationSetupKey key)
	{

		using (var cmd = Connection.CreateCommand())
		{
			var sql = new StringBuilder(1024);

			var query = new SchemaColumnMapper(Context, cmd, null);
			query.OnBeforeBuild(true);
			FieldList = query.BuildMultiValueProperties(o.Schema, scope);

			var subquery = query.ToSql(new MxInt32KeyClause("NotificationSetup", o.Schema["NotificationSetupKey"] as KeySchema, key));

			query.AppendSelect(sql);
			query.AppendTableHeader(sql);
			query.AppendBlock2(sql, subquery);

			cmd.CommandText = sql.ToString();

			using (var reader = cmd.ExecuteReader())
			{
				if (reader.HasRows && reader.Read())
				{
					FillObject(i => reader[i], scope, (NotificationSetupObject)o);
					return true;
				}
			}
		}

		return false;
	}

	public bool Update(INotificationSetupObject o, IScope scope)
	{
		if (o == null)
			throw new ObjectNotFoundException(StringTableLoader.GetString(53485), ErrorCode.InvalidParameter);

		object[] newVal;
		object[] oldVal;

		if (!o.Key.HasValue)
			throw new InvalidKeyException(o.Schema, null);

		var NotificationSetupSecHandler = new Security.NotificationSetupSecHandler(securityContext);
		if (!NotificationSetupSecHandler.CanUpdate())
			throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);

		// The stored row is loaded first; a key with no row throws ObjectNotFoundException.
		oldVal = LoadValues(o.Schema, o.Key);
		if (oldVal == null)
			throw new ObjectNotFoundException(o.Schema, o.Key);

		using (new AccessBase.ProcessLock(Connection, GetType().FullName))
		{
			using (var tr = Connection.BeginTransaction())
			using (var cmd = new SqlCommand("", Connection, tr))
			{
				int oldFolderKey;
				int newFolderKey;

				var sql = new StringBuilder(1024);
				var query = new SchemaColumnMapper(Context, cmd, StringTableLoader.GetString(189233)) { SearchMode = false };
				query.OnBeforeBuild(true);

				// newVal starts as a copy of the stored row, so columns outside the scope compare
				// equal and are left out of the UPDATE.
				newVal = (object[])oldVal.Clone();
				// Each scoped property must exist in the schema, otherwise this throws; properties
				// the mapper resolves to no column are skipped.
				foreach (var prop in scope.GetScope())
				{
					MxFieldSchema pds = o.Schema[prop] as MxFieldSchema;
					if (pds == null)
						throw new InvalidOperationException("NotificationTargetEnum must be defined in the class Schema in order to insert notificationsetup data.");

					var newColInfo = query.ResolveFieldType(pds, scope.GetPropertyScope(prop));
					if (newColInfo == null)
						continue;

					newColInfo.WriteFrom((idx, val) => newVal[idx] = val, o[newColInfo.ID]);
				}

				// A folder key of 0 means the record has no folder.
				oldFolderKey = SecureRecordBase.DataColumn.ReadInt32(idx => oldVal[idx], query.FindOrAddField(StringTableLoader.GetString(189350)), 0);
				newFolderKey = oldFolderKey;

				// Old 0 with a value present allocates a new key; old 42 with no value sets 0 and
				// nulls the column; old 42 with a value present keeps 42.
				if (o.HasProperty("ContactFolder"))
				{
					if (o.HasPropertyValue("ContactFolder"))
					{
						if (oldFolderKey == 0)
						{
							newFolderKey = (int)AccessBase.NextIdentifierForType(cmd, 125);
						}
					}
					else if (oldFolderKey != 0)
					{
						newFolderKey = 0;
					}

					if (newFolderKey != oldFolderKey)
					{
						if (newFolderKey != 0)
						{
							SecureRecordBase.DataColumn.SetIntColumn(newFolderKey, query.FindOrAddField(StringTableLoader.GetString(189350)), (idx, val) => newVal[idx] = val);
						}
						else
						{
							SecureRecordBase.SetNull(query.FindOrAddField(StringTableLoader.GetString(189350)), (idx, val) => newVal[idx] = val);
						}
					}
				}

				string subquery = query.ToSql(new MxInt32KeyClause("NotificationSetup", o.Schema["NotificationSetupKey"] as KeySchema, o.Key));

				// When no column differs, no UPDATE is sent, but the folder tree and targets below
				// are still processed.
				if (query.TryAppendChangedColumns(sql, newVal, oldVal, null))
				{
					query.AppendTableHeader(sql);
					query.AppendBlock2(sql, subquery);

					cmd.CommandText = sql.ToString();

					cmd.ExecuteNonQuery();
				}

				// The old tree is deleted before the new one is built, so with an unchanged key of
				// 42 the tree is rebuilt under 42.
				if (o.HasProperty("ContactFolder"))
				{
					var currFolderRef = new SearchQueryBuilder(Context, cmd, null) { SearchMode = false };
					currFolderRef.OnBeforeBuild(true);

					if (oldFolderKey != 0)
					{
						currFolderRef.DeleteById(oldFolderKey);
					}
					if (newFolderKey != 0)
					{
						currFolderRef.BuildRootClause(newFolderKey, o.Property<IClauseField>("ContactFolder").Value);
					}
				}

				// Here the property only has to exist, whereas Create throws when it has no value.
				if (o.HasProperty("NotificationTargetEnum"))
				{
					using (var cmd2 = new SqlCommand("", Connection, tr))
					{
						var NotificationTargetEnumAccess = new NotificationWriter(Context, ((NotificationTargetEnumSchema)(o.Schema["NotificationTargetEnum"])).Item, cmd2);
						NotificationTargetEnumAccess.SynchronizeNotifications(o.Key.Id, o.Property<NotificationTargetEnumField>("NotificationTargetEnum"));
					}
				}

				// Commit our changes to the database
				tr.Commit();
			}
		}
		// Failures surface as exceptions, so a normal return is always true.
		return true;
	}

	public void Delete(INotificationSetupObject o)
	{
		var NotificationSetupSecHandler = new Security.NotificationSetupSecHandler(securityContext);

		bool canDelete = NotificationSetupSecHandler.CanDelete();
		if (!canDelete)
			throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);

		object[] oldVal = LoadValues(o.Schema, o.Key);

		using (new AccessBase.ProcessLock(Connection, GetType().FullName))
		{
			using (var tr = Connection.BeginTransaction())
			using (var cmd = new SqlCommand("", Connection, tr))
			{
				var oldFolderRef = new SearchQueryBuilder(Context, cmd, null) { SearchMode = false };

				// Slot 7 of the stored row is read as the folder key, defaulting to 0 for no
				// folder.
				int oldFolderKey = SecureRecordBase.DataColumn.ToInt32Value(oldVal[7], 0);
				if (oldFolderKey != 0)
				{
					// The folder tree is removed before the record, inside the same transaction.
					oldFolderRef.DeleteById(oldFolderKey);
				}

				var sql = new StringBuilder(1024);

				var query = new SchemaColumnMapper(Context, cmd, null);

				query.AppendAlias(sql);
				query.AppendTableHeader(sql);
				query.AppendBlock2(sql, query.ToSql(new MxInt32KeyClause("NotificationSetup", o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key)));

				cmd.CommandText = sql.ToString(); // Delete notificationsetup record from the database
				cmd.ExecuteNonQuery();

				// Commit our changes to the database
				tr.Commit();
			}
		}
	}

	/// <summary>
	/// Deletes every record that the clause matches, in one transaction after the delete
	/// permission check.
	/// </summary>
	public void Delete(Clause q)
	{
		var NotificationSetupSecHandler = new Security.NotificationSetupSecHandler(securityContext);
		if (!NotificationSetupSecHandler.CanDelete())
			throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, "NotificationSetup");

		// The using blocks dispose in reverse order, so the transaction ends before the process
		// lock is released.
		using (new AccessBase.ProcessLock(Connection, GetType().FullName))
		using (var tr = Connection.BeginTransaction())
		using (var cmd = new SqlCommand("", Connection, tr))
		{
			var sql = new StringBuilder(1024);
			var query = new SchemaColumnMapper(Context, cmd, null);
			query.AppendAlias(sql);
			query.AppendTableHeader(sql);
			// The caller's clause becomes the WHERE block, so one statement removes every matching
			// row.
			query.AppendBlock2(sql, query.ToSql(q));
			cmd.CommandText = sql.ToString();
			cmd.ExecuteNonQuery();
			tr.Commit();
		}
	}

	/// <summary>
	/// Returns the row's raw values in reader column order, or null when the key matches no row.
	/// </summary>
	public object[] LoadValues(NotificationSetupSchema o, NotificationSetupKey key)
	{
		object[] newVal = null;

		using (var cmd = Connection.CreateCommand())
		{

			var sql = new StringBuilder(1024);

			var query = new SchemaColumnMapper(Context, cmd, null);

			query.OnBeforeBuild(true);

			query.AppendSelect(sql);
			query.AppendTableHeader(sql);

			var subquery = query.ToSql(new MxInt32KeyClause("NotificationSetup", o[StringTableLoader.GetString(16879)] as KeySchema, key));

			query.AppendBlock2(sql, subquery);

			cmd.CommandText = sql.ToString();

			using (var reader = cmd.ExecuteReader())
			{
				if (reader.HasRows && reader.Read())
				{
					// The array length follows the reader's column count, not the schema.
					newVal = new object[reader.FieldCount];
					reader.GetValues(newVal);
				}
			}
		}
		return newVal;
	}

	/// <summary>
	/// Handlers are built from this field on each call, so a new context applies to later
	/// operations.
	/// </summary>
	public void SetSecurity(Security.ISecContext sctx)
	{
		securityContext = sctx;
	}
}
#pragma warning restore 1591
