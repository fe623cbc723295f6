/*
 * Holds one favorite-list record as an object array of column values and turns it into SQL insert
 * or update statements, plus a separate write of the multi-value favorite entries. Callers first
 * fill the array, using InitializeNewData for a new record or LoadScope then LoadExistingData for
 * an existing one. ApplyFieldValues then copies scoped properties in through bindings whose getter
 * and setter point at that array. SaveChanges inserts when no snapshot exists and otherwise
 * updates changed columns, then writes favorite entries if the multi-value field was in scope.
 * Both table helpers come from caller-supplied factories and are cached on first use.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class FavoriteListSaver2 : MxDisposable
{
    /// <summary>
    /// Only the command-builder factory is passed here. Creator must be set before anything touches
    /// Crud, because Crud invokes it on first use.
    /// </summary>
    public FavoriteListSaver2(FavoriteListSchema c, Func<FavoriteListCommandBuilder> d)
    {
        Schema = c;
        dataV2CrudFactory = d;
    }

    public FavoriteListSchema Schema { get; protected set; }

    public FavoriteListKey Key { get; protected set; }

    /// <summary>
    /// Used to make a new surrogate for Crud purposes
    /// </summary>
    public Func<FavoriteListSearchTable> Creator { get; set; }

    /// <summary>
    /// Created on first access and reused, so every step shares one table object and its field
    /// ordinals.
    /// </summary>
    public FavoriteListSearchTable Crud
    {
        get { return cachedCrud ?? (cachedCrud = Creator()); }
    }

    public FavoriteListSearchTable cachedCrud;

    public bool HasData
    {
        get { return data != null; }
    }

    public bool HasFavoriteData
    {
        get { return favoriteData != null; }
    }

    public FavoriteListCommandBuilder FavoriteListDataV2Crud
    {
        get { return cachedDataV2Crud ?? (cachedDataV2Crud = dataV2CrudFactory()); }
    }

    protected FavoriteListCommandBuilder cachedDataV2Crud;
    protected Func<FavoriteListCommandBuilder> dataV2CrudFactory;
    /// <summary>
    /// Non-null only after ApplyFieldValues met the multi-value field; HasFavoriteData uses it to
    /// decide whether SaveFavoriteData runs.
    /// </summary>
    protected FavoriteListCommandBuilder.FavoriteListRecord favoriteData;
    /// <summary>
    /// Backing array indexed by column ordinal; it stays null until LoadScope or InitializeNewData
    /// allocates it, and HasData reports on it.
    /// </summary>
    protected object[] data;
    /// <summary>
    /// Set by SnapshotData. While it is null SaveChanges inserts; once set, SaveChanges updates
    /// only the columns that differ from it.
    /// </summary>
    protected object[] originalData;
    protected MxEntityKeyEnum2 multiValueKey;
    protected int dataId;
    protected int extraCount;
    /// <summary>
    /// Maps each scoped field schema to its binding. Dictionary.Add throws on a repeated key, so
    /// LoadScope can run only once per saver.
    /// </summary>
    protected Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding> fieldValues = new Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding>(32);

    /// <summary>
    /// Clears the cached table and the key in place and drops favorite data, but leaves data and
    /// originalData as they are.
    /// </summary>
    public void ResetState()
    {
        var c = Crud;
        c.Clear();

        FavoriteListKey d = Key;
        if (d != null)
        {
            Key.Clear();
        }

        favoriteData = null;
    }

    public void SnapshotData()
    {
        if (HasData)
        {
            // Array.Clone makes a shallow copy, so later writes into data do not change the
            // snapshot's slots.
            originalData = (object[])data.Clone();
        }
    }

    public void LoadScope(IScope c)
    {
        foreach (var i in c.GetScope())
        {
            // Names the schema does not resolve are skipped rather than added.
            var e = Schema[i];

            var f = e;
            var j = f == null ? null : CreateFieldValue(f, c.GetPropertyScope(i));
            if (j == null)
            {
                continue;
            }

            fieldValues.Add(f, j);
        }

        // Allocated only if still null, so an array from InitializeNewData survives; its length is
        // the table's item count.
        if (data == null)
        {
            data = new object[Crud.CountItems()];
        }
    }

    internal SecureRecordBase.ColumnBinding CreateFieldValue(MxFieldSchema v, IScope s)
    {
        var i = Crud.ResolveFieldType(v, s);

        // The delegates read the data field at call time, so WriteValue always lands in the
        // current array, even if it was replaced after binding.
        i.SetGetter(_readColumn);
        i.SetSetter(_setColumn);

        return i;
    }

    public void InitializeNewData()
    {
        // One timestamp is read once, so both date columns get the same value.
        DateTime i = ((DateTimeSchema)Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;

        // The new record is converted to the backing array, and Crud is prepared before the preset
        // columns are found. The current user goes into the string columns, the shared timestamp
        // into the two date columns, and 1 into the int columns.
        data = (object[])new FavoriteListSearchTable.FavoriteListRecord();

        Crud.OnBeforeBuild(true);

        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(33485)), _setValue0);
        SecureRecordBase.DataColumn.SetDateTimeColumn(i, Crud.FindOrAddField(StringTableLoader.GetString(33634)), _setValue1);
        SecureRecordBase.DataColumn.SetDateTimeColumn(i, Crud.FindOrAddField(StringTableLoader.GetString(33707)), _setValue2);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(70255)), _setValue3);

        SecureRecordBase.DataColumn.SetIntColumn(1, Crud.FindOrAddField(StringTableLoader.GetString(53088)), _setValue4);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(36174)), _setValue5);

        SecureRecordBase.DataColumn.SetIntColumn(1, Crud.FindOrAddField(StringTableLoader.GetString(34389)), _setValue6);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(34398)), _setValue7);
        SecureRecordBase.DataColumn.SetIntColumn(1, Crud.FindOrAddField(StringTableLoader.GetString(54876)), _setValue8);
    }

    /// <summary>
    /// Reads the stored record for the given key into the column values.
    /// </summary>
    /// <returns>True if there is nothing to read or the record was found.</returns>
    public bool LoadExistingData(FavoriteListKey k, SqlConnection n, SqlTransaction t)
    {
        // Key is stored before the HasData check, so it is set even when no query runs.
        Key = k;

        if (!HasData)
        {
            return true;
        }

        using (SqlCommand c = new SqlCommand(string.Empty, n, t))
        {
            var i = Crud;

            i.UseCommand(c);

            var j = new ReadOption(ReadOption.None);
            // Top is 1, so the select requests at most one row.
            j.Top = 1;

            var m = i.ToSqlWithOption(new MxInt32KeyClause(StringTableLoader.GetString(18245), (KeySchema)Schema[StringTableLoader.GetString(16533)], Key), j);

            StringBuilder b = new StringBuilder(1024);

            i.AppendSelectWithOptions(b, j);
            i.AppendTableHeader(b);
            i.AppendBlock2(b, m);

            c.CommandText = b.ToString();

            bool q = false;

            using (var h = c.ExecuteReader())
            {
                if (h.HasRows && h.Read())
                {
                    // GetValues copies the row into data in select order; dataId is then read from
                    // the slot at the named field's ordinal.
                    h.GetValues(data);
                    dataId = SecureRecordBase.DataColumn.ToInt32Value(data[i.FindFieldByName(StringTableLoader.GetString(33363), true).Ordinal], default(int?));

                    q = true;
                }
            }

            // False when the key matched no row; data then keeps whatever it held before.
            return q;
        }
    }

    public bool ApplyFieldValues(IFavoriteListObject c)
    {
        foreach (var i in fieldValues)
        {
            // The key field is never written from the object.
            if (i.Key.Code.Equals(StringTableLoader.GetString(16879)))
            {
                continue;
            }

            if (i.Key.Code.Equals(StringTableLoader.GetString(29955)))
            {
                // The multi-value field is read as a property of the object and only creates
                // favoriteData for the later separate write; nothing is stored in the array for
                // it.
                multiValueKey = ((IMultiValue)c).Property<MxEntityKeyEnum2>(StringTableLoader.GetString(29955));
                favoriteData = new FavoriteListCommandBuilder.FavoriteListRecord();
                continue;
            }

            var f = i.Value;
            // Every other field takes the object's value by binding ID and writes it into data
            // through the setter.
            f.WriteValue(c[f.ID]);
        }

        return true;
    }

    public bool Insert(SqlTransaction t, bool bCommit, IFavoriteListObject i)
    {
        // Passes no list flags; bCommit is only forwarded to SaveFavoriteData.
        return SaveChanges(t, bCommit, false, false, i);
    }

    public bool UpdateExisting(SqlTransaction t, bool bAppendToList, bool bRemoveFromList, IFavoriteListObject i)
    {
        return SaveChanges(t, false, bAppendToList, bRemoveFromList, i);
    }

    public bool SaveChanges(SqlTransaction t, bool bCommit, bool bAppendToList, bool bRemoveFromList, IFavoriteListObject i)
    {
        if (HasData)
        {
            using (SqlCommand c = new SqlCommand(string.Empty, t.Connection, t))
            {
                var v = Crud;

                // Insert path: the statement lists the columns and values plus one extra field.
                // ExecuteScalar's first column becomes the new key value, assigned both to the
                // object's key and to a freshly created Key.
                if (originalData is null)
                {
                    v.UseCommand(c);
                    List<SecureRecordBase.DataColumn> acl = new List<SecureRecordBase.DataColumn>();

                    StringBuilder b = new StringBuilder(1024);
                    acl.Add(v.FindOrAddField(StringTableLoader.GetString(46830)));
                    v.AppendColumnsAndValues(b, data, acl);

                    c.CommandText = b.ToString();
                    int n = Convert.ToInt32(c.ExecuteScalar());

                    Key = ((KeySchema)Schema[StringTableLoader.GetString(16533)]).CreateObject<FavoriteListKey>();

                    i.Key.AssignRev(n, 2);
                    Key.AssignRev(n, 2);
                }
                else
                {
                    v.UseCommand(c);

                    StringBuilder b = new StringBuilder(1024);

                    // Update path: a fresh timestamp and the current user are written into two
                    // columns before the comparison with the snapshot.
                    SecureRecordBase.DataColumn.SetDateTimeColumn(((DateTimeSchema)Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now, v.FindOrAddField(StringTableLoader.GetString(33634)), _setValue9);
                    SecureRecordBase.DataColumn.SetStringColumn(v.Context.CurrentUserId, v.FindOrAddField(StringTableLoader.GetString(72709)), _setValue10);

                    var bb = v.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), (KeySchema)Schema[StringTableLoader.GetString(16533)], Key));

                    // Only columns that differ from originalData are appended; when none differ,
                    // no statement runs.
                    if (v.TryAppendChangedColumns(b, data, originalData, null))
                    {
                        v.AppendTableHeader(b);
                        v.AppendBlock2(b, bb);

                        c.CommandText = b.ToString();
                        c.ExecuteNonQuery();
                    }
                }
            }
        }

        if (HasFavoriteData)
        {
            SaveFavoriteData(t, bCommit, bAppendToList, bRemoveFromList, i);
        }

        return true;
    }

    /// <summary>
    /// With a multi-value key, the remove flag deletes the listed entries and stops. Without append
    /// or commit, as in a plain Update, the object's entries are deleted and then inserted again;
    /// with append or Insert's commit flag, entries are only inserted. Without a key, a plain
    /// Update deletes the object's entries and inserts nothing.
    /// </summary>
    public void SaveFavoriteData(SqlTransaction t, bool bCommit, bool bAppendToList, bool bRemoveFromList, IFavoriteListObject i)
    {
        using (SqlCommand c = new SqlCommand(string.Empty, t.Connection, t))
        {
            FavoriteListDataV2Crud.UseCommand(c);

            if (multiValueKey.HasValue)
            {
                if (bRemoveFromList)
                {
                    FavoriteListDataV2Crud.BuildKeyListCommand(multiValueKey, i);
                    FavoriteListDataV2Crud.ExecuteRemove(favoriteData);
                    return;
                }

                if (!bAppendToList && !bCommit)
                {
                    FavoriteListDataV2Crud.SetObjectCommand(i);
                    FavoriteListDataV2Crud.ExecuteRemove(favoriteData);
                }

                // Uses Key, which on the insert path was just created from the scalar result.
                FavoriteListDataV2Crud.InsertFavoriteList(Key, multiValueKey, favoriteData, t);
                return;
            }

            if (!bRemoveFromList && !bAppendToList && !bCommit)
            {
                FavoriteListDataV2Crud.SetObjectCommand(i);
                FavoriteListDataV2Crud.ExecuteRemove(favoriteData);
            }
        }
    }

    /// <summary>
    /// The index is a column ordinal into data; only the array's own bounds check applies.
    /// </summary>
    private object _readColumn(int c)
    {
        return data[c];
    }

    private void _setColumn(int c, object d)
    {
        data[c] = d;
    }

    /// <summary>
    /// This and the other numbered setters write exactly as _setColumn does; they serve as setters
    /// for the preset columns.
    /// </summary>
    private void _setValue0(int c, object d)
    {
        data[c] = d;
    }

    private void _setValue1(int c, object d)
    {
        data[c] = d;
    }

    private void _setValue2(int c, object d)
    {
        data[c] = d;
    }

    private void _setValue3(int c, object d)
    {
        data[c] = d;
    }

    private void _setValue4(int c, object d)
    {
        data[c] = d;
    }

    private void _setValue5(int c, object d)
    {
        data[c] = d;
    }

    private void _setValue6(int c, object d)
    {
        data[c] = d;
    }

    private void _setValue7(int c, object d)
    {
        data[c] = d;
    }

    private void _setValue8(int c, object d)
    {
        data[c] = d;
    }

    private void _setValue9(int c, object d)
    {
        data[c] = d;
    }

    private void _setValue10(int c, object d)
    {
        data[c] = d;
    }
}
