/*
 * Runs the notification iterator inside a test host against configuration written to a scratch
 * folder, and checks what it logs and publishes. Scratch points MACONFIG_FILE at a fresh
 * MaConfig.ini, and registry values under the NOTIFY module key send the log into that same
 * folder, which the test polls while the host runs. Recorder subscribes to GenerateNotifications
 * and keeps every message it gets, so a test can assert that nothing was published. A second test
 * reads the web API address straight from OnPremiseAuthentication.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Valraria.ServiceBus.Controller;
using Valraria.ServiceBus.Interface;
using Valraria.ServiceBus.Tests;
using Xunit;

namespace Valraria.Notification.Iterator.Tests
{
    /// <summary>Subscribes to what the Iterator publishes.</summary>
    public class Recorder : IMicroservice
    {
        /// <summary>
        /// Static, so a test can read it without a reference to the instance the bus made; Event
        /// takes the list's lock for each add.
        /// </summary>
        public static readonly List<IMessage> Received = new List<IMessage>();
        public List<string> GetMessageFilter() { return new List<string> { "GenerateNotifications" }; }
        public void Init(IServiceBusController controller) { }
        public void Event(IMessage E) { lock (Received) Received.Add(E); }
        public void Stop() { }
    }

    public class IteratorTests
    {
        /// <summary>
        /// Each call makes a new, uniquely named folder, writes the ini text there and repoints the
        /// process-wide MACONFIG_FILE at it; the caller owns deleting the folder.
        /// </summary>
        private static string Scratch(string iniText)
        {
            string dir = Path.Combine(Path.GetTempPath(), "iterator-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "MaConfig.ini"), iniText);
            Environment.SetEnvironmentVariable("MACONFIG_FILE", Path.Combine(dir, "MaConfig.ini"));
            return dir;
        }

        [Fact]
        public void EachPassLogsInToTheSqlServerWorkspacesThroughTheBus()
        {
            string dir = Scratch(
                "[Global Settings]\nCOMMON_WORKSPACES=WS.1,WS2\nWEBAPI_URL=http://127.0.0.1:9/QuaneTec\n" +
                "[WS1]\nDB_SYS_TYPE=SqlServer\nSERVICE_NTFC_USERID=NOTIFIER\nDB_NAME=CRM1\nDB_SERVER=127.0.0.1,9\nUSE_NT_AUTHENTICATION=no\n" +
                "[WS2]\nDB_SYS_TYPE=Oracle\nSERVICE_NTFC_USERID=NOTIFIER\nDB_NAME=CRM2\nUSE_NT_AUTHENTICATION=no\n");
            // the notification log goes where the (Mono-emulated) registry says, at level "verbose"
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(dir, "registry"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\Valraria Software\\Valraria\\Modules\\NOTIFY"))
            {
                // Log Path points at a logs folder inside the scratch folder, so the poll below
                // finds the NOTIFY_ file there.
                key.SetValue("Log Path", Directory.CreateDirectory(Path.Combine(dir, "logs")).FullName);
                key.SetValue("Log Level", 3);
                key.SetValue("Purge", 0);
            }

            var host = new Host();
            host.Start();
            string log = "";
            // Polls once a second for up to 60 seconds, rereading the first file whose path
            // contains NOTIFY_ until the login failure is logged; a missing file reads as empty.
            for (int i = 0; i < 60 && !log.Contains("Unable to log in"); i++)
            {
                Thread.Sleep(1000);
                string file = Directory.GetFiles(dir, "*", SearchOption.AllDirectories).FirstOrDefault(f => f.Contains("NOTIFY_"));
                log = file == null ? "" : File.ReadAllText(file);
            }
            host.Halt();

            // SQL Server can't be had here: the login of the one SqlServer workspace fails, so nothing is published
            Assert.Contains("Reason: Database not available", log);
            Assert.Contains("Unable to log in to http://127.0.0.1:9/QuaneTec/data.svc for database CRM1 as service user NOTIFIER", log);
            // CRM2 belongs to the Oracle workspace and must not appear in the log at all.
            Assert.DoesNotContain("CRM2", log);
            Assert.Empty(Recorder.Received);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ApiUrlIsRelativeToTheParentOfTheWebSiteOrAbsolute()
        {
            Scratch("[Global Settings]\nWEBAPI_URL=api/\nEMPLOYEE_PORTAL_URL=https://crm.example/web/Default.aspx\n");
            string web = null;
            Assert.Equal("https://crm.example/api/data.svc", new OnPremiseAuthentication().GetAPIURL(null, ref web));
            Assert.Equal("https://crm.example/web", web);

            // The first scratch folder is removed before Scratch repoints MACONFIG_FILE at a
            // second one.
            Directory.Delete(Path.GetDirectoryName(Environment.GetEnvironmentVariable("MACONFIG_FILE")), true);
            string dir = Scratch("[Global Settings]\nWEBAPI_URL=http://api.example/QuaneTec/Data.svc\n");
            // An absolute WEBAPI_URL is returned unchanged, and with no EMPLOYEE_PORTAL_URL in
            // this file, web comes back empty.
            Assert.Equal("http://api.example/QuaneTec/Data.svc", new OnPremiseAuthentication().GetAPIURL(null, ref web));
            Assert.Equal("", web);
            Directory.Delete(dir, true);
        }
    }
}
