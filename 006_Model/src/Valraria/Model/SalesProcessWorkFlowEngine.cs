/*
 * Keeps an opportunity's sales process copy and current stage in step with requested moves between
 * New, InProgress and Complete, with all storage going through the data provider inside the
 * caller's transaction. Load restores keys, status and last update time; Process then chooses an
 * action from the current and requested status. SetProcess makes the current copy match the
 * requested template, while Start, Do and Complete switch stages and track time spent in them.
 * Time is carried by backdating LastUpdateDate by a stage's stored days, so now minus
 * LastUpdateDate is that stage's total age. Only the constructor and Load set currentStatus.
 */
namespace Valraria.Model
{
    using System;
    using System.Data.SqlClient;
    using System.Linq;
    using Data;

    public class SalesProcessWorkFlowEngine : ISalesProcessWorkFlowEngine, IWorkFlowEngine<SalesProcessSetupKey, SalesProcessKey, SalesStageSetupKey, OpportunitySchema.Status>
    {
        protected IAccessContext context;

        protected ISalesProcessWFDataProvider dataProvider;
        protected OpportunitySchema.Status currentStatus;
        /// <summary>
        /// Both are filled by ReadSalesStage out parameters in Start, Do and Complete; age is in
        /// days.
        /// </summary>
        protected int pobabilityClose;
        protected double age;

        public SalesProcessKey CurrentPorcessKey { get; protected set; }
        public SalesStageSetupKey CurrentStageKey { get; protected set; }
        public DateTime? LastUpdateDate { get; protected set; }
        public int PobabilityClose
        {
            get
            {
                return this.pobabilityClose;
            }
        }

        public SalesProcessWorkFlowEngine(IAccessContext ctx, ISalesProcessWFDataProvider dp)
        {
            this.context = ctx;
            this.currentStatus = OpportunitySchema.Status.New;
            this.LastUpdateDate = null;
            this.CurrentPorcessKey = null;
            this.CurrentStageKey = null;
            this.pobabilityClose = 0;
            this.age = 0;

            this.dataProvider = dp;
        }

        /// <summary>
        /// Keys and the last update time are taken only when both keys have values; otherwise only
        /// the status changes and earlier keys stay. The keys are re-created through the context's
        /// schemas from the given values.
        /// </summary>
        public virtual void Load(SalesProcessKey currentSaleProcessKey, SalesStageSetupKey CurrentStageKey, OpportunitySchema.Status currentStatus, DateTime lastUpdate)
        {
            this.currentStatus = currentStatus;
            if (ModelHelpers.HasValue(currentSaleProcessKey) && ModelHelpers.HasValue(CurrentStageKey))
            {
                this.CurrentPorcessKey = ((SalesProcessSchema)this.context.Schema[SchemaType.SalesProcess]).CreateObject<SalesProcessKey>();
                this.CurrentPorcessKey.Assign(currentSaleProcessKey.Value);
                this.CurrentStageKey = ((SalesStageSetupSchema)this.context.Schema[SchemaType.SalesStageSetup]).CreateObject<SalesStageSetupKey>();
                this.CurrentStageKey.Assign(CurrentStageKey.Value);
                this.LastUpdateDate = lastUpdate;
            }
        }

        /// <summary>
        /// Returns whether stored state changed. New to New does nothing. New to InProgress or
        /// Complete clears any copy, then creates one and runs Start or Complete. Any move to New
        /// clears the copy. InProgress to InProgress or Complete syncs the copy, then runs Do or
        /// Complete. Complete to InProgress syncs and runs Start. Complete to Complete matches no
        /// case and returns false.
        /// </summary>
        public bool Process(SqlTransaction t, SalesProcessSetupKey requestedProcessKey, SalesStageSetupKey requestedStageKey, OpportunitySchema.Status requestedStatus)
        {
            if (!ModelHelpers.HasValue(CurrentPorcessKey) && !ModelHelpers.HasValue(requestedProcessKey))
                return false;

            bool changed = false;
            switch (this.currentStatus)
            {
                case OpportunitySchema.Status.New:
                    switch (requestedStatus)
                    {
                        case OpportunitySchema.Status.New:
                            break;
                        case OpportunitySchema.Status.InProgress:
                            // Clearing first leaves CurrentPorcessKey null, so SetProcess below
                            // always creates a fresh copy.
                            if (ModelHelpers.HasValue(CurrentPorcessKey)){
                                dataProvider.ClearSalesProcess(t, CurrentPorcessKey);
                                CurrentPorcessKey = null;
                                changed = true;
                            }
                            if (ModelHelpers.HasValue(requestedProcessKey))
                            {
                                this.SetProcess(t, requestedProcessKey);
                                this.Start(t, requestedStageKey);
                                changed = true;
                                break;
                            }
                            this.ResetProcessState();
                            break;
                        default: // Complete
                            if (ModelHelpers.HasValue(CurrentPorcessKey))
                            {
                                dataProvider.ClearSalesProcess(t, CurrentPorcessKey);
                                CurrentPorcessKey = null;
                                changed = true;
                            }
                            if (ModelHelpers.HasValue(requestedProcessKey))
                            {
                                this.SetProcess(t, requestedProcessKey);
                                this.Complete(t, requestedStageKey);
                                changed = true;
                                break;
                            }
                            this.ResetProcessState();
                            break;
                    }
                    break;
                case OpportunitySchema.Status.InProgress:
                    switch (requestedStatus)
                    {
                        case OpportunitySchema.Status.New:
                            if (ModelHelpers.HasValue(CurrentPorcessKey))
                            {
                                dataProvider.ClearSalesProcess(t, CurrentPorcessKey);
                                CurrentPorcessKey = null;
                                this.ResetProcessState();
                                changed = true;
                            }
                            break;
                        case OpportunitySchema.Status.InProgress:
                            // With no requested template SetProcess clears the copy, which sends
                            // control to the reset branch below.
                            this.SetProcess(t, requestedProcessKey);

                            // handler both for CurrentPorcessKey and requestedProcessKey are null since out of system.
                            if (ModelHelpers.HasValue(CurrentPorcessKey))
                                changed = this.Do(t, requestedStageKey);
                            else
                            {
                                this.ResetProcessState();
                                changed = true;
                            }
                            break;
                        default: // Complete
                            this.SetProcess(t, requestedProcessKey);
                            if (ModelHelpers.HasValue(CurrentPorcessKey))
                                this.Complete(t, requestedStageKey);
                            else
                            {
                                this.ResetProcessState();
                            }
                            // changed is true even when Complete finds the requested stage already
                            // current.
                            changed = true;
                            break;
                    }
                    break;
                default: // Complete
                    switch (requestedStatus)
                    {
                        case OpportunitySchema.Status.New:
                            if (ModelHelpers.HasValue(CurrentPorcessKey))
                            {
                                dataProvider.ClearSalesProcess(t, this.CurrentPorcessKey);
                                this.CurrentPorcessKey = null;
                                this.ResetProcessState();
                                changed = true;
                            }
                            break;
                        case OpportunitySchema.Status.InProgress:
                            this.SetProcess(t, requestedProcessKey);
                            if (ModelHelpers.HasValue(CurrentPorcessKey))
                                this.Start(t, requestedStageKey);
                            else
                            {
                                this.ResetProcessState();
                            }
                            changed = true;
                            break;
                    }
                    break;
            }

            return changed;
        }

        /// <summary>
        /// No requested template clears the copy. No current copy creates one. Otherwise the copy's
        /// template is looked up and, if it differs, the copy is cleared and recreated. Any new
        /// copy clears the stage key, so the next Do or Complete reads its stage afresh.
        /// </summary>
        protected void SetProcess(SqlTransaction t, SalesProcessSetupKey requestedKey)
        {
            if (!ModelHelpers.HasValue(requestedKey))
            {
                dataProvider.ClearSalesProcess(t, this.CurrentPorcessKey);
                this.CurrentPorcessKey = null;
                return;
            }
            else if (!ModelHelpers.HasValue(this.CurrentPorcessKey))
            {
                this.CurrentPorcessKey = dataProvider.CreateSalesProcess(t, requestedKey);
                this.CurrentStageKey = null;
                return;
            }
            if (ModelHelpers.HasValue(requestedKey) && ModelHelpers.HasValue(this.CurrentPorcessKey))
            {
                if (dataProvider.SalesProcessKey2SalesProcessSetupKey(t, this.CurrentPorcessKey).Equals(requestedKey))
                    return;

                // The request process is different from the current process, update.
                dataProvider.ClearSalesProcess(t, this.CurrentPorcessKey);
                this.CurrentPorcessKey = dataProvider.CreateSalesProcess(t, requestedKey);
                this.CurrentStageKey = null;
            }
        }

        /// <summary>
        /// Makes requestedKey current, reads its stored age and probability, and backdates
        /// LastUpdateDate: 2.5 stored days at day 10 gives day 7.5. The stored age is then zeroed,
        /// since LastUpdateDate now carries it. With no row, age is 0 and LastUpdateDate is now.
        /// Always true.
        /// </summary>
        protected bool Start(SqlTransaction t, SalesStageSetupKey requestedKey)
        {
            this.CurrentStageKey = requestedKey;

            this.dataProvider.ReadSalesStage(t, this.CurrentPorcessKey, this.CurrentStageKey, out this.age, out this.pobabilityClose);
            this.LastUpdateDate = this.CurrentTime.AddDays(-this.age);

            if (this.age > 0)
                this.dataProvider.UpdateSalesStage(t, this.CurrentPorcessKey, this.CurrentStageKey, 0);

            return true;
        }

        /// <summary>
        /// Returns false when requestedKey is already current. Without a current stage, the
        /// requested one is read and timing starts at now. When switching, time since
        /// LastUpdateDate goes to the old stage; the new stage's stored age is read, zeroed and
        /// used for backdating.
        /// </summary>
        protected bool Do(SqlTransaction t, SalesStageSetupKey requestedKey)
        {
            bool changed = false;

            if (!ModelHelpers.HasValue(this.CurrentStageKey))
            {
                this.dataProvider.ReadSalesStage(t, this.CurrentPorcessKey, requestedKey, out this.age, out this.pobabilityClose);
                this.CurrentStageKey = requestedKey;
                this.LastUpdateDate = this.CurrentTime;
                changed = true;
            }
            else if (!requestedKey.Equals(this.CurrentStageKey))
            {
                // With LastUpdateDate at day 7.5 and now at day 12, 4.5 days are written to the
                // stage being left. LastUpdateDate has a value here because every path that sets a
                // current stage also sets it.
                this.age = (this.CurrentTime - this.LastUpdateDate.Value).TotalDays;
                this.dataProvider.UpdateSalesStage(t, this.CurrentPorcessKey, this.CurrentStageKey, this.age);
                this.dataProvider.ReadSalesStage(t, this.CurrentPorcessKey, requestedKey, out this.age, out this.pobabilityClose);
                this.dataProvider.UpdateSalesStage(t, this.CurrentPorcessKey, requestedKey, 0);
                this.LastUpdateDate = this.CurrentTime.AddDays(-this.age);
                this.CurrentStageKey = requestedKey;
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Writes the current stage's elapsed days even when it is also the requested stage. If the
        /// requested stage differs, it becomes current with its stored age read, zeroed and used
        /// for backdating. If it is the same, the just-written age is read back and timing restarts
        /// at now.
        /// </summary>
        protected bool Complete(SqlTransaction t, SalesStageSetupKey requestedKey)
        {
            if (ModelHelpers.HasValue(this.CurrentStageKey))
            {
                age = (this.CurrentTime - this.LastUpdateDate.Value).TotalDays;
                this.dataProvider.UpdateSalesStage(t, CurrentPorcessKey, CurrentStageKey, age);
                if (!requestedKey.Equals(this.CurrentStageKey))
                {
                    this.dataProvider.ReadSalesStage(t, this.CurrentPorcessKey, requestedKey, out this.age, out this.pobabilityClose);
                    this.dataProvider.UpdateSalesStage(t, this.CurrentPorcessKey, requestedKey, 0);
                    this.LastUpdateDate = this.CurrentTime.AddDays(-age);
                    this.CurrentStageKey = requestedKey;
                }
                else
                {
                    this.dataProvider.ReadSalesStage(t, this.CurrentPorcessKey, this.CurrentStageKey, out this.age, out this.pobabilityClose);
                    this.LastUpdateDate = this.CurrentTime;
                }
            }
            else
            {
                this.dataProvider.ReadSalesStage(t, this.CurrentPorcessKey, requestedKey, out this.age, out this.pobabilityClose);
                this.CurrentStageKey = requestedKey;
                this.LastUpdateDate = this.CurrentTime;
            }

            return true;
        }

        /// <summary>
        /// Clears keys, timestamp and probability; age and currentStatus keep their values.
        /// </summary>
        virtual internal void ResetProcessState()
        {
            this.CurrentPorcessKey = null;
            this.CurrentStageKey = null;
            this.LastUpdateDate = null;
            this.pobabilityClose = 0;
        }

        /// <summary>
        /// All age arithmetic in this class reads the clock through this property.
        /// </summary>
        virtual internal DateTime CurrentTime
        {
            get
            {
                return this.context.DateTimeContext.Now;
            }
        }
    }
}
