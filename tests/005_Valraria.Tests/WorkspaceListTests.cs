/*
 * Starts the notification host on two SqlServer workspaces, the first of which has no
 * USE_NT_AUTHENTICATION setting, and reads the NOTIFY log to show that a login is attempted for
 * both. The configuration file and the registry log settings are written into a fresh temp folder
 * the same way IteratorTests does it, and the host is halted before the assertions run.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Valraria.ServiceBus.Tests;
using Xunit;

// Both test classes set the process-wide MACONFIG_FILE and start a controller: they must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valraria.Notification.Iterator.Tests
{
    public class WorkspaceListTests
    {
        [Fact]
        public void AWorkspaceWithoutTheWindowsAuthenticationSettingIsStillLoggedInToAsSqlLogin()
        {
            string dir = Path.Combine(Path.GetTempPath(), "iterator-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "MaConfig.ini"),
                "[Global Settings]\nCOMMON_WORKSPACES=WS1,WS2\nWEBAPI_URL=http://127.0.0.1:9/QuaneTec\n" +
                "[WS1]\nDB_SYS_TYPE=SqlServer\nSERVICE_NTFC_USERID=NOTIFIER\nDB_NAME=CRM1\nDB_SERVER=127.0.0.1,9\n" +
                "[WS2]\nDB_SYS_TYPE=SqlServer\nSERVICE_NTFC_USERID=NOTIFIER\nDB_NAME=CRM2\nDB_SERVER=127.0.0.1,9\nUSE_NT_AUTHENTICATION=no\n");
            Environment.SetEnvironmentVariable("MACONFIG_FILE", Path.Combine(dir, "MaConfig.ini"));
            // The registry that the log settings are written to lives in the scratch folder, so
            // the values don't outlast the folder.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(dir, "registry"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\Valraria Software\\Valraria\\Modules\\NOTIFY"))
            {
                key.SetValue("Log Path", Directory.CreateDirectory(Path.Combine(dir, "logs")).FullName);
                key.SetValue("Log Level", 3);
                key.SetValue("Purge", 0);
            }

            var host = new Host();
            host.Start();
            string log = "";
            // Waits up to 60 seconds for the line naming CRM2, which only the second listed
            // workspace can produce, so a stop at WS1 would make this wait run out.
            for (int i = 0; i < 60 && !log.Contains("for database CRM2"); i++)
            {
                Thread.Sleep(1000);
                string file = Directory.GetFiles(dir, "*", SearchOption.AllDirectories).FirstOrDefault(f => f.Contains("NOTIFY_"));
                log = file == null ? "" : File.ReadAllText(file);
            }
            host.Halt();

            // WS1 has no USE_NT_AUTHENTICATION: it is read as "no", and the list goes on to WS2
            Assert.Contains("Unable to log in to http://127.0.0.1:9/QuaneTec/data.svc for database CRM1 as service user NOTIFIER", log);
            Assert.Contains("Unable to log in to http://127.0.0.1:9/QuaneTec/data.svc for database CRM2 as service user NOTIFIER", log);
            Directory.Delete(dir, true);
        }
    }
}
