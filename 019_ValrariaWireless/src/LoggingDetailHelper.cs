/*
 * Keeps per-recipient logging choices, whether to log a note and whether to save a document, in
 * session state. LoggingDetailSession holds a keyed DataTable of recipients plus default flags and
 * a parent key. LoggingDetailHelper loads it from the session under a caller-chosen id or starts a
 * new one, and SaveLoggingDetailSession writes it back. Update changes it only in memory until a
 * save, while UpdateDefaultLoggingOptions saves at once. The copy constructor clones another
 * helper's state under a new id, and GetBestEmailAddress picks the first non-empty of three
 * address fields of an entry.
 */
using System;
using System.Collections.Generic;
using Valraria.Data;
using System.Web.SessionState;
using System.Data;

namespace Valraria.Wireless
{
    public class LoggingDetailHelper
    {
        private HttpSessionState m_Session;
        private string m_Id;
        private LoggingDetailSession m_LoggingDetail;

        public LoggingDetailHelper(HttpSessionState pageSession, string loggingDetailSessionId)
        {
            m_Session = pageSession;
            m_Id = loggingDetailSessionId;

            if (m_Session[m_Id] != null)
            {
                // An existing entry for this id is reused. Otherwise a fresh, empty one is
                // created, and it is not stored until a save.
                m_LoggingDetail = (LoggingDetailSession)m_Session[m_Id];
                return;
            }

            m_LoggingDetail = new LoggingDetailSession();
        }

        public LoggingDetailHelper(LoggingDetailHelper copyFromHelper, string loggingDetailSessionId)
        {
            m_Session = copyFromHelper.m_Session;
            m_Id = loggingDetailSessionId;

            if (m_Session[m_Id] != null)
            {
                // Any entry already under the new id is dropped. The clone is not stored until
                // SaveLoggingDetailSession, so the session holds nothing under this id in between.
                m_Session.Remove(m_Id);
            }

            // Clone copies the flags, the parent key and each row into a new table, so row edits
            // on this helper do not reach the source helper's table.
            m_LoggingDetail = copyFromHelper.m_LoggingDetail.Clone();
        }

        public bool DefaultLogNoteOption
        {
            get { return m_LoggingDetail.DefaultLogNoteOption; }
        }

        public bool DefaultSaveDocOption
        {
            get { return m_LoggingDetail.DefaultSaveDocOption; }
        }

        public DataView LoggingDetailView
        {
            get {
                // Each call returns a new view over the live table with no sort or filter. Edits
                // made through the view reach the table itself.
                DataView dv = new DataView();
                dv.Table = m_LoggingDetail.LoggingDetailTable;
                return dv;
            }
        }
        
        public static void Clear(HttpSessionState pageSession, string loggingDetailSessionId)
        {
            // Static so a page can drop the entry without building a helper; a missing id does
            // nothing.
            if (pageSession[loggingDetailSessionId] != null)
            {
                pageSession.Remove(loggingDetailSessionId);
            }
        }

        public void SaveLoggingDetailSession()
        {
            // Either path leaves the session holding this helper's object under m_Id.
            if (m_Session[m_Id] != null)
            {
                m_Session[m_Id] = m_LoggingDetail;
                return;
            } 
            m_Session.Add(m_Id, m_LoggingDetail);
        }

        public void UpdateDefaultLoggingOptions(bool defLogNote, bool defSaveDoc, string parentKey)
        {
            m_LoggingDetail.DefaultLogNoteOption = defLogNote;
            m_LoggingDetail.DefaultSaveDocOption = defSaveDoc;
            m_LoggingDetail.ParentKey = parentKey;
            SaveLoggingDetailSession();
        }

        public void UpdateDefaultLoggingOptions(bool defLogNote, bool defSaveDoc)
        {
            // Passing null clears any parent key set earlier, so Update then adds no parent row.
            UpdateDefaultLoggingOptions(defLogNote, defSaveDoc, null);
        }

        public void Update (List<string> RecipientKeys)
        {
            // The current default flags become the flags of newly added recipients, while rows
            // already present keep theirs. Nothing is saved to the session here.
            m_LoggingDetail.Update(RecipientKeys, m_LoggingDetail.DefaultLogNoteOption, m_LoggingDetail.DefaultSaveDocOption);
        }

        public static string GetBestEmailAddress(AbEntry entry)
        {
            // The three field ids are read in this fixed order. The cast requires each field that
            // is present to be an MxString.
            MxString email1 = (MxString)entry.FieldList["58850"];
            MxString email2 = (MxString)entry.FieldList["58852"];
            MxString email3 = (MxString)entry.FieldList["58853"];

            if (email1 != null && !String.IsNullOrEmpty(email1.Value))
                return email1.Value;

            if (email2 != null && !String.IsNullOrEmpty(email2.Value))
                return email2.Value;

            if (email3 != null && !String.IsNullOrEmpty(email3.Value))
                return email3.Value;

            // Returns null when all three fields are missing or empty, so callers must handle
            // having no address.
            return null;
        }
    }

    /// <summary>
    /// Marked serializable so it can be kept in session state modes that serialize their contents.
    /// </summary>
    [Serializable]
    public class LoggingDetailSession
    {
        /// <summary>
        /// One row per recipient, keyed on Key so that Rows.Find can detect duplicates.
        /// </summary>
        private DataTable m_LdTable;
        private bool m_DefLogNote;
        private bool m_DefSaveDoc;
        private string m_ParentKey;


        public LoggingDetailSession()
        {
            m_LdTable = CreateLoggingDetailsTable();
            m_ParentKey = null;
        }

        public LoggingDetailSession Clone()
        {
            LoggingDetailSession session = new LoggingDetailSession();
            session.m_DefLogNote = m_DefLogNote;
            session.m_DefSaveDoc = m_DefSaveDoc;
            session.m_ParentKey = m_ParentKey;
            
            foreach (DataRow row in m_LdTable.Rows)
            {
                DataRow rowCopy = session.m_LdTable.NewRow();
                // Copies by column index. This works because both tables come from
                // CreateLoggingDetailsTable and have the same columns.
                for (int i = 0; i < m_LdTable.Columns.Count; i ++)
                {
                    rowCopy[i] = row[i];
                }
                session.m_LdTable.Rows.Add(rowCopy);
            }

            return session;
        }

        
        public string ParentKey
        {
            get
            {
                return m_ParentKey;
            }
            set
            {
                m_ParentKey = value;
            }
        }
        public bool DefaultLogNoteOption
        {
            get
            {
                return m_DefLogNote;
            }
            set
            {
                m_DefLogNote = value;
            }
        }

        public bool DefaultSaveDocOption
        {
            get
            {
                return m_DefSaveDoc;
            }
            set
            {
                m_DefSaveDoc = value;
            }
        }

        public DataTable LoggingDetailTable
        {
            get
            {
                return m_LdTable;
            }
        }

        private DataTable CreateLoggingDetailsTable()
        {
            DataTable loggingDetails = new DataTable("LoggingDetails");
            loggingDetails.Columns.Add("Key", typeof(String));
            loggingDetails.Columns.Add("AbKey", typeof(String));
            loggingDetails.Columns.Add("IsLogNote", typeof(System.Boolean));
            loggingDetails.Columns.Add("IsSaveDoc", typeof(System.Boolean));
            // Key is the primary key, so adding a second row with the same Key throws. Update
            // avoids this by calling Find first.
            loggingDetails.PrimaryKey = new DataColumn[] { loggingDetails.Columns["Key"] };
            return loggingDetails;
        }

        public void Update(List<string> RecipientKeys, bool defIsLogNote, bool defIsSaveDoc)
        {
            // The parent gets a row with both flags false and an empty AbKey, so it is tracked
            // without taking the defaults. An existing row is left unchanged.
            if (!string.IsNullOrEmpty(m_ParentKey))
            {
                string key = m_ParentKey;
                // Address book, activity and opportunity keys are reduced to their address book
                // key. Prospecting keys and any other type are used as they are.
                if (ObjectType.GetObjectType(m_ParentKey) == ObjectType.AbEntry || ObjectType.GetObjectType(m_ParentKey) == ObjectType.Activity
                    || ObjectType.GetObjectType(m_ParentKey) == ObjectType.Opportunity)
                {
                    key = AbEntry.ToAbEntryKey(m_ParentKey);
                }
                else if (ObjectType.GetObjectType(m_ParentKey) == ObjectType.Prospecting) //Prospect
                {
                    key = m_ParentKey;
                }
                DataRow row = m_LdTable.Rows.Find(key);
                if (row == null)
                {
                    row = m_LdTable.NewRow();
                    row["Key"] = key;
                    row["AbKey"] = "";
                    row["IsLogNote"] = false;
                    row["IsSaveDoc"] = false;
                    m_LdTable.Rows.Add(row);
                }
            }

            // RecipientKeys must not be null. Key holds the normalised key and AbKey the
            // recipient's own key, so two recipient keys that map to the same address book key
            // share one row, and that row keeps the first one's AbKey.
            foreach (string recKey in RecipientKeys)
            {
                if (ObjectType.GetObjectType(recKey) == ObjectType.Prospecting) //Prospect
                {
                    DataRow row = m_LdTable.Rows.Find(recKey);
                    if (row == null)
                    {
                        row = m_LdTable.NewRow();
                        row["Key"] = recKey;
                        row["AbKey"] = recKey;
                        row["IsLogNote"] = defIsLogNote;
                        row["IsSaveDoc"] = defIsSaveDoc;
                        m_LdTable.Rows.Add(row);
                    }
                }
                else
                {
                    // Every non-prospect key, of any type, goes through ToAbEntryKey here, unlike
                    // the parent key above.
                    string key = AbEntry.ToAbEntryKey(recKey);
                    DataRow row = m_LdTable.Rows.Find(key);
                    if (row == null)
                    {
                        row = m_LdTable.NewRow();
                        row["Key"] = key;
                        row["AbKey"] = recKey;
                        row["IsLogNote"] = defIsLogNote;
                        row["IsSaveDoc"] = defIsSaveDoc;
                        m_LdTable.Rows.Add(row);
                    }
                }
            }
        }
    }
}
