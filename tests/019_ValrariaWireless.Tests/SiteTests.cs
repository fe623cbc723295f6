/*
 * Drives the mobile site's pages, one MVC controller and some data helpers through whole requests
 * inside the test process. The static constructor runs once, before the first call into the class,
 * and sets up three things: the app domain's application paths, a configuration store file, and a
 * login and administrator user on the host server. Context builds an HttpContext with a fresh
 * in-process session and makes it current, filling that session as a sign-in would when asked. Run
 * gives a page its missing controls and calls ProcessRequest, and Field reads those controls back.
 * Tests share HttpContext.Current, the host server's tables and ValrariaSession.AbMaster, which is
 * why the assembly attribute turns off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using System.Web.UI;
using BridaTix;

using Valraria.Data;
using Valraria.Web;
using Valraria.Wireless;
using Valraria.Wireless.mvc.Dialogs;
using Valraria.Wireless.mvc.Classes.SearchField;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valraria.Wireless.Tests
{
    /// <summary>
    /// The mobile site's pages, each run by ASP.NET's own ProcessRequest (the MVC controller by its action), against the
    /// BridaTix server stand-in. SQL Server (the token store the content pages refresh their sign-in with) can't be
    /// had, so the signed-in cases start from the session a sign-in leaves.
    /// </summary>
    public class SiteTests
    {
        /// <summary>
        /// The login every signed-in case uses. The static constructor ties it to user ADMIN in
        /// book DEMO on SRV, and PageMethodTests passes it to open data access.
        /// </summary>
        internal const string Login = "login-wireless";
        /// <summary>
        /// Serves as both the application's physical path and the root that Request.MapPath
        /// resolves against. The configuration store is also written here.
        /// </summary>
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Context is a static method, so calling it triggers this constructor first. Every context
        /// therefore finds the store file, the environment variable, the login and the ADMIN row
        /// already in place.
        /// </summary>
        static SiteTests()
        {
            // The ASP.NET runtime isn't hosted here, so these two app domain values tell it where
            // the application sits: physically at Folder, virtually at the root "/".
            AppDomain.CurrentDomain.SetData(".appPath", Folder);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // the configuration store lists two address books (one alone would first ask the token store for its
            // single sign-on providers)
            string store = Path.Combine(Folder, "MaConfig.ini");
            // Each address book listed under AddressBooks gets its own section naming its database
            // server, SQL server, type and display name. DEMO and SRV match the values that
            // AddLogin and Context use.
            File.WriteAllText(store, "[AddressBooks]\nWorkspaces=DEMO\u0017SALES\n" +
                "[DEMO]\ndbServer=DEMO\nsqlServer=SRV\ndbType=dbMSsql\nsqlDisplayName=Demo\n" +
                "[SALES]\ndbServer=SALES\nsqlServer=SRV\ndbType=dbMSsql\nsqlDisplayName=Sales\n");
            // Set before anything reads the configuration, so the reader opens this file.
            Environment.SetEnvironmentVariable("MACONFIG_FILE", store);
            // The book and server given here must agree with the key Context builds from
            // GenerateAddressBookKey("DEMO", "SRV").
            MaHostClass.Server.AddLogin(Login, "ADMIN", "DEMO", "SRV");
            // the signed-in user, as the server's user table holds it
            MaHostClass.Server.Table("Users").Add(new { User_Id = "ADMIN", User_DisplayName = "Administrator", User_Email_Address = "admin@example.com", Rights_Letters = 271, Max_UD_Rights = new short[] { 0 } });
        }

        /// <summary>
        /// Carries one request with virtual root "/" and physical root Folder.
        /// </summary>
        private class Request : SimpleWorkerRequest
        {
            public Request(string page, string query, TextWriter output) : base("/", Folder, page, query, output)
            {
            }

            /// <summary>
            /// The leading slash is trimmed because Path.Combine would treat "/Content/x.aspx" as
            /// rooted and drop Folder. Trimmed, it yields Folder joined with "Content/x.aspx".
            /// </summary>
            public override string MapPath(string path) => Path.Combine(Folder, path.TrimStart('/'));
        }

        /// <summary>A context for one request with a session; signed in, it holds what the sign-in leaves there.</summary>
        internal static HttpContext Context(string page, bool signedIn, string query = "", TextWriter output = null)
        {
            // Output defaults to a fresh StringWriter that nothing reads.
            // ADocumentDownloadsWithItsContent passes its own writer so it can read the written
            // response.
            HttpContext context = new HttpContext(new Request(page, query, output ?? new StringWriter()));
            // Each call gets a new, empty, writable in-process session named "S1" with a 20-minute
            // timeout. Session values therefore never carry over between tests; only static state
            // does.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("S1",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies,
                SessionStateMode.InProc, false));
            // Static page methods such as DoQuickSearch reach the session only through
            // HttpContext.Current, so it is set before any of them runs.
            HttpContext.Current = context;
            if (signedIn)
            {
                // AbMaster is static, so it is replaced only on signed-in calls. A context made
                // without sign-in keeps whatever book the last signed-in test set.
                ValrariaSession.AbMaster = new AddressBookMaster(AddressBook.GenerateAddressBookKey("DEMO", "SRV"));
                context.Session[SessionManagement.SI_LOGINSTRING] = Login;
                User user = new User();
                // The key comes from the same id as the ADMIN row the static constructor adds, so
                // the session's user matches a stored user.
                user.ResetKey(User.GetUserKeyFromId("ADMIN"));
                context.Session[SessionManagement.SI_CURRENTUSER] = user;
                // TheSearchPromptReportsTextThatIsNoNumberInANumericField reads this resource
                // manager back from the session to validate its field.
                context.Session["StringResourceManager"] = new RenvaZa.StrResourceMgr(RenvaZa.CustomizationModuleType.Wireless,
                    Resources.PortalShared.ResourceManager, Resources.Wireless.ResourceManager, context);
            }
            return context;
        }

        /// <summary>Runs the page for one request, each control field of its class given a control, as its markup would.</summary>
        private static T Run<T>(T page, HttpContext context) where T : Page
        {
            // Searches T's public and non-public instance fields.
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                // A field is filled only if it is a concrete Control type, still null after the
                // page is built, and has a parameterless constructor. For example, Default's
                // HtmlAnchor ALogin gets a new HtmlAnchor, which the first test then reads.
                if (typeof(Control).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.GetValue(page) == null
                    && field.FieldType.GetConstructor(Type.EmptyTypes) != null)
                {
                    field.SetValue(page, Activator.CreateInstance(field.FieldType));
                }
            }
            // Runs the page's whole lifecycle against the given context.
            page.ProcessRequest(context);
            return page;
        }

        /// <summary>
        /// Reads a control back by field name, cast to the type the test expects.
        /// </summary>
        private static T Field<T>(object page, string name) =>
            (T)page.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(page);

        [Fact]
        public void TheSignInStaysShutWhileTheSubscriptionIsExpired()
        {
            HttpContext context = Context("Default.aspx", signedIn: false);
            Default page = Run(new Default(), context);

            Assert.False(Field<System.Web.UI.HtmlControls.HtmlAnchor>(page, "ALogin").Visible);
            Assert.Contains("The configuration store can't be reached.", Field<System.Web.UI.WebControls.Literal>(page, "erMsg").Text);
        }

        [Fact]
        public void APageBehindTheSignInSendsASessionWithoutSignInBackToIt()
        {
            HttpContext context = Context("TPortNav.aspx", signedIn: false);

            // Running the page throws, yet the response already holds the redirect location, which
            // is what is checked next.
            Assert.Throws<HttpUnhandledException>(() => Run(new TPortNav(), context));
            Assert.Equal("/Default.aspx?sessionTimeout=true", context.Response.RedirectLocation);
        }

        [Fact]
        public void SigningOutEndsTheSessionAndReturnsToTheSignIn()
        {
            HttpContext context = Context("Logout.aspx", signedIn: true);

            Run(new Logout(), context);

            Assert.Null(context.Session[SessionManagement.SI_LOGINSTRING]);
            // Compared as an exact string, so the lowercase "default.aspx" sent by the sign-out
            // page matters.
            Assert.Equal("/default.aspx?logout=true", context.Response.RedirectLocation);
        }

        [Fact]
        public void TheSearchPromptSendsASessionWithoutSignInToTheSignIn()
        {
            Context("mvc/Dialogs/SearchCatalogPromptForValues", signedIn: false);
            var controller = new SearchCatalogPromptForValuesController();
            // Wraps the current context so the controller's sign-in check sees the empty session
            // made just above.
            controller.ControllerContext = new ControllerContext(new HttpContextWrapper(HttpContext.Current), new RouteData(), controller);

            // Unlike the pages' redirects, the controller returns an app-relative "~/" URL, not a
            // resolved path.
            RedirectResult result = (RedirectResult)controller.Index("catalog", "AB", "false");

            Assert.Equal("~/Default.aspx?sessionTimeout=true", result.Url);
        }

        [Fact]
        public void TheHomeMenusQuickSearchKeepsTheAddressBookSearchForTheList()
        {
            HttpContext context = Context("TPortNav.aspx", signedIn: true);
            // Set beforehand so the test can show that the quick search clears it.
            context.Session["__ab_contactsearch"] = true;

            Assert.Equal("", TPortNav.DoQuickSearch("Acme"));

            Assert.Contains("Acme", (string)context.Session["__ab_srchstr"]);
            Assert.Null(context.Session["__ab_contactsearch"]);
        }

        [Fact]
        public void TheCaseSearchForMyCasesKeepsASearchOnTheSignedInUser()
        {
            HttpContext context = Context("Content/CSCases/TDefault.aspx", signedIn: true);

            // "1" and "Assign" are the values the case page sends for the user's own cases. The
            // search kept in the session must name the signed-in user's key.
            Assert.Equal("", Valraria.Wireless.Content.CSCases.TDefault.DoCSCasesSearch("1", "Assign", "-1", ""));

            Assert.Contains(((User)context.Session[SessionManagement.SI_CURRENTUSER]).Key, (string)context.Session["__cscase_srchstr"]);
        }

        /// <summary>The key of a new individual of the address book.</summary>
        private static string NewEntry(string clientId)
        {
            // Single throws if two rows share a client id, so each test passes its own id: AC1,
            // AC2 or AC3.
            MaHostClass.Server.Table("Account").Add(new { Client_Id = clientId, Contact_Number = 0, Record_Type = "N",
                Last_Name = "Buyer " + clientId });
            return ValrariaSession.AbMaster.CreateAbEntryAccess(Login).ReadList().OfType<Individual>().Single(c => c.ClientId.Value == clientId).Key;
        }

        /// <summary>An individual of the address book, and an e-mail sent to it saved with it as the compose page does.</summary>
        private static Document SaveEMailWithNewEntry(string clientId, string subject, string body)
        {
            string entryKey = NewEntry(clientId);
            // One three-byte attachment named quote.txt, whose name the document view must list.
            AttachmentList attachments = new AttachmentList();
            Valraria.Data.Attachment quote = new Valraria.Data.Attachment();
            quote.Filename.Value = "quote.txt";
            quote.Data = new MemoryStream(new byte[] { 65, 66, 67 });
            attachments.Add(quote);
            ValrariaSession.AbMaster.CreateEmailAccess(Login).SaveEmailAsDocument(entryKey, new DateTime(2026, 12, 14, 9, 30, 0),
                "admin@example.com", "buyer@acme.test", "", "", subject, body, false, attachments, Email.PriorityMedium, subject, "", "", false);
            // Reads documents by the entry's key. Single holds because each new entry gets exactly
            // one e-mail.
            return ValrariaSession.AbMaster.CreateDocumentAccess(Login).ReadList(Search.KEY(entryKey)).Cast<Document>().Single();
        }

        [Fact]
        public void AnEMailSentToAnEntryIsKeptWithItAndShownInTheDocumentView()
        {
            Context("Content/Documents/TDetails.aspx", signedIn: true);

            Document stored = SaveEMailWithNewEntry("AC1", "Your quote", "Please find the quote attached.");
            string shown = Valraria.Wireless.Content.Documents.TDetails.GetEmailContent(stored.Key);

            Assert.Equal(3, stored.Type.Value);
            Assert.Contains("buyer@acme.test", shown);
            Assert.Contains("Please find the quote attached.", shown);
            Assert.Contains("quote.txt", shown);
        }

        [Fact]
        public void AnEMailsBodyIsShownWithItsMarkupButWithoutItsScripts()
        {
            Context("Content/Documents/TDetails.aspx", signedIn: true);

            // a newsletter whose body counts its openings with a script of its sender
            Document stored = SaveEMailWithNewEntry("AC3", "Spring offers", "<p>Our <b>spring</b> offers</p><script type=\"text/javascript\">countOpening('spring');</script>");
            string shown = Valraria.Wireless.Content.Documents.TDetails.GetEmailContent(stored.Key);

            Assert.Contains("<p>Our <b>spring</b> offers</p>", shown);
            Assert.DoesNotContain("countOpening", shown);
        }

        [Fact]
        public void ADocumentDownloadsWithItsContent()
        {
            StringWriter output = new StringWriter();
            Context("Content/DownloadFile.aspx", signedIn: true, "", output);
            Document stored = SaveEMailWithNewEntry("AC2", "Delivery dates", "Week 51 for all items.");
            // The buffer is sized from the stored byte count. DownloadBytes fills it and returns
            // how many bytes it read, which must equal that count.
            byte[] data = new byte[stored.DocumentBytes.Value];

            // as the download page does with a document key
            Assert.Equal(stored.DocumentBytes.Value, ValrariaSession.AbMaster.CreateDocumentAccess(Login).DownloadBytes(stored, ref data));
            // Writes to the response, which goes to the StringWriter given to Context above.
            DownloadHelper.DownloadInMemory(stored, data);

            Assert.Contains("Week 51 for all items.", output.ToString());
        }

        [Fact]
        public void TheChosenStartPageIsKeptForTheUser()
        {
            Context("MobilePreferences.aspx", signedIn: true);

            // the preferences page offers the start pages by the id the sign-in reads
            Assert.Equal("OK", TPreferences.SaveStartupOption(((int)StartUpOption.OptionValue.Cal).ToString()));

            ConfigSetting stored = ValrariaSession.AbMaster.CreateConfigSettingAccess(Login).GetConfigSetting("", "ADMIN", "Mobile StartUp Option", "Option");
            // The value kept is the option's number as text, under ADMIN's "Mobile StartUp Option"
            // setting.
            Assert.Equal("4", stored.StringValue.Value);
        }

        [Fact]
        public void TheSearchPromptBindsEachPostedFieldToItsOwnKind()
        {
            // SearchFieldIndex lists the indexes that are present, here 0 and 2. Each field's
            // FieldType is an assembly-qualified name, so the binder creates that exact class.
            var form = new System.Collections.Specialized.NameValueCollection {
                { "SearchFieldIndex", "0,2" }, { "Module", "AB" },
                { "Fields[0].FieldType", typeof(SearchAlphanumericField).AssemblyQualifiedName }, { "Fields[0].Id", "LAST_NAME" }, { "Fields[0].PromptValue", "Smith" },
                { "Fields[2].FieldType", typeof(SearchNumericField).AssemblyQualifiedName }, { "Fields[2].Id", "ZIP" } };
            var controller = new SearchCatalogPromptForValuesController();
            // The binder needs only Form, so FormContext supplies nothing else.
            controller.ControllerContext = new ControllerContext(new FormContext(form), new RouteData(), controller);

            // as MVC binds the DoSearch action's model
            var model = (SearchCatalogPromptValuesModel)new SearchCatalogPromptValuesModelBinder().BindModel(controller.ControllerContext, new ModelBindingContext {
                ModelName = "model", FallbackToEmptyPrefix = true, ValueProvider = new NameValueCollectionValueProvider(form, System.Globalization.CultureInfo.InvariantCulture),
                ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(SearchCatalogPromptValuesModel)) });

            Assert.Equal("AB", model.Module);
            Assert.Equal("Smith", Assert.IsType<SearchAlphanumericField>(model.Fields[0]).PromptValue);
            // The field posted under index 2 is bound as Fields[1], so the model packs fields in
            // the order SearchFieldIndex lists them, without gaps.
            Assert.Equal("ZIP", Assert.IsType<SearchNumericField>(model.Fields[1]).Id);
        }

        [Fact]
        public void TheSearchPromptReportsTextThatIsNoNumberInANumericField()
        {
            HttpContext context = Context("mvc/Dialogs/SearchCatalogPromptForValues", signedIn: true);
            // PromptValueFrom holds "ten", which is no number, while PromptValueTo holds a valid
            // "20". SetValues must fail on the first of these.
            var field = new SearchNumericField("ZIP_0", "Zip") { PromptEnabled = true, PromptValueFrom = "ten", PromptValueTo = "20" };

            // the prompt's validation error, "ErrorFor" + the field + "|" + the text
            Exception error = Assert.ThrowsAny<Exception>(() =>
                field.SetValues(new ValueSet(), (RenvaZa.StrResourceMgr)context.Session["StringResourceManager"]));
            Assert.StartsWith("ErrorFor", error.Message);
        }

        [Fact]
        public void AUserWhoseKeyIsPartOfAListedKeyIsNoMember()
        {
            // "User@ABCD" fills whole Base64 groups, so its key is the start of the key of ABCDEF
            Assert.False(Valraria.Portal.Shared.EntityRightsHelper.IsUserBelongsTo(User.GetUserKeyFromId("ABCD"), User.GetUserKeyFromId("ABCDEF"), null));
        }

        /// <summary>
        /// Overrides only Request. HttpContextBase's other members keep the base class's behavior
        /// of throwing NotImplementedException.
        /// </summary>
        private class FormContext : HttpContextBase
        {
            private readonly FormRequest request;
            public FormContext(System.Collections.Specialized.NameValueCollection form) { request = new FormRequest(form); }
            public override HttpRequestBase Request => request;
        }

        /// <summary>
        /// Overrides only Form, which the value provider and binder read in the binding test.
        /// </summary>
        private class FormRequest : HttpRequestBase
        {
            private readonly System.Collections.Specialized.NameValueCollection form;
            public FormRequest(System.Collections.Specialized.NameValueCollection form) { this.form = form; }
            public override System.Collections.Specialized.NameValueCollection Form => form;
        }
    }
}
