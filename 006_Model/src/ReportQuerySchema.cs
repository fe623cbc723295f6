/*
 * Describes one fixed table for the clause builder, aliased "QRY" unless the caller passes another
 * alias. ResolveColumnName lowercases a caller's field name and returns a physical column name or
 * null. CreateField turns that physical name into a DataColumn with its SQL type, flag and width,
 * and FormatValue only resolves a field's code ID. No column here depends on the context name.
 */
using System;
using System.Data;
using Valraria.Model;

internal class ReportQuerySchema : SqlClauseBuilder {

    public ReportQuerySchema(IAccessContext context, System.Data.SqlClient.SqlCommand command, string alias = "QRY")
        : base(context, command, StringTableLoader.GetString(189524), alias) {
    }
 
    /// <summary>
    /// Names are matched exactly and case-sensitively, so they must already be resolved. VarChar
    /// widths are 12, 255, 1023 and 2047, and -1 marks types given without a width. Only the 1023
    /// and 2047 columns have the flag set to true. Any unmatched name throws
    /// NotImplementedException.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int value) {
        if (name == StringTableLoader.GetString(189083)) return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.Int, false, -1);
        if (name == StringTableLoader.GetString(189537) || name == StringTableLoader.GetString(34304) || name == StringTableLoader.GetString(43934) || name == StringTableLoader.GetString(34389))
            return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.SmallInt, false, -1);
        if (name == StringTableLoader.GetString(34398) || name == StringTableLoader.GetString(36174) || name == StringTableLoader.GetString(33485) || name == StringTableLoader.GetString(70255))
            return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.VarChar, false, 12);
        if (name == StringTableLoader.GetString(46846)) return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.VarChar, false, 255);
        if (name == StringTableLoader.GetString(87391)) return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.VarChar, true, 2047);
        if (name == StringTableLoader.GetString(26307)) return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.VarChar, true, 1023);
        if (name == StringTableLoader.GetString(33707) || name == StringTableLoader.GetString(33634))
            return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.DateTime, false, -1);
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
    }

    /// <summary>
    /// The name is lowercased with ModelHelpers.ToSysLower before comparing. Four columns accept
    /// two inputs each; for example, either of the first two names returns the Int column. Anything
    /// else returns null.
    /// </summary>
    protected override string ResolveColumnName(string name) {
        var k = ModelHelpers.ToSysLower(name);
        if (k == StringTableLoader.GetString(189350) || k == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(189083);
        if (k == StringTableLoader.GetString(189534)) return StringTableLoader.GetString(189537);
        if (k == StringTableLoader.GetString(90875)) return StringTableLoader.GetString(34304);
        if (k == StringTableLoader.GetString(17855) || k == StringTableLoader.GetString(46235)) return StringTableLoader.GetString(46846);
        if (k == StringTableLoader.GetString(52229) || k == StringTableLoader.GetString(87405)) return StringTableLoader.GetString(87391);
        if (k == StringTableLoader.GetString(49812) || k == StringTableLoader.GetString(46097)) return StringTableLoader.GetString(43934);
        if (k == StringTableLoader.GetString(46756)) return StringTableLoader.GetString(36174);
        if (k == StringTableLoader.GetString(46305)) return StringTableLoader.GetString(34389);
        if (k == StringTableLoader.GetString(46314)) return StringTableLoader.GetString(34398);
        if (k == StringTableLoader.GetString(46094)) return StringTableLoader.GetString(33485);
        if (k == StringTableLoader.GetString(46192)) return StringTableLoader.GetString(33707);
        if (k == StringTableLoader.GetString(72709)) return StringTableLoader.GetString(70255);
        if (k == StringTableLoader.GetString(46725)) return StringTableLoader.GetString(33634);
        if (k == StringTableLoader.GetString(66151)) return StringTableLoader.GetString(26307);
        return null;
    }

    /// <summary>
    /// No code is handled specially, so an unresolvable ID gives null.
    /// </summary>
    protected override string FormatValue(MxFieldSchema field) {
        return ResolveColumnName(field.Code.ID);
    }


    /// <summary>
    /// The first name is always required. With tableJoins, one name is added for each of the other
    /// thirteen columns. Together these fourteen names cover every column CreateField knows, each
    /// exactly once.
    /// </summary>
    public override void OnBeforeBuild(bool tableJoins = false) {
        RequireField(StringTableLoader.GetString(189350));
        if (!tableJoins)
            return;
        RequireField(StringTableLoader.GetString(189534));
        RequireField(StringTableLoader.GetString(90875));
        RequireField(StringTableLoader.GetString(17855));
        RequireField(StringTableLoader.GetString(52229));
        RequireField(StringTableLoader.GetString(49812));
        RequireField(StringTableLoader.GetString(46756));
        RequireField(StringTableLoader.GetString(46305));
        RequireField(StringTableLoader.GetString(46314));
        RequireField(StringTableLoader.GetString(46094));
        RequireField(StringTableLoader.GetString(46192));
        RequireField(StringTableLoader.GetString(72709));
        RequireField(StringTableLoader.GetString(46725));
        RequireField(StringTableLoader.GetString(66151));
    }

}
