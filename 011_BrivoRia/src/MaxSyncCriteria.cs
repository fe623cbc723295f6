/*
 * Holds the sync criteria for appointments, tasks and contacts, plus a settings message from the
 * server. Load parses an XML string, hands the first element of each section name to the matching
 * criteria object, and reads SettingsMessages when present. GetCriteriaXml does the reverse: it
 * writes the three criteria under a new Settings root and returns the text. The static attribute
 * helpers turn missing or malformed attributes into false or 0 instead of throwing.
 */
using System;
using System.IO;
using System.Xml;
using Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
    public class MaxSyncCriteria
    {
        #region Sync Server Settings Messages
        public const string MECI_SECTION_SYNC_CRITERIA = "SyncCriteria";
        public const string MECI_SECTION_SYNC_CRITERIAEXT = "SyncCriteriaExt";

        const string MECI_SETTINGS_ROOT = "Settings";

        public const string XMLATTR_MAXWINS = "MaxWins";
        public const string XMLATTR_IGNOREMACHINENAME = "IgnoreMachineName";
        public const string XMLATTR_CANCHANGEIGNOREMACHINENAME = "CanChangeIgnoreMachineName";
        public const string XMLATTR_ENABLED = "Enabled";
        public const string XMLATTR_VALUE_YES = "Yes";
        public const string XMLATTR_VALUE_NO = "No";


        const string MECI_SECTION_SETTINGS_MESSAGES = "SettingsMessages";
        const string XMLATTR_MESSAGE_ID = "MessageId";
        const string XMLATTR_MESSAGE_PARAMS = "MessageParams";

        #endregion

        /*Outlook Criterias*/
        #region Outlook Criteria
        MaxSyncAppointmentCriteria m_AppointmentCriteria = new MaxSyncAppointmentCriteria();
        public MaxSyncAppointmentCriteria AppointmentCriteria { get { return m_AppointmentCriteria; } }

        MaxSyncTaskCriteria m_TaskCriteria = new MaxSyncTaskCriteria();
        public MaxSyncTaskCriteria TaskCriteria { get { return m_TaskCriteria; } }

        MaxSyncContactCriteria m_ContactCriteria = new MaxSyncContactCriteria();
        public MaxSyncContactCriteria ContactCriteria { get { return m_ContactCriteria; } }
        #endregion

        string m_SyncSettingsMessageId = "";
        public string SyncSettingsMessageId { get { return m_SyncSettingsMessageId; } }
        string m_SyncSettingsMessageParam = "";
        public string SyncSettingsMessageParam { get { return m_SyncSettingsMessageParam;}}

        /// <summary>
        /// Each section is found by tag name anywhere in the document, and a missing section passes
        /// null to that criteria object's Load. When SettingsMessages is absent, the message id and
        /// params keep their previous values, which start out empty.
        /// </summary>
        public void Load(string sCriteriaXML)
        {
            XmlDocument criteriaDoc = new XmlDocument();
            StringReader stReader = new StringReader(sCriteriaXML);

            criteriaDoc.Load(stReader);
            m_AppointmentCriteria.Load(GetCriteria(criteriaDoc, "Appointments"));
            m_TaskCriteria.Load(GetCriteria(criteriaDoc, "Tasks"));
            m_ContactCriteria.Load(GetCriteria(criteriaDoc, "Contacts"));

            XmlElement SettingsMessages = GetCriteria(criteriaDoc, MECI_SECTION_SETTINGS_MESSAGES);
            if (SettingsMessages != null)
            {
                LoadSyncMessage(SettingsMessages);
            }
        }

        /// <summary>
        /// Returns the first element with this name, or null when there is none.
        /// </summary>
        private XmlElement GetCriteria(XmlDocument criteriaDoc, string sTableName)
        {
            XmlNodeList tabNameNodes = criteriaDoc.GetElementsByTagName(sTableName);
            if (tabNameNodes != null)
            {
                if (tabNameNodes.Count > 0)
                {
                    return (XmlElement)tabNameNodes[0];
                }
            }
            return null;
        }
        /// <summary>
        /// Compares the trimmed value case-insensitively. With sTrueValue "Yes", " yes " gives true
        /// and "No" gives false; a missing or empty attribute gives false.
        /// </summary>
        public static bool GetBooleanAttribute(XmlElement el, string sAttributeName,string sTrueValue)
        {
            string val=el.GetAttribute(sAttributeName);
            if (string.IsNullOrEmpty(val))
                return false;
            return (val.Trim().ToUpper() == sTrueValue.ToUpper());
        }
        /// <summary>
        /// TryParse leaves iResult at 0 on failure, so a missing or non-numeric attribute returns
        /// 0.
        /// </summary>
        public static int GetIntegerAttribute(XmlElement el, string sAttributeName)
        {
            int iResult;
            string val = el.GetAttribute(sAttributeName);
            int.TryParse(val, out iResult);
            return iResult;
        }


        /// <summary>
        /// Only the three criteria sections are written; the settings message id and params are not
        /// included.
        /// </summary>
        public string GetCriteriaXml()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement root = xmlDoc.CreateElement(MECI_SETTINGS_ROOT);
            xmlDoc.AppendChild(root);

            m_AppointmentCriteria.SaveToXml(xmlDoc, root);
            m_TaskCriteria.SaveToXml(xmlDoc, root);
            m_ContactCriteria.SaveToXml(xmlDoc, root);

            StringWriter st = new StringWriter();
            xmlDoc.Save(st);
            return st.ToString();
        }

        public void LoadSyncMessage(XmlElement SyncMessage)
        {
            m_SyncSettingsMessageId = SyncMessage.GetAttribute(XMLATTR_MESSAGE_ID);
            m_SyncSettingsMessageParam = SyncMessage.GetAttribute(XMLATTR_MESSAGE_PARAMS);
        }
    }
}
