/*
 * Runs Program.Main in-process and reads back the trace lines it writes, using a listener added
 * for each test and removed on Dispose. Each test instance points MACONFIG_FILE at its own temp
 * ini path, which is written only by the test that needs system credentials. From the traces,
 * three arguments give an unknown mode that passes at once, four give mode A, five give B, and six
 * give C.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Valraria.Authentication.Command.Tests
{
    /// <summary>
    /// The security upgrade command as its installer step runs it, its trace as its output. SQL Server can't be had:
    /// the server named is a LocalDB instance, which SqlClient refuses at once here, so each run shows how far it gets
    /// before the database.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private const string Server = @"(localdb)\none";
        private readonly StringWriter trace = new StringWriter();
        private readonly TextWriterTraceListener listener;
        /// <summary>
        /// The "N" GUID format is 32 hex digits without dashes. xUnit makes a new instance for each
        /// test, so each test gets its own path.
        /// </summary>
        private readonly string store = Path.Combine(Path.GetTempPath(), "013-maconfig-" + Guid.NewGuid().ToString("N") + ".ini");

        public ProgramTests()
        {
            listener = new TextWriterTraceListener(trace);
            Trace.Listeners.Add(listener);
            // The variable is process-wide. The program takes system credentials from the file it
            // names, as the second upgrade test shows.
            Environment.SetEnvironmentVariable("MACONFIG_FILE", store);
        }

        public void Dispose()
        {
            Trace.Listeners.Remove(listener);
            Environment.SetEnvironmentVariable("MACONFIG_FILE", null);
            // File.Delete does not throw when the file was never written.
            File.Delete(store);
        }

        private string[] Run(params string[] args)
        {
            Program.Main(args);
            listener.Flush();
            // Splitting with empty entries removed makes index 0 the first trace line.
            return trace.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        // Four arguments (A) and six (C) are the runs of the tests below.
        [Theory]
        [InlineData(5, "Valraria.Authentication.Command (B), (localdb)\\none AB1 MANAGER (prepare)")]
        [InlineData(3, "Valraria.Authentication.Command (?) PASS (not clear flight plan)")]
        public void TheNumberOfArgumentsPicksTheMode(int count, string first)
        {
            string[] args = { Server, "AB1", "MANAGER", "secret", "JOE", "joe-pw", "extra" };

            // A count of 5 passes the arguments up to "JOE"; a count of 3 passes only server,
            // database and manager.
            Assert.Equal(first, Run(args.Take(count).ToArray())[0]);
        }

        [Fact]
        public void WithoutSystemCredentialsTheUpgradeStopsBeforeTheDatabase()
        {
            // No ini file exists, so the trace ends at the system user lookup.
            string[] lines = Run(Server, "AB1", "MANAGER", "secret");

            Assert.Equal("Valraria.Authentication.Command (A), (localdb)\\none AB1 MANAGER", lines[0]);
            Assert.Equal("Valraria.Authentication.Command, get system user...", lines[lines.Length - 1]);
        }

        [Fact]
        public void TheUpgradeTriesTheManagerThenTheSystemLoginAndPassesWhenNeitherConnects()
        {
            // The ini file supplies USER and PASSWORD under [System Credentials]. Each failed
            // connection, first as MANAGER and then as MAXSYS, logs one ERROR, which gives the
            // count of two.
            File.WriteAllText(store, "[System Credentials]\nUSER=MAXSYS\nPASSWORD=sys-pw\n");

            string[] lines = Run(Server, "AB1", "MANAGER", "secret");

            Assert.Contains("Valraria.Authentication.Command, try connect to sql as MANAGER...", lines);
            Assert.Contains("Valraria.Authentication.Command, try connect to sql as MAXSYS...", lines);
            Assert.Equal(2, Array.FindAll(lines, l => l == "Valraria.Authentication.Command, ERROR").Length);
            Assert.Equal("Valraria.Authentication.Command, PASS (not usable credentials)", lines[lines.Length - 1]);
        }

        [Fact]
        public void TheDowngradeReportsADatabaseItCannotReach()
        {
            // Six arguments select mode C. The connection fails, so the password update line never
            // appears.
            string[] lines = Run(Server, "AB1", "MANAGER", "secret", "JOE", "joe-pw");

            Assert.Equal("Valraria.Authentication.Command (C), (localdb)\\none AB1 MANAGER JOE", lines[0]);
            Assert.Contains("Valraria.Authentication.Command, try connect to sql as MANAGER...", lines);
            Assert.Contains("Valraria.Authentication.Command, ERROR", lines);
            Assert.DoesNotContain("Valraria.Authentication.Command, password updated", lines);
        }
    }
}
