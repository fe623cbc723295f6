/*
 * Copies a sales process template into a per-opportunity process with its stage rows, and reads or
 * writes the elapsed days and close probability stored on those stage rows, all inside a
 * caller-supplied SqlTransaction. Each method creates one SqlCommand bound to that transaction and
 * hands it to the process store and the stage store with UseCommand before building filters, so
 * every store call runs in the same transaction. Filters are SQL text assembled with string.Format
 * from the stores' column names, with string values passed through EscapeSql and numbers inserted
 * as they are. Both stores are created lazily from creator delegates.
 */
namespace Valraria.Model
{
    using Data;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Linq;

    public class SalesProcessWFDataProvider : ISalesProcessWFDataProvider
    {
        /// <summary>
        /// Cached store instances, null until the matching property first invokes its creator
        /// delegate.
        /// </summary>
        private ProcessStore salesPorcessCrud;
        private ProcessStageAccess3 salesStageCrud;

        public SalesProcessKey CreateSalesProcess(SqlTransaction t, SalesProcessSetupKey setupkey)
        {
            using (var c = new SqlCommand(String.Empty, t.Connection, t))
            {
                this.SalesPorcessCrud.UseCommand(c);
                // Selects the template row: original id and number equal to the setup key, and
                // default flag 1. For a setup key with Id a'b and Number 3 the filter reads <id
                // column> = 'a''b' AND <number column> = 3 AND <default column> = 1.
                string expr = string.Format("{0} = \'{1}\' AND {2} = {3} AND {4} = 1",
                    this.SalesPorcessCrud.FieldName(new SalesProcessSchema.OriginalProcessIdScheme()),
                    EscapeSql(setupkey.Id),
                    this.SalesPorcessCrud.FieldName(new SalesProcessSchema.OriginalProcessNumberScheme()),
                    setupkey.Number,
                    this.SalesPorcessCrud.FieldName(new SalesProcessSchema.DefaultScheme())
                    );
                IEnumerable<ProcessStore.ProcessRow> q = this.SalesPorcessCrud.ReadProcesses(expr, null);

                // Only the first match is used; with no match a KeyNotFoundException is thrown
                // before anything is written.
                ProcessStore.ProcessRow r = q.FirstOrDefault();
                if (r == null)
                {
                    throw new KeyNotFoundException("Setup Process ID = " + setupkey.Value);
                }

                // Make sure the process Id and Number are the same
                r.OriginalProcessId = r.ProcessId;
                r.OriginalProcessNumber = r.ProcessNumber;
                r.Type = 1;
                this.SalesPorcessCrud.BuildProcessCommandText();
                this.SalesPorcessCrud.AddProcessInTransaction(r, t);

                this.SalesStageCrud.UseCommand(c);

                // The original id and number were just set to r's own ProcessId and ProcessNumber,
                // so this matches stages keyed by the new row's identity.
                expr = string.Format("{0} = \'{1}\' AND {2} = {3}",
                    this.SalesStageCrud.FieldName(new SalesStageSchema.OriginalProcessIdScheme()),
                    EscapeSql(r.OriginalProcessId),
                    this.SalesStageCrud.FieldName(new SalesStageSchema.OriginalProcessNumberScheme()),
                    r.OriginalProcessNumber);
                // ToList reads every matching stage before the shared command is rebuilt and
                // reused for inserts, so enumeration is finished before any insert runs.
                List<ProcessStageAccess3.ProcessStageRecord> stagedr = this.SalesStageCrud.ReadStages(expr, null).ToList();
                this.SalesStageCrud.BuildStageSelect();
                // Each stage is re-keyed so all four id and number fields equal r's values, then
                // inserted; with no matching stages the process is created without stages.
                foreach (ProcessStageAccess3.ProcessStageRecord row in stagedr)
                {
                    row.OriginalProcessId = r.OriginalProcessId;
                    row.OriginalProcessNumber = r.OriginalProcessNumber;
                    row.ProcessId = r.ProcessId;
                    row.ProcessNumber = r.ProcessNumber;
                    this.SalesStageCrud.InsertStage(row);
                }

                SalesProcessKey key = ((SalesProcessSchema)this.Context.Schema[SchemaType.SalesProcess]).CreateObject<SalesProcessKey>();
                key.Assign(SecureRecordBase.DataColumn.ToStringValue(r.ProcessId, null), SecureRecordBase.DataColumn.ToInt32Value(r.ProcessNumber, null));
                return key;
            }
        }

        /// <summary>
        /// It uses processKey to go to SalesProcess and find the matched template in SalesProcessSetup
        /// </summary>
        public SalesProcessSetupKey SalesProcessKey2SalesProcessSetupKey(SqlTransaction t, SalesProcessKey key)
        {
            using (var c = new SqlCommand(String.Empty, t.Connection, t))
            {
                this.SalesPorcessCrud.UseCommand(c);
                // Same filter shape as in CreateSalesProcess, so the returned setup key is built
                // from the original id and number that the filter tied to the input key's Id and
                // Number.
                string expr = string.Format("{0}=\'{1}\' AND {2}={3} AND {4}=1",
                    SalesPorcessCrud.FieldName(new SalesProcessSchema.OriginalProcessIdScheme()),
                    EscapeSql(key.Id),
                    SalesPorcessCrud.FieldName(new SalesProcessSchema.OriginalProcessNumberScheme()),
                    key.Number,
                    SalesPorcessCrud.FieldName(new SalesProcessSchema.DefaultScheme()));
                IEnumerable<ProcessStore.ProcessRow> q = SalesPorcessCrud.ReadProcesses(expr, null);
                ProcessStore.ProcessRow r = q.FirstOrDefault();
                // A missing row throws KeyNotFoundException instead of returning null.
                if (r == null)
                {
                    throw new KeyNotFoundException("Setup Process ID = " + key.Value);
                }
                SalesProcessSetupKey setupkey = ((SalesProcessSetupSchema)this.Context.Schema[SchemaType.SalesProcessSetup]).CreateObject<SalesProcessSetupKey>();
                setupkey.Assign(SecureRecordBase.DataColumn.ToStringValue(r.OriginalProcessId, null), SecureRecordBase.DataColumn.ToInt32Value(r.OriginalProcessNumber, null)); 
                return setupkey;
            }
        }

        /// <summary>
        /// Calls DeleteProcess on the stage store, then SaveProcessKeys on the process store, each
        /// given only the process id and number; the result is always true.
        /// </summary>
        public bool ClearSalesProcess(SqlTransaction t, SalesProcessKey processkey)
        {
            using (var c = new SqlCommand(String.Empty, t.Connection, t))
            {
                this.SalesStageCrud.UseCommand(c);
                this.SalesStageCrud.BuildProcessLookup();
                this.SalesStageCrud.DeleteProcess(new ProcessStageAccess3.ProcessStageRecord(processkey.Id, processkey.Number));
                this.SalesPorcessCrud.UseCommand(c);
                this.SalesPorcessCrud.BuildProcessLookupCommandText();
                this.SalesPorcessCrud.SaveProcessKeys(new ProcessStore.ProcessRow(processkey.Id, processkey.Number));
            }

            return true;
        }

        /// <summary>
        /// Finds one stage row by process id and number plus stage id and number and overwrites its
        /// ElapsedDays with age; returns false without writing when no row matches.
        /// </summary>
        public bool UpdateSalesStage(SqlTransaction t, SalesProcessKey porcesskey, SalesStageSetupKey stagekey, double age)
        {
            using (var c = new SqlCommand(String.Empty, t.Connection, t))
            {
                this.SalesStageCrud.UseCommand(c);
                string expr = string.Format("{0} = \'{1}\' AND {2} = {3} AND {4} = \'{5}\' AND {6} = {7}",
                    this.SalesStageCrud.FieldName(new SalesStageSchema.ProcessIdScheme()),
                    EscapeSql(porcesskey.Id),
                    this.SalesStageCrud.FieldName(new SalesStageSchema.ProcessNumberScheme()),
                    porcesskey.Number,
                    this.SalesStageCrud.FieldName(new SalesStageSchema.StageIdScheme()),
                    EscapeSql(stagekey.Id),
                    this.SalesStageCrud.FieldName(new SalesStageSchema.StageNumberScheme()),
                    stagekey.Number);
                IEnumerable<ProcessStageAccess3.ProcessStageRecord> q = this.SalesStageCrud.ReadStages(expr, null);

                ProcessStageAccess3.ProcessStageRecord r = q.FirstOrDefault();
                if (r == null)
                {
                    return false;
                }

                r.ElapsedDays = age;
                this.SalesStageCrud.BuildProcessSelect();
                this.SalesStageCrud.UpdateStage(r);
            }

            return true;
        }

        public bool ReadSalesStage(SqlTransaction t, SalesProcessKey porcesskey, SalesStageSetupKey stagekey, out double age, 
                out int posclose)
        {
            using (var c = new SqlCommand(String.Empty, t.Connection, t))
            {
                this.SalesStageCrud.UseCommand(c);
                string expr = string.Format("{0} = \'{1}\' AND {2} = {3} AND {4} = \'{5}\' AND {6} = {7}",
                    this.SalesStageCrud.FieldName(new SalesStageSchema.ProcessIdScheme()),
                    EscapeSql(porcesskey.Id),
                    this.SalesStageCrud.FieldName(new SalesStageSchema.ProcessNumberScheme()),
                    porcesskey.Number,
                    this.SalesStageCrud.FieldName(new SalesStageSchema.StageIdScheme()),
                    EscapeSql(stagekey.Id),
                    this.SalesStageCrud.FieldName(new SalesStageSchema.StageNumberScheme()),
                    stagekey.Number);

                IEnumerable<ProcessStageAccess3.ProcessStageRecord> q = this.SalesStageCrud.ReadStages(expr, null);
                ProcessStageAccess3.ProcessStageRecord r = q.FirstOrDefault();
                if (r == null)
                {
                    // Without a matching row both outputs are 0 and the result is false, so
                    // callers that ignore the result carry on with zero age and probability.
                    age = 0;
                    posclose = 0;
                    return false;
                }

                age = SecureRecordBase.DataColumn.ToDoubleValue(r.ElapsedDays, 0d);
                posclose = SecureRecordBase.DataColumn.ToInt32Value(r.ProbabilityClose, null);
            }

            return true;
        }

        /// <summary>
        /// Doubles every single quote so the text fits inside a quoted SQL literal: a'b becomes
        /// a''b. Numeric filter values are not passed through here.
        /// </summary>
        private static string EscapeSql(object value)
        {
            string text = Convert.ToString(value);
            return text == null ? null : text.Replace("'", "''");
        }

        public IAccessContext Context { get; protected set; }
        internal Func<ProcessStore> SalesPorcessCreator { get; set; }
        /// <summary>
        /// Created on first access by SalesPorcessCreator and reused afterwards; the creator must
        /// be assigned first, or invoking the null delegate throws NullReferenceException.
        /// </summary>
        internal ProcessStore SalesPorcessCrud
        {
            get
            {
                if (this.salesPorcessCrud == null)
                {
                    this.salesPorcessCrud = this.SalesPorcessCreator();
                }
                return this.salesPorcessCrud;
            }
        }
        internal Func<ProcessStageAccess3> SalesStageCreator { get; set; }
        /// <summary>
        /// Same lazy pattern as SalesPorcessCrud, using SalesStageCreator.
        /// </summary>
        internal ProcessStageAccess3 SalesStageCrud
        {
            get
            {
                if (this.salesStageCrud == null)
                {
                    this.salesStageCrud = this.SalesStageCreator();
                }
                return this.salesStageCrud;
            }
        }

        /// <summary>
        /// Only the context is set here; both creator delegates are assigned separately through
        /// their internal setters.
        /// </summary>
        public SalesProcessWFDataProvider(IAccessContext ctx)
        {
            this.Context = ctx;
        }
    }
}
