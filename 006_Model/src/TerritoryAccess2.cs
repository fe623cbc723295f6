/*
 * Reads and writes territory records in SQL Server: it looks a record up by key, creates, updates,
 * deletes and searches records, and builds each SQL text through query builder objects.
 * TerritoryAccess2 runs every write under a process lock and one transaction. It writes the main
 * row first, then a side table of uid values through TerritoryUidStore, whose columns are defined
 * by TerritoryColumnBuilder. TerritoryAccessBase holds the schema, scope and column bindings that
 * reads and writes share, and CreateFromRecord fills properties only after a Read has set the
 * scope. TerritorySearcher keeps its data reader open after Read, so enumeration streams rows
 * until Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

/// <summary>
/// Maps three field identifiers to column names for the uid side table and defines column metadata
/// for two of those columns.
/// </summary>
internal class TerritoryColumnBuilder : SqlClauseBuilder
{
    /// <summary>
    /// The table name comes from the string table; the alias is "TM" unless the caller passes
    /// another one, as TerritoryUidStore does.
    /// </summary>
    public TerritoryColumnBuilder(IAccessContext c, SqlCommand d, string e = "TM") : base(c, d, StringTableLoader.GetString(186094), e)
    {
    }

    /// <summary>
    /// Lowercases the name with ModelHelpers.ToSysLower, then compares it with three fixed
    /// identifiers and returns the mapped column name; any other name yields null.
    /// </summary>
    protected override string ResolveColumnName(string c)
    {
        string d = ModelHelpers.ToSysLower(c);
        if (d == StringTableLoader.GetString(46830))
            return StringTableLoader.GetString(33363);
        if (d == StringTableLoader.GetString(74346))
            return StringTableLoader.GetString(34031);
        if (d == StringTableLoader.GetString(185990))
            return StringTableLoader.GetString(185993);
        return null;
    }

    /// <summary>
    /// Returns the column name mapped from the field's code ID, not a value, so schema fields go
    /// through the same three-way map.
    /// </summary>
    protected override string FormatValue(MxFieldSchema c)
    {
        return ResolveColumnName(c.Code.ID);
    }

    /// <summary>
    /// The first identifier is always required; the other two are added only when c is true.
    /// </summary>
    public override void OnBeforeBuild(bool c = false)
    {
        RequireField(StringTableLoader.GetString(46830));
        if (c)
        {
            RequireField(StringTableLoader.GetString(74346));
            RequireField(StringTableLoader.GetString(185990));
        }
    }

    /// <summary>
    /// Only two of the mapped column names get column objects: a VarChar column built with the
    /// arguments true and 12, and an Int column built with false and -1. Any other name, including
    /// the first mapped column, throws NotImplementedException with the name in the message.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
    {
        if (name == StringTableLoader.GetString(185993))
        {
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, ordinal, SqlDbType.VarChar, true, 12);
        }
        if (name == StringTableLoader.GetString(34031))
        {
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, ordinal, SqlDbType.Int, false, -1);
        }
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
    }
}

/// <summary>
/// Inserts and clears uid side-table rows for one territory id through a single column builder
/// bound to the command it is given, so all of its statements run on that command and its
/// transaction.
/// </summary>
internal class TerritoryUidStore : AccessBase
{
    protected TerritoryColumnBuilder columnBuilder;

    internal TerritoryUidStore(IAccessContext c, SqlCommand d) : base(c)
    {
        columnBuilder = new TerritoryColumnBuilder(c, d, StringTableLoader.GetString(186012));
    }

    /// <summary>
    /// Resets parameters and columns first so repeated calls on the same store, as in Create's
    /// loop, start clean. It then binds c to the int column and d to the string column as named
    /// parameters; d may be null through BoxStringOrNull.
    /// </summary>
    internal void InsertUidRow(int c, string d)
    {
        var e = new StringBuilder(0x400);
        var f = new List<Tuple<SecureRecordBase.DataColumn, string>>();
        columnBuilder.ResetCommandParameters();
        columnBuilder.ClearColumns();
        SecureRecordBase.DataColumn g = columnBuilder.FindOrAddField(StringTableLoader.GetString(74346));
        SecureRecordBase.DataColumn h = columnBuilder.FindOrAddField(StringTableLoader.GetString(185990));
        string i = columnBuilder.AddNamedParameter(StringTableLoader.GetString(133114), g);
        string j = columnBuilder.AddNamedParameter(StringTableLoader.GetString(132998), h);
        columnBuilder.SetParameterValue(StringTableLoader.GetString(133114), SecureRecordBase.DataColumn.BoxIntForColumn(c, g));
        columnBuilder.SetParameterValue(StringTableLoader.GetString(132998), SecureRecordBase.DataColumn.BoxStringOrNull(d, h));
        f.Add(new Tuple<SecureRecordBase.DataColumn, string>(g, i));
        f.Add(new Tuple<SecureRecordBase.DataColumn, string>(h, j));
        columnBuilder.AppendColumnPairs(e, f);
        columnBuilder.Command.CommandText = e.ToString();
        columnBuilder.Command.ExecuteScalar();
    }

    /// <summary>
    /// Wraps, between two fixed string-table fragments, a statement aimed at every row whose int
    /// column equals c. Update calls it before it reinserts the current uid list, and Delete calls
    /// it after its own statement on the territory row.
    /// </summary>
    internal void ReplaceUidRows(int c)
    {
        var d = new StringBuilder(0x400);

        SecureRecordBase.DataColumn e = columnBuilder.FindOrAddField(StringTableLoader.GetString(74346));
        columnBuilder.AppendAlias(d);
        columnBuilder.AppendTableHeader(d);
        columnBuilder.AppendSeparator(d);
        d.Append(StringTableLoader.GetString(17877)).AppendLine();
        // The id is boxed for the column and formatted straight into the SQL text, not passed as a
        // parameter.
        d.AppendFormat(StringTableLoader.GetString(133008), e.Name, SecureRecordBase.DataColumn.BoxIntForColumn(c, e));
        d.AppendLine();
        d.Append(StringTableLoader.GetString(17879)).AppendLine();
        columnBuilder.Command.CommandText = d.ToString();
        columnBuilder.Command.ExecuteNonQuery();
    }
}

internal class TerritoryAccess2 : TerritoryAccessBase, ITerritoryAccess
{
    protected ISecContext securityContext;

    /// <summary>
    /// The optional callback receives the finished instance, so it can set things up, for example
    /// by calling SetSecurityContext.
    /// </summary>
    public TerritoryAccess2(IAccessContext c, Action<ITerritoryAccess> d = null) : base(c)
    {
        securityContext = null;
        if (d != null) d(this);
    }

    /// <summary>
    /// Reads one territory by its key, with the scoped columns; null when no row matches.
    /// </summary>
    public ITerritoryObject Read(TerritorySchema sch, IScope scope, TerritoryKey key)
    {
        using (SqlCommand c = Connection.CreateCommand())
        {
            var ser = new TerritoryQueryBuilder(Context, c, StringTableLoader.GetString(77235));
            ser.OnBeforeBuild(false);
            // The bindings for the requested scope are stored on the instance because
            // CreateFromRecord iterates them. Schema and scope are assigned before the reader runs
            // so that CreateFromRecord sees them.
            columnAccessors = ser.BuildMultiValueProperties(sch, scope);
            var f = new StringBuilder(0x400);
            ser.AppendSelect(f);
            ser.AppendTableHeader(f);
            // The WHERE block compares the key field of the given schema with key.
            ser.AppendBlock2(f, ser.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), (KeySchema)sch[StringTableLoader.GetString(16879)], key)));
            c.CommandText = f.ToString();

            this.territorySchema = sch;
            this.scope = scope;
            using (SqlDataReader r = c.ExecuteReader())
            {
                // Only the first row is mapped; any further rows are not read.
                return r.Read() ? CreateFromRecord(r) : null;
            }
        }
    }

    public bool Create(ITerritoryObject o, IScope scope)
    {
        // A null object is rejected before any lock or transaction is taken.
        if (o == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(54007), ErrorCode.InvalidParameter);
        int q;
        // The lock is keyed by this class's full type name, so creates, updates and deletes of
        // this class run one at a time. The transaction makes the main row and its uid rows commit
        // together; an exception before Commit leaves both unwritten.
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (SqlTransaction t = Connection.BeginTransaction())
            {
                using (SqlCommand c = new SqlCommand(string.Empty, Connection, t))
                {
                    var e = new List<SecureRecordBase.DataColumn>();
                    var f = new StringBuilder(0x400);
                    var g = new TerritoryQueryBuilder(Context, c, null);
                    g.OnBeforeBuild(true);

                    // The value array has a fixed 14 slots, and every binding writes into it by
                    // position.
                    var items = new object[14];
                    columnAccessors = new List<SecureRecordBase.ColumnBinding>();

                    // Every scope property except the one later read as UidKeyEnum gets a column
                    // binding; that property's values go to the side table instead.
                    foreach (var sch in scope.GetScope())
                    {
                        if (!ModelHelpers.CaselessSysEqual(sch, StringTableLoader.GetString(11848)))
                        {
                            var fs = o.Schema[sch];
                            if (fs == null)
                            {
                                // A scope name that the object's schema does not know aborts the
                                // whole create.
                                throw new NotImplementedException(StringTableLoader.GetString(186015));
                            }
                            var ser = g.ResolveFieldType(fs, scope.GetPropertyScope(sch));
                            if (ser != null)
                            {
                                columnAccessors.Add(ser);
                            }
                        }
                    }

                    // Defaults are written first and the object's values second, so a slot set by
                    // both keeps the object's value.
                    this.SetDefaultValues(t, g, items);
                    this.WriteValues(o, scope, items);

                    // Three more fields are added to the list of insert columns, next to the bound
                    // ones.
                    e.Add(g.FindOrAddField(StringTableLoader.GetString(46830)));
                    e.Add(g.FindOrAddField(StringTableLoader.GetString(46192)));
                    e.Add(g.FindOrAddField(StringTableLoader.GetString(46725)));
                    g.AppendColumnsAndValues(f, items, e);

                    c.CommandText = f.ToString();

                    Convert.ToInt32(c.ExecuteScalar());

                    // The new id is read from index 3 of the value array, not from the insert
                    // result. The same number keys the uid rows and is assigned to o.Key after the
                    // commit.
                    q = SecureRecordBase.DataColumn.ToInt32Value(items[3], null);
                    if (((IHasPropertyValue)o).HasPropertyValue(StringTableLoader.GetString(11848)))
                    {
                        using (SqlCommand c2 = new SqlCommand(string.Empty, Connection, t))
                        {
                            var a = new TerritoryUidStore(Context, c2);
                            // Runs one insert per uid value on a second command that shares the
                            // same transaction.
                            foreach (UidKey al in ((IMultiValue)o).Property<UidKeyEnum>(StringTableLoader.GetString(11848)))
                            {
                                a.InsertUidRow(q, al.Value);
                            }
                        }
                    }

                    t.Commit();
                }
            }
        }

        // The key is assigned only after the commit; if anything throws, o keeps its previous key.
        o.Key.Assign(q);
        return true;
    }

    public bool Update(ITerritoryObject o, IScope scope)
    {
        if (o == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(54007), ErrorCode.InvalidParameter);
        // A keyless object throws InvalidKeyException, and a key with no stored row throws
        // ObjectNotFoundException; both checks run before the lock is taken.
        if (!o.Key.HasValue)
            throw new InvalidKeyException(o.Schema, (string)null);

        var a = this.ReadValues(o.Schema, o.Key);
        if (a == null)
            throw new ObjectNotFoundException(o.Schema, o.Key);
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (SqlTransaction t = Connection.BeginTransaction())
            {
                using (SqlCommand c = new SqlCommand(string.Empty, Connection, t))
                {
                    var e = new StringBuilder(0x400);
                    var g = new TerritoryQueryBuilder(Context, c, StringTableLoader.GetString(77235)) { SearchMode = false };
                    g.OnBeforeBuild(true);

                    // The stored row is cloned so that a remains the untouched baseline for the
                    // change checks below.
                    object[] values = (object[])a.Clone();
                    foreach (var sch in scope.GetScope())
                    {
                        if (!ModelHelpers.CaselessSysEqual(sch, StringTableLoader.GetString(11848)))
                        {
                            var fs = o.Schema[sch];
                            if (fs == null)
                            {
                                throw new InvalidOperationException(StringTableLoader.GetString(9074));
                            }
                            var ser = g.ResolveFieldType(fs, scope.GetPropertyScope(sch));
                            if (ser != null)
                            {
                                // Each binding writes the object's property into the cloned array
                                // at its own positions.
                                ser.WriteFrom((int ipos, object v) => values[ipos] = v, o[ser.ID]);
                            }
                        }
                    }

                    // The current time from the schema's DateTimeContext and the current user id
                    // are written only when at least one value differs from the stored row.
                    if (!values.SequenceEqual(a))
                    {
                        SecureRecordBase.DataColumn.SetDateTimeColumn(((DateTimeSchema)o.Schema[StringTableLoader.GetString(17609)]).DateTimeContext.Now, g.FindOrAddField(StringTableLoader.GetString(46725)), (int ipos, object v) => values[ipos] = v);
                        SecureRecordBase.DataColumn.SetStringColumn(Context.CurrentUserId, g.FindOrAddField(StringTableLoader.GetString(72709)), (int ipos, object v) => values[ipos] = v);
                    }

                    var s = g.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), (KeySchema)o.Schema[StringTableLoader.GetString(16533)], o.Key));
                    // The main row gets a statement only when TryAppendChangedColumns reports
                    // changed columns; otherwise no SQL runs for it.
                    if (g.TryAppendChangedColumns(e, values, a, null))
                    {
                        g.AppendTableHeader(e);
                        g.AppendBlock2(e, s);
                        c.CommandText = e.ToString();
                        c.ExecuteNonQuery();
                    }

                    if (((IHasPropertyValue)o).HasPropertyValue(StringTableLoader.GetString(11848)))
                    {
                        // The stored uid list at index 13 is split on commas with empty parts
                        // dropped, so "a,,b" gives [a, b]. The lists are compared as sets: stored
                        // "a,b" against values [b, a] finds no difference and nothing is
                        // rewritten.
                        var al = SecureRecordBase.DataColumn.ToStringOrDefault(a[13], string.Empty).Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries).ToList();
                        var ap = ((IMultiValue)o).Property<UidKeyEnum>(StringTableLoader.GetString(11848)).Select(aq => aq.Value).ToList();
                        if (al.Where(ar => !ap.Contains(ar)).Count() > 0 || ap.Where(ar => !al.Contains(ar)).Count() > 0)
                        {
                            using (SqlCommand c2 = new SqlCommand(string.Empty, Connection, t))
                            {
                                var uidStore = new TerritoryUidStore(Context, c2);
                                // When the sets differ, all uid rows for the id are cleared and
                                // the full current list is inserted again.
                                uidStore.ReplaceUidRows(o.Key.Id);
                                foreach (UidKey key in ((IMultiValue)o).Property<UidKeyEnum>(StringTableLoader.GetString(11848)))
                                {
                                    uidStore.InsertUidRow(o.Key.Id, key.Value);
                                }
                            }
                        }
                    }
                    t.Commit();
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Expects a non-null o with a key. It runs a statement on the territory row selected by key,
    /// then clears its uid rows, all in one transaction under the same process lock.
    /// </summary>
    public void Delete(ITerritoryObject o)
    {
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (SqlTransaction c = Connection.BeginTransaction())
            {
                using (SqlCommand d = new SqlCommand(string.Empty, Connection, c))
                {
                    var a = new System.Text.StringBuilder(0x400);
                    var at = new TerritoryQueryBuilder(Context, d, null);

                    at.AppendAlias(a);
                    at.AppendTableHeader(a);
                    at.AppendBlock2(a, at.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key)));
                    d.CommandText = a.ToString();
                    d.ExecuteNonQuery();

                    using (SqlCommand e = new SqlCommand(string.Empty, Connection, c))
                    {
                        var ak = new TerritoryUidStore(Context, e);
                        ak.ReplaceUidRows(o.Key.Id);
                    }

                    c.Commit();
                }
            }
        }
    }

    /// <summary>
    /// Returns the raw column values of the row for key d in select order, or null when no row
    /// matches. Update uses the result as its baseline and reads index 13 from it.
    /// </summary>
    public object[] ReadValues(TerritorySchema c, TerritoryKey d)
    {
        object[] e = null;
        SqlCommand f = Connection.CreateCommand();
        try
        {
            var g = new StringBuilder(0x400);
            var i = new TerritoryQueryBuilder(Context, f, null);

            i.OnBeforeBuild(true);
            // One more field is required in addition to the full set from OnBeforeBuild(true).
            i.RequireField(StringTableLoader.GetString(74111));
            i.AppendSelect(g);
            i.AppendTableHeader(g);
            i.AppendBlock2(g, i.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), (KeySchema)c[StringTableLoader.GetString(16879)], d)));
            f.CommandText = g.ToString();

            using (SqlDataReader j = f.ExecuteReader())
            {
                if (j.HasRows && j.Read())
                {
                    e = new object[j.FieldCount];
                    j.GetValues(e);
                }
            }
        }
        finally
        {
            // The command is disposed on both the success path and the exception path.
            if (f != null) ((IDisposable)f).Dispose();
        }
        return e;
    }

    public void SetSecurityContext(ISecContext c)
    {
        securityContext = c;
    }
}

/// <summary>
/// Holds the schema, scope and column bindings that the single-record access and the searcher share
/// between building SQL and mapping rows.
/// </summary>
internal class TerritoryAccessBase : AccessBase
{
    protected TerritorySchema territorySchema;
    protected IScope scope;
    protected List<SecureRecordBase.ColumnBinding> columnAccessors;

    public TerritoryAccessBase(IAccessContext c) : base(c)
    {
        // Starts with the schema taken from the context; each Read then replaces it with the
        // schema passed in.
        territorySchema = ModelHelpers.GetSchema<TerritorySchema>(c);
    }

    /// <summary>
    /// Creates an object from the current schema, and each binding reads its columns from the
    /// record by name or index into the matching property. While scope is null, the object comes
    /// back with no properties filled.
    /// </summary>
    public TerritoryObject CreateFromRecord(IDataRecord c, int d = 0)
    {
        TerritoryObject e = territorySchema.CreateObject<TerritoryObject>();

        if (scope != null)
        {
            foreach (var ser in columnAccessors)
            {
                ser.ReadInto((_ => c[_]), e[ser.ID]);
            }
        }
        return e;
    }

    /// <summary>
    /// Needs columnAccessors to be set first; Create builds them just before it calls this. Each
    /// binding writes its property's value into e at its own positions.
    /// </summary>
    public void WriteValues(ITerritoryObject c, IScope d, object[] e)
    {
        foreach (var ser in columnAccessors)
        {
            ser.WriteFrom((int ipos, object v) => e[ipos] = v, ((IMultiValue)c).Property<IValue>(ser.ID));
        }
    }

    /// <summary>
    /// Stores two longs from AllocateDefaultIdRange, taken within the transaction, in two columns.
    /// It also stores a random number, three zeros, the current user id in two columns and the
    /// fixed date 1900-01-01.
    /// </summary>
    protected void SetDefaultValues(SqlTransaction c, SqlClauseBuilder d, object[] e)
    {
        AccessBase.AllocateDefaultIdRange(c, 63, out long ns, out long el);
        SecureRecordBase.DataColumn.SetLongColumn(ns, d.FindOrAddField(StringTableLoader.GetString(41054)), (int ipos, object v) => e[ipos] = v);
        SecureRecordBase.DataColumn.SetLongColumn(el, d.FindOrAddField(StringTableLoader.GetString(46814)), (int ipos, object v) => e[ipos] = v);
        SecureRecordBase.DataColumn.SetLongColumn(NextRandomNumber(), d.FindOrAddField(StringTableLoader.GetString(74346)), (int ipos, object v) => e[ipos] = v);
        SecureRecordBase.DataColumn.SetLongColumn(0L, d.FindOrAddField(StringTableLoader.GetString(146859)), (int ipos, object v) => e[ipos] = v);
        SecureRecordBase.DataColumn.SetLongColumn(0L, d.FindOrAddField(StringTableLoader.GetString(186186)), (int ipos, object v) => e[ipos] = v);
        SecureRecordBase.DataColumn.SetLongColumn(0L, d.FindOrAddField(StringTableLoader.GetString(135060)), (int ipos, object v) => e[ipos] = v);
        SecureRecordBase.DataColumn.SetStringColumn(Context.CurrentUserId, d.FindOrAddField(StringTableLoader.GetString(46094)), (int ipos, object v) => e[ipos] = v);
        SecureRecordBase.DataColumn.SetStringColumn(Context.CurrentUserId, d.FindOrAddField(StringTableLoader.GetString(72709)), (int ipos, object v) => e[ipos] = v);
        SecureRecordBase.DataColumn.SetDateTimeColumn(new DateTime(1900, 1, 1, 0, 0, 0), d.FindOrAddField(StringTableLoader.GetString(186044)), (int ipos, object v) => e[ipos] = v);
    }

    /// <summary>
    /// Random.Next returns a non-negative int that is less than int.MaxValue.
    /// </summary>
    protected int NextRandomNumber()
    {
        return random.Next();
    }

    /// <summary>
    /// A single Random instance is shared by all instances in the process.
    /// </summary>
    protected static Random random = new Random();
}

/// <summary>
/// Runs a clause-based search and streams the result rows as territory objects through enumeration.
/// </summary>
internal class TerritorySearcher : TerritoryAccessBase, ITerritorySearcher
{
    private ErrorCode lastErrorCode;
    protected SqlDataReader reader;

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

    internal TerritorySearcher(IAccessContext c, Action<ITerritorySearcher> d = null) : base(c)
    {
        // Starts as Unknown2. Read sets Unknown on entry and Ok only after the reader opens, so an
        // exception leaves Unknown.
        LastErrorCode = ErrorCode.Unknown2;
        if (d != null)
            d(this);
    }

    public bool Read(TerritorySchema schema, IScope scope, Clause q, int maxRecords)
    {
        // Wraps maxRecords in a ReadOption and delegates to the other overload.
        return Read(schema, scope, q, new ReadOption(maxRecords));
    }

    public bool Read(TerritorySchema schema, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;
        SqlCommand c = Connection.CreateCommand();
        try
        {
            var ser = new TerritoryQueryBuilder(Context, c, StringTableLoader.GetString(77235));
            ser.SearchMode = true;
            ser.OnBeforeBuild(false);
            columnAccessors = ser.BuildMultiValueProperties(schema, scope);
            // The WHERE text comes from the caller's clause, and the ordering text built from
            // options is appended after it.
            string d = ser.ToSql(q);
            string e = ser.BuildOrderByClause(schema, options);
            var f = new StringBuilder(0x400);
            ser.AppendSelect(f);
            ser.AppendTableHeader(f);
            ser.AppendBlock2(f, d);
            ser.AppendBlock(f, e);
            c.CommandText = f.ToString();
            // The reader is kept in a field so that GetEnumerator can pull rows from it later.
            reader = c.ExecuteReader();
        }
        finally
        {
            if (c != null) ((IDisposable)c).Dispose();
        }
        this.territorySchema = schema;
        this.scope = scope;
        LastErrorCode = ErrorCode.Ok;
        // Returns true when at least one row exists; the rows themselves are consumed through
        // GetEnumerator.
        return reader.HasRows;
    }

    /// <summary>
    /// Read must have run first. Each step reads one row, so enumeration is single-pass, and a
    /// second enumeration continues where the reader stopped.
    /// </summary>
    public IEnumerator<ITerritoryObject> GetEnumerator()
    {
        while (reader.Read()) yield return this.CreateFromRecord(reader);
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }
    /// <summary>
    /// The reader is disposed only when disposing is true, before the base class cleans up.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && reader != null) reader.Dispose();
        base.Dispose(disposing);
    }
}
