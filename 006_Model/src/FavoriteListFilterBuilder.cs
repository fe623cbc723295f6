/*
 * Turns favorite-list queries into SQL filter text and maps schema fields to column bindings for
 * reading rows. ToSqlWithOption always starts with a term built from the context alias, then adds
 * the caller's clause and, unless the context is privileged, the user filter. ResolveFieldType
 * sends each schema code to its own binding. RelatedToColumn converts stored values with
 * FavoriteListSchema on read and write, and AppendIntegerClause applies the same write-side
 * conversion to filter values. EntityKeyColumn reads the entity type from each row and runs a
 * separate lookup query to fill a key collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Access;

internal class FavoriteListFilterBuilder : QueryBuilderBase {
    /// <summary>
    /// The alias defaults to FL, matching FavoriteListBase.
    /// </summary>
    public FavoriteListFilterBuilder(IAccessContext context, SqlCommand command, string abbrev = "FL") : base(context, command, abbrev) {}

    public override string ToSqlWithOption(Clause clause, ReadOption option)
    {
        var listTerms = new List<string>();

        // This term is added unconditionally and is built from the alias alone. The clause and
        // user filter follow it, joined by the same separator FavoriteListBase uses.
        listTerms.Add(string.Format(StringTableLoader.GetString(107590), ClauseContext.AliasOrName));

        if (clause != null)
            listTerms.Add(ToSql(clause));

        // The current user's filter, formatted with quote doubling as FavoriteListBase does.
        if (!this.Context.ImGod)
            listTerms.Add(FormatUserFilter(Context.CurrentUserId));

        if (listTerms.Count == 0)
            return "";

        return JoinNonEmpty(StringTableLoader.GetString(34658), listTerms);
    }

    /// <summary>
    /// For the related-to schema code, the clause value is passed through EntityType2RelatedTo
    /// before it is bound. The filter therefore compares in the same stored form that
    /// RelatedToColumn.WriteFrom writes. All other integer clauses use the base handling.
    /// </summary>
    public override void AppendIntegerClause(StringBuilder sql, IntegerClause clause) {
        if (clause.Schema.Code.Any(new string[] { StringTableLoader.GetString(31988) })) {
            new SqlClauseBuilder.DelegateValueBinding<IntegerClause, IIntegerValue>(this, FindFieldBySchema(clause.Schema)) {
                GetValue = x => FavoriteListSchema.EntityType2RelatedTo(x.Value)
            }.AppendSql(sql, clause);
            return;
        }
        base.AppendIntegerClause(sql, clause);
    }

    /// <summary>
    /// The list id is written into the SQL text through a string-table template, not bound as a
    /// parameter.
    /// </summary>
    public void AppendListId(StringBuilder sql, IFavoriteListObject favListObj) {
        sql.Append(string.Format(StringTableLoader.GetString(107601), favListObj.Key.Id));
    }
    /// <summary>
    /// Same as AppendListId except for the template used.
    /// </summary>
    public void AppendListKey(StringBuilder sql, IFavoriteListObject favListObj) {
        sql.Append(string.Format(StringTableLoader.GetString(107552), favListObj.Key.Id));
    }

    #region Basic IValue Read/Write Provides (by Schema)
    /// <summary>
    /// The list key, the related-to entity type, a string, an entity-key set and two-level security
    /// access each get a dedicated binding. Each cast throws InvalidCastException if a schema
    /// carrying that code is of a different type.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope) {
        SecureRecordBase.ColumnBinding binding;
        if (schema.Code.Equals(StringTableLoader.GetString(16879)))
            binding = this.CreateInt32KeyAccessorDefault<FavoriteListKey>((MxInt32KeySchema)schema);
        else if (schema.Code.Equals(StringTableLoader.GetString(31988)))
            binding = CreateRelatedToColumn((EntityTypeSchema)schema);
        else if (schema.Code.Equals(StringTableLoader.GetString(16462)))
            binding = CreateStringColumn((StringSchema)schema);
        else if (schema.Code.Equals(StringTableLoader.GetString(29955)))
            binding = CreateEntityKeyColumn((MxEntityKeyEnum2Schema)schema);
        else if (schema.Code.Equals(StringTableLoader.GetString(29978)))
            binding = CreateSecAccessColumn((SecAccess2LvlSchema)schema);
        else
            binding = base.ResolveFieldType(schema, scope);
        return binding;
    }
    /// <summary>
    /// Binds the string schema to a fixed column that is fetched or added on demand, with an empty
    /// string as DefaultValue.
    /// </summary>
    internal SqlClauseBuilder.StringAccessor CreateStringColumn(StringSchema schema) {
        return new SqlClauseBuilder.StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(87391), true)) { DefaultValue = "" };
    }
    internal SecureRecordBase.ColumnBinding CreateRelatedToColumn(IntegerSchema schema) {
        return new RelatedToColumn(schema, GetOrAddFieldBySchema(schema, true));
    }
    /// <summary>
    /// Pairs a type-id column with an entity-type column; EntityKeyColumn.ReadInto uses the second
    /// to choose a lookup and the first as its parameter.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateEntityKeyColumn(MxEntityKeyEnum2Schema schema) {
        return new EntityKeyColumn(schema, GetOrAddField(StringTableLoader.GetString(87463), true), GetOrAddField(StringTableLoader.GetString(154317), true));
    }
    /// <summary>
    /// Four columns feed one access binding keyed by the schema's code ID.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateSecAccessColumn(SecAccess2LvlSchema schema) {
        return new SecureRecordBase.ColumnAccessBinding(schema.Code.ID,
            GetOrAddField(StringTableLoader.GetString(46756), true),
            GetOrAddField(StringTableLoader.GetString(49812), true),
            GetOrAddField(StringTableLoader.GetString(46314), true),
            GetOrAddField(StringTableLoader.GetString(46305), true));
    }
    #endregion

    #region Column Name Translations
    /// <summary>
    /// Two names are matched case-insensitively and returned in their canonical form; all others go
    /// to the base.
    /// </summary>
    protected override string ResolveColumnName(string codeName) {
        if (ModelHelpers.CaselessSysEqual(codeName, StringTableLoader.GetString(154320)))
            return StringTableLoader.GetString(154320);
        if (ModelHelpers.CaselessSysEqual(codeName, StringTableLoader.GetString(29974)))
            return StringTableLoader.GetString(29974);
        return base.ResolveColumnName(codeName);
    }
    /// <summary>
    /// Seven schema codes map to fixed column strings; every other code is resolved through
    /// ResolveColumnName with its ID.
    /// </summary>
    protected override string FormatValue(MxFieldSchema schema) {
        if (schema.Code.Equals(StringTableLoader.GetString(16879)))
            return StringTableLoader.GetString(154341);
        if (schema.Code.Equals(StringTableLoader.GetString(89460)))
            return StringTableLoader.GetString(107436);
        if (schema.Code.Equals(StringTableLoader.GetString(17855)))
            return StringTableLoader.GetString(87391);
        if (schema.Code.Equals(StringTableLoader.GetString(52229)))
            return StringTableLoader.GetString(154320);
        if (schema.Code.Equals(StringTableLoader.GetString(154351)))
            return StringTableLoader.GetString(107402);
        if (schema.Code.Equals(StringTableLoader.GetString(54522)))
            return StringTableLoader.GetString(33485);
        if (schema.Code.Equals(StringTableLoader.GetString(54517)))
            return StringTableLoader.GetString(34478);
        return ResolveColumnName(schema.Code.ID);
    }
    #endregion

    /// <summary>
    /// One name becomes a VarChar column of length 8000 over a shared name expression that
    /// GetOrCreateField builds with CreateNameField. Another becomes a tableless Int column
    /// computed from the alias. All other names use the base.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
    {
        if (name == StringTableLoader.GetString(154320))
            return new SecureRecordBase.DataColumn(
                this.GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(71516), n => CreateNameField(n)),
                StringTableLoader.GetString(87391), ordinal, SqlDbType.VarChar, true, 8000);
        if (name == StringTableLoader.GetString(29974))
            return new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(154355), ClauseContext.AliasOrName),
                StringTableLoader.GetString(29974), ordinal, SqlDbType.Int, true, -1);

        return base.CreateField(name, ordinal);
    }
    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema schema, string alias, int ordinal)
    {
        return CreateField(alias, ordinal);
    }
    /// <summary>
    /// This name is returned without base qualification, because CreateField builds its column from
    /// its own expression.
    /// </summary>
    protected override string QualifyName(MxFieldSchema schema, ref string codeID) {
        if (codeID == StringTableLoader.GetString(154320))
            return codeID;
        return base.QualifyName(schema, ref codeID);
    }
    /// <summary>
    /// Name expression formatted from the context's alias or name and the column name.
    /// </summary>
    protected SecureRecordBase.TypedAliasedName CreateNameField(string columnName) {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(112618), columnName,
            string.Format(StringTableLoader.GetString(154190), ClauseContext.AliasOrName, columnName));
    }

    /// <summary>
    /// Converts with FavoriteListSchema on each access: RelatedToEntityType on read and
    /// EntityType2RelatedTo on write.
    /// </summary>
    internal class RelatedToColumn : SqlClauseBuilder.ColumnValueWriter {
        /// <summary>
        /// Since DefaultValue is 1 here, a DBNull read yields 1. The throw in ReadInto is reached
        /// only if DefaultValue is cleared later.
        /// </summary>
        public RelatedToColumn(IntegerSchema schema, SecureRecordBase.DataColumn column) : base(schema, column) {
            DefaultValue = 1;
        }
        /// <summary>
        /// Reads the column by its ordinal; a non-DBNull raw value is converted to Int32 and then
        /// mapped back to the entity type.
        /// </summary>
        public override void ReadInto(Func<int, object> read, IValue value) {
            var field = value as IntegerField;
            var raw = read(Column.Ordinal);
            if (!DBNull.Value.Equals(raw)) {
                field.Value = FavoriteListSchema.RelatedToEntityType(SecureRecordBase.DataColumn.ToInt32Value(raw, null));
                return;
            }
            if (DefaultValue.HasValue) {
                field.Value = DefaultValue.Value;
                return;
            }
            throw new MxInvalidCastException(raw, StringTableLoader.GetString(116713), (string)null);
        }
        /// <summary>
        /// Writes the converted value boxed for the column. A field with no value always throws,
        /// using the Developer error code when its schema is not nullable.
        /// </summary>
        public override void WriteFrom(Action<int, object> write, IValue value) {
            var field = value as IntegerField;
            if (field.HasValue) {
                write(Column.Ordinal, SecureRecordBase.DataColumn.BoxIntForColumn(FavoriteListSchema.EntityType2RelatedTo(field.Value), Column));
                return;
            }
            if (!field.Schema.Nullable)
                throw new MxInvalidCastException(ErrorCode.Developer, field);
            throw new MxInvalidCastException(field);
        }
    }

    /// <summary>
    /// Fills an MxKeyEnum by querying the related records named by two columns of the current row.
    /// </summary>
    internal class EntityKeyColumn : SecureRecordBase.ColumnBinding {
        /// <summary>
        /// Taken from the schema, so ReadInto can open its own SqlRecordQuery apart from the
        /// builder's command.
        /// </summary>
        protected IAccessContext accessContext;

        public SecureRecordBase.DataColumn ColTypeId { get; protected set; }
        public SecureRecordBase.DataColumn ColEntityType { get; protected set; }

        public EntityKeyColumn(MxEntityKeyEnum2Schema schema, SecureRecordBase.DataColumn typeIdColumn, SecureRecordBase.DataColumn entityTypeColumn) : base(schema.Code.ID) {
            accessContext = schema.AContext;
            ColTypeId = typeIdColumn;
            ColEntityType = entityTypeColumn;
        }
        /// <summary>
        /// Each call opens a new query and command and disposes both on exit. A DBNull entity type
        /// adds no keys. Entity types 1, 2 and 5 each pick a lookup template; its placeholder is a
        /// parameter bound to the type-id column value, read with 0 as the default. The returned
        /// rows then go to AddKeys.
        /// </summary>
        public override void ReadInto(Func<int, object> read, IValue value) {
            var keys = value as MxKeyEnum;
            using (var query = new SqlRecordQuery(accessContext)) {
                using (var command = query.Connection.CreateCommand()) {
                    try {
                        var entityType = 0;
                        var raw = read(ColEntityType.Ordinal);
                        if (!DBNull.Value.Equals(raw)) {
                            entityType = FavoriteListSchema.RelatedToEntityType(SecureRecordBase.DataColumn.ToInt32Value(raw, null));
                            switch (entityType) {
                            case 1:
                                command.CommandText = string.Format(StringTableLoader.GetString(154172),
                                    SqlClauseBuilder.AddParameterForField(command, ColTypeId, SecureRecordBase.DataColumn.ReadInt32(read, ColTypeId, 0), null));
                                break;
                            case 2:
                                command.CommandText = string.Format(StringTableLoader.GetString(155509),
                                    SqlClauseBuilder.AddParameterForField(command, ColTypeId, SecureRecordBase.DataColumn.ReadInt32(read, ColTypeId, 0), null));
                                break;
                            case 5:
                                command.CommandText = string.Format(StringTableLoader.GetString(154795),
                                    SqlClauseBuilder.AddParameterForField(command, ColTypeId, SecureRecordBase.DataColumn.ReadInt32(read, ColTypeId, 0), null));
                                break;
                            }
                            AddKeys(keys, query.QueryObjectArrays(command), entityType);
                        }
                    } catch {
                    }
                }
            }
        }
        /// <summary>
        /// Each row gives an id string at position 0 and an int number at position 1, and rows with
        /// a null or empty id are skipped. Entity type 1, 2 or 5 picks AbEntryKey, OpportunityKey
        /// or CaseKey, so type 2 with the row ("X", 7) adds OpportunityKey("X", 7).
        /// </summary>
        protected void AddKeys(MxKeyEnum keys, IEnumerable<object[]> rows, int entityType) {
            foreach (var row in rows) {
                var id = SecureRecordBase.DataColumn.ToStringOrDefault(row[0], null);
                var number = SecureRecordBase.DataColumn.ToInt32Value(row[1], null);
                if (string.IsNullOrEmpty(id))
                    continue;
                if (entityType == 1)
                    keys.Add(new AbEntryKey(id, number));
                else if (entityType == 2)
                    keys.Add(new OpportunityKey(id, number));
                else if (entityType == 5)
                    keys.Add(new CaseKey(id, number));
            }
        }
        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> rename = null) {
        }
    }
}
