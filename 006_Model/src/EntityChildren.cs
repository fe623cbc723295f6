/*
 * Keeps the link rows of one parent entity in per-field lists keyed by field index, loads them
 * from the database and writes back the differences against another instance's lists. AddField
 * must register each index before InsertChildren runs, because loading filters on the registered
 * indices and drops rows whose index has no list. SaveChanges diffs the lists and issues deletes,
 * then updates, then inserts through the lazily created Crud accessor. MergeInto gives another
 * instance its own cloned lists, and SetParentKey re-points every row at a new parent.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Valraria.Model;

/// <summary>
/// Linked child rows of an entity, grouped by field index
/// </summary>
internal class EntityChildren : AccessFilter
{
    /// <summary>
    /// Null until the first AddField call, which is what HasData tests.
    /// </summary>
    protected Dictionary<int, ChildRowList> childRows;
    protected EntityLinkAccess crud;

    #region Constructors

    public EntityChildren(IAccessContext c) : base(c)
    {
    }

    #endregion

    #region Properties

    public MxEntityKey Key { get; internal set; }

    public bool HasData => childRows != null;

    public Func<EntityLinkAccess> Creator { get; set; }

    internal EntityLinkAccess Crud
    {
        get
        {
            // Created once on first use, so Creator must be assigned before any method touches
            // Crud; invoking a null delegate throws NullReferenceException.
            if (crud == null)
                crud = Creator();
            return crud;
        }
    }

    #endregion

    #region Clean up

    /// <summary>
    /// The target must be an EntityChildren. Its dictionary is replaced with fresh lists of cloned
    /// rows, so later edits on one side leave the other alone. When this instance has no data, the
    /// target is left untouched.
    /// </summary>
    public override void MergeInto(AccessFilter target)
    {
        var other = target as EntityChildren;

        if (HasData)
        {
            other.childRows = new Dictionary<int, ChildRowList>(2);
            foreach (var pair in childRows)
            {
                var list = pair.Value.Clone();
                other.childRows.Add(pair.Key, list);
            }
        }
    }

    public override void Clear()
    {
        // Crud is created here if it does not exist yet. The lists are emptied but stay
        // registered, so the same field indices are still loaded later.
        Crud.Clear();

        if (childRows != null)
        {
            foreach (var pair in childRows)
            {
                pair.Value.Clear2();
            }
        }
    }

    #endregion

    #region API

    /// <summary>
    /// Points every child row at the given parent entity.
    /// </summary>
    public void SetParentKey(MxEntityKey key)
    {
        if (childRows != null)
        {
            foreach (var pair in childRows)
            {
                if (pair.Value != null)
                {
                    foreach (var row in pair.Value.Rows)
                    {
                        row.ParentId = key.Id;
                        row.ParentNumber = key.Number;
                        row.EntityType = (int)key.EntityType;
                    }
                }
            }
        }

        // Key is stored even when there are no rows, so rows that SetValue creates later get the
        // new parent.
        Key = key;
    }

    /// <summary>
    /// Reads the child rows of the given entity into the registered fields.
    /// </summary>
    public bool InsertChildren(SqlConnection connection, SqlTransaction transaction, MxEntityKey key)
    {
        using (var command = new SqlCommand("", connection, transaction))
        {
            Crud.UseCommand(command);

            // The filter names three fields and takes the key's id and number plus every
            // registered index joined by a separator; for indices 3 and 7 both values appear in
            // the list. childRows must not be null here.
            string where = string.Format(StringTableLoader.GetString(46490),
                Crud.FindOrAddField(StringTableLoader.GetString(36249)).Name,
                key.Id,
                Crud.FindOrAddField(StringTableLoader.GetString(35875)).Name,
                key.Number,
                Crud.FindOrAddField(StringTableLoader.GetString(108625)).Name,
                string.Join<int>(StringTableLoader.GetString(30457), childRows.Keys));
            string order = string.Format(StringTableLoader.GetString(78278),
                Crud.FindOrAddField(StringTableLoader.GetString(108625)).Name);

            foreach (var row in Crud.ReadLinks(where, order))
            {
                // An index that cannot be converted becomes 0. Rows are appended to the existing
                // lists and nothing is cleared first.
                int index = SecureRecordBase.DataColumn.ToInt32Value(row.Index, 0);
                if (childRows.TryGetValue(index, out ChildRowList list))
                {
                    list.Rows.Add(row);
                }
            }
        }

        Key = key;
        // Always returns true.
        return true;
    }

    /// <summary>
    /// Writes the differences against the original rows.
    /// </summary>
    /// <returns>true if anything was written</returns>
    public bool SaveChanges(SqlTransaction transaction, EntityChildren original)
    {
        bool changed = false;

        using (var command = new SqlCommand("", transaction.Connection, transaction))
        {
            Crud.UseCommand(command);

            List<EntityLinkAccess.LinkRecord> insert = null;
            List<EntityLinkAccess.LinkRecord> update = null;
            List<EntityLinkAccess.LinkRecord> remove = null;

            // Rows are paired by RecordId and counted as changed when Equals fails. A null
            // original is passed on as null. A list that stays null produces no command.
            MergeSetsWith<int, ChildRowList, EntityLinkAccess.LinkRecord>(ref insert, ref update, ref remove,
                childRows, original == null ? null : original.childRows,
                (a, b) => a.RecordId == b.RecordId,
                (a, b) => a.Equals(b));

            if (remove != null)
            {
                // Each Build call prepares its command once, before the loop that runs it per row.
                Crud.BuildDeleteCommand();
                foreach (var row in remove)
                {
                    Crud.Delete(row);
                }
                changed = true;
            }

            if (update != null)
            {
                Crud.BuildUpdateCommand();
                foreach (var row in update)
                {
                    Crud.Update6(row);
                }
                changed = true;
            }

            if (insert != null)
            {
                Crud.BuildInsertCommand();
                foreach (var row in insert)
                {
                    Crud.Insert(row);
                }
                changed = true;
            }
        }

        return changed;
    }

    /// <summary>
    /// Returns the value of the first row of a field.
    /// </summary>
    /// <param name="idx">Field index</param>
    /// <param name="column">Column index</param>
    public object GetValue(int idx, int column)
    {
        // Returns the DB null value when the index is unregistered or its list is empty; only the
        // first row is ever read.
        if (!childRows.TryGetValue(idx, out ChildRowList list))
            return SecureRecordBase.DbNullValue;

        if (list.Rows.Count == 0)
            return SecureRecordBase.DbNullValue;

        return list.Rows[0][column];
    }

    /// <summary>
    /// Sets the value of the first row of a field, creating the row if need be.
    /// </summary>
    /// <param name="idx">Field index</param>
    /// <param name="column">Column index</param>
    /// <param name="value">Value</param>
    public void SetValue(int idx, int column, object value)
    {
        // The index must already be registered; otherwise list is null and the next line throws.
        childRows.TryGetValue(idx, out ChildRowList list);

        if (list.Rows.Count == 0)
            list.Rows.Add(EntityLinkAccess.FromEntityKey(Key, (short)idx));

        list.Rows[0][column] = value;
    }

    public void AddField(int idx, MxFieldSchema schema)
    {
        if (childRows == null)
            childRows = new Dictionary<int, ChildRowList>(2);

        // A duplicate index keeps its existing list and rows.
        if (childRows.ContainsKey(idx))
            return;

        childRows.Add(idx, CreateChildList(idx, schema));
    }

    internal ChildRowList CreateChildList(int idx, MxFieldSchema schema)
    {
        return new ChildRowList();
    }

    #endregion

    /// <summary>
    /// Rows that belong to one field
    /// </summary>
    internal class ChildRowList : AccessFilter.RowSet<EntityLinkAccess.LinkRecord>
    {
        public ChildRowList() : base(16)
        {
        }

        public ChildRowList(IEnumerable<EntityLinkAccess.LinkRecord> rows) : base(rows)
        {
        }

        public ChildRowList Clone()
        {
            return new ChildRowList(Rows.Select(r => r.Clone()));
        }

        /// <summary>
        /// True when any of Description, Number or Extension is a non-null, non-empty string; a row
        /// that holds only Extension "12" matches.
        /// </summary>
        public override bool Matches(EntityLinkAccess.LinkRecord row)
        {
            bool result = false;

            if (!DbValueConverter.IsDbNull(row.Description) && !string.IsNullOrEmpty((string)row.Description))
                result = true;

            if (!DbValueConverter.IsDbNull(row.Number) && !string.IsNullOrEmpty((string)row.Number))
                result = true;

            if (!DbValueConverter.IsDbNull(row.Extension) && !string.IsNullOrEmpty((string)row.Extension))
                result = true;

            return result;
        }
    }
}
