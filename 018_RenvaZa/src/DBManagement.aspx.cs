/*
 * Runs the administrator page for managing address book databases: a home page of shortcuts, plus
 * views for creating or reusing a database, opening one, deleting one, importing customizations
 * and resetting customizations. The "CID" query string picks which MultiView view is shown on the
 * first request, and button handlers then move between views on postbacks. The create flow has
 * several steps. Server admin credentials are checked and kept in Session. The database is then
 * created or reused, its values are parked in hidden fields, and the book is initialized, with a
 * fallback view that asks for address book credentials. Most outcomes end by clearing the admin
 * Session keys and redirecting back to the home view.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using RenvaZa;
using Valraria;
using Valraria.Data;
using Valraria.Web;
using Valraria.Authentication;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using Valraria.Portal.Shared;
using Microsoft.Win32;
using Resources;

namespace RenvaZa {
public class Content_DBManagement : MaxAdminContentPage
{
    /// <summary>
    /// Expected values of MxCompatibleDbVersionException.ErrorDetail, each mapped to its own
    /// message in btnDBMOpenLogin_Click; any other detail falls to a generic incompatibility
    /// message.
    /// </summary>
    private const string IncompatibleNew = "NEW";
    private const string IncompatibleOld = "OLD";
    private const string IncompatibleSQL = "SQLONLY";

    /// <summary>
    /// Taken from Session at the start of every Page_Load, before any event handler runs, so every
    /// handler can rely on it being set for the current request.
    /// </summary>
    private StrResourceMgr m_StrResMgr;

    protected ScriptManager ScriptManagerDBM;
    protected UpdatePanel updUsersPage;
    protected System.Web.UI.WebControls.Image SectionImage;
    protected Label SectionTitle;
    protected Label SectionSubTitle;
    protected MultiView mtvDBM;
    protected View vueDBMHome;
    protected Table HomePageTable;
    protected View vueDBMNew;
    protected Label Label19;
    protected Valraria.Web.UI.ImageLinkButton btnDBMNewSave;
    protected Valraria.Web.UI.ImageLinkButton btnDBMNewCancel;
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
    protected View vueDBMOpen;
    protected Label Label16;
    protected Valraria.Web.UI.ImageLinkButton btnDBMOpenLogin;
    protected Label Label7;
    protected DropDownList ddlDBMOpenAddrBook;
    protected Label Label5;
    protected TextBox txtDBMOpenUserId;
    protected RequiredFieldValidator vrfDBMOpenId;
    protected Label Label6;
    protected TextBox txtDBMOpenPwd;
    protected RequiredFieldValidator vrfDBMOpenPwd;
    protected ValidationSummary vsmDBMOpen;
    protected CustomValidator vcmDBMOpenExtra;
    protected View vueDBMDel;
    protected Label Label3;
    protected Valraria.Web.UI.ImageLinkButton btnDBMDelDel;
    protected Valraria.Web.UI.ImageLinkButton btnDBMDelCancel;
    protected Label Label8;
    protected DropDownList ddlDBMDelAddrBook;
    protected Label Label9;
    protected TextBox txtDBMDelUserId;
    protected RequiredFieldValidator vrfDBMDelId;
    protected Label Label10;
    protected TextBox txtDBMDelPwd;
    protected RequiredFieldValidator vrfDBMDelPwd;
    protected ValidationSummary vsmDBMDel;
    protected CustomValidator vcmDBMDelExtra;
    protected View vueDBMLogonAB;
    protected Label Label20;
    protected Valraria.Web.UI.ImageLinkButton btnDBMLoginABOK;
    protected Valraria.Web.UI.ImageLinkButton btnDBMLoginABCancel;
    protected Label Label1;
    protected Label Label13;
    protected TextBox txtDBMLoginABName;
    protected Label Label14;
    protected TextBox txtDBMLoginABUserID;
    protected RequiredFieldValidator vrfLoginABId;
    protected Label Label15;
    protected TextBox txtDBMLoginABPwd;
    protected RequiredFieldValidator vrfLoginABPwd;
    protected CustomValidator vcmDBMLoginABExtra;
    protected View vueDBMLoginDB;
    protected Label Label2;
    protected Valraria.Web.UI.ImageLinkButton btnDBMLoginDBOK;
    protected Valraria.Web.UI.ImageLinkButton btnDBMLoginDBCancel;
    protected Label lblDBNewSubHeading;
    protected Label Label25;
    protected RadioButton rdDBMLoginDBWin;
    protected RadioButton rdDBMLoginDBSQL;
    protected Label Label17;
    protected TextBox txtDBMLoginDBUserId;
    protected RequiredFieldValidator vrfDBMLoginDBId;
    protected Label Label18;
    protected TextBox txtDBMLoginDBPwd;
    protected RequiredFieldValidator vrfDBMLoginDBPwd;
    protected ValidationSummary vsmDBLogin;
    protected CustomValidator vcmDBMLoginDBExtra;
    protected View vueDBMMsg;
    protected Label Label21;
    protected Valraria.Web.UI.ImageLinkButton btnDBMMsgOK;
    protected Valraria.Web.UI.ImageLinkButton btnDBMMsgCancel;
    protected Label lblDBMMsg;
    /// <summary>
    /// Message-view state kept in hidden fields across postbacks: ShowMessagePage writes the button
    /// layout, the view that raised the message, and the task to resume, and btnDBMMsgOK_Click
    /// reads them back.
    /// </summary>
    protected HiddenField hdfDBMMsgType;
    protected HiddenField hdfDBMMsgCallerID;
    protected HiddenField hdfDBMMsgTaskID;
    /// <summary>
    /// Hand off create-flow values between postbacks: 01 holds the key login string returned by the
    /// create or employ call, 02 the database name, 03 "0" for create or "1" for employ, and 04 the
    /// address book name typed by the user.
    /// </summary>
    protected HiddenField hdfCmdArg01;
    protected HiddenField hdfCmdArg02;
    protected HiddenField hdfCmdArg03;
    protected HiddenField hdfCmdArg04;
    protected View vueDBMImport;
    protected Label Label22;
    protected Valraria.Web.UI.ImageLinkButton btnDBMImpOK;
    protected Valraria.Web.UI.ImageLinkButton btnDBMImpCancel;
    protected UpdatePanel uppDMBImp;
    protected Label Label23;
    protected Label lblDBMImpFileName;
    protected FileUpload fupDBMImpUpload;
    protected CheckBox ckDBMImpReset;
    protected Label lblDBMImpMessage;
    protected Label lblDBMIndicator;
    protected CustomValidator vcmDBMImport;
    protected View vueDBMReset;
    protected Label Label24;
    protected Valraria.Web.UI.ImageLinkButton btnDBMResetOK;
    protected Valraria.Web.UI.ImageLinkButton btnDBMResetCancel;
    protected Label lblDBMResetMessage;
    protected CustomValidator vcmDBMReset;

    /// <summary>
    /// Fills every caption and validator message from the string resource manager using scope -1;
    /// called on every request, so these values are reapplied on postbacks too.
    /// </summary>
    private void SetInterfaceStrings()
    {
        SectionTitle.Text = m_StrResMgr.GetString(-1, "GEN_TITLE_DBM");

        btnDBMNewSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE"); 
        btnDBMNewCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL"); 
        lblDBNewHeading.Text = m_StrResMgr.GetString(-1, "FLD_DBM_ADD_NEW_AB");
        Label4.Text = m_StrResMgr.GetString(-1, "FLD_DBM_AB_NAME"); 
        Label11.Text = m_StrResMgr.GetString(-1, "FLD_DBM_DB_NAME"); 
        Label12.Text = m_StrResMgr.GetString(-1, "FLD_DBM_DB_COLLATION"); 
        rdDBMNewCreate.Text = m_StrResMgr.GetString(-1, "FLD_DBM_CREATE_MAX_DB"); 
        rdDBMNewEmploy.Text = m_StrResMgr.GetString(-1, "FLD_DBM_EMPLOY_EXISTING_MAX_DB"); 

        btnDBMOpenLogin.Text = m_StrResMgr.GetString(-1, "GEN_BTN_LOGIN");
        Label7.Text = m_StrResMgr.GetString(-1, "FLD_LOGIN_AB"); 
        Label5.Text = m_StrResMgr.GetString(-1, "FLD_LOGIN_USERID"); 
        Label6.Text = m_StrResMgr.GetString(-1, "FLD_LOGIN_PSWD");

        btnDBMDelDel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_DEL"); 
        btnDBMDelCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
        Label8.Text = m_StrResMgr.GetString(-1, "FLD_LOGIN_AB"); 
        Label9.Text = m_StrResMgr.GetString(-1, "FLD_LOGIN_USERID"); 
        Label10.Text = m_StrResMgr.GetString(-1, "FLD_LOGIN_PSWD"); 

        btnDBMLoginABOK.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK"); 
        btnDBMLoginABCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL"); 
        Label1.Text = m_StrResMgr.GetString(-1, "GEN_AB_CREDENTIAL"); 
        Label13.Text = m_StrResMgr.GetString(-1, "FLD_LOGIN_AB"); 
        Label14.Text = m_StrResMgr.GetString(-1, "FLD_LOGIN_USERID"); 
        Label15.Text = m_StrResMgr.GetString(-1, "FLD_LOGIN_PSWD"); 
        btnDBMLoginDBOK.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK"); 
        btnDBMLoginDBCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL"); 
        lblDBNewSubHeading.Text = m_StrResMgr.GetString(-1, "GEN_LOGIN_CREDENTIAL"); 
        Label25.Text = m_StrResMgr.GetString(-1, "FLD_LOGIN_CONNECT_USING"); 
        rdDBMLoginDBWin.Text = m_StrResMgr.GetString(-1, "GEN_LOGIN_WINDOW_AUTH");
        rdDBMLoginDBSQL.Text = m_StrResMgr.GetString(-1, "GEN_LOGIN_SQL_AUTH");
        Label17.Text = m_StrResMgr.GetString(-1, "FLD_LOGIN_USERID"); 
        Label18.Text = m_StrResMgr.GetString(-1, "FLD_LOGIN_PSWD"); 

        btnDBMMsgOK.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK"); 
        btnDBMMsgCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL"); 

        btnDBMImpOK.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK"); 
        btnDBMImpCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL"); 
        lblDBMImpFileName.Text = m_StrResMgr.GetString(-1, "FLD_IMPORT_FILENAME");
        ckDBMImpReset.Text = m_StrResMgr.GetString(-1, "FLD_IMPORT_RESET_VALUES"); 
        btnDBMResetOK.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK"); 
        btnDBMResetCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL"); 

        vrfDBMNewABName.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_INVALID_AB_NAME");
        vrfDBMNewDbName.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_INVALID_DB_NAME");
        revDBMNewDbName.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_INVALID_DB_NAME");
        vrfDBMOpenId.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_INVALID_USERID");
        vrfDBMOpenPwd.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_INVALID_PSWD");
        vrfDBMDelId.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_INVALID_USERID");
        vrfDBMDelPwd.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_INVALID_PSWD");
        vrfLoginABId.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_INVALID_USERID");
        vrfLoginABPwd.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_INVALID_PSWD");
        vrfDBMLoginDBId.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_INVALID_USERID");
        vrfDBMLoginDBPwd.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_INVALID_PSWD");

	// Warning shown beside the reset checkbox on the import view; its visibility is toggled
	// client-side by the onclick set in InitPage_DBMImp.
	lblDBMImpMessage.Text = m_StrResMgr.GetString(-1, "MSG_DBM_ImportWithReset");
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Only administrators may use the page; anyone else gets an empty, ended response.
        if (!((Valraria.Data.User)Session["loggedInUser"]).Rights.Administrator.Value) 
        { //the content should not have been rendered in the first place; if it is, do nothing, or it will confuse client
            Response.End();
            return;
        }

        // Must be assigned before SetInterfaceStrings and any handler, since all of them read
        // m_StrResMgr.
        m_StrResMgr = (StrResourceMgr)Session["StringResourceManager"];
        SetInterfaceStrings();

        // Registered on every request, including postbacks, so the client-side declarations for
        // the reset message label and reset Cancel button are always present.
        Page.ClientScript.RegisterStartupScript(this.GetType(), "__registerLblDbmResetMsg", SessionVars.ClientIDDeclaration(lblDBMResetMessage), false);
        Page.ClientScript.RegisterStartupScript(this.GetType(), "__registerResetCancelBtn", SessionVars.ClientIDDeclaration(btnDBMResetCancel), false);



        // CID is upper-cased once and used both for the master title key and for view selection;
        // for example CID=dbmopen gives the title key "GEN_TITLE_DBMOPEN" and shows the open view.
        string contentCtrlID = Request.QueryString["CID"].ToUpperInvariant();
        ((LeftPanelMenu)Master).SetTitle(m_StrResMgr.GetString(-1, "GEN_TITLE_" + contentCtrlID));

        if (!IsPostBack)
        { //initialize page if the page is not posted back

            // A fresh, non-postback visit starts with no stored admin password, so steps from an
            // earlier visit cannot be resumed.
            Session["DBAdminPwd"] = "";

            // The address book list is read on every first load even though only the open and
            // delete views use it.
            ArrayList addrList = GetAddrBookList();

            if (contentCtrlID == "DBM")
            {
                InitPage_DBMHome();
                mtvDBM.ActiveViewIndex = 0;
                SectionSubTitle.Text = "";
            }            
            else if (contentCtrlID == "DBMNEW")
            {
                InitPage_DBMLoginDB();
                mtvDBM.SetActiveView(vueDBMLoginDB);
                // On the Standard Server edition the credential view is skipped: fixed SQL
                // credentials are filled in and the OK handler is called directly, which moves to
                // the new-address-book view if they are accepted.
                if (Editions.getEdition(Session) == Editions.eEditions.EdStandardServer)
                {
                    SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_DBM_SUBTITLE_NewAb");
                    txtDBMLoginDBUserId.Text = "valraria_default";
                    txtDBMLoginDBPwd.Text = "<DEFAULT_DB_PASSWORD>";
                    rdDBMLoginDBSQL.Checked = true;
                    rdDBMLoginDBWin.Checked = false;
                    btnDBMLoginDBOK_Click(btnDBMLoginDBOK, EventArgs.Empty);
                }
            }
            else if (contentCtrlID == "DBMOPEN")
            {             
                InitPage_DBMOpen(addrList);
                mtvDBM.SetActiveView(vueDBMOpen);
                SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_DBM_SUBTITLE_OpenAb");
            }
            else if (contentCtrlID == "DBMDEL")
            {
                InitPage_DBMDel(addrList);
                mtvDBM.SetActiveView(vueDBMDel);
                SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_DBM_SUBTITLE_DelAb");
            }
            else if (contentCtrlID == "DBMIMPORT")
            {
                mtvDBM.SetActiveView(vueDBMImport);
                InitPage_DBMImp();
                SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_DBM_SUBTITLE_ImportCs");
            }
            else if (contentCtrlID == "DBMRESET")
            {
                mtvDBM.SetActiveView(vueDBMReset);
                SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_DBM_SUBTITLE_ResetCs");
            }

            // These keys replace the validator messages from SetInterfaceStrings on the first
            // request only; on postbacks SetInterfaceStrings runs again and its keys are the ones
            // in effect.
            vrfDBMNewDbName.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_DBM_InvalidDbName");
            revDBMNewDbName.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_DBM_InvalidDbName");
            vrfDBMNewABName.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_DBM_InvalidAbName");
            // The resource text carries HTML-encoded break tags, which are turned into real line
            // breaks before display.
            lblDBMResetMessage.Text = m_StrResMgr.GetString(-1, "MSG_DBM_ResetCustomization").Replace("&lt;br/&gt;", "<br />");
            vrfDBMLoginDBId.ErrorMessage = vrfLoginABId.ErrorMessage = vrfDBMDelId.ErrorMessage = vrfDBMOpenId.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_LOGIN_InvalidUserName");
            vrfDBMLoginDBPwd.ErrorMessage = vrfLoginABPwd.ErrorMessage = vrfDBMDelPwd.ErrorMessage = vrfDBMOpenPwd.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_LOGIN_InvalidPassword");
        }
        else
        {
            // Startup scripts are emitted per response and are not kept across postbacks, so the
            // auth-toggle script for the active view is registered again here.
            if (contentCtrlID == "DBMOPEN")
            { //use JS to disable user id and pwd if windows authentication is checked
                AddScriptToPage_DBMOpen();
            }
            else if (contentCtrlID == "DBMDEL")
            { //use JS to disable user id and pwd if windows authentication is checked
                AddScriptToPage_DBMDel();
            }
            else if (contentCtrlID == "DBMNEW") 
            { //use JS to disable user id and pwd if windows authentication is checked
                AddScriptToPage_DBMLoginDB();
            }
        }        
    }

    /// <summary>
    /// The GlobalAccess instance is constructed inside a pushed activation context, which is popped
    /// right after; the returned address books are then sorted with AddressBookComparer.
    /// </summary>
    private ArrayList GetAddrBookList()
    {
        IntPtr prevActivationContext = ValrariaSession.PushActivationContext();
        GlobalAccess gacc = new GlobalAccess();
        ValrariaSession.PopActivationContext(prevActivationContext);

        ArrayList addrBookList = new ArrayList(gacc.ReadAddressBookList());        
        addrBookList.Sort(new RenvaZa.Comparers.AddressBookComparer());

        return addrBookList;
    }

    /// <summary>
    /// Each item's value is one auth letter followed by the address book name, for example
    /// "Wpayroll" for a Windows-auth book named payroll or "Sfinance" for SQL auth. Handlers strip
    /// the first character to recover the name, and the client script reads it to toggle the login
    /// boxes.
    /// </summary>
    private void PopulateDropDownList ( DropDownList ddlCtrl, ArrayList addrList )
    {
        ddlCtrl.Items.Clear();

        //identify if SQL or NT authentication is required by prepending a character
        foreach (AddressBook addrBook in addrList)
        {
            string authPrepend = addrBook.RequiresWindowsAuthentication ? "W" : "S";
            ddlCtrl.Items.Add(new ListItem(addrBook.DisplayName, authPrepend + addrBook.Name.Value));
        }
    }

    /// <summary>
    /// Same layout as PopulateDropDownList, except that the part after the auth letter is the
    /// address book Key rather than its name; the open view uses this because it constructs
    /// AddressBookMaster from that value.
    /// </summary>
    private void PopulateDropDownListKey ( DropDownList ddlCtrl, ArrayList addrList )
    {
        ddlCtrl.Items.Clear();

        //identify if SQL or NT authentication is required by prepending a character
        foreach (AddressBook addrBook in addrList)
        {
            string authPrepend = addrBook.RequiresWindowsAuthentication ? "W" : "S";
            ddlCtrl.Items.Add(new ListItem(addrBook.DisplayName, authPrepend + addrBook.Key));
        }
    }

    /// <summary>
    /// Case-insensitive membership test done by upper-casing both sides; a null collection simply
    /// yields false, and an empty one does too.
    /// </summary>
    private bool StringCollectionContains ( StringCollection sc, string item )
    {
        if (sc != null)
        {
            foreach (string itemInList in sc)
            {
                if (itemInList.ToUpper() == item.ToUpper())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Clears the stored admin user and password; the DBAdminAuth flag is left in Session.
    /// </summary>
    private void OnDone()
    {
        //initialize page
        Session["DBAdminPwd"] = null;
        Session["DBAdminUser"] = null;
    }

    /// <summary>
    /// Common exit for cancel and for successful completion: the admin credentials are dropped,
    /// then the browser goes back to the DBM home view.
    /// </summary>
    private void GeneralCancelCmd()
    {
        OnDone();
        Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/DBManagement.aspx?CID=dbm");
    }

    #region DBM Page

    /// <summary>
    /// Builds the home shortcut table from the "DBM" content node: each child of its "subsections"
    /// element becomes one row with an image link and a text link, both pointing to the URL
    /// General.FormCIDUrl builds for that subsection id.
    /// </summary>
    private void InitPage_DBMHome()
    {
        XmlNode sectionNode = General.GetContentNode(this, "DBM");

        foreach (XmlNode subSectionNode in sectionNode["subsections"].ChildNodes)
        {
            string subSectionName = subSectionNode.Attributes["id"].Value;
            // The link caption key comes from the subsection id, so an id of "dbmopen" reads the
            // key "GEN_SHORTCUT_DBMOPEN".
            string subSectionLinkText = m_StrResMgr.GetString(-1, "GEN_SHORTCUT_" + subSectionNode.Attributes["id"].Value.ToUpperInvariant());
            string subSectionImage = string.Empty;
            // The image element is optional; when absent the image link gets the resolved empty
            // path.
            if (subSectionNode["image"] != null)
            {
                subSectionImage = subSectionNode["image"].InnerText;
            }
            string subSectionUrl = General.FormCIDUrl(sectionNode, subSectionName); 

            // define the table row
            TableRow tRow = new TableRow();

            //define the image linked table cell
            TableCell tCellLinkedImage = new TableCell();
            HyperLink linkImage = new HyperLink();
            linkImage.ImageUrl = ResolveUrl(subSectionImage);
            linkImage.CssClass = "homePageLinkImage";
            linkImage.NavigateUrl = subSectionUrl;
            tCellLinkedImage.Controls.Add(linkImage);

            // add the table cell to the row
            tRow.Cells.Add(tCellLinkedImage);

            //define the table cell that contains the link text
            TableCell tCellLinkedText = new TableCell();
            HyperLink linkTag = new HyperLink();
            linkTag.Text = subSectionLinkText;
            linkTag.NavigateUrl = subSectionUrl;
            linkTag.CssClass = "homePageLinkText";
            tCellLinkedText.Controls.Add(linkTag);

            // add the table cell to the row
            tRow.Cells.Add(tCellLinkedText);
            HomePageTable.Rows.Add(tRow);
        }
    }

    /// <summary>
    /// Prepares the new-address-book view using the admin credentials stored by
    /// btnDBMLoginDBOK_Click. The existing-database drop-down is filled from the second list
    /// GetDBList returns, sorted alphabetically. The collation list comes from
    /// AddressBookMaster.GetSupportedDBCollations.
    /// </summary>
    private void InitPage_DBMNew()
    {
        StringCollection validNameList = null;
        StringCollection invalidNameList = null;
        AddressBookMaster.GetDBList("", (string)Session["DBAdminUser"], (string)Session["DBAdminPwd"], out validNameList, out invalidNameList);

        ArrayList validNames = new ArrayList();
        foreach (string name in invalidNameList)
        {
            validNames.Add(name);
        }
        validNames.Sort();

        ddlDBMNewAddrBook.DataSource = validNames;
        ddlDBMNewAddrBook.DataBind(); 
      
        ddlDBMNewDbCollations.DataSource = AddressBookMaster.GetSupportedDBCollations();
        ddlDBMNewDbCollations.DataBind();

        SetFocus(txtDBMNewName);
    }

    // Auto generate database name when owner address book name is changed
    protected void ddlDBMNewAddrBook_SelectedIndexChanged(object sender, EventArgs e)
    {
        // With nothing selected, both the address book name and the database name are blanked
        // rather than left stale.
        if (-1 == ddlDBMNewAddrBook.SelectedIndex)
        {
            txtDBMNewName.Text = txtDBMNewDbName.Text = "";
            return;
        }
        // Picking an existing database proposes its name as both the address book name and the
        // database name.
        txtDBMNewName.Text = txtDBMNewDbName.Text = ddlDBMNewAddrBook.SelectedValue;
    }

    /// <summary>
    /// Create mode shows a free-text database name; employ mode shows the existing-database
    /// drop-down instead and copies its current selection into both name boxes, matching what the
    /// selection handler does.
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

    protected void btnDBMNewCancel_Click(object sender, EventArgs e)
    {
        GeneralCancelCmd();
    }

    /// <summary>
    /// In create mode the typed name is checked against the server's database lists first. A system
    /// database name is rejected with a validator error. An existing user database name raises a
    /// Yes/No prompt, and answering Yes resumes in CreateAddressBook through btnDBMMsgOK_Click
    /// without repeating these checks. Employ mode goes straight to creation.
    /// </summary>
    protected void btnDBMNewSave_Click(object sender, EventArgs e)
    {
        // Both values come from Session set during the credential step; ToString would fail if
        // that step had not stored them.
        string adminLogin = Session["DBAdminUser"].ToString();
        string adminPwd = Session["DBAdminPwd"].ToString();
        bool isValid = false;
        
        if (rdDBMNewCreate.Checked)
        {
            StringCollection sysDbList = null;
            StringCollection userDbList = null;
            AddressBookMaster.GetDBList(null, adminLogin, adminPwd, out sysDbList, out userDbList);

            if (StringCollectionContains(sysDbList, txtDBMNewDbName.Text))
            {
                vcmDBMNewExtra.IsValid = false;
                vcmDBMNewExtra.ErrorMessage = String.Format(m_StrResMgr.GetString(-1, "MSG_DBM_SYS_DB"), txtDBMNewDbName.Text);
            }
            else if (StringCollectionContains(userDbList, txtDBMNewDbName.Text))
            {
                ShowMessagePage(vueDBMNew.ID,
                                "CreateAddrBook",
                                String.Format(m_StrResMgr.GetString(-1, "MSG_DBM_DB_EXSITED"), txtDBMNewDbName.Text),
                                MessagePageType.MP_YESNO);
            }
            else
            {
                isValid = true;
            }
        }
        else
        {
            isValid = true;
        }

        if (isValid)
        {
            CreateAddressBook();
        }
    }

    /// <summary>
    /// Runs the create or employ step, then initialization with dashboard template import, then the
    /// redirect home. isListPrepared gates each stage, so a failure leaves the user on the current
    /// view with a validator message. The employ branch stores "1" in hdfCmdArg03 and the create
    /// branch "0", and stage two maps "1" to IsNewAb true.
    /// </summary>
    private void CreateAddressBook()
    {
        string adminLogin = Session["DBAdminUser"].ToString();
        string adminPwd = Session["DBAdminPwd"].ToString();
        // DBAdminAuth holds bool.ToString() output, "True" or "False", so comparing with
        // true.ToString() recovers the Windows-auth choice made on the credential view.
        bool authStyle = (Session["DBAdminAuth"].ToString()) == true.ToString() ? true : false;
        // The collation passed on is the visible text of the selected item.
        string dbCollations = ddlDBMNewDbCollations.SelectedItem.Text;
        bool isListPrepared = false;
	string keyLoginString = "";
 
        try
        {
            if (rdDBMNewCreate.Checked)
            {
                // Windows authentication uses the Auth variants with no login; SQL authentication
                // passes the stored admin login and password.
                if (authStyle)
                {
                    keyLoginString = AddressBookMaster.CreateAddressBookDBAuth(txtDBMNewName.Text, txtDBMNewDbName.Text, null, dbCollations);
                }
                else
                {
                    keyLoginString = AddressBookMaster.CreateAddressBookDB(txtDBMNewName.Text, txtDBMNewDbName.Text, null, dbCollations, adminLogin, adminPwd);
                }

                // Values are written to hidden fields so that btnDBMLoginABOK_Click can resume
                // initialization on a later postback if stage two needs address book credentials.
                hdfCmdArg01.Value = keyLoginString;
                hdfCmdArg02.Value = txtDBMNewDbName.Text;
                hdfCmdArg03.Value = "0";
                hdfCmdArg04.Value = txtDBMNewName.Text;
                hdfDBMMsgTaskID.Value = "ResetAddrBook";
                isListPrepared = true;
            }
            else
            {             
                if (authStyle)
                {
                    // Employ reuses the database chosen in the drop-down, identified by its
                    // visible text, under the typed address book name.
                    keyLoginString = AddressBookMaster.EmployAddressBookDBAuth(txtDBMNewName.Text, ddlDBMNewAddrBook.SelectedItem.Text, null);
                }
                else
                {
                    keyLoginString = AddressBookMaster.EmployAddressBookDB(txtDBMNewName.Text, ddlDBMNewAddrBook.SelectedItem.Text, null, adminLogin, adminPwd);
                }
                hdfCmdArg01.Value = keyLoginString;
                hdfCmdArg02.Value = ddlDBMNewAddrBook.SelectedItem.Text;
                hdfCmdArg03.Value = "1";
                hdfCmdArg04.Value = txtDBMNewName.Text;
                hdfDBMMsgTaskID.Value = "ResetAddrBook";
                isListPrepared = true;
            }
        }
        catch (MxCheckLoginDbException)
        {
            vcmDBMNewExtra.IsValid = false;            
            vcmDBMNewExtra.ErrorMessage = String.Format(m_StrResMgr.GetString(-1, "MSG_DBM_NON_MAX_DB"), ddlDBMNewAddrBook.SelectedItem.Text);
        }
        catch (MxEmployDbException)
        {
            vcmDBMNewExtra.IsValid = false;
            vcmDBMNewExtra.ErrorMessage = String.Format(m_StrResMgr.GetString(-1, "MSG_DBM_EMPLOY_DB_FAIL"), ddlDBMNewAddrBook.SelectedItem.Text);
        }
        catch (MxRemoveDbException)
        {
            vcmDBMNewExtra.IsValid = false;
            vcmDBMNewExtra.ErrorMessage = String.Format(m_StrResMgr.GetString(-1, "MSG_DBM_REMOVE_DB_FAIL"), txtDBMNewDbName.Text);
        }
        catch (MxCreateDbException)
        {
            vcmDBMNewExtra.IsValid = false;
            vcmDBMNewExtra.ErrorMessage = String.Format(m_StrResMgr.GetString(-1, "MSG_DBM_CREATE_MAX_DB_FAIL"), txtDBMNewDbName.Text);
        }
        catch (Exception msg)
        {
            vcmDBMNewExtra.IsValid = false;
            vcmDBMNewExtra.ErrorMessage = msg.Message;
        }

        if (isListPrepared)
        {
            isListPrepared = false;
            try
            {
                bool IsNewAb;
                // "1" in hdfCmdArg03 marks the employ path set above and is passed on as IsNewAb
                // true; "0" passes false.
                if (hdfCmdArg03.Value == "1")
                { //to Employ
                    IsNewAb = true;
                }
                else
                { //to create
                    IsNewAb = false;
                }
                

                string nameLoginString = null;
                // The string returned here is the login used for the dashboard importer below.
                if (authStyle)
                {
                    nameLoginString = AddressBookMaster.InitializeAddressBookAuth(
                                        keyLoginString, hdfCmdArg04.Value, hdfCmdArg02.Value,
                                        null, null, null, IsNewAb);
                }
                else
                {
                    nameLoginString = AddressBookMaster.InitializeAddressBook(
                                            keyLoginString, hdfCmdArg04.Value, hdfCmdArg02.Value,
                                            null, null, null, IsNewAb);
                }

                IntPtr prevActivationContext = ValrariaSession.PushActivationContext();
                GlobalAccess gs = new GlobalAccess();
                // Templates are read from the "Dashboard Templates" folder under the configured
                // "Server Path UNC" global setting.
                string importPassFile = gs.GetMaConfigString(String.Empty, "Global Settings", "Server Path UNC") + "\\Dashboard Templates";
                string vmVersion = string.Empty;
                // setting the default DB server to local for Portal2 with embedded DB  
                string serverName= gs.GetMaConfigString(String.Empty, hdfCmdArg02.Value, "DB_SERVER");
                // The AddressBookMaster for the new book is keyed from the database name and that
                // database's configured DB_SERVER value, and is built while the activation context
                // is still pushed.
                AddressBookMaster abMaster = new AddressBookMaster(Valraria.Data.AddressBook.GenerateAddressBookKey(hdfCmdArg02.Value,serverName));
                ValrariaSession.PopActivationContext(prevActivationContext);

                RegistryKey key;

                // The product version is read from the local machine registry; if the key is
                // missing vmVersion stays empty and is passed to the importer as is.
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Valraria Software\\Valraria\\CurrentVersion");
                if (key != null)
                {
                    vmVersion = key.GetValue("Version") as string;
                    key.Close();
                }
                Valraria.Data.Import.DashboardImporter dbImporter = new Valraria.Data.Import.DashboardImporter(abMaster, nameLoginString);
                // Each file in the folder is loaded as XML and imported. A failure on one file is
                // added to the validator message and does not stop the remaining files.
                string[] filePaths = System.IO.Directory.GetFiles(importPassFile);
                foreach (string passFile in filePaths)
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(passFile);

                        dbImporter.ImportXML(doc.InnerXml, vmVersion, true);

                    }
                    catch (Exception ex)
                    {
                        vcmDBMNewExtra.IsValid = false;
                        if (string.IsNullOrEmpty(vcmDBMNewExtra.ErrorMessage))
                            vcmDBMNewExtra.ErrorMessage = "Dashboard Import errors:\r\n" + ex.Message;
                        else
                            vcmDBMNewExtra.ErrorMessage += ex.Message;
                    }
                }
                isListPrepared = true;
            }
            catch (MxCheckLoginDbException)
            {                
                txtDBMLoginABName.Text = txtDBMNewName.Text;               
                mtvDBM.SetActiveView(vueDBMLogonAB);
            }
            catch (MxLoginWithoutAdminException)
            {
                txtDBMLoginABName.Text = txtDBMNewName.Text;
                mtvDBM.SetActiveView(vueDBMLogonAB);
            }
            catch (Exception msg)
            {
                vcmDBMNewExtra.IsValid = false;
                vcmDBMNewExtra.ErrorMessage = msg.Message;
            }
        }

        // Reached only when initialization finished; credentials are then cleared and the browser
        // returns home.
        if (isListPrepared)
        {
            GeneralCancelCmd();
        }
    }
    
    #endregion
    #region DBM Open Page

    /// <summary>
    /// Emits a startup script that reads the leading auth letter of the selected address book: 'W'
    /// disables and blanks the user and password boxes and turns off their required validators,
    /// while anything else re-enables them and hides stale validator text. The script runs once
    /// when the page loads and blanks both boxes each time it runs.
    /// </summary>
    private void AddScriptToPage_DBMOpen()
    {
        // disable the login name and password when windows authentication is checked
        string authScript = "\r\n" +
            "            <script language='javascript'>\r\n" +
            "\r\n" +
            "            function applyWindowsAuth ()\r\n" +
            "            {\r\n" +
            "                var abDropDown = document.getElementById('" + ddlDBMOpenAddrBook.ClientID + "');\r\n" +
            "                if (abDropDown == null || abDropDown.selectedIndex < 0) {\r\n" +
            "                    return;\r\n" +
            "                }\r\n" +
            "                var winAuthOn = abDropDown.options[abDropDown.selectedIndex].value.charAt(0);\r\n" +
            "                var loginBox = document.getElementById('" + txtDBMOpenUserId.ClientID + "');\r\n" +
            "                var passwordBox = document.getElementById('" + txtDBMOpenPwd.ClientID + "');\r\n" +
            "                var loginBoxValidator = document.getElementById('" + vrfDBMOpenId.ClientID + "');\r\n" +
            "                var passwordBoxValidator = document.getElementById('" + vrfDBMOpenPwd.ClientID + "');\r\n" +
            "                if(winAuthOn == 'W') {\r\n" +
            "                    loginBox.disabled = true;\r\n" +
            "                    passwordBox.disabled = true;\r\n" +
            "                    ValidatorEnable(loginBoxValidator, false);\r\n" +
            "                    ValidatorEnable(passwordBoxValidator, false);\r\n" +
            "                    loginBox.style.backgroundColor = 'e8e7e6';\r\n" +
            "                    passwordBox.style.backgroundColor = 'e8e7e6';\r\n" +
            "                    loginBox.value = '';\r\n" +
            "                    passwordBox.value = '';\r\n" +
            "                }\r\n" +
            "                else { // 'S' for SQL login\r\n" +
            "                    loginBox.disabled = false;\r\n" +
            "                    passwordBox.disabled = false;\r\n" +
            "                    ValidatorEnable(loginBoxValidator, true);\r\n" +
            "                    ValidatorEnable(passwordBoxValidator, true);\r\n" +
            "                    loginBoxValidator.style.visibility = 'hidden';\r\n" +
            "                    passwordBoxValidator.style.visibility = 'hidden';\r\n" +
            "                    loginBox.style.backgroundColor = 'white';\r\n" +
            "                    passwordBox.style.backgroundColor = 'white';\r\n" +
            "                    loginBox.value = '';\r\n" +
            "                    passwordBox.value = '';\r\n" +
            "                }\r\n" +
            "            }\r\n" +            
            "           \r\n" +
            "            applyWindowsAuth();\r\n" +
            "\r\n" +
            "            </script>";
        // The same "auth" key is used by the delete and credential views; only one of these is
        // registered in a given response.
        ClientScript.RegisterStartupScript(this.GetType(), "auth", authScript);
    }

    /// <summary>
    /// The open view lists books by Key, because btnDBMOpenLogin_Click builds AddressBookMaster
    /// from that value.
    /// </summary>
    private void InitPage_DBMOpen(ArrayList abList)
    {
        PopulateDropDownListKey(ddlDBMOpenAddrBook, abList);
        AddScriptToPage_DBMOpen();
    }

    /// <summary>
    /// Logs in to the chosen address book and replaces the whole Session with that book's login
    /// state: login string, current key, logged-in user and a new string resource manager scoped to
    /// the book. It also sets ValrariaSession.AbMaster, writes an audit record and redirects to the
    /// navigation page. Any failure stays on the open view with a message.
    /// </summary>
    protected void btnDBMOpenLogin_Click(object sender, EventArgs e)
    {
        try
        {
            // no address book is selected
            string selectedDbName = ddlDBMOpenAddrBook.SelectedValue;
            // An empty list yields an empty SelectedValue, which is reported as a missing
            // selection instead of being indexed below.
            if (selectedDbName == "")
            {
                throw new LoginInputException(m_StrResMgr.GetString(-1, "MSG_DBM_SEL_AB_TO_LOGIN"));
            }

            // check the login name and password
            string userId = txtDBMOpenUserId.Text.Trim().ToUpper();
            string userPwd = txtDBMOpenPwd.Text.Trim();
            // For example "Wabc" gives Windows auth and the key "abc".
            bool isWindowsAuth = (selectedDbName[0] == 'W') ? true : false;
            selectedDbName = selectedDbName.Substring(1);
            IntPtr prevActivationContext=ValrariaSession.PushActivationContext();
            AddressBookMaster abm = new AddressBookMaster(selectedDbName);
            ValrariaSession.PopActivationContext(prevActivationContext);
            string loginString;

            if (isWindowsAuth)
            {
                loginString = abm.LoginAuth(true);
            }
            else
            {
                loginString = abm.Login(userId, userPwd, true);
            }
            // populate the session with login specific information for MA.            
            Session.Clear();
            Session.Add("loginString", loginString);
            Session.Add("CurrentAddressBookKey", selectedDbName);
            Valraria.Data.User user = abm.CreateUserAccess(loginString).GetLoggedInUser(loginString);
            Session.Add("loggedInUser", user);
            // No need to Maintain a global ValrariaSession.Access(with out address book context).  
            //Will have a local instance-All the functions are stateless.
            ValrariaSession.AbMaster = abm;

            StrResourceMgr strResMgr = new StrResourceMgr(CustomizationModuleType.Portal,
                Resources.PortalShared.ResourceManager, Resources.RenvaZa.ResourceManager, Context);
            strResMgr.InitAddressBookCustomizedStrings(abm, loginString);
            Session.Add("StringResourceManager", strResMgr);

            // Audit login
            abm.LogUserSignIn(user.Key, "MA_EMPADMIN", Valraria.Web.Utilities.BrowserName(Request), Session.SessionID, Session.Timeout, loginString);

            // login successfully and then redirect the page to navigation page            
            Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/Navigation.aspx");
        }
        catch (LoginInputException le)
        {
            vcmDBMOpenExtra.IsValid = false;
            vcmDBMOpenExtra.ErrorMessage = le.Message;
        }
        catch (MxDbServerRunningException)
        {
            vcmDBMOpenExtra.IsValid = false;
            vcmDBMOpenExtra.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_DBM_DB_UNAVAILABLE");
        }
        catch (MxAdministratorRoleException)
        {
            vcmDBMOpenExtra.IsValid = false;
            vcmDBMOpenExtra.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_DBM_NOT_ADMIN");
        }
        catch (MxCompatibleDbVersionException mcdbex)
        {
            vcmDBMOpenExtra.IsValid = false;
            // ErrorDetail is compared with the NEW, OLD and SQLONLY constants to choose the
            // message.
            switch (mcdbex.ErrorDetail)
            {
                case IncompatibleNew:
                    vcmDBMOpenExtra.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_DBM_AB_UPGRADED");
                    break;
                case IncompatibleOld:
                    vcmDBMOpenExtra.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_DBM_AB_OLD");
                    break;
                case IncompatibleSQL:
                    vcmDBMOpenExtra.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_DBM_AB_NOT_FOUND");
                    break;
                default:
                    vcmDBMOpenExtra.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_DBM_AB_INCOMPATIABLE");
                break;
            }
        }
        catch (MxNtAuthenticationException)
        {
            vcmDBMOpenExtra.IsValid = false;
            vcmDBMOpenExtra.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_DBMANAGEMENT_NO_MAPPING");
        }
        catch (MxException mx)
        {
            //handle login exception
            vcmDBMOpenExtra.IsValid = false;
            vcmDBMOpenExtra.ErrorMessage = mx.ErrorMessage;
        }
        catch (Exception exc)
        {
            vcmDBMOpenExtra.IsValid = false;
            vcmDBMOpenExtra.ErrorMessage = "General exception: " + exc.Message;
        }
    }
    #endregion
    #region DBM Delete Page

    /// <summary>
    /// The delete view lists books by name and presets the user box to "MASTER", which the client
    /// script also restores for SQL-auth books.
    /// </summary>
    private void InitPage_DBMDel(ArrayList abList)
    {
        PopulateDropDownList(ddlDBMDelAddrBook, abList);
        txtDBMDelUserId.Text = "MASTER";
        AddScriptToPage_DBMDel();
    }

    private void AddScriptToPage_DBMDel()
    {
        // disable the login name and password when windows authentication is checked
        string authScript = "\r\n" +
            "            <script language='javascript'>\r\n" +
            "\r\n" +
            "            function applyWindowsAuth ()\r\n" +
            "            {\r\n" +
            "                var abDropDown = document.getElementById('" + ddlDBMDelAddrBook.ClientID + "');\r\n" +
            "                if (abDropDown == null || abDropDown.selectedIndex < 0) {\r\n" +
            "                    return;\r\n" +
            "                }\r\n" +
            "                var winAuthOn = abDropDown.options[abDropDown.selectedIndex].value.charAt(0);\r\n" +
            "                var loginBox = document.getElementById('" + txtDBMDelUserId.ClientID + "');\r\n" +
            "                var passwordBox = document.getElementById('" + txtDBMDelPwd.ClientID + "');\r\n" +
            "                var loginBoxValidator = document.getElementById('" + vrfDBMDelId.ClientID + "');\r\n" +
            "                var passwordBoxValidator = document.getElementById('" + vrfDBMDelPwd.ClientID + "');\r\n" +
            "                if(winAuthOn == 'W') {\r\n" +
            "                    loginBox.disabled = true;\r\n" +
            "                    passwordBox.disabled = true;\r\n" +
            "                    ValidatorEnable(loginBoxValidator, false);\r\n" +
            "                    ValidatorEnable(passwordBoxValidator, false);\r\n" +
            "                    loginBox.style.backgroundColor = 'e8e7e6';\r\n" +
            "                    passwordBox.style.backgroundColor = 'e8e7e6';\r\n" +
            "                    loginBox.value = '';\r\n" +
            "                    passwordBox.value = '';\r\n" +
            "                }\r\n" +
            "                else { // 'S' for SQL login\r\n" +
            "                    loginBox.disabled = false;\r\n" +
            "                    passwordBox.disabled = false;\r\n" +
            "                    ValidatorEnable(loginBoxValidator, true);\r\n" +
            "                    ValidatorEnable(passwordBoxValidator, true);\r\n" +
            "                    loginBoxValidator.style.visibility = 'hidden';\r\n" +
            "                    passwordBoxValidator.style.visibility = 'hidden';\r\n" +
            "                    loginBox.style.backgroundColor = 'white';\r\n" +
            "                    passwordBox.style.backgroundColor = 'white';\r\n" +
            "                    loginBox.value = 'MASTER';\r\n" +
            "                    passwordBox.value = '';\r\n" +
            "                }\r\n" +
            "            }\r\n" +            
            "           \r\n" +
            "            applyWindowsAuth();\r\n" +
            "\r\n" +
            "            </script>";
        ClientScript.RegisterStartupScript(this.GetType(), "auth", authScript);
    }
    
    /// <summary>
    /// The selection's first character picks Windows or SQL removal and the rest is the database
    /// name. If that name matches the current SQL database, ignoring case, a successful delete
    /// clears the Session and sends the user to the site's default page, since the current book no
    /// longer exists.
    /// </summary>
    protected void btnDBMDelDel_Click(object sender, EventArgs e)
    {
        string selectedDbName = ddlDBMDelAddrBook.SelectedValue;
        bool isWindowsAuth = (selectedDbName[0] == 'W') ? true : false;
        selectedDbName = selectedDbName.Substring(1);
        bool deleteSuccessful = false;

        bool logoutToLogin = false;
        if (selectedDbName.ToLower() == ABMaster.GetCurrentSqlDatabaseName().ToLower())
        {
            logoutToLogin = true;
        }
        try
        {
            // The summary is shown while the attempt runs and hidden again only on success, so
            // failure messages stay visible.
            vsmDBMDel.Visible = true;

            if (isWindowsAuth)
            {
                AddressBookMaster.RemoveAddressBookAuth(selectedDbName);
            }
            else
            {
                AddressBookMaster.RemoveAddressBook(selectedDbName, txtDBMDelUserId.Text, txtDBMDelPwd.Text);
            }

            deleteSuccessful = true;
            vsmDBMDel.Visible = false;
            //refresh the list
            InitPage_DBMDel(GetAddrBookList());
        }
        catch (MxLoginBySAException)
        {
            vcmDBMDelExtra.IsValid = false;
            vcmDBMDelExtra.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_DBM_SA_LOGIN");
        }
        catch (MxCheckLoginDbException)
        {
            vcmDBMDelExtra.IsValid = false;
            vcmDBMDelExtra.ErrorMessage = String.Format(m_StrResMgr.GetString(-1, "MSG_DBM_AB_LOGIN_FAIL"), selectedDbName);
        }
        catch (MxLoginWithoutAdminException)
        {
            vcmDBMDelExtra.IsValid = false;
            vcmDBMDelExtra.ErrorMessage = String.Format(m_StrResMgr.GetString(-1, "MSG_DBM_ADMIN_LOGIN_FAIL"), txtDBMDelUserId.Text);
        }
        catch (MxNtAuthenticationException)
        {
            vcmDBMDelExtra.IsValid = false;
            vcmDBMDelExtra.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_DBMANAGEMENT_NO_MAPPING");
        } 
        if (logoutToLogin && deleteSuccessful)
        {
            Session.Clear();
            Response.Redirect(Redirection.ApplicationPath(Request) + "/Default.aspx");
        } 
    }

    protected void btnDBMDelCancel_Click(object sender, EventArgs e)
    {
        GeneralCancelCmd();
    }
    
    #endregion
    #region DBM Message Page

    // type: MessagePageType.MP_OK, MessagePageType.MP_OKCANCEL, MessagePageType.MP_YESNO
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
        this.hdfDBMMsgType.Value = type.ToString();
        this.hdfDBMMsgCallerID.Value = callerID;
        this.hdfDBMMsgTaskID.Value = taskID;
        mtvDBM.SetActiveView(vueDBMMsg);
    }

    // the handler message page
    protected void btnDBMMsgOK_Click(object sender, EventArgs e)
    {

        // Returns to the view that raised the message. Only the new-address-book caller with the
        // "CreateAddrBook" task carries on with work: it creates the book over the existing
        // database the user agreed to use.
        if (vueDBMNew.ID == hdfDBMMsgCallerID.Value)
        {
            mtvDBM.SetActiveView(vueDBMNew);
            if (hdfDBMMsgTaskID.Value == "CreateAddrBook")
            {
                CreateAddressBook();
            }
        }
        else if (vueDBMDel.ID == hdfDBMMsgCallerID.Value)
        {
            mtvDBM.SetActiveView(vueDBMDel);            
        }
        else if (vueDBMLoginDB.ID == hdfDBMMsgCallerID.Value)
        {
            mtvDBM.SetActiveView(vueDBMLoginDB);
        }
        else if (vueDBMLogonAB.ID == hdfDBMMsgCallerID.Value)
        {
            mtvDBM.SetActiveView(vueDBMLogonAB);            
        }

    }

    /// <summary>
    /// Cancel only handles the new-address-book caller; for other callers the message view stays
    /// active.
    /// </summary>
    protected void btnDBMMsgCancel_Click(object sender, EventArgs e)
    {
        if (hdfDBMMsgCallerID.Value == vueDBMNew.ID)
        {
            mtvDBM.SetActiveView(vueDBMNew);            
        }
    }
    #endregion

    #region DBM Login DB Credential Page

    /// <summary>
    /// Presets the SQL login to "SA" and runs the create/employ toggle so the new view's controls
    /// are in create mode before that view is shown. On Standard Server the employ option is
    /// hidden.
    /// </summary>
    private void InitPage_DBMLoginDB()
    {
        txtDBMLoginDBUserId.Text = "SA";

        // Calls the radio handler directly to set the create-mode visibility of the database name
        // box and drop-down.
        rdDBMNewCreateEmploy_CheckedChanged(rdDBMNewCreate, EventArgs.Empty);
        if (Editions.getEdition(Session) == Editions.eEditions.EdStandardServer)
            rdDBMNewEmploy.Visible = false;
        AddScriptToPage_DBMLoginDB();
    }

    /// <summary>
    /// Same toggle as the open view, but driven by the Windows-auth radio button: checked disables
    /// and blanks the login boxes, unchecked re-enables them and refills the user box with "SA".
    /// </summary>
    private void AddScriptToPage_DBMLoginDB()
    {
        // disable the login name and password when windows authentication is checked
        string authScript = "\r\n" +
            "            <script language='javascript'>\r\n" +
            "\r\n" +
            "            function applyWindowsAuth ()\r\n" +
            "            {\r\n" +
            "                var rdWinAuth = document.getElementById('" + rdDBMLoginDBWin.ClientID + "');\r\n" +
            "                if (rdWinAuth == null) {\r\n" +
            "                    return;\r\n" +
            "                }\r\n" +
            "                var loginBox = document.getElementById('" + txtDBMLoginDBUserId.ClientID + "');\r\n" +
            "                var passwordBox = document.getElementById('" + txtDBMLoginDBPwd.ClientID + "');\r\n" +
            "                var loginBoxValidator = document.getElementById('" + vrfDBMLoginDBId.ClientID + "');\r\n" +
            "                var passwordBoxValidator = document.getElementById('" + vrfDBMLoginDBPwd.ClientID + "');\r\n" +
            "                if(rdWinAuth.checked) {\r\n" +
            "                    loginBox.disabled = true;\r\n" +
            "                    passwordBox.disabled = true;\r\n" +
            "                    ValidatorEnable(loginBoxValidator, false);\r\n" +
            "                    ValidatorEnable(passwordBoxValidator, false);\r\n" +
            "                    loginBox.style.backgroundColor = 'e8e7e6';\r\n" +
            "                    passwordBox.style.backgroundColor = 'e8e7e6';\r\n" +
            "                    loginBox.value = '';\r\n" +
            "                    passwordBox.value = '';\r\n" +
            "                }\r\n" +
            "                else { \r\n" +
            "                    loginBox.disabled = false;\r\n" +
            "                    passwordBox.disabled = false;\r\n" +
            "                    ValidatorEnable(loginBoxValidator, true);\r\n" +
            "                    ValidatorEnable(passwordBoxValidator, true);\r\n" +
            "                    loginBoxValidator.style.visibility = 'hidden';\r\n" +
            "                    passwordBoxValidator.style.visibility = 'hidden';\r\n" +
            "                    loginBox.style.backgroundColor = 'white';\r\n" +
            "                    passwordBox.style.backgroundColor = 'white';\r\n" +
            "                    loginBox.value = 'SA';\r\n" +
            "                    passwordBox.value = '';\r\n" +
            "                }\r\n" +
            "            }\r\n" +
            "\r\n" +            
            "            applyWindowsAuth();\r\n" +           
            "           \r\n" +
            "            </script>";
        ClientScript.RegisterStartupScript(this.GetType(), "auth", authScript);
    }

    /// <summary>
    /// Checks the server credentials and whether they allow creating databases. Only when both hold
    /// are the credentials and auth choice stored in Session and the new view prepared. Otherwise
    /// the credential view stays with a message that tells a login failure apart from missing
    /// create rights.
    /// </summary>
    protected void btnDBMLoginDBOK_Click(object sender, EventArgs e)
    {
        bool canCreateDb = false;
        bool validCred;

        if (rdDBMLoginDBWin.Checked)
        { //windows login
            validCred = AddressBookMaster.ValidateCredentialAuth(null, null, out canCreateDb);
        }
        else
        {
            // Validation uses the upper-cased user id, and the id stored on success is also
            // trimmed; the password is used as typed.
            validCred = AddressBookMaster.ValidateCredential(null, null, txtDBMLoginDBUserId.Text.ToUpper(), txtDBMLoginDBPwd.Text, out canCreateDb);
        }
        if (validCred)
        {
            if (canCreateDb)
            {
                // These Session values are later read by InitPage_DBMNew, btnDBMNewSave_Click and
                // CreateAddressBook, and OnDone clears the user and password.
                Session["DBAdminUser"] = txtDBMLoginDBUserId.Text.Trim().ToUpper();
                Session["DBAdminPwd"] = txtDBMLoginDBPwd.Text;
                Session["DBAdminAuth"] = rdDBMLoginDBWin.Checked.ToString();
                InitPage_DBMNew();
                mtvDBM.SetActiveView(vueDBMNew);
            }
            else
            {
                vcmDBMLoginDBExtra.IsValid = false;

                vcmDBMLoginDBExtra.ErrorMessage = String.Format(m_StrResMgr.GetString(-1, "MSG_DBM_CREATE_AB_FAIL"));
            }
        }
        else
        {
            vcmDBMLoginDBExtra.IsValid = false;
            if (rdDBMLoginDBWin.Checked)
            {
                // With Windows auth the user and password boxes play no part, so their
                // required-field validators are forced hidden and only the combined message shows.
                vrfDBMLoginDBId.Style.Remove("visibility");
                vrfDBMLoginDBId.Style.Add("visibility", "hidden");
                vrfDBMLoginDBPwd.Style.Remove("visibility");
                vrfDBMLoginDBPwd.Style.Add("visibility", "hidden");
                vcmDBMLoginDBExtra.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_DBM_LOGIN_FAIL");
            }
            else
            {
                vcmDBMLoginDBExtra.ErrorMessage = String.Format(m_StrResMgr.GetString(-1, "MSG_DBM_LOGIN_FAIL_USER"), txtDBMLoginDBUserId.Text);
            }
        }
    }

    protected void btnDBMLoginDBCancel_Click(object sender, EventArgs e)
    {
        GeneralCancelCmd();
    }
    
    #endregion
    #region DBM Login AB Credential Page

    /// <summary>
    /// Resumes initialization after CreateAddressBook asked for address book credentials, reading
    /// the values it parked in hidden fields. The typed user id and password are passed to
    /// InitializeAddressBook, and success goes home. Login problems stay on this view, while any
    /// other error returns to the new view with the message.
    /// </summary>
    protected void btnDBMLoginABOK_Click(object sender, EventArgs e)
    {
        string keyLoginString = hdfCmdArg01.Value;        
        string dbName         = hdfCmdArg02.Value;
        string nameLoginString = hdfCmdArg04.Value;
        bool IsNewAb;
        // "1" marks the employ path and is passed as IsNewAb true, the same mapping
        // CreateAddressBook uses.
        if (hdfCmdArg03.Value == "1")
        { //to Employ
            IsNewAb = true;
        }
        else
        { //to create
            IsNewAb = false;
        }

        try
        {            
            AddressBookMaster.InitializeAddressBook(keyLoginString,
                nameLoginString,
                dbName,
                null,
                txtDBMLoginABUserID.Text,
                txtDBMLoginABPwd.Text,
                IsNewAb);
            GeneralCancelCmd();
        }
        catch (MxLoginBySAException)
        {
            vcmDBMLoginABExtra.IsValid = false;
            vcmDBMLoginABExtra.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_DBM_SA_LOGIN");
        }
        catch (MxCheckLoginDbException)
        {
            vcmDBMLoginABExtra.IsValid = false;
            vcmDBMLoginABExtra.ErrorMessage = String.Format(m_StrResMgr.GetString(-1, "MSG_DBM_AB_LOGIN_FAIL"), txtDBMLoginABUserID.Text);
        }
        catch (MxLoginWithoutAdminException)
        {
            vcmDBMLoginABExtra.IsValid = false;
            vcmDBMLoginABExtra.ErrorMessage = String.Format(m_StrResMgr.GetString(-1, "MSG_DBM_ADMIN_LOGIN_FAIL"), txtDBMLoginABUserID.Text);
        }
        catch ( Exception msg)
        {
            mtvDBM.SetActiveView(vueDBMNew);
            vcmDBMNewExtra.IsValid = false;
            vcmDBMNewExtra.ErrorMessage =msg.Message;
        }       
    }

    protected void btnDBMLoginABCancel_Click(object sender, EventArgs e)
    {
        GeneralCancelCmd();
    }
    #endregion

    #region DBM Import Secion
    /// <summary>
    /// Wires client-side behaviour: the OK button turns the processing indicator on with an
    /// importing message before posting, and the reset checkbox shows or hides the warning label
    /// without a postback.
    /// </summary>
    protected void InitPage_DBMImp()
    {
        btnDBMImpOK.Attributes["onclick"] = string.Format("EnableProcessingIndicator('{0}', '{1}', '{2}', true);",
            btnDBMImpOK.ClientID,
            lblDBMIndicator.ClientID,
            m_StrResMgr.GetString(-1, "MSG_DBM_InImporting"));
        ckDBMImpReset.Attributes["onclick"] = string.Format("var ckId = document.getElementById('{0}'); var warnMsgId = document.getElementById('{1}'); if (ckId.checked == true) warnMsgId.style.visibility = 'visible'; else warnMsgId.style.visibility = 'hidden';"
            , ckDBMImpReset.ClientID, lblDBMImpMessage.ClientID);
    }
    /// <summary>
    /// Server-side counterpart of the checkbox script, setting the warning text when checked and
    /// clearing it otherwise.
    /// </summary>
    protected void ckDBMImpReset_CheckedChanged(object sender, EventArgs e)
    {
        if (ckDBMImpReset.Checked)
        {
            lblDBMImpMessage.Text = m_StrResMgr.GetString(-1, "MSG_DBM_ImportWithReset");
        }
        else
        {
            lblDBMImpMessage.Text = "";
        }
    }
    /// <summary>
    /// Loads the uploaded XML and imports it into the current book's customization, replacing it
    /// when the reset box is checked and appending otherwise. A missing file and any load or import
    /// error each produce their own validator message.
    /// </summary>
    protected void btnDBMImpOK_Click(object sender, EventArgs e)
    {
        try
        {
            if (fupDBMImpUpload.HasFile)
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver the document cannot pull in external entities or DTDs while
                // loading the upload.
                doc.XmlResolver = null;
                doc.Load(fupDBMImpUpload.FileContent);

                CustomizationList desCustList =  ABMaster.ReadCustomizationList(LoginString);
                int customerId;
                // The first customization's id is used as the target, or -1 when there is none,
                // for example an empty list gives -1; it is passed by ref to ImportXmlToDb.
                if (desCustList.Count == 0)
                    customerId = -1;
                else
                    customerId = desCustList[0].CustomizationId;
                if (ckDBMImpReset.Checked)
                    ABMaster.ImportXmlToDb(ref customerId, doc.OuterXml, CustomizationAction.Reset, LoginString);
                else
                    ABMaster.ImportXmlToDb(ref customerId, doc.OuterXml, CustomizationAction.Append, LoginString);
            }
            else
            {
                vcmDBMImport.IsValid = false;
                vcmDBMImport.Text = m_StrResMgr.GetString(-1, "MSG_IMPORT_FILENAME_MISSING");
            }
        }
        catch (Exception)
        {
            vcmDBMImport.IsValid = false;
            vcmDBMImport.Text = m_StrResMgr.GetString(-1, "MSG_IMPORT_FILE_INVALID");
        }

        // Always registered, on success or failure, to switch off the indicator the OK button's
        // onclick turned on.
        Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "HideDBMImpIndicator", SessionVars.ScriptEnclose(string.Format("EnableProcessingIndicator('{0}', '{1}', '{2}', false)", btnDBMImpOK.ClientID, lblDBMIndicator.ClientID, string.Empty)));
    }
    protected void btnDBMImpCancel_Click(object sender, EventArgs e)
    {
        GeneralCancelCmd();
    }
    #endregion
    #region DBM Reset Secion
    /// <summary>
    /// Two-step OK driven by the Cancel button's visibility. While Cancel is visible, OK resets the
    /// customization by importing no XML with the Reset action, shows the completion message and
    /// hides Cancel. While Cancel is hidden, the reset is done, so OK restores Cancel and returns
    /// home.
    /// </summary>
    protected void btnDBMResetOK_Click(object sender, EventArgs e)
    {
        switch (btnDBMResetCancel.Visible)
        {
            case true:
                try
                {
                    CustomizationList desCustList = ABMaster.ReadCustomizationList(LoginString);
                    int customerId;
                    if (desCustList.Count == 0)
                        customerId = -1;
                    else
                        customerId = desCustList[0].CustomizationId;
                    // The target id is chosen the same way as in the import: the first
                    // customization's id, or -1 when the list is empty.
                    ABMaster.ImportXmlToDb(ref customerId, null, CustomizationAction.Reset, LoginString);

                    lblDBMResetMessage.Text = m_StrResMgr.GetString(-1, "MSG_CUSTOMIZATION_RESETCOMPLETE");
                    btnDBMResetCancel.Visible = false;
                }
                catch (Exception e1)
                {
                    vcmDBMReset.IsValid = false;
                    // The empty paragraph puts the error text on its own line below the view's
                    // content.
                    vcmDBMReset.Text = "<p></p>" + e1.Message;
                }
                break;
            case false:
                btnDBMResetCancel.Visible = true;
                GeneralCancelCmd();
                break;
        }
    }
    protected void btnDBMResetCancel_Click(object sender, EventArgs e)
    {
        GeneralCancelCmd();
    }
    #endregion

}
}
