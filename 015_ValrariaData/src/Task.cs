/*
 * Holds one scheduled activity as a set of typed field objects that are registered in FieldList,
 * and moves those values to and from hotlist rows and action-template rows. Every constructor runs
 * Reset first, because the field objects are null until then. Task_Construct then ties the task to
 * a contact, lead, opportunity or prospect key. The From* loaders copy a row in and then rebuild
 * ParentKey, ParentContactKey and LeadKey through Task_NonMxObjectReset, and m_key through
 * Task_NotificationFieldsReset. The WriteField overloads copy changed values back, report changes
 * through isModified, and for hotlist rows append change lines to m_sChangedFieldsNote. Static
 * helpers build task keys, parse them, and write a key's values onto hotlist rows.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Resources;
using BridaTix;

namespace Valraria.Data
{
    // **********************************************************************
    /// <summary>
    /// Contine the data and the functions for Task and Hotlist
    /// </summary>
    [Serializable]
    public partial class Task : MxAbObject
    {
        /// <summary>
        /// Bound by reference to TaskFlags when Reset creates it. The hotlist WriteField reads its
        /// Value as 1 or 0 for the TaskFlags column, unless TimelessOverride has replaced it.
        /// </summary>
        public MxBoolean Timeless;
        /// <summary>
        /// The hotlist row id. FromHotlist fills it, Task_NotificationFieldsReset uses it as the
        /// m_key value for ordinary tasks, and a non-sync hotlist write refuses to run while it is
        /// 0.
        /// </summary>
        public MxInteger RecordId;
        public MxString Owner;
        /// <summary>
        /// The schedule date. Reset makes it mandatory each time, FromHotlist locks it for case
        /// follow-ups, and the hotlist write takes the Schedule_Date column and the base for
        /// Lead_Date from its Value.
        /// </summary>
        public MxDateTime DateTime;
        /// <summary>
        /// The schedule held as a string. Template loads store a fixed date prefix followed by the
        /// time of day, while hotlist loads store only the time string. The template write sends it
        /// to Start_Time and uses it as the base for Alarm_Time.
        /// </summary>
        public MxString ScheduledTime;
        /// <summary>
        /// Only the action-template paths read and write this field, and Task_Init copies it. The
        /// hotlist write does not send it.
        /// </summary>
        public MxInteger DateOffset;
        public MxInteger DateOffsetUnit;
        /// <summary>
        /// Loaded from the row's lead or alarm time. Both writes compute that column again from the
        /// schedule and LeadMinutes rather than from this field.
        /// </summary>
        public MxDateTime LeadDateTime;
        /// <summary>
        /// When empty, the hotlist write stores MxDateTime.NO_DATE_CHR2 in Snooze_End_Date, and a
        /// difference here is reported through ownerChanged.
        /// </summary>
        public MxDateTime SnoozeEndDateTime;
        /// <summary>
        /// The gap between the schedule and the lead or alarm time. Loads derive it with
        /// MinutesDifference, and writes subtract it from the schedule.
        /// </summary>
        public MxInteger LeadMinutes;
        public MxString Priority;
        /// <summary>
        /// Holds 1 or 0. Template rows keep it in bit 4 of Flags. When it is 1, the hotlist write
        /// stores 0 in Alarm whatever Alarm holds.
        /// </summary>
        public MxInteger Completed;
        /// <summary>
        /// Reset leaves this at 1, not 0. Template rows keep it in bit 1 of Flags.
        /// </summary>
        public MxInteger Alarm;
        public MxInteger IconType;
        /// <summary>
        /// The subject line. It is mandatory, tied to a non-exclusive option list, and written to
        /// the template Activity column or the hotlist Text column.
        /// </summary>
        public MxString Text;
        public MxDateTime CreationDate;
        public MxString Creator;
        /// <summary>
        /// Only the IHotList load fills this, from the row's name columns. Neither write sends it
        /// back.
        /// </summary>
        public MxString Parent;
        /// <summary>
        /// The key of the object the task hangs off. Task_Construct sets it from the parent key and
        /// Task_NonMxObjectReset rebuilds it after loads. The write reads it to find a contact
        /// number for personal activities.
        /// </summary>
        public MxString ParentKey;
        /// <summary>
        /// The contact key whose two values become ClientId and ContactNumber when the hotlist row
        /// is written. When it is set, the lead columns are cleared.
        /// </summary>
        public MxString ParentContactKey;
        /// <summary>
        /// Set only for lead parents. When ParentContactKey is empty, the write parses it into
        /// LeadId and LeadNumber.
        /// </summary>
        public MxString LeadKey;
        public MxInteger PersonalActivity;
        /// <summary>
        /// Reset sets this to true and Task_Init copies it from the source task. Nothing else in
        /// this class reads it.
        /// </summary>
        public bool    IsModifiable;
        /// <summary>
        /// True for template-style activities. Task_NotificationFieldsReset sets it from PlanNumber
        /// for plan activities, and the loaders then force it.
        /// </summary>
        public bool    IsTemplated;
        

        /// <summary>
        /// Collects one line per noted change during a hotlist write. Reset does not clear it, so
        /// lines build up across writes on the same object.
        /// </summary>
        internal string        m_sChangedFieldsNote;
        /// <summary>
        /// These internal fields carry the row's link columns. Their values are set from keys or
        /// rows and are not picked by the user.
        /// </summary>
        internal MxString      ClientId;
        internal MxInteger     ContactNumber;
        internal MxInteger     EntryType;
        internal MxInteger     StepId;
        internal MxInteger     ActivityId;
        /// <summary>
        /// Selects how Task_NonMxObjectReset rebuilds the parent keys. A value of 5 together with
        /// StepId 1 marks a case follow-up.
        /// </summary>
        internal MxInteger     RelatedTo;
        internal MxString      OpportunityId;
        internal MxInteger     OpportunityNumber;
        internal MxString      LeadId;
        internal MxInteger     LeadNumber;

        /// <summary>
        /// PlanId and PlanNumber identify an action-plan activity. When
        /// IsActivityPlanTemplateActivity is set, they form m_key as PlanId, separator, PlanNumber.
        /// </summary>
        internal MxString      PlanId;
        internal MxInteger     PlanNumber;
        /// <summary>
        /// Chooses which key Task_NotificationFieldsReset builds. True gives the action-plan key
        /// and false gives the task key. Reset does not change it.
        /// </summary>
        internal bool          IsActivityPlanTemplateActivity;
        /// <summary>
        /// The bit store behind Timeless. Reset creates it before Timeless because Timeless is
        /// built over a reference to it.
        /// </summary>
        internal MxBitMaster   TaskFlags;
        /// <summary>
        /// True only when a hotlist load finds Related_To 5 and Step_Id 1. Task_Init copies it and
        /// the template load clears it.
        /// </summary>
        public bool            IsCaseFollowUp;

        /// <summary>
        /// When m_timelessOverride is set by TimelessOverride, m_timelessOverrideValue replaces
        /// Timeless.Value in the hotlist write. Only Reset clears the pair.
        /// </summary>
        private bool           m_timelessOverride;
        private bool           m_timelessOverrideValue;
        
        // ******************************************************************
        /// <summary>
        /// Constructor that copies the given task
        /// </summary>
        public Task(string sParentKey, Task sourceTask)
        {
            // Binds the new task to sParentKey with no secondary key, then copies the scheduling
            // values of sourceTask over the values Reset cleared.
            try
            {
                Task_Construct(sParentKey, "");
                Task_Init(sourceTask);
            }
            catch (System.Exception)
            {
                // Any failure during construction releases what the base object holds before the
                // exception goes on to the caller, so a half-built task is not left undisposed.
                base.Dispose(true);
                throw;
            }
        }
        
        
        // ******************************************************************
        public Task(string sParentKey, string sSecondaryKey)
        {
            // sSecondaryKey is read with .Length, so a null value throws and sends the constructor
            // into this disposal path. The other constructors pass "" instead.
            try
            {
                Task_Construct(sParentKey, sSecondaryKey);
            }
            catch (System.Exception)
            {
                base.Dispose(true);
                throw;
            }
        }
        
        // ******************************************************************
        public Task(string sParentKey)        
        {
            // The same as the two-key constructor with no secondary key, so ParentContactKey falls
            // back to sParentKey for non-lead parents.
            try
            {
                Task_Construct(sParentKey, "");
            }
            catch (System.Exception)
            {
                base.Dispose(true);
                throw;
            }
        }

        // ******************************************************************
        public Task()
        {
            // Only creates and clears the fields, so the parent keys stay empty and m_key is the
            // task key built from the reset RecordId.
            try
            {
                Reset();
            }
            catch (System.Exception)
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Dispose(true) calls this before the base dispose. It releases nothing.
        /// </summary>
        private void Task_Dispose()
        {
            /* No code in destructor body */
        }

        // ******************************************************************
        public void Reset()
        {
            // The first call creates each field, labels it and appends it to FieldList. Later
            // calls keep the same objects and only clear their values, so FieldList gets no
            // duplicates and outside references stay valid. Reset does not clear
            // IsActivityPlanTemplateActivity, IsTemplated, IsCaseFollowUp or m_sChangedFieldsNote.
            // The timeless override is dropped so that it does not outlive the data it was set
            // for.
            m_timelessOverride = false;
            m_timelessOverrideValue = false;

            IsModifiable = true;

            {
                string       localLabel;

                // This null test is the pattern used for every field below. A null field means
                // first construction and is created, while an existing field is only zeroed or
                // emptied.
                if (RecordId == null)
                {
                    // populateFieldLabels comes from the base object. When it is false every label
                    // is the empty string and no resource lookup is made.
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeRecordID;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    // RecordId gets no physical name, unlike most fields below.
                    RecordId = new MxInteger("g_iRecordId", localLabel, 0, 1000000000, false);
                    FieldList.Add(RecordId);

                }
                else
                {
                    // Only the value is cleared here. The field object and its FieldList entry are
                    // kept.
                    RecordId.m_iValue = 0;
                }

                if (ClientId == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeClient;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    ClientId = new MxString("g_sClientId", localLabel, 0, 60, false);
                    // m_PhysicalName is assigned to most fields. RecordId, LeadMinutes,
                    // PersonalActivity, Parent, ParentContactKey, ParentKey, LeadKey, DateOffset,
                    // DateOffsetUnit and Timeless get none here.
                    ClientId.m_PhysicalName = "CLIENT_ID";
                    FieldList.Add(ClientId);

                }
                else
                {
                    ClientId.m_sValue = "";
                }

                if (ContactNumber == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeContactNumber;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    ContactNumber = new MxInteger("g_iContactNumber", localLabel, 0, 59999, false);
                    ContactNumber.m_PhysicalName = "CONT_NUMBER";
                    FieldList.Add(ContactNumber);

                }
                else
                {
                    ContactNumber.m_iValue = 0;
                }

                if (Owner == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeOwner;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    Owner = new MxString("g_sOwner", localLabel, 0, 500, true);
                    Owner.m_PhysicalName = "OWNER";
                    FieldList.Add(Owner);

                }
                else
                {
                    Owner.m_sValue = "";
                }

                if (DateTime == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeDate;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    DateTime = new MxDateTime("g_xDateTime", localLabel, false, true);
                    DateTime.m_PhysicalName = "SCHED_DATE"; 
                    FieldList.Add(DateTime);

                }
                else
                {
                    // Date fields are cleared through ValueNoCheck with an empty string, while
                    // string fields clear m_sValue directly.
                    DateTime.ValueNoCheck = "";
                }

                if (ScheduledTime == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeDate;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    ScheduledTime = new MxString("g_sScheduledTime", localLabel, 0, 20, true);
                    // ScheduledTime is given the same physical name, SCHED_DATE, as DateTime, and
                    // both are added to FieldList.
                    ScheduledTime.m_PhysicalName = "SCHED_DATE"; 
                    FieldList.Add(ScheduledTime);

                }
                else
                {
                    ScheduledTime.m_sValue = "";
                }

                if (SnoozeEndDateTime == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeDate;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    // SnoozeEndDateTime is created with true as the third argument, where DateTime
                    // and LeadDateTime pass false.
                    SnoozeEndDateTime = new MxDateTime("g_xSnoozeEndDateTime", localLabel, true, true);
                    SnoozeEndDateTime.m_PhysicalName = "SNOOZE_END_DATE";
                    FieldList.Add(SnoozeEndDateTime);

                }
                else
                {
                    SnoozeEndDateTime.ValueNoCheck = "";
                }

                if (LeadDateTime == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeTime;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    LeadDateTime = new MxDateTime("g_xLeadDateTime", localLabel, false, true);
                    LeadDateTime.m_PhysicalName = "LEAD_DATE";
                    FieldList.Add(LeadDateTime);

                }
                else
                {
                    LeadDateTime.ValueNoCheck = "";
                }

                if (LeadMinutes == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeData;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    // LeadMinutes has no physical name. Its stored form is the lead or alarm time
                    // that the writes compute from it.
                    LeadMinutes = new MxInteger("g_iLeadMinutes", localLabel, 0, 1000000000, true);
                    FieldList.Add(LeadMinutes);

                }
                else
                {
                    LeadMinutes.m_iValue = 0;
                } 

                if (EntryType == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeEntryType;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    // EntryType is created with 0 and 4 as its numeric arguments. Hotlist loads
                    // copy Entry_Type straight in without checking it.
                    EntryType = new MxInteger("g_iEntryType", localLabel, 0, 4, false);
                    EntryType.m_PhysicalName = "ENTRY_TYPE";
                    FieldList.Add(EntryType);

                }
                else
                {
                    EntryType.m_iValue = 0;
                } 

                if (Priority == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aePriority;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    // Priority is linked to the priority option list further down, which is left
                    // non-exclusive.
                    Priority = new MxString("g_sPriority", localLabel, 0, 3, true);
                    Priority.m_PhysicalName = "PRIORITY";
                    FieldList.Add(Priority);

                }
                else
                {
                    Priority.m_sValue = "";
                } 

                if (Completed == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeCompleted;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    // Completed and Alarm are created with 0 and 1 as their numeric arguments,
                    // matching the 1 or 0 values that the flag code writes.
                    Completed = new MxInteger("g_iCompleted", localLabel, 0, 1, true);
                    Completed.m_PhysicalName = "COMPLETED";
                    FieldList.Add(Completed);

                }
                else
                {
                    Completed.m_iValue = 0;
                } 

                if (OpportunityId == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeOpportunity;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    OpportunityId = new MxString("g_sOpportunityId", localLabel, 0, 60, true);
                    OpportunityId.m_PhysicalName = "OPP_ID";
                    FieldList.Add(OpportunityId);

                }
                else
                {
                    OpportunityId.m_sValue = "";
                }

                if (OpportunityNumber == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeOpportunityNumber;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    OpportunityNumber = new MxInteger("g_iOpportunityNumber", localLabel, 0, 59999, false);
                    OpportunityNumber.m_PhysicalName = "OPP_NUMBER";
                    FieldList.Add(OpportunityNumber);

                }
                else
                {
                    OpportunityNumber.m_iValue = 0;
                }

                if (StepId == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeStep;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    StepId = new MxInteger("g_iStepId", localLabel, 0, 1000000000, false);
                    StepId.m_PhysicalName = "STEP_ID";
                    FieldList.Add(StepId);

                }
                else
                {
                    StepId.m_iValue = 0;
                }

                if (ActivityId == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeActivityId;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    ActivityId = new MxInteger("g_iActivityId", localLabel, 0, 1000000000, false);
                    ActivityId.m_PhysicalName = "ACTIVITY_ID";
                    FieldList.Add(ActivityId);

                }
                else
                {
                    ActivityId.m_iValue = 0;
                }

                if (Alarm == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeAlarm;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    Alarm = new MxInteger("g_iAlarm", localLabel, 0, 1, true);
                    Alarm.m_PhysicalName = "ALARM";
                    FieldList.Add(Alarm);

                }
                else
                {
                    Alarm.m_iValue = 0;
                }

                if (PersonalActivity == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aePersonal;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    PersonalActivity = new MxInteger("g_iPersonalActivity", localLabel, 0, 1, true);
                    FieldList.Add(PersonalActivity);

                }
                 else
                {
                    PersonalActivity.m_iValue = 0;
                }

                if (IconType == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeIcon;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    IconType = new MxInteger("g_iIcon", localLabel, 0, 9, true);
                    IconType.m_PhysicalName = "ICON_TYPE";
                    FieldList.Add(IconType);

                }
                else
                {
                    IconType.m_iValue = 0;

                }

                if (Text == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeSubject;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    // Text is the only string field created with 1 rather than 0 as its first
                    // numeric argument.
                    Text = new MxString("g_sText", localLabel, 1, 9216, true);
                    Text.m_PhysicalName = "ACTIVITY";
                    FieldList.Add(Text);

                }
                else
                {
                    Text.m_sValue = "";

                }

                if (RelatedTo == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeRelation;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    // RelatedTo takes the relation value that Task_Construct gets from
                    // RelationTypeFromKey, or the row's Related_To.
                    RelatedTo = new MxInteger("g_iRelatedTo", localLabel, 0, 100, false);
                    RelatedTo.m_PhysicalName = "RELATED_TO";
                    FieldList.Add(RelatedTo);

                }
                else
                {
                    RelatedTo.m_iValue = 0;

                }

                if (CreationDate == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeCreationDate;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    CreationDate = new MxDateTime("g_xCreationDate", localLabel, false, false);
                    CreationDate.m_PhysicalName = "CREATE_DATE";
                    FieldList.Add(CreationDate);

                }
                else
                {
                    CreationDate.ValueNoCheck = "";

                }

                if (Creator == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeCreator;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    // Creator holds a user key, not the stored id. The loaders convert it with
                    // User.GetUserKeyFromId.
                    Creator = new MxString("g_sCreator", localLabel, 0, 500, false);
                    Creator.m_PhysicalName = "CREATOR";
                    FieldList.Add(Creator);

                }
                else
                {
                    Creator.m_sValue = "";

                }

                if (Parent == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeParent;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    Parent = new MxString("g_sParent", localLabel, 0, 60, false);
                    FieldList.Add(Parent);

                }
                else
                {
                    Parent.m_sValue = "";

                }

                if (ParentContactKey == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeParentCont;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    // ParentContactKey, ParentKey and LeadKey are created with 500 as their second
                    // number, so they can hold full key strings rather than bare ids.
                    ParentContactKey = new MxString("g_sParentContactKey", localLabel, 0, 500, true);
                    FieldList.Add(ParentContactKey);

                }
                else
                {
                    ParentContactKey.m_sValue = "";

                }

                if (ParentKey == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeParent;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    ParentKey = new MxString("g_sParentKey", localLabel, 0, 500, false);
                    FieldList.Add(ParentKey);

                }
                else
                {
                    ParentKey.m_sValue = "";

                }

                if (LeadKey == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeLead;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    LeadKey = new MxString("g_sLeadKey", localLabel, 0, 500, true);
                    FieldList.Add(LeadKey);

                }
                else
                {
                    LeadKey.m_sValue = "";

                }

                if (PlanId == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeActionPlanId;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    PlanId = new MxString("g_sPlanId", localLabel, 0, 60, false);
                    PlanId.m_PhysicalName = "PLAN_ID";
                    FieldList.Add(PlanId);

                }
                else
                {
                    PlanId.m_sValue = "";
                }

                if (PlanNumber == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeActionPlanNumber;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    PlanNumber = new MxInteger("g_iPlanNumber", localLabel, 0, 59999, false);
                    PlanNumber.m_PhysicalName = "PLAN_NUMBER";
                    FieldList.Add(PlanNumber);

                }
                else
                {
                    PlanNumber.m_iValue = 0;

                }

                if (LeadId == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeLeadID;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    LeadId = new MxString("g_sLeadId", localLabel, 0, 60, false);
                    LeadId.m_PhysicalName = "LEAD_ID";
                    FieldList.Add(LeadId);

                }
                else
                {
                    LeadId.m_sValue = "";
                }

                if (LeadNumber == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeLeadNumber;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    LeadNumber = new MxInteger("g_iLeadNumber", localLabel, 0, 59999, false);
                    LeadNumber.m_PhysicalName = "LEAD_NUMBER";
                    FieldList.Add(LeadNumber);

                }
                else
                {
                    LeadNumber.m_iValue = 0;

                }

                if (DateOffset == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.apDateOffset;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    // DateOffset is the only field created with a negative first numeric argument,
                    // -999.
                    DateOffset = new MxInteger("g_iDateOffset", localLabel, -999, 999, true);
                    FieldList.Add(DateOffset);

                }
                else
                {
                    DateOffset.m_iValue = 0;
                }

                if (DateOffsetUnit == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.apDateOffsetUnit;
                    }
                    else
                    {
                        localLabel = "";
                    }
                    DateOffsetUnit = new MxInteger("g_iDateOffsetUnit", localLabel, 0, 99, true);
                    FieldList.Add(DateOffsetUnit);

                }
                else
                {
                    DateOffsetUnit.m_iValue = 0;
                }                


                // TaskFlags has to exist before the Timeless block, because Timeless is built over
                // a reference to it. TaskFlags itself is not added to FieldList.
                if (TaskFlags == null)
                {
                    TaskFlags = new MxBitMaster(0);
                }
                else
                {
                    TaskFlags.m_iValue = 0;
                }  

                if (Timeless == null)
                {
                    if (populateFieldLabels)
                    {
                        localLabel = AppResources.aeTimeless;
                    }
                    else
                    {
                        localLabel = "";
                    }

                    // Timeless is bound to TaskFlags with the argument 1. Its value therefore
                    // comes from that shared store rather than from a separate value.
                    Timeless = new MxBoolean("g_bTimeless", localLabel, ref TaskFlags, 1, false, true);
                    FieldList.Add(Timeless);
                }
                else
                {
                    // Clearing through the master zeroes the whole shared TaskFlags store, not
                    // only what Timeless reads.
                    Timeless.master.m_iValue = 0;
                }  
                  
                // Mandatory flags and option lists are set again on every Reset, so changes made
                // to these settings by earlier users of the object do not last.
                DateTime.m_bMandatory = true;
                Text.m_bMandatory = true;

                // OptionListID values are converted to int before they are stored on the fields.
                int iID = System.Convert.ToInt32(OptionListID.OPTIONLIST_ACTIVITY_SUBJECT);
                Text.m_iOptionListId = iID;
                Text.m_bOptionListExclusive = false;

                iID = System.Convert.ToInt32(OptionListID.OPTIONLIST_APP_PRIORITY);
                Priority.m_iOptionListId = iID;

                Priority.m_bOptionListExclusive = false;

                // The owner list is marked exclusive, while the subject and priority lists are
                // not.
                iID = System.Convert.ToInt32(OptionListID.OPTIONLIST_USERS_WHO_CAN_SEE_CALENDAR_OF_LOGGED_IN_USER);
                Owner.m_iOptionListId = iID;
                Owner.m_bOptionListExclusive = true;
                // RecordId, already zeroed above, is now set to MxObject.ZeroLimit(), so a fresh
                // task carries that value rather than 0.
                RecordId.m_iValue = MxObject.ZeroLimit();
            }
            // Set after every field exists, so a new or reset task starts with Alarm at 1.
            Alarm.m_iValue = 1;
            // Rebuilds m_key from the just-cleared RecordId, or from PlanId and PlanNumber if the
            // plan flag is still set from an earlier load.
            Task_NotificationFieldsReset();
        }       

        // ******************************************************************
        /// <summary>
        /// Populate the member data from the database
        /// </summary>
        /// <param name="template">The source action template</param>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal bool FromActionTemplate(BridaTix.IActionTemplateTbl template)
        {
            {
                // The record id is read first but stored only at the end. The key built inside
                // uses PlanId and PlanNumber, so it does not depend on RecordId.
                int recordID = template.Record_Id;

                {
                    // This local shares the field's name and refers to the same MxInteger, so the
                    // later assignment changes the task's own RecordId.
                    MxInteger RecordId = this.RecordId;
                    {
                        string Plan_Id = template.Plan_Id;
                        {

                            PlanId.m_sValue = Plan_Id;

                        }
                        {
                            int Plan_Number = template.Plan_Number;
                            PlanNumber.m_iValue = Plan_Number;

                        }
                        {
                            // Template rows store a user id, and the task keeps the user key.
                            // WriteField converts back with User.GetUserIdFromKey.
                            string Owner_Id = User.GetUserKeyFromId(template.Owner_Id);
                            Owner.m_sValue = Owner_Id;

                        }
                        // DateTime takes the template start time, and its time part is then read
                        // back for ScheduledTime.
                        DateTime.ValueNoCheck = template.Start_Time;
                        {
                            // A fixed date prefix is joined to the time of day taken from
                            // DateTime, so in template-loaded tasks only the time part of
                            // ScheduledTime varies.
                            string Schedule_Time = 
                                "1899-12-30 " + DateTime.TimeValue.ToString();
                            ScheduledTime.m_sValue = Schedule_Time;

                        }
                        LeadDateTime.ValueNoCheck = template.Alarm_Time;
                        {
                            // LeadMinutes is derived from the alarm and start times. The template
                            // write rebuilds Alarm_Time by adding the negated LeadMinutes to
                            // ScheduledTime, so the two paths must use the same order.
                            int Lead_Minutes = MxDateTime.MinutesDifference(
                                template.Alarm_Time, template.Start_Time);
                            LeadMinutes.m_iValue = Lead_Minutes;

                        }
                        {

                            string sPriority = template.Priority;
                            this.Priority.m_sValue = sPriority;

                        }
                        {

                            // Flags is a bit set: 1 is alarm, 4 is completed and 16 is personal.
                            // For example, Flags 17 gives 17 & 1 = 1, so Alarm is 1, then 17 & 4 =
                            // 0, so Completed is 0, then 17 & 16 = 16, so PersonalActivity is 1.
                            int alarm = ((template.Flags & 1) > 0) ? 1 : 0;
                            Alarm.m_iValue = alarm;

                        }
                        {

                            int completed = ((template.Flags & 4) > 0) ? 1 : 0;
                            Completed.m_iValue = completed;
                        }
                        {
                            int personal = ((template.Flags & 16) > 0) ? 1 : 0;
                            PersonalActivity.m_iValue = personal;

                        }
                        {
                            int Icon_Type = template.Icon_Type;
                            IconType.m_iValue = Icon_Type;

                        }
                        {
                            string Activity = template.Activity;
                            Text.m_sValue = Activity;

                        }
                        // The creation date is copied as stored. No write path sends it back.
                        CreationDate.ValueNoCheck = template.Create_Date;
                        {

                            string Creator_Id = User.GetUserKeyFromId(template.Creator_Id);
                            Creator.m_sValue = Creator_Id;

                        }
                        {
                            int Date_Offset = template.Date_Offset;
                            DateOffset.m_iValue = Date_Offset;
                        }
                        {
                            int Date_Offset_Unit = template.Date_Offset_Unit;
                            DateOffsetUnit.m_iValue = Date_Offset_Unit;
                        }
                        // Marking the task as a plan activity before the two resets makes m_key
                        // the action-plan key rather than a task key.
                        IsActivityPlanTemplateActivity = true;
                        // Builds the parent keys from RelatedTo and the link fields. Template rows
                        // set no client, lead or opportunity, so the keys reflect whatever those
                        // fields already hold.
                        Task_NonMxObjectReset();

                        // Besides building the plan key, this sets IsTemplated from PlanNumber,
                        // and the next line replaces that value.
                        Task_NotificationFieldsReset();
                        // Template activities always end up templated, even when PlanNumber is
                        // non-zero.
                        this.IsTemplated = true;
                    }
                    RecordId.m_iValue = recordID;
                    // A template activity is never treated as a case follow-up, so DateTime keeps
                    // whatever modifiable state it had.
                    IsCaseFollowUp = false;
                }
            }
            // The method has no failing branch and returns true once every column is copied.
            return true;
        }

        // ******************************************************************
        /// <summary>
        /// Populate the member data from the database
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal bool FromHotlist(BridaTix.IHotlistTbl task)
        {
            {
                // Unlike the template load, RecordId is stored first. The key built at the end is
                // a task key that depends on it.
                int recordID = task.Record_Id;
                {
                    MxInteger RecordId = this.RecordId;
                    RecordId.m_iValue = recordID;
                    {
                        string clientID = task.Client_Id;
                        ClientId.m_sValue = clientID;

                    }
                    {
                        int contactNumber = task.Contact_Number;
                        ContactNumber.m_iValue = contactNumber;

                    }
                    {
                        string Plan_Id = task.Plan_Id;
                        PlanId.m_sValue = Plan_Id;

                    }
                    {
                        int Plan_Number = task.Plan_Number;
                        PlanNumber.m_iValue = Plan_Number;

                    }
                    {
                        string Owner_Id = User.GetUserKeyFromId(task.Owner_Id);
                        Owner.m_sValue = Owner_Id;

                    }
                    // The schedule date is set before ScheduledTime because ScheduledTime is taken
                    // from its time value.
                    DateTime.ValueNoCheck = task.Schedule_Date;
                    {
                        // Hotlist loads keep only the time string, with none of the date prefix
                        // used by template loads.
                        string Schedule_Time = 
                            DateTime.TimeValue.ToString();
                        ScheduledTime.m_sValue = Schedule_Time;

                    }
                    // Snooze and lead dates are copied as stored, and LeadMinutes is then derived
                    // from the lead and schedule dates.
                    SnoozeEndDateTime.ValueNoCheck = task.Snooze_End_Date;
                    LeadDateTime.ValueNoCheck = task.Lead_Date;
                    {
                        int Lead_Minutes = MxDateTime.MinutesDifference(
                            task.Lead_Date, task.Schedule_Date);
                        LeadMinutes.m_iValue = Lead_Minutes;

                    }
                    {
                        // EntryType, StepId, ActivityId and RelatedTo are copied unchecked from
                        // the row. RelatedTo and StepId also decide the follow-up test below.
                        int type = task.Entry_Type;
                        EntryType.m_iValue = type;

                    }
                    {


                        string sPriority = task.Priority;
                        this.Priority.m_sValue = sPriority;

                    }
                    {
                        int completed = task.Completed;
                        Completed.m_iValue = completed;

                    }
                    {
                        string opp_Id = task.Opp_Id;
                        OpportunityId.m_sValue = opp_Id;

                    }
                    {
                        int opp_Number = task.Opp_Number;
                        OpportunityNumber.m_iValue = opp_Number;

                    }
                    {
                        int Step_Id = task.Step_Id;
                        StepId.m_iValue = Step_Id;

                    }
                    {
                        int Activity_Id = task.Activity_Id;
                        ActivityId.m_iValue = Activity_Id;

                    }
                    {
                        int alarm = task.Alarm;
                        Alarm.m_iValue = alarm;

                    }
                    {
                        int Icon_Type = task.Icon_Type;
                        IconType.m_iValue = Icon_Type;

                    }
                    {
                        string text = task.Text;
                        Text.m_sValue = text;

                    }
                    {
                        int Related_To = task.Related_To;
                        RelatedTo.m_iValue = Related_To; ;

                    }
                    {
                        string lead_Id = task.Lead_Id;
                        LeadId.m_sValue = lead_Id;

                    }
                    {
                        int Lead_Number = task.Lead_Number;
                        LeadNumber.m_iValue = Lead_Number;

                    }
                    CreationDate.ValueNoCheck = task.Create_Date;
                    {
                        string Creator_Id = User.GetUserKeyFromId(task.Creator_Id);
                        Creator.m_sValue = Creator_Id;

                    }
                    {
                        // A row counts as a case follow-up only when Related_To is 5 and Step_Id
                        // is 1. For example, Related_To 5 with Step_Id 2 gives 0, so the date
                        // stays modifiable.
                        byte isFUTask = (5 == task.Related_To
                            && 1 == task.Step_Id) ? (byte) 1 : (byte) 0;
                        IsCaseFollowUp = 0 != isFUTask;
                        int isModifiable = (0 == isFUTask) ? 1 : 0;
                        // For follow-ups the schedule date is locked. The loader never sets it
                        // back, because it assigns the opposite of the follow-up result.
                        DateTime.m_bModifiable = 0 != isModifiable;
                    }
                    {
                        // The stored flags go straight into the shared TaskFlags store, which is
                        // where Timeless reads its value.
                        int taskFlags = task.TaskFlags;
                        TaskFlags.m_iValue = taskFlags;
                    }
                    // Cleared before the resets so that m_key becomes the task key built from
                    // RecordId.
                    IsActivityPlanTemplateActivity = false;
                    // Runs after ClientId, LeadId, OpportunityId and RelatedTo are loaded, because
                    // it builds ParentKey, ParentContactKey and LeadKey from them.
                    Task_NonMxObjectReset();

                    Task_NotificationFieldsReset();
                    // Ordinary hotlist rows are never templated.
                    this.IsTemplated = false;
                }
            }
            return true;
        }

        // ******************************************************************
        /// <summary>
        /// Populate the member data from the database
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal bool FromHotlist(IHotList task)
        {
            {
                // This follows the IHotlistTbl overload column for column, and also fills Parent
                // from the row's name columns.
                int recordID = task.Record_Id;
                {
                    MxInteger RecordId = this.RecordId;
                    RecordId.m_iValue = recordID;
                    {
                        string clientId = task.Client_Id;
                        ClientId.m_sValue = clientId;

                    }
                    {
                        int contactNumber = task.Contact_Number;
                        ContactNumber.m_iValue = contactNumber;

                    }
                    {
                        string Plan_Id = task.Plan_Id;
                        PlanId.m_sValue = Plan_Id;

                    }
                    {
                        int Plan_Number = task.Plan_Number;
                        PlanNumber.m_iValue = Plan_Number;

                    }
                    {
                        string Owner_Id = User.GetUserKeyFromId(task.Owner_Id);
                        Owner.m_sValue = Owner_Id;

                    }
                    DateTime.ValueNoCheck = task.Schedule_Date;
                    {
                        string Schedule_Time = 
                            DateTime.TimeValue.ToString();
                        ScheduledTime.m_sValue = Schedule_Time;

                    }
                    SnoozeEndDateTime.ValueNoCheck = task.Snooze_End_Date;
                    LeadDateTime.ValueNoCheck = task.Lead_Date;
                    {
                        int Lead_Minutes = MxDateTime.MinutesDifference(
                            task.Lead_Date, task.Schedule_Date);
                        LeadMinutes.m_iValue = Lead_Minutes;

                    }
                    {
                        int type = task.Entry_Type;
                        EntryType.m_iValue = type;

                    }
                    {

                        string sPriority = task.Priority;
                        this.Priority.m_sValue = sPriority;

                    }
                    {
                        int completed = task.Completed;
                        Completed.m_iValue = completed;

                    }
                    {
                        string opp_Id = task.Opp_Id;
                        OpportunityId.m_sValue = opp_Id;

                    }
                    {
                        int opp_Number = task.Opp_Number;
                        OpportunityNumber.m_iValue = opp_Number;

                    }
                    {
                        int Step_Id = task.Step_Id;
                        StepId.m_iValue = Step_Id;

                    }
                    {
                        int Activity_Id = task.Activity_Id;
                        ActivityId.m_iValue = Activity_Id;

                    }
                    {
                        int alarm = task.Alarm;
                        Alarm.m_iValue = alarm;

                    }
                    {
                        int Icon_Type = task.Icon_Type;
                        IconType.m_iValue = Icon_Type;

                    }
                    {
                        string text = task.Text;
                        Text.m_sValue = text;

                    }
                    {
                        int Related_To = task.Related_To;
                        RelatedTo.m_iValue = Related_To;
                    }
                    {
                        string lead_Id = task.Lead_Id;
                        LeadId.m_sValue = lead_Id;

                    }
                    {
                        int Lead_Number = task.Lead_Number;
                        LeadNumber.m_iValue = Lead_Number;

                    }
                    CreationDate.ValueNoCheck = task.Create_Date;
                    {
                        string Creator_Id = User.GetUserKeyFromId(task.Creator_Id);
                        Creator.m_sValue = Creator_Id;

                    }
                    {
                        // Parent is built from Name, with First_Name added after a comma and a
                        // space only when it is non-empty. For example, Name "X" with First_Name
                        // "Y" gives "X, Y", and an empty First_Name gives "X".
                        string Name = task.Name;
                        if (0 < task.First_Name.Length)
                        {
                            Name = Name + ", " + task.First_Name;
                        }
                        Parent.m_sValue = Name;
                        
                    }
                    {
                        // The same follow-up rule as the other hotlist load: Related_To 5 with
                        // Step_Id 1 locks DateTime.
                        byte isFUTask = (5 == task.Related_To
                            && 1 == task.Step_Id) ? (byte) 1 : (byte) 0;
                        IsCaseFollowUp = 0 != isFUTask;
                        int isModifiable = (0 == isFUTask) ? 1 : 0;
                        DateTime.m_bModifiable = 0 != isModifiable;
                    }
                    {
                        int taskFlags = task.TaskFlags;
                        TaskFlags.m_iValue = taskFlags;
                    }
                    IsActivityPlanTemplateActivity = false;
                    Task_NonMxObjectReset();

                    Task_NotificationFieldsReset();
                    this.IsTemplated = false;
                }
            }
            return true;
        }

        // ******************************************************************
        /// <summary>
        /// Save member data to database
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal virtual bool WriteField(BridaTix.IActionTemplateTbl template, 
            ref bool isModified)
        {
            // An empty subject is refused when the field is mandatory.
            if (Text.m_sValue.Length == 0)
            {
                // checkMandatory is reached only for an empty subject. The rest of the write runs
                // only if it returns.
                Text.checkMandatory();
            }
            {

                // isModified is cleared here and then passed by reference to every
                // FieldPublicEqual comparison below. Each template column is assigned only when
                // that comparison returns true.
                isModified = false;

                {
                    string sPlan_Id = PlanId.m_sValue;
                    // The same compare-then-assign pattern repeats for every column. The task
                    // value is read again at assignment time rather than reusing the local.
                    if (FieldPublicEqual(template.Plan_Id, sPlan_Id, ref isModified))
                    {
                        template.Plan_Id = PlanId.m_sValue;
                    }
                }
                {
                    int iPlan_Number = PlanNumber.m_iValue;
                    if (FieldPublicEqual(template.Plan_Number, iPlan_Number,
                                        ref isModified)) 
                    {
                        template.Plan_Number = PlanNumber.m_iValue;
                    }
                }
                {
                    // Every template row written here gets the fixed action type 2, whatever the
                    // task holds.
                    int iAction_Type = 2;

                    if (FieldPublicEqual(template.Action_Type, 
                        iAction_Type, ref isModified))
                    {
                        template.Action_Type = iAction_Type;
                    }
                }
                // A non-empty owner key is converted to a user id for comparison and converted a
                // second time for the assignment.
                if (Owner.m_sValue.Length >0)
                {
                    string Owner_sValue = User.GetUserIdFromKey(Owner.m_sValue);
                    if (FieldPublicEqual(template.Owner_Id,Owner_sValue,ref isModified))
                    {
                        template.Owner_Id = User.GetUserIdFromKey(Owner.m_sValue);
                    }
                }
                else
                {
                    // An empty owner is not looked up. The fixed id "SA" is compared and written
                    // instead.
                    if (FieldPublicEqual(template.Owner_Id, "SA" , ref isModified))
                    {
                        template.Owner_Id = "SA";
                    }
                }
                {
                    string Priority = this.Priority.m_sValue;
                    if (FieldPublicEqual(template.Priority, Priority, 
                        ref isModified))
                    {
                        template.Priority = this.Priority.m_sValue;
                    }
                }
                {
                    int Date_Offset = DateOffset.m_iValue;
                    if (FieldPublicEqual(template.Date_Offset, Date_Offset,
                                     ref isModified))
                    {
                        template.Date_Offset = DateOffset.m_iValue;
                    }
                }
                {
                    int Date_Offset_Unit = DateOffsetUnit.m_iValue;
                    if (FieldPublicEqual(template.Date_Offset_Unit, Date_Offset_Unit,
                                     ref isModified))
                    {
                        template.Date_Offset_Unit = DateOffsetUnit.m_iValue;
                    }
                }
                {
                    // The template start time comes from the ScheduledTime string, not from
                    // DateTime. Edits made only to DateTime do not reach Start_Time.
                    string String2 = ScheduledTime.m_sValue;
                    if (FieldPublicEqual(template.Start_Time, String2, ref isModified))
                    {
                        template.Start_Time = ScheduledTime.m_sValue;
                    }
                }
                {
                    // The alarm time is the scheduled time moved back by LeadMinutes, the reverse
                    // of MinutesDifference in FromActionTemplate.
                    int Int3 = LeadMinutes.m_iValue;
                    string String3 = ScheduledTime.m_sValue;
                    if (FieldPublicEqual(template.Alarm_Time,
                        MxDateTime.AddMinutes(String3, 0 - Int3),
                        ref isModified))
                    {
                        // The alarm time is worked out again for the assignment rather than kept
                        // from the comparison. Both use LeadMinutes negated, so with LeadMinutes
                        // 15 the offset passed is -15.
                        int Int4 = LeadMinutes.m_iValue;
                        string String4 = ScheduledTime.m_sValue;
                        template.Alarm_Time = MxDateTime.AddMinutes(
                            String4, 0 - Int4);
                    }
                }
                {
                    int iIconType = IconType.m_iValue;
                    if (FieldPublicEqual(template.Icon_Type, iIconType, ref isModified))
                    {
                        template.Icon_Type = IconType.m_iValue;
                    }
                }
                {
                    string sActivity = Text.m_sValue;
                    if (FieldPublicEqual(template.Activity, sActivity, 
                        ref isModified))
                    {
                        template.Activity = Text.m_sValue;
                    }
                }
                {
                    // Flags is rebuilt from scratch, so any other bits in the stored Flags are
                    // replaced. For example, Alarm 1, Completed 1 and PersonalActivity 0 give 1 |
                    // 4 = 5.
                    int Flags = 0;
                    if (Alarm.m_iValue == 1)
                    {
                        Flags |= 1;
                    }
                    if (Completed.m_iValue == 1)
                    {
                        Flags |= 4;
                    }
                    if (PersonalActivity.m_iValue == 1)
                    {
                        Flags |= 16;
                    }
                    if (FieldPublicEqual(template.Flags, Flags, ref isModified))
                    {
                        template.Flags = Flags;
                    }
                }
            }

            // There is no failing return. Callers learn whether anything changed from isModified.
            return true;
        }

        // ******************************************************************
        /// <summary>
        /// Save member data to database
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal virtual bool WriteField(BridaTix.IHotList task, 
                                          [MarshalAs(UnmanagedType.U1)] bool acceptChanges, 
                                          ref bool isModified, 
                                          ref bool ownerChanged, 
                                          TaskAccess caller)
        {
            // An empty schedule date or subject is refused when the field is mandatory.
            if (DateTime.Value.Length == 0)
            {
                // Both mandatory checks run before any column is touched, so a refused write
                // leaves the row as it was.
                DateTime.checkMandatory();
            }
            if (Text.m_sValue.Length == 0)
            {
                Text.checkMandatory();
            }
            {
                // sSchedDate and sSchedTime are reused below for unrelated values, such as the
                // plan id, opportunity id, priority and text, so each use depends on the
                // assignment just before it.
                string sSchedDate;
                string sSchedTime;
                int iRecordId;

                // isModified collects differences in ordinary columns, and ownerChanged collects
                // the snooze-date difference. Both start false.
                isModified = false;
                ownerChanged = false;

                // The resource manager is created for WriteFieldNote, which reads the note format
                // string through it.
                System.Resources.ResourceManager resMgr = 
                    new System.Resources.ResourceManager(typeof(AppResources).FullName, GetType().Assembly);
                // With a caller, the address book key and the customizing user id are refreshed
                // from that caller's connection before anything is compared. Without a caller they
                // keep their current values.
                if (caller != null)
                {
                    m_AddrBookKey = MxAbObject.GetAddressBookKeyFromConnectionId(caller.m_pMaHost, caller.m_sLoginString);
                    m_CustomizationUserId = caller.GetLoggedInUserId();
                }

                // Timeless.Value gives 1 or 0, and a TimelessOverride call takes precedence over
                // it. For example, Timeless true with an override of false gives 0.
                int timelessFlags = Timeless.Value ? 1 : 0;
                if (m_timelessOverride)
                {
                    timelessFlags = m_timelessOverrideValue ? 1 : 0;
                }
                // The difference is taken before the column is overwritten. It later forces
                // Schedule_Date and Lead_Date to be rewritten even when their values match.
                bool timelessChanged = task.TaskFlags != timelessFlags;
                // The whole TaskFlags column is replaced by 1 or 0, so any other bits stored there
                // are lost on write.
                if (FieldPublicEqual(task.TaskFlags, timelessFlags, ref isModified))
                {
                    task.TaskFlags = timelessFlags;
                }

                // Without acceptChanges, the row is tied to this task's record id. With
                // acceptChanges, the original date and plan columns are written instead and the
                // record id is left alone.
                if (!acceptChanges)
                {
                    iRecordId = RecordId.m_iValue;
                    // A record id of 0 ends the write with false. The TaskFlags column has already
                    // been updated by this point.
                    if (0 == iRecordId)
                    {
                        return false;
                    }
                    if (FieldPublicEqual(task.Record_Id, iRecordId, ref isModified))
                    {
                        task.Record_Id = RecordId.m_iValue;
                    }
                }
                else
                {
                    // With acceptChanges, the schedule date is also kept as Original_Date.
                    sSchedDate = DateTime.Value;
                    if (FieldPublicEqual(task.Original_Date, sSchedDate, ref isModified))
                    {
                        task.Original_Date = sSchedDate;
                    }

                    sSchedTime = PlanId.m_sValue;
                    if (FieldPublicEqual(task.Plan_Id, 
                        sSchedTime, ref isModified))
                    {
                        task.Plan_Id = PlanId.m_sValue;
                    }

                    int iPlanNum = PlanNumber.m_iValue;
                    if (FieldPublicEqual(task.Plan_Number, 
                        iPlanNum, ref isModified))
                    {
                        task.Plan_Number = PlanNumber.m_iValue;
                    }
                }
                // iContNum starts as the current contact number. It can be replaced below by the
                // contact number in ParentKey, and it is used only for Opp_Number when a plan id
                // is set.
                int iContNum = ContactNumber.m_iValue;
                // Exactly one of three sources fills the link columns: ParentContactKey when set,
                // otherwise LeadKey, otherwise neither, in which case the columns are cleared.
                if (0 < ParentContactKey.m_sValue.Length)
                {
                    try
                    {
                        // Parsing is guarded by the catch below. A malformed key, or a non-numeric
                        // second value in int.Parse, clears the client columns instead of failing
                        // the write.
                        MxKey key = new MxKey(ParentContactKey.m_sValue);
                        const string CONTACT = "CONTACT_R";
                        const string HOUSE = "HOUSE_R";
                        const string GROUP = "GROUP_R";
                        const string INDIV = "INDIVIDUAL_R"; 
                        const string PROSPECT = "PROSPECT";

                        // Contact, household, group and individual keys all carry the client id as
                        // Value1 and the contact number as Value2.
                        if (key.IsForObject(CONTACT) || key.IsForObject(HOUSE)
                            || key.IsForObject(GROUP) || key.IsForObject(INDIV))
                        {
                            ClientId.m_sValue = key.Value1;
                            ContactNumber.m_iValue = int.Parse(key.Value2);
                            iContNum = ContactNumber.m_iValue;
                        }
                        else if (key.IsForObject(PROSPECT))
                        {
                            {
                                // A prospect key never gives a client. Only personal activities
                                // get a contact number, and they take it from ParentKey.
                                ClientId.m_sValue = "";
                            }
                            ContactNumber.m_iValue = 0;
                            if (PersonalActivity.m_iValue == 1)
                            {
                                {
                                    string parentKey = ParentKey.m_sValue;
                                    if (0 < parentKey.Length)
                                    {
                                        MxKey pKey = 
                                            new MxKey(ParentKey.m_sValue);
                                        if (pKey.IsForObject(CONTACT) || pKey.IsForObject(HOUSE)
                                            || pKey.IsForObject(GROUP) || pKey.IsForObject(INDIV))
                                        {
                                            {
                                                // Only the local number changes here. ContactNumber
                                                // stays 0, so the row's Contact_Number is written as
                                                // 0.
                                                iContNum = 
                                                    int.Parse(pKey.Value2);
                                            }

                                        }

                                    }
                                    
                                }
                                
                            }
                        }
                        else
                        {
                            // For other key types the client columns are cleared unless RelatedTo
                            // is 5 or 2, in which case the values already loaded are kept.
                            if (5 != RelatedTo.m_iValue && 2 != RelatedTo.m_iValue)
                            {
                                {
                                    ClientId.m_sValue = "";
                                }
                                ContactNumber.m_iValue = 0;
                            }

                        }
                        
                    }
                    catch (System.Exception)
                    {
                        {
                            // Any exception from parsing or from int.Parse leaves the task with no
                            // client rather than with half-set values.
                            ClientId.m_sValue = "";
                        }
                        ContactNumber.m_iValue = 0;
                    }
                    // A task linked through ParentContactKey never also keeps a lead link.
                    LeadId.m_sValue = "";
                    LeadNumber.m_iValue = 0;
                }
                else
                {
                    // Without a contact key, a lead key decides the lead columns, and the client
                    // columns are cleared.
                    if(0 < LeadKey.m_sValue.Length)
                    {
                        try
                        {
                            string leadKey = LeadKey.m_sValue;
                            MxKey lKey = new MxKey(leadKey);
                            const string LEAD = "LEAD_R";

                            // Only a LEAD_R key gives lead values. Any other type, or a parse
                            // failure caught below, clears them.
                            if (lKey.IsForObject(LEAD))
                            {
                                LeadId.m_sValue = lKey.Value1;
                                LeadNumber.m_iValue = int.Parse(lKey.Value2);
                            }
                            else
                            {
                                LeadId.m_sValue = "";
                                LeadNumber.m_iValue = 0;
                            }
                            
                        }
                        catch (System.Exception)
                        {
                            {
                                LeadId.m_sValue = "";
                            }
                            LeadNumber.m_iValue = 0;
                        }
                        ClientId.m_sValue = "";
                        ContactNumber.m_iValue = 0;
                    }
                    else 
                    {
                        {
                            const string CONTACT = "CONTACT_R";
                            const string HOUSE = "HOUSE_R";
                            const string GROUP = "GROUP_R";
                            const string INDIV = "INDIVIDUAL_R"; 
                            // With no contact or lead key, a personal plan activity can still take
                            // a contact number from a contact-type ParentKey. An int.Parse failure
                            // here is not caught.
                            if (PersonalActivity.m_iValue == 1
                                && !string.IsNullOrEmpty(ParentKey.m_sValue)
                                && !string.IsNullOrEmpty(PlanId.m_sValue))
                            {
                                {
                                    MxKey pKey = new MxKey(ParentKey.m_sValue);
                                    if (pKey.IsForObject(CONTACT) || pKey.IsForObject(HOUSE)
                                        || pKey.IsForObject(GROUP) || pKey.IsForObject(INDIV))
                                    {
                                        {
                                            iContNum = int.Parse(pKey.Value2);
                                        }

                                    }

                                }
                                
                            }
                            
                        }
                        // All four link columns are written empty or 0 when neither key is set.
                        ClientId.m_sValue = "";
                        ContactNumber.m_iValue = 0;
                        LeadId.m_sValue = "";
                        LeadNumber.m_iValue = 0;
                    }
                }

                {
                    // The owner key is converted to a user id for the comparison and again for the
                    // assignment. The owner is compared even when empty, unlike in the template
                    // write.
                    string sUserId = Owner.m_sValue;
                    if (FieldPublicEqual(task.Owner_Id, 
                        User.GetUserIdFromKey(sUserId), ref isModified))
                    {
                        task.Owner_Id = User.GetUserIdFromKey(Owner.m_sValue);
                    }
                }
                {
                    if (FieldPublicEqual(task.Client_Id, ClientId.m_sValue, 
                                    ref isModified))
                    {
                        task.Client_Id = ClientId.m_sValue;
                    }
                }
                {
                    if (FieldPublicEqual(task.Contact_Number, 
                        ContactNumber.m_iValue, ref isModified))
                    {
                        task.Contact_Number = ContactNumber.m_iValue;
                    }
                }
                {
                    if (FieldPublicEqual(task.Lead_Id, LeadId.m_sValue, 
                                    ref isModified))
                    {
                        task.Lead_Id = LeadId.m_sValue;
                    }
                }
                {
                    if (FieldPublicEqual(task.Lead_Number, LeadNumber.m_iValue, 
                                     ref isModified))
                    {
                        task.Lead_Number = LeadNumber.m_iValue;
                    }
                }
                {
                    // sSchedDate is set to the schedule date here. The Lead_Date block below
                    // depends on it before it is reused for the priority.
                    sSchedDate = DateTime.Value;
                    if (FieldPublicEqual(task.Schedule_Date, sSchedDate, 
                        ref isModified) || timelessChanged)
                    {
                        // Only a non-sync write records the change, with the new date passed
                        // before the stored one.
                        if (!acceptChanges) // don't do this if we are "synching" things...
                        {
                            WriteFieldNote(resMgr, 
                                           DateTime, 
                                           System.Convert.ToString(sSchedDate), 
                                           System.Convert.ToString(task.Schedule_Date), 
                                           caller);
                        }

                        // The column is also rewritten when only the timeless flag changed, so
                        // Schedule_Date is sent again even if its value is the same.
                        task.Schedule_Date = sSchedDate;
                    }
                }
                {
                    string snoozeEndDate;
                    // An empty snooze end date is stored as MxDateTime.NO_DATE_CHR2, so an empty
                    // task value is compared against that stored form and not against "".
                    if (string.IsNullOrEmpty(SnoozeEndDateTime.Value))
                    {
                        snoozeEndDate = 
                            MxDateTime.NO_DATE_CHR2;
                    }
                    else
                    {
                        snoozeEndDate = SnoozeEndDateTime.Value;
                    }
                    // This difference goes into ownerChanged, not isModified. The three-argument
                    // WriteField folds it back into isModified.
                    if (FieldPublicEqual(task.Snooze_End_Date, snoozeEndDate,
                                     ref ownerChanged))
                    {
                        if (string.IsNullOrEmpty(SnoozeEndDateTime.Value))
                        {
                            task.Snooze_End_Date = 
                                MxDateTime.NO_DATE_CHR2;
                        }
                        else
                        {
                            task.Snooze_End_Date = SnoozeEndDateTime.Value;
                        }
                    }
                }
                {
                    // Lead_Date is the schedule date moved by the negated LeadMinutes. For
                    // example, LeadMinutes 30 passes -30 to AddMinutes with the date taken above.
                    int Int3 = LeadMinutes.m_iValue;
                    if (FieldPublicEqual(task.Lead_Date, 
                        MxDateTime.AddMinutes(sSchedDate, 0 - Int3), 
                        ref isModified) || timelessChanged)
                    {
                        int Int4 = LeadMinutes.m_iValue;
                        task.Lead_Date = MxDateTime.AddMinutes(sSchedDate, 0 - Int4);
                    }
                }
                {
                    int entryType = EntryType.m_iValue;
                    if (FieldPublicEqual(task.Entry_Type, entryType, 
                                     ref isModified))
                    {
                        task.Entry_Type = EntryType.m_iValue;
                    }
                }
                {
                    // From here on sSchedDate holds the priority, so any code that needs the
                    // schedule date must stay above this line.
                    sSchedDate = Priority.m_sValue;
                    if (FieldPublicEqual(task.Priority, sSchedDate, ref isModified))
                    {
                        task.Priority = Priority.m_sValue;
                    }
                }
                {
                    int completed = Completed.m_iValue;
                    if (FieldPublicEqual(task.Completed, completed, 
                                     ref isModified))
                    {
                        task.Completed = Completed.m_iValue;
                    }
                }
                // A completed task is always stored with Alarm 0. For example, Completed 1 with
                // Alarm 1 writes 0, while Completed 0 with Alarm 1 writes 1.
                if (Completed.m_iValue == 1)
                {
                    if (FieldPublicEqual(task.Alarm, 0, ref isModified))
                    {
                        task.Alarm = 0;
                    }
                }
                else
                {
                    int alarm = Alarm.m_iValue;
                    if (FieldPublicEqual(task.Alarm, alarm, ref isModified))
                    {
                        task.Alarm = Alarm.m_iValue;
                    }
                }
                {
                    sSchedTime = OpportunityId.m_sValue;
                    if (FieldPublicEqual(task.Opp_Id, sSchedTime, ref isModified))
                    {
                        task.Opp_Id = OpportunityId.m_sValue;
                    }
                }
                // Opp_Number is written only for plan activities, using the iContNum worked out
                // above. Otherwise the column is left as stored.
                if (!string.IsNullOrEmpty(PlanId.m_sValue))
                {
                    if (FieldPublicEqual(task.Opp_Number, 
                                     iContNum, ref isModified))
                    {
                        task.Opp_Number = iContNum;
                    }
                }
                {
                    int stepId = StepId.m_iValue;

                    if (FieldPublicEqual(task.Step_Id, stepId,ref isModified))
                    {
                        task.Step_Id = StepId.m_iValue;
                    }
                }
                {
                    int activityId = ActivityId.m_iValue;

                    if (FieldPublicEqual(task.Activity_Id, activityId, ref isModified))
                    {
                        task.Activity_Id = ActivityId.m_iValue;
                    }
                }
                {
                    int iIconType = IconType.m_iValue;

                    if (FieldPublicEqual(task.Icon_Type, iIconType, ref isModified))
                    {
                        task.Icon_Type = IconType.m_iValue;
                    }
                }
                {
                    // A changed subject is noted the same way as a changed date: only when
                    // acceptChanges is false, and before the column is overwritten.
                    sSchedTime = Text.m_sValue;    
                    if (FieldPublicEqual(task.Text, sSchedTime, ref isModified))
                    {
                        if (!acceptChanges) // don't do this if we are "synching" things...
                        {
                            WriteFieldNote(resMgr, 
                                   Text, 
                                   System.Convert.ToString(sSchedTime), 
                                   System.Convert.ToString(task.Text), caller);
                        }
                        task.Text = Text.m_sValue;
                    }
                }
                {
                    // Related_To is written last. Changing it does not rebuild the task's own
                    // keys, which happens only on the next load.
                    int iRelationType = RelatedTo.m_iValue;
                    if (FieldPublicEqual(task.Related_To, iRelationType, 
                                     ref isModified))
                    {
                        task.Related_To = RelatedTo.m_iValue;
                    }
                }
            }
            // Every path that gets this far returns true. Only a zero record id in a non-sync
            // write returns false.
            return true;
        }             

        // ******************************************************************
        /// <summary>
        /// Save member data to database
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal virtual bool WriteField(BridaTix.IHotList task, 
            [MarshalAs(UnmanagedType.U1)] bool acceptChanges, 
            ref bool isModified)
        {
            // With no caller, the address book key and user id are not refreshed, and change notes
            // use each field's own label.
            bool ownerChanged = false;
            bool result = WriteField(task, acceptChanges, ref isModified, ref ownerChanged, null);
            // A snooze-date change counts as a modification for callers of this overload, even
            // though the five-argument overload reports it apart.
            if (ownerChanged)
            {
                isModified = true;
            }
            return result;
        }


        // ******************************************************************
        /// <summary>
        /// Convert input key to the task key string 
        /// </summary>
        public static string ToTaskKey(int id)
        {
            // Wraps Task_MakeKey so that callers outside the assembly can build the key that
            // GetRecordIdFromKey parses.
            return Task.Task_MakeKey(id);
        }

        // ******************************************************************
        /// <summary>
        /// Extract the record id from a task key string 
        /// </summary>
        public static int GetRecordIdFromKey(string key)
        {
            MxKey taskKey = new MxKey(key);

            // A key for any other object type gives 0, the same value a task with no record id
            // uses.
            if ( ! taskKey.IsForObject(TASK_TYPE))
               return 0;

            // The key's single value is converted to the record id with Convert.ToInt32.
            return (Convert.ToInt32(taskKey.Value));
        }

        // ******************************************************************
        /// <summary>
        /// Init data members for constructors
        /// </summary>
        internal void Task_Construct(string sParentKey, string sSecondaryKey)
        {
            // Reset runs first, so every field exists and is cleared before the parent key sets
            // any of them.
            Reset();
            {

                {
                    // Reset parent strings
                    MxKey parentKey = new MxKey(sParentKey); 

                    // A lead parent goes into LeadKey and leaves ParentKey empty. Every other
                    // parent goes into ParentKey, and its relation type comes from
                    // RelationTypeFromKey.
                    if (parentKey.IsForObject(LEAD_R))
                    {
                        ParentKey.m_sValue = "";
                        ParentContactKey.m_sValue = "";
                        LeadKey.m_sValue = sParentKey;
                        RelatedTo.m_iValue = 0;
                    }
                    else
                    {
                        ParentKey.m_sValue = sParentKey;
                        // An empty secondary key makes the parent itself the contact key. For
                        // example, Task(contactKey, "") sets both ParentKey and ParentContactKey
                        // to contactKey.
                        ParentContactKey.m_sValue = (0 == sSecondaryKey.Length) ? sParentKey : sSecondaryKey;
                        LeadKey.m_sValue = "";
                        RelatedTo.m_iValue = MxAbObject.RelationTypeFromKey(sParentKey, false);
                    }

                    // Lead parents fix LeadId and LeadNumber from the key's two values, lock them,
                    // and stop there.
                    if (parentKey.IsForObject(LEAD_R))
                    {
                        {
                            {
                                MxKey leadKey = parentKey;

                                LeadId.m_sValue = leadKey.Value1;
                                LeadId.m_bModifiable = false;
                                LeadNumber.m_iValue = Convert.ToInt32(leadKey.Value2);
                                LeadNumber.m_bModifiable = false;
                            }
                            
                            return;
                        }
                    }

                    {
                        const string INDIV = "INDIVIDUAL_R";
                        const string HOUSE = "HOUSE_R";

                        // Contact-type parents fix the client id and contact number from the key
                        // and lock both fields so they cannot be changed.
                        if ((parentKey.IsForObject(CONTACT_R)) 
                            || parentKey.IsForObject(GROUP_R)
                            || (parentKey.IsForObject(INDIV)) 
                            || (parentKey.IsForObject(HOUSE)))
                        {
                            {
                                {
                                    string clientId = parentKey.Value1;
                                    ClientId.m_sValue = clientId;
                                    ClientId.m_bModifiable = false;
                                }

                                int contactNumber = Convert.ToInt32(parentKey.Value2);
                                ContactNumber.m_iValue = contactNumber;

                                ContactNumber.m_bModifiable = false;
                            }                          
                            return;
                        }
                        else
                        {
                        
                            const string OPPORTUNITY = "OPPORTUNITY";
                            const string OPPORTUNITY_ROLE = "OPPORTUNITY_ROLE";

                            // OPPORTUNITY and OPPORTUNITY_ROLE parents store the opportunity id
                            // with number 0, and lock the client fields even when no contact is
                            // given.
                            if ((parentKey.IsForObject(OPPORTUNITY)) || (parentKey.IsForObject(OPPORTUNITY_ROLE))) 
                            {
                                {
                                    {
                                        string oppId = parentKey.Value1;

                                        OpportunityId.m_sValue = oppId;
                                        OpportunityNumber.m_iValue = 0;
                                        OpportunityId.m_bModifiable = false;              
                                        ClientId.m_bModifiable = false;
                                        ContactNumber.m_bModifiable = false;
                                    }
                                    
                                    
                                    
                                    // A contact-type secondary key fills the client fields. A
                                    // secondary key of any other type is ignored with no error.
                                    if (0 < sSecondaryKey.Length)
                                    {
                                        MxKey contactKey = new MxKey(sSecondaryKey);

                                        if ((contactKey.IsForObject(CONTACT_R)) 
                                            || contactKey.IsForObject(GROUP_R)
                                            || (contactKey.IsForObject(INDIV)) 
                                            || (contactKey.IsForObject(HOUSE)))
                                        {
                                            {
                                                {
                                                    string clientId = contactKey.Value1;
                                                    ClientId.m_sValue = clientId;
                                                    ClientId.m_bModifiable = false;
                                                }

                                                int contactNumber = 
                                                    Convert.ToInt32(contactKey.Value2);
                                                ContactNumber.m_iValue = contactNumber;

                                                ContactNumber.m_bModifiable = false;  
                                            }               
                                               
                                        }
                                    }
                                    
                                }  
                                return;
                            }
                            else if (parentKey.IsForObject(OPPORTUNITY_R))
                            {
                                {
                                    {
                                        string oppId = parentKey.Value1;

                                        OpportunityId.m_sValue = oppId;
                                        OpportunityNumber.m_iValue = 0;
                                        OpportunityId.m_bModifiable = false;              
                                        ClientId.m_bModifiable = false;
                                        ContactNumber.m_bModifiable = false;
                                        // OPPORTUNITY_R parents follow the opportunity path, but
                                        // also clear ActivityId.
                                        ActivityId.m_iValue = 0;
                                    }

                                    if (0 < sSecondaryKey.Length)
                                    {
                                        MxKey contactKey = new MxKey(sSecondaryKey);

                                        if ((contactKey.IsForObject(CONTACT_R)) 
                                            || contactKey.IsForObject(GROUP_R)
                                            || (contactKey.IsForObject(INDIV)) 
                                            || (contactKey.IsForObject(HOUSE)))
                                        {
                                            {
                                                {
                                                    string clientId = contactKey.Value1;
                                                    ClientId.m_sValue = clientId;
                                                    ClientId.m_bModifiable = false;
                                                }

                                                int contactNumber = 
                                                    Convert.ToInt32(contactKey.Value2);
                                                ContactNumber.m_iValue = contactNumber;

                                                ContactNumber.m_bModifiable = false;  
                                            }               
                                               
                                        }
                                    }
                                    
                                }  
                                return;
                            }
                            else
                            {
                                // A PROSPECT_R parent makes a plan activity: ParentKey is cleared,
                                // PlanId comes from the key, and PlanNumber is a fresh number from
                                // ActionPlanAccess.GetUniqueIntegerNumber.
                                if (parentKey.IsForObject(PROSPECT_R))                                
                                {
                                    {
                                        {
                                            ParentKey.m_sValue = "";
                                            IsActivityPlanTemplateActivity = true;
                                            {
                                                string planId = parentKey.Value1;
                                                PlanId.m_sValue = planId;

                                            }
                                        }

                                        int iNext = ActionPlanAccess.GetUniqueIntegerNumber();
                                        PlanNumber.m_iValue = iNext;
                                       
                                        // Rebuilds m_key as the plan key, and sets IsTemplated
                                        // false unless the new PlanNumber is 0.
                                        Task_NotificationFieldsReset();
                                    }
                                    
                                    return;
                                }
                                else
                                {
                                    // Any other parent type throws. A constructor that reaches
                                    // this disposes the base object before passing the exception
                                    // on.
                                    throw new MxKeyTypeException(sParentKey);
                                }
                            }                            
                        }
                    }   
                }
            }
                              
        }

        // ******************************************************************
        /// <summary>
        /// Rebuilds the parent, parent contact and lead keys from the stored ids
        /// </summary>
        internal void Task_NonMxObjectReset()
        {
            // Builds key strings as ObjectName plus two values joined by KEY_SEPARATOR. Relation
            // types 4 and any unlisted value leave all three keys as they were.
            switch (RelatedTo.m_iValue)
            {
                case 0:
                case 1:
                    // For relation 0 or 1 the contact link wins, then the lead link, then the
                    // opportunity link. For example, a task with both ClientId and LeadId set gets
                    // only the contact key.
                    if (0 < ClientId.ToString().Length)
                    {
                        MxKey contactKey = new MxKey();
                        contactKey.ObjectName = CONTACT_R;
                        contactKey.Value = ClientId.ToString() + KEY_SEPARATOR + ContactNumber.ToString();
                        ParentKey.m_sValue = contactKey.ToString();
                        ParentContactKey.m_sValue = ParentKey.ToString();
                        LeadKey.m_sValue = "";
                    }
                    else if (0 < LeadId.ToString().Length)
                    {
                        MxKey leadKey = new MxKey();
                        leadKey.ObjectName = LEAD_R;
                        leadKey.Value = LeadId.ToString() + KEY_SEPARATOR + LeadNumber.ToString();
                        LeadKey.m_sValue = leadKey.ToString();
                        ParentKey.m_sValue = "";
                        ParentContactKey.m_sValue = "";
                    }
                    else if (!string.IsNullOrEmpty(OpportunityId.ToString()))
                    {
                        // The opportunity branch leaves LeadKey untouched.
                        MxKey oppKey = new MxKey();
                        oppKey.ObjectName = OPPORTUNITY;
                        oppKey.Value = OpportunityId.ToString() + KEY_SEPARATOR + OpportunityNumber.ToString();
                        ParentKey.m_sValue = oppKey.ToString();
                        ParentContactKey.m_sValue = "";
                    }
                    else
                    {
                        ParentKey.m_sValue = "";
                        ParentContactKey.m_sValue = "";
                        LeadKey.m_sValue = "";
                    }
                    break;

                case 2:
                    {
                        // Relation 2 always gets an OPPORTUNITY parent key with
                        // DEFAULT_OPP_NUMBER, even when OpportunityId is empty.
                        MxKey oppKey = new MxKey();
                        oppKey.ObjectName = OPPORTUNITY;
                        oppKey.Value = OpportunityId.ToString() + KEY_SEPARATOR + DEFAULT_OPP_NUMBER;
                        ParentKey.m_sValue = oppKey.ToString();
                        if (0 < ClientId.ToString().Length)
                        {
                            MxKey contactKey = new MxKey();
                            contactKey.ObjectName = CONTACT_R;
                            // A contact number above 0 gives an INDIVIDUAL_R contact key, and 0
                            // gives CONTACT_R. Relations 3 and 5 always use CONTACT_R.
                            if (ContactNumber.m_iValue > 0)
                            {
                                contactKey.ObjectName = INDIVIDUAL_R;
                            }
                            contactKey.Value = ClientId.ToString() + KEY_SEPARATOR + ContactNumber.ToString();
                            ParentContactKey.m_sValue = contactKey.ToString();
                        }
                        else
                        {
                            ParentContactKey.m_sValue = "";
                        }
                    }
                    break;

                case 3:
                    {
                        // Relation 3 uses an OPPORTUNITY_ROLE parent key, built from the
                        // opportunity id and default number in the same way.
                        MxKey roleKey = new MxKey();
                        roleKey.ObjectName = OPPORTUNITY_ROLE;
                        roleKey.Value = OpportunityId.ToString() + KEY_SEPARATOR + DEFAULT_OPP_NUMBER;
                        ParentKey.m_sValue = roleKey.ToString();
                        if (0 < ClientId.ToString().Length)
                        {
                            MxKey contactKey = new MxKey();
                            contactKey.ObjectName = CONTACT_R;
                            contactKey.Value = ClientId.ToString() + KEY_SEPARATOR + ContactNumber.ToString();
                            ParentContactKey.m_sValue = contactKey.ToString();
                        }
                        else
                        {
                            ParentContactKey.m_sValue = "";
                        }
                    }
                    break;

                // Relation 4 builds no keys, so the values from Task_Construct or an earlier load
                // stay.
                case 4:
                    break;

                case 5:
                    {
                        // Relation 5 uses an OPPORTUNITY_R parent key, the relation tied to the
                        // case follow-up rule in the hotlist loaders.
                        MxKey caseKey = new MxKey();
                        caseKey.ObjectName = OPPORTUNITY_R;
                        caseKey.Value = OpportunityId.ToString() + KEY_SEPARATOR + DEFAULT_OPP_NUMBER;
                        ParentKey.m_sValue = caseKey.ToString();
                        if (0 < ClientId.ToString().Length)
                        {
                            MxKey contactKey = new MxKey();
                            contactKey.ObjectName = CONTACT_R;
                            contactKey.Value = ClientId.ToString() + KEY_SEPARATOR + ContactNumber.ToString();
                            ParentContactKey.m_sValue = contactKey.ToString();
                        }
                        else
                        {
                            ParentContactKey.m_sValue = "";
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        // ******************************************************************
        /// <summary>
        /// Resets the Notification fields
        /// </summary>
        internal void Task_NotificationFieldsReset()
        {
            // Ordinary tasks are keyed by record id. Plan activities are keyed by PlanId and
            // PlanNumber, and their templated state is worked out from PlanNumber.
            if (false == IsActivityPlanTemplateActivity)
            {
                m_key.ObjectName = TASK_TYPE;
                m_key.Value = RecordId.ToString();
            }
            else
            {
                m_key.ObjectName = ACTION_PLAN_OBJECT;
                m_key.Value = this.PlanId.ToString() + KEY_SEPARATOR + PlanNumber.ToString();
                // A plan number of 0 marks a templated activity. For example, PlanNumber 0 gives
                // IsTemplated true, and PlanNumber 12 gives false.
                int isTemplated = (this.PlanNumber.m_iValue == 0) ? 1 : 0;
                this.IsTemplated = 0 != isTemplated;
            }
        }

        /////////////////////////////////
        // Static functions
        /////////////////////////////////

        // ******************************************************************
        /// <summary>
        /// Construces the task key from the task id
        /// </summary>
        internal static string Task_MakeKey(int id)
        {
            // The key value is only the decimal id. GetRecordIdFromKey reverses this with
            // Convert.ToInt32.
            MxKey retVal = new MxKey();

            retVal.ObjectName = TASK_TYPE;
            retVal.Value = System.Convert.ToString(id);

            return retVal.ToString();
        }

        internal static string MakeActionPlanKey(string planId, string planNumber)
        {
            MxKey retVal = new MxKey();

            // Builds the plan key under ACTIVITY_PLAN, while Task_NotificationFieldsReset builds
            // m_key for plan activities under ACTION_PLAN_OBJECT.
            retVal.ObjectName = ACTIVITY_PLAN;
            retVal.Value = planId + KEY_SEPARATOR + planNumber;

            return retVal.ToString();
        }

        // ******************************************************************
        /// <summary>
        /// Update the hotlist row id and opp id using the m_key private data member
        /// </summary>
        internal void UpdateHotlist(ref BridaTix.IHotList task)
        {
            // Passes this task's m_key as a string, so the row gets the record id for ordinary
            // tasks or the plan columns for plan activities.
            UpdateHotlist(ref task, m_key.ToString());
        }
        // ******************************************************************
        /// <summary>
        /// Update the hotlist row id and opp id
        /// </summary>
        internal static void UpdateHotlist(ref BridaTix.IHotlistTbl hotlist, 
                                           string key)
        {
            // DONT_HAVE_KEY only clears the client column and returns, without parsing.
            if (key == DONT_HAVE_KEY)
            {
                {
                    hotlist.Client_Id = "";
                }
                return;
            }
            
            MxKey temp = new MxKey(key);

            // Task and action-plan keys set identifying columns directly, with no sub-filter
            // bracket.
            if (temp.IsForObject(TASK_TYPE))
            {
                {
                    hotlist.Record_Id = System.Convert.ToInt32(temp.Value);
                }
                return;
            }
            if (temp.IsForObject(ACTION_PLAN_OBJECT))
            {
                {
                    hotlist.Plan_Id = temp.Value1;
                    hotlist.Plan_Number = System.Convert.ToInt32(temp.Value2);
                }
                return;
            }
            else if (temp.IsForObject(INDIVIDUAL_R) || 
                     temp.IsForObject(GROUP_R) ||
                     temp.IsForObject(CONTACT_R) ||
                     temp.IsForObject(HOUSE_R))
            {
                        // Contact-type and opportunity-type keys fill the matching column pair
                        // between SubFilterStart and SubFilterEnd. Every start here is paired with
                        // an end.
                        hotlist.SubFilterStart(true, false);
                        hotlist.Client_Id = temp.Value1;
                        hotlist.Contact_Number = System.Convert.ToInt32(temp.Value2);
                        hotlist.SubFilterEnd();
            }
            else if (temp.IsForObject(OPPORTUNITY) 
                     || temp.IsForObject(OPPORTUNITY_R) 
                     || temp.IsForObject(OPPORTUNITY_ROLE))
	        {
                        hotlist.SubFilterStart(true, false);
                        hotlist.Opp_Id = temp.Value1;
                        hotlist.Opp_Number = System.Convert.ToInt32(temp.Value2);
                        hotlist.SubFilterEnd();
    	    }
            else if (temp.IsForObject(LEAD_R))
	        {
                        hotlist.SubFilterStart(true, false);
                        hotlist.Lead_Id = temp.Value1;
                        hotlist.Lead_Number = System.Convert.ToInt32(temp.Value2);
                        hotlist.SubFilterEnd();
    	    }   
   	        else
		    {
                // Any key type not listed above throws, after nothing has been written to the row.
                throw new MxKeyTypeException(key);
		    }
    }

    // ******************************************************************
    /// <summary>
    /// Update the hotlist row id and opp id
    /// </summary>
    internal static void UpdateHotlist(ref BridaTix.IHotList hotlist, 
                                       string key)
    {
        // This overload matches the IHotlistTbl one, except for contact-type keys.
        if (key == DONT_HAVE_KEY)
        {
            {
                hotlist.Client_Id = "";
            }
            return;
        }
        
        MxKey temp = new MxKey(key);

        if (temp.IsForObject(TASK_TYPE))
        {
            {
                hotlist.Record_Id = System.Convert.ToInt32(temp.Value);
            }
            return;
        }
        if (temp.IsForObject(ACTION_PLAN_OBJECT))
        {
            {
                hotlist.Plan_Id = temp.Value1;
                hotlist.Plan_Number = System.Convert.ToInt32(temp.Value2);
            }
            return;
        }
        else if (temp.IsForObject(INDIVIDUAL_R) || 
            temp.IsForObject(GROUP_R) ||
            temp.IsForObject(CONTACT_R) ||
            temp.IsForObject(HOUSE_R))
        {
            // For contact-type keys, the key's two values are set both as the client pair and as
            // the opportunity pair. Each pair has its own inner sub-filter, and both sit inside an
            // outer SubFilterStart(false, false).
            hotlist.SubFilterStart(false, false);
            hotlist.SubFilterStart(true, false);
            hotlist.Client_Id = temp.Value1;
            hotlist.Contact_Number = System.Convert.ToInt32(temp.Value2);
            hotlist.SubFilterEnd();
            hotlist.SubFilterStart(true, false);
            hotlist.Opp_Id = temp.Value1;
            hotlist.Opp_Number = System.Convert.ToInt32(temp.Value2);
            hotlist.SubFilterEnd();
            hotlist.SubFilterEnd();
        }
        else if (temp.IsForObject(OPPORTUNITY) 
            || temp.IsForObject(OPPORTUNITY_R) 
            || temp.IsForObject(OPPORTUNITY_ROLE))
        {
            // Opportunity and lead keys use a single bracket, the same as in the IHotlistTbl
            // overload.
            hotlist.SubFilterStart(true, false);
            hotlist.Opp_Id = temp.Value1;
            hotlist.Opp_Number = System.Convert.ToInt32(temp.Value2);
            hotlist.SubFilterEnd();
        }
        else if (temp.IsForObject(LEAD_R))
        {
            hotlist.SubFilterStart(true, false);
            hotlist.Lead_Id = temp.Value1;
            hotlist.Lead_Number = System.Convert.ToInt32(temp.Value2);
            hotlist.SubFilterEnd();
        }   
        else
        {
            // Unknown key types throw here as well, and the row is left unchanged.
            throw new MxKeyTypeException(key);
        }
    }

        // ****************************************************************************
        /// <summary>
        /// write field difference to the note.
        /// </summary>
        /// <param name="resMgr"></param>
        /// <param name="field"></param>
        /// <param name="prevValue"></param>
        /// <param name="currValue"></param>
        /// <summary>
        /// The same note line for an MxField, named by its label as the caller labels it (by
        /// the field's own label without a caller).
        /// </summary>
        private void WriteFieldNote(System.Resources.ResourceManager resMgr,
            MxField field, string prevValue, string currValue, TaskAccess caller)
        {
            // A caller supplies its own label for the field. Without a caller, or when the label
            // is empty, the field's own label and then its field name are used.
            string name = (null != caller) ? caller.GetFieldLabel(this, field.FieldName) : field.FieldLabel;
            WriteFieldNote(resMgr, string.IsNullOrEmpty(name) ? field.FieldName : name, prevValue, currValue);
        }

        private void WriteFieldNote(System.Resources.ResourceManager resMgr, 
            string field, string prevValue, string currValue)
        {
            {
                // An owner field name, compared in upper case with DISPLAY_FIELD_OWNER, is
                // replaced by the localized user label before the line is formatted.
                int compVal = field.ToUpper().CompareTo(DISPLAY_FIELD_OWNER);
                if (0 == compVal)
                {
                    string localFieldName = AppResources.aaUser;

                    field = localFieldName;
                }
            }
            {
                // Empty values are shown as NO_DATE_CHR2, so a line never has an empty before or
                // after value.
                if (prevValue.Length == 0)
                {
                    prevValue = NO_DATE_CHR2.ToString();
                }
                if (currValue.Length ==0)
                {
                    currValue = NO_DATE_CHR2.ToString();
                }
            }

            // The resource format has its CRLF replaced by NL and is filled with the field name,
            // the first value and the second value in that order. Each line ends with NL.
            m_sChangedFieldsNote += String.Format(GetStringValue(resMgr, "apVariousNoteFormat").Replace(CRLF, NL),  field , prevValue, currValue) + NL;
        }

        // ******************************************************************
        /// <summary>
        /// Init the member data
        /// </summary>
        /// <param name="cTask"></param>
        private void Task_Init(Task cTask)
        {
            {
                {
                    {

                        // Only values are copied into this task's own field objects. Record id,
                        // client, opportunity, lead, plan, link keys, creation date and timeless
                        // flags stay as Task_Construct set them.
                        Owner.m_sValue = cTask.Owner.m_sValue;
                        {
                            // DateTime is copied from the source's Value through ValueNoCheck, the
                            // same setter the loaders use.
                            DateTime.ValueNoCheck = cTask.DateTime.Value;
                            ScheduledTime.m_sValue = cTask.ScheduledTime.m_sValue;
                            DateOffset.m_iValue = cTask.DateOffset.m_iValue;
                            DateOffsetUnit.m_iValue = cTask.DateOffsetUnit.m_iValue;
                            LeadDateTime.ValueNoCheck = cTask.LeadDateTime.Value;
                            SnoozeEndDateTime.ValueNoCheck = cTask.SnoozeEndDateTime.Value;
                            LeadMinutes.m_iValue = cTask.LeadMinutes.m_iValue;
                            Priority.m_sValue = cTask.Priority.m_sValue;
                            Completed.m_iValue = cTask.Completed.m_iValue;
                            Alarm.m_iValue =cTask.Alarm.m_iValue;
                            IconType.m_iValue = cTask.IconType.m_iValue;
                            Text.m_sValue = cTask.Text.m_sValue;
                            Creator.m_sValue = cTask.Creator.m_sValue;
                            PersonalActivity.m_iValue = cTask.PersonalActivity.m_iValue;
                            EntryType.m_iValue = cTask.EntryType.m_iValue;
                        }
                        // The flags are copied as well, so a copy of a templated or follow-up task
                        // keeps those markers while its record id is fresh.
                        IsModifiable = cTask.IsModifiable;
                    }
                    // Init flags
                    {
                        IsTemplated = cTask.IsTemplated;
                    }
                }
                IsCaseFollowUp = cTask.IsCaseFollowUp;
            }
        }
        
        public void TimelessOverride([MarshalAs(UnmanagedType.U1)] bool timelessValue)
        {
            // The override stays in force for every later hotlist write until Reset runs.
            m_timelessOverride = true;
            m_timelessOverrideValue = timelessValue;
        }

        public override void ResetKey(string sKey)
        {
            // Any key type other than a task key or an action-plan key throws, and the task is
            // left unchanged.
            MxKey key = new MxKey(sKey);

            // A task key sets the record id from the key value, an action-plan key sets the plan
            // id and number, and both then rebuild m_key.
            if (key.IsForObject(TASK_TYPE))
            {
                RecordId.m_iValue = Convert.ToInt32(key.Value);
                // Rebuilding after the record id changes keeps m_key in step for ordinary tasks. A
                // plan activity's m_key still uses its plan values.
                Task_NotificationFieldsReset();
            }
            else if (key.IsForObject(ACTION_PLAN_OBJECT))
            {
                PlanId.m_sValue = key.Value1;
                PlanNumber.m_iValue = Convert.ToInt32(key.Value2);
                Task_NotificationFieldsReset();
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }
        }

        /// <summary>
        /// Tells whether or not the Task is really an ActionPlanTask?
        /// </summary>
        public bool IsScheduledActionPlanTask
        {
            [return:MarshalAs(UnmanagedType.U1)] 
            get
            {
                // True when the string forms of both PlanId and PlanNumber are non-empty.
                if (System.String.IsNullOrEmpty(this.PlanId.ToString()) == false && System.String.IsNullOrEmpty(this.PlanNumber.ToString()) == false)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Returns the actionplan key in the form PLANID^NUMBER
        /// </summary>
        public string GetActionPlanKey()
        {
            // Uses the same MakeActionPlanKey format, with PlanNumber converted to its string
            // form.
            return Task.MakeActionPlanKey(this.PlanId.ToString(), this.PlanNumber.ToString());
        }
        
        /// <summary>
        ///  Public acccessor fcn for PlanNumber.
        /// </summary>
        public MxInteger PlanNum
        {
            // Returns the field object itself, so callers that change its value also change this
            // task's PlanNumber.
            get
            {
                return this.PlanNumber;
            }
        }
        
    #region Dispose members

	/// <summary>
	/// The attribute lets this method be entered by process-corrupted-state exceptions.
	/// </summary>
	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// Finalizer-path calls skip Task_Dispose and only let the base release its part.
		if (!disposing)
		{
			base.Dispose(false);
			return;
		}
		// The finally block makes the base dispose run even when Task_Dispose throws.
		try
		{
			Task_Dispose();
		}
		finally
		{
			base.Dispose(true);
		}
	}

	#endregion Dispose members
    }
}
