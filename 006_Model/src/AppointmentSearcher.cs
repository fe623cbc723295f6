/*
 * Runs appointment searches against SQL Server and turns the result rows into appointment objects.
 * Read builds a two-level query: an inner distinct query over key columns carries the filter,
 * paging and top limit, and an outer query wrapped around it selects the requested fields and sets
 * the final order. The reader it opens stays in rd until the next Read or Dispose. GetEnumerator
 * walks that reader, merges consecutive rows of one appointment through AppointmentData, applies
 * appointment and optional lead security, and counts the groups in pageOffset, which
 * GetNextPageKey uses. The enumerator reads appointmentSecurity, which only SetSecurity assigns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Access.Sql;
using Valraria.Model.Query;
using Valraria.Model.Security;

/// <summary>
/// Appointment Searcher. Basically only the queries Appointment table.
/// </summary>
internal class AppointmentSearcher : AppointmentWriter,
                                     IAppointmentSearcher
{
    // The last error code
    private ErrorCode lastErrorCode;

    // An optional key hint to boost search speed
    protected List<UidKey> keyHintCache;

    // Count records
    protected int pageOffset;

    // The underlying reader
    protected SqlDataReader rd;

    // Appointment security information
    protected ApptSecHandler appointmentSecurity;

    // Lead security information
    private LeadSecHandler pLeadSecHandler;

    /// <summary>
    /// Last error code.
    /// </summary>
    public ErrorCode LastErrorCode
    {
        get { return this.lastErrorCode; }
        protected set { this.lastErrorCode = value; }
    }

    /// <summary>
    /// Optional list of keys used as a hint when building appointments.
    /// </summary>
    public List<UidKey> KeyHint
    {
        get
        {
            // Created on first access, so callers can add keys through KeyHint at once and the
            // property never returns null.
            if (this.keyHintCache == null)
            {
                this.keyHintCache = new List<UidKey>();
            }
            return this.keyHintCache;
        }
    }

    /// <summary>
    /// Constructor used by model
    /// </summary>
    /// <param name="c">Context object</param>
    /// <param name="a">Optional delegate for initialzing</param>
    public AppointmentSearcher(IAccessContext c, Action<IAppointmentSearcher> a = null)
        : base(c)
    {
        // The delegate runs before LastErrorCode is set, so any code it sets is overwritten with
        // Unknown2.
        if (a != null)
        {
            a(this);
        }
        this.LastErrorCode = ErrorCode.Unknown2;
    }

    /// <summary>
    /// Read.
    /// </summary>
    public bool Read(AppointmentSchema sch, IScope scope, Clause q, int top = 0)
    {
        // Page size 0 turns paging off, so only the top limit restricts the rows.
        return this.Read(sch, scope, q, new ReadOption(0) { Top = top });
    }

    /// <summary>
    /// Read appointments matching the criteria.
    /// </summary>
    public bool Read(AppointmentSchema schema, IScope scope, Clause q, ReadOption options)
    {
        // Stays Unknown if building or executing the command throws; only a completed execution
        // sets Ok.
        this.LastErrorCode = ErrorCode.Unknown;

        using (SqlCommand cmd = Connection.CreateCommand())
        {
            StringBuilder keySql = new StringBuilder(1024);
            StringBuilder sb = new StringBuilder(2048);

            // Outer query returning the appointment fields
            AppointmentSqlMapper mapper = new AppointmentSqlMapper(this.Context, cmd, StringTableLoader.GetString(23433));
            mapper.SearchMode = true;
            mapper.OnBeforeBuild(false);
            this.Fields = mapper.BuildMultiValueProperties(schema, scope);

            int pagingKeyValue = 0;

            // Inner query selecting the matching keys
            AppointmentSqlMapper keyMapper = new AppointmentSqlMapper(this.Context, cmd, StringTableLoader.GetString(17144)) { SearchMode = true };
            // The inner query selects only key columns; one more column is added when the sort
            // order names a certain field, so the inner ordering can refer to it.
            keyMapper.GetOrAddField(StringTableLoader.GetString(72724), true);
            keyMapper.GetOrAddField(StringTableLoader.GetString(72731), true);
            if (options.HasSortOrderField(StringTableLoader.GetString(16539)))
            {
                keyMapper.GetOrAddField(StringTableLoader.GetString(36239), true);
            }
            string sqlFrom = keyMapper.ToSqlWithOption(q, options);
            string sqlOrderBy = keyMapper.BuildOrderByClause(schema, options);

            // Paging needs both an ORDER BY and a resolvable page offset. Otherwise it falls back
            // to the first page: PageSize 50 becomes Top 50 with PageSize 0. The caller's options
            // object is changed in place.
            if (options.HasPaging)
            {
                if (string.IsNullOrEmpty(sqlOrderBy) || !this.TryGetPageOffset(options, out pagingKeyValue))
                {
                    options.Top = options.PageSize;
                    options.PageSize = 0;
                }
            }

            // A copy with Distinct set, so the inner query returns each matching key once without
            // changing the caller's options.
            keyMapper.AppendSelectWithOptions(keySql, new ReadOption(options) { Distinct = true });
            keyMapper.AppendTableHeader(keySql);
            keyMapper.AppendBlock2(keySql, sqlFrom);
            // The paged or limited ordering is added only when rows are actually limited;
            // otherwise only the outer query orders the rows.
            if (options.HasPaging || options.Top > 0)
            {
                keyMapper.AppendIndentedLine(keySql, sqlOrderBy, options.PageSize, pagingKeyValue);
            }

            // Assemble the outer query around the key query
            mapper.AppendSelect(sb);
            mapper.AppendTableHeader(sb);
            // The key query text is embedded into the outer query through a format string together
            // with the outer table alias or name.
            sb.AppendLine(string.Format(StringTableLoader.GetString(192373), mapper.ClauseContext.AliasOrName, keySql));

            // The default sort goes into a copy and is added only when the caller does not already
            // sort by a certain field.
            ReadOption outerOptions = new ReadOption(options);
            if (!options.HasSortOrderField(StringTableLoader.GetString(16879)))
            {
                outerOptions.SortOrder.Add(new ReadOption.FieldSortOrder(StringTableLoader.GetString(16533), StringTableLoader.GetString(89514)));
            }
            string outerOrderBy = mapper.BuildOrderByClause(schema, outerOptions);
            mapper.AppendBlock(sb, outerOrderBy);

            cmd.CommandText = sb.ToString();
            // The old reader is closed just before the new one opens; without multiple active
            // result sets a connection allows only one open reader.
            if (this.rd != null)
            {
                this.rd.Dispose();
            }
            this.rd = cmd.ExecuteReader();
        }

        // Schema, scope and the page counter are replaced only after the command has executed.
        this.Schema = schema;
        this.Scope = scope;
        this.pageOffset = 0;

        this.LastErrorCode = ErrorCode.Ok;

        // True only says rows came back, not that any readable appointment will be yielded.
        return this.rd.HasRows;
    }

    /// <summary>
    /// Set the security used for this searcher.
    /// </summary>
    /// <param name="sctx">Security context</param>
    public void SetSecurity(ISecContext sctx)
    {
        this.appointmentSecurity = new ApptSecHandler(sctx);
    }

    /// <summary>
    /// Check if the server supports paging.
    /// </summary>
    public override bool IsPagingSupported()
    {
        return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));
    }

    /// <summary>
    /// Return the value for the next page key
    /// </summary>
    public override string GetNextPageKey(ReadOption options)
    {
        return GetPageKey(options, this.pageOffset);
    }

    /// <summary>
    /// Get enumerator used for returning appointments. Records belonging
    /// to the same appointment are combined into one object.
    /// </summary>
    public IEnumerator<IAppointmentObject> GetEnumerator()
    {
        // Collects the rows of one appointment. Add returning true means the row joined the
        // current group. For rows A, A, B: both A rows are absorbed, B triggers building A, then
        // data restarts with B, and B is built after the loop.
        AppointmentData data = new AppointmentData();
        AppointmentObject appointment;

        if (this.rd != null)
        {
            while (this.rd.Read())
            {
                if (data.Add(this.rd))
                {
                    continue;
                }

                // Any exception while building or securing drops this appointment silently, but
                // pageOffset still advances below.
                try
                {
                    appointment = this.BuildAppointment(data, this.KeyHint);
                    // Unreadable appointments are still yielded, only marked as access denied.
                    if (!this.appointmentSecurity.CanRead(appointment))
                    {
                        appointment.MarkAccessDenied();
                    }
                    if (this.Scope.Contains(StringTableLoader.GetString(32052)))
                    {
                        appointment.SecStatus.Update(this.appointmentSecurity, appointment.Key.Uid, appointment, this.Scope.GetPropertyScope(StringTableLoader.GetString(32052)));
                    }
                    if (this.Scope.Contains(StringTableLoader.GetString(53106)))
                    {
                        this.ApplyLeadSecurity(appointment);
                    }
                }
                catch (Exception)
                {
                    appointment = null;
                }

                if (appointment != null)
                {
                    yield return appointment;
                }

                // Counts groups, including dropped ones, so the next page key matches the rows
                // consumed.
                this.pageOffset++;
                // The current row already belongs to the next appointment, so it starts the new
                // group.
                data.Clear();
                data.Add(this.rd);
            }
        }

        // When the reader is done, the last group is still waiting in data; HasValue is false only
        // when no row was read.
        if (!data.HasValue)
        {
            yield break;
        }

        try
        {
            appointment = this.BuildAppointment(data, this.KeyHint);
            if (!this.appointmentSecurity.CanRead(appointment))
            {
                appointment.MarkAccessDenied();
            }
            if (this.Scope.Contains(StringTableLoader.GetString(32052)))
            {
                appointment.SecStatus.Update(this.appointmentSecurity, appointment.Key.Uid, appointment, this.Scope.GetPropertyScope(StringTableLoader.GetString(32052)));
            }
            if (this.Scope.Contains(StringTableLoader.GetString(53106)))
            {
                this.ApplyLeadSecurity(appointment);
            }
        }
        catch (Exception)
        {
            appointment = null;
        }

        if (appointment != null)
        {
            yield return appointment;
        }

        // Counts the final group, whether or not it was yielded.
        this.pageOffset++;
    }

    /// <summary>
    /// Apply lead security to the leads of an appointment.
    /// </summary>
    protected void ApplyLeadSecurity(IAppointmentObject appointment)
    {
        // Without general lead read rights, every lead of the appointment is marked denied; the
        // status update below can still run.
        if (!this.leadsecHandler.CanRead())
        {
            foreach (ILeadObject lead in appointment.Property<LeadEnumField>(StringTableLoader.GetString(53106)))
            {
                lead.MarkAccessDenied(StringTableLoader.GetString(192219));
            }
        }

        // The lead scope is resolved from the scope nested under the appointment's leads property
        // and may be null.
        IScope leadScope = Valraria.Model.Scope.GetHierarchyScope(this.Scope.GetPropertyScope(StringTableLoader.GetString(53106)), StringTableLoader.GetString(30915));
        if (leadScope != null && leadScope.Contains(StringTableLoader.GetString(32052)))
        {
            foreach (ILeadObject lead in appointment.Property<LeadEnumField>(StringTableLoader.GetString(53106)))
            {
                lead.Property<SecStatusField>(StringTableLoader.GetString(32052)).Update(this.leadsecHandler, leadScope.GetPropertyScope(StringTableLoader.GetString(32052)));
            }
        }
    }

    /// <summary>
    /// Implementation of non-generic IEnumerator interface.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    /// <summary>
    /// Called by caller when we are done with this object - reader
    /// must be closed.
    /// </summary>
    /// <param name="disposing">True to dispose managed objects.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (this.rd != null)
            {
                this.rd.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Lead security handler, created on first use.
    /// </summary>
    protected LeadSecHandler leadsecHandler
    {
        get
        {
            // Built from the context's security on first use, independent of the context passed to
            // SetSecurity.
            if (this.pLeadSecHandler == null)
            {
                this.pLeadSecHandler = new LeadSecHandler(this.Context.Security);
            }
            return this.pLeadSecHandler;
        }
    }
}
