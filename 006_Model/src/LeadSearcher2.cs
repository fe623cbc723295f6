/*
 * Runs a lead query against SQL Server and streams the matching rows as lead objects. Read checks
 * read permission, builds the SQL text with LeadQueryBuilder, executes it and keeps the open
 * SqlDataReader in a field. Enumeration then walks that reader through the inherited ReadObject,
 * which depends on the Schema, Scope and Fields that Read sets. LastErrorCode reports the outcome
 * of the latest Read. Calling Read again disposes the earlier reader, which ends any enumeration
 * still running over the earlier result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using System.Data.SqlClient;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class LeadSearcher2 : LeadReaderBase, ILeadSearcher
{
    private ErrorCode lastErrorCode;
    protected int RowIndex;
    protected SqlDataReader reader;

    public ErrorCode LastErrorCode
    {
        get => lastErrorCode;
        protected set => lastErrorCode = value;
    }

    public LeadSearcher2(IAccessContext context, Action<ILeadSearcher> action = null) : base(context)
    {
        // Unknown2 marks that no Read has run yet. The optional callback receives the instance
        // only after this.
        LastErrorCode = ErrorCode.Unknown2;
        action?.Invoke(this);
    }

    public bool Read(LeadSchema schema, IScope scope, Clause q, int top) =>
        Read(schema, scope, q, new ReadOption(top));

    public bool Read(LeadSchema schema, IScope scope, Clause q, ReadOption options)
    {
        // Marks a Read in progress. The value stays if an exception escapes before the end of the
        // method.
        LastErrorCode = (ErrorCode)(-1);

        if (reader != null)
            reader.Dispose();

        // security
        if (!Context.Security.LeadHandler.CanRead())
        {
            LastErrorCode = ErrorCode.ReadAccessDenied;
            return false;
        }

        using (var command = Connection.CreateCommand())
        {
            int offset = 0;
            StringBuilder commandText = new StringBuilder(1024);
            LeadQueryBuilder writer = new LeadQueryBuilder(schema, command, StringTableLoader.GetString(23439));

            writer.ApplyReadOption(options, scope);
            // Must be assigned before enumeration, because ApplyValues iterates Fields for every
            // row read with a non-null scope.
            Fields = writer.BuildMultiValueProperties(schema, scope);

            // set query commands
            string condition = writer.ToSqlWithOption(q, options);
            string orderBy = writer.BuildGroupByList(schema, options);
            string ordinalOrder = writer.BuildOrderByClause(schema, options);

            // Paging falls back to a plain top-N read when there is no order clause or no offset.
            // For example, PageSize 20 becomes Top 20 with PageSize 0, so only the first 20 rows
            // come back.
            if (options.HasPaging)
                if (String.IsNullOrEmpty(ordinalOrder) ||
                    !TryGetPageOffset(options, out offset))
                {
                    options.Top = options.PageSize;
                    options.PageSize = 0;
                }

            writer.AppendHeaderSql(commandText);
            writer.AppendSelectWithOptions(commandText, options);
            writer.AppendTableHeader(commandText);
            writer.AppendBlock2(commandText, condition);
            writer.AppendClause(commandText, orderBy);
            writer.AppendIndentedLine(commandText, ordinalOrder, options.PageSize, offset); // paging
            writer.AppendFooterSql(commandText);

            command.CommandText = commandText.ToString();
            // The reader outlives the command's using block. It is kept and disposed on the next
            // Read or in Dispose.
            reader = command.ExecuteReader();
        }

        // set values
        Schema = schema;
        Scope = scope;

        // Counts the rows handed out by the enumerator. GetNextPageKey passes it to GetPageKey.
        RowIndex = 0;
        LastErrorCode = ErrorCode.Ok;

        // False with ErrorCode.Ok means the query ran but matched nothing. This is how an empty
        // result differs from ReadAccessDenied.
        return reader.HasRows;
    }

    public override bool IsPagingSupported() =>
        SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));

    public override string GetNextPageKey(ReadOption options) => GetPageKey(options, RowIndex);

    /// <summary>
    /// The reader is forward-only, so a second enumeration continues from the reader's current
    /// position and does not restart.
    /// </summary>
    public IEnumerator<ILeadObject> GetEnumerator()
    {
        if (reader != null)
            while (reader.Read())
            {
                RowIndex++;

                ILeadObject obj = ReadObject(reader);
                yield return obj;
            }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            if (reader != null)
                reader.Dispose();

        base.Dispose(disposing);
    }
}
