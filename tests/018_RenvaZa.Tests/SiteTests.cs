using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using BridaTix;
using RenvaZa;
using Valraria.Data;
using Valraria.Web;
using Xunit;

namespace RenvaZa.Tests
{
    /// <summary>
    /// The administration site's pages, each run by ASP.NET's own ProcessRequest (or its handler called as the page
    /// would call it), against the BridaTix server stand-in. SQL Server (the token store behind the content pages'
    /// sign-in) can't be had, so the pages that need a signed-in session get one as Intro would leave it.
    /// </summary>
    public class SiteTests
    {
        private const string Login = "login-renvaza";
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        static SiteTests()
        {
            AppDomain.CurrentDomain.SetData(".appPath", Folder);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // a configuration store that lists no address book and names the data service
            string store = Path.Combine(Folder, "MaConfig.ini");
            File.WriteAllText(store, "[Global Settings]\r\nWEBAPI_URL=http://127.0.0.1:8011/Data.svc\r\n");
            Environment.SetEnvironmentVariable("MACONFIG_FILE", store);
            MaHostClass.Server.AddLogin(Login, "ADMIN", "DemoAB", "SRV");
        }

        private class Request : SimpleWorkerRequest
        {
            public Request(string page, string query) : base("/", Folder, page, query, new StringWriter())
            {
            }

            public override string MapPath(string path) => Path.Combine(Folder, path.TrimStart('/'));
        }

        /// <summary>A context for one request; with a session when <paramref name="signedIn"/> holds the values Intro sets.</summary>
        private static HttpContext Context(string page, bool session = false, bool signedIn = false, string query = "")
        {
            HttpContext context = new HttpContext(new Request(page, query));
            if (session)
            {
                SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("S1",
                    new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies,
                    SessionStateMode.InProc, false));
            }
            HttpContext.Current = context;
            if (signedIn)
            {
                ValrariaSession.AbMaster = new AddressBookMaster(AddressBook.GenerateAddressBookKey("DemoAB", "SRV"));
                context.Session["loginString"] = Login;
                User user = new User();
                user.ResetKey(User.GetUserKeyFromId("ADMIN"));
                context.Session["loggedInUser"] = user;
                context.Session["StringResourceManager"] = new StrResourceMgr(CustomizationModuleType.Admin,
                    Resources.PortalShared.ResourceManager, Resources.RenvaZa.ResourceManager, context);
            }
            return context;
        }

        /// <summary>Gives each control field of the page's class a control, as its markup would.</summary>
        private static void Controls(object page, Type type)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (typeof(Control).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.GetValue(page) == null
                    && field.FieldType.GetConstructor(Type.EmptyTypes) != null)
                {
                    field.SetValue(page, Activator.CreateInstance(field.FieldType));
                }
            }
        }

        private static T Field<T>(object page, string name) =>
            (T)page.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(page);

        private static void Call(object page, string method, params object[] args) =>
            page.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(page, args);

        private static LoginPage SignInPage()
        {
            LoginPage page = new LoginPage();
            Controls(page, typeof(LoginPage));
            HttpContext context = Context("Default.aspx", session: true);
            page.ProcessRequest(context);
            return page;
        }

        [Fact]
        public void SignInWithAnEmptyUserNameGetsTheSitesMessage()
        {
            LoginPage page = SignInPage();

            Call(page, "AttemptToLogin");

            Assert.Equal(Resources.RenvaZa.MSG_DBM_INVALID_USERID, Field<Label>(page, "ErrorLabel").Text);
        }

        [Fact]
        public void SignInWithoutAPasswordSaysSo()
        {
            LoginPage page = SignInPage();
            Field<TextBox>(page, "LoginName").Text = "admin";

            Call(page, "AttemptToLogin");

            Assert.Equal(Resources.RenvaZa.MSG_DBM_PASSWORD_NOT_ENTERED, Field<Label>(page, "ErrorLabel").Text);
        }

        [Fact]
        public void SignOutEndsTheSessionAndReturnsToTheSignIn()
        {
            HttpContext context = Context("Logout.aspx", session: true, signedIn: true);
            Logout page = new Logout();
            Controls(page, typeof(Logout));

            page.ProcessRequest(context);

            Assert.Equal("/Default.aspx", context.Response.RedirectLocation);
            Assert.True(SessionVars.IsUserSignOut);
        }

        [Fact]
        public void ContentPagesStayBehindTheSignIn()
        {
            Content_Navigation page = new Content_Navigation();
            Controls(page, typeof(Content_Navigation));

            Exception error = Record.Exception(() => page.ProcessRequest(Context("Content/Navigation.aspx", session: true)));

            Assert.IsType<SessionExpiredException>(error.InnerException);
        }

        [Fact]
        public void NavigationListsTheSectionsOfTheSectionsFileButTheUnlicensedMobileOne()
        {
            HttpContext context = Context("Content/Navigation.aspx", session: true, signedIn: true);
            User user = (User)context.Session["loggedInUser"];
            user.Rights.Administrator.Value = user.Rights.SetupUdfRead.Value = user.Rights.UserRead.Value = true;
            Content_Navigation page = new Content_Navigation();
            Controls(page, typeof(Content_Navigation));
            typeof(Content_Navigation).GetField("m_StrResMgr", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page,
                new StrResourceMgr(CustomizationModuleType.Admin, Resources.PortalShared.ResourceManager, Resources.RenvaZa.ResourceManager, context));
            typeof(MaxAdminContentPage).GetField("CurrentUser", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, user);

            Call(page, "LoadSectionListTable");

            int sections = new System.Xml.XmlDocument { InnerXml = File.ReadAllText(Path.Combine(Folder, "Config", "sections.xml")) }.GetElementsByTagName("section").Count;
            Assert.Equal(sections - 1, Field<Table>(page, "SectionListTable").Rows.Count);
        }

        [Fact]
        public void MandatoryFieldsPageShowsATreeOfEachOwnersFields()
        {
            HttpContext context = Context("Content/Pref_ManFields.aspx", session: true, signedIn: true);
            var page = new RenvaZa.Content_Pref_ManFields();
            Controls(page, page.GetType());
            page.GetType().GetField("m_StrResMgr", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page,
                new StrResourceMgr(CustomizationModuleType.Admin, Resources.PortalShared.ResourceManager, Resources.RenvaZa.ResourceManager, context));
            page.GetType().GetField("m_ManFldsAccess", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page,
                ValrariaSession.AbMaster.CreateMandatoryFieldsAccess(Login));

            Call(page, "ReloadMandatoryFields");

            TreeView tree = Field<TreeView>(page, "tvwManFields");
            Assert.Equal(new[] { "Company", "Individual", "Contact", "CS", "Opportunity", "CampaignAuto", "CampaignTradition" },
                tree.Nodes.Cast<TreeNode>().Select(n => n.Value).ToArray());
            Assert.NotEmpty(tree.Nodes[0].ChildNodes);
            Assert.DoesNotContain(tree.Nodes.Cast<TreeNode>().SelectMany(n => n.ChildNodes.Cast<TreeNode>()), n => n.Value == "43");
        }

        [Fact]
        public void AuditReportReadsTheLogFromTheConfiguredDataService()
        {
            HttpContext context = Context("Content/Audit/AuditSysReport.aspx", session: true, signedIn: true, query: "type=opp&from=&to=&cultureInfo=en-US&user=Admin&key=0");
            var page = new RenvaZa.Content.Audit.AuditSysReport();
            Controls(page, page.GetType());

            page.ProcessRequest(context);

            Assert.Equal("http://127.0.0.1:8011/Data.svc/json", Field<System.Web.UI.HtmlControls.HtmlInputHidden>(page, "hidAPIURL").Value);
            Assert.Equal(4, Field<DropDownList>(page, "FilterActionDrop").Items.Count);
        }

        [Fact]
        public void TrialStatusReportsThatTheLicenceServerRefuses()
        {
            TrialStatus page = new TrialStatus();
            Controls(page, typeof(TrialStatus));

            page.ProcessRequest(Context("TrialStatus.aspx"));

            Assert.Equal(Resources.RenvaZa.GEN_ERROR_NO_MAINTENANCE, Field<Label>(page, "lblTrialInfo").Text);
            Assert.False(Field<Control>(page, "btnContinue").Visible);
        }

        [Fact]
        public void WebServiceGivesNoTokenOutsideASession()
        {
            Context("Service/AuthenticationService.asmx");

            Assert.Equal("", new RenvaZa.Service.AuthenticationService().GetWebAPIToken());
        }

        [Fact]
        public void CaseNotificationTemplatesAreTheLibrarysTemplatesOfEachKind()
        {
            Context("Content/Preferences.aspx", session: true, signedIn: true);
            BridaTix.Server.Table library = MaHostClass.Server.Table("Library");
            library.Add(new { Item_Type = (int)LibraryItemType.Template_CS_Notify_Customer, Item_Number = 1, Name = "Case opened" });
            library.Add(new { Item_Type = (int)LibraryItemType.Template_CS_Notify_User, Item_Number = 1, Name = "Case assigned" });
            var control = new RenvaZa.Content.Controls.Pref_CsEmailTemplates();
            Controls(control, control.GetType());
            control.Page = new Page();

            control.LoadEmailTemplates(true);

            GridView grid = Field<GridView>(control, "gdvTemplates");
            var names = ((System.Collections.Generic.List<CSCase.NotificationEmailTemplate>)grid.DataSource).Select(t => t.Name).ToArray();
            Assert.Equal(new[] { "Case opened" }, names);
            Assert.Equal("True", Field<HiddenField>(control, "hdfForCustomer").Value);
        }
    }
}
