/*
 * Writes a JSON data file holding five databases that share one schema and one admin user. It
 * starts a DataService over that file on a free loopback port, starts the CSVImport plug-in, and
 * waits until the plug-in's net.tcp port accepts connections before making the channel factory.
 * The record helpers call Store.Handle directly and sign in afresh for a token on each call.
 * Import and GlobalEdit instead call the plug-in's service over a new channel each time. Csv and
 * Xlsx build input files in memory, and Dispose closes the factory, stops the plug-in and then
 * stops the service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using QuaneTecDataService;

namespace Valraria.Import.CSVImport.Tests
{
    /// <summary>
    /// The plug-in started as the controller starts it (its net.tcp service on CSVImportPort from App.config), the
    /// data service stand-in on a free port of 127.0.0.1, and a client of the plug-in's service.
    /// </summary>
    public sealed class Plugin : IDisposable
    {
        /// <summary>
        /// Each pair is a field path and its type. The name given to the store is the last path
        /// segment, so "/Opportunity/AbEntry/Key" is named "Key". A related object appears both as
        /// an object field and as that object's key field.
        /// </summary>
        static readonly string[][] Schema =
        {
            new[] { "/AbEntry/Key", "AbEntryKey" }, new[] { "/AbEntry/Type", "StringField" }, new[] { "/AbEntry/ParentKey", "AbEntryKey" },
            new[] { "/AbEntry/Company", "StringField" }, new[] { "/AbEntry/LastName", "StringField" }, new[] { "/AbEntry/FirstName", "StringField" },
            new[] { "/Address/Key", "AddressKey" }, new[] { "/Address/ParentKey", "AbEntryKey" }, new[] { "/Address/Line1", "StringField" }, new[] { "/Address/City", "StringField" },
            new[] { "/Opportunity/Key", "OpportunityKey" }, new[] { "/Opportunity/Name", "StringField" }, new[] { "/Opportunity/Amount", "NumericField" },
            new[] { "/Opportunity/AbEntry", "AbEntryObject" }, new[] { "/Opportunity/AbEntry/Key", "AbEntryKey" },
            new[] { "/Case/Key", "CaseKey" }, new[] { "/Case/Subject", "StringField" }, new[] { "/Case/Description", "StringField" },
            new[] { "/Case/AbEntry", "AbEntryObject" }, new[] { "/Case/AbEntry/Key", "AbEntryKey" },
            new[] { "/Lead/Key", "LeadKey" }, new[] { "/Lead/LastName", "StringField" }, new[] { "/Lead/Company", "StringField" },
            new[] { "/Note/Key", "NoteKey" }, new[] { "/Note/Text", "StringField" },
        };

        readonly CSVImport plugin = new CSVImport();
        readonly DataService service;
        readonly ChannelFactory<IWCFService> factory;

        public Plugin()
        {
            // Every database gets the same content, with its own empty Records and NextId 0, so
            // records in one database are not seen from another.
            var dbs = new JObject();
            foreach (var name in new[] { "Csv", "Xlsx", "Leads", "History", "Edit" })
            {
                // Keys maps entity names to tab-separated templates containing {id}, and {Type}
                // for AbEntry; they are handed to the store as they stand.
                dbs[name] = JObject.FromObject(new
                {
                    Users = new[] { new { UID = "ADMIN", Password = "admin", DisplayName = "Admin" } },
                    Schema = Schema.Select(s => new { Key = s[0], Type = s[1], Name = s[0].Split('/').Last() }),
                    Keys = new Dictionary<string, string>
                    {
                        ["AbEntry"] = "{Type}\t{id}\t0", ["Address"] = "Address\t{id}\t0", ["Opportunity"] = "Opportunity\t{id}\t0", ["Case"] = "CSCase\t{id}\t0",
                        ["Lead"] = "Lead\t{id}\t0", ["Import"] = "Import\t{id}\t0",
                    },
                    NextId = 0,
                    Records = new JObject(),
                });
            }
            // The store is read from this temp file; the versions and Databases written here form
            // its top level.
            var file = Path.GetTempFileName();
            File.WriteAllText(file, new JObject(new JProperty("VersionMajor", 2), new JProperty("VersionMinor", 0), new JProperty("Databases", dbs)).ToString());

            // Port 0 makes the OS pick a free port, which is released again before DataService
            // binds it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            service = new DataService(new DataStore(file), port);
            service.Start();

            // Behind GemBox's licence check: the test hands the stand-in the import's placeholder key.
            GemBox.Spreadsheet.SpreadsheetInfo.AcceptLicenseKey("YOUR-GEMBOX-LICENSE-KEY");
            plugin.Init(null);
            // the service opens on the plug-in's own thread
            WaitFor(() => { try { new TcpClient("127.0.0.1", 5518).Close(); return "open"; } catch (SocketException) { return null; } });
            // Transport security is off, and the message size limit is raised from WCF's default
            // of 65536 bytes so that large file payloads are not rejected.
            var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue };
            factory = new ChannelFactory<IWCFService>(binding, new EndpointAddress("net.tcp://127.0.0.1:5518"));
        }

        public DataStore Store { get { return service.Store; } }

        public string SignIn(string database)
        {
            // Sends Authenticate with the database, user ADMIN and password admin, then returns
            // Data.Token from the reply. Each helper calls this, so every request uses a fresh
            // token.
            return (string)JObject.Parse(Store.Handle("Authenticate", new JObject(new JProperty("Database", database), new JProperty("UID", "ADMIN"), new JProperty("Password", "admin")).ToString()))["Data"]["Token"];
        }

        public string Authentication(string database)
        {
            // Wraps the details in an Authentication object. APIUrl points the plug-in at the
            // service's URL, while the helpers here reach the store directly.
            return new JObject(new JProperty("Authentication", JObject.FromObject(new
            {
                APIUrl = service.ServiceUrl, Token = SignIn(database), BasicAuthenticationHeader = "", Culture = "en-US", DatabaseId = database, CurrentUserId = "ADMIN"
            }))).ToString();
        }

        /// <summary> The records of an entity in a database, as the service keeps them. </summary>
        public List<JObject> Records(string database, string entity)
        {
            // An empty entity object carries no criteria. Only the object entries of the reply's
            // Data are returned.
            var reply = JObject.Parse(Store.Handle(entity + "Read", new JObject(new JProperty("Token", SignIn(database)), new JProperty(entity, new JObject())).ToString()));
            return reply[entity]["Data"].OfType<JObject>().ToList();
        }

        /// <summary> Creates a record as the service does; returns its key. </summary>
        public string Create(string database, string entity, JObject data)
        {
            var reply = JObject.Parse(Store.Handle("Create", new JObject(new JProperty("Token", SignIn(database)), new JProperty(entity, new JObject(new JProperty("Data", data)))).ToString()));
            return (string)reply[entity]["Data"]["Key"];
        }

        /// <summary> The text of the log document under an import record. </summary>
        public string Log(string database, JObject import)
        {
            // Single throws when zero or several documents have the import's key as their parent.
            var document = Records(database, "Document").Single(d => (string)d["ParentKey"] == (string)import["Key"]);
            // The read asks only for Key and downloadUrl, with a $EQ criterion on the document
            // key. The last segment of downloadUrl is parsed as the download id, so a URL ending
            // in "/7" gives 7.
            var reply = JObject.Parse(Store.Handle("DocumentRead", new JObject(new JProperty("Token", SignIn(database)), new JProperty("Document",
                new JObject(new JProperty("Scope", new JObject(new JProperty("Fields", new JObject(new JProperty("Key", 1), new JProperty("downloadUrl", 1))))),
                    new JProperty("Criteria", new JObject(new JProperty("SearchQuery", new JObject(new JProperty("Key", new JObject(new JProperty("$EQ", document["Key"])))))))))).ToString()));
            string name;
            return Encoding.UTF8.GetString(Store.Download(int.Parse(((string)reply["Document"]["Data"][0]["downloadUrl"]).Split('/').Last()), out name));
        }

        /// <summary> Sends an import to the plug-in's service and waits for its history to say it finished. </summary>
        public JObject Import(string database, string name, string package, byte[] file, string extension, string delimiter = "0")
        {
            var client = factory.CreateChannel();
            // Any reply other than "OK" throws with the reply text. The encoding is passed by its
            // name, and the final argument is true.
            Assert("OK", client.DoImport(name, package, Authentication(database), file, extension, Encoding.UTF8.EncodingName, delimiter, true));
            ((IClientChannel)client).Close();
            // The import finishes later, so the Import records are polled for a finished one with
            // this name. Names must therefore be unique within a database, or an earlier import's
            // record can match.
            return WaitFor(() => Records(database, "Import").FirstOrDefault(r => (string)r["Name"] == name && (int?)r["Status"] == BuiltInHistory.STATUS_FINISHED));
        }

        public void GlobalEdit(string database, string package, List<string> keys)
        {
            var client = factory.CreateChannel();
            // Unlike Import, this returns once the service answers and does not wait for the edit
            // to finish.
            Assert("OK", client.DoGlobalEdit(package, keys, Authentication(database)));
            ((IClientChannel)client).Close();
        }

        /// <summary>
        /// The class constraint lets null mean not found yet. The method tries 300 times with 100
        /// ms sleeps, about 30 seconds plus the time of each try, then throws TimeoutException. An
        /// exception thrown by found is passed straight up.
        /// </summary>
        public static T WaitFor<T>(Func<T> found) where T : class
        {
            for (int i = 0; i < 300; i++)
            {
                var value = found();
                if (value != null) return value;
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        static void Assert(string expected, string actual)
        {
            if (expected != actual) throw new InvalidOperationException("the service answered " + actual);
        }

        public static byte[] Csv(params string[] lines)
        {
            // Each line ends in CRLF, the last one too, so Csv("a,b", "1,2") gives
            // "a,b\r\n1,2\r\n". GetBytes writes no byte order mark.
            return Encoding.UTF8.GetBytes(string.Join("\r\n", lines) + "\r\n");
        }

        /// <summary> A workbook with one sheet of text cells. </summary>
        public static byte[] Xlsx(params string[][] rows)
        {
            // leaveOpen true keeps the stream usable after the archive is disposed. The archive
            // must be disposed before ToArray, because disposing writes the zip directory.
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                // Each part is written as an XML declaration followed by its markup.
                Action<string, string> add = (name, text) => { using (var w = new StreamWriter(zip.CreateEntry(name).Open())) w.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + text); };
                const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
                add("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                add("_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + rel + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                add("xl/workbook.xml", "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"" + rel + "\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                add("xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + rel + "/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                // Rows are numbered from 1, and column letters come from 'A' plus the cell index,
                // so the cell at row index 0, column index 1 is "B1". Cells can therefore map only
                // to columns A through Z. Every cell is an inline string with its text
                // XML-escaped.
                add("xl/worksheets/sheet1.xml", "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>"
                    + string.Concat(rows.Select((row, r) => "<row r=\"" + (r + 1) + "\">" + string.Concat(row.Select((cell, c) => "<c r=\"" + (char)('A' + c) + (r + 1) + "\" t=\"inlineStr\"><is><t>" + System.Security.SecurityElement.Escape(cell) + "</t></is></c>")) + "</row>"))
                    + "</sheetData></worksheet>");
            }
            return ms.ToArray();
        }

        public void Dispose()
        {
            // The factory is closed first, then the plug-in is stopped, and the data service is
            // disposed last.
            factory.Close();
            plugin.Stop();
            service.Dispose();
        }
    }
}
