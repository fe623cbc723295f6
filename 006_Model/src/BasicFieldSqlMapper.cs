/*
 * Two SQL clause builders map model field names to typed SQL columns for two tables, each passing
 * a table name from the string table and an ordinal pad to the SqlClauseBuilder base. A field name
 * goes through ResolveColumnName, which lowercases it and returns a physical column or null, and
 * then to CreateField, which gives that column its SqlDbType, nullability and size and throws
 * NotImplementedException for any other name. OnBeforeBuild registers the required fields before a
 * build. The extended mapper also picks value bindings per schema code, appends a per-user filter
 * unless the context is privileged, and reaches a column under the basic mapper's table name
 * through an aliased field it creates on first use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class BasicFieldSqlMapper : SqlClauseBuilder
{
    /// <summary>
    /// ordinalPad defaults to "D" here and to "L" in ExtendedFieldSqlMapper; it is passed to the
    /// base unchanged, together with the table name from string 112618.
    /// </summary>
    public BasicFieldSqlMapper(IAccessContext ctx, SqlCommand cmd, string ordinalPad = "D") : base(ctx, cmd, StringTableLoader.GetString(112618), ordinalPad) { }

    /// <summary>
    /// Matching is exact and case-sensitive, so the name must already be a resolved column name
    /// rather than a logical field name. Fixed-width types get -1 as their size, and only the
    /// VarChar column is nullable, with size 8000.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
    {
        if (name == StringTableLoader.GetString(33363) || name == StringTableLoader.GetString(33808))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, false, -1);
        }

        if (name == StringTableLoader.GetString(98864) || name == StringTableLoader.GetString(98759))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Decimal, false, -1);
        }

        if (name == StringTableLoader.GetString(18395))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 8000);
        }

        // Any column not listed above fails here, with the unknown name formatted into the
        // message.
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
    }

    /// <summary>
    /// The schema is ignored, so the column spec depends only on the name.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema schema, string name, int ordinal)
    {
        return CreateField(name, ordinal);
    }

    /// <summary>
    /// ModelHelpers.ToSysLower lowercases the name before it is compared with the five logical
    /// names. Each result is one of the five names CreateField accepts, so a resolved name can
    /// always be built, and an unmapped name returns null.
    /// </summary>
    protected override string ResolveColumnName(string name)
    {
        var lower = ModelHelpers.ToSysLower(name);

        if (lower == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);
        if (lower == StringTableLoader.GetString(65712)) return StringTableLoader.GetString(33808);
        if (lower == StringTableLoader.GetString(112516)) return StringTableLoader.GetString(98864);
        if (lower == StringTableLoader.GetString(112523)) return StringTableLoader.GetString(98759);
        if (lower == StringTableLoader.GetString(52229)) return StringTableLoader.GetString(18395);
        return null;
    }

    protected override string FormatValue(MxFieldSchema schema)
    {
        // The schema's code ID is treated as a logical field name, so a code outside the five
        // mapped names yields null.
        return ResolveColumnName(schema.Code.ID);
    }

    /// <summary>
    /// filterClassification is ignored here, and the same five logical names that ResolveColumnName
    /// maps are required on every build.
    /// </summary>
    public override void OnBeforeBuild(bool filterClassification = false)
    {
        RequireField(StringTableLoader.GetString(46830));
        RequireField(StringTableLoader.GetString(65712));
        RequireField(StringTableLoader.GetString(112516));
        RequireField(StringTableLoader.GetString(112523));
        RequireField(StringTableLoader.GetString(52229));
    }
}

internal class ExtendedFieldSqlMapper : SqlClauseBuilder
{
    /// <summary>
    /// The table name comes from string 34589, which differs from the basic mapper's.
    /// </summary>
    public ExtendedFieldSqlMapper(IAccessContext ctx, SqlCommand cmd, string ordinalPad = "L") : base(ctx, cmd, StringTableLoader.GetString(34589), ordinalPad) { }

    /// <summary>
    /// Unlike the basic mapper, the decimal columns here are nullable. Several columns also get a
    /// PropertyName that differs from the column name, and VarChar sizes range from 12 to 8000.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
    {
        if (name == StringTableLoader.GetString(33363))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, false, -1);
        }

        if (name == StringTableLoader.GetString(33732) || name == StringTableLoader.GetString(33748) || name == StringTableLoader.GetString(47854))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Decimal, true, -1);
        }

        if (name == StringTableLoader.GetString(36174) || name == StringTableLoader.GetString(34398) || name == StringTableLoader.GetString(33485))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 12) { PropertyName = StringTableLoader.GetString(43816) };
        }

        if (name == StringTableLoader.GetString(36249))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 24) { PropertyName = StringTableLoader.GetString(30314) };
        }

        if (name == StringTableLoader.GetString(36259))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, true, -1) { PropertyName = StringTableLoader.GetString(28560) };
        }

        if (name == StringTableLoader.GetString(34324) || name == StringTableLoader.GetString(47860) || name == StringTableLoader.GetString(43934)
            || name == StringTableLoader.GetString(47823) || name == StringTableLoader.GetString(47824))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, true, -1);
        }

        if (name == StringTableLoader.GetString(34304))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.SmallInt, true, -1) { PropertyName = StringTableLoader.GetString(31988) };
        }

        if (name == StringTableLoader.GetString(34389))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.SmallInt, true, -1);
        }

        if (name == StringTableLoader.GetString(34478))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.DateTime, true, -1);
        }

        if (name == StringTableLoader.GetString(87391))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 256);
        }

        if (name == StringTableLoader.GetString(47833))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 40);
        }

        if (name == StringTableLoader.GetString(32064))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 20);
        }

        if (name == StringTableLoader.GetString(36231))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarBinary, true, -1);
        }

        // This column does not belong to this table. Its source is the aliased field keyed by
        // string 71516, which GetOrCreateField builds through CreateFieldReference on first use,
        // and it takes its column name from string 18395, the same name as the VarChar(8000)
        // column in BasicFieldSqlMapper.
        if (name == StringTableLoader.GetString(112538))
        {
            return new SecureRecordBase.DataColumn(
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(71516), n => CreateFieldReference(n)),
                StringTableLoader.GetString(18395), ordinal, SqlDbType.VarChar, true, 8000);
        }

        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
    }

    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema schema, string name, int ordinal)
    {
        return CreateField(name, ordinal);
    }

    /// <summary>
    /// Some logical names share a target: 46097 and 49812 both give 43934, 87463 and 16879 both
    /// give 47860, and 52229 and 87405 both give 87391. Every non-null result has a CreateField
    /// branch, while 112538 is never returned here and is reached only through FormatValue.
    /// </summary>
    protected override string ResolveColumnName(string name)
    {
        var lower = ModelHelpers.ToSysLower(name);

        if (lower == StringTableLoader.GetString(41054)) return StringTableLoader.GetString(33732);
        if (lower == StringTableLoader.GetString(46814)) return StringTableLoader.GetString(33748);
        if (lower == StringTableLoader.GetString(46756)) return StringTableLoader.GetString(36174);
        if (lower == StringTableLoader.GetString(46210)) return StringTableLoader.GetString(36249);
        if (lower == StringTableLoader.GetString(46228)) return StringTableLoader.GetString(36259);
        if (lower == StringTableLoader.GetString(46097)) return StringTableLoader.GetString(43934);
        if (lower == StringTableLoader.GetString(49812)) return StringTableLoader.GetString(43934);
        if (lower == StringTableLoader.GetString(112559)) return StringTableLoader.GetString(47823);
        if (lower == StringTableLoader.GetString(87463)) return StringTableLoader.GetString(47860);
        if (lower == StringTableLoader.GetString(16879)) return StringTableLoader.GetString(47860);
        if (lower == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);
        if (lower == StringTableLoader.GetString(52229)) return StringTableLoader.GetString(87391);
        if (lower == StringTableLoader.GetString(87405)) return StringTableLoader.GetString(87391);
        if (lower == StringTableLoader.GetString(112560)) return StringTableLoader.GetString(47824);
        if (lower == StringTableLoader.GetString(91783)) return StringTableLoader.GetString(34478);
        if (lower == StringTableLoader.GetString(112569)) return StringTableLoader.GetString(47833);
        if (lower == StringTableLoader.GetString(112462)) return StringTableLoader.GetString(47854);
        if (lower == StringTableLoader.GetString(46094)) return StringTableLoader.GetString(33485);
        if (lower == StringTableLoader.GetString(91811)) return StringTableLoader.GetString(34324);
        if (lower == StringTableLoader.GetString(90875)) return StringTableLoader.GetString(34304);
        if (lower == StringTableLoader.GetString(91830)) return StringTableLoader.GetString(36231);
        if (lower == StringTableLoader.GetString(30811)) return StringTableLoader.GetString(32064);
        if (lower == StringTableLoader.GetString(46305)) return StringTableLoader.GetString(34389);
        if (lower == StringTableLoader.GetString(46314)) return StringTableLoader.GetString(34398);
        return null;
    }

    /// <summary>
    /// The explicit code checks run before the fallback and override it. For example, code 52229
    /// yields the cross-table column 112538 here, but ResolveColumnName would map the same text to
    /// 87391.
    /// </summary>
    protected override string FormatValue(MxFieldSchema schema)
    {
        if (schema.Code.Equals(StringTableLoader.GetString(54522))) return StringTableLoader.GetString(33485);
        if (schema.Code.Equals(StringTableLoader.GetString(87313))) return StringTableLoader.GetString(34478);
        if (schema.Code.Equals(StringTableLoader.GetString(17891))) return StringTableLoader.GetString(87391);
        if (schema.Code.Equals(StringTableLoader.GetString(53334))) return StringTableLoader.GetString(47833);
        if (schema.Code.Equals(StringTableLoader.GetString(16571))) return StringTableLoader.GetString(47823);
        if (schema.Code.Equals(StringTableLoader.GetString(52229))) return StringTableLoader.GetString(112538);
        if (schema.Code.Equals(StringTableLoader.GetString(112468))) return StringTableLoader.GetString(47824);
        return ResolveColumnName(schema.Code.ID);
    }

    /// <summary>
    /// For the cross-table column, the name is qualified with the referenced field's alias instead
    /// of this builder's, and name is left unchanged. All other names use the base qualification.
    /// </summary>
    protected override string QualifyName(MxFieldSchema schema, ref string name)
    {
        if (name == StringTableLoader.GetString(112538))
        {
            return string.Format(StringTableLoader.GetString(112465),
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(71516), n => CreateFieldReference(n)).AliasOrName);
        }

        return base.QualifyName(schema, ref name);
    }

    /// <summary>
    /// A schema whose code matches 46708 expands to three columns, the same ones CreateMutableKey
    /// and WriteMutableItem use, instead of the base's column list.
    /// </summary>
    public override List<SecureRecordBase.DataColumn> BuildColumnSpecs(MxFieldSchema schema)
    {
        if (schema.Code.Any(new string[] { StringTableLoader.GetString(46708) }))
        {
            return new List<SecureRecordBase.DataColumn>(3)
            {
                FindOrAddField(StringTableLoader.GetString(36249)),
                FindOrAddField(StringTableLoader.GetString(36259)),
                FindOrAddField(StringTableLoader.GetString(34304))
            };
        }

        return base.BuildColumnSpecs(schema);
    }

    /// <summary>
    /// Only 46830 is required on every build. The classification fields below are registered only
    /// when filterClassification is true.
    /// </summary>
    public override void OnBeforeBuild(bool filterClassification = false)
    {
        RequireField(StringTableLoader.GetString(46830));

        if (!filterClassification)
        {
            return;
        }

        RequireField(StringTableLoader.GetString(41054));
        RequireField(StringTableLoader.GetString(46814));
        RequireField(StringTableLoader.GetString(46756));
        RequireField(StringTableLoader.GetString(46210));
        RequireField(StringTableLoader.GetString(46228));
        RequireField(StringTableLoader.GetString(46097));
        RequireField(StringTableLoader.GetString(112559));
        RequireField(StringTableLoader.GetString(87463));
        RequireField(StringTableLoader.GetString(87405));
        RequireField(StringTableLoader.GetString(112560));
        RequireField(StringTableLoader.GetString(91783));
        RequireField(StringTableLoader.GetString(112569));
        RequireField(StringTableLoader.GetString(112462));
        RequireField(StringTableLoader.GetString(46094));
        RequireField(StringTableLoader.GetString(91811));
        RequireField(StringTableLoader.GetString(90875));
        RequireField(StringTableLoader.GetString(91830));
        RequireField(StringTableLoader.GetString(30811));
        RequireField(StringTableLoader.GetString(46305));
        RequireField(StringTableLoader.GetString(46314));
    }

    /// <summary>
    /// The reference uses the basic mapper's table name (string 112618), and its expression formats
    /// this builder's alias or name with the column name, so it depends on ClauseContext being set.
    /// </summary>
    internal SecureRecordBase.TypedAliasedName CreateFieldReference(string name)
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(112618), name,
            string.Format(StringTableLoader.GetString(112483), ClauseContext.AliasOrName, name));
    }

    /// <summary>
    /// The order of the checks matters. Code 16879 is tested first, then any MutableSchema instance
    /// whatever its code, and only then the remaining codes. The casts below are direct, so a
    /// schema of another type carrying one of those codes throws InvalidCastException.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope)
    {
        if (schema.Code.Equals(StringTableLoader.GetString(16879)))
        {
            return CreateKeyField();
        }

        var mutable = schema as MutableSchema;

        if (mutable != null)
        {
            return CreateMutableKey(mutable);
        }

        if (schema.Code.Any(new string[] { StringTableLoader.GetString(29978) }))
        {
            return CreateSecAccessBinding((SecAccess2LvlSchema)schema);
        }

        if (schema.Code.Equals(StringTableLoader.GetString(32052)))
        {
            return CreateSecStatusBinding((SecStatus2LvlSchema)schema, scope);
        }

        if (schema.Code.Equals(StringTableLoader.GetString(16462)))
        {
            return CreateStringField((StringSchema)schema);
        }

        if (schema.Code.Equals(StringTableLoader.GetString(112468)))
        {
            // The integer binding is built with 0 as its default.
            return BuildIntegerWithDefault((IntegerSchema)schema, scope, 0);
        }

        if (schema.Code.Equals(StringTableLoader.GetString(53358)))
        {
            // These two codes get no binding at all, returning null rather than falling through to
            // the base.
            return null;
        }

        if (schema.Code.Any(new string[] { StringTableLoader.GetString(53362) }))
        {
            return null;
        }

        return base.ResolveFieldType(schema, scope);
    }

    /// <summary>
    /// The key binding reads column 87463, which ResolveColumnName maps to the same column 47860 as
    /// logical name 16879.
    /// </summary>
    internal DocumentKeyField CreateKeyField()
    {
        return new DocumentKeyField(StringTableLoader.GetString(16533)) { KeyColumn = GetOrAddField(StringTableLoader.GetString(87463), true) };
    }

    /// <summary>
    /// The binding is named by the schema's code ID and spans the same three columns as
    /// BuildColumnSpecs, but in a different order.
    /// </summary>
    private SecureRecordBase.ColumnBinding CreateMutableKey(MutableSchema schema)
    {
        return CreateAliasedKey(schema.Code.ID, StringTableLoader.GetString(34304), StringTableLoader.GetString(36249), StringTableLoader.GetString(36259));
    }

    /// <summary>
    /// Four columns back one access binding. Each is fetched or added through GetOrAddField with
    /// true.
    /// </summary>
    private SecureRecordBase.ColumnAccessBinding CreateSecAccessBinding(SecAccess2LvlSchema schema)
    {
        return new SecureRecordBase.ColumnAccessBinding(schema.Code.ID,
            GetOrAddField(StringTableLoader.GetString(36174), true),
            GetOrAddField(StringTableLoader.GetString(53088), true),
            GetOrAddField(StringTableLoader.GetString(34398), true),
            GetOrAddField(StringTableLoader.GetString(34389), true));
    }

    /// <summary>
    /// The security handler wraps Context.Security, and the four value/flag columns are attached as
    /// properties after construction.
    /// </summary>
    internal SecureRecordBase.SecStatus2LvlBinding CreateSecStatusBinding(SecStatus2LvlSchema schema, IScope scope)
    {
        return new SecureRecordBase.SecStatus2LvlBinding(new DocumentSecHandler(Context.Security), schema, scope)
        {
            FullAccessValue = GetOrAddField(StringTableLoader.GetString(46756), true),
            FullAccessFlag = GetOrAddField(StringTableLoader.GetString(46097), true),
            ReadAccessValue = GetOrAddField(StringTableLoader.GetString(46774), true),
            ReadAccessFlag = GetOrAddField(StringTableLoader.GetString(46765), true)
        };
    }

    internal SqlClauseBuilder.StringAccessor CreateStringField(StringSchema schema)
    {
        // A missing string value is presented as "" through DefaultValue.
        return new SqlClauseBuilder.StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(52229), true)) { DefaultValue = "" };
    }

    /// <summary>
    /// The result joins the clause SQL, if a clause is given, with a user filter when Context.ImGod
    /// is false. For example, a null clause in a privileged context yields "", and a null clause
    /// otherwise yields just the user filter.
    /// </summary>
    public override string ToSqlWithOption(Clause clause, ReadOption option)
    {
        var parts = new List<string>();

        if (clause != null)
        {
            parts.Add(ToSql(clause));
        }

        if (!Context.ImGod)
        {
            parts.Add(FormatUserFilter(Context.CurrentUserId));
        }

        // With no parts there is nothing to join, so an empty string is returned directly.
        if (parts.Count == 0)
        {
            return "";
        }

        return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), parts);
    }

    /// <summary>
    /// A MutableClause is written by BuildOperatorSql, and the early return keeps the base from
    /// appending the same clause a second time.
    /// </summary>
    protected override void AppendFieldClause(StringBuilder sb, FieldClause clause)
    {
        var mutableClause = clause as MutableClause;

        if (mutableClause != null)
        {
            sb.Append(BuildOperatorSql(mutableClause));
            return;
        }

        base.AppendFieldClause(sb, clause);
    }

    internal override string WriteMutableItem(IMutable mutable, bool negate)
    {
        // The resolved entity key is compared against the same three columns used for mutable
        // keys, and negate is passed through unchanged.
        return BuildEntityKeyCondition(ResolveEntityKey(mutable), StringTableLoader.GetString(90875), StringTableLoader.GetString(46210), StringTableLoader.GetString(46228), negate);
    }

    /// <summary>
    /// Single quotes are doubled before formatting, so O'Neil becomes O''Neil. A null userId stays
    /// null, and string.Format renders it as empty text.
    /// </summary>
    internal string FormatUserFilter(string userId)
    {
        var safeUserId = userId?.Replace("'", "''");

        return string.Format(StringTableLoader.GetString(115213), ClauseContext.AliasOrName, safeUserId);
    }

    public void AppendDocumentKey(StringBuilder sb, IDocumentObject document)
    {
        // The key's Id is formatted into the template and appended, with nothing escaped or
        // parameterized.
        sb.Append(string.Format(StringTableLoader.GetString(112339), document.Key.Id));
    }

    /// <summary>
    /// Binds a DocumentKey value to a single integer column, which it reads from a row and writes
    /// to a parameter.
    /// </summary>
    internal class DocumentKeyField : SecureRecordBase.ColumnBinding
    {
        /// <summary>
        /// CreateKeyField sets this column, and Remap replaces it when the binding moves to another
        /// source.
        /// </summary>
        public SecureRecordBase.DataColumn KeyColumn;

        public DocumentKeyField(string name = "Key") : base(name) { }

        /// <summary>
        /// The raw value at KeyColumn.Ordinal is converted with ToInt32Value and assigned into the
        /// DocumentKey, so value must be a DocumentKey.
        /// </summary>
        public override void ReadInto(Func<int, object> read, IValue value)
        {
            var val = value as DocumentKey;

            int key = SecureRecordBase.DataColumn.ToInt32Value(read.Invoke(KeyColumn.Ordinal), null);

            val.Assign(key);
        }

        public override void WriteFrom(Action<int, object> parameter, IValue value)
        {
            var realVal = value as DocumentKey;

            // When the key has no value, no parameter is set for the column.
            if (realVal.HasValue)
            {
                SecureRecordBase.DataColumn.SetIntColumn(realVal.Id, KeyColumn, parameter);
            }
        }

        /// <summary>
        /// The column is swapped for the builder's reference to it in the new source, with an
        /// optional alias mapping.
        /// </summary>
        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> alias = null)
        {
            KeyColumn = builder.ResolveFieldReference(source, KeyColumn, alias);
        }
    }
}
