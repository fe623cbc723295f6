/*
 * Writes group records and their member audit entries inside a caller's SqlTransaction. Create
 * inserts a row from the object's values, fills the values a second time, and updates the new row
 * by its UID key if anything differs. Update loads the current row, overlays the values of the
 * fields in scope and writes only the changed columns; Delete removes the row. Both Update and
 * Delete read member NUIDs through LoadNuids and run an audit command for each affected NUID, and
 * Delete runs one more for the group UID. Each statement is assembled by a SecGroupSqlWriter.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

/// <summary>
/// SecGroupSchema data access object.
/// </summary>
internal class SecGroupMemberAccess : SecGroupRecordBase, ISecGroupMemberAccess {

	#region Construction
	public SecGroupMemberAccess(IAccessContext context, Action<ISecGroupMemberAccess> action = null)
		: base(context) {
	}
	#endregion

	#region Create
	/// <summary>
	/// Values are filled twice: before the insert, and again afterwards with the final argument
	/// true. A second statement, keyed on the UID, is issued only when TryAppendChangedColumns
	/// finds differences between the two passes. Always returns true; failures surface as
	/// exceptions.
	/// </summary>
	public bool Create(ISecGroupObject o, IScope scope, SqlTransaction t) {
		// Make sure the UID is stored in uppercase.
		o.Key.Assign(o.Key.Uid.ToUpperInvariant());

		using (var cmd = new SqlCommand(string.Empty, t.Connection, t)) {
			var returns = new List<SecureRecordBase.DataColumn>();
			var sb = new StringBuilder(2048);

			var sql = new SecGroupSqlWriter(Context, cmd, StringTableLoader.GetString(146617));
			sql.OnBeforeBuild(true);

			columns = sql.BuildMultiValueProperties(o.Schema, scope);
			object[] valuesDb = new object[sql.ColumnCount()];

			WriteAuditValues(o, t, sql, valuesDb);
			FillValues(o, scope, valuesDb, false);

			// The insert lists this one column in returns, passed to AppendColumnsAndValues.
			returns.Add(sql.FindOrAddField(StringTableLoader.GetString(46830)));

			sql.AppendColumnsAndValues(sb, valuesDb, returns);

			cmd.CommandText = sb.ToString();

			Convert.ToInt32(cmd.ExecuteScalar());

			object[] valuesFromDb = new object[sql.ColumnCount()];
			WriteAuditValues(o, t, sql, valuesFromDb);
			FillValues(o, scope, valuesFromDb, true);

			sb.Clear();

			if (sql.TryAppendChangedColumns(sb, valuesFromDb, valuesDb, returns)) {
				sql.AppendTableHeader(sb);

				sql.AppendBlock2(sb, sql.ToSql(
					new UidKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key)));
				cmd.CommandText = sb.ToString();
				Convert.ToInt32(cmd.ExecuteScalar());
			}

			return true;
		}
	}
	#endregion

	#region Read
	public bool Matches(ISecGroupObject o, IScope scope, Clause secFilter) {

		return false;
	}
	#endregion

	#region Update
	/// <summary>
	/// Throws ObjectNotFoundException when no row matches the key. The loaded row is cloned so
	/// fields keeps the stored values for comparison. Each field in scope that has a binding writes
	/// its value into the copy at its ordinal, and only differing columns are updated.
	/// </summary>
	public bool Update(ISecGroupObject o, IScope scope, SqlTransaction t) {
		object[] fields = LoadRow(o.Schema, o.Key);
		if (fields == null) {
			throw new ObjectNotFoundException(o.Schema, (MxKey)o.Key);
		}

		// Read before the update, so it can be compared with the list read again afterwards.
		var nuidsOnDb = LoadNuids(o.Key.Uid, t); // actual NUIDS in DB

		using (var cmd = new SqlCommand(string.Empty, t.Connection, t)) {
			var sb = new StringBuilder(1024);
			var sql = new SecGroupSqlWriter(Context, cmd, StringTableLoader.GetString(146617));
			sql.OnBeforeBuild(true);

			object[] valuesDb = (object[])fields.Clone();

			foreach (string id in scope.GetScope()) {
				MxFieldSchema fieldSchema = o.Schema[id];
				SecureRecordBase.ColumnBinding schemaMapping = sql.ResolveFieldType(fieldSchema, scope.GetPropertyScope(id));
				if (schemaMapping == null) {
					continue;
				}
				schemaMapping.WriteFrom(delegate(int i, object oo) {
					valuesDb[i] = oo;
				}, o[schemaMapping.ID]);
			}

			if (sql.TryAppendChangedColumns(sb, valuesDb, fields, null)) {
				sql.AppendTableHeader(sb);
				sql.AppendBlock2(sb, sql.ToSql(
					new UidKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key)));
				cmd.CommandText = sb.ToString();
				cmd.ExecuteNonQuery();
			}
		}

		// write member audit
		var nuidsOnObject = LoadNuids(o.Key.Uid, t);

		// NUIDs are compared case-insensitively by upper-casing them. A NUID found on only one
		// side is queued for an audit command. Example: before {a, B} and after {b, C} gives A and
		// C.
		var fromDb = new HashSet<string>();
		var fromObject = new HashSet<string>();
		var rebuildMembers = new List<string>();

		foreach (string nuid in nuidsOnDb) {
			if (!fromDb.Contains(nuid.ToUpperInvariant())) {
				fromDb.Add(nuid.ToUpperInvariant());
			}
		}
		foreach (string nuid in nuidsOnObject) {
			if (!fromObject.Contains(nuid.ToUpperInvariant())) {
				fromObject.Add(nuid.ToUpperInvariant());
			}
		}

		// find differences
		foreach (string nuidDb in nuidsOnDb) {
			if (!fromObject.Contains(nuidDb.ToUpperInvariant())) {
				rebuildMembers.Add(nuidDb.ToUpperInvariant());
			}
		}
		foreach (string nuidObj in nuidsOnObject) {
			if (!fromDb.Contains(nuidObj.ToUpperInvariant())) {
				rebuildMembers.Add(nuidObj.ToUpperInvariant());
			}
		}

		// clear all changed NUID members
		foreach (string nuidChg in rebuildMembers) {
			// Exceptions from one audit command are caught and ignored, so the remaining NUIDs are
			// still processed and Update returns true.
			try {
				using (var audit_cmd = new SqlCommand(@"", t.Connection, t)) {
					audit_cmd.CommandText = StringTableLoader.GetString(146501);
					audit_cmd.Parameters.Add(new SqlParameter(StringTableLoader.GetString(133114), nuidChg));

					audit_cmd.ExecuteNonQuery();
				}
			}
			catch (Exception) {
			}
		}

		return true;
	}
	#endregion

	#region Delete
	public bool Delete(ISecGroupObject o, SqlTransaction t) {
		// returns NUIDs before deleting
		var entities = LoadNuids(o.Key.Uid, t);

		using (var cmd = new SqlCommand(string.Empty, t.Connection, t)) {
			var sb = new StringBuilder(1024);
			var sql = new SecGroupSqlWriter(Context, cmd, StringTableLoader.GetString(146617));
			sql.AppendAlias(sb);
			sql.AppendTableHeader(sb);

			sql.AppendBlock2(sb, sql.ToSql(
					new UidKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key)));

			cmd.CommandText = sb.ToString();
			cmd.ExecuteNonQuery();
		}

		// write member audit
		foreach (var nuid in entities) {
			try {
				using (var audit_cmd = new SqlCommand(@"", t.Connection, t)) {
					audit_cmd.CommandText = StringTableLoader.GetString(146501);
					audit_cmd.Parameters.Add(new SqlParameter(StringTableLoader.GetString(133114), nuid));

					audit_cmd.ExecuteNonQuery();
				}
			}
			catch (Exception) {
			}
		}

		// A final audit command runs with the group UID itself as its parameter.
		try {
			using (var audit_cmd = new SqlCommand(@"", t.Connection, t)) {
				audit_cmd.CommandText = StringTableLoader.GetString(146538);
				audit_cmd.Parameters.Add(new SqlParameter(StringTableLoader.GetString(133114), o.Key.Uid));

				audit_cmd.ExecuteNonQuery();
			}
		}
		catch (Exception) {
		}

		return true;
	}
	#endregion

	#region Common ADO
	/// <summary>
	/// Return NUID values based on provided UID
	/// </summary>
	private List<string> LoadNuids(string uid, SqlTransaction t) {
		var _NUIDS = new List<string>();

		// Reads the first column of each result row as a string. Any exception leaves the list as
		// collected so far, possibly empty, instead of reaching the caller.
		using (SqlCommand cmd = new SqlCommand(string.Empty, t.Connection, t)) {
			try {
				cmd.CommandText = StringTableLoader.GetString(146459);

				// uid parameter
				cmd.Parameters.Add(new SqlParameter(StringTableLoader.GetString(133114), uid));

				using (var reader = cmd.ExecuteReader()) {
					if (reader.HasRows) {
						while (reader.Read()) {
							string nuid = reader.GetString(0);
							_NUIDS.Add(nuid);
						}
					}
				}

			}
			catch (Exception) {
			}
		}

		return _NUIDS;
	}

	/// <summary>
	/// Selects the row matching the UID key through a command created on Connection and returns the
	/// first row's values, or null when no row matches; Update treats null as not found.
	/// </summary>
	internal object[] LoadRow(SecGroupSchema s, SecGroupKey k) {
		object[] values = null;
		using (var cmd = Connection.CreateCommand()) {
			var sb = new StringBuilder(2048);
			var sql = new SecGroupSqlWriter(Context, cmd, StringTableLoader.GetString(146617));
			sql.OnBeforeBuild(true);
			sql.AppendSelect(sb);
			sql.AppendTableHeader(sb);
			sql.AppendBlock2(sb, sql.ToSql(
				new UidKeyClause(StringTableLoader.GetString(18245), s[StringTableLoader.GetString(16879)] as KeySchema, k)));

			cmd.CommandText = sb.ToString();
			using (var reader = cmd.ExecuteReader()) {
				// It should be only one result.
				if (reader.HasRows && reader.Read()) {
					values = new object[reader.FieldCount];
					reader.GetValues(values);
				}
			}
		}
		return values;
	}
	#endregion
}
