using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CyteDor;
using CyteDor.Data;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Win32;
using ValrariaClient;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CyteDor.Tests
{
    /// <summary>
    /// Word with the add-in loaded, both Valraria clients (stand-ins) on their pipes, and the CRM server's merge
    /// pages answered by a small HTTP listener on 127.0.0.1 that keeps what it is sent.
    /// </summary>
    public static class Crm
    {
        public static readonly ApplicationClass Word = new ApplicationClass();
        public static readonly Connect AddIn = new Connect();
        public static readonly RibbonHost Ribbon;
        public static readonly ClientStandIn Win, Web;
        public static readonly List<KeyValuePair<string, string>> Posts = new List<KeyValuePair<string, string>>();
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "CyteDorTests");
        public static byte[] TemplateDoc;
        private static readonly HttpListener Server = new HttpListener();

        static Crm()
        {
            Directory.CreateDirectory(Folder);
            System.Windows.Forms.Application.Idle += Idle;
            Word.PrintFolder = Path.Combine(Folder, "printed");
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            Server.Prefixes.Add(url);
            Server.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            Win = NewClient(TalkToBrowser.WinPipe, url);
            Web = NewClient(TalkToBrowser.WebPipe, url);
            Web.Login = "session1";

            object missing = Type.Missing;
            Word.Documents.Add(ref missing, ref missing, ref missing, ref missing);
            Array custom = new object[0];
            AddIn.OnConnection(Word, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            UseClient(TalkToBrowser.CLIENT.WEB);
            Ribbon = new RibbonHost(AddIn, "Microsoft.Word.Document", null);
        }

        public static readonly string[][] People =
        {
            new[] { "1", "Ada", "Lovelace", "London" },
            new[] { "2", "Alan", "Turing", "Wilmslow" },
            new[] { "3", "Grace", "Hopper", "Arlington" },
            new[] { "4", "Eve", "", "" },
        };

        private static ClientStandIn NewClient(string pipe, string url)
        {
            ClientStandIn c = new ClientStandIn(pipe, url);
            c.FieldLists["FieldListAbEntry"] = Fields();
            foreach (string[] p in People)
                c.Records.Add(new Dictionary<string, string> { { "Key", p[0] }, { "C.FirstName", p[1] }, { "C.LastName", p[2] }, { "C.City", p[3] } });
            return c;
        }

        private static List<KeyValuePair<string, string>> Fields()
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("C.FirstName", "First Name"),
                new KeyValuePair<string, string>("C.LastName", "Last Name"),
                new KeyValuePair<string, string>("C.City", "City"),
            };
        }

        /// <summary>Both clients run; the one used last (the registry) is taken when the add-in next checks.</summary>
        public static void UseClient(TalkToBrowser.CLIENT client)
        {
            Registry.CurrentUser.CreateSubKey("SOFTWARE\\Valraria Software\\WordAddIn").SetValue("LastUsed", client == TalkToBrowser.CLIENT.WEB ? 1 : 0, RegistryValueKind.DWord);
            typeof(DataManager).GetField("m_client", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(DataManager.Instance, TalkToBrowser.CLIENT.NOTSET);
        }

        /// <summary>A new active document holding the text, saved in the test folder.</summary>
        public static DocumentClass NewDocument(string name, string text)
        {
            object missing = Type.Missing;
            Document doc = Word.Documents.Add(ref missing, ref missing, ref missing, ref missing);
            doc.ActiveWindow.Selection.TypeText(text);
            doc.SaveAs(Path.Combine(Folder, name + ".docx"));
            return (DocumentClass)doc;
        }

        public static DocumentClass Active { get { return (DocumentClass)Word.ActiveDocument; } }

        /// <summary>
        /// Answers each dialog that opens: Answering gets it first; a message box left open is closed with its
        /// default button and its text kept in Messages; any other dialog is cancelled. No test waits for a user.
        /// </summary>
        public static Action<Form> Answering = f => { };
        public static readonly List<string> Messages = new List<string>();

        private static void Idle(object sender, EventArgs e)
        {
            foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToList())
            {
                Answering(f);
                if (f.DialogResult != DialogResult.None)
                    continue;
                if (f.GetType().Name == "MessageBoxForm")
                {
                    Messages.Add((string)f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(f));
                    f.DialogResult = DialogResult.OK;
                }
                else
                    f.DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>The control of type T in the form whose text is the given one (any, when null).</summary>
        public static T Find<T>(Control parent, string text = null) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T && (text == null || c.Text == text))
                    return (T)c;
                T inner = Find<T>(c, text);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        public static string Decode64(string xml, string element)
        {
            int start = xml.IndexOf("<" + element + ">") + element.Length + 2;
            return Encoding.UTF8.GetString(Convert.FromBase64String(xml.Substring(start, xml.IndexOf("</" + element + ">") - start)));
        }

        private static void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx = Server.GetContext();
                string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                string request = ctx.Request.QueryString["request"];
                lock (Posts)
                    Posts.Add(new KeyValuePair<string, string>(request ?? "VALUES", body));
                byte[] answer = Encoding.UTF8.GetBytes(Answer(request, ctx.Request.QueryString["key"], body) ?? "");
                if (request == "TEMPLATEDOC")
                    answer = TemplateDoc;
                if (request == "GETENVELOPEFORMAT")
                    ctx.Response.StatusCode = 404;
                ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                ctx.Response.Close();
            }
        }

        private static string Answer(string request, string key, string body)
        {
            switch (request)
            {
                case null:
                    string[] person = People.First(p => p[0] == key);
                    return "<AbEntries><AbEntry C.FirstName=\"" + person[1] + "\" C.LastName=\"" + person[2] + "\" C.City=\"" + person[3] + "\"/></AbEntries>";
                case "GETVERSION": return "<SearchResults VersionMajor=\"4\" VersionMinor=\"0\"/>";
                case "FieldListAbEntry":
                    return "<MergeFields>" + string.Concat(Fields().Select(f => "<Field name=\"" + f.Key + "\" friendlyName=\"" + f.Value + "\"/>")) + "</MergeFields>";
                case "FieldListUser":
                case "FieldListOpportunity":
                case "FieldListCSCase": return "<MergeFields/>";
                case "WORDSTRINGCUSTOMIZATION": return "<CustomStrings/>";
                case "GETDOCUMENTOPTIONS":
                    return "<DocumentOptions CurrentABEntry=\"Ada Lovelace\" DefaultOwner=\"u1\" DefaultReadAccess=\"r1\" DefaultCategory=\"c1\">"
                        + "<Categories><Option Value=\"Letters\" Name=\"c1\"/></Categories><Owners><Option Value=\"Sam\" Name=\"u1\"/></Owners>"
                        + "<ReadAccess><Option Value=\"Everyone\" Name=\"r1\"/></ReadAccess></DocumentOptions>";
                case "TEMPLATELIST": return "<Templates><Template ID=\"t1\" Value=\"Offer\" Description=\"An offer\"/></Templates>";
                case "FULLACCESSREADACCESS": return "<Accesses><FullAccess ID=\"u1\" Value=\"Sam\"/><ReadAccess ID=\"r1\" Value=\"Everyone\"/></Accesses>";
                case "GETCUSTOMFORMATADDRESS":
                    return "<CustomFormatAddresses>" + string.Concat(body.Split('|').Select(id => People.First(p => p[0] == id))
                        .Select(p => "<Address Value=\"" + p[1] + " " + p[2] + "&#13;&#10;" + p[3] + "\"/>")) + "</CustomFormatAddresses>";
                default: return "<Result Inserted=\"1\"/>";
            }
        }
    }
}
