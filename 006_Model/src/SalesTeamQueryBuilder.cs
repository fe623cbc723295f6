/*
 * Produces the FROM text for a query over the [User] table and chooses the column binding for each
 * field. Fields matched by code get a key accessor or a string column, and every other field goes
 * to the base mapper.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

/// <summary>
/// SELECT SalesTeam from Base.User Command 
/// </summary>
internal class SalesTeamQueryBuilder : ExchangeFieldMapper
{
    /// <summary>
    /// The table reference with its alias always comes first. A null clause adds nothing, and the
    /// parts are joined through JoinNonEmpty with a separator read from the string table.
    /// </summary>
    public override string ToSqlWithOption(Clause clause, ReadOption readOption)
    {
        List<string> clauses = new List<string>();
        string text = string.Format("[User] {0}", ClauseContext.AliasOrName);
        clauses.Add(text);
        if (clause != null)
            clauses.Add(ToSql(clause));
        return JoinNonEmpty(StringTableLoader.GetString(34658), clauses);
    }

    public SalesTeamQueryBuilder(IAccessContext dataContext, SqlCommand command)
        : base(dataContext, command, "STO")
    {
    }

    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema field, IScope scope)
    {
        bool enabled = field.Code.Equals(StringTableLoader.GetString(16879));
        if (enabled)
            return CreateInt32KeyAccessorDefault<SalesTeamKey>((MxInt32KeySchema)field);
        if (field.Code.Equals("SalesTeamKey"))
            return CreateStringColumn((StringSchema)field);
        return base.ResolveFieldType(field, scope);
    }

    /// <summary>
    /// Binds the field to a column fetched or added by GetOrAddField, with an empty-string default
    /// value.
    /// </summary>
    internal SqlClauseBuilder.StringAccessor CreateStringColumn(StringSchema field) => new SqlClauseBuilder.StringAccessor("SalesTeamKey", GetOrAddField(StringTableLoader.GetString(17855), true)) { DefaultValue = "" };
}
