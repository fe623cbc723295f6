/*
 * Builds the SQL for reading activity visibility rows, with every field code, column name and SQL
 * fragment taken from the string table by number. ResolveFieldType turns schema fields into column
 * bindings, ResolveColumnName and FormatValue turn field codes into column names, and CreateField
 * turns column names into typed columns. Those columns sit on the base table, on the user join the
 * constructor adds, or are computed expressions. ToSqlWithOption adds a current-user condition and
 * one fixed condition to any caller clause.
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

internal class ActivityVisibilitySqlBuilder : SqlClauseBuilder
{
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema fdef, IScope scope)
    {
        // Codes are compared exactly here, without the lowering ResolveColumnName applies. Four
        // codes get special bindings and every other code goes to the base builder. Each cast
        // expects the schema type that goes with the code, and a mismatch throws
        // InvalidCastException.
        if (fdef.Code.Equals(StringTableLoader.GetString(16879)))
            return CreateActivityKeyField((UidKeySchema)fdef);
        else if (fdef.Code.Equals(StringTableLoader.GetString(28262)))
            return CreateOwnerSecurityFilter((SecStatus2LvlSchema)fdef, scope);
        else if (fdef.Code.Equals(StringTableLoader.GetString(28284)))
            return CreateAssignedSecurityFilter((SecStatus2LvlSchema)fdef, scope);
        else if (fdef.Code.Equals(StringTableLoader.GetString(68003)))
            return BuildBooleanWithValue((BooleanSchema)fdef, scope, false);
        else
            return base.ResolveFieldType(fdef, scope);
    }

    public SecureRecordBase.ColumnBinding CreateActivityKeyField(UidKeySchema fdef)
    {
        // The key binding reads the same column that both security filters below use as their
        // default access source.
        return CreateKeyAccessor<ActivityVisibilityKey>(Context, fdef, GetOrAddField(StringTableLoader.GetString(67935), true));
    }

    internal SecurityAccessValue CreateOwnerSecurityFilter(SecStatus2LvlSchema fdef, IScope scope)
    {
        // Each call builds a new security handler from Context.Security and reads full, read and
        // default access from three columns. The owner code is the current user id at the moment
        // the filter is built.
        return new SecurityAccessValue(new ActivityVisibilitySecHandler(Context.Security), fdef, scope)
        {
            fullAccessSource = GetOrAddField(StringTableLoader.GetString(68019), true),
            readAccessSource = GetOrAddField(StringTableLoader.GetString(67918), true),
            defaultAccessSource = GetOrAddField(StringTableLoader.GetString(67935), true),
            ownerCode = Context.CurrentUserId
        };
    }

    internal SecurityAccessValue CreateAssignedSecurityFilter(SecStatus2LvlSchema fdef, IScope scope)
    {
        // Same shape as the owner filter, but full and read access come from two other columns;
        // only the default access column is shared.
        return new SecurityAccessValue(new ActivityVisibilitySecHandler(Context.Security), fdef, scope)
        {
            fullAccessSource = GetOrAddField(StringTableLoader.GetString(67943), true),
            readAccessSource = GetOrAddField(StringTableLoader.GetString(67953), true),
            defaultAccessSource = GetOrAddField(StringTableLoader.GetString(67935), true),
            ownerCode = Context.CurrentUserId
        };
    }

    public ActivityVisibilitySqlBuilder(IAccessContext c, SqlCommand cmd, string mode = "U") : base(c, cmd, StringTableLoader.GetString(67841), mode)
    {
        // The user join is registered under the same alias that CreateField later passes to
        // FindField, so the columns it places on that join rely on this step.
        AddField(CreateUserJoin(StringTableLoader.GetString(67860)));
        AddField(CreateUserDetailJoin(StringTableLoader.GetString(67863)));
    }

    protected override SecureRecordBase.DataColumn CreateField(string name, int code)
    {
        if (name == StringTableLoader.GetString(67935)
            || name == StringTableLoader.GetString(67858)
            || name == StringTableLoader.GetString(16462))
        {
            // These three names are VarChar columns of size 12 on the base table itself.
            return new SecureRecordBase.DataColumn(ClauseContext, name, code, SqlDbType.VarChar, true, 12);
        }
        if (name == StringTableLoader.GetString(33363)
            || name == StringTableLoader.GetString(67876))
        {
            // These two names are Int columns on the base table.
            return new SecureRecordBase.DataColumn(ClauseContext, name, code, SqlDbType.Int, false, -1);
        }
        if (name == StringTableLoader.GetString(67918)
            || name == StringTableLoader.GetString(67953)
            || name == StringTableLoader.GetString(67880)
            || name == StringTableLoader.GetString(67781)
            || name == StringTableLoader.GetString(67792)
            || name == StringTableLoader.GetString(68019)
            || name == StringTableLoader.GetString(67943)
            || name == StringTableLoader.GetString(67820))
        {
            // These columns belong to the user join and are found through its alias, not through
            // the base table.
            return new SecureRecordBase.DataColumn(FindField(StringTableLoader.GetString(67860)), name, code, SqlDbType.VarChar, true, 12);
        }
        if (name == StringTableLoader.GetString(30400)
            || name == StringTableLoader.GetString(67838))
        {
            // These names have no table of their own: each is an expression made by formatting a
            // string-table template with the user join's alias.
            return new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(67733), FindField(StringTableLoader.GetString(67860)).AliasOrName), name, code);
        }
        if (name == StringTableLoader.GetString(67712))
        {
            // The expression is formatted with the base table alias and then the role join's
            // alias. The role join is fetched through GetOrCreateField under its key, with
            // CreateRoleJoin as the factory for it.
            return new SecureRecordBase.TablelessDataColumn(
                string.Format(StringTableLoader.GetString(67657), ClauseContext.AliasOrName,
                    GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(59986), alias => CreateRoleJoin(alias)).AliasOrName),
                name, code, SqlDbType.VarChar, false, -1);
        }
        // Any name not listed above throws, so a new column must be added here, and also in
        // ResolveColumnName if a field code should map to it.
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
    }

    protected override string ResolveColumnName(string code)
    {
        // The code is lowered before it is compared, so the string-table entries compared below
        // match only in that lowered form. Several codes can share one column; for example, three
        // different codes all resolve to the same column name.
        string fieldName = ModelHelpers.ToSysLower(code);
        if (fieldName == StringTableLoader.GetString(46830))
            return StringTableLoader.GetString(33363);
        if (fieldName == StringTableLoader.GetString(54373)
            || fieldName == StringTableLoader.GetString(69311)
            || fieldName == StringTableLoader.GetString(69191))
            return StringTableLoader.GetString(67858);
        if (fieldName == StringTableLoader.GetString(28185))
            return StringTableLoader.GetString(67712);
        if (fieldName == StringTableLoader.GetString(69193)
            || fieldName == StringTableLoader.GetString(69220))
            return StringTableLoader.GetString(67880);
        if (fieldName == StringTableLoader.GetString(69233)
            || fieldName == StringTableLoader.GetString(69122))
            return StringTableLoader.GetString(67781);
        if (fieldName == StringTableLoader.GetString(69149)
            || fieldName == StringTableLoader.GetString(69167))
            return StringTableLoader.GetString(67792);
        if (fieldName == StringTableLoader.GetString(69179)
            || fieldName == StringTableLoader.GetString(69067))
            return StringTableLoader.GetString(67820);
        if (fieldName == StringTableLoader.GetString(68003)
            || fieldName == StringTableLoader.GetString(69093))
            return StringTableLoader.GetString(67838);
        // An unknown code gives null rather than throwing.
        return null;
    }

    protected override string FormatValue(MxFieldSchema fdef)
    {
        // The code whose ID matches the key code checked in ResolveFieldType is mapped to the key
        // column. Every other field is looked up by its plain ID through ResolveColumnName.
        string id = ModelHelpers.ToSysLower(fdef.Code.GetRID(StringTableLoader.GetString(69103)));
        if (id == StringTableLoader.GetString(16879))
        {
            return StringTableLoader.GetString(67935);
        }
        return ResolveColumnName(fdef.Code.ID);
    }

    internal SecureRecordBase.TypedAliasedName CreateUserJoin(string alias = "U1")
    {
        // Each join descriptor holds two string-table names, the alias, and a join condition
        // formatted with the base table alias and then the join alias.
        return new SecureRecordBase.TypedAliasedName(
            StringTableLoader.GetString(85585),
            StringTableLoader.GetString(69115),
            alias,
            string.Format(StringTableLoader.GetString(69007), ClauseContext.AliasOrName, alias));
    }

    internal SecureRecordBase.TypedAliasedName CreateUserDetailJoin(string alias = "UD")
    {
        return new SecureRecordBase.TypedAliasedName(
            StringTableLoader.GetString(43079),
            StringTableLoader.GetString(71532),
            alias,
            string.Format(StringTableLoader.GetString(69033), ClauseContext.AliasOrName, alias));
    }

    internal SecureRecordBase.TypedAliasedName CreateRoleJoin(string alias = "R")
    {
        return new SecureRecordBase.TypedAliasedName(
            StringTableLoader.GetString(43079),
            StringTableLoader.GetString(71464),
            alias,
            string.Format(StringTableLoader.GetString(68943), ClauseContext.AliasOrName, alias));
    }

    protected override string QualifyName(MxFieldSchema fdef, ref string name)
    {
        return base.QualifyName(fdef, ref name);
    }

    public override string ToSqlWithOption(Clause q, ReadOption options)
    {
        // Conditions are added in a fixed order: the caller's clause if one is given, then the
        // current-user condition, then the fixed condition. With q null the result is just those
        // last two, joined by the string-table separator.
        List<string> conditions = new List<string>();
        if (q != null)
            conditions.Add(ToSql(q));
        string userColumn = StringTableLoader.GetString(68865);
        // The current user id and the user column name fill the template here, so every query this
        // builder makes is limited by the current user.
        conditions.Add(string.Format(StringTableLoader.GetString(68861), Context.CurrentUserId, userColumn));
        conditions.Add(string.Format(StringTableLoader.GetString(66491), StringTableLoader.GetString(66407), StringTableLoader.GetString(66409)));
        return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), conditions);
    }

    protected override void AppendFieldClause(StringBuilder s, FieldClause clause)
    {
        base.AppendFieldClause(s, clause);
    }
}
