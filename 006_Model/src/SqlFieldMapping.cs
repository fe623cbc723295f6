/*
 * Maps field-mapping records to SQL columns and binds two properties that need more than a plain
 * column read. ResolveColumnName and FormatValue turn codes into column names, OnBeforeBuild marks
 * which columns to require, CreateField gives each of them a SQL type, and ResolveFieldType
 * chooses the binding for each schema property. EntityKeyMapping converts an entity-type integer
 * through FieldMappingSchema.EntityType2EntityType in both directions. EnumFieldMapping runs its
 * own query per record to load source, destination and option rows, resolving each code against
 * one of three entity schemas that it builds on first use and then caches together with their UDF
 * lists.
 */
using Valraria.Model;
using Valraria.Model.Access;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

internal class SqlFieldMapping : UdfFieldQueryBase
{
    /// <summary>
    /// The owner alias defaults to "M" and is passed to the base with a string-table name.
    /// </summary>
    public SqlFieldMapping(IAccessContext context, SqlCommand command, string owner = "M")
        : base(context, command, StringTableLoader.GetString(148361), owner) { }

    protected override string ResolveColumnName(string inCode)
    {
        // Lowercased first, so matching ignores case; two different input codes map to the same
        // column, and anything unmatched returns null.
        string code = ModelHelpers.ToSysLower(inCode);
        if (code == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);
        if (code == StringTableLoader.GetString(46192)) return StringTableLoader.GetString(33707);
        if (code == StringTableLoader.GetString(46094)) return StringTableLoader.GetString(33485);
        if (code == StringTableLoader.GetString(46725)) return StringTableLoader.GetString(33634);
        if (code == StringTableLoader.GetString(72709)) return StringTableLoader.GetString(70255);
        if (code == StringTableLoader.GetString(90875)) return StringTableLoader.GetString(34304);
        if (code == StringTableLoader.GetString(30242) || code == StringTableLoader.GetString(148383)) return StringTableLoader.GetString(98793);
        if (code == StringTableLoader.GetString(66151)) return StringTableLoader.GetString(26307);
        return null;
    }

    /// <summary>
    /// Three schema codes are mapped straight to column names; every other code is left to the base
    /// implementation.
    /// </summary>
    protected override string FormatValue(MxFieldSchema inCode)
    {
        if (inCode.Code.Equals((object)StringTableLoader.GetString(16533)))
            return StringTableLoader.GetString(33363);

        if (inCode.Code.Equals((object)StringTableLoader.GetString(31988))) return StringTableLoader.GetString(34304);

        if (inCode.Code.Equals((object)StringTableLoader.GetString(18395))) return StringTableLoader.GetString(98793);

        return base.FormatValue(inCode);
    }

    public override void OnBeforeBuild(bool addColumn = true)
    {
        // This first field is required even when addColumn is false; the remaining seven only when
        // it is true.
        RequireField(StringTableLoader.GetString(33363));

        if (!addColumn) return;

        RequireField(StringTableLoader.GetString(33707));
        RequireField(StringTableLoader.GetString(33485));
        RequireField(StringTableLoader.GetString(33634));
        RequireField(StringTableLoader.GetString(70255));
        RequireField(StringTableLoader.GetString(34304));
        RequireField(StringTableLoader.GetString(98793));
        RequireField(StringTableLoader.GetString(26307));
    }

    /// <summary>
    /// Each required code gets its SQL type, nullability and length (-1 where no length applies).
    /// All eight codes from OnBeforeBuild appear here; any other code throws
    /// NotImplementedException.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string code, int ordinal)
    {
        if (code == StringTableLoader.GetString(33363))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, code, ordinal, SqlDbType.Int, false, -1);
        if (code == StringTableLoader.GetString(33707) || code == StringTableLoader.GetString(33634))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, code, ordinal, SqlDbType.DateTime, true, -1);
        if (code == StringTableLoader.GetString(33485) || code == StringTableLoader.GetString(70255))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, code, ordinal, SqlDbType.VarChar, true, 12);
        if (code == StringTableLoader.GetString(34304))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, code, ordinal, SqlDbType.SmallInt, false, -1);
        if (code == StringTableLoader.GetString(98793))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, code, ordinal, SqlDbType.VarChar, false, 255);
        if (code == StringTableLoader.GetString(26307))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, code, ordinal, SqlDbType.VarChar, true, 255);

        throw new NotImplementedException(string.Format("Member ({0}) not defined.", code));
    }

    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema field, IScope scope)
    {
        // Checks run in order; one code returns null, so that property gets no binding, and
        // unmatched codes fall back to the base.
        if (field.Code.Equals((object)StringTableLoader.GetString(16879)))
            return CreateInt32KeyAccessorDefault<FieldMappingKey>((MxInt32KeySchema)field);
        if (field.Code.Any(new string[] { StringTableLoader.GetString(89460) }))
            return CreateEntityMapping((EntityTypeSchema)field);
        if (field.Code.Equals((object)StringTableLoader.GetString(54373)))
            return null;
        if (field.Code.Any(new string[] { StringTableLoader.GetString(148387) }))
            return CreateMapEnumMapping((FieldMappingSchema.MapEnumSchema)field, scope);
        return base.ResolveFieldType(field, scope);
    }

    internal SecureRecordBase.ColumnBinding CreateEntityMapping(EntityTypeSchema field)
    {
        // The entity-type property is bound to the column that GetOrAddFieldBySchema returns for
        // this schema.
        return new EntityKeyMapping(field.Code.ID, GetOrAddFieldBySchema(field, true));
    }

    private SecureRecordBase.ColumnBinding CreateMapEnumMapping(FieldMappingSchema.MapEnumSchema field, IScope scope)
    {
        // The binding gets the context so it can open its own query, the column for a fixed code
        // to read its key from, and the scope that decides whether UDF folder data is filled.
        return new EnumFieldMapping(Context, field.Code.ID, GetOrAddField(StringTableLoader.GetString(46830), true), scope);
    }

    /// <summary>
    /// Loads map-enum rows for one record at a time; the three schemas and their UDF lists are kept
    /// on the instance and reused for later records.
    /// </summary>
    internal class EnumFieldMapping : SecureRecordBase.ColumnBinding
    {
        private SecureRecordBase.DataColumn column;
        protected IScope scope;
        protected AbEntrySchema abEntrySchema;
        protected OpportunitySchema opportunitySchema;
        protected LeadSchema leadSchema;
        /// <summary>
        /// These lists are filled only by CreateAllProperties in ResolveSchema; ApplyUdfMapping is
        /// reached only after ResolveSchema has returned the matching schema, so the list it reads
        /// has been filled.
        /// </summary>
        protected IEnumerable<UdfDefinitionRecord> abEntryUdfs;
        protected IEnumerable<UdfDefinitionRecord> opportunityUdfs;
        protected IEnumerable<UdfDefinitionRecord> leadUdfs;
        protected IAccessContext accessContext;

        public SecureRecordBase.DataColumn Column
        {
            get { return column; }
            protected set { column = value; }
        }

        public EnumFieldMapping(IAccessContext context, string id, SecureRecordBase.DataColumn column, IScope mapEnumPropertyScope)
            : base(id)
        {
            accessContext = context;
            Column = column;
            scope = mapEnumPropertyScope;
        }

        public override void ReadInto(Func<int, object> extractDelegate, IValue value)
        {
            // Each call opens a new SqlRecordQuery and command, so every record read costs one
            // extra query.
            var resultValue = value as FieldMappingObject.MapEnumField;

            using (var access = new SqlRecordQuery(accessContext))
            {
                using (var command = access.Connection.CreateCommand())
                {
                    try
                    {
                        // The key is read as Int32 with 0 as default, added as a parameter, and
                        // the returned parameter text is formatted into the query.
                        command.CommandText = string.Format(StringTableLoader.GetString(148394),
                            SqlClauseBuilder.AddParameterForField(command, Column, SecureRecordBase.DataColumn.ReadInt32(extractDelegate, Column, 0), null));
                        AddMapEnumRows(resultValue, access.QueryObjectArrays(command));
                    }
                    catch { }
                }
            }
        }

        public void AddMapEnumRows(FieldMappingObject.MapEnumField inValue, IEnumerable<object[]> values)
        {
            // Each result row is read by position as source, destination, option; a map object is
            // added for every row, even when neither code resolves.
            foreach (var value in values)
            {
                var source = SecureRecordBase.DataColumn.ToStringOrDefault(value[0], null);
                var destination = SecureRecordBase.DataColumn.ToStringOrDefault(value[1], null);
                var option = SecureRecordBase.DataColumn.ToStringOrDefault(value[2], null);

                var enumMap = inValue.Schema.Item.CreateObject<FieldMappingObject.MapObject>();
                if (!string.IsNullOrEmpty(source))
                {
                    // source is passed by ref, so the field lookup below uses whatever value
                    // ParseScode leaves in it, while the returned code selects the schema.
                    var fieldCode = FieldCode.ParseScode(ref source, null);
                    var destinationFieldSchema = ResolveSchema(fieldCode);
                    if (destinationFieldSchema != null)
                    {
                        var destinationField = destinationFieldSchema[source];
                        if (destinationField != null)
                        {
                            enumMap.Property<SchemaObject>(StringTableLoader.GetString(31915)).AssignFieldSchema(destinationField);
                            if (UdfDefinitionRecord.IsUdfCode(source))
                            {
                                // UDF folder details are filled only when the scope chain includes
                                // the path property; otherwise only the field schema is assigned.
                                var pathScope = scope.GetPropertyScope(StringTableLoader.GetString(30915)).GetPropertyScope(StringTableLoader.GetString(31915));
                                if (pathScope != null && pathScope.Contains(StringTableLoader.GetString(9090)))
                                    ApplyUdfMapping(destinationFieldSchema, enumMap.Property<SchemaObject>(StringTableLoader.GetString(31915)), source);
                            }
                        }
                    }
                }
                if (!string.IsNullOrEmpty(destination))
                {
                    // Same resolution as for source, but the result is written to the destination
                    // property.
                    var fieldCode = FieldCode.ParseScode(ref destination, null);
                    var destinationFieldSchema = ResolveSchema(fieldCode);
                    if (destinationFieldSchema != null)
                    {
                        var destinationField = destinationFieldSchema[destination];
                        if (destinationField != null)
                        {
                            enumMap.Property<SchemaObject>(StringTableLoader.GetString(52325)).AssignFieldSchema(destinationField);
                            if (UdfDefinitionRecord.IsUdfCode(destination))
                            {
                                var pathScope = scope.GetPropertyScope(StringTableLoader.GetString(30915)).GetPropertyScope(StringTableLoader.GetString(52325));
                                if (pathScope != null && pathScope.Contains(StringTableLoader.GetString(9090)))
                                    ApplyUdfMapping(destinationFieldSchema, enumMap.Property<SchemaObject>(StringTableLoader.GetString(52325)), destination);
                            }
                        }
                    }
                }
                // An option that converts to null is skipped; an empty string is still assigned.
                if (option != null) enumMap.Property<StringValue>(StringTableLoader.GetString(52329)).Value = option;

                inValue.Add(enumMap);
            }
        }

        protected void ApplyUdfMapping(MxMultiValueSchema destinationFieldSchema, SchemaObject port, string udfCode)
        {
            // The code goes through type id and back, and the result is compared
            // case-insensitively with TypeIdCode in the matching schema's UDF list; the first
            // match wins.
            var udfSearch = new
            {
                TypeIdCode = UdfDefinitionRecord.TypeId2Code(UdfDefinitionRecord.Code2TypeId(udfCode))
            };

            UdfDefinitionRecord udf = null;
            // A schema of any other type leaves udf null, and port is left unchanged.
            if (destinationFieldSchema is AbEntrySchema)
                udf = abEntryUdfs.Where(x => ModelHelpers.CaselessSysEqual(x.TypeIdCode, udfSearch.TypeIdCode)).FirstOrDefault();
            else if (destinationFieldSchema is OpportunitySchema)
                udf = opportunityUdfs.Where(x => ModelHelpers.CaselessSysEqual(x.TypeIdCode, udfSearch.TypeIdCode)).FirstOrDefault();
            else if (destinationFieldSchema is LeadSchema)
                udf = leadUdfs.Where(x => ModelHelpers.CaselessSysEqual(x.TypeIdCode, udfSearch.TypeIdCode)).FirstOrDefault();

            if (udf != null)
            {
                var udfPath = port.Property<FolderObject>(StringTableLoader.GetString(9090));
                if (!string.IsNullOrEmpty(udf.Path))
                {
                    udfPath.Key.Assign(udf.CodeId);
                    udfPath.Property<StringValue>(StringTableLoader.GetString(9107)).Value = udf.Path;
                    // The name is the text after the last backslash: "A\B\C" gives "C". When the
                    // only backslash is at index 0, or there is none, the whole path is used, so
                    // "\C" stays "\C".
                    int lastPathSeparatorIndex = udf.Path.LastIndexOf('\\');
                    string name;
                    if (lastPathSeparatorIndex > 0)
                        name = udf.Path.Substring(lastPathSeparatorIndex + 1);
                    else
                        name = udf.Path;
                    udfPath.Property<StringValue>(StringTableLoader.GetString(17891)).Value = name;
                }
                else
                    udfPath.Clear();

            }

        }

        public MxMultiValueSchema ResolveSchema(string fieldCode)
        {
            // Lowercased before matching; each of the three codes builds its schema and UDF list
            // once, and an unknown code returns null, which callers skip.
            string code = ModelHelpers.ToSysLower(fieldCode);
            if (code == StringTableLoader.GetString(66147))
            {
                if (abEntrySchema == null)
                {
                    abEntrySchema = new AbEntrySchema(accessContext, new FieldCode(StringTableLoader.GetString(25961)), ClientType.AbEntry);
                    abEntrySchema.CreateAllProperties(true, out abEntryUdfs);
                }
                return abEntrySchema;
            }
            if (code == StringTableLoader.GetString(66160))
            {
                if (opportunitySchema == null)
                {
                    opportunitySchema = new OpportunitySchema(accessContext, new FieldCode(StringTableLoader.GetString(25659)));
                    opportunitySchema.CreateAllProperties(true, out opportunityUdfs);
                }
                return opportunitySchema;
            }
            if (code == StringTableLoader.GetString(54433))
            {
                if (leadSchema == null)
                {
                    leadSchema = new LeadSchema(accessContext, new FieldCode(StringTableLoader.GetString(6844)), ClientType.Lead);
                    leadSchema.CreateAllProperties(true, out leadUdfs);
                }
                return leadSchema;
            }
            return null;
        }

        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> rename = null)
        {
            // Replaces the column with the builder's reference for the new source so later reads
            // use the remapped column.
            Column = builder.ResolveFieldReference(source, Column, rename);
        }
    }

    /// <summary>
    /// Binds an integer entity-type property to one column, converting values both ways with
    /// EntityType2EntityType and treating a result of 0 as unsupported.
    /// </summary>
    internal class EntityKeyMapping : SecureRecordBase.ColumnBinding
    {
        private int? defaultValue;
        protected SecureRecordBase.DataColumn column;

        public SecureRecordBase.DataColumn Column
        {
            get { return column; }
        }

        public int? DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public EntityKeyMapping(string id, SecureRecordBase.DataColumn column) : base(id)
        {
            this.column = column;
            // Starts at 19; it is used when the column is DBNull on read, or when a nullable value
            // is empty on write, and setting it to null makes those cases throw.
            DefaultValue = 19;
        }

        public override void ReadInto(Func<int, object> extractDelegate, IValue value)
        {
            var resultValue = value as RefIntegerField;

            var rawValue = extractDelegate(Column.Ordinal);

            if (!System.DBNull.Value.Equals(rawValue))
            {
                // Converted with 0 as default; a mapped result of 0 throws MxNotSupportedException
                // with the raw entity type.
                var entityType = SecureRecordBase.DataColumn.ToInt32Value(rawValue, 0);
                int result = FieldMappingSchema.EntityType2EntityType(entityType);
                if (result != 0) resultValue.Value = result;
                else throw new MxNotSupportedException(StringTableLoader.GetString(148042), "EntityType", entityType);
                return;
            }

            if (DefaultValue != null)
            {
                // On read the default is assigned directly, without going through
                // EntityType2EntityType.
                resultValue.Value = DefaultValue.Value;
                return;
            }
            throw new MxInvalidCastException(rawValue, "extract delegate to column", null);
        }

        public override void WriteFrom(Action<int, object> assign, IValue value)
        {
            var resultValue = value as RefIntegerField;

            if (resultValue.HasValue)
            {
                // A present value is converted and boxed for the column; a conversion result of 0
                // throws instead of writing.
                int result = FieldMappingSchema.EntityType2EntityType(resultValue.Value);
                if (result != 0) assign(Column.Ordinal, SecureRecordBase.DataColumn.BoxIntForColumn(result, Column));
                else throw new MxNotSupportedException(StringTableLoader.GetString(148042), "EntityType", resultValue.Value.ToString());
                return;
            }

            // An empty value on a non-nullable schema throws before the default is considered.
            if (!resultValue.Schema.Nullable) throw new MxInvalidCastException(ErrorCode.Developer, resultValue);

            if (DefaultValue != null)
            {
                // On write the default is converted through EntityType2EntityType before boxing,
                // unlike on read.
                assign(Column.Ordinal, SecureRecordBase.DataColumn.BoxIntForColumn(FieldMappingSchema.EntityType2EntityType(DefaultValue.Value), Column));
                return;
            }
            throw new MxInvalidCastException(ErrorCode.ColumnNotNullable, resultValue);
        }

        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> rename = null)
        {
            column = builder.ResolveFieldReference(source, column, rename);
        }
    }
}
