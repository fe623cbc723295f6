/*
 * Starts Outlook with the add-in and runs a WebServer over the demo Crm on a free port of the
 * configured host. It rewrites the add-in's per-user registry settings and resets its static
 * state. Tests call Start to connect the add-in and build the explorer ribbon, then Click to press
 * ribbon buttons. Each call goes through Run, where a timer records and closes modal dialogs.
 * Dispose disconnects the add-in under the same dialog handling and stops the server even if
 * disconnecting throws.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Win32;
using ValrariaWebServer;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BrivoRia.Tests
{
    /// <summary>
    /// Outlook with the add-in loaded, set up for a fresh stand-in CRM server: what each test starts from.
    /// Dialogs the add-in opens are answered (and their texts kept in Dialogs) so no test waits on one.
    /// </summary>
    internal sealed class AddIn : IDisposable
    {
        /// <summary>
        /// The value is passed to IPAddress.Parse, so it must be an IP literal; a missing setting
        /// makes the constructor throw.
        /// </summary>
        private static readonly string Host = ConfigurationManager.AppSettings["ServerHost"];
        public readonly Crm Crm = Crm.Demo();
        public readonly WebServer Server;
        /// <summary>The server's address, as the user enters it.</summary>
        public readonly string Url;
        public readonly Outlook.Application Outlook;
        public readonly Connect Connect = new Connect();
        public readonly List<string> Dialogs = new List<string>();
        /// <summary>How a dialog is answered; null: its default button, or OK.</summary>
        public Func<Form, bool> Answer;
        /// <summary>
        /// Start sets this field; Click before Start finds it null.
        /// </summary>
        public RibbonHost Ribbon;

        /// <summary>
        /// With setUp false, the module key stays deleted and the add-in starts without a server
        /// URL or credentials.
        /// </summary>
        public AddIn(bool confirmEmail = false, bool enableSync = false, bool setUp = true, string outlookVersion = "16.0.0.6001")
        {
            Outlook = new Outlook.Application(outlookVersion);
            string host = Host;
            // Listening on port 0 lets the OS pick a free port; the probe is stopped so the server
            // can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Parse(host), 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new WebServer(Crm);
            Server.Start("http://" + host + ":" + port + "/");
            // The registry base URL below uses the same form, without the trailing slash that was
            // handed to Server.Start.
            Url = "http://" + host + ":" + port;
            // Deleting the whole tree, EmailTracking included, drops settings left by an earlier
            // test. Passing false means a missing key is not an error.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Valraria Software\Valraria\Modules\BrivoRia", false);

            // C# allows using on a null resource, so when setUp is false the key is null and the
            // block below is skipped.
            using (RegistryKey key = setUp ? Registry.CurrentUser.CreateSubKey(@"Software\Valraria Software\Valraria\Modules\BrivoRia") : null)
            if (setUp)
            {
                key.SetValue("OptionBaseURL", "http://" + host + ":" + port);
                key.SetValue("OptionAddressBook", "Demo");
                key.SetValue("OptionUserID", "ADMIN");
                // The password is stored only in the encrypted form that TripleDES produces from
                // the two byte arrays.
                key.SetValue("OptionPassword", new TripleDES(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24 },
                    new byte[] { 8, 2, 6, 5, 4, 3, 7, 12 }).Encrypt("admin"));
                key.SetValue("OptionShowOnStartup", 0);
                key.SetValue("OptionConfirmEmail", confirmEmail ? 1 : 0);
                key.SetValue("OptionConfirmContact", 0);
                key.SetValue("OptionConfirmSending", 0);
                key.SetValue("OptionDefaultContactType", 2);
                key.SetValue("OptionMaxSyncEnabled", enableSync ? 1 : 0);
            }
            // This subkey is written even when setUp is false.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Valraria Software\Valraria\Modules\BrivoRia\EmailTracking"))
            {
                key.SetValue("TrackInterval", 5);
                key.SetValue("SkipFolders", "Drafts");
            }
            // The value is keyed by this process's executable file name and applies to WebBrowser
            // controls hosted in the process.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION"))
                key.SetValue(System.IO.Path.GetFileName(System.Windows.Forms.Application.ExecutablePath), 11001, RegistryValueKind.DWord);
            // A fresh Outlook process: the add-in's settings are read anew.
            Options.m_bReady = false;
            Options.m_bShowOnStartup = true;
            Options.m_sBaseURL = Options.m_sAddressBook = Options.m_sUserID = Options.m_sPassword = "";
            Connect.m_CustomizedStrings = null;
            ValrariaRights.ResetRights();
            StaticCondition.Conditions.initialConditcion();
        }

        /// <summary>
        /// Sets Body to "Body of " plus the subject; for subject "Hi" the body is "Body of Hi".
        /// Receive then fills in the given sender.
        /// </summary>
        public Outlook.MailItem ReceivedMail(string senderName, string senderAddress, string subject)
        {
            Outlook.MailItem mail = (Outlook.MailItem)Outlook.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
            mail.Subject = subject;
            mail.Body = "Body of " + subject;
            mail.To = "Outlook User <user@localhost>";
            mail.Receive(senderName, senderAddress);
            return mail;
        }

        /// <summary>Outlook loads the add-in and its explorer ribbon.</summary>
        public void Start()
        {
            // The add-in interface takes this array by ref, so an empty one is passed.
            Array custom = new object[0];
            Run(() =>
            {
                // The order is connection, then startup complete, then a ribbon host for the
                // explorer ribbon on the active explorer. It all runs inside Run, so dialogs
                // opened during startup are answered.
                Connect.OnConnection(Outlook, ext_ConnectMode.ext_cm_Startup, null, ref custom);
                Connect.OnStartupComplete(ref custom);
                Ribbon = new RibbonHost(Connect, "Microsoft.Outlook.Explorer", Outlook.ActiveExplorer());
            });
        }

        public void Click(string id)
        {
            Run(() => Ribbon.Click(id));
        }

        /// <summary>Runs an action of the add-in; dialogs it opens meanwhile are answered.</summary>
        public void Run(Action action)
        {
            // A Windows Forms timer ticks on this same thread's message loop. It therefore fires
            // only while the action pumps messages, as a modal dialog does. Disposing the timer
            // ends the handling once the action returns.
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    // ToList takes a snapshot, because closing a form changes OpenForms during the
                    // loop.
                    foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (!form.Visible || !form.Modal)
                            continue;
                        // For a form titled "Confirm" holding a label "Send?" and buttons "Yes"
                        // and "No", the entry is "Confirm: Send? Yes No".
                        Dialogs.Add(form.Text + ": " + string.Join(" ", Texts(form)));
                        // When Answer returns true it has dealt with the form, and the default
                        // handling is skipped.
                        if (Answer != null && Answer(form))
                            continue;
                        if (form.AcceptButton != null)
                            form.AcceptButton.PerformClick();
                        // If the accept button did not close the form, setting DialogResult closes
                        // it. A form whose type is named MessageBoxForm gets Yes; any other form
                        // gets OK.
                        if (form.Visible)
                            form.DialogResult = form.GetType().Name == "MessageBoxForm" ? DialogResult.Yes : DialogResult.OK;
                    }
                };
                timer.Start();
                action();
            }
        }

        /// <summary>
        /// Walks depth first, yielding each control's text before those of its children. Empty
        /// control texts are skipped, but every list view subitem text is yielded, including the
        /// first subitem that holds the item text and any empty ones.
        /// </summary>
        private static IEnumerable<string> Texts(Control c)
        {
            foreach (Control child in c.Controls)
            {
                if (!string.IsNullOrEmpty(child.Text))
                    yield return child.Text;
                if (child is ListView)
                    foreach (ListViewItem item in ((ListView)child).Items)
                        foreach (ListViewItem.ListViewSubItem sub in item.SubItems)
                            yield return sub.Text;
                foreach (string t in Texts(child))
                    yield return t;
            }
        }

        public void Dispose()
        {
            Array custom = new object[0];
            try
            {
                // Disconnecting runs under Run, so shutdown dialogs are answered too.
                Run(() => Connect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom));
            }
            finally
            {
                // The finally block stops the server even when disconnecting throws.
                Server.Dispose();
            }
        }
    }
}
