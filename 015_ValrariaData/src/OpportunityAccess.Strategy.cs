/*
 * Loads, links and saves an opportunity's strategy and its parts (tasks, roles, success factors,
 * steps, activities and standings) through objects the host creates for the current login. The
 * read helpers fill in in-memory steps: LinkStepTasks attaches tasks to activities and follow-up
 * lists, AttachStepActivityRoles attaches roles, and RateStepProgress turns completion and dates
 * into a numeric status code. UpdateOpportunityStrategy is the write path. It either clears the
 * links, clears the strategy, or removes the data of a replaced strategy and then runs a fixed
 * series of save calls. Each of those calls receives the id returned by SaveStrategyHeader. The
 * role, success-factor and step savers share one pattern: build added, removed and changed id
 * lists, delete the removed items, insert the added ones, then update the changed ones, rewrapping
 * COM errors as MxMaAccessComException.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
    public partial class OpportunityAccess : MxAbAccessFiscal
    {
        /// <summary>
        /// Returns the tasks whose key matches the opportunity id, read through a separate
        /// TaskAccess that shares this object's host and login. The same empty ArrayList is passed
        /// as both filter arguments. Any exception is swallowed, so a failed read returns the empty
        /// TaskList created first.
        /// </summary>
        private TaskList ReadOpportunityTasks(string opportunityId)
        {
            TaskList result = new TaskList();

            try
            {
                TaskAccess taskAccess = new TaskAccess(this.m_pMaHost, this.m_sLoginString);
                // Copies this object's culture setting so the task reader uses the same one.
                taskAccess.m_oObjectCulture = this.m_oObjectCulture;
                ArrayList filters = new ArrayList();
                TaskList items = taskAccess.ReadTaskList(MxSearchString.MakeKEY(opportunityId), filters, filters, 0, false);
                result = items;
                if (taskAccess != null)
                {
                    ((IDisposable)taskAccess).Dispose();
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Wires tasks to the steps in place. For each step, each activity gets the first task
        /// whose StepId and ActivityId both match; that task is also marked modifiable. The step's
        /// tasks whose ActivityId is 0 are appended to its FollowUpTasks. The task list is scanned
        /// once per activity and once more per step, so the cost grows as steps times activities
        /// times tasks.
        /// </summary>
        private void LinkStepTasks(ref OpportunityStepList steps, TaskList tasks)
        {
            IEnumerator stepEnumerator = steps.GetEnumerator();
            while (stepEnumerator.MoveNext())
            {
                OpportunityStep opportunityStep = stepEnumerator.Current as OpportunityStep;
                IEnumerator activityEnumerator = opportunityStep.Activities.GetEnumerator();
                while (activityEnumerator.MoveNext())
                {
                    OpportunityActivity opportunityActivity = activityEnumerator.Current as OpportunityActivity;
                    IEnumerator taskEnumerator = tasks.GetEnumerator();
                    while (taskEnumerator.MoveNext())
                    {
                        Task task = taskEnumerator.Current as Task;
                        // For example, a task with StepId 5 and ActivityId 12 lands on activity 12
                        // of step 5. The break means a second matching task is ignored for that
                        // activity.
                        if (task.StepId.m_iValue == opportunityStep.OpportunityStepId.m_iValue && task.ActivityId.m_iValue == opportunityActivity.OpportunityActivityId.m_iValue)
                        {
                            opportunityActivity.ActivityTask = task;
                            task.IsModifiable = true;
                            break;
                        }
                    }
                }
                // A second pass over all tasks collects those tied to the step but to no activity.
                // Several can match, so there is no break here.
                IEnumerator followUpEnumerator = tasks.GetEnumerator();
                while (followUpEnumerator.MoveNext())
                {
                    Task followUpTask = followUpEnumerator.Current as Task;
                    if (followUpTask.StepId.m_iValue == opportunityStep.OpportunityStepId.m_iValue && followUpTask.ActivityId.m_iValue == 0)
                    {
                        opportunityStep.FollowUpTasks.Add(followUpTask);
                    }
                }
            }
        }
        /// <summary>
        /// Sets AssociatedRole on activities from the link rows of the opportunity that have Type
        /// 1. It works through the shared m_oppLink field, whose filter is reset by Clear first.
        /// Rows whose With_Role_Id is zero or negative are skipped. Otherwise the role with that id
        /// is matched to the step with Step_Id and to that step's activity with Activity_Id.
        /// </summary>
        private void AttachStepActivityRoles(ref OpportunityStrategy strategy, string opportunityId)
        {
            m_oppLink.Clear();
            m_oppLink.Opp_Id = opportunityId;
            m_oppLink.Type = 1;
            // Select(0) returns true only when a first row exists. The do/while then visits it and
            // every later row through GetNext, and EndSelect closes the selection only on that
            // branch.
            if (m_oppLink.Select(0))
            {
                do
                {
                    if (0 < m_oppLink.With_Role_Id)
                    {
                        IEnumerator roleEnumerator = strategy.Roles.GetEnumerator();
                        while (roleEnumerator.MoveNext())
                        {
                            OpportunityRole opportunityRole = roleEnumerator.Current as OpportunityRole;
                            // There is no break after a match, so if two roles shared an id, the
                            // one later in the list would be the one left on the activity.
                            if (opportunityRole.OpportunityRoleId.m_iValue != m_oppLink.With_Role_Id)
                            {
                                continue;
                            }
                            IEnumerator stepEnumerator = strategy.Steps.GetEnumerator();
                            while (stepEnumerator.MoveNext())
                            {
                                OpportunityStep opportunityStep = stepEnumerator.Current as OpportunityStep;
                                if (opportunityStep.OpportunityStepId.m_iValue == m_oppLink.Step_Id)
                                {
                                    IEnumerator activityEnumerator = opportunityStep.Activities.GetEnumerator();
                                    while (activityEnumerator.MoveNext())
                                    {
                                        OpportunityActivity opportunityActivity = activityEnumerator.Current as OpportunityActivity;
                                        if (opportunityActivity.OpportunityActivityId.m_iValue == m_oppLink.Activity_Id)
                                        {
                                            opportunityActivity.AssociatedRole = opportunityRole;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                while (m_oppLink.GetNext());
                m_oppLink.EndSelect();
            }
        }
        /// <summary>
        /// Computes the step's end as StartDate plus DurationSeconds, written as month/day/year
        /// with no time part. For example, a duration of 172800 seconds moves the start forward by
        /// two days. If the start cannot be parsed or the addition fails, the unchanged start
        /// string is returned.
        /// </summary>
        private string GetStepEndDate(ref OpportunityStep step)
        {
            string result = step.StartDate.DateValue;
            try
            {
                result = DateTime.Parse(step.StartDate.DateValue).AddSeconds((double)step.DurationSeconds.m_iValue).ToString("MM/dd/yyyy");
            }
            catch (Exception)
            {
                result = step.StartDate.DateValue;
            }
            return result;
        }
        /// <summary>
        /// Returns one of four codes. It returns 3339 as soon as any activity is past its due date
        /// and not completed. Otherwise it returns 3342 when every activity and follow-up is
        /// completed, and 3339 when some activity is open and the step's end date has passed. It
        /// returns 3340 when at least one activity is completed but the start date is still ahead,
        /// and 3338 in all other cases. A step with no activities and no follow-ups gives 0 == 0
        /// and so returns 3342.
        /// </summary>
        private int RateStepProgress(ref OpportunityStep step)
        {
            int result = 3338;
            int activityCount = step.Activities.Count;
            int followUpCount = step.FollowUpTasks.Count;
            int completedActivities = 0;
            int completedFollowUps = 0;
            IEnumerator activityEnumerator = step.Activities.GetEnumerator();
            while (activityEnumerator.MoveNext())
            {
                OpportunityActivity opportunityActivity = activityEnumerator.Current as OpportunityActivity;
                // The fallback below reuses this same now value, so a due date that cannot be
                // parsed gives a tick difference of exactly zero and is not treated as overdue.
                DateTime now = DateTime.Now;
                DateTime dueDate;
                try
                {
                    dueDate = DateTime.Parse(opportunityActivity.ActivityTask.DateTime.Value);
                }
                catch (Exception)
                {
                    dueDate = now;
                }
                // A positive value of now minus due means the due date is already past. Only
                // Completed 0 counts as open here, and only Completed 1 is counted as done below.
                if (0L < now.Ticks - dueDate.Ticks && 0 == opportunityActivity.ActivityTask.Completed.m_iValue)
                {
                    return 3339;
                }
                if (1 == opportunityActivity.ActivityTask.Completed.m_iValue)
                {
                    completedActivities++;
                }
            }
            IEnumerator followUpEnumerator = step.FollowUpTasks.GetEnumerator();
            while (followUpEnumerator.MoveNext())
            {
                Task task = followUpEnumerator.Current as Task;
                if (1 == task.Completed.m_iValue)
                {
                    completedFollowUps++;
                }
            }
            // Unlike GetStepEndDate, these parses are not guarded. A start date that cannot be parsed throws
            // out of the rating.
            DateTime startDate = DateTime.Parse(step.StartDate.DateValue);
            DateTime endDate = DateTime.Parse(this.GetStepEndDate(ref step));
            // Example: 2 activities both completed and 1 open follow-up give 2 done of 3, so the
            // other branch runs. No activity is open, so the end-date check is skipped, and the
            // result is 3340 if the start lies ahead, else 3338.
            if (completedFollowUps + completedActivities == followUpCount + activityCount)
            {
                result = 3342;
            }
            else
            {
                if (completedActivities < activityCount)
                {
                    // Overdue by step end applies only when an activity is open. Open follow-ups
                    // alone never give 3339.
                    if (0L < DateTime.Now.Ticks - endDate.Ticks)
                    {
                        return 3339;
                    }
                }
                if (0 < completedActivities)
                {
                    // A positive start-minus-now means the step has not started yet although work
                    // on it is already completed.
                    if (0L < startDate.Ticks - DateTime.Now.Ticks)
                    {
                        result = 3340;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Removes the data left by a replaced strategy. An empty opportunity id does nothing. DeleteOppLinks
        /// always runs for a non-empty id, but the deletions that follow run only for a positive
        /// strategy id of a dynamic strategy.
        /// </summary>
        private void DeleteReplacedStrategyData(string opportunityId, int strategyId)
        {
            // The id length is read directly, so a null opportunity id throws here rather than
            // being treated as empty.
            if (0 < opportunityId.Length)
            {
                this.DeleteOppLinks(opportunityId);
                if (0 < strategyId)
                {
                    // Reads the stored strategy row with Strat_Type 0 and this id only to learn
                    // its Dynamic_Strat flag. The object is released before any deletion starts.
                    BridaTix.IStrategy strategy = this.m_pMaHost.CreateObject("Valraria.Strategy", this.m_sLoginString) as BridaTix.IStrategy;
                    strategy.Strat_Type = 0;
                    strategy.Strategy_Id = strategyId;
                    bool isDynamic = false;
                    // If no row is found, isDynamic stays false and only the link deletion above
                    // has taken effect.
                    if (strategy.Select(0))
                    {
                        isDynamic = 0 != strategy.Dynamic_Strat;
                        strategy.EndSelect();
                    }
                    strategy.Clear();
                    MxAccess.ReleaseComObject(strategy);
                    if (isDynamic)
                    {
                        // Collects every id to remove, keyed by an 8-digit zero-padded counter, so
                        // the key order equals the insertion order. For example, keys "00000009"
                        // and "00000010" sort correctly as text. The order is each step followed
                        // by its activities, then each success factor followed by its standings,
                        // then each role followed by its standings. Because the keys are unique,
                        // the same id may appear twice.
                        SortedList sortedList = new SortedList();
                        int index = 0;
                        foreach (object current in this.ReadStepIds(strategyId).Values)
                        {
                            int id = 0;
                            try
                            {
                                // An id that does not parse becomes 0 and is skipped. A skipped
                                // parent also skips its children, since they are read only inside
                                // the non-zero branch.
                                id = int.Parse(current.ToString());
                            }
                            catch (Exception)
                            {
                                id = 0;
                            }
                            if (0 != id)
                            {
                                sortedList.Add(Convert.ToString(index++).PadLeft(8, '0'), Convert.ToString(id));
                                IEnumerator childEnumerator = this.ReadActivityIds(id).Values.GetEnumerator();
                                while (childEnumerator.MoveNext())
                                {
                                    int childId = 0;
                                    try
                                    {
                                        childId = int.Parse(childEnumerator.Current.ToString());
                                    }
                                    catch (Exception)
                                    {
                                        childId = 0;
                                    }
                                    if (0 != childId)
                                    {
                                        sortedList.Add(Convert.ToString(index++).PadLeft(8, '0'), Convert.ToString(childId));
                                    }
                                }
                            }
                        }
                        foreach (object current in this.ReadSuccessFactorIds(strategyId).Values)
                        {
                            int id = 0;
                            try
                            {
                                // Same parse-and-skip rule as for steps, applied to success
                                // factors and their standings.
                                id = int.Parse(current.ToString());
                            }
                            catch (Exception)
                            {
                                id = 0;
                            }
                            if (0 != id)
                            {
                                sortedList.Add(Convert.ToString(index++).PadLeft(8, '0'), Convert.ToString(id));
                                IEnumerator childEnumerator = this.ReadSuccessFactorStandingIds(id).Values.GetEnumerator();
                                while (childEnumerator.MoveNext())
                                {
                                    int childId = 0;
                                    try
                                    {
                                        childId = int.Parse(childEnumerator.Current.ToString());
                                    }
                                    catch (Exception)
                                    {
                                        childId = 0;
                                    }
                                    if (0 != childId)
                                    {
                                        sortedList.Add(Convert.ToString(index++).PadLeft(8, '0'), Convert.ToString(childId));
                                    }
                                }
                            }
                        }
                        foreach (object current in this.ReadRoleIds(strategyId).Values)
                        {
                            int id = 0;
                            try
                            {
                                // Same parse-and-skip rule, applied to roles and their standings.
                                id = int.Parse(current.ToString());
                            }
                            catch (Exception)
                            {
                                id = 0;
                            }
                            if (0 != id)
                            {
                                sortedList.Add(Convert.ToString(index++).PadLeft(8, '0'), Convert.ToString(id));
                                IEnumerator childEnumerator = this.ReadRoleStandingIds(id).Values.GetEnumerator();
                                while (childEnumerator.MoveNext())
                                {
                                    int childId = 0;
                                    try
                                    {
                                        childId = int.Parse(childEnumerator.Current.ToString());
                                    }
                                    catch (Exception)
                                    {
                                        childId = 0;
                                    }
                                    if (0 != childId)
                                    {
                                        sortedList.Add(Convert.ToString(index++).PadLeft(8, '0'), Convert.ToString(childId));
                                    }
                                }
                            }
                        }
                        // All links of this strategy are deleted before the collected ids are
                        // handed to JoinValues.
                        BridaTix.IStrategyLink strategyLink = this.m_pMaHost.CreateObject(ar.coe(66494), this.m_sLoginString) as BridaTix.IStrategyLink;
                        // Clear resets the object before the strategy id filter is set. Every
                        // matching row is then deleted one by one as the selection advances.
                        strategyLink.Clear();
                        strategyLink.Strategy_Id = strategyId;
                        if (strategyLink.Select(0))
                        {
                            do
                            {
                                strategyLink.Delete();
                            }
                            while (strategyLink.GetNext());
                            strategyLink.EndSelect();
                        }
                        MxAccess.ReleaseComObject(strategyLink);
                        // Deletes the hot list rows of this opportunity that have Related_To 2 and
                        // Completed 0, narrowed further by the minimum-value filter set below.
                        BridaTix.IHotList hotList = this.m_pMaHost.CreateObject(ar.coe(85493), this.m_sLoginString) as BridaTix.IHotList;
                        hotList.Clear();
                        hotList.Related_To = 2;
                        hotList.Completed = 0;
                        hotList.Opp_Id = opportunityId;
                        hotList.SetMinValue(ar.coe(81921), ar.coe(17500), false);
                        if (hotList.Select(0))
                        {
                            do
                            {
                                hotList.Delete();
                            }
                            while (hotList.GetNext());
                            hotList.EndSelect();
                        }
                        MxAccess.ReleaseComObject(hotList);
                        string text = JoinValues(sortedList);
                        // The blob delete runs only when JoinValues produced text. An empty result leaves
                        // the stored blobs untouched.
                        if (0 < text.Length)
                        {
                            // The collected items are removed from the blob store under the
                            // "OLPStrategy" name.
                            BridaTix.IOMSObject blob = this.m_pMaHost.CreateObject("OMS.Blob", this.m_sLoginString) as BridaTix.IOMSObject;
                            this.DeleteStrategyItems(blob, text, "OLPStrategy");
                            blob.Clear();
                            MxAccess.ReleaseComObject(blob);
                        }
                        // Last, the strategy row itself is deleted. Setting Dynamic_Strat to 1 in
                        // the filter means only the dynamic row with this id can match, never a
                        // template row.
                        BridaTix.IStrategy dynamicStrategy = this.m_pMaHost.CreateObject("Valraria.Strategy", this.m_sLoginString) as BridaTix.IStrategy;
                        dynamicStrategy.Clear();
                        dynamicStrategy.Strat_Type = 0;
                        dynamicStrategy.Strategy_Id = strategyId;
                        dynamicStrategy.Dynamic_Strat = 1;
                        if (dynamicStrategy.Select(0))
                        {
                            do
                            {
                                dynamicStrategy.Delete();
                            }
                            while (dynamicStrategy.GetNext());
                            dynamicStrategy.EndSelect();
                        }
                        dynamicStrategy.Clear();
                        MxAccess.ReleaseComObject(dynamicStrategy);
                    }
                }
            }
        }
        /// <summary>
        /// Has three paths. When the earlier strategy was unscheduled, only the opportunity's links
        /// are deleted and nothing is saved. A null strategy marks the opportunity as having none.
        /// Otherwise the old strategy's data is removed if it is being replaced, and the new one is
        /// saved step by step. The MarshalAs attribute passes the flag as a one-byte bool for COM
        /// callers.
        /// </summary>
        public void UpdateOpportunityStrategy(Opportunity pOpportunity, OpportunityStrategy pOpportunityStrategy, [MarshalAs(UnmanagedType.U1)] bool bIsPreviouslySetStrategyUnscheduled)
        {
            if (bIsPreviouslySetStrategyUnscheduled)
            {
                this.DeleteOppLinks(pOpportunity.OpportunityId.m_sValue);
            }
            else
            {
                int previousStrategyId = -1;
                try
                {
                    // The previous strategy id comes from the value part of the opportunity's
                    // Strategy key. A missing or non-numeric value becomes -1.
                    previousStrategyId = int.Parse(new MxKey(pOpportunity.Strategy.m_sValue).Value);
                }
                catch (Exception)
                {
                    previousStrategyId = -1;
                }
                if (pOpportunityStrategy == null)
                {
                    // Stores a key whose value is "[NONE]" and sets the next action to "[NONE]",
                    // then saves the opportunity before the old data is removed.
                    MxKey mxKey = new MxKey();
                    mxKey.ObjectName = "Valraria.Strategy";
                    mxKey.Value = "[NONE]";
                    pOpportunity.Strategy.m_sValue = mxKey.ToString();
                    pOpportunity.EstimatedNextAction.m_sValue = "[NONE]";
                    this.Update(pOpportunity);
                    // With a previous id of -1, DeleteReplacedStrategyData still deletes the links
                    // but skips all strategy deletions, because they need a positive id.
                    this.DeleteReplacedStrategyData(pOpportunity.OpportunityId.m_sValue, previousStrategyId);
                }
                else
                {
                    // Old data is removed only when a real previous strategy is being swapped for
                    // another. For example, previous 17 and new 17 deletes nothing, while previous
                    // 17 and new 23 clears the data of 17.
                    if (0 < previousStrategyId && previousStrategyId != pOpportunityStrategy.OpportunityStrategyId.m_iValue)
                    {
                        this.DeleteReplacedStrategyData(pOpportunity.OpportunityId.m_sValue, previousStrategyId);
                    }
                    // Recalculates the strategy before any save, so every write below stores the
                    // recalculated values.
                    pOpportunityStrategy.ReweightAndRecalculate();
                    // SaveStrategyHeader must run first. It returns a non-zero id only when the strategy was a
                    // template that has just been copied, and every later save step uses that id
                    // to treat all items as new.
                    int templateStrategyId = this.SaveStrategyHeader(pOpportunityStrategy);
                    // Roles are saved before the activities. Inserting a role changes its key, and
                    // SaveStrategyRoles points activity role keys at the new key before
                    // UpdateStrategyActivities writes them.
                    this.SaveStrategyRoles(pOpportunityStrategy, templateStrategyId);
                    this.SaveStrategySuccessFactors(pOpportunityStrategy, templateStrategyId);
                    // The standings run between the success factors and the steps. The order of these calls
                    // is kept as shown.
                    this.UpdateStrategyStandings(pOpportunityStrategy, templateStrategyId);
                    this.SaveStrategySteps(pOpportunityStrategy, templateStrategyId);
                    this.UpdateStrategyActivities(pOpportunityStrategy, templateStrategyId);
                    // This is the only save call that takes the opportunity id and not
                    // templateStrategyId.
                    this.UpdateDBStrategy(pOpportunity.OpportunityId.m_sValue, pOpportunityStrategy);
                    this.UpdateStrategyLinks(pOpportunityStrategy, templateStrategyId);
                    this.SaveOpportunityStrategyData(pOpportunity, pOpportunityStrategy, templateStrategyId);
                    this.UpdateOpportunityFromStrategy(pOpportunity, pOpportunityStrategy, templateStrategyId);
                }
            }
        }
        /// <summary>
        /// Passes false, so callers of this overload always take the parse-and-compare path.
        /// </summary>
        public void UpdateOpportunityStrategy(Opportunity pOpportunity, OpportunityStrategy pOpportunityStrategy)
        {
            this.UpdateOpportunityStrategy(pOpportunity, pOpportunityStrategy, false);
        }
        /// <summary>
        /// Saves the strategy row and returns the template id when a copy was made, or 0 when an
        /// existing dynamic strategy was updated. The id comes from the value of the strategy's
        /// Key. A non-numeric value throws FormatException, which the COMException handler does not
        /// rewrap.
        /// </summary>
        private int SaveStrategyHeader(OpportunityStrategy opportunityStrategy)
        {
            int result = 0;
            try
            {
                BridaTix.IStrategy strategy = this.m_pMaHost.CreateObject("Valraria.Strategy", this.m_sLoginString) as BridaTix.IStrategy;
                int strategyId;
                using (MxKey mxKey = new MxKey(opportunityStrategy.Key))
                {
                    strategyId = int.Parse(mxKey.Value);
                }
                bool isTemplate = false;
                int templateStrategyId = 0;
                strategy.Clear();
                strategy.Strat_Type = 0;
                strategy.Strategy_Id = strategyId;
                // The row must exist. A missing strategy throws MxFindObjectException before
                // anything is written.
                if (!strategy.Select(0))
                {
                    throw new MxFindObjectException();
                }
                // Dynamic_Strat 0 marks a template. It is left as stored and copied below, and its
                // id becomes the return value.
                if (0 == strategy.Dynamic_Strat)
                {
                    isTemplate = true;
                    templateStrategyId = strategy.Strategy_Id;
                    result = templateStrategyId;
                }
                else
                {
                    bool changed = false;
                    // The flag is false here for an update in place and true at the insert below.
                    // The update and the read-back run only when the write reported a change.
                    if (!opportunityStrategy.B_Write_Record(strategy, false, ref changed))
                    {
                        throw new MxSaveObjectPropsException();
                    }
                    if (changed)
                    {
                        if (!strategy.Update())
                        {
                            throw new MxMaAccessUpdateException(strategy.GetLastEventDesc());
                        }
                        opportunityStrategy.B_Read_Record(strategy);
                    }
                }
                // The selection is closed before the same object is cleared and reused for the
                // insert.
                strategy.EndSelect();
                if (isTemplate)
                {
                    strategy.Clear();
                    bool changed = false;
                    if (!opportunityStrategy.B_Write_Record(strategy, true, ref changed))
                    {
                        throw new MxSaveObjectPropsException();
                    }
                    // The new row records the template it was copied from. Reading it back gives
                    // the in-memory strategy the new row's values.
                    strategy.Orig_Strat_Id = templateStrategyId;
                    if (!strategy.Insert())
                    {
                        throw new MxMaAccessInsertException(strategy.GetLastEventDesc());
                    }
                    opportunityStrategy.B_Read_Record(strategy);
                }
                strategy.Clear();
                MxAccess.ReleaseComObject(strategy);
            }
            catch (COMException ex)
            {
                throw new MxMaAccessComException(ex.ToString());
            }
            return result;
        }
        /// <summary>
        /// Saves roles as blob items. When a template was just copied, every current role is an
        /// insert. Otherwise MigrateList compares the stored list with the current one to fill the
        /// three id lists. Removed roles are deleted under "OLPRoles", added ones are inserted, and
        /// changed ones are updated in place.
        /// </summary>
        private void SaveStrategyRoles(OpportunityStrategy strategy, int templateStrategyId)
        {
            try
            {
                BridaTix.IOMSObject blob = this.m_pMaHost.CreateObject("OMS.Blob", this.m_sLoginString) as BridaTix.IOMSObject;
                ArrayList addedIds = new ArrayList();
                ArrayList removedIds = new ArrayList();
                ArrayList changedIds = new ArrayList();
                if (templateStrategyId != 0)
                {
                    IEnumerator roleEnumerator = strategy.Roles.GetEnumerator();
                    while (roleEnumerator.MoveNext())
                    {
                        OpportunityRole opportunityRole = roleEnumerator.Current as OpportunityRole;
                        // Ids are stored as strings and parsed back below. A non-numeric id there
                        // throws FormatException, which is not caught by the COM handler.
                        addedIds.Add(opportunityRole.OpportunityRoleId.ToString());
                    }
                }
                else
                {
                    OpportunityRoleList savedRoles = this.ReadOpportunityRoleList(strategy.Key);
                    this.MigrateList(savedRoles, strategy.Roles, ref addedIds, ref removedIds, ref changedIds);
                }
                string text = "";
                IEnumerator removedEnumerator = removedIds.GetEnumerator();
                while (removedEnumerator.MoveNext())
                {
                    text = text + ";" + removedEnumerator.Current.ToString();
                }
                // Removed ids are joined with semicolons. For example, 3, 8 gives "3;8". The text
                // goes to DeleteStrategyItems even when it is empty.
                this.DeleteStrategyItems(blob, text.TrimStart(";".ToCharArray()), "OLPRoles");
                IEnumerator addedEnumerator = addedIds.GetEnumerator();
                while (addedEnumerator.MoveNext())
                {
                    int roleId = int.Parse(addedEnumerator.Current.ToString());
                    // An id with no matching role in the current list is skipped without error.
                    OpportunityRole addedRole = OpportunityRole.GetOpportunityRoleById(strategy.Roles, roleId);
                    if (addedRole != null)
                    {
                        // The key is saved before the insert, because reading the new record back
                        // replaces it and activities still refer to the old one.
                        string oldKey = addedRole.Key;
                        blob.Clear();
                        bool changed = false;
                        // If the write reports failure, the role is skipped without an insert. In
                        // the changed path below, the same failure throws.
                        if (addedRole.WriteToOMSObject(blob, true, ref changed))
                        {
                            if (!blob.Insert())
                            {
                                throw new MxMaAccessInsertException(blob.GetLastEventDesc());
                            }
                            addedRole.ReadFromOMSObject(blob);
                            IEnumerator stepEnumerator = strategy.Steps.GetEnumerator();
                            while (stepEnumerator.MoveNext())
                            {
                                IEnumerator activityEnumerator = ((OpportunityStep)stepEnumerator.Current).Activities.GetEnumerator();
                                while (activityEnumerator.MoveNext())
                                {
                                    OpportunityActivity opportunityActivity = (OpportunityActivity)activityEnumerator.Current;
                                    string roleKey = opportunityActivity.RoleKey.m_sValue;
                                    // The comparison ignores case, so keys that differ only in
                                    // letter case are treated as the same role.
                                    if (string.Compare(roleKey, oldKey, true) == 0)
                                    {
                                        opportunityActivity.RoleKey.Value = addedRole.Key;
                                    }
                                }
                            }
                        }
                    }
                }
                IEnumerator changedEnumerator = changedIds.GetEnumerator();
                while (changedEnumerator.MoveNext())
                {
                    int roleId = int.Parse(changedEnumerator.Current.ToString());
                    OpportunityRole changedRole = OpportunityRole.GetOpportunityRoleById(strategy.Roles, roleId);
                    if (changedRole != null)
                    {
                        blob.Clear();
                        // Changed roles are found by blob Type 4 with the role id placed in
                        // Step_Id. A missing row throws MxFindObjectException.
                        blob.Type = 4;
                        blob.Step_Id = roleId;
                        if (!blob.Select(1))
                        {
                            throw new MxFindObjectException();
                        }
                        bool changed = false;
                        if (!changedRole.WriteToOMSObject(blob, false, ref changed))
                        {
                            throw new MxSaveObjectPropsException();
                        }
                        if (changed)
                        {
                            if (!blob.Update())
                            {
                                throw new MxMaAccessUpdateException(blob.GetLastEventDesc());
                            }
                            changedRole.ReadFromOMSObject(blob);
                        }
                        blob.EndSelect();
                    }
                }
                blob.Clear();
                MxAccess.ReleaseComObject(blob);
            }
            catch (COMException ex)
            {
                throw new MxMaAccessComException(ex.ToString());
            }
        }
        /// <summary>
        /// Saves success factors with the same added, removed and changed pattern as roles. Removed
        /// factors are deleted directly through the success factor object, not through
        /// DeleteStrategyItems.
        /// </summary>
        private void SaveStrategySuccessFactors(OpportunityStrategy strategy, int templateStrategyId)
        {
            try
            {
                BridaTix.ISuccessFactor successFactor = this.m_pMaHost.CreateObject("Valraria.SuccessFactor", this.m_sLoginString) as BridaTix.ISuccessFactor;
                ArrayList addedIds = new ArrayList();
                ArrayList removedIds = new ArrayList();
                ArrayList changedIds = new ArrayList();
                if (templateStrategyId != 0)
                {
                    IEnumerator factorEnumerator = strategy.SuccessFactors.GetEnumerator();
                    while (factorEnumerator.MoveNext())
                    {
                        OpportunitySuccessFactor opportunitySuccessFactor = factorEnumerator.Current as OpportunitySuccessFactor;
                        addedIds.Add(opportunitySuccessFactor.OpportunitySuccessFactorId.ToString());
                    }
                }
                else
                {
                    OpportunitySuccessFactorList savedFactors = this.ReadOpportunitySuccessFactorList(strategy.Key);
                    this.MigrateList(savedFactors, strategy.SuccessFactors, ref addedIds, ref removedIds, ref changedIds);
                }
                string text = "";
                IEnumerator removedEnumerator = removedIds.GetEnumerator();
                while (removedEnumerator.MoveNext())
                {
                    // Removed ids are joined as ";3;8", and the leading separator is trimmed to
                    // give "3;8". An empty result skips the delete completely.
                    text = text + ";" + removedEnumerator.Current.ToString();
                }
                text = text.TrimStart(";".ToCharArray());
                if (0 < text.Length)
                {
                    successFactor.Clear();
                    // The delete filter is record type 0, dynamic strategy, Type 3, and the joined
                    // ids set as the "DynSuccessFact" enum value.
                    successFactor.Rec_Type = 0;
                    successFactor.Dynamic_Strat = 1;
                    successFactor.Type = 3;
                    successFactor.SetEnumValue("DynSuccessFact", text);
                    if (successFactor.Select(0))
                    {
                        do
                        {
                            successFactor.Delete();
                        }
                        while (successFactor.GetNext());
                        successFactor.EndSelect();
                    }
                    else if (2007 != successFactor.GetLastEventCode())
                    {
                        throw new MxMaAccessReadException(successFactor.GetLastEventDesc());
                    }
                }
                IEnumerator addedEnumerator = addedIds.GetEnumerator();
                while (addedEnumerator.MoveNext())
                {
                    int factorId = int.Parse(addedEnumerator.Current.ToString());
                    OpportunitySuccessFactor addedFactor = OpportunitySuccessFactor.GetOpportunitySuccessFactorById(strategy.SuccessFactors, factorId);
                    if (addedFactor != null)
                    {
                        successFactor.Clear();
                        bool changed = false;
                        // A write reported as failed skips the insert silently. After a successful
                        // insert, the factor is refilled from the stored record.
                        if (addedFactor.UpdateMaxObject(successFactor, true, ref changed))
                        {
                            if (!successFactor.Insert())
                            {
                                throw new MxMaAccessInsertException(successFactor.GetLastEventDesc());
                            }
                            addedFactor.PopulateFromMaxObject(successFactor);
                        }
                    }
                }
                IEnumerator changedEnumerator = changedIds.GetEnumerator();
                while (changedEnumerator.MoveNext())
                {
                    int factorId = int.Parse(changedEnumerator.Current.ToString());
                    OpportunitySuccessFactor changedFactor = OpportunitySuccessFactor.GetOpportunitySuccessFactorById(strategy.SuccessFactors, factorId);
                    if (changedFactor != null)
                    {
                        successFactor.Clear();
                        // Changed factors are found by Type 3, record type 0 and their id. A
                        // missing row throws, and the update runs only when the write reported a
                        // change.
                        successFactor.Type = 3;
                        successFactor.Rec_Type = 0;
                        successFactor.Success_Factor_Id = factorId;
                        if (!successFactor.Select(1))
                        {
                            throw new MxFindObjectException();
                        }
                        bool changed = false;
                        if (!changedFactor.UpdateMaxObject(successFactor, false, ref changed))
                        {
                            throw new MxSaveObjectPropsException();
                        }
                        if (changed)
                        {
                            if (!successFactor.Update())
                            {
                                throw new MxMaAccessUpdateException(successFactor.GetLastEventDesc());
                            }
                            changedFactor.PopulateFromMaxObject(successFactor);
                        }
                        successFactor.EndSelect();
                    }
                }
                successFactor.Clear();
                MxAccess.ReleaseComObject(successFactor);
            }
            catch (COMException ex)
            {
                throw new MxMaAccessComException(ex.ToString());
            }
        }
        /// <summary>
        /// Saves steps as blob items with the same pattern. Removed steps go to DeleteStrategyItems
        /// under "OLPSteps", added ones are inserted and read back, and changed ones are selected
        /// and updated. It runs after the roles and before the activities in
        /// UpdateOpportunityStrategy.
        /// </summary>
        private void SaveStrategySteps(OpportunityStrategy strategy, int templateStrategyId)
        {
            try
            {
                BridaTix.IOMSObject blob = this.m_pMaHost.CreateObject("OMS.Blob", this.m_sLoginString) as BridaTix.IOMSObject;
                ArrayList addedIds = new ArrayList();
                ArrayList removedIds = new ArrayList();
                ArrayList changedIds = new ArrayList();
                if (templateStrategyId != 0)
                {
                    IEnumerator stepEnumerator = strategy.Steps.GetEnumerator();
                    while (stepEnumerator.MoveNext())
                    {
                        OpportunityStep opportunityStep = stepEnumerator.Current as OpportunityStep;
                        addedIds.Add(opportunityStep.OpportunityStepId.ToString());
                    }
                }
                else
                {
                    OpportunityStepList savedSteps = this.ReadOpportunityStepList(strategy.Key);
                    this.MigrateList(savedSteps, strategy.Steps, ref addedIds, ref removedIds, ref changedIds);
                }
                string text = "";
                IEnumerator removedEnumerator = removedIds.GetEnumerator();
                while (removedEnumerator.MoveNext())
                {
                    text = text + ";" + removedEnumerator.Current.ToString();
                }
                this.DeleteStrategyItems(blob, text.TrimStart(";".ToCharArray()), "OLPSteps");
                IEnumerator addedEnumerator = addedIds.GetEnumerator();
                while (addedEnumerator.MoveNext())
                {
                    int stepId = int.Parse(addedEnumerator.Current.ToString());
                    OpportunityStep addedStep = OpportunityStep.GetStep(strategy.Steps, stepId);
                    if (addedStep != null)
                    {
                        blob.Clear();
                        bool changed = false;
                        // As with roles, a write reported as failed skips the insert without an
                        // error.
                        if (addedStep.WriteTo(blob, true, ref changed))
                        {
                            if (!blob.Insert())
                            {
                                throw new MxMaAccessInsertException(blob.GetLastEventDesc());
                            }
                            addedStep.ReadFrom(blob);
                        }
                    }
                }
                IEnumerator changedEnumerator = changedIds.GetEnumerator();
                while (changedEnumerator.MoveNext())
                {
                    int stepId = int.Parse(changedEnumerator.Current.ToString());
                    OpportunityStep changedStep = OpportunityStep.GetStep(strategy.Steps, stepId);
                    if (changedStep != null)
                    {
                        blob.Clear();
                        // Changed steps are found by blob Type 2 with the step id in Step_Id. A
                        // missing row throws MxFindObjectException.
                        blob.Type = 2;
                        blob.Step_Id = stepId;
                        if (!blob.Select(1))
                        {
                            throw new MxFindObjectException();
                        }
                        bool changed = false;
                        if (!changedStep.WriteTo(blob, false, ref changed))
                        {
                            throw new MxSaveObjectPropsException();
                        }
                        if (changed)
                        {
                            if (!blob.Update())
                            {
                                throw new MxMaAccessUpdateException(blob.GetLastEventDesc());
                            }
                            changedStep.ReadFrom(blob);
                        }
                        blob.EndSelect();
                    }
                }
                blob.Clear();
                MxAccess.ReleaseComObject(blob);
            }
            catch (COMException ex)
            {
                throw new MxMaAccessComException(ex.ToString());
            }
        }
        /// <summary>
        /// Updates one existing standing. A null standing does nothing, and a missing standing
        /// throws. The standing is selected by blob name "OLPStanding" with its id in Step_Id, and
        /// is written back only when the write reported a change. The caller owns the blob.
        /// EndSelect and Clear at the end leave it ready for the next standing, and this method
        /// never releases it.
        /// </summary>
        private void UpdateStanding(ref OpportunityStanding standing, BridaTix.IOMSObject blob)
        {
            if (standing != null)
            {
                blob.Clear();
                blob.SetEnumValue("BlobName", "OLPStanding");
                int standingId = standing.OpportunityStandingId.m_iValue;
                blob.Step_Id = standingId;
                if (!blob.Select(1))
                {
                    throw new MxFindObjectException();
                }
                bool changed = false;
                if (!standing.WriteToOMSObject(blob, false, ref changed))
                {
                    throw new MxSaveObjectPropsException();
                }
                if (changed)
                {
                    if (!blob.Update())
                    {
                        throw new MxMaAccessUpdateException(blob.GetLastEventDesc());
                    }
                    standing.ReadFromOMSObject(blob);
                }
                blob.EndSelect();
                blob.Clear();
            }
        }
    }
}
