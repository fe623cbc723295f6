using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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
    /// Word with the add-in loaded, both Valraria clients (stand-ins) on their pipes, and the CRM server (stand-in) on a
    /// free port of the host of the setting ServerHost: Web Access lists People from the server's address book, signed in
    /// as ADMIN; the Windows client serves People itself.
    /// </summary>
    public static class Crm
    {
        public static readonly ApplicationClass Word = new ApplicationClass();
        public static readonly Connect AddIn = new Connect();
        public static readonly RibbonHost Ribbon;
        public static readonly ClientStandIn Win, Web;
        public static readonly ValrariaWebServer.WebServer Server = new ValrariaWebServer.WebServer(ValrariaWebServer.Crm.Demo());
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "CyteDorTests");

        static Crm()
        {
            Directory.CreateDirectory(Folder);
            System.Windows.Forms.Application.Idle += Idle;
            Word.PrintFolder = Path.Combine(Folder, "printed");
            string host = ConfigurationManager.AppSettings["ServerHost"];
            TcpListener free = new TcpListener(IPAddress.Parse(host), 0);
            free.Start();
            string url = "http://" + host + ":" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            Server.Start(url);
            Win = NewClient(TalkToBrowser.WinPipe, url);
            Web = new ClientStandIn(TalkToBrowser.WebPipe, url);
            foreach (string[] p in People)
            {
                ValrariaWebServer.Entry entry = Server.Crm.AddEntry("Individual", p[1], p[2], "", "", "");
                entry.Details["City"] = p[3];
                Web.Records.Add(new Dictionary<string, string> { { "Key", entry.Key } });
            }
            Web.Login = new WebClient().UploadString(url + "Services/Search.aspx?request=TOKEN", "Demo|ADMIN|admin");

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

        /// <summary>The server's key of People[person], as Web Access lists it.</summary>
        public static string WebKey(int person)
        {
            return Web.Records[person]["Key"];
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
    }
}
