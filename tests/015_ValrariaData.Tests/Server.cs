using System;
using System.Linq;
using Valraria.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valraria.Data.Tests
{
    /// <summary>The address book the web sites open: a master on the in-memory BridaTix server, one login per test.</summary>
    public abstract class OnServer
    {
        protected readonly AddressBookMaster Master = new AddressBookMaster();
        protected readonly string Login = "CRMDB;user=ADMIN;" + Guid.NewGuid().ToString("N");

        static OnServer()
        {
            // The configuration store names the token database: LocalDB, which SqlClient refuses at once here.
            string store = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "015-maconfig-" + Guid.NewGuid().ToString("N") + ".ini");
            // Its address books: two on SQL Server (one marked with an asterisk), one of another kind.
            System.IO.File.WriteAllText(store, "[Token Credentials]\nUSER=token\nPASSWORD=token\nSERVER=(localdb)\\none\nDATABASE=Tokens\n"
                + "[AddressBooks]\nWorkspaces=SALES\x17*ARCHIVE\x17OLD\n[SALES]\ndbType=dbMSsql\ndbServer=SalesDB\n[ARCHIVE]\ndbType=dbMSsql\ndbServer=ArchiveDB\n[OLD]\ndbType=dbAccess\ndbServer=OldDB\n");
            Environment.SetEnvironmentVariable("MACONFIG_FILE", store);
        }

        protected OnServer()
        {
            BridaTix.MaHostClass.Server.AddLogin(Login, "ADMIN", "CRMDB", "localhost");
            if (!Table("Users").Rows.Any(r => Equals(r["User_Id"], "ADMIN")))
            {
                // The address book's administrator, as the server's user table holds it.
                Table("Users").Add(new { User_Id = "ADMIN", User_DisplayName = "Administrator", User_Email_Address = "admin@example.com", Max_UD_Rights = new short[] { 0 } });
            }
        }

        protected static BridaTix.Server.Table Table(string name)
        {
            return BridaTix.MaHostClass.Server.Table(name);
        }
    }
}
