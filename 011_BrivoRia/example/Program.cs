using System;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BrivoRia.Example
{
    /// <summary>
    /// Does Outlook's part, and no more: starts the stand-in Outlook with a mail, a contact, an appointment
    /// and a task, loads the add-in (OnConnection, OnStartupComplete) and clicks the ribbon buttons named on the
    /// command line, in order, on the ribbon that holds each: the explorer's with the mail selected, the read
    /// window's (R.*) with the mail open, the compose window's (SendAndSave*, AddMaxAddress) with a new mail to its
    /// sender open, the contact window's (C.*) with the contact open. "EmailType=name" picks an item of the compose
    /// ribbon's e-mail type drop-down; "Send" sends the new mail with Outlook's own Send button. A disabled button
    /// is not clicked. "--setup" first stores what the setup wizard stores for the server of App.config, so the
    /// wizard does not open. The dialogs the jobs open wait for the user (under Xvfb: a VNC viewer on its display).
    /// With e-mail tracking on, Outlook stays open until the add-in's auto-save timer has fired once.
    ///   mono BrivoRia.Example.exe --setup Save2ABEntry R.CreateTask EmailType=Sales SendAndSave2ABEntry C.CreateContact
    /// </summary>
    internal static class Program
    {
        private const string SettingsKey = @"Software\Valraria Software\Valraria\Modules\BrivoRia";

        [STAThread]
        private static int Main(string[] args)
        {
            if (Array.IndexOf(args, "--setup") >= 0)
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                {
                    key.SetValue("OptionBaseURL", ConfigurationManager.AppSettings["ServerUrl"]);
                    key.SetValue("OptionAddressBook", "Demo");
                    key.SetValue("OptionUserID", "ADMIN");
                    key.SetValue("OptionPassword", new TripleDES(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24 },
                        new byte[] { 8, 2, 6, 5, 4, 3, 7, 12 }).Encrypt("admin"));
                    key.SetValue("OptionShowOnStartup", 0);
                    key.SetValue("OptionIncludeAttachment", 1);
                    key.SetValue("OptionConfirmEmail", 0);
                    key.SetValue("OptionConfirmContact", 0);
                    key.SetValue("OptionConfirmSending", 0);
                    key.SetValue("OptionDefaultContactType", 2);
                    // The wizard's sync pages: appointments, tasks and contacts synchronized by hand.
                    key.SetValue("OptionMaxSyncEnabled", 1);
                }
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey + @"\EmailTracking"))
                    key.SetValue("TrackCategories", "");
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey + @"\Synchronization"))
                {
                    key.SetValue("SyncFrequency", 2);
                    key.SetValue("SyncInterval", 1);
                    key.SetValue("SyncIntervalUnits", 1);
                    key.SetValue("SyncTime", DateTime.Now.ToString());
                }
                // The web browser mode the add-in sets for Outlook on its first start (it then asks for a restart).
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION"))
                    key.SetValue(System.IO.Path.GetFileName(System.Windows.Forms.Application.ExecutablePath), 11001, RegistryValueKind.DWord);
            }

            Outlook.Application outlook = new Outlook.Application();
            Outlook.MailItem mail = (Outlook.MailItem)outlook.CreateItem(Outlook.OlItemType.olMailItem);
            mail.Subject = "Quote for 20 licences";
            mail.Body = "Hello, please send us the quote.";
            mail.To = "Outlook User <user@localhost>";
            mail.Receive("Ann Smith", "ann.smith@example.com");
            Outlook.ContactItem contact = (Outlook.ContactItem)outlook.CreateItem(Outlook.OlItemType.olContactItem);
            contact.FirstName = "Bob";
            contact.LastName = "Jones";
            contact.CompanyName = "Jones Ltd";
            contact.Email1Address = "bob@jones.example";
            contact.Save();
            Outlook.AppointmentItem appointment = (Outlook.AppointmentItem)outlook.CreateItem(Outlook.OlItemType.olAppointmentItem);
            appointment.Subject = "Review";
            appointment.Start = DateTime.Today.AddDays(1).AddHours(10);
            appointment.End = appointment.Start.AddHours(1);
            appointment.Save();
            Outlook.TaskItem task = (Outlook.TaskItem)outlook.CreateItem(Outlook.OlItemType.olTaskItem);
            task.Subject = "Call Ann back";
            task.DueDate = DateTime.Today.AddDays(2);
            task.Save();
            outlook.ActiveExplorer().Select(mail);

            Connect connect = new Connect();
            Array custom = new object[0];
            connect.OnConnection(outlook, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            connect.OnStartupComplete(ref custom);
            OutlookWindows windows = new OutlookWindows(outlook, connect, mail, contact);
            foreach (string id in args)
            {
                if (id.StartsWith("--"))
                    continue;
                if (id == "Send")
                {
                    windows.Open(OutlookWindows.Compose).Send();
                    Console.WriteLine("Send: " + (windows.Reply.Sent ? "sent" : "not sent"));
                    continue;
                }
                if (id.StartsWith("EmailType="))
                {
                    windows.Open(OutlookWindows.Compose);
                    XElement item = windows.Ribbon.Find("EmailType").Elements().First(e => (string)e.Attribute("label") == id.Substring(10));
                    windows.Ribbon.Select("EmailType", (string)item.Attribute("id"), item.ElementsBeforeSelf().Count());
                    Console.WriteLine(id + ": picked");
                    continue;
                }
                string ribbon = windows.RibbonOf(id);
                if (ribbon == null)
                {
                    Console.WriteLine("{0}: not a button of a ribbon", id);
                    continue;
                }
                windows.Open(ribbon);
                bool enabled = windows.Ribbon.IsEnabled(id);
                Console.WriteLine("{0}: {1}", id, enabled ? "clicked" : "disabled");
                if (enabled)
                    windows.Ribbon.Click(id);
            }
            windows.Open(OutlookWindows.Explorer);
            // The add-in's auto-save of tracked e-mails runs on its timer, every TrackInterval minutes.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey + @"\EmailTracking"))
            {
                int minutes = key == null ? 0 : (int)key.GetValue("TrackInterval", 0);
                if (minutes > 0)
                {
                    Console.WriteLine("E-mail tracking is on: Outlook stays open {0} minute(s), until the auto-save has run", minutes);
                    System.Threading.Thread.Sleep(TimeSpan.FromMinutes(minutes).Add(TimeSpan.FromSeconds(10)));
                }
            }
            connect.OnBeginShutdown(ref custom);
            connect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            Console.WriteLine("Log: " + Logger.LogFile);
            return 0;
        }
    }
}
