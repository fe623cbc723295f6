/*
 * Loads one search-catalog entry by key and throws ObjectNotFoundException when no row matches. A
 * first query, with audit columns added, reads the scoped fields of the entry. When the scope asks
 * for DisplaySequence, a second query through a SchemaFieldMapper reads the related rows. Each of
 * those rows is applied with the entry's key type, and the catalog filter is then applied to the
 * result.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class SearchCatalogAccess : CatalogClauseBuilder, ISearchCatalogAccess
{
    public SearchCatalogAccess(IAccessContext ctx, Action<ISearchCatalogAccess> init = null) : base(ctx)
    {
    }

    /// <summary>
    /// The scope must be non-null, because it is checked for DisplaySequence after the first query.
    /// The key's Id is passed as a clause parameter together with the field name taken from the
    /// string table.
    /// </summary>
    public SearchCatalogObject Read(SearchCatalogSchema schema, IScope scope, SearchCatalogKey key)
    {
        SearchCatalogObject res;
        using (var cmd = this.Connection.CreateCommand())
        {
            StringBuilder sb = new StringBuilder(1024 /* starting max length; will be increased if necessary */);

            var thisAccessor = new SearchCatalogSqlBuilder(this.Context, cmd, null);
            thisAccessor.AddAuditColumns();
            this.ScopedFields = thisAccessor.BuildMultiValueProperties(schema, scope);

            var NAME = thisAccessor.FindOrAddField(StringTableLoader.GetString(146859)).Name;
            var whereClause = thisAccessor.ToSql(new SqlClause("NAME = @p0", new object[] { NAME, key.Id }));

            thisAccessor.AppendSelect(sb);
            thisAccessor.AppendTableHeader(sb);
            thisAccessor.AppendBlock2(sb, whereClause);
            cmd.CommandText = sb.ToString();

            using (var rs = cmd.ExecuteReader())
            {
                if (!rs.Read())
                {
                    throw new ObjectNotFoundException("Record not found", key);
                }

                // Schema and scope are stored on the instance before ReadCatalogObject runs on the
                // current row.
                this.CatalogSchema = schema;
                this.Scope = scope;
                res = this.ReadCatalogObject(rs);
            }
        }

        if (scope.Contains("DisplaySequence"))
        {
            using (var cmd = this.Connection.CreateCommand())
            {
                StringBuilder sb = new StringBuilder(1024);

                var thisAccessor = new SchemaFieldMapper(this.Context, cmd, null);
                thisAccessor.RegisterFieldNames();

                var NAME = thisAccessor.FindOrAddField(StringTableLoader.GetString(146859)).Name;
                var whereClause = thisAccessor.ToSql(new SqlClause("NAME = @p0", new object[] { NAME, key.Id }));

                thisAccessor.AppendSelect(sb);
                thisAccessor.AppendTableHeader(sb);
                thisAccessor.AppendBlock2(sb, whereClause);

                cmd.CommandText = sb.ToString();
                using (var rs = cmd.ExecuteReader())
                {
                    while (rs.Read())
                    {
                        // Every returned row is applied in turn. The filter that follows runs
                        // once, even when no rows come back.
                        this.ApplyRecordClause(rs, res.Key.Type);
                    }
                }

                this.ApplyCatalogFilter(res);
            }
        }

        return res;
    }
}
