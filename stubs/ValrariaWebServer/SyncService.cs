// Stand-in for the CRM web server that the Outlook add-in talks to (not in this tree): this is not the real server.
// The Outlook sync service (SOAP, /Services/OutlookSync/OutlookSyncService.svc). It keeps each profile's sync
// settings, takes the Outlook data (deflated UTF-16 XML, in chunks), and synchronises tasks: the CRM's tasks
// that Outlook does not have yet go to Outlook as new rows; the ids Outlook gives them come back with Commit.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace ValrariaWebServer
{
    public class SyncService
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Ns = "http://tempuri.org/";
        internal const string DefaultSettings =
            "<Settings><Appointments Enabled=\"True\"><SyncCriteria StartOffset=\"5 Days\" EndOffset=\"2 Weeks\" IncludePrivate=\"No\"/><SyncCriteriaExt MaxWins=\"Yes\"/></Appointments>"
            + "<Tasks Enabled=\"True\"><SyncCriteria StartOffset=\"5 Days\" EndOffset=\"2 Weeks\" IncludePrivate=\"No\" CarryForwardUnfinished=\"No\"/><SyncCriteriaExt MaxWins=\"Yes\"/></Tasks></Settings>";

        private readonly Crm m_Crm;
        private readonly Dictionary<string, string> m_Settings = new Dictionary<string, string>();
        private readonly Dictionary<string, MemoryStream> m_Upload = new Dictionary<string, MemoryStream>();
        private readonly Dictionary<string, User> m_Users = new Dictionary<string, User>();
        /// <summary>CRM task key -> Outlook entry id, per profile.</summary>
        public readonly Dictionary<string, string> TaskIds = new Dictionary<string, string>();
        /// <summary>The last data each profile sent (the decompressed request document).</summary>
        public readonly Dictionary<string, XDocument> Received = new Dictionary<string, XDocument>();

        public SyncService(Crm crm)
        {
            m_Crm = crm;
        }

        public string Handle(string soapAction, byte[] body)
        {
            XElement call = XDocument.Load(new MemoryStream(body)).Root.Element(Soap + "Body").Elements().First();
            Func<string, string> arg = name => (string)call.Element(Ns + name) ?? "";
            string profile = arg("machineName") + "|" + arg("userName") + "|" + arg("profileName");
            string op = call.Name.LocalName;
            List<object> outs = new List<object>();
            User user;
            m_Users.TryGetValue(profile, out user);
            switch (op)
            {
                case "Authenticate":
                {
                    User u;
                    // "time zone|token without its first letter"
                    string token = arg("authToken");
                    bool ok = m_Crm.Tokens.TryGetValue("t" + token.Substring(token.LastIndexOf('|') + 1), out u);
                    if (ok)
                        m_Users[profile] = u;
                    string settings;
                    bool exist = m_Settings.TryGetValue(profile, out settings);
                    outs.AddRange(new object[] { ok, exist, ok ? (exist ? settings : DefaultSettings) : "Wrong user id or password", "eNone", false });
                    break;
                }
                case "UpdateSettings":
                    if (user != null)
                        m_Settings[profile] = arg("criteriaXml");
                    outs.AddRange(new object[] { user != null, m_Settings.ContainsKey(profile), "" });
                    break;
                case "LastError":
                    outs.AddRange(new object[] { user == null ? "eWrongUserIdOrPassword" : "eNone", false, user == null ? "Not authenticated" : "" });
                    break;
                case "UploadDataChunk":
                    if (user != null)
                        Chunk(profile, arg("data"));
                    outs.AddRange(new object[] { user != null, false });
                    break;
                case "Synchronize":
                {
                    byte[] result = null;
                    if (user != null)
                    {
                        XDocument request = XDocument.Parse(Inflate(Chunk(profile, arg("data"))));
                        Received[profile] = request;
                        result = Deflate(Changes(profile, request, user).ToString(SaveOptions.DisableFormatting));
                    }
                    outs.AddRange(new object[] { user != null, false, result == null ? "" : Convert.ToBase64String(result) });
                    break;
                }
                case "Commit":
                {
                    if (user != null)
                    {
                        XDocument commit = XDocument.Parse(Inflate(Chunk(profile, arg("data"))));
                        m_Upload.Remove(profile);
                        XElement tasks = commit.Root.Element("Tasks");
                        if (tasks != null)
                            foreach (XElement row in tasks.Elements("Row"))
                                TaskIds[(string)row.Attribute("Id")] = (string)row.Attribute("NewId");
                    }
                    outs.AddRange(new object[] { user != null, false });
                    break;
                }
                default:
                    throw new ArgumentException("Unknown operation " + op);
            }
            string[] names = OutNames[op];
            XElement response = new XElement(Ns + (op + "Response"), names.Select((n, i) => new XElement(Ns + n, ToXml(outs[i]))));
            return new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body", response))).ToString(SaveOptions.DisableFormatting);
        }

        private static readonly Dictionary<string, string[]> OutNames = new Dictionary<string, string[]>
        {
            { "Authenticate", new[] { "success", "syncSettingsExist", "lastError", "syncFlags", "oAuthError" } },
            { "UpdateSettings", new[] { "success", "syncSettingsExist", "lastError" } },
            { "LastError", new[] { "syncError", "oAuthError", "description" } },
            { "UploadDataChunk", new[] { "success", "oAuthError" } },
            { "Synchronize", new[] { "success", "oAuthError", "result" } },
            { "Commit", new[] { "success", "oAuthError" } },
        };

        private static string ToXml(object value)
        {
            return value is bool ? ((bool)value ? "true" : "false") : (string)value;
        }

        /// <summary>Adds a chunk to the profile's upload; the last chunk returns the whole upload and starts a new one.</summary>
        private byte[] Chunk(string profile, string base64)
        {
            MemoryStream ms;
            if (!m_Upload.TryGetValue(profile, out ms))
                m_Upload[profile] = ms = new MemoryStream();
            byte[] data = Convert.FromBase64String(base64);
            ms.Write(data, 0, data.Length);
            return ms.ToArray();
        }

        /// <summary>
        /// The server's side of a sync: the CRM's tasks of the user that Outlook has not got, as new rows; the
        /// Outlook tasks that are not yet in the CRM become CRM tasks.
        /// </summary>
        private XElement Changes(string profile, XDocument request, User user)
        {
            m_Upload.Remove(profile);
            XElement tasksIn = request.Root.Element("Tasks");
            if (tasksIn != null)
            {
                foreach (XElement row in tasksIn.Elements("Row"))
                {
                    string id = (string)row.Attribute("Id");
                    if (!TaskIds.ContainsValue(id))
                    {
                        CrmTask t = new CrmTask { Key = m_Crm.NewKey("TK"), Activities = (string)row.Element("Subject"),
                            DateTime = (string)row.Element("DueDate"), AssignTo = user.Key };
                        m_Crm.Tasks.Add(t);
                        TaskIds[t.Key] = id;
                    }
                }
            }
            XElement tasksOut = new XElement("Tasks", m_Crm.Tasks.Where(t => !TaskIds.ContainsKey(t.Key) && (t.AssignTo ?? "").Split('|')[0] == user.Key).Select(t =>
                new XElement("Row", new XAttribute("Id", t.Key), new XAttribute("New", "True"), new XElement("Subject", t.Activities),
                    new XElement("Importance", "1"), new XElement("Status", "0"), new XElement("ReminderSet", "False"),
                    new XElement("DueDate", (t.DateTime ?? "").Length >= 10 ? t.DateTime.Substring(0, 10) : DateTime.Today.ToString("yyyy-MM-dd")))));
            return new XElement("OutlookSyncResponse", new XElement("Appointments"), new XElement("Contacts"), tasksOut);
        }

        internal static string Inflate(byte[] data)
        {
            using (DeflateStream ds = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
            using (MemoryStream ms = new MemoryStream())
            {
                ds.CopyTo(ms);
                return Encoding.BigEndianUnicode.GetString(ms.ToArray());
            }
        }

        internal static byte[] Deflate(string text)
        {
            byte[] data = Encoding.BigEndianUnicode.GetBytes(text);
            using (MemoryStream ms = new MemoryStream())
            {
                using (DeflateStream ds = new DeflateStream(ms, CompressionMode.Compress))
                    ds.Write(data, 0, data.Length);
                return ms.ToArray();
            }
        }
    }
}
