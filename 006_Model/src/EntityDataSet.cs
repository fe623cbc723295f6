/*
 * Holds the child rows of one entity, grouped by an integer field id, and keeps them in step with
 * a table through an EntityTableAccess that the Creator factory creates lazily. Fields are
 * registered with EnsureField before LoadRows, GetValue or SetValue use the dictionary. LoadRows
 * then fills each registered list with rows owned by the given key. MergeInto copies deep clones
 * of the rows into another instance, and SaveChanges diffs the current rows against that copy to
 * issue deletes, updates and inserts through the same access object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model;

class EntityDataSet : AccessFilter
{
    private MxEntityKey mxEntityKeyValue;
    /// <summary>
    /// Null until the first EnsureField or MergeInto, which is what HasData reports.
    /// </summary>
    protected Dictionary<int, RowList> rowsByField;
    private Func<EntityTableAccess> creatorValue;
    protected EntityTableAccess crud;

    public MxEntityKey Key
    {
        get { return mxEntityKeyValue; }
        internal set { mxEntityKeyValue = value; }
    }

    /// <summary>
    /// 建構式
    /// </summary>
    public EntityDataSet(IAccessContext c) : base(c)
    {

    }

    /// <summary>
    /// When this instance has data, the target's dictionary is replaced with clones of every list;
    /// when it has none, the target is left as it is. Cloning keeps later edits here from changing
    /// the copy that SaveChanges uses as the original.
    /// </summary>
    public override void MergeInto(AccessFilter item)
    {
        EntityDataSet it = item as EntityDataSet;
        if (HasData)
        {                
            it.rowsByField = new Dictionary<int, RowList>(2);

            foreach (KeyValuePair<int, RowList> fs in rowsByField)
            {
                RowList nots = fs.Value.CloneRows();
                it.rowsByField.Add(fs.Key, nots);
            }
        }
    }

    public override void Clear()
    {
        // Reading Crud creates the access object through Creator if it does not exist yet. Field
        // lists are emptied with Clear2 but stay registered, so the same fields can be loaded
        // again.
        EntityTableAccess fs = Crud;
        fs.Clear();

        if (null != rowsByField)
            foreach (KeyValuePair<int, RowList> p in rowsByField)
                p.Value.Clear2();
    }

    /// <summary>
    /// Stamps every loaded row with the new owner, including the entity type cast to int, so a
    /// later save writes the rows under k; then k is stored as Key.
    /// </summary>
    public void SetParentKey(MxEntityKey k)
    {
        if (null != rowsByField)
            foreach (KeyValuePair<int, RowList> fs in rowsByField)
                if (null != fs.Value)
                    foreach (EntityTableAccess.EntityRow r in fs.Value.Rows)
                    {
                        // ParentId takes k.Id and ParentNumber takes k.Number.
                        r.ParentId = k.Id;
                        r.ParentNumber = k.Number;
                        r.EntityType = (int)k.EntityType;
                    }

        this.Key = k;
    }

    public bool LoadRows(System.Data.SqlClient.SqlConnection connection, System.Data.SqlClient.SqlTransaction transaction, MxEntityKey key)
    {
        using (var cmd = new System.Data.SqlClient.SqlCommand("", connection, transaction))
        {
            var fs = Crud;

            fs.UseCommand(cmd);

            // The filter limits rows to key.Id and key.Number and to the registered field ids,
            // joined from rowsByField.Keys; the sort uses the same index field. For example, with
            // fields 2 and 5 registered, both ids go into the filter.
            string qwhere = string.Format(StringTableLoader.GetString(46490),
                                    Crud.FindOrAddField(StringTableLoader.GetString(36249)).Name, key.Id,
                                    Crud.FindOrAddField(StringTableLoader.GetString(35875)).Name, key.Number,
                                    Crud.FindOrAddField(StringTableLoader.GetString(108625)).Name, string.Join(StringTableLoader.GetString(30457), rowsByField.Keys));

            string sortstr = string.Format(StringTableLoader.GetString(78278), Crud.FindOrAddField(StringTableLoader.GetString(108625)).Name);

            foreach (var v in Crud.SearchRows(qwhere, sortstr))
            {
                // Each row's index is converted to an int and the row is appended to that field's
                // list; rows whose index has no registered list are dropped. Existing rows are not
                // cleared first, and the method returns true whether or not anything was found.
                int i = SecureRecordBase.DataColumn.ToInt32Value(v.Index, 0);
                RowList f;
                if (rowsByField.TryGetValue(i, out f))
                    f.Rows.Add(v);
            }

        }

        this.Key = key;

        return true;            
    }

    public bool SaveChanges(System.Data.SqlClient.SqlTransaction transaction, EntityDataSet original)
    {
        bool hasChange = false;
        using (var cmd = new System.Data.SqlClient.SqlCommand("", transaction.Connection, transaction))
        {
            Crud.UseCommand(cmd);

            List<EntityTableAccess.EntityRow> addedRows = null;

            List<EntityTableAccess.EntityRow> modifiedRows = null;
            List<EntityTableAccess.EntityRow> removedRows = null;

            // Rows are paired by RecordId and compared with Equals to sort them into added,
            // modified and removed lists, and each list is acted on only if MergeSetsWith sets it
            // to non-null. With no original, null is passed as the old set.
            MergeSetsWith<int, RowList, EntityTableAccess.EntityRow>(ref addedRows, ref modifiedRows, ref removedRows, rowsByField, original == null ? null : original.rowsByField, 
                (EntityTableAccess.EntityRow f1, EntityTableAccess.EntityRow f2) => { return f1.RecordId == f2.RecordId; },
                (EntityTableAccess.EntityRow f1, EntityTableAccess.EntityRow f2) => { return f1.Equals(f2); });

            // 進行刪除
            if (null != removedRows)
            {
                // Deletes run first, then updates, then inserts, each after the access object
                // builds its query; any non-null list makes the return value true.
                Crud.BuildDeleteQuery();
                foreach (var fsr in removedRows)                    
                    Crud.DeleteRow(fsr);

                hasChange = true;
            }
            
            // 進行修改
            if (null != modifiedRows)
            {
                Crud.BuildDetailQuery();
                foreach (var fsr in modifiedRows)                    
                    Crud.SaveRow(fsr);

                hasChange = true;
            }

            // 進行新增
            if (null != addedRows)
            {
                Crud.BuildSelectQuery();
                foreach (var fsr in addedRows)
                    Crud.InsertRow(fsr);

                hasChange = true;
            }
        }
        
        return hasChange;
    }

    /// <summary>
    /// Returns the given column of the first row in field email's list, or
    /// SecureRecordBase.DbNullValue when the field is not registered or its list is empty; later
    /// rows are ignored.
    /// </summary>
    public object GetValue(int email, int column)
    {
        RowList f;
        if (rowsByField.TryGetValue(email, out f))
        {
            if (f.Rows.Count == 0)
                return SecureRecordBase.DbNullValue;

            return f.Rows[0][column];
        }

        return SecureRecordBase.DbNullValue;
    }

    public void SetValue(int email, int column, object val)
    {
        RowList f;
        rowsByField.TryGetValue(email, out f);

        // The field must already be registered through EnsureField. An empty list gets one row
        // created from Key and the field id cast to short, so Key has to be set first; the value
        // always goes into the first row.
        if (f.Rows.Count == 0)
            f.Rows.Add(EntityTableAccess.CreateRowFromKey(Key, (short)email));

        f.Rows[0][column] = val;
    }

    public bool HasData
    {
        get { return null != rowsByField; }
    }

    public void EnsureField(int k, MxFieldSchema c)
    {
        if (null == rowsByField)
            rowsByField = new Dictionary<int, RowList>(2);

        // A repeated id keeps the existing list and its rows.
        if (rowsByField.ContainsKey(k))
            return;

        rowsByField.Add(k, CreateRowList(k, c));            
    }

    internal RowList CreateRowList(int id, MxFieldSchema schema)
    {
        return new RowList();
    }

    public Func<EntityTableAccess> Creator
    {
        get { return creatorValue; }
        set { creatorValue = value; }
    }

    internal EntityTableAccess Crud
    {
        // Created once, on first access, by calling Creator, so Creator must be set before any
        // method that reaches Crud.
        get { return crud ?? (crud = Creator()); }
    }

    internal class RowList : AccessFilter.RowSet<EntityTableAccess.EntityRow>
    {
        /// <summary>
        /// Starts with room for 16 rows.
        /// </summary>
        public RowList() : base(16)
        {                
        }

        public RowList(IEnumerable<EntityTableAccess.EntityRow> rows) : base(rows)
        {                           
        }

        public EntityDataSet.RowList CloneRows()
        {
            // Each row is cloned, so the new list shares no row objects with this one.
            return new EntityDataSet.RowList(from g in Rows select g.Clone());
        }

        /// <summary>
        /// A row matches when its Address or its Description is neither DBNull nor an empty string;
        /// for example, an Address of DBNull with a Description of "x" gives true, and both empty
        /// gives false.
        /// </summary>
        public override bool Matches(EntityTableAccess.EntityRow item)
        {
            bool b = false;

            if (!DbValueConverter.IsDbNull(item.Address) && !string.IsNullOrEmpty((string)item.Address))
                b |= true;

            if (!DbValueConverter.IsDbNull(item.Description) && !string.IsNullOrEmpty((string)item.Description))
                b |= true;

            return b;
        }
    }
}
