/*
 * Creates, updates, deletes and reads single campaign subscriber rows, each identified by a pair
 * of keys: the subscriber key (`AbEntryKey`) and the parent `CampaignKey`. Writes run inside a
 * process lock named after the access class, within one SQL transaction.
 * `CampaignSubscriberRecord` holds a row buffer (`Data`) and a set of field bindings that read and
 * write that buffer by column index. Create and Update copy the object's values into the buffer
 * and save it, then may clear the object and refill it through `Read`. `Read` stores the column
 * bindings it builds in the shared `Fields` member, which `FillRecord` then walks.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using static SearchForm;

class CampaignSubscriberAccess : CampaignSubscriberBase, ICampaignSubscriberAccess
{
    /// <summary>
    /// The optional callback `d` runs once, after base construction, so the caller can configure
    /// the new instance.
    /// </summary>
    public CampaignSubscriberAccess(IAccessContext c, Action<ICampaignSubscriberAccess> d = null) : base(c)
    {
        if (d != null) d(this);
    }

    /// <summary>
    /// Both keys must be set before anything is written. `Save` is called with a null backlink, so
    /// it takes its insert path, and the keys are copied back into the object after the commit.
    /// </summary>
    public void Create(ICampaignSubscriberObject o, IScope scope, CampaignSubscriberAccessOptions options)
    {
        var k = o;
        if (k == null) throw new ObjectNotFoundException(StringTableLoader.GetString(16636), ErrorCode.InvalidParameter);

        if (!k.Key.HasValue || !k.ParentKey.HasValue) throw new InvalidKeyException(k.Schema, null);

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        using (var t = Connection.BeginTransaction())
        using (var record = new CampaignSubscriberRecord(Context, k.Schema) { Creator = () => new SearchForm(Context, false) })
        {
            // `LoadFields` creates the row buffer and the field bindings from the object's own
            // scope. It must come before `ApplyFieldValues`, which only writes fields that have a
            // binding.
            record.LoadFields(k);
            record.Key.Assign(k.Key);
            record.ParentKey.Assign(k.ParentKey);

            record.OnPrepareSave(t);

            record.ApplyFieldValues(k);
            record.Save(t, null);

            t.Commit();
            k.Key.Assign(record.Key);
            k.ParentKey.Assign(record.ParentKey);
        }

        // The object is re-read only when options ask for `ReadAfterSave` and the scope test does
        // not rule it out. A null `options` means no re-read.
        if (options == null || !options.ReadAfterSave || Valraria.Model.Scope.HasLessOrAll(scope, StringTableLoader.GetString(16879), StringTableLoader.GetString(52191))) return;

        // The key copies are taken before `k.Clear()`, so the keys handed to `Read` do not depend
        // on what `Clear` leaves in `k`.
        var ver = k.Schema[StringTableLoader.GetString(16879)].CreateObject<AbEntryKey>(v => v.Assign(k.Key));

        CampaignKey ck = k.Schema[StringTableLoader.GetString(46708)].CreateObject<CampaignKey>(v => v.Assign(k.ParentKey));

        k.Clear();

        // If no row matches, `k` stays cleared, because `Read` still returns `Ok`.
        Read(k, ver, ck, scope);
    }

    /// <summary>
    /// Same key checks and locking as Create. The stored row is loaded first, so only the columns
    /// whose values differ from the stored ones are written.
    /// </summary>
    public void Update(ICampaignSubscriberObject o, IScope scope, CampaignSubscriberAccessOptions options)
    {
        var k = o;
        if (k == null) throw new ObjectNotFoundException(StringTableLoader.GetString(16636), ErrorCode.InvalidParameter);

        if (!k.Key.HasValue || !k.ParentKey.HasValue) throw new InvalidKeyException(k.Schema, null);

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        using (var t = Connection.BeginTransaction())
        using (var record = new CampaignSubscriberRecord(Context, k.Schema) { Creator = () => new SearchForm(Context, false) })
        {
            record.LoadFields(k);

            // When no row matches these keys, nothing is saved and the transaction is disposed
            // without a commit. The method then goes on to the optional re-read.
            if (record.TryLoad(t.Connection, t, k.Key, k.ParentKey, new ReadOption(1)))
            {
                // `w` receives a clone of the loaded buffer as the before-image.
                // `ApplyFieldValues` then overwrites the record's own buffer, and `Save` compares
                // the two to pick the changed columns.
                var w = new CampaignSubscriberRecord(Context, k.Schema);

                record.MergeInto(w);

                record.ApplyFieldValues(k);
                record.Save(t, w);

                t.Commit();
            }
        }

        if (options == null || !options.ReadAfterSave || Valraria.Model.Scope.HasLessOrAll(scope, StringTableLoader.GetString(16879), StringTableLoader.GetString(52191))) return;

        var ver = k.Schema[StringTableLoader.GetString(16879)].CreateObject<AbEntryKey>(v => v.Assign(k.Key));

        CampaignKey ck = k.Schema[StringTableLoader.GetString(46708)].CreateObject<CampaignKey>(v => v.Assign(k.ParentKey));

        k.Clear();

        Read(k, ver, ck, scope);
    }

    /// <summary>
    /// Throws `ObjectNotFoundException` when no stored row matches both keys. Otherwise it runs one
    /// statement, filtered on both keys, inside the same locked transaction.
    /// </summary>
    public void Delete(ICampaignSubscriberObject o)
    {
        if (o == null) throw new ObjectNotFoundException(StringTableLoader.GetString(16636), ErrorCode.InvalidParameter);

        if (!o.Key.HasValue || !o.ParentKey.HasValue) throw new InvalidKeyException(o.Schema, null);

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        using (var t = Connection.BeginTransaction())
        {
            using (var record = new CampaignSubscriberRecord(Context, o.Schema) { Creator = CreateCrud })
            {
                // `TryLoad` only queries when a buffer exists. Without this call it would return
                // true without checking that the row is stored.
                record.EnsureData();

                if (!record.TryLoad(t.Connection, t, o.Key, o.ParentKey, new ReadOption(1)))
                    throw new ObjectNotFoundException(o.Schema);
            }

            // The statement text is built from the field map's alias and table header. Its filter
            // joins the subscriber key clause and the parent key clause in one logical clause.
            using (var cmd = new SqlCommand("", t.Connection, t))
            {
                var sql = new StringBuilder(1024);
                var crud = new CampaignFieldMap(Context, cmd, StringTableLoader.GetString(23439));

                crud.AppendAlias(sql);
                crud.AppendTableHeader(sql);

                crud.AppendBlock2(sql, 
                    crud.ToSql(new LogicalClause(
                        StringTableLoader.GetString(39371), 
                        new MxEntityKeyClause(
                            StringTableLoader.GetString(18245), 
                            o.Schema[StringTableLoader.GetString(16533)] as KeySchema,
                            o.Key), 
                        new MxEntityKeyClause(
                            StringTableLoader.GetString(18245), 
                            o.Schema[StringTableLoader.GetString(16529)] as KeySchema,
                            o.ParentKey))));

                cmd.CommandText = sql.ToString();
                cmd.ExecuteNonQuery();
                t.Commit();
            }
        }
    }

    /// <summary>
    /// Selects at most one row matching both keys and fills `o` through the bindings built for
    /// `scope`. It returns `Ok` whether or not a row was found, leaving `o` untouched when there is
    /// none.
    /// </summary>
    public ErrorCode Read(ICampaignSubscriberObject o, AbEntryKey key, CampaignKey parentKey, IScope scope)
    {
        using (SqlCommand cmd = Connection.CreateCommand())
        {
            var sql = new StringBuilder(1024);
            var crud = new CampaignFieldMap(Context, cmd, StringTableLoader.GetString(23439)) { SearchMode = true };

            crud.OnBeforeBuild(true);
            // The bindings are kept in the shared `Fields` member, so `FillRecord` only works
            // after a `Read` on the same instance.
            Fields = crud.BuildMultiValueProperties(o.Schema, scope);
            var where =
                crud.ToSql(
                    new LogicalClause(
                        StringTableLoader.GetString(39371), 
                        new MxEntityKeyClause(
                            StringTableLoader.GetString(18245),
                            o.Schema[StringTableLoader.GetString(16533)] as KeySchema,
                            key),
                        new MxEntityKeyClause(
                            StringTableLoader.GetString(18245),
                            o.Schema[StringTableLoader.GetString(16529)] as KeySchema,
                            parentKey)));

            crud.AppendSelect(sql);
            crud.AppendTableHeader(sql);
            crud.AppendBlock2(sql, where);
            cmd.CommandText = sql.ToString();

            using (SqlDataReader r = cmd.ExecuteReader())
            {
                // Only the first row is used; any further rows are ignored.
                if (r.HasRows && r.Read())
                {
                    FillRecord(n => r[n], o);
                }
            }
        }
        return ErrorCode.Ok;
    }

    /// <summary>
    /// Each binding reads its own column through `g` into the object's property that has the same
    /// ID.
    /// </summary>
    public void FillRecord(Func<int, object> g, ICampaignSubscriberObject o)
    {
        foreach (var iter in Fields)
        {
            iter.ReadInto(g, o[iter.ID]);
        }
    }

    SearchForm CreateCrud()
    {
        return new SearchForm(Context, false);
    }
}

/// <summary>
/// Holds one subscriber row as an indexed buffer, along with its two keys. It loads, inserts and
/// updates that row through a lazily created `SearchForm`.
/// </summary>
class CampaignSubscriberRecord : AccessFilter
{
    #region Variables -------------------------------------------------------
    CampaignSubscriberSchema m_schema;

    AbEntryKey m_Key;
    public CampaignSubscriberSchema Schema
    {
        get { return m_schema; }
        protected set { m_schema = value; }
    }
    public AbEntryKey Key
    {
        get { return m_Key; }
        protected set { m_Key = value; }
    }
    CampaignKey m_ParentKey;
    public CampaignKey ParentKey
    {
        get { return m_ParentKey; }
        protected set { m_ParentKey = value; }
    }

    /// <summary>
    /// Row buffer, cast to `object[]` for reader and column operations. The bindings' getters and
    /// setters index into it.
    /// </summary>
    protected ContactRecord Data;

    /// <summary>
    /// Keyed by field schema. `Dictionary.Add` throws on a duplicate key, so `LoadFields` can run
    /// only once per record for a given field.
    /// </summary>
    protected Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding> FieldBindings = new Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding>(64);
    #endregion ///////////////////////////////////////////////////////////////
    #region Construction and Destruction ------------------------------------

    /// <summary>
    /// Both keys start as empty objects created from the schema. `Create` assigns them, and
    /// `TryLoad` assigns them after a successful lookup.
    /// </summary>
    public CampaignSubscriberRecord(IAccessContext c, CampaignSubscriberSchema s) : base(c)
    {
        this.Schema = s;
        this.Key = s[StringTableLoader.GetString(16879)].CreateObject<AbEntryKey>();
        this.ParentKey = s[StringTableLoader.GetString(46708)].CreateObject<CampaignKey>();
    }

    #endregion ///////////////////////////////////////////////////////////////
    #region Protected Methods -----------------------------------------------

    /// <summary>
    /// Gives `b` a clone of this buffer, so that later changes here do not alter `b`'s
    /// before-image. `b` is left unchanged when this record has no buffer.
    /// </summary>
    public override void MergeInto(AccessFilter b)
    {
        var toSource = b as CampaignSubscriberRecord;
        if (HasData)
        {
            toSource.Data = Data.Clone();
        }
    }
    /// <summary>
    /// Resets the `SearchForm` and both keys. This touches `Crud`, so `Creator` must be set, and
    /// the row buffer is not cleared.
    /// </summary>
    public override void Clear()
    {
        Crud.Clear();
        Key.Clear();
        ParentKey.Clear();
    }

    #endregion ///////////////////////////////////////////////////////////////

    /// <summary>
    /// Creates the buffer first, then binds every scope entry that has a schema field. Entries with
    /// no schema field, or that resolve to no binding, are skipped.
    /// </summary>
    public void LoadFields(IScope scope)
    {
        EnsureData();
        foreach (var iter in scope.GetScope())
        {
            var sche = Schema[iter];
            if (sche == null) continue;

            var ns = CreateFieldBinding(sche, scope.GetPropertyScope(iter));
            if (ns != null)
                FieldBindings.Add(sche, ns);
        }
    }

    #region SQL Implementation ----------------------------------------------
    /// <summary>
    /// Returns true without querying when there is no buffer. When there is one, it returns false
    /// if no row matches the parent ID, key ID and key number. The keys are assigned only on
    /// success.
    /// </summary>
    public bool TryLoad(SqlConnection conn, SqlTransaction tran, AbEntryKey key, CampaignKey parentKey, ReadOption mode)
    {
        if (HasData)
        {
            using (var cmd = new SqlCommand("", conn, tran))
            {
                Crud.UseCommand(cmd);

                SecureRecordBase.DataColumn oi = Crud.FindOrAddField(StringTableLoader.GetString(42639));
                SecureRecordBase.DataColumn pi = Crud.FindOrAddField(StringTableLoader.GetString(42591));
                SecureRecordBase.DataColumn qi = Crud.FindOrAddField(StringTableLoader.GetString(42675));
                    
                string where = string.Format(
                    StringTableLoader.GetString(42515),
                    oi.Name, Crud.AddFieldParameter(oi, parentKey.Id, null),
                    pi.Name, Crud.AddFieldParameter(pi, key.Id, null),
                    qi.Name, Crud.AddFieldParameter(qi, key.Number, null));

                var sql = new StringBuilder(1024);
                Crud.AppendSelectWithOptions(sql, mode);
                Crud.AppendTableHeader(sql);
                Crud.AppendBlock2(sql, where);

                cmd.CommandText = sql.ToString();
                bool r = false;
                using (var dr = cmd.ExecuteReader())
                {
                    if (dr.HasRows && dr.Read())
                    {
                        // Columns are copied in select order straight into the buffer, so the
                        // select list must match the buffer's column layout.
                        dr.GetValues((object[])Data);
                        r = true;
                    }
                }

                if (!r) return false;
            }
        }

        Key.Assign(key);
        ParentKey.Assign(parentKey);

        return true;
    }
    /// <summary>
    /// A null backlink means insert, using the whole buffer plus one extra column. A non-null
    /// backlink means update, and that happens only when this buffer differs from the backlink's.
    /// </summary>
    public void Save(SqlTransaction tran, CampaignSubscriberRecord backlink)
    {
        if (backlink == null)
        {
            using (var cmd = new SqlCommand("", tran.Connection, tran))
            {
                var how = new List<SecureRecordBase.DataColumn>();
                var sql = new StringBuilder(1024);
                Crud.UseCommand(cmd);

                how.Add(Crud.FindOrAddField(StringTableLoader.GetString(46830)));

                Crud.AppendColumnsAndValues(sql, (object[])Data, how);
                cmd.CommandText = sql.ToString();
                // The scalar result is converted but not kept.
                Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        if (backlink != null && !Data.Equals(backlink.Data))
        {
            using (var cmd = new SqlCommand("", tran.Connection, tran))
            {
                var sql = new StringBuilder(1024);
                Crud.UseCommand(cmd);

                SecureRecordBase.DataColumn oi = Crud.FindOrAddField(StringTableLoader.GetString(42639));
                SecureRecordBase.DataColumn pi = Crud.FindOrAddField(StringTableLoader.GetString(42591));
                SecureRecordBase.DataColumn qi = Crud.FindOrAddField(StringTableLoader.GetString(42675));

                string where = string.Format(
                    StringTableLoader.GetString(42515),
                    oi.Name, Crud.AddFieldParameter(oi, ParentKey.Id, null),
                    pi.Name, Crud.AddFieldParameter(pi, Key.Id, null),
                    qi.Name, Crud.AddFieldParameter(qi, Key.Number, null));

                // When no column changed, no update statement is built or run.
                if (Crud.TryAppendChangedColumns(sql, (object[])Data, (object[])backlink.Data, null))
                {
                    Crud.AppendTableHeader(sql);
                    Crud.AppendBlock2(sql, where);
                    cmd.CommandText = sql.ToString();
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
    /// <summary>
    /// No-op.
    /// </summary>
    public void OnBeginSave(SqlTransaction tran)
    {
    }
    /// <summary>
    /// No-op; `Create` calls it after assigning the keys and before applying field values.
    /// </summary>
    public void OnPrepareSave(SqlTransaction tran)
    {
    }
    /// <summary>
    /// Copies each bound property of `model` into the buffer through the binding's setter.
    /// </summary>
    public void ApplyFieldValues(ICampaignSubscriberObject model)
    {
        foreach (var iter in FieldBindings)
        {
            iter.Value.WriteValue(model.Property2(iter.Key.Code.ID));
        }
    }
    /// <summary>
    /// Builds a new object from the bindings. Fields whose code matches the entry used for the
    /// subscriber key clause are copied from `from`; all other fields are read from the buffer.
    /// Null bindings are skipped.
    /// </summary>
    public ICampaignSubscriberObject BuildObject(ICampaignSubscriberObject from, IScope scope, ReadOption options)
    {
        ICampaignSubscriberObject to = Schema.CreateObject<ICampaignSubscriberObject>();

        foreach (var iter in FieldBindings)
        {
            var fsch = iter.Key;
            var vsrc = iter.Value;

            if (vsrc == null) continue;

            var value = fsch.CreateObject<IValue>();

            if (fsch.Code.Any(StringTableLoader.GetString(16533)))
            {
                from.Property2(fsch.Code.ID).CopyTo(value);
            }
            else
            {
                vsrc.ReadValue(value);
            }

            value.CopyTo(to.Property2(vsrc.ID));
        }
        return to;
    }

    #endregion ///////////////////////////////////////////////////////////////

    #region Protected Implementation ----------------------------------------

    /// <summary>
    /// True once `EnsureData` or a `MergeInto` from another record has given this record a buffer.
    /// </summary>
    public bool HasData => Data != null;

    internal void EnsureData()
    {
        if (Data != null) return;
        Data = new ContactRecord();
    }
    public Func<SearchForm> Creator
    {
        get; set;
    }
    internal SearchForm CrudInstance;
    /// <summary>
    /// Created on first use from `Creator`, then reused. The loop runs at most once and acts as a
    /// null check.
    /// </summary>
    internal SearchForm Crud
    {
        get
        {
            while (CrudInstance == null)
            {
                CrudInstance = Creator();
                break;
            }
            return CrudInstance;
        }
    }

    internal SecureRecordBase.ColumnBinding CreateFieldBinding(MxFieldSchema fs, IScope scope)
    {
        return BindField(fs, scope);
    }

    /// <summary>
    /// The getter and setter capture this record and read `Data` at call time, not the array that
    /// exists when they are created, so they follow a buffer replaced later. A null result is
    /// returned as is, without accessors.
    /// </summary>
    internal SecureRecordBase.ColumnBinding BindField(MxFieldSchema fs, IScope scope)
    {
        var to = Crud.ResolveFieldType(fs, scope);
        while (to != null)
        {
            to.Getter = (int index) => {
                return Data[index];
            };
            to.Setter = (int index, object value) => {
                Data[index] = value;
            };
            break;
        }
        return to;
    }

    internal object GetValueAt(int ati)
    {
        return Data[ati];
    }
    internal void SetValueAt(int ati, object value)
    {
        Data[ati] = value;
    }
    #endregion ///////////////////////////////////////////////////////////////
}
