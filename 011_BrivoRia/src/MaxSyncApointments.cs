/*
 * Builds and applies the appointment part of an Outlook sync exchange. MaxSyncApointments reads
 * the default calendar for a date window, wraps each item in a MaxSyncAppointmentInstance and
 * renders the list as Row elements under an Appointments element. In the other direction it reads
 * Row elements from a server document, applies each one to Outlook and returns a Row fragment that
 * pairs each new item's old id with its new one. MaxSyncAppointmentCriteria loads and saves the
 * sync window and options as settings XML. The two static test methods run each direction against
 * fixed local files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
    /// <summary>
    /// Holds only the Outlook application object, and every read of the calendar or application of
    /// a row goes through it.
    /// </summary>
    public class MaxSyncApointments
    {
        /// <summary>
        /// Element name shared by rendering, loading and the commit fragment, so all three must
        /// agree for a server reply's rows to be found.
        /// </summary>
        public const string XMLTAG_APP_TABLE_NAME = "Appointments";
        /// <summary>
        /// Set once in the constructor; this class never releases it.
        /// </summary>
        private Outlook._Application m_Application;

        public MaxSyncApointments(Outlook._Application Application)
        {
            m_Application = Application;
        }

        public static void RunTestInitSync(Outlook._Application Application)
        {
            List<MaxSyncAppointmentInstance> AppList = new List<MaxSyncAppointmentInstance>();
            MaxSyncApointments as1 = new MaxSyncApointments(Application);

            // The window runs from 5 days before now to 14 days after, in UTC, and
            // GetOutlookAppointmentsInRange widens it to whole local days.
            Outlook.Items olItems = as1.GetOutlookAppointmentsInRange(DateTime.UtcNow.AddDays(-5), DateTime.UtcNow.AddDays(14));

            foreach (AppointmentItem app in olItems)
            {
                try
                {
                    // The finally releases each item right after it is wrapped, even when the
                    // constructor throws, so no COM reference is held across loop iterations.
                    AppList.Add(new MaxSyncAppointmentInstance(null, app));
                }
                finally
                {
                    if (Marshal.IsComObject(app)) Marshal.ReleaseComObject(app);
                }
            }

            XmlDocument doc = new XmlDocument();
            // RenderToXml appends to DocumentElement, so the root element must exist before it is
            // called.
            doc.AppendChild(doc.CreateElement("OutlookSyncRequest"));

                        as1.RenderToXml(doc, AppList);

            doc.Save(@"D:\1.xml");
        }

        public static void RunTestCompleteSync(Outlook._Application Application)
        {
            MaxSyncApointments as1 = new MaxSyncApointments(Application);

            string strResp = as1.ApplyServerXml(@"D:\2.xml");

            // Example: a returned fragment of <Row Id="x1" NewId="y1"/> is written as
            // <OutlookSyncCommit><Appointments><Row Id="x1"
            // NewId="y1"/></Appointments></OutlookSyncCommit>.
            File.WriteAllText(@"D:\3.xml", string.Format("<{0}><{1}>{2}</{1}></{0}>", "OutlookSyncCommit", XMLTAG_APP_TABLE_NAME, strResp));
        }

        private static List<MaxSyncAppointmentInstance> LoadFromXML(string sXmlFile)
        {
            List<MaxSyncAppointmentInstance> AppList = new List<MaxSyncAppointmentInstance>();
            XmlDocument xmlDoc = new XmlDocument();

            xmlDoc.Load(sXmlFile);

            // Only the first Appointments element in the whole document is read, wherever it sits;
            // when there is none, the list comes back empty.
            XmlNodeList xmlTblNodeList = xmlDoc.GetElementsByTagName(XMLTAG_APP_TABLE_NAME);

            if (xmlTblNodeList.Count > 0)
            {
                XmlNodeList xmlTblRows = xmlTblNodeList[0].ChildNodes;

                for (int iRowIdx = 0; iRowIdx < xmlTblRows.Count; iRowIdx++)
                {
                    // Every child of the table element must be an element, because this direct
                    // cast throws on a comment or text node.
                    AppList.Add(new MaxSyncAppointmentInstance((XmlElement)xmlTblRows[iRowIdx]));
                }
            }

            return AppList;
        }

        private string ApplyServerXml(string sFileName)
        {
            string sRet = "";
            List<MaxSyncAppointmentInstance> AppList = LoadFromXML(sFileName);
            
            foreach (MaxSyncAppointmentInstance inst1 in AppList)
            {
                // The id is read before Apply so that the id the row arrived with can be paired
                // with the one Apply leaves on the instance.
                string sOldID = inst1.EntryId;

                inst1.Apply(m_Application);

                // Only new rows are reported, so when no row is new the result is an empty string.
                if (inst1.IsNew)
                {
                    // Example: a row that arrived with Id "x1" and holds EntryId "y1" after Apply
                    // adds <Row Id="x1" NewId="y1"/>.
                    sRet += string.Format("<{0} {1}=\"{2}\" {3}=\"{4}\"/>", "Row", "Id", sOldID, "NewId", inst1.EntryId);
                }
            }

            return sRet;
        }

        public Outlook.Items GetOutlookAppointmentsInRange(DateTime StartTimeUTC, DateTime EndTimeUTC)
        {
            Logger.Log("Appointment sync range in UTC from " + StartTimeUTC.ToShortDateString() + " " + StartTimeUTC.ToShortTimeString() + " to " + EndTimeUTC.ToShortDateString() + " " + EndTimeUTC.ToShortTimeString());

            // ToLocalTime treats a value whose Kind is Unspecified as UTC.
            DateTime startTimeLocal = StartTimeUTC.ToLocalTime();
            // Example: a local end of 14:30 on some day becomes midnight at the start of the next
            // day, so that whole last day is included; a local start of 09:15 drops to that day's
            // midnight.
            DateTime endTimeLocal = EndTimeUTC.ToLocalTime();
            
            // start at beginning of day
            startTimeLocal = new DateTime(
                startTimeLocal.Year, startTimeLocal.Month, startTimeLocal.Day);

            // End at beginning of the next day
            endTimeLocal = new DateTime(endTimeLocal.Year,
                    endTimeLocal.Month, endTimeLocal.Day).AddDays(1);

            // Only the session's default calendar folder is searched.
            Outlook.MAPIFolder folder = m_Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderCalendar);
            // ToString("g") formats with the current culture, which the filter string relies on
            // Outlook parsing the same way. A recurring series is listed once, by its master,
            // whose Start is the first occurrence: series that began before the window are kept
            // too, so their occurrences inside it are synced.
            string filter = "[Start]>='" +
                    startTimeLocal.ToString("g") + "' AND [Start]<'" +
                    endTimeLocal.ToString("g") + "' OR [IsRecurring]='True' AND [Start]<'" +
                    endTimeLocal.ToString("g") + "'";

            Logger.Log("Appointment filter string in local time: " + filter);

            Outlook.Items olItems = folder.Items;
            olItems.IncludeRecurrences = false;
            olItems.Sort("[Start]");
            // Restrict returns a new filtered collection that replaces olItems; the caller
            // iterates it and releases each item, as RunTestInitSync does.
            olItems = olItems.Restrict(filter);

            return olItems;
        }

        /// <summary>
        /// Follows the same reading rules as the file-based overload, applied to a document that is
        /// already loaded.
        /// </summary>
        private static List<MaxSyncAppointmentInstance> LoadFromXML(XmlDocument xmlDoc)
        {
            List<MaxSyncAppointmentInstance> AppList = new List<MaxSyncAppointmentInstance>();

            XmlNodeList xmlTblNodeList = xmlDoc.GetElementsByTagName(XMLTAG_APP_TABLE_NAME);

            if (xmlTblNodeList.Count > 0)
            {
                XmlNodeList xmlTblRows = xmlTblNodeList[0].ChildNodes;

                for (int iRowIdx = 0; iRowIdx < xmlTblRows.Count; iRowIdx++)
                {
                    AppList.Add(new MaxSyncAppointmentInstance((XmlElement)xmlTblRows[iRowIdx]));
                }
            }

            return AppList;
        }

        /// <summary>
        /// Follows the same flow as the file-based overload and also logs each row's subject, body
        /// and start before applying it; it returns the Row fragment for new items, or an empty
        /// string.
        /// </summary>
        public string ApplyServerXml(XmlDocument xmlServerResponse)
        {
            string sRet = "";
            List<MaxSyncAppointmentInstance> AppList = LoadFromXML(xmlServerResponse);

            Logger.Log("Apply Appts from server...");

            foreach (MaxSyncAppointmentInstance inst1 in AppList)
            {
                Logger.Log("------------------------------------------");
                Logger.Log("Subject: " + inst1.Subject);
                Logger.Log("Body: " + inst1.Body);
                Logger.Log("Start time: " + inst1.StartTime.ToUniversalTime());


                string sOldID = inst1.EntryId;

                inst1.Apply(m_Application);

                if (inst1.IsNew)
                {
                    sRet += string.Format("<{0} {1}=\"{2}\" {3}=\"{4}\"/>", "Row", "Id", sOldID, "NewId", inst1.EntryId);
                }
            }

            Logger.Log("End apply Appts from server...");

            return sRet;
        }

        /// <summary>
        /// DocumentElement must be non-null, and each call appends one more Appointments element to
        /// it.
        /// </summary>
        public void RenderToXml(XmlDocument xmlDoc, List<MaxSyncAppointmentInstance> AppList)
        {
            XmlElement instRoot = xmlDoc.CreateElement(XMLTAG_APP_TABLE_NAME);
            xmlDoc.DocumentElement.AppendChild(instRoot);

            foreach (MaxSyncAppointmentInstance inst in AppList)
            {
                XmlElement elm = xmlDoc.CreateElement("Row");

                // A row is attached only when Render2XML returns true; otherwise the element
                // created for it stays unattached and is dropped.
                if (inst.Render2XML(xmlDoc, elm))
                {
                    instRoot.AppendChild(elm);
                }
            }
       }
    }

    /// <summary>
    /// Holds the appointment sync options, read from and written to an Appointments settings
    /// element that has SyncCriteria and SyncCriteriaExt children.
    /// </summary>
    public class MaxSyncAppointmentCriteria
    {
        private const string XMLATTR_STARTOFFSET = "StartOffset";
        private const string XMLATTR_ENDOFFSET = "EndOffset";
        private const string XMLATTR_INCLUDEPRIVATE = "IncludePrivate";
        private const string XMLATTR_OFFSETTIMEZONE = "OffsetTimezone";

        public bool Enabled { get; set; }
        public MaxSyncTimeSpan StartOffset { get; private set; }
        public MaxSyncTimeSpan EndOffset { get; private set; }
        public bool IncludePrivate { get; set; }
        public bool MaxWins { get; set; }
        public bool IgnoreMachineName { get; set; }
        public bool CanChangeIgnoreMachineName { get; set; }
		public string OffsetTimeZone { get; set; }

        /// <summary>
        /// With null settings, only the window (5 days back, 2 weeks ahead) and the time zone name
        /// are set; the boolean options keep their current values, which are false on a new object.
        /// </summary>
        public void Load(XmlElement AppSyncSettings)
        {
            if (AppSyncSettings == null)
            {
                StartOffset = new MaxSyncTimeSpan(null, MaxSyncTimeSpan.MaxSyncTimeSpanInterval.Days, 5);
                EndOffset = new MaxSyncTimeSpan(null, MaxSyncTimeSpan.MaxSyncTimeSpanInterval.Weeks, 2);
				OffsetTimeZone = TimeZone.CurrentTimeZone.StandardName;
                return;
            }

            // Each lookup takes the first matching descendant; if SyncCriteria is missing, this
            // yields null and the GetAttribute calls below throw.
            XmlElement AppSyncCriteria = (XmlElement) AppSyncSettings.GetElementsByTagName("SyncCriteria")[0];
            XmlElement AppSyncCriteriaExt = (XmlElement) AppSyncSettings.GetElementsByTagName("SyncCriteriaExt")[0];

            Enabled = MaxSyncCriteria.GetBooleanAttribute(AppSyncSettings, "Enabled", true.ToString());
            // The interval and count passed here match the values the null branch uses.
            StartOffset = new MaxSyncTimeSpan(AppSyncCriteria.GetAttribute(XMLATTR_STARTOFFSET), MaxSyncTimeSpan.MaxSyncTimeSpanInterval.Days, 5);
            EndOffset = new MaxSyncTimeSpan(AppSyncCriteria.GetAttribute(XMLATTR_ENDOFFSET), MaxSyncTimeSpan.MaxSyncTimeSpanInterval.Weeks, 2);
            IncludePrivate = MaxSyncCriteria.GetBooleanAttribute(AppSyncCriteria, XMLATTR_INCLUDEPRIVATE, "Yes");
            MaxWins = MaxSyncCriteria.GetBooleanAttribute(AppSyncCriteriaExt, "MaxWins", "Yes");

            IgnoreMachineName = MaxSyncCriteria.GetBooleanAttribute(AppSyncCriteriaExt, "IgnoreMachineName", "Yes");
            CanChangeIgnoreMachineName = MaxSyncCriteria.GetBooleanAttribute(AppSyncCriteriaExt, "CanChangeIgnoreMachineName", "Yes");           
			// The value comes from the machine's standard time zone name in both branches,
			// independent of the settings XML.
			OffsetTimeZone = TimeZone.CurrentTimeZone.StandardName;
        }

        /// <summary>
        /// Writes the layout that Load reads: Enabled as True or False, and Yes or No for the
        /// criteria flags. StartOffset, EndOffset and OffsetTimeZone must already be set, as Load
        /// does, because ToString is called on each.
        /// </summary>
        public void SaveToXml(XmlDocument setingsDoc, XmlElement root)
        {
            XmlElement AppSyncSettings = setingsDoc.CreateElement("Appointments");
            AppSyncSettings.SetAttribute("Enabled", Enabled.ToString());
            
            root.AppendChild(AppSyncSettings);

            XmlElement AppSyncCriteria = setingsDoc.CreateElement("SyncCriteria");
            AppSyncSettings.AppendChild(AppSyncCriteria);

            AppSyncCriteria.SetAttribute(XMLATTR_STARTOFFSET, StartOffset.ToString());
            AppSyncCriteria.SetAttribute(XMLATTR_ENDOFFSET, EndOffset.ToString());
            AppSyncCriteria.SetAttribute(XMLATTR_INCLUDEPRIVATE, IncludePrivate ? "Yes" : "No");
            AppSyncCriteria.SetAttribute(XMLATTR_OFFSETTIMEZONE, OffsetTimeZone.ToString());

            XmlElement AppSyncCriteriaExt = setingsDoc.CreateElement("SyncCriteriaExt");
            AppSyncSettings.AppendChild(AppSyncCriteriaExt);
            AppSyncCriteriaExt.SetAttribute("MaxWins", MaxWins ? "Yes" : "No");
            // IgnoreMachineName is written only when it is true, and CanChangeIgnoreMachineName is
            // not written at all.
            if (IgnoreMachineName)
            {
                AppSyncCriteriaExt.SetAttribute("IgnoreMachineName", "Yes");
            }
        }
    }
}
