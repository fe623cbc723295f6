/*
 * Carries one task between Outlook and the sync XML. The TaskItem constructor reads an Outlook
 * task for sending, and Render2XML writes its fields into a node. The XmlElement constructor reads
 * a received node, including its new and deleted flags, and Apply then creates, deletes or updates
 * the matching Outlook task. Dates are handled in two formats: the XML reader prefers the timeless
 * fields and falls back to the legacy ones, while Render2XML writes only the legacy fields.
 * Comment is filled only from XML, and Apply places it above a separator line in the task body.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
	public class MaxSyncTaskInstance : MaxSyncInstance
	{
		/// <summary>
		/// Text formats for rendering dates; reminders keep their time of day, while due dates are
		/// written as a day only.
		/// </summary>
		private const string DATETIME_MASK = "yyyy-MM-dd HH:mm:ss";
		private const string DATE_MASK = "yyyy-MM-dd";

		private const string XMLFIELD_SUBJECT        = "Subject";
        private const string XMLFIELD_BODYCOMMENT    = "Comment";
        private const string XMLFIELD_IMPORTANCE     = "Importance";
        private const string XMLFIELD_STATUS         = "Status";
        private const string XMLFIELD_REMINDER_TIME  = "ReminderTime";
        private const string XMLFIELD_REMINDER_SET   = "ReminderSet";
        private const string XMLFIELD_DUEDATE        = "DueDate";
        private const string XMLFIELD_IS_PRIVATE     = "Private";
        private const string XMLFIELD_EXTRA          = "Extra";
        private const string XMLFIELD_DUEDATE_TIMELESS   = "DueDateTimeless";
        private const string XMLFIELD_REMINDER_TIME_TIMELESS   = "ReminderTimeTimeless";

		/// <summary>
		/// Marker line in a task body. Apply places the synced comment above it and keeps whatever
		/// follows it.
		/// </summary>
		private const string NAME_LIST_SEPARATOR = "***** Do not modify anything above this line as it can be modified or removed on the next Valraria Outlook Synchronization.";

        public bool         IsExtra                         { get; private set; }
        public string       EntryId                         { get; private set; }
        public string       Subject                         { get; private set; }
        public string       Comment                         { get; private set; }
        public OlImportance Importance                      { get; private set; }
        public OlTaskStatus Status                          { get; private set; }
        public DateTime     ReminderTime                    { get; private set; }
        public bool         ReminderSet                     { get; private set; }
        public DateTime     DueDate                         { get; private set; }
        public OlSensitivity Sensitivity { get; private set; }

        public MaxSyncTaskInstance(TaskItem OutlookTask, bool bExtra)
		{
            IsExtra = bExtra;
            Init(OutlookTask);
		}

		public MaxSyncTaskInstance(XmlElement xml)
		{
            IsExtra = false;
            Init(xml);
		}

		/// <summary>
		/// Copies fields from Outlook. A reminder time counted as empty by IsEmptyDate is kept as
		/// is; any other reminder time is converted to UTC. The due date is copied without
		/// conversion.
		/// </summary>
		private void Init(TaskItem OutlookTask)
		{
            EntryId             = OutlookTask.EntryID;
            Subject             = OutlookTask.Subject;
            Importance          = OutlookTask.Importance;
            Status              = OutlookTask.Status;
            ReminderSet         = OutlookTask.ReminderSet;
            ReminderTime        = IsEmptyDate(OutlookTask.ReminderTime) ? OutlookTask.ReminderTime : OutlookTask.ReminderTime.ToUniversalTime();
            DueDate             = OutlookTask.DueDate;

            Sensitivity = OutlookTask.Sensitivity;
        }

		/// <summary>
		/// The Id is trimmed so that surrounding whitespace does not break the lookup in Apply. A
		/// DateTime.MinValue result is treated as "field absent" for both of the date fallbacks
		/// below.
		/// </summary>
		private void Init(XmlElement xml)
		{
            EntryId             = xml.GetAttribute("Id").Trim();
            IsNew               = GetBoolAttribute(xml, XML_ATTRIBUTE_NEW);
            IsDeleted           = GetBoolAttribute(xml, XML_ATTRIBUTE_DELETED);
            Subject             = GetXmlFieldStringValue(     xml, XMLFIELD_SUBJECT);
            Comment             = GetXmlFieldStringValue(     xml, XMLFIELD_BODYCOMMENT);
            Importance          = (OlImportance) GetXmlFieldIntValue(      xml, XMLFIELD_IMPORTANCE);
            Status              = (OlTaskStatus) GetXmlFieldIntValue(      xml, XMLFIELD_STATUS);
            ReminderSet         = GetXmlFieldBoolValue(       xml, XMLFIELD_REMINDER_SET);
            // 5.2 update: timeless format uses UTC
            ReminderTime        = GetXmlFieldDateTimeValue(xml, XMLFIELD_REMINDER_TIME_TIMELESS);
            // A timeless reminder is converted to UTC. Otherwise the legacy ReminderTime field is
            // used exactly as read.
            if (ReminderTime > DateTime.MinValue)
            {
                ReminderTime = ReminderTime.ToUniversalTime();
            }
            else
            {
                ReminderTime = GetXmlFieldDateTimeValue(     xml, XMLFIELD_REMINDER_TIME);
            }
            // 5.2 update: timeless format
            DueDate             = GetXmlFieldDateTimeValue(           xml, XMLFIELD_DUEDATE_TIMELESS);
            // A timeless due date is used unchanged. A legacy due date is cut to the date part of
            // its local time, so a due time of 23:59:59 becomes midnight of that local day.
            if (DueDate == DateTime.MinValue)
            {
                DueDate = GetXmlFieldDateTimeValue(xml, XMLFIELD_DUEDATE);
                // 5.2: the higher version has the due time set to 23:59:59
                // we need to normalize when communicating with legacy client
                if (DueDate > DateTime.MinValue)
                    DueDate = DueDate.ToLocalTime().Date;
            }
        }

        /// <summary>
        /// Any date whose year is more than 1000 years past the current year counts as empty. If
        /// now is year Y, year Y+1001 is empty and year Y+1000 is not.
        /// </summary>
        private static bool IsEmptyDate(DateTime dt)
        {
            return dt.Year > DateTime.Now.AddYears(1000).Year;
        }

		/// <summary>
		/// Id and, for extra items, Extra are written before the subject check. When Render2XML
		/// returns false, the node already holds those values. The caller gets true only when all
		/// fields have been written.
		/// </summary>
		public bool Render2XML(XmlDocument xml, XmlElement node)
		{
            // id
            node.SetAttribute("Id", this.EntryId);
            // extra
            if (IsExtra)
            {
                RenderProperty2Xml(xml, node, XMLFIELD_EXTRA, IsExtra.ToString());
            }
            DateTime dt = IsEmptyDate(DueDate) ? DateTime.Now : DueDate;
            // subject
            if (string.IsNullOrEmpty(Subject))
            {
                Logger.Log("Skipped: Task at " + dt.ToString(DATETIME_MASK) + " has no subject.");
                return false;
            }
            RenderProperty2Xml(xml, node, XMLFIELD_SUBJECT, this.Subject);
            RenderProperty2Xml(xml, node, XMLFIELD_IMPORTANCE, ((int)Importance).ToString());

            // Any sensitivity other than olNormal is sent as private, so Personal and Confidential
            // count as private too.
            RenderProperty2Xml(xml, node, XMLFIELD_IS_PRIVATE, (Sensitivity != OlSensitivity.olNormal).ToString());
            
            RenderProperty2Xml(xml, node, XMLFIELD_STATUS, ((int)Status).ToString());
            RenderProperty2Xml(xml, node, XMLFIELD_REMINDER_SET, this.ReminderSet.ToString());
            if (!IsEmptyDate(ReminderTime))
            {
                RenderProperty2Xml(xml, node, XMLFIELD_REMINDER_TIME, ReminderTime.ToString(DATETIME_MASK));
            }

            RenderProperty2Xml(xml, node, XMLFIELD_DUEDATE, dt.ToString(DATE_MASK));

            return true;
		}

        /// <summary>
        /// A new item comes from CreateItem; any other item is looked up by EntryId. A failed
        /// lookup is logged and leaves Task null, so the method returns without changes. Deleted
        /// items are removed before any field is applied.
        /// </summary>
        public void Apply(Microsoft.Office.Interop.Outlook._Application Application)
        {
            TaskItem Task = null;

            if (IsNew)
            {
                Task = (TaskItem) Application.CreateItem(OlItemType.olTaskItem);
            }
            else
            {
                NameSpace ns = Application.GetNamespace("MAPI");
                try
                {
                    Task = ns.GetItemFromID(this.EntryId, Type.Missing) as TaskItem;
                }
                catch (System.Exception e)
                {
                    Logger.Log(string.Format("Unable to find '{0}' Task to Outlook. Error:\r\n{1}\r\n{2}", Subject, e.Message, e.StackTrace));
                }
            }

            if (Task == null)
                return;

            try
            {
                if (IsDeleted)
                {
                    Task.Delete();
                    Logger.Log(string.Format("Delete task '{0}' from Outlook", this.Subject));
                    return;
                }

                // save new
                Task.Save();
                // apply properties
                Task.Subject = Subject;
                // An existing task that has no due date keeps none; only new tasks, or tasks that
                // already have a due date, take the synced DueDate.
                if (IsNew || !IsEmptyDate(Task.DueDate))
                {
                    Task.DueDate = DueDate;
                }
                Task.ReminderSet = ReminderSet;
                // A stored reminder time is taken as UTC and converted back to local time for
                // Outlook.
                if (this.ReminderTime > DateTime.MinValue)
                {
                    //UTC time converted to local time
                    Task.ReminderTime = ReminderTime.ToLocalTime();
                }
                Task.Importance = Importance;
                Task.Status = Status;

                string bodyHeader, bodyTail;
                int j;
                // The body changes only when Comment is non-empty. Any text up to and including
                // the first separator is dropped, provided the separator does not start at
                // position 0, and the rest is trimmed. For example, "old" + separator + " notes"
                // keeps "notes", which becomes Comment + separator + "notes". A Comment of a
                // single space leaves only "notes".
                if (!string.IsNullOrEmpty(this.Comment))
                {
                    bodyHeader = Task.Body == null ? "" : Task.Body;
                    j = bodyHeader.IndexOf(NAME_LIST_SEPARATOR);
                    if (j > 0)
                    {
                        bodyHeader = bodyHeader.Remove(0, j + NAME_LIST_SEPARATOR.Length).TrimStart();
                    }
                    if (this.Comment == " ")
                    {   // empty content
                        Task.Body = bodyHeader;
                    }
                    else
                    {
                        Task.Body = this.Comment + NAME_LIST_SEPARATOR + bodyHeader;
                    }
                }

                try
                {
                    // A failure on the second save is logged and not rethrown, so EntryId is still
                    // read for new items.
                    Task.Save();
                }
                catch (System.Exception e)
                {
                    Logger.Log(string.Format("Unable to save '{0}' task to Outlook. Error:\r\n{1}\r\n{2}", Subject, e.Message, e.StackTrace));
                }

                if (IsNew)
                {
                    EntryId = Task.EntryID;
                }
            }
            finally
            {
                // Runs on every exit after the item is obtained, including the delete path and any
                // exception.
                if (Marshal.IsComObject(Task)) Marshal.ReleaseComObject(Task);
            }
        }
    }
}
