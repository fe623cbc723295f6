/*
 * Runs the Excel report and Word template importers end to end against the in-memory server, then
 * checks the rows they write to its Letters table. Each test gets a fresh temporary share folder
 * with both template subfolders, two four-byte template files and a MaConfig.ini that the
 * MACONFIG_FILE variable points to. The constructor also registers a login for user MASTER on
 * database DEMO and builds the AddressBookMaster from the same database and server. Dispose clears
 * the variable and deletes the folder. The server's tables outlive each test, so the assertions
 * compare row counts or use Single on descriptions that only one test writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using BridaTix;
using Valraria.Data;
using Valraria.Data.Import;
using Xunit;

namespace ExcelReportHelper.Tests
{
    /// <summary>
    /// The two imports as Program runs them once signed in (the sign-in itself needs SQL Server): the address book is
    /// the BridaTix stand-in's, the template files are in a share folder that the MaConfig store names.
    /// </summary>
    public class ImportTests : IDisposable
    {
        /// <summary>
        /// The importers get this exact string, so it must match the login registered in the
        /// constructor.
        /// </summary>
        private const string LoginString = "014-tests-login";
        private const string Server = @"(localdb)\none";
        /// <summary>
        /// A new Guid per test instance means that each test's share folder is separate and the
        /// recursive delete in Dispose removes only that test's files.
        /// </summary>
        private readonly string share = Path.Combine(Path.GetTempPath(), "014-share-" + Guid.NewGuid().ToString("N"));
        private readonly AddressBookMaster abMaster;

        static ImportTests()
        {
            // Runs once for the class, not once per test: xUnit builds a new instance for every
            // test, so adding the MASTER user here keeps the shared Users table from getting a
            // duplicate row.
            MaHostClass.Server.Table("Users").Add(new { User_Id = "MASTER", Max_UD_Rights = new short[] { 0 } });
        }

        public ImportTests()
        {
            Directory.CreateDirectory(Path.Combine(share, "Excel Report Templates"));
            Directory.CreateDirectory(Path.Combine(share, "Word Templates"));
            File.WriteAllBytes(Path.Combine(share, "Excel Report Templates", "SalesByRegion.xlsx"), new byte[] { 0x50, 0x4B, 3, 4 });
            File.WriteAllBytes(Path.Combine(share, "Word Templates", "Quotation.docx"), new byte[] { 0x50, 0x4B, 3, 4 });
            // Server Path UNC makes the share the root under which the template subfolders are
            // looked up, and the DEMO section's DB_SERVER repeats the Server that the login and
            // address book key use.
            File.WriteAllText(Path.Combine(share, "MaConfig.ini"),
                "[Global Settings]\nServer Path UNC=" + share + "\n[DEMO]\nDB_SERVER=" + Server + "\n");
            // This must be set before an importer runs, because the store is found through the
            // variable and not through a path argument.
            Environment.SetEnvironmentVariable("MACONFIG_FILE", Path.Combine(share, "MaConfig.ini"));
            MaHostClass.Server.AddLogin(LoginString, "MASTER", "DEMO", Server);
            abMaster = new AddressBookMaster(AddressBook.GenerateAddressBookKey("DEMO", Server));
        }

        public void Dispose()
        {
            // Clears the variable before the folder goes, so nothing later reads a configuration
            // file that no longer exists.
            Environment.SetEnvironmentVariable("MACONFIG_FILE", null);
            Directory.Delete(share, true);
        }

        private static XmlDocument Xml(string text)
        {
            var xml = new XmlDocument();
            // Passing null loads the ReportTemplates.xml file copied next to the test assembly.
            // Any other text is parsed as inline XML.
            if (text == null)
                xml.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReportTemplates.xml"));
            else
                xml.LoadXml(text);
            return xml;
        }

        /// <summary>The rows of the server's letters table, where the templates are written.</summary>
        private static Dictionary<string, object>[] Letters(string description)
        {
            // TryGetValue skips rows that have no Description column instead of throwing, and
            // Equals compares the boxed value with the string.
            return MaHostClass.Server.Table("Letters").Rows.Where(r => r.TryGetValue("Description", out object d) && Equals(d, description)).ToArray();
        }

        [Fact]
        public void ImpAddsTheExcelReportTemplate()
        {
            // The Word template test may already have added a Quotation row to the shared table.
            // The count is taken first so that the test can show the Excel import adds none.
            int others = Letters("Quotation").Length;
            new ExcelReportTemplateImporter(abMaster, LoginString).ImportXML(Xml(null));

            // Single proves that exactly one Sales by region row exists, and also serves as the
            // lookup.
            Dictionary<string, object> row = Letters("Sales by region").Single();
            Assert.Equal(".xlsx", row["Ole_Doc_Type"]);
            Assert.Equal(others, Letters("Quotation").Length);
        }

        [Fact]
        public void ImpwordAddsTheWordTemplate()
        {
            new WordTemplateImporter(abMaster, LoginString).ImportXML(Xml(null));

            Assert.Equal(".docx", Letters("Quotation").Single()["Ole_Doc_Type"]);
        }

        [Fact]
        public void AMissingTemplateFileStopsTheImport()
        {
            // The first template's file is not in the share. ImportXML returns without throwing,
            // and the second, valid template is not imported either, so the import stops at the
            // first failure instead of skipping it.
            new WordTemplateImporter(abMaster, LoginString).ImportXML(Xml(
                "<Templates><WordTemplate><Property name='Template_Name' Value='Lost' /><Property name='Template_File' Value='Lost.docx' /></WordTemplate>" +
                "<WordTemplate><Property name='Template_Name' Value='After lost' /><Property name='Template_File' Value='Quotation.docx' /></WordTemplate></Templates>"));

            Assert.Empty(Letters("Lost"));
            Assert.Empty(Letters("After lost"));
        }

        [Fact]
        public void APropertyWithoutANameIsRefused()
        {
            // Assert.Throws matches the exact type, so the importer must throw a plain Exception
            // here and not a subclass.
            Exception ex = Assert.Throws<Exception>(() => new ExcelReportTemplateImporter(abMaster, LoginString)
                .ImportXML(Xml("<ExcelReportTemplate><Property Value='Sales.xlsx' /></ExcelReportTemplate>")));
            Assert.Equal("Excel Report Template XML format error: name is not provided", ex.Message);
        }
    }
}
