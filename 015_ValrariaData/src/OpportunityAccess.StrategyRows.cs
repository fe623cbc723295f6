/*
 * Keeps an opportunity's stored link rows in line with an in-memory strategy, and also maintains
 * related appointment and stage data. Most methods share the m_oppLink record object: each clears
 * it, sets key fields and calls Select, then either compares and updates the found row in place
 * or, when nothing matches, inserts a row through UpdateLinkRow. Because of that shared object,
 * calls that use m_oppLink must not be interleaved. Link rows are told apart by Type: 1 step, 2
 * milestone, 3 step standing, 4 factor standing, 5 standing and 13 contact, while response rows of
 * types 6 and 7 go to a separate IStrategyLink. DeleteOppLinks and UpdateDBStrategy build nested
 * sub-filters on m_oppLink and delete every row that matches, and the appointment and stage
 * methods work through objects created from m_pMaHost.
 */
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
            // sSQL ends up as a comma-separated list of ids, not a full statement; it is handed to
            // SetEnumValue below.
            string sSQL;
            // asStandings collects, as strings, the ids of standings that already have a stored
            // row, so the second pass inserts only standings missing from it.
            ArrayList asStandings = new ArrayList();

            // Build up the SQL needed to get all responses currently defined in DB for this opp
            while (0 == nSourceOppNumber)
            {
                // The enclosing loop runs at most once, ending at its break, and only when
                // nSourceOppNumber is 0; for any other value no stored rows are read and
                // asStandings stays empty, so every standing of every role and factor gets a new
                // row.
                sSQL = "";

                // Role ids and then success factor ids are appended, each with a leading comma;
                // roles 4 and 9 with factor 12 give ",4,9,12", which the TrimStart below turns
                // into "4,9,12".
                foreach (OpportunityRole oRole in strategy.Roles)
                {
                    sSQL = sSQL + "," + oRole.OpportunityRoleId.ToString();
                }
                foreach (OpportunitySuccessFactor oFactor in strategy.SuccessFactors)
                {
                    sSQL = sSQL + "," + oFactor.OpportunitySuccessFactorId.ToString();
                }

                // With no roles and no factors the list is still empty after trimming.
                sSQL = sSQL.TrimStart(",".ToCharArray());

                // Find existing responses in database
                rslStrategyLink.Clear();
                // Dynamic_Strat 1 is the value UpdateStrategyOppRSL writes on insert, so this
                // query reads back rows written that way.
                rslStrategyLink.Dynamic_Strat = 1;
                // The value set here is always "0", since this block is entered only when
                // nSourceOppNumber is 0.
                rslStrategyLink.SetEnumValue("Opp_Number", nSourceOppNumber.ToString());
                // Step_Role_Id is matched against the joined list of role and factor ids.
                rslStrategyLink.SetEnumValue("Step_Role_Id", sSQL);
                if (rslStrategyLink.Select())
                {
                    do
                    {
                        // Each found row's Step_Role_Id is looked up as a standing of the
                        // strategy; a row whose id no longer resolves to a standing is deleted,
                        // and the rest are remembered by standing id.
                        OpportunityStanding currStanding = (OpportunityStanding)strategy.GetStandingById(rslStrategyLink.Step_Role_Id);
                        if (currStanding == null)
                        {
                            rslStrategyLink.Delete();
                        }
                        else
                        {
                            asStandings.Add(currStanding.OpportunityStandingId.ToString());
                        }
                    } while (rslStrategyLink.GetNext());
                    // EndSelect runs only after GetNext has walked past the last row.
                    rslStrategyLink.EndSelect();
                }
                else if (2007 != rslStrategyLink.GetLastEventCode())
                {
                    // A failed Select is accepted when the last event code is 2007; any other code
                    // becomes a MxMaAccessReadException carrying the event description.
                    throw new MxMaAccessReadException(rslStrategyLink.GetLastEventDesc());
                }
                // The break ends the single pass of the enclosing loop.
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
                        // A role standing that is not in asStandings gets a new row of type 7,
                        // keyed by the role id and the standing id, with chronological order 0.
                        if (!asStandings.Contains(oStanding.OpportunityStandingId.ToString()))
                        {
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
                        // Factor standings follow the same rule but are written as type 6, with
                        // the factor id in the place of the role id.
                        if (!asStandings.Contains(oStanding.OpportunityStandingId.ToString()))
                        {
                            UpdateStrategyOppRSL(rslStrategyLink, oFactor.OpportunitySuccessFactorId.m_iValue, oStanding.OpportunityStandingId.m_iValue, 6, 0);
                        }
                    }
                }

                // The break makes the surrounding while (true) run exactly once.
                break;
            }

            // Clearing leaves the link object empty for the next caller.
            rslStrategyLink.Clear();
        }

        /// <summary> Update the database representation of an opportunity Response/Standing/Link </summary>	
        private void UpdateStrategyOppRSL(IStrategyLink rslStrategyLink, int nResponseId, int nStandingId, int nTypeId, int nChronOrder)
        {
            // Clearing first drops any filter or values left from an earlier query, so the insert
            // carries only the fields set here.
            rslStrategyLink.Clear();
            // The role or factor id goes to Strategy_Id and the standing id goes to Step_Role_Id,
            // the column UpdateStrategyOpp later reads back and resolves as a standing.
            rslStrategyLink.Strategy_Id = nResponseId;
            rslStrategyLink.Step_Role_Id = nStandingId;
            rslStrategyLink.Type_Id = nTypeId;
            rslStrategyLink.Chron_Order = nChronOrder;
            // UpdateStrategyOpp filters on Dynamic_Strat 1 when it reads rows back.
            rslStrategyLink.Dynamic_Strat = 1;
            rslStrategyLink.Insert();
            rslStrategyLink.Clear();
        }

        /// <summary> Update the database representation of an opportunity step </summary>	
        private void UpdateOppStep(string sOppId, int nStepId, int nActivityId, int nStatus, int nDuration, double dCost, string sStartDate, int nIconType, int nAlarm, int nAlarmLeadMin, int nRespMemOId, int nWithRoleId, string sPriority, int nStandingId, int nScore, int nFollowUpTask, string sDescription)
        {
            // Step rows are keyed by type 1, the opportunity id, Opp_Number 0, the step id and the
            // activity id, so one step can hold one row per activity.
            m_oppLink.Clear();
            m_oppLink.Type = 1;
            m_oppLink.Opp_Id = sOppId;
            m_oppLink.Opp_Number = 0;
            m_oppLink.Step_Id = nStepId;
            m_oppLink.Activity_Id = nActivityId;
            // When a row matches, each column is compared with the new value and overwritten only
            // if it differs, so Update runs only when at least one value changed.
            if (m_oppLink.Select())
            {
                bool bChanged = false;
                bool bDescUpdate = false;

                if (m_oppLink.Status != nStatus)
                {
                    bChanged = true;
                    m_oppLink.Status = nStatus;
                }
                if (m_oppLink.Duration != nDuration)
                {
                    bChanged = true;
                    m_oppLink.Duration = nDuration;
                }
                if (m_oppLink.Cost != dCost)
                {
                    bChanged = true;
                    m_oppLink.Cost = dCost;
                }

                // Dates are compared after both sides are parsed and formatted by the same
                // ToString, so two different spellings of the same moment count as equal.
                string sNullDate = "";
                string sCurrDateFormatted = sNullDate;
                string sNewDateFormatted = sNullDate;

                try
                {
                    DateTime dtCurrent = DateTime.Parse(m_oppLink.Start_Date);
                    sCurrDateFormatted = dtCurrent.ToString();
                }
                catch (Exception)
                {
                    // An unparsable stored date becomes MxNoneDate while an unparsable new date
                    // becomes MxToday, so an empty stored date and an empty new date count as a
                    // change whenever those two strings differ.
                    sCurrDateFormatted = MxDateTime.MxNoneDate;
                }

                try
                {
                    DateTime dtNew = DateTime.Parse(sStartDate);
                    sNewDateFormatted = dtNew.ToString();
                }
                catch (Exception)
                {
                    sNewDateFormatted = MxDateTime.MxToday;
                }

                if (0 != sCurrDateFormatted.CompareTo(sNewDateFormatted))
                {
                    // The caller's raw sStartDate is stored, not its reformatted string.
                    m_oppLink.Start_Date = sStartDate;
                    bChanged = true;
                }

                if (m_oppLink.Icon_Type != nIconType)
                {
                    m_oppLink.Icon_Type = nIconType;
                    bChanged = true;
                }
                if (m_oppLink.Alarm != nAlarm)
                {
                    m_oppLink.Alarm = nAlarm;
                    bChanged = true;
                }
                if (m_oppLink.Alarm_Lead_Min != nAlarmLeadMin)
                {
                    m_oppLink.Alarm_Lead_Min = nAlarmLeadMin;
                    bChanged = true;
                }
                if (m_oppLink.Resp_Mem_id != nRespMemOId)
                {
                    m_oppLink.Resp_Mem_id = nRespMemOId;
                    bChanged = true;
                }
                if (m_oppLink.With_Role_Id != nWithRoleId)
                {
                    m_oppLink.With_Role_Id = nWithRoleId;
                    bChanged = true;
                }
                // Priority and Description are compared with string.CompareTo, which compares
                // using the current culture.
                if (0 != m_oppLink.Priority.CompareTo(sPriority))
                {
                    m_oppLink.Priority = sPriority;
                    bChanged = true;
                }
                if (m_oppLink.Standing_Id != nStandingId)
                {
                    m_oppLink.Standing_Id = nStandingId;
                    bChanged = true;
                }
                if (m_oppLink.Score != nScore)
                {
                    m_oppLink.Score = nScore;
                    bChanged = true;
                }
                if (m_oppLink.Follow_Up_Task != nFollowUpTask)
                {
                    m_oppLink.Follow_Up_Task = nFollowUpTask;
                    bChanged = true;
                }
                if (0 != m_oppLink.Description.CompareTo(sDescription))
                {
                    m_oppLink.Description = sDescription;
                    // A description change sets its own flag, bDescUpdate, but leads to the same
                    // single Update as any other change.
                    bDescUpdate = true;
                }

                if (bChanged || bDescUpdate)
                {
                    m_oppLink.Update();
                }

                // EndSelect closes the query whether or not an update was written.
                m_oppLink.EndSelect();
            }
            else
            {
                string sNullValueString = "";
                // With no matching row, a type 1 row is inserted with an empty client id, contact
                // number 0 and an empty end date; the other values are passed through unchanged.
                UpdateLinkRow(sOppId, nStepId, nActivityId, 1, sNullValueString, 0, nStatus, nDuration, dCost, sStartDate, sNullValueString, nIconType, nAlarm, nAlarmLeadMin, nRespMemOId, nWithRoleId, sPriority, nStandingId, nScore, nFollowUpTask, sDescription);
            }
        }

        /// <summary> Update the database representation of an opportunity milestone </summary>	
        private void UpdateMilestone(string sOppId, int nStepId, int nStatus, int nDuration, double dCost, string sStartDate, string sCompDate)
        {
            // An empty start date is replaced by the current time in MxDateTimePattern, both for
            // the comparison and for an insert; sStartDate must not be null because its Length is
            // read.
            string sMilestoneDate = sStartDate;
            if (0 == sStartDate.Length)
            {
                sMilestoneDate = DateTime.Now.ToString(MxDateTime.MxDateTimePattern);
            }

            // Milestone rows are keyed like step rows but without an activity id.
            m_oppLink.Clear();
            m_oppLink.Type = 2;
            m_oppLink.Opp_Id = sOppId;
            m_oppLink.Opp_Number = 0;
            m_oppLink.Step_Id = nStepId;
            if (m_oppLink.Select())
            {
                bool bChanged = false;

                if (m_oppLink.Status != nStatus)
                {
                    m_oppLink.Status = nStatus;
                    bChanged = true;
                }
                if (m_oppLink.Duration != nDuration)
                {
                    m_oppLink.Duration = nDuration;
                    bChanged = true;
                }
                if (m_oppLink.Cost != dCost)
                {
                    m_oppLink.Cost = dCost;
                    bChanged = true;
                }

                // Start and completion dates use the same parse-and-reformat comparison as steps;
                // an unparsable completion date on either side becomes MxNoneDate, so two empty
                // completion dates compare equal.
                string sNullDate = "";
                string sCurrDateFormatted = sNullDate;
                string sNewDateFormatted = sNullDate;
                string sCompDateFormatted = sNullDate;
                string sNewCompDateFormatted = sNullDate;

                try
                {
                    DateTime dtCurrent = DateTime.Parse(m_oppLink.Start_Date);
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
                    // Since sMilestoneDate is never empty, MxToday is used only for non-empty text
                    // that fails to parse.
                    sNewDateFormatted = MxDateTime.MxToday;
                }

                try
                {
                    DateTime dtCurrent = DateTime.Parse(m_oppLink.End_Date);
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
                    sNewCompDateFormatted = MxDateTime.MxNoneDate;
                }

                if (0 != sCurrDateFormatted.CompareTo(sNewDateFormatted))
                {
                    // The milestone date, which may be the generated current time, is stored
                    // rather than the caller's raw sStartDate.
                    m_oppLink.Start_Date = sMilestoneDate;
                    bChanged = true;
                }

                // A completion date change is written without setting bChanged; the early return
                // happens only when neither the completion date nor any other column changed, so
                // every change still reaches Update.
                if (0 != sCompDateFormatted.CompareTo(sNewCompDateFormatted))
                {
                    m_oppLink.End_Date = sCompDate;
                }
                else if (bChanged == false)
                {
                    m_oppLink.EndSelect();
                    return;
                }

                m_oppLink.Update();
                m_oppLink.EndSelect();
            }
            else
            {
                string sNullValueString = "";
                // The insert fills only status, duration, cost and both dates, passes
                // MxObject.Missing as the priority, and passes zero or an empty string for
                // everything else.
                UpdateLinkRow(sOppId, nStepId, 0, 2, sNullValueString, 0, nStatus, nDuration, dCost, sMilestoneDate, sCompDate, 0, 0, 0, 0, 0, MxObject.Missing, 0, 0, 0, sNullValueString);
            }
        }

        /// <summary> Update the database representation of an opportunity step standing </summary>	
        private void UpdateLinkStepStanding(string sOppId, int nStepId, int nStandingId, int nScore)
        {
            // Find the step in question
            m_oppLink.Clear();
            // Type 3 marks a step standing row, keyed by the id passed as the step id (a role id).
            m_oppLink.Type = 3;
            m_oppLink.Opp_Id = sOppId;
            m_oppLink.Opp_Number = 0;
            m_oppLink.Step_Id = nStepId;
            // As with the other link types, a matching row is updated only when its standing id or
            // score differs.
            if (m_oppLink.Select())
            {
                bool bChanged = false;

                if (m_oppLink.Standing_Id != nStandingId)
                {
                    m_oppLink.Standing_Id = nStandingId;
                    bChanged = true;
                }

                if (m_oppLink.Score != nScore)
                {
                    m_oppLink.Score = nScore;
                    bChanged = true;
                }

                if (bChanged)
                {
                    m_oppLink.Update();
                }

                m_oppLink.EndSelect();
            }
            else
            {
                string sNullValueString = "";
                // A missing row is inserted with just the standing id and the score, and every
                // other column set to zero, empty or MxObject.Missing.
                UpdateLinkRow(sOppId, nStepId, 0, 3, sNullValueString, 0, 0, 0, 0.0, sNullValueString, sNullValueString, 0, 0, 0, 0, 0, MxObject.Missing, nStandingId, nScore, 0, sNullValueString);
            }
        }

        /// <summary> Update the database representation of an opportunity factor standing </summary>	
        private void UpdateLinkFactorStanding(string sOppId, int nStepId, int nStandingId, int nScore)
        {
            // sNullValueString is used only by the insert in the else branch.
            string sNullValueString = "";

            // Find the factor in question
            m_oppLink.Clear();
            // Type 4 rows are factor standings, keyed by a success factor id held in Step_Id, and
            // mirror the type 3 role rows.
            m_oppLink.Type = 4;
            m_oppLink.Opp_Id = sOppId;
            m_oppLink.Opp_Number = 0;
            m_oppLink.Step_Id = nStepId;
            if (m_oppLink.Select())
            {
                bool bChanged = false;

                if (m_oppLink.Standing_Id != nStandingId)
                {
                    m_oppLink.Standing_Id = nStandingId;
                    bChanged = true;
                }

                if (m_oppLink.Score != nScore)
                {
                    m_oppLink.Score = nScore;
                    bChanged = true;
                }

                if (bChanged)
                {
                    m_oppLink.Update();
                }

                m_oppLink.EndSelect();
            }
            else
            {
                // The insert mirrors the type 3 case, carrying only the standing id and the score.
                UpdateLinkRow(sOppId, nStepId, 0, 4, sNullValueString, 0, 0, 0, 0.0, sNullValueString, sNullValueString, 0, 0, 0, 0, 0, MxObject.Missing, nStandingId, nScore, 0, sNullValueString);
            }
        }

        /// <summary> Update the database representation of an opportunity contact </summary>	
        private void UpdateContact(string sOppId, int nStepId, string sClientId, int nContactNumber, string sDescription, ref int nActivityId)
        {
            m_oppLink.Clear();
            // Contact rows are also keyed by client id and contact number, so one step id can hold
            // several contacts.
            m_oppLink.Type = 13;				// Contact
            m_oppLink.Opp_Id = sOppId;
            m_oppLink.Opp_Number = 0;
            m_oppLink.Step_Id = nStepId;
            m_oppLink.Client_Id = sClientId;
            m_oppLink.Contact_Number = nContactNumber;
            if (m_oppLink.Select())
            {
                // An existing row hands its stored activity id back through nActivityId; only a
                // changed description is written back.
                nActivityId = m_oppLink.Activity_Id;

                if (0 != m_oppLink.Description.CompareTo(sDescription))
                {
                    m_oppLink.Description = sDescription;
                    m_oppLink.Update();
                }

                m_oppLink.EndSelect();
            }
            else
            {
                // A new contact gets an activity id from MxObject.RandomInt with bounds 10000 and
                // 100000000; it is stored in the inserted row and returned through nActivityId, so
                // the caller receives an id on both paths.
                int nNewActivityId = MxObject.RandomInt(10000, 100000000);
                string sNullValueString = "";
                UpdateLinkRow(sOppId, nStepId, nNewActivityId, 13, sClientId, nContactNumber, 0, 0, 0.0, sNullValueString, sNullValueString, 0, 0, 0, 0, 0, MxObject.Missing, 0, 0, 0, sDescription);
                nActivityId = nNewActivityId;
            }
        }

        /// <summary> Insert the database representation of an opportunity link row </summary>	
        private void UpdateLinkRow(string sOppId, int nStepId, int nActivityId, int nType, string sClientId, int nContactNumber, int nStatus, int nDuration, double dCost, string sStartDate, string sEndDate, int nIconType, int nAlarm, int nAlarmLeadMin, int nRespMemId, int nWithRoleId, string sPriority, int nStandingId, int nScore, int nFollowUpTask, string sDescription)
        {
            // Callers reach this only after their Select found no row, so no query is open when
            // the object is cleared here.
            m_oppLink.Clear();
            m_oppLink.Opp_Id = sOppId;
            m_oppLink.Step_Id = nStepId;
            m_oppLink.Activity_Id = nActivityId;

            m_oppLink.Type = nType;
            m_oppLink.Client_Id = sClientId;
            m_oppLink.Contact_Number = nContactNumber;
            m_oppLink.Status = nStatus;
            m_oppLink.Duration = nDuration;
            m_oppLink.Cost = dCost;
            m_oppLink.Start_Date = sStartDate;
            m_oppLink.End_Date = sEndDate;

            m_oppLink.Icon_Type = nIconType;
            m_oppLink.Alarm = nAlarm;
            m_oppLink.Alarm_Lead_Min = nAlarmLeadMin;
            m_oppLink.Resp_Mem_id = nRespMemId;
            m_oppLink.With_Role_Id = nWithRoleId;
            m_oppLink.Priority = sPriority;
            m_oppLink.Standing_Id = nStandingId;
            m_oppLink.Score = nScore;
            m_oppLink.Follow_Up_Task = nFollowUpTask;
            // Opp_Type is always 0, which matches the Opp_Type 0 condition that DeleteOppLinks and
            // UpdateDBStrategy filter on.
            m_oppLink.Opp_Type = 0;

            m_oppLink.Description = sDescription;
            m_oppLink.Insert();

            // Clearing after the insert leaves the shared object empty for the next caller.
            m_oppLink.Clear();
        }

        /// <summary> Delete stale rows in opp link table </summary>	
        private void DeleteOppLinks(string strOppId)
        {
            // Find the steps in question
            m_oppLink.Clear();
            // The outer sub-filter holds the opportunity id and Opp_Type 0, and the inner one
            // opened next lists link types; the two SubFilterEnd calls close the inner group
            // first, so Start and End calls must stay paired.
            m_oppLink.SubFilterStart(true, false);
            m_oppLink.Opp_Id = strOppId;
            m_oppLink.Opp_Type = 0;
            m_oppLink.SubFilterStart(false, false);
            // Types 1, 2, 3, 4, 5 and 13 are named in one group; rows of types 6 and 7 live in the
            // IStrategyLink table and are not touched here.
            m_oppLink.Type = 1;				// Step
            m_oppLink.Type = 2;				// Milestone
            m_oppLink.Type = 3;				// Step Standing
            m_oppLink.Type = 4;				// Factor Standing
            m_oppLink.Type = 5;				// Standing 
            m_oppLink.Type = 13;				// Contact
            m_oppLink.SubFilterEnd();		// Link type
            m_oppLink.SubFilterEnd();		// Opp Type
            // Every matching row is deleted while the cursor advances; when nothing matches, no
            // row is touched and EndSelect is not called.
            if (m_oppLink.Select())
            {
                do
                {
                    m_oppLink.Delete();
                } while (m_oppLink.GetNext());
                m_oppLink.EndSelect();
            }
            m_oppLink.Clear();
        }

        /// <summary> Update the database representation of an opportunity strategy </summary>
        private void UpdateDBStrategy(string strOppId, OpportunityStrategy strategy)
        {
            // build list of unique steps and activities in strategy
            ArrayList asSteps = new ArrayList();
            // Ids are kept as strings and added only once, so each list holds distinct ids; a null
            // activity, role or factor list just leaves its list empty, while strategy.Steps is
            // enumerated without a null check.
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
            m_oppLink.Clear();

            // Remove rows for stale steps and activities in opp link
            m_oppLink.SubFilterStart(true, false);
            // The filter built below has one outer group for the opportunity id and Opp_Type 0
            // and, inside it, one group per link type, each listing the current ids of that type
            // in its own sub-filter opened with (true, true); every row the finished filter
            // matches is deleted at the end.
            m_oppLink.Opp_Id = strOppId;
            m_oppLink.Opp_Type = 0;

            m_oppLink.SubFilterStart(false, false);

            m_oppLink.SubFilterStart(true, false);
            m_oppLink.Type = 1;				// Step Activity Link
            // Step and activity ids are applied together only when both sets are non-empty;
            // otherwise the type 1 group holds the type alone.
            if (0 < asActivities.Count && 0 < asSteps.Count)
            {
                m_oppLink.SubFilterStart(true, true);
                // JoinItems turns each ArrayList into the single value SetEnumValue takes.
                m_oppLink.SetEnumValue("Step_Id", JoinItems(asSteps));
                m_oppLink.SetEnumValue("Activity_Id", JoinItems(asActivities));
                m_oppLink.SubFilterEnd();
            }
            m_oppLink.SubFilterEnd();		// Step Activity Link

            m_oppLink.SubFilterStart(true, false);
            m_oppLink.Type = 2;				// Milestone Key
            // Each step id gets its own sub-filter under type 2, so a strategy with steps 3 and 8
            // yields two entries.
            foreach (string sStepName in asSteps)
            {
                m_oppLink.SubFilterStart(true, true);
                m_oppLink.Step_Id = int.Parse(sStepName);
                m_oppLink.SubFilterEnd();
            }
            m_oppLink.SubFilterEnd();		// Milestone Key

            m_oppLink.SubFilterStart(true, false);
            m_oppLink.Type = 3;				// Step/Standing Key
            foreach (string sRoleName in asRoles)
            {
                m_oppLink.SubFilterStart(true, true);
                // The type 3 group is built from role ids and the type 4 group below from success
                // factor ids, as UpdateLinkStepStanding and UpdateLinkFactorStanding key the rows.
                m_oppLink.Step_Id = int.Parse(sRoleName);
                m_oppLink.SubFilterEnd();
            }
            m_oppLink.SubFilterEnd();		// Step/Standing Key

            m_oppLink.SubFilterStart(true, false);
            m_oppLink.Type = 4;				// Factor/Standing Key
            foreach (string sFactorName in asSuccessFactors)
            {
                m_oppLink.SubFilterStart(true, true);
                m_oppLink.Step_Id = int.Parse(sFactorName);
                m_oppLink.SubFilterEnd();
            }
            m_oppLink.SubFilterEnd();		// Factor/Standing Key

            m_oppLink.SubFilterStart(true, false);
            // The type 5 group names the type but lists no ids.
            m_oppLink.Type = 5;				// Standing Key
            m_oppLink.SubFilterEnd();		// Standing Key

            m_oppLink.SubFilterStart(true, false);
            m_oppLink.Type = 13;				// Opp/Role/Contact Link
            // Each role id is paired with every contact of every role, not only its own contacts;
            // two roles with one contact each give four sub-filters. When strategy.Roles is null,
            // asRoles is empty and the inner enumeration is never reached.
            foreach (string sRoleName in asRoles)
            {
                foreach (OpportunityRole oRole in strategy.Roles)
                {
                    foreach (AbEntry oContact in oRole.Contacts)
                    {
                        m_oppLink.SubFilterStart(true, true);
                        m_oppLink.Step_Id = int.Parse(sRoleName);
                        m_oppLink.Client_Id = oContact.ClientId.ToString();
                        // ContactNumber is converted to an int through its string form, and
                        // int.Parse throws FormatException if that string is not an integer.
                        m_oppLink.Contact_Number = int.Parse(oContact.ContactNumber.ToString());
                        m_oppLink.SubFilterEnd();
                    }
                }
            }
            m_oppLink.SubFilterEnd();		// Opp/Role/Contact Link

            m_oppLink.SubFilterEnd();		// Opp Type
            m_oppLink.SubFilterEnd();		// Link Type

            // Each row matched by the assembled filter is deleted in turn; EndSelect is called
            // only when Select found rows.
            if (m_oppLink.Select())
            {
                do
                {
                    m_oppLink.Delete();
                } while (m_oppLink.GetNext());
                m_oppLink.EndSelect();
            }

            // Clearing removes the whole nested filter so later key lookups start empty.
            m_oppLink.Clear();
        }

        /// <summary> Delete appointments for this opp </summary>	
        private void DeleteOppAppointments()
        {
            // Sanitize appointments.
            try
            {
                // Both passes below detach appointments rather than delete them: they clear the
                // opportunity or master key and the plan key on each matching row, then update
                // that row.
                IHotList plsAppts = m_pMaHost.CreateObject(MxAbHotListMarshaler.CLSID.OBJECT_NAME, m_sLoginString) as IHotList;

                // The while (true) ending in break runs once; this pass selects hot-list rows
                // carrying this opportunity's id and number with Related_To 2 and Completed 1, so
                // m_opportunity must already hold the current opportunity's key.
                while (true)
                {
                    // Remove appointments for this opp.
                    IHotList pFindAppts = plsAppts;
                    pFindAppts.Opp_Id = m_opportunity.Opp_Id;
                    pFindAppts.Opp_Number = m_opportunity.Opp_Number;
                    pFindAppts.Related_To = 2;
                    pFindAppts.Completed = 1;
                    if (pFindAppts.Select())
                    {
                        do
                        {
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
                        // The catch at the end swallows every exception, so this throw never
                        // reaches the caller; it only skips the remaining work, including the
                        // second pass.
                        throw new MxMaAccessReadException(pFindAppts.GetLastEventDesc());
                    }

                    // The hot-list object is released before the appointments table is created.
                    MxAccess.ReleaseComObject(pFindAppts);
                    break;
                }

                while (true)
                {
                    // Remove appointments for step and milestone links
                    IAppointmentsTbl pFindAppts = m_pMaHost.CreateObject(MxAbApptTblMarshaler.CLSID.OBJECT_NAME, m_sLoginString) as IAppointmentsTbl;
                    // The second pass matches appointment rows by Master_Id and Master_Number with
                    // Entity_Type 2 and Completed 1, and detaches them the same way.
                    pFindAppts.Master_Id = m_opportunity.Opp_Id;
                    pFindAppts.Master_Number = m_opportunity.Opp_Number;
                    pFindAppts.Entity_Type = 2;
                    pFindAppts.Completed = 1;
                    if (pFindAppts.Select())
                    {
                        do
                        {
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
                        if (2007 != pFindAppts.GetLastEventCode())
                        {
                            throw new MxMaAccessReadException(pFindAppts.GetLastEventDesc());
                        }
                    }

                    MxAccess.ReleaseComObject(pFindAppts);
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
            ISalesProcessStageTbl pStage = m_pMaHost.CreateObject(MxAbStageTblMarshaler.CLSID.OBJECT_NAME, m_sLoginString) as ISalesProcessStageTbl;

            try
            {
                m_opportunity.Clear();
                // The opportunity's key fields are copied into m_opportunity so that Select(1) can find its
                // stored record.
                opportunity.ReconstructMainKey(ref m_opportunity);

                // Select(1) must find the stored record; otherwise MxFindObjectException is
                // thrown, and the COMException handler below does not catch it.
                if (m_opportunity.Select(1))
                {
                    // An opportunity with an empty or null Process_Id is left unchanged.
                    if (!string.IsNullOrEmpty(m_opportunity.Process_Id))
                    {
                        pStage.Clear();
                        pStage.Process_Id = m_opportunity.Process_Id;
                        pStage.Process_Number = m_opportunity.Process_Number;
                        // The stage record is looked up by the opportunity's process id and number
                        // and its current stage id and number.
                        pStage.Stage_Id = m_opportunity.Current_Stage_Id;
                        pStage.Stage_Number = m_opportunity.Current_Stage_Number;

                        if (pStage.Select(1))
                        {
                            double dElapsedDays = 0.0;

                            double dDaysIn = 0.0;

                            DateTime dtToday = GetUserLocalTime();

                            // If the opp is open (not Won, Lost or Abandoned), we adjust the start-in for the current selling-method stage
                            if (m_opportunity.Status < 3)
                            {
                                // For an open opportunity the days held on the stage move onto the
                                // opportunity: Elapsed_Days on the stage is set to zero, and
                                // Current_Stage_Change_Date becomes today minus those days, so 4.5
                                // days taken from noon gives midnight four days earlier.
                                dDaysIn = pStage.Elapsed_Days;

                                // Reset the elapsed days. We are using the opp not the selling method stage for this.
                                pStage.Elapsed_Days = 0.0;
                                pStage.Update();

                                // Adjust the start-in to the current selling-method stage
                                DateTime dtChangeDate = dtToday.AddDays(-dDaysIn);

                                // The date is written with invariant formatting so that the
                                // invariant-culture parse in the closed branch can read it back.
                                m_opportunity.Current_Stage_Change_Date = dtChangeDate.ToString(MxDateTime.MxDateTimePattern, System.Globalization.DateTimeFormatInfo.InvariantInfo);
                                m_opportunity.Update();
                            }
                            else
                            {
                                // If the opp has been closed, we are replacing the elapsed (age) days of the old selling-method stage, with the age of this one
                                dElapsedDays = 0.0;

                                try
                                {
                                    // For a closed opportunity the reverse happens: the days since
                                    // Current_Stage_Change_Date are stored on the stage, so a
                                    // change date 10 days and 6 hours ago gives 10.25.
                                    DateTime dtStart = DateTime.Parse(m_opportunity.Current_Stage_Change_Date, System.Globalization.CultureInfo.InvariantCulture);
                                    TimeSpan diff = dtToday - dtStart;
                                    dElapsedDays = diff.TotalDays;
                                }

                                catch (Exception) { }

                                // An unparsable change date leaves dElapsedDays at 0, so the stage
                                // is set to zero days.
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
                // COM failures are rethrown as MxMaAccessComException carrying the full exception
                // text.
                throw new MxMaAccessComException(e.ToString());
            }

            // The stage object is released once the try block has completed.
            MxAccess.ReleaseComObject(pStage);
        }

        #endregion
    }
}
