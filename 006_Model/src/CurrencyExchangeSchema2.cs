/*
 * Describes the CurrencyExchange table to the SqlClauseBuilder base. ResolveColumnName and
 * FormatValue turn field codes into column names, CreateField turns a column name into a typed
 * DataColumn, and ResolveFieldType picks special accessors for two fields. OnBeforeBuild registers
 * the fields a command needs. ToSqlWithOption produces the filter text that
 * CurrencyExchangeRepository places into its select.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Data.SqlClient;

using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Access;

class CurrencyExchangeSchema2 : SqlClauseBuilder
{
    /// <summary>
    /// CurrencyID gets an Int32 key accessor for CurrencyExchangeKey and CreatorID a string
    /// accessor; every other field is left to the base.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema field, IScope cscheme)
    {
        if (field.Code.Equals("CurrencyID"))
            return CreateInt32KeyAccessorDefault<CurrencyExchangeKey>((MxInt32KeySchema)field);
        if (field.Code.Equals("CreatorID"))
            return CreateStringField((StringSchema)field);
        return base.ResolveFieldType(field, cscheme);
    }
    internal StringAccessor CreateStringField(StringSchema field)
    {
        return new StringAccessor(field.Code.ID, GetOrAddField(StringTableLoader.GetString(52229), true)) { DefaultValue = "" };
    }
    /// <summary>
    /// The table name is fixed, and the postfix defaults to the same "L" that the repository
    /// passes.
    /// </summary>
    public CurrencyExchangeSchema2(IAccessContext env, SqlCommand cmd, string postfix = "L")
        : base(env, cmd, "CurrencyExchange", postfix)
    {
    }
    /// <summary>
    /// Maps a column name to its SQL type and length, with -1 for types that take no length; the
    /// VarChar columns are sized 128, 24 and 12, and only the Int column passes false for the flag.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
    {
        if (name == StringTableLoader.GetString(33363))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, false, -1);
        if (name == StringTableLoader.GetString(33748) || name == StringTableLoader.GetString(33732))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Decimal, true, -1);
        if (name == StringTableLoader.GetString(87391))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 128);
        if (name == StringTableLoader.GetString(87474))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 24);
        // This is the only column given a PropertyName, which is "Key".
        if (name == StringTableLoader.GetString(33485))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 12) { PropertyName = "Key" };
        if (name == StringTableLoader.GetString(33707))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.DateTime, true, -1);
        if (name == "Rate")
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Float, true, -1);
        // Every non-null name that ResolveColumnName or FormatValue returns has a branch above, so
        // this is reached only for other names.
        throw new NotImplementedException(string.Format("Unexpected Code{0}", name));
    }

    /// <summary>
    /// The schema is ignored, and sz is forwarded as the ordinal.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema v, string c, int sz)
    {
        return CreateField(c, sz);
    }
    protected override string ResolveColumnName(string fieldCode)
    {
        // The code is lowercased first, so matching ignores case: "RATE" becomes "rate" and
        // resolves to the column "Rate".
        var swk = ModelHelpers.ToSysLower(fieldCode);
        if (swk == StringTableLoader.GetString(41054))
            return StringTableLoader.GetString(33732);
        if (swk == StringTableLoader.GetString(46814))
            return StringTableLoader.GetString(33748);
        if (swk == StringTableLoader.GetString(46094))
            return StringTableLoader.GetString(33485);
        if (swk == StringTableLoader.GetString(46192))
            return StringTableLoader.GetString(33707);
        // Two different codes resolve to the same column here, as they do for "Rate" below.
        if (swk == StringTableLoader.GetString(52229) || swk == StringTableLoader.GetString(87405))
            return StringTableLoader.GetString(87391);
        if (swk == StringTableLoader.GetString(87411))
            return StringTableLoader.GetString(87474);
        if (swk == StringTableLoader.GetString(46830))
            return StringTableLoader.GetString(33363);
        if (swk == "rate" || swk == StringTableLoader.GetString(87308))
            return "Rate";
        // Unknown codes give null rather than throwing.
        return null;
    }

    protected override string FormatValue(MxFieldSchema v)
    {
        // These three codes are checked as they are, before falling back to the lowercased lookup
        // on Code.ID.
        if (v.Code.Equals(StringTableLoader.GetString(54522)))
            return StringTableLoader.GetString(33485);
        if (v.Code.Equals(StringTableLoader.GetString(87313)))
            return StringTableLoader.GetString(33707);
        if (v.Code.Equals(StringTableLoader.GetString(17891)))
            return StringTableLoader.GetString(87391);
        return ResolveColumnName(v.Code.ID);
    }
    public override void OnBeforeBuild(bool forSelection = false)
    {
        // The key field is always required; the other fields are added only when building for
        // selection, as the repository constructor does.
        RequireField(StringTableLoader.GetString(46830));
        if (!forSelection)
            return;
        RequireField(StringTableLoader.GetString(41054));
        RequireField(StringTableLoader.GetString(46814));
        RequireField(StringTableLoader.GetString(87405));
        RequireField(StringTableLoader.GetString(87411));
        RequireField(StringTableLoader.GetString(46192));
        RequireField(StringTableLoader.GetString(46094));
        RequireField("rate");
    }
    public override string ToSqlWithOption(Clause query, ReadOption readOption)
    {
        // readOption is not used, and a null query gives "", meaning no condition; otherwise the
        // result is the query's own SQL.
        var clauses = new List<string>();
        if (query != null)
            clauses.Add(ToSql(query));
        if (clauses.Count == 0)
            return "";
        return JoinNonEmpty(" AND ", clauses);
    }
}
