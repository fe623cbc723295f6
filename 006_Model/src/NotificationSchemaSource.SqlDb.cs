/*
 * Maps one table's column names to SQL column definitions for the clause builder.
 * ResolveColumnName lowercases a caller's field name and returns the physical column name, or null
 * if nothing matches. CreateField turns that physical name into a DataColumn with its SqlDbType, a
 * boolean flag and a width. FormatValue picks a column for a schema field and falls back to
 * ResolveColumnName. A group of columns exists only when ClauseContext.Name matches one fixed
 * table name, and CreateField, ResolveColumnName and OnBeforeBuild each apply that same check.
 */
using System;
using System.Data;
using System.Text;
using Valraria.Model;

internal partial class NotificationSetupSchema2 : SqlClauseBuilder {

    /// <summary>
    /// Expects a physical name as returned by ResolveColumnName, because == here is exact and
    /// case-sensitive. The width is -1 for types given without one, and 12, 24, 80, 255 or 2047 for
    /// VarChar columns. An unmatched name throws NotImplementedException with the name formatted
    /// into the message.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int value) {

        if (name == StringTableLoader.GetString(189574)) return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.BigInt, false, -1);
        if (name == StringTableLoader.GetString(189392) || name == StringTableLoader.GetString(189408)) return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.Int, false, -1);
        if (name == StringTableLoader.GetString(33707)) return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.DateTime, false, -1);
        if (name == StringTableLoader.GetString(33485) || name == StringTableLoader.GetString(190253)) return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.VarChar, false, 12);
        if (name == StringTableLoader.GetString(34304)) return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.SmallInt, true, -1);
        if (name == StringTableLoader.GetString(189590)) return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.VarChar, true, 24);
        if (name == StringTableLoader.GetString(189599)) return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.Int, true, -1);
        // The two lookup columns are not read from this table. Each goes through its own aliased
        // lookup source, created on first use, and each selects the same named
        // column with a width of 80.
        if (name == StringTableLoader.GetString(43960))
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43150), CreatePrimaryLookupOption), StringTableLoader.GetString(43152), value, SqlDbType.VarChar, false, 80);
        // Appending "2" gives the second lookup source a name distinct from the first. Both
        // sources still select the same column name.
        if (name == StringTableLoader.GetString(189612))
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43150) + "2", CreateSecondaryLookupOption), StringTableLoader.GetString(43152), value, SqlDbType.VarChar, false, 80);

        // The lookup columns above are tested before this gate, so they resolve for any context.
        // Past this point a column exists only when the context name equals the fixed table name,
        // compared caselessly. For any other context the name throws exactly as an unknown name
        // would.
        if (!ModelHelpers.EqualSysCaseless(ClauseContext.Name, StringTableLoader.GetString(189875)))
            throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));

        if (name == StringTableLoader.GetString(190361) || name == StringTableLoader.GetString(190232)) return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.SmallInt, false, -1);
        if (name == StringTableLoader.GetString(46846)) return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.VarChar, false, 255);
        if (name == StringTableLoader.GetString(87391)) return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.VarChar, true, 2047);
        if (name == StringTableLoader.GetString(190258)) return new SecureRecordBase.DataColumn(ClauseContext, name, value, SqlDbType.Xml, true, -1);

        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
    }

    /// <summary>
    /// Several inputs share one column: two names each lead to the BigInt column, two to the
    /// VarChar 255 column and two to the VarChar 2047 column. Every non-null result is a name
    /// CreateField accepts.
    /// </summary>
    protected override string ResolveColumnName(string name) { 

        var k = ModelHelpers.ToSysLower(name);
        if (k == StringTableLoader.GetString(189314) || k == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(189574);
        if (k == StringTableLoader.GetString(46192)) return StringTableLoader.GetString(33707);
        if (k == StringTableLoader.GetString(46094)) return StringTableLoader.GetString(33485);
        if (k == StringTableLoader.GetString(133037)) return StringTableLoader.GetString(189392);
        if (k == StringTableLoader.GetString(133053)) return StringTableLoader.GetString(189408);
        if (k == StringTableLoader.GetString(190213)) return StringTableLoader.GetString(190253);
        if (k == StringTableLoader.GetString(90875)) return StringTableLoader.GetString(34304);
        if (k == StringTableLoader.GetString(189661)) return StringTableLoader.GetString(189590);
        if (k == StringTableLoader.GetString(189670)) return StringTableLoader.GetString(189599);
        if (k == StringTableLoader.GetString(44003)) return StringTableLoader.GetString(43960);
        if (k == StringTableLoader.GetString(189624)) return StringTableLoader.GetString(189612);

        // Here a gated name gives null where CreateField throws, so the caller sees it the same as
        // an unknown name.
        if (!ModelHelpers.EqualSysCaseless(ClauseContext.Name, StringTableLoader.GetString(189875)))
            return null;

        if (k == StringTableLoader.GetString(190316)) return StringTableLoader.GetString(190361);
        if (k == StringTableLoader.GetString(190320)) return StringTableLoader.GetString(190232);
        if (k == StringTableLoader.GetString(17855) || k == StringTableLoader.GetString(46235)) return StringTableLoader.GetString(46846);
        if (k == StringTableLoader.GetString(52229) || k == StringTableLoader.GetString(87405)) return StringTableLoader.GetString(87391);
        if (k == StringTableLoader.GetString(189675)) return StringTableLoader.GetString(190258);
        return null;
    }

    /// <summary>
    /// The six codes tested first return a column directly without consulting ResolveColumnName.
    /// Any other code resolves its ID and may give null.
    /// </summary>
    protected override string FormatValue(MxFieldSchema field) { 

        if (field.Code.Equals((object)StringTableLoader.GetString(16879)))
            return StringTableLoader.GetString(189574);

        if (field.Code.Equals((object)StringTableLoader.GetString(54522))) 
            return StringTableLoader.GetString(33485);

        if (field.Code.Equals((object)StringTableLoader.GetString(17713)))
            return StringTableLoader.GetString(33707);

        if (field.Code.Equals((object)StringTableLoader.GetString(53512)))
            return StringTableLoader.GetString(190253);

        if (field.Code.Equals((object)StringTableLoader.GetString(26438)))
            return StringTableLoader.GetString(189392);

        if (field.Code.Equals((object)StringTableLoader.GetString(53522)))
            return StringTableLoader.GetString(189408);

        return ResolveColumnName(field.Code.ID); 
    }


    /// <summary>
    /// The first name is always required. The rest are required only when tableJoins is true, and
    /// the last five only under the gated context name. Every name passed here is an input
    /// ResolveColumnName accepts, and the two lookup columns are never requested.
    /// </summary>
    public override void OnBeforeBuild(bool tableJoins = false) {
        RequireField(StringTableLoader.GetString(46830));
        if (!tableJoins)
            return;
        RequireField(StringTableLoader.GetString(46192));
        RequireField(StringTableLoader.GetString(46094));
        RequireField(StringTableLoader.GetString(133037));
        RequireField(StringTableLoader.GetString(133053));
        RequireField(StringTableLoader.GetString(190213));
        RequireField(StringTableLoader.GetString(90875));
        RequireField(StringTableLoader.GetString(189661));
        RequireField(StringTableLoader.GetString(189670));
        if (!ModelHelpers.EqualSysCaseless(ClauseContext.Name, StringTableLoader.GetString(189875))) 
            return;
        RequireField(StringTableLoader.GetString(190316));
        RequireField(StringTableLoader.GetString(190320));
        RequireField(StringTableLoader.GetString(17855));
        RequireField(StringTableLoader.GetString(52229));
        RequireField(StringTableLoader.GetString(189675));
    }

    /// <summary>
    /// The third argument is the lookup's name. The last argument formats this table's AliasOrName,
    /// that name and the key column into one string from the string table.
    /// </summary>
    protected SecureRecordBase.TypedAliasedName CreateLookupOption(string name, string key) {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(43081), name,
            string.Format(StringTableLoader.GetString(43103), ClauseContext.AliasOrName, name, key));
    }

    protected override void AppendFieldClause(StringBuilder builder, Valraria.Model.Query.FieldClause clause) {
        base.AppendFieldClause(builder, clause);
    }

    /// <summary>
    /// Each lookup passes one of the two VarChar 12 columns as its key. Both of these columns are
    /// also among FormatValue's direct results.
    /// </summary>
    private SecureRecordBase.TypedAliasedName CreatePrimaryLookupOption(string name) {
        return CreateLookupOption(name, StringTableLoader.GetString(33485));
    }

    private SecureRecordBase.TypedAliasedName CreateSecondaryLookupOption(string name) {
        return CreateLookupOption(name, StringTableLoader.GetString(190253));
    }

}
