/*
 * Reads and writes rows of the column-setup table through the builder's single SqlCommand. Each
 * write follows a prepare-then-run order: a Prepare method resets and declares the parameters
 * against Columns2 and sets CommandText, and the matching method then fills the values and
 * executes. InsertRecord fills the parameters that PrepareSelectCommand declares, SaveRecord those
 * of PrepareInsertCommand, and DeleteRecord the one from PrepareDeleteCommand. ColumnSetupRow
 * keeps a row as nine object slots whose positions match the Columns2 indices used here and the
 * reader's column order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

using Valraria.Model;

internal class ColumnSetupStore : ColumnSchemaBuilder
{
    /// <summary>
    /// No SqlCommand is passed, search mode is turned off, and the full field set is registered
    /// before any Prepare method indexes Columns2.
    /// </summary>
    public ColumnSetupStore(IAccessContext accessContext)
            : base(accessContext, null, StringTableLoader.GetString(17144))
    {
        SearchMode = false;
        OnBeforeBuild(true);
    }

    /// <summary>
    /// Declares parameters for slots 1 to 8, leaving out the record id in slot 0. InsertRecord sets
    /// exactly this set.
    /// </summary>
    public void PrepareSelectCommand()
    {
        SecureRecordBase.DataColumn id = Columns2[1];
        SecureRecordBase.DataColumn idx = Columns2[2];
        SecureRecordBase.DataColumn code = Columns2[3];
        SecureRecordBase.DataColumn reference = Columns2[4];
        SecureRecordBase.DataColumn header = Columns2[5];
        SecureRecordBase.DataColumn width = Columns2[6];
        SecureRecordBase.DataColumn template = Columns2[7];
        SecureRecordBase.DataColumn flags = Columns2[8];

        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(79128), id);
        DeclareParameter(StringTableLoader.GetString(79142), idx);
        DeclareParameter(StringTableLoader.GetString(79149), code);
        DeclareParameter(StringTableLoader.GetString(22183), reference);
        DeclareParameter(StringTableLoader.GetString(79146), header);
        DeclareParameter(StringTableLoader.GetString(79159), width);
        DeclareParameter(StringTableLoader.GetString(22205), template);
        DeclareParameter(StringTableLoader.GetString(79164), flags);

        Command.CommandText = string.Format(StringTableLoader.GetString(79161),
                    ClauseContext.Name, id.Name, idx.Name, code.Name, reference.Name, header.Name, width.Name, template.Name, flags.Name);
    }

    /// <summary>
    /// Sets all eight value parameters, including ColumnSetUpId, then stores the ExecuteScalar
    /// result in RecordId.
    /// </summary>
    public void InsertRecord(ColumnSetupRow r)
    {
        ColumnSetupRow current = r;
        bool insert = true;

        SetRecordParameters(current, insert);

        r.RecordId = Command.ExecuteScalar();
    }

    /// <summary>
    /// As an iterator, nothing runs until enumeration starts, and the reader stays open until the
    /// loop ends or the enumerator is disposed. The query overwrites Command.CommandText, so call a
    /// Prepare method again before the next write.
    /// </summary>
    public IEnumerable<ColumnSetupRow> ReadRecords(string filter, string orderBy)
    {
        StringBuilder query = new StringBuilder(512);

        AppendSelect(query);
        AppendTableHeader(query);
        AppendBlock2(query, filter);
        AppendBlock(query, orderBy);

        Command.CommandText = query.ToString();

        using (SqlDataReader reader = Command.ExecuteReader())
        {
            // An empty result ends the sequence without reading any row.
            if (!reader.HasRows)
                yield break;

            while (reader.Read())
            {
                ColumnSetupRow v = new ColumnSetupRow();
                // The implicit conversion hands GetValues the row's own array. GetValues copies as
                // many columns as fit, so the values land in the row in select order.
                reader.GetValues(v);
                yield return v;
            }
        }
    }

    /// <summary>
    /// Declares the record id (slot 0) plus slots 2 to 8, skipping slot 1. SaveRecord fills exactly
    /// this set.
    /// </summary>
    public void PrepareInsertCommand()
    {
        SecureRecordBase.DataColumn recId = Columns2[0];
        SecureRecordBase.DataColumn idx = Columns2[2];
        SecureRecordBase.DataColumn code = Columns2[3];
        SecureRecordBase.DataColumn reference = Columns2[4];
        SecureRecordBase.DataColumn header = Columns2[5];
        SecureRecordBase.DataColumn width = Columns2[6];
        SecureRecordBase.DataColumn template = Columns2[7];
        SecureRecordBase.DataColumn flags = Columns2[8];

        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(78894), recId);
        DeclareParameter(StringTableLoader.GetString(79142), idx);
        DeclareParameter(StringTableLoader.GetString(79149), code);
        DeclareParameter(StringTableLoader.GetString(22183), reference);
        DeclareParameter(StringTableLoader.GetString(79146), header);
        DeclareParameter(StringTableLoader.GetString(79159), width);
        DeclareParameter(StringTableLoader.GetString(22205), template);
        DeclareParameter(StringTableLoader.GetString(79164), flags);

        Command.CommandText = string.Format(StringTableLoader.GetString(78900),
                    ClauseContext.ToSqlText(), ClauseContext.Alias, recId.Name, idx.Name, code.Name, reference.Name, header.Name, width.Name, template.Name, flags.Name);
    }

    /// <summary>
    /// The false flag skips ColumnSetUpId, which PrepareInsertCommand does not declare.
    /// </summary>
    public void SaveRecord(ColumnSetupRow r)
    {
        ColumnSetupRow current = r;

        SetRecordIdParameter(current);
        SetRecordParameters(r, false);

        Command.ExecuteNonQuery();
    }

    /// <summary>
    /// Only the record-id parameter is declared, which is all that DeleteRecord sets.
    /// </summary>
    public void PrepareDeleteCommand()
    {
        SecureRecordBase.DataColumn recId = Columns2[0];

        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(78894), recId);

        Command.CommandText = string.Format(StringTableLoader.GetString(76484), ClauseContext.ToSqlText(), ClauseContext.Alias, recId.Name);
    }

    public void DeleteRecord(ColumnSetupRow r)
    {
        SetRecordIdParameter(r);
        Command.ExecuteNonQuery();
    }

    /// <summary>
    /// When all is false, the ColumnSetUpId parameter is left untouched and only the seven other
    /// values are set.
    /// </summary>
    protected void SetRecordParameters(ColumnSetupRow r, bool all)
    {
        ColumnSetupRow current = r;
        bool x = all;

        if (x)
            SetParameterValue(StringTableLoader.GetString(79128), current.ColumnSetUpId);
        SetParameterValue(StringTableLoader.GetString(79142), current.ColumnIdx);
        SetParameterValue(StringTableLoader.GetString(79149), current.FieldCode);
        SetParameterValue(StringTableLoader.GetString(22183), current.FieldRef);
        SetParameterValue(StringTableLoader.GetString(79146), current.ColumnHeader);
        SetParameterValue(StringTableLoader.GetString(79159), current.ColumnWidth);
        SetParameterValue(StringTableLoader.GetString(22205), current.ColumnTemplate);
        SetParameterValue(StringTableLoader.GetString(79164), current.ColumnFlags);
    }

    protected void SetRecordIdParameter(ColumnSetupRow r)
    {
        SetParameterValue(StringTableLoader.GetString(78894), r.RecordId);
    }

    /// <summary>
    /// Counts the registered columns in Columns2, not rows in the table.
    /// </summary>
    public int GetRecordCount() => Columns2.Count;

    /// <summary>
    /// For example, CreateRecord(4, 2) puts boxed 4 in ColumnSetUpId and 2 in ColumnIdx, and every
    /// other slot is DBNull.Value.
    /// </summary>
    public static ColumnSetupRow CreateRecord(int col, int idx)
    {
        return new ColumnSetupRow(col, idx);
    }

    public class ColumnSetupRow
    {
        /// <summary>
        /// Both public constructors fill unset slots with DBNull.Value rather than null, so the
        /// values can go straight into SQL parameters.
        /// </summary>
        protected object[] values;

        public object RecordId { get => values[0]; set => values[0] = value; }
        public object ColumnSetUpId { get => values[1]; set => values[1] = value; }
        public object ColumnIdx { get => values[2]; set => values[2] = value; }
        public object FieldCode { get => values[3]; set => values[3] = value; }
        public object FieldRef { get => values[4]; set => values[4] = value; }
        public object ColumnHeader { get => values[5]; set => values[5] = value; }
        public object ColumnWidth { get => values[6]; set => values[6] = value; }
        public object ColumnTemplate { get => values[7]; set => values[7] = value; }
        public object ColumnFlags { get => values[8]; set => values[8] = value; }

        public ColumnSetupRow()
        {
            values = new object[] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
                                 DBNull.Value, DBNull.Value };
        }
        public ColumnSetupRow(int col, int idx)
        {
            values = new object[] { DBNull.Value,  col, idx, DBNull.Value,DBNull.Value,DBNull.Value,DBNull.Value,
                                 DBNull.Value,DBNull.Value };
        }
        protected ColumnSetupRow(object[] array)
        {
            values = array;
        }

        /// <summary>
        /// Gives raw access by position; an index outside the array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public object this[int idx]
        {
            get=> values[idx];
            set=> values[idx] = value;
        }

        /// <summary>
        /// Returns the internal array itself, not a copy, so writes through it change the row;
        /// ReadRecords relies on this.
        /// </summary>
        public static implicit operator object[](ColumnSetupRow r) => r.values;

        public void ClearValues()
        {
            for (int i = 0; i < values.Length; i++)
                values[i] = DBNull.Value;
        }

        /// <summary>
        /// Array.Clone is shallow: the new row gets its own array, so setting a slot on one row
        /// does not affect the other.
        /// </summary>
        public ColumnSetupRow CloneRecord()
        {
            return new ColumnSetupRow((object[])values.Clone());
        }

        /// <summary>
        /// Rows are equal when their arrays have the same length and each pair of slots is equal by
        /// Equals. Boxed numbers compare by value and DBNull.Value equals itself, so two fresh rows
        /// are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            if (obj == null)
                return false;

            if (!(obj is ColumnSetupRow other))
                return false;

            if (values.Length != other.values.Length)
                return false;

            return values.SequenceEqual(other.values);
        }

        /// <summary>
        /// Starts at 19 and folds in each slot as hash*31 plus the slot's hash, so rows that Equals
        /// treats as equal hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 19;
            foreach (var obj in values)
            {
                hash = hash * 31 + obj.GetHashCode();
            }
            return hash;
        }
    }
}
