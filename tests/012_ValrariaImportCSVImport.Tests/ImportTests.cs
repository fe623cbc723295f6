/*
 * Tests import packages and global edits through one shared Plugin fixture, then read the stored
 * records back with the same first argument the import used. Packages are JSON strings built from
 * Phase and Field: each phase maps numbered source columns to one entity's fields, filters rows,
 * and may match existing records to decide between inserting, updating or skipping. Import returns
 * a history object whose counts and log are checked against each case.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Valraria.Import.CSVImport.Tests
{
    /// <summary>
    /// xUnit creates one Plugin for the whole class and passes it to each test's constructor.
    /// </summary>
    public class ImportTests : IClassFixture<Plugin>
    {
        readonly Plugin plugin;

        public ImportTests(Plugin plugin)
        {
            this.plugin = plugin;
        }

        /// <summary>
        /// Builds one map item that sends the source column to the field path. Columns count from
        /// 1: the value 1 in the first test selects the Company column, the first in its header.
        /// </summary>
        static string Field(string field, int column)
        {
            return "{\"Field\":\"" + field + "\",\"Column\":" + column + ",\"Options\":{\"UpdateAction\":\"Replace\",\"Casing\":\"None\"}}";
        }

        /// <summary>
        /// Builds one phase: the entity type, its map items, a row filter, and at most one matching
        /// rule named "m". That rule inserts on 0 matches, updates on 1 and skips on more; a null
        /// rule gives an empty rule list.
        /// </summary>
        static string Phase(string entity, string filter, string rule, params string[] map)
        {
            return "{\"EntityType\":\"" + entity + "\",\"Map\":[" + string.Join(",", map) + "],\"Source\":{\"Row\":{\"Query\":" + filter + "}},"
                + "\"Target\":{\"MatchingRules\":[" + (rule == null ? "" : "{\"Name\":\"m\",\"Query\":" + rule + ",\"Action\":{\"0\":\"Insert\",\"1\":\"Update\",\"N\":\"Skip\"}}") + "]}}";
        }

        [Fact]
        public void CsvImport_CreatesCompaniesWithTheirAddressContactAndNote()
        {
            var package = "{\"Phases\":["
                + Phase("company", "{\"Company\":{\"$NE\":\"\"}}", "{\"Company\":{\"$EQ\":\"\"}}", Field("Company", 1), Field("Note/Text", 4)) + ","
                + Phase("address", "{}", null, Field("Address/City", 3)) + ","
                + Phase("contact", "{\"LastName\":{\"$NE\":\"\"}}", "{\"LastName\":{\"$EQ\":\"\"}}", Field("LastName", 2))
                + "]}";
            // Both data rows are imported; the second row's empty Note column produces no note, so
            // only one note is expected.
            var history = plugin.Import("Csv", "people", package, Plugin.Csv("Company,Contact,City,Note", "Acme,Smith,Paris,Met at the fair", "Beta,Jones,Rome,"), ".csv");

            var entries = plugin.Records("Csv", "AbEntry");
            var acme = entries.Single(e => (string)e["Company"] == "Acme");
            Assert.Equal("Company", (string)acme["Type"]);
            var smith = entries.Single(e => (string)e["LastName"] == "Smith");
            Assert.Equal("Contact", (string)smith["Type"]);
            // The contact in a row is filed under the company created from that same row.
            Assert.Equal((string)acme["Key"], (string)smith["ParentKey"]);
            Assert.Equal("Paris", (string)plugin.Records("Csv", "Address").Single(a => (string)a["ParentKey"] == (string)acme["Key"])["City"]);
            Assert.Equal("Met at the fair", (string)plugin.Records("Csv", "Note").Single()["Text"]);
            Assert.Equal(2, (int)history["Processed"]);
            Assert.Equal(0, (int)history["Failed"]);
        }

        [Fact]
        public void XlsxImport_UpdatesTheMatchingOpportunityAndAddsCasesUnderTheCompany()
        {
            var package = "{\"Phases\":["
                + Phase("company", "{\"Company\":{\"$NE\":\"\"}}", "{\"Company\":{\"$EQ\":\"\"}}", Field("Company", 1)) + ","
                + Phase("opportunity", "{\"Name\":{\"$NE\":\"\"}}", "{\"Name\":{\"$EQ\":\"\"}}", Field("Name", 2), Field("Amount", 3)) + ","
                + Phase("case", "{\"Subject\":{\"$NE\":\"\"}}", "{\"Subject\":{\"$EQ\":\"\"}}", Field("Subject", 4))
                + "]}";
            plugin.Import("Xlsx", "first", package, Plugin.Xlsx(new[] { "Company", "Deal", "Amount", "Case" }, new[] { "Acme", "Roof", "100", "Leak" }), ".xlsx");
            // The second import spells the company in lower case, yet only one company exists
            // afterwards. The match therefore ignores case, and the row updates the amount to 250
            // and adds a second case under the same company.
            var history = plugin.Import("Xlsx", "second", package, Plugin.Xlsx(new[] { "Company", "Deal", "Amount", "Case" }, new[] { "acme", "Roof", "250", "Noise" }), ".xlsx");

            var acme = plugin.Records("Xlsx", "AbEntry").Single();
            var roof = plugin.Records("Xlsx", "Opportunity").Single();
            Assert.Equal(250.0, (double)roof["Amount"]);
            Assert.Equal((string)acme["Key"], (string)roof["AbEntry"]["Key"]);
            Assert.Equal(new[] { "Leak", "Noise" }, plugin.Records("Xlsx", "Case").Where(c => (string)c["AbEntry"]["Key"] == (string)acme["Key"]).Select(c => (string)c["Subject"]).OrderBy(x => x));
            Assert.Equal(0, (int)history["Failed"]);
        }

        [Fact]
        public void LeadImport_UpdatesTheMatchingLeadAndReportsARowWithoutItsMandatoryName()
        {
            var package = "{\"Phases\":[" + Phase("lead", "{\"LastName\":{\"$NE\":\"\"}}", "{\"LastName\":{\"$EQ\":\"\"}}", Field("LastName", 1), Field("Company", 2)) + "]}";
            plugin.Import("Leads", "first", package, Plugin.Csv("Name|Company", "Smith|Acme"), ".txt", "2");
            // This file is tab-separated, so the comma stays inside the company value. Its third
            // row has a blank mandatory last name and is the one failure reported.
            var history = plugin.Import("Leads", "second", package, Plugin.Csv("Name\tCompany", "Smith\tAcme, Corp", "\tBeta"), ".txt", "1");

            Assert.Equal("Acme, Corp", (string)plugin.Records("Leads", "Lead").Single()["Company"]);
            Assert.Equal(1, (int)history["Failed"]);
            Assert.Contains(ImportString.FAIL_REASON_BLANK, plugin.Log("Leads", history));
        }

        [Fact]
        public void ImportHistory_RecordsCountsLogAndFavoriteList()
        {
            var list = plugin.Create("History", "FavoriteList", new JObject(new JProperty("Name", "Imported"), new JProperty("EntityType", 1)));
            // The returned key is decoded from Base64 as UTF-8, and the second tab-separated part
            // is parsed as the numeric list id the package needs.
            var listId = int.Parse(System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(list)).Split('\t')[1]);
            var package = "{\"FavoriteList\":{\"AddressBookFavoriteListId\":" + listId + ",\"FavListOption\":\"Replace\"},\"Phases\":["
                + Phase("company", "{\"Company\":{\"$NE\":\"\"}}", null, Field("Company", 1)) + "]}";
            // Both rows are processed, but the second has a blank company and fails. The favourite
            // list is replaced with the single company created.
            var history = plugin.Import("History", "companies", package, Plugin.Csv("Company,City", "Acme,Paris", ",Rome"), ".csv");

            Assert.Equal(2, (int)history["Total"]);
            Assert.Equal(2, (int)history["Processed"]);
            Assert.Equal(1, (int)history["Failed"]);
            Assert.Equal(list, (string)history["FavoriteListKey"]);
            var acme = plugin.Records("History", "AbEntry").Single();
            Assert.Equal(new[] { (string)acme["Key"] }, plugin.Records("History", "FavoriteList").Single()["MemberKeys"].Select(k => (string)k));
            var log = plugin.Log("History", history);
            // The log repeats the source header with a message column added, and writes the failed
            // row's values followed by the prefixed reason.
            Assert.StartsWith("Company,City," + ImportString.HEADER_LOGMESSAGE, log);
            Assert.Contains(",Rome," + ImportString.HEADER_MODULEPREFIX + ImportString.HEADER_FIELDPREFIX + ImportString.FAIL_REASON_BLANK, log);
            
        }

        [Fact]
        public void ImportHistory_RecordsAnImportWhosePackageCannotBeReadAsFailed()
        {
            // The package JSON is cut off; the import is still recorded, as one failure with the
            // general-exception reason.
            var history = plugin.Import("History", "broken", "{\"Phases\":[", Plugin.Csv("Company", "Acme"), ".csv");

            Assert.Equal(1, (int)history["Failed"]);
            Assert.Contains(ImportString.FAIL_REASON_GENERAL_EXCEPTION, plugin.Log("History", history));
        }

        [Fact]
        public void Client_TakesTheBasicAuthenticationHeaderAsItsCredentialsOnlyForAnHttpsApi()
        {
            // The password contains a colon, so the header must be split at its first colon only.
            // Over plain http no user name is taken.
            var header = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("ann:pa:ss"));
            var client = Engine.GetClient("https://127.0.0.1/QuaneTec/Data.svc", "token", header);
            Assert.Equal("ann", client.ClientCredentials.UserName.UserName);
            Assert.Equal("pa:ss", client.ClientCredentials.UserName.Password);
            Assert.Null(Engine.GetClient("http://127.0.0.1/QuaneTec/Data.svc", "token", header).ClientCredentials.UserName.UserName);
        }

        [Fact]
        public void GlobalEdit_ChangesTheRecordsAddsTheNoteAndClearsItsProgress()
        {
            var acme = plugin.Create("Edit", "AbEntry", new JObject(new JProperty("Type", "Company"), new JProperty("Company", "Acme")));
            var package = "{\"Fields\":[{\"MaxFieldKey\":\"/AbEntry/Company\",\"MaxFieldRule\":\"Replace\",\"MaxFieldValue\":\"Acme Ltd\"}],\"Note\":\"Renamed\"}";
            plugin.GlobalEdit("Edit", package, new System.Collections.Generic.List<string> { acme });

            // The edit ends by clearing its progress record (0 of "0").
            Plugin.WaitFor(() => plugin.Records("Edit", "ConfigurationSetting").FirstOrDefault(p => (string)p["TextValue"] == "0"));
            Assert.Equal("Acme Ltd", (string)plugin.Records("Edit", "AbEntry").Single()["Company"]);
            Assert.Equal(acme, (string)plugin.Records("Edit", "Note").Single()["ParentKey"]);
            var progress = plugin.Records("Edit", "ConfigurationSetting").Single();
            Assert.Equal(0, (int)progress["IntValue"]);
        }
    }
}
