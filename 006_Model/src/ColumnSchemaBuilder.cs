/*
 * Maps field codes of the column-setup table to physical columns, SQL types and access bindings,
 * and turns query clauses into SQL for that table. Three lists have to stay in step: the nine
 * names required in OnBeforeBuild, the column names ResolveColumnName returns for them, and the
 * paths CreateField accepts. A path that resolves but has no CreateField branch throws when the
 * field is created. ToSqlWithOption joins the caller's clause with a current-user filter, and
 * AppendFieldClause sends two field ids to the single-item uid formatters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Access;

internal class ColumnSchemaBuilder : SqlClauseBuilder
{
    /// <summary>
    /// Int32 key schemas get a key accessor over the field that GetOrAddFieldBySchema returns. One
    /// code gets no binding at all (null), and another gets the two-level access binding. Anything
    /// else goes to the base builder. The type test runs before any code comparison, so a key
    /// schema never reaches those branches.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema c, IScope d)
    {
        if (c is MxInt32KeySchema)
            return new Int32KeyAccessor<ColumnSetupKey>(c.Code.ID, GetOrAddFieldBySchema(c, true), false);
        else if (c.Code.Equals(StringTableLoader.GetString(16875)))
            return null;
        else if (c.Code.Equals(StringTableLoader.GetString(29978)))
            return USecAccess2Lvl((SecAccess2LvlSchema)c);

        return base.ResolveFieldType(c, d);
    }

    /// <summary>
    /// The four fields are passed by position, so their order has to match the binding
    /// constructor's parameters.
    /// </summary>
    private SecureRecordBase.ColumnBinding USecAccess2Lvl(SecAccess2LvlSchema c) =>
            new SecureRecordBase.ColumnAccessBinding(c.Code.ID,
                GetOrAddField(StringTableLoader.GetString(46756), true),
                GetOrAddField(StringTableLoader.GetString(49812), true),
                GetOrAddField(StringTableLoader.GetString(46314), true),
                GetOrAddField(StringTableLoader.GetString(46305), true));

    /// <summary>
    /// The table name comes from the string table. The alias defaults to "T"; ColumnSetupStore
    /// passes its own.
    /// </summary>
    public ColumnSchemaBuilder(IAccessContext accessContext, SqlCommand sqlCommand, string tableAlias = "T")
            : base(accessContext, sqlCommand, StringTableLoader.GetString(78289), tableAlias)
    { }

    /// <summary>
    /// The input is lower-cased with ToSysLower before matching, so the caller's casing does not
    /// matter. An unmatched name returns null rather than throwing, and FormatValue passes that
    /// null on.
    /// </summary>
    protected override string ResolveColumnName(string fieldCodeOrRef)
    {
        string name = ModelHelpers.ToSysLower(fieldCodeOrRef);

        if (name == StringTableLoader.GetString(46830))
            return StringTableLoader.GetString(33363);
        if (name == StringTableLoader.GetString(78318))
            return StringTableLoader.GetString(78391);
        if (name == StringTableLoader.GetString(78333))
            return StringTableLoader.GetString(78286);
        if (name == StringTableLoader.GetString(78208))
            return StringTableLoader.GetString(78165);
        if (name == StringTableLoader.GetString(78219))
            return StringTableLoader.GetString(78168);
        if (name == StringTableLoader.GetString(78237))
            return StringTableLoader.GetString(78178);
        if (name == StringTableLoader.GetString(78243))
            return StringTableLoader.GetString(78192);
        if (name == StringTableLoader.GetString(78256))
            return StringTableLoader.GetString(78085);
        if (name == StringTableLoader.GetString(78144))
            return StringTableLoader.GetString(78101);

        return null;
    }

    /// <summary>
    /// Five codes map straight to column names that ResolveColumnName also yields, with no
    /// lower-casing. Any other code falls back to ResolveColumnName on its ID and so can return
    /// null.
    /// </summary>
    protected override string FormatValue(MxFieldSchema c)
    {
        if (c.Code.Equals(StringTableLoader.GetString(89425)))
            return StringTableLoader.GetString(78286);
        else if (c.Code.Equals(StringTableLoader.GetString(78106)))
            return StringTableLoader.GetString(78178);
        else if (c.Code.Equals(StringTableLoader.GetString(78113)))
            return StringTableLoader.GetString(78085);
        else if (c.Code.Equals(StringTableLoader.GetString(78122)))
            return StringTableLoader.GetString(78192);
        else if (c.Code.Equals(StringTableLoader.GetString(78128)))
            return StringTableLoader.GetString(78101);
        else
            return ResolveColumnName(c.Code.ID);
    }

    /// <summary>
    /// The first field is registered on every call, the other eight only when autoFixup is true.
    /// </summary>
    public override void OnBeforeBuild(bool autoFixup = false)
    {
        RequireField(StringTableLoader.GetString(46830));
        if (!autoFixup)
            return;
        RequireField(StringTableLoader.GetString(78318));
        RequireField(StringTableLoader.GetString(78333));
        RequireField(StringTableLoader.GetString(78208));
        RequireField(StringTableLoader.GetString(78219));
        RequireField(StringTableLoader.GetString(78237));
        RequireField(StringTableLoader.GetString(78243));
        RequireField(StringTableLoader.GetString(78256));
        RequireField(StringTableLoader.GetString(78144));
    }

    /// <summary>
    /// Three paths get Int, two get SmallInt and four get VarChar, with 255 or -1 as the size
    /// argument. Any other path throws NotImplementedException, with the path in the message.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string path, int level)
    {
        if (path == StringTableLoader.GetString(33363))
            return new SecureRecordBase.DataColumn(ClauseContext, path, level, SqlDbType.Int, false, -1);
        if (path == StringTableLoader.GetString(78391))
            return new SecureRecordBase.DataColumn(ClauseContext, path, level, SqlDbType.Int, false, -1);
        if (path == StringTableLoader.GetString(78286))
            return new SecureRecordBase.DataColumn(ClauseContext, path, level, SqlDbType.SmallInt, false, -1);
        if (path == StringTableLoader.GetString(78165))
            return new SecureRecordBase.DataColumn(ClauseContext, path, level, SqlDbType.VarChar, false, 255);
        if (path == StringTableLoader.GetString(78168))
            return new SecureRecordBase.DataColumn(ClauseContext, path, level, SqlDbType.Int, true, -1);
        if (path == StringTableLoader.GetString(78178))
            return new SecureRecordBase.DataColumn(ClauseContext, path, level, SqlDbType.VarChar, true, 255);
        if (path == StringTableLoader.GetString(78192))
            return new SecureRecordBase.DataColumn(ClauseContext, path, level, SqlDbType.SmallInt, false, -1);
        if (path == StringTableLoader.GetString(78085))
            return new SecureRecordBase.DataColumn(ClauseContext, path, level, SqlDbType.VarChar, true, -1);
        if (path == StringTableLoader.GetString(78101))
            return new SecureRecordBase.DataColumn(ClauseContext, path, level, SqlDbType.VarChar, true, 255);

        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), path));
    }

    /// <summary>
    /// The schema is ignored, so a schema-driven field gets the same definition as a name-driven
    /// one with that path.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema c, string path, int level) => CreateField(path, level);

    /// <summary>
    /// The result has at most two parts: the SQL of c when c is not null, and the user filter
    /// unless Context.ImGod is set. For example, c null with ImGod false gives the filter alone,
    /// and c null with ImGod true gives "".
    /// </summary>
    public override string ToSqlWithOption(Clause c, ReadOption option)
    {
        List<string> clauses = new List<string>();
        Clause authClause = c;

        if (authClause != null)
            clauses.Add(ToSql(c));

        if (!Context.ImGod)
            clauses.Add(FormatCurrentUser(Context.CurrentUserId));

        if (clauses.Count == 0)
            return "";

        return JoinNonEmpty(StringTableLoader.GetString(34658), clauses);
    }

    protected override void AppendFieldClause(StringBuilder query, FieldClause clause)
    {
        if (clause.Code.FID.Equals(StringTableLoader.GetString(78143)))
            query.Append(FormatUidClause(clause as UidKeyClause));
        else if (clause.Code.FID.Equals(StringTableLoader.GetString(78041)))
            query.Append(FormatUidListClause(clause as UidKeyClause));
        else
            base.AppendFieldClause(query, clause);
    }

    /// <summary>
    /// Exactly one item is allowed; zero or several raise QuerySyntaxException with the clause
    /// text.
    /// </summary>
    internal string FormatUidClause(UidKeyClause c)
    {
        if (c.Count != 1)
            throw new QuerySyntaxException(c.ToString(), StringTableLoader.GetString(345));

        return string.Format(StringTableLoader.GetString(78074), ClauseContext.AliasOrName, c.Items[0].Uid);
    }

    internal string FormatUidListClause(UidKeyClause c)
    {
        if (c.Count != 1)
            throw new QuerySyntaxException(c.ToString(), StringTableLoader.GetString(345));

        return string.Format(StringTableLoader.GetString(79684), ClauseContext.AliasOrName, c.Items[0].Uid);
    }

    /// <summary>
    /// Uses the same format as FormatUidListClause, with the user id in the Uid position, so the
    /// user filter has the shape of a one-item uid list clause.
    /// </summary>
    internal string FormatCurrentUser(string userId)
    {
        return string.Format(StringTableLoader.GetString(79684), ClauseContext.AliasOrName, userId);
    }
}
