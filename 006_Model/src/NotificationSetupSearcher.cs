/*
 * Streams notification setup records from an open SQL reader, merging consecutive rows that share
 * a setup id into one object. When the scope asks for clause data, it attaches each setup's stored
 * clause from a second, forward-only clause reader. Read builds the queries and opens both readers
 * but returns no objects. GetEnumerator then consumes the reader row by row, so results can be
 * taken in a single pass after each Read. Clauses the clause reader passes before the setup that
 * needs them are cached by key, and ReadClause re-reads one when it was parsed with the wrong
 * schema. Dispose closes both readers.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

class NotificationSetupSearcher : AccessBase, INotificationSetupSearcher
{
    ErrorCode _lastErrorCode;
    public ErrorCode LastErrorCode
    {
        get { return _lastErrorCode; }
        protected set { _lastErrorCode = value; }
    }

    /// <summary>
    /// The optional callback runs once, at the end of construction, with the new instance.
    /// </summary>
    public NotificationSetupSearcher(IAccessContext c, Action<INotificationSetupSearcher> d = null)
        : base(c)
    {
        this.LastErrorCode = ErrorCode.Unknown2;
        if (d == null) return;
        d(this);
    }

    protected SqlDataReader reader;
    protected INotificationSetupObject currentObject;
    protected List<SecureRecordBase.ColumnBinding> columns;
    protected NotificationSetupSchema notificationSchema;
    protected IScope scope;
    protected NotificationSetupSecHandler securityHandler;

    protected ClauseReader subReader;

    protected SecureRecordBase.DataColumn subKey;

    /// <summary>
    /// Keyed by clause key. Each value also holds the schema the clause was parsed with, so a later
    /// setup of another entity type can tell that it must re-read the clause.
    /// </summary>
    protected Dictionary<long, KeyValuePair<MxObjectSchema, Clause>> clauseCache;

    /// <summary>
    /// Builds and runs the query and opens the reader. Objects are produced only while enumerating,
    /// so reader, columns, schema and scope must stay set until enumeration ends.
    /// </summary>
    public bool Read(NotificationSetupSchema schema, IScope scope, Clause q, ReadOption option)
    {
        this.LastErrorCode = ErrorCode.Unknown;
        currentObject = null;

        using (var c = Connection.CreateCommand())
        {
            var s = new System.Text.StringBuilder(1024);

            var builder = new SchemaColumnMapper(Context, c, StringTableLoader.GetString(189233))
            {
                SearchMode = true
            };

            builder.OnBeforeBuild(false);

            // Distinct is rejected before the query runs, because rows of one setup are merged in
            // GetEnumerator instead.
            if (option.Distinct)
            {
                throw new MxNotSupportedException(StringTableLoader.GetString(190101), "NotificationSetupSearcher.Read");
            }

            columns = builder.BuildMultiValueProperties(schema, scope);

            // The clause key column is added only when the scope asks for clause data, because
            // GetEnumerator reads that key only then.
            if (scope.Contains(StringTableLoader.GetString(189244)))
                builder.RequireField("CLAUSE");

            string clauseSql = builder.ToSql(q);

            builder.BuildOrderByClause(schema, option);
            builder.AppendSelect(s);
            builder.AppendTableHeader(s);
            builder.AppendBlock2(s, clauseSql);
            builder.AppendBlock(s, builder.FindOrAddField(StringTableLoader.GetString(189392)).AliasOrName);

            c.CommandText = s.ToString();

            // Releases a reader left open by an earlier Read before opening a new one.
            if (reader != null) reader.Dispose();
            reader = c.ExecuteReader();

            // The clause reader is opened only when there are setups to attach clauses to, and it
            // is filtered by the same clause as the main query.
            if (reader.HasRows && scope.Contains(StringTableLoader.GetString(189244)))
            {
                subReader = new ClauseReader(Context);
                subKey = builder.FindOrAddField("CLAUSE");

                using (var queryCommand = subReader.Connection.CreateCommand())
                {
                    // With no filter SQL, the search runs with a null query text. Otherwise a
                    // second builder writes the same filter for the clause table.
                    if (String.IsNullOrEmpty(clauseSql))
                    {
                        subReader.ExecuteSearch(queryCommand, null);
                    }
                    else
                    {
                        var queryText = new System.Text.StringBuilder(1024);
                        var queryBuilder = new SchemaColumnMapper(Context, queryCommand, null);
                        queryBuilder.RequireField("CLAUSE");
                        queryBuilder.AppendSelect(queryText);
                        queryBuilder.AppendTableHeader(queryText);
                        queryBuilder.AppendBlock2(queryText, queryBuilder.ToSql(q));
                        subReader.ExecuteSearch(queryCommand, queryText.ToString());
                    }
                }

                // Holds clauses read ahead of the setup that needs them, each with the schema it was
                // parsed with. Both readers move forward only, so a skipped clause can only be found
                // here later.
                clauseCache = new Dictionary<long, KeyValuePair<MxObjectSchema, Clause>>();
            }
        }

        notificationSchema = schema;
        this.scope = scope;

        this.LastErrorCode = ErrorCode.Ok;

        // Reports only whether rows exist. Merged objects come from enumeration.
        return reader.HasRows;
    }

    public void SetSecurity(ISecContext ctx)
    {
        securityHandler = new NotificationSetupSecHandler(ctx);
    }

    public IEnumerator<INotificationSetupObject> GetEnumerator()
    {
        if (reader != null)
        {
            // Merging depends on rows of one setup arriving next to each other. A setup whose rows
            // are split would be yielded twice.
            while (reader.Read())
            {
                if (currentObject != null)
                {
                    // A row with the current id adds only its column 26769 value to the object
                    // already open, and no new object starts.
                    if (currentObject.Key.Id == SecureRecordBase.DataColumn.ToInt32Value(reader[0], 0))
                    {
                        columns.Find(x => x.ID == StringTableLoader.GetString(26769)).ReadInto(i => reader[i], currentObject[StringTableLoader.GetString(26769)]);
                        continue;
                    }

                    // The previous object is complete once a new id appears, so it is yielded just
                    // before the next one is built.
                    yield return currentObject;
                }

                currentObject = notificationSchema.CreateObject<NotificationSetupObject>();

                foreach (var m in columns)
                {
                    m.ReadInto(i => reader[i], currentObject[m.ID]);
                }

                if (subReader != null)
                {
                    Clause cl = null;
                    // A missing or zero clause key leaves cl null, so the clause field is cleared
                    // below.
                    long key = SecureRecordBase.DataColumn.ReadInt32(i => reader[i], subKey, 0);

                    if (key != 0)
                    {
                        if (!(currentObject as IHasPropertyValue).HasPropertyValue(StringTableLoader.GetString(31988)))
                        {
                            throw new MxException(StringTableLoader.GetString(190110));
                        }

                        int entityType = (currentObject as IMultiValue).Property<IIntegerValue>(StringTableLoader.GetString(31988)).Value;
                        // The clause reader's schema is replaced only when its code differs from
                        // the one this entity type needs. Runs of setups of the same type
                        // therefore reuse one schema.
                        switch ((EntityType)entityType)
                        {
                            case EntityType.AddressBook:

                                if (subReader.Schema == null || !ModelHelpers.EqualSysCaseless(subReader.Schema.Code.ID, StringTableLoader.GetString(16642)))
                                {
                                    subReader.Schema = new AbEntrySchema(this.Context, new FieldCode("AbEntryListName"), ClientType.AbEntry);
                                }

                                break;

                            case EntityType.Opportunity:

                                if (subReader.Schema == null || !ModelHelpers.EqualSysCaseless(subReader.Schema.Code.ID, StringTableLoader.GetString(16650)))
                                {
                                    subReader.Schema = new OpportunitySchema(this.Context, new FieldCode("SalesProcessName"));
                                }

                                break;

                            case EntityType.CustomerService:

                                if (subReader.Schema == null || !ModelHelpers.EqualSysCaseless(subReader.Schema.Code.ID, StringTableLoader.GetString(16679)))
                                {
                                    subReader.Schema = new CaseSchema(this.Context, new FieldCode("CaseTitle"));
                                }

                                break;

                            default:
                                throw new MxValueException((currentObject as IMultiValue).Property<IIntegerValue>(StringTableLoader.GetString(31988)).Schema, entityType.ToString(), ErrorCode.NotSupportedValue);
                        }

                        // Moves the clause reader forward until the key is found, caching every
                        // clause passed on the way with the current schema. If the key is already
                        // behind the reader, the loop runs to the end and the cache lookup below
                        // supplies it.
                        foreach (KeyValuePair<long, Clause> entry in subReader)
                        {
                            if (key == entry.Key)
                            {
                                cl = entry.Value;
                                break;
                            }

                            clauseCache.Add(entry.Key, new KeyValuePair<MxObjectSchema, Clause>(subReader.Schema, entry.Value));
                        }

                        // Reached when the loop ran out without a match, meaning the clause was
                        // read earlier for another setup.
                        KeyValuePair<MxObjectSchema, Clause> cached;
                        if (cl == null && clauseCache.TryGetValue(key, out cached))
                        {
                            // Each cached clause is handed out once and then removed, so the cache
                            // holds only clauses not yet used. A clause parsed with another entity
                            // type's schema is read again with this setup's schema.
                            clauseCache.Remove(key);
                            cl = ModelHelpers.EqualSysCaseless(cached.Key.Code.ID, subReader.Schema.Code.ID) ? cached.Value : ReadClause(subReader.Schema, currentObject);
                        }
                    }

                    // Setups with no clause get the field cleared, so no value remains in the
                    // field that the copied columns may have filled.
                    if (cl != null)
                    {
                        (currentObject as IMultiValue).Property<IClauseField>(StringTableLoader.GetString(189244)).Value = cl;
                    }
                    else
                    {
                        (currentObject as IMultiValue).Property<IClauseField>(StringTableLoader.GetString(189244)).Clear();
                    }
                }
            }
        }

        // The final object has no following id to trigger its yield, so it is yielded after the
        // reader is exhausted.
        if (currentObject != null)
            yield return currentObject;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    /// <summary>
    /// Reads the stored clause of one setup on a clause reader of its own, parsed with the given
    /// schema; null when the setup has none.
    /// </summary>
    protected Clause ReadClause(MxObjectSchema schema, INotificationSetupObject setup)
    {
        // A clause reader of its own leaves the position of the shared clause reader untouched.
        using (var clauseReader = new ClauseReader(Context) { Schema = schema })
        using (var queryCommand = clauseReader.Connection.CreateCommand())
        {
            var queryText = new System.Text.StringBuilder(1024);
            var queryBuilder = new SchemaColumnMapper(Context, queryCommand, null);
            queryBuilder.RequireField("CLAUSE");
            queryBuilder.AppendSelect(queryText);
            queryBuilder.AppendTableHeader(queryText);
            // Filters the clause table by this setup's key, so at most one clause is expected and
            // the first one read is returned.
            queryBuilder.AppendBlock2(queryText, queryBuilder.ToSql(new MxInt32KeyClause("NotificationSetup", notificationSchema[StringTableLoader.GetString(16879)] as KeySchema, setup.Key)));
            clauseReader.ExecuteSearch(queryCommand, queryText.ToString());

            foreach (KeyValuePair<long, Clause> entry in clauseReader)
                return entry.Value;
        }

        return null;
    }

    /// <summary>
    /// Both readers are released before the base disposes its own resources. Cached clauses are not
    /// disposed here.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (subReader != null)
                subReader.Dispose();

            if (reader != null) reader.Dispose();
        }

        base.Dispose(disposing);
    }
}
