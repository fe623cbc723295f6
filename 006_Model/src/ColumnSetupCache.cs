/*
 * Caches one column-setup record: a single row held as an object array, plus groups of
 * column-definition rows keyed by column index, with the code to read them from SQL Server, fill
 * them from an object and write changes back. LoadColumnSetup builds field bindings and empty
 * groups from the schema and sizes the row. LoadFromDatabase or InitializeDefaultValues then fills
 * the row, and TakeSnapshot records a baseline. ApplyToObject copies object values into the row
 * and groups, and SaveChanges inserts or updates the row before saving the definition rows. Crud
 * and ColumnDefCrud are created lazily, Crud from Creator and ColumnDefCrud from the constructor's
 * factory.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

internal class ColumnSetupCache : MxDisposable {
    public IAccessContext Context { get; protected set; }
    public ColumnSetupSchema Schema { get; protected set; }
    public ColumnSetupKey Key { get; protected set; }
    public SearchAccessFilter Crud {
        // Creator must be assigned before the first access, because invoking a null delegate
        // throws NullReferenceException; later accesses reuse the cached instance.
        get { return crud ?? (crud = Creator.Invoke()); }
    }
    public Func<SearchAccessFilter> Creator { get; set; }
    /// <summary>
    /// True once the row exists, which LoadColumnSetup, InitializeDefaultValues or the update path
    /// of SaveChanges arranges.
    /// </summary>
    public bool HasData { get { return data != null; } }
    public bool HasColumnDefData { get { return columnDefEnums != null; } }

    /// <summary>
    /// Add throws on a repeated field, so LoadColumnSetup can fill this map only once per cache.
    /// </summary>
    protected Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding> fieldBindings 
                = new Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding>(32);
    protected ColumnSetupStore columnDefStore;
    protected Func<ColumnSetupStore> columnDefStoreFactory;
    protected Dictionary<int, ColumnSetupGroup> columnDefEnums;
    /// <summary>
    /// Holds the baseline clones made by TakeSnapshot and the groups for loaded rows whose index
    /// has no entry in columnDefEnums; SaveColumnDefs merges it against columnDefEnums.
    /// </summary>
    protected Dictionary<int, ColumnSetupGroup> extraColumnDefEnums;
    protected IScope scope;

    protected object[] data;
    /// <summary>
    /// Null means the row has not been persisted yet, which makes SaveChanges insert rather than
    /// update.
    /// </summary>
    protected object[] dataSnapshot;

    public ColumnSetupCache(IAccessContext context, ColumnSetupSchema schema, Func<ColumnSetupStore> columnDefCrudCreator) {
        Context = context;
        Schema = schema;
        columnDefStoreFactory = columnDefCrudCreator;
    }

    /// <summary>
    /// Empties the columns of both group maps but keeps the groups themselves, and leaves the row
    /// array untouched.
    /// </summary>
    public void ResetCache() {
        Crud.Clear();
        Key?.Clear();
        if (extraColumnDefEnums != null)
            foreach (var e in extraColumnDefEnums)
                e.Value.ClearColumns();
        if (columnDefEnums != null)
            foreach (var e in columnDefEnums)
                e.Value.ClearColumns();
    }

    /// <summary>
    /// The array clone is shallow, and each group is copied through its own Clone. A repeated call
    /// throws on the first index already present, because Dictionary.Add rejects duplicate keys.
    /// </summary>
    public void TakeSnapshot() {
        if (HasData) {
            dataSnapshot = (object[])data.Clone();
        }
        if (HasColumnDefData) {
            if (extraColumnDefEnums == null)
                extraColumnDefEnums = new Dictionary<int, ColumnSetupGroup>();

            foreach (var gp in columnDefEnums) {
                var gptp = gp.Value.Clone();
                extraColumnDefEnums.Add(gp.Key, gptp);
            }
        }
    }
    
    /// <summary>
    /// Walks every schema field: null entries are skipped, column-definition enum fields become one
    /// empty group per column index listed on obj, and all other fields get a binding into the row
    /// array.
    /// </summary>
    public void LoadColumnSetup(IColumnSetupObject obj, IScope scope) {
        foreach (MxFieldSchema field in Schema) {
            switch (field) {
                case null:
                    continue;
                case ColumnDefEnumSchema code:
                    // If obj lacks the property, no groups are made and HasColumnDefData stays
                    // false.
                    if (!obj.HasProperty(StringTableLoader.GetString(54873)))
                        continue;
                    if (columnDefEnums == null)
                        columnDefEnums = new Dictionary<int, ColumnSetupGroup>();
                    foreach (ColumnDefObject cd in ((IMultiValue)obj).Property<ColumnDefEnumField>(StringTableLoader.GetString(54873))) {
                        // Two definitions with the same parsed index make Add throw.
                        int key = ColumnSetupGroup.ParseColumnIndex(((IMultiValue)cd).Property<IStringValue>(StringTableLoader.GetString(30314)).Value);
                        columnDefEnums.Add(key, new ColumnSetupGroup(code.Item, key));
                    }
                    continue;
                default: {
                    // The binding's scope is looked up by the field's code ID.
                    var f = CreateFieldBinding(field, scope.GetPropertyScope(field.Code.ID));
                    if (f == null)
                        continue;
                    fieldBindings.Add(field, f);
                    continue;
                }
            }
        }
        // The row is allocated only when absent, so a row that already exists keeps its values;
        // its length is Crud's search-result count.
        if (data == null)
            data = new object[Crud.CountSearchResults()];
    }

    /// <summary>
    /// Replaces the row with a fresh one and fills a fixed set of columns: two with the schema's
    /// current time, four with the current user id, and integers 1, 1, 0, 0 and 10. FindOrAddField
    /// supplies each column's index, and the lambda stores the value there.
    /// </summary>
    public void InitializeDefaultValues(SqlTransaction transaction) {
        var now = ((DateTimeSchema)Schema[StringTableLoader.GetString(17609)]).DateTimeContext.Now;
        // Any previously loaded values are discarded here, and the setters below write into this
        // new array.
        data = (object[])new SearchAccessFilter.SearchResultRow();
        Crud.OnBeforeBuild(true);
        SecureRecordBase.DataColumn.SetDateTimeColumn(now, Crud.FindOrAddField(StringTableLoader.GetString(33707)), (idx, val) => data[idx] = val);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(33485)), (idx, val) => data[idx] = val);
        SecureRecordBase.DataColumn.SetDateTimeColumn(now, Crud.FindOrAddField(StringTableLoader.GetString(33634)), (idx, val) => data[idx] = val);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(70255)), (idx, val) => data[idx] = val);
        SecureRecordBase.DataColumn.SetIntColumn(1, Crud.FindOrAddField(StringTableLoader.GetString(53088)), (idx, val) => data[idx] = val);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(36174)), (idx, val) => data[idx] = val);
        SecureRecordBase.DataColumn.SetIntColumn(1, Crud.FindOrAddField(StringTableLoader.GetString(34389)), (idx, val) => data[idx] = val);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(34398)), (idx, val) => data[idx] = val);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(53540)), (idx, val) => data[idx] = val);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(78380)), (idx, val) => data[idx] = val);
        SecureRecordBase.DataColumn.SetIntColumn(10, Crud.FindOrAddField(StringTableLoader.GetString(54876)), (idx, val) => data[idx] = val);

    }

    public bool LoadFromDatabase(
                ColumnSetupKey key, 
                SqlConnection conn, 
                SqlTransaction transaction, 
                ReadOption readOption) {
        // Key is set before any query, so it stays assigned even when the method returns false.
        Key = key;
        if (HasData) {
            using (var cmd = new SqlCommand("", conn, transaction)) {
                Crud.UseCommand(cmd);
                // The key clause is built from the passed key, then the SELECT is assembled as
                // select list, table header and key block.
                var keyClause = Crud.ToSqlWithOption(
                        new MxInt32KeyClause(StringTableLoader.GetString(18245), (KeySchema)Schema[StringTableLoader.GetString(16533)], key), readOption);

                var sqlSelectPropWhereClause = new StringBuilder(1024);
                Crud.AppendSelectWithOptions(sqlSelectPropWhereClause, readOption);
                Crud.AppendTableHeader(sqlSelectPropWhereClause);
                Crud.AppendBlock2(sqlSelectPropWhereClause, keyClause);
                cmd.CommandText = sqlSelectPropWhereClause.ToString();

                var exists = false;
                using (var reader = cmd.ExecuteReader()) {
                    if (reader.HasRows) {
                        if (reader.Read()) {
                            // GetValues copies up to the smaller of the array length and the
                            // reader's field count; null columns arrive as DBNull.
                            reader.GetValues(data);
                            exists = true;
                        }
                    }
                }
                // A missing row returns false before any definition rows are read.
                if (!exists)
                    return false;
            }
        }

        if (HasColumnDefData) {
            using (var command = new SqlCommand("", conn, transaction)) {
                string innerJoin = string.Format(
                        StringTableLoader.GetString(93424),
                        ColumnDefCrud.FindOrAddField(StringTableLoader.GetString(78391)).Name, Key.Id);
                string where = string.Format(StringTableLoader.GetString(78278), ColumnDefCrud.FindOrAddField(StringTableLoader.GetString(78286)).Name);

                ColumnDefCrud.UseCommand(command);
                var rows = ColumnDefCrud.ReadRecords(innerJoin, where);
                foreach (ColumnSetupStore.ColumnSetupRow multi in rows) {
                    ColumnSetupGroup gpMember;
                    // The index is cast to short before the lookup. Example: with groups 0 and 1
                    // from LoadColumnSetup, a row with index 3 lands in a new extra group 3 built
                    // from the enum schema's Item.
                    columnDefEnums.TryGetValue((short)multi.ColumnIdx, out gpMember);
                    if (gpMember != null) {
                        gpMember.Columns.Add(multi);
                    } else {
                        if (extraColumnDefEnums == null)
                            extraColumnDefEnums = new Dictionary<int, ColumnSetupGroup>();
                        extraColumnDefEnums.TryGetValue((short)multi.ColumnIdx, out gpMember);
                        if (gpMember == null) {
                            gpMember = new ColumnSetupGroup(((ColumnDefEnumSchema)Schema[StringTableLoader.GetString(54873)]).Item, (short)multi.ColumnIdx);
                            extraColumnDefEnums.Add((short)multi.ColumnIdx, gpMember);
                        }
                        gpMember.Columns.Add(multi);
                    }
                }

            }
        }
        return true;
    }

    /// <summary>
    /// Writes each bound value from obj into the row, skipping one field code, then feeds every
    /// definition on obj to its group through a parser for the record's entity type. It always
    /// returns true.
    /// </summary>
    public bool ApplyToObject(IColumnSetupObject obj) {
        foreach (var f in fieldBindings) {
            if (f.Key.Code.Equals((object)StringTableLoader.GetString(16879)))
                continue;
            f.Value.WriteValue(obj[f.Value.ID]);
        }

        if (((IHasPropertyValue)obj).HasPropertyValue(StringTableLoader.GetString(54873))) {
            // Unboxing to short requires the stored value to be a boxed short, otherwise
            // InvalidCastException is thrown.
            int enttype = (short)data[Crud.FindOrAddField(StringTableLoader.GetString(34304)).Ordinal];
            var parser = new Parser(ColumnSetupSchema.EntityType2Schema(Context, enttype));
            foreach (IColumnDefObject single in ((IMultiValue)obj).Property<ColumnDefEnumField>(StringTableLoader.GetString(54873))) {
                ColumnSetupGroup member;
                int idx = ColumnSetupGroup.ParseColumnIndex(((IMultiValue)single).Property<IStringValue>(StringTableLoader.GetString(30314)).Value);
                // Every parsed index must already have a group from LoadColumnSetup; a missing one
                // leaves member null.
                columnDefEnums.TryGetValue(idx, out member);
                member.LoadFromParser(obj.Key.Id, single, parser);
            }
        }
        return true;
    }

    /// <summary>
    /// When the row exists with no snapshot, it is inserted and Key is rebuilt from the returned id
    /// with AssignRev(id, 2). Definition rows are saved next, so new ones can take that id. With
    /// the default skipUpdate of true, the method returns before any UPDATE; it always returns
    /// true.
    /// </summary>
    public bool SaveChanges(SqlTransaction transaction, bool skipUpdate = true) {
        var needCommit = false;
        if (HasData) {
            using (var cmd = new SqlCommand("", transaction.Connection, transaction)) {
                if (dataSnapshot == null) {
                    Crud.UseCommand(cmd);
                    var columns = new List<SecureRecordBase.DataColumn>();
                    var sqlInsert = new StringBuilder(1024);
                    columns.Add(Crud.FindOrAddField(StringTableLoader.GetString(46830)));
                    Crud.AppendColumnsAndValues(sqlInsert, data, columns);

                    cmd.CommandText = sqlInsert.ToString();

                    var csetupid = Convert.ToInt32(cmd.ExecuteScalar());
                    Key = Schema[StringTableLoader.GetString(16533)].CreateObject<ColumnSetupKey>();
                    Key.AssignRev(csetupid, 2);
                }
            }
        }

        if (HasColumnDefData) {
            needCommit |= SaveColumnDefs(transaction);
        }

        // Array Equals compares references and the snapshot is a separate clone, so this term is
        // true whenever both arrays exist. The column-by-column comparison happens in
        // TryAppendChangedColumns.
        needCommit |= HasData && dataSnapshot != null && !data.Equals(dataSnapshot);

        if (skipUpdate || !needCommit)
            return true;

        using (var cmd = new SqlCommand("", transaction.Connection, transaction)) {
            Crud.UseCommand(cmd);
            var sqlSelectPropWhereClause = new StringBuilder(1024);
            if (data == null)
                data = (object[])new LeadList.LeadRecord();
            if (dataSnapshot == null)
                dataSnapshot = (object[])new LeadList.LeadRecord();
            var now = ((DateTimeSchema)Schema[StringTableLoader.GetString(17609)]).DateTimeContext.Now;
            // The time and user stamps are written before the comparison, so they are part of the
            // changed set.
            SecureRecordBase.DataColumn.SetDateTimeColumn(now, Crud.FindOrAddField(StringTableLoader.GetString(46725)), (idx, val) => data[idx] = val);
            SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(70255)), (idx, val) => data[idx] = val);

            var keyClause = Crud.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), (KeySchema)Schema[StringTableLoader.GetString(16533)], Key));
            // SQL is built and executed only when at least one column differs from the snapshot;
            // otherwise nothing is sent.
            if (Crud.TryAppendChangedColumns(
                            sqlSelectPropWhereClause,
                            data,
                            dataSnapshot,
                            null)) {
                Crud.AppendTableHeader(sqlSelectPropWhereClause);
                Crud.AppendBlock2(sqlSelectPropWhereClause, keyClause);
                cmd.CommandText = sqlSelectPropWhereClause.ToString();

                cmd.ExecuteNonQuery();
            }
        }
        return true;
    }

    /// <summary>
    /// MergeGroups compares baseline and current groups and fills the add, update and delete lists,
    /// each left null when it has no entries. Deletes run first, then updates, then inserts. The
    /// method returns true if any list was processed.
    /// </summary>
    public bool SaveColumnDefs(SqlTransaction transaction) {
        bool needCommit = false;
        List<ColumnSetupStore.ColumnSetupRow> add = null, update = null, del = null;
        using (var command = new SqlCommand("", transaction.Connection, transaction)) {
            ColumnDefCrud.UseCommand(command);
            ColumnSetupGroup.MergeGroups(ref add, ref update, ref del, extraColumnDefEnums, columnDefEnums);
            if (del != null) {
                ColumnDefCrud.PrepareDeleteCommand();
                foreach (var one in del) {
                    ColumnDefCrud.DeleteRecord(one);
                }
                needCommit = true;
            }
            if (update != null) {
                ColumnDefCrud.PrepareInsertCommand();
                foreach (var one in update) {
                    ColumnDefCrud.SaveRecord(one);
                }
                needCommit = true;
            }
            if (add != null) {
                ColumnDefCrud.PrepareSelectCommand();
                foreach (var one in add) {
                    // A row with no parent id yet is attached to the current Key, which
                    // SaveChanges may have just created.
                    if ((int)one.ColumnSetUpId == 0)
                        one.ColumnSetUpId = Key.Id;
                    ColumnDefCrud.InsertRecord(one);
                }
                needCommit = true;
            }
        }
        return needCommit;
    }

    /// <summary>
    /// Created on first use from the factory given to the constructor.
    /// </summary>
    public ColumnSetupStore ColumnDefCrud => columnDefStore ?? (columnDefStore = columnDefStoreFactory());
    protected SearchAccessFilter crud;

    /// <summary>
    /// Picks a builder by the field's code: the date-time builder, the key accessor for uid keys,
    /// or general type resolution. Each binding gets a getter and setter that index into the row.
    /// The lambdas capture the instance rather than the array, so they follow whatever array the
    /// row field holds later, such as the one InitializeDefaultValues creates.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateFieldBinding(MxFieldSchema fieldToCopy, IScope groupscope) {
        SecureRecordBase.ColumnBinding field = null;
        if (fieldToCopy.Code.Any(StringTableLoader.GetString(17609))) {
            field = Crud.BuildDateTimeWithFlag((DateTimeSchema)fieldToCopy, groupscope, true);
            field.SetGetter(idx => data[idx]);
            field.SetSetter((idx, val) => data[idx] = val);
        } else if (fieldToCopy.Code.Any(StringTableLoader.GetString(17705))) {
            field = Crud.FindKeyAccessor(Crud.Context, (UidKeySchema)fieldToCopy, groupscope, true);
            field.SetGetter(idx => data[idx]);
            field.SetSetter((idx, val) => data[idx] = val);
        } else {
            field = Crud.ResolveFieldType(fieldToCopy, groupscope);
            field.SetGetter(idx => data[idx]);
            field.SetSetter((idx, val) => data[idx] = val);
        }
        return field;
    }
}
