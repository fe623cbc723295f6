/*
 * Reads audit log rows through a table handle, groups consecutive rows that share an operation id
 * into per-entity audit entries, and yields one filled audit log object per entry. Read must be
 * called first: it clears the table, applies the query, sets the sort order, selects, and then
 * stores the schema and scope that enumeration depends on. GetEnumerator then loops ReadRows,
 * GroupRows and FillObject once per batch. The counters and cursor position live in fields, and
 * Read does not reset them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

/// <summary>
/// BridaTix implementation of IAuditLogSearcher
/// </summary>
/// <seealso cref="Valraria.Model.Access.IAuditLogSearcher" />
class AuditLogReader2: ValueSetterBase, IAuditLogSearcher
{
    #region Implements IAuditLogSearcher

    /// <summary>
    /// Starts as Unknown2, becomes Unknown when Read begins, and ends as Ok on both Read exits, so
    /// a false result with Ok means only that Select(0) returned false.
    /// </summary>
    public ErrorCode LastErrorCode { get; protected set; }

    protected AuditLogSchema auditLogSchema;
    protected IScope scope;


    /// <summary>
    /// position counts rows consumed by ReadRows and batchCount counts batches; matchedCount and
    /// skippedCount sum the sizes that NextIndex reports per entry.
    /// </summary>
    protected ulong position, batchCount, matchedCount, skippedCount;

    /// <summary>
    /// When equal to "AUDIT_BLOCK_OPERATION", ReadRows takes one row per batch and the enumerator
    /// skips grouping, so those batches yield no objects.
    /// </summary>
    protected string filterValue;
    protected int pageSize;


    /// <summary>
    /// Passed to the AbEntryAuditChange, OpportunityAuditProcessor and AuditLogApplier
    /// constructors.
    /// </summary>
    protected bool useCache = true;

    /// <summary>
    /// Initialize a new instance of AuditLogReader2.
    /// </summary>
    /// <param name="c">The context object.</param>
    /// <param name="d">The initialize delegate. This is optional.</param>
    public AuditLogReader2(AccessContext c, Action<AuditLogReader2> d = null) : base(c)
    {
        // The initializer runs before LastErrorCode is assigned, so any value it leaves there is
        // replaced with Unknown2.
        if (d != null) d.Invoke(this);

        LastErrorCode = ErrorCode.Unknown2;
    }

    /// <summary>
    /// Perform a search on the audit log table.
    /// </summary>
    /// <param name="schema">The AuditLogSchema object that defines the fields to return.</param>
    /// <param name="scope">The scope object that defines field scopes for each searched object.</param>
    /// <param name="q">The criterial clause.</param>
    /// <param name="options">The read options.</param>
    /// <returns>Whether the search is performed successful.</returns>
    public bool Read(AuditLogSchema schema, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;

        BridaTix.IAuditLogTbl auditLogTbl = this.AuditLogTbl;
        // Resets the previous query state before the new criteria and sort order are applied.
        auditLogTbl.Clear();

        if (q != null)
        {
            // Assumes the CreateDate schema entry is a DateTimeSchema; any other type throws
            // InvalidCastException.
            var dateTimeSchema = (DateTimeSchema)schema[nameof(AuditLogSchema.CreateDate)];
            new AuditLogQueryBuilder(this.accessContext, dateTimeSchema.DateTimeContext, auditLogTbl).Apply(q);

            // Newest first, with uid breaking ties between rows that have the same creation date.
            auditLogTbl.SetSortOrder("CREATE_DATE desc, uid desc");
        }
        else
        {
            auditLogTbl.SetSortOrder("CREATE_DATE desc, uid desc");
        }

        // On failure the schema and scope from any earlier call are kept.
        if (auditLogTbl.Select(0) == false)
        {
            LastErrorCode = ErrorCode.Ok;
            return false;
        }

        auditLogSchema = schema;
        this.scope = scope;

        LastErrorCode = ErrorCode.Ok;

        return true;
    }

    /// <summary>
    /// Fills the reused list from the table cursor, where a non-empty Create_Date marks a current
    /// row, and returns true when at least one row was taken.
    /// </summary>
    protected bool ReadRows(ref List<AuditLogEntry> l)
    {
        l.Clear();  //Always clear this out first

        if (this.filterValue != "AUDIT_BLOCK_OPERATION")
        {
            //Fetch all records of the same operation
            while (string.IsNullOrEmpty(this.AuditLogTbl.Create_Date) == false)
            {
                this.position += 1;

                l.Add(new AuditLogEntry(this.AuditLogTbl));
                this.AuditLogTbl.GetNext();

                // Compares the first row's id with the row that GetNext just moved to. For ids A,
                // A, B the call returns two rows and leaves the cursor on B; a row with an empty
                // id forms a batch by itself.
                if (string.IsNullOrEmpty(l[0].OperationId) || l[0].OperationId != this.AuditLogTbl.Operation_Id)
                    break;
            }
        }
        else if (string.IsNullOrEmpty(this.AuditLogTbl.Create_Date) == false)
        {
            this.position += 1;
            l.Add(new AuditLogEntry(this.AuditLogTbl));

            this.AuditLogTbl.GetNext();
        }

        return l.Count > 0;
    }

    /// <summary>
    /// Maps each row to a key chosen by DataSource and, for the two KINETIC sources, by EntityType
    /// 1, 2 or 5; other rows are dropped. Rows with equal keys share one entry, created on first
    /// sight and fed each row in order through ReadRecord.
    /// </summary>
    protected Dictionary<MxKey, AuditEntry> GroupRows(AuditLogObject o, List<AuditLogEntry> l)
    {
        var cluster = new Dictionary<MxKey, AuditEntry>();

        foreach (var h in l)
        {
            MxKey key = null;

            switch (h.DataSource)
            {
                case "USERS":
                    key = new AuditLogKey2(h);
                    break;

                case "KINETIC_EVENT_ACTION_LOG":
                case "KINETIC_EVENT_ACTION":
                    switch (h.EntityType)
                    {
                        case 1: key = new AuditLogKey2(h); break;
                        case 2: key = new RecordOpportunityKey(h); break;
                        case 5: key = new CaseKeyInitializer(h); break;
                    }
                    break;

                case "METASTORE": key = new AuditNoteKey(h); break;
                case "MODULE": key = new AuditLogDocumentKey(h); break;
                case "TASK": key = new RecordOpportunityKey(h); break;
                case "REC_COLLECTION": key = new CaseKeyInitializer(h); break;
            }

            if (key == null) continue;

            AuditEntry detail = null;
            if (cluster.TryGetValue(key, out detail) == false)
            {
                if (key is AuditLogKey2)
                {
                    detail = new AbEntryAuditChange(this.accessContext, (AuditLogKey2)key, this.useCache);
                }
                else if (key is AuditNoteKey)
                {
                    // Note and document entries take their date context from o's schema rather
                    // than from the access context.
                    detail = new NoteAuditLogEntry(((DateTimeSchema)o.Schema[nameof(AuditLogSchema.CreateDate)]).AContext, (AuditNoteKey)key);
                }
                else if (key is AuditLogDocumentKey)
                {
                    detail = new DocumentKeyAuditEntry(((DateTimeSchema)o.Schema[nameof(AuditLogSchema.CreateDate)]).AContext, (AuditLogDocumentKey)key);
                }
                else if (key is RecordOpportunityKey)
                {
                    detail = new OpportunityAuditProcessor(this.accessContext, (RecordOpportunityKey)key, this.useCache);
                }
                else if (key is CaseKeyInitializer)
                {
                    detail = new AuditLogApplier(this.accessContext, (CaseKeyInitializer)key, this.useCache);
                }
                cluster.Add(key, detail);
            }

            detail.ReadRecord(h);
        }

        return cluster;
    }

    /// <summary>
    /// Uses the schema and scope stored by Read. An exception in grouping or filling ends only that
    /// batch, and the items added before it are still yielded.
    /// </summary>
    public IEnumerator<IAuditLogObject> GetEnumerator()
    {
        List<AuditLogEntry> l = new List<AuditLogEntry>();
        List<IAuditLogObject> auditItems = new List<IAuditLogObject>();

        while (this.ReadRows(ref l))
        {
            batchCount += 1;

            try
            {
                if ((filterValue != "AUDIT_BLOCK_OPERATION"))
                {
                    var cluster = this.GroupRows(this.auditLogSchema.CreateObject<AuditLogObject>(), l);
                    if (cluster != null)
                    {
                        foreach (var _p in cluster.Values)
                        {
                            int iSize = 0;
                            // For iSize 3 and iCount 2, matchedCount rises by 3 and skippedCount
                            // by 1; only entries with a positive count become objects.
                            int iCount = _p.NextIndex(ref iSize);

                            this.matchedCount += (ulong)iSize;     //Total records go in
                            this.skippedCount += (ulong)(iSize - iCount);  //Record loss should be 0

                            if (iCount > 0)
                            {
                                auditItems.Add(this.FillObject(_p, this.scope, this.auditLogSchema.CreateObject<AuditLogObject>()));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Oops, ignore this operation
            }

            // The yields sit outside the try block because C# does not allow yield return inside a
            // try that has a catch clause.
            foreach (IAuditLogObject d in auditItems)
            {
                yield return d;
            }
            auditItems.Clear();
        }
    }
    #endregion

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Sets each field named by the scope on w and ignores names it does not handle.
    /// </summary>
    protected IAuditLogObject FillObject(AuditEntry d, IScope aScope, AuditLogObject w)
    {
        foreach (string field in aScope.GetScope())
        {
            switch (field)
            {
                case nameof(AuditLogSchema.CreateDate):
                    SetDateTimeValue(d.Created, w.Property<DateTimeField>(field), ((DateTimeSchema)w.Schema[nameof(AuditLogSchema.CreateDate)]).DateTimeContext);
                    break;

                case nameof(AuditLogSchema.Creator):

                    UidKey uid;
                    if (string.IsNullOrEmpty(d.Creator) || d.Creator.Length > 12 || d.Creator.IndexOfAny(new char[] { '\\', '/', '@', '$', '_' }) > 0)
                    {
                        uid = new UidKeyEx(d.Creator);
                    }
                    else
                    {
                        w.Property<UidKey>(field).Assign(d.Creator);
                        break;
                    }

                    w.Property<UidKey>(field).Assign(uid);
                    break;

                case nameof(AuditLogSchema.Application): AssignString(d.Application, w.Property<IStringValue>(field)); break;
                case nameof(AuditLogSchema.Operation): AssignString(d.OperationId, w.Property<IStringValue>(field)); break;
                case nameof(AuditLogSchema.OperationType): AssignString(d.OperationType, w.Property<IStringValue>(field)); break;
                case nameof(AuditLogSchema.Source): AssignString(d.Source, w.Property<IStringValue>(field)); break;

                // Agent, Target and TargetBefore are filled by the entry itself, limited to that
                // field's sub-scope.
                case nameof(AuditLogSchema.Agent): d.ApplyCreated(w.Property<Mutable>(field), aScope.GetPropertyScope(field)); break;
                case nameof(AuditLogSchema.Target): d.ApplyModified(w.Property<Mutable>(field), aScope.GetPropertyScope(field)); break;
                case nameof(AuditLogSchema.TargetBefore): d.Populate(w.Property<Mutable>(field), aScope.GetPropertyScope(field)); break;
            }
        }

        // Attaches the source entry to the filled object.
        w.SetScrapProcessor(d);

        return w;
    }

    /// <summary>
    /// Paging is not offered, so GetNextPageKey always returns null.
    /// </summary>
    public bool IsPagingSupported() => false;
    public string GetNextPageKey(ReadOption options) => null;


    protected override void Dispose(bool disposing)
    {
    }

    /// <summary>
    /// Looks the table up by the name "AuditLog" each time the property is read; derived classes
    /// can override it to supply another table.
    /// </summary>
    protected virtual BridaTix.IAuditLogTbl AuditLogTbl => accessContext.MaAccess.Get<BridaTix.IAuditLogTbl>("AuditLog");
}
