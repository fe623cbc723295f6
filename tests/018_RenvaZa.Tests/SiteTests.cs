/*
 * Tests the administration site's pages inside the test's own application domain. The static
 * constructor runs before any test: it points the domain at the test folder, writes a
 * configuration file that names the data service, and registers one login on the host server. Each
 * test builds an HttpContext with Context, with a session and the signed-in values if it asks for
 * them. It gives the page's control fields fresh controls with Controls, then either runs the page
 * through ProcessRequest or calls its handlers by reflection through Call and reads its fields
 * through Field. SignedInPage and SignInPage set the fields that the pages' load steps would fill,
 * so a handler can run without a full request. Context sets HttpContext.Current and, when signed
 * in, the static ValrariaSession.AbMaster, so every call replaces what an earlier test left.
 */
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
        /// <summary>
        /// This login is registered on the host server in the static constructor and stored in
        /// every signed-in session.
        /// </summary>
        private const string Login = "login-renvaza";
        /// <summary>
        /// The test's base directory serves as the site's physical root, both for mapped paths and
        /// for files such as Config/sections.xml.
        /// </summary>
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        static SiteTests()
        {
            // .appPath and .appVPath on the current domain give ASP.NET the site's physical root
            // and its virtual root /.
            AppDomain.CurrentDomain.SetData(".appPath", Folder);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // a configuration store that lists no address book and names the data service
            string store = Path.Combine(Folder, "MaConfig.ini");
            // The file has only a Global Settings section with WEBAPI_URL; the audit report test
            // expects that value back with /json appended.
            File.WriteAllText(store, "[Global Settings]\r\nWEBAPI_URL=http://127.0.0.1:8011/Data.svc\r\n");
            Environment.SetEnvironmentVariable("MACONFIG_FILE", store);
            // The login maps user ADMIN to address book DemoAB on server SRV, the same pair
            // Context builds the signed-in AbMaster from.
            MaHostClass.Server.AddLogin(Login, "ADMIN", "DemoAB", "SRV");
        }

        /// <summary>
        /// A worker request rooted at the virtual path / and at Folder, with its output written to
        /// a StringWriter no test reads.
        /// </summary>
        private class Request : SimpleWorkerRequest
        {
            public Request(string page, string query) : base("/", Folder, page, query, new StringWriter())
            {
            }

            /// <summary>
            /// MapPath strips leading slashes and joins the rest to Folder, so /Config/sections.xml
            /// maps to Folder/Config/sections.xml.
            /// </summary>
            public override string MapPath(string path) => Path.Combine(Folder, path.TrimStart('/'));
        }

        /// <summary>A context for one request; with a session when <paramref name="signedIn"/> holds the values Intro sets.</summary>
        private static HttpContext Context(string page, bool session = false, bool signedIn = false, string query = "")
        {
            // A new request on every call, so no response state carries from one test to the next.
            HttpContext context = new HttpContext(new Request(page, query));
            if (session)
            {
                // An in-process cookie session with id S1, a 20-minute timeout and no items,
                // marked new and writable.
                SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("S1",
                    new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies,
                    SessionStateMode.InProc, false));
            }
            // HttpContext.Current is set so that page code reading the current context sees this
            // request and its session.
            HttpContext.Current = context;
            if (signedIn)
            {
                // AbMaster is static, so each signed-in context replaces the master that all later
                // code uses.
                ValrariaSession.AbMaster = new AddressBookMaster(AddressBook.GenerateAddressBookKey("DemoAB", "SRV"));
                context.Session["loginString"] = Login;
                // The user is identified only by the key reset from the id ADMIN; its rights stay
                // as constructed unless a test sets them.
                User user = new User();
                user.ResetKey(User.GetUserKeyFromId("ADMIN"));
                context.Session["loggedInUser"] = user;
                // The admin string manager draws on the shared portal resources and on the site's
                // own.
                context.Session["StringResourceManager"] = new StrResourceMgr(CustomizationModuleType.Admin,
                    Resources.PortalShared.ResourceManager, Resources.RenvaZa.ResourceManager, context);
            }
            return context;
        }

        /// <summary>Gives each control field of the page's class a control, as its markup would.</summary>
        private static void Controls(object page, Type type)
        {
            // GetFields does not return private fields declared on base classes, so controls kept
            // privately in a base page stay null here.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                // Only null fields of a concrete control type with a parameterless constructor are
                // filled, so a control a test has already set is kept.
                if (typeof(Control).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.GetValue(page) == null
                    && field.FieldType.GetConstructor(Type.EmptyTypes) != null)
                {
                    field.SetValue(page, Activator.CreateInstance(field.FieldType));
                }
            }
        }

        /// <summary>
        /// The field is looked up by name, public or not; an unknown name makes GetField return
        /// null, and the call then throws NullReferenceException.
        /// </summary>
        private static T Field<T>(object page, string name) =>
            (T)page.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(page);

        /// <summary>
        /// Exceptions thrown by the handler arrive wrapped in TargetInvocationException, and
        /// GetMethod throws AmbiguousMatchException if the name is overloaded.
        /// </summary>
        private static void Call(object page, string method, params object[] args) =>
            page.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(page, args);

        /// <summary>A content page of the signed-in session, its controls given and its string manager set as its load step would.</summary>
        private static T SignedInPage<T>(HttpContext context) where T : new()
        {
            // The page is only constructed, never run through ProcessRequest, so nothing from its
            // load step has happened.
            T page = new T();
            Controls(page, typeof(T));
            // The string manager field is tried under both spellings, m_StrResMgr first; if the
            // page has neither, nothing is set.
            FieldInfo strings = typeof(T).GetField("m_StrResMgr", BindingFlags.Instance | BindingFlags.NonPublic)
                ?? typeof(T).GetField("m_strResMgr", BindingFlags.Instance | BindingFlags.NonPublic);
            strings?.SetValue(page, context.Session["StringResourceManager"]);
            // These fields are private to MaxAdminContentPage, so they are looked up on that type;
            // GetField on T would not return them.
            if (page is MaxAdminContentPage)
            {
                // what MaxAdminContentPage's load step takes from the session
                typeof(MaxAdminContentPage).GetField("ABMaster", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, ValrariaSession.AbMaster);
                typeof(MaxAdminContentPage).GetField("LoginString", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, Login);
                typeof(MaxAdminContentPage).GetField("CurrentUser", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, context.Session["loggedInUser"]);
            }
            return page;
        }

        /// <summary>A grid cell holding the check box and hidden key of a row, as the page's markup gives them.</summary>
        private class Cell : ITemplate
        {
            /// <summary>
            /// The IDs given to the check box and the hidden field in every row.
            /// </summary>
            private readonly string check, key;

            public Cell(string check, string key)
            {
                this.check = check;
                this.key = key;
            }

            /// <summary>
            /// Called once per row when the grid binds, adding a fresh check box and hidden field
            /// that FindControl later finds by these IDs.
            /// </summary>
            public void InstantiateIn(Control container)
            {
                container.Controls.Add(new CheckBox { ID = check });
                container.Controls.Add(new HiddenField { ID = key });
            }
        }

        /// <summary>
        /// The sign-in page behind its licence check: its first request stops at the check, and the test's own calls
        /// take the steps past it (the main panel, the address book list).
        /// </summary>
        private static LoginPage SignInPage()
        {
            LoginPage page = new LoginPage();
            Controls(page, typeof(LoginPage));
            // This first request stops at the licence check with a redirect, so the later steps
            // are taken by the calls below.
            page.ProcessRequest(Context("Default.aspx", session: true));
            // oGlobalAccess is given a new GlobalAccess by hand before the panel and list steps
            // run.
            typeof(LoginPage).GetField("oGlobalAccess", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, new GlobalAccess());
            Call(page, "SetPanel", 0);
            Call(page, "DisplayList");
            return page;
        }

        [Fact]
        public void TheSignInPageSendsItsFirstRequestToTheTrialPageWhileTheLicenceServerRefuses()
        {
            LoginPage page = new LoginPage();
            Controls(page, typeof(LoginPage));
            HttpContext context = Context("Default.aspx", session: true);

            page.ProcessRequest(context);

            // The redirect target is read from the context's response after ProcessRequest
            // returns.
            Assert.Equal("/TrialStatus.aspx", context.Response.RedirectLocation);
        }

        [Fact]
        public void SignInWithAnEmptyUserNameGetsTheSitesMessage()
        {
            LoginPage page = SignInPage();

            // With LoginName left empty, AttemptToLogin writes the invalid user id message to
            // ErrorLabel.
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
        public void SingleSignOnProvidersAskedBeforeTheSignInPageListsTheAddressBooksAreNone()
        {
            // as the site starts: no sign-in page has listed the address books yet
            typeof(LoginPage).GetField("addressbooklist", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);

            // With the static list cleared, the lookup answers with the text of an empty array.
            Assert.Equal("[]", LoginPage.ReadDatabaseName("xDemoAB"));
        }

        [Fact]
        public void SignOutEndsTheSessionAndReturnsToTheSignIn()
        {
            // A signed-in context, so Logout has a session to end.
            HttpContext context = Context("Logout.aspx", session: true, signedIn: true);
            Logout page = new Logout();
            Controls(page, typeof(Logout));

            page.ProcessRequest(context);

            Assert.Equal("/Default.aspx", context.Response.RedirectLocation);
            // IsUserSignOut is a static flag, read here after the request has ended.
            Assert.True(SessionVars.IsUserSignOut);
        }

        [Fact]
        public void ContentPagesStayBehindTheSignIn()
        {
            Content_Navigation page = new Content_Navigation();
            Controls(page, typeof(Content_Navigation));

            // Record.Exception returns the exception instead of failing; the page's error arrives
            // wrapped, and its inner exception must be SessionExpiredException.
            Exception error = Record.Exception(() => page.ProcessRequest(Context("Content/Navigation.aspx", session: true)));

            Assert.IsType<SessionExpiredException>(error.InnerException);
        }

        [Fact]
        public void NavigationListsTheSectionsOfTheSectionsFileButTheUnlicensedMobileOne()
        {
            HttpContext context = Context("Content/Navigation.aspx", session: true, signedIn: true);
            User user = (User)context.Session["loggedInUser"];
            // The rights are set on the same User object the session holds, and that object is
            // then given to the page as CurrentUser.
            user.Rights.Administrator.Value = user.Rights.SetupUdfRead.Value = user.Rights.UserRead.Value = true;
            Content_Navigation page = new Content_Navigation();
            Controls(page, typeof(Content_Navigation));
            typeof(Content_Navigation).GetField("m_StrResMgr", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page,
                new StrResourceMgr(CustomizationModuleType.Admin, Resources.PortalShared.ResourceManager, Resources.RenvaZa.ResourceManager, context));
            typeof(MaxAdminContentPage).GetField("CurrentUser", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, user);

            Call(page, "LoadSectionListTable");

            // The expected row count comes from sections.xml under Folder: one row per section
            // element, less the one mobile section left out.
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
            // m_ManFldsAccess is built from the signed-in master and the test login, so the reload
            // reads through the session's address book.
            page.GetType().GetField("m_ManFldsAccess", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page,
                ValrariaSession.AbMaster.CreateMandatoryFieldsAccess(Login));

            Call(page, "ReloadMandatoryFields");

            TreeView tree = Field<TreeView>(page, "tvwManFields");
            // The top-level nodes must be these seven owners in this order, and the first must
            // have child nodes.
            Assert.Equal(new[] { "Company", "Individual", "Contact", "CS", "Opportunity", "CampaignAuto", "CampaignTradition" },
                tree.Nodes.Cast<TreeNode>().Select(n => n.Value).ToArray());
            Assert.NotEmpty(tree.Nodes[0].ChildNodes);
            Assert.DoesNotContain(tree.Nodes.Cast<TreeNode>().SelectMany(n => n.ChildNodes.Cast<TreeNode>()), n => n.Value == "43");
        }

        [Fact]
        public void AuditReportReadsTheLogFromTheConfiguredDataService()
        {
            // The query gives the report type, an empty date range, a culture, a user and a key.
            HttpContext context = Context("Content/Audit/AuditSysReport.aspx", session: true, signedIn: true, query: "type=opp&from=&to=&cultureInfo=en-US&user=Admin&key=0");
            var page = new RenvaZa.Content.Audit.AuditSysReport();
            Controls(page, page.GetType());

            page.ProcessRequest(context);

            // hidAPIURL must be the configured WEBAPI_URL followed by /json.
            Assert.Equal("http://127.0.0.1:8011/Data.svc/json", Field<System.Web.UI.HtmlControls.HtmlInputHidden>(page, "hidAPIURL").Value);
            Assert.Equal(4, Field<DropDownList>(page, "FilterActionDrop").Items.Count);
        }

        [Fact]
        public void TrialStatusReportsThatTheLicenceServerRefuses()
        {
            TrialStatus page = new TrialStatus();
            Controls(page, typeof(TrialStatus));

            // TrialStatus is run without a session.
            page.ProcessRequest(Context("TrialStatus.aspx"));

            Assert.Equal(Resources.RenvaZa.GEN_ERROR_NO_MAINTENANCE, Field<Label>(page, "lblTrialInfo").Text);
            Assert.False(Field<Control>(page, "btnContinue").Visible);
        }

        [Fact]
        public void WebServiceGivesNoTokenOutsideASession()
        {
            // The context has no session, so the service finds none and gives an empty token.
            Context("Service/AuthenticationService.asmx");

            Assert.Equal("", new RenvaZa.Service.AuthenticationService().GetWebAPIToken());
        }

        [Fact]
        public void CaseNotificationTemplatesAreTheLibrarysTemplatesOfEachKind()
        {
            // The signed-in context comes first, so ValrariaSession.AbMaster exists before the
            // library is read.
            Context("Content/Preferences.aspx", session: true, signedIn: true);
            BridaTix.Server.Table library = MaHostClass.Server.Table("Library");
            library.Add(new { Item_Type = (int)LibraryItemType.Template_CS_Notify_Customer, Item_Number = 1, Name = "Case opened" });
            // One customer template and one user template, both numbered 1; loading with true must
            // list only the customer one.
            library.Add(new { Item_Type = (int)LibraryItemType.Template_CS_Notify_User, Item_Number = 1, Name = "Case assigned" });
            var control = new RenvaZa.Content.Controls.Pref_CsEmailTemplates();
            Controls(control, control.GetType());
            // A bare Page is attached, so the control has a page to use outside a request.
            control.Page = new Page();

            control.LoadEmailTemplates(true);

            GridView grid = Field<GridView>(control, "gdvTemplates");
            // DataSource is read back as the list that LoadEmailTemplates bound.
            var names = ((System.Collections.Generic.List<CSCase.NotificationEmailTemplate>)grid.DataSource).Select(t => t.Name).ToArray();
            Assert.Equal(new[] { "Case opened" }, names);
            // The hidden field keeps the argument true as the text True.
            Assert.Equal("True", Field<HiddenField>(control, "hdfForCustomer").Value);
        }

        [Fact]
        public void CaseTemplateNameShownEncodedIsSavedAsNamed()
        {
            Context("Content/Preferences.aspx", session: true, signedIn: true);
            var control = new RenvaZa.Content.Controls.Pref_CsNotification();
            Controls(control, control.GetType());
            control.Page = new Page();
            GridView grid = Field<GridView>(control, "gdvActionTemplates");
            // The columns are built by hand, so the grid must not generate its own.
            grid.AutoGenerateColumns = false;
            // a row as LoadSettings binds it: the name shown HTML-encoded
            grid.Columns.Add(new TemplateField { ItemTemplate = new CompiledTemplateBuilder(c =>
            {
                // The row holds the Create action id and empty-template keys, and the label shows
                // the encoded name, so "R&D notice" appears as "R&amp;D notice".
                c.Controls.Add(new HiddenField { ID = "hdfActId", Value = ((int)CSCase.NotificationActionType.Create).ToString() });
                c.Controls.Add(new HiddenField { ID = "hdfCustomerTemplateKey", Value = new CSCase.NotificationEmailTemplate(false).Key });
                c.Controls.Add(new Label { ID = "lblCustomerTemplateName", Text = HttpUtility.HtmlEncode("R&D notice") });
                c.Controls.Add(new HiddenField { ID = "hdfUserTemplateKey", Value = new CSCase.NotificationEmailTemplate(true).Key });
                c.Controls.Add(new Label { ID = "lblUserTemplateName" });
            }) });
            // A one-item source makes DataBind create exactly one row from the template.
            grid.DataSource = new[] { 1 };
            grid.DataBind();
            // Both check boxes are CheckBoxEx controls, so their own control fields are filled
            // too.
            foreach (string box in new[] { "ckNotifyAb", "ckCopyPartner" })
                Controls(Field<Control>(control, box), typeof(RenvaZa.Controls.CheckBoxEx));

            control.SaveSettings();

            // The stored template must carry the decoded name, not the encoded text the label
            // showed.
            Assert.Equal("R&D notice", ValrariaSession.AbMaster.CreateCSCaseAccess(Login).GetCustomerEmailTemplate(CSCase.NotificationActionType.Create).Name);
        }

        [Fact]
        public void GroupListShowsTheAddressBooksSecurityGroupsAndDeletesTheCheckedOne()
        {
            HttpContext context = Context("Content/Groups.aspx", session: true, signedIn: true);
            Group group = new Group();
            group.Id.Value = "SALES";
            group.Name.Value = "Sales staff";
            // The group is inserted through the signed-in master before the page binds its grid.
            ValrariaSession.AbMaster.CreateGroupAccess(Login).Insert(group);
            Content_Groups page = SignedInPage<Content_Groups>(context);
            // ViewState is protected on Control, so it is reached by reflection to set the grid's
            // sort direction and field.
            StateBag state = (StateBag)typeof(Control).GetProperty("ViewState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
            state["SortDirection"] = "ASC";
            state["SortField"] = "Name";
            GridView grid = Field<GridView>(page, "gdvGroups");
            grid.AutoGenerateColumns = false;
            // Each row gets the check box and hidden key field that the delete handler reads back
            // by ID.
            grid.Columns.Add(new TemplateField { ItemTemplate = new Cell("chkSelect", "hdfGroupKey") });

            Call(page, "BindGrid");

            Assert.Contains(((System.Collections.ArrayList)grid.DataSource).Cast<Group>(), g => g.Name.Value == "Sales staff");

            // checked in its row, as the list's markup binds the key, and deleted
            Group listed = ((System.Collections.ArrayList)grid.DataSource).Cast<Group>().Single(g => g.Name.Value == "Sales staff");
            // The row is matched by DataItemIndex into the bound list, so the inserted group's row
            // is found whatever its sort position.
            GridViewRow row = grid.Rows.Cast<GridViewRow>().Single(r => ((System.Collections.ArrayList)grid.DataSource)[r.DataItemIndex] == listed);
            ((HiddenField)row.FindControl("hdfGroupKey")).Value = listed.Key;
            ((CheckBox)row.FindControl("chkSelect")).Checked = true;
            // The confirm handler deletes the checked rows by the keys in their hidden fields; an
            // empty lblErrMsg means it reported no error.
            Call(page, "btnDelMsgYes_Click", page, EventArgs.Empty);

            Assert.Equal("", Field<Label>(page, "lblErrMsg").Text);
            Assert.DoesNotContain(ValrariaSession.AbMaster.CreateGroupAccess(Login).ReadList("", 0).Cast<Group>(), g => g.Name.Value == "Sales staff");
        }

        [Fact]
        public void NewTeamIsSaved()
        {
            HttpContext context = Context("Content/TeamDetails.aspx", session: true, signedIn: true);
            Content_TeamDetails page = SignedInPage<Content_TeamDetails>(context);
            // The page is put into the AddNew state, so the save works on a new team.
            page.GetType().GetField("m_State", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, RenvaZa.Content.Controls.PageState.AddNew);
            Field<TextBox>(page, "txtTeamName").Text = "East";
            // A selected team type is added, as the list is empty when the page is built by hand.
            Field<DropDownList>(page, "ddlTeamType").Items.Add(new ListItem("Sales", "0") { Selected = true });

            // its redirect needs a running request
            Assert.IsType<HttpException>(Assert.Throws<TargetInvocationException>(() => Call(page, "btnSave_Click", page, EventArgs.Empty)).InnerException);

            // Although the redirect throws, the team is already saved and no error text was set.
            Assert.Equal("", Field<Label>(page, "lblErrMsg").Text);
            Assert.Contains(ValrariaSession.AbMaster.CreateTeamAccess(Login).ReadList().Cast<Team>(), t => t.Name.Value == "East");
        }

        [Fact]
        public void LicenceStatusCountsThePortalUsersOverTheRefusedLicences()
        {
            Context("LicenseStatus.aspx", session: true, signedIn: true);
            MaHostClass.Server.Table("Users").Add(new { User_Id = "PORTAL1", User_DisplayName = "Portal One", Max_UD_Rights = new short[] { 0 } });

            // EnableUserLogin returns a keyed result; while the licence server refuses, Status is
            // 0 and Message is the licence error description.
            var result = LicenseStatus.EnableUserLogin(User.GetUserKeyFromId("PORTAL1"), true);

            Assert.Equal("0", result["Status"]);
            Assert.Equal(Resources.RenvaZa.GEN_LICENSE_STATUS_ERROR_DESCRIPTION, result["Message"]);
        }

        [Fact]
        public void OpeningAnAddressBookWithoutChoosingOneSaysSo()
        {
            HttpContext context = Context("Content/DBManagement.aspx", session: true, signedIn: true);
            Content_DBManagement page = SignedInPage<Content_DBManagement>(context);
            // The only item has an empty value and is selected, so no address book is chosen.
            Field<DropDownList>(page, "ddlDBMOpenAddrBook").Items.Add(new ListItem("", "") { Selected = true });

            Call(page, "btnDBMOpenLogin_Click", page, EventArgs.Empty);

            // The message is read from the validator's ErrorMessage, not from a label.
            Assert.Equal(Resources.RenvaZa.MSG_DBM_SEL_AB_TO_LOGIN, Field<CustomValidator>(page, "vcmDBMOpenExtra").ErrorMessage);
        }

        [Fact]
        public void HelpSourceChosenIsOfferedNextTime()
        {
            HttpContext context = Context("Dialogs/HelpContentSelection.aspx", session: true, signedIn: true);
            var chooser = SignedInPage<RenvaZa.Dialogs.HelpContentSelection>(context);
            // The config-setting access and the current user are set by hand on the first dialog.
            chooser.GetType().GetField("m_CfgSettingAccess", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(chooser, ValrariaSession.AbMaster.CreateConfigSettingAccess(Login));
            chooser.GetType().GetField("m_currentUser", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(chooser, context.Session["loggedInUser"]);
            RadioButtonList choices = Field<RadioButtonList>(chooser, "rbtnListSelection");
            choices.Items.Add("hosted");
            // The second item is selected, so btnOk_Click stores it as the choice.
            choices.Items.Add(new ListItem("local") { Selected = true });
            Call(chooser, "btnOk_Click", chooser, EventArgs.Empty);

            // A second dialog instance reads the stored choice back through LoadOptionList and
            // must select index 1.
            var reopened = SignedInPage<RenvaZa.Dialogs.HelpContentSelection>(context);
            reopened.GetType().GetField("m_currentUser", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(reopened, context.Session["loggedInUser"]);
            Call(reopened, "LoadOptionList");

            Assert.Equal(1, Field<RadioButtonList>(reopened, "rbtnListSelection").SelectedIndex);
        }

        [Fact]
        public void MobileLicencesAreNoneWhileTheLicenceServerRefuses()
        {
            HttpContext context = Context("Content/MaxMobile.aspx", session: true, signedIn: true);
            Content_MaxMobile page = SignedInPage<Content_MaxMobile>(context);
            // A new LicenseControl, and the definition that GetMaxMobileLicenseDef returns, are
            // set before the update reads them.
            page.GetType().GetField("m_LicenseCtrl", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, new Valraria.License.LicenseControl());
            page.GetType().GetField("m_MobileLicenseDef", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page,
                page.GetType().GetMethod("GetMaxMobileLicenseDef", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null));

            Call(page, "UpdateMaxMobileLicenseInformation");

            // While the licence server refuses, the session's total is 0 and its text form is
            // empty.
            Assert.Equal(0, context.Session["__SessionVar_Edit_TotalLicense__"]);
            Assert.Equal("", context.Session["__SessionVar_Edit_sTotalLicense__"]);
        }

        [Fact]
        public void UdfFolderNamedWithASlashIsRefused()
        {
            HttpContext context = Context("Content/UDFs.aspx", session: true, signedIn: true);
            // An empty UdfSetup is placed in the session for the page to edit.
            context.Session["UdfSetupEdit"] = new UdfSetup();
            Content_UDFs page = SignedInPage<Content_UDFs>(context);
            Field<System.Web.UI.HtmlControls.HtmlInputHidden>(page, "CurrentSelectedTreeNodeValuePath").Value = "ROOT";
            Field<TextBox>(page, "UdfFolderName").Text = "Sales/Service";
            var form = new System.Web.UI.HtmlControls.HtmlForm();
            page.Controls.Add(form);
            form.Controls.Add(Field<TextBox>(page, "UdfFolderName")); // the page focuses it, inside its form
            // The form's OnInit is called by reflection, as the page is not run through its life
            // cycle.
            typeof(Control).GetMethod("OnInit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { EventArgs.Empty });
            // The setup row count is taken first, so the check below shows that the refused name
            // added no row.
            int setups = MaHostClass.Server.Table(MaxTypes.UdfSetupLib).Rows.Count;

            Call(page, "UdfFolderSubmitButton_Click", page, EventArgs.Empty);

            // A slash in the folder name gives the invalid character message.
            Assert.Equal(Resources.RenvaZa.MSG_UDF_NAME_CONTAINS_INVALID_CHAR, Field<Label>(page, "UdfFolderDuplicateNameWarning").Text);
            Assert.Equal(setups, MaHostClass.Server.Table(MaxTypes.UdfSetupLib).Rows.Count);
        }

        [Fact]
        public void DeleteWithTheRootSelectedLeavesTheTreeAsItIs()
        {
            HttpContext context = Context("Content/UDFs.aspx", session: true, signedIn: true);
            context.Session["UdfClient"] = "AB";
            Content_UDFs page = SignedInPage<Content_UDFs>(context);
            Field<System.Web.UI.HtmlControls.HtmlInputHidden>(page, "CurrentSelectedTreeNodeValuePath").Value = "ROOT";

            Call(page, "DeleteUdfButton_OnClick", page, EventArgs.Empty);

            // With ROOT as the selected path, the delete must leave the tree enabled.
            Assert.True(Field<TreeView>(page, "UdfTreeView").Enabled);
        }

        [Fact]
        public void UserPreferencesRefuseAnAlarmLeadOutOfRange()
        {
            HttpContext context = Context("Content/UserPreferences.aspx", session: true, signedIn: true);
            MaHostClass.Server.Table("Users").Add(new { User_Id = "PREFS", User_DisplayName = "Prefs User", Max_UD_Rights = new short[] { 0 } });
            Content_UserPreferences page = SignedInPage<Content_UserPreferences>(context);
            Field<HiddenField>(page, "hdfUserKey").Value = User.GetUserKeyFromId("PREFS");
            // A lead time of 1000 must fail the save with the range message.
            Field<TextBox>(page, "txtCHAlarmLead").Text = "1000";

            Call(page, "btnSave_Click", page, EventArgs.Empty);

            Assert.Equal(Resources.RenvaZa.MSG_PREF_ALARM_LEAD_TIME_RANGE, Field<Label>(page, "lblErrMsg").Text);
        }

        [Fact]
        public void LastContactSettingsAreReadBackAsSaved()
        {
            Context("Content/Preferences.aspx", session: true, signedIn: true);
            var saved = new RenvaZa.Content.Controls.Pref_AbLastContact();
            Controls(saved, saved.GetType());
            saved.Page = new Page();
            Field<CheckBox>(saved, "ckManualNote").Checked = true;
            saved.SaveSettings();

            // A separate instance loads the settings, so the check reads what was stored and not
            // the first control's state.
            var loaded = new RenvaZa.Content.Controls.Pref_AbLastContact();
            Controls(loaded, loaded.GetType());
            loaded.Page = new Page();
            loaded.LoadSettings();

            Assert.True(Field<CheckBox>(loaded, "ckManualNote").Checked);
            // A box left unchecked on save must read back unchecked.
            Assert.False(Field<CheckBox>(loaded, "ckCompletedAppointment").Checked);
        }

        [Fact]
        public void UserListShowsEachUserByNameWithTheColumnsThePagesRead()
        {
            HttpContext context = Context("Content/Users.aspx", session: true, signedIn: true);
            MaHostClass.Server.Table("Users").Add(new { User_Id = "LISTED", User_DisplayName = "Listed User", Department = "Sales",
                User_Email_Address = "listed@example.test", Max_UD_Rights = new short[] { 0 } });
            Content_Users page = SignedInPage<Content_Users>(context);
            // as the page's first load sets them
            page.GetType().GetField("m_LicenseCtrl", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, new Valraria.License.LicenseControl());
            page.GetType().GetField("m_ExtraLicCols", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page,
                page.GetType().GetMethod("GetExtraModuleLoginList", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null));

            // LoadUserListTable is not public and returns the table; Rows.Find needs the table's
            // primary key, here the user key built from the id.
            var users = (System.Data.DataTable)page.GetType().GetMethod("LoadUserListTable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null);

            System.Data.DataRow row = users.Rows.Find(User.GetUserKeyFromId("LISTED"));
            Assert.Equal("LISTED", row["DATA0001"]);
            Assert.Equal("Sales", row["DATA0005"]);
            Assert.Equal("listed@example.test", row["DATA0008"]);
            Assert.Equal(row["DATA0002"], row["DisplayName"]);
        }

        [Fact]
        public void CheckedCompletionReasonIsDeletedFromTheOpportunityOptions()
        {
            HttpContext context = Context("Content/Preferences.aspx", session: true, signedIn: true);
            OpportunityAccess opportunities = ValrariaSession.AbMaster.CreateOpportunityAccess(Login);
            // The reason is created under branch 11, the same code that comes first in the
            // checked-nodes text below.
            OpportunityCompletionReason reason = new OpportunityCompletionReason(11);
            reason.Name.Value = "Budget cut";
            opportunities.InsertOpportunityCompletionReason(reason);
            Content_Preferences page = SignedInPage<Content_Preferences>(context);
            // the tree's checked node, its branch code and the reason's key, as the delete button stores it
            var viewState = (StateBag)typeof(Control).GetProperty("ViewState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
            // !_CheckedNodes holds the branch code and the reason's key, separated by a comma.
            viewState["!_CheckedNodes"] = "11," + reason.Key;

            // DeleteTreeItems gets an empty list, a new tree and null; afterwards the reason must
            // be gone from branch 11's list.
            Call(page, "DeleteTreeItems", new System.Collections.ArrayList(), new TreeView(), null);

            Assert.DoesNotContain(opportunities.ReadOpportunityCompletionReasonList(11).Cast<OpportunityCompletionReason>(), r => r.Name.Value == "Budget cut");
        }

        [Fact]
        public void CaseOptionsSavedWithBothBoxesClearLeaveStatusAndOwnerModifiable()
        {
            HttpContext context = Context("Content/Preferences.aspx", session: true, signedIn: true);
            Content_Preferences page = SignedInPage<Content_Preferences>(context);
            Field<TextBox>(page, "CaseResponseTimeText").Text = "2";
            // A response time of 2 in the unit valued D, and status 1, are given as the selected
            // values.
            Field<DropDownList>(page, "CaseResponseTimeDropDownList").Items.Add(new ListItem("Days", "D") { Selected = true });
            Field<DropDownList>(page, "CaseStatusDropDownList").Items.Add(new ListItem("Open", "1") { Selected = true });
            // the boxes say "may not be changed"; both left clear
            Field<CheckBoxList>(page, "CaseActionsOptionsList").Items.Add("status");
            Field<CheckBoxList>(page, "CaseActionsOptionsList").Items.Add("owner");

            Call(page, "SubmitCSOptionsButton_Click", page, EventArgs.Empty);

            CSCaseAccess cases = ValrariaSession.AbMaster.CreateCSCaseAccess(Login);
            // Both flags must read true, as neither box was checked.
            Assert.True(cases.GetCSCaseStatusModifiable());
            Assert.True(cases.GetCSCaseAssignedToModifiable());
        }

        [Fact]
        public void TheTestMailSendsTheKeptSmtpPasswordOnlyToTheServerItIsStoredFor()
        {
            HttpContext context = Context("Content/Preferences.aspx", session: true, signedIn: true);
            // as the e-mail server settings leave them: the stored password, kept for the stored server
            context.Session["SMTPServerPassword"] = "Stored-Pass-1";
            // The stored password is kept for a host other than the server the test button is
            // given.
            context.Session["SMTPServerPasswordHost"] = "mail.example.test";
            // Port 0 lets the system pick a free loopback port, which is read back from
            // LocalEndpoint.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var received = new System.Text.StringBuilder();
            // The mail server runs on a task and collects the decoded credentials into received.
            var server = System.Threading.Tasks.Task.Run(() => SmtpSession(listener, received));

            // the test button, with the server box changed to another server and the password box left as shown
            string answer = Content_Preferences.btnTestSMTPConnetion("127.0.0.1", ((System.Net.IPEndPoint)listener.LocalEndpoint).Port,
                "mailer", "78ur76114j9", "false", "admin@example.test", "ann@example.test");
            // The server gets up to ten seconds to finish, and the listener is stopped either way.
            server.Wait(10000);
            listener.Stop();

            Assert.Equal("success", answer);
            // The password typed in must be sent, and the stored one must not.
            Assert.Contains("78ur76114j9", received.ToString());
            Assert.DoesNotContain("Stored-Pass-1", received.ToString());
        }

        /// <summary>A mail server for one connection that takes any sign-in, keeping the decoded credentials it is sent.</summary>
        private static void SmtpSession(System.Net.Sockets.TcpListener listener, System.Text.StringBuilder received)
        {
            // Only one connection is accepted; the using blocks close it when QUIT is handled or
            // the client disconnects.
            using (var client = listener.AcceptTcpClient())
            using (var reader = new StreamReader(client.GetStream()))
            using (var writer = new StreamWriter(client.GetStream()) { NewLine = "\r\n", AutoFlush = true })
            {
                // Credentials arrive base64-encoded and are decoded as UTF-8.
                Func<string, string> decode = text => System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(text));
                writer.WriteLine("220 test");
                // Commands are matched after upper-casing, so case does not matter, and any
                // command not handled gets 250 ok.
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    string command = line.ToUpperInvariant();
                    // The EHLO reply offers PLAIN and LOGIN; an AUTH PLAIN line carries its
                    // credentials after its first 11 characters, the command and one space.
                    if (command.StartsWith("EHLO")) { writer.WriteLine("250-test"); writer.WriteLine("250 AUTH PLAIN LOGIN"); }
                    else if (command.StartsWith("AUTH PLAIN ")) { received.Append(decode(line.Substring(11))); writer.WriteLine("235 ok"); }
                    else if (command.StartsWith("AUTH LOGIN"))
                    {
                        // For AUTH LOGIN, the user name and password come on the next two lines,
                        // each after a 334 prompt, and are kept joined by |.
                        writer.WriteLine("334 VXNlcm5hbWU6");
                        received.Append(decode(reader.ReadLine())).Append('|');
                        writer.WriteLine("334 UGFzc3dvcmQ6");
                        received.Append(decode(reader.ReadLine()));
                        writer.WriteLine("235 ok");
                    }
                    else if (command == "DATA")
                    {
                        writer.WriteLine("354 go on");
                        // Message lines are skipped up to the lone dot that ends DATA.
                        while (reader.ReadLine() != ".") { }
                        writer.WriteLine("250 ok");
                    }
                    else if (command == "QUIT") { writer.WriteLine("221 bye"); return; }
                    else writer.WriteLine("250 ok");
                }
            }
        }

        [Fact]
        public void NewUserWithAMalformedEmailAddressIsRefused()
        {
            HttpContext context = Context("Content/UserDetails.aspx", session: true, signedIn: true);
            Content_UserDetails page = SignedInPage<Content_UserDetails>(context);
            page.GetType().GetField("m_State", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, RenvaZa.Content.Controls.PageState.AddNew);
            // The tab control's own control fields are filled as well.
            Controls(Field<Controls_PageTabs>(page, "pgtUserPropTabs"), typeof(Controls_PageTabs));
            // The general view is placed in the multi-view, as the page's markup would nest it.
            Field<MultiView>(page, "mtvUserProperties").Views.Add(Field<View>(page, "vueUserGeneral"));
            Field<TextBox>(page, "txtUserId").Text = "NEWUSER";
            Field<TextBox>(page, "txtEmail1").Text = "new.user-at-example.test";

            Call(page, "btnUserSave_Click", page, EventArgs.Empty);

            Assert.Equal(Resources.RenvaZa.MSG_USER_NEW_USER_EMAIL_INVALID, Field<CustomValidator>(page, "emlGeneral").ErrorMessage);
            // The refused user must not reach the Users table.
            Assert.DoesNotContain(MaHostClass.Server.Table("Users").Rows, r => Equals(r["User_Id"], "NEWUSER"));
        }

        [Fact]
        public void MergeFieldSelectorOpensTheListOfTheChosenOwnerForAnEntry()
        {
            // Owner type 3, target date and entry key K1 come in through the query string.
            HttpContext context = Context("Dialogs/SelectMergeFieldsDlg.aspx", session: true, signedIn: true, query: "ownertype=3&targ=date&abentrykey=K1");
            var dialog = new RenvaZa.Dialogs.SelectMergeFieldsDlg();
            Controls(dialog, dialog.GetType());

            dialog.ProcessRequest(context);

            Assert.Equal("3", Field<RadioButtonList>(dialog, "rblOwnerType").SelectedValue);
            string frame = ((LiteralControl)Field<PlaceHolder>(dialog, "IFramePlaceHolder").Controls[0]).Text;
            // The frame address carries the same three values, with & written as &amp; in the
            // markup.
            Assert.Contains("src=\"MergeFieldList.aspx?targ=date&amp;ownertype=3&amp;abentrykey=K1\"", frame);
        }

        [Fact]
        public void EachPermissionRowIsLabelledWithItsOwnRight()
        {
            HttpContext context = Context("Content/SecurityGroupDetails.aspx", session: true, signedIn: true);
            Controls_AccessRightsCtrl control = SignedInPage<Controls_AccessRightsCtrl>(context);

            Call(control, "SetTblRowNames");

            // m_PerTbl is keyed by right code, so Rows.Find takes the SEC_ constants and each
            // row's Name must be its own right's text.
            System.Data.DataTable rows = Field<System.Data.DataTable>(control, "m_PerTbl");
            Assert.Equal(Resources.RenvaZa.GEN_ACCESSRIGHT_CO_LIB, rows.Rows.Find(RightCodePermissions.SEC_KB_FILES)["Name"]);
            Assert.Equal(Resources.RenvaZa.GEN_ACCESSRIGHT_LEADS, rows.Rows.Find(RightCodePermissions.SEC_LEADS)["Name"]);
        }
    }
}
