/*
 * Drives the campaign e-mail page Redirect through whole ASP.NET requests. It checks both the
 * page's answer (redirect location, message labels, preference list) and the BridaTix server rows
 * the page writes. The static constructor points the domain at a site folder, registers the Token
 * login, and adds one campaign step, one contact and two e-mail types. Tests add subscriptions
 * with Subscribe and read rows back through Column, Step and Subscriptions. Each Page runs its
 * request inside its constructor, and Submit raises a further postback on that same page.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using BridaTix;
using Campaigns;
using Xunit;

namespace Campaigns.Tests
{
    /// <summary>
    /// The links of campaign e-mails through the page Redirect, against the BridaTix server stand-in. SQL Server can't be
    /// had, so each page starts with the token a sign-in would have given, for an address book the configuration
    /// store does not know (the page then skips its own sign-in).
    /// </summary>
    public class RedirectTests
    {
        /// <summary>
        /// Login registered with the server; Page puts it into the page's sToken so the page skips
        /// its own sign-in.
        /// </summary>
        private const string Token = "login-campaigns";
        /// <summary>
        /// Query fragment for the added contact, client C1 with contact number 0.
        /// </summary>
        private const string Contact = "CliId=C1&ContNum=0";

        static RedirectTests()
        {
            // The site root is set here before any request is built;
            // CustomStringsPreferTheReplacementAndAreKeptForAWhile changes it and then restores
            // it.
            Site(AppDomain.CurrentDomain.BaseDirectory);
            BridaTix.Server.MaHost server = MaHostClass.Server;
            server.AddLogin(Token, "EMAILUSER", "DemoAB", "SRV");
            // The step for program 1, action 2 has a landing page only at index 2; the click tests
            // rely on index 3 having none.
            server.Table("CampaignActLib").Add(new { ProgID = 1, ActID = 2, RedirectionURL2 = "www.example.test/offer" });
            server.Table("CampaignAccounts").Add(new { ClientID = "C1", ContactNo = 0, AccFullName = "Ann Lee", AccEMail = "ann@example.test" });
            server.Table("EmailTypes").Add(new { Email_Type = 1, Name = "News", Description = "Monthly news" });
            // Two e-mail types, 1 and 2; the page's texts refer to type 2 by its Name as "Offers
            // e-mails".
            server.Table("EmailTypes").Add(new { Email_Type = 2, Name = "Offers", Description = "" });
        }

        /// <summary>Makes this domain the site's, as the ASP.NET host would (the folder holds CustomString/).</summary>
        private static void Site(string folder)
        {
            // Both keys are always set together, so the physical and virtual roots never point at
            // different sites.
            AppDomain.CurrentDomain.SetData(".appPath", folder);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
        }

        /// <summary>A request for Redirect.aspx, its virtual paths mapped into the site folder.</summary>
        private class Request : SimpleWorkerRequest
        {
            private readonly string folder;

            /// <summary>
            /// The virtual root is "/", the page is Redirect.aspx and the query comes from the
            /// test; the output writer is not kept.
            /// </summary>
            public Request(string folder, string query) : base("/", folder, "Redirect.aspx", query, new StringWriter())
            {
                this.folder = folder;
            }

            /// <summary>
            /// Leading slashes are trimmed first, because Path.Combine returns a rooted second path
            /// on its own and would drop the folder.
            /// </summary>
            public override string MapPath(string path) => Path.Combine(folder, path.TrimStart('/'));
        }

        /// <summary>The page with the controls its markup declares, run by ASP.NET's own ProcessRequest for one request.</summary>
        private class Page : Redirect
        {
            public Page(string query, bool signedIn = true, bool licensed = true)
            {
                // The server refuses the page's access key unless the test hands it over (no licence is kept here).
                BridaTix.Server.MaHost.AcceptAccessKey(licensed ? "MAHOST_LICENSE_KEY_PLACEHOLDER" : null);
                // The HttpContext is built before the controls are filled, because ProcessRequest
                // below runs against it.
                Http = new HttpContext(new Request(AppDomain.CurrentDomain.BaseDirectory, query));
                // Every non-public instance field of Redirect whose type is a Control gets a new
                // instance, so the page's code finds the controls its markup would declare.
                foreach (FieldInfo field in typeof(Redirect).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                {
                    if (typeof(Control).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(this, Activator.CreateInstance(field.FieldType));
                    }
                }
                // sToken receives the registered Token, or null when signedIn is false, in which
                // case the page has no session.
                typeof(Redirect).GetField("sToken", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, signedIn ? Token : null);
                // Code that reads HttpContext.Current during the request then sees this same
                // request.
                HttpContext.Current = Http;
                // The whole page lifecycle runs here, so every result can be read as soon as new
                // Page(...) returns.
                ProcessRequest(Http);
            }

            public HttpContext Http { get; }
            /// <summary>
            /// Both message labels are joined by "|", so a page that shows no message reads as just
            /// "|".
            /// </summary>
            public string Text => MessageText.Text + "|" + MessageText1.Text;
            /// <summary>
            /// Null when the page did not redirect.
            /// </summary>
            public string RedirectedTo => Http.Response.RedirectLocation;
            public Label NameLabel => NameTxt;
            public Label EmailLabel => EmailTxt;
            public CheckBoxList Types => EmailType;
            /// <summary>
            /// Calls the submit button's postback handler directly, as a click would, on a page
            /// that has already been processed.
            /// </summary>
            public void Submit() => ((IPostBackEventHandler)btnSubmit).RaisePostBackEvent("");
        }

        /// <summary>
        /// Returns the named column of the first row that matches, or null when no row matches or
        /// that row has no such column.
        /// </summary>
        private static object Column(string table, string column, Func<System.Collections.Generic.Dictionary<string, object>, bool> match)
        {
            var row = MaHostClass.Server.Table(table).Rows.FirstOrDefault(match);
            object value = null;
            row?.TryGetValue(column, out value);
            return value;
        }

        /// <summary>
        /// Reads one column of the added campaign step, program 1, action 2.
        /// </summary>
        private static object Step(string column) => Column("CampaignActLib", column, r => 1.Equals(r["ProgID"]) && 2.Equals(r["ActID"]));

        /// <summary>
        /// Adds one EmailProfileTbl row per given type; the subscription tests each use a different
        /// address, so their rows don't mix.
        /// </summary>
        private static void Subscribe(string address, params int[] types)
        {
            var profiles = MaHostClass.Server.Table("EmailProfileTbl");
            foreach (int type in types)
            {
                profiles.Add(new { Email_Address = address, Email_Type = type });
            }
        }

        /// <summary>
        /// The address's current types, sorted so that comparisons don't depend on row order.
        /// </summary>
        private static int[] Subscriptions(string address) =>
            MaHostClass.Server.Table("EmailProfileTbl").Rows.Where(r => address.Equals(r["Email_Address"])).Select(r => (int)r["Email_Type"]).OrderBy(t => t).ToArray();

        [Fact]
        public void OpenTrackingRecordsTheOpenAndAnswersTheSpacer()
        {
            // An open request answers with a redirect to /spacer.gif and sets OpenedEmail to 1 for
            // the client in CampaignAccStatus.
            Page page = new Page("Request=open&AB=DemoAB&ProgId=1&ActId=2&CliId=OPEN1&ContNum=0");

            Assert.Equal("/spacer.gif", page.RedirectedTo);
            Assert.Equal(1, Column("CampaignAccStatus", "OpenedEmail", r => "OPEN1".Equals(r["ClientID"])));
        }

        [Fact]
        public void ClickTrackingRecordsTheClickAndRedirectsToTheLandingPage()
        {
            // The counter is read before the click; it can be null if no click has been counted
            // yet, which is why before ?? 0 is used below.
            object before = Step("CountEmailURLClicked2");
            Page page = new Page("Request=redirect&AB=DemoAB&ProgId=1&ActId=2&CliId=CLICK1&ContNum=0&URLIndex=2");

            Assert.Equal("http://www.example.test/offer", page.RedirectedTo);
            Assert.Equal(1, Column("CampaignAccStatus", "ClickedLink2", r => "CLICK1".Equals(r["ClientID"])));
            // For example, a null counter before the click means 0 + 1 = 1 is expected after it.
            Assert.Equal(Convert.ToInt32(before ?? 0) + 1, Step("CountEmailURLClicked2"));
        }

        [Fact]
        public void AClickOnALinkWithoutLandingPageSaysSo()
        {
            // The added step has a landing page only for index 2, so index 3 gives no redirect and
            // the first label says so.
            Page page = new Page("Request=redirect&AB=DemoAB&ProgId=1&ActId=2&CliId=CLICK2&ContNum=0&URLIndex=3");

            Assert.Null(page.RedirectedTo);
            Assert.Equal("Landing page is not specified.|", page.Text);
        }

        [Fact]
        public void UnsubscribeAllEndsEverySubscriptionOfTheContactAndCountsIt()
        {
            Subscribe("ann@example.test", 1, 2);
            // Unsubscribeall=True removes both of the contact's types even though EmailType names
            // only 1, and it sets UnsubsribeClicked for client C1.
            Page page = new Page("Request=unsubscribeall&AB=DemoAB&ProgId=1&ActId=2&" + Contact + "&EmailType=1&Unsubscribeall=True");

            Assert.Empty(Subscriptions("ann@example.test"));
            Assert.Equal(1, Column("CampaignAccStatus", "UnsubsribeClicked", r => "C1".Equals(r["ClientID"])));
            Assert.Equal("You have been unsubscribed from all e-mails.|You will no longer receive the e-mails you unsubscribed from.", page.Text);
        }

        [Fact]
        public void UnsubscribeSingleEndsOneSubscriptionOfTheAddressGiven()
        {
            Subscribe("single@example.test", 1, 2);
            // Only type 2 of the given EmailAddress is removed, and type 1 stays.
            Page page = new Page("Request=unsubscribesingle&AB=DemoAB&" + Contact + "&EmailType=2&EmailAddress=single@example.test");

            Assert.Equal(new[] { 1 }, Subscriptions("single@example.test"));
            Assert.Equal("You have been unsubscribed from Offers e-mails.|", page.Text);
        }

        [Fact]
        public void ThePreferenceCentreShowsTheProfileAndSavesTheChoices()
        {
            Subscribe("pref@example.test", 2);
            // The contact's name and address fill the labels; the list offers every e-mail type
            // and ticks only the ones this address has.
            Page page = new Page("Request=managepreference&AB=DemoAB&" + Contact + "&EmailAddress=pref@example.test");

            Assert.Equal("Ann Lee", page.NameLabel.Text);
            Assert.Equal("pref@example.test (currently subscribed to: Offers e-mails)", page.EmailLabel.Text);
            Assert.Equal(new[] { "1", "2" }, page.Types.Items.Cast<ListItem>().Select(i => i.Value));
            Assert.Equal(new[] { false, true }, page.Types.Items.Cast<ListItem>().Select(i => i.Selected));
            Assert.Contains("Monthly news", page.Types.Items[0].Text);

            page.Types.Items[0].Selected = true;
            page.Types.Items[1].Selected = false;
            // After the choice switches to type 1 only, Submit rewrites the address's rows and
            // redirects to the preferenceUpdate confirmation.
            page.Submit();

            Assert.Equal(new[] { 1 }, Subscriptions("pref@example.test"));
            Assert.Equal("/Redirect.aspx?Request=preferenceUpdate", page.RedirectedTo);
        }

        [Fact]
        public void APreferenceSaveThatFailsIsReportedNotConfirmed()
        {
            // No EmailAddress is given and client NOBODY is not among the added contacts; the save
            // fails, the first label reports it, and no redirect follows.
            Page page = new Page("Request=managepreference&AB=DemoAB&CliId=NOBODY&ContNum=0");

            page.Types.Items[0].Selected = true;
            page.Submit();

            Assert.Null(page.RedirectedTo);
            Assert.Equal("Unable to save email preferences.|", page.Text);
        }

        [Fact]
        public void TheConfirmationNeedsNoSignIn()
        {
            // signedIn: false leaves sToken null, yet the confirmation text still appears.
            Page page = new Page("Request=preferenceUpdate", signedIn: false);

            Assert.Equal("Your e-mail preferences have been saved.|", page.Text);
        }

        [Fact]
        public void ALinkWithAParameterMissingIsAnsweredWithAnEmptyPage()
        {
            // URLIndex is left out, so the page shows no message and records no ClickedLink.
            Page page = new Page("Request=redirect&AB=DemoAB&ProgId=1&ActId=2&CliId=MISSING&ContNum=0");

            Assert.Null(page.RedirectedTo);
            Assert.Equal("|", page.Text);
            Assert.Null(Column("CampaignAccStatus", "ClickedLink", r => "MISSING".Equals(r["ClientID"])));
        }

        [Fact]
        public void WithoutASessionOrALicensedAccessKeyTheServerRefusesAndThePageRecordsNothing()
        {
            // First case: there is no token and so no session, and the open is neither answered
            // nor recorded.
            Page page = new Page("Request=open&AB=DemoAB&ProgId=1&ActId=2&CliId=NOSESSION&ContNum=0", signedIn: false);

            Assert.Null(page.RedirectedTo);
            Assert.Null(Column("CampaignAccStatus", "OpenedEmail", r => "NOSESSION".Equals(r["ClientID"])));

            // Second case: the page is signed in, but the server gets a null access key, so it
            // refuses and again nothing is recorded.
            page = new Page("Request=open&AB=DemoAB&ProgId=1&ActId=2&CliId=NOLICENCE&ContNum=0", licensed: false);

            Assert.Null(page.RedirectedTo);
            Assert.Null(Column("CampaignAccStatus", "OpenedEmail", r => "NOLICENCE".Equals(r["ClientID"])));
        }

        [Fact]
        public void AFailedSignInIsReported()
        {
            // A uniquely named configuration file, which the finally block removes.
            string store = Path.Combine(Path.GetTempPath(), "007-maconfig-" + Guid.NewGuid().ToString("N") + ".ini");
            // The address book is known, its database (LocalDB, which SqlClient refuses at once here) can't be reached.
            File.WriteAllText(store, "[Global Settings]\nCOMMON_WORKSPACES=DEMO\n[DEMO]\nDB_NAME=DemoAB\nDB_SERVER=(localdb)\\none\n");
            // MACONFIG_FILE points at that file for the length of this test, and AB=DEMO names the
            // address book it lists.
            Environment.SetEnvironmentVariable("MACONFIG_FILE", store);
            try
            {
                Page page = new Page("Request=open&AB=DEMO&ProgId=1&ActId=2&CliId=AUTH&ContNum=0");

                Assert.Equal("Authentication failed|", page.Text);
                Assert.Null(page.RedirectedTo);
            }
            finally
            {
                // The variable is cleared before the file is deleted, so later tests no longer
                // read this store.
                Environment.SetEnvironmentVariable("MACONFIG_FILE", null);
                File.Delete(store);
            }
        }

        [Fact]
        public void CustomStringsPreferTheReplacementAndAreKeptForAWhile()
        {
            string site = Path.Combine(Path.GetTempPath(), "007-site-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(site, "CustomString"));
            string xml = Path.Combine(site, "CustomString", "CampaignCustomString.xml");
            // GEN_A has a replacement and appears twice, GEN_B's replacement is empty, and OWN_C's
            // ID does not start with GEN_.
            File.WriteAllText(xml, "<TranslatedStrings>" +
                "<TranslatedString><ID>GEN_A</ID><Default>a</Default><Replacement>A!</Replacement></TranslatedString>" +
                "<TranslatedString><ID>GEN_B</ID><Default>b</Default><Replacement /></TranslatedString>" +
                "<TranslatedString><ID>OWN_C</ID><Default>c</Default><Replacement /></TranslatedString>" +
                "<TranslatedString><ID>GEN_A</ID><Default>again</Default><Replacement>again</Replacement></TranslatedString>" +
                "</TranslatedStrings>");
            HttpContext context = new HttpContext(new Request(site + Path.DirectorySeparatorChar, ""));
            // The EMPP_Custom_Strings_Time application entry is removed before and after, so the
            // read starts and ends without it.
            context.Application.Remove("EMPP_Custom_Strings_Time");
            Site(site + Path.DirectorySeparatorChar);
            try
            {
                var strings = Redirect.ReadLoginPageCustomStrings(context.Application, context.Request);
                // A non-empty Replacement wins over Default, and the second GEN_A entry does not
                // override the first.
                Assert.Equal("A!", strings["GEN_A"]);
                // An empty Replacement falls back to Default.
                Assert.Equal("b", strings["GEN_B"]);
                // OWN_C is not read into the result, unlike the two GEN_ entries.
                Assert.False(strings.ContainsKey("OWN_C"));

                File.Delete(xml);
                // With the file gone, the very same dictionary object comes back, so the strings
                // are served from what Application keeps.
                Assert.Same(strings, Redirect.ReadLoginPageCustomStrings(context.Application, context.Request));
            }
            finally
            {
                // Restores the root set by the static constructor, so later requests map paths
                // into the base directory again.
                Site(AppDomain.CurrentDomain.BaseDirectory);
                context.Application.Remove("EMPP_Custom_Strings_Time");
                Directory.Delete(site, true);
            }
        }
    }
}
