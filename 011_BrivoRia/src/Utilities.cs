/*
 * Shared helpers for the Outlook add-in. They hide the Valraria toolbar after caching its
 * position, and find the contacts folder whose name the MAPI helper reports. They open client
 * records in the Valraria web application through an auto-login URL, and produce random hex
 * strings, URL-safe SHA-256 digests and a client id read from disk. The static Db fields hold
 * connection values that ComposeDSNString refreshes by reference, and user-facing text comes from
 * UtilitiesResString. WaitCursor shows the busy cursor from construction until the instance is
 * finalized.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Web.Services.Protocols;
using System.Web;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Security;
using Interop.MaOutlAddinMAPIHelperLib;

namespace BrivoRia
{
    public static class Utilities
    {
        #region variables declaration
        /// <summary>
        /// These four statics are shared with ComposeDSNString, which clears DbUserId and passes
        /// all four by ref to GetConfigValues, so a successful lookup leaves the values here for
        /// other code to read.
        /// </summary>
        public static string DbName = "";
        public static string DbWorkspace = "";
        public static string DbWorkspacePath = "";
        public static string DbUserId = "";

        public const string BarName_Valraria = "Valraria CRM Web Access Outlook Integration";
        private const string eFile = "Outlook-Addon";
        private const string eKey_DB_NAME = "DB_NAME";
        private const string eKey_DB_WORKSPACE_PATH = "DB_WORKSPACE_PATH";
        private const string eKey_OI_PASSWORD = "OI_PASSWORD";
        private const string eKey_OI_USERID = "OI_USERID";
        private const string eKey_DB_WORKSPACE = "DB_WORKSPACE";
        private const string eKey_TRUSTED_CONNECTION = "TRUSTED_CONNECTION";
        private const string eKey_CONFIRM_EMAIL = "CONFIRM_EMAIL";
        private const string eKey_CONFIRM_CONTACT = "CONFIRM_CONTACT";
        private const string eKey_DEFAULT_CONTACT_TYPE = "DEFAULT_CONTACT_TYPE";

        public static string FlagToDeleteMessage = "Valraria::DeleteThisMessage";

        public const string TbarName_Explorer = "Toolbar_Explorer";
        public const string TbarName_Contact = "Toolbar_Contact";
        public const string TbarName_Mail = "Toolbar_Mail";

        public static string[] DefaultContactPhoneDesc = { "", "", "", "" };
        public static string[] DefaultContactEmailDesc = { "", "", "" };

        #endregion


        /// <summary>
        /// Only logs entry and exit; UtilitiesShutdown calls it after the MAPI helper has been
        /// released.
        /// </summary>
        public static void Shutdown()
        {
            Logger.Enter("Shutdown");

            Logger.Leave("Shutdown");
        }

        /// <summary>
        /// Returns the text as it is, as does DecodeDisplayString, so a round trip through the pair
        /// leaves any string unchanged.
        /// </summary>
        public static string EncodeDisplayString(string text)
        {
            return text;
        }

        public static string DecodeDisplayString(string text)
        {
            return text;
        }

        /// <summary>
        /// Looks MessageId up as a resource name and, when that gives an empty string, shows the id
        /// itself, so an unknown id still produces a readable box.
        /// </summary>
        public static void ShowMessage(string MessageId)
        {
            string msg = UtilitiesResString.ResString(MessageId);
            if (msg.Length == 0)
            {
                msg = MessageId;
            }

            System.Windows.Forms.MessageBox.Show(msg, UtilitiesResString.ResString("VALRARIA"));
        }

        public static String GetAddressBookAlias(String baseURL)
        {
            return new Uri(baseURL).LocalPath.ToString();
        }


        /// <summary>
        /// Saves the toolbar's position under ToolbarName before deleting the bar, so
        /// GetValrariaToolbar can put it back in the same place next time. Does nothing if the
        /// parent is neither an Explorer nor an Inspector.
        /// </summary>
        public static void HideValrariaToolbar(object parent, string ToolbarName)
        {
            CommandBars cbs = null;
            CommandBar maxcb = null;

            // will be the Valraria toolbar as a specific command bar of the Explorer or Contact
            // get the command bars into the CommandBars dynamic list
            if (parent is Explorer)
                cbs = ((Explorer)parent).CommandBars;
            else if (parent is Inspector)
                cbs = ((Inspector)parent).CommandBars;
            // A parent that is neither an Explorer nor an Inspector leaves cbs null, and the
            // method ends before anything is cached.
            if (cbs == null)
                return;

            foreach (object item in cbs)
                if (item is CommandBar && ((CommandBar)item).Name == BarName_Valraria)
                {
                    maxcb = (CommandBar)item;
                    // The snapshot is taken before Delete so the position survives removal of the
                    // bar; it is cached under the caller's ToolbarName, not under the bar's own
                    // name.
                    ToolbarPosition tbpos = new ToolbarPosition();
                    tbpos.Position = (int)maxcb.Position;
                    tbpos.RowIndex = maxcb.RowIndex;
                    tbpos.Top = maxcb.Top;
                    tbpos.Left = maxcb.Left;
                    tbpos.Height = maxcb.Height;
                    tbpos.Width = maxcb.Width;
                    tbpos.Name = ToolbarName;
                    ToolbarPosCache.SetToolbarPosition(tbpos.Name, tbpos);
                    maxcb.Visible = false;
                    // A failed delete is ignored because the bar is already hidden and its
                    // position already stored.
                    try
                    {
                        maxcb.Delete();
                    }
                    catch
                    {

                    }
                    // Only the first bar carrying the Valraria name is handled.
                    break;
                }
        }


        public static bool GetConfigValues(
            bool ManglePathForTrusted,
            ref string DbName,
            ref string DbWorkspacePath,
            ref string DbPwd,
            ref string DbUserId,
            ref string DbWorkspace)
        {
            return false;
        }

        /// <summary>
        /// Sets both confirmations to true, leaves ContactType as the caller passed it, shows the
        /// default-settings message and reports success every time.
        /// </summary>
        public static bool GetConfirmSettings(ref bool ConfirmEmail, ref bool ConfirmContact, ref int ContactType)
        {
            ConfirmEmail = true;
            ConfirmContact = true;
            System.Windows.Forms.MessageBox.Show(UtilitiesResString.ResString("MSG_TEXT_DEFAULT_CONFIRM_SETTING"));

            return true;
        }

        /// <summary>
        /// Builds a DSN connection string from the workspace values, returning an empty string when
        /// GetConfigValues reports failure. A path such as "DSN:Sales" gives "DSN=Sales"; any other
        /// path P with workspace W gives "DSN=MAP_W;PATH=P".
        /// </summary>
        private static string ComposeDSNString(out string DbPwd)
        {
            string DbString = "";
            string path = "";
            // DbUserId is the static field, and both it and DbPwd start empty before the lookup.
            DbUserId = "";
            DbPwd = "";

            if (Utilities.GetConfigValues(true, ref DbName, ref DbWorkspacePath, ref DbPwd, ref DbUserId, ref DbWorkspace))
            {
                path = DbWorkspacePath;
                path.ToUpper();
                if (path.StartsWith(@"DSN:"))
                {
                    // Drops the four characters of the "DSN:" prefix so only the data source name
                    // follows "DSN=".
                    path = path.Remove(0, 4);
                    DbString = "DSN=";
                    DbString += path;
                }
                else
                {
                    DbString = "DSN=MAP_";
                    DbString += DbWorkspace;
                    DbString += ";PATH=";
                    DbString += DbWorkspacePath;
                }
            }

            return DbString;
        }

        /// <summary>
        /// Depth-first search that checks the folder itself before its subfolders and returns the
        /// first exact, case-sensitive name match. For Contacts containing A, which contains B, a
        /// search for "B" tests Contacts, then A, then B. It returns null when no folder in the
        /// tree matches.
        /// </summary>
        static MAPIFolder FindFolderByName(MAPIFolder Parent, string FolderName)
        {
            MAPIFolder FoundFolder = null;

            if (Parent.Name == FolderName)
                return Parent;

            foreach (MAPIFolder SubFolder in Parent.Folders)
            {
                FoundFolder = FindFolderByName(SubFolder, FolderName);
                if (FoundFolder != null)
                    return FoundFolder;
            }

            return null;
        }

        public static MAPIFolder GetContactsFolder(NameSpace Session)
        {
            MAPIHelper helper = null;
            String ContactFolderName = "";
            MAPIFolder Contact = null;
            MAPIFolder DefaultFolder = null;

            Logger.Enter("GetContactsFolder");

            helper = UtilitiesGetMAPIHelper.GetMAPIHelper();
            ContactFolderName = helper.GetDefaultContactsFolderName();
            Logger.Log("Contact folder name is " + ContactFolderName);

            // The search starts at the default contacts folder, so a folder of the same name
            // elsewhere in the store is not found.
            DefaultFolder = Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);

            Contact = FindFolderByName(DefaultFolder, ContactFolderName);

            if (Contact == null)
            {
                Logger.Log("Contact folder not found");
            }

            Logger.Leave("GetContactsFolder");

            return Contact;
        }

        /// <summary>
        /// Joins the keys of the selected contacts into one LIST parameter for the auto-login URL
        /// and opens that URL. For example, keys K1 and K2 give "LIST(K1,K2)", which is URL-encoded
        /// as a whole before GetAutoLoginURL receives it.
        /// </summary>
        public static void ViewClientsInValraria(ListView lv)
        {
            StringBuilder sbKeyList = new StringBuilder();

            sbKeyList.Append("LIST(");
            for (int i = 0; i < lv.SelectedItems.Count; i++)
            {
                ListViewItem lvi = lv.SelectedItems[i];
                // Items without a Tag are skipped; a Tag that is not a ValrariaContact makes the
                // cast throw.
                if (lvi.Tag != null)
                {
                    ValrariaContact MxC = (ValrariaContact)lvi.Tag;
                    string ClientKey = MxC.Key;
                    if (i > 0)
                        sbKeyList.Append(",");
                    sbKeyList.Append(ClientKey);
                }
            }

            sbKeyList.Append(")");

            string strParam = HttpUtility.UrlEncode(sbKeyList.ToString());

            TalkToServer server = new TalkToServer();
            string url = server.GetAutoLoginURL(strParam);
            Process.Start(url);
        }

        /// <summary>
        /// Same as ViewClientsInValraria but uses checked items. "LIST(" is added only with the
        /// first key, so with nothing checked the parameter is just ")".
        /// </summary>
        public static void ViewClientsInValrariaChk(ListView lv)
        {
            StringBuilder sbKeyList = new StringBuilder();

            foreach (ListViewItem lvi in lv.Items)
            {
                if (lvi.Checked && lvi.Tag != null)
                {
                    ValrariaContact MxC = (ValrariaContact)lvi.Tag;
                    string ClientKey = MxC.Key;
                    // The builder is empty only before the first checked key, which decides
                    // between writing the opening "LIST(" and a separating comma.
                    if (sbKeyList.Length > 0)
                    {
                        sbKeyList.Append(",");
                    }
                    else
                    {
                        sbKeyList.Append("LIST(");
                    }
                    sbKeyList.Append(ClientKey);
                }
            }

            sbKeyList.Append(")");

            string strParam = HttpUtility.UrlEncode(sbKeyList.ToString());

            TalkToServer server = new TalkToServer();
            string url = server.GetAutoLoginURL(strParam);
            Process.Start(url);
        }

        /// <summary>
        /// Wraps a single key in the same LIST form the list views build, so "K1" becomes
        /// "LIST(K1)" before encoding.
        /// </summary>
        public static void ViewABEntryInValraria(string sABEntryKey)
        {
            TalkToServer server = new TalkToServer();
            string url = server.GetAutoLoginURL(HttpUtility.UrlEncode("LIST(" + sABEntryKey + ")"));
            Process.Start(url);
        }

        public static void LoadDefaultDescriptions()
        {
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of rawData and returns the digest in URL-safe Base64: '+' becomes
        /// '-', '/' becomes '_', and trailing '=' padding is removed. The 32-byte digest encodes to
        /// 44 characters ending in one '=', so every result is 43 characters long.
        /// </summary>
        public static string ComputeSha256Hash(string rawData)
        {
            // Create a SHA256   
            using (SHA256 sha256Hash = SHA256.Create())
            {
                // ComputeHash - returns byte array  
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));

                // convert to a form that's Base64 format, but code (+=) and don't pad, to make it suitable for a URL
                string code = Convert.ToBase64String(bytes);
                code = Regex.Replace(code, "\\+", "-");
                code = Regex.Replace(code, @"\/", "_");
                code = Regex.Replace(code, @"=+$", "");

                return code;
            }
        }

        /// <summary>
        /// Fills digits/2 random bytes, each written as two uppercase hex characters, and adds one
        /// more hex digit from a further random byte when digits is odd. For example, 5 gives 2
        /// bytes, that is 4 characters, plus one digit from extra[0] % 16, making 5 characters. A
        /// value of 0 gives an empty string.
        /// </summary>
        public static string GetRandomHexNumber(int digits)
        {
            byte[] buffer = new byte[digits / 2];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(buffer);
                string result = String.Concat(buffer.Select(x => x.ToString("X2")).ToArray());
                if (digits % 2 == 0)
                    return result;
                byte[] extra = new byte[1];
                rng.GetBytes(extra);
                return result + (extra[0] % 16).ToString("X");
            }
        }

        /// <summary>
        /// Reads the client id from OAuthClient.txt under the common program files folder, falling
        /// back to the same path under the x86 common program files folder. It returns null when
        /// neither file exists, which the log records as switching to password authentication.
        /// </summary>
        public static string GetClientID()
        {
            Logger.Enter("GetClientID");

            string ClientID = null;
            string KeyFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\Valraria\OAuthClient.txt";
            string KeyFile32 = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86) + @"\Valraria\OAuthClient.txt";

            if (ClientID == null && File.Exists(KeyFile))
            {
                ClientID = File.ReadAllText(KeyFile);
            }
            else if (ClientID == null && File.Exists(KeyFile32))
            {
                ClientID = File.ReadAllText(KeyFile32);
            }
            else if (ClientID == null)
            {
                Logger.Log("ClientID incorrect or not found, switch to password authentication");
            }

            Logger.Leave("GetClientID");

            return ClientID;
        }

    }

    /// <summary>
    /// Constructing an instance shows the wait cursor. The finalizer restores the default cursor
    /// when the garbage collector finalizes the instance, not when it goes out of scope.
    /// </summary>
    public class WaitCursor
    {
        public WaitCursor()
        {
            Cursor.Current = Cursors.WaitCursor;
        }

        ~WaitCursor()
        {
            Cursor.Current = Cursors.Default;
        }
    }
}
