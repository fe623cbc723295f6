/*
 * Maps favorite-list column names and field codes to the column ids of the underlying query, and
 * creates typed column definitions for those ids. ResolveColumnName and FormatValue override the
 * base lookups. AddStandardColumns requests the five ids that CreateField knows how to build, so
 * any other id reaching CreateField throws.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Valraria.Model;

internal class FavoriteListSqlMapper : UdfFieldQueryBase
{
    /// <summary>
    /// The alias defaults to "MD" and is passed to the base query together with a table string.
    /// </summary>
    public FavoriteListSqlMapper(IAccessContext c, SqlCommand d, String e = "MD")
        : base(c, d, StringTableLoader.GetString(150577), e)
    {
    }

    protected override String ResolveColumnName(String name)
    {
        // Names are lower-cased first, so matching ignores case as far as ToSysLower folds it;
        // unmatched names return null.
        var key = ModelHelpers.ToSysLower(name);

        if (key == StringTableLoader.GetString(148428)) return StringTableLoader.GetString(148448);
        if (key == StringTableLoader.GetString(63478)) return StringTableLoader.GetString(26345);
        if (key == StringTableLoader.GetString(148433)) return StringTableLoader.GetString(148469);
        if (key == StringTableLoader.GetString(148445)) return StringTableLoader.GetString(148465);
        if (key == StringTableLoader.GetString(148442)) return StringTableLoader.GetString(148478);

        return null;
    }

    protected override String FormatValue(MxFieldSchema c)
    {
        // Three field codes map to three of the ids ResolveColumnName also returns, and any other
        // code falls back to the base formatting.
        if (c.Code.Equals(StringTableLoader.GetString(31915)))
            return StringTableLoader.GetString(148469);
        if (c.Code.Equals(StringTableLoader.GetString(148356)))
            return StringTableLoader.GetString(148465);
        if (c.Code.Equals(StringTableLoader.GetString(52329)))
            return StringTableLoader.GetString(148478);
        return base.FormatValue(c);
    }

    public void AddStandardColumns()
    {
        RequireField(StringTableLoader.GetString(148448));
        RequireField(StringTableLoader.GetString(26345));
        RequireField(StringTableLoader.GetString(148469));
        RequireField(StringTableLoader.GetString(148465));
        RequireField(StringTableLoader.GetString(148478));
    }

    protected override SecureRecordBase.DataColumn CreateField(String id, Int32 position)
    {
        // The first two ids become Int columns with a false flag and size -1; the next two become
        // VarChar columns with a true flag and size 1024; the last becomes VarChar with size -1.
        if (id == StringTableLoader.GetString(148448) || id == StringTableLoader.GetString(26345))
            return new SecureRecordBase.DataColumn(ClauseContext, id, position, SqlDbType.Int, false, -1);
        if (id == StringTableLoader.GetString(148469) || id == StringTableLoader.GetString(148465))
            return new SecureRecordBase.DataColumn(ClauseContext, id, position, SqlDbType.VarChar, true, 1024);
        if (id == StringTableLoader.GetString(148478))
            return new SecureRecordBase.DataColumn(ClauseContext, id, position, SqlDbType.VarChar, true, -1);

        // Reached for any id other than the five standard ones.
        throw new NotImplementedException(String.Format(StringTableLoader.GetString(43183), id));
    }
}
