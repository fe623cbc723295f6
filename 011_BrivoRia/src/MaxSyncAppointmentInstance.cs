/*
 * Converts one Outlook calendar appointment between the Outlook interop object model and an XML
 * element, including its recurrence pattern and per-occurrence exceptions, and writes changes back
 * into Outlook. An instance is built either from an AppointmentItem or from XML. Exceptions become
 * child instances of the same class, held in iExceptions and pointing back to their master.
 * Render2XML checks and serialises an instance, and Apply creates, updates or deletes the matching
 * Outlook item and then its exceptions. Stored times are UTC and become local time only at the
 * Outlook boundary, where the pattern's time zone offset is applied in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using System.Xml;
using System.Runtime.InteropServices;

namespace BrivoRia
{
    /// <summary>
    /// IsNew, IsDeleted and the XML read and write helpers are used here without being declared in
    /// this class, so they come from MaxSyncInstance.
    /// </summary>
    public class MaxSyncAppointmentInstance : MaxSyncInstance
    {
        /// <summary>
        /// Format for every time written to XML: 24-hour clock, second precision and no zone
        /// marker, so the text is UTC only by this class's convention. Milliseconds are dropped, so
        /// a start at 09:00:00.500 renders as 09:00:00.
        /// </summary>
        private const string DATETIME_MASK = "yyyy-MM-dd HH:mm:ss";
        //Appointment properties
        private const string XMLFIELD_SUBJECT = "Subject";
        private const string XMLFIELD_LOCATION = "Location";
        private const string XMLFIELD_START = "Start";
        private const string XMLFIELD_END = "End";
        private const string XMLFIELD_REMINDER_MINUTES_BEFORE = "ReminderMinutes";
        private const string XMLFIELD_REMINDER_SET = "ReminderSet";
        private const string XMLFIELD_IS_PRIVATE = "Private";
        private const string XMLFIELD_MEETING_STATUS = "MeetingStatus";
        private const string XMLFIELD_RESPONSE_STATUS = "ResponseStatus";
        private const string XMLFIELD_IMPORTANCE = "Importance";
        private const string XMLFIELD_BODY = "Body";
        private const string XMLFIELD_TIMEZONEID = "TZId";
        //Recurring Appointment specific settings
        private const string XMLFIELD_IS_RECURRING = "Recurring";
        private const string XMLFIELD_REC_START = "RecStart";
        private const string XMLFIELD_REC_END = "RecEnd";
        private const string XMLFIELD_REC_PATTERN_RECTYPE = "RecType";
        private const string XMLFIELD_REC_PATTERN_INTERVAL = "Interval";
        private const string XMLFIELD_REC_PATTERN_DAYMASK = "DayMask";
        private const string XMLFIELD_REC_PATTERN_DAYOFMONTH = "DayOfMonth";
        private const string XMLFIELD_REC_PATTERN_MONTHOFYEAR = "MonthOfYear";
        private const string XMLFIELD_REC_PATTERN_INSTANCE = "Instance";
        private const string XMLFIELD_REC_PATTERN_OCCURRENCES = "Occurrences";
        //Exception specific settings
        private const string XMLFIELD_EXCEPTION = "Exception";
        private const string XML_ATTRIBUTE_ORIGINALTIME = "OriginalTime";
        //All day settings
        private const string XML_FIELD_ALLDAYEVENT = "AllDayEvent";

        //Appointment specific settings
        public string EntryId { get; private set; }
        /// <summary>
        /// For an ordinary item OriginalTime equals StartTime. For an exception it is the slot in
        /// the series that the exception replaces, and ApplyException uses it to find the
        /// occurrence.
        /// </summary>
        public DateTime StartTime { get; private set; }
        public DateTime OriginalTime { get; private set; }
        public DateTime EndTime { get; private set; }
        /// <summary>
        /// Expected end of the replaced slot. Render2XML compares it with EndTime to decide whether
        /// an exception changed its end.
        /// </summary>
        public DateTime OriginalEndTime { get; private set; }
        /// <summary>
        /// Series bounds in UTC. When the pattern has no end date, RecEndTime is set equal to
        /// RecStartTime, and Apply reads that equality back as no end date.
        /// </summary>
        public DateTime RecStartTime { get; private set; }
        public DateTime RecEndTime { get; private set; }
        public string Location { get; private set; }
        public string Subject { get; private set; }
        public string Body { get; private set; }
        public int ReminderMinutes { get; private set; }
        public bool ReminderSet { get; private set; }
        public OlSensitivity Sensitivity { get; private set; }
        public OlMeetingStatus MeetingStatus { get; private set; }
        public OlResponseStatus ResponseStatus { get; private set; }
        public OlImportance Importance { get; private set; }
        public bool AllDayEvent { get; private set; }
        public bool IsException { get; private set; }
        public bool IsRecurring { get; private set; }
        public OlRecurrenceType RecurrenceType { get; private set; }
        public int Interval { get; private set; }
        public OlDaysOfWeek DayOfWeekMask { get; private set; }
        public int DayOfMonth { get; private set; }
        public int MonthOfYear { get; private set; }
        public int Instance { get; private set; }
        /// <summary>
        /// Occurrence count after subtracting deleted exceptions. It is 0 when the pattern has no
        /// end date or the subtraction went negative.
        /// </summary>
        public int Occurrences { get; private set; }

        /// <summary>
        /// Joins the calendar day of date with the clock time of time and drops milliseconds. The
        /// result has DateTimeKind Unspecified, so a later ToUniversalTime treats it as local time.
        /// Example: day D at 00:00 with 14:30:20.750 gives day D at 14:30:20.
        /// </summary>
        public static DateTime CombineDateAndTime(DateTime date, DateTime time)
        {
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second);
        }

        /// <summary>
        /// Exception instances of a recurring master, each built with this as its master.
        /// AddRecurrencePattern or Init(XmlElement) fills the list, and Render2XML and Apply read
        /// it.
        /// </summary>
        List<MaxSyncAppointmentInstance> iExceptions = new List<MaxSyncAppointmentInstance>();

        /// <summary>
        /// Null for a master or single item and set for exceptions. The Outlook constructor expands
        /// a recurrence pattern only when this is null, so exceptions never read a series of their
        /// own.
        /// </summary>
        private MaxSyncAppointmentInstance iMasterIntance;

        /// <summary>
        /// Common start for the two Outlook-based constructors. IsRecurring starts false, and only
        /// AddRecurrencePattern sets it to true on this path.
        /// </summary>
        private MaxSyncAppointmentInstance(MaxSyncAppointmentInstance MasterInstance)
        {
            iMasterIntance = MasterInstance;
            this.IsRecurring = false;
        }

        /// <summary>
        /// Builds an exception from an Outlook recurrence exception. MasterInstance must already
        /// have StartTime and EndTime set, because both branches derive times from them.
        /// </summary>
        private MaxSyncAppointmentInstance(MaxSyncAppointmentInstance MasterInstance,Microsoft.Office.Interop.Outlook.Exception exception)
            :this(MasterInstance)
        {
            this.IsException = true;
            if (exception.Deleted)
            {
                this.IsDeleted = true;
                // The slot of a deleted occurrence is rebuilt from its original day plus the
                // master's local start clock time, then converted to UTC. Example: a master
                // starting at 09:00 local and a deletion on day D give D 09:00 local, expressed in
                // UTC.
                this.OriginalTime = CombineDateAndTime(exception.OriginalDate.Date, MasterInstance.StartTime.ToLocalTime()).ToUniversalTime();
                // If reading AppointmentItem from the deleted exception throws, the catch uses the
                // master's duration instead. Example: a 09:00 to 10:30 master puts OriginalEndTime
                // 90 minutes after OriginalTime.
                try
                {
                    this.OriginalEndTime = this.OriginalTime.AddMinutes(exception.AppointmentItem.Duration);
                }
                catch(System.Exception)
                {
                    TimeSpan ts = MasterInstance.EndTime - MasterInstance.StartTime;
                    this.OriginalEndTime = this.OriginalTime.AddMinutes(ts.TotalMinutes);
                    Logger.Log("Cannot get AppointmentItem from Outlook.Exception, use MaxSyncAppointmentInstance to calcualte EndTime.");
                }
            }
            else
            {
                // A modified occurrence takes its current fields from its own item. Init also sets
                // OriginalTime to the new start, so the next line overwrites it with the original
                // slot.
                Init(exception.AppointmentItem);
                this.OriginalTime = exception.OriginalDate.ToUniversalTime();
                // The expected end is the original slot plus the master's length. A moved
                // exception that keeps its duration therefore differs from its slot in both start
                // and end by the same amount.
                this.OriginalEndTime = this.OriginalTime + (MasterInstance.EndTime - MasterInstance.StartTime);
            }
        }

        /// <summary>
        /// Builds an instance from an Outlook item. Pass null as MasterInstance for a top-level
        /// item so that a recurring item also reads its pattern and exceptions.
        /// </summary>
        public MaxSyncAppointmentInstance(MaxSyncAppointmentInstance MasterInstance, Microsoft.Office.Interop.Outlook.AppointmentItem OutlookApp)
            :this(MasterInstance)
        {
            this.IsException = false;
            Init(OutlookApp);
            // Init has already run, which matters because the exceptions built inside
            // AddRecurrencePattern read this instance's StartTime and EndTime.
            if (OutlookApp.IsRecurring && iMasterIntance == null)
            {
                Microsoft.Office.Interop.Outlook.RecurrencePattern rp = OutlookApp.GetRecurrencePattern();
                try
                {
                    int TZoffset = 0;
                    if (!OutlookApp.AllDayEvent)
                    {
                        // Minutes between the item's start in local time and its start in its own
                        // start time zone; all-day items keep 0. Example: a Start of 10:00 and a
                        // StartInStartTimeZone of 09:00 give 60.
                        TZoffset = (int)(OutlookApp.Start - OutlookApp.StartInStartTimeZone).TotalMinutes;
                    }
                    // The pattern's date and clock time are joined, shifted by the offset into
                    // local time, and then converted to UTC. Apply subtracts the same offset when
                    // it writes the pattern back.
                    this.RecStartTime = CombineDateAndTime(rp.PatternStartDate, rp.StartTime).AddMinutes(TZoffset).ToUniversalTime();
                    if (rp.NoEndDate)
                    {
                        this.RecEndTime = this.RecStartTime;
                    }
                    else
                    {
                        this.RecEndTime = CombineDateAndTime(rp.PatternEndDate, rp.EndTime).AddMinutes(TZoffset).ToUniversalTime();
                    }
                    this.AddRecurrencePattern(rp);
                }
                finally
                {
                    // The pattern is a COM object and is released even if reading from it throws;
                    // the other Outlook objects in this class are handled the same way.
                    if (System.Runtime.InteropServices.Marshal.IsComObject(rp)) System.Runtime.InteropServices.Marshal.ReleaseComObject(rp);
                }
            }
        }

        /// <summary>
        /// Builds a top-level instance from an XML element; any Exception elements inside it become
        /// its exceptions.
        /// </summary>
        public MaxSyncAppointmentInstance(XmlElement xml)
        {
            iMasterIntance = null;
            this.IsException = false;
            Init(xml);
        }

        /// <summary>
        /// Builds an exception from an Exception XML element. A deleted exception carries only its
        /// OriginalTime. Otherwise its times, subject, location and reminder fields are read, and
        /// absent reminder fields fall back to the master's values, which Init(XmlElement) has set
        /// before it creates exceptions.
        /// </summary>
        public MaxSyncAppointmentInstance(MaxSyncAppointmentInstance MasterInstance, XmlElement xml)
        {
            iMasterIntance = MasterInstance;
            this.IsException = true;
            this.IsDeleted = GetBoolAttribute(xml, XML_ATTRIBUTE_DELETED);
            this.OriginalTime = GetDateTimeAttribute(xml, XML_ATTRIBUTE_ORIGINALTIME);
            if (!this.IsDeleted)
            {
                this.StartTime = GetXmlFieldDateTimeValue(xml, XMLFIELD_START);
                this.EndTime = GetXmlFieldDateTimeValue(xml, XMLFIELD_END);
                this.Subject = GetXmlFieldStringValue(xml, XMLFIELD_SUBJECT);
                this.Location = GetXmlFieldStringValue(xml, XMLFIELD_LOCATION);
                if (GetXmlFieldStringValue(xml, XMLFIELD_REMINDER_MINUTES_BEFORE) == null)
                {
                    this.ReminderMinutes = MasterInstance.ReminderMinutes;
                }
                else
                {
                    this.ReminderMinutes = GetXmlFieldIntValue(xml, XMLFIELD_REMINDER_MINUTES_BEFORE);
                }
                if (GetXmlFieldStringValue(xml, XMLFIELD_REMINDER_SET) == null)
                {
                    this.ReminderSet = MasterInstance.ReminderSet;
                }
                else
                {
                    this.ReminderSet = GetXmlFieldBoolValue(xml, XMLFIELD_REMINDER_SET);
                }
            }
        }

        /// <summary>
        /// Copies the common fields from an Outlook item and converts its local Start and End to
        /// UTC.
        /// </summary>
        private void Init(Microsoft.Office.Interop.Outlook.AppointmentItem OutlookApp)
        {
            //IMPORTANT: All date/time fields are in UTC...
            this.EntryId = OutlookApp.EntryID;
            // Outlook's all-day end is the midnight after the last day, so subtracting one second
            // keeps EndTime inside the last day. Example: a one-day event from midnight to the
            // next midnight becomes 00:00:00 to 23:59:59, and Apply adds the day back.
            if (OutlookApp.AllDayEvent)
            {
                this.StartTime = this.OriginalTime = OutlookApp.Start.ToUniversalTime();
                this.EndTime = OutlookApp.End.ToUniversalTime().AddSeconds(-1);
            }
            else
            {
                this.StartTime = this.OriginalTime = OutlookApp.Start.ToUniversalTime();
                this.EndTime = OutlookApp.End.ToUniversalTime();
            }
            this.Location = OutlookApp.Location;
            this.Subject = OutlookApp.Subject;
            this.Body = OutlookApp.Body;
            this.ReminderMinutes = OutlookApp.ReminderMinutesBeforeStart;
            this.ReminderSet = OutlookApp.ReminderSet;
            this.Sensitivity = OutlookApp.Sensitivity;
            // Meeting and response status are not read from Outlook, so every item read here
            // reports a non-meeting with no response.
            this.MeetingStatus = OlMeetingStatus.olNonMeeting;
            this.ResponseStatus = OlResponseStatus.olResponseNone;
            this.Importance = OutlookApp.Importance;
            this.AllDayEvent = OutlookApp.AllDayEvent;
        }

        /// <summary>
        /// Looks up the occurrence of the series that starts at the given UTC time, converting it
        /// to local time first. Any failure, such as no occurrence at that time, is swallowed and
        /// returns null, which ApplyException treats as nothing to update.
        /// </summary>
        private AppointmentItem GetOccurrence(RecurrencePattern recurPattern, DateTime UTC)
        {
            AppointmentItem app = null;
            try
            {
                app = recurPattern.GetOccurrence(UTC.ToLocalTime());
            }
            catch (System.Exception) {}
            return app;
        }

        /// <summary>
        /// Copies the pattern fields and builds one child instance per Outlook exception. Each
        /// exception COM object is released after use, and the exceptions collection is released at
        /// the end.
        /// </summary>
        private void AddRecurrencePattern(RecurrencePattern recurPattern)
        {
            this.IsRecurring = true;
            this.RecurrenceType = recurPattern.RecurrenceType;
            this.Interval = recurPattern.Interval;
            this.DayOfWeekMask = recurPattern.DayOfWeekMask;
            this.DayOfMonth = recurPattern.DayOfMonth;
            this.MonthOfYear = recurPattern.MonthOfYear;
            this.Instance = recurPattern.Instance;
            this.Occurrences = recurPattern.Occurrences;
            try
            {
                foreach (Microsoft.Office.Interop.Outlook.Exception exception in recurPattern.Exceptions)
                {
                    try
                    {
                        // Each deleted occurrence lowers the count. Example: 10 occurrences with 2
                        // deleted leave Occurrences at 8.
                        if (exception.Deleted) Occurrences--;
                        this.iExceptions.Add(new MaxSyncAppointmentInstance(this, exception));
                    }
                    finally
                    {
                        if (Marshal.IsComObject(exception)) Marshal.ReleaseComObject(exception);
                    }
                }
            }
            finally
            {
                if (Marshal.IsComObject(recurPattern.Exceptions)) Marshal.ReleaseComObject(recurPattern.Exceptions);
            }
            // For an open-ended pattern, and for any negative result of the subtraction, the count
            // is written as 0.
            if (this.Occurrences < 0 || recurPattern.NoEndDate)
            {
                this.Occurrences = 0;
            }
        }

        //All DateTime fields are in UTC
        private void Init(XmlElement xml)
        {
            //Common for all objects
            this.EntryId = xml.GetAttribute("Id").Trim();
            // The new and deleted flags decide in Apply whether an item is created, looked up or
            // removed.
            this.IsNew = GetBoolAttribute(xml, XML_ATTRIBUTE_NEW);
            this.IsDeleted = GetBoolAttribute(xml, XML_ATTRIBUTE_DELETED);
            // OriginalTime starts equal to StartTime, as it does for items built from Outlook.
            this.StartTime = this.OriginalTime = GetXmlFieldDateTimeValue(xml, XMLFIELD_START);
            this.EndTime = GetXmlFieldDateTimeValue(xml, XMLFIELD_END);
            this.Subject = GetXmlFieldStringValue(xml, XMLFIELD_SUBJECT);
            this.Location = GetXmlFieldStringValue(xml, XMLFIELD_LOCATION);
            this.Body = GetXmlFieldStringValue(xml, XMLFIELD_BODY);
            this.ReminderMinutes = GetXmlFieldIntValue(xml, XMLFIELD_REMINDER_MINUTES_BEFORE);
            this.ReminderSet = GetXmlFieldBoolValue(xml, XMLFIELD_REMINDER_SET);
            // Only a private flag is carried. Render2XML writes true for any sensitivity other
            // than normal, so personal or confidential items come back as private.
            this.Sensitivity = GetXmlFieldBoolValue(xml, XMLFIELD_IS_PRIVATE) == true ? OlSensitivity.olPrivate : OlSensitivity.olNormal;
            // Enum values travel as their integer codes, matching the int casts in Render2XML.
            this.MeetingStatus = (OlMeetingStatus)GetXmlFieldIntValue(xml, XMLFIELD_MEETING_STATUS);
            this.ResponseStatus = (OlResponseStatus)GetXmlFieldIntValue(xml, XMLFIELD_RESPONSE_STATUS);
            this.Importance = (OlImportance)GetXmlFieldIntValue(xml, XMLFIELD_IMPORTANCE);
            this.AllDayEvent = GetXmlFieldBoolValue(xml, XML_FIELD_ALLDAYEVENT);
            //Applicable only for recurring objects
            this.IsRecurring = GetXmlFieldBoolValue(xml, XMLFIELD_IS_RECURRING);
            // Pattern fields and exceptions are read only when the Recurring field is true.
            if (this.IsRecurring)
            {
                this.RecStartTime = GetXmlFieldDateTimeValue(xml, XMLFIELD_REC_START);
                this.RecEndTime = GetXmlFieldDateTimeValue(xml, XMLFIELD_REC_END);
                this.RecurrenceType = (OlRecurrenceType)GetXmlFieldIntValue(xml, XMLFIELD_REC_PATTERN_RECTYPE);
                this.Interval = GetXmlFieldIntValue(xml, XMLFIELD_REC_PATTERN_INTERVAL);
                this.DayOfWeekMask = (OlDaysOfWeek)GetXmlFieldIntValue(xml, XMLFIELD_REC_PATTERN_DAYMASK);
                this.DayOfMonth = GetXmlFieldIntValue(xml, XMLFIELD_REC_PATTERN_DAYOFMONTH);
                this.MonthOfYear = GetXmlFieldIntValue(xml, XMLFIELD_REC_PATTERN_MONTHOFYEAR);
                this.Instance = GetXmlFieldIntValue(xml, XMLFIELD_REC_PATTERN_INSTANCE);

                // GetElementsByTagName matches Exception elements at any depth below this element.
                // They are read after the reminder fields so that the exception constructor can
                // fall back to those values.
                XmlNodeList exceptions = xml.GetElementsByTagName(XMLFIELD_EXCEPTION);
                foreach (XmlNode node in exceptions)
                {
                    this.iExceptions.Add(new MaxSyncAppointmentInstance(this, (XmlElement)node));
                }
            }
        }

        //All DateTime fields are in UTC
        public bool Render2XML(XmlDocument xml, XmlElement node)
        {
            // Writes this instance into node and returns false when the item is to be skipped. The
            // Id and common fields are appended before the checks below, so on a false return the
            // node already holds them.
            node.SetAttribute("Id", this.EntryId);
            //Render common properties
            RenderProperty2Xml(xml, node, XMLFIELD_TIMEZONEID, TimeZone.CurrentTimeZone.StandardName);
            RenderProperty2Xml(xml, node, XMLFIELD_START, this.StartTime.ToString(DATETIME_MASK));
            RenderProperty2Xml(xml, node, XMLFIELD_END, this.EndTime.ToString(DATETIME_MASK));
            RenderProperty2Xml(xml, node, XMLFIELD_SUBJECT, this.Subject);
            RenderProperty2Xml(xml, node, XMLFIELD_LOCATION, this.Location);
            RenderProperty2Xml(xml, node, XMLFIELD_BODY, this.Body);
            RenderProperty2Xml(xml, node, XMLFIELD_REMINDER_MINUTES_BEFORE, this.ReminderMinutes.ToString());
            RenderProperty2Xml(xml, node, XMLFIELD_REMINDER_SET, this.ReminderSet.ToString());
            RenderProperty2Xml(xml, node, XMLFIELD_IS_PRIVATE, (this.Sensitivity == OlSensitivity.olNormal) ? false.ToString() : true.ToString());
            RenderProperty2Xml(xml, node, XMLFIELD_MEETING_STATUS, ((int)this.MeetingStatus).ToString());
            RenderProperty2Xml(xml, node, XMLFIELD_RESPONSE_STATUS, ((int)this.ResponseStatus).ToString());
            RenderProperty2Xml(xml, node, XMLFIELD_IMPORTANCE, ((int)this.Importance).ToString());
            RenderProperty2Xml(xml, node, XML_FIELD_ALLDAYEVENT, this.AllDayEvent.ToString());
            // Items with no EntryId or Subject, with an end before the start, or with a negative
            // reminder that is set are logged and rejected before any recurrence data is written.
            if (string.IsNullOrEmpty(this.EntryId))
            {
                Logger.Log(string.Format("Skipped: Appointment starting {0} does not have an EntryId.", this.StartTime.ToString(DATETIME_MASK)));
                return false;
            }
            if (string.IsNullOrEmpty(this.Subject))
            {
                Logger.Log(string.Format("Skipped: Appointment starting {0} has a blank Subject.", this.StartTime.ToString(DATETIME_MASK)));
                return false;
            }
            if (this.StartTime > this.EndTime)
            {
                Logger.Log(string.Format("Skipped: Appointment starting {0} has an end time before start time.", this.StartTime.ToString(DATETIME_MASK)));
                return false;
            }
            if (this.ReminderSet && this.ReminderMinutes < 0)
            {
                Logger.Log(string.Format("Skipped: Appointment starting {0} has a negative Reminder time.", this.StartTime.ToString(DATETIME_MASK)));
                return false;
            }

            //Render recurrence specific properties
            RenderProperty2Xml(xml, node, XMLFIELD_IS_RECURRING, this.IsRecurring.ToString());
            if(this.IsRecurring)
            {
                // Weekly patterns pass only with a single-day mask, with Interval 0, or with
                // Interval 1 and exactly the 0x3E mask; any other mask rejects the whole item.
                // Example: a mask of 0x03 has two bits set and fails.
                if (this.RecurrenceType == OlRecurrenceType.olRecursWeekly)
                {
                    UInt32 dayMask = (UInt32)DayOfWeekMask;
                    bool supported = (dayMask == 0x00000001) || (dayMask == 0x00000002) || (dayMask == 0x00000004) || (dayMask == 0x00000008) || (dayMask == 0x00000010) || (dayMask == 0x00000020) || (dayMask == 0x00000040) || (Interval == 0) || ((Interval == 1) && (dayMask == 0x0000003E));
                    if (!supported)
                    {
                        Logger.Log(string.Format("Skipped: Weekly appointment starting {0} has a multiple-day recurrence pattern that is not supported by Valraria.", this.StartTime.ToString(DATETIME_MASK)));
                        return false;
                    }
                }
                RenderProperty2Xml(xml, node, XMLFIELD_REC_START, this.RecStartTime.ToString(DATETIME_MASK));
                RenderProperty2Xml(xml, node, XMLFIELD_REC_END, this.RecEndTime.ToString(DATETIME_MASK));
                RenderProperty2Xml(xml, node, XMLFIELD_REC_PATTERN_RECTYPE, ((int)this.RecurrenceType).ToString());
                RenderProperty2Xml(xml, node, XMLFIELD_REC_PATTERN_INTERVAL, this.Interval.ToString());
                RenderProperty2Xml(xml, node, XMLFIELD_REC_PATTERN_DAYMASK, ((int)this.DayOfWeekMask).ToString());
                RenderProperty2Xml(xml, node, XMLFIELD_REC_PATTERN_DAYOFMONTH, this.DayOfMonth.ToString());
                RenderProperty2Xml(xml, node, XMLFIELD_REC_PATTERN_MONTHOFYEAR, this.MonthOfYear.ToString());
                RenderProperty2Xml(xml, node, XMLFIELD_REC_PATTERN_INSTANCE, this.Instance.ToString());
                RenderProperty2Xml(xml, node, XMLFIELD_REC_PATTERN_OCCURRENCES, this.Occurrences.ToString());

                // Each exception gets an Exception element keyed by its original slot. Start and
                // End are always written into it, but the element is appended only if the
                // occurrence is deleted or differs from its slot or from the master; otherwise it
                // is dropped.
                foreach (MaxSyncAppointmentInstance instance in this.iExceptions)
                {
                    bool changed = false;
                    XmlElement exception = xml.CreateElement(XMLFIELD_EXCEPTION);
                    exception.SetAttribute(XML_ATTRIBUTE_ORIGINALTIME, instance.OriginalTime.ToString(DATETIME_MASK));
                    if (instance.IsDeleted)
                    {
                        exception.SetAttribute(XML_ATTRIBUTE_DELETED, instance.IsDeleted.ToString());
                        changed = true;
                    }
                    else
                    {
                        // Example: an occurrence moved from 09:00 to 10:00 UTC differs from
                        // OriginalTime and is kept even if nothing else changed.
                        if (instance.StartTime != instance.OriginalTime) changed = true;
                        if (instance.EndTime != instance.OriginalEndTime) changed = true;
                        //Render rest of optional secondary fields
                        RenderProperty2Xml(xml, exception, XMLFIELD_START, instance.StartTime.ToString(DATETIME_MASK));
                        RenderProperty2Xml(xml, exception, XMLFIELD_END, instance.EndTime.ToString(DATETIME_MASK));
                        // Subject, location and reminder fields are written only when they differ
                        // from the master, which matches the fallback to the master's values when
                        // they are read back.
                        if (instance.Subject != this.Subject)
                        {
                            RenderProperty2Xml(xml, exception, XMLFIELD_SUBJECT, instance.Subject);
                            changed = true;
                        }
                        if (instance.Location != this.Location)
                        {
                            RenderProperty2Xml(xml, exception, XMLFIELD_LOCATION, instance.Location);
                            changed = true;
                        }
                        if (instance.ReminderMinutes != this.ReminderMinutes)
                        {
                            RenderProperty2Xml(xml, exception, XMLFIELD_REMINDER_MINUTES_BEFORE, instance.ReminderMinutes.ToString());
                            changed = true;
                        }
                        if (instance.ReminderSet != this.ReminderSet)
                        {
                            RenderProperty2Xml(xml, exception, XMLFIELD_REMINDER_SET, instance.ReminderSet.ToString());
                            changed = true;
                        }
                    }
                    if (changed) node.AppendChild(exception);
                }
            }
            return true;
        }

        //All DateTime fields are in UTC
        public void Apply(Microsoft.Office.Interop.Outlook._Application Application)
        {
            // Writes this instance into Outlook. A new item is created; otherwise the existing one
            // is looked up by EntryId. If the lookup throws, the error is logged, and if no
            // appointment results the method returns without changes.
            AppointmentItem app = null;
            if (this.IsNew) app = (AppointmentItem)Application.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olAppointmentItem);
            else
            {
                Microsoft.Office.Interop.Outlook.NameSpace ns = Application.GetNamespace("MAPI");
                try
                {
                    app = ns.GetItemFromID(this.EntryId, System.Reflection.Missing.Value) as AppointmentItem;
                }
                catch (System.Exception ex)
                {
                    Logger.Log(string.Format("Unable to find '{0}' apointment to Outlook. Error:\r\n{1}\r\n{2}", this.Subject, ex.Message, ex.StackTrace));
                }
            }
            if (app == null) return;
            try
            {
                // Deletion removes the whole item, and the finally block still releases it.
                if (IsDeleted)
                {
                    app.Delete();
                    Logger.Log(string.Format("Delete appointment '{0}' from Outlook", this.Subject));
                    return;
                }
                // AllDayEvent is changed only on non-recurring items; recurring ones keep the
                // value Outlook already has.
                if(!app.IsRecurring) app.AllDayEvent = this.AllDayEvent;
                int duration;
                // Existing recurring items keep the times set by the pattern below. Only single or
                // new items get Start and End set directly.
                if (!app.IsRecurring || this.IsNew)
                {
                    if (this.AllDayEvent)
                    {
                        // The EndTime of an all-day item is one second before midnight, so the
                        // truncated day count plus one restores the length. Example: 00:00:00 to
                        // 23:59:59 is 0.99998 days, which truncates to 0, and adding 1 gives a
                        // one-day event.
                        duration = (int)((this.EndTime - this.StartTime).TotalDays) + 1;
                        app.Start = this.StartTime.ToLocalTime();
                        app.End = this.StartTime.ToLocalTime().AddDays(duration);
                    }
                    else
                    {
                        app.Start = this.StartTime.ToLocalTime();
                        app.End = this.EndTime.ToLocalTime();
                    }
                }
                app.Subject = this.Subject;
                app.Location = this.Location;
                app.Body = this.Body;
                app.ReminderMinutesBeforeStart = this.ReminderMinutes;
                app.ReminderSet = this.ReminderSet;
                app.Sensitivity = this.Sensitivity;
                // Meeting status is written only when the item is created.
                if(this.IsNew) app.MeetingStatus = this.MeetingStatus;
                app.Importance = this.Importance;

                if (app.IsRecurring && !this.IsRecurring)
                {
                    //This is a switch from Recurring to single, must clear recurrance and 
                    //set the Subject, .Start, and .End properties.
                    Microsoft.Office.Interop.Outlook.RecurrencePattern recurPattern = app.GetRecurrencePattern();
                    try
                    {
                        //Check for NOEndDate setting before clearning recurrance pattern so that AllDayEvent is not set
                        if (!recurPattern.NoEndDate)
                        {
                            app.ClearRecurrencePattern();
                            app.Start = this.StartTime.ToLocalTime();
                            app.End = this.EndTime.ToLocalTime();
                        }
                    }
                    finally
                    {
                        if (Marshal.IsComObject(recurPattern)) Marshal.ReleaseComObject(recurPattern);
                    }
                }
                else if (this.IsRecurring)
                {
                    Microsoft.Office.Interop.Outlook.RecurrencePattern recurPattern = app.GetRecurrencePattern();
                    int TZoffset = 0;
                    // The same offset as in the Outlook constructor, but subtracted, which turns
                    // the stored local start back into the clock time of the start time zone.
                    // Example: an offset of 60 turns a local 10:00 into 09:00.
                    if(!this.AllDayEvent) TZoffset = (int)(app.Start - app.StartInStartTimeZone).TotalMinutes;
                    try
                    {
                        if (recurPattern.RecurrenceType != this.RecurrenceType)
                        {
                            recurPattern.RecurrenceType = this.RecurrenceType;
                        }
                        // Only weekly and nth-day patterns take a day mask, and each of the other
                        // fields below is set only for the types that use it.
                        if ((this.RecurrenceType == OlRecurrenceType.olRecursWeekly) ||
                            (this.RecurrenceType == OlRecurrenceType.olRecursMonthNth) ||
                            (this.RecurrenceType == OlRecurrenceType.olRecursYearNth))
                        {
                            recurPattern.DayOfWeekMask = this.DayOfWeekMask;
                        }
                        // An Interval of 0 or less leaves Outlook's current interval in place.
                        if (this.Interval > 0) recurPattern.Interval = this.Interval;
                        DateTime recStart = this.RecStartTime.ToLocalTime().AddMinutes(-TZoffset);
                        DateTime recEnd = this.RecEndTime.ToLocalTime().AddMinutes(-TZoffset);

                        recurPattern.PatternStartDate = recStart.Date;
                        // StartTime holds only a clock time, so the time of day is wrapped in a
                        // DateTime built from its ticks, which falls on day one of year one.
                        recurPattern.StartTime = new DateTime(recStart.TimeOfDay.Ticks);

                        //If we don't do this, Outlook will add an NoEndDate toggle with every 
                        //subsequent edit. This causes the the 'recStart' to become 1:00 pm.
                        if (RecStartTime != RecEndTime)
                        {
                            // Unequal bounds mean a real end date. Equal bounds come from an
                            // open-ended series, as the Outlook constructor builds it.
                            recurPattern.PatternEndDate = recEnd.Date;
                            // An all-day series uses the start clock time as its end clock time,
                            // not the stored end that is one second before midnight.
                            if (this.AllDayEvent) recurPattern.EndTime = new DateTime(recStart.TimeOfDay.Ticks);
                            else recurPattern.EndTime = new DateTime(recEnd.TimeOfDay.Ticks);
                        }
                        else
                        {
                            recurPattern.NoEndDate = true;
                        }
                        if (this.RecurrenceType == OlRecurrenceType.olRecursMonthly)
                        {
                            recurPattern.DayOfMonth = this.DayOfMonth;
                        }
                        if ((this.RecurrenceType == OlRecurrenceType.olRecursMonthNth) ||
                            (this.RecurrenceType == OlRecurrenceType.olRecursYearNth))
                        {
                            recurPattern.Instance = this.Instance;
                        }
                    }
                    finally
                    {
                        if (Marshal.IsComObject(recurPattern)) Marshal.ReleaseComObject(recurPattern);
                    }
                }

                try
                {
                    // A failed save is logged and processing continues, so exceptions are still
                    // attempted and a new item's EntryID is still read.
                    app.Save();
                }
                catch (System.Exception ex)
                {
                    Logger.Log(string.Format("Unable to save '{0}' apointment to Outlook. Error:\r\n{1}\r\n{2}", this.Subject, ex.Message, ex.StackTrace));
                }

                // Exceptions are applied after the series is saved, using a newly fetched pattern,
                // so occurrences are looked up in the updated series.
                if (this.IsRecurring && this.iExceptions.Count > 0)
                {
                    Microsoft.Office.Interop.Outlook.RecurrencePattern recurPattern = app.GetRecurrencePattern();
                    try
                    {
                        foreach (MaxSyncAppointmentInstance exception in iExceptions)
                        {
                            ApplyException(recurPattern, exception, this.AllDayEvent);
                        }
                    }
                    finally
                    {
                        if (Marshal.IsComObject(recurPattern)) Marshal.ReleaseComObject(recurPattern);
                    }
                }

                // A new Outlook item has an EntryID only after it is saved, and it is kept on this
                // instance for later rendering.
                if (this.IsNew) this.EntryId = app.EntryID;
            }
            finally
            {
                if (Marshal.IsComObject(app)) Marshal.ReleaseComObject(app);
            }
        }

        /// <summary>
        /// Updates one occurrence of the saved series, found by the exception's original slot, and
        /// skips it silently if none is found. A deleted exception removes the occurrence.
        /// Otherwise start and end are moved, and subject, location and reminder fields are written
        /// only when they differ from the master; a null subject or location keeps the series
        /// value.
        /// </summary>
        private void ApplyException(Microsoft.Office.Interop.Outlook.RecurrencePattern recurPattern, MaxSyncAppointmentInstance exception, bool AllDayEvent)
        {
            AppointmentItem app = GetOccurrence(recurPattern, exception.OriginalTime);
            if (app == null)
            {
                return;
            }
            try
            {
                if (exception.IsDeleted)
                {
                    app.Delete();
                    return;
                }
                app.Start = exception.StartTime.ToLocalTime();
                // An all-day occurrence always spans exactly one day from its new start, whatever
                // end is stored.
                if (AllDayEvent) app.End = exception.StartTime.ToLocalTime().AddDays(1);
                else app.End = exception.EndTime.ToLocalTime();
                // info records what was changed and is used only in the log message if saving
                // fails.
                string info = string.Format("Exception info: from {0} to {1}", app.Start, app.End);
                if (exception.Subject != null && exception.Subject != this.Subject)
                {
                    app.Subject = exception.Subject;
                    info = info + ", Subject = " + app.Subject;
                }
                if (exception.Location != null && exception.Location != this.Location)
                {
                    app.Location = exception.Location;
                    info = info + ", Location = " + app.Location;
                }
                if (exception.ReminderMinutes != this.ReminderMinutes)
                {
                    app.ReminderMinutesBeforeStart = exception.ReminderMinutes;
                    info = info + ", Reminder Minutes = " + app.ReminderMinutesBeforeStart.ToString();
                }
                if (exception.ReminderSet != this.ReminderSet)
                {
                    app.ReminderSet = exception.ReminderSet;
                    info = info + ", Reminder Set = " + app.ReminderSet.ToString();
                }

                try
                {
                    app.Save();
                }
                catch (System.Exception ex)
                {
                    Logger.Log(string.Format("Unable to save recurring exception for '{0}' apointment to Outlook. Error:\r\n{1}\r\n{2}\r\n{3}", this.Subject, ex.Message, ex.StackTrace, info));
                }
            }
            finally
            {
                if (Marshal.IsComObject(app)) Marshal.ReleaseComObject(app);
            }
        }
    }
}
