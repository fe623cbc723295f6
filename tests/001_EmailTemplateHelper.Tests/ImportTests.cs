/*
 * Runs the two template importers against an AddressBookMaster and a temporary share, and checks
 * what they write to the server's Letters table. Each test gets a fresh share folder with one
 * e-mail template and one appointment template, a MaConfig.ini that points the server path at that
 * share, and MACONFIG_FILE set to that file. Dispose clears the variable and deletes the folder. A
 * last test calls the program's private Main through reflection and reads what it prints.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using BridaTix;
using Valraria.Data;
using Xunit;

namespace EmailTemplateHelper.Tests
{
    /// <summary>
    /// The two imports as Program runs them once signed in (the sign-in itself needs SQL Server): the address book is
    /// the BridaTix stand-in's, the template files are in a share folder that the MaConfig store names.
    /// </summary>
    public class ImportTests : IDisposable
    {
        private const string LoginString = "001-tests-login";
        private const string Server = @"(localdb)\none";
        private readonly string share = Path.Combine(Path.GetTempPath(), "001-share-" + Guid.NewGuid().ToString("N"));
        private readonly AddressBookMaster abMaster;

        /// <summary>
        /// A static constructor runs once, before the first instance. The MASTER user row therefore
        /// goes in a single time, since MaHostClass.Server is static and its tables outlive each
        /// test.
        /// </summary>
        static ImportTests()
        {
            MaHostClass.Server.Table("Users").Add(new { User_Id = "MASTER", Max_UD_Rights = new short[] { 0 } });
        }

        public ImportTests()
        {
            Directory.CreateDirectory(Path.Combine(share, "Email Templates"));
            Directory.CreateDirectory(Path.Combine(share, "Appointment Email Templates"));
            File.WriteAllText(Path.Combine(share, "Email Templates", "Welcome.html"), "<p>Welcome!</p>");
            File.WriteAllText(Path.Combine(share, "Appointment Email Templates", "Reminder.txt"), "See you soon.");
            File.WriteAllText(Path.Combine(share, "MaConfig.ini"),
                "[Global Settings]\nServer Path UNC=" + share + "\n[DEMO]\nDB_SERVER=" + Server + "\n");
            Environment.SetEnvironmentVariable("MACONFIG_FILE", Path.Combine(share, "MaConfig.ini"));
            // The login string is what each importer is handed; it is registered for user MASTER
            // on DEMO at Server, the user whose row the static constructor added.
            MaHostClass.Server.AddLogin(LoginString, "MASTER", "DEMO", Server);
            abMaster = new AddressBookMaster(AddressBook.GenerateAddressBookKey("DEMO", Server));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MACONFIG_FILE", null);
            Directory.Delete(share, true);
        }

        private static XmlDocument Example()
        {
            var xml = new XmlDocument();
            // EmailTemplates.xml must sit in the test output folder. Each call loads a new
            // document, so no test sees another test's changes to it.
            xml.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmailTemplates.xml"));
            return xml;
        }

        /// <summary>The rows of the server's letters table, where the templates are written.</summary>
        private static Dictionary<string, object>[] Letters(string description)
        {
            // Rows without a Description column are skipped. Equals compares the stored value with
            // the string, so only an exact, case-sensitive match counts.
            return MaHostClass.Server.Table("Letters").Rows.Where(r => r.TryGetValue("Description", out object d) && Equals(d, description)).ToArray();
        }

        [Fact]
        public void ImpStopsAtTheMergeFieldsOfABlankOpportunityWhoseKeyJoinsItsPartsWithAHiddenSeparator()
        {
            // The import must fail with exactly this exception type, and the Welcome template must
            // not have reached the Letters table before it failed.
            Assert.Throws<MxFindObjectException>(() => new EmailTemplateImporter(abMaster, LoginString).ImportXML(Example()));

            Assert.Empty(Letters("Welcome"));
        }

        [Fact]
        public void ImpapptAddsTheAppointmentTemplateAsText()
        {
            new AppointmentEmailTemplateImporter(abMaster, LoginString).ImportXML(Example());

            // Single also fails the test if the reminder was written twice.
            Dictionary<string, object> row = Letters("Meeting reminder").Single();
            Assert.Equal("TEXT", row["Category"]);
            Assert.Equal(18, row["Table_Id"]);
        }

        [Fact]
        public void APropertyWithoutANameIsRefused()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<EmailTemplate><Property Value='Welcome.html' /></EmailTemplate>");

            // Assert.Throws matches the exact type, so an exception of a subclass of Exception
            // would fail this test.
            Exception ex = Assert.Throws<Exception>(() => new EmailTemplateImporter(abMaster, LoginString).ImportXML(xml));
            Assert.Equal("Email Template XML format error: name is not provided", ex.Message);
        }

        [Fact]
        public void WithoutACommandItPrintsItsUsage()
        {
            // Console output goes to a StringWriter and is restored in finally, so a Main that
            // throws cannot leave later tests writing into this buffer.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Main is private and static, hence the reflection. The arguments give a database,
                // a user and a file but no command, the case that should print the usage text.
                typeof(EmailTemplateImporter).Assembly.GetType("EmailTemplateHelper.Program")
                    .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { new[] { "ab=DEMO", "user=admin", "file=EmailTemplates.xml" } });
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.StartsWith("Usage:", output.ToString());
        }
    }
}
