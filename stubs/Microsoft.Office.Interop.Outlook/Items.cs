// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): this is not the real library.
// Mail, contact, appointment and task items, kept in the in-memory folders of the profile.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>What every item of the stand-in has: entry id, folder, save and delete.</summary>
    public abstract class ItemBase
    {
        private static int s_NextId;
        protected readonly Application m_Application;

        protected ItemBase(Application application)
        {
            m_Application = application;
            CreationTime = DateTime.Now;
        }

        public string EntryID { get; private set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string Categories { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime LastModificationTime { get; set; }
        public OlImportance Importance { get; set; } = OlImportance.olImportanceNormal;
        public OlSensitivity Sensitivity { get; set; }
        public bool Saved { get; set; }
        public PropertyAccessor PropertyAccessor { get; } = new PropertyAccessor();
        public _Application Application { get { return m_Application; } }

        /// <summary>The folder the item is stored in (null until saved).</summary>
        public MAPIFolder Folder { get; internal set; }

        protected abstract OlDefaultFolders DefaultFolder { get; }

        public void Save()
        {
            if (Folder == null)
                Folder = m_Application.Session.GetDefaultFolder(DefaultFolder);
            MoveTo(Folder);
            LastModificationTime = DateTime.Now;
            Saved = true;
        }

        internal void MoveTo(MAPIFolder folder)
        {
            if (EntryID == null)
                EntryID = "00000000" + (++s_NextId).ToString("X8") + Guid.NewGuid().ToString("N").ToUpperInvariant();
            if (Folder != null)
                Folder.Items.Stored.Remove(this);
            Folder = folder;
            if (!folder.Items.Stored.Contains(this))
            {
                folder.Items.Stored.Add(this);
                folder.Items.RaiseItemAdd(this);
            }
        }

        public void Delete()
        {
            MAPIFolder deleted = m_Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);
            if (Folder == deleted || Folder == null)
            {
                if (Folder != null)
                    Folder.Items.Stored.Remove(this);
                Folder = null;
            }
            else
                MoveTo(deleted);
        }

        internal static bool HasProperty(string name)
        {
            return typeof(MailItem).GetProperty(name) != null || typeof(ContactItem).GetProperty(name) != null
                || typeof(AppointmentItem).GetProperty(name) != null || typeof(TaskItem).GetProperty(name) != null;
        }

        internal object GetValue(string name)
        {
            System.Reflection.PropertyInfo p = GetType().GetProperty(name);
            return p == null ? null : p.GetValue(this, null);
        }
    }

    public interface _MailItem
    {
        string EntryID { get; }
        string Subject { get; set; }
        string Body { get; set; }
        string HTMLBody { get; set; }
        string To { get; set; }
        string CC { get; set; }
        string BCC { get; set; }
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        AddressEntry Sender { get; set; }
        string SenderName { get; }
        string SenderEmailAddress { get; }
        Account SendUsingAccount { get; set; }
        bool Sent { get; }
        DateTime SentOn { get; }
        DateTime ReceivedTime { get; }
        string OutlookVersion { get; }
        bool Saved { get; }
        PropertyAccessor PropertyAccessor { get; }
        void Save();
        void Send();
        void Delete();
    }

    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_SendEventHandler Send;
    }

    public class MailItem : ItemBase, _MailItem, ItemEvents_10_Event
    {
        private readonly Recipients m_Recipients = new Recipients();
        private readonly Attachments m_Attachments = new Attachments();
        private ItemEvents_10_SendEventHandler m_Send;

        public MailItem(Application application) : base(application)
        {
            Recipient me = application.Session.CurrentUser;
            Sender = me.AddressEntry;
        }

        protected override OlDefaultFolders DefaultFolder { get { return OlDefaultFolders.olFolderDrafts; } }

        public string HTMLBody { get; set; }
        public Recipients Recipients { get { return m_Recipients; } }
        public Attachments Attachments { get { return m_Attachments; } }
        public AddressEntry Sender { get; set; }
        public string SenderName { get { return Sender == null ? null : Sender.Name; } }
        public string SenderEmailAddress { get { return Sender == null ? null : Sender.Address; } }
        public Account SendUsingAccount { get; set; }
        public bool Sent { get; private set; }
        public DateTime SentOn { get; set; } = new DateTime(4501, 1, 1);
        public DateTime ReceivedTime { get; set; } = new DateTime(4501, 1, 1);
        public string OutlookVersion { get { return m_Application.Version; } }

        public string To { get { return Join(1); } set { SetRecipients(1, value); } }
        public string CC { get { return Join(2); } set { SetRecipients(2, value); } }
        public string BCC { get { return Join(3); } set { SetRecipients(3, value); } }

        private string Join(int type)
        {
            return string.Join("; ", m_Recipients.Cast<Recipient>().Where(r => r.Type == type).Select(r => r.Name).ToArray());
        }

        private void SetRecipients(int type, string value)
        {
            foreach (Recipient r in m_Recipients.Cast<Recipient>().Where(r => r.Type == type).ToList())
                m_Recipients.Remove(r);
            foreach (string part in (value ?? "").Split(';').Select(s => s.Trim()).Where(s => s.Length > 0))
                m_Recipients.Add(part).Type = type;
        }

        event ItemEvents_10_SendEventHandler ItemEvents_10_Event.Send
        {
            add { m_Send += value; }
            remove { m_Send -= value; }
        }

        /// <summary>Sends the mail: the item's Send event and the application's ItemSend may cancel it.</summary>
        public void Send()
        {
            bool cancel = false;
            if (m_Send != null)
                m_Send(ref cancel);
            if (cancel || m_Application.RaiseItemSend(this))
                return;
            // Unlike Outlook, which holds a sent mail in the Outbox until the transport takes it
            // and then files it in Sent Items, this stub moves the mail straight to Sent Items,
            // with Sent and SentOn set at once.
            Submit();
        }

        /// <summary>Hands the mail to the transport (what MAPI's submit does): no events.</summary>
        public void Submit()
        {
            m_Recipients.ResolveAll();
            Sent = true;
            SentOn = DateTime.Now;
            Saved = true;
            MoveTo(m_Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail));
        }

        /// <summary>Delivers the mail to the inbox, as if it had come in from Sender.</summary>
        public void Receive(string senderName, string senderAddress)
        {
            Sender = new AddressEntry(senderName, senderAddress);
            m_Recipients.ResolveAll();
            Sent = true;
            SentOn = ReceivedTime = DateTime.Now;
            Saved = true;
            MoveTo(m_Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
        }
    }

    public class ContactItem : ItemBase
    {
        public ContactItem(Application application) : base(application)
        {
        }

        protected override OlDefaultFolders DefaultFolder { get { return OlDefaultFolders.olFolderContacts; } }

        public string Title { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string FullName
        {
            get { return string.Join(" ", new[] { FirstName, MiddleName, LastName }.Where(s => !string.IsNullOrEmpty(s)).ToArray()); }
            set
            {
                // Outlook parses a full name more fully, reading a form such as "Lee, Ann" as last
                // name Lee and picking out titles and suffixes; this stub only splits on spaces,
                // so one word becomes LastName, two words become FirstName and LastName, and any
                // words between them go into MiddleName.
                string[] parts = (value ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                FirstName = parts.Length > 1 ? parts[0] : null;
                MiddleName = parts.Length > 2 ? string.Join(" ", parts, 1, parts.Length - 2) : null;
                LastName = parts.Length > 0 ? parts[parts.Length - 1] : null;
            }
        }
        public string CompanyName { get; set; }
        public string Department { get; set; }
        public string JobTitle { get; set; }
        public string Email1Address { get; set; }
        public string Email1AddressType { get; set; } = "SMTP";
        public string Email2Address { get; set; }
        public string Email3Address { get; set; }
        public string BusinessHomePage { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string AssistantTelephoneNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string CallbackTelephoneNumber { get; set; }
        public string CarTelephoneNumber { get; set; }
        public string CompanyMainTelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string HomeFaxNumber { get; set; }
        public string ISDNNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string OtherFaxNumber { get; set; }
        public string PagerNumber { get; set; }
        public string PrimaryTelephoneNumber { get; set; }
        public string RadioTelephoneNumber { get; set; }
        public string TelexNumber { get; set; }
        public string TTYTDDTelephoneNumber { get; set; }
    }

    public class TaskItem : ItemBase
    {
        public TaskItem(Application application) : base(application)
        {
        }

        protected override OlDefaultFolders DefaultFolder { get { return OlDefaultFolders.olFolderTasks; } }

        public DateTime DueDate { get; set; } = new DateTime(4501, 1, 1);
        public OlTaskStatus Status { get; set; }
        public bool ReminderSet { get; set; }
        public DateTime ReminderTime { get; set; } = new DateTime(4501, 1, 1);
    }

    public class AppointmentItem : ItemBase
    {
        private RecurrencePattern m_Pattern;

        public AppointmentItem(Application application) : base(application)
        {
        }

        protected override OlDefaultFolders DefaultFolder { get { return OlDefaultFolders.olFolderCalendar; } }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        /// <summary>
        /// Outlook gives Start in local time and StartInStartTimeZone in the appointment's own
        /// start time zone; here both are the same value, with no time-zone conversion.
        /// </summary>
        public DateTime StartInStartTimeZone { get { return Start; } set { Start = value; } }
        public int Duration { get { return (int)(End - Start).TotalMinutes; } set { End = Start.AddMinutes(value); } }
        public bool AllDayEvent { get; set; }
        public string Location { get; set; }
        public bool ReminderSet { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public OlMeetingStatus MeetingStatus { get; set; }
        public OlResponseStatus ResponseStatus { get; set; }
        public bool IsRecurring { get { return m_Pattern != null; } }

        public RecurrencePattern GetRecurrencePattern()
        {
            if (m_Pattern == null)
                m_Pattern = new RecurrencePattern(this);
            return m_Pattern;
        }

        public void ClearRecurrencePattern()
        {
            m_Pattern = null;
        }
    }

    /// <summary>How an appointment repeats, and its changed or deleted occurrences.</summary>
    public class RecurrencePattern
    {
        private readonly AppointmentItem m_Master;

        internal RecurrencePattern(AppointmentItem master)
        {
            m_Master = master;
            PatternStartDate = master.Start.Date;
            StartTime = master.Start;
            EndTime = master.End;
            Interval = 1;
            NoEndDate = true;
            Exceptions = new Exceptions();
        }

        public OlRecurrenceType RecurrenceType { get; set; }
        public int Interval { get; set; }
        public OlDaysOfWeek DayOfWeekMask { get; set; }
        public int DayOfMonth { get; set; }
        public int MonthOfYear { get; set; }
        public int Instance { get; set; }
        public DateTime PatternStartDate { get; set; }
        public DateTime PatternEndDate { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool NoEndDate { get; set; }
        public int Occurrences { get; set; }
        public Exceptions Exceptions { get; private set; }

        /// <summary>The occurrence starting at that date and time, as an item of its own.</summary>
        public AppointmentItem GetOccurrence(DateTime StartDate)
        {
            Exception changed = Exceptions.Cast<Exception>().FirstOrDefault(e => e.OriginalDate == StartDate && !e.Deleted);
            if (changed != null)
                return changed.AppointmentItem;
            // Outlook throws unless an occurrence of the pattern really starts at that date and
            // time, and it also throws for a deleted occurrence; this stub checks only the
            // pattern's date range, so an off-pattern or deleted date still yields a new, unsaved
            // item.
            if (StartDate < PatternStartDate || (!NoEndDate && StartDate.Date > PatternEndDate))
                throw new ArgumentException("No occurrence starts at " + StartDate);
            AppointmentItem occurrence = new AppointmentItem((Application)m_Master.Application)
            {
                Subject = m_Master.Subject, Body = m_Master.Body, Location = m_Master.Location,
                Start = StartDate, End = StartDate + (EndTime - StartTime)
            };
            return occurrence;
        }
    }

    /// <summary>An occurrence of a recurring appointment that was changed or deleted.</summary>
    public class Exception
    {
        public DateTime OriginalDate { get; set; }
        public bool Deleted { get; set; }
        public AppointmentItem AppointmentItem { get; set; }
    }

    public class Exceptions : IEnumerable
    {
        private readonly List<Exception> m_Items = new List<Exception>();

        public int Count { get { return m_Items.Count; } }

        /// <summary>
        /// Outlook's Exceptions collection has no Add, because exceptions arise from changing or
        /// deleting an occurrence; here a null item marks the occurrence as deleted.
        /// </summary>
        public Exception Add(DateTime originalDate, AppointmentItem changed)
        {
            Exception e = new Exception { OriginalDate = originalDate, Deleted = changed == null, AppointmentItem = changed };
            m_Items.Add(e);
            return e;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.ToArray().GetEnumerator();
        }
    }
}
