/*
 * Holds the related-record rows of one parent record, grouped into row sets by type, and saves
 * them through an ActivityDataAccess that the Creator delegate makes on first use. LoadRows fills
 * the registered sets from the database, and the get and set helpers edit partner rows in memory.
 * ApplyKey moves all rows to a new key. SaveChanges compares the sets with an original copy and
 * issues deletes, then updates, then inserts, all on one command inside the caller's transaction.
 * Row sets must be registered through AddRowSet or the Add...Partner methods before loading or
 * editing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Valraria.Model;

class ActivityRecord : AccessFilter
{
    /// <summary>
    /// Type codes for the two kinds of partner rows. Each is stored in a row's Type column and used
    /// as the key in rowSets.
    /// </summary>
    const int AbEntryRelatedType = 23;
    const int OpportunityRelatedType = 20;

    string id;
    int number;
    /// <summary>
    /// Keyed by type; null until the first AddRowSet, which is what HasData reports.
    /// </summary>
    protected Dictionary<int, ActivityRecord.RowSet> rowSets;
    Func<ActivityDataAccess> creator;
    protected ActivityDataAccess crud;

    public string Id { get { return id; } protected set { id = value; } }

    public int Number { get { return number; } protected set { number = value; } }

    public ActivityRecord(IAccessContext context)
        : base(context)
    {
        Id = null;
        Number = 0;
    }

    /// <summary>
    /// Gives the target a deep copy of the row sets, so later edits to this record do not alter it.
    /// If this record has no sets, the target's sets are left unchanged.
    /// </summary>
    public override void MergeInto(AccessFilter target)
    {
        var other = target as ActivityRecord;

        if (HasData)
        {
            other.rowSets = new Dictionary<int, ActivityRecord.RowSet>(2);

            foreach (var pair in rowSets)
            {
                var copy = pair.Value.CloneDeep();
                other.rowSets.Add(pair.Key, copy);
            }
        }
    }

    /// <summary>
    /// Empties the rows but keeps the registered types, so the record can be loaded again without
    /// registering them again.
    /// </summary>
    public override void Clear()
    {
        Crud.Clear();

        if (rowSets != null)
        {
            foreach (var pair in rowSets)
            {
                pair.Value.Clear2();
            }
        }

        Id = null;
        Number = 0;
    }

    /// <summary>
    /// Moves every row to the new key and clears the allocated ids, so each row gets a new
    /// DataMachineId and SequenceNumber when it is inserted. RecordId is kept.
    /// </summary>
    public void ApplyKey(MxEntityKey key)
    {
        bool hasRowSets = rowSets != null;

        if (hasRowSets)
        {
            foreach (var pair in rowSets)
            {
                if (pair.Value == null) continue;

                foreach (var row in pair.Value.Rows)
                {
                    row.Id = key.Id;
                    row.Number = key.Number;
                    row.DataMachineId = DBNull.Value;
                    row.SequenceNumber = DBNull.Value;
                }
            }
        }

        Id = key.Id;
        Number = key.Number;
    }

    /// <summary>
    /// Appends to the existing sets instead of replacing them. The filter matches the key and
    /// limits the type column to the registered type codes, joined with a string-table separator.
    /// For example, with 20 and 23 registered, both codes are listed and each row lands in the set
    /// of its Type. Rows of any other type are dropped by TryGetValue.
    /// </summary>
    public bool LoadRows(SqlConnection connection, SqlTransaction transaction, string recordId, int recordNumber)
    {
        using (var command = new SqlCommand("", connection, transaction))
        {
            Crud.UseCommand(command);

            // Single quotes in the id are doubled because the id is written into the SQL text
            // rather than passed as a parameter.
            string filter = string.Format(StringTableLoader.GetString(46490),
                Crud.FindOrAddField(StringTableLoader.GetString(33451)).Name,
                recordId?.Replace("'", "''"),
                Crud.FindOrAddField(StringTableLoader.GetString(33440)).Name,
                recordNumber,
                Crud.FindOrAddField(StringTableLoader.GetString(29200)).Name,
                string.Join(StringTableLoader.GetString(30457), rowSets.Keys));

            string sort = null;

            foreach (var row in Crud.ReadRows(filter, sort))
            {
                int type = SecureRecordBase.DataColumn.ToInt32Value(row.Type, 0);
                ActivityRecord.RowSet rowSet;

                if (rowSets.TryGetValue(type, out rowSet))
                {
                    rowSet.Rows.Add(row);
                }
            }
        }

        Id = recordId;
        Number = recordNumber;

        return true;
    }

    /// <summary>
    /// Rows are paired by RecordId, and a pair counts as changed when Equals fails. A null list
    /// means there is nothing of that kind, so its Configure step is skipped. The result is true if
    /// any statement ran.
    /// </summary>
    public bool SaveChanges(SqlTransaction transaction, ActivityRecord original)
    {
        var changed = false;

        using (var command = new SqlCommand("", transaction.Connection, transaction))
        {
            Crud.UseCommand(command);

            List<ActivityDataAccess.ActivityRow> inserted = null, updated = null, deleted = null;
            MergeSetsWith(ref inserted, ref updated, ref deleted, rowSets, original?.rowSets,
                (a, b) => a.RecordId == b.RecordId,
                (a, b) => a.Equals(b));

            // Order matters because each Configure call replaces the text and parameters of the
            // single shared command. Each kind is configured once, then run for all of its rows.
            if (deleted != null)
            {
                Crud.ConfigureDeleteByKey();

                foreach (var row in deleted)
                {
                    Crud.ExecuteDelete(row);
                }

                changed = true;
            }

            if (updated != null)
            {
                Crud.ConfigureUpdate();

                foreach (var row in updated)
                {
                    Crud.DeleteRow(row);
                }

                changed = true;
            }

            if (inserted != null)
            {
                Crud.ConfigureInsert();

                foreach (var row in inserted)
                {
                    Crud.InsertRow(row);
                }

                changed = true;
            }
        }

        return changed;
    }

    public bool HasData { get { return rowSets != null; } }

    /// <summary>
    /// Registering the same type again keeps the first set and its rows.
    /// </summary>
    public void AddRowSet(int type, MxFieldSchema schema)
    {
        if (rowSets == null)
        {
            rowSets = new Dictionary<int, ActivityRecord.RowSet>(8);
        }

        if (rowSets.ContainsKey(type))
        {
            return;
        }

        rowSets.Add(type, CreateRowSet(type, schema));
    }

    internal ActivityRecord.RowSet CreateRowSet(int type, MxFieldSchema schema) { return new ActivityRecord.RowSet(); }

    internal bool HasAbEntryPartner
    {
        get
        {
            if (rowSets == null) return false;

            return rowSets.ContainsKey(AbEntryRelatedType);
        }
    }

    public void AddAbEntryPartner(MxFieldSchema schema)
    {
        AddRowSet(AbEntryRelatedType, schema);
    }

    /// <summary>
    /// Only the first row is read. DbNullValue is returned when the type is unregistered or has no
    /// rows.
    /// </summary>
    public object GetAbEntryPartnerValue(int column)
    {
        if (rowSets == null || !rowSets.TryGetValue(AbEntryRelatedType, out var rowSet))
        {
            return SecureRecordBase.DbNullValue;
        }

        else if (rowSet.Rows.Count == 0)
        {
            return SecureRecordBase.DbNullValue;
        }

        else
        {
            return rowSet.Rows[0][column];
        }
    }

    /// <summary>
    /// A null value removes the whole set, which unregisters the type: HasAbEntryPartner becomes
    /// false and LoadRows no longer asks for it. Otherwise a single row is created on demand with
    /// the current key and StepId 0, and the column is set on it.
    /// </summary>
    public void SetAbEntryPartnerValue(int column, object value)
    {
        bool isNull = SecureRecordBase.IsNullValue(value);

        if (isNull)
        {
            rowSets.Remove(AbEntryRelatedType);

            return;
        }

        rowSets.TryGetValue(AbEntryRelatedType, out ActivityRecord.RowSet rowSet);

        if (rowSet.Rows.Count == 0)
        {
            rowSet.Rows.Add(ActivityDataAccess.CreateRow(Id, Number, AbEntryRelatedType, 0));
        }

        rowSet.Rows[0][column] = value;
    }

    internal bool HasOpportunityPartner
    {
        get
        {
            if (rowSets == null) return false;

            return rowSets.ContainsKey(OpportunityRelatedType);
        }
    }

    public void AddOpportunityPartner(MxFieldSchema schema)
    {
        AddRowSet(OpportunityRelatedType, schema);
    }

    /// <summary>
    /// Returns one value per row: null when the type is unregistered, an empty list when it has no
    /// rows.
    /// </summary>
    public List<object> GetOpportunityPartnerValues(int column)
    {
        if (!rowSets.TryGetValue(OpportunityRelatedType, out ActivityRecord.RowSet rowSet))
        {
            return null;
        }

        var values = new List<object>();

        if (rowSet.Rows.Count == 0)
        {
            return values;
        }

        values.AddRange(rowSet.Rows.Select(row => row[column]));

        return values;
    }

    /// <summary>
    /// A null value clears the rows but keeps the type registered. Otherwise the value goes into
    /// the last row, or into a new row stamped with a unique timestamp as StepId when HasUnsetRefs
    /// says a new row is needed.
    /// </summary>
    public void SetOpportunityPartnerValue(int column, object value)
    {
        bool isNull = SecureRecordBase.IsNullValue(value);

        if (isNull)
        {
            if (rowSets.TryGetValue(OpportunityRelatedType, out ActivityRecord.RowSet existing))
            {
                existing.Rows.Clear();
            }

            return;
        }

        rowSets.TryGetValue(OpportunityRelatedType, out ActivityRecord.RowSet rowSet);

        bool needsNewRow = HasUnsetRefs(rowSet);

        var row = needsNewRow
            ? ActivityDataAccess.CreateRow(Id, Number, OpportunityRelatedType, AccessBase.GetUniqueTimestamp())
            : rowSet.Rows.Last();

        if (needsNewRow)
        {
            rowSet.Rows.Add(row);
        }

        row[column] = value;
    }

    /// <summary>
    /// True when a new row is needed: there are no rows, the last row lacks a RefId, or the last
    /// row already has a RefNumber. Writing column 6 then column 7 fills one row, because the
    /// second write reuses the row whose RefNumber is still null. A further column 6 write then
    /// starts a new row.
    /// </summary>
    protected bool HasUnsetRefs(ActivityRecord.RowSet rowSet)
    {
        int count = rowSet.Rows.Count();

        if (count <= 0)
        {
            return true;
        }

        if (SecureRecordBase.IsNullValue(rowSet.Rows.Last().RefId))
        {
            return true;
        }

        if (!SecureRecordBase.IsNullValue(rowSet.Rows.Last().RefNumber))
        {
            return true;
        }

        return false;
    }

    public Func<ActivityDataAccess> Creator
    {
        get { return creator; }
        set { creator = value; }
    }

    /// <summary>
    /// Made once, on first access, by calling Creator, which must be set before then. The same
    /// instance and its command are reused afterwards.
    /// </summary>
    internal ActivityDataAccess Crud
    {
        get
        {
            if (crud == null)
            {
                crud = Creator();
            }

            return crud;
        }
    }

    /// <summary>
    /// The parameterless constructor starts with capacity 16.
    /// </summary>
    internal class RowSet : AccessFilter.RowSet<ActivityDataAccess.ActivityRow>
    {
        public RowSet() : base(16) {}

        public RowSet(IEnumerable<ActivityDataAccess.ActivityRow> rows) : base(rows) {}

        /// <summary>
        /// Clones each row's array, so edits to the copy's rows leave these rows unchanged.
        /// </summary>
        public ActivityRecord.RowSet CloneDeep()
        {
            return new ActivityRecord.RowSet(Rows.Select(row => row.Clone()));
        }
    }
}
