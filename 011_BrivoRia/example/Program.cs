using System;
using System.Configuration;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BrivoRia.Example
{
    /// <summary>
    /// Does Outlook's part, and no more: starts the stand-in Outlook with a mail, a contact, an appointment
    /// and a task, loads the add-in (OnConnection, OnStartupComplete), loads its explorer ribbon and clicks the
    /// buttons named on the command line. "--setup" first stores the add-in's settings for the server of
    /// App.config (what the setup wizard stores), so the wizard does not open. The dialogs the jobs open wait
    /// for the user (under Xvfb: a VNC viewer on its display).
    ///   mono BrivoRia.Example.exe --setup Save2ABEntry CreateContact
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
                    key.SetValue("OptionConfirmEmail", 0);
                    key.SetValue("OptionConfirmContact", 0);
                    key.SetValue("OptionDefaultContactType", 2);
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
            RibbonHost ribbon = new RibbonHost(connect, "Microsoft.Outlook.Explorer", outlook.ActiveExplorer());
            foreach (string id in args)
            {
                if (id.StartsWith("--"))
                    continue;
                Console.WriteLine("{0}: {1}", id, ribbon.IsEnabled(id) ? "clicked" : "disabled, clicked anyway");
                ribbon.Click(id);
            }
            connect.OnBeginShutdown(ref custom);
            connect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            Console.WriteLine("Log: " + Logger.LogFile);
            return 0;
        }
    }
}
