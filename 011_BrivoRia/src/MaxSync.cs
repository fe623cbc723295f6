using System;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Win32;
using System.Web;
#if !USE_OAUTH_HTTP_HANDLER
using BrivoRia.ValrariaSyncService;
#endif
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{


    public class MaxSync
    {

        // this make sure we send only 16 k bytes of a time. some servers do not accept huge packages.
        const int MAX_DATA_CHUNK_SIZE = 16000;

        internal const string SYNC_OPTIONS_REGKEY = @"Software\Valraria Software\Valraria\Modules\BrivoRia\Synchronization";

        public const string XMLTAG_REQUESTDOCUMENT = "OutlookSyncRequest";
        public const string XMLTAG_COMMITDOCUMENT = "OutlookSyncCommit";
        public const string XMLTAG_ROW = "Row";
        public const string XML_ATTRIBUTE_ID = "Id";

        public const string XMLATTR_IDENTITY = "Id";
        public const string XMLATTR_NEWIDENTITY = "NewId";

        // ABSOLUTELY DO NOT change this. It's not ridiclous.
        const int SYNC_CLIENT_VERSION = 4;

        public enum AutoSyncFrecuency
        {
            Regular,
            Daily,
            Never
        }

        public enum AutoSyncIntervalUnits
        {
            Minutes,
            Hours
        }

        #region Sync Frecuency settings
        public AutoSyncFrecuency SyncFrequency { get; set; }
        /// <summary>
        /// These are here only to be able to get/restore the user values when choosing 
        /// FrecyType=Regular | Daily 
        /// and work with the Interval and Time settings independently
        /// </summary>
        public int SyncInterval { get; set; }
        public AutoSyncIntervalUnits SyncIntervalUnits { get; set; }
        public DateTime SyncTime { get; set; }
        #endregion

        private MaxSyncCriteria m_SyncCriteria = new MaxSyncCriteria();
        #region Criteria
        public MaxSyncCriteria SyncCriteria
        {
            get { return m_SyncCriteria; }
        }
        #endregion

        #region Server permissions
        public bool AppSyncAllowed { get; private set; }
        public bool TaskSyncAllowed { get; private set; }
        public bool ContSyncAllowed { get; private set; }
        #endregion

        private OutlookSyncService m_SyncService;

        #region Current Profile
        private string m_sCurrentProfile;
        private string m_sCurrentProfileExt;
        private string m_sAddressBook;
        private string m_sBaseURL;
        #endregion

        public MaxSync(string sBaseURL, string  sAddressBook, Microsoft.Office.Interop.Outlook._Application Application)
        {
            m_sAddressBook = sAddressBook;
            m_SyncService = new OutlookSyncService();
            m_sBaseURL = sBaseURL;
            if (m_sBaseURL.EndsWith("/"))
                m_sBaseURL = m_sBaseURL.Remove(m_sBaseURL.Length - 1);

            m_SyncService.Url = m_sBaseURL + "/Services/OutlookSync/OutlookSyncService.svc";

            SyncFrequency = AutoSyncFrecuency.Never;
            SyncInterval = 1;
            SyncIntervalUnits = AutoSyncIntervalUnits.Hours;
            SyncTime = DateTime.Now;

            AppSyncAllowed = true;
            TaskSyncAllowed = true;
            ContSyncAllowed = true;

            var hMapi = UtilitiesGetMAPIHelper.GetMAPIHelper();
            m_sCurrentProfile = hMapi.GetCurrentProfileName();
            m_sCurrentProfileExt = "";
            if (Application.Session.DefaultStore.ExchangeStoreType == Microsoft.Office.Interop.Outlook.OlExchangeStoreType.olExchangeMailbox || Application.Session.DefaultStore.ExchangeStoreType == OlExchangeStoreType.olPrimaryExchangeMailbox)
            {
                String Server = Application.Session.ExchangeMailboxServerName;
                String UserName = Application.Session.CurrentUser.Name;
                m_sCurrentProfileExt = "\\\\\\" + Server + "\\\\\\" + UserName;
            }
            
            LoadOptions();
        }


        public void LoadOptions()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(SYNC_OPTIONS_REGKEY);
            if (key == null)
                return;

            SyncFrequency = (AutoSyncFrecuency) key.GetValue("SyncFrequency", (int)AutoSyncFrecuency.Never);
            SyncInterval = (int)key.GetValue("SyncInterval", 1);
            SyncIntervalUnits = (AutoSyncIntervalUnits)key.GetValue("SyncIntervalUnits", (int)AutoSyncIntervalUnits.Hours);
            DateTime userValue;
            if (DateTime.TryParse((string)key.GetValue("SyncTime", ""), out userValue))
                SyncTime = userValue;
            else
                SyncTime = DateTime.Now;
        }

        #region SyncDuplicateSettings
        /// <summary>
        /// This function checks for syncrhonization settings duplictation
        /// </summary>
		
        internal bool checkSyncDuplicateSetting(TalkToServer talker)
        {
            bool bSuccess = false, bSyncSettingsExist,bOAuthError;
            string sLastError;
            enSyncFlags syncFlags;
            m_SyncService.Authenticate(SYNC_CLIENT_VERSION, true, System.Environment.MachineName, System.Environment.UserName, m_sCurrentProfile + m_sCurrentProfileExt, AuthenticationToken(talker), out bSuccess, out bSyncSettingsExist, out sLastError, out syncFlags, out bOAuthError);              
            m_SyncService.UpdateSettings(System.Environment.MachineName, System.Environment.UserName, m_sCurrentProfile+m_sCurrentProfileExt, m_SyncCriteria.GetCriteriaXml(), false,true, out bSuccess, out bSyncSettingsExist,out sLastError);
            if (!bSuccess)
            {
                if (!string.IsNullOrEmpty(sLastError))
                {
                    string[] st = { "__|__" };
                    string[] users = sLastError.Split(st, StringSplitOptions.None);
                            string duplicateProfile = String.Format(UtilitiesResString.ResString("MSG_DUPLICATE_SYNC_SETTING"), users[0], users[1], users[2]);
                    DialogResult boxresult= MessageBox.Show(duplicateProfile, UtilitiesResString.ResString("VALRARIA_CRM"), MessageBoxButtons.YesNo);
                    if(boxresult==DialogResult.Yes)
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }
            return true;
        
        }
        #endregion
        internal bool SaveOptions(TalkToServer talker)
        {            
            Options.m_bEnableSyncButton = SyncCriteria.AppointmentCriteria.Enabled || SyncCriteria.TaskCriteria.Enabled || SyncCriteria.ContactCriteria.Enabled;
            bool bSuccess=false, bSyncSettingsExist,bOAuthError;
            string sLastError;
            enSyncFlags syncFlags;
            m_SyncService.Authenticate(SYNC_CLIENT_VERSION, true, System.Environment.MachineName, System.Environment.UserName, m_sCurrentProfile + m_sCurrentProfileExt, AuthenticationToken(talker), out bSuccess, out bSyncSettingsExist, out sLastError, out syncFlags, out bOAuthError);

            bool bForce = false;
            if (!Options.m_bEnableSyncButton)
            {
                bForce = true;
            }
            m_SyncService.UpdateSettings(System.Environment.MachineName, System.Environment.UserName, m_sCurrentProfile + m_sCurrentProfileExt, m_SyncCriteria.GetCriteriaXml(), bForce, false, out bSuccess, out bSyncSettingsExist, out sLastError);

            if (!bSuccess)
            {
                if (!string.IsNullOrEmpty(sLastError))
                {
                    string[] st = { "__|__" };
                    string[] users = sLastError.Split(st, StringSplitOptions.None);
                    string duplicateProfile = String.Format(UtilitiesResString.ResString("MSG_DUPLICATE_SYNC_SETTING"), users[0], users[1], users[2]);
                    DialogResult result = MessageBox.Show(duplicateProfile, UtilitiesResString.ResString("VALRARIA_CRM"), MessageBoxButtons.YesNo);
                    if (result == DialogResult.Yes)
                    {
                        RegistryKey key2 = Registry.CurrentUser.CreateSubKey(SYNC_OPTIONS_REGKEY);
                        if (key2 != null)
                        {
                            key2.SetValue("SyncFrequency", (int)SyncFrequency);
                            key2.SetValue("SyncInterval", SyncInterval);
                            key2.SetValue("SyncIntervalUnits", (int)SyncIntervalUnits);
                            key2.SetValue("SyncTime", SyncTime);
                        }
                        m_SyncService.UpdateSettings(System.Environment.MachineName, System.Environment.UserName, m_sCurrentProfile + m_sCurrentProfileExt, m_SyncCriteria.GetCriteriaXml(), true, false, out bSuccess, out bSyncSettingsExist, out sLastError);
                        if (!bSuccess)
                        {
                            this.ThrowLastError();  
                        }
                        return true;
                    }
                    return false;
                }
                ThrowLastError();
                return true;
            }
            RegistryKey key = Registry.CurrentUser.CreateSubKey(SYNC_OPTIONS_REGKEY);
            if (key != null)
            {
                key.SetValue("SyncFrequency", (int)SyncFrequency);
                key.SetValue("SyncInterval", SyncInterval);
                key.SetValue("SyncIntervalUnits", (int)SyncIntervalUnits);
                key.SetValue("SyncTime", SyncTime);
            }
            return true;
        }

    internal string AuthenticationToken(TalkToServer talkToServer, string sAddressBook = null, string sUserID = null, string sPassword = null)
        {
            string sAuthentication = talkToServer.GetSyncAuthentication(sAddressBook, sUserID, sPassword);
            if (string.IsNullOrEmpty(sAuthentication))
                return null;
            return string.Format("{0}|{1}", 
                EncodeTimeZone(TimeZone.CurrentTimeZone.StandardName), 
                sAuthentication);
        }

        internal string AuthenticationOAuthToken(TalkToServer talkToServer, string clientID, ref string accessToken, ref string refreshToken)
        {
            int iResult=0;
            talkToServer.VerifyOAuthToken(clientID,null,null,ref iResult,ref accessToken,ref refreshToken);
            if (string.IsNullOrEmpty(accessToken))
                return null;
            return string.Format("{0}|{1}",
                EncodeTimeZone(TimeZone.CurrentTimeZone.StandardName),
                accessToken);
        }

        private static string EncodeTimeZone(string timeZoneId)
        {
            bool bEncode = false;
            foreach (char c in timeZoneId)
            {
                if (c > 128)
                    bEncode = true;
            }
            if (!bEncode)
                return timeZoneId;
            StringBuilder builder = new StringBuilder();
            builder.Append("__HEX__");
            foreach (char c in timeZoneId)
            {
                builder.AppendFormat("{0,0:X4}", (int)c);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Authenticates the MaxServer for this user, given a sys/pwd
        /// </summary>
        public bool Authenticate(string sUserId, string sPassword)
        {
            bool bSuccess=false, bOAuthError;
            bool bSyncSettingsExist = false;
            string sLastError = "";
            int nRequestCredentials = 0;
            enSyncFlags syncFlags = enSyncFlags.eNone;

            while (true)
            {
                try
                {
                    //First try the default credentials, or try to load stored credentials
                    if (nRequestCredentials == 1)
                    {
                        m_SyncService.UseDefaultCredentials= true;
                    }
                    else
                        if (nRequestCredentials == 2)
                        {
                            string domainName = "";
                            string userName = "";
                            string password = "";
                            if (TalkToServer.LoadPassword(false, ref domainName, ref userName, ref password))
                            {
                                m_SyncService.UseDefaultCredentials = false;
                                m_SyncService.Credentials = new System.Net.NetworkCredential(domainName, userName, password);
                            }
                            else
                            {
                                nRequestCredentials++;  //Continue until the server asks explicitly or we fail
                                continue;
                            }
                        }
                        else if (nRequestCredentials > 2)
                        {
                            //If neither, ask the user for credentials
                            ServerPasswordAsker entryForm = new ServerPasswordAsker();
                            if (entryForm.ShowDialog() == DialogResult.OK)//if he gives his credentials
                            {
                                m_SyncService.UseDefaultCredentials = false;
                                m_SyncService.Credentials = new System.Net.NetworkCredential(entryForm.m_sUserId, entryForm.m_sPassword, entryForm.m_sDomain);
                                TalkToServer.SavePassword(false, entryForm.m_sUserId, entryForm.m_sPassword, entryForm.m_sDomain);
                            }
                            else //he dismissed the dialog box
                                return false;
                        }

                    TalkToServer talker = new TalkToServer();
                    var authToken = AuthenticationToken(talker, m_sAddressBook, sUserId, sPassword);
                    if (String.IsNullOrEmpty(authToken)) {
                        talker.DiagnoseFailedCall();
                        return false;
                    } else {
                        m_SyncService.Authenticate(SYNC_CLIENT_VERSION, true, System.Environment.MachineName, System.Environment.UserName, m_sCurrentProfile + m_sCurrentProfileExt, authToken, out bSuccess, out bSyncSettingsExist, out sLastError, out syncFlags, out bOAuthError);
                    }
                }
                catch (System.Net.WebException webEx)
                {
                    if (System.Net.WebExceptionStatus.ProtocolError == webEx.Status && webEx.Message.Contains("401"))
                    {
                        nRequestCredentials++;
                        continue;
                    }
                    if (System.Net.WebExceptionStatus.ProtocolError == webEx.Status && webEx.Message.Contains("404"))
                    {
                        throw new System.Exception(String.Format(UtilitiesResString.ResString("URL_CONNECTIVITY_PROBLEM"), m_sBaseURL));
                    }
                    throw webEx;
                }
                break;
            }

            if (bSuccess)
            {
                AppSyncAllowed = ((syncFlags & enSyncFlags.eMeciSyncInstalled) == 0);
                TaskSyncAllowed = ((syncFlags & enSyncFlags.eMeciSyncInstalled) == 0);
                ContSyncAllowed = ((syncFlags & enSyncFlags.eMeciContactSyncForbidden) == 0);
                m_SyncCriteria.Load(sLastError);
                return true;
            }
            else
            {
                ThrowLastError();
            }

            return false;
        }

        /// <summary>
        /// Authenticates the MaxServer for this user, uses OAuth
        /// </summary>
        public bool AuthenticateOAuth(string clientID, ref string accessToken, ref string refreshToken)
        {
            bool bSuccess = false, bSyncSettingsExist, bOAuthError;
            string sLastError="";
            enSyncFlags syncFlags = enSyncFlags.eNone;
            try
            {

                TalkToServer talker = new TalkToServer();

                var authToken = AuthenticationOAuthToken(talker, clientID, ref accessToken, ref refreshToken);
                if (authToken == null)
                {
                    return false;
                }

                m_SyncService.Authenticate(SYNC_CLIENT_VERSION, true, System.Environment.MachineName,
                                           System.Environment.UserName, m_sCurrentProfile + m_sCurrentProfileExt,
                                           authToken, out bSuccess, out bSyncSettingsExist, out sLastError, out syncFlags, out bOAuthError);

            }
            catch (System.Net.WebException webEx)
            {
                if (webEx.Message.Contains("404"))
                {
                    throw new System.Exception(UtilitiesResString.ResString("URL_CONNECTIVITY_PROBLEM_OUTLOOKSYNC"));
                }
                throw webEx;
            }
            if (bSuccess)
            {
                AppSyncAllowed = ((syncFlags & enSyncFlags.eMeciSyncInstalled) == 0);
                TaskSyncAllowed = ((syncFlags & enSyncFlags.eMeciSyncInstalled) == 0);
                ContSyncAllowed = ((syncFlags & enSyncFlags.eMeciContactSyncForbidden) == 0);
                m_SyncCriteria.Load(sLastError);
                return true;
            }
            else
            {
                ThrowLastError();
            }
            return false;
        }

        private void ThrowLastError()
        {
            // Determine why we couldn't authenticate
            enSyncError eSyncError = enSyncError.eException;
            bool bOAuthError;
            string sErrorDescription;
            m_SyncService.LastError(System.Environment.MachineName, System.Environment.UserName, m_sCurrentProfile, out eSyncError, out bOAuthError, out sErrorDescription);
            Logger.Log("ThrowLastError: " + sErrorDescription);
            throw new MaxSyncException(eSyncError, sErrorDescription);
        }

        private void Synchronize(XmlDocument xmlIn, out XmlDocument xmlOut)
        {
            Logger.Log("Start Synchronize ...");
            xmlOut = null;
            bool ldSuccess, bOAuthError;
            byte[] binArrayOut;
            StringWriter writer = new StringWriter();
            Logger.Log("Sync step 1");
            xmlIn.Save(writer);
            byte[] buffer = new byte[MAX_DATA_CHUNK_SIZE];
            Logger.Log("Sync step 2");
            byte[] xml = DeflateCompression.CompressString(writer.ToString());

            Logger.Log("Sync step 3");

            for (int i = 0; i < xml.Length / MAX_DATA_CHUNK_SIZE; i++)
            {
                Array.Copy(xml, i * MAX_DATA_CHUNK_SIZE, buffer, 0, MAX_DATA_CHUNK_SIZE);
                Logger.Log("Sync step 4 part " + i);

                m_SyncService.UploadDataChunk(System.Environment.MachineName, System.Environment.UserName, m_sCurrentProfile, buffer, out ldSuccess,out bOAuthError);

                Logger.Log("Sync step 5 part "+i);

                if (!ldSuccess)
                    ThrowLastError();
            }

            Logger.Log("Sync step 6");
            int lastPackageSize = xml.Length - (MAX_DATA_CHUNK_SIZE * (xml.Length / MAX_DATA_CHUNK_SIZE));
            buffer = new byte[lastPackageSize];
            Array.Copy(xml, xml.Length - lastPackageSize, buffer, 0, lastPackageSize);
            Logger.Log("Sync step 7");

            m_SyncService.Timeout =60 * 60 * 1000 ; // 60 minute timeout
            m_SyncService.Synchronize(System.Environment.MachineName, System.Environment.UserName, m_sCurrentProfile, buffer, m_SyncCriteria.GetCriteriaXml(),out ldSuccess,out bOAuthError, out binArrayOut);

            Logger.Log("Sync step 8");

            if (ldSuccess)
            {
                Logger.Log("Sync step 9");
                xmlOut = new XmlDocument();

                Logger.Log("Sync step 10");
                StringReader reader = new StringReader(DeflateCompression.DecompressString(binArrayOut));

                Logger.Log("Sync step 11");
                xmlOut.Load(reader);
                Logger.Log("Sync step 12");
            }
            else
                ThrowLastError();

            Logger.Log("End Synchronize.");
        }


        private void Commit(string sCommitXml)
        {
            bool ldSuccess,bOAuthError;

            byte[] buffer = new byte[MAX_DATA_CHUNK_SIZE];

            // First transmit a bunch of MAX_DATA_CHUNK_SIZE bytes at a time
            byte[] xml = DeflateCompression.CompressString(sCommitXml);
            for (int i = 0; i < xml.Length / MAX_DATA_CHUNK_SIZE; i++)
            {
                Array.Copy(xml, i * MAX_DATA_CHUNK_SIZE, buffer, 0, MAX_DATA_CHUNK_SIZE);
                m_SyncService.UploadDataChunk(System.Environment.MachineName, System.Environment.UserName, m_sCurrentProfile, buffer, out ldSuccess, out bOAuthError);
                if (!ldSuccess)
                    ThrowLastError();
            }

            // Then transmit any leftover amount (must be less than MAX_DATA_CHUNK_SIZE bytes)
            int lastPackageSize = xml.Length - (MAX_DATA_CHUNK_SIZE * (xml.Length / MAX_DATA_CHUNK_SIZE));
            buffer = new byte[lastPackageSize];
            Array.Copy(xml, xml.Length - lastPackageSize, buffer, 0, lastPackageSize);

            // then transmit the command
            m_SyncService.Commit(System.Environment.MachineName, System.Environment.UserName, m_sCurrentProfile, buffer, out ldSuccess,out bOAuthError);
            if (!ldSuccess)
                ThrowLastError();
        }


        /// <summary>
        /// This one does everything, if the user did not configure it, it will do nothing.
        /// </summary>                
        public void SyncAppointmentsTaksAndContacts(Microsoft.Office.Interop.Outlook._Application Application, out string sSuccessMessage)
        {

            Logger.Enter("MaxSync.SyncAppointmentsTaksAndContacts");
            sSuccessMessage = "";
            if (!SyncCriteria.AppointmentCriteria.Enabled && !SyncCriteria.TaskCriteria.Enabled && !SyncCriteria.ContactCriteria.Enabled)
            {
                Options.m_bEnableSyncButton = false;
                sSuccessMessage= UtilitiesResString.ResString("MSG_SYNC_DISABLED");
                Logger.Log("Appointment, HL Tasks and Contact synchronization disabled");
                return;     // do nothing!
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateElement(XMLTAG_REQUESTDOCUMENT));

            // Appointments
            MaxSyncApointments syncAppointments = null;
            if (SyncCriteria.AppointmentCriteria.Enabled && AppSyncAllowed)
            {
                sSuccessMessage += UtilitiesResString.ResString("MSG_SYNC_APPOINTMENT_SUCCESS") + "\r\n";
                Logger.Log("Reading Appointments ...");
                syncAppointments = new MaxSyncApointments(Application);
                List<MaxSyncAppointmentInstance> lstAppointmentData = new List<MaxSyncAppointmentInstance>();
                Microsoft.Office.Interop.Outlook.Items allAppointments = syncAppointments.GetOutlookAppointmentsInRange(
                    SyncCriteria.AppointmentCriteria.StartOffset.AdjustedTime(DateTime.UtcNow, false),
                    SyncCriteria.AppointmentCriteria.EndOffset.AdjustedTime(DateTime.UtcNow, true));


                Logger.Log("The number of Appointments: " + allAppointments.Count);

                // Grab the appointments we wish to copy to the local datafiles
                foreach (AppointmentItem apptEnum in allAppointments)
                {
                    try
                    {
                        Logger.Log("------------------------------------------");
                        Logger.Log("Subject: " + apptEnum.Subject);
                        Logger.Log("Body: " + apptEnum.Body);
                        Logger.Log("Start time: " + apptEnum.Start.ToUniversalTime());
                        lstAppointmentData.Add(new MaxSyncAppointmentInstance(null, apptEnum));
                    }
                    catch (System.Exception apptException)
                    {
                        Logger.Log(" UNREADABLE APPOINTMENT : " + apptException.Message);
                    }
                    finally
                    {
                        // this is hack. Some bigg wigg in .Net keeps these objects alive, but in the contact store they cause problems
                        if (System.Runtime.InteropServices.Marshal.IsComObject(apptEnum)) System.Runtime.InteropServices.Marshal.ReleaseComObject(apptEnum);
                    }
                }
                Logger.Log("End reading Appointment.");

                Logger.Log("Converting Appointments to XML ...");
                syncAppointments.RenderToXml(xmlDoc, lstAppointmentData);
                Logger.Log("End converting Appointments to XML.");
            }

            DateTime userEarliestTask = DateTime.Now;

            // Tasks
            MaxSyncTasks syncTasks =null;
            if (SyncCriteria.TaskCriteria.Enabled && this.TaskSyncAllowed)
            {
                
                Logger.Log("Reading Tasks ...");
                sSuccessMessage += UtilitiesResString.ResString("MSG_SYNC_TASK_SUCCESS") + "\r\n";
                syncTasks = new MaxSyncTasks(Application);
                List<MaxSyncTaskInstance> lstTaskData = new List<MaxSyncTaskInstance>();

                Microsoft.Office.Interop.Outlook.Items allTasks = syncTasks.GetOutlookTasksInRange(
                    SyncCriteria.TaskCriteria.StartOffset.AdjustedTime(DateTime.UtcNow, false),
                    SyncCriteria.TaskCriteria.EndOffset.AdjustedTime(DateTime.UtcNow, true),
                    SyncCriteria.TaskCriteria.CarryForward);


                Logger.Log("The number of Tasks: " + allTasks.Count);
 
                foreach (TaskItem taskEnum in allTasks)
                {
                    try
                    {
                        if (taskEnum.Status != Microsoft.Office.Interop.Outlook.OlTaskStatus.olTaskComplete &&
                            taskEnum.DueDate < userEarliestTask)
                        {
                            userEarliestTask = taskEnum.DueDate;
                        }

                        Logger.Log("------------------------------------------");

                        Logger.Log("Subject: " + taskEnum.Subject);
                        Logger.Log("Due date: " + taskEnum.DueDate);

                        lstTaskData.Add(new MaxSyncTaskInstance(taskEnum, false));
                    }
                    finally
                    {
                        // this is hack. Some bigg wigg in .Net keeps these objects alive, but in the contact store they cause problems
                        if (System.Runtime.InteropServices.Marshal.IsComObject(taskEnum)) System.Runtime.InteropServices.Marshal.ReleaseComObject(taskEnum);
                    }
                }

                if (SyncCriteria.TaskCriteria.CarryForward)                
                {
                    Logger.Log("Reading Carryforward Tasks ...");


                    // The carryforward time is decided based on the end time of the last synch
                    allTasks = syncTasks.GetOutlookTasksOutOfRangeRange(
                        SyncCriteria.TaskCriteria.StartOffset.AdjustedTime(DateTime.UtcNow, false),
                        MaxSyncTasks.GetTaskCarryTime());


                    Logger.Log("The number of Carryforward Tasks: " + allTasks.Count);
                    foreach (TaskItem taskEnum in allTasks)
                    {
                        try
                        {
                            if (taskEnum.Status != Microsoft.Office.Interop.Outlook.OlTaskStatus.olTaskComplete &&
                                taskEnum.DueDate < userEarliestTask)
                            {
                                userEarliestTask = taskEnum.DueDate;
                            }

                            Logger.Log("------------------------------------------");

                            Logger.Log("Subject: " + taskEnum.Subject);
                            Logger.Log("Due date: " + taskEnum.DueDate);


                            lstTaskData.Add(new MaxSyncTaskInstance(taskEnum, true));
                        }
                        finally
                        {
                            // this is hack. Some bigg wigg in .Net keeps these objects alive, but in the contact store they cause problems
                            if (System.Runtime.InteropServices.Marshal.IsComObject(taskEnum)) System.Runtime.InteropServices.Marshal.ReleaseComObject(taskEnum);
                        }
                    }
                }

                Logger.Log("Converting tasks to XML ...");
                syncTasks.RenderToXml(xmlDoc, lstTaskData);
                Logger.Log("End converting tasks to XML ...");
            }


            // Contacts
            MaxSyncContacts syncContacts =null;
            if (SyncCriteria.ContactCriteria.Enabled && this.ContSyncAllowed)
            {
                if (SyncCriteria.ContactCriteria.SelectedFavoriteList != null)
                {
                    Logger.Log("Reading Contacts ...");
                    sSuccessMessage += UtilitiesResString.ResString("MSG_SYNC_CONTACT_SUCCESS") + "\r\n";
                    syncContacts = new MaxSyncContacts(Application);
                    List<MaxSyncContactInstance> lstContactData = new List<MaxSyncContactInstance>();

                    Microsoft.Office.Interop.Outlook.Items allOutlookContacts = syncContacts.GetOutlookContactsInCategory(SyncCriteria.ContactCriteria.Category);


                    Logger.Log("The number of Contacts: " + allOutlookContacts.Count);

                    foreach (ContactItem contactEnum in allOutlookContacts)
                    {
                        try
                        {
                            Logger.Log("------------------------------------------");

                            Logger.Log("Comany: " + contactEnum.CompanyName);
                            Logger.Log("First name: " + contactEnum.FirstName);
                            Logger.Log("Last name: " + contactEnum.LastName);
                            Logger.Log("Email 1: " + contactEnum.Email1Address);

                            lstContactData.Add(new MaxSyncContactInstance(contactEnum));
                        }
                        finally
                        {
                            // this is hack. Some bigg wigg in .Net keeps these objects alive, but in the contact store they cause problems
                            if (System.Runtime.InteropServices.Marshal.IsComObject(contactEnum)) System.Runtime.InteropServices.Marshal.ReleaseComObject(contactEnum);
                        }
                    }
                    
                    Logger.Log("Converting Contacts to XML ...");
                    syncContacts.RenderToXml(xmlDoc, lstContactData);
                    Logger.Log("End converting Contacts to XML.");
                }
            }

            // Give it to the Sync server to work its magic
            XmlDocument xmlSyncServerOutput;
            Synchronize(xmlDoc, out xmlSyncServerOutput);

            // Let's Commit! 
            Commit(String.Format("<{0}><{1}>{2}</{1}><{3}>{4}</{3}><{5}>{6}</{5}></{0}>",
                XMLTAG_COMMITDOCUMENT, // Base for the commit, it has the three main node
                "Appointments",
                syncAppointments == null? "" : syncAppointments.ApplyServerXml(xmlSyncServerOutput),
                "Contacts",
                syncContacts == null? "" : syncContacts.ApplyServerXml(xmlSyncServerOutput, this.SyncCriteria.ContactCriteria.Category, this.SyncCriteria.ContactCriteria.DeleteOutlookContact),
                "Tasks",
                syncTasks == null? "" : syncTasks.ApplyServerXml(xmlSyncServerOutput, ref userEarliestTask))
            );

            if (SyncCriteria.TaskCriteria.Enabled && TaskSyncAllowed == true)
            {
                MaxSyncTasks.SaveTaskCarryTime(userEarliestTask);
            }
            Logger.Leave("MaxSync.SyncAppointmentsTaksAndContacts");
        }
    }
}
