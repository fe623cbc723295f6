/*
 * Maps process stage rows between a SQL command and an eleven-slot record object. Each Build
 * method declares the parameters it needs against entries of Columns2 and formats the command text
 * from a string-table template. The matching execute method then fills those parameters from a
 * ProcessStageRecord under the same string-table keys: BuildStageSelect pairs with InsertStage,
 * BuildProcessSelect with UpdateStage, and BuildProcessLookup with DeleteProcess. ReadStages
 * builds its own text from the inherited Append helpers and streams the rows back as records. The
 * record's slot numbers match the Columns2 indices the Build methods use, so slot 5 and
 * Columns2[5] both hold the process id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using Valraria.Model;
using Valraria.Model.Query;

/// <summary>
/// The instance keeps one inherited Command whose text each Build method and ReadStages replace, so
/// the last of these called decides what the next execute method runs.
/// </summary>
internal class ProcessStageAccess3 : SalesStageMapper
{
    /// <summary>
    /// Passes the context, a null second argument and a string-table name to the base, then sets
    /// SearchMode off before calling OnBeforeBuild(true), the same order SamlConfigTable uses.
    /// </summary>
    public ProcessStageAccess3(IAccessContext c)
        : base(c, null, StringTableLoader.GetString(96647))
    {
        SearchMode = false;
        OnBeforeBuild(true);
    }

    public void BuildStageSelect()
    {
        // Columns2 indices 1 to 10 line up with record slots 1 to 10; index 0, the record id, gets
        // no parameter in this command.
        SecureRecordBase.DataColumn stageId = Columns2[1];
        SecureRecordBase.DataColumn stageNumber = Columns2[2];
        SecureRecordBase.DataColumn originalProcessId = Columns2[3];
        SecureRecordBase.DataColumn originalProcessNumber = Columns2[4];
        SecureRecordBase.DataColumn processId = Columns2[5];
        SecureRecordBase.DataColumn processNumber = Columns2[6];
        SecureRecordBase.DataColumn elapsedDays = Columns2[7];
        SecureRecordBase.DataColumn description = Columns2[8];
        SecureRecordBase.DataColumn probabilityClose = Columns2[9];
        SecureRecordBase.DataColumn targetAge = Columns2[10];

        ResetCommandParameters();
        // These keys are the ones AddStageParameters passes to SetParameterValue when d is true,
        // so InsertStage can fill every parameter declared here.
        DeclareParameter(StringTableLoader.GetString(145953), stageId);
        DeclareParameter(StringTableLoader.GetString(145961), stageNumber);
        DeclareParameter(StringTableLoader.GetString(145969), originalProcessId);
        DeclareParameter(StringTableLoader.GetString(145978), originalProcessNumber);
        DeclareParameter(StringTableLoader.GetString(145859), processId);
        DeclareParameter(StringTableLoader.GetString(145867), processNumber);
        DeclareParameter(StringTableLoader.GetString(145875), elapsedDays);
        DeclareParameter(StringTableLoader.GetString(145882), description);
        DeclareParameter(StringTableLoader.GetString(145890), probabilityClose);
        DeclareParameter(StringTableLoader.GetString(145897), targetAge);

        // Eleven format arguments: ClauseContext.Name first, then the ten column names in slot
        // order, so adding a column means extending both the declarations above and this list.
        Command.CommandText = String.Format(
            StringTableLoader.GetString(145904),
            ClauseContext.Name,
            stageId.Name,
            stageNumber.Name,
            originalProcessId.Name,
            originalProcessNumber.Name,
            processId.Name,
            processNumber.Name,
            elapsedDays.Name,
            description.Name,
            probabilityClose.Name,
            targetAge.Name
        );
    }

    /// <summary>
    /// Needs BuildStageSelect first. Binds all ten non-id slots, runs ExecuteScalar and stores the
    /// first column of the first result row in c.RecordId, which becomes null if no row comes back.
    /// </summary>
    public void InsertStage(ProcessStageRecord c)
    {
        AddStageParameters(c, true);
        c.RecordId = Command.ExecuteScalar();
    }

    /// <summary>
    /// Declares the record id plus slots 7 to 10 only; the identity slots 1 to 6 get no parameter
    /// here, in line with UpdateStage calling AddStageParameters with false.
    /// </summary>
    public void BuildProcessSelect()
    {
        SecureRecordBase.DataColumn recordId = Columns2[0];
        SecureRecordBase.DataColumn elapsedDays = Columns2[7];
        SecureRecordBase.DataColumn description = Columns2[8];
        SecureRecordBase.DataColumn probabilityClose = Columns2[9];
        SecureRecordBase.DataColumn targetAge = Columns2[10];

        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(145559), recordId);
        DeclareParameter(StringTableLoader.GetString(145875), elapsedDays);
        DeclareParameter(StringTableLoader.GetString(145882), description);
        DeclareParameter(StringTableLoader.GetString(145890), probabilityClose);
        DeclareParameter(StringTableLoader.GetString(145897), targetAge);

        // The clause's SQL text and alias come first, then the five column names in the order they
        // were declared.
        Command.CommandText = String.Format(
            StringTableLoader.GetString(145567),
            ClauseContext.ToSqlText(),
            ClauseContext.Alias,
            recordId.Name,
            elapsedDays.Name,
            description.Name,
            probabilityClose.Name,
            targetAge.Name
        );
    }

    /// <summary>
    /// Needs BuildProcessSelect first; binds the record id and slots 7 to 10, leaves the identity
    /// slots unbound and discards the affected-row count.
    /// </summary>
    public void UpdateStage(ProcessStageRecord c)
    {
        AddRecordKeyParameter(c);
        AddStageParameters(c, false);
        Command.ExecuteNonQuery();
    }

    /// <summary>
    /// Iterator method: nothing runs, not even setting CommandText, until enumeration starts, and
    /// the reader stays open until enumeration ends or the enumerator is disposed. c goes to
    /// AppendBlock2 and d to AppendBlock. The new text replaces a Build method's text, but declared
    /// parameters are not reset here.
    /// </summary>
    public IEnumerable<ProcessStageRecord> ReadStages(String c, String d)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder(512);

        AppendSelect(sb);
        AppendTableHeader(sb);
        AppendBlock2(sb, c);
        AppendBlock(sb, d);

        Command.CommandText = sb.ToString();

        using (SqlDataReader dr = Command.ExecuteReader())
        {
            if (dr.HasRows)
            {
                while (dr.Read())
                {
                    // A fresh record per row, so yielded records never share an array.
                    ProcessStageRecord r = new ProcessStageRecord();
                    // The implicit conversion hands GetValues the record's own array, so columns
                    // land directly in slots 0 onward; GetValues copies at most as many columns as
                    // the array holds, dropping extras and leaving DBNull in unfilled slots.
                    dr.GetValues(r);

                    yield return r;
                }
            }
        }
    }

    /// <summary>
    /// Declares only the two process-key parameters, under the same keys BuildStageSelect and
    /// AddProcessKeyParameters use.
    /// </summary>
    public void BuildProcessLookup()
    {
        SecureRecordBase.DataColumn processId = Columns2[5];
        SecureRecordBase.DataColumn processNumber = Columns2[6];

        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(145859), processId);
        DeclareParameter(StringTableLoader.GetString(145867), processNumber);

        Command.CommandText = String.Format(
            StringTableLoader.GetString(147443),
            ClauseContext.ToSqlText(),
            ClauseContext.Alias,
            processId.Name,
            processNumber.Name
        );
    }

    /// <summary>
    /// Needs BuildProcessLookup first; only ProcessId and ProcessNumber are bound, so a record from
    /// FromStageKey, which fills exactly those slots, is enough.
    /// </summary>
    public void DeleteProcess(ProcessStageRecord c)
    {
        AddProcessKeyParameters(c);
        Command.ExecuteNonQuery();
    }

    protected void AddProcessKeyParameters(ProcessStageRecord c)
    {
        SetParameterValue(StringTableLoader.GetString(145859), c.ProcessId);
        SetParameterValue(StringTableLoader.GetString(145867), c.ProcessNumber);
    }

    protected void AddRecordKeyParameter(ProcessStageRecord c)
    {
        SetParameterValue(StringTableLoader.GetString(145559), c.RecordId);
    }

    /// <summary>
    /// d true gives the full binding InsertStage needs, d false the editable-only binding
    /// UpdateStage needs; slots 7 to 10 are bound either way.
    /// </summary>
    protected void AddStageParameters(ProcessStageRecord c, Boolean d)
    {
        if (d)
        {
            // Bind the stage, the original process and the spawned process for a new instance
            SetParameterValue(StringTableLoader.GetString(145953), c.StageId);
            SetParameterValue(StringTableLoader.GetString(145961), c.StageNumber);
            SetParameterValue(StringTableLoader.GetString(145969), c.OriginalProcessId);
            SetParameterValue(StringTableLoader.GetString(145978), c.OriginalProcessNumber);
            SetParameterValue(StringTableLoader.GetString(145859), c.ProcessId);
            SetParameterValue(StringTableLoader.GetString(145867), c.ProcessNumber);
        }

        // Bind the elapsed days, desc, probability close and target age to the parameters
        SetParameterValue(StringTableLoader.GetString(145875), c.ElapsedDays);
        SetParameterValue(StringTableLoader.GetString(145882), c.Description);
        SetParameterValue(StringTableLoader.GetString(145890), c.ProbabilityClose);
        SetParameterValue(StringTableLoader.GetString(145897), c.TargetAge);
    }

    /// <summary>
    /// FromKey and FromId put the id in slot 0 and leave the rest DBNull, which is all
    /// AddRecordKeyParameter reads.
    /// </summary>
    public static ProcessStageRecord FromKey(MxInt32KeyBase c)
    {
        return new ProcessStageRecord(c.Id);
    }

    public static ProcessStageRecord FromId(Int32 c)
    {
        return new ProcessStageRecord(c);
    }

    /// <summary>
    /// c.Id lands in slot 5 and c.Number in slot 6, the pair AddProcessKeyParameters reads.
    /// </summary>
    public static ProcessStageRecord FromStageKey(SalesStageSetupKey c)
    {
        return new ProcessStageRecord(c.Id, c.Number);
    }

    #region Database Field Mapping

    /// <summary>
    /// Holds eleven boxed values in one fixed array; properties and the indexer read and write that
    /// same array, and unset slots hold DBNull rather than a C# null.
    /// </summary>
    public class ProcessStageRecord
    {
        protected Object[] values;

        public Object RecordId { get { return values[0]; } set { values[0] = value; } }
        public Object StageId { get { return values[1]; } set { values[1] = value; } }
        public Object StageNumber { get { return values[2]; } set { values[2] = value; } }
        public Object OriginalProcessId { get { return values[3]; } set { values[3] = value; } }
        public Object OriginalProcessNumber { get { return values[4]; } set { values[4] = value; } }
        public Object ProcessId { get { return values[5]; } set { values[5] = value; } }
        public Object ProcessNumber { get { return values[6]; } set { values[6] = value; } }
        public Object ElapsedDays { get { return values[7]; } set { values[7] = value; } }
        public Object Description { get { return values[8]; } set { values[8] = value; } }
        public Object ProbabilityClose { get { return values[9]; } set { values[9] = value; } }
        public Object TargetAge { get { return values[10]; } set { values[10] = value; } }

        public ProcessStageRecord()
        {
            values = new Object[] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
        }

        public ProcessStageRecord(int id)
        {
            values = new Object[] { id, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
        }

        public ProcessStageRecord(string id, int idref)
        {
            // Keys the record by process: id goes to slot 5, idref to slot 6, and RecordId stays
            // DBNull.
            values = new Object[] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, id, idref, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
        }

        /// <summary>
        /// Adopts the array without copying; within the class only Clone calls it, passing a fresh
        /// copy.
        /// </summary>
        protected ProcessStageRecord(Object[] r)
        {
            values = r;
        }

        public Object this[int idx]
        {
            get
            {
                return values[idx];
            }

            set
            {
                values[idx] = value;
            }
        }

        /// <summary>
        /// Returns the internal array itself, not a copy, which lets ReadStages fill a record
        /// through GetValues; writes to the returned array change the record.
        /// </summary>
        public static implicit operator Object[](ProcessStageRecord r) { return r.values; }

        public ProcessStageRecord Clone()
        {
            // Array.Clone is shallow: the copy has its own array, so setting a slot on one record
            // leaves the other alone, but reference values in the slots are shared.
            return new ProcessStageRecord((Object[])values.Clone());
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            if (obj is ProcessStageRecord == false)
                return false;

            ProcessStageRecord other = obj as ProcessStageRecord;

            if (this.values.Length != other.values.Length)
                return false;

            // Compares slot by slot with each element's Equals, so boxed numbers compare by value
            // and two DBNull slots match; a record equals its Clone until either changes.
            return this.values.SequenceEqual(other.values);
        }

        public override int GetHashCode()
        {
            // Folds each slot's hash in as h*31+hash from 19; two slots with hashes a and b give
            // (19*31+a)*31+b = 18259+31a+b, so equal records always hash alike.
            int h = 19;

            foreach (Object o in values)
            {
                h = h * 31 + o.GetHashCode();
            }

            return h;
        }
    }
    #endregion
}
