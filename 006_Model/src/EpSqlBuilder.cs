/*
 * Maps a second, smaller set of field codes to column names and SQL types for the builder whose
 * alias defaults to EP. FormatValue short-circuits several schema codes to column names and sends
 * the rest through the case-insensitive ResolveColumnName. CreateField gives each resolved column
 * its type, and OnBeforeBuild registers the key field alone or, with recreate, every mapped field.
 */
using Valraria.Model;
using System;
using System.Data;
using System.Data.SqlClient;

internal class EpSqlBuilder : SqlClauseBuilder
{
    public EpSqlBuilder(IAccessContext accessContext, System.Data.SqlClient.SqlCommand command, string databaseAlias = "EP") : base(accessContext, command, StringTableLoader.GetString(109588), databaseAlias)
    {
        
    }

    /// <summary>
    /// Checks these codes in order and returns at the first match. Any other code is resolved by
    /// its ID, which gives null when ResolveColumnName has no entry for it.
    /// </summary>
    protected override string FormatValue(MxFieldSchema fs)
    {
        if (fs.Code.Equals((object)StringTableLoader.GetString(17713)))
            return StringTableLoader.GetString(33707);

        if (fs.Code.Equals((object)StringTableLoader.GetString(17705)))
            return StringTableLoader.GetString(33485);

        if (fs.Code.Equals((object)StringTableLoader.GetString(57074)))
            return StringTableLoader.GetString(48783);

        if (fs.Code.Equals((object)StringTableLoader.GetString(56967)))
            return StringTableLoader.GetString(48797);

        if (fs.Code.Equals((object)StringTableLoader.GetString(56969)))
            return StringTableLoader.GetString(107483);

        if (fs.Code.Equals((object)StringTableLoader.GetString(56988)))
            return StringTableLoader.GetString(107503);

        if (fs.Code.Equals((object)StringTableLoader.GetString(17609)))
            return StringTableLoader.GetString(33634);

        if (fs.Code.Equals((object)StringTableLoader.GetString(17606)))
            return StringTableLoader.GetString(70255);

        if (fs.Code.Equals((object)StringTableLoader.GetString(28536)))
            return StringTableLoader.GetString(56744);

        return ResolveColumnName(fs.Code.ID);
    }

    /// <summary>
    /// Matching is done on the lowercased code, and here each alias maps to exactly one column; for
    /// example, 109603 gives column 48783. Unknown codes return null.
    /// </summary>
    protected override string ResolveColumnName(string code)
    {
        string v = ModelHelpers.ToSysLower(code);

        if (v == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);

        if (v == StringTableLoader.GetString(109603)) return StringTableLoader.GetString(48783);

        if (v == StringTableLoader.GetString(109617)) return StringTableLoader.GetString(48797);

        if (v == StringTableLoader.GetString(46094)) return StringTableLoader.GetString(33485);

        if (v == StringTableLoader.GetString(46192)) return StringTableLoader.GetString(33707);

        if (v == StringTableLoader.GetString(72709)) return StringTableLoader.GetString(70255);

        if (v == StringTableLoader.GetString(46725)) return StringTableLoader.GetString(33634);

        if (v == StringTableLoader.GetString(107460)) return StringTableLoader.GetString(56744);

        if (v == StringTableLoader.GetString(107459)) return StringTableLoader.GetString(107483);

        if (v == StringTableLoader.GetString(107479)) return StringTableLoader.GetString(107503);

        return null;
    }

    /// <summary>
    /// Gives each column its SqlDbType, flag and size, with -1 where no length applies. Unlike the
    /// attachment builder, the DateTime columns 33707 and 33634 are created here with the flag
    /// true. There is no separate null check: a null or empty name matches nothing and reaches the
    /// same NotImplementedException.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string code, int i)
    {
        if (code == StringTableLoader.GetString(33363) ||
            code == StringTableLoader.GetString(48797))
            return new SecureRecordBase.DataColumn(ClauseContext, code, i, SqlDbType.Int, false, -1);

        if (code == StringTableLoader.GetString(48783))
            return new SecureRecordBase.DataColumn(ClauseContext, code, i, SqlDbType.VarChar, false, 128);

        if (code == StringTableLoader.GetString(56744))
            return new SecureRecordBase.DataColumn(ClauseContext, code, i, SqlDbType.Int, true, -1);

        if (code == StringTableLoader.GetString(33485) ||
            code == StringTableLoader.GetString(70255))
            return new SecureRecordBase.DataColumn(ClauseContext, code, i, SqlDbType.VarChar, true, 12);

        if (code == StringTableLoader.GetString(107483) ||
            code == StringTableLoader.GetString(107503) ||
            code == StringTableLoader.GetString(33707) ||
            code == StringTableLoader.GetString(33634))
            return new SecureRecordBase.DataColumn(ClauseContext, code, i, SqlDbType.DateTime, true, -1);

        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), code));
    }

    /// <summary>
    /// Code 46830 is always required, and the other nine only when recreate is true. Each of them
    /// has an entry in ResolveColumnName.
    /// </summary>
    public override void OnBeforeBuild(bool recreate = false)
    {
        RequireField(StringTableLoader.GetString(46830));

        if (!recreate)
        {
            return;
        }

        RequireField(StringTableLoader.GetString(109603));
        RequireField(StringTableLoader.GetString(109617));
        RequireField(StringTableLoader.GetString(46094));
        RequireField(StringTableLoader.GetString(46192));
        RequireField(StringTableLoader.GetString(72709));
        RequireField(StringTableLoader.GetString(46725));
        RequireField(StringTableLoader.GetString(107460));
        RequireField(StringTableLoader.GetString(107459));
        RequireField(StringTableLoader.GetString(107479));
    }
}
