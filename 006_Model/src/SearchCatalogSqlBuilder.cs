/*
 * Builds the SQL pieces a query layer needs for one table. It maps identifiers to physical column
 * names and typed column definitions, turns query clauses into WHERE conditions, and converts a
 * stored type value back to an entity type when rows are read. ResolveColumnName translates an
 * incoming identifier, CreateField gives each resulting name its SQL type, flag and length, and
 * ResolveFieldType picks a binding for each field schema or defers to the base builder.
 * ToSqlWithOption combines the caller's clause with a fixed type condition and, unless the context
 * is privileged, a condition on the current user id. All literal SQL text and names come from
 * StringTableLoader lookups.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using ECode = Valraria.Model.ErrorCode;

/// <summary>
/// SecGroup Schema mapping
/// </summary>
internal class SearchCatalogSqlBuilder : SqlClauseBuilder {

	#region Populated Values
	/// <summary>
	/// When the field's code matches one specific key, the sort becomes two order terms on two
	/// columns. Both use the requested direction and are joined by a separator from the string
	/// table. Any other field gets the base builder's sort.
	/// </summary>
	internal override string BuildSortExpression(MxFieldSchema f, ReadOption.FieldSortOrder fso) {
		if (f.Code.Equals(StringTableLoader.GetString(16879))) {
			return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(146859)), fso.Direction) + StringTableLoader.GetString(30457) + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(146878)), fso.Direction);
		} else {
			return base.BuildSortExpression(f, fso);
		}
	}
	#endregion

	#region WHERE clause
	/// <summary>
	/// Sub-conditions are collected in a fixed order: the translated caller clause (skipped when
	/// query is null), a condition on the type column, then the user restriction. JoinNonEmpty
	/// joins them with a connector from the string table, so a null query still yields the type
	/// condition.
	/// </summary>
	public override string ToSqlWithOption(Clause query, ReadOption op) {
		var subClauses = new List<string>();

		if (query != null) {
			subClauses.Add(ToSql(query));
		}

		SecureRecordBase.DataColumn type = FindOrAddField(StringTableLoader.GetString(90798));
		subClauses.Add(string.Format(StringTableLoader.GetString(146759), type.Name));

		// A context with ImGod set gets no user-id condition added.
		if (!Context.ImGod) {
			subClauses.Add(FormatUserIdCondition(Context.CurrentUserId));
		}

		return JoinNonEmpty(StringTableLoader.GetString(34658), subClauses);
	}

	/// <summary>
	/// Two field ids get their own condition builders, and each cast assumes the clause for that id
	/// is of the matching clause class. A clause of another class throws InvalidCastException.
	/// Every other field is handled by the base builder.
	/// </summary>
	protected override void AppendFieldClause(StringBuilder where, FieldClause field) {
		bool type = FieldCode.Equals(field.Code.FID, StringTableLoader.GetString(146769));
		if (type) {
			where.Append(BuildSearchCatalogKeyCondition((SearchCatalogKeyClause)field));
		} else if (FieldCode.Equals(field.Code.FID, StringTableLoader.GetString(146796))) {
			where.Append(BuildIntegerCondition((IntegerClause)field));
		} else {
			base.AppendFieldClause(where, field);
		}
	}

	/// <summary>
	/// Accepts only one operator, and requires both the clause and every item in it to have a
	/// value; otherwise it throws with the matching error code. Only LowerItem is used: its Id and
	/// its Type cast to int are added to Command as parameters for two columns. The parameter names
	/// returned are then placed into a format string next to those column names.
	/// </summary>
	public string BuildSearchCatalogKeyCondition(SearchCatalogKeyClause field) {
		if (field.OP != StringTableLoader.GetString(18245)) {
			throw new SqlFieldQueryException(ECode.QueryInvalidOperator, field);
		}

		if (!field.HasValue || field.Items.Exists(i => !i.HasValue)) {
			throw new SqlFieldQueryException(ECode.QueryNullValue, field);
		}

		SecureRecordBase.DataColumn type = FindOrAddField(StringTableLoader.GetString(146694));
		SecureRecordBase.DataColumn entityType = FindOrAddField(StringTableLoader.GetString(16571));
		string typeName = FindOrAddField(StringTableLoader.GetString(146694)).Name;
		string entityTypeName = FindOrAddField(StringTableLoader.GetString(16571)).Name;

		return string.Format(StringTableLoader.GetString(68218)
			, typeName, AddParameterForField(Command, type, field.LowerItem.Id, null)
			, entityTypeName, AddParameterForField(Command, entityType, (int)field.LowerItem.Type, null));
	}

	/// <summary>
	/// Converts an integer clause to an SQL condition on the catalog type column.
	/// </summary>
	public string BuildIntegerCondition(IntegerClause field) {
		// The integer value is converted with SearchCatalogSchema.EntityType2Type and formatted
		// into the SQL text together with the type column's name.
		SecureRecordBase.DataColumn type = FindOrAddField(StringTableLoader.GetString(90798));
		return string.Format(StringTableLoader.GetString(93424)
			, type.Name
			, SearchCatalogSchema.EntityType2Type(field.Value)
			);
	}
	#endregion

	#region Internal
	/// <summary>
	/// Qualifies the condition with ClauseContext.AliasOrName so it matches the alias the table is
	/// queried under; userId is inserted into the format string as given.
	/// </summary>
	internal string FormatUserIdCondition(string userId) {
		return string.Format(StringTableLoader.GetString(115213), ClauseContext.AliasOrName, userId);
	}
	#endregion

	#region Construction
	/// <summary>
	/// The table name comes from the string table; alias defaults to SC and is handed to the base
	/// builder with it.
	/// </summary>
	public SearchCatalogSqlBuilder(IAccessContext ctx, SqlCommand cmd, string alias = "SC")
		: base(ctx, cmd, StringTableLoader.GetString(146657), alias) {
	}

	/// <summary>
	/// Gives each physical column name its definition: SqlDbType, a boolean flag, and a length,
	/// where -1 is passed for the non-string types. Unlisted names throw NotImplementedException.
	/// Every name ResolveColumnName returns is listed here, so a new mapping there needs a matching
	/// entry here.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(string field, int ordinal) {
		if (field == StringTableLoader.GetString(33363) || field == StringTableLoader.GetString(146694)) {
			return new SecureRecordBase.DataColumn(ClauseContext, field, ordinal, SqlDbType.Int, false, -1);
		}
		if (field == StringTableLoader.GetString(33748) || field == StringTableLoader.GetString(33732)) {
			return new SecureRecordBase.DataColumn(ClauseContext, field, ordinal, SqlDbType.Decimal, true, -1);
		}
		if (field == StringTableLoader.GetString(36174) || field == StringTableLoader.GetString(34398) || field == StringTableLoader.GetString(33485)) {
			return new SecureRecordBase.DataColumn(ClauseContext, field, ordinal, SqlDbType.VarChar, true, 12);
		}
		if (field == StringTableLoader.GetString(26176) || field == StringTableLoader.GetString(146697) || field == StringTableLoader.GetString(90798)
			|| field == StringTableLoader.GetString(146716) || field == StringTableLoader.GetString(43934) || field == StringTableLoader.GetString(107423)) {
			return new SecureRecordBase.DataColumn(ClauseContext, field, ordinal, SqlDbType.Int, true, -1);
		}
		if (field == StringTableLoader.GetString(26185)) {
			// This column is an expression formatted with the alias or table name rather than a
			// plain column of this table.
			return new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(146725), ClauseContext.AliasOrName), field, ordinal, SqlDbType.Int, true, -1);
		}
		if (field == StringTableLoader.GetString(87391)) {
			return new SecureRecordBase.DataColumn(ClauseContext, field, ordinal, SqlDbType.VarChar, false, 50);
		}
		if (field == StringTableLoader.GetString(34389)) {
			return new SecureRecordBase.DataColumn(ClauseContext, field, ordinal, SqlDbType.SmallInt, true, -1);
		}
		if (field == StringTableLoader.GetString(26307)) {
			return new SecureRecordBase.DataColumn(ClauseContext, field, ordinal, SqlDbType.VarChar, true, 255);
		}
		if (field == StringTableLoader.GetString(43960)) {
			// This column comes from a second named source fetched with GetOrCreateField, which
			// uses CreateDefaultColumnError as the factory when that source is absent. It is read
			// under a fixed column name from the string table, not under field.
			return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43150), CreateDefaultColumnError)
				, StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);
		}

		throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), field));
	}
	#endregion

	#region Schema Mapping
	/// <summary>
	/// Clause schemas, SecAccess2LvlSchema and one specific field id all return null, meaning no
	/// column binding. One code gets an EntityTypeColumn and one field id a string mapping; the
	/// casts there throw if the schema is of another class. Everything else goes to the base
	/// builder.
	/// </summary>
	internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema fs, IScope s) {
		SecureRecordBase.ColumnBinding la = null;
		if (fs is ClauseSchema) {
		} else if (fs.Code.Equals(StringTableLoader.GetString(163305))) {
			la = CreateEntityTypeColumn((EntityTypeSchema)fs);
		} else if (fs is SecAccess2LvlSchema) {
		} else if (FieldCode.Equals(fs.Code.FID, StringTableLoader.GetString(146738))) {
		} else if (FieldCode.Equals(fs.Code.FID, StringTableLoader.GetString(146637))) {
			la = CreateStringMapping((StringSchema)fs);
		} else {
			la = base.ResolveFieldType(fs, s);
		}

		return la;
	}

	/// <summary>
	/// Binds the field's id to the column found or added for its schema, so reads go through
	/// EntityTypeColumn.ReadInto.
	/// </summary>
	private SecureRecordBase.ColumnBinding CreateEntityTypeColumn(EntityTypeSchema field) {
		return new EntityTypeColumn(field.Code.ID, GetOrAddFieldBySchema(field, true));
	}

	internal SqlClauseBuilder.StringAccessor CreateStringMapping(StringSchema field) {
		// The passed schema is not used: every string field resolved this way binds to the same
		// column, with an empty string as DefaultValue.
		return new SqlClauseBuilder.StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(18395), true)) { DefaultValue = "" };
	}
	#endregion

	#region Column Mapping
	/// <summary>
	/// Lower-cases the identifier with ModelHelpers.ToSysLower and then maps it to a physical
	/// column name; several columns accept two alternative identifiers. Any identifier not listed
	/// returns null.
	/// </summary>
	protected override string ResolveColumnName(string c) {
		string columnId = ModelHelpers.ToSysLower(c);

		if (columnId == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);
		if (columnId == StringTableLoader.GetString(146859)) return StringTableLoader.GetString(146694);
		if (columnId == StringTableLoader.GetString(41054)) return StringTableLoader.GetString(33732);
		if (columnId == StringTableLoader.GetString(46814)) return StringTableLoader.GetString(33748);
		if (columnId == StringTableLoader.GetString(46756)) return StringTableLoader.GetString(36174);
		if (columnId == StringTableLoader.GetString(46097) || columnId == StringTableLoader.GetString(49812)) return StringTableLoader.GetString(43934);
		if (columnId == StringTableLoader.GetString(52229) || columnId == StringTableLoader.GetString(87405)) return StringTableLoader.GetString(87391);
		if (columnId == StringTableLoader.GetString(146878)) return StringTableLoader.GetString(26176);
		if (columnId == StringTableLoader.GetString(146684)) return StringTableLoader.GetString(26185);
		if (columnId == StringTableLoader.GetString(146683)) return StringTableLoader.GetString(146697);
		if (columnId == StringTableLoader.GetString(146574)) return StringTableLoader.GetString(146716);
		if (columnId == StringTableLoader.GetString(29200) || columnId == StringTableLoader.GetString(91896)) return StringTableLoader.GetString(90798);
		if (columnId == StringTableLoader.GetString(46305)) return StringTableLoader.GetString(34389);
		if (columnId == StringTableLoader.GetString(46314)) return StringTableLoader.GetString(34398);
		if (columnId == StringTableLoader.GetString(134607)) return StringTableLoader.GetString(107423);
		if (columnId == StringTableLoader.GetString(46094)) return StringTableLoader.GetString(33485);
		if (columnId == StringTableLoader.GetString(66151)) return StringTableLoader.GetString(26307);
		if (columnId == StringTableLoader.GetString(44003)) return StringTableLoader.GetString(43960);

		return null;
	}

	/// <summary>
	/// Four schema codes map straight to column names. Any other code goes through
	/// ResolveColumnName using its ID and can therefore yield null.
	/// </summary>
	protected override string FormatValue(MxFieldSchema fieldSchema) {
		if (fieldSchema.Code.Equals(StringTableLoader.GetString(17855))) {
			return StringTableLoader.GetString(87391);
		} else if (fieldSchema.Code.Equals(StringTableLoader.GetString(163305))) {
			return StringTableLoader.GetString(90798);
		} else if (fieldSchema.Code.Equals(StringTableLoader.GetString(54522))) {
			return StringTableLoader.GetString(33485);
		} else if (fieldSchema.Code.Any(new string[] { StringTableLoader.GetString(146583) })) {
			return StringTableLoader.GetString(146697);
		}

		return ResolveColumnName(fieldSchema.Code.ID);
	}
	#endregion

	#region Standardized rule processing
	/// <summary>
	/// Requires three columns by identifier; the first and last are the two columns that
	/// BuildSortExpression expands a key sort into.
	/// </summary>
	public void AddAuditColumns() {
		RequireField(StringTableLoader.GetString(146859));
		RequireField(StringTableLoader.GetString(29200));
		RequireField(StringTableLoader.GetString(146878));
	}

	/// <summary>
	/// Builds an aliased name whose expression formats the table alias or name, the column name and
	/// the given value together.
	/// </summary>
	protected SecureRecordBase.TypedAliasedName CreateColumnError(string name, string value) {
		return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(43081)
			, name
			, string.Format(StringTableLoader.GetString(43103), ClauseContext.AliasOrName, name, value)
			);
	}

	/// <summary>
	/// Supplies a fixed column name from the string table as the value; this is the factory
	/// CreateField passes to GetOrCreateField.
	/// </summary>
	private SecureRecordBase.TypedAliasedName CreateDefaultColumnError(string name) {
		return CreateColumnError(name, StringTableLoader.GetString(33485));
	}
	#endregion

	/// <summary>
	/// Maps a catalog type column to the entity type of a field.
	/// </summary>
	internal class EntityTypeColumn : SecureRecordBase.ColumnBinding {
		private int? defaultValue;
		protected SecureRecordBase.DataColumn column;

		public SecureRecordBase.DataColumn Column {
			get {
				return column;
			}
		}

		public int? DefaultValue {
			get {
				return defaultValue;
			}
			set {
				defaultValue = value;
			}
		}

		/// <summary>
		/// With the default of 1, a NULL read yields 1 unless DefaultValue is later set to null.
		/// </summary>
		public EntityTypeColumn(string id, SecureRecordBase.DataColumn column)
			: base(id) {
			this.column = column;
			DefaultValue = 1;
		}

		/// <summary>
		/// value is expected to be a RefIntegerField. A NULL becomes DefaultValue, or throws
		/// MxInvalidCastException when there is none. Otherwise the raw value is read as an int
		/// (falling back to 0) and converted with Type2EntityType. A result of 0 counts as
		/// unsupported and throws MxNotSupportedException.
		/// </summary>
		public override void ReadInto(Func<int, object> getValue, IValue value) {
			RefIntegerField field = value as RefIntegerField;
			object raw = getValue(Column.Ordinal);

			if (DBNull.Value.Equals(raw)) {
				if (DefaultValue.HasValue) {
					field.Value = DefaultValue.Value;
					return;
				}
				throw new MxInvalidCastException(raw, StringTableLoader.GetString(116713), (string)null);
			}

			int type = SecureRecordBase.DataColumn.ToInt32Value(raw, 0);
			int entityType = SearchCatalogSchema.Type2EntityType(type);
			if (entityType != 0) {
				field.Value = entityType;
				return;
			}
			throw new MxNotSupportedException(StringTableLoader.GetString(146587), StringTableLoader.GetString(16571), type);
		}

		/// <summary>
		/// Writes nothing, so this binding only ever reads.
		/// </summary>
		public override void WriteFrom(Action<int, object> setValue, IValue value) {
		}

		/// <summary>
		/// Replaces the held column with the one the builder resolves for the new source, so later
		/// reads use that column's ordinal.
		/// </summary>
		public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> map = null) {
			column = builder.ResolveFieldReference(source, column, map);
		}
	}
}
