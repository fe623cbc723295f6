/*
 * Provides an administrator control for report-server settings: an enable flag, the web service
 * URL, the folder path, and the database account stored in the shared data source. LoadSettings
 * reads the stored configuration into the fields and, when reporting is enabled, signs in to the
 * report server to show the data source's user name. SaveSettings signs in first, stores the
 * settings, then calls InitializeAddressBook to build the server folder, its permissions, the
 * shared ValrariaDS data source and the reports found on disk. SetPageMode switches between
 * read-only and editable, keeping the mode in ViewState, and ckEnable_CheckedChanged fills in URL
 * and path defaults when reporting is switched on. Data-layer objects are created between
 * PushActivationContext and PopActivationContext, with the returned handle passed back to Pop.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using IO = System.IO;
using RenvaZa;
using Valraria.Data;
using Valraria.ReportingServices.Extension;
using SSRS = Valraria.ReportingServices.Extension;
using SqlServer = Microsoft.SqlServer;
using System.Collections.Generic;
using Valraria.Portal.Shared;

namespace RenvaZa.Content.Controls
{
    public class Pref_SysOptSsrsSettings : System.Web.UI.UserControl
    {
        protected System.Web.UI.UpdatePanel uppSsrsSettings;
        protected System.Web.UI.WebControls.HiddenField hdfCtrlMode;
        protected RenvaZa.Controls.CheckBoxEx ckEnable;
        protected System.Web.UI.HtmlControls.HtmlTable tblUp;
        protected System.Web.UI.WebControls.Label lblUrl;
        protected System.Web.UI.WebControls.TextBox txtUrl;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvUrl;
        protected System.Web.UI.WebControls.Label lblPathName;
        protected System.Web.UI.WebControls.TextBox txtPathName;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvPath;
        protected System.Web.UI.HtmlControls.HtmlGenericControl fdsDb;
        protected System.Web.UI.WebControls.Label lblDbSvsAccount;
        protected System.Web.UI.WebControls.Label lblDbSvsAccountTxt;
        protected System.Web.UI.WebControls.Label lblDbSvsAcntName;
        protected System.Web.UI.WebControls.TextBox txtDbSvsAcntName;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvDbSvsName;
        protected System.Web.UI.WebControls.Label lblDbSvsAcntPwd;
        protected System.Web.UI.WebControls.TextBox txtDbSvsAcntPwd;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvDbSvsPwd;
        protected System.Web.UI.HtmlControls.HtmlTableRow fdsDbCheckbox;
        protected System.Web.UI.WebControls.CheckBox ckDbSvsCrendialType;
        protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        protected System.Web.UI.WebControls.CustomValidator cmvError;
        protected System.Web.UI.UpdateProgress upgProgress;

        #region ViewMode:

        /// <summary>
        /// The key is built from ClientID, so for a ClientID of ctl00_opt the stored entry is
        /// ctl00_opt_ViewMode.
        /// </summary>
        private string ViewStateKey_ViewMode { get { return string.Format("{0}_ViewMode", this.ClientID); } }

        /// <summary>
        /// Get/Set the ViewMode of this control
        /// </summary>
        public bool ViewMode
        {
            get
            {
                if (ViewState[ViewStateKey_ViewMode] == null)
                    return true;// default to view mode

                // Only a bool is ever stored here through the private setter, so the conversion
                // just unboxes it.
                return Convert.ToBoolean(ViewState[ViewStateKey_ViewMode]);
            }
            private set
            {
                ViewState[ViewStateKey_ViewMode] = value;
            }
        }
        #endregion

        protected AddressBookMaster AbMaster
        {
            get { return Valraria.Web.ValrariaSession.AbMaster; }
        }

        protected string LoginString
        {
            // The as-cast yields null when the session has no loginString entry or it holds a
            // non-string.
            get { return Session["loginString"] as string; }
        }

        protected StrResourceMgr StrResMgr
        {
            // A missing session entry gives null, which Page_Load checks before using it.
            get { return (StrResourceMgr)Session["StringResourceManager"]; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Without the resource manager the labels and validator messages keep whatever the
            // markup gave them.
            if (StrResMgr == null)
                return;

            // init only when this is not postback b/c this control preserve its own viewstate.
            if (IsPostBack == false)
            {
                // CheckBoxEx.Text writes to the label's InnerText, which gets encoded again, so
                // decoding first keeps entities in the resource text from showing literally.
                ckEnable.Text = HttpUtility.HtmlDecode(StrResMgr.GetString(-1, "FLD_PREF_SYSOP_SSRS_ENABLE", true));
                lblUrl.Text = StrResMgr.GetFieldLabel(-1, "FLD_PREF_SYSOP_SSRS_URL");
                lblPathName.Text = StrResMgr.GetFieldLabel(-1, "FLD_PREF_SYSOP_SSRS_PATH");
                lblDbSvsAcntName.Text = StrResMgr.GetFieldLabel(-1, "FLD_PREF_SYSOP_SSRS_DBUSER_NAME");
                lblDbSvsAcntPwd.Text = StrResMgr.GetFieldLabel(-1, "FLD_PREF_SYSOP_SSRS_DBUSER_PWD");

                lblDbSvsAccount.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_SSRS_DB_HEAD", true);
                lblDbSvsAccountTxt.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_SSRS_DB_TEXT", true);
                ckDbSvsCrendialType.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_SSRS_DBUSER_TYPE", true);

                // Validator messages use the plain resource string, while the labels above use
                // GetFieldLabel for the same keys.
                rfvPath.ErrorMessage = string.Format("'{0}' is required.", StrResMgr.GetString(-1, "FLD_PREF_SYSOP_SSRS_PATH", true));
                rfvUrl.ErrorMessage = string.Format("'{0}' is required.", StrResMgr.GetString(-1, "FLD_PREF_SYSOP_SSRS_URL", true));
                rfvDbSvsName.ErrorMessage = string.Format("'{0}' is required.", StrResMgr.GetString(-1, "FLD_PREF_SYSOP_SSRS_DBUSER_NAME", true));
                rfvDbSvsPwd.ErrorMessage = string.Format("'{0}' is required.", StrResMgr.GetString(-1, "FLD_PREF_SYSOP_SSRS_DBUSER_PWD", true));
            }
        }

        /// <summary>
        /// Set the given page to View or Edition mode
        /// </summary>
        /// <param name="viewMode"></param>
        public void SetPageMode(bool viewMode)
        {
            // The mode is stored first so the ViewMode getter reflects it immediately after this
            // call.
            ViewMode = viewMode;
            // On CheckBoxEx this sets the view-mode bit in its Status and disables the inner
            // checkbox.
            ckEnable.ViewMode = viewMode;
            txtPathName.Enabled = txtUrl.Enabled = txtDbSvsAcntName.Enabled = txtDbSvsAcntPwd.Enabled = !viewMode;
            // The validators depend on CheckBoxEx.Enabled, the Enabled bit that defaults to true,
            // and not on whether the box is checked; in view mode all four are off.
            rfvPath.Enabled = rfvUrl.Enabled = rfvDbSvsName.Enabled= rfvDbSvsPwd.Enabled = !viewMode && ckEnable.Enabled;
        }

        /// <summary>
        /// Loads the settings for the properties page
        /// </summary>
        public bool LoadSettings()
        {
            // The handle returned here must reach PopActivationContext at the end; logon and
            // lookup failures below are caught so that point is reached.
            nint retVal = Valraria.Web.ValrariaSession.PushActivationContext();

            ConfigSettingAccess csa = AbMaster.CreateConfigSettingAccess(LoginString);
            this.ckEnable.Checked = csa.CheckReportingServiceEnabled();
            this.txtUrl.Text = csa.GetReportServerWebServiceURL();
            this.txtPathName.Text = csa.GetReportingServicePathName();
            // The server is contacted only when reporting is enabled; otherwise the account fields
            // keep their current text.
            if (ckEnable.Checked)
            {
                SSRS.ReportingServiceProxy maxRs = null;
                maxRs = new SSRS.ReportingServiceProxy();
                maxRs.Url = ReportingServiceUtility.GetReportingSeverWebServiceUrl(this.txtUrl.Text.Trim());
                try
                {
                    // The mode is Windows when the session flag USE_NT_AUTHENTICATION is true, and
                    // Database otherwise, including when the entry is missing, since
                    // Convert.ToBoolean(null) is false.
                    maxRs.ValrariaLogon(User.GetUserIdFromKey(AddressBookMaster.GetLoggedInUser(LoginString)), LoginString,
                                          Convert.ToBoolean(HttpContext.Current.Session["USE_NT_AUTHENTICATION"]) ? SSRS.AuthenticationMode.Windows : SSRS.AuthenticationMode.Database);

                    // The shared data source lives directly in the configured folder under the
                    // fixed name ValrariaDS, matching what InitializeAddressBook creates.
                    SqlServer.ReportingServices2005.DataSourceDefinition dataSource = maxRs.GetDataSourceContents("/" + this.txtPathName.Text + "/ValrariaDS");
                    this.txtDbSvsAcntName.Text = dataSource.UserName;
                    // The stored password is never read back; the field is left empty, so with the
                    // password validator active a save needs it typed again.
                    this.txtDbSvsAcntPwd.Text = "";
                }
                catch (Exception)
                {
                    // Any failure, such as an unreachable server or a missing ValrariaDS, blanks
                    // both account fields instead of failing the load.
                    this.txtDbSvsAcntName.Text = this.txtDbSvsAcntPwd.Text = "";
                }
                // This checkbox mirrors the session's authentication flag, not any setting read
                // from the data source.
                ckDbSvsCrendialType.Checked = Convert.ToBoolean(Session["USE_NT_AUTHENTICATION"]);
            }

            Valraria.Web.ValrariaSession.PopActivationContext(retVal);

            // Returns true on every path that completes; exceptions from the config calls
            // propagate instead.
            return true;
        }

        /// <summary>
        /// Saves settings of the properties page
        /// </summary>
        public bool SaveSettings(ref string message)
        {
            // The early return below pops the context before leaving.
            nint retVal = Valraria.Web.ValrariaSession.PushActivationContext();

            SSRS.ReportingServiceProxy maxRs = null;
            // Signing in before writing anything means a failed sign-in leaves the stored
            // configuration untouched.
            if (this.ckEnable.Checked)
            {
                maxRs = new SSRS.ReportingServiceProxy();
                maxRs.Url = ReportingServiceUtility.GetReportingSeverWebServiceUrl(this.txtUrl.Text.Trim());
                try
                {
                    maxRs.ValrariaLogon(User.GetUserIdFromKey(AddressBookMaster.GetLoggedInUser(LoginString)), LoginString,
                                          Convert.ToBoolean(HttpContext.Current.Session["USE_NT_AUTHENTICATION"]) ? SSRS.AuthenticationMode.Windows : SSRS.AuthenticationMode.Database);
                }
                catch (Exception e)
                {
                    // Marking the custom validator invalid shows the exception text in the
                    // ValidationSummary.
                    cmvError.IsValid = false;
                    cmvError.ErrorMessage = e.Message;
                    Valraria.Web.ValrariaSession.PopActivationContext(retVal);
                    return false;
                }
            }

            // The settings are written even when reporting is disabled; the stored URL is the
            // untrimmed text, while the proxy above used the trimmed value.
            ConfigSettingAccess csa = AbMaster.CreateConfigSettingAccess(LoginString);
            csa.SetReportingServiceStatus(this.ckEnable.Checked);
            csa.SetReportingServiceURL(this.txtUrl.Text);
            csa.SetReportingServicePathName(this.txtPathName.Text);
            if (this.ckEnable.Checked)
            {
                try
                {
                    // overwrite is false here, and it is the value passed to CreateReport for each
                    // .rdl upload.
                    this.InitializeAddressBook(maxRs, false);
                }
                catch
                {
                    // By this point the settings are already stored, so a failure here leaves them
                    // saved with the server folder possibly only partly built; the context is
                    // popped before rethrowing.
                    Valraria.Web.ValrariaSession.PopActivationContext(retVal);
                    throw;
                }
            }
            Valraria.Web.ValrariaSession.PopActivationContext(retVal);

            return true;
        }

        /// <summary>
        /// Creates or refreshes the address book's report folder on the server. The proxy must
        /// already be signed in. Folder name is the connection database name; subfolders mirror the
        /// directories under ~/Ssrs Reports, and every .rdl found is uploaded and pointed at the
        /// shared ValrariaDS data source. Failures propagate to the caller.
        /// </summary>
        public void InitializeAddressBook(SSRS.ReportingServiceProxy maxRs, bool overwrite)
        {
            // The activation context is held only while GlobalAccess is constructed; the config
            // lookups below run after it is popped.
            nint retVal = Valraria.Web.ValrariaSession.PushActivationContext();
            GlobalAccess ga = new GlobalAccess();
            Valraria.Web.ValrariaSession.PopActivationContext(retVal);

            // The DB_SERVER entry for the current database supplies the data source's server name.
            string maxServer = ga.GetMaConfigString("", AbMaster.GetCurrentSqlDatabaseName(), "DB_SERVER");
            // This name is used both as the top-level report folder and as the connection's
            // initial catalog.
            string maxDB = AbMaster.GetConnectionSqlDatabaseName(LoginString);
            string reportPath = Server.MapPath("~/Ssrs Reports");
            try
            {
                SqlServer.ReportingServices2005.CatalogItem folder = null;
                // Only the root's direct children are listed; the match is case-insensitive on
                // both the item type and the name, so a folder named SALES matches a database
                // named Sales.
                foreach (SqlServer.ReportingServices2005.CatalogItem item in maxRs.ListChildren("/", false))
                {
                    if (string.Compare(ReportingServiceUtility.GetItemTypeName(item), "Folder", true) == 0 && string.Compare(maxDB, item.Name, true) == 0)
                    {
                        folder = item;
                        break;
                    }
                }

                if (folder == null)
                {
                    SqlServer.ReportingServices2005.Property defaultProperty = new SqlServer.ReportingServices2005.Property();
                    defaultProperty.Name = "Description";
                    defaultProperty.Value = "Valraria Reporting Service";

                    // A newly created folder gets a single Description property.
                    folder = ReportingServiceUtility.CreateFolder(maxRs, maxDB, "/", new SqlServer.ReportingServices2005.Property[] { defaultProperty });
                }

                bool inherit;
                SqlServer.ReportingServices2005.Policy[] pls = maxRs.GetPolicies(folder.Path, out inherit);
                List<SqlServer.ReportingServices2005.Policy> plss = new List<SqlServer.ReportingServices2005.Policy>();
                // Existing entries for * and .R_SSRS00 are dropped and then re-added with fixed
                // roles, so repeated saves do not duplicate them; for [*: Browser, userA:
                // Publisher] the result is [userA: Publisher, *: Browser, .R_SSRS00: Content
                // Manager].
                foreach (SqlServer.ReportingServices2005.Policy pl in pls)
                {
                    if (pl.GroupUserName != "*" && pl.GroupUserName != ".R_SSRS00")
                    {
                        plss.Add(pl);
                    }
                }
                //browser for everyone
                SqlServer.ReportingServices2005.Role browserRole = new SqlServer.ReportingServices2005.Role();
                browserRole.Name = "Browser";
                SqlServer.ReportingServices2005.Policy everyone = new SqlServer.ReportingServices2005.Policy();
                everyone.GroupUserName = "*";
                everyone.Roles = new SqlServer.ReportingServices2005.Role[] { browserRole };
                plss.Add(everyone);

                // content manager for administrator
                SqlServer.ReportingServices2005.Role role = new SqlServer.ReportingServices2005.Role();
                role.Name = "Content Manager";
                SqlServer.ReportingServices2005.Policy adminPolicy = new SqlServer.ReportingServices2005.Policy();
                adminPolicy.GroupUserName = ".R_SSRS00";
                adminPolicy.Roles = new SqlServer.ReportingServices2005.Role[] { role };
                plss.Add(adminPolicy);

                // This call replaces the folder's policy list with the merged list built above.
                maxRs.SetPolicies(folder.Path, plss.ToArray());

                List<string> folderList = new List<string>();

                IO.DirectoryInfo di = new IO.DirectoryInfo(reportPath);
                // Only the first level of subdirectories under ~/Ssrs Reports is considered; .rdl
                // files placed directly in that directory are never uploaded.
                foreach (IO.DirectoryInfo info in di.GetDirectories())
                {
                    folderList.Add(info.Name);
                }

                if (folder != null)
                {
                    List<string> folders = new List<string>(folderList);
                    // Any child item whose name matches, whatever its type, counts as present; for
                    // local {Sales, Tasks} and a server holding sales, only Tasks is created.
                    foreach (SqlServer.ReportingServices2005.CatalogItem item in maxRs.ListChildren(folder.Path, false))
                    {
                        string temp = null;
                        foreach (string fl in folders)
                        {
                            if (string.Compare(fl, item.Name, true) == 0)
                            {
                                temp = fl;
                                break;
                            }
                        }
                        if (temp != null)
                            folders.Remove(temp);
                    }

                    foreach (string name in folders)
                    {
                        ReportingServiceUtility.CreateFolder(maxRs, name, folder.Path, null);
                    }
                }

                string maxDataSourceName = "ValrariaDS";

                // The data source sits directly in the top folder, the same place LoadSettings
                // reads it from.
                string maxDataSourcePath = folder.Path;

                SqlServer.ReportingServices2005.DataSourceDefinition maxDataSource = new SqlServer.ReportingServices2005.DataSourceDefinition();
                // Store keeps the trimmed name and password from the text boxes on the server for
                // use at report run time.
                maxDataSource.CredentialRetrieval = SqlServer.ReportingServices2005.CredentialRetrievalEnum.Store;
                maxDataSource.UserName = txtDbSvsAcntName.Text.Trim();
                maxDataSource.Password = txtDbSvsAcntPwd.Text.Trim();

                // For server DBSRV and database Crm the string becomes data source=DBSRV;initial
                // catalog=Crm.
                maxDataSource.ConnectString = string.Format("data source={0};initial catalog={1}", maxServer, maxDB);
                maxDataSource.Enabled = true;
                maxDataSource.EnabledSpecified = true;
                maxDataSource.Extension = "SQL";
                maxDataSource.Prompt = null;
                maxDataSource.ImpersonateUser = true;
                maxDataSource.ImpersonateUserSpecified = true;
                // Windows credentials follow the same session flag used for the sign-in mode.
                if (Convert.ToBoolean(Session["USE_NT_AUTHENTICATION"]))
                {
                    maxDataSource.WindowsCredentials = true;
                }
                else
                {
                    maxDataSource.WindowsCredentials = false;
                }
                // Passing true replaces any existing ValrariaDS, so each save rewrites the account
                // and connection string.
                SqlServer.ReportingServices2005.CatalogItem ds = ReportingServiceUtility.CreateDataSource(maxRs, maxDataSourceName, maxDataSourcePath, maxDataSource, true, null);

                foreach (string name in folderList)
                {
                    // Server paths use forward slashes while the local path uses backslashes; for
                    // a folder /Crm and subdirectory Sales the target is /Crm/Sales.
                    string folderPath = string.Format("{0}/{1}", folder.Path, name);

                    // Replace collapses a doubled separator when reportPath ends in a backslash,
                    // so C:\r\\Sales becomes C:\r\Sales.
                    string dir = string.Format(@"{0}\{1}", reportPath, name).Replace(@"\\",@"\");

                    if (IO.Directory.Exists(dir))
                    {
                        // Only .rdl files directly in each subdirectory are taken; deeper
                        // directories are not searched.
                        string[] fileList = IO.Directory.GetFiles(dir, "*.rdl");
                        foreach (string file in fileList)
                        {
                            SqlServer.ReportingServices2005.CatalogItem ri = ReportingServiceUtility.CreateReport(maxRs, file, folderPath, overwrite, null);
                            SqlServer.ReportingServices2005.DataSource dataSource = new SqlServer.ReportingServices2005.DataSource();
                            dataSource.Name = maxDataSourceName;
                            dataSource.Item = new SqlServer.ReportingServices2005.DataSourceReference();
                            ((SqlServer.ReportingServices2005.DataSourceReference)dataSource.Item).Reference = ds.Path;
                            // Each uploaded report is pointed at the shared ValrariaDS path
                            // returned by CreateDataSource.
                            ReportingServiceUtility.UpdateReportDataSource(maxRs, ri.Path, ds.Path);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in folder, policy, data source or report creation reaches the
                // caller, which is SaveSettings in this control.
                throw e;
            }
        }

        protected void ckEnable_CheckedChanged(object sender, EventArgs e)
        {
            // Only the URL and path validators follow the checkbox here; the account validators
            // keep the state SetPageMode gave them.
            rfvUrl.Enabled = rfvPath.Enabled = ckEnable.Checked;

            if (ckEnable.Checked)
            {
                // Defaults are filled only into empty fields, so a URL the user has typed is kept.
                if (this.txtUrl.Text.Trim() == "")
                {
                    nint retVal = Valraria.Web.ValrariaSession.PushActivationContext();
                    GlobalAccess ga = new GlobalAccess();
                    AddressBookList adbList = ga.ReadAddressBookList();
                    Valraria.Web.ValrariaSession.PopActivationContext(retVal);

                    // Every address book with SSRS enabled and a non-empty URL overwrites the
                    // field, so the last one wins: if A has u1 and B has u2, the field ends as u2.
                    foreach (AddressBook adb in adbList)
                    {
                        string enabled = ga.GetMaConfigString("", adb.Name.Value, "SSRS_Enabled");
                        // The comparison with true.ToString() is case-insensitive, so stored
                        // values true and TRUE both count as enabled.
                        if (string.Compare(enabled, true.ToString(), true) == 0)
                        {
                            string tempURL = ga.GetMaConfigString("", adb.Name.Value, "SSRS_WebService_URL");
                            if (!String.IsNullOrEmpty(tempURL))
                                this.txtUrl.Text = tempURL;
                        }
                    }
                    //if there is no URL config, we guess one based on the MAX EDITION
                    if (this.txtUrl.Text.Trim() == "")
                    {
                        // When no address book gives a URL, the Enterprise Server edition points
                        // at the database server's host and every other edition at this machine's
                        // name.
                        if (Editions.InstalledMaxCRMEdition == Editions.eEditions.EdEnterpriseServer)
                            this.txtUrl.Text = string.Format("http://{0}/ReportServer", ga.GetMaConfigString("", AbMaster.GetCurrentSqlDatabaseName(), "DB_SERVER"));
                        else
                            this.txtUrl.Text = string.Format("http://{0}/ReportServer_VALRARIA", Environment.MachineName);
                    }
                }
                // The default path is the connection database name, which matches the folder name
                // InitializeAddressBook creates.
                if (this.txtPathName.Text.Trim() == "")
                    this.txtPathName.Text = AbMaster.GetConnectionSqlDatabaseName(LoginString);
            }
        }
    }
}
