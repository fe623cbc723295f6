/*
 * Adapts the shared query builder to the key field list table. It maps schema field codes and
 * logical names onto this table's column names and builds typed column descriptors for Id, Label
 * and Group. It also produces a WHERE clause that always adds fixed row filters and, unless
 * Context.ImGod is set, a per-user filter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class KeyFieldListQueryBuilder : QueryBuilderBase
{
    /// <summary>
    /// DbId gets an Int32 key accessor for KeyFieldListKey, one other code gets null instead of a
    /// binding, and every other code uses the base resolution.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema s, IScope scope)
    {
        if (s.Code.Equals(MxFieldCode.DbId))
            return this.CreateInt32KeyAccessorDefault<KeyFieldListKey>((MxInt32KeySchema)s);
        else if (s.Code.Equals(StringTableLoader.GetString(16462)))
            return null;

        return base.ResolveFieldType(s, scope);
    }

    internal SqlClauseBuilder.StringAccessor CreateStringColumn(StringSchema s)
    {
        return new SqlClauseBuilder.StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(52229), true)) { DefaultValue = "" };
    }

    public KeyFieldListQueryBuilder(IAccessContext ctx, SqlCommand cmd, string alias = "KFL") : base(ctx, cmd, alias)
    {
    }

    /// <summary>
    /// Matching is case-insensitive, so 'label' becomes Label1 and 'group' becomes [Group],
    /// bracketed because GROUP is a reserved word in T-SQL.
    /// </summary>
    protected override string ResolveColumnName(string s)
    {
        if (ModelHelpers.CaselessSysEqual(s, "Label"))
            return "Label1";
        else if (ModelHelpers.CaselessSysEqual(s, "Group"))
            return "[Group]";
        else if (ModelHelpers.CaselessSysEqual(s, "ParentId"))
            return "ParentId1";

        return base.ResolveColumnName(s);
    }

    /// <summary>
    /// Exact code matches are tested first, then the Any checks in order. For example, a String1
    /// field yields Label, which CreateField turns into column Label1. Unmatched codes go through
    /// ResolveColumnName by their ID.
    /// </summary>
    protected override string FormatValue(MxFieldSchema s)
    {
        if (s.Code.Equals(MxFieldCode.DbId))
            return "Id";
        else if (s.Code.Equals(MxFieldCode.LastModified))
            return "Updated";

        if (s.Code.Any(MxFieldCode.String1))
            return "Label";

        if (s.Code.Any(MxFieldCode.KeyFieldList1))
            return "[Group]";

        if (s.Code.Any(MxFieldCode.KeyFieldListParent))
            return "ParentId1";

        if (s.Code.Any(StringTableLoader.GetString(17713)))
            return StringTableLoader.GetString(34478);

        return ResolveColumnName(s.Code.ID);
    }

    /// <summary>
    /// Only the tokens Id, Label and [Group] get VarChar descriptors here: Id sized 8000 and the
    /// other two 80. The [Group] token is keyed as Group in GetOrCreateField. Any other token goes
    /// to the base.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string s, int pidx)
    {
        if (s == "Id")
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>("Id", (x) => CreateNameError(x)), StringTableLoader.GetString(87391), pidx, SqlDbType.VarChar, true, 8000);
        else if (s == "Label")
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>("Label", (x) => CreateCodeError(x, StringTableLoader.GetString(33485))), "Label1", pidx, SqlDbType.VarChar, false, 80);
        else if (s == "[Group]")
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>("Group", (x) => CreateCodeError(x, StringTableLoader.GetString(107402))), "[Group]", pidx, SqlDbType.VarChar, false, 80);
        return base.CreateField(s, pidx);
    }

    public SecureRecordBase.TypedAliasedName CreateNameError(string s)
    {
        // With AliasOrName A and s @p0, the expression reads A.Id=@p0.
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(112618), s, string.Format("{0}.Id={1}", ClauseContext.AliasOrName, s));
    }

    protected SecureRecordBase.TypedAliasedName CreateCodeError(string l, string f)
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(43081), l, string.Format("{0}.Label={1}", ClauseContext.AliasOrName, l, f));
    }

    public override string ToSqlWithOption(Clause c, ReadOption ro)
    {
        var s = new List<string>();
        // The three fixed conditions come first and are always present; the caller's clause is
        // formatted by the base only when one is given.
        s.Add(string.Format("[{0}].DeleteFlag=0", FindOrAddField(StringTableLoader.GetString(134709)).Name));
        s.Add(string.Format(StringTableLoader.GetString(80576), FindOrAddField(StringTableLoader.GetString(134691)).Name));
        s.Add(string.Format(StringTableLoader.GetString(131132), FindOrAddField(StringTableLoader.GetString(154317)).Name));

        if (c != null)
            s.Add(base.ToSqlWithOption(c, ro));

        if (!Context.ImGod)  //Insert security clause unless I'm God
            s.Add(FormatUserFilter(Context.CurrentUserId));

        // With a null clause and ImGod set, the result is just the three fixed conditions joined
        // by AND.
        return SqlClauseBuilder.JoinNonEmpty(" AND ", s);
    }
}
