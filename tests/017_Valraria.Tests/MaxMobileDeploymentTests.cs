/*
 * Tests how the MaxMobile wireless deployment runs against an in-memory host with its own config
 * file. Host() seeds users, a login and a System row. Each test then calls MaxMobileHelper and
 * reads the rows it wrote to the MECISyncScheduleTbl, Favorites and Email tables. The first test
 * also decrypts the config block at the end of the mail body to check its settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BridaTix.Server;
using Xunit;

namespace Valraria.SharedUtilities.Tests
{
    /// <summary>The MaxMobile wireless deployment against the BridaTix server and MaConfig stand-ins.</summary>
    public class MaxMobileDeploymentTests
    {
        private const string Login = "login-mobile";
        private static readonly string Template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "MaxMobileOTADeploymentTemplate.txt");

        private static MaHost Host()
        {
            // Each call writes a new ini file under a fresh name and points MACONFIG_FILE at it,
            // so no test sees another's workspace settings.
            string store = Path.Combine(Path.GetTempPath(), "017-maconfig-" + Guid.NewGuid().ToString("N") + ".ini");
            File.WriteAllText(store, "[WS1]\nDSGN_ISAPI_WML=http://wap.example.test/ws1\n");
            Environment.SetEnvironmentVariable("MACONFIG_FILE", store);

            MaHost host = new MaHost();
            host.AddLogin(Login, "ADMIN", "WS1", "SRV");
            host.Table("Users").Add(new { User_Id = "ADMIN", User_Name = "admin", User_DisplayName = "Admin", User_Email_Address = "admin@example.test" });
            // This user has a password, sync turned on and some rights set, so a deployment for
            // this user creates sync rows and favourite lists.
            host.Table("Users").Add(new { User_Id = "JOE", User_Name = "joe", User_DisplayName = "Joe Bloggs", User_Email_Address = "Joe@Example.test", Password = "pw",
                OutlookSynchronization = 1, Rights_Client = 1, Rights_CustomerService = 0, Rights_Opportunities = 1 });
            // The empty mail address is the case that should make the deployment write nothing at
            // all.
            host.Table("Users").Add(new { User_Id = "NOMAIL", User_Name = "nomail", User_DisplayName = "No Mail", User_Email_Address = "", OutlookSynchronization = 1, Rights_Client = 1 });
            // The machine id read here ends up as db_id in the encrypted config.
            host.Table("System").Add(new { Data_Machine_Id = 7 });
            return host;
        }

        [Fact]
        public void DeploymentWritesSyncRowsFavouriteListsAndMessage()
        {
            MaHost host = Host();
            new MaxMobileHelper().InitiateWirelessDeployment("JOE", "http://sync.example.test/mm", Template, Login, host);

            IList<Dictionary<string, object>> sync = host.Table("MECISyncScheduleTbl").Rows;
            // The sync rows come out in this fixed order, so later asserts can reach them by
            // index: 3 is Contacts 2, 4 is Opportunities and 5 is Tasks 2.
            Assert.Equal(new[] { "Friendly Names", "Lookups", "Dependencies", "Contacts 2", "Opportunities", "Tasks 2", "Appointments 2", "Appt Links" },
                sync.Select(r => (string)r["SyncTable"]));
            Assert.All(sync, r => Assert.Equal("JOE", r["MaxUserId"]));

            // One favourite list for contacts (0) and one for opportunities (2), named by the sync rows.
            IList<Dictionary<string, object>> lists = host.Table("Favorites").Rows;
            Assert.Equal(new[] { 0, 2 }, lists.Select(r => (int)r["Related_To"]));
            Assert.Equal("MaxFavList=" + lists[0]["Type_Id"] + ";", sync[3]["SyncCriteria"]);
            Assert.Equal("FavList=" + lists[1]["Type_Id"] + ";", sync[4]["SyncCriteria"]);
            // The Tasks 2 row gets a time window as its criteria, not a favourite list.
            Assert.Equal("StartOffset=00-00-05T00:00:00;EndOffset=00-00-14T00:00:00;", sync[5]["SyncCriteria"]);

            Dictionary<string, object> mail = host.Table("Email").Rows.Single();
            Assert.Equal("Admin <admin@example.test>", mail["Mail_From"]);
            Assert.Equal("Joe@Example.test", mail["Mail_To"]);
            string body = (string)mail["Body"];
            Assert.StartsWith("To: Joe Bloggs <Joe@Example.test>\n\n", body);
            // Line breaks are changed to \n first, so the check passes whichever line endings the
            // template file uses.
            Assert.Contains("open this link on your device:\nhttp://sync.example.test/mm/bb.aspx\n", body.Replace("\r\n", "\n"));
            Assert.Contains("http://wap.example.test/ws1", body);
            // This shows that every template tag has been replaced.
            Assert.DoesNotContain("<%", body);
            // The body must end with the config block: one line of uppercase hex in 16-character
            // groups, which is one 8-byte DES block per group.
            Assert.Matches("\n//config\n([0-9A-F]{16})+\nconfig//\n$", body);

            // The config block is the DES (ECB) encrypted settings, keyed by the lower-cased address.
            string hex = body.Substring(body.IndexOf("//config\n") + 9).Split('\n')[0];
            // Turns each pair of hex digits into one byte, so "3F" becomes 0x3F.
            byte[] data = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
            // The DES key is the first eight characters of the user's address after lower-casing.
            // The mixed-case address on the user row gives the same key.
            byte[] key = Enumerable.Range(0, 8).Select(i => (byte)"joe@example.test"[i]).ToArray();
            using (DES des = DES.Create())
            {
                des.Mode = CipherMode.ECB;
                des.Key = key;
                string config = Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
                // This is the whole decrypted text, spaces included, so any change to the config
                // format fails this test.
                Assert.Equal("<MaxMobileConfig user_id='JOE' max_pwd='pw' workspace='WS1' sync_url='http://sync.example.test/mm' db_id='7'  />", config);
            }
        }

        [Fact]
        public void UsersWithoutMailOrWithSyncSettingsGetNoNewRows()
        {
            MaHost host = Host();
            new MaxMobileHelper().InitiateWirelessDeployment("NOMAIL", "http://sync.example.test/mm", Template, Login, host);
            Assert.Empty(host.Table("MECISyncScheduleTbl").Rows);
            Assert.Empty(host.Table("Email").Rows);

            // A user who already has MaxMobile sync settings keeps them and only gets the message again.
            host.Table("MECISyncScheduleTbl").Add(new { MaxUserId = "JOE", ExtType = "581B4E3B-8D73-4338-98E8-AFF5AAB75FFB", SyncTable = "Lookups" });
            new MaxMobileHelper().InitiateWirelessDeployment("JOE", "http://sync.example.test/mm", Template, Login, host);
            Assert.Single(host.Table("MECISyncScheduleTbl").Rows);
            Assert.Empty(host.Table("Favorites").Rows);
            Assert.Single(host.Table("Email").Rows);
        }

        [Fact]
        public void WithoutTemplateTheBuiltInMessageIsUsed()
        {
            // The template path points to a folder that does not exist, so the message falls back
            // to the built-in text. The sync URL ends in a slash.
            string body = new MaxMobileHelper().CreateDeploymentMessageBody("JOE", "http://sync.example.test/mm/",
                Path.Combine(Path.GetTempPath(), "no-such-folder"), Login, Host(), "WS1", "");
            // Even with the trailing slash on the URL, the link has only one slash before bb.aspx.
            Assert.Contains("Click on the following link to install the software.\n\nhttp://sync.example.test/mm/bb.aspx\n\n", body);
        }
    }
}
