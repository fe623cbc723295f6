using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
    /// <summary>
    /// Task sync: reads the Outlook tasks of the sync range (and unfinished older ones to carry forward),
    /// renders them into the request, and applies the server's task rows to Outlook.
    /// </summary>
    public class MaxSyncTasks
    {
        public const string XMLTAG_TASK_TABLE_NAME = "Tasks";
        private const string REGVALUE_CARRYTIME = "TaskCarryTime";

        private static Outlook._Application m_Application;

        public MaxSyncTasks(Outlook._Application Application)
        {
            m_Application = Application;
        }

        private static Outlook.Items TasksWhere(string filter)
        {
            Outlook.MAPIFolder folder = m_Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderTasks);
            Logger.Log("Task filter string in local time: " + filter);
            return folder.Items.Restrict(filter);
        }

        /// <summary>Tasks due in the range (local days); with carryForward, also the unfinished ones due before it.</summary>
        public Outlook.Items GetOutlookTasksInRange(DateTime StartTimeUTC, DateTime EndTimeUTC, bool carryForward)
        {
            DateTime start = StartTimeUTC.ToLocalTime().Date;
            DateTime end = EndTimeUTC.ToLocalTime().Date.AddDays(1);
            return TasksWhere("[DueDate]>='" + start.ToString("g") + "' AND [DueDate]<'" + end.ToString("g") + "'");
        }

        /// <summary>Unfinished tasks due between the carry time (the earliest unfinished task of the last sync) and the range start.</summary>
        public Outlook.Items GetOutlookTasksOutOfRangeRange(DateTime StartTimeUTC, DateTime CarryTime)
        {
            DateTime start = StartTimeUTC.ToLocalTime().Date;
            return TasksWhere("[DueDate]>='" + CarryTime.Date.ToString("g") + "' AND [DueDate]<'" + start.ToString("g")
                + "' AND [Status]<>'" + (int)Outlook.OlTaskStatus.olTaskComplete + "'");
        }

        /// <summary>The due date of the earliest unfinished task of the last sync; today when none was kept.</summary>
        public static DateTime GetTaskCarryTime()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(MaxSync.SYNC_OPTIONS_REGKEY))
            {
                DateTime time;
                string value = key == null ? null : key.GetValue(REGVALUE_CARRYTIME) as string;
                if (value != null && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time))
                    return time;
            }
            return DateTime.Now.Date;
        }

        public static void SaveTaskCarryTime(DateTime time)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(MaxSync.SYNC_OPTIONS_REGKEY))
                key.SetValue(REGVALUE_CARRYTIME, time.ToString("o", CultureInfo.InvariantCulture));
        }

        public void RenderToXml(XmlDocument xmlDoc, List<MaxSyncTaskInstance> TaskList)
        {
            XmlElement instRoot = xmlDoc.CreateElement(XMLTAG_TASK_TABLE_NAME);
            xmlDoc.DocumentElement.AppendChild(instRoot);
            foreach (MaxSyncTaskInstance inst in TaskList)
            {
                XmlElement elm = xmlDoc.CreateElement(MaxSync.XMLTAG_ROW);
                if (inst.Render2XML(xmlDoc, elm))
                    instRoot.AppendChild(elm);
            }
        }

        /// <summary>
        /// Applies the server's task rows; returns the "Row" elements mapping old to new ids of the tasks
        /// created. EarliestTask becomes the due date of the earliest unfinished task applied, if earlier.
        /// </summary>
        public string ApplyServerXml(XmlDocument xmlServerResponse, ref DateTime EarliestTask)
        {
            string sRet = "";
            XmlNodeList tables = xmlServerResponse.GetElementsByTagName(XMLTAG_TASK_TABLE_NAME);
            if (tables.Count == 0)
                return sRet;
            Logger.Log("Apply Tasks from server...");
            foreach (XmlNode row in tables[0].ChildNodes)
            {
                XmlElement elm = row as XmlElement;
                if (elm == null)
                    continue;
                MaxSyncTaskInstance inst = new MaxSyncTaskInstance(elm);
                string sOldID = inst.EntryId;
                inst.Apply(m_Application);
                if (!inst.IsDeleted && inst.Status != Outlook.OlTaskStatus.olTaskComplete && inst.DueDate < EarliestTask)
                    EarliestTask = inst.DueDate;
                if (inst.IsNew)
                    sRet += string.Format("<{0} {1}=\"{2}\" {3}=\"{4}\"/>", MaxSync.XMLTAG_ROW, "Id", sOldID, "NewId", inst.EntryId);
            }
            Logger.Log("End apply Tasks from server...");
            return sRet;
        }
    }
}
