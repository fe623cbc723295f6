/*
 * Maps a fixed set of field names to physical columns of one table source and gives each column
 * its SQL Server type, for a query builder built on SqlClauseBuilder. A name is lowercased and
 * translated to a column name in ResolveColumnName, and CreateField then uses that column name to
 * choose the DataColumn's type, flag and size. The two methods must stay in step, because a column
 * with no case in CreateField throws. ResolveFieldType diverts one field code to an access binding
 * made from four fields. OnBeforeBuild always requests one column and requests twenty more when
 * its flag is set.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using Valraria.Model;

// ====================================================================================================
internal abstract class QueryBuilderBase : SqlClauseBuilder
{

    /// <summary>
    /// Passes the base a fixed string-table name as the source, along with the alias. Callers that
    /// give no alias get "T", which FormatUserFilter later uses through AliasOrName.
    /// </summary>
    public QueryBuilderBase(Valraria.Model.IAccessContext schema, System.Data.SqlClient.SqlCommand command, string alias = "T")
        : base(schema, command, StringTableLoader.GetString(134760), alias)
    {
    }

    // ==================================================
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(Valraria.Model.MxFieldSchema schema, Valraria.Model.IScope scope)
    {
        // Only a field whose code equals this looked-up string gets the access binding. The cast
        // below throws InvalidCastException if that field's schema is not a SecAccess2LvlSchema.
        if (schema.Code.Equals((object)StringTableLoader.GetString(29978)))
            return this.CreateAccessBinding((Valraria.Model.SecAccess2LvlSchema)schema);

        // Every other field keeps the base class's resolution.
        return base.ResolveFieldType(schema, scope);
    }

    // ------------------------------------------------------------
    private SecureRecordBase.ColumnBinding CreateAccessBinding(Valraria.Model.SecAccess2LvlSchema schema)
    {
        // The binding is keyed by the code's ID and takes four fields in this fixed order, each
        // fetched or added through GetOrAddField with the flag set. Three of the four names are
        // also keys in ResolveColumnName, and OnBeforeBuild requests them when its flag is set.
        return new SecureRecordBase.ColumnAccessBinding(schema.Code.ID,
            this.GetOrAddField(StringTableLoader.GetString(46756), true),
            this.GetOrAddField(StringTableLoader.GetString(49812), true),
            this.GetOrAddField(StringTableLoader.GetString(46314), true),
            this.GetOrAddField(StringTableLoader.GetString(46765), true));
    }

    // ==================================================
    protected override string ResolveColumnName(string name)
    {
        // Lowercasing first means any casing of a name reaches the same branch below.
        name = Valraria.Model.ModelHelpers.ToSysLower(name);

        // Some branches accept two names for one column, as here. Either spelling yields the same
        // column, and so the same type in CreateField.
        if (name == StringTableLoader.GetString(87463) || name == StringTableLoader.GetString(134856))
            return StringTableLoader.GetString(154341);
        if (name == StringTableLoader.GetString(134687))
            return StringTableLoader.GetString(134652);
        if (name == StringTableLoader.GetString(134691))
            return StringTableLoader.GetString(107507);
        if (name == StringTableLoader.GetString(154317))
            return StringTableLoader.GetString(107436);
        if (name == StringTableLoader.GetString(41054))
            return StringTableLoader.GetString(33732);
        // For example, key 49812 resolves to column 43934, which CreateField builds as an Int with
        // the flag set. CreateAccessBinding fetches the same name.
        if (name == StringTableLoader.GetString(46097) || name == StringTableLoader.GetString(49812))
            return StringTableLoader.GetString(43934);
        if (name == StringTableLoader.GetString(61675))
            return StringTableLoader.GetString(82741);
        if (name == StringTableLoader.GetString(52229) || name == StringTableLoader.GetString(87405))
            return StringTableLoader.GetString(87391);
        if (name == StringTableLoader.GetString(46314))
            return StringTableLoader.GetString(34398);
        if (name == StringTableLoader.GetString(134709))
            return StringTableLoader.GetString(107397);
        if (name == StringTableLoader.GetString(134714))
            return StringTableLoader.GetString(107402);
        if (name == StringTableLoader.GetString(46305))
            return StringTableLoader.GetString(34389);
        if (name == StringTableLoader.GetString(91783))
            return StringTableLoader.GetString(34478);
        if (name == StringTableLoader.GetString(46094))
            return StringTableLoader.GetString(33485);
        if (name == StringTableLoader.GetString(134671))
            return StringTableLoader.GetString(134636);
        if (name == StringTableLoader.GetString(134783))
            return StringTableLoader.GetString(134620);
        if (name == StringTableLoader.GetString(66151))
            return StringTableLoader.GetString(26307);
        if (name == StringTableLoader.GetString(46814))
            return StringTableLoader.GetString(33748);
        if (name == StringTableLoader.GetString(46756))
            return StringTableLoader.GetString(36174);
        if (name == StringTableLoader.GetString(134607))
            return StringTableLoader.GetString(107423);
        if (name == StringTableLoader.GetString(46830))
            return StringTableLoader.GetString(33363);

        // An unmatched name yields null rather than throwing, so callers must handle null for any
        // field this builder does not map.
        return null;
    }

    // ==================================================
    protected override string FormatValue(Valraria.Model.MxFieldSchema schema)
    {
        // Formats the field code's ID through the same map, so an unmapped ID gives null here as
        // well.
        return this.ResolveColumnName(schema.Code.ID);
    }

    // ------------------------------------------------------------
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
    {
        // Expects names already resolved to column names and compares them exactly, without
        // lowercasing. Each of the twenty-one columns ResolveColumnName can return has exactly one
        // case below, so a new mapping there needs a matching case here. The size argument is -1
        // for every column that is not VarChar.
        if (name == StringTableLoader.GetString(134620) || name == StringTableLoader.GetString(33748)
            || name == StringTableLoader.GetString(134636) || name == StringTableLoader.GetString(33732))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, SqlDbType.Decimal, true, -1);

        // These five Int columns pass false for the flag, unlike the three Int columns that
        // follow. One of them is 154341, the column reached by both names in the first
        // ResolveColumnName branch.
        if (name == StringTableLoader.GetString(107507) || name == StringTableLoader.GetString(33363)
            || name == StringTableLoader.GetString(107397) || name == StringTableLoader.GetString(154341)
            || name == StringTableLoader.GetString(107436))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, SqlDbType.Int, false, -1);

        if (name == StringTableLoader.GetString(43934) || name == StringTableLoader.GetString(82741)
            || name == StringTableLoader.GetString(107423))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, SqlDbType.Int, true, -1);

        // This is the only SmallInt column.
        if (name == StringTableLoader.GetString(34389))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, SqlDbType.SmallInt, true, -1);

        // This is the only DateTime column.
        if (name == StringTableLoader.GetString(34478))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, SqlDbType.DateTime, true, -1);

        // VarChar sizes differ by column: these four take 12, and the next two take 40 and 255.
        if (name == StringTableLoader.GetString(34398) || name == StringTableLoader.GetString(36174)
            || name == StringTableLoader.GetString(33485) || name == StringTableLoader.GetString(107402))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, SqlDbType.VarChar, true, 12);

        if (name == StringTableLoader.GetString(87391))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, SqlDbType.VarChar, true, 40);

        if (name == StringTableLoader.GetString(26307))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, SqlDbType.VarChar, true, 255);

        // This is the only Image column. It is reached from key 134687.
        if (name == StringTableLoader.GetString(134652))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, SqlDbType.Image, true, -1);

        // Any other name stops the build with NotImplementedException, whose message is formatted
        // with the column name.
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
    }

    // ==================================================
    protected override SecureRecordBase.DataColumn CreateField(Valraria.Model.MxFieldSchema schema, string n, int o)
    {
        // The schema is ignored, so the type depends on the column name alone.
        return this.CreateField(n, o);
    }

    // ------------------------------------------------------------
    public override void OnBeforeBuild(bool b = false)
    {
        // This column is requested on every build, even when the flag is false.
        this.RequireField(StringTableLoader.GetString(46830));

        if (!b)
            return;

        // With the flag set, the remaining twenty names are requested, one for each other column
        // in the map, so all twenty-one mapped columns are covered. The alternate spellings that
        // ResolveColumnName also accepts are never passed here.
        this.RequireField(StringTableLoader.GetString(41054));
        this.RequireField(StringTableLoader.GetString(46814));

        this.RequireField(StringTableLoader.GetString(87463));
        this.RequireField(StringTableLoader.GetString(91783));
        this.RequireField(StringTableLoader.GetString(46756));
        this.RequireField(StringTableLoader.GetString(49812));
        this.RequireField(StringTableLoader.GetString(52229));
        this.RequireField(StringTableLoader.GetString(134783));
        this.RequireField(StringTableLoader.GetString(134671));
        this.RequireField(StringTableLoader.GetString(46094));
        this.RequireField(StringTableLoader.GetString(134687));
        this.RequireField(StringTableLoader.GetString(134691));
        this.RequireField(StringTableLoader.GetString(134709));
        this.RequireField(StringTableLoader.GetString(61675));
        this.RequireField(StringTableLoader.GetString(154317));
        this.RequireField(StringTableLoader.GetString(134714));
        this.RequireField(StringTableLoader.GetString(46305));
        this.RequireField(StringTableLoader.GetString(46314));
        this.RequireField(StringTableLoader.GetString(134607));
        this.RequireField(StringTableLoader.GetString(66151));
    }

    // ----------------------------------------------------------------------------------------------------
    protected string FormatUserFilter(string l)
    {
        // The filter that limits rows to those the user may see, on the alias or the table name
        // when no alias is set. Single quotes in the user id are doubled, as in FavoriteListBase's
        // filter of the same format; a null id formats as empty.
        return string.Format(StringTableLoader.GetString(108323), this.ClauseContext.AliasOrName, l?.Replace("'", "''"));
    }
}
