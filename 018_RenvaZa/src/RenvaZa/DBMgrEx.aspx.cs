/*
 * Creates or employs an address book database through AddressBookMaster, using the admin user and
 * password held in session, then initializes it, imports dashboard templates and redirects to the
 * start page. Page_Load needs both credentials in session; without them it clears the session and
 * redirects. One MultiView holds three views: the new-book form, a Yes/No message that confirms
 * reusing an existing database name, and a login form that retries initialization with other
 * credentials. Values that must survive a postback travel in hidden fields: CreateAddressBook and
 * ShowMessagePage fill them, and the OK handlers read them back.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.Configuration;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using Microsoft.Win32;

// New Add-ins
using Valraria.Web;
using Valraria.Web.UI;
using Valraria.Data;
using Valraria.Data.Import;
using Valraria.Portal.Shared;
using RenvaZa;
using System.Xml;

namespace RenvaZa
{
    public class DBMgrEx : System.Web.UI.Page
    {
        /// <summary>
        /// Reloaded from session on every Page_Load; it is null when the session holds nothing
        /// under that key.
        /// </summary>
        private StrResourceMgr m_StrResMgr;

        protected HtmlTitle pageTitle;
        protected HtmlForm form1;
        protected System.Web.UI.WebControls.Image logoImage;
        protected MultiView mtvDBMgr;
        protected View vueNewAB;
        protected Label Label2;
        protected ImageLinkButton btnDBMNewSave;
        protected ImageLinkButton btnDBMNewCancel;
        protected Label lblDBNewHeading;
        protected Label Label4;
        protected TextBox txtDBMNewName;
        protected RequiredFieldValidator vrfDBMNewABName;
        protected Label Label11;
        protected TextBox txtDBMNewDbName;
        protected DropDownList ddlDBMNewAddrBook;
        protected RequiredFieldValidator vrfDBMNewDbName;
        protected RegularExpressionValidator revDBMNewDbName;
        protected Label Label12;
        protected DropDownList ddlDBMNewDbCollations;
        protected RequiredFieldValidator vrfDBMNewCol;
        protected RadioButton rdDBMNewCreate;
        protected RadioButton rdDBMNewEmploy;
        protected ValidationSummary vsmDBMNew;
        protected CustomValidator vcmDBMNewExtra;
        protected View vueLoginAB;
        protected Label Label3;
        protected ImageLinkButton btnDBMLoginABOK;
        protected ImageLinkButton btnDBMLoginABCancel;
        protected Label Label1;
        protected Label Label13;
        protected TextBox txtDBMLoginABName;
        protected Label Label14;
        protected TextBox txtDBMLoginABUserID;
        protected RequiredFieldValidator vrfLoginABId;
        protected Label Label15;
        protected TextBox txtDBMLoginABPwd;
        protected RequiredFieldValidator vrfLoginABPwd;
        protected ValidationSummary vsmLoginAB;
        protected CustomValidator vcmDBMLoginABExtra;
        protected View vueMessage;
        protected Label Label5;
        protected ImageLinkButton btnDBMMsgOK;
        protected ImageLinkButton btnDBMMsgCancel;
        protected Label lblDBMMsg;
        /// <summary>
        /// Record the message type, the calling view and the task for which the message view was
        /// opened, so btnDBMMsgOK_Click can act on them after the postback.
        /// </summary>
        protected HiddenField hdfDBMMsgType;
        protected HiddenField hdfDBMMsgCallerID;
        protected HiddenField hdfDBMMsgTaskID;
        /// <summary>
        /// Carry initialization arguments from one request to the next, in order: data source key,
        /// data database name, restore flag "0" or "1", and address book name.
        /// </summary>
        protected HiddenField hdfCmdArg01;
        protected HiddenField hdfCmdArg02;
        protected HiddenField hdfCmdArg03;
        protected HiddenField hdfCmdArg04;

        /// <summary>
        /// Runs on every request, postbacks included, so the literal button texts set by
        /// ShowMessagePage last only for the response in which they are set.
        /// </summary>
        private void SetInterfaceStrings()
        {
            pageTitle.Text = Resources.Internal.GEN_PORTAL_PAGE_TITLE;

            btnDBMNewSave.Text = Resources.RenvaZa.GEN_BTN_SAVE;
            btnDBMNewCancel.Text = Resources.RenvaZa.GEN_BTN_CANCEL;
            lblDBNewHeading.Text = Resources.RenvaZa.FLD_DBM_ADD_NEW_AB;
            Label4.Text = Resources.RenvaZa.FLD_DBM_AB_NAME;

            Label11.Text = Resources.RenvaZa.FLD_DBM_DB_NAME;
            Label12.Text = Resources.RenvaZa.FLD_DBM_DB_COLLATION;

            rdDBMNewCreate.Text = Resources.RenvaZa.FLD_DBM_CREATE_MAX_DB;
            rdDBMNewEmploy.Text = Resources.RenvaZa.FLD_DBM_EMPLOY_EXISTING_MAX_DB;

            btnDBMLoginABOK.Text = Resources.RenvaZa.GEN_BTN_OK;
            btnDBMLoginABCancel.Text = Resources.RenvaZa.GEN_BTN_CANCEL;
            Label1.Text = Resources.RenvaZa.GEN_DBM_LOGIN_AB;
            Label13.Text = Resources.RenvaZa.FLD_LOGIN_AB;
            Label14.Text = Resources.RenvaZa.FLD_LOGIN_USERID;
            Label15.Text = Resources.RenvaZa.FLD_LOGIN_PSWD;

            btnDBMMsgOK.Text = Resources.RenvaZa.GEN_BTN_OK;
            btnDBMMsgCancel.Text = Resources.RenvaZa.GEN_BTN_CANCEL;

            // Validation errors
            vrfDBMNewABName.ErrorMessage = Resources.RenvaZa.MSG_INVALID_AB_NAME;
            vrfDBMNewDbName.ErrorMessage = Resources.RenvaZa.MSG_INVALID_DB_NAME;
            revDBMNewDbName.ErrorMessage = Resources.RenvaZa.MSG_INVALID_DB_NAME;
            vrfDBMNewCol.ErrorMessage = Resources.RenvaZa.MSG_INVALID_AB_NAME;
            vrfLoginABId.ErrorMessage = Resources.RenvaZa.MSG_INVALID_USERID;
            vrfLoginABPwd.ErrorMessage = Resources.RenvaZa.MSG_INVALID_PSWD;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            m_StrResMgr = (StrResourceMgr)Session["StringResourceManager"];
            SetInterfaceStrings();

            // Both values are read with ToString later in this class, so a missing one ends the
            // request here: GeneralCancelCmd clears the session and calls Response.Redirect, which
            // by default stops the rest of the page from running.
            if ((Session["DBAdminUser"] == null) || (Session["DBAdminPwd"] == null))
            {
                GeneralCancelCmd();
            }

            // Views are filled only on the first request; on postbacks the controls keep their
            // items and state through view state.
            if (!IsPostBack)
            {
                InitPage_DBMLoginAB();
                InitPage_DBMMessage();
                InitPage_DBMNew();
            }
        }

        #region New Addr Book
        private void InitPage_DBMNew()
        {
            StringCollection loginDbs = null, restDbs = null;
            AddressBookMaster.GetDBList("", Session["DBAdminUser"].ToString(), Session["DBAdminPwd"].ToString(), out loginDbs, out restDbs);

            // Copied into an ArrayList because StringCollection has no Sort; the default comparer
            // is culture-sensitive, so "beta" sorts before "Gamma".
            ArrayList arrayList = new ArrayList();
            foreach (String item in restDbs)
            {
                arrayList.Add(item);
            }
            arrayList.Sort();
            ddlDBMNewAddrBook.DataSource = arrayList;
            ddlDBMNewAddrBook.DataBind();

            ddlDBMNewDbCollations.DataSource = AddressBookMaster.GetSupportedDBCollations();
            ddlDBMNewDbCollations.DataBind();

            // Called directly so that the text box or the drop-down matches the radio state set in
            // the markup before the user changes anything.
            rdDBMNewCreateEmploy_CheckedChanged(rdDBMNewCreate, EventArgs.Empty);

            // In the standard server edition the employ option is hidden, which leaves only
            // creating a new database.
            if (Valraria.Portal.Shared.Editions.getEdition(Session) == Valraria.Portal.Shared.Editions.eEditions.EdStandardServer)
            {
                rdDBMNewEmploy.Visible = false;
            }

            SetFocus(txtDBMNewName);
        }

        /// <summary>
        /// Handles both radio buttons. Create shows the free-text database name. Employ shows the
        /// drop-down and copies its selection into both name boxes; with no selection,
        /// SelectedValue is an empty string, so both boxes are cleared.
        /// </summary>
        protected void rdDBMNewCreateEmploy_CheckedChanged(object sender, EventArgs e)
        {
            if (rdDBMNewCreate.Checked)
            {
                txtDBMNewDbName.Visible = true;
                ddlDBMNewAddrBook.Visible = false;
            }
            else
            {
                txtDBMNewDbName.Visible = false;
                ddlDBMNewAddrBook.Visible = true;
                txtDBMNewName.Text = txtDBMNewDbName.Text = ddlDBMNewAddrBook.SelectedValue;
            }
        }

        /// <summary>
        /// Keeps the address book name and the database name equal to the chosen database; an index
        /// of -1 means nothing is selected.
        /// </summary>
        protected void ddlDBMNewAddrBook_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlDBMNewAddrBook.SelectedIndex == -1)
            {
                txtDBMNewName.Text     = txtDBMNewDbName.Text     = "";
            }
            else
            {
                txtDBMNewName.Text     = txtDBMNewDbName.Text     = ddlDBMNewAddrBook.SelectedValue;
            }
        }

        /// <summary>
        /// For creation, the typed name is checked case-insensitively against both lists from
        /// GetDBList. A match in loginDbs is refused with a validator message, a match in restDbs
        /// opens the Yes/No view, and only when neither list matches does creation run at once.
        /// Employing skips these checks.
        /// </summary>
        protected void btnDBMNewSave_Click(object sender, EventArgs e)
        {
            string loginName = Session["DBAdminUser"].ToString();
            string loginPwd = Session["DBAdminPwd"].ToString();;

            bool create = false;
            if (rdDBMNewCreate.Checked)
            {
                StringCollection loginDbs = null; StringCollection restDbs = null;
                AddressBookMaster.GetDBList(null, loginName, loginPwd, out loginDbs, out restDbs);

                if (this.StringCollectionContains(loginDbs, txtDBMNewDbName.Text))
                {
                    vcmDBMNewExtra.IsValid = false;
                    vcmDBMNewExtra.ErrorMessage = string.Format(Resources.RenvaZa.MSG_CREAT_DBM_INVALID_NAME, txtDBMNewDbName.Text);
                    return;
                }

                if (this.StringCollectionContains(restDbs, txtDBMNewDbName.Text))
                {
                    // The caller ID and task ID let btnDBMMsgOK_Click return to this view and call
                    // CreateAddressBook if the user picks Yes; No just returns to the form.
                    ShowMessagePage(
                        vueNewAB.ID, "CreateAddrBook",
                        String.Format(Resources.RenvaZa.MSG_OVERWRITE_DBM, txtDBMNewDbName.Text),
                        MessagePageType.MP_YESNO);
                    return;
                }

                create = true;
            }
            else
            {
                create = true;
            }

            if (create)
            {
                CreateAddressBook();
            }
        }

        /// <summary>
        /// Works in two phases. First it creates or employs the database and gets its data source
        /// key. Only if that succeeds does it initialize the book, import dashboard templates and
        /// redirect. A failure in either phase sets vcmDBMNewExtra and leaves the user on the form,
        /// except for login failures during initialization, which open the login view.
        /// </summary>
        private void CreateAddressBook()
        {
            string dbmAdmin = Session["DBAdminUser"].ToString(), dbmAdminPwd = Session["DBAdminPwd"].ToString();
            string dbCollation;
            // Session["DBAdminAuth"] must be set, because it is read outside the try. The flag is
            // true only when the stored string equals "True", the text of true.ToString().
            bool dbAuth = (Session["DBAdminAuth"].ToString() == true.ToString());
            string dbServer = null; // if this is passed, the server name is appended to database name
            // The collation is taken from the item's display text, not from its value.
            dbCollation = ddlDBMNewDbCollations.SelectedItem.Text;
            bool load = false;
            string dataSourceKey = "";
            try
            {
                if (rdDBMNewCreate.Checked)
                {
                    if (dbAuth == true)
                    {
                        dataSourceKey = AddressBookMaster.CreateAddressBookDBAuth(txtDBMNewName.Text, txtDBMNewDbName.Text, dbServer, dbCollation);
                    }
                    else
                    {
                        dataSourceKey = AddressBookMaster.CreateAddressBookDB(txtDBMNewName.Text, txtDBMNewDbName.Text, dbServer, dbCollation, dbmAdmin, dbmAdminPwd);
                    }

                        // Saved so that btnDBMLoginABOK_Click can repeat initialization on a later
                        // postback; "0" marks a newly created database, while the employ branch
                        // stores "1".
                        hdfCmdArg01.Value = dataSourceKey;    // dataSourceKey;
                        hdfCmdArg02.Value = txtDBMNewDbName.Text;      // dataDbName;
                        hdfCmdArg03.Value = "0";      // load;
                        hdfCmdArg04.Value = txtDBMNewName.Text;  // addrBookName;
                        hdfDBMMsgTaskID.Value = "ResetAddrBook";

                    load = true;
                }
                else
                {
                    if (dbAuth == true)
                    {
                        dataSourceKey = AddressBookMaster.EmployAddressBookDBAuth(txtDBMNewName.Text, ddlDBMNewAddrBook.SelectedItem.Text, dbServer);
                    }
                    else
                    {
                        dataSourceKey = AddressBookMaster.EmployAddressBookDB(txtDBMNewName.Text, ddlDBMNewAddrBook.SelectedItem.Text, dbServer, dbmAdmin, dbmAdminPwd);
                    }

                    hdfCmdArg01.Value = dataSourceKey;
                    hdfCmdArg02.Value = ddlDBMNewAddrBook.SelectedItem.Text;      // dataDbName;
                    hdfCmdArg03.Value = "1";      // load;
                    hdfCmdArg04.Value = txtDBMNewName.Text;  // addrBookName;
                    hdfDBMMsgTaskID.Value = "ResetAddrBook";

                    load = true;
                }
            }
            catch (MxCheckLoginDbException)
            {
                vcmDBMNewExtra.IsValid = false;
                vcmDBMNewExtra.ErrorMessage = string.Format("The existing database '{0}' is not a Valraria database, so this database cannot be employed.", ddlDBMNewAddrBook.SelectedItem.Text);
            }
            catch (MxEmployDbException)
            {
                vcmDBMNewExtra.IsValid = false;
                vcmDBMNewExtra.ErrorMessage = string.Format("Internal error, cannot employ '{0}' database.", ddlDBMNewAddrBook.SelectedItem.Text);
            }
            catch (MxRemoveDbException)
            {
                vcmDBMNewExtra.IsValid = false;
                vcmDBMNewExtra.ErrorMessage = string.Format("Cannot remove the existing database '{0}', check if the database is currently in use.", txtDBMNewDbName.Text);
            }
            catch (MxCreateDbException)
            {
                vcmDBMNewExtra.IsValid = false;
                vcmDBMNewExtra.ErrorMessage = string.Format("Cannot create Valraria database '{0}'.", txtDBMNewDbName.Text);
            }
            catch (Exception exc)
            {
                vcmDBMNewExtra.IsValid = false;
                vcmDBMNewExtra.ErrorMessage = exc.Message;
            }

            if (load)
            {
                load = false;
                try
                {
                    // The flag stored in hdfCmdArg03 decides the last argument to initialization:
                    // "1" after employing, "0" after creating.
                    bool rest = false;
                    if (hdfCmdArg03.Value == "1")
                        rest = true;
                    else
                        rest = false;

                    // The string returned by initialization is passed to the DashboardImporter
                    // below.
                    String err = null;
                    if (dbAuth == true)
                    {
                        err = AddressBookMaster.InitializeAddressBookAuth(dataSourceKey, hdfCmdArg04.Value, hdfCmdArg02.Value, null, null, null, rest);
                    }
                    else
                    {
                        err = AddressBookMaster.InitializeAddressBook(dataSourceKey, hdfCmdArg04.Value, hdfCmdArg02.Value, null, dbmAdmin, dbmAdminPwd, rest);
                    }

                    // The activation context is pushed only around the GlobalAccess reads and the
                    // AddressBookMaster construction, and it is popped before the registry and
                    // file work.
                    IntPtr pctx = ValrariaSession.PushActivationContext();
                    // Import base Dashboards
                    GlobalAccess ga = new GlobalAccess();
                    // Templates are read from a subfolder of the configured server path. If that
                    // folder is missing, Directory.GetFiles throws, and the outer catch turns this
                    // into a form error without redirecting.
                    String dashboardPath = ga.GetMaConfigString("", "Global Settings", "Server Path UNC") + @"\Dashboard Templates";
                    string valrariaVersion = string.Empty;
                    string dbServer1 = ga.GetMaConfigString("", hdfCmdArg02.Value, "DB_SERVER");
                    // The book key is built from the data database name together with the
                    // DB_SERVER setting configured for that database.
                    AddressBookMaster abm = new AddressBookMaster(AddressBook.GenerateAddressBookKey(hdfCmdArg02.Value, dbServer1));
                    ValrariaSession.PopActivationContext(pctx);

                    // The version stays an empty string when the registry key is absent or its
                    // Version value is not a string.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Valraria Software\Valraria\CurrentVersion");
                    if (key != null)
                    {
                        valrariaVersion = key.GetValue("Version") as string;
                        key.Close();
                    }

                    DashboardImporter imp = new DashboardImporter(abm, err);
                    foreach (string file in Directory.GetFiles(dashboardPath))
                    {
                        // Each file is loaded and imported on its own, so one bad file does not
                        // stop the rest; its message is appended to the validator text, with a
                        // heading before the first one.
                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(file);
                            imp.ImportXML(doc.InnerXml, valrariaVersion, true);
                        }
                        catch (Exception exc)
                        {
                            vcmDBMNewExtra.IsValid = false;
                             if (string.IsNullOrEmpty(vcmDBMNewExtra.ErrorMessage))
                                vcmDBMNewExtra.ErrorMessage = "Dashboard Import errors:\r\n" + exc.Message;
                            else
                                vcmDBMNewExtra.ErrorMessage += exc.Message;
                        }
                    }

                    // Set even when some imports failed, so the page still redirects after the
                    // loop.
                    load = true;
                }
                catch (MxCheckLoginDbException)
                {
                    txtDBMLoginABName.Text = txtDBMNewName.Text;
                    mtvDBMgr.SetActiveView(vueLoginAB);
                }
                catch (MxLoginWithoutAdminException)
                {
                    txtDBMLoginABName.Text = txtDBMNewName.Text;
                    mtvDBMgr.SetActiveView(vueLoginAB);
                }
                catch (Exception exc)
                {
                    vcmDBMNewExtra.IsValid = false;
                    vcmDBMNewExtra.ErrorMessage = exc.Message;
                }
            }
            // True here only after both phases have succeeded; the redirect also clears the
            // session.
            if (load)
            {
                GeneralCancelCmd();
            }
        }

        protected void btnDBMNewCancel_Click(object sender, EventArgs e)
        {
            GeneralCancelCmd();
        }

        #endregion

        #region Login Addr Book
        private void InitPage_DBMLoginAB()
        {
        }

        /// <summary>
        /// Retries initialization with the hidden-field arguments and the typed user ID and
        /// password. It always goes through InitializeAddressBook rather than the Auth variant and
        /// imports no dashboards; on success the session is cleared and the page redirects.
        /// </summary>
        protected void btnDBMLoginABOK_Click(object sender, EventArgs e)
        {
            string dataSourceKey = hdfCmdArg01.Value;    // dataSourceKey;
            string dataDbName = hdfCmdArg02.Value;      // dataDbName;
            string addrBookName = hdfCmdArg04.Value;    // addrBookName
            bool load;
            // Only "1" means true; an empty or any other value counts as false.
            if (hdfCmdArg03.Value == "1")
                load = true;
            else
                load = false;      // load;
            try
            {
                AddressBookMaster.InitializeAddressBook(dataSourceKey, addrBookName, dataDbName, null, txtDBMLoginABUserID.Text, txtDBMLoginABPwd.Text, load);
                GeneralCancelCmd();
            }
            catch (MxLoginBySAException)
            {
                vcmDBMLoginABExtra.IsValid = false;
                vcmDBMLoginABExtra.ErrorMessage = "SA can only logon as an/the Database Administrator.";
            }
            catch (MxCheckLoginDbException)
            {
                vcmDBMLoginABExtra.IsValid = false;
                vcmDBMLoginABExtra.ErrorMessage = "Failed to logon to the Address Book due to an invalid User ID and/or password.";
            }
            catch (MxLoginWithoutAdminException)
            {
                vcmDBMLoginABExtra.IsValid = false;
                vcmDBMLoginABExtra.ErrorMessage = string.Format("{0} cannot logon as an/the RenvaZa.", txtDBMLoginABUserID.Text);
            }
            catch (Exception exc)
            {
                mtvDBMgr.SetActiveView(vueNewAB);
                vcmDBMNewExtra.IsValid = false;
                vcmDBMNewExtra.ErrorMessage = exc.Message;
            }
        }

        protected void btnDBMLoginABCancel_Click(object sender, EventArgs e)
        {
            GeneralCancelCmd();
        }
        #endregion

        #region Message

        private void InitPage_DBMMessage()
        {
        }

        /// <summary>
        /// Sets the text and buttons of the message view and stores the type, caller and task in
        /// hidden fields, so the OK or Cancel handler can act after the postback. A type outside
        /// the three handled values leaves the buttons as they were.
        /// </summary>
        private void ShowMessagePage(string callerID, string taskID, string text, MessagePageType type)
        {
            lblDBMMsg.Text = text;

            if (type == MessagePageType.MP_OK)
            {
                btnDBMMsgOK.Text = "OK";
                btnDBMMsgOK.Visible = true;
                btnDBMMsgCancel.Visible = false;
            }
            else if (type == MessagePageType.MP_OKCANCEL)
            {
                btnDBMMsgOK.Text = "OK";
                btnDBMMsgCancel.Text = "Cancel";
                btnDBMMsgOK.Visible = true;
                btnDBMMsgCancel.Visible = true;
            }
            else if (type == MessagePageType.MP_YESNO)
            {
                btnDBMMsgOK.Text = "Yes";
                btnDBMMsgCancel.Text = "No";
                btnDBMMsgOK.Visible = true;
                btnDBMMsgCancel.Visible = true;
            }

            hdfDBMMsgType.Value = type.ToString();
            hdfDBMMsgCallerID.Value = callerID;
            hdfDBMMsgTaskID.Value = taskID;

            mtvDBMgr.SetActiveView(vueMessage);
        }

        /// <summary>
        /// Acts only when the message came from the new-book view. Among task IDs, only
        /// "CreateAddrBook" runs anything, so the "ResetAddrBook" value that CreateAddressBook
        /// writes into the same field does nothing here.
        /// </summary>
        protected void btnDBMMsgOK_Click(object sender, EventArgs e)
        {
            if (vueNewAB.ID == hdfDBMMsgCallerID.Value)
            {
                mtvDBMgr.SetActiveView(vueNewAB);

                if (hdfDBMMsgTaskID.Value == "CreateAddrBook")
                {
                    CreateAddressBook();
                }
            }
        }

        /// <summary>
        /// Cancel or No returns to the new-book form without creating anything.
        /// </summary>
        protected void btnDBMMsgCancel_Click(object sender, EventArgs e)
        {
            if (hdfDBMMsgCallerID.Value == vueNewAB.ID)
            {
                mtvDBMgr.SetActiveView(vueNewAB);
            }
        }

        #endregion


        /// <summary>
        /// Clears the whole session, admin credentials included, so any later visit to this page is
        /// redirected again by Page_Load.
        /// </summary>
        private void GeneralCancelCmd()
        {
            Session.Clear();
            Response.Redirect(Redirection.ApplicationPath(Request) + "/Default.aspx");
        }

        /// <summary>
        /// Tests membership case-insensitively by upper-casing both sides, so "Sales" matches
        /// "SALES". A null collection, a null member or a null item throws.
        /// </summary>
        private bool StringCollectionContains(StringCollection sc, string item)
        {
            foreach (string member in sc)
            {
                if (member.ToUpper() == item.ToUpper())
                {
                    return true;
                }
            }
            return false;
        }
   }
}
