/*
 * Command-line tool that logs in to an address book and imports either an Excel report template or
 * a Word template from an XML file. Main parses name=value arguments into the shared m_Paras
 * collection and prints usage when the command is missing or "help". It then calls Login, which
 * also sets m_AbMaster, and passes that object and the login string to the importer chosen by the
 * command. Any exception is written to the log file when one is given, otherwise to the console.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml;

namespace ExcelReportHelper
{
    class Program
    {
        const string ParaName_Ab = "ab";
        const string ParaName_User = "user";
        const string ParaName_Pwd = "pwd";
        const string ParaName_Cmd = "cmd";
        const string ParaName_Log = "log";
        /// <summary>
        /// Keys are stored in lower case by GetParameters, so every lookup uses the lowercase
        /// constants above.
        /// </summary>
        private static NameValueCollection m_Paras;
        private static Valraria.Data.AddressBookMaster m_AbMaster;
        private static string m_LoginString = null;

        private static void Main(string[] args)
        {
            m_Paras = GetParameters(args);
            if (string.IsNullOrEmpty(m_Paras[ParaName_Cmd]) ||
                string.Compare(m_Paras[ParaName_Cmd], "help", true) == 0)
            {
                Console.WriteLine("Usuage:");
                Console.WriteLine("*** Import an Excel Report Template ***");
                Console.WriteLine("ExcelReportHelper Ab={AddressBook} user={user name} pwd={password} cmd={imp|impword} file={xml file path} [overwrite={true|false}]");
                Console.WriteLine("ExcelReportHelper Ab={AddressBook} user={user name} pwd={password} cmd={imp|impword} file={xml file path} [ver={version}] [sys={true|false}]");
                return;
            }
            try
            {
                // Login must run before the switch because it assigns m_AbMaster, which both
                // importers take.
                m_LoginString = Login();
                if (string.IsNullOrEmpty(m_LoginString))
                {
                    throw new Exception("Login failed for the AddressBook [" + m_Paras[ParaName_Ab] + "].");
                }
                // The command was already lowercased by ParseArgument, so cmd=IMP matches "imp".
                // Any other command falls through after login and does nothing.
                switch (m_Paras[ParaName_Cmd])
                {
                    case "imp": // Import a report template
                        {
                            var tplImporter = new Valraria.Data.Import.ExcelReportTemplateImporter(m_AbMaster, m_LoginString);
                            XmlDocument tplXmlDoc = new XmlDocument();
                            tplXmlDoc.Load(m_Paras["file"]);
                            tplImporter.ImportXML(tplXmlDoc);
                            break;
                        }
                    case "impword": // Import a Word template
                        {
                            var tplImporter = new Valraria.Data.Import.WordTemplateImporter(m_AbMaster, m_LoginString);
                            XmlDocument tplXmlDoc = new XmlDocument();
                            tplXmlDoc.Load(m_Paras["file"]);
                            tplImporter.ImportXML(tplXmlDoc);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                string errMsg = string.Empty;
                // When an inner exception exists, only its message and stack trace are reported
                // and the outer exception's text is dropped.
                if (ex.InnerException != null)
                {
                    errMsg = ex.InnerException.Message + Environment.NewLine + ex.InnerException.StackTrace;
                }
                else
                {
                    errMsg = ex.Message + Environment.NewLine + ex.StackTrace;
                }
                if (m_Paras[ParaName_Log] != null)
                {
                    // StreamWriter opened with a path overwrites an existing file, so the log
                    // holds only the latest error.
                    StreamWriter logFile = new StreamWriter(m_Paras[ParaName_Log]);
                    logFile.Write(errMsg);
                    logFile.Close();
                }
                else
                {
                    Console.WriteLine(errMsg);
                }
            }
        }

        /// <summary>
        /// Key   Value
        /// Ab    Data source address book
        /// User  Valraria user name
        /// Pwd   Valraria user's password
        /// Cmd   Command
        /// File  XML file path
        /// Log   Error log file path
        /// </summary>
        private static NameValueCollection GetParameters(string[] args)
        {
            NameValueCollection paras = new NameValueCollection();
            foreach (string arg in args)
            {
                string name;
                string value;
                ParseArgument(arg, out name, out value);
                if (!string.IsNullOrEmpty(name))
                {
                    // A repeated name replaces the earlier value; for example, cmd=imp cmd=impword
                    // leaves impword. Arguments that produced an empty name are skipped.
                    paras[name.ToLower()] = value;
                }
            }
            return paras;
        }

        private static void ParseArgument(string arg, out string name, out string value)
        {
            arg = arg.Trim();
            int indxEqual = arg.IndexOf('=');
            // Requires a non-empty name: "=x" (index 0) and "x" (index -1) both yield an empty
            // name and value.
            if (indxEqual > 0)
            {
                name = arg.Substring(0, indxEqual).ToLower();
                value = arg.Substring(indxEqual + 1);

                // Strip the double quotes at the beginning and end of value
                if (value.StartsWith("\"") && value.EndsWith("\""))
                {
                    // Trim removes every leading and trailing quote, not just one pair, so ""a""
                    // becomes a, and a value made of a single quote becomes empty.
                    value = value.Trim('\"');
                }

                // Convert user name to upper case for a case insensitive login.
                if (string.Compare(name, ParaName_User, true) == 0)
                {
                    value = value.ToUpper();
                    // The early return means only user and cmd values change case; other values
                    // such as pwd keep their case as typed.
                    return;
                }

                // Convert command to lower case for a case insensitive comparing.
                if (string.Compare(name, ParaName_Cmd, true) == 0)
                {
                    value = value.ToLower();
                    return;
                }
            }
            else
            {
                name = value = string.Empty;
            }
        }

        // Login
        private static string Login()
        {
            string loginString = null;
            Valraria.Data.GlobalAccess ga = new Valraria.Data.GlobalAccess();
            // Both settings are looked up by address book name; DB_SERVER then goes into the key
            // used to build m_AbMaster.
            string dbServer = ga.GetMaConfigString("", m_Paras[ParaName_Ab], "DB_SERVER");
            string ntAuthenticationClientside = ga.GetMaConfigString("", m_Paras[ParaName_Ab], "USE_NT_AUTHENTICATION");
            m_AbMaster = new Valraria.Data.AddressBookMaster(Valraria.Data.AddressBook.GenerateAddressBookKey(m_Paras[ParaName_Ab], dbServer));
            Valraria.Authentication.LoginManagerCOM loginMgr = new Valraria.Authentication.LoginManagerCOM();
            ulong pValidTime = 0;
            ulong pGraceTime = 0;
            // Name and password login is used only when USE_NT_AUTHENTICATION is not "yes" (any
            // case) and a user was given. Otherwise LoginAuth is called with the address book
            // alone.
            if (string.Compare(ntAuthenticationClientside, "yes", true) != 0
                && !string.IsNullOrEmpty(m_Paras[ParaName_User]))
            {
                loginMgr.Login(m_Paras[ParaName_Ab], // AddressBook
                    m_Paras[ParaName_User],
                    m_Paras[ParaName_Pwd],
                    ref pValidTime,
                    ref pGraceTime,
                    ref loginString);
            }
            else
            {
                loginMgr.LoginAuth(m_Paras[ParaName_Ab],
                    ref pValidTime,
                    ref pGraceTime,
                    ref loginString);
            }
            // A null or empty result here makes Main throw its login failure exception.
            return loginString;
        }
    }
}
