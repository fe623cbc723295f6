namespace Valraria.Data {
    using BridaTix;
    using System;
    using System.Collections;
    using System.Resources;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Serializable appointment built on MxAbObject, whose m_key, FieldList and populateFieldLabels
    /// the code below relies on. Most Mx fields also carry a physical column name; the ones without
    /// one are filled from other columns on load.
    /// </summary>
    [Serializable]
    public class Appointment : MxAbObject
    {
        /// <summary>
        /// Chooses the key form: when true, ComposeKeyString and AdjustedKeyForActionPlan build an
        /// ACTIVITYKEY from PlanId, PlanNumber and OwnerId instead of an APPOINTMENT key.
        /// Initialize sets it for ActivityKey parents, FindIActionTemplateRecord sets it and
        /// FindIAppointmentsRecord clears it; Reset and CopyAppointmentValue leave it as it was.
        /// </summary>
        internal bool IsActionPlanTemplateActivity;
        /// <summary>
        /// First part of the APPOINTMENT key. ResetKey fills it from Value1 of either key kind, and
        /// the Update methods write it to Appointment_Id only when bForceUpdate is set.
        /// </summary>
        internal MxString AppointmentId;
        /// <summary>
        /// Second part of the APPOINTMENT key, read back with int.Parse by ResetKey and
        /// ApplyKeyToRecord, so it must stay numeric text in any key built from it.
        /// </summary>
        internal MxInteger AppointmentNumber;
        /// <summary>
        /// Third part of both key forms. UpdateAppointmentsTblRecord compares it, upper-cased, with
        /// the row's Owner_Id to tell this owner's row from another owner's row, and both Find
        /// methods mark it unmodifiable after a load.
        /// </summary>
        public MxString OwnerId;
        /// <summary>
        /// Zero means nothing has been loaded yet: both Find methods refill the fields only while
        /// it is 0 unless bForceLoad is set, and the IAppointments overload of
        /// UpdateActionTemplateRecord writes nothing without bForceUpdate while it is 0.
        /// </summary>
        public MxInteger RecordId;
        /// <summary>
        /// Start of the activity and a mandatory field. Writes to appointment rows derive End_Date,
        /// Lead_Date and Email_Date from it by adding DurationMinutes or subtracting LeadMinutes
        /// and LeadEmailMinutes.
        /// </summary>
        public MxDateTime DateTime;
        public MxDateTime EndDateTime;
        public MxDateTime SnoozeEndDateTime;
        /// <summary>
        /// Length in minutes. It has no physical column: it is rebuilt on load as the difference
        /// between start and end, and turned back into End_Date on write.
        /// </summary>
        public MxInteger DurationMinutes;
        public MxDateTime LeadDateTime;
        /// <summary>
        /// Alert lead in minutes, 30 after Reset. With a start of 10:00 a write asks
        /// MxDateTime.AddMinutes for 30 minutes earlier, which gives an alert time of 09:30.
        /// </summary>
        public MxInteger LeadMinutes;
        public MxDateTime LeadEmailDateTime;
        /// <summary>
        /// E-mail lead in minutes, 360 after Reset, so by default the e-mail time is placed six
        /// hours before the start.
        /// </summary>
        public MxInteger LeadEmailMinutes;
        public MxString Priority;
        /// <summary>
        /// 0 or 1. Writing 1 to a row also clears that row's Alert_Flag, under the conditions each
        /// Update method sets out.
        /// </summary>
        public MxInteger Completed;
        /// <summary>
        /// Range 0 to 2 as set up in Reset. A template row keeps only one bit for it, so
        /// FindIActionTemplateRecord loads 0 or 1 and the template write sets the bit only for the
        /// value 1.
        /// </summary>
        public MxInteger Email;
        /// <summary>The values of Email: who gets the e-mail reminder.</summary>
        public enum EmailSetting { None = 0, EmailToOrganizer = 1, EmailToOrganizerAndAttendees = 2 }
        /// <summary>
        /// 0 or 1, stored as Alert_Flag. Writes store 0 instead when the RSVP value they test is 2,
        /// and clear it when the activity becomes completed.
        /// </summary>
        public MxInteger Alarm;
        public MxInteger IconType;
        public MxString Text;
        /// <summary>
        /// Response index 0 to 3, turned into text by GetRSVPName. The value 2 makes the write
        /// paths store 0 in both the alert and the e-mail flag.
        /// </summary>
        public MxInteger Rsvp;
        /// <summary>
        /// 0 or 1 in memory. Appointment rows store it one higher: 0 is written as 1 and 1 as 2,
        /// and on load a stored 0 or 1 reads back as 0 and anything else as 1. Template rows keep
        /// it as flag bit 0x40.
        /// </summary>
        public MxInteger PegboardState;
        /// <summary>
        /// Series kind 0 to 4 as read by Diskrepancy: 1 steps a week, 4 a year, 2 and 3 use the
        /// monthly helpers, and 0 steps a day with optional weekend skipping.
        /// GetRecurringOccurrencesList and GetRecurringDayOfWeekList build their choices from it.
        /// </summary>
        public MxInteger RecurringFrequency;
        /// <summary>
        /// Meaning depends on the frequency: the number of extra weeks for frequency 1, a
        /// zero-based day or weekday index for the monthly kinds, with 31 as the last-day marker
        /// for frequency 2 and 4 as the last-weekday marker for frequency 3.
        /// </summary>
        public MxInteger RecurringOccurrences;
        /// <summary>
        /// Compared with (int)DayOfWeek, so 0 is Sunday and 6 Saturday, for frequencies 1 and 3.
        /// For frequency 2 it is only tested against 0: 0 counts days of the month, any other value
        /// counts weekdays.
        /// </summary>
        public MxInteger RecurringDayOfWeek;
        public MxInteger RecurringSkipWeekend;
        public MxInteger RecurringMoveToWeekday;
        /// <summary>
        /// A non-empty start date is what lets a forced write copy the recurrence columns to a row;
        /// while it is empty none of them are written.
        /// </summary>
        public MxDateTime RecurringStartDate;
        public MxDateTime RecurringEndDate;
        public MxDateTime CreationDate;
        public MxString Creator;
        public MxString Organizer;
        /// <summary>
        /// Derived on load as 1 when Recurring_Id is non-zero; it has no physical name of its own.
        /// </summary>
        public MxInteger IsRecurring;
        /// <summary>
        /// Derived on load as 1 when Type is non-zero, and mapped to the same Type column as the
        /// Type field.
        /// </summary>
        public MxInteger IsGroup;
        public MxInteger Private;
        /// <summary>
        /// Stored as bit 1 of Appt_Flags; the write paths put exactly 0 or 1 into that column.
        /// </summary>
        public MxInteger IsAllDay;
        public MxInteger Type;
        /// <summary>
        /// Key string of the record the activity hangs off. Initialize leaves it empty for
        /// address-book kinds and LeadBook, ComposeParentKeys rebuilds it from EntityType and the
        /// master fields, and UpdateMasterFromParentKey reads it back before each write.
        /// </summary>
        public MxString ParentKey;
        /// <summary>
        /// LeadBook key. Before a write to an appointment row, LeadId and LeadNumber are split from
        /// it; any other key kind, or an empty value, leaves them empty.
        /// </summary>
        public MxString LeadKey;
        /// <summary>
        /// Time-of-day text for template activities, loaded as "T" followed by the start's
        /// TimeValue and written back as Start_Time; template alarm and e-mail times are computed
        /// from it.
        /// </summary>
        public MxString ScheduledStartTime;
        public MxString ScheduledEndTime;
        /// <summary>
        /// Offset of a template activity, read from and written to Date_Offset together with
        /// DateOffsetUnit.
        /// </summary>
        public MxInteger DateOffset;
        public MxInteger DateOffsetUnit;
        public MxInteger PersonalActivity;
        public bool IsModifiable;
        public bool IsTemplated;
        /// <summary>
        /// Address-book entry the row is written under, as Client_Id together with ContactNumber;
        /// the copy constructor sets both from its arguments.
        /// </summary>
        internal MxString ClientId;
        internal MxInteger ContactNumber;
        /// <summary>
        /// Id of the parent record, taken from ParentKey's first value by UpdateMasterFromParentKey
        /// and written to Master_Id. An empty value on load forces EntityType to 0.
        /// </summary>
        internal MxString MasterId;
        internal MxInteger MasterNumber;
        internal MxString LeadId;
        internal MxInteger LeadNumber;
        /// <summary>
        /// Loaded from Recurring_Id and copied by CopyAppointmentValue; IsRecurring is derived from
        /// it on load.
        /// </summary>
        internal MxInteger RecurringId;
        /// <summary>
        /// Selects the parent object name in ComposeParentKeys: 0 none, 1 ADDRESSBOOK, 2, 3 and 5
        /// the other parent kinds. Reset leaves it at -1, which matches no case there.
        /// </summary>
        internal MxInteger EntityType;
        /// <summary>
        /// Id of the action plan. A non-empty PlanId makes UpdateMasterFromParentKey accept
        /// address-book parents and keeps UpdateEntityType from forcing 0.
        /// </summary>
        internal MxString PlanId;
        internal MxInteger PlanNumber;
        /// <summary>
        /// Owners of user type, one AppMember per Id, filled by Organize and read by IsOwnedBy and
        /// ProcessOptionList.
        /// </summary>
        internal AppMemberList m_pUsers;
        /// <summary>
        /// Resource owners, filled by Organize only with resources found in the accessor's list.
        /// </summary>
        internal AppMemberList m_pResources;
        /// <summary>
        /// Holds at most one entry through Organize: an AppMember for a known location, or the
        /// row's text for owner type 0x65. IsOwnedBy and UpdateAppointmentsTblRecord look only at
        /// the first entry.
        /// </summary>
        internal LocationList m_pLocations;
        /// <summary>
        /// ADDRESSBOOK key strings for the entries the appointment is linked to, searched by
        /// ContainsAbEntry.
        /// </summary>
        internal ArrayList m_pAbEntryKeys;
        internal ArrayList m_pAbEntryNames;
        internal ArrayList m_pLeadKeys;
        /// <summary>
        /// -1 after the parameterless constructor; otherwise only copied by CopyAppointmentValue in
        /// this code.
        /// </summary>
        internal int ownerRank;
        /// <summary>
        /// Becomes true once any loaded appointment row has a non-zero Completed value, and the
        /// Find methods never clear it, so it records completion by any owner across rows.
        /// </summary>
        internal bool IsCompletedByAtLeastOneUser;

        /// <summary>
        /// Builds a copy of sourceAppointment attached to sParentKey and to the address-book entry
        /// sClientId and sContactNumber. Initialize runs first, so the copied values overwrite
        /// Reset's defaults while the parent, master and lead fields come from sParentKey.
        /// </summary>
        public Appointment(string sParentKey, string sClientId, int sContactNumber, Appointment sourceAppointment)
        {
            // flag turns true only after every step has finished; if any step throws, the finally
            // block releases the base object before the exception leaves the constructor. Each
            // constructor below repeats this pattern.
            bool flag = false;
            try
            {
                this.Initialize(sParentKey, "");
                // Copying after Initialize also replaces the EntityType, PlanId and PlanNumber
                // that Initialize derived, since CopyAppointmentValue copies those three.
                this.CopyAppointmentValue(sourceAppointment);
                this.ClientId.m_sValue = sClientId;
                this.ContactNumber.m_iValue = sContactNumber;
                MxKey key = new MxKey();
                key.ObjectName = "ADDRESSBOOK";
                // For client C1 and contact 3 this is an ADDRESSBOOK key whose value is C1, the
                // delimiter, then 3.
                key.Value = sClientId + MxKey.DELIM + Convert.ToString(sContactNumber);
                string item = key.ToString();
                // Adding only when absent keeps the key list free of duplicates; both branches
                // count as success.
                if (this.m_pAbEntryKeys.Contains(item))
                {
                    flag = true;
                }
                else
                {
                    this.m_pAbEntryKeys.Add(item);
                    flag = true;
                }
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Attaches the new appointment to a campaign. Initialize must recognise the campaign's key
        /// among its parent kinds, or MxKeyTypeException is thrown and the base object is released.
        /// </summary>
        public Appointment(Campaign pCampaign)
        {
            bool flag = false;
            try
            {
                string parentKey = pCampaign.m_key.ToString();
                string sLeadKeys = "";
                this.Initialize(parentKey, sLeadKeys);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Attaches the new appointment to an opportunity, whose key becomes the parent key.
        /// </summary>
        public Appointment(Opportunity pOpportunity)
        {
            bool flag = false;
            try
            {
                string sParentKey = pOpportunity.m_key.ToString();
                // The opportunity's contact key is passed as sLeadKeys, falling back to the
                // opportunity's own ParentKey when the contact key is empty.
                string sLeadKeys = pOpportunity.ContactKey.m_sValue;
                if (sLeadKeys.Length == 0)
                {
                    sLeadKeys = pOpportunity.ParentKey;
                }
                this.Initialize(sParentKey, sLeadKeys);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Attaches the new appointment to a case, whose key becomes the parent key.
        /// </summary>
        public Appointment(CSCase pCSCase)
        {
            bool flag = false;
            try
            {
                string sParentKey = pCSCase.m_key.ToString();
                // Same fallback as for opportunities: an empty contact key is replaced by the
                // case's ParentKey.
                string sLeadKeys = pCSCase.ContactKey.m_sValue;
                if (sLeadKeys.Length == 0)
                {
                    sLeadKeys = pCSCase.ParentKey;
                }
                this.Initialize(sParentKey, sLeadKeys);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Uses one key for both arguments; Initialize decides by its object name whether it
        /// becomes the parent, the lead, a template plan, or is rejected with MxKeyTypeException.
        /// </summary>
        public Appointment(string sParentKey)
        {
            bool flag = false;
            try
            {
                this.Initialize(sParentKey, sParentKey);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Creates a blank appointment without a parent: only Reset runs, so no parent, lead or
        /// plan fields are filled and m_key is composed from cleared fields.
        /// </summary>
        public Appointment()
        {
            bool flag = false;
            try
            {
                this.Reset();
                this.ownerRank = -1;
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// When disposing, the private Dispose runs first and base.Dispose(true) runs in the
        /// finally block even though the try returns; the non-disposing path reaches only
        /// base.Dispose(false).
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.Dispose();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }

        private void Dispose()
        {
        }

        /// <summary>
        /// Creates each Mx field the first time and registers it in FieldList, so later calls only
        /// clear values and never add a field twice. Display names are filled only when
        /// populateFieldLabels is set. The member and key lists are replaced on every call, and the
        /// method ends by applying defaults and recomposing m_key.
        /// </summary>
        public void Reset()
        {
            // New list instances each time, so a list obtained earlier through Users, Resources or
            // Locations no longer belongs to this appointment after a Reset.
            this.m_pUsers = new AppMemberList();
            this.m_pResources = new AppMemberList();
            this.m_pLocations = new LocationList();
            this.m_pAbEntryKeys = new ArrayList();
            this.m_pAbEntryNames = new ArrayList();
            this.m_pLeadKeys = new ArrayList();
            this.IsModifiable = true;
            // The null test separates first-time creation from clearing; every field below follows
            // the same pattern.
            if (this.AppointmentId == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Action CUID";
                }
                this.AppointmentId = new MxString("kAppointmentId", sDisplayName, 0, 60, false);
                this.AppointmentId.m_PhysicalName = "Appointment_Id";
                FieldList.Add(this.AppointmentId);
            }
            else
            {
                this.AppointmentId.m_sValue = "";
            }
            if (this.AppointmentNumber == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Plan Number";
                }
                this.AppointmentNumber = new MxInteger("kAppointmentNumber", sDisplayName, 0, 0xea5f, false);
                this.AppointmentNumber.m_PhysicalName = "Appointment_Number";
                FieldList.Add(this.AppointmentNumber);
            }
            else
            {
                this.AppointmentNumber.m_iValue = 0;
            }
            if (this.OwnerId == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Owner ID";
                }
                this.OwnerId = new MxString("kOwnerId", sDisplayName, 0, 500, false);
                this.OwnerId.m_PhysicalName = "Owner_Id";
                FieldList.Add(this.OwnerId);
            }
            else
            {
                this.OwnerId.m_sValue = "";
            }
            if (this.RecordId == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Record ID";
                }
                // RecordId gets no physical name; the Find methods fill it from Record_Id
                // directly.
                this.RecordId = new MxInteger("RecordId", sDisplayName, 0, 0x3b9aca00, false);
                FieldList.Add(this.RecordId);
            }
            else
            {
                this.RecordId.m_iValue = 0;
            }
            if (this.ClientId == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Client ID";
                }
                this.ClientId = new MxString("ClientId", sDisplayName, 0, 60, false);
                this.ClientId.m_PhysicalName = "Client_Id";
                FieldList.Add(this.ClientId);
            }
            else
            {
                this.ClientId.m_sValue = "";
            }
            if (this.ContactNumber == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Contact ID";
                }
                this.ContactNumber = new MxInteger("ContactNumber", sDisplayName, 0, 0xea5f, false);
                this.ContactNumber.m_PhysicalName = "Contact_Number";
                FieldList.Add(this.ContactNumber);
            }
            else
            {
                this.ContactNumber.m_iValue = 0;
            }
            if (this.MasterId == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Company ID";
                }
                this.MasterId = new MxString("MasterId", sDisplayName, 0, 60, false);
                this.MasterId.m_PhysicalName = "Client_Id";
                FieldList.Add(this.MasterId);
            }
            else
            {
                this.MasterId.m_sValue = "";
            }
            if (this.MasterNumber == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Company Number";
                }
                this.MasterNumber = new MxInteger("MasterNumber", sDisplayName, 0, 0xea5f, false);
                this.MasterNumber.m_PhysicalName = "Contact_Number";
                FieldList.Add(this.MasterNumber);
            }
            else
            {
                this.MasterNumber.m_iValue = 0;
            }
            if (this.DateTime == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Date";
                }
                this.DateTime = new MxDateTime("DateTime", sDisplayName, false, true);
                this.DateTime.m_PhysicalName = "Start_Time";
                FieldList.Add(this.DateTime);
            }
            else
            {
                this.DateTime.ValueNoCheck = "";
            }
            if (this.EndDateTime == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Appt End Date";
                }
                this.EndDateTime = new MxDateTime("EndDateTime", sDisplayName, false, false);
                this.EndDateTime.m_PhysicalName = "End_Time";
                FieldList.Add(this.EndDateTime);
            }
            else
            {
                this.EndDateTime.ValueNoCheck = "";
            }
            if (this.SnoozeEndDateTime == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Snooze Date";
                }
                this.SnoozeEndDateTime = new MxDateTime("SnoozeEndDate", sDisplayName, true, true);
                this.SnoozeEndDateTime.m_PhysicalName = "Snooze_End_Date";
                FieldList.Add(this.SnoozeEndDateTime);
            }
            else
            {
                this.SnoozeEndDateTime.ValueNoCheck = "";
            }
            if (this.DurationMinutes == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Duration (Minutes)";
                }
                // The minute fields have no physical name: DurationMinutes, LeadMinutes and
                // LeadEmailMinutes are computed from the stored end, alarm and e-mail times on
                // load and turned back into those times on write.
                this.DurationMinutes = new MxInteger("DurationMinutes", sDisplayName, 0, 0x3b9aca00, true);
                FieldList.Add(this.DurationMinutes);
            }
            else
            {
                this.DurationMinutes.m_iValue = 0;
            }
            if (this.LeadDateTime == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Alert Date";
                }
                this.LeadDateTime = new MxDateTime("LeadDateTime", sDisplayName, false, false);
                this.LeadDateTime.m_PhysicalName = "Alarm_Time";
                FieldList.Add(this.LeadDateTime);
            }
            else
            {
                this.LeadDateTime.ValueNoCheck = "";
            }
            if (this.LeadMinutes == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Alert (Minutes)";
                }
                this.LeadMinutes = new MxInteger("LeadMinutes", sDisplayName, 0, 0x3b9aca00, true);
                FieldList.Add(this.LeadMinutes);
            }
            else
            {
                this.LeadMinutes.m_iValue = 0;
            }
            if (this.LeadEmailDateTime == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Email Date";
                }
                this.LeadEmailDateTime = new MxDateTime("LeadEmailDateTime", sDisplayName, false, false);
                this.LeadEmailDateTime.m_PhysicalName = "Email_Time";
                FieldList.Add(this.LeadEmailDateTime);
            }
            else
            {
                this.LeadEmailDateTime.ValueNoCheck = "";
            }
            if (this.LeadEmailMinutes == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Email (Minutes)";
                }
                this.LeadEmailMinutes = new MxInteger("LeadEmailMinutes", sDisplayName, 0, 0x3b9aca00, true);
                FieldList.Add(this.LeadEmailMinutes);
            }
            else
            {
                this.LeadEmailMinutes.m_iValue = 0;
            }
            if (this.Priority == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Priority";
                }
                this.Priority = new MxString("Priority", sDisplayName, 0, 3, true);
                this.Priority.m_PhysicalName = "Priority";
                FieldList.Add(this.Priority);
            }
            else
            {
                this.Priority.m_sValue = "";
            }
            if (this.Completed == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Completed (0 or 1)";
                }
                this.Completed = new MxInteger("Completed", sDisplayName, 0, 1, true);
                this.Completed.m_PhysicalName = "Completed";
                FieldList.Add(this.Completed);
            }
            else
            {
                this.Completed.m_iValue = 0;
            }
            if (this.Alarm == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Alert Flag (0 or 1)";
                }
                this.Alarm = new MxInteger("Alarm", sDisplayName, 0, 1, true);
                this.Alarm.m_PhysicalName = "Alert_Flag";
                FieldList.Add(this.Alarm);
            }
            else
            {
                this.Alarm.m_iValue = 0;
            }
            if (this.Email == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Email Flag (0, 1 or 2)";
                }
                this.Email = new MxInteger("Email", sDisplayName, 0, 2, true);
                this.Email.m_PhysicalName = "Email_Flag";
                FieldList.Add(this.Email);
            }
            else
            {
                this.Email.m_iValue = 0;
            }
            if (this.IconType == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Icon ID (0 - 9)";
                }
                this.IconType = new MxInteger("IconType", sDisplayName, 0, 9, true);
                this.IconType.m_PhysicalName = "Icon_Type";
                FieldList.Add(this.IconType);
            }
            else
            {
                this.IconType.m_iValue = 0;
            }
            if (this.Text == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Subject";
                }
                this.Text = new MxString("Text", sDisplayName, 1, 0x3ff, true);
                this.Text.m_PhysicalName = "Activity";
                FieldList.Add(this.Text);
            }
            else
            {
                this.Text.m_sValue = "";
            }
            if (this.Rsvp == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "RSVP";
                }
                this.Rsvp = new MxInteger("Rsvp", sDisplayName, 0, 3, true);
                this.Rsvp.m_PhysicalName = "RSVP";
                FieldList.Add(this.Rsvp);
            }
            else
            {
                this.Rsvp.m_iValue = 0;
            }
            if (this.PegboardState == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Repositioned (0 or 1)";
                }
                this.PegboardState = new MxInteger("PegboardState", sDisplayName, 0, 1, true);
                FieldList.Add(this.PegboardState);
            }
            else
            {
                this.PegboardState.m_iValue = 0;
            }
            if (this.RecurringFrequency == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Recurring Frequency";
                }
                this.RecurringFrequency = new MxInteger("RecurringFrequency", sDisplayName, 0, 4, true);
                this.RecurringFrequency.m_PhysicalName = "Appt_Rec_Freq";
                FieldList.Add(this.RecurringFrequency);
            }
            else
            {
                this.RecurringFrequency.m_iValue = 0;
            }
            if (this.RecurringOccurrences == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Recurring Occurrences";
                }
                this.RecurringOccurrences = new MxInteger("RecurringOccurrences", sDisplayName, 0, 0x20, true);
                this.RecurringOccurrences.m_PhysicalName = "Appt_Num_Occur";
                FieldList.Add(this.RecurringOccurrences);
            }
            else
            {
                this.RecurringOccurrences.m_iValue = 0;
            }
            if (this.RecurringDayOfWeek == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Recurring Day of Week";
                }
                this.RecurringDayOfWeek = new MxInteger("RecurringDayOfWeek", sDisplayName, 0, 6, true);
                this.RecurringDayOfWeek.m_PhysicalName = "Appt_Day_Of_Week";
                FieldList.Add(this.RecurringDayOfWeek);
            }
            else
            {
                this.RecurringDayOfWeek.m_iValue = 0;
            }
            if (this.RecurringSkipWeekend == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Recurring Skip Weekend";
                }
                this.RecurringSkipWeekend = new MxInteger("RecurringSkipWeekend", sDisplayName, 0, 1, true);
                this.RecurringSkipWeekend.m_PhysicalName = "Skip_Weekend";
                FieldList.Add(this.RecurringSkipWeekend);
            }
            else
            {
                this.RecurringSkipWeekend.m_iValue = 0;
            }
            if (this.RecurringMoveToWeekday == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Recurring Move To Weekday";
                }
                this.RecurringMoveToWeekday = new MxInteger("RecurringMoveToWeekday", sDisplayName, 0, 1, true);
                this.RecurringMoveToWeekday.m_PhysicalName = "Move_To_Weekday";
                FieldList.Add(this.RecurringMoveToWeekday);
            }
            else
            {
                this.RecurringMoveToWeekday.m_iValue = 0;
            }
            if (this.RecurringStartDate == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Recurring Start Date";
                }
                this.RecurringStartDate = new MxDateTime("RecurringStartDate", sDisplayName, true, true);
                this.RecurringStartDate.m_PhysicalName = "Rec_Start_Date";
                FieldList.Add(this.RecurringStartDate);
            }
            else
            {
                this.RecurringStartDate.ValueNoCheck = "";
            }
            if (this.RecurringEndDate == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Recurring End Date";
                }
                this.RecurringEndDate = new MxDateTime("RecurringEndDate", sDisplayName, true, true);
                this.RecurringEndDate.m_PhysicalName = "Rec_End_Date";
                FieldList.Add(this.RecurringEndDate);
            }
            else
            {
                this.RecurringEndDate.ValueNoCheck = "";
            }
            if (this.CreationDate == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Date Created";
                }
                this.CreationDate = new MxDateTime("CreationDate", sDisplayName, false, false);
                this.CreationDate.m_PhysicalName = "Create_Date";
                FieldList.Add(this.CreationDate);
            }
            else
            {
                this.CreationDate.ValueNoCheck = "";
            }
            if (this.Creator == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Creator";
                }
                this.Creator = new MxString("Creator", sDisplayName, 0, 500, false);
                this.Creator.m_PhysicalName = "Creator_Id";
                FieldList.Add(this.Creator);
            }
            else
            {
                this.Creator.m_sValue = "";
            }
            if (this.Organizer == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Organizer";
                }
                this.Organizer = new MxString("Organizer", sDisplayName, 0, 500, true);
                this.Organizer.m_PhysicalName = "Organizer_Id";
                FieldList.Add(this.Organizer);
            }
            else
            {
                this.Organizer.m_sValue = "";
            }
            if (this.Type == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Type";
                }
                this.Type = new MxInteger("Type", sDisplayName, 0, 0x3b9aca00, false);
                this.Type.m_PhysicalName = "Type";
                FieldList.Add(this.Type);
            }
            else
            {
                this.Type.m_iValue = 0;
            }
            if (this.RecurringId == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Recurring Id";
                }
                this.RecurringId = new MxInteger("RecurringId", sDisplayName, -1, 0x3b9aca00, false);
                this.RecurringId.m_PhysicalName = "Recurring_Id";
                FieldList.Add(this.RecurringId);
            }
            else
            {
                this.RecurringId.m_iValue = 0;
            }
            if (this.IsRecurring == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "IsRecurring";
                }
                this.IsRecurring = new MxInteger("IsRecurring", sDisplayName, 0, 1, false);
                FieldList.Add(this.IsRecurring);
            }
            else
            {
                this.IsRecurring.m_iValue = 0;
            }
            if (this.IsAllDay == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "IsAllDay";
                }
                this.IsAllDay = new MxInteger("IsAllDay", sDisplayName, 0, 1, true);
                FieldList.Add(this.IsAllDay);
            }
            else
            {
                this.IsAllDay.m_iValue = 0;
            }
            if (this.IsGroup == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "IsGroup";
                }
                this.IsGroup = new MxInteger("IsGroup", sDisplayName, 0, 1, false);
                this.IsGroup.m_PhysicalName = "Type";
                FieldList.Add(this.IsGroup);
            }
            else
            {
                this.IsGroup.m_iValue = 0;
            }
            if (this.Private == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Private";
                }
                this.Private = new MxInteger("Private", sDisplayName, 0, 1, true);
                this.Private.m_PhysicalName = "Private";
                FieldList.Add(this.Private);
            }
            else
            {
                this.Private.m_iValue = 0;
            }
            if (this.EntityType == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Entity Type";
                }
                this.EntityType = new MxInteger("EntityType", sDisplayName, 0, 0x63, false);
                this.EntityType.m_PhysicalName = "Entity_Type";
                FieldList.Add(this.EntityType);
            }
            else
            {
                this.EntityType.m_iValue = 0;
            }
            if (this.ParentKey == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Parent Key";
                }
                this.ParentKey = new MxString("ParentKey", sDisplayName, 0, 500, true);
                FieldList.Add(this.ParentKey);
            }
            else
            {
                this.ParentKey.m_sValue = "";
            }
            if (this.PlanId == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Plan Id";
                }
                this.PlanId = new MxString("PlanId", sDisplayName, 0, 60, false);
                this.PlanId.m_PhysicalName = "Plan_Id";
                FieldList.Add(this.PlanId);
            }
            else
            {
                this.PlanId.m_sValue = "";
            }
            if (this.PlanNumber == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Plan Number";
                }
                this.PlanNumber = new MxInteger("PlanNumber", sDisplayName, 0, 0xea5f, false);
                this.PlanNumber.m_PhysicalName = "Plan_Number";
                FieldList.Add(this.PlanNumber);
            }
            else
            {
                this.PlanNumber.m_iValue = 0;
            }
            if (this.ScheduledStartTime == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Date";
                }
                this.ScheduledStartTime = new MxString("ScheduledStartTime", sDisplayName, 0, 20, true);
                FieldList.Add(this.ScheduledStartTime);
            }
            else
            {
                this.ScheduledStartTime.m_sValue = "";
            }
            if (this.ScheduledEndTime == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Date";
                }
                this.ScheduledEndTime = new MxString("ScheduledEndTime", sDisplayName, 0, 20, true);
                FieldList.Add(this.ScheduledEndTime);
            }
            else
            {
                this.ScheduledEndTime.m_sValue = "";
            }
            if (this.DateOffset == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Date Offset";
                }
                this.DateOffset = new MxInteger("DateOffset", sDisplayName, -999, 0x3e7, true);
                FieldList.Add(this.DateOffset);
            }
            else
            {
                this.DateOffset.m_iValue = 0;
            }
            if (this.DateOffsetUnit == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Date Offset Unit";
                }
                this.DateOffsetUnit = new MxInteger("DateOffsetUnit", sDisplayName, 0, 0x63, true);
                FieldList.Add(this.DateOffsetUnit);
            }
            else
            {
                this.DateOffsetUnit.m_iValue = 0;
            }
            if (this.PersonalActivity == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Personal Activity";
                }
                this.PersonalActivity = new MxInteger("PersonalActivity", sDisplayName, 0, 1, true);
                FieldList.Add(this.PersonalActivity);
            }
            else
            {
                this.PersonalActivity.m_iValue = 0;
            }
            if (this.LeadKey == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "LeadKey";
                }
                this.LeadKey = new MxString("LeadKey", sDisplayName, 0, 500, true);
                FieldList.Add(this.LeadKey);
            }
            else
            {
                this.LeadKey.m_sValue = "";
            }
            if (this.LeadId == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Lead Id";
                }
                this.LeadId = new MxString("LeadId", sDisplayName, 0, 60, false);
                this.LeadId.m_PhysicalName = "Lead_Id";
                FieldList.Add(this.LeadId);
            }
            else
            {
                this.LeadId.m_sValue = "";
            }
            if (this.LeadNumber == null)
            {
                string sDisplayName = "";
                if (base.populateFieldLabels)
                {
                    sDisplayName = "Lead Number";
                }
                this.LeadNumber = new MxInteger("LeadNumber", sDisplayName, 0, 0xea5f, false);
                this.LeadNumber.m_PhysicalName = "Lead_Number";
                FieldList.Add(this.LeadNumber);
            }
            else
            {
                this.LeadNumber.m_iValue = 0;
            }
            // Date and Subject are mandatory; the Update methods call checkMandatory on them when
            // they are empty, before any column is compared.
            this.DateTime.m_bMandatory = true;
            this.Text.m_bMandatory = true;
            // Each option-list id is converted from an OptionListID value; Subject and Priority
            // get lists with the exclusive flag off, RSVP and recurrence frequency with it on.
            int optionListId = Convert.ToInt32(OptionListID.OPTIONLIST_ACTIVITY_SUBJECT);
            this.Text.m_iOptionListId = optionListId;
            this.Text.m_bOptionListExclusive = false;
            optionListId = Convert.ToInt32(OptionListID.OPTIONLIST_APP_PRIORITY);
            this.Priority.m_iOptionListId = optionListId;
            this.Priority.m_bOptionListExclusive = false;
            optionListId = Convert.ToInt32(OptionListID.OPTIONLIST_APP_RSVP);
            this.Rsvp.m_iOptionListId = optionListId;
            this.Rsvp.m_bOptionListExclusive = true;
            optionListId = Convert.ToInt32(OptionListID.OPTIONLIST_APP_REQ_FREQ);
            this.RecurringFrequency.m_iOptionListId = optionListId;
            this.RecurringFrequency.m_bOptionListExclusive = true;
            // Defaults are applied after the clearing above, so every Reset ends with a 30-minute
            // alert lead and a 360-minute e-mail lead rather than 0.
            this.LeadEmailMinutes.m_iValue = 360;
            this.LeadMinutes.m_iValue = 30;
            // -1 matches no case in ComposeParentKeys, so ParentKey is left alone there until a
            // load or Initialize assigns a real entity type.
            this.EntityType.m_iValue = -1;
            this.PegboardState.m_iValue = 0;
            // Recomposes m_key from the cleared id, number and owner; the form follows
            // IsActionPlanTemplateActivity, which Reset does not change.
            this.ComposeKeyString();
        }

        /// <summary>
        /// For template activities, takes PlanId from Plan and returns an ACTIVITYKEY built from
        /// it, PlanNumber and OwnerId without touching m_key, so m_key keeps its old plan id until
        /// ComposeKeyString runs again. Other appointments return m_key unchanged.
        /// </summary>
        public string AdjustedKeyForActionPlan(ActionPlan Plan)
        {
            if (this.IsActionPlanTemplateActivity)
            {
                this.PlanId.m_sValue = Plan.PlanId.m_sValue;
                MxKey key = new MxKey();
                key.ObjectName = "ACTIVITYKEY";
                key.Value = this.PlanId.ToString() + MxKey.DELIM + this.PlanNumber.ToString() + MxKey.DELIM + this.OwnerId.ToString();
                return key.ToString();
            }
            return this.m_key.ToString();
        }

        /// <summary>
        /// Returns Value1 of an APPOINTMENT key and null for any other object name, ACTIVITYKEY
        /// included. It compares ObjectName with == instead of IsForObject, so the match is exact
        /// and case-sensitive.
        /// </summary>
        public static string GetAppointmentId(string apptKey)
        {
            MxKey key = new MxKey(apptKey);
            if (key.ObjectName == "APPOINTMENT")
            {
                return key.Value1;
            }
            return null;
        }

        /// <summary>
        /// Maps RSVP indexes 0 to 3 to a customized shared string when one is set for this address
        /// book and user, otherwise to a fixed English word; any other index gives the empty
        /// string. Each case fetches the shared-string table twice, once to test and once to read.
        /// </summary>
        public string GetRSVPName(int idx)
        {
            switch (idx)
            {
                case 0:
                    if (MxAbObject.GetCustomizedSharedStrings(this.m_AddrBookKey, this.m_CustomizationUserId)["RSVPAccept"] != null)
                    {
                        return MxAbObject.GetCustomizedSharedStrings(this.m_AddrBookKey, this.m_CustomizationUserId)["RSVPAccept"];
                    }
                    return "Accepted";

                case 1:
                    if (MxAbObject.GetCustomizedSharedStrings(this.m_AddrBookKey, this.m_CustomizationUserId)["RSVPDecline"] != null)
                    {
                        return MxAbObject.GetCustomizedSharedStrings(this.m_AddrBookKey, this.m_CustomizationUserId)["RSVPDecline"];
                    }
                    return "Declined";

                case 2:
                    if (MxAbObject.GetCustomizedSharedStrings(this.m_AddrBookKey, this.m_CustomizationUserId)["RSVPTentative"] != null)
                    {
                        return MxAbObject.GetCustomizedSharedStrings(this.m_AddrBookKey, this.m_CustomizationUserId)["RSVPTentative"];
                    }
                    return "Tentative";

                case 3:
                    if (MxAbObject.GetCustomizedSharedStrings(this.m_AddrBookKey, this.m_CustomizationUserId)["RSVPNewTime"] != null)
                    {
                        return MxAbObject.GetCustomizedSharedStrings(this.m_AddrBookKey, this.m_CustomizationUserId)["RSVPNewTime"];
                    }
                    return "New Time Suggested";
            }
            return "";
        }

        /// <summary>
        /// Resets the fields and then classifies sParentKey by object name. Address-book kinds
        /// attach no parent: parent and master are cleared and EntityType is 0. The second group
        /// keeps the key as ParentKey and splits it into MasterId and MasterNumber. LeadBook keys
        /// fill the lead fields, ActivityKey keys turn the appointment into a plan template, and
        /// any other kind throws MxKeyTypeException.
        /// </summary>
        private void Initialize(string sParentKey, string sLeadKeys)
        {
            this.Reset();
            MxKey key = new MxKey(sParentKey);
            if (key.IsForObject("ADDRESSBOOK") || key.IsForObject("ClientBook") || key.IsForObject("ProspectBook") || key.IsForObject("EmployeeBook"))
            {
                this.ParentKey.m_sValue = "";
                this.MasterId.m_sValue = "";
                this.MasterNumber.m_iValue = 0;
                this.EntityType.m_iValue = 0;
            }
            else if (key.IsForObject(ar.coe(19326)) || key.IsForObject(ar.coe(19219)) || key.IsForObject(ar.coe(19210)))
            {
                // A key whose values are M7 and 12 gives MasterId M7 and MasterNumber 12. A
                // non-numeric second value makes Convert.ToInt32 throw, and the calling
                // constructor then releases the base object.
                this.ParentKey.m_sValue = sParentKey;
                this.MasterId.m_sValue = key.Value1;
                this.MasterNumber.m_iValue = Convert.ToInt32(key.Value2);
                // GetEntityTypeFromKey supplies the number that ComposeParentKeys later maps back
                // to an object name.
                this.EntityType.m_iValue = MxAbObject.GetEntityTypeFromKey(sParentKey, false);
            }
            else if (key.IsForObject("LeadBook"))
            {
                // A lead parent fills LeadKey and its two parts but leaves ParentKey, the master
                // fields and EntityType cleared.
                this.LeadKey.m_sValue = sParentKey;
                this.LeadId.m_sValue = key.Value1;
                this.LeadNumber.m_iValue = Convert.ToInt32(key.Value2);
                this.ParentKey.m_sValue = "";
                this.MasterId.m_sValue = "";
                this.MasterNumber.m_iValue = 0;
                this.EntityType.m_iValue = 0;
            }
            else if (key.IsForObject("ActivityKey"))
            {
                // Only the plan id comes from the key; the plan number is a fresh value from
                // ActionPlanAccess.GetUniqueIntegerNumber, and the key is recomposed at once in
                // ACTIVITYKEY form because the flag was just set.
                this.PlanId.m_sValue = key.Value1;
                this.PlanNumber.m_iValue = ActionPlanAccess.GetUniqueIntegerNumber();
                this.IsActionPlanTemplateActivity = true;
                this.IsTemplated = true;
                this.ComposeKeyString();
            }
            else
            {
                throw new MxKeyTypeException(sParentKey);
            }
        }

        /// <summary>
        /// Copies the scheduling, recurrence, flag and plan values from a. AppointmentId,
        /// AppointmentNumber, RecordId, the client, master and lead fields, ParentKey, LeadKey,
        /// IconType, IsActionPlanTemplateActivity and the key and name lists are not copied, so the
        /// copy keeps its own identity and parent from Initialize.
        /// </summary>
        private void CopyAppointmentValue(Appointment a)
        {
            this.OwnerId.m_sValue = a.OwnerId.m_sValue;
            this.DateTime.ValueNoCheck = a.DateTime.Value;
            this.EndDateTime.ValueNoCheck = a.EndDateTime.Value;
            this.SnoozeEndDateTime.ValueNoCheck = a.SnoozeEndDateTime.Value;
            this.DurationMinutes.m_iValue = a.DurationMinutes.m_iValue;
            this.LeadDateTime.ValueNoCheck = a.LeadDateTime.Value;
            this.LeadMinutes.m_iValue = a.LeadMinutes.m_iValue;
            this.LeadEmailDateTime.ValueNoCheck = a.LeadEmailDateTime.Value;
            this.LeadEmailMinutes.m_iValue = a.LeadEmailMinutes.m_iValue;
            this.Priority.m_sValue = a.Priority.m_sValue;
            this.Completed.m_iValue = a.Completed.m_iValue;
            this.Email.m_iValue = a.Email.m_iValue;
            this.Alarm.m_iValue = a.Alarm.m_iValue;
            this.Text.m_sValue = a.Text.m_sValue;
            this.Rsvp.m_iValue = a.Rsvp.m_iValue;
            this.PegboardState.m_iValue = a.PegboardState.m_iValue;
            this.RecurringFrequency.m_iValue = a.RecurringFrequency.m_iValue;
            this.RecurringOccurrences.m_iValue = a.RecurringOccurrences.m_iValue;
            this.RecurringDayOfWeek.m_iValue = a.RecurringDayOfWeek.m_iValue;
            this.RecurringSkipWeekend.m_iValue = a.RecurringSkipWeekend.m_iValue;
            this.RecurringMoveToWeekday.m_iValue = a.RecurringMoveToWeekday.m_iValue;
            this.RecurringStartDate.ValueNoCheck = a.RecurringStartDate.Value;
            this.RecurringEndDate.ValueNoCheck = a.RecurringEndDate.Value;
            this.CreationDate.ValueNoCheck = a.CreationDate.Value;
            this.Creator.m_sValue = a.Creator.m_sValue;
            this.Organizer.m_sValue = a.Organizer.m_sValue;
            this.IsRecurring.m_iValue = a.IsRecurring.m_iValue;
            this.IsGroup.m_iValue = a.IsGroup.m_iValue;
            this.Private.m_iValue = a.Private.m_iValue;
            this.IsAllDay.m_iValue = a.IsAllDay.m_iValue;
            this.Type.m_iValue = a.Type.m_iValue;
            this.ScheduledStartTime.m_sValue = a.ScheduledStartTime.m_sValue;
            this.ScheduledEndTime.m_sValue = a.ScheduledEndTime.m_sValue;
            this.DateOffset.m_iValue = a.DateOffset.m_iValue;
            this.DateOffsetUnit.m_iValue = a.DateOffsetUnit.m_iValue;
            this.PersonalActivity.m_iValue = a.PersonalActivity.m_iValue;
            this.IsModifiable = a.IsModifiable;
            this.IsTemplated = a.IsTemplated;
            this.RecurringId.m_iValue = a.RecurringId.m_iValue;
            this.EntityType.m_iValue = a.EntityType.m_iValue;
            this.PlanId.m_sValue = a.PlanId.m_sValue;
            this.PlanNumber.m_iValue = a.PlanNumber.m_iValue;
            this.ownerRank = a.ownerRank;
            this.IsCompletedByAtLeastOneUser = a.IsCompletedByAtLeastOneUser;
            // Users and resources are rebuilt into new lists item by item, so adding or removing
            // members here leaves a's lists as they were.
            this.m_pUsers = new AppMemberList();
            // The count test before the do-while keeps an empty source list from being indexed at
            // 0.
            if (0 < a.m_pUsers.Count)
            {
                int index = 0;
                do
                {
                    this.m_pUsers.Add(a.m_pUsers[index]);
                    index++;
                }
                while (index < a.m_pUsers.Count);
            }
            this.m_pResources = new AppMemberList();
            int resourceIndex = 0;
            if (resourceIndex < a.m_pResources.Count)
            {
                do
                {
                    this.m_pResources.Add(a.m_pResources[resourceIndex]);
                    resourceIndex++;
                }
                while (resourceIndex < a.m_pResources.Count);
            }
            // Locations are not rebuilt: the field is assigned a's m_pLocations as it stands.
            this.m_pLocations = a.m_pLocations;
        }

        /// <summary>
        /// Loads this appointment from a plan-template row when bForceLoad is set or RecordId is
        /// still 0, so the first row of an activity fills the fields and later rows only add owners
        /// through Organize when bOrganize is set. Returns Organize's result, or true without
        /// organizing.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool FindIActionTemplateRecord(IActionTemplateTbl pATable, AppointmentAccess Accessor, [MarshalAs(UnmanagedType.U1)] bool bOrganize, [MarshalAs(UnmanagedType.U1)] bool bForceLoad)
        {
            if (bForceLoad || (0 == this.RecordId.m_iValue))
            {
                // Template rows have no appointment id of their own, so AppointmentId and
                // AppointmentNumber take the plan id and plan number.
                this.AppointmentId.m_sValue = pATable.Plan_Id;
                this.AppointmentNumber.m_iValue = pATable.Plan_Number;
                this.RecordId.m_iValue = pATable.Record_Id;
                this.OwnerId.m_sValue = pATable.Owner_Id;
                this.DateTime.ValueNoCheck = pATable.Start_Time;
                this.EndDateTime.ValueNoCheck = pATable.End_Time;
                // A negative difference gains one day of 1440 minutes: a result of -1320 becomes
                // 120.
                this.DurationMinutes.m_iValue = MxDateTime.MinutesDifference(pATable.Start_Time, pATable.End_Time);
                if (this.DurationMinutes.m_iValue < 0)
                {
                    this.DurationMinutes.m_iValue = this.DurationMinutes.m_iValue + 1440;
                }
                this.LeadDateTime.ValueNoCheck = pATable.Alarm_Time;
                // Lead minutes are measured from the alarm time to the start; the template write
                // turns them back by subtracting them from the scheduled start.
                this.LeadMinutes.m_iValue = MxDateTime.MinutesDifference(pATable.Alarm_Time, pATable.Start_Time);
                this.LeadEmailDateTime.ValueNoCheck = pATable.Email_Time;
                this.LeadEmailMinutes.m_iValue = MxDateTime.MinutesDifference(pATable.Email_Time, pATable.Start_Time);
                this.Priority.m_sValue = pATable.Priority;
                // Flag bits: 1 alarm, 2 e-mail, 4 completed, 8 private, 16 personal activity and
                // 0x40 pegboard, the layout UpdateActionTemplateRecord writes. A Flags value of 13
                // loads as alarm, completed and private.
                this.Alarm.m_iValue = ((pATable.Flags & 1) > 0) ? 1 : 0;
                this.Email.m_iValue = ((pATable.Flags & 2) > 0) ? 1 : 0;
                this.Completed.m_iValue = ((pATable.Flags & 4) > 0) ? 1 : 0;
                this.PersonalActivity.m_iValue = ((pATable.Flags & 16) > 0) ? 1 : 0;
                this.IconType.m_iValue = pATable.Icon_Type;
                this.Text.m_sValue = pATable.Activity;
                // Fields a template row does not carry, such as RSVP, type, recurrence marker,
                // group, all-day, entity type and lead, are set to 0 or empty.
                this.Rsvp.m_iValue = 0;
                this.PegboardState.m_iValue = ((pATable.Flags & 0x40) > 0) ? 1 : 0;
                this.CreationDate.ValueNoCheck = pATable.Create_Date;
                this.Creator.m_sValue = User.GetUserKeyFromId(pATable.Creator_Id);
                this.Type.m_iValue = 0;
                this.IsRecurring.m_iValue = 0;
                this.IsGroup.m_iValue = 0;
                this.Private.m_iValue = ((pATable.Flags & 8) > 0) ? 1 : 0;
                this.IsAllDay.m_iValue = 0;
                this.PlanId.m_sValue = pATable.Plan_Id;
                this.PlanNumber.m_iValue = pATable.Plan_Number;
                this.EntityType.m_iValue = 0;
                // Start and end become time-of-day text, "T" followed by the TimeValue text, the
                // form the template write puts back into Start_Time and End_Time.
                this.ScheduledStartTime.m_sValue = "T" + this.DateTime.TimeValue.ToString();
                this.ScheduledEndTime.m_sValue = "T" + this.EndDateTime.TimeValue.ToString();
                this.DateOffset.m_iValue = pATable.Date_Offset;
                this.DateOffsetUnit.m_iValue = pATable.Date_Offset_Unit;
                this.LeadId.m_sValue = "";
                this.LeadNumber.m_iValue = 0;
                // EntityType was just set to 0, so this clears ParentKey; LeadId is empty, so
                // LeadKey keeps its value.
                this.ComposeParentKeys();
                // Owner and recurrence fields are locked against modification after a load, here
                // and in FindIAppointmentsRecord.
                this.OwnerId.m_bModifiable = false;
                this.RecurringFrequency.m_bModifiable = false;
                this.RecurringOccurrences.m_bModifiable = false;
                this.RecurringDayOfWeek.m_bModifiable = false;
                this.RecurringSkipWeekend.m_bModifiable = false;
                this.RecurringMoveToWeekday.m_bModifiable = false;
                this.RecurringStartDate.m_bModifiable = false;
                this.RecurringEndDate.m_bModifiable = false;
                this.IsActionPlanTemplateActivity = true;
                this.IsTemplated = true;
                // Recomposed as an ACTIVITYKEY because IsActionPlanTemplateActivity was set just
                // above.
                this.ComposeKeyString();
            }
            if (bOrganize)
            {
                return this.Organize(pATable, Accessor);
            }
            return true;
        }

        /// <summary>
        /// Loads from an appointment row under the same RecordId rule as the template loader. The
        /// completion check after the load block runs for every row, so each owner's row can set
        /// IsCompletedByAtLeastOneUser even when the fields are not reloaded.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool FindIAppointmentsRecord(IAppointments pATable, AppointmentAccess Accessor, [MarshalAs(UnmanagedType.U1)] bool bOrganize, [MarshalAs(UnmanagedType.U1)] bool bForceLoad)
        {
            if (bForceLoad || (0 == this.RecordId.m_iValue))
            {
                this.AppointmentId.m_sValue = pATable.Appointment_Id;
                this.AppointmentNumber.m_iValue = pATable.Appointment_Number;
                this.RecordId.m_iValue = pATable.Record_Id;
                this.ClientId.m_sValue = pATable.Client_Id;
                this.ContactNumber.m_iValue = pATable.Contact_Number;
                this.OwnerId.m_sValue = pATable.Owner_Id;
                this.DateTime.ValueNoCheck = pATable.App_Date;
                string end_Date = pATable.End_Date;
                this.EndDateTime.ValueNoCheck = end_Date;
                this.SnoozeEndDateTime.ValueNoCheck = pATable.Snooze_End_Date;
                // A duration of zero or less becomes 60 minutes and the end is moved to match:
                // start and end both at 09:00 load as 60 minutes with the end at 10:00.
                this.DurationMinutes.m_iValue = MxDateTime.MinutesDifference(this.DateTime.Value, end_Date);
                if (this.DurationMinutes.m_iValue <= 0)
                {
                    this.DurationMinutes.m_iValue = 60;
                    this.EndDateTime.ValueNoCheck = MxDateTime.AddMinutes(this.DateTime.Value, 60);
                }
                this.LeadDateTime.ValueNoCheck = pATable.Lead_Date;
                this.LeadMinutes.m_iValue = MxDateTime.MinutesDifference(pATable.Lead_Date, this.DateTime.Value);
                this.LeadEmailDateTime.ValueNoCheck = pATable.Email_Date;
                this.LeadEmailMinutes.m_iValue = MxDateTime.MinutesDifference(pATable.Email_Date, this.DateTime.Value);
                this.Priority.m_sValue = pATable.Priority;
                this.Completed.m_iValue = pATable.Completed;
                this.Alarm.m_iValue = pATable.Alert_Flag;
                this.Email.m_iValue = pATable.Email_Flag;
                this.IconType.m_iValue = pATable.Icon_Type;
                this.Text.m_sValue = pATable.Text;
                this.Rsvp.m_iValue = pATable.Rsvp;
                if ((0 == pATable.PegBoardState) || (1 == pATable.PegBoardState))
                {
                    this.PegboardState.m_iValue = 0;
                }
                else
                {
                    this.PegboardState.m_iValue = 1;
                }
                this.RecurringFrequency.m_iValue = pATable.Appt_Rec_Freq;
                this.RecurringOccurrences.m_iValue = pATable.Appt_Num_Occur;
                this.RecurringDayOfWeek.m_iValue = pATable.Appt_Day_Of_Week;
                this.RecurringSkipWeekend.m_iValue = pATable.Skip_Weekend;
                this.RecurringMoveToWeekday.m_iValue = pATable.Move_To_Weekday;
                this.RecurringStartDate.ValueNoCheck = pATable.Rec_Start_Date;
                this.RecurringEndDate.ValueNoCheck = pATable.Rec_End_Date;
                this.CreationDate.ValueNoCheck = pATable.Create_Date;
                this.Creator.m_sValue = User.GetUserKeyFromId(pATable.Creator_Id);
                this.Organizer.m_sValue = User.GetUserKeyFromId(pATable.Organizer_Id);
                this.Type.m_iValue = pATable.Type;
                this.RecurringId.m_iValue = pATable.Recurring_Id;
                // Recurring and group markers are derived from Recurring_Id and Type being
                // non-zero.
                this.IsRecurring.m_iValue = (0 == pATable.Recurring_Id) ? 0 : 1;
                this.IsGroup.m_iValue = (0 == pATable.Type) ? 0 : 1;
                this.Private.m_iValue = pATable.Private;
                // Only bit 1 of Appt_Flags carries the all-day flag.
                this.IsAllDay.m_iValue = pATable.Appt_Flags & 1;
                this.MasterId.m_sValue = pATable.Master_Id;
                this.MasterNumber.m_iValue = pATable.Master_Number;
                this.PlanId.m_sValue = pATable.Plan_Id;
                this.PlanNumber.m_iValue = pATable.Plan_Number;
                // Without a MasterId there is no parent record, so EntityType is forced to 0
                // whatever the row holds, and ComposeParentKeys then clears ParentKey.
                if (0 == this.MasterId.m_sValue.Length)
                {
                    this.EntityType.m_iValue = 0;
                }
                else
                {
                    this.EntityType.m_iValue = pATable.Entity_Type;
                }
                this.LeadId.m_sValue = pATable.Lead_Id;
                this.LeadNumber.m_iValue = pATable.Lead_Number;
                // Rebuilds ParentKey from EntityType and the master fields, and LeadKey from
                // LeadId when a lead is set.
                this.ComposeParentKeys();
                this.OwnerId.m_bModifiable = false;
                this.RecurringFrequency.m_bModifiable = false;
                this.RecurringOccurrences.m_bModifiable = false;
                this.RecurringDayOfWeek.m_bModifiable = false;
                this.RecurringSkipWeekend.m_bModifiable = false;
                this.RecurringMoveToWeekday.m_bModifiable = false;
                this.RecurringStartDate.m_bModifiable = false;
                this.RecurringEndDate.m_bModifiable = false;
                this.IsActionPlanTemplateActivity = false;
                this.IsTemplated = false;
                // Not a template, so m_key takes the APPOINTMENT form.
                this.ComposeKeyString();
            }
            if (!this.IsCompletedByAtLeastOneUser && (pATable.Completed != 0))
            {
                this.IsCompletedByAtLeastOneUser = true;
            }
            if (bOrganize)
            {
                return this.Organize(pATable, Accessor);
            }
            return true;
        }

        /// <summary>
        /// Writes this template activity into a plan-template row. bDiff is reset and then set by
        /// the comparison helpers, so it reports whether any column changed. Empty Date or Subject
        /// values are passed to checkMandatory before anything is written.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal virtual bool UpdateActionTemplateRecord(IActionTemplateTbl pATable, ref bool bDiff)
        {
            if (0 == this.DateTime.Value.Length)
            {
                this.DateTime.checkMandatory();
            }
            if (0 == this.Text.m_sValue.Length)
            {
                this.Text.checkMandatory();
            }
            bDiff = false;
            if (FieldPublicEqual(pATable.Plan_Id, this.PlanId.m_sValue, ref bDiff))
            {
                pATable.Plan_Id = this.PlanId.m_sValue;
            }
            if (FieldPublicEqual(pATable.Plan_Number, this.PlanNumber.m_iValue, ref bDiff))
            {
                pATable.Plan_Number = this.PlanNumber.m_iValue;
            }
            // Action_Type is written as 1 for every template activity this method stores.
            if (FieldPublicEqual(pATable.Action_Type, 1, ref bDiff))
            {
                pATable.Action_Type = 1;
            }
            if (FieldPublicEqual(pATable.Date_Offset, this.DateOffset.m_iValue, ref bDiff))
            {
                pATable.Date_Offset = this.DateOffset.m_iValue;
            }
            if (FieldPublicEqual(pATable.Date_Offset_Unit, this.DateOffsetUnit.m_iValue, ref bDiff))
            {
                pATable.Date_Offset_Unit = this.DateOffsetUnit.m_iValue;
            }
            if (FieldPublicEqual(pATable.Start_Time, this.ScheduledStartTime.m_sValue, ref bDiff))
            {
                pATable.Start_Time = this.ScheduledStartTime.m_sValue;
            }
            if (FieldPublicEqual(pATable.End_Time, this.ScheduledEndTime.m_sValue, ref bDiff))
            {
                pATable.End_Time = this.ScheduledEndTime.m_sValue;
            }
            // Template alarm and e-mail times count back from the scheduled start text, not from
            // DateTime; each value is computed twice, once to compare and once to assign.
            if (FieldPublicEqual(pATable.Alarm_Time, MxDateTime.AddMinutes(this.ScheduledStartTime.m_sValue, -this.LeadMinutes.m_iValue), ref bDiff))
            {
                pATable.Alarm_Time = MxDateTime.AddMinutes(this.ScheduledStartTime.m_sValue, -this.LeadMinutes.m_iValue);
            }
            if (FieldPublicEqual(pATable.Email_Time, MxDateTime.AddMinutes(this.ScheduledStartTime.m_sValue, -this.LeadEmailMinutes.m_iValue), ref bDiff))
            {
                pATable.Email_Time = MxDateTime.AddMinutes(this.ScheduledStartTime.m_sValue, -this.LeadEmailMinutes.m_iValue);
            }
            if (FieldPublicEqual(pATable.Activity, this.Text.m_sValue, ref bDiff))
            {
                pATable.Activity = this.Text.m_sValue;
            }
            if (FieldPublicEqual(pATable.Icon_Type, this.IconType.m_iValue, ref bDiff))
            {
                pATable.Icon_Type = this.IconType.m_iValue;
            }
            if (FieldPublicEqual(pATable.Priority, this.Priority.m_sValue, ref bDiff))
            {
                pATable.Priority = this.Priority.m_sValue;
            }
            // Flags are rebuilt from 0 out of the six flag fields, so the stored Flags value is
            // replaced as a whole. Alarm, completed and private set to 1 give 1 | 4 | 8 = 13.
            int templateFlags = 0;
            if (1 == this.Alarm.m_iValue)
            {
                templateFlags = 1;
            }
            if (1 == this.Email.m_iValue)
            {
                templateFlags |= 2;
            }
            if (1 == this.Completed.m_iValue)
            {
                templateFlags |= 4;
            }
            if (1 == this.Private.m_iValue)
            {
                templateFlags |= 8;
            }
            if (1 == this.PersonalActivity.m_iValue)
            {
                templateFlags |= 16;
            }
            if (1 == this.PegboardState.m_iValue)
            {
                templateFlags |= 0x40;
            }
            if (FieldPublicEqual(pATable.Flags, templateFlags, ref bDiff))
            {
                pATable.Flags = templateFlags;
            }
            // Returns true on every path; callers learn of changes only through bDiff.
            return true;
        }

        /// <summary>
        /// Writes this appointment into an appointment row. Without bForceUpdate it writes nothing
        /// and returns false while RecordId is 0. The forced block writes identity, date, organizer
        /// and, with a recurring start date, the recurrence columns; the rest is written on every
        /// call, with parent and lead parts derived from ParentKey and LeadKey first.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal virtual bool UpdateActionTemplateRecord(IAppointments pATable, [MarshalAs(UnmanagedType.U1)] bool bForceUpdate, ref bool bDiff)
        {
            if (0 == this.DateTime.Value.Length)
            {
                this.DateTime.checkMandatory();
            }
            if (0 == this.Text.m_sValue.Length)
            {
                this.Text.checkMandatory();
            }
            // bDiff starts false here, so it reports only this call's changes, even on the early
            // return.
            bDiff = false;
            if (!bForceUpdate && (0 == this.RecordId.m_iValue))
            {
                return false;
            }
            int newVal = 0;
            if (this.IsAllDay.m_iValue != 0)
            {
                newVal = 1;
            }
            if (FieldPublicEqual(pATable.Appt_Flags, newVal, ref bDiff))
            {
                pATable.Appt_Flags = newVal;
            }
            if (bForceUpdate)
            {
                if (FieldPublicEqual(pATable.Appointment_Id, this.AppointmentId.m_sValue, ref bDiff))
                {
                    pATable.Appointment_Id = this.AppointmentId.m_sValue;
                }
                if (FieldPublicEqual(pATable.Appointment_Number, this.AppointmentNumber.m_iValue, ref bDiff))
                {
                    pATable.Appointment_Number = this.AppointmentNumber.m_iValue;
                }
                if (FieldPublicEqual(pATable.App_Date, this.DateTime.Value, ref bDiff))
                {
                    pATable.App_Date = this.DateTime.Value;
                }
                // The organizer is held as a user key and stored as the user id that
                // User.GetUserIdFromKey gives for it.
                if (FieldPublicEqual(pATable.Organizer_Id, User.GetUserIdFromKey(this.Organizer.m_sValue), ref bDiff))
                {
                    pATable.Organizer_Id = User.GetUserIdFromKey(this.Organizer.m_sValue);
                }
                // Recurrence columns are written only when the recurring start date is non-empty;
                // otherwise the row keeps what it stored.
                if (0 < this.RecurringStartDate.Value.Length)
                {
                    if (FieldPublicEqual(pATable.Appt_Rec_Freq, this.RecurringFrequency.m_iValue, ref bDiff))
                    {
                        pATable.Appt_Rec_Freq = this.RecurringFrequency.m_iValue;
                    }
                    if (FieldPublicEqual(pATable.Appt_Num_Occur, this.RecurringOccurrences.m_iValue, ref bDiff))
                    {
                        pATable.Appt_Num_Occur = this.RecurringOccurrences.m_iValue;
                    }
                    if (FieldPublicEqual(pATable.Appt_Day_Of_Week, this.RecurringDayOfWeek.m_iValue, ref bDiff))
                    {
                        pATable.Appt_Day_Of_Week = this.RecurringDayOfWeek.m_iValue;
                    }
                    if (FieldPublicEqual(pATable.Skip_Weekend, this.RecurringSkipWeekend.m_iValue, ref bDiff))
                    {
                        pATable.Skip_Weekend = this.RecurringSkipWeekend.m_iValue;
                    }
                    if (FieldPublicEqual(pATable.Move_To_Weekday, this.RecurringMoveToWeekday.m_iValue, ref bDiff))
                    {
                        pATable.Move_To_Weekday = this.RecurringMoveToWeekday.m_iValue;
                    }
                    if (FieldPublicEqual(pATable.Rec_Start_Date, this.RecurringStartDate.Value, ref bDiff))
                    {
                        pATable.Rec_Start_Date = this.RecurringStartDate.Value;
                    }
                    if (FieldPublicEqual(pATable.Rec_End_Date, this.RecurringEndDate.Value, ref bDiff))
                    {
                        pATable.Rec_End_Date = this.RecurringEndDate.Value;
                    }
                }
            }
            if (FieldPublicEqual(pATable.Client_Id, this.ClientId.m_sValue, ref bDiff))
            {
                pATable.Client_Id = this.ClientId.m_sValue;
            }
            if (FieldPublicEqual(pATable.Contact_Number, this.ContactNumber.m_iValue, ref bDiff))
            {
                pATable.Contact_Number = this.ContactNumber.m_iValue;
            }
            // Refreshes MasterId and MasterNumber from ParentKey before they are compared with the
            // row.
            this.UpdateMasterFromParentKey();
            // Lead parts come from LeadKey only when it is a LeadBook key; int.Parse throws if its
            // second value is not a number.
            if (0 < this.LeadKey.m_sValue.Length)
            {
                MxKey leadKey = new MxKey(this.LeadKey.m_sValue);
                if (leadKey.IsForObject("LeadBook"))
                {
                    this.LeadId.m_sValue = leadKey.Value1;
                    this.LeadNumber.m_iValue = int.Parse(leadKey.Value2);
                }
                else
                {
                    this.LeadId.m_sValue = "";
                    this.LeadNumber.m_iValue = 0;
                }
            }
            else
            {
                this.LeadId.m_sValue = "";
                this.LeadNumber.m_iValue = 0;
            }
            if (FieldPublicEqual(pATable.Master_Id, this.MasterId.m_sValue, ref bDiff))
            {
                pATable.Master_Id = this.MasterId.m_sValue;
            }
            if (FieldPublicEqual(pATable.Master_Number, this.MasterNumber.m_iValue, ref bDiff))
            {
                pATable.Master_Number = this.MasterNumber.m_iValue;
            }
            if (FieldPublicEqual(pATable.Lead_Id, this.LeadId.m_sValue, ref bDiff))
            {
                pATable.Lead_Id = this.LeadId.m_sValue;
            }
            if (FieldPublicEqual(pATable.Lead_Number, this.LeadNumber.m_iValue, ref bDiff))
            {
                pATable.Lead_Number = this.LeadNumber.m_iValue;
            }
            if (FieldPublicEqual(pATable.Plan_Id, this.PlanId.m_sValue, ref bDiff))
            {
                pATable.Plan_Id = this.PlanId.m_sValue;
            }
            if (FieldPublicEqual(pATable.Plan_Number, this.PlanNumber.m_iValue, ref bDiff))
            {
                pATable.Plan_Number = this.PlanNumber.m_iValue;
            }
            if (FieldPublicEqual(pATable.Snooze_End_Date, this.SnoozeEndDateTime.Value, ref bDiff))
            {
                pATable.Snooze_End_Date = this.SnoozeEndDateTime.Value;
            }
            // EntityType is recomputed from MasterId, PlanId and ParentKey before it is written,
            // so a value set directly on the field is not what gets stored.
            this.UpdateEntityType();
            if (FieldPublicEqual(pATable.Entity_Type, this.EntityType.m_iValue, ref bDiff))
            {
                pATable.Entity_Type = this.EntityType.m_iValue;
            }
            // End, alert and e-mail dates are derived from the start: with DurationMinutes 45 and
            // LeadMinutes 30, End_Date is 45 minutes after App_Date and Lead_Date 30 minutes
            // before it.
            if (FieldPublicEqual(pATable.End_Date, MxDateTime.AddMinutes(this.DateTime.Value, this.DurationMinutes.m_iValue), ref bDiff))
            {
                pATable.End_Date = MxDateTime.AddMinutes(this.DateTime.Value, this.DurationMinutes.m_iValue);
            }
            if (FieldPublicEqual(pATable.Lead_Date, MxDateTime.AddMinutes(this.DateTime.Value, -this.LeadMinutes.m_iValue), ref bDiff))
            {
                pATable.Lead_Date = MxDateTime.AddMinutes(this.DateTime.Value, -this.LeadMinutes.m_iValue);
            }
            if (FieldPublicEqual(pATable.Email_Date, MxDateTime.AddMinutes(this.DateTime.Value, -this.LeadEmailMinutes.m_iValue), ref bDiff))
            {
                pATable.Email_Date = MxDateTime.AddMinutes(this.DateTime.Value, -this.LeadEmailMinutes.m_iValue);
            }
            if (FieldPublicEqual(pATable.Priority, this.Priority.m_sValue, ref bDiff))
            {
                pATable.Priority = this.Priority.m_sValue;
            }
            // An RSVP of 2 stores both flags as 0 instead of the alarm and e-mail values.
            if (2 != this.Rsvp.m_iValue)
            {
                if (FieldPublicEqual(pATable.Alert_Flag, this.Alarm.m_iValue, ref bDiff))
                {
                    pATable.Alert_Flag = this.Alarm.m_iValue;
                }
                if (FieldPublicEqual(pATable.Email_Flag, this.Email.m_iValue, ref bDiff))
                {
                    pATable.Email_Flag = this.Email.m_iValue;
                }
            }
            else
            {
                if (FieldPublicEqual(pATable.Alert_Flag, 0, ref bDiff))
                {
                    pATable.Alert_Flag = 0;
                }
                if (FieldPublicEqual(pATable.Email_Flag, 0, ref bDiff))
                {
                    pATable.Email_Flag = 0;
                }
            }
            // The stored Completed value is kept before it is overwritten, so the alert is cleared
            // only when the row goes to 1 from another value: stored 0 and new 1 clears
            // Alert_Flag, stored 1 and new 1 leaves it.
            int storedCompleted = pATable.Completed;
            if (FieldPublicEqual(pATable.Completed, this.Completed.m_iValue, ref bDiff))
            {
                pATable.Completed = this.Completed.m_iValue;
            }
            if ((1 == this.Completed.m_iValue) && (storedCompleted != 1) && FieldPublicEqual(pATable.Alert_Flag, 0, ref bDiff))
            {
                pATable.Alert_Flag = 0;
            }
            if (FieldPublicEqual(pATable.Icon_Type, this.IconType.m_iValue, ref bDiff))
            {
                pATable.Icon_Type = this.IconType.m_iValue;
            }
            if (FieldPublicEqual(pATable.Text, this.Text.m_sValue, ref bDiff))
            {
                pATable.Text = this.Text.m_sValue;
            }
            if (FieldPublicEqual(pATable.Rsvp, this.Rsvp.m_iValue, ref bDiff))
            {
                pATable.Rsvp = this.Rsvp.m_iValue;
            }
            // Pegboard state is stored one higher than it is held: 0 as 1, 1 as 2.
            if (0 == this.PegboardState.m_iValue)
            {
                if (FieldPublicEqual(pATable.PegBoardState, 1, ref bDiff))
                {
                    pATable.PegBoardState = 1;
                }
            }
            else if (FieldPublicEqual(pATable.PegBoardState, 2, ref bDiff))
            {
                pATable.PegBoardState = 2;
            }
            if (FieldPublicEqual(pATable.Private, this.Private.m_iValue, ref bDiff))
            {
                pATable.Private = this.Private.m_iValue;
            }
            return true;
        }

        /// <summary>
        /// Derives MasterId and MasterNumber from ParentKey. Keys of the three object names tested
        /// first, the ones Initialize keeps as ParentKey, supply them; address-book kinds supply
        /// them only when PlanId is non-empty; anything else, an empty ParentKey included, clears
        /// them. An ADDRESSBOOK parent with an empty PlanId therefore writes an empty Master_Id.
        /// </summary>
        private void UpdateMasterFromParentKey()
        {
            if (0 < this.ParentKey.m_sValue.Length)
            {
                MxKey key = new MxKey(this.ParentKey.m_sValue);
                if (key.IsForObject(ar.coe(19326)) || key.IsForObject(ar.coe(19219)) || key.IsForObject(ar.coe(19210))
                    || ((key.IsForObject("ADDRESSBOOK") || key.IsForObject("ClientBook") || key.IsForObject("EmployeeBook") || key.IsForObject("ProspectBook")) && (0 < this.PlanId.m_sValue.Length)))
                {
                    this.MasterId.m_sValue = key.Value1;
                    // int.Parse throws when the key's second value is not a number.
                    this.MasterNumber.m_iValue = int.Parse(key.Value2);
                }
                else
                {
                    this.MasterId.m_sValue = "";
                    this.MasterNumber.m_iValue = 0;
                }
            }
            else
            {
                this.MasterId.m_sValue = "";
                this.MasterNumber.m_iValue = 0;
            }
        }

        /// <summary>
        /// EntityType becomes 0 only when both MasterId and PlanId are empty; otherwise
        /// GetEntityTypeFromKey reads it from ParentKey.
        /// </summary>
        private void UpdateEntityType()
        {
            if ((0 == this.MasterId.m_sValue.Length) && (0 == this.PlanId.m_sValue.Length))
            {
                this.EntityType.m_iValue = 0;
            }
            else
            {
                this.EntityType.m_iValue = MxAbObject.GetEntityTypeFromKey(this.ParentKey.m_sValue, false);
            }
        }

        /// <summary>
        /// Rebuilds ParentKey from EntityType and the master fields: 0 clears it, 1 gives an
        /// ADDRESSBOOK key, and 2, 3 and 5 use the other parent object names. Any other value, such
        /// as Reset's -1, leaves ParentKey as it is. LeadKey is rebuilt only when LeadId is
        /// non-empty and otherwise keeps its value.
        /// </summary>
        internal void ComposeParentKeys()
        {
            switch (this.EntityType.m_iValue)
            {
                case 0:
                    this.ParentKey.m_sValue = "";
                    break;

                case 1:
                    this.ParentKey.m_sValue = this.ComposeMasterKey("ADDRESSBOOK");
                    break;

                case 2:
                    this.ParentKey.m_sValue = this.ComposeMasterKey(ar.coe(19326));
                    break;

                case 3:
                    this.ParentKey.m_sValue = this.ComposeMasterKey(ar.coe(19210));
                    break;

                case 5:
                    this.ParentKey.m_sValue = this.ComposeMasterKey(ar.coe(19219));
                    break;
            }
            if (!string.IsNullOrEmpty(this.LeadId.m_sValue))
            {
                MxKey key = new MxKey();
                key.ObjectName = "LeadBook";
                key.Value = this.LeadId.ToString() + MxKey.DELIM + this.LeadNumber.ToString();
                this.LeadKey.m_sValue = key.ToString();
            }
        }

        /// <summary>
        /// Two-part key: MasterId, the delimiter, then MasterNumber as text, under the given object
        /// name.
        /// </summary>
        private string ComposeMasterKey(string objectName)
        {
            MxKey key = new MxKey();
            key.ObjectName = objectName;
            key.Value = this.MasterId.ToString() + MxKey.DELIM + this.MasterNumber.ToString();
            return key.ToString();
        }

        /// <summary>
        /// Builds the three-part APPOINTMENT key that ResetKey, ApplyKeyToRecord and GetFromKey
        /// split again as Value1 to Value3. Id A1, number 5 and owner U2 give the value A1,
        /// delimiter, 5, delimiter, U2.
        /// </summary>
        internal static string ComposeAppointmentKey(string sAppointmentId, int iAppointmentNumber, string sOwnerId)
        {
            MxKey key = new MxKey();
            key.ObjectName = "APPOINTMENT";
            key.Value = sAppointmentId + MxKey.DELIM + Convert.ToString(iAppointmentNumber) + MxKey.DELIM + sOwnerId;
            return key.ToString();
        }

        /// <summary>
        /// Writes m_key in place, in ACTIVITYKEY form from PlanId, PlanNumber and OwnerId for
        /// template activities and in APPOINTMENT form from AppointmentId, AppointmentNumber and
        /// OwnerId otherwise. It has to run after any change to those fields, as Reset, Initialize,
        /// the Find methods and ResetKey do.
        /// </summary>
        internal void ComposeKeyString()
        {
            if (this.IsActionPlanTemplateActivity)
            {
                this.m_key.ObjectName = "ACTIVITYKEY";
                this.m_key.Value = this.PlanId.ToString() + MxKey.DELIM + this.PlanNumber.ToString() + MxKey.DELIM + this.OwnerId.ToString();
            }
            else
            {
                this.m_key.ObjectName = "APPOINTMENT";
                this.m_key.Value = this.AppointmentId.ToString() + MxKey.DELIM + this.AppointmentNumber.ToString() + MxKey.DELIM + this.OwnerId.ToString();
            }
        }

        /// <summary>
        /// Builds a two-part plan key from the plan id and the plan number, both taken as text.
        /// </summary>
        internal static string ComposeActionPlanKey(string sPlanId, string sPlanNumber)
        {
            MxKey key = new MxKey();
            key.ObjectName = ar.coe(2410);
            key.Value = sPlanId + MxKey.DELIM + sPlanNumber;
            return key.ToString();
        }

        /// <summary>
        /// Only entity type 1 yields a key, an ADDRESSBOOK key from the master id and number; any
        /// other type returns the empty string.
        /// </summary>
        internal static string ComposeAssociatedEntryKey(string sMasterId, string sMasterNumber, int iEntityType)
        {
            if (iEntityType == 1)
            {
                MxKey key = new MxKey();
                key.Value = sMasterId + MxKey.DELIM + sMasterNumber.ToString();
                key.ObjectName = "ADDRESSBOOK";
                return key.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes this appointment's own key parts into the row through the static overload.
        /// </summary>
        internal void ApplyKeyToRecord(ref IAppointments pATable)
        {
            ApplyKeyToRecord(ref pATable, this.m_key.ToString());
        }

        /// <summary>
        /// Splits sKey into the row by object name: APPOINTMENT and ACTIVITYKEY keys set id, number
        /// and owner; address-book kinds set Client_Id and Contact_Number; LeadBook sets the lead
        /// columns; anything else throws MxKeyTypeException. Non-numeric number parts throw from
        /// int.Parse or Convert.ToInt32.
        /// </summary>
        internal static void ApplyKeyToRecord(ref IAppointments pATable, string sKey)
        {
            MxKey key = new MxKey(sKey);
            if (key.IsForObject("APPOINTMENT") || key.IsForObject("ACTIVITYKEY"))
            {
                pATable.Appointment_Id = key.Value1;
                pATable.Appointment_Number = int.Parse(key.Value2);
                pATable.Owner_Id = key.Value3;
            }
            else if (key.IsForObject("ADDRESSBOOK") || key.IsForObject("ClientBook") || key.IsForObject("ProspectBook") || key.IsForObject("EmployeeBook"))
            {
                pATable.Client_Id = key.Value1;
                pATable.Contact_Number = Convert.ToInt32(key.Value2);
            }
            else if (key.IsForObject("LeadBook"))
            {
                pATable.Lead_Id = key.Value1;
                pATable.Lead_Number = Convert.ToInt32(key.Value2);
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }
        }

        /// <summary>
        /// Accepts only ActivityKey keys and writes plan id, number and owner into the template
        /// row; other kinds throw MxKeyTypeException.
        /// </summary>
        internal static void ApplyKeyToRecord(ref IActionTemplateTbl pATable, string sKey)
        {
            MxKey key = new MxKey(sKey);
            if (!key.IsForObject("ActivityKey"))
            {
                throw new MxKeyTypeException(sKey);
            }
            pATable.Plan_Id = key.Value1;
            pATable.Plan_Number = int.Parse(key.Value2);
            pATable.Owner_Id = key.Value3;
        }

        /// <summary>
        /// Takes identity from sKey: both key kinds fill AppointmentId and AppointmentNumber, an
        /// ACTIVITYKEY also fills PlanId and PlanNumber, and the owner comes from Value3. The key
        /// is then recomposed by IsActionPlanTemplateActivity, not by the kind of sKey, so an
        /// ACTIVITYKEY given to a non-template appointment yields an APPOINTMENT key with the same
        /// three values.
        /// </summary>
        public override void ResetKey(string sKey)
        {
            MxKey key = new MxKey(sKey);
            if (!key.IsForObject("APPOINTMENT") && !key.IsForObject("ACTIVITYKEY"))
            {
                throw new MxKeyTypeException(sKey);
            }
            this.AppointmentId.m_sValue = key.Value1;
            this.AppointmentNumber.m_iValue = int.Parse(key.Value2);
            if (key.IsForObject("ACTIVITYKEY"))
            {
                this.PlanId.m_sValue = key.Value1;
                this.PlanNumber.m_iValue = int.Parse(key.Value2);
            }
            this.OwnerId.m_sValue = key.Value3;
            this.ComposeKeyString();
        }

        /// <summary>
        /// Public form of ComposeAppointmentKey with the same three parts.
        /// </summary>
        public static string ToAppointmentKey(string id, int number, string owner)
        {
            return ComposeAppointmentKey(id, number, owner);
        }

        /// <summary>
        /// Returns Value1 of any parseable key. Only APPOINTMENT keys also set number and owner;
        /// for other kinds the ref arguments keep what the caller passed. Any exception while
        /// parsing, a non-numeric number included, makes it return null.
        /// </summary>
        public static string GetFromKey(string key, ref int number, ref string owner)
        {
            try
            {
                MxKey appointmentKey = new MxKey(key);
                if (appointmentKey.IsForObject("APPOINTMENT"))
                {
                    number = Convert.ToInt32(appointmentKey.Value2);
                    owner = appointmentKey.Value3;
                }
                return appointmentKey.Value1;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Fills each user's displayed RSVP text from GetRSVPName, skipping members whose value is
        /// -1; values outside 0 to 3 get the empty string.
        /// </summary>
        internal void ProcessOptionList()
        {
            AppMemberList list = this.m_pUsers;
            if (list != null)
            {
                IEnumerator enumerator = list.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    AppMember member = enumerator.Current as AppMember;
                    if (member.InternalValueRsvp != -1)
                    {
                        member.InternalDisplayRsvp = this.GetRSVPName(member.InternalValueRsvp);
                    }
                }
            }
        }

        /// <summary>
        /// Sets bDateChanged when the stored date and the new date fall on different days.
        /// </summary>
        internal void CheckDateChanged(string sStoredDate, string sNewDate, ref bool bDateChanged)
        {
            System.DateTime dStored;
            System.DateTime dNew;
            // When both strings parse, only the calendar day counts, so two different times on one
            // day give false. When either fails to parse, any textual difference counts, and two
            // empty strings give false. Parsing follows the current culture.
            if (System.DateTime.TryParse(sStoredDate, out dStored) && System.DateTime.TryParse(sNewDate, out dNew))
            {
                bDateChanged = dStored.Date != dNew.Date;
            }
            else
            {
                bDateChanged = sStoredDate != sNewDate;
            }
        }

        /// <summary>
        /// Adds the row's owner to the list for its Owner_Type: 0 user, 1 location, 2 resource,
        /// 0x65 a free-text location taken from the row's Activity. Any other type adds nothing. It
        /// returns true on every path, including the early return when the user or resource is
        /// already listed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool Organize(IActionTemplateTbl pATable, AppointmentAccess Accessor)
        {
            AppMember member = new AppMember();
            AppMember knownMember = null;
            switch (pATable.Owner_Type)
            {
                case 0:
                {
                    string localName = pATable.Owner_Id;
                    member.Id = localName;
                    // The colour table supplies the display name, colour and legend setting of
                    // known users; an unknown owner keeps its raw id as its name.
                    Hashtable users = Accessor.GetColorTable();
                    if (users.ContainsKey(localName))
                    {
                        knownMember = users[localName] as AppMember;
                        localName = knownMember.DisplayName;
                    }
                    // An owner shown as INVALID, whether from the table or as a raw id, is renamed
                    // to the UNASSIGNED text from the resource library.
                    if (localName == "INVALID")
                    {
                        ResourceManager manager = new ResourceManager("Valraria.ResourceLib.Valraria", base.GetType().Assembly);
                        localName = GetStringValue(manager, "UNASSIGNED");
                    }
                    member.ComposeKey("USER", pATable.Owner_Id);
                    member.InternalDisplayName = localName;
                    string ownerId = pATable.Owner_Id;
                    member.Id = ownerId;
                    if (knownMember != null)
                    {
                        member.ColorRef = knownMember.ColorRef;
                        member.LegendCheck = knownMember.LegendCheck;
                    }
                    // Users with an empty id are never added; others are added only if no listed
                    // member has the same Id, compared with CompareTo.
                    if (0 < ownerId.Length)
                    {
                        IEnumerator enumerator = this.m_pUsers.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            AppMember current = enumerator.Current as AppMember;
                            if (0 == current.Id.CompareTo(member.Id))
                            {
                                return true;
                            }
                        }
                        this.m_pUsers.Add(member);
                    }
                    break;
                }
                case 1:
                {
                    member.Id = pATable.Owner_Id;
                    string locationName = "";
                    AppMemberList allLocations = Accessor.GetAllLocations();
                    // Locations are matched by comparing the owner id with each known member's key
                    // value; an unknown location keeps an empty name and is not added.
                    for (int index = 0; index < allLocations.Count; index++)
                    {
                        if (0 == string.Compare(member.Id, allLocations[index].m_key.Value))
                        {
                            knownMember = allLocations[index];
                            locationName = allLocations[index].DisplayName;
                            break;
                        }
                    }
                    member.ComposeKey("LOC", pATable.Owner_Id);
                    member.InternalDisplayName = locationName;
                    member.Id = pATable.Owner_Id;
                    if (knownMember != null)
                    {
                        member.ColorRef = knownMember.ColorRef;
                        member.LegendCheck = knownMember.LegendCheck;
                    }
                    // Only the first known location is kept; once the list has an entry, later
                    // rows add nothing.
                    if ((locationName.Length > 0) && (0 == this.m_pLocations.Count))
                    {
                        this.m_pLocations.Add(member);
                    }
                    break;
                }
                case 2:
                {
                    member.Id = pATable.Owner_Id;
                    string resourceName = "";
                    AppMemberList allResources = Accessor.GetAllResources();
                    for (int index = 0; index < allResources.Count; index++)
                    {
                        if (0 == string.Compare(member.Id, allResources[index].m_key.Value))
                        {
                            knownMember = allResources[index];
                            resourceName = allResources[index].DisplayName;
                            break;
                        }
                    }
                    member.ComposeKey("RES", pATable.Owner_Id);
                    member.InternalDisplayName = resourceName;
                    member.Id = pATable.Owner_Id;
                    if (knownMember != null)
                    {
                        member.ColorRef = knownMember.ColorRef;
                        member.LegendCheck = knownMember.LegendCheck;
                    }
                    // Unknown resources, with an empty name, are skipped; known ones are added
                    // once per Id.
                    if (resourceName.Length > 0)
                    {
                        IEnumerator enumerator = this.m_pResources.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            AppMember current = enumerator.Current as AppMember;
                            if (0 == current.Id.CompareTo(member.Id))
                            {
                                return true;
                            }
                        }
                        this.m_pResources.Add(member);
                    }
                    break;
                }
                case 0x65:
                {
                    // Owner type 0x65 stores the location as the row's text; it too is added only
                    // while the list is empty.
                    string item = pATable.Activity;
                    if (0 == this.m_pLocations.Count)
                    {
                        this.m_pLocations.Add(item);
                    }
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Same dispatch as the template overload, with three differences: each user member also
        /// takes the row's RSVP value, location and resource ids are upper-cased for matching and
        /// as member Id while ComposeKey gets the original case, and there is no INVALID renaming.
        /// Free-text locations come from the row's Text.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool Organize(IAppointments pATable, AppointmentAccess Accessor)
        {
            AppMember member = new AppMember();
            AppMember knownMember = null;
            switch (pATable.Owner_Type)
            {
                case 0:
                {
                    string ownerId = pATable.Owner_Id;
                    string localName = ownerId;
                    member.Id = ownerId;
                    Hashtable users = Accessor.GetColorTable();
                    if (users.ContainsKey(ownerId))
                    {
                        knownMember = users[ownerId] as AppMember;
                        localName = knownMember.DisplayName;
                    }
                    member.ComposeKey("USER", ownerId);
                    member.InternalDisplayName = localName;
                    // Keeps the row's RSVP on the member so ProcessOptionList can later name it.
                    member.InternalValueRsvp = pATable.Rsvp;
                    member.Id = ownerId;
                    if (knownMember != null)
                    {
                        member.ColorRef = knownMember.ColorRef;
                        member.LegendCheck = knownMember.LegendCheck;
                    }
                    if (0 < ownerId.Length)
                    {
                        IEnumerator enumerator = this.m_pUsers.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            AppMember current = enumerator.Current as AppMember;
                            if (0 == current.Id.CompareTo(member.Id))
                            {
                                return true;
                            }
                        }
                        this.m_pUsers.Add(member);
                    }
                    break;
                }
                case 1:
                {
                    // The upper-cased id is what string.Compare matches against the known members'
                    // key values, so a known location is found only when its key value equals the
                    // upper-cased id.
                    member.Id = pATable.Owner_Id.ToUpper();
                    string locationName = "";
                    AppMemberList allLocations = Accessor.GetAllLocations();
                    for (int index = 0; index < allLocations.Count; index++)
                    {
                        if (0 == string.Compare(member.Id, allLocations[index].m_key.Value))
                        {
                            knownMember = allLocations[index];
                            locationName = allLocations[index].DisplayName;
                            break;
                        }
                    }
                    member.ComposeKey("LOC", pATable.Owner_Id);
                    member.InternalDisplayName = locationName;
                    member.Id = pATable.Owner_Id.ToUpper();
                    if (knownMember != null)
                    {
                        member.ColorRef = knownMember.ColorRef;
                        member.LegendCheck = knownMember.LegendCheck;
                    }
                    if ((locationName.Length > 0) && (0 == this.m_pLocations.Count))
                    {
                        this.m_pLocations.Add(member);
                    }
                    break;
                }
                case 2:
                {
                    member.Id = pATable.Owner_Id.ToUpper();
                    string resourceName = "";
                    AppMemberList allResources = Accessor.GetAllResources();
                    for (int index = 0; index < allResources.Count; index++)
                    {
                        if (0 == string.Compare(member.Id, allResources[index].m_key.Value))
                        {
                            knownMember = allResources[index];
                            resourceName = allResources[index].DisplayName;
                            break;
                        }
                    }
                    member.ComposeKey("RES", pATable.Owner_Id);
                    member.InternalDisplayName = resourceName;
                    member.Id = pATable.Owner_Id.ToUpper();
                    if (knownMember != null)
                    {
                        member.ColorRef = knownMember.ColorRef;
                        member.LegendCheck = knownMember.LegendCheck;
                    }
                    if (resourceName.Length > 0)
                    {
                        IEnumerator enumerator = this.m_pResources.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            AppMember current = enumerator.Current as AppMember;
                            if (0 == current.Id.CompareTo(member.Id))
                            {
                                return true;
                            }
                        }
                        this.m_pResources.Add(member);
                    }
                    break;
                }
                case 0x65:
                {
                    string item = pATable.Text;
                    if (0 == this.m_pLocations.Count)
                    {
                        this.m_pLocations.Add(item);
                    }
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes only Client_Id and Contact_Number. bDiff is not reset here, so a true value from
        /// an earlier call stays true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool UpdateClientContact(IAppointments pATable, [MarshalAs(UnmanagedType.U1)] bool bForceUpdate, ref bool bDiff)
        {
            if (FieldPublicEqual(pATable.Client_Id, this.ClientId.m_sValue, ref bDiff))
            {
                pATable.Client_Id = this.ClientId.m_sValue;
            }
            if (FieldPublicEqual(pATable.Contact_Number, this.ContactNumber.m_iValue, ref bDiff))
            {
                pATable.Contact_Number = this.ContactNumber.m_iValue;
            }
            return true;
        }

        /// <summary>
        /// Maps indexes 0 to 4 to a customized label or its default through GetCustomLabel; other
        /// indexes give the empty string.
        /// </summary>
        internal string GetResponseName(int index)
        {
            string name = "";
            switch (index)
            {
                case 0:
                    name = this.GetCustomLabel(ar.coe(1025), ar.coe(1049));
                    break;

                case 1:
                    name = this.GetCustomLabel(ar.coe(1055), ar.coe(1080));
                    break;

                case 2:
                    name = this.GetCustomLabel(ar.coe(1087), ar.coe(7132));
                    break;

                case 3:
                    name = this.GetCustomLabel(ar.coe(7145), ar.coe(7043));
                    break;

                case 4:
                    name = this.GetCustomLabel(ar.coe(7051), ar.coe(7076));
                    break;
            }
            return name;
        }

        /// <summary>
        /// Tells whether the native row's owner is among this appointment's owners. With no users
        /// listed the answer is false for every owner type, locations and resources included. User
        /// rows match a user's key value, location rows are checked against the first location
        /// only, resource rows against any listed resource, and other owner types never match.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool IsOwnedBy(AppointmentNativeRecord record)
        {
            if (this.m_pUsers.Count == 0)
            {
                return false;
            }
            int ownerType = record.Owner_Type;
            if (ownerType == 0)
            {
                for (int index = 0; index < this.m_pUsers.Count; index++)
                {
                    AppMember user = this.m_pUsers[index];
                    if (0 == string.Compare(record.Owner_Id, user.m_key.Value))
                    {
                        return true;
                    }
                }
                return false;
            }
            if ((ownerType == 1) || (ownerType == 0x65))
            {
                if (this.m_pLocations.Count == 0)
                {
                    return false;
                }
                // A first entry that is not an AppMember is free text, which matches only owner
                // type 0x65; an AppMember location matches only a type-1 row with the same key
                // value.
                AppMember location = this.m_pLocations[0] as AppMember;
                if (location == null)
                {
                    return record.Owner_Type == 0x65;
                }
                return (record.Owner_Type == 1) && (0 == string.Compare(record.Owner_Id, location.m_key.Value));
            }
            if (ownerType == 2)
            {
                for (int index = 0; index < this.m_pResources.Count; index++)
                {
                    AppMember resource = this.m_pResources[index];
                    if (0 == string.Compare(record.Owner_Id, resource.m_key.Value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A blank client id, after trimming, counts as contained. Otherwise each stored key is
        /// parsed and compared by client id and contact number; int.Parse throws on a stored key
        /// whose second value is not a number.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool ContainsAbEntry(string sClientId, int iContactNumber)
        {
            if (sClientId.Trim() == "")
            {
                return true;
            }
            IEnumerator enumerator = this.m_pAbEntryKeys.GetEnumerator();
            while (enumerator.MoveNext())
            {
                MxKey key = new MxKey(enumerator.Current.ToString());
                if ((sClientId == key.Value1) && (iContactNumber == int.Parse(key.Value2)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes this appointment into one owner's row and returns whether anything changed. Rows
        /// of this owner, forced writes and writes without a native record get every value. For
        /// another owner's row on a non-forced write with a native record, a field is written only
        /// when this appointment's value differs from pNativeRecord's.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool UpdateAppointmentsTblRecord(IAppointmentsTbl pATable, [MarshalAs(UnmanagedType.U1)] bool bForceUpdate, AppointmentNativeRecord pNativeRecord)
        {
            if (0 == this.DateTime.Value.Length)
            {
                this.DateTime.checkMandatory();
            }
            if (0 == this.Text.m_sValue.Length)
            {
                this.Text.checkMandatory();
            }
            // A local bDiff, started at false and returned at the end, so the result is this
            // call's change report alone.
            bool bDiff = false;
            string appDate = this.DateTime.Value;
            int allDay = 0;
            if (this.IsAllDay.m_iValue != 0)
            {
                allDay = 1;
            }
            if (FieldPublicEqual(pATable.Appt_Flags, allDay, ref bDiff))
            {
                pATable.Appt_Flags = allDay;
            }
            if (bForceUpdate)
            {
                if (FieldPublicEqual(pATable.Appointment_Id, this.AppointmentId.m_sValue, ref bDiff))
                {
                    pATable.Appointment_Id = this.AppointmentId.m_sValue;
                }
                if (FieldPublicEqual(pATable.Appointment_Number, this.AppointmentNumber.m_iValue, ref bDiff))
                {
                    pATable.Appointment_Number = this.AppointmentNumber.m_iValue;
                }
                if (FieldPublicEqual(pATable.App_Date, appDate, ref bDiff))
                {
                    pATable.App_Date = appDate;
                }
                if (FieldPublicEqual(pATable.Organizer_Id, User.GetUserIdFromKey(this.Organizer.m_sValue), ref bDiff))
                {
                    pATable.Organizer_Id = User.GetUserIdFromKey(this.Organizer.m_sValue);
                }
                if (0 < this.RecurringStartDate.Value.Length)
                {
                    if (FieldPublicEqual(pATable.Appt_Rec_Freq, this.RecurringFrequency.m_iValue, ref bDiff))
                    {
                        pATable.Appt_Rec_Freq = this.RecurringFrequency.m_iValue;
                    }
                    if (FieldPublicEqual(pATable.Appt_Num_Occur, this.RecurringOccurrences.m_iValue, ref bDiff))
                    {
                        pATable.Appt_Num_Occur = this.RecurringOccurrences.m_iValue;
                    }
                    if (FieldPublicEqual(pATable.Appt_Day_Of_Week, this.RecurringDayOfWeek.m_iValue, ref bDiff))
                    {
                        pATable.Appt_Day_Of_Week = this.RecurringDayOfWeek.m_iValue;
                    }
                    if (FieldPublicEqual(pATable.Skip_Weekend, this.RecurringSkipWeekend.m_iValue, ref bDiff))
                    {
                        pATable.Skip_Weekend = this.RecurringSkipWeekend.m_iValue;
                    }
                    if (FieldPublicEqual(pATable.Move_To_Weekday, this.RecurringMoveToWeekday.m_iValue, ref bDiff))
                    {
                        pATable.Move_To_Weekday = this.RecurringMoveToWeekday.m_iValue;
                    }
                    if (FieldPublicEqual(pATable.Rec_Start_Date, this.RecurringStartDate.Value, ref bDiff))
                    {
                        pATable.Rec_Start_Date = this.RecurringStartDate.Value;
                    }
                    if (FieldPublicEqual(pATable.Rec_End_Date, this.RecurringEndDate.Value, ref bDiff))
                    {
                        pATable.Rec_End_Date = this.RecurringEndDate.Value;
                    }
                }
            }
            this.UpdateMasterFromParentKey();
            if (FieldPublicEqual(pATable.Master_Id, this.MasterId.m_sValue, ref bDiff))
            {
                pATable.Master_Id = this.MasterId.m_sValue;
            }
            if (FieldPublicEqual(pATable.Master_Number, this.MasterNumber.m_iValue, ref bDiff))
            {
                pATable.Master_Number = this.MasterNumber.m_iValue;
            }
            if (FieldPublicEqual(pATable.Plan_Id, this.PlanId.m_sValue, ref bDiff))
            {
                pATable.Plan_Id = this.PlanId.m_sValue;
            }
            if (FieldPublicEqual(pATable.Plan_Number, this.PlanNumber.m_iValue, ref bDiff))
            {
                pATable.Plan_Number = this.PlanNumber.m_iValue;
            }
            // Snooze end and RSVP belong to one owner and are written only to the row whose
            // Owner_Id matches OwnerId, ignoring case.
            if (pATable.Owner_Id.ToUpper() == this.OwnerId.m_sValue.ToUpper())
            {
                if (FieldPublicEqual(pATable.Snooze_End_Date, this.SnoozeEndDateTime.Value, ref bDiff))
                {
                    pATable.Snooze_End_Date = this.SnoozeEndDateTime.Value;
                }
                if (FieldPublicEqual(pATable.Rsvp, this.Rsvp.m_iValue, ref bDiff))
                {
                    pATable.Rsvp = this.Rsvp.m_iValue;
                }
            }
            this.UpdateEntityType();
            if (FieldPublicEqual(pATable.Entity_Type, this.EntityType.m_iValue, ref bDiff))
            {
                pATable.Entity_Type = this.EntityType.m_iValue;
            }
            if (!bForceUpdate && (pNativeRecord != null) && (pATable.Owner_Id.ToUpper() != this.OwnerId.m_sValue.ToUpper()))
            {
                // The start is compared with pNativeRecord through FieldPublicEqual as well, so
                // that comparison also feeds bDiff; when it passes, App_Date and Email_Date are
                // brought in line.
                if (FieldPublicEqual(pNativeRecord.App_Date, appDate, ref bDiff))
                {
                    if (FieldPublicEqual(pATable.App_Date, appDate, ref bDiff))
                    {
                        pATable.App_Date = appDate;
                    }
                    string emailDate = MxDateTime.AddMinutes(appDate, -this.LeadEmailMinutes.m_iValue);
                    if (FieldPublicEqual(pATable.Email_Date, emailDate, ref bDiff))
                    {
                        pATable.Email_Date = emailDate;
                    }
                }
                int privateValue = this.Private.m_iValue;
                // Private is written only when this value differs from the native record's.
                if ((pNativeRecord.Private != privateValue) && FieldPublicEqual(pATable.Private, privateValue, ref bDiff))
                {
                    pATable.Private = this.Private.m_iValue;
                }
                int alarmValue = this.Alarm.m_iValue;
                // The alarm is pushed only when it differs from the native record and this
                // appointment's RSVP is not 2.
                if ((pNativeRecord.Alert_Flag != alarmValue) && (2 != this.Rsvp.m_iValue) && FieldPublicEqual(pATable.Alert_Flag, alarmValue, ref bDiff))
                {
                    pATable.Alert_Flag = this.Alarm.m_iValue;
                }
                if ((pNativeRecord.Email_Flag != this.Email.m_iValue) && (2 != this.Rsvp.m_iValue))
                {
                    string emailDate = MxDateTime.AddMinutes(appDate, -this.LeadEmailMinutes.m_iValue);
                    if (FieldPublicEqual(pATable.Email_Date, emailDate, ref bDiff))
                    {
                        pATable.Email_Date = emailDate;
                    }
                    if (FieldPublicEqual(pATable.Email_Flag, this.Email.m_iValue, ref bDiff))
                    {
                        pATable.Email_Flag = this.Email.m_iValue;
                    }
                }
                // A row whose own RSVP is 2 gets both flags cleared, after the pushes above.
                if (2 == pATable.Rsvp)
                {
                    if (FieldPublicEqual(pATable.Email_Flag, 0, ref bDiff))
                    {
                        pATable.Email_Flag = 0;
                    }
                    if (FieldPublicEqual(pATable.Alert_Flag, 0, ref bDiff))
                    {
                        pATable.Alert_Flag = 0;
                    }
                }
                // Text is not pushed to free-text location rows, owner type 0x65, whose Text holds
                // the location.
                if ((pNativeRecord.Text != this.Text.m_sValue) && (pATable.Owner_Type != 0x65) && FieldPublicEqual(pATable.Text, this.Text.m_sValue, ref bDiff))
                {
                    pATable.Text = this.Text.m_sValue;
                }
                if ((pNativeRecord.Priority != this.Priority.m_sValue) && FieldPublicEqual(pATable.Priority, this.Priority.m_sValue, ref bDiff))
                {
                    pATable.Priority = this.Priority.m_sValue;
                }
                // A changed completion is written, and becoming completed clears the row's alert.
                if (pNativeRecord.Completed != this.Completed.m_iValue)
                {
                    if (FieldPublicEqual(pATable.Completed, this.Completed.m_iValue, ref bDiff))
                    {
                        pATable.Completed = this.Completed.m_iValue;
                    }
                    if ((1 == this.Completed.m_iValue) && FieldPublicEqual(pATable.Alert_Flag, 0, ref bDiff))
                    {
                        pATable.Alert_Flag = 0;
                    }
                }
            }
            else
            {
                // Own-owner, forced or native-less writes set every column here from this
                // appointment, with the row's RSVP of 2 forcing both flags to 0.
                if (FieldPublicEqual(pATable.App_Date, appDate, ref bDiff))
                {
                    pATable.App_Date = appDate;
                }
                if (FieldPublicEqual(pATable.Private, this.Private.m_iValue, ref bDiff))
                {
                    pATable.Private = this.Private.m_iValue;
                }
                if (FieldPublicEqual(pATable.Email_Date, MxDateTime.AddMinutes(appDate, -this.LeadEmailMinutes.m_iValue), ref bDiff))
                {
                    pATable.Email_Date = MxDateTime.AddMinutes(appDate, -this.LeadEmailMinutes.m_iValue);
                }
                if (2 != pATable.Rsvp)
                {
                    if (FieldPublicEqual(pATable.Email_Flag, this.Email.m_iValue, ref bDiff))
                    {
                        pATable.Email_Flag = this.Email.m_iValue;
                    }
                    if (FieldPublicEqual(pATable.Alert_Flag, this.Alarm.m_iValue, ref bDiff))
                    {
                        pATable.Alert_Flag = this.Alarm.m_iValue;
                    }
                }
                else
                {
                    if (FieldPublicEqual(pATable.Email_Flag, 0, ref bDiff))
                    {
                        pATable.Email_Flag = 0;
                    }
                    if (FieldPublicEqual(pATable.Alert_Flag, 0, ref bDiff))
                    {
                        pATable.Alert_Flag = 0;
                    }
                }
                if (FieldPublicEqual(pATable.Text, this.Text.m_sValue, ref bDiff))
                {
                    pATable.Text = this.Text.m_sValue;
                }
                if (FieldPublicEqual(pATable.Priority, this.Priority.m_sValue, ref bDiff))
                {
                    pATable.Priority = this.Priority.m_sValue;
                }
                if (FieldPublicEqual(pATable.Completed, this.Completed.m_iValue, ref bDiff))
                {
                    pATable.Completed = this.Completed.m_iValue;
                }
                if ((1 == this.Completed.m_iValue) && FieldPublicEqual(pATable.Alert_Flag, 0, ref bDiff))
                {
                    pATable.Alert_Flag = 0;
                }
            }
            // End and alert dates are written on every path from the start: DurationMinutes 90
            // puts End_Date 90 minutes after it, LeadMinutes 15 puts Lead_Date 15 minutes before
            // it.
            string endDate = MxDateTime.AddMinutes(appDate, this.DurationMinutes.m_iValue);
            if (FieldPublicEqual(pATable.End_Date, endDate, ref bDiff))
            {
                pATable.End_Date = endDate;
            }
            string leadDate = MxDateTime.AddMinutes(appDate, -this.LeadMinutes.m_iValue);
            if (FieldPublicEqual(pATable.Lead_Date, leadDate, ref bDiff))
            {
                pATable.Lead_Date = leadDate;
            }
            if (FieldPublicEqual(pATable.Icon_Type, this.IconType.m_iValue, ref bDiff))
            {
                pATable.Icon_Type = this.IconType.m_iValue;
            }
            // On a non-forced write, a free-text location row takes its Text from the first
            // location entry, as text.
            if (!bForceUpdate && (pATable.Owner_Type == 0x65) && (this.m_pLocations.Count > 0))
            {
                if (FieldPublicEqual(pATable.Text, this.m_pLocations[0].ToString(), ref bDiff))
                {
                    pATable.Text = this.m_pLocations[0].ToString();
                }
            }
            if (0 == this.PegboardState.m_iValue)
            {
                if (FieldPublicEqual(pATable.PegBoardState, 1, ref bDiff))
                {
                    pATable.PegBoardState = 1;
                }
            }
            else if (FieldPublicEqual(pATable.PegBoardState, 2, ref bDiff))
            {
                pATable.PegBoardState = 2;
            }
            return bDiff;
        }

        /// <summary>
        /// Moves AppTime, passed by reference, to the next occurrence of the series and returns
        /// true when that occurrence is not later than DBTime. The first step adds seven days for
        /// frequency 1, one year for frequency 4 and one day for any other value; the switch then
        /// aligns the result to the series rules.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool Diskrepancy(ref System.DateTime AppTime, System.DateTime DBTime)
        {
            int frequency = this.RecurringFrequency.m_iValue;
            if (frequency == 1)
            {
                AppTime = AppTime.AddDays(7.0);
            }
            else if (frequency != 4)
            {
                AppTime = AppTime.AddDays(1.0);
            }
            else
            {
                AppTime = AppTime.AddYears(1);
            }
            switch (this.RecurringFrequency.m_iValue)
            {
                case 0:
                    // With weekend skipping, a Friday start steps to Saturday and then on to
                    // Monday.
                    if (this.RecurringSkipWeekend.m_iValue != 0)
                    {
                        while ((AppTime.DayOfWeek == DayOfWeek.Sunday) || (AppTime.DayOfWeek == DayOfWeek.Saturday))
                        {
                            AppTime = AppTime.AddDays(1.0);
                        }
                    }
                    break;

                case 1:
                    // Weekly series first move forward to the set weekday, then add one week per
                    // RecurringOccurrences. From a Monday with day 1 and occurrences 1, the first
                    // step lands on the next Monday, which already matches, and the loop adds one
                    // more week.
                    while ((int) AppTime.DayOfWeek != this.RecurringDayOfWeek.m_iValue)
                    {
                        AppTime = AppTime.AddDays(1.0);
                    }
                    for (int i = 1; i <= this.RecurringOccurrences.m_iValue; i++)
                    {
                        AppTime = AppTime.AddDays(7.0);
                    }
                    break;

                case 2:
                    // Monthly series were stepped one day first, so the helpers search from the
                    // day after the previous occurrence.
                    this.MoveToMonthlyDay(ref AppTime);
                    break;

                case 3:
                    this.MoveToMonthlyWeekday(ref AppTime);
                    break;

                case 4:
                    // Yearly series with move-to-weekday set push a weekend date forward. Sunday
                    // becomes Monday. Saturday is pushed two days by the second check, so it also
                    // becomes Monday.
                    if (this.RecurringMoveToWeekday.m_iValue != 0)
                    {
                        if (AppTime.DayOfWeek == DayOfWeek.Sunday)
                        {
                            AppTime = AppTime.AddDays(1.0);
                        }
                        if (AppTime.DayOfWeek == DayOfWeek.Saturday)
                        {
                            AppTime = AppTime.AddDays(2.0);
                        }
                    }
                    break;
            }
            // CompareTo gives 0 or less when AppTime is at or before DBTime.
            return AppTime.CompareTo(DBTime) <= 0;
        }

        /// <summary>
        /// Moves AppTime forward to the next date of a frequency-2 series, never to a day before
        /// its current one. RecurringDayOfWeek 0 selects a day of the month, RecurringOccurrences +
        /// 1; any other value selects a weekday of the month by the same index. Each pass of the
        /// outer loop handles one month and ends at the first day of the next one when the target
        /// falls before AppTime or does not exist.
        /// </summary>
        private void MoveToMonthlyDay(ref System.DateTime AppTime)
        {
            while (true)
            {
                int daysInMonth = System.DateTime.DaysInMonth(AppTime.Year, AppTime.Month);
                if (this.RecurringDayOfWeek.m_iValue == 0)
                {
                    int occurrence = this.RecurringOccurrences.m_iValue;
                    // 31 marks the last day: AppTime moves to the month's final day, whatever the
                    // month's length.
                    if (occurrence == 31)
                    {
                        AppTime = AppTime.AddDays((double) (daysInMonth - AppTime.Day));
                        return;
                    }
                    // The target day is RecurringOccurrences + 1. With occurrences 14 the target
                    // is the 15th: from the 10th AppTime moves to the 15th, from the 20th it moves
                    // to the 1st of the next month and the loop tries again there. With
                    // occurrences 29 a month of 29 days is skipped entirely.
                    if ((daysInMonth >= occurrence + 1) && (AppTime.Day <= occurrence + 1))
                    {
                        AppTime = AppTime.AddDays((double) (this.RecurringOccurrences.m_iValue - AppTime.Day + 1));
                        return;
                    }
                    AppTime = AppTime.AddDays((double) (daysInMonth - AppTime.Day + 1));
                }
                else
                {
                    // No month has more than 23 weekdays, so any index from 23 upwards, including
                    // the 31 marker, uses the last-weekday case below.
                    if (this.RecurringOccurrences.m_iValue < 23)
                    {
                        // Counts weekdays from the 1st; the (RecurringOccurrences + 1)-th one is
                        // the target, so occurrences 0 picks the first weekday of the month.
                        int count = 0;
                        int month = AppTime.Month;
                        int day = AppTime.Day;
                        AppTime = AppTime.AddDays((double) (1 - AppTime.Day));
                        while (true)
                        {
                            if ((AppTime.DayOfWeek != DayOfWeek.Sunday) && (AppTime.DayOfWeek != DayOfWeek.Saturday))
                            {
                                count++;
                            }
                            if (count == this.RecurringOccurrences.m_iValue + 1)
                            {
                                // A target before the start day sends AppTime to the starting
                                // month's last day with the lower bound reset to 1, so the next
                                // month's target is always accepted and this jump happens at most
                                // once.
                                if (AppTime.Day >= day)
                                {
                                    return;
                                }
                                day = 1;
                                AppTime = AppTime.AddDays((double) (daysInMonth - AppTime.Day));
                            }
                            AppTime = AppTime.AddDays(1.0);
                            // The count restarts whenever the walk crosses into a new month.
                            if (AppTime.Month != month)
                            {
                                count = 0;
                                month = AppTime.Month;
                            }
                        }
                    }
                    // Last-weekday case: the month's final day, stepped back over Saturday and
                    // Sunday; if that lies before the start day, AppTime moves to the next month's
                    // 1st and the outer loop recomputes the month length.
                    int startDay = AppTime.Day;
                    AppTime = AppTime.AddDays((double) (daysInMonth - AppTime.Day));
                    while ((AppTime.DayOfWeek == DayOfWeek.Sunday) || (AppTime.DayOfWeek == DayOfWeek.Saturday))
                    {
                        AppTime = AppTime.AddDays(-1.0);
                    }
                    if (startDay <= AppTime.Day)
                    {
                        return;
                    }
                    AppTime = AppTime.AddDays((double) (daysInMonth - AppTime.Day + 1));
                }
            }
        }

        /// <summary>
        /// Moves AppTime to the next date of a frequency-3 series: the (RecurringOccurrences +
        /// 1)-th RecurringDayOfWeek of the month, or the last one when RecurringOccurrences is 4.
        /// The result is never before AppTime's current day.
        /// </summary>
        private void MoveToMonthlyWeekday(ref System.DateTime AppTime)
        {
            int day = AppTime.Day;
            int daysInMonth = System.DateTime.DaysInMonth(AppTime.Year, AppTime.Month);
            int count = 0;
            // Last-weekday mode: from the month's final day, step back to the set weekday; if that
            // is before the start day, move to the next month's 1st and repeat with its length.
            // With weekday 5, Friday, and a start on the 30th of a month whose last Friday is the
            // 27th, the search moves on to the next month.
            while (this.RecurringOccurrences.m_iValue == 4)
            {
                AppTime = AppTime.AddDays((double) (daysInMonth - AppTime.Day));
                while ((int) AppTime.DayOfWeek != this.RecurringDayOfWeek.m_iValue)
                {
                    AppTime = AppTime.AddDays(-1.0);
                }
                if (AppTime.Day >= day)
                {
                    return;
                }
                AppTime = AppTime.AddDays((double) ((daysInMonth - AppTime.Day) + 1));
                day = AppTime.Day;
                daysInMonth = System.DateTime.DaysInMonth(AppTime.Year, AppTime.Month);
            }
            int month = AppTime.Month;
            // Counting starts at the 1st: occurrences 1 with weekday 2 stops on the month's second
            // Tuesday, provided that is not before the start day.
            AppTime = AppTime.AddDays((double) (1 - AppTime.Day));
            while (true)
            {
                if ((int) AppTime.DayOfWeek == this.RecurringDayOfWeek.m_iValue)
                {
                    count++;
                }
                if (count == (this.RecurringOccurrences.m_iValue + 1))
                {
                    // A match before the start day moves the search into the next month, with the
                    // lower bound reset to 1. daysInMonth keeps the starting month's length here.
                    if (AppTime.Day >= day)
                    {
                        return;
                    }
                    AppTime = AppTime.AddDays((double) (daysInMonth - AppTime.Day));
                    day = 1;
                }
                AppTime = AppTime.AddDays(1.0);
                if (AppTime.Month != month)
                {
                    count = 0;
                    month = AppTime.Month;
                }
            }
        }

        /// <summary>
        /// Returns the field object itself, so callers can change PlanId through it.
        /// </summary>
        public MxString PlanID
        {
            get
            {
                return this.PlanId;
            }
        }

        public MxInteger PlanNum
        {
            get
            {
                return this.PlanNumber;
            }
        }

        /// <summary>
        /// Returns the current list object; Reset and CopyAppointmentValue replace it, so a
        /// reference taken before either call no longer belongs to this appointment.
        /// </summary>
        public AppMemberList Users
        {
            get
            {
                return this.m_pUsers;
            }
        }

        public AppMemberList Resources
        {
            get
            {
                return this.m_pResources;
            }
        }

        public LocationList Locations
        {
            get
            {
                return this.m_pLocations;
            }
        }

        /// <summary>
        /// The live key list that ContainsAbEntry searches, so entries added through it are seen
        /// there.
        /// </summary>
        public ArrayList AbEntryKeys
        {
            get
            {
                return this.m_pAbEntryKeys;
            }
        }

        public ArrayList AbEntryNames
        {
            get
            {
                return this.m_pAbEntryNames;
            }
        }

        public ArrayList LeadKeys
        {
            get
            {
                return this.m_pLeadKeys;
            }
        }

        /// <summary>
        /// True when the text forms of both PlanId and PlanNumber are non-empty, so the result
        /// depends on what those fields' ToString returns for an empty or zero value.
        /// </summary>
        public bool IsScheduledActionPlanAppointment
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return !string.IsNullOrEmpty(this.PlanId.ToString()) && !string.IsNullOrEmpty(this.PlanNumber.ToString());
            }
        }

        /// <summary>
        /// Builds the choices for RecurringOccurrences by frequency, each label customizable
        /// through GetCustomLabel. Frequency 1 offers 0 with its own label and 1 to 25; frequency 2
        /// offers 0 to 30 and 31 as the last-day entry; frequency 3 offers 0 to 3 and 4 as the last
        /// entry. Any other frequency returns an empty list.
        /// </summary>
        public OptionList GetRecurringOccurrencesList(MxInteger frequency)
        {
            OptionList list = new OptionList();
            // The two arrays run in parallel with 31 entries each: label key and default text for
            // indexes 0 to 30.
            string[] labelKeys = new string[] {
                ar.coe(7083), ar.coe(6984), ar.coe(7013), ar.coe(6914), ar.coe(6848), ar.coe(6877), ar.coe(6906), ar.coe(6807),
                ar.coe(6836), ar.coe(6737), ar.coe(6768), ar.coe(6671), ar.coe(6702), ar.coe(6605), ar.coe(6636), ar.coe(6539),
                ar.coe(6570), ar.coe(6473), ar.coe(6504), ar.coe(6407), ar.coe(6438), ar.coe(6341), ar.coe(6372), ar.coe(6275),
                ar.coe(6306), ar.coe(6209), ar.coe(6240), ar.coe(6271), ar.coe(6174), ar.coe(6205), ar.coe(8156)
            };
            string[] defaultLabels = new string[] {
                ar.coe(6980), ar.coe(7009), ar.coe(7038), ar.coe(6939), ar.coe(6873), ar.coe(6902), ar.coe(6803), ar.coe(6832),
                ar.coe(6733), ar.coe(6763), ar.coe(6666), ar.coe(6697), ar.coe(6600), ar.coe(6631), ar.coe(6534), ar.coe(6565),
                ar.coe(6468), ar.coe(6499), ar.coe(6402), ar.coe(6433), ar.coe(6336), ar.coe(6367), ar.coe(6398), ar.coe(6301),
                ar.coe(6332), ar.coe(6235), ar.coe(6266), ar.coe(6169), ar.coe(6200), ar.coe(8151), ar.coe(8182)
            };
            // The last-entry label pair serves both 31 for frequency 2 and 4 for frequency 3, the
            // markers MoveToMonthlyDay and MoveToMonthlyWeekday test for.
            string lastKey = ar.coe(6943);
            string lastLabel = ar.coe(6971);
            switch (frequency.m_iValue)
            {
                case 1:
                    this.AddOption(list, 0, ar.coe(8187), ar.coe(8088));
                    for (int index = 1; index <= 25; index++)
                    {
                        this.AddOption(list, index, labelKeys[index], defaultLabels[index]);
                    }
                    break;

                case 2:
                    for (int index = 0; index <= 30; index++)
                    {
                        this.AddOption(list, index, labelKeys[index], defaultLabels[index]);
                    }
                    this.AddOption(list, 31, lastKey, lastLabel);
                    break;

                case 3:
                    for (int index = 0; index <= 3; index++)
                    {
                        this.AddOption(list, index, labelKeys[index], defaultLabels[index]);
                    }
                    this.AddOption(list, 4, lastKey, lastLabel);
                    break;
            }
            return list;
        }

        /// <summary>
        /// Frequency 2 gets two choices, 0 and 1, matching MoveToMonthlyDay's test of zero against
        /// non-zero; frequencies 1 and 3 get seven, 0 to 6, in the (int)DayOfWeek order where 0 is
        /// Sunday. Other frequencies get an empty list.
        /// </summary>
        public OptionList GetRecurringDayOfWeekList(MxInteger frequency)
        {
            OptionList list = new OptionList();
            int value = frequency.m_iValue;
            if (value == 2)
            {
                this.AddOption(list, 0, ar.coe(8094), ar.coe(8115));
                this.AddOption(list, 1, ar.coe(8119), ar.coe(8012));
            }
            else if ((value == 1) || (value == 3))
            {
                this.AddOption(list, 0, ar.coe(8020), ar.coe(8044));
                this.AddOption(list, 1, ar.coe(8051), ar.coe(7947));
                this.AddOption(list, 2, ar.coe(7954), ar.coe(7979));
                this.AddOption(list, 3, ar.coe(7987), ar.coe(7886));
                this.AddOption(list, 4, ar.coe(7896), ar.coe(7922));
                this.AddOption(list, 5, ar.coe(7931), ar.coe(7827));
                this.AddOption(list, 6, ar.coe(7834), ar.coe(7860));
            }
            return list;
        }

        /// <summary>
        /// Plan key built from the text of PlanId and PlanNumber through ComposeActionPlanKey.
        /// </summary>
        public string GetActionPlanKey()
        {
            return ComposeActionPlanKey(this.PlanId.ToString(), this.PlanNumber.ToString());
        }

        /// <summary>
        /// Non-empty only when EntityType is 1, as ComposeAssociatedEntryKey builds a key for no
        /// other type.
        /// </summary>
        public string GetActionPlanAssociatedEntryKey()
        {
            int entityType = this.EntityType.m_iValue;
            return ComposeAssociatedEntryKey(this.MasterId.ToString(), this.MasterNumber.ToString(), entityType);
        }

        /// <summary>
        /// Looks the key up in the shared strings customized for this address book and user,
        /// fetching the table twice, and falls back to defaultText when the entry is null.
        /// </summary>
        private string GetCustomLabel(string key, string defaultText)
        {
            if (MxAbObject.GetCustomizedSharedStrings(this.m_AddrBookKey, this.m_CustomizationUserId)[key] != null)
            {
                return MxAbObject.GetCustomizedSharedStrings(this.m_AddrBookKey, this.m_CustomizationUserId)[key];
            }
            return defaultText;
        }

        /// <summary>
        /// The stored value is the decimal text of value and the shown text is the customized label
        /// or its default.
        /// </summary>
        private void AddOption(OptionList list, int value, string key, string defaultText)
        {
            Option option = new Option(0);
            option.m_sDisplayVal = this.GetCustomLabel(key, defaultText);
            option.m_sFieldVal = Convert.ToString(value);
            list.Add(option);
        }
    }
}
