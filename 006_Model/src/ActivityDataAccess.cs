/*
 * Reads and writes related-record rows through one reusable command that comes from the base
 * class. Each write follows a configure-then-execute order. A Configure method resets the
 * parameters, declares one per Columns2 column and builds the SQL text from a string-table format.
 * InsertRow, DeleteRow or ExecuteDelete then only fill in parameter values and run the command, as
 * many times as needed. ReadRows builds its own SELECT text instead. ActivityRow holds one record
 * as a twelve-slot object array whose positions match the Columns2 indexes used by the Configure
 * methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;

class ActivityDataAccess : OpportunityLinkAccess
{
    /// <summary>
    /// Entity type passed to AllocateDefaultIdRange when a new row needs its DataMachineId and
    /// SequenceNumber.
    /// </summary>
    const short RelatedRecordsEntityType = 26;

    /// <summary>
    /// Passing false for requireFields skips the twelve RequireField calls below.
    /// </summary>
    public ActivityDataAccess(IAccessContext context, bool requireFields = true)
        : base(context, null, StringTableLoader.GetString(77162))
    {
        SearchMode = false;

        // Twelve fields are required, the same count as the slots of ActivityRow.
        if (requireFields)
        {
            RequireField(StringTableLoader.GetString(156738));
            RequireField(StringTableLoader.GetString(41054));
            RequireField(StringTableLoader.GetString(46814));
            RequireField(StringTableLoader.GetString(41070));
            RequireField(StringTableLoader.GetString(41077));
            RequireField(StringTableLoader.GetString(29200));
            RequireField(StringTableLoader.GetString(46210));
            RequireField(StringTableLoader.GetString(46228));
            RequireField(StringTableLoader.GetString(156756));
            RequireField(StringTableLoader.GetString(156764));
            RequireField(StringTableLoader.GetString(46094));
            RequireField(StringTableLoader.GetString(46192));
        }
    }

    /// <summary>
    /// Builds a new unsaved row. RecordId, DataMachineId, SequenceNumber, RefId, RefNumber,
    /// CreatorId and CreateDate stay DBNull, so InsertRow later allocates ids and fills in the
    /// creator and date. ActivityId is set to 0 here.
    /// </summary>
    public static ActivityDataAccess.ActivityRow CreateRow(string id, int number, int type, long stepId)
    {
        return new ActivityDataAccess.ActivityRow
        {
            Type = type,
            Id = id,
            Number = number,
            StepId = stepId,
            ActivityId = 0,
        };
    }

    /// <summary>
    /// Prepares the command for InsertRow and must run before any InsertRow call. Index 0, the
    /// record id, gets no parameter because InsertRow takes the record id from the ExecuteScalar
    /// result; the eleven other columns each get one.
    /// </summary>
    public void ConfigureInsert()
    {
        var dataMachineId = Columns2[1];
        var sequenceNumber = Columns2[2];
        var idColumn = Columns2[3];
        var numberColumn = Columns2[4];
        var typeColumn = Columns2[5];
        var refId = Columns2[6];
        var refNumber = Columns2[7];
        var stepId = Columns2[8];
        var activityId = Columns2[9];
        var creatorId = Columns2[10];
        var createDate = Columns2[11];

        // Clears the parameters of any earlier Configure call, because the same command object is
        // reused for delete, update and insert in turn.
        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(156768), dataMachineId);
        DeclareParameter(StringTableLoader.GetString(156782), sequenceNumber);
        DeclareParameter(StringTableLoader.GetString(156788), idColumn);
        DeclareParameter(StringTableLoader.GetString(156784), numberColumn);
        DeclareParameter(StringTableLoader.GetString(156796), typeColumn);
        DeclareParameter(StringTableLoader.GetString(156794), refId);
        DeclareParameter(StringTableLoader.GetString(156673), refNumber);
        DeclareParameter(StringTableLoader.GetString(156680), stepId);
        DeclareParameter(StringTableLoader.GetString(156694), activityId);
        DeclareParameter(StringTableLoader.GetString(156691), creatorId);
        DeclareParameter(StringTableLoader.GetString(156708), createDate);

        // Format slot 0 is the table name and slots 1 to 11 are the column names, in the same
        // order as the parameters declared above.
        Command.CommandText = string.Format(StringTableLoader.GetString(156717),
            ClauseContext.Name, dataMachineId.Name, sequenceNumber.Name, idColumn.Name, numberColumn.Name, typeColumn.Name,
            refId.Name, refNumber.Name, stepId.Name, activityId.Name, creatorId.Name, createDate.Name);
    }

    /// <summary>
    /// Allocates ids if needed, fills all eleven parameters and stores the scalar returned by the
    /// statement as RecordId. The row then has a key that a later save can match on.
    /// </summary>
    public void InsertRow(ActivityDataAccess.ActivityRow row)
    {
        AddRowParams(row, true);
        AddCreatorParams(row);
        row.RecordId = Command.ExecuteScalar();
    }

    /// <summary>
    /// Iterator: the SQL is built and run only when enumeration begins. The reader stays open until
    /// enumeration ends or is abandoned, so the shared command is busy meanwhile. The filter goes
    /// to AppendBlock2 and the sort to AppendBlock; LoadRows passes a null sort.
    /// </summary>
    public IEnumerable<ActivityDataAccess.ActivityRow> ReadRows(string filter, string sort)
    {
        StringBuilder sql = new StringBuilder(512);

        AppendSelect(sql);
        AppendTableHeader(sql);
        AppendBlock2(sql, filter);
        AppendBlock(sql, sort);

        Command.CommandText = sql.ToString();

        using (var reader = Command.ExecuteReader())
        {
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    var row = new ActivityDataAccess.ActivityRow();

                    // GetValues copies the record's columns by position into the row's own array,
                    // which the implicit object[] conversion exposes. Column order in the select
                    // decides which slot gets which value.
                    reader.GetValues(row);
                    yield return row;
                }
            }
        }
    }

    /// <summary>
    /// Works like ConfigureInsert but declares the record id as the first parameter and declares
    /// none for the creator or create date. Format slots 0 and 1 take the table's SQL text and its
    /// alias.
    /// </summary>
    public void ConfigureUpdate()
    {
        SecureRecordBase.DataColumn recordId = Columns2[0];
        SecureRecordBase.DataColumn dataMachineId = Columns2[1];
        SecureRecordBase.DataColumn sequenceNumber = Columns2[2];
        SecureRecordBase.DataColumn idColumn = Columns2[3];
        SecureRecordBase.DataColumn numberColumn = Columns2[4];
        SecureRecordBase.DataColumn typeColumn = Columns2[5];
        SecureRecordBase.DataColumn refId = Columns2[6];
        SecureRecordBase.DataColumn refNumber = Columns2[7];
        SecureRecordBase.DataColumn stepId = Columns2[8];
        SecureRecordBase.DataColumn activityId = Columns2[9];

        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(23076), recordId);
        DeclareParameter(StringTableLoader.GetString(156768), dataMachineId);
        DeclareParameter(StringTableLoader.GetString(156782), sequenceNumber);
        DeclareParameter(StringTableLoader.GetString(156788), idColumn);
        DeclareParameter(StringTableLoader.GetString(156784), numberColumn);
        DeclareParameter(StringTableLoader.GetString(156796), typeColumn);
        DeclareParameter(StringTableLoader.GetString(156794), refId);
        DeclareParameter(StringTableLoader.GetString(156673), refNumber);
        DeclareParameter(StringTableLoader.GetString(156680), stepId);
        DeclareParameter(StringTableLoader.GetString(156694), activityId);

        Command.CommandText = string.Format(StringTableLoader.GetString(137921),
            ClauseContext.ToSqlText(), ClauseContext.Alias,
            recordId.Name, dataMachineId.Name, sequenceNumber.Name, idColumn.Name, numberColumn.Name,
            typeColumn.Name, refId.Name, refNumber.Name, stepId.Name, activityId.Name);
    }

    /// <summary>
    /// Sets the record id and the ten row parameters declared by ConfigureUpdate, then runs the
    /// statement; SaveChanges calls it for changed rows after ConfigureUpdate. allocateIds is false
    /// here, so a DBNull DataMachineId is sent as DBNull.
    /// </summary>
    public void DeleteRow(ActivityDataAccess.ActivityRow row)
    {
        AddRecordIdParam(row);
        AddRowParams(row);
        Command.ExecuteNonQuery();
    }

    /// <summary>
    /// Declares only the record id parameter, for use with ExecuteDelete.
    /// </summary>
    public void ConfigureDeleteByKey()
    {
        SecureRecordBase.DataColumn recordId = Columns2[0];

        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(23076), recordId);

        Command.CommandText = string.Format(StringTableLoader.GetString(22815), ClauseContext.ToSqlText(), ClauseContext.Alias, recordId.Name);
    }

    /// <summary>
    /// Needs ConfigureDeleteByKey first; only the record id parameter is set.
    /// </summary>
    public void ExecuteDelete(ActivityDataAccess.ActivityRow row)
    {
        AddRecordIdParam(row);
        Command.ExecuteNonQuery();
    }

    protected void AddRecordIdParam(ActivityDataAccess.ActivityRow row)
    {
        SetParameterValue(StringTableLoader.GetString(23076), row.RecordId);
    }

    /// <summary>
    /// Fills the row-field parameters and also writes back into the caller's row: allocated ids,
    /// and 0 for a missing StepId or ActivityId.
    /// </summary>
    protected void AddRowParams(ActivityDataAccess.ActivityRow row, bool allocateIds = false)
    {
        // The loop repeats until DataMachineId is non-null, so a single allocation that returns a
        // value ends it. Ids are allocated only on insert; after ApplyKey resets them to DBNull,
        // the next insert allocates new ones.
        if (allocateIds) while (SecureRecordBase.IsNullValue(row.DataMachineId))
        {
            long dataMachineId = 0, sequenceNumber = 0;

            AccessBase.AllocateDefaultIdRange(Command.Transaction, RelatedRecordsEntityType, out dataMachineId, out sequenceNumber);
            row.DataMachineId = dataMachineId;
            row.SequenceNumber = sequenceNumber;
        }

        SetParameterValue(StringTableLoader.GetString(156768), row.DataMachineId);
        SetParameterValue(StringTableLoader.GetString(156782), row.SequenceNumber);
        SetParameterValue(StringTableLoader.GetString(156788), row.Id);
        SetParameterValue(StringTableLoader.GetString(156784), row.Number);
        SetParameterValue(StringTableLoader.GetString(156796), row.Type);
        SetParameterValue(StringTableLoader.GetString(156794), row.RefId);
        SetParameterValue(StringTableLoader.GetString(156673), row.RefNumber);

        // A DBNull StepId becomes 0 before it is sent, and the row keeps the 0.
        if (SecureRecordBase.IsNullValue(row.StepId)) row.StepId = 0;

        SetParameterValue(StringTableLoader.GetString(156680), row.StepId);

        if (SecureRecordBase.IsNullValue(row.ActivityId)) row.ActivityId = 0;

        SetParameterValue(StringTableLoader.GetString(156694), row.ActivityId);
    }

    /// <summary>
    /// Defaults a missing creator to the current user id and a missing create date to the context's
    /// Now. Values already present, for example in a cloned row, are kept.
    /// </summary>
    protected void AddCreatorParams(ActivityDataAccess.ActivityRow row)
    {
        if (SecureRecordBase.IsNullValue(row.CreatorId))
        {
            row.CreatorId = SecureRecordBase.DataColumn.BoxString(Context.CurrentUserId);
        }

        SetParameterValue(StringTableLoader.GetString(156691), row.CreatorId);

        if (SecureRecordBase.IsNullValue(row.CreateDate))
        {
            row.CreateDate = Context.DateTimeContext.Now;
        }

        SetParameterValue(StringTableLoader.GetString(156708), row.CreateDate);
    }

    /// <summary>
    /// One record as a fixed array of twelve objects. The properties and the indexer are views over
    /// that array, and DBNull means no value.
    /// </summary>
    public class ActivityRow
    {
        protected object[] values;

        public object RecordId { get { return values[0]; } set { values[0] = value; } }
        public object DataMachineId { get { return values[1]; } set { values[1] = value; } }
        public object SequenceNumber { get { return values[2]; } set { values[2] = value; } }
        public object Id { get { return values[3]; } set { values[3] = value; } }
        public object Number { get { return values[4]; } set { values[4] = value; } }
        public object Type { get { return values[5]; } set { values[5] = value; } }
        public object RefId { get { return values[6]; } set { values[6] = value; } }
        public object RefNumber { get { return values[7]; } set { values[7] = value; } }
        public object StepId { get { return values[8]; } set { values[8] = value; } }
        public object ActivityId { get { return values[9]; } set { values[9] = value; } }
        public object CreatorId { get { return values[10]; } set { values[10] = value; } }
        public object CreateDate { get { return values[11]; } set { values[11] = value; } }

        public ActivityRow()
        {
            this.values = new object[] {
                System.DBNull.Value, // RecordId
                System.DBNull.Value, // DataMachineId
                System.DBNull.Value, // SequenceNumber
                System.DBNull.Value, // Id
                System.DBNull.Value, // Number
                System.DBNull.Value, // Type
                System.DBNull.Value, // RefId
                System.DBNull.Value, // RefNumber
                System.DBNull.Value, // StepId
                System.DBNull.Value, // ActivityId
                System.DBNull.Value, // CreatorId
                System.DBNull.Value, // CreateDate
            };
        }

        /// <summary>
        /// Wraps the given array without copying it; Clone passes in a fresh copy.
        /// </summary>
        protected ActivityRow(object[] values)
        {
            this.values = values;
        }

        /// <summary>
        /// The index is the slot number. ActivityRecord uses it with column numbers supplied by its
        /// callers.
        /// </summary>
        public object this[int idx]
        {
            get { return values[idx]; }
            set { values[idx] = value; }
        }

        /// <summary>
        /// Returns the live array, not a copy, so whatever fills the returned array fills the row.
        /// </summary>
        public static implicit operator object[] (ActivityRow row)
        {
            return row.values;
        }

        /// <summary>
        /// The array is copied, but the objects in its slots are shared between the original and
        /// the clone.
        /// </summary>
        public ActivityRow Clone()
        {
            return new ActivityRow((object[])values.Clone());
        }

        /// <summary>
        /// Value equality over all slots in order, using each element's Equals, so two separately
        /// read rows compare equal when every column matches. SaveChanges uses this to decide
        /// whether a row with the same RecordId has changed.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj) return true;
            if (obj == null) return false;

            // Two objects with different types cannot be equal.
            var other = obj as ActivityRow;

            if (other == null) return false;
            if (values.Length != other.values.Length) return false;

            // Try to compare the two objects.
            return values.SequenceEqual(other.values);
        }

        /// <summary>
        /// Combines the slot hashes with the 19/31 multiply-add scheme. The multiplication can
        /// overflow, which wraps silently in C#'s default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 19;

            foreach (var value in values)
                hash = hash * 31 + value.GetHashCode();

            return hash;
        }
    }
}
