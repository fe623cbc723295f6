/*
 * Runs a catalog search in SQL and keeps the whole result in memory as a list, which enumeration
 * returns. Read builds one SELECT from the schema, scope, clause and options through a SQL builder
 * and turns each row into an object. When the scope contains a given entry, it then runs a second
 * query per result, applies that query's rows and runs a per-object filter. The connection,
 * context and the shared CatalogSchema, Scope, ScopedFields and Clauses state come from the base
 * class.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

internal class SearchCatalogSearcher : CatalogClauseBuilder, ISearchCatalogSearcher, ISearcher<ISearchCatalogObject>, IAccess, System.IDisposable, IEnumerable<ISearchCatalogObject>, System.Collections.IEnumerable
{
    private ErrorCode lastErrorCode;

    /// <summary>
    /// Replaced on each Read and still null before the first one, so enumerating before a Read
    /// throws.
    /// </summary>
    protected List<ISearchCatalogObject> results;

    public ErrorCode LastErrorCode
    {
        get
        {
            return lastErrorCode;
        }
        protected set
        {
            lastErrorCode = value;
        }
    }

    public SearchCatalogSearcher(IAccessContext context, System.Action<ISearchCatalogSearcher> initialize = null) : base(context)
    {
        // Unknown2 marks a searcher that has not read yet; Read sets Unknown and then Ok.
        LastErrorCode = ErrorCode.Unknown2;
    }

    public bool Read(SearchCatalogSchema schema, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;
        results = new List<ISearchCatalogObject>();
        CatalogSchema = schema;
        Scope = scope;
        using (SqlCommand sqlcommand = Connection.CreateCommand())
        {
            StringBuilder stringBuilder = new StringBuilder(1024);
            SearchCatalogSqlBuilder sqlBuilder = new SearchCatalogSqlBuilder(Context, sqlcommand, StringTableLoader.GetString(189487));
            sqlBuilder.AddAuditColumns();
            // The multi-value properties built from the scope are stored in ScopedFields before
            // any row is read.
            ScopedFields = sqlBuilder.BuildMultiValueProperties(schema, scope);
            string whereClause = sqlBuilder.ToSqlWithOption(q, options);
            string orderByClause = sqlBuilder.BuildOrderByClause(schema, options);
            // The statement is assembled in this order: select list, table header, where block,
            // then order-by block.
            sqlBuilder.AppendSelectWithOptions(stringBuilder, options);
            sqlBuilder.AppendTableHeader(stringBuilder);
            sqlBuilder.AppendBlock2(stringBuilder, whereClause);
            sqlBuilder.AppendBlock(stringBuilder, orderByClause);
            sqlcommand.CommandText = stringBuilder.ToString();
            using (SqlDataReader sqlDataReader = sqlcommand.ExecuteReader())
            {
                while (sqlDataReader.Read())
                {
                    results.Add(ReadCatalogObject(sqlDataReader));
                }
            }
        }

        // Only when the scope holds this entry does each result get its own follow-up query, so
        // there is one extra round trip per row.
        if (Scope.Contains(StringTableLoader.GetString(26259)))
        {
            foreach (ISearchCatalogObject catalogObject in results)
            {
                // Clauses is shared base-class state, emptied for each object so that rows applied
                // for one object do not carry over to the next.
                Clauses.Clear();
                using (SqlCommand propertyCommand = Connection.CreateCommand())
                {
                    StringBuilder propertyBuilder = new StringBuilder(1024);
                    SchemaFieldMapper mapper = new SchemaFieldMapper(Context, propertyCommand, StringTableLoader.GetString(36342));
                    mapper.RegisterFieldNames();
                    // The where text comes from format entry 93424, filled with the mapped field
                    // name and this object's key Id.
                    string propertyWhere = mapper.ToSqlWithOption(new SqlClause(StringTableLoader.GetString(93424), new object[]
                    {
                        mapper.FindOrAddField(StringTableLoader.GetString(146859)).Name,
                        catalogObject.Key.Id
                    }), null);
                    mapper.AppendSelect(propertyBuilder);
                    mapper.AppendTableHeader(propertyBuilder);
                    mapper.AppendBlock2(propertyBuilder, propertyWhere);
                    propertyCommand.CommandText = propertyBuilder.ToString();
                    using (SqlDataReader propertyReader = propertyCommand.ExecuteReader())
                    {
                        while (propertyReader.Read())
                        {
                            // Each row is applied using the object's key type.
                            ApplyRecordClause(propertyReader, catalogObject.Key.Type);
                        }
                    }
                }

                ApplyCatalogFilter(catalogObject);
            }
        }

        // Reached only if no query threw; the method returns true only when the main query gave at
        // least one row.
        LastErrorCode = ErrorCode.Ok;
        return results.Count > 0;
    }

    public IEnumerator<ISearchCatalogObject> GetEnumerator()
    {
        return results.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
