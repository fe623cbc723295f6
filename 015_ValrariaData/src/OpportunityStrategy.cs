/*
 * Holds one opportunity strategy as typed field objects plus lists of success factors, roles and
 * steps, copies it to and from an IStrategy record, and recomputes its derived scores and totals.
 * Reset creates each field object on its first call and registers it in FieldList; later calls
 * only clear values, then assign a fresh artificial id and rebuild the key. B_Read_Record fills
 * fields from a record, and B_Write_Record copies fields back through FieldPublicEqual, which also
 * feeds the bUpdated flag. ReweightAndRecalculate runs in stages: reweight the lists, score plain
 * factors, score roles, score the special factors, then set the probability of close and roll
 * activity cost and effort up into steps and totals. The key joins a fixed object name with the
 * id; ResetKey and S_Make_Strat_Id parse it back, and OpportunityStrategyList looks strategies up
 * by that key string.
 */
using Valraria.SharedUtilities;
using BridaTix;
using System;
using System.Collections;

namespace Valraria.Data {

    /// <summary>
    /// A class to store an Opportunity Strategy.
    /// </summary>
    [Serializable]
    public class OpportunityStrategy : MxAbObject {
        // Variables ----------------------------------------------------------------------

        internal MxInteger OpportunityStrategyId;

        /// <summary>
        /// Filled by B_Read_Record with a key string built from the record's original strategy id;
        /// B_Write_Record never copies it back.
        /// </summary>
        public MxString OriginalLibraryKey;

        public MxString Name;

        public MxString Description;

        /// <summary>
        /// Reset replaces this list and the other four lists with new empty ones, so any earlier
        /// contents are dropped.
        /// </summary>
        public OpportunitySuccessFactorList SuccessFactors;

        public OpportunityRoleList Roles;

        public OpportunityStepList Steps;

        // For use with application preview mode.
        public OpportunitySuccessFactorList CachedSuccessFactors;

        // For use with application preview mode.
        public OpportunityRoleList CachedRoles;

        /// <summary>
        /// These Display fields are not read from the record; ReweightAndRecalculate computes them
        /// from the success factors, roles, steps and activities.
        /// </summary>
        public MxDouble DisplayCost;

        public MxInteger DisplayEffortSeconds;

        public MxInteger DisplayDurationSeconds;

        /// <summary>
        /// Limited to 0 through 100 and set from the rounded total score in ReweightAndRecalculate.
        /// </summary>
        public MxInteger DisplayProbabilityOfClose;

        // Constructors -------------------------------------------------------------------

        public OpportunityStrategy() {
            // The flag becomes true only after Reset returns, so if Reset throws, the finally
            // block disposes the base before the exception leaves the constructor.
            bool located = false;
            try {
                Reset();
                located = true;
            } finally {
                if (!located) {
                    base.Dispose(true);
                }
            }
        }

        // Standard Methods ---------------------------------------------------------------

        private void E_Dispose() {
        }

        // MA Methods ---------------------------------------------------------------------

        public void Reset() {
            // Each field object is created once and added to FieldList; later Resets reuse it and
            // only zero its value, so FieldList never holds the same field twice.
            if (OpportunityStrategyId == null) {
                OpportunityStrategyId = new MxInteger(ar.coe(14387), populateFieldLabels ? ar.coe(14341) : "", 1, 1000000000, false);
                FieldList.Add(OpportunityStrategyId);
            } else
                OpportunityStrategyId.m_iValue = 0;

            if (OriginalLibraryKey == null) {
                OriginalLibraryKey = new MxString(ar.coe(16372), populateFieldLabels ? ar.coe(16329) : "", 0, 500, false);
                FieldList.Add(OriginalLibraryKey);
            } else
                OriginalLibraryKey.m_sValue = "";

            if (Name == null) {
                // Name is limited to 60 characters, and Description below is limited to 255
                // characters.
                Name = new MxString(ar.coe(2801), populateFieldLabels ? ar.coe(16263) : "", 0, 60, true);
                FieldList.Add(Name);
            } else
                Name.m_sValue = "";

            if (Description == null) {
                Description = new MxString(ar.coe(27932), populateFieldLabels ? ar.coe(16292) : "", 0, 255, true);
                FieldList.Add(Description);
            } else
                Description.m_sValue = "";

            if (DisplayProbabilityOfClose == null) {
                DisplayProbabilityOfClose = new MxInteger(ar.coe(16250), populateFieldLabels ? ar.coe(16200) : "", 0, 100, false);
                FieldList.Add(DisplayProbabilityOfClose);
            } else
                DisplayProbabilityOfClose.m_iValue = 0;

            if (DisplayEffortSeconds == null) {
                DisplayEffortSeconds = new MxInteger(ar.coe(16065), populateFieldLabels ? ar.coe(16148) : "", 0, 1000000000, false);
                FieldList.Add(DisplayEffortSeconds);
            } else
                DisplayEffortSeconds.m_iValue = 0;

            if (DisplayDurationSeconds == null) {
                DisplayDurationSeconds = new MxInteger(ar.coe(16005), populateFieldLabels ? ar.coe(16086) : "", 0, 1000000000, false);
                FieldList.Add(DisplayDurationSeconds);
            } else
                DisplayDurationSeconds.m_iValue = 0;

            if (DisplayCost == null) {
                DisplayCost = new MxDouble(ar.coe(15936), populateFieldLabels ? ar.coe(16028) : "", 0, 1000000000, 2, false);
                FieldList.Add(DisplayCost);
            } else
                DisplayCost.m_dValue = 0;

            // Unlike the fields above, the lists are always replaced, so references to the old
            // lists held elsewhere stop being seen through this object.
            SuccessFactors = new OpportunitySuccessFactorList();
            Roles = new OpportunityRoleList();
            Steps = new OpportunityStepList();
            CachedSuccessFactors = new OpportunitySuccessFactorList();
            CachedRoles = new OpportunityRoleList();

            // Marking Name as mandatory is what lets the checkMandatory call in B_Write_Record
            // enforce a name.
            Name.m_bMandatory = true;
            // The zero written above is replaced by a new artificial id, and the key must be
            // rebuilt after this because S_Make_Key reads the id.
            OpportunityStrategyId.m_iValue = MxObject.GetNewArtificialKey();
            S_Make_Key();
        }

        internal bool B_Read_Record(IStrategy pStrategy) {
            // Only the id, original key, name and description come from the record; the Display
            // totals and the lists are left as they are.
            OpportunityStrategyId.m_iValue = pStrategy.Strategy_Id;
            MxKey pOrigKey = new MxKey();
            pOrigKey.ObjectName = ar.coe(15948);
            pOrigKey.Value = Convert.ToString(pStrategy.Orig_Strat_Id);
            OriginalLibraryKey.m_sValue = pOrigKey.ToString();
            ((IDisposable)pOrigKey).Dispose();
            Name.m_sValue = pStrategy.Name;
            Description.m_sValue = pStrategy.Description;
            // The id has changed, so the key is rebuilt to keep collection lookups matching.
            S_Make_Key();
            return true;
        }

        internal virtual bool B_Write_Record(IStrategy pStrategy, bool bIsNew, ref bool bUpdated) {

            // A non-empty name skips the mandatory check entirely; only an empty name reaches
            // checkMandatory.
            if (0 == Name.m_sValue.Length)
                Name.checkMandatory();

            // The flag is cleared before any comparison, so after the call it reflects only the
            // FieldPublicEqual calls made in this write.
            bUpdated = false;

            // Set up the required database keys.
            if (!(bIsNew)) {
                // An existing record needs a non-zero id; with zero the method returns false
                // before any record field is written.
                int iStrategyId = OpportunityStrategyId.m_iValue;
                if (0 == iStrategyId)
                    return false;
                if (FieldPublicEqual(pStrategy.Strategy_Id, iStrategyId, ref bUpdated)) {
                    pStrategy.Strategy_Id = OpportunityStrategyId.m_iValue;
                }
            } else {
                // A new record gets fixed type flags instead of an id, and Strategy_Id is left to
                // whatever the record already holds.
                pStrategy.Dynamic_Strat = 1;                // 0 => Original library, 1 => Custom library
                pStrategy.Strat_Type = (short)0;            // Always set to 0 for opportunities.
            }

            if (FieldPublicEqual(pStrategy.Name, Name.m_sValue, ref bUpdated)) {
                pStrategy.Name = Name.m_sValue;
            }

            if (FieldPublicEqual(pStrategy.Description, Description.m_sValue, ref bUpdated)) {
                pStrategy.Description = Description.m_sValue;
            }

            // These Display values are whatever ReweightAndRecalculate last stored, which is zero
            // straight after Reset, so recalculate first if current totals must be saved.
            if (FieldPublicEqual(pStrategy.Effort, DisplayDurationSeconds.m_iValue, ref bUpdated)) {
                pStrategy.Effort = DisplayDurationSeconds.m_iValue;
            }
            if (FieldPublicEqual(pStrategy.Duration, DisplayEffortSeconds.m_iValue, ref bUpdated)) {
                pStrategy.Duration = DisplayEffortSeconds.m_iValue;
            }

            if (FieldPublicEqual(pStrategy.Cost, DisplayCost.m_dValue, ref bUpdated)) {
                pStrategy.Cost = DisplayCost.m_dValue;
            }
            // For a new record this always returns true; bUpdated tells the caller whether any
            // field was assigned.
            return true;
        }

        public void ReweightAndRecalculate() {

            // This is used to:
            //  - Recalculate standing scores within the insight box (e.g. after a user changes the weighting of a success factor).
            //  - Reweight items within the insight box (e.g. after a success factor is deleted).
            //  - Recalculated weighted activity costs and effort after an activity is added, deleted or changed.

            // Weight of the success factor that holds the roles; -1 when there is none.
            int iRoleFactorWeight = -1;
            // Running total that becomes the probability of close: it gathers plain factor
            // contributions first, then the role-based and schedule-based ones in the second
            // factor loop.
            double dblTotalScore = 0;

            // The lists are reweighted and reordered first, so every weight read below is already
            // current.
            OpportunitySuccessFactor.Reweight(ref SuccessFactors);
            OpportunityRole.Reweight(ref Roles);
            OpportunityStep.Reorder(ref Steps);

            // Recalculate standing scores within the insight box.
            // Success factors with a special type do not contribute to the total score here.
            foreach (OpportunitySuccessFactor oSF in SuccessFactors) {
                int iStandingScore = oSF.GetSelectedStandingScore();
                MxInteger pWeightInt = oSF.Weight;
                int iWeight = pWeightInt.m_iValue;
                // Shows the floor of weight × standing score / 100 beside the weight; for example
                // weight 40 and standing score 75 show 30 with 40.
                string sDisplayScore = string.Format(ar.coe(15968), Convert.ToString(Math.Floor(iWeight * iStandingScore * 0.01)), pWeightInt.ToString());
                oSF.DisplayScore.m_sValue = sDisplayScore;

                // A type 2 factor only records its weight for the role pass, and if there are
                // several, the last one wins; type 1 is left for later; any other type adds weight
                // × score / 100 unrounded, for example 30.0 for 40 and 75.
                if (2 == oSF.SpecialType.m_iValue) {
                    iRoleFactorWeight = oSF.Weight.m_iValue;
                } else if (1 != oSF.SpecialType.m_iValue) {
                    dblTotalScore = Convert.ToDouble(oSF.Weight.m_iValue) * Convert.ToDouble(iStandingScore) * 0.01 + dblTotalScore;
                }
            }

            double dblRoleScore = 0;

            // Reweight observed roles within the insight box.
            foreach (OpportunityRole oRole in Roles) {

                int iNumDeciding = oRole.GetSelectedScore();
                int iWeight = oRole.Weight.m_iValue;

                // With no type 2 factor, roles are shown against their own weight and add nothing
                // to the role score.
                if (iRoleFactorWeight < 0) {
                    string sDisplayScore = string.Format(ar.coe(15968), Convert.ToString(Math.Floor(iWeight * iNumDeciding * 0.01)), Convert.ToString(Math.Floor((double)iWeight)));
                    oRole.DisplayScore.m_sValue = sDisplayScore;
                } else {
                    // With role factor weight R, a role adds weight × score × R / 10000; for
                    // example weight 50, score 80 and R 30 add 12, shown out of floor(50 × 30 /
                    // 100) = 15.
                    dblRoleScore = iWeight * iNumDeciding * iRoleFactorWeight * 0.0001 + dblRoleScore;
                    string sDisplayScore = string.Format(ar.coe(15968), Convert.ToString(Math.Floor(iWeight * iNumDeciding * iRoleFactorWeight * 0.0001)), Convert.ToString(Math.Floor(iWeight * iRoleFactorWeight * 0.01)));
                    oRole.DisplayScore.m_sValue = sDisplayScore;
                }

                // ContactName is rebuilt from scratch on each call; every name is preceded by a
                // separator, and only exact Contact, Individual or Company types match, so
                // subclasses are skipped.
                oRole.ContactName.m_sValue = "";
                foreach (object oEntry in oRole.Contacts) {
                    if (oEntry.GetType().Equals(typeof(Contact))) {
                        Contact oContact = oEntry as Contact;
                        oRole.ContactName.m_sValue = oRole.ContactName.m_sValue + ar.coe(23515) + AbEntry.ConstructFullName(oContact.FirstName.ToString(), oContact.MiddleName.ToString(), oContact.LastName.ToString(), true);
                    } else if (oEntry.GetType().Equals(typeof(Individual))) {
                        Individual oIndividual = oEntry as Individual;
                        oRole.ContactName.m_sValue = oRole.ContactName.m_sValue + ar.coe(23515) + AbEntry.ConstructFullName(oIndividual.FirstName.ToString(), oIndividual.MiddleName.ToString(), oIndividual.LastName.ToString(), true);
                    } else if (oEntry.GetType().Equals(typeof(Company))) {
                        Company oCompany = oEntry as Company;
                        oRole.ContactName.m_sValue = oRole.ContactName.m_sValue + ar.coe(23515) + oCompany.CompanyName.ToString();
                    }
                }

                // TrimStart removes any of the separator's characters from the front, not just one
                // whole separator, which strips the separator added before the first name.
                oRole.ContactName.m_sValue = oRole.ContactName.m_sValue.TrimStart(ar.coe(23515).ToCharArray());
            }

            // The -1 meaning no role factor becomes 0, so the display and the denominator below
            // use zero.
            if (iRoleFactorWeight < 0) {
                iRoleFactorWeight = 0;
            }

            // Reweight success factors with a special type within the insight box.
            foreach (OpportunitySuccessFactor oSF in SuccessFactors) {
                if (2 == oSF.SpecialType.m_iValue) {
                    // Special Score: based on the observed roles.
                    string sDisplayScore = string.Format(ar.coe(15968), Convert.ToString(Math.Floor(dblRoleScore)), Convert.ToString(iRoleFactorWeight));
                    oSF.DisplayScore.m_sValue = sDisplayScore;
                    dblTotalScore = dblRoleScore + dblTotalScore;

                    double dblDenominator;
                    // Zero weight falls back to 1 to avoid dividing by zero; the role score is 0
                    // in that case anyway.
                    if (0 == iRoleFactorWeight) {
                        dblDenominator = 1;
                    } else {
                        dblDenominator = Convert.ToDouble(iRoleFactorWeight);
                    }

                    // Share of R reached by the roles; for example a role score of 12 with R 30
                    // gives 40.
                    double dblRolePercentage = dblRoleScore * 100 / dblDenominator;

                    // This is the way to calculate the actual score...
                    int iHighestMatch = 0;
                    foreach (OpportunityStanding oStanding in oSF.Standings) {
                        oStanding.Selected.Value = false;
                        if (dblRolePercentage >= Convert.ToDouble(oStanding.Score.m_iValue)) {
                            if (oStanding.Score.m_iValue > iHighestMatch) {
                                iHighestMatch = oStanding.Score.m_iValue;
                            }
                        }
                    }

                    // But we need to do it this way.
                    foreach (OpportunityStanding oStanding in oSF.Standings) {
                        oStanding.Selected.Value = false;
                        if (iHighestMatch == oStanding.Score.m_iValue) {
                            oStanding.Selected.Value = true;
                        }
                    }

                } else if (1 == oSF.SpecialType.m_iValue) {
                    // Special Score: Scheduled Date.

                    int iTimeRemainigPercentage;
                    int iUrgentTimeNeeded = 0;
                    int iTotalTime = 0;

                    // The planned end date starts from a fixed parsed value and is moved back to
                    // the earliest step start date found.
                    DateTime dtCurrDate = System.DateTime.Today;
                    DateTime dtPlannedEndDate = DateTime.Parse(ar.coe(15976));
                    bool bHasEntryStartDate = false;

                    // Steps are walked in order; the first step without a start date sets the
                    // urgent time to its full duration, replacing what earlier steps added, and
                    // ends the loop.
                    foreach (OpportunityStep oStep in Steps) {
                        iTotalTime = oStep.DurationSeconds.m_iValue + iTotalTime;
                        if (0 == oStep.StartDate.DateValue.Length) {
                            iUrgentTimeNeeded = oStep.DurationSeconds.m_iValue;
                            break;
                        }

                        bHasEntryStartDate = true;
                        DateTime dtEntryStartDate = DateTime.Parse(oStep.StartDate.DateValue);
                        TimeSpan tsTimeIntervalToEntryStartDate = dtPlannedEndDate.Subtract(dtEntryStartDate);
                        // The start date replaces the planned end date only when it is at least
                        // one whole day earlier.
                        if (0 < tsTimeIntervalToEntryStartDate.Days) {
                            dtPlannedEndDate = dtEntryStartDate;
                        }

                        int iNumOfActivities = oStep.Activities.Count;
                        int iNumOfActivitiesComplete = 0;
                        // An activity counts as complete when it has no task, when its task text
                        // is empty, or when Completed is 1.
                        foreach (OpportunityActivity oActivity in oStep.Activities) {
                            Task pAct = oActivity.ActivityTask;
                            if (pAct != null) {
                                string sActDesc = pAct.Text.m_sValue;
                                if (0 == sActDesc.Length || 1 == oActivity.ActivityTask.Completed.m_iValue) {
                                    iNumOfActivitiesComplete = iNumOfActivitiesComplete + 1;
                                }
                            } else {
                                // Consider the activity "complete" if the activity is missing.
                                iNumOfActivitiesComplete = iNumOfActivitiesComplete + 1;
                            }
                        }

                        if (0 == iNumOfActivities) {
                            iUrgentTimeNeeded = oStep.DurationSeconds.m_iValue + iUrgentTimeNeeded;
                        } else {
                            // Adds the completed share of the step's duration; 86400 seconds with
                            // 3 of 4 activities complete adds round(259200 / 4) = 64800.
                            iUrgentTimeNeeded = (int)Math.Round((double)(oStep.DurationSeconds.m_iValue * iNumOfActivitiesComplete) / iNumOfActivities) + iUrgentTimeNeeded;
                        }

                    }

                    // Despite its name, this value holds seconds at this point: with a start date,
                    // the seconds from the earliest start date to today; without one, the urgent
                    // time.
                    if (bHasEntryStartDate) {
                        TimeSpan tsTimeIntervalToPlannedEndDate = dtCurrDate.Subtract(dtPlannedEndDate);
                        iTimeRemainigPercentage = (int)Math.Round(tsTimeIntervalToPlannedEndDate.TotalSeconds);
                    } else {
                        iTimeRemainigPercentage = iUrgentTimeNeeded;
                    }

                    // No total duration gives 100; under one day with no urgent time gives 0;
                    // otherwise the value is (urgent − elapsed) / total × 100, so urgent 64800,
                    // elapsed 86400 and total 172800 give round(-12.5) = -12 under Math.Round's
                    // default to-even rounding.
                    if (0 == iTotalTime) {
                        iTimeRemainigPercentage = 100;
                    } else {
                        double dblTimeRemainingPercentageLocal = iTimeRemainigPercentage;
                        if (1 > (dblTimeRemainingPercentageLocal / 60 / 60 / 24) && 0 == iUrgentTimeNeeded) {
                            iTimeRemainigPercentage = 0;
                        } else {
                            iTimeRemainigPercentage = (int)Math.Round((iUrgentTimeNeeded - dblTimeRemainingPercentageLocal) / iTotalTime * 100);
                        }
                    }

                    // For a value of zero or more, this keeps the highest OnScheduleLimit at or
                    // below it that is above -30; for a negative value it keeps the lowest limit
                    // at or above it that is below -30, so -12 finds none and stays at -30.
                    int iHighestMatch = -30;

                    foreach (OpportunityStanding oStanding in oSF.Standings) {
                        oStanding.Selected.Value = false;
                        if (0 <= iTimeRemainigPercentage) {
                            int iTestedStandingLowerBound = oStanding.OnScheduleLimit.m_iValue;
                            if (iTimeRemainigPercentage >= iTestedStandingLowerBound) {
                                if (iTestedStandingLowerBound > iHighestMatch) {
                                    iHighestMatch = iTestedStandingLowerBound;
                                }
                            }
                        } else {
                            int iTestedStandingLowerBound = oStanding.OnScheduleLimit.m_iValue;
                            if (iTimeRemainigPercentage <= iTestedStandingLowerBound) {
                                if (iTestedStandingLowerBound < iHighestMatch) {
                                    iHighestMatch = iTestedStandingLowerBound;
                                }
                            }
                        }
                    }

                    int iScore = 0;
                    // Selects every standing with the matched limit and takes the score of the
                    // last one; if none matches, the score stays 0.
                    foreach (OpportunityStanding oStanding in oSF.Standings) {
                        oStanding.Selected.Value = false;
                        if (iHighestMatch == oStanding.OnScheduleLimit.m_iValue) {
                            iScore = oStanding.Score.m_iValue;
                            oStanding.Selected.Value = true;
                        }
                    }

                    int iWeight = oSF.Weight.m_iValue;
                    // The weighted score is floored, so weight 20 and score 50 add 10 to the
                    // total.
                    iScore = (int)Math.Floor(iWeight * iScore / 100d);
                    string sDisplayScore = string.Format(ar.coe(15968), Convert.ToString(iScore), Convert.ToString(iWeight));
                    oSF.DisplayScore.m_sValue = sDisplayScore;
                    dblTotalScore = Convert.ToDouble(iScore) + dblTotalScore;

                }

            }

            // Math.Round rounds halves to even, and the result is stored without clamping to the
            // field's 0 to 100 range.
            int iProbabilityOfCloseRounded = Convert.ToInt32(Math.Round(dblTotalScore));
            DisplayProbabilityOfClose.m_iValue = iProbabilityOfCloseRounded;

            double dblTotalCost = 0;
            int iTotalEffort = 0;
            int iTotalDuration = 0;

            // Recalculates each step.
            foreach (OpportunityStep oStep in Steps) {
                double dblStepCost = 0;
                int iStepEffort = 0;

                foreach (OpportunityActivity oActivity in oStep.Activities) {
                    dblStepCost = oActivity.Cost.m_dValue + dblStepCost;
                    iStepEffort = oActivity.EffortSeconds.m_iValue + iStepEffort;
                }

                oStep.EffortSeconds.m_iValue = iStepEffort;
                oStep.Cost.m_dValue = dblStepCost;
                dblTotalCost = dblStepCost + dblTotalCost;
                iTotalEffort = oStep.EffortSeconds.m_iValue + iTotalEffort;
                iTotalDuration = oStep.DurationSeconds.m_iValue + iTotalDuration;
            }

            DisplayCost.m_dValue = dblTotalCost;
            DisplayEffortSeconds.m_iValue = iTotalEffort;
            DisplayDurationSeconds.m_iValue = iTotalDuration;
        }

        /// <summary>
        /// Collection lookups, ResetKey and S_Make_Strat_Id all rely on this object-name-plus-id
        /// layout.
        /// </summary>
        internal void S_Make_Key() {
            m_key.ObjectName = ar.coe(15948);
            m_key.Value = OpportunityStrategyId.ToString();
        }

        internal void S_Make_Strat_Id(ref IStrategy pStrategy) {
            S_Make_Strat_Id(ref pStrategy, m_key.ToString());
        }

        /// <summary>
        /// A key for another object type throws MxKeyTypeException, a non-numeric value fails in
        /// Convert.ToInt32, and an id of zero or less leaves Strategy_Id unchanged.
        /// </summary>
        internal static void S_Make_Strat_Id(ref IStrategy pStrategy, string sKey) {
            MxKey pKey = new MxKey(sKey);
            if (pKey.IsForObject(ar.coe(15948))) {
                int iStrat_Id = Convert.ToInt32(pKey.Value);
                if (0 < iStrat_Id)
                    pStrategy.Strategy_Id = iStrat_Id;
            } else
                throw new MxKeyTypeException(sKey);
        }

        /// <summary>
        /// Unlike S_Make_Strat_Id, this accepts zero or negative ids, and it rebuilds m_key from
        /// the parsed id afterwards.
        /// </summary>
        public override void ResetKey(string sKey) {
            MxKey pKey = new MxKey(sKey);
            if (pKey.IsForObject(ar.coe(15948))) {
                int iStrategy_Id = Convert.ToInt32(pKey.Value);
                OpportunityStrategyId.m_iValue = iStrategy_Id;
            } else
                throw new MxKeyTypeException(sKey);
            S_Make_Key();
        }

        /// <summary>
        /// Roles are searched before success factors and the first id match wins; null means no
        /// standing has that id.
        /// </summary>
        internal OpportunityStanding GetStandingById(int iTargetStandingId) {

            //Search the roles.
            foreach (OpportunityRole oRole in Roles) {
                foreach (OpportunityStanding oStanding in oRole.Standings) {
                    if (iTargetStandingId == oStanding.OpportunityStandingId.m_iValue) {
                        return oStanding;
                    }
                }
            }

            //Search the success factors.
            foreach (OpportunitySuccessFactor oSF in SuccessFactors) {
                foreach (OpportunityStanding oStanding in oSF.Standings) {
                    if (iTargetStandingId == oStanding.OpportunityStandingId.m_iValue) {
                        return oStanding;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Steps and their activities are searched in list order; null means no activity has that
        /// id.
        /// </summary>
        internal OpportunityActivity GetActivityById(int iTargetActivityId) {
            foreach (OpportunityStep oStep in Steps) {
                foreach (OpportunityActivity oActivity in oStep.Activities) {
                    if (iTargetActivityId == oActivity.OpportunityActivityId.m_iValue) {
                        return oActivity;
                    }
                }
            }

            return null;
        }

        #region " IDisposable Support "
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing) {
            // base.Dispose runs in the finally block, so the base is disposed even if the local
            // hook throws.
            if (disposing) {
                try {
                    E_Dispose();
                } finally {
                    base.Dispose(disposing);
                }
            } else {
                base.Dispose(false);
            }
        }
        #endregion
    }

    /// <summary>
    /// A collection for storing OpportunityStrategy objects.
    /// </summary>
    [Serializable]
    public class OpportunityStrategyList : CollectionBase, IDisposable {

        // Constructors -------------------------------------------------------------------

        public OpportunityStrategyList() {
        }

		// Standard Methods ---------------------------------------------------------------

		private void E_Dispose() {
		}

        // MA Methods ---------------------------------------------------------------------

        public int Add(OpportunityStrategy pOpportunityStrategy) {
            return List.Add(pOpportunityStrategy);
        }

        /// <summary>
        /// Indexes outside 0 to Count-1 raise OverflowException with the same message as the case
        /// list.
        /// </summary>
        public void Remove(int iIndex) {
            // Check to see if there is a widget at the supplied index.
            if ((iIndex >= 0) && (iIndex <= Count - 1))
                List.RemoveAt(iIndex);
            else
                throw new OverflowException(ar.coe(22930));
        }

        public void Insert(int index, OpportunityStrategy value) {
            List.Insert(index, value);
        }

        public void SetItem(int index, OpportunityStrategy value) {
            List[index] = value;
        }

        //find by key
        public OpportunityStrategy GetItem(String sKey) {
            // Linear scan that returns the first item whose key string compares equal; with no
            // match it throws rather than returning null.
            for (int i = 0; i < List.Count; i++) {
                OpportunityStrategy pTestOpportunityStrategy = List[i] as OpportunityStrategy;
                string sTestKey = pTestOpportunityStrategy.m_key.ToString();
                if (0 == sTestKey.CompareTo(sKey))
                    return pTestOpportunityStrategy;
            }

            throw new MxFindObjectException(sKey);
        }

        /// <summary>
        /// Runs the same search as GetItem, including the exception when no key matches.
        /// </summary>
        public OpportunityStrategy this[string sKey] {
            get {
                for (int i = 0; i < List.Count; i++) {
                    OpportunityStrategy pTestOpportunityStrategy = List[i] as OpportunityStrategy;
                    string sTestKey = pTestOpportunityStrategy.m_key.ToString();
                    if (0 == sTestKey.CompareTo(sKey))
                        return pTestOpportunityStrategy;
                }

                throw new MxFindObjectException(sKey);
            }
        }

        public OpportunityStrategy this[int index] {
            get { return List[index] as OpportunityStrategy; }
            set { List[index] = value; }
        }
        #region " IDisposable Support "
        /// <summary>
        /// Only a disposing call (true) runs the cleanup hook, and the public Dispose also
        /// suppresses finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                E_Dispose();
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
