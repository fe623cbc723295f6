/*
 * Updates address-book entries and reads them back by key, using a SQL connection and the caller's
 * security context; it also keeps address rows for one key and writes their changes. Update checks
 * access, then takes a process lock and a transaction, loads the stored entry into an
 * ObjectWriter, snapshots it, applies the new values and saves before committing. LoadByKey builds
 * a SELECT for one key and stores the column bindings in Fields, which FillFields then walks, so
 * FillFields depends on a prior LoadByKey. AddressRecord keeps its rows in row sets keyed by int
 * (the methods here use key 1) and writes them through a lazily created EntityCrud.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

/// <summary>
/// SQL Access class for AbEntry and dervied objects.
/// </summary>
internal class AbEntryAccess2 : AccessBase, IAbEntryAccess
{

    /// <summary>
    /// Column bindings from the last LoadByKey query; FillFields iterates this list, so it must be
    /// set before FillFields runs.
    /// </summary>
    protected List<SecureRecordBase.ColumnBinding> Fields;

    /// <summary>
    /// The optional callback receives the fully constructed instance, letting a caller configure it
    /// before use.
    /// </summary>
    public AbEntryAccess2(IAccessContext c, Action<IAbEntryAccess> func = null) : base(c)
    {
        func?.Invoke(this);
    }

    public bool Create(IAbEntryObject o, AbEntryAccessOptions option)
    {
        if (o is null)
        {
            throw new ObjectNotFoundException(StringTableLoader.GetString(31843), ErrorCode.InvalidParameter);
        }

        return false;
    }

    public IAbEntryObject Read(AbEntrySchema sch, IScope scope, AbEntryKey key)
    {
        return null;
    }

    public bool Update(IAbEntryObject o, AbEntryAccessOptions options)
    {
        if (o is null)
        {
            throw new ObjectNotFoundException(StringTableLoader.GetString(31843), ErrorCode.InvalidParameter);
        }
        // A present object with an empty key is rejected with InvalidKey, which distinguishes it
        // from the null-object case above.
        if (!ModelHelpers.HasValue(o.Key))
        {
            throw new ObjectNotFoundException(StringTableLoader.GetString(31843), ErrorCode.InvalidKey);
        }

        // userId stays null unless the schema is AbEntryDefaultSchema, and it selects which access
        // rule applies below.
        string userId = null;
        if (o.Schema is AbEntryDefaultSchema)
        {
            // A key holding UidKey.CurrentUser is rebound to the caller's own id first, so the
            // ownership check compares real user ids.
            if (UidKey.CurrentUser.Equals(o.Key.Value))
            {
                o.Key.Assign(Context.CurrentUserId, 0);
            }
            userId = o.Key.GetDefaultEntryUid();
        }
        if(userId != null)
        {
            // Default entries may be updated only by an administrator or by the user whose id
            // matches; other schemas use the handler's general CanUpdate here and the row-level
            // CanUpdate(dst) once the row is loaded.
            if(!Context.Security.Role.Administrator && !ModelHelpers.SysString.Equals(Context.CurrentUserId, userId))
            {
                throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);
            }
        }
        else if (!Context.Security.AbEntryHandler.CanUpdate())
        {
            throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);
        }

        // The lock is named after the concrete type, and the transaction is opened inside it, so
        // loading and saving share one transaction under the lock.
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using(var t = Connection.BeginTransaction())
            {
                var dst = new ObjectWriter(Context, o.Schema);
                // Each creator is a factory the writer calls to build its parts; DefaultMode is
                // true only for default entries.
                dst.Creator = () => new EntityCrud(Context, true) { DefaultMode = userId != null };
                dst.UdfCreator = () => new ClientCodeTable(Context, true);
                dst.ArCreator = () => new RecordSharingStore(Context);
                dst.PartnerCreator = () => new ActivityDataAccess(Context, true);
                dst.AddressCreator = () => new EntityCrud(Context, true);
                using (dst)
                {
                    dst.BindFields(o);
                    // If the entry is not found nothing is written, the transaction is never
                    // committed and disposing it rolls it back, and the method returns false.
                    if (dst.LoadEntry(t.Connection, t, o.Key, new ReadOption(1)))
                    {
                        // The row-level check runs only for non-default entries, because default
                        // entries were already settled by the owner check.
                        if (userId is null && 
                            !Context.Security.AbEntryHandler.CanUpdate(dst))
                        {
                            throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);
                        }

                        // org receives a copy of the loaded state before o's values are applied to
                        // dst, and SaveEntry is then given both the changed writer and that copy.
                        var org = new ObjectWriter(Context, o.Schema);
                        dst.MergeInto(org);
                        dst.ApplyAbEntryValues(o);
                        dst.SaveEntry(t, org);
                        t.Commit();
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        // The re-read happens only after the commit, only when ReadAfterSave is set, and only when
        // Scope.HasLessOrAll reports false for o and the listed name.
        if (options != null && options.ReadAfterSave && !Scope.HasLessOrAll(o, new string[] { StringTableLoader.GetString(16879) }))
        {
            // A separate key is built from the schema's key field and assigned from o.Key before
            // o.Clear(); LoadByKey's result is ignored, so Update still returns true if no row
            // comes back.
            AbEntryKey k = o.Schema[StringTableLoader.GetString(16533)].CreateObject<AbEntryKey>(x => x.Assign(o.Key));
            o.Clear();
            this.LoadByKey(o, k);
        }

        return true;
    }

    /// <summary>
    /// Builds a key-filtered SELECT in search mode, replaces Fields as a side effect, and fills o
    /// from the first row only; it returns false when no row matches.
    /// </summary>
    public bool LoadByKey(IAbEntryObject o, AbEntryKey k)
    {
        using (SqlCommand cmd = Connection.CreateCommand())
        {
            StringBuilder sb = new StringBuilder(1024);
            AbEntryQuery sel = new AbEntryQuery(Context, cmd, StringTableLoader.GetString(23439)) { SearchMode = true };
            sel.OnBeforeBuild(true);
            Fields = sel.BuildMultiValueProperties(o.Schema, o);
            string where = sel.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16533)] as KeySchema, k));
            sel.AppendSelect(sb);
            sel.AppendTableHeader(sb);
            sel.AppendBlock2(sb, where);
            cmd.CommandText = sb.ToString();
            using (var rd = cmd.ExecuteReader())
            {
                if (rd.HasRows && rd.Read())
                {
                    // Values are fetched by column index from the open reader, once per binding.
                    this.FillFields(i => rd[i], o);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The function maps a column index to its value; each binding reads its value into the
    /// property of dest with the same ID.
    /// </summary>
    public void FillFields(Func<int, object> predicate, IAbEntryObject dest)
    {
        foreach(var f in Fields)
        {
            f.ReadInto(predicate, dest[f.ID]);
        }
    }

    public void Delete(IAbEntryObject o)
    {
    }

    public void Validate(IAbEntryObject o, ref List<ValidationFieldCheck> v)
    {
        // The caller's list is replaced by a new empty one, so no checks are returned.
        v = new List<ValidationFieldCheck>();
    }

    public void SetSecurity(ISecContext sctx)
    {
    }
}

/// <summary>
/// Holds the address rows of one key and reads and writes them through the EntityCrud produced by
/// Creator.
/// </summary>
internal class AddressRecord : AccessFilter
{
    internal class RowSet : AccessFilter.RowSet<EntityCrud.CrudRecord>
    {
        public RowSet() : base(16)
        {
        }
        public RowSet(IEnumerable<EntityCrud.CrudRecord> c) : base(c)
        {
        }

        /// <summary>
        /// The copy is built from each row's Clone() rather than sharing the row list.
        /// </summary>
        public RowSet Clone()
        {
            return new RowSet(this.Rows.Select(x => x.Clone()));
        }
    }
    
    /// <summary>
    /// Stays null until EnsureTable or MergeInto creates it, which is what HasData tests.
    /// </summary>
    protected Dictionary<int, RowSet> rowSets;
    private Func<EntityCrud> mDstCreator;
    protected EntityCrud crud;

    public MxEntityKey Key { get; internal set; }

    public AddressRecord(IAccessContext c) : base(c)
    {
    }
    /// <summary>
    /// When this record has data, dest's row sets are replaced by clones of this record's sets;
    /// otherwise dest is left as it was.
    /// </summary>
    public override void MergeInto(AccessFilter dest)
    {
        AddressRecord d = dest as AddressRecord;
        if(HasData)
        {
            d.rowSets = new Dictionary<int, RowSet>(1);
            foreach(var e in rowSets)
            {
                var c = e.Value.Clone();
                d.rowSets.Add(e.Key, c);
            }
        }
    }
    /// <summary>
    /// Reading Crud creates the EntityCrud through Creator if it does not exist yet; the row sets
    /// are emptied but kept, so HasData stays true.
    /// </summary>
    public override void Clear()
    {
        var s = Crud;
        s.Clear();

        if(rowSets != null) foreach (var e in rowSets)
        {
            e.Value.Clear2();
        }
    }

    public bool LoadRows(SqlConnection conn, SqlTransaction transaction, AddressKey k)
    {
        using (SqlCommand cmd = new SqlCommand(string.Empty, conn, transaction))
        {
            EntityCrud Crud = this.Crud;
            SqlCommand cmd2 = cmd;
            Crud.UseCommand(cmd2);
            // The filter is formatted from the id field name, the quote-escaped id, the number
            // field name and the number.
            string where = string.Format(StringTableLoader.GetString(46419), Crud.FindOrAddField(StringTableLoader.GetString(36249)).Name, EscapeSqlLiteral(k.Id), Crud.FindOrAddField(StringTableLoader.GetString(36259)).Name, k.Number);
            // Rows are kept only if row set 1 exists; otherwise they are dropped, and Key is set
            // and true returned regardless.
            foreach (EntityCrud.CrudRecord c in Crud.GetLast(where, string.Empty))
            {
                if (rowSets.TryGetValue(1, out var l))
                {
                    l.Rows.Add(c);
                }
            }
        }
        Key = k;
        return true;
    }

    /// <summary>
    /// Doubles each single quote for use inside a SQL string literal, e.g. a'b becomes a''b; null
    /// stays null.
    /// </summary>
    private static string EscapeSqlLiteral(object value)
    {
        return value == null ? null : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Rows are matched by Client_Id and Contact_Number and compared with Equals against dest's
    /// sets; the third list is erased first, the second is written with Add, then the first with
    /// Set, and the result is true if any list was produced.
    /// </summary>
    public bool SaveChanges(SqlTransaction transaction, AddressRecord dest)
    {
        bool result = false;
        using (var cmd = new SqlCommand(string.Empty, transaction.Connection, transaction))
        {
            Crud.UseCommand(cmd);
            List<EntityCrud.CrudRecord> i = null, u = null, d = null;

            // A null dest passes a null comparison set.
            AccessFilter.MergeSetsWith<int, RowSet, EntityCrud.CrudRecord>(ref i, ref u, ref d, rowSets, dest is null ? null : dest.rowSets, 
                (a, b) => a.Client_Id == b.Client_Id && a.Contact_Number == b.Contact_Number, 
                (a, b) => a.Equals(b));
            if (d != null)
            {
                Crud.BeginErase();
                foreach (EntityCrud.CrudRecord c in d)
                {
                    Crud.Erase(c);
                }
                result = true;
            }
            if (u != null)
            {
                Crud.BeginAdd();
                foreach (EntityCrud.CrudRecord c in u)
                {
                    Crud.Add(c);
                }
                result = true;
            }
            if (i != null)
            {
                Crud.BeginSet();
                foreach (EntityCrud.CrudRecord c in i)
                {
                    Crud.Set(c, transaction);
                }
                result = true;
            }
        }
        
        return result;
    }

    /// <summary>
    /// Returns DbNullValue when row set 1 is missing or empty; otherwise column i of the first row.
    /// </summary>
    public object GetValue(int i)
    {
        if (!rowSets.TryGetValue(1, out var r))
            return SecureRecordBase.DbNullValue;
        if (r.Rows.Count == 0)
            return SecureRecordBase.DbNullValue;
        return r.Rows[0][i];
    }
    /// <summary>
    /// The first row is created from Key on demand, so EnsureTable must have created row set 1
    /// beforehand.
    /// </summary>
    public void SetValue(int i, object value)
    {
        rowSets.TryGetValue(1, out var r);

        if (r.Rows.Count == 0)
        {
            r.Rows.Add(EntityCrud.CreateRecord(Key));
        }

        r.Rows[0][i] = value;
    }

    public bool HasData => rowSets != null;

    /// <summary>
    /// Repeated calls do nothing once row set 1 exists; CreateRowSet does not use the schema
    /// argument.
    /// </summary>
    public void EnsureTable(MxFieldSchema c)
    {
        if (rowSets == null)
        {
            rowSets = new Dictionary<int, RowSet>(1);
        }
        if (rowSets.ContainsKey(1))
            return;
        rowSets.Add(1, CreateRowSet(c));
    }
    internal RowSet CreateRowSet(MxFieldSchema _)
    {
        return new RowSet();
    }

    public Func<EntityCrud> Creator { get => mDstCreator; set => mDstCreator = value; }

    /// <summary>
    /// Created on first access, so Creator must be assigned before any method that touches Crud.
    /// </summary>
    internal EntityCrud Crud => crud ?? (crud = Creator());
}
