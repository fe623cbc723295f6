/*
 * Runs a permission-checked search for custom child rows and streams them as objects. Read
 * disposes any earlier reader, builds SQL text from the schema, scope, clause and options, then
 * executes it. It also stores the schema and scope so that BuildObject uses them during
 * enumeration. Enumeration counts rows in rowOffset, which GetNextPageKey turns into the key for
 * the next page.
 */
using Valraria.Model;
using Valraria.Model.Access;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using qu = Valraria.Model.Query;

internal class CustomChildReader : CustomChildAccessBase, ICustomChildSearcher
{
    protected int rowOffset;
    protected SqlDataReader reader;
    public ErrorCode LastErrorCode { get; protected set; }

    public CustomChildReader(IAccessContext c, Action<ICustomChildSearcher> settings = null) : base(c)
    {
        // Holds this value until Read runs. Read then sets Unknown, followed by AccessForbidden or
        // Ok.
        LastErrorCode = ErrorCode.Unknown2;
        settings?.Invoke(this);
    }

    
    public bool Read(CustomChildSchema sch, IScope scope, qu.Clause q, int top = 0)
    {
        // Convenience overload: passes top through as Top on a fresh ReadOption(0).
        return Read(sch, scope, q, new ReadOption(0) { Top = top });
    }

    public bool Read(CustomChildSchema schema, IScope scope, qu.Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;
        while (true)
        {
            // Checked before anything else, so a refused read returns false and leaves the earlier
            // reader untouched.
            if (!Context.Security.CustomChildHandler.CanRead())
            {
                LastErrorCode = ErrorCode.AccessForbidden;
                return false;
            }

            // The earlier result set is closed before a new command runs on the same connection.
            reader?.Dispose();
            reader = null;

            using (var cmd = Connection.CreateCommand())
            {
                var pageOffset = 0;

                var builder = new StringBuilder(1024);
                    
                var helper = new CustomChildSqlBuilder(Context, cmd, StringTableLoader.GetString(23439)) { SearchMode = true };

                // Assigned here so that BuildObject can read the scoped columns later, during
                // enumeration.
                fields = helper.BuildMultiValueProperties(schema, scope);

                var whereClause = helper.ToSqlWithOption(q, options);

                var orderBy = helper.BuildOrderByClause(schema, options);

                //If we do not have a valid orderby - unsupported, just use top
                if(options.HasPaging)
                {
                    // Falls back to a plain Top when there is no ORDER BY or no page offset. For
                    // example, PageSize 50 becomes Top 50 with PageSize 0, so the first 50 rows
                    // come back.
                    if(String.IsNullOrEmpty(orderBy) || !TryGetPageOffset(options, out pageOffset))
                    {
                        options.Top = options.PageSize;
                        options.PageSize = 0;
                    }
                }

                //Build query
                helper.AppendSelectWithOptions(builder, options);
                helper.AppendTableHeader(builder);
                helper.AppendBlock2(builder, whereClause);
                // pageOffset stays 0 unless TryGetPageOffset supplied a value.
                helper.AppendIndentedLine(builder, orderBy, options.PageSize, pageOffset);               

                cmd.CommandText = builder.ToString();
                reader = cmd.ExecuteReader();
            }

            // Stored only after the command has executed, so a refused read keeps the earlier
            // schema and scope.
            this.schema = schema;
            this.scope = scope;
            
            rowOffset = 0;
            LastErrorCode = ErrorCode.Ok;

            break;
        }

        // True when the query returned at least one row.
        return reader.HasRows;
    }

    public override bool IsPagingSupported()
    {
        // Paging is supported only when the server version meets the limit in the stored string.
        return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));                
    }

    public override string GetNextPageKey(ReadOption options)
    {
        // rowOffset is the number of rows enumerated since the last Read, so the key reflects how
        // far the caller has got.
        return GetPageKey(options, rowOffset);
    }

    public IEnumerator<ICustomChildObject> GetEnumerator()
    {
        if(reader != null)
        {                
            while (reader.Read())
            {
                // Counted before the object is built, so a row whose BuildObject returns null
                // still counts and is yielded as null.
                rowOffset++;
                var obj = BuildObject(reader);
                yield return obj;
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }


    protected override void Dispose(bool disposing)
    {
        while (true)
        {
            // The reader is disposed only on an explicit Dispose; the base cleanup runs in both
            // cases.
            if (disposing && reader != null)
            {
                reader.Dispose();
            }                    

            base.Dispose(disposing);
            break;
        }
    }
}
