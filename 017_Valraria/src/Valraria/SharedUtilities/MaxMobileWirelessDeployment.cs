/*
 * Sends a wireless install message to a user and makes sure that user has default sync settings.
 * Init looks up the operator behind the login and creates the host objects that every other method
 * reuses. Deploy reads the target user, creates the sync-table rows and favorite lists once per
 * user, then inserts an outbox email. CreateDeploymentMessageBody builds the same body without
 * sending anything. The body fills in a text template, replaces URL placeholders, and appends the
 * DES-encrypted configuration XML as hex between "//config" and "config//" markers.
 */
using System;
using System.IO;
using System.Text;
using BridaTix;
using MaConfigLib;
using System.Collections.Specialized;
using System.Security.Cryptography;

namespace Valraria.SharedUtilities
{
    /// <summary>
    /// Utility class for Valraria to send Valraria Mobile wireless deployment
    /// </summary>
    class MaxMobileWirelessDeployment
    {
        //placeholders in the messaage body
        private const string MaxMobile_OTA_deployment_URL_Placeholder     = "<%MaxMobile_OTA_deployment_URL%>";
        private const string MaxMobile_Wireless_Access_URL_Placeholder    = "<%MaxMobile_Wireless_Access_URL%>";

        /// <summary>
        /// Produces "Name &lt;address&gt;"; used for the sender address and for the "To:" line at
        /// the top of the body.
        /// </summary>
        private const string EmailAddressFormatStr = "{0} <{1}>";

        /// <summary>
        /// Id, display name and email of the user behind the login, set once in Init; SendEmail
        /// uses name and email as the sender.
        /// </summary>
        private string m_OprId;
        private string m_OprName;
        private string m_OprEmail;
        /// <summary>
        /// Sync service base URL; CreateMessageBody appends bb.aspx to it, and the configuration
        /// XML carries it as sync_url.
        /// </summary>
        private string m_BaseUrl;
        /// <summary>
        /// Either given to the constructor or read from the connection's database in Init; used in
        /// the XML and for the wireless access URL lookup.
        /// </summary>
        private string m_WorkspaceName;
        private string m_LoginString;
        /// <summary>
        /// Host-created data objects shared by all methods; each use starts with Clear, so one
        /// method's field values never carry into another's query.
        /// </summary>
        private BridaTix.IMaHost              m_MaHost;
        private BridaTix.IMECISyncScheduleTbl m_MaMeciSyncTbl;
        private BridaTix.IFavorites           m_MaFavorites;
        private BridaTix.IConfig              m_MaConfig;
        private BridaTix.ISystem              m_MaSystem;
        private BridaTix.IEmail               m_MaEmail;
        private BridaTix.IUsers               m_MaUsers;
        
        /// <summary>
        /// When non-empty it replaces every target user's stored password in the configuration XML;
        /// the three-argument constructor passes "".
        /// </summary>
        private string m_strPwd;

        /// <summary>
        /// Keeps the connection's own workspace and each target user's stored password.
        /// </summary>
        public MaxMobileWirelessDeployment(string url, 
                                           string loginString, 
                                           BridaTix.IMaHost maHost) 
        {
            Init(url, loginString, maHost, "", "");
        }


        /// <summary>
        /// An empty workspaceName still falls back to the connection database; an empty pwd falls
        /// back to each user's stored password.
        /// </summary>
        public MaxMobileWirelessDeployment(string url, 
                                           string loginString, 
                                           BridaTix.IMaHost maHost,
                                           string workspaceName,
                                           string pwd) 
        {
            Init(url, loginString, maHost, workspaceName, pwd);
        }

        /// <summary>
        /// Must run before any other method, since it creates every data object the class uses.
        /// </summary>
        private void Init(string url, 
                          string loginString, 
                          BridaTix.IMaHost maHost,
                          string workspaceName,
                          string pwd) 
        {
            m_BaseUrl = url;
            m_LoginString = loginString;
            m_strPwd = pwd;

            m_MaHost = maHost;
            // Each object is created under the same login string, so all later reads and inserts
            // run under this connection.
            m_MaMeciSyncTbl = (BridaTix.IMECISyncScheduleTbl)m_MaHost.CreateObject("MECISyncScheduleTbl", m_LoginString);
            m_MaFavorites = (BridaTix.IFavorites)m_MaHost.CreateObject("Favorites", m_LoginString);
            m_MaConfig = (BridaTix.IConfig)m_MaHost.CreateObject("Config", m_LoginString);
            m_MaSystem = (BridaTix.ISystem)m_MaHost.CreateObject("System", m_LoginString);
            m_MaEmail = (BridaTix.IEmail)m_MaHost.CreateObject("Email", m_LoginString);
            m_MaUsers = (BridaTix.IUsers)m_MaHost.CreateObject("Users", m_LoginString);

            object Id;
            // Gets the id of the logged-in user; that user then becomes the sender of deployment
            // emails.
            m_MaHost.GetConnectionUserId(loginString, out Id);
            m_OprId = Id.ToString();
            m_MaUsers.Clear();
            m_MaUsers.User_Id = m_OprId;
            // If the user row is not found, m_OprName stays null and the email is "", so the
            // sender address becomes " <>".
            if (m_MaUsers.Select(1))
            {
                m_OprName = m_MaUsers.User_DisplayName;
                // An empty display name falls back to the id, so a user without one still appears
                // as "id <email>".
                if (m_OprName == null || m_OprName.Length == 0)
                {
                    m_OprName = m_OprId;
                }
                m_OprEmail = m_MaUsers.User_Email_Address;
            }
            else
            {
                m_OprEmail = "";
            }
            // workspaceName must not be null here, because .Length is read directly; both
            // constructors pass a string.
            if (workspaceName.Length == 0)
            {
                object workspace;
                m_MaHost.GetConnectionDatabase(loginString, out workspace);
                m_WorkspaceName = workspace.ToString();
            }
            else
            {
                m_WorkspaceName = workspaceName;
            }
        }


        /// <summary>
        /// Create the deployment message body
        /// </summary>
        /// <param name="targetUserId"></param>
        /// <param name="deployTemplateFileFolder"></param>
        /// <returns></returns>
        public string CreateDeploymentMessageBody(string targetUserId, string deployTemplateFileFolder)
        {
            string targetUserName, targetUserPwd;
            string targetUserEmail = null;
            targetUserPwd = null;
            targetUserName = null;

            // Reuses the shared users object; Clear plus User_Id narrows Select(1) to this one
            // user.
            m_MaUsers.Clear();
            m_MaUsers.User_Id = targetUserId;
            if (m_MaUsers.Select(1))
            {
                // When User_Name is empty the id is used; otherwise the display name is used, even
                // if it is empty.
                targetUserName = (string.IsNullOrEmpty(m_MaUsers.User_Name)) ? (targetUserId) : (m_MaUsers.User_DisplayName);
                targetUserEmail = m_MaUsers.User_Email_Address;
                // A password given to the constructor wins over the stored one for every target
                // user.
                if (m_strPwd.Length > 0)
                    targetUserPwd = m_strPwd;
                else
                    targetUserPwd = m_MaUsers.Password;
                if (m_MaUsers.OutlookSynchronization != 0)
                {
                    Int32 right_client         = m_MaUsers.Rights_Client;
                    Int32 right_cs             = m_MaUsers.Rights_CustomerService;
                    Int32 right_opportunities  = m_MaUsers.Rights_Opportunities;
                }
            }

            // No email, or no matching user, yields "" and skips building the configuration data,
            // which needs a non-empty email as its key source.
            if (string.IsNullOrEmpty(targetUserEmail))
            {
                return "";
            }

            // Builds the body only; no sync settings or favorite lists are created and no email is
            // inserted.
            return CreateMessageBody(targetUserId, targetUserName, targetUserEmail, targetUserPwd, deployTemplateFileFolder);
        }


        /// <summary>
        /// Call this method to send deployment to MaxMobile wireless users.
        /// </summary>
        public void Deploy(string targetUserId, string deployTemplateFileFolder)
        {
            // Same user lookup as CreateDeploymentMessageBody, plus the three rights flags passed
            // to CheckMeciConfig.
            string targetUserName, targetUserPwd;
            string targetUserEmail = null;
            targetUserPwd = null;
            targetUserName = null;
            // These stay false unless the user has Outlook synchronization on, so such users get
            // no favorite-list sync rows.
            Boolean right_client = false, right_cs = false, right_opportunities = false;

            m_MaUsers.Clear();
            m_MaUsers.User_Id = targetUserId;
            if (m_MaUsers.Select(1))
            {
                targetUserName = (string.IsNullOrEmpty(m_MaUsers.User_Name)) ? (targetUserId) : (m_MaUsers.User_DisplayName);
                targetUserEmail = m_MaUsers.User_Email_Address;
                if (m_strPwd.Length > 0)
                    targetUserPwd = m_strPwd;
                else
                    targetUserPwd = m_MaUsers.Password;
                if (m_MaUsers.OutlookSynchronization != 0)
                {
                    // Only bit 0 of each rights value is tested: 3 & 1 = 1 gives true, while 2 & 1
                    // = 0 gives false.
                    right_client = ((m_MaUsers.Rights_Client & 0x0001) == 0) ? false : true;
                    right_cs = ((m_MaUsers.Rights_CustomerService & 0x0001) == 0) ? false : true;
                    right_opportunities = ((m_MaUsers.Rights_Opportunities & 0x0001) == 0) ? false : true;
                }
            }

            // A user without an email address gets neither sync settings nor a message.
            if (string.IsNullOrEmpty(targetUserEmail))
            {
                return;
            }

            // Runs before the email is inserted, so a user who gets the message already has sync
            // rows.
            CheckMeciConfig(targetUserId, right_client, right_cs, right_opportunities);

            SendEmail(targetUserId, targetUserName, targetUserPwd, targetUserEmail, deployTemplateFileFolder);
        }


        /// <summary>
        /// Check MECI configuration for a user. If none, add it with default values.
        /// </summary>
        /// <param name="targetUserId"></param>
        /// <param name="enableAb"></param>
        /// <param name="enableCS"></param>
        /// <param name="enableOpp"></param>
        private void CheckMeciConfig(string targetUserId, bool enableAb, bool enableCS, bool enableOpp)
        {
            // Looks for any existing row for this user and this ExtType; this must happen before
            // CreateConfig, which clears and refills the same object.
            m_MaMeciSyncTbl.Clear();
            m_MaMeciSyncTbl.MaxUserId = targetUserId;
            m_MaMeciSyncTbl.ExtType = "581B4E3B-8D73-4338-98E8-AFF5AAB75FFB";
            // Any matching row ends the method, so defaults are created only once per user and are
            // never merged with existing rows.
            if (m_MaMeciSyncTbl.Select(0))
            {
                return;  //already set
            }

            // These three tables get no list criterion and no date range, so their criteria
            // strings are empty.
            CreateConfig(targetUserId, "Friendly Names", null, 0, null, null);
            CreateConfig(targetUserId, "Lookups",        null, 0, null, null);
            CreateConfig(targetUserId, "Dependencies",   null, 0, null, null);

            // Each enabled area gets its own new favorite list, and the sync row points to that
            // list by its id.
            if (enableAb)
            {
                int maxFavListId = CreateFavList(targetUserId, 0);  // 0 => AB
                CreateConfig(targetUserId, "Contacts 2", "MaxFavList", maxFavListId, null, null);
            }

            if (enableCS)
            {
                int csFavListId = CreateFavList(targetUserId, 1);  // 1 => CS
                CreateConfig(targetUserId, "Cases",      "FavList",    csFavListId, null, null);
            }

            if (enableOpp)
            {
                int oppFavListId = CreateFavList(targetUserId, 2);  // 2 => OPP
                CreateConfig(targetUserId, "Opportunities", "FavList", oppFavListId, null, null);
            }

            //hard coded defaults
            //NOTE: must manually update SelectEntry vs All.xlat file when change PastDaysDefault or FutureDaysDefault
            string startOffsetStr = string.Format("00-{0:00}-{1:00}T{2:00}:00:00"
                                                 , 0, 5, 0);//PastDaysDefault
            // With arguments 0, 5, 0 and 0, 14, 0 the strings are "00-00-05T00:00:00" and
            // "00-00-14T00:00:00".
            string endOffsetStr   = string.Format("00-{0:00}-{1:00}T{2:00}:00:00"
                                                 , 0, 14, 0);//FutureDaysDefault

            // Only these three tables get StartOffset and EndOffset, because CreateConfig writes
            // the range only when both strings are non-empty.
            CreateConfig(targetUserId, "Tasks 2",        null, 0, startOffsetStr, endOffsetStr);
            CreateConfig(targetUserId, "Appointments 2", null, 0, startOffsetStr, endOffsetStr);
            CreateConfig(targetUserId, "Appt Links",     null, 0, startOffsetStr, endOffsetStr);
        }


        /// <summary>
        /// Send email
        /// </summary>
        /// <param name="targetUserId"></param>
        /// <param name="targetUserName"></param>
        /// <param name="targetUserPwd"></param>
        /// <param name="targetUserEmail"></param>
        private void SendEmail(string targetUserId, string targetUserName, string targetUserPwd, string targetUserEmail,
                               string deployTemplateFileFolder)
        {
            // The body is built first, because it needs the template folder and the target
            // password for the encrypted data.
            string subject = "MaxMobile 11 Installation";

            //create message body
            string body = CreateMessageBody(targetUserId, targetUserName, targetUserEmail, targetUserPwd, deployTemplateFileFolder);

            string senderAddr = string.Format(EmailAddressFormatStr, m_OprName, m_OprEmail);
            // The To field is cut to its last '>' within the length limit, which is explained at
            // TruncateEmailAddress.
            string targetAddr = TruncateEmailAddress(targetUserEmail);

            //outbox message
            m_MaEmail.Clear();
            m_MaEmail.Status                = 0;
            m_MaEmail.Mail_From             = senderAddr;
            m_MaEmail.Mail_To               = targetAddr;
            // TruncateEmailAddress returns "" unchanged, so Cc and Bcc stay empty.
            m_MaEmail.Mail_Cc               = TruncateEmailAddress("");
            m_MaEmail.Mail_Bcc              = TruncateEmailAddress("");
            m_MaEmail.Subject               = subject;
            m_MaEmail.Body                  = body;
            m_MaEmail.Priority              = 1;
            m_MaEmail.Type                  = 0;
            m_MaEmail.Template_Id           = "";
            m_MaEmail.Template_Number       = 0;
            m_MaEmail.Reference_Type        = 0;
            m_MaEmail.Reference_Id          = "";
            m_MaEmail.Reference_Number      = 0;
            m_MaEmail.Attachment_Id         = "";
            // Insert stores the message as a row through the email object; this class sends
            // nothing itself.
            m_MaEmail.Insert();
        }


        /// <summary>
        /// create a meci setting
        /// </summary>
        /// <param name="targetUserId"></param>
        /// <param name="syncTable"></param>
        /// <param name="listName"></param>
        /// <param name="favListId"></param>
        /// <param name="startOffset"></param>
        /// <param name="endOffset"></param>
        private void CreateConfig(string targetUserId,  string syncTable, 
                                  string listName, int favListId, 
                                  string startOffset, string endOffset)
        {
            // Builds a semicolon-terminated criteria string, for example "MaxFavList=42;" or
            // "StartOffset=00-00-05T00:00:00;EndOffset=00-00-14T00:00:00;".
            StringBuilder sbCriteria = new StringBuilder();
            NameValueCollection syncCriteria = new NameValueCollection();

            // The list criterion needs both a name and an id above zero; callers pass null and 0
            // for tables that have no list.
            if (!string.IsNullOrEmpty(listName) && favListId > 0)
            {
                sbCriteria.Append(string.Format("{0}={1};", listName, favListId));
            }

            // The range is written only when both ends are present, so a half range is dropped
            // entirely.
            if (!string.IsNullOrEmpty(startOffset) && !string.IsNullOrEmpty(endOffset))
            {
                sbCriteria.Append(string.Format("{0}={1};", "StartOffset", startOffset));
                sbCriteria.Append(string.Format("{0}={1};", "EndOffset",   endOffset));
            }

            // Clear drops the lookup values left by CheckMeciConfig before this new row is filled.
            m_MaMeciSyncTbl.Clear();
            m_MaMeciSyncTbl.Personal = 1;
            m_MaMeciSyncTbl.Enabled = 1;
            m_MaMeciSyncTbl.RecurType = 4;  //every sync
            m_MaMeciSyncTbl.RecurDataInt = 1;
            // Stamps the row with the local time as text down to milliseconds.
            m_MaMeciSyncTbl.RecurDataDate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            m_MaMeciSyncTbl.MaxUserId = targetUserId;
            m_MaMeciSyncTbl.ExtType = "581B4E3B-8D73-4338-98E8-AFF5AAB75FFB";
            m_MaMeciSyncTbl.ExtDbName = "MaxMobile";
            m_MaMeciSyncTbl.ExtDbUserId = "";
            m_MaMeciSyncTbl.ExtDbPassword = "";
            m_MaMeciSyncTbl.SyncTable = syncTable;
            // The criteria may be empty; SyncCriteriaExt is the same for every row.
            m_MaMeciSyncTbl.SyncCriteria = sbCriteria.ToString();
            m_MaMeciSyncTbl.SyncCriteriaExt = "MaxWins=YES;";
            m_MaMeciSyncTbl.MaxExtraInfo = "";
            m_MaMeciSyncTbl.ExtExtraInfo = "";
            m_MaMeciSyncTbl.Insert();
        }


        /// <summary>
        /// Create a MFL
        /// </summary>
        /// <param name="targetUserId"></param>
        /// <param name="relatedTo"></param>
        /// <returns></returns>
        private int CreateFavList(string targetUserId, int relatedTo)
        {
            // Finds a free list name for this owner, related-to value and data type, then inserts
            // a private list under it.
            string favListName = "MaxMobile synchronization";
            m_MaFavorites.Clear();
            m_MaFavorites.Description = favListName;
            m_MaFavorites.Data_Type = 0;
            m_MaFavorites.Related_To = relatedTo;
            m_MaFavorites.Owner_Id = targetUserId;

            int i = 0;
            // Each hit tries the next suffix: "MaxMobile synchronization", then "... 1", "... 2"
            // and so on, until Select finds no match.
            while (m_MaFavorites.Select(0))
            {
                favListName = string.Format("{0} {1}", "MaxMobile synchronization", ++i);

                m_MaFavorites.Clear();
                m_MaFavorites.Description = favListName;
                m_MaFavorites.Data_Type = 0;
                m_MaFavorites.Related_To = relatedTo;
                m_MaFavorites.Owner_Id = targetUserId;
            }

            // The record is cleared again before insert, so the values left by the last failed
            // Select never reach the new row.
            m_MaFavorites.Clear();
            m_MaFavorites.Description = favListName;
            m_MaFavorites.Data_Type = 0;
            m_MaFavorites.Related_To = relatedTo;
            m_MaFavorites.Owner_Id = targetUserId;
            m_MaFavorites.Type_Id = 0;
            m_MaFavorites.Private = 1;
            m_MaFavorites.ReadPriv = 1;
            m_MaFavorites.ReadOnly_Id = targetUserId;
            m_MaFavorites.DateCol = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            m_MaFavorites.Insert();

            // Type_Id is read after Insert; if it is still 0, CreateConfig leaves the list
            // criterion out of the sync row.
            return m_MaFavorites.Type_Id;
        }


        //
        //Get the required config settings from the configuration file
        //
        private string GetMeciConfigSetting(string keyCode)
        {
            // Only KeyCode is set; app, task and sub-key codes are left empty, so the lookup is
            // global.
            m_MaConfig.Clear();
            m_MaConfig.AppCode = string.Empty;
            m_MaConfig.TaskCode = string.Empty;
            m_MaConfig.KeyCode = keyCode;
            m_MaConfig.SubKeyCode = string.Empty;
            // A missing row gives string.Empty, which AddWAPParameters treats as "not set".
            if (m_MaConfig.Select(1))
            {
                return m_MaConfig.CharValue;
            }
            else
            {
                return string.Empty;
            }
        }

        //
        //Set wap gateway parameters
        //
        private string AddWAPParameters()
        {
			// Builds XML attributes separated by spaces, each with a trailing space, for slot {5}
			// of the configuration XML.
			StringBuilder sb = new StringBuilder();
			string value = GetMeciConfigSetting("MECI_RIM_WAP_GATEWAY_IP");
			// Without a gateway IP no other WAP setting is written, even if it is set.
			if (!string.IsNullOrEmpty(value))
			{
				sb.Append(string.Format("wap_gateway_ip='{0}' ", value));
				value = GetMeciConfigSetting("MECI_RIM_WAP_GATEWAY_APN");
				if (!string.IsNullOrEmpty(value))
				{
					sb.Append(string.Format("wap_gateway_apn='{0}' ", value));
				}
				value = GetMeciConfigSetting("MECI_RIM_WAP_GATEWAY_PORT");
				if (!string.IsNullOrEmpty(value))
				{
					sb.Append(string.Format("wap_gateway_port='{0}' ", value));
				}
				value = GetMeciConfigSetting("MECI_RIM_WAP_USERNAME");
				if (!string.IsNullOrEmpty(value))
				{
					sb.Append(string.Format("wap_user='{0}' ", value));
				}
				value = GetMeciConfigSetting("MECI_RIM_WAP_PASSWORD");
				if (!string.IsNullOrEmpty(value))
				{
					sb.Append(string.Format("wap_password='{0}' ", value));
				}
			}
            return sb.ToString();
		}


		/// <summary>
		/// Create MaxMibile configuration XML
		/// </summary>
		/// <param name="targetUserId"></param>
		/// <param name="targetUserPwd"></param>
		/// <returns></returns>
		private string CreateConfigXml(string targetUserId, string targetUserPwd)
		{
			string xml;
            // Values are placed between single quotes exactly as given by String.Format; nothing
            // is escaped.
            const string CONFIG_XML_TEMPLATE = "<MaxMobileConfig user_id='{0}' max_pwd='{1}' workspace='{2}' sync_url='{3}' db_id='{4}' {5} />";

            // Data_Machine_Id comes from the row that Select(1) leaves in the system object and
            // becomes the db_id attribute.
            m_MaSystem.Clear();
			m_MaSystem.Select(1);
			int dataMachineId = m_MaSystem.Data_Machine_Id;  
			dataMachineId.ToString();

			xml = String.Format(CONFIG_XML_TEMPLATE, targetUserId, targetUserPwd, m_WorkspaceName, m_BaseUrl, dataMachineId.ToString(), AddWAPParameters());
			return xml;
		}


        /// <summary>
        /// Create the binary content of MaxMobile DAL. 
        /// This will use a target user email as encrypt code.
        /// </summary>
        /// <param name="targetUserId"></param>
        /// <param name="targetUserPwd"></param>
        /// <param name="targetEmail"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private byte[] CreateAttachmentContent(string targetUserId, string targetUserPwd, string targetEmail, ref int size)
		{
            // targetEmail must be non-null and non-empty; both callers return early when it is
            // empty.
            targetEmail = targetEmail.ToLower(); // Spec required: Use an all-lower-case-alpha-only string.

			byte[] encryptKey = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }; // placeholder key

			char[] chCode = targetEmail.ToCharArray();
			int i = 0, j = 0;
			// Builds the 8-byte DES key by XORing it with the email characters, repeating the
			// email when it is shorter than 8. For "ab" the bytes are XORed with a, b, a, b, a, b,
			// a, b; a 10-character email uses only its first 8 characters.
			while(i < 8)
			{
				if(j >= targetEmail.Length)
					j = 0;
				// The (byte) cast keeps only the low 8 bits of each UTF-16 character.
				encryptKey[i] ^= (byte)chCode[j];
				++i;++j;
			}

			string configXml = CreateConfigXml(targetUserId, targetUserPwd);

			MemoryStream ms = new MemoryStream();
			// DES in ECB mode with PKCS7 padding, so the output length is always a multiple of 8
			// bytes.
			DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
			provider.Padding = PaddingMode.PKCS7;
			provider.Mode = CipherMode.ECB;
			provider.Key = encryptKey;
			CryptoStream cs = new CryptoStream(ms, provider.CreateEncryptor(), CryptoStreamMode.Write);
			StreamWriter sw = new StreamWriter(cs);

			sw.Write(configXml);

			// Closing the writer and then the crypto stream flushes the text and the final padded
			// block; ToArray is read only after that, so it holds the full ciphertext.
			sw.Close();
			cs.Close();

			// size is handed back through ref and used by CreateMessageBody as the hex loop bound.
			byte[] content = ms.ToArray();
			size = content.Length;

			ms.Close();

            return content;
		}


		/// <summary>
		/// Create message body with place holders replaced with real a content.
		/// </summary>
		/// <param name="targetUserId"></param>
		/// <param name="targetUserName"></param>
		/// <param name="targetUserEmail"></param>
		/// <param name="targetUserPwd"></param>
		/// <param name="deployTemplateFileFolder"></param>
		/// <returns></returns>
		private string CreateMessageBody(string targetUserId, 
                                         string targetUserName, 
                                         string targetUserEmail, 
                                         string targetUserPwd, 
                                         string deployTemplateFileFolder)
        {
            // The body starts with "To: Name <email>" and a blank line, followed by the template
            // text and then the hex data.
            StringBuilder mailBody = new StringBuilder();
            mailBody.Append("To: " + string.Format(EmailAddressFormatStr, targetUserName, targetUserEmail) + "\n\n");

            // deployTemplateFileFolder is dereferenced here before the null test below, so a null
            // folder never reaches that test.
            if (!deployTemplateFileFolder.EndsWith("\\"))
            {
                deployTemplateFileFolder += "\\";
            }

            string content = null;
            string templateFilePath = "";

			// If the argument already names the template file, it is used as a file path, with the
			// trailing backslash just added removed again.
			if (deployTemplateFileFolder != null &&
				deployTemplateFileFolder.IndexOf(@"MaxMobileOTADeploymentTemplate.txt") >= 0)
			{
				templateFilePath = deployTemplateFileFolder;
				if (templateFilePath.EndsWith("\\"))
				{
					templateFilePath = templateFilePath.Substring(0, deployTemplateFileFolder.Length - 1);
				}
			}
			else
			{
				// Example: "C:\\t" becomes "C:\\t\\" and then
				// "C:\\t\\MaxMobileOTADeploymentTemplate.txt".
				templateFilePath = deployTemplateFileFolder + "MaxMobileOTADeploymentTemplate.txt";
			}

            // A missing file leaves content null, so the built-in text below is used.
            if (File.Exists(templateFilePath))
            {
                StreamReader sr = new StreamReader(templateFilePath);
                content = sr.ReadToEnd();
                sr.Close();
            }

            // An empty template file also falls back to the default text, which contains only the
            // OTA URL placeholder.
            if (string.IsNullOrEmpty(content))
            {
                mailBody.Append("Your system administrator has enabled you to install MaxMobile through a wireless connection. Click on the following link to install the software.\n\n");
                mailBody.Append(MaxMobile_OTA_deployment_URL_Placeholder);
                mailBody.Append("\n\n");
                mailBody.Append("NOTE: This email contains special formatting. If you need this resent for any reason, don't try to forward this email to yourself or others. Instead, please ask your administrator to resend the deployment email through the appropriate Valraria administration module.\n\n");
                mailBody.Append("For more information, refer to the MaxMobile documentation, or MaxMobile Help or contact your system administrator.");
            }
            else
            {
                mailBody.Append(content);
            }

            string bb_url;

            if (m_BaseUrl.EndsWith("/"))
            {
                bb_url = m_BaseUrl+"bb.aspx";
            }
            else
            {
                bb_url = m_BaseUrl+"/bb.aspx";
            }

			// Replace runs over the whole body, so every occurrence in the template is filled, not
			// just the first.
			mailBody.Replace(MaxMobile_OTA_deployment_URL_Placeholder, bb_url);

			string wirelessAccessUrl;
            MaConfig configTool = new MaConfigLib.MaConfig();
            // The wireless access URL is read for this workspace under key "DSGN_ISAPI_WML" and
            // fills its placeholder wherever the template uses it.
            configTool.GetConfigString(null, m_WorkspaceName, "DSGN_ISAPI_WML", out wirelessAccessUrl);
			mailBody.Replace(MaxMobile_Wireless_Access_URL_Placeholder, wirelessAccessUrl);

            //data portion
            mailBody.Append("\n//config\n");

            // The encrypted XML is written as text after the "//config" marker, so the body needs
            // no binary attachment.
            int dataSize = 0;
            byte[] data = CreateAttachmentContent(targetUserId, targetUserPwd, targetUserEmail, ref dataSize);

            // Each byte becomes two uppercase hex digits, for example 0x0A gives "0A"; 16
            // encrypted bytes give 32 characters.
            for (int i = 0; i < dataSize; ++i)
            {
                string byteToStr = data[i].ToString("X2");

                //every byte must have two hex chars
                if(byteToStr.Length == 1)
                    mailBody.Append("0"+byteToStr);
                else
                    mailBody.Append(byteToStr);
            }
            // The closing marker mirrors "//config", which lets a reader find the exact start and
            // end of the hex data.
            mailBody.Append("\nconfig//\n");

            return mailBody.ToString();
		}


        /// <summary>
        /// Max email address is 2k. 
        /// Because of delimiters, we can't just truncate, or risk running up against the losing '>'
        /// Instead, truncate from the last '>'
        /// </summary>
        /// <param name="emailAddr"></param>
        /// <returns></returns>
        private string TruncateEmailAddress(string emailAddr)
        {
            // Keeps at most the first 1999 characters before looking for a delimiter.
            if (emailAddr.Length > 1999)
            {
                emailAddr = emailAddr.Substring(0, 1999);
            }
            int lastDelimiter = emailAddr.LastIndexOf(">");
            if (lastDelimiter < 0)
            {
                return emailAddr;
            }
            // When no '>' exists, for example with "" or a bare address, the text is returned as
            // is, apart from the length cut above.
            return emailAddr.Substring(0, lastDelimiter + 1);
        }

    }

}
