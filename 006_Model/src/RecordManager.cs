/*
 * Maps one database table's rows onto Record2 objects, a 31-slot array wrapper, and runs the
 * select, insert, update and delete commands for them through the base class's shared Command. The
 * Build methods each reset Command's parameters and replace its text, filling a format string from
 * the string table with ClauseContext values and column names. InsertRecord, UpdateRecord and
 * DeleteRecord run whatever text and parameters Command holds when called, so the matching Build
 * method must run first. ReadRecords instead builds its own text from a filter and sort order and
 * streams the rows lazily.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;

internal class RecordManager : OpportunityLinkAccess
{
    /// <summary>
    /// The base receives a null second argument and a table-loaded string; SearchMode is turned off
    /// and OnBeforeBuild(true) runs here, before any Build method can touch Command.
    /// </summary>
    public RecordManager(IAccessContext context)
     : base(context, null, StringTableLoader.GetString(77162))
    {
        SearchMode = false;
        OnBeforeBuild(true);
    }

    /// <summary>
    /// Columns2 is read at indexes 1 to 9, skipping index 0, so Columns2 must hold at least ten
    /// entries or the indexer fails before Command changes.
    /// </summary>
    public void BuildSelectCommand()
    {
        SecureRecordBase.DataColumn column1 = Columns2[1];
        SecureRecordBase.DataColumn column2 = Columns2[2];
        SecureRecordBase.DataColumn column3 = Columns2[3];
        SecureRecordBase.DataColumn column4 = Columns2[4];
        SecureRecordBase.DataColumn column5 = Columns2[5];
        SecureRecordBase.DataColumn column6 = Columns2[6];
        SecureRecordBase.DataColumn column7 = Columns2[7];
        SecureRecordBase.DataColumn column8 = Columns2[8];
        SecureRecordBase.DataColumn column9 = Columns2[9];
        DeclareColumnParameters(column1, column2, column3, column4, column5, column6, column7, column8, column9);
        // The format string gets ClauseContext.Name as {0} and the nine column names as {1} to
        // {9}, in the same order the parameters were declared.
        Command.CommandText = string.Format(StringTableLoader.GetString(137542), new object[]
        {
            ClauseContext.Name,
            column1.Name,
            column2.Name,
            column3.Name,
            column4.Name,
            column5.Name,
            column6.Name,
            column7.Name,
            column8.Name,
            column9.Name
        });
    }

    /// <summary>
    /// Runs the insert hook, then the save hook, then the scalar query. The transaction is passed
    /// only to OnRecordInserting and not attached to Command here.
    /// </summary>
    public void InsertRecord(Record2 record, SqlTransaction transaction)
    {
        OnRecordInserting(record, transaction);
        OnRecordSaving(record);
        // ExecuteScalar returns the first column of the first row, or null when the command
        // returns no rows, and that value overwrites slot 0 of the record.
        record.RecordId = Command.ExecuteScalar();
    }

    /// <summary>
    /// Because this is an iterator, nothing here, not even setting CommandText, runs until the
    /// caller starts enumerating. A Build call made between getting the sequence and enumerating it
    /// will have its text replaced.
    /// </summary>
    public IEnumerable<Record2> ReadRecords(string filter, string sortOrder)
    {
        StringBuilder sql = new StringBuilder(512);
        AppendSelect(sql);
        AppendTableHeader(sql);
        // filter and sortOrder go straight into the SQL builder, in that order, after the select
        // list and table header.
        AppendBlock2(sql, filter);
        AppendBlock(sql, sortOrder);
        Command.CommandText = sql.ToString();
        // The reader lives inside the iterator, so it stays open until enumeration finishes or the
        // enumerator is disposed, and Command cannot run another reader meanwhile.
        using (SqlDataReader reader = Command.ExecuteReader())
        {
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    Record2 record = new Record2();
                    // The implicit conversion hands GetValues the record's own backing array, so
                    // each row is written directly into the record. GetValues copies no more
                    // values than the shorter of the row's column count and the array length of
                    // 31.
                    reader.GetValues(record);
                    yield return record;
                }
            }
        }
    }

    public void BuildAliasedSelectCommand()
    {
        SecureRecordBase.DataColumn column1 = Columns2[1];
        SecureRecordBase.DataColumn column2 = Columns2[2];
        SecureRecordBase.DataColumn column3 = Columns2[3];
        SecureRecordBase.DataColumn column4 = Columns2[4];
        SecureRecordBase.DataColumn column5 = Columns2[5];
        SecureRecordBase.DataColumn column6 = Columns2[6];
        SecureRecordBase.DataColumn column7 = Columns2[7];
        SecureRecordBase.DataColumn column8 = Columns2[8];
        SecureRecordBase.DataColumn column9 = Columns2[9];
        DeclareColumnParameters(column1, column2, column3, column4, column5, column6, column7, column8, column9);
        // Here {0} is the clause's SQL text, {1} its alias and {2} to {10} the nine column names,
        // so this format string's placeholders are shifted by one compared with
        // BuildSelectCommand.
        Command.CommandText = string.Format(StringTableLoader.GetString(137292), new object[]
        {
            ClauseContext.ToSqlText(),
            ClauseContext.Alias,
            column1.Name,
            column2.Name,
            column3.Name,
            column4.Name,
            column5.Name,
            column6.Name,
            column7.Name,
            column8.Name,
            column9.Name
        });
    }

    /// <summary>
    /// Calls OnRecordRemoving and then OnRecordSaving before executing Command, which must already
    /// hold text and parameters from a Build call.
    /// </summary>
    public void UpdateRecord(Record2 record)
    {
        OnRecordRemoving(record);
        OnRecordSaving(record);
        Command.ExecuteNonQuery();
    }

    /// <summary>
    /// Declares only the first two parameters, reusing the same two string-table names that
    /// DeclareColumnParameters uses for columns 1 and 2.
    /// </summary>
    public void BuildLookupCommand()
    {
        SecureRecordBase.DataColumn column1 = Columns2[1];
        SecureRecordBase.DataColumn column2 = Columns2[2];
        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(137601), column1);
        DeclareParameter(StringTableLoader.GetString(137615), column2);
        Command.CommandText = string.Format(StringTableLoader.GetString(139126), new object[]
        {
            ClauseContext.ToSqlText(),
            ClauseContext.Alias,
            column1.Name,
            column2.Name
        });
    }

    /// <summary>
    /// Runs the removal hook and then executes whatever command is currently on Command. The record
    /// itself is not read here.
    /// </summary>
    public void DeleteRecord(Record2 record)
    {
        OnRecordRemoving(record);
        Command.ExecuteNonQuery();
    }

    protected void OnRecordRemoving(Record2 record)
    {
    }

    protected void OnRecordInserting(Record2 record, SqlTransaction transaction)
    {
    }

    protected void OnRecordSaving(Record2 record)
    {
    }

    private void DeclareColumnParameters(
        SecureRecordBase.DataColumn column1,
        SecureRecordBase.DataColumn column2,
        SecureRecordBase.DataColumn column3,
        SecureRecordBase.DataColumn column4,
        SecureRecordBase.DataColumn column5,
        SecureRecordBase.DataColumn column6,
        SecureRecordBase.DataColumn column7,
        SecureRecordBase.DataColumn column8,
        SecureRecordBase.DataColumn column9)
    {
        // Clearing first keeps parameters from an earlier Build call from piling up on the shared
        // Command. The nine declarations keep a fixed name-to-column pairing.
        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(137601), column1);
        DeclareParameter(StringTableLoader.GetString(137615), column2);
        DeclareParameter(StringTableLoader.GetString(137621), column3);
        DeclareParameter(StringTableLoader.GetString(137628), column4);
        DeclareParameter(StringTableLoader.GetString(137627), column5);
        DeclareParameter(StringTableLoader.GetString(137634), column6);
        DeclareParameter(StringTableLoader.GetString(137641), column7);
        DeclareParameter(StringTableLoader.GetString(137648), column8);
        DeclareParameter(StringTableLoader.GetString(137663), column9);
    }

    /// <summary>
    /// Each property reads or writes one fixed slot: slot 0 is RecordId and slots 1 to 30 follow
    /// the property order. The indexer and the array conversion reach the same storage without a
    /// name.
    /// </summary>
    public class Record2
    {
        private const int FieldCount = 31;

        protected object[] values;

        public object RecordId
        {
            get { return values[0]; }
            set { values[0] = value; }
        }

        public object DataMachineId
        {
            get { return values[1]; }
            set { values[1] = value; }
        }

        public object SequenceNumber
        {
            get { return values[2]; }
            set { values[2] = value; }
        }

        public object OppId
        {
            get { return values[3]; }
            set { values[3] = value; }
        }

        public object OppNumber
        {
            get { return values[4]; }
            set { values[4] = value; }
        }

        public object StepId
        {
            get { return values[5]; }
            set { values[5] = value; }
        }

        public object ActivityId
        {
            get { return values[6]; }
            set { values[6] = value; }
        }

        public object Type
        {
            get { return values[7]; }
            set { values[7] = value; }
        }

        public object ClientId
        {
            get { return values[8]; }
            set { values[8] = value; }
        }

        public object ContactNumber
        {
            get { return values[9]; }
            set { values[9] = value; }
        }

        public object Status
        {
            get { return values[10]; }
            set { values[10] = value; }
        }

        public object Duration
        {
            get { return values[11]; }
            set { values[11] = value; }
        }

        public object Cost
        {
            get { return values[12]; }
            set { values[12] = value; }
        }

        public object StartDate
        {
            get { return values[13]; }
            set { values[13] = value; }
        }

        public object EndDate
        {
            get { return values[14]; }
            set { values[14] = value; }
        }

        public object StartTime
        {
            get { return values[15]; }
            set { values[15] = value; }
        }

        public object IconType
        {
            get { return values[16]; }
            set { values[16] = value; }
        }

        public object Alarm
        {
            get { return values[17]; }
            set { values[17] = value; }
        }

        public object AlarmLeadMin
        {
            get { return values[18]; }
            set { values[18] = value; }
        }

        public object RespMemId
        {
            get { return values[19]; }
            set { values[19] = value; }
        }

        public object WithRoleId
        {
            get { return values[20]; }
            set { values[20] = value; }
        }

        public object Priority
        {
            get { return values[21]; }
            set { values[21] = value; }
        }

        public object StandingId
        {
            get { return values[22]; }
            set { values[22] = value; }
        }

        public object Score
        {
            get { return values[23]; }
            set { values[23] = value; }
        }

        public object MesName
        {
            get { return values[24]; }
            set { values[24] = value; }
        }

        public object CreatorId
        {
            get { return values[25]; }
            set { values[25] = value; }
        }

        public object CreateDate
        {
            get { return values[26]; }
            set { values[26] = value; }
        }

        public object FollowUpTask
        {
            get { return values[27]; }
            set { values[27] = value; }
        }

        public object OppType
        {
            get { return values[28]; }
            set { values[28] = value; }
        }

        public object NotReserved
        {
            get { return values[29]; }
            set { values[29] = value; }
        }

        public object Description
        {
            get { return values[30]; }
            set { values[30] = value; }
        }

        /// <summary>
        /// Every slot starts as DBNull.Value, not null, so an unset field stays database NULL. Two
        /// freshly built records compare equal because DBNull.Value is a single shared instance.
        /// </summary>
        public Record2()
        {
            values = new object[FieldCount];
            for (int index = 0; index < values.Length; index++)
            {
                values[index] = DBNull.Value;
            }
        }

        /// <summary>
        /// Adopts the given array without copying it, so the caller and the record then share
        /// storage.
        /// </summary>
        protected Record2(object[] values)
        {
            this.values = values;
        }

        public object this[int idx]
        {
            get { return values[idx]; }
            set { values[idx] = value; }
        }

        /// <summary>
        /// Returns the live array, not a copy. Writes through it change the record, which is how
        /// ReadRecords fills records.
        /// </summary>
        public static implicit operator object[](Record2 record)
        {
            return record.values;
        }

        public Record2 Clone()
        {
            // Array.Clone copies only the slots, so the clone has its own array but points to the
            // same value objects as the original.
            return new Record2((object[])values.Clone());
        }

        /// <summary>
        /// Checks run in this order: same reference, null, other type, array length, then
        /// slot-by-slot comparison with each element's Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj == null)
            {
                return false;
            }
            Record2 other = obj as Record2;
            if (other == null)
            {
                return false;
            }
            if (values.Length != other.values.Length)
            {
                return false;
            }
            return values.SequenceEqual(other.values);
        }

        /// <summary>
        /// Folds the slots in order. With two slots whose hashes are a and b, the result is (19*31
        /// + a)*31 + b = 18259 + 31a + b. The hash changes whenever a slot changes, so a record
        /// should not be changed while it is used as a dictionary or set key.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 19;
            foreach (object value in values)
            {
                hash = hash * 31 + value.GetHashCode();
            }
            return hash;
        }
    }
}
