/*
 * Runs an administrator-only SELECT over SAML2 configuration rows and returns the results as
 * config objects, read one at a time as the caller enumerates. SamlConfigMapper keeps the schema,
 * scope and column bindings that turn one data row into an entity. SamlConfigSearcher.Read fills
 * all three while it builds and runs the query, so Read must run before enumeration. The open
 * SqlDataReader stays in a field between Read and enumeration. rowCount, counted during
 * enumeration, feeds the next-page key.
 */
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

internal class SamlConfigMapper : AccessBase
{
    protected SAML2ConfigSchema schema;

    /// <summary>
    /// Null until a search sets it; ReadObject checks it to choose between binding every column and
    /// reading only the key.
    /// </summary>
    protected IScope scope;

    /// <summary>
    /// Column bindings built by the last Read; ApplyFields passes each of them the getter, and each
    /// fills the entity member that has the binding's ID.
    /// </summary>
    protected List<SecureRecordBase.ColumnBinding> bindings;

    protected override string BuildConnectionString()
    {
        return DatabaseConnection.SelectConnectionString(Context);
    }

    public SamlConfigMapper(IAccessContext context) : base(context)
    {
        schema = ModelHelpers.GetSchema<SAML2ConfigSchema>(context);
    }

    /// <summary>
    /// With a scope the bound columns are read from offset on; without one only the key is taken
    /// from the column at offset.
    /// </summary>
    public SAML2ConfigObject ReadObject(IDataRecord record, int offset = 0)
    {
        SAML2ConfigObject entity = schema.CreateObject<SAML2ConfigObject>();

        if (scope != null)
        {
            // Indexes given to the getter are relative to offset, so with offset 3 index 0 reads
            // record[3].
            ApplyFields(i => record[offset + i], scope, entity);
        }
        else
        {
            entity.Key.Assign(SecureRecordBase.DataColumn.ToInt32Value(record[offset], null));
        }

        return entity;
    }

    public void ApplyFields(Func<int, object> getter, IScope requestScope, ISAML2Config entity)
    {
        foreach (SecureRecordBase.ColumnBinding binding in bindings)
        {
            binding.ReadInto(getter, entity[binding.ID]);
        }
    }
}

internal class SamlConfigSearcher : SamlConfigMapper, ISAML2ConfigSearcher, ISearcher<ISAML2Config>, IAccess, IDisposable, IEnumerable<ISAML2Config>, IEnumerable
{
    /// <summary>
    /// Set to Unknown2 at construction and to Unknown at the start of each Read, then ends as
    /// AccessDenied or Ok; if building or running the query throws, it stays Unknown.
    /// </summary>
    public ErrorCode LastErrorCode { get; protected set; }

    #region Private Data
    protected int rowCount;

    protected SqlDataReader reader;
    #endregion

    #region Constructors/Initializers
    internal SamlConfigSearcher(IAccessContext context, Action<ISAML2ConfigSearcher> initializer = null) : base(context)
    {
        initializer?.Invoke(this);

        LastErrorCode = ErrorCode.Unknown2;
    }
    #endregion

    #region Read APIs
    public bool Read(SAML2ConfigSchema schema, IScope scope, Clause q, int top = 0)
    {
        // Only Top is changed here, so top = 10 asks for at most ten rows; every other option
        // stays as ReadOption(0) creates it.
        ReadOption options = new ReadOption(0);

        options.Top = top;

        return Read(schema, scope, q, options);
    }

    public bool Read(SAML2ConfigSchema schema, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;

        // Non-administrators get AccessDenied and no query runs; reader, bindings, schema and
        // scope from any earlier Read are left in place.
        if (Context.Security.Role.Administrator == false)
        {
            LastErrorCode = ErrorCode.AccessDenied;

            return false;
        }

        using (SqlCommand command = Connection.CreateCommand())
        {
            int nNextPageKey = 0;

            // Use a builder to concatenate strings
            StringBuilder builder = new StringBuilder(1024);

            FieldSchemaMapper mapper = new FieldSchemaMapper(Context, command, StringTableLoader.GetString(65757));

            mapper.ApplyReadOption(options, scope);

            // Generate the list of columns, based on scope to derive the mapped columns from schema
            bindings = mapper.BuildMultiValueProperties(schema, scope);

            string sqlConditionExpression = mapper.ToSqlWithOption(q, options);

            string sqlGroupBy = mapper.BuildGroupByList(schema, options);

            string sqlOrderBy = mapper.BuildOrderByClause(schema, options);

            if (options.HasPaging)
            {
                // Paging needs both an ORDER BY and a page offset. If either is missing, PageSize
                // 50 becomes Top 50 with PageSize 0, and nNextPageKey stays 0.
                if (String.IsNullOrEmpty(sqlOrderBy) == true || TryGetPageOffset(options, out nNextPageKey) == false)
                {
                    // Without an ordering or a page key, fall back to TOP(n)
                    options.Top = options.PageSize;

                    options.PageSize = 0;
                }
            }

            // 1. Specify the SELECT clause, optionally applying SET options (such as ROWCOUNT)
            mapper.AppendSelectWithOptions(builder, options);

            // 2. Specify the FROM clause
            mapper.AppendTableHeader(builder);

            // 3. Specify the WHERE clause
            mapper.AppendBlock2(builder, sqlConditionExpression);

            // Appended between WHERE and the ORDER BY/paging step, which matches SQL clause order.
            mapper.AppendClause(builder, sqlGroupBy);

            // 4. Specify paging if the caller wants to
            mapper.AppendIndentedLine(builder, sqlOrderBy, options.PageSize, nNextPageKey);

            command.CommandText = builder.ToString();

            // The reader outlives the command's using block and stays open for enumeration; it is
            // released when Read runs again or in Dispose.
            if (reader != null) { reader.Dispose(); reader = null; }
            reader = command.ExecuteReader();
        }

        // Schema and scope are stored only after the query has run, so ReadObject maps rows with
        // the same scope the column list was built from.
        this.schema = schema;
        this.scope = scope;

        // Resets the count that GetNextPageKey uses, so it starts again for the new result set.
        rowCount = 0;

        LastErrorCode = ErrorCode.Ok;

        // False means the query returned no rows; LastErrorCode is still Ok in that case.
        return reader.HasRows;
    }
    #endregion

    #region Paging
    public override bool IsPagingSupported()
    {
        // The answer depends on the open connection's server version, compared with a version
        // string from the string table.
        return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));
    }
    public override string GetNextPageKey(ReadOption options)
    {
        // rowCount is the number of rows enumerated so far, so the key reflects how far the caller
        // has read.
        return GetPageKey(options, rowCount);
    }
    #endregion


    #region IEnumerable

    public IEnumerator<ISAML2Config> GetEnumerator()
    {
        if (reader != null)
        {
            // The reader is forward-only, so a second enumeration carries on after the last row
            // read instead of starting again.
            while (reader.Read())
            {
                yield return ReadObject(reader, 0);

                // The count rises only when the caller asks for the next item. A caller that takes
                // three items and stops leaves rowCount at 2, while a full foreach counts every
                // row.
                rowCount++;
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
    #endregion


    #region IDisposable
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Releases the reader that Read left open, then the base class disposes the rest.
            if (reader != null) reader.Dispose();
        }

        base.Dispose(disposing);
    }
    #endregion
}
