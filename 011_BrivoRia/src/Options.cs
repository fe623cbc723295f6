/*
 * Holds the add-in's settings as static fields, reads them from a key under the current user's
 * registry hive, lets the user edit them in a wizard or an options dialog, and writes them back.
 * Init runs Load once and may then show the wizard. Load sets m_bOAuth from whether a client ID is
 * available, and that flag then decides which credential values are read, written and deleted, and
 * which protection Encrypt and Decrypt apply. So Load must run before any Store, UpdateCreds,
 * Encrypt or Decrypt call. Both dialogs copy the fields into the form, and on OK copy them back
 * and call Store.
 */
using Microsoft.Win32;
using System;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
    /// <summary>
    /// Every member is static, so one set of settings is shared by the whole add-in.
    /// </summary>
    class Options
    {
        /// <summary>
        /// Each kind is kept in the registry as the integer 0, 1 or 2, through ContactType2Int and
        /// Int2ContactType.
        /// </summary>
        public enum TContactType
        {
            CompanyContact,
            Contact,
            Individual
        }

        /// <summary>
        /// Set from Load's result, and set to true by either dialog on OK and by the wizard even on
        /// cancel; once true, Init no longer reloads.
        /// </summary>
        public static bool m_bReady = false;
        // base URL of the service
        public static string m_sBaseURL = "";
        // address book
        public static string m_sAddressBook = "";
        // user identifier
        public static string m_sUserID = "";
        // password
        public static string m_sPassword = "";
        // OAuth access token
        public static string m_sAccessToken = "";
        // OAuth refresh token
        public static string m_sRefreshToken = "";
        // email tracking options stored in separate registry key for both add-in and server
        private const string TRACKING_OPTIONS_REGKEY = "Software\\Valraria Software\\Valraria\\Modules\\BrivoRia\\EmailTracking";
        // root registry key of the options
        private static string m_sResKeyName = "Software\\Valraria Software\\Valraria\\Modules\\BrivoRia";
        public static string m_sEmailTrackCategories = "";

        /// <summary>
        /// Holds a string, the TrackCategories value from the separate tracking key; it is empty
        /// when that key or value is missing.
        /// </summary>
        public static string m_bCategorizing = "";

        // Client ID for OAuth (to contact Valraria Cloud)
        public static string m_sOAuthClientID = "";
        // whether OAuth is enabled or not
        public static bool m_bOAuth = false;
        // options to include email attachments as well or not
        public static bool m_bIncludeAttachment = true;
        // options to confirm adding an email in wizard mode (obsolete)
        public static bool m_bConfirmEmail = false;
        // options to confirm adding a Contact in wizard mode
        public static bool m_bConfirmContact = false;
        // options to confirm sending email in wizard mode
        public static bool m_bConfirmSending = false;
        // options to show wizard on startup
        public static bool m_bShowOnStartup = true;
        // default contact type used for new contact (company, contact, or person)
        public static TContactType m_nDefaultContactType = TContactType.CompanyContact;

        // hide sync button if not supported
        public static bool m_bEnableSyncButton = false;


        // suppresses the version mismatch warning in the log
        public static bool m_SuppressVersionMismatchWarning = false;

        // suppresses the password validation errors in the log
        public static bool m_SuppressPasswordErrorWarning = false;

        // encrypted entropy bytes
        public static byte[] s_EncryptedEntropy = System.Convert.FromBase64String(
            "UExBQ0VIT0xERVI=");

        // Load options from the registry and show the wizard on startup if requested
        public static bool Init(Outlook._Application Application)
        {
            Logger.Enter("Init");

            // Loading happens only on the first successful call; later calls just return the
            // cached flag.
            if (!m_bReady)
            {
                m_bReady = Load();

                // On a first run the key is missing, so Load returns false before reading
                // OptionShowOnStartup; the field keeps its default true and the wizard opens.
                if (m_bShowOnStartup)
                    ShowWizardDialog(Application);
            }

            Logger.Leave("Init");

            // After the wizard is shown this is true even if the user cancelled, because
            // ShowWizardDialog sets m_bReady in both branches.
            return m_bReady;
        }

        /// <summary>
        /// Individual and any other value map to 2, so the value read back by Int2ContactType gives
        /// the same type.
        /// </summary>
        public static int ContactType2Int( TContactType type )
        {
            switch (type)
            {
                case Options.TContactType.CompanyContact:
                    return 0;

                case Options.TContactType.Contact:
                    return 1;

                default:
                    return 2;
            }
        }

        /// <summary>
        /// Anything other than 0 or 1, for example 5 or -1, is read as Individual.
        /// </summary>
        public static TContactType Int2ContactType(int type)
        {
            switch (type)
            {
                case 0:
                    return Options.TContactType.CompanyContact;

                case 1:
                    return Options.TContactType.Contact;

                default:
                    return Options.TContactType.Individual;
            }
        }

        // load strings from registry (with tests)
        private static bool LoadString(RegistryKey rkey, ref string sValue, string sName)
        {
            // The as cast yields null both for a missing value and for a value of another registry
            // type, such as a DWORD.
            sValue = rkey.GetValue(sName) as string;
            // The target field is left null on failure, which is why ShowWizardDialog later
            // replaces null strings with empty ones.
            if (sValue == null)
            {
                return false;
            }
            return true;
        }

        // Load options from registry
        // contains the registry code!
        public static bool Load()
        {
            // The OAuth mode must be fixed here, before any Decrypt call below, because Decrypt
            // branches on m_bOAuth.
            m_sOAuthClientID = Utilities.GetClientID();
            if (string.IsNullOrEmpty(m_sOAuthClientID))
                m_bOAuth = false;
            else
                m_bOAuth = true;
            RegistryKey local_hkcu = Registry.CurrentUser;
            // Opened read-only; a null key means nothing was ever stored, and Load reports not
            // ready.
            RegistryKey rkey = local_hkcu.OpenSubKey(m_sResKeyName);
            if (rkey == null)
            {
                return false;
            }

            // Load strings
            if (!LoadString(rkey, ref m_sBaseURL, "OptionBaseURL"))
                return false;
            if (!LoadString(rkey, ref m_sAddressBook, "OptionAddressBook"))
                return false;
            if (!LoadString(rkey, ref m_sUserID, "OptionUserID"))
                return false;
            // Expects a DWORD here; the unboxing cast throws if the value is missing or of another
            // type. A stored 1 gives true and a stored 0 gives false.
            m_bShowOnStartup = ((int)rkey.GetValue("OptionShowOnStartup")) > 0;

            // In OAuth mode only the two tokens are required, and in password mode only the
            // password, matching what Store keeps for each mode.
            if (m_bOAuth)
            {
                if (!LoadString(rkey, ref m_sAccessToken, "OptionAccessToken"))
                    return false;
                if (!LoadString(rkey, ref m_sRefreshToken, "OptionRefreshToken"))
                    return false;
                // In OAuth mode a failed decryption shows a message and clears the stored
                // credentials, so both tokens end up empty.
                m_sAccessToken = Decrypt(m_sAccessToken);
                m_sRefreshToken = Decrypt(m_sRefreshToken);
            }
            else
            {
                if (!LoadString(rkey, ref m_sPassword, "OptionPassword"))
                    return false;
                m_bShowOnStartup = ((int)rkey.GetValue("OptionShowOnStartup")) > 0;
                m_sPassword = Decrypt(m_sPassword);
            }

            // When the value is missing, the field keeps its default true and the default 1 is
            // written for next time.
            if (rkey.GetValue("OptionIncludeAttachment") != null)
                m_bIncludeAttachment = ((int)rkey.GetValue("OptionIncludeAttachment")) > 0;
            else
            {
                // A writable handle is needed because rkey was opened read-only; CreateSubKey
                // opens the existing key for writing.
                RegistryKey rkey1 = local_hkcu.CreateSubKey(m_sResKeyName);
                rkey1.SetValue("OptionIncludeAttachment", 1);
            }

            // === deprecated value (was replaced by OptionConfirmSending) === 
            m_bConfirmEmail = ((int)rkey.GetValue("OptionConfirmEmail")) > 0;

            // Like OptionShowOnStartup, this value must exist as a DWORD or the cast throws.
            m_bConfirmContact = ((int)rkey.GetValue("OptionConfirmContact")) > 0;
            // A missing value leaves the field at its default false and stores 0.
            if (rkey.GetValue("OptionConfirmSending") != null)
                m_bConfirmSending = ((int)rkey.GetValue("OptionConfirmSending")) > 0;
            else
            {
                RegistryKey rkey1 = local_hkcu.CreateSubKey(m_sResKeyName);
                rkey1.SetValue("OptionConfirmSending", 0);
            }

            // Tracking categories live in their own key, and a missing key or value is not an
            // error here.
            RegistryKey tKey = local_hkcu.OpenSubKey(TRACKING_OPTIONS_REGKEY);
            if (tKey != null)
            {
                if (tKey.GetValue("TrackCategories") != null)
                {
                    m_bCategorizing = (string)tKey.GetValue("TrackCategories", "");
                }
                else
                {
                    m_bCategorizing = "";
                }
            }
            else
            {
                m_bCategorizing = "";
            }


            // The stored integer is mapped through Int2ContactType, so an out-of-range number
            // becomes Individual.
            m_nDefaultContactType = Int2ContactType((int)rkey.GetValue("OptionDefaultContactType"));

            // Cast to a nullable int so that a missing value gives null and simply turns the sync
            // button off instead of throwing.
            int? ientry = (int?)rkey.GetValue("OptionMaxSyncEnabled");
            m_bEnableSyncButton = ientry != null && ientry>0;

            local_hkcu.Close();
            // True is reached only when the key and every required string were present.
            return true;
        }

        // Store options into registry (without any tests)
        // contains the registry code!
        private static void Store()
        {
            RegistryKey local_hkcu = Registry.CurrentUser;
            // CreateSubKey creates the key on first save or opens it for writing.
            RegistryKey rkey = local_hkcu.CreateSubKey(m_sResKeyName);
            if (rkey == null)
            {
                return;
            }

            // Only the credential kind of the current mode is kept; DeleteValue with false does
            // not throw when the other kind is already absent.
            if (m_bOAuth)
            {
                rkey.SetValue("OptionAccessToken", Encrypt(m_sAccessToken));
                rkey.SetValue("OptionRefreshToken", Encrypt(m_sRefreshToken));
                rkey.DeleteValue("OptionPassword", false);
            }
            else
            {
                rkey.SetValue("OptionPassword", Encrypt(m_sPassword));
                rkey.DeleteValue("OptionAccessToken", false);
                rkey.DeleteValue("OptionRefreshToken", false);
            }
            rkey.SetValue("OptionBaseURL", m_sBaseURL);
            rkey.SetValue("OptionAddressBook", m_sAddressBook);
            rkey.SetValue("OptionUserID", m_sUserID);
            // Booleans are written as 1 or 0 DWORDs, which Load turns back into true or false by
            // testing for a value above zero.
            rkey.SetValue("OptionShowOnStartup", m_bShowOnStartup ? 1 : 0);
            rkey.SetValue("OptionIncludeAttachment", m_bIncludeAttachment ? 1 : 0);
            rkey.SetValue("OptionConfirmEmail", m_bConfirmEmail ? 1 : 0);
            rkey.SetValue("OptionConfirmContact", m_bConfirmContact ? 1 : 0);
            rkey.SetValue("OptionConfirmSending", m_bConfirmSending ? 1 : 0);
            // The enum is stored as its integer mapping (0, 1 or 2), not by name.
            rkey.SetValue("OptionDefaultContactType", ContactType2Int(m_nDefaultContactType));
            rkey.SetValue("OptionMaxSyncEnabled", m_bEnableSyncButton ? 1 : 0);

            // add email tracking options to different registry key location
            RegistryKey ekey = local_hkcu.CreateSubKey(TRACKING_OPTIONS_REGKEY);
            ekey.SetValue("TrackCategories", m_bCategorizing);

            local_hkcu.Close();
        }

        /**
         * @brief handle credentials
         * @param string userID the userid to encrypt
         * @param string password the password to encrypt
         * This is for replacing the need to open the wizard to update the password or userid only
         */
        public static void UpdateCreds(string addressBook = null, string userID = null, string password = null,
                                        string refreshToken = null, string accessToken= null)
        {
            // A null argument means that value is left unchanged, both in memory and in the
            // registry.
            RegistryKey redit = Registry.CurrentUser;
            RegistryKey rkey = redit.CreateSubKey(m_sResKeyName);
            if (rkey == null)
                return;
            // In OAuth mode the tokens are replaced only when both are given, and the password
            // argument is ignored.
            if (m_bOAuth)
            {
                if (refreshToken != null && accessToken != null)
                {
                    m_sRefreshToken = refreshToken;
                    m_sAccessToken = accessToken;
                    rkey.SetValue("OptionRefreshToken", Encrypt(m_sRefreshToken));
                    rkey.SetValue("OptionAccessToken", Encrypt(m_sAccessToken));
                    rkey.DeleteValue("OptionPassword", false);
                }
            }
            else if (password != null)
            {
                m_sPassword = password;
                rkey.SetValue("OptionPassword", Encrypt(m_sPassword));
                rkey.DeleteValue("OptionAccessToken", false);
                rkey.DeleteValue("OptionRefreshToken", false);
            }
            if (addressBook != null)
            {
                m_sAddressBook = addressBook;
                rkey.SetValue("OptionAddressBook", m_sAddressBook);
            }
            if (userID != null)
            {
                m_sUserID= userID;
                rkey.SetValue("OptionUserID", m_sUserID);
            }

            redit.Close();
        }

        /**
         * @brief delete credentials
         *  This is for deleting the credentials
         */
        public static void DeleteCreds()
        {
            // blank out the static variables as well
            m_sAddressBook = "";
            m_sUserID = "";
            m_sPassword = "";
            m_sAccessToken = "";
            m_sRefreshToken = "";

            // Only the credential values are removed; base URL and the other options stay stored.
            RegistryKey redit = Registry.CurrentUser;
            RegistryKey rkey = redit.CreateSubKey(m_sResKeyName);
            if (rkey == null)
                return;
            rkey.DeleteValue("OptionAddressBook", false);
            rkey.DeleteValue("OptionUserID",false);
            rkey.DeleteValue("OptionPassword", false);
            rkey.DeleteValue("OptionRefreshToken", false);
            rkey.DeleteValue("OptionAccessToken", false);
            redit.Close();
        }

        // Show the options wizard page dialog
        public static bool ShowWizardDialog(Outlook._Application Application)
        {
            Logger.Enter("ShowWizardDialog");

            bool rc = false;
            OptionsWizard dlg = new OptionsWizard(Application);

            // LoadString can leave these fields null when a value was missing, so they are made
            // empty before being passed to the dialog.
            if (m_sPassword == null)
                m_sPassword = "";
            if (m_sUserID == null)
                m_sUserID = "";
            if (m_sAddressBook == null)
                m_sAddressBook = "";
            if (m_sBaseURL == null)
                m_sBaseURL = "";
            if (m_sAccessToken == null)
                m_sAccessToken = "";
            if (m_sRefreshToken == null)
                m_sRefreshToken = "";

            // Of the two tokens, only the access token is handed to the wizard, and neither token
            // is copied back below.
            dlg.m_sBaseURL = m_sBaseURL;
            dlg.m_sAddressBook = m_sAddressBook;
            dlg.m_sUserID = m_sUserID;
            dlg.m_sPassword = m_sPassword;
            dlg.m_sOAuthAccessToken = m_sAccessToken;
            dlg.m_bIncludeAttachment = m_bIncludeAttachment;
            dlg.m_bConfirmEmail = m_bConfirmEmail;
            dlg.m_bConfirmContact = m_bConfirmContact;
            dlg.m_bConfirmSending = m_bConfirmSending;
            dlg.m_bShowOnStartup = m_bShowOnStartup;
            dlg.m_nDefaultContactType = ContactType2Int(m_nDefaultContactType);

            dlg.SetupControls();
            dlg.ShowDialog();
            // Settings change only on OK; Store then writes them all at once.
            if (dlg.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                m_sBaseURL = dlg.m_sBaseURL;
                m_sAddressBook = dlg.m_sAddressBook;
                m_sUserID = dlg.m_sUserID;
                m_sPassword = dlg.m_sPassword;
                m_bIncludeAttachment = dlg.m_bIncludeAttachment;
                m_bConfirmEmail = dlg.m_bConfirmEmail;
                m_bConfirmContact = dlg.m_bConfirmContact;
                m_bConfirmSending = dlg.m_bConfirmSending;
                m_bShowOnStartup = dlg.m_bShowOnStartup;
                m_nDefaultContactType = Int2ContactType(dlg.m_nDefaultContactType);

                Store();

                m_bReady = true;
                
                rc = true;
            }
            else
            {
                // On cancel only the show-on-startup choice is kept and saved, so unticking it
                // still stops the wizard next time.
                m_bShowOnStartup = dlg.m_bShowOnStartup;
                RegistryKey local_hkcu = Registry.CurrentUser;  // store into HKCU
                RegistryKey rkey = local_hkcu.CreateSubKey(m_sResKeyName);
                if (rkey != null)
                    rkey.SetValue("OptionShowOnStartup", m_bShowOnStartup ? 1 : 0);

                // Marked ready even on cancel, so a later Init call does not reload or show the
                // wizard again.
                m_bReady = true;
            }

            Logger.Leave("ShowWizardDialog");

            return rc;
        }

        // Show the general options dialog
        public static bool ShowDialog(Outlook._Application Application)
        {
            Logger.Enter("ShowDialog");

            bool rc = false;
            OptionsDlg dlg = new OptionsDlg(Application);

            // Only the password gets a null guard here, unlike in the wizard.
            if (m_sPassword == null)
                m_sPassword = "";

            dlg.m_sBaseURL = m_sBaseURL;
            dlg.m_sAddressBook = m_sAddressBook;
            dlg.m_sUserID = m_sUserID;
            dlg.m_sPassword = m_sPassword;
            dlg.m_bIncludeAttachment = m_bIncludeAttachment;
            dlg.m_bConfirmEmail = m_bConfirmEmail;
            dlg.m_bConfirmContact = m_bConfirmContact;
            // The tracking categories can be edited only in this dialog, not in the wizard.
            dlg.m_bCategorizing = m_bCategorizing;
            dlg.m_bConfirmSending = m_bConfirmSending;
            dlg.m_bShowOnStartup = m_bShowOnStartup;
            dlg.m_nDefaultContactType = ContactType2Int(m_nDefaultContactType);

            dlg.SetupControls();
            dlg.ShowDialog();
            // On cancel nothing is changed, in memory or in the registry, and false is returned.
            if (dlg.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                m_sBaseURL = dlg.m_sBaseURL;

                m_sAddressBook = dlg.m_sAddressBook;
                m_sUserID = dlg.m_sUserID;
                m_sPassword = dlg.m_sPassword;
                m_bIncludeAttachment = dlg.m_bIncludeAttachment;
                m_bConfirmEmail = dlg.m_bConfirmEmail;
                m_bConfirmContact = dlg.m_bConfirmContact;
                m_bCategorizing = dlg.m_bCategorizing;
                m_bConfirmSending = dlg.m_bConfirmSending;
                m_bShowOnStartup = dlg.m_bShowOnStartup;
                m_nDefaultContactType = Int2ContactType(dlg.m_nDefaultContactType);

                Store();

                m_bReady = true;
                rc = true;
            }

            Logger.Leave("ShowDialog");

            return rc;
        }

        #region encrypt/decrypt
        /**
         * @brief encrypts given input
         * @param string text to encrypt
         * @return string encrypted string
         */
        internal static string Encrypt(string s)
        {
            string encrypted = "";

            // In OAuth mode the text is protected with the Windows data protection API for the
            // current user, using entropy got by decrypting s_EncryptedEntropy; the result is
            // Base64 so it can be stored as a registry string.
            if (m_bOAuth)
            {
                byte[] data = System.Text.Encoding.UTF8.GetBytes(s);

                try
                {
                    return Convert.ToBase64String(
                        System.Security.Cryptography.ProtectedData.Protect(data,
                            System.Text.Encoding.UTF8.GetBytes(EncryptionHelper.Decrypt(s_EncryptedEntropy)),
                            System.Security.Cryptography.DataProtectionScope.CurrentUser));
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    // On failure an empty string is returned, which Store or UpdateCreds then
                    // write as the saved value.
                    Logger.Log("Data was not encrypted. An error occurred.");
                    encrypted = "";
                }
            }
            else
            {
                // The same protection as the saved server credentials.
                encrypted = TalkToServer.Ecred(s);
            }

            return encrypted;
        }

        /**
         * @brief decrypts given input
         * @param string text to decrypt
         * @return string decrypted string
         */
        internal static string Decrypt(string s)
        {
            string decrypted = "";
            
            // The mode must match the one used by Encrypt; a value written in one mode cannot be
            // read in the other.
            if (m_bOAuth)
            {
                // Only CryptographicException is caught below, so input that is not valid Base64
                // throws from this call.
                byte[] data = Convert.FromBase64String(s);

                try
                {
                    decrypted = System.Text.Encoding.UTF8.GetString(
                        System.Security.Cryptography.ProtectedData.Unprotect(data,
                            System.Text.Encoding.UTF8.GetBytes(EncryptionHelper.Decrypt(s_EncryptedEntropy)),
                            System.Security.Cryptography.DataProtectionScope.CurrentUser));
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    // Unprotect fails when the data was protected for another user or with other
                    // entropy.
                    Logger.Log("Data was not decrypted. An error occurred.");
                    decrypted = "";

                    // refresh token was encrypted with previous scheme.user needs to re-enter password and get new tokens.
                    string strMsg = UtilitiesResString.ResString("MSG_ENCRYPTION_UPDATE");
                    System.Windows.Forms.MessageBox.Show(strMsg, UtilitiesResString.ResString("VALRARIA"));
                    // DeleteCreds also blanks the in-memory credential fields, so the user has to
                    // enter the credentials again to get new tokens.
                    DeleteCreds();
                }
            }
            else
            {
                // A password saved with the fixed key, before the user's data protection key was
                // used, is still read.
                decrypted = TalkToServer.Dcred(s);
            }

            // An empty result means decryption failed in OAuth mode.
            return decrypted;
        }
        #endregion

    }
    
}
