/*
 * Reads process stage setup rows. EnumerateStages writes the select list, the table header and two
 * filter blocks into one SQL string, runs it on the inherited Command and yields one
 * ProcessStageRow for each record. A ProcessStageRow is a 10-slot object array that the reader
 * fills in place through its implicit object[] conversion. The static factories build rows with
 * only the process id and number set, leaving every other slot as DBNull.Value.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;

internal class ProcessStageQuery : ProcessStageSetupSqlBuilder
{
    /// <summary>
    /// SearchMode is cleared before OnBeforeBuild(true), as in ActivityQuery.
    /// </summary>
    public ProcessStageQuery(IAccessContext context) : base(context, null, StringTableLoader.GetString(17144))
    {
        SearchMode = false;
        OnBeforeBuild(true);
    }

    /// <summary>
    /// This is an iterator, so the SQL is built and run only when enumeration starts. The reader
    /// stays open until enumeration ends or the enumerator is disposed. The blocks are appended in
    /// a fixed order: the stage id filter, then the stage name filter. GetValues copies only as
    /// many values as fit the row's 10 slots, and each record gets a new row, so callers may keep
    /// the rows they receive.
    /// </summary>
    public IEnumerable<ProcessStageRow> EnumerateStages(string stageId, string stageName)
    {
        StringBuilder sql = new StringBuilder(512);
        AppendSelect(sql);
        AppendTableHeader(sql);
        AppendBlock2(sql, stageId);
        AppendBlock(sql, stageName);
        Command.CommandText = sql.ToString();
        using (SqlDataReader reader = Command.ExecuteReader())
        {
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    ProcessStageRow row = new ProcessStageRow();
                    reader.GetValues(row);
                    yield return row;
                }
            }
        }
    }

    /// <summary>
    /// Sets slot 0 to the process id and slot 1 to the number, the same layout that
    /// CreateStageRowFromKey fills from a key's Id and Number.
    /// </summary>
    public static ProcessStageRow CreateStageRow(string processId, int processNumber)
    {
        return new ProcessStageRow(processId, processNumber);
    }

    public static ProcessStageRow CreateStageRowFromKey(ProcessStageSetupKey key)
    {
        return new ProcessStageRow(key.Id, key.Number);
    }

    /// <summary>
    /// Slots run from 0 (ProcessId) to 9 (Tag), in the column order the generated SELECT must
    /// produce.
    /// </summary>
    public class ProcessStageRow
    {
        protected object[] Values;

        public object ProcessId
        {
            get { return Values[0]; }

            set { Values[0] = value; }
        }

        public object ProcessNumber
        {
            get { return Values[1]; }

            set { Values[1] = value; }
        }

        public object Name
        {
            get { return Values[2]; }

            set { Values[2] = value; }
        }

        public object Sequence
        {
            get { return Values[3]; }

            set { Values[3] = value; }
        }

        public object TargetAge
        {
            get { return Values[4]; }

            set { Values[4] = value; }
        }

        public object CreateDate
        {
            get { return Values[5]; }

            set { Values[5] = value; }
        }

        public object CreatorId
        {
            get { return Values[6]; }

            set { Values[6] = value; }
        }

        public object LastModifyDate
        {
            get { return Values[7]; }

            set { Values[7] = value; }
        }

        public object ModifiedById
        {
            get { return Values[8]; }

            set { Values[8] = value; }
        }

        public object Tag
        {
            get { return Values[9]; }

            set { Values[9] = value; }
        }

        /// <summary>
        /// Every slot starts as DBNull.Value, so unread columns look like database nulls.
        /// </summary>
        public ProcessStageRow()
        {
            Values = new object[10]
            {
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value
            };
        }

        public ProcessStageRow(string processId, int processNumber)
        {
            Values = new object[10]
            {
                processId,
                processNumber,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value
            };
        }

        /// <summary>
        /// Keeps the caller's array without copying it. Clone uses this constructor.
        /// </summary>
        protected ProcessStageRow(object[] values)
        {
            Values = values;
        }

        public object this[int idx]
        {
            get { return Values[idx]; }

            set { Values[idx] = value; }
        }

        /// <summary>
        /// Returns the backing array itself, which lets reader.GetValues write straight into the
        /// row.
        /// </summary>
        public static implicit operator object[](ProcessStageRow row)
        {
            return row.Values;
        }

        /// <summary>
        /// A shallow copy: the array is new, but its elements are the same objects.
        /// </summary>
        public ProcessStageRow Clone()
        {
            return new ProcessStageRow((object[])Values.Clone());
        }

        /// <summary>
        /// Two rows are equal when their arrays have the same length and SequenceEqual finds each
        /// pair of elements equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            if (obj == null)
                return false;
            ProcessStageRow other = obj as ProcessStageRow;
            if (other == null)
                return false;
            if (Values.Length != other.Values.Length)
                return false;
            return Values.SequenceEqual(other.Values);
        }

        /// <summary>
        /// Combines the element hashes as hash*31 + element, starting from 19, in the same way as
        /// ActivityRow.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 19;
            foreach (object value in Values)
                hash = hash * 31 + value.GetHashCode();
            return hash;
        }
    }
}
