using System;
using System.Collections;
using BridaTix;

namespace Valraria.Data
{
    public partial class OpportunityAccess : MxAbAccessFiscal
    {
        #region Opportunity Database Utilities

        /// <summary> Update the database representation of an opportunity strategy </summary>
        private void UpdateStrategyOpp(IStrategyLink rslStrategyLink, OpportunityStrategy strategy, int nSourceOppNumber)
        {
            string sSQL;
            ArrayList asStandings = new ArrayList();

            // Build up the SQL needed to get all responses currently defined in DB for this opp
            while (0 == nSourceOppNumber)
            {
                sSQL = "";

                foreach (OpportunityRole oRole in strategy.Roles)
                {
                    sSQL = sSQL + "," + oRole.OpportunityRoleId.ToString();
                }
                foreach (OpportunitySuccessFactor oFactor in strategy.SuccessFactors)
                {
                    sSQL = sSQL + "," + oFactor.OpportunitySuccessFactorId.ToString();
                }

                // This drops the leading comma left by the loops above, so ids 4, 9 and 12 give
                // "4,9,12". With no roles and no factors the list is empty.
                sSQL = sSQL.TrimStart(",".ToCharArray());

                // Find existing responses in database
                rslStrategyLink.Clear();
                rslStrategyLink.Dynamic_Strat = 1;
                rslStrategyLink.SetEnumValue("Opp_Number", nSourceOppNumber);
                // The comma-separated id list goes in as an enumerated value, so one Select
                // matches every role and factor id at once.
                rslStrategyLink.SetEnumValue("Step_Role_Id", sSQL);
                if (rslStrategyLink.Select())
                {
                    do
                    {
                        // A link whose Step_Role_Id maps to no standing in the strategy is stale
                        // and is deleted. Links that still match are recorded so the insert pass
                        // below does not add them a second time.
                        OpportunityStanding currStanding = (OpportunityStanding)strategy.GetStandingObject(rslStrategyLink.Step_Role_Id);
                        if (currStanding == null)
                        {
                            rslStrategyLink.Delete();
                        }
                        else
                        {
                            // Ids are kept as strings because the insert pass checks membership
                            // with the same ToString form.
                            asStandings.Add(currStanding.OpportunityStandingId.ToString());
                        }
                    } while (rslStrategyLink.GetNext());
                    rslStrategyLink.EndSelect();
                }
                else if (2007 != rslStrategyLink.GetLastEventCode())
                {
                    throw new MxMaAccessReadException(rslStrategyLink.GetLastEventDesc());
                }
                break;
            }

            // Make sure there is a link for every response in the strategy
            while (true)
            {
                // Loop over roles
                foreach (OpportunityRole oRole in strategy.Roles)
                {
                    // Loop over responses
                    foreach (OpportunityStanding oStanding in oRole.Standings)
                    {
                        if (!asStandings.Contains(oStanding.OpportunityStandingId.ToString()))
                        {
                            // Role standings are written with type id 7 and factor standings with
                            // type id 6. Both use chronological order 0.
                            UpdateStrategyOppRSL(rslStrategyLink, oRole.OpportunityRoleId.m_iValue, oStanding.OpportunityStandingId.m_iValue, 7, 0);
                        }
                    }
                }

                // Loop over factors
                foreach (OpportunitySuccessFactor oFactor in strategy.SuccessFactors)
                {
                    // Loop over responses
                    foreach (OpportunityStanding oStanding in oFactor.Standings)
                    {
                        if (!asStandings.Contains(oStanding.OpportunityStandingId.ToString()))
                        {
                            UpdateStrategyOppRSL(rslStrategyLink, oFactor.OpportunitySuccessFactorId.m_iValue, oStanding.OpportunityStandingId.m_iValue, 6, 0);
                        }
                    }
                }

                break;
            }

            // The shared link object is cleared on exit so the next caller does not inherit the
            // filter values set here.
            rslStrategyLink.Clear();
        }

        /// <summary> Update the database representation of an opportunity Response/Standing/Link </summary>	
        private void UpdateStrategyOppRSL(IStrategyLink rslStrategyLink, int nResponseId, int nStandingId, int nTypeId, int nChronOrder)
        {
            // The object is cleared before and after the insert because the same IStrategyLink
            // instance is reused across many inserts.
            rslStrategyLink.Clear();
            rslStrategyLink.Strategy_Id = nResponseId;
            rslStrategyLink.Step_Role_Id = nStandingId;
            rslStrategyLink.Type_Id = nTypeId;
            rslStrategyLink.Chron_Order = nChronOrder;
            rslStrategyLink.Dynamic_Strat = 1;
            rslStrategyLink.Insert();
            rslStrategyLink.Clear();
        }

        /// <summary> Update the database representation of an opportunity step </summary>	
        private void UpdateOppStep(string sOppId, int nStepId, int nActivityId, int nStatus, int nDuration, double dCost, string sStartDate, int nIconType, int nAlarm, int nAlarmLeadMin, int nRespMemOId, int nWithRoleId, string sPriority, int nStandingId, int nScore, int nFollowUpTask, string sDescription)
        {
            // Type 1 marks a step/activity row. A step row is keyed by opp id, step id and
            // activity id, with Opp_Number fixed at 0.
            bdm.Clear();
            bdm.Type = 1;
            bdm.Opp_Id = sOppId;
            bdm.Opp_Number = 0;
            bdm.Step_Id = nStepId;
            bdm.Activity_Id = nActivityId;
            if (bdm.Select())
            {
                // Description changes are tracked apart from the other fields, but either kind of
                // change triggers the same single Update.
                bool bChanged = false;
                bool bDescUpdate = false;

                if (bdm.Status != nStatus)
                {
                    bChanged = true;
                    bdm.Status = nStatus;
                }
                if (bdm.Duration != nDuration)
                {
                    bChanged = true;
                    bdm.Duration = nDuration;
                }
                if (bdm.Cost != dCost)
                {
                    bChanged = true;
                    bdm.Cost = dCost;
                }

                string sNullDate = "";
                string sCurrDateFormatted = sNullDate;
                string sNewDateFormatted = sNullDate;

                // Both dates are parsed and reformatted before comparison, so two spellings of the
                // same instant do not count as a change.
                try
                {
                    DateTime dtCurrent = DateTime.Parse(bdm.Start_Date);
                    sCurrDateFormatted = dtCurrent.ToString();
                }
                catch (Exception)
                {
                    // An unparsable stored date compares as the "none" date.
                    sCurrDateFormatted = MxDateTime.MxNoneDate;
                }

                try
                {
                    DateTime dtNew = DateTime.Parse(sStartDate);
                    sNewDateFormatted = dtNew.ToString();
                }
                catch (Exception)
                {
                    // An unparsable incoming date compares as today's date. This differs from the
                    // fallback used for the stored value.
                    sNewDateFormatted = MxDateTime.MxToday;
                }

                if (0 != sCurrDateFormatted.CompareTo(sNewDateFormatted))
                {
                    // The raw caller string is stored, not the reformatted one.
                    bdm.Start_Date = sStartDate;
                    bChanged = true;
                }

                if (bdm.Icon_Type != nIconType)
                {
                    bdm.Icon_Type = nIconType;
                    bChanged = true;
                }
                if (bdm.Alarm != nAlarm)
                {
                    bdm.Alarm = nAlarm;
                    bChanged = true;
                }
                if (bdm.Alarm_Lead_Min != nAlarmLeadMin)
                {
                    bdm.Alarm_Lead_Min = nAlarmLeadMin;
                    bChanged = true;
                }
                if (bdm.Resp_Mem_id != nRespMemOId)
                {
                    bdm.Resp_Mem_id = nRespMemOId;
                    bChanged = true;
                }
                if (bdm.With_Role_Id != nWithRoleId)
                {
                    bdm.With_Role_Id = nWithRoleId;
                    bChanged = true;
                }
                // A plain string comparison is used, so a difference in letter case counts as a
                // change.
                if (0 != bdm.Priority.CompareTo(sPriority))
                {
                    bdm.Priority = sPriority;
                    bChanged = true;
                }
                if (bdm.Standing_Id != nStandingId)
                {
                    bdm.Standing_Id = nStandingId;
                    bChanged = true;
                }
                if (bdm.Score != nScore)
                {
                    bdm.Score = nScore;
                    bChanged = true;
                }
                if (bdm.Follow_Up_Task != nFollowUpTask)
                {
                    bdm.Follow_Up_Task = nFollowUpTask;
                    bChanged = true;
                }
                if (0 != bdm.Description.CompareTo(sDescription))
                {
                    bdm.Description = sDescription;
                    bDescUpdate = true;
                }

                if (bChanged || bDescUpdate)
                {
                    // The row is written only when at least one field differs, which avoids a
                    // round trip for unchanged steps.
                    bdm.Update();
                }

                bdm.EndSelect();
            }
            else
            {
                string sNullValueString = "";
                // If no row matches, a new one is inserted with no client and contact number 0.
                UpdateLinkRow(sOppId, nStepId, nActivityId, 1, sNullValueString, 0, nStatus, nDuration, dCost, sStartDate, sNullValueString, nIconType, nAlarm, nAlarmLeadMin, nRespMemOId, nWithRoleId, sPriority, nStandingId, nScore, nFollowUpTask, sDescription);
            }
        }

        /// <summary> Update the database representation of an opportunity milestone </summary>	
        private void UpdateMilestone(string sOppId, int nStepId, int nStatus, int nDuration, double dCost, string sStartDate, string sCompDate)
        {
            // An empty start date is replaced with the current time, so a milestone row is never
            // written without a start.
            string sMilestoneDate = sStartDate;
            if (0 == sStartDate.Length)
            {
                sMilestoneDate = DateTime.Now.ToString(MxDateTime.MxDateTimePattern);
            }

            bdm.Clear();
            // Type 2 marks a milestone row. It is keyed by step id alone; the activity is not part
            // of the key.
            bdm.Type = 2;
            bdm.Opp_Id = sOppId;
            bdm.Opp_Number = 0;
            bdm.Step_Id = nStepId;
            if (bdm.Select())
            {
                bool bChanged = false;

                if (bdm.Status != nStatus)
                {
                    bdm.Status = nStatus;
                    bChanged = true;
                }
                if (bdm.Duration != nDuration)
                {
                    bdm.Duration = nDuration;
                    bChanged = true;
                }
                if (bdm.Cost != dCost)
                {
                    bdm.Cost = dCost;
                    bChanged = true;
                }

                string sNullDate = "";
                string sCurrDateFormatted = sNullDate;
                string sNewDateFormatted = sNullDate;
                string sCompDateFormatted = sNullDate;
                string sNewCompDateFormatted = sNullDate;

                try
                {
                    DateTime dtCurrent = DateTime.Parse(bdm.Start_Date);
                    sCurrDateFormatted = dtCurrent.ToString();
                }
                catch (Exception)
                {
                    sCurrDateFormatted = MxDateTime.MxNoneDate;
                }

                try
                {
                    DateTime dtNew = DateTime.Parse(sMilestoneDate);
                    sNewDateFormatted = dtNew.ToString();
                }
                catch (Exception)
                {
                    sNewDateFormatted = MxDateTime.MxToday;
                }

                try
                {
                    DateTime dtCurrent = DateTime.Parse(bdm.End_Date);
                    sCompDateFormatted = dtCurrent.ToString();
                }
                catch (Exception)
                {
                    sCompDateFormatted = MxDateTime.MxNoneDate;
                }

                try
                {
                    DateTime dtNew = DateTime.Parse(sCompDate);
                    sNewCompDateFormatted = dtNew.ToString();
                }
                catch (Exception)
                {
                    // An unparsable completion date on either side compares as the "none" date, so
                    // two unparsable values count as equal.
                    sNewCompDateFormatted = MxDateTime.MxNoneDate;
                }

                if (0 != sCurrDateFormatted.CompareTo(sNewDateFormatted))
                {
                    bdm.Start_Date = sMilestoneDate;
                    bChanged = true;
                }

                // A completion-date change is written on its own without setting bChanged. The
                // early return below is taken only when neither date nor any other field differs.
                if (0 != sCompDateFormatted.CompareTo(sNewCompDateFormatted))
                {
                    bdm.End_Date = sCompDate;
                }
                else if (bChanged == false)
                {
                    // EndSelect must run before returning so the open selection is released.
                    bdm.EndSelect();
                    return;
                }

                bdm.Update();
                bdm.EndSelect();
            }
            else
            {
                string sNullValueString = "";
                // A new milestone gets activity id 0, and the step-only fields are left at zero
                // and Missing.
                UpdateLinkRow(sOppId, nStepId, 0, 2, sNullValueString, 0, nStatus, nDuration, dCost, sMilestoneDate, sCompDate, 0, 0, 0, 0, 0, MxObject.Missing, 0, 0, 0, sNullValueString);
            }
        }

        /// <summary> Update the database representation of an opportunity step standing </summary>	
        private void UpdateLinkStepStanding(string sOppId, int nStepId, int nStandingId, int nScore)
        {
            // Find the step in question
            bdm.Clear();
            // Type 3 marks a step standing row, keyed by step id.
            bdm.Type = 3;
            bdm.Opp_Id = sOppId;
            bdm.Opp_Number = 0;
            bdm.Step_Id = nStepId;
            if (bdm.Select())
            {
                bool bChanged = false;

                if (bdm.Standing_Id != nStandingId)
                {
                    bdm.Standing_Id = nStandingId;
                    bChanged = true;
                }

                if (bdm.Score != nScore)
                {
                    bdm.Score = nScore;
                    bChanged = true;
                }

                if (bChanged)
                {
                    bdm.Update();
                }

                bdm.EndSelect();
            }
            else
            {
                string sNullValueString = "";
                // The new row carries only the standing and score. Dates and other step fields are
                // left empty or zero.
                UpdateLinkRow(sOppId, nStepId, 0, 3, sNullValueString, 0, 0, 0, 0.0, sNullValueString, sNullValueString, 0, 0, 0, 0, 0, MxObject.Missing, nStandingId, nScore, 0, sNullValueString);
            }
        }

        /// <summary> Update the database representation of an opportunity factor standing </summary>	
        private void UpdateLinkFactorStanding(string sOppId, int nStepId, int nStandingId, int nScore)
        {
            string sNullValueString = "";

            // Find the factor in question
            bdm.Clear();
            // Type 4 marks a factor standing row. The step id parameter holds the factor id here.
            bdm.Type = 4;
            bdm.Opp_Id = sOppId;
            bdm.Opp_Number = 0;
            bdm.Step_Id = nStepId;
            if (bdm.Select())
            {
                bool bChanged = false;

                if (bdm.Standing_Id != nStandingId)
                {
                    bdm.Standing_Id = nStandingId;
                    bChanged = true;
                }

                if (bdm.Score != nScore)
                {
                    bdm.Score = nScore;
                    bChanged = true;
                }

                if (bChanged)
                {
                    bdm.Update();
                }

                bdm.EndSelect();
            }
            else
            {
                UpdateLinkRow(sOppId, nStepId, 0, 4, sNullValueString, 0, 0, 0, 0.0, sNullValueString, sNullValueString, 0, 0, 0, 0, 0, MxObject.Missing, nStandingId, nScore, 0, sNullValueString);
            }
        }

        /// <summary> Update the database representation of an opportunity contact </summary>	
        private void UpdateContact(string sOppId, int nStepId, string sClientId, int nContactNumber, string sDescription, ref int nActivityId)
        {
            bdm.Clear();
            // A contact row is keyed by step, client id and contact number together.
            bdm.Type = 13;				// Contact
            bdm.Opp_Id = sOppId;
            bdm.Opp_Number = 0;
            bdm.Step_Id = nStepId;
            bdm.Client_Id = sClientId;
            bdm.Contact_Number = nContactNumber;
            if (bdm.Select())
            {
                // For an existing contact the stored activity id is returned through nActivityId
                // so the caller can keep using it.
                nActivityId = bdm.Activity_Id;

                if (0 != bdm.Description.CompareTo(sDescription))
                {
                    bdm.Description = sDescription;
                    bdm.Update();
                }

                bdm.EndSelect();
            }
            else
            {
                // A new contact gets a random activity id in the range 10000 to 99999999. Nothing
                // here checks that the id is not already in use.
                int nNewActivityId = MxObject.RandomInt(10000, 100000000);
                string sNullValueString = "";
                UpdateLinkRow(sOppId, nStepId, nNewActivityId, 13, sClientId, nContactNumber, 0, 0, 0.0, sNullValueString, sNullValueString, 0, 0, 0, 0, 0, MxObject.Missing, 0, 0, 0, sDescription);
                nActivityId = nNewActivityId;
            }
        }

        /// <summary> Insert the database representation of an opportunity link row </summary>	
        private void UpdateLinkRow(string sOppId, int nStepId, int nActivityId, int nType, string sClientId, int nContactNumber, int nStatus, int nDuration, double dCost, string sStartDate, string sEndDate, int nIconType, int nAlarm, int nAlarmLeadMin, int nRespMemId, int nWithRoleId, string sPriority, int nStandingId, int nScore, int nFollowUpTask, string sDescription)
        {
            // This always inserts a row and never updates one. Callers search for a matching row
            // first.
            bdm.Clear();
            bdm.Opp_Id = sOppId;
            bdm.Step_Id = nStepId;
            bdm.Activity_Id = nActivityId;

            bdm.Type = nType;
            bdm.Client_Id = sClientId;
            bdm.Contact_Number = nContactNumber;
            bdm.Status = nStatus;
            bdm.Duration = nDuration;
            bdm.Cost = dCost;
            bdm.Start_Date = sStartDate;
            bdm.End_Date = sEndDate;

            bdm.Icon_Type = nIconType;
            bdm.Alarm = nAlarm;
            bdm.Alarm_Lead_Min = nAlarmLeadMin;
            bdm.Resp_Mem_id = nRespMemId;
            bdm.With_Role_Id = nWithRoleId;
            bdm.Priority = sPriority;
            bdm.Standing_Id = nStandingId;
            bdm.Score = nScore;
            bdm.Follow_Up_Task = nFollowUpTask;
            // Opp_Type is always 0 for rows written here, and the delete filters below match on
            // that value.
            bdm.Opp_Type = 0;

            bdm.Description = sDescription;
            bdm.Insert();

            bdm.Clear();
        }

        /// <summary> Delete stale rows in opp link table </summary>	
        private void DeleteOppLinks(string strOppId)
        {
            // Find the steps in question
            bdm.Clear();
            // SubFilterStart groups conditions: the outer group fixes the opportunity and Opp_Type
            // 0, and the inner group lists link types. The repeated Type assignments add
            // alternatives rather than overwrite each other, which is how this filter matches all
            // six types.
            bdm.SubFilterStart(true, false);
            bdm.Opp_Id = strOppId;
            bdm.Opp_Type = 0;
            bdm.SubFilterStart(false, false);
            bdm.Type = 1;				// Step
            bdm.Type = 2;				// Milestone
            bdm.Type = 3;				// Step Standing
            bdm.Type = 4;				// Factor Standing
            bdm.Type = 5;				// Standing 
            bdm.Type = 13;				// Contact
            bdm.SubFilterEnd();		// Link type
            bdm.SubFilterEnd();		// Opp Type
            // Every matching row is deleted one at a time through the open cursor.
            if (bdm.Select())
            {
                do
                {
                    bdm.Delete();
                } while (bdm.GetNext());
                bdm.EndSelect();
            }
            // The object is cleared afterwards so the next query starts without these filter
            // groups.
            bdm.Clear();
        }

        /// <summary> Update the database representation of an opportunity strategy </summary>
        private void UpdateDBStrategy(string strOppId, OpportunityStrategy strategy)
        {
            // build list of unique steps and activities in strategy
            ArrayList asSteps = new ArrayList();
            // The id lists are kept as strings with duplicates removed, and are parsed back with
            // int.Parse when the filter is built.
            ArrayList asActivities = new ArrayList();
            ArrayList asRoles = new ArrayList();
            ArrayList asSuccessFactors = new ArrayList();

            foreach (OpportunityStep oStep in strategy.Steps)
            {
                if (!asSteps.Contains(oStep.OpportunityStepId.ToString()))
                {
                    asSteps.Add(oStep.OpportunityStepId.ToString());
                }

                OpportunityActivityList oActivities = oStep.Activities;
                // Activities, roles and success factors may be null, and a null list is skipped.
                if (null != oActivities)
                {
                    foreach (OpportunityActivity oActivity in oActivities)
                    {
                        if (!asActivities.Contains(oActivity.OpportunityActivityId.ToString()))
                        {
                            asActivities.Add(oActivity.OpportunityActivityId.ToString());
                        }
                    }
                }
            }

            OpportunityRoleList oRoles = strategy.Roles;
            if (null != oRoles)
            {
                foreach (OpportunityRole oRole in oRoles)
                {
                    if (!asRoles.Contains(oRole.OpportunityRoleId.ToString()))
                    {
                        asRoles.Add(oRole.OpportunityRoleId.ToString());
                    }
                }
            }

            OpportunitySuccessFactorList oSuccessFactors = strategy.SuccessFactors;
            if (null != oSuccessFactors)
            {
                foreach (OpportunitySuccessFactor oSuccessFactor in oSuccessFactors)
                {
                    if (!asSuccessFactors.Contains(oSuccessFactor.OpportunitySuccessFactorId.ToString()))
                    {
                        asSuccessFactors.Add(oSuccessFactor.OpportunitySuccessFactorId.ToString());
                    }
                }
            }

            // Remove rows for stale steps and activities in opp link
            bdm.Clear();

            // Remove rows for stale steps and activities in opp link
            bdm.SubFilterStart(true, false);
            // Only rows for this opportunity with Opp_Type 0 are considered for removal.
            bdm.Opp_Id = strOppId;
            bdm.Opp_Type = 0;

            bdm.SubFilterStart(false, false);

            bdm.SubFilterStart(true, false);
            bdm.Type = 1;				// Step Activity Link
            // The step/activity IN filter is added only when both lists are non-empty. Otherwise
            // the group matches on type 1 alone.
            if (0 < asActivities.Count && 0 < asSteps.Count)
            {
                bdm.SubFilterStart(true, true);
                bdm.SetEnumValue("Step_Id", ConvertArrayListTo_In_Operator(asSteps));
                bdm.SetEnumValue("Activity_Id", ConvertArrayListTo_In_Operator(asActivities));
                bdm.SubFilterEnd();
            }
            bdm.SubFilterEnd();		// Step Activity Link

            bdm.SubFilterStart(true, false);
            bdm.Type = 2;				// Milestone Key
            foreach (string sStepName in asSteps)
            {
                bdm.SubFilterStart(true, true);
                // Each step id is added as its own sub-group within the type 2 group.
                bdm.Step_Id = int.Parse(sStepName);
                bdm.SubFilterEnd();
            }
            bdm.SubFilterEnd();		// Milestone Key

            bdm.SubFilterStart(true, false);
            bdm.Type = 3;				// Step/Standing Key
            foreach (string sFactorName in asSuccessFactors)
            {
                bdm.SubFilterStart(true, true);
                // The type 3 group is built from success factor ids, while the type 4 group below
                // is built from role ids.
                bdm.Step_Id = int.Parse(sFactorName);
                bdm.SubFilterEnd();
            }
            bdm.SubFilterEnd();		// Step/Standing Key

            bdm.SubFilterStart(true, false);
            bdm.Type = 4;				// Factor/Standing Key
            foreach (string sRoleName in asRoles)
            {
                bdm.SubFilterStart(true, true);
                bdm.Step_Id = int.Parse(sRoleName);
                bdm.SubFilterEnd();
            }
            bdm.SubFilterEnd();		// Factor/Standing Key

            bdm.SubFilterStart(true, false);
            // The type 5 group has no further conditions.
            bdm.Type = 5;				// Standing Key
            bdm.SubFilterEnd();		// Standing Key

            bdm.SubFilterStart(true, false);
            bdm.Type = 13;				// Opp/Role/Contact Link
            // For every role id, the contacts of every role in the strategy are added. With r
            // roles and c contacts in total this adds r times c sub-groups; for example, 3 roles
            // and 4 contacts give 12.
            foreach (string sRoleName in asRoles)
            {
                foreach (OpportunityRole oRole in strategy.Roles)
                {
                    foreach (AbEntry oContact in oRole.Contacts)
                    {
                        bdm.SubFilterStart(true, true);
                        bdm.Step_Id = int.Parse(sRoleName);
                        bdm.Client_Id = oContact.ClientId.ToString();
                        // The contact number goes through a string round trip to become an int.
                        // int.Parse throws if its text is not a whole number.
                        bdm.Contact_Number = int.Parse(oContact.ContactNumber.ToString());
                        bdm.SubFilterEnd();
                    }
                }
            }
            bdm.SubFilterEnd();		// Opp/Role/Contact Link

            // These two SubFilterEnd calls close the groups opened with the link-type alternatives
            // and with the opp id and type.
            bdm.SubFilterEnd();		// Opp Type
            bdm.SubFilterEnd();		// Link Type

            // Every row matching the assembled filter is deleted.
            if (bdm.Select())
            {
                do
                {
                    bdm.Delete();
                } while (bdm.GetNext());
                bdm.EndSelect();
            }

            bdm.Clear();
        }

        /// <summary> Delete appointments for this opp </summary>	
        private void DeleteOppAppointments()
        {
            // Sanitize appointments.
            try
            {
                // One hot-list object is created and used for the search.
                IHotList plsAppts = GetAccess().CreateObject(MxAbHotListMarshaler.CLSID.OBJECT_NAME, m_pPassword) as IHotList;

                while (true)
                {
                    // Remove appointments for this opp.
                    IHotList pFindAppts = plsAppts;
                    // The search is for opportunity-related entries (Related_To 2) with Completed
                    // set to 1.
                    pFindAppts.Opp_Id = bdj.Opp_Id;
                    pFindAppts.Opp_Number = bdj.Opp_Number;
                    pFindAppts.Related_To = 2;
                    pFindAppts.Completed = 1;
                    if (pFindAppts.Select())
                    {
                        do
                        {
                            // Each match is detached from the opportunity and its plan by setting
                            // empty keys, not deleted.
                            pFindAppts.Opp_Id = MxAbConstants.EMPTY_KEY;
                            pFindAppts.Opp_Number = 0;
                            pFindAppts.Plan_Id = MxAbConstants.EMPTY_KEY;
                            pFindAppts.Plan_Number = 0;
                            pFindAppts.Update();
                        } while (pFindAppts.GetNext());

                        pFindAppts.EndSelect();
                    }
                    else
                        if (2007 != pFindAppts.GetLastEventCode())
                    {
                        throw new MxMaAccessReadException(pFindAppts.GetLastEventDesc());
                    }

                    // The COM object is released explicitly so the native reference does not wait
                    // for garbage collection.
                    MxAccess.ReleaseCOMObject(pFindAppts);
                    break;
                }

                while (true)
                {
                    // Remove appointments for step and milestone links
                    IAppointmentsTbl pFindAppts = GetAccess().CreateObject(MxAbApptTblMarshaler.CLSID.OBJECT_NAME, m_pPassword) as IAppointmentsTbl;
                    pFindAppts.Master_Id = bdj.Opp_Id;
                    pFindAppts.Master_Number = bdj.Opp_Number;
                    pFindAppts.Entity_Type = 2;
                    pFindAppts.Completed = 1;
                    if (pFindAppts.Select())
                    {
                        do
                        {
                            // These appointments are detached from their master and plan in the
                            // same way as above.
                            pFindAppts.Master_Id = MxAbConstants.EMPTY_KEY;
                            pFindAppts.Master_Number = 0;
                            pFindAppts.Plan_Id = MxAbConstants.EMPTY_KEY;
                            pFindAppts.Plan_Number = 0;
                            pFindAppts.Update();
                        } while (pFindAppts.GetNext());

                        pFindAppts.EndSelect();
                    }
                    else
                    {
                        // Event code 2007 is not treated as an error here either. Any exception
                        // thrown in this method is caught by the empty catch below, so callers
                        // never see a failure from this method.
                        if (2007 != pFindAppts.GetLastEventCode())
                        {
                            throw new MxMaAccessReadException(pFindAppts.GetLastEventDesc());
                        }
                    }

                    MxAccess.ReleaseCOMObject(pFindAppts);
                    break;
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary> Write selling method to database after column changes</summary>	
        private void UpdateStageAverageAge(Opportunity opportunity)
        {
            // This object is released only on the normal path at the end of the method.
            ISalesProcessStageTbl pStage = GetAccess().CreateObject(MxAbStageTblMarshaler.CLSID.OBJECT_NAME, m_pPassword) as ISalesProcessStageTbl;

            try
            {
                bdj.Clear();
                // The opportunity's key fields are copied into bdj so that Select(1) can find its
                // stored record.
                opportunity.ReadToAbEntry(ref bdj);

                // A missing opportunity record throws MxFindObjectException.
                if (bdj.Select(1))
                {
                    // Opportunities without a sales process have no stage to update, so they are
                    // skipped.
                    if (!string.IsNullOrEmpty(bdj.Process_Id))
                    {
                        pStage.Clear();
                        pStage.Process_Id = bdj.Process_Id;
                        pStage.Process_Number = bdj.Process_Number;
                        pStage.Stage_Id = bdj.Current_Stage_Id;
                        pStage.Stage_Number = bdj.Current_Stage_Number;

                        if (pStage.Select(1))
                        {
                            double dElapsedDays = 0.0;

                            double dDaysIn = 0.0;

                            DateTime dtToday = this.Now;

                            // If the opp is open (not Won, Lost or Abandoned), we adjust the start-in for the current selling-method stage
                            if (bdj.Status < 3)
                            {
                                // The stage's stored elapsed days become the opportunity's days in
                                // the stage, and the stage value is reset to 0.
                                dDaysIn = pStage.Elapsed_Days;

                                // Reset the elapsed days. We are using the opp not the selling method stage for this.
                                pStage.Elapsed_Days = 0.0;
                                pStage.Update();

                                // Adjust the start-in to the current selling-method stage
                                DateTime dtChangeDate = dtToday.AddDays(-dDaysIn);

                                // The invariant format is used here so the value parses back with
                                // the invariant culture in the closed branch below.
                                bdj.Current_Stage_Change_Date = dtChangeDate.ToString(MxDateTime.MxDateTimePattern, System.Globalization.DateTimeFormatInfo.InvariantInfo);
                                bdj.Update();
                            }
                            else
                            {
                                // If the opp has been closed, we are replacing the elapsed (age) days of the old selling-method stage, with the age of this one
                                dElapsedDays = 0.0;

                                try
                                {
                                    // If the stored date fails to parse, elapsed days stay at 0
                                    // and the stage is updated with 0.
                                    DateTime dtStart = DateTime.Parse(bdj.Current_Stage_Change_Date, System.Globalization.CultureInfo.InvariantCulture);
                                    TimeSpan diff = dtToday - dtStart;
                                    // TotalDays keeps the fraction, so 36 hours gives 1.5.
                                    dElapsedDays = diff.TotalDays;
                                }

                                catch (Exception) { }

                                pStage.Elapsed_Days = dElapsedDays;
                                pStage.Update();
                            }
                        }
                    }
                }
                else
                    throw new MxFindObjectException();
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // COM errors are rethrown with the full exception text. In that case pStage is not
                // released.
                throw new MxMaAccessComException(e.ToString());
            }

            MxAccess.ReleaseCOMObject(pStage);
        }

        #endregion
    }
}
