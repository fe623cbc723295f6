/*
 * Two SqlClauseBuilder subclasses map model fields onto SQL columns. Each passes a looked-up name
 * and an access code, EXCHS or GRP by default, to the base constructor. In each, ResolveColumnName
 * turns a lower-cased field code into a column name, FormatValue picks the column for a schema
 * field, and CreateField builds the typed DataColumn for a column name. ResolveFieldType catches
 * specific field codes to build custom bindings and passes every other code to the base. The
 * nested bindings read and write record values through the ordinal of the column they hold.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

/// <summary>
/// Abstract, so only a subclass can be created. Column names, field codes and message formats all
/// come from StringTableLoader by number, so each comparison matches only when the looked-up
/// strings are equal.
/// </summary>
internal abstract class ExchangeFieldMapper : SqlClauseBuilder
{
    /// <summary>
    /// One field code is routed to a UidKeyEnum binding, and its schema must be a UidKeyEnumSchema
    /// or the cast throws InvalidCastException. A null result can only come from the base path, and
    /// it is turned into an MxException carrying the schema text, so callers never receive null.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope)
    {
        SecureRecordBase.ColumnBinding binding;
        if (schema.Code.Equals((object)StringTableLoader.GetString(163647)))
            binding = CreateUidKeyEnumBinding((UidKeyEnumSchema)schema);
        else
            binding = base.ResolveFieldType(schema, scope);

        if (binding == null)
            throw new MxException(string.Format(StringTableLoader.GetString(182295), schema.ToString()));
        return binding;
    }

    public SecureRecordBase.ColumnBinding CreateUidKeyEnumBinding(UidKeyEnumSchema schema)
    {
        // Pairs the field code with the column that GetOrAddFieldBySchema finds or adds for this
        // schema.
        return new UidKeyEnumBinding(schema.Code.ID, GetOrAddFieldBySchema(schema, true));
    }

    /// <summary>
    /// The caller can choose only the access code; the name passed to the base is fixed from the
    /// string table.
    /// </summary>
    public ExchangeFieldMapper(IAccessContext context, SqlCommand cmd, string acode = "EXCHS")
        : base(context, cmd, StringTableLoader.GetString(184271), acode)
    {
    }

    /// <summary>
    /// Each known column name gets a fixed SqlDbType, a boolean flag and a size, with -1 where no
    /// size is given. For example, one name yields a VarChar of 12 and another a VarChar of 80.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
    {
        if (name == StringTableLoader.GetString(33295) || name == StringTableLoader.GetString(184274))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.SmallInt, true, -1);
        // Only this Int column is built with the flag set to false; the other Int columns pass
        // true.
        if (name == StringTableLoader.GetString(33363))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, false, -1);
        if (name == StringTableLoader.GetString(184292) || name == StringTableLoader.GetString(184296) || name == StringTableLoader.GetString(184311))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, true, -1);
        if (name == StringTableLoader.GetString(36174))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 12);
        if (name == StringTableLoader.GetString(46846))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 80);
        if (name == StringTableLoader.GetString(184313))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Decimal, true, -1);
        // This name is not read from a table column. It becomes a TablelessDataColumn whose
        // expression is formatted from the clause context's alias or name. QualifyName returns
        // this same name unchanged.
        if (name == StringTableLoader.GetString(29955))
            return new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(184205), ClauseContext.AliasOrName), name, ordinal, SqlDbType.VarChar, true, -1);

        // Names not listed above raise NotImplementedException with the name in the message. Every
        // name that ResolveColumnName in this class can return is listed above.
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
    }

    /// <summary>
    /// The schema argument is ignored and the column is built from the name alone, so two fields
    /// that resolve to the same name get identical column definitions.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema field, string name, int ordinal)
    {
        return CreateField(name, ordinal);
    }

    /// <summary>
    /// The incoming name is lower-cased with ModelHelpers.ToSysLower before any comparison. Several
    /// keys can map to one column, and an unknown key returns null rather than throwing.
    /// </summary>
    protected override string ResolveColumnName(string name)
    {
        var key = ModelHelpers.ToSysLower(name);
        if (key == StringTableLoader.GetString(46830))
            return StringTableLoader.GetString(33363);
        if (key == StringTableLoader.GetString(183922))
            return StringTableLoader.GetString(184292);
        if (key == StringTableLoader.GetString(183814))
            return StringTableLoader.GetString(184296);
        // Two different keys share this column, as do the two keys in the next check.
        if (key == StringTableLoader.GetString(40972) || key == StringTableLoader.GetString(183821))
            return StringTableLoader.GetString(184311);
        if (key == StringTableLoader.GetString(17855) || key == StringTableLoader.GetString(46235))
            return StringTableLoader.GetString(46846);
        if (key == StringTableLoader.GetString(183831))
            return StringTableLoader.GetString(184274);
        if (key == StringTableLoader.GetString(82431))
            return StringTableLoader.GetString(33295);
        if (key == StringTableLoader.GetString(183833))
            return StringTableLoader.GetString(184313);
        if (key == StringTableLoader.GetString(46756))
            return StringTableLoader.GetString(36174);
        if (key == StringTableLoader.GetString(163636))
            return StringTableLoader.GetString(29955);
        return null;
    }

    /// <summary>
    /// Two field codes are mapped straight to a column name. Any other field falls back to
    /// ResolveColumnName on its code ID, so this method can also return null.
    /// </summary>
    protected override string FormatValue(MxFieldSchema field)
    {
        if (field.Code.Equals((object)StringTableLoader.GetString(16879)))
            return StringTableLoader.GetString(184311);
        if (field.Code.Equals((object)StringTableLoader.GetString(28185)))
            return StringTableLoader.GetString(46846);
        return ResolveColumnName(field.Code.ID);
    }

    /// <summary>
    /// The tableless column is returned as it is, so its already formatted expression is not
    /// qualified again. Every other column goes to the base qualification, which receives column by
    /// reference.
    /// </summary>
    protected override string QualifyName(MxFieldSchema field, ref string column)
    {
        if (column == StringTableLoader.GetString(29955))
            return column;
        return base.QualifyName(field, ref column);
    }

    /// <summary>
    /// Clauses whose code ID equals the UidKey field code go to AppendUidKeyClause. Such clauses
    /// must be UidKeyClause instances, or the cast throws.
    /// </summary>
    protected override void AppendFieldClause(StringBuilder sb, FieldClause clause)
    {
        if (FieldCode.Equals(clause.Code.ID, StringTableLoader.GetString(163647)))
            AppendUidKeyClause(sb, (UidKeyClause)clause);
        else
            base.AppendFieldClause(sb, clause);
    }

    /// <summary>
    /// Renders the clause with a UidKeyClauseBuilder that works on the database name and type of
    /// the column behind the UidKey field, and appends the resulting SQL to sb.
    /// </summary>
    public void AppendUidKeyClause(StringBuilder sb, UidKeyClause clause)
    {
        var col = FindOrAddField(StringTableLoader.GetString(36174));
        // If the column can be neither found nor added, the clause is reported as a
        // QueryFieldSqlException with NotSupportedFieldQuery.
        if (col == null)
            throw new QueryFieldSqlException(ErrorCode.NotSupportedFieldQuery, clause);
        var sqlc = new UidKeyClauseBuilder(this, col.DbName, col.DbType);
        sb.Append(sqlc.FormatSql(StringTableLoader.GetString(183853), clause));
    }
}

/// <summary>
/// Handles three field codes specially, requires a reduced field set before a partial build, serves
/// one column from a separately aliased source, and refuses SecGroupClause queries.
/// </summary>
internal class SecGroupFieldMapper : SqlClauseBuilder
{
    /// <summary>
    /// Three field codes get their own bindings, and each schema must have the type its code is
    /// cast to. All other codes go to the base resolver, and a null binding becomes an MxException.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope)
    {
        SecureRecordBase.ColumnBinding binding;
        if (schema.Code.Equals((object)StringTableLoader.GetString(16879)))
            binding = CreateUidKeyBinding((UidKeySchema)schema);
        else if (schema.Code.Equals((object)StringTableLoader.GetString(16462)))
            binding = CreateStringBinding((StringSchema)schema);
        else if (schema.Code.Equals((object)StringTableLoader.GetString(29955)))
            binding = CreateUidEnumBinding((UidEnumSchema)schema);
        else
            binding = base.ResolveFieldType(schema, scope);

        if (binding == null)
            throw new MxException(string.Format(StringTableLoader.GetString(143621), schema.ToString()));
        return binding;
    }

    internal SecureRecordBase.ColumnBinding CreateUidEnumBinding(UidEnumSchema schema)
    {
        // The binding holds the access context as well as the column, because it runs its own
        // query when it reads a value.
        return new ColGroupBinding(Context, schema.Code.ID, GetOrAddField(StringTableLoader.GetString(69311), true));
    }

    internal StringAccessor CreateStringBinding(StringSchema schema)
    {
        // Binds the string field to the VarChar 40 column and sets the accessor's DefaultValue to
        // an empty string.
        return new StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(46846), true)) { DefaultValue = string.Empty };
    }

    public SecureRecordBase.ColumnBinding CreateUidKeyBinding(UidKeySchema schema)
    {
        return GetKeyAccessor<SecGroupKey>(Context, schema);
    }

    /// <summary>
    /// The access code defaults to GRP.
    /// </summary>
    public SecGroupFieldMapper(IAccessContext context, SqlCommand cmd, string acode = "GRP")
        : base(context, cmd, StringTableLoader.GetString(183721), acode)
    {
    }

    /// <summary>
    /// Follows the same pattern as the exchange mapper, with its own set of names, types and sizes.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
    {
        if (name == StringTableLoader.GetString(33363))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, false, -1);
        if (name == StringTableLoader.GetString(33808))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, true, -1);
        if (name == StringTableLoader.GetString(67858) || name == StringTableLoader.GetString(33485))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 12);
        if (name == StringTableLoader.GetString(46846))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 40);
        if (name == StringTableLoader.GetString(33707))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.DateTime, true, -1);
        // This column sits on a separate aliased source obtained through GetOrCreateField, with
        // MakeKeyAlias as its factory. Its column name differs from the name requested, and it is
        // a VarChar of 80 with the flag set to false.
        if (name == StringTableLoader.GetString(43960))
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43150), MakeKeyAlias), StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);

        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
    }

    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema field, string name, int ordinal)
    {
        return CreateField(name, ordinal);
    }

    /// <summary>
    /// Lower-cases the name before matching. Two pairs of keys each share a column, and an unknown
    /// key returns null.
    /// </summary>
    protected override string ResolveColumnName(string name)
    {
        var key = ModelHelpers.ToSysLower(name);
        if (key == StringTableLoader.GetString(46830))
            return StringTableLoader.GetString(33363);
        if (key == StringTableLoader.GetString(65712))
            return StringTableLoader.GetString(33808);
        if (key == StringTableLoader.GetString(69311) || key == StringTableLoader.GetString(69191))
            return StringTableLoader.GetString(67858);
        if (key == StringTableLoader.GetString(17855) || key == StringTableLoader.GetString(46235))
            return StringTableLoader.GetString(46846);
        if (key == StringTableLoader.GetString(46094))
            return StringTableLoader.GetString(33485);
        if (key == StringTableLoader.GetString(46192))
            return StringTableLoader.GetString(33707);
        if (key == StringTableLoader.GetString(44003))
            return StringTableLoader.GetString(43960);
        return null;
    }

    /// <summary>
    /// Three field codes map directly to a column; every other field goes through ResolveColumnName
    /// on its code ID.
    /// </summary>
    protected override string FormatValue(MxFieldSchema field)
    {
        if (field.Code.Equals((object)StringTableLoader.GetString(16879)))
            return StringTableLoader.GetString(67858);
        if (field.Code.Equals((object)StringTableLoader.GetString(54522)))
            return StringTableLoader.GetString(33485);
        if (field.Code.Equals((object)StringTableLoader.GetString(54517)))
            return StringTableLoader.GetString(33707);
        return ResolveColumnName(field.Code.ID);
    }

    /// <summary>
    /// One field is required on every build. The other five are required only when everything is
    /// true.
    /// </summary>
    public override void OnBeforeBuild(bool everything)
    {
        RequireField(StringTableLoader.GetString(67935));
        if (!everything)
            return;
        RequireField(StringTableLoader.GetString(33363));
        RequireField(StringTableLoader.GetString(33808));
        RequireField(StringTableLoader.GetString(17891));
        RequireField(StringTableLoader.GetString(33485));
        RequireField(StringTableLoader.GetString(33707));
    }

    /// <summary>
    /// Reports the size of the inherited Columns2 collection.
    /// </summary>
    public int GetItemCount()
    {
        return Columns2.Count;
    }

    /// <summary>
    /// The last constructor argument is one expression formatted from the clause context's alias or
    /// name, the given name and the given column.
    /// </summary>
    protected SecureRecordBase.TypedAliasedName CreateValidationError(string name, string column)
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(43081), name, string.Format(StringTableLoader.GetString(43103), ClauseContext.AliasOrName, name, column));
    }

    /// <summary>
    /// A SecGroupClause is rejected with a QuerySyntaxException before any SQL is built; every
    /// other clause is passed to the base.
    /// </summary>
    public override string ToSqlWithOption(Clause clause, ReadOption options)
    {
        if (clause is SecGroupClause)
            throw new QuerySyntaxException(StringTableLoader.GetString(72123), StringTableLoader.GetString(345));
        return base.ToSqlWithOption(clause, options);
    }

    /// <summary>
    /// Factory given to GetOrCreateField. It pairs any alias name with the same looked-up column.
    /// </summary>
    private SecureRecordBase.TypedAliasedName MakeKeyAlias(string name)
    {
        return CreateValidationError(name, StringTableLoader.GetString(33485));
    }

    /// <summary>
    /// Fills a UidKeyEnum by running a second query keyed on the stored column's value. WriteFrom
    /// and Remap do nothing in this class.
    /// </summary>
    internal class ColGroupBinding : SecureRecordBase.ColumnBinding
    {
        public SecureRecordBase.DataColumn ColGroupId { get; protected set; }
        protected IAccessContext AccessContext;

        public ColGroupBinding(IAccessContext context, string code, SecureRecordBase.DataColumn colGroupId) : base(code)
        {
            AccessContext = context;
            ColGroupId = colGroupId;
        }

        /// <summary>
        /// If the value is not a UidKeyEnum, securityGroup is null, and the exception raised when
        /// rows are applied is passed on to the caller below.
        /// </summary>
        public override void ReadInto(Func<int, object> reader, IValue mxValue)
        {
            var securityGroup = mxValue as UidKeyEnum;

            // A new query object and command are created on every ReadInto call and disposed on
            // return, so each record with a non-null column value costs one extra database round
            // trip.
            using (var access = new SqlRecordQuery(AccessContext))
            {
                using (var command = access.Connection.CreateCommand())
                {
                    try
                    {
                        // The value is taken from the current row by ordinal. A DBNull value skips
                        // the query and leaves the target unchanged.
                        object value = reader(ColGroupId.Ordinal);
                        if (!DBNull.Value.Equals(value))
                        {
                            // The raw value is converted to a string and passed to
                            // AddParameterForField together with the command. The text that call
                            // returns is formatted into the looked-up SQL template.
                            command.CommandText = string.Format(StringTableLoader.GetString(183741), SqlClauseBuilder.AddParameterForField(command, ColGroupId, SecureRecordBase.DataColumn.ToStringValue(value, null), null));
                            ApplyEnumRows(securityGroup, access.QueryObjectArrays(command));
                        }
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
        }

        public override void WriteFrom(Action<int, object> setReader, IValue mxValue)
        {
        }

        /// <summary>
        /// Reads the first element of each row as a string, skips null or empty values, and passes
        /// every other value to AddKey with false. Duplicates reach AddKey exactly as the rows
        /// return them.
        /// </summary>
        protected void ApplyEnumRows(UidKeyEnum schema, IEnumerable<object[]> reader)
        {
            foreach (var row in reader)
            {
                string value = SecureRecordBase.DataColumn.ToStringOrDefault(row[0], null);

                if (!string.IsNullOrEmpty(value))
                    schema.AddKey(value, false);
            }
        }

        public override void Remap(SqlClauseBuilder sc, SecureRecordBase.NamedSource source, Func<string, string> map = null)
        {
        }
    }

    /// <summary>
    /// Binds a UserKey value to a single string column by ordinal in both directions, and replaces
    /// that column on Remap.
    /// </summary>
    internal class UserKeyBinding : SecureRecordBase.ColumnBinding
    {
        protected SecureRecordBase.DataColumn column;

        public UserKeyBinding(UidKeySchema schema, SecureRecordBase.DataColumn column) : base(schema.Code.ID)
        {
            this.column = column;
        }

        /// <summary>
        /// Expects a UserKey. The column value is converted with ToStringValue and assigned to it.
        /// </summary>
        public override void ReadInto(Func<int, object> reader, IValue mxValue)
        {
            (mxValue as UserKey).Assign(SecureRecordBase.DataColumn.ToStringValue(reader(column.Ordinal), null));
        }

        public override void WriteFrom(Action<int, object> setReader, IValue mxValue)
        {
            // Writes the key's Uid into the stored column through setReader.
            SecureRecordBase.DataColumn.SetStringColumn((mxValue as UserKey).Uid, column, setReader);
        }

        public override void Remap(SqlClauseBuilder sc, SecureRecordBase.NamedSource source, Func<string, string> map = null)
        {
            // Replaces the stored column with the one resolved against the new source, so later
            // reads and writes use the resolved column.
            column = sc.ResolveFieldReference(source, column, map);
        }
    }
}
