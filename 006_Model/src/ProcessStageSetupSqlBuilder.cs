/*
 * Maps process stage setup fields onto table columns for the generic SqlClauseBuilder.
 * ResolveColumnName turns a lower-cased field name into a column name and accepts two names per
 * column. CreateField then gives each resolved column its SQL type and size. ResolveFieldType,
 * BuildSortExpression and AppendEntityKeyClause handle the key fields specially, and the stage
 * setup key spans two columns. BuildStageSetup assembles bindings that another builder can remap
 * into its own query, and StageSetupResult clears the value when the key column reads as null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class ProcessStageSetupSqlBuilder : SqlClauseBuilder
{
    /// <summary>
    /// For the field matched by string 16879, the order spans two columns, both in the requested
    /// direction. For processstagesetupkey only the first of those columns is used, and every other
    /// field uses the base ordering.
    /// </summary>
    internal override string BuildSortExpression(MxFieldSchema from, ReadOption.FieldSortOrder c)
    {
        if (from.Code.Equals(StringTableLoader.GetString(16879)))
        {
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(82741)), c.Direction) + ", " + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(82633)), c.Direction);
        }
        else if (from.Code.Equals("processstagesetupkey"))
        {
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(82741)), c.Direction);
        }
        else
        {
            return base.BuildSortExpression(from, c);
        }
    }

    /// <summary>
    /// Key fields and userid get dedicated bindings. All other fields fall back to the base, whose
    /// result may be null.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema from, IScope asc)
    {
        SecureRecordBase.ColumnBinding p = null;
        if (from.Code.Equals(StringTableLoader.GetString(16533)))
        {
            p = CreateProcessStageSetupKeyItem((KeySchema)from);
        }
        else if (from.Code.Equals(StringTableLoader.GetString(16529)))
        {
            p = CreateProcessSetupKeyItem((KeySchema)from);
        }
        else if (from.Code.Equals("userid"))
        {
            p = CreateStringItem((StringSchema)from);
        }
        else
        {
            p = base.ResolveFieldType(from, asc);
        }

        return p;
    }

    internal SecureRecordBase.ColumnBinding CreateProcessStageSetupKeyItem(KeySchema from)
    {
        // Binds the key to two fields; the process setup key below uses only the first of them.
        return new SqlClauseBuilder.EntityKeyBinding<ProcessStageSetupKey>(from, GetOrAddField(StringTableLoader.GetString(46884), true), GetOrAddField("id", true));
    }

    internal SecureRecordBase.ColumnBinding CreateProcessSetupKeyItem(KeySchema from)
    {
        return new SqlClauseBuilder.EntityKeyBinding<ProcessSetupKey>(from, GetOrAddField(StringTableLoader.GetString(46884), true));
    }

    internal SqlClauseBuilder.StringAccessor CreateStringItem(StringSchema c)
    {
        // A missing value reads as an empty string because of DefaultValue, and the schema
        // argument is not consulted.
        return new SqlClauseBuilder.StringAccessor("userid", GetOrAddField(StringTableLoader.GetString(17891), true)) { DefaultValue = "" };
    }

    /// <summary>
    /// Builds the bindings for reading a stage setup from within another builder's query. With a
    /// null scope, only the key binding is created.
    /// </summary>
    internal StageSetupResult BuildStageSetup(SqlClauseBuilder c, ProcessStageSetupSchema sc, IScope scope, SecureRecordBase.TypedAliasedName sctx)
    {
        StageSetupResult ps = new StageSetupResult(sc);
        if (scope != null)
        {
            ps.Items.AddRange(BuildMultiValueProperties(sc, scope));
        }

        SqlClauseBuilder.EntityKeyBinding<ProcessStageSetupKey> key;
        // The key binding is looked up case-insensitively by ID and is added when the scope did
        // not include it. This makes its columns available to ReadInto whether or not the caller
        // asked for the key.
        key = System.Linq.Enumerable.FirstOrDefault(ps.Items, p => ModelHelpers.CaselessSysEqual(p.ID, StringTableLoader.GetString(16879))) as SqlClauseBuilder.EntityKeyBinding<ProcessStageSetupKey>;
        if (key == null)
        {
            key = ResolveFieldType(sc[StringTableLoader.GetString(16879)], null) as SqlClauseBuilder.EntityKeyBinding<ProcessStageSetupKey>;
            ps.Items.Add(key);
        }

        ps.Items.ForEach(p =>
        {
            // Each binding is remapped onto builder c with sctx.
            p.Remap(c, sctx, null);
        });

        // The primary column of the key drives the null check in StageSetupResult.ReadInto.
        ps.KeyParameter = key.primaryColumn;
        ps.DataParameter = key.secondaryColumn;

        return ps;
    }


    public ProcessStageSetupSqlBuilder(IAccessContext c, SqlCommand d, string e = "T") : base(c, d, "ProcessStageSetup", e)
    {

    }


    /// <summary>
    /// The input is lower-cased first, so "Setup" and "setup" both give the column from string
    /// 135090. An unknown name returns null, and FormatValue passes that null on for fields it does
    /// not know.
    /// </summary>
    protected override string ResolveColumnName(string c)
    {
        string name = ModelHelpers.ToSysLower(c);

        if (name == "code" || name == StringTableLoader.GetString(46884))
        {
            return StringTableLoader.GetString(82741);
        }

        if (name == StringTableLoader.GetString(46883) || name == StringTableLoader.GetString(61694))
        {
            return StringTableLoader.GetString(82633);
        }

        if (name == StringTableLoader.GetString(17855) || name == StringTableLoader.GetString(46235))
        {
            return StringTableLoader.GetString(46846);
        }

        if (name == "setup" || name == StringTableLoader.GetString(135087))
        {
            return StringTableLoader.GetString(135090);
        }

        if (name == StringTableLoader.GetString(135042) || name == "selection")
        {
            return StringTableLoader.GetString(135059);
        }

        if (name == StringTableLoader.GetString(46192) || name == StringTableLoader.GetString(54517))
        {
            return StringTableLoader.GetString(33707);
        }

        if (name == StringTableLoader.GetString(46094) || name == StringTableLoader.GetString(54522))
        {
            return StringTableLoader.GetString(33485);
        }

        if (name == "createdate" || name == StringTableLoader.GetString(54502))
        {
            return StringTableLoader.GetString(33634);
        }

        if (name == StringTableLoader.GetString(72709) || name == StringTableLoader.GetString(54402))
        {
            return StringTableLoader.GetString(70255);
        }

        if (name == StringTableLoader.GetString(66151))
        {
            return StringTableLoader.GetString(26307);
        }

        return null;
    }

    protected override string FormatValue(MxFieldSchema c)
    {
        return ResolveColumnName(c.Code.ID);
    }

    /// <summary>
    /// Expects an already resolved column name and throws NotImplementedException for any other.
    /// VarChar columns carry a length of 24, 255 or 12, while Int and DateTime columns pass -1.
    /// Only the column from string 26307 passes true as the fourth argument.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
    {
        if (name == StringTableLoader.GetString(82741))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, false, 24);
        }

        if (name == StringTableLoader.GetString(135090) || name == StringTableLoader.GetString(82633) || name == StringTableLoader.GetString(135059))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, false, -1);
        }

        if (name == StringTableLoader.GetString(46846))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, false, 255);
        }

        if (name == StringTableLoader.GetString(33707) || name == StringTableLoader.GetString(33634))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.DateTime, false, -1);
        }

        if (name == StringTableLoader.GetString(33485) || name == StringTableLoader.GetString(70255))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, false, 12);
        }

        if (name == StringTableLoader.GetString(26307))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 255);
        }

        throw new System.NotImplementedException(string.Format("Unknown table/column: {0}", name));
    }

    /// <summary>
    /// The schema argument is ignored, so the column is built from its name alone.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema c, string b, int ordinal)
    {
        return CreateField(b, ordinal);
    }


    /// <summary>
    /// With on set to true, this requires one name for each of the ten columns CreateField knows.
    /// With false, nothing is added.
    /// </summary>
    public override void OnBeforeBuild(bool on = false)
    {
        if (on)
        {
            RequireField("code");
            RequireField(StringTableLoader.GetString(61694));
            RequireField(StringTableLoader.GetString(17855));
            RequireField("setup");
            RequireField("selection");
            RequireField(StringTableLoader.GetString(46192));
            RequireField(StringTableLoader.GetString(46094));
            RequireField("createdate");
            RequireField(StringTableLoader.GetString(72709));
            RequireField(StringTableLoader.GetString(66151));
        }
    }


    /// <summary>
    /// Handles only processsetupkeys. The allowed operators are any, exact, none and the one from
    /// string 18249, and any or exact with more than one key throws NotSupportedValue, so any with
    /// two keys is rejected. Other operators throw QueryInvalidOperator, and an accepted clause is
    /// written against the code field. All other codes go to the base.
    /// </summary>
    public override void AppendEntityKeyClause(StringBuilder sb, MxEntityKeyClause c)
    {
        if (c.Code.Equals("processsetupkeys"))
        {
            string op = c.OP;
            if ((op == "any") || (op == "exact") || (op == "none") || (op == StringTableLoader.GetString(18249)))
            {
                if (((op == "any") || (op == "exact")) && (c.Items != null) && (c.Items.Count > 1))
                {
                    throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, c);
                }

                new SqlClauseBuilder.EntityKeyClauseWriter(this, "code", null).AppendClause(sb, c);

                return;
            }
            else
            {
                throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
        }

        base.AppendEntityKeyClause(sb, c);
    }


    /// <summary>
    /// Binding collection named after the schema code; BuildStageSetup sets KeyParameter and
    /// DataParameter.
    /// </summary>
    internal class StageSetupResult : SecureRecordBase.BindingCollection
    {
        public SecureRecordBase.DataColumn KeyParameter;
        public SecureRecordBase.DataColumn DataParameter;
        public StageSetupResult(ProcessStageSetupSchema sc) : base(sc.Code.ID) { }

        /// <summary>
        /// When KeyParameter is set and its column holds a database null, the target is cleared and
        /// the other bindings are not read. Without KeyParameter, the base always reads.
        /// </summary>
        public override void ReadInto(Func<int, object> getter, IValue to)
        {
            var c = KeyParameter;
            if (c != null)
            {
                if (DbValueConverter.IsDbNull(getter(KeyParameter.Ordinal)))
                {
                    to.Clear();
                    return;
                }
            }

            base.ReadInto(getter, to);
        }
    }
}
