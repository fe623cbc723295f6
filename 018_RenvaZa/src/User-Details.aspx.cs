/*
 * Code-behind for an administration page that adds, copies, views or edits one user across several
 * tabs: general details and e-mail fields, module licences, access rights, group and team
 * membership, Windows logins, and a group-properties sub-view. On the first request Page_Load
 * works out the page state from the query string and the logged-in user's rights, fills every tab
 * once, and stores the state and user key in ViewState for postbacks. Saving validates the form,
 * checks licences, then writes the user, e-mail fields, licences, memberships, rights and Windows
 * logins in that order. Notices and follow-ups go through a shared message view whose OK button
 * acts on a stored sender id.
 */
#region Using Directives
using System;
using RenvaZa.Content.Controls;
using Group = Valraria.Data.Group;
using System.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;

using RenvaZa;
using Valraria.Authentication;
using Valraria.Data;
using Valraria.Data.Import;
using Valraria.Web;
using Valraria.Web.UI.Webcontrols;
using Valraria.Web.UI;
using Valraria.Portal.Shared;
using Valraria.License;

#endregion

namespace RenvaZa {
public partial class Content_UserDetails : MaxAdminContentPage
{
    #region Member Variables

    // Message box handling for asynchronous messages
    private const string MSG_ON_SAVE = "Msg_OnSave";
    /// <summary>
    /// ShowMessage writes these ids to hdfMsgSender, and btnMsgOK_Click compares them to decide
    /// what OK does. MSG_ON_SAVE reruns the save. MSG_ON_GRPSAVE returns to the groups tab.
    /// MSG_ON_ADDNEW_OK redirects to the user list with the stored key. MSG_STOP_SAVE redirects to
    /// the plain user list.
    /// </summary>
    private const string MSG_ON_GRPSAVE = "Msg_OnGroupSave";
    private const string MSG_ON_ADDNEW_OK = "Msg_OnAddNewOK";
    private const string MSG_STOP_SAVE = "Msg_StopSave";

    //Control to manage Email information  
    private const int USER_EMAIL_DISPLAY_NAME1 = 60051;
    /// <summary>
    /// Each value is compared with UdfDefinition.TypeId to find the user's three e-mail address
    /// fields and three display-name fields in a definition list. The primary address also lives in
    /// Details.EmailAddress, and on save it is copied into the address-1 field.
    /// </summary>
    private const int USER_EMAIL_DISPLAY_NAME2 = 60052;
    private const int USER_EMAIL_DISPLAY_NAME3 = 60053;
    private const int USER_EMAIL_ADDRESS1 = 60054;
    private const int USER_EMAIL_ADDRESS2 = 60055;
    private const int USER_EMAIL_ADDRESS3 = 60056;

    /// <summary>
    /// Result of CheckGroupUserPrivConflict. The save handler turns each conflict into a fixed pair
    /// of public and private entry privilege values and a message.
    /// </summary>
    private enum ConflictCode
    {
        NoConflict,
        PublicAllowanceConflict,
        PrivateAllowanceConflict
    }

    /// <summary>
    /// Set on the first request from the query string and the logged-in user's rights, then
    /// restored from ViewState on every postback. Nearly every handler branches on it, so it is
    /// only meaningful after Page_Load has run.
    /// </summary>
    private PageState m_State;
    /// <summary>
    /// The logged-in user, read from the session on every request. Its Rights decide Modify versus
    /// View and which tabs and buttons are enabled. The save handler replaces the session entry
    /// when the edited user is this same user.
    /// </summary>
    private Valraria.Data.User m_CurrentUser;
    /// <summary>
    /// Created anew in each Page_Load; the private licence wrappers below delegate to it and cannot
    /// be used before that point.
    /// </summary>
    private Valraria.License.LicenseControl m_LicenseCtrl = null;
    /// <summary>
    /// String resource manager taken from the session. Every caption, message, tab name and
    /// validator text on the page is looked up through it.
    /// </summary>
    private StrResourceMgr m_StrResMgr = null;
    #endregion

    /// <summary>
    /// Page_Load calls this on every request, before any tab is bound. Texts that handlers set
    /// later, such as a confirmation error in lblDelMsg, therefore last for one response only and
    /// are reset on the next postback.
    /// </summary>
    private void SetInterfaceStrings()
    {
        // Title color bar
        ((LeftPanelMenu)this.Master).SetTitle(m_StrResMgr.GetString(-1, "GEN_SECTION_TITLE_USER", true));

        SectionTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_SECTION_TITLE", true);

        // General tab
        btnUserGenSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        btnUserGenCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        lblNamePosition.Text = m_StrResMgr.GetString(-1, "FLD_USER_NAME_POS", true);
        lblUserId.Text = m_StrResMgr.GetString(-1, "FLD_USER_USERID", true);
        lblMrMs.Text = m_StrResMgr.GetString(-1, "FLD_USER_MRMS", true);
        lblFirstName.Text = m_StrResMgr.GetString(-1, "FLD_USER_FNAME", true);
        lblInitial.Text = m_StrResMgr.GetString(-1, "FLD_USER_INITIAL", true);
        lblLastName.Text = m_StrResMgr.GetString(-1, "FLD_USER_LNAME", true);
        lblSalution.Text = m_StrResMgr.GetString(-1, "FLD_USER_SALUTATION", true);
        lblDisplayName.Text = m_StrResMgr.GetString(-1, "FLD_USER_DISP_NAME", true);
        lblPosition.Text = m_StrResMgr.GetString(-1, "FLD_USER_POS", true);
        lblReportTo.Text = m_StrResMgr.GetString(-1, "FLD_USER_REPORT_TO", true);
        lblCompanyAddr.Text = m_StrResMgr.GetString(-1, "FLD_USER_CO_MAIN_ADDR", true);
        lblCompany.Text = m_StrResMgr.GetString(-1, "FLD_USER_CO", true);
        lblDept.Text = m_StrResMgr.GetString(-1, "FLD_USER_DEPT", true);
        lblDivision.Text = m_StrResMgr.GetString(-1, "FLD_USER_DIVISION", true);
        lblAddr1.Text = m_StrResMgr.GetString(-1, "FLD_USER_ADDR1", true);
        lblAddr2.Text = m_StrResMgr.GetString(-1, "FLD_USER_ADDR2", true);
        lblCityTown.Text = m_StrResMgr.GetString(-1, "FLD_USER_CITY_TOWN", true);
        lblStCoProv.Text = m_StrResMgr.GetString(-1, "FLD_USER_STATE_PROV", true);
        lblZip.Text = m_StrResMgr.GetString(-1, "FLD_USER_POSTCODE", true);
        lblCountry.Text = m_StrResMgr.GetString(-1, "FLD_USER_COUNTRY", true);
        lblInternet.Text = m_StrResMgr.GetString(-1, "GEN_USER_INTERNET_INFO", true);

        lblWebsite.Text = m_StrResMgr.GetString(-1, "FLD_USER_WEBSITE", true);

        lblPhones.Text = m_StrResMgr.GetString(-1, "FLD_USER_PHONE", true);

        lblSecurity.Text = m_StrResMgr.GetString(-1, "FLD_USER_SECURITY", true);
        rdbPublic.Text = m_StrResMgr.GetString(-1, "FLD_USER_PUBLIC", true);
        rdbPrivate.Text = m_StrResMgr.GetString(-1, "FLD_USER_PRIVATE", true);

        lblLogin.Text = m_StrResMgr.GetString(-1, "FLD_USER_MODULE_LOGIN", true);

        // Access tab
        Label5.Text = m_StrResMgr.GetString(-1, "GEN_USER_VIEW_ACCESS_SETTING", true);
        btnUserAR1Modify.Text = m_StrResMgr.GetString(-1, "GEN_USER_MODIFY_USER_ACCESS_SETTING", true);
        btnUserAR1Save.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        btnUserAR1Cancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

        Label6.Text = m_StrResMgr.GetString(-1, "GEN_USER_MODIFY_ACCESS_SETTING", true);
        ImageLinkButton1.Text = m_StrResMgr.GetString(-1, "GEN_USER_SAVE_SETTINGS", true);
        ImageLinkButton3.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

        // Groups and teams tab
        Label3.Text = m_StrResMgr.GetString(-1, "GEN_USER_ASSIGN_USER_TO_GRP", true);
        btnUserGTSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        btnUserGTCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        lblAvailable.Text = m_StrResMgr.GetString(-1, "GEN_USER_AVAILABLE_GRP_TEAM", true);
        lblMemberOf.Text = m_StrResMgr.GetString(-1, "GEN_USER_MEMBER_OF", true);

        // Windows user account tab
        Label2.Text = m_StrResMgr.GetString(-1, "GEN_USER_VIEW_WINDOWS_USER_ACOUNT", true);
        Label9.Text = m_StrResMgr.GetString(-1, "GEN_USER_VIEW_WINDOWS_USER_ACOUNT_EDIT", true);
        Label23.Text = m_StrResMgr.GetString(-1, "GEN_USER_VIEW_WINDOWS_USER_ACOUNT_EDIT_NOTE", true);
        lblWinUserName.Text = m_StrResMgr.GetString(-1, "GEN_USER_VIEW_WINDOWS_USER_ACOUNT_EDIT_LABEL", true);
        WinUserDeleteConfirmLabel2.Text = m_StrResMgr.GetString(-1, "GEN_USER_VIEW_WINDOWS_USER_ACOUNT_DEL_CONFIRM", true);
        WinUserDeleteYesButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_YES", true);
        WinUserDeleteNoButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO", true);
        ckWinUserEnabeld.Text = m_StrResMgr.GetString(-1, "GEN_USER_ENABLED", true);

        //user custom fields
        btnUserUdfSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        btnUserUdfCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

        //Buttons for Window tab
        btnUserWinAdd.Text = m_StrResMgr.GetString(-1, "GEN_BTN_ADD1", true);
        btnUserWinDelete.Text = m_StrResMgr.GetString(-1, "GEN_BTN_DEL", true);
        btnUserWinSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        btnUserWinCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        btnWinUserChangeSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        btnWinUserChangeCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

        Label7.Text = m_StrResMgr.GetString(-1, "GEN_USER_EDIT_PROP_SECURITY_GRP", true);
        ImageLinkButton2.Text = m_StrResMgr.GetString(-1, "GEN_USER_SAVE_SETTINGS", true);
        ImageLinkButton4.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

        // Security group properties tab
        lblUserGroupProp.Text = m_StrResMgr.GetString(-1, "GEN_USER_GRP_NAME_ID", true);
        lblUserGroupName.Text = m_StrResMgr.GetString(-1, "FLD_USER_NAME", true);
        lblUserGroupID.Text = m_StrResMgr.GetString(-1, "FLD_USER_ID", true);

        //Buttons for Window tab
        btnUserDistSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        btnUserDistCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

        //Buttons for message
        btnMsgOK.Text
            = btnMsgOk1.Text
            = m_StrResMgr.GetString(-1, "GEN_BTN_OK", true);

        // Remove and Add buttons
        btnGroupTeamRemove.Text = "<< " + m_StrResMgr.GetString(-1, "GEN_BTN_REMOVE", true);
        btnGroupTeamAdd.Text = m_StrResMgr.GetString(-1, "GEN_Add", true) + " >>";

        //time zone
        lblGenTimeZone.Text = m_StrResMgr.GetString(-1, "FLD_USER_GEN_TIMEZONE", true);
        lblGenTMRegion.Text = m_StrResMgr.GetString(-1, "FLD_USER_GEN_TM_REGION", true);

        lblGenTMUseDST.Text = m_StrResMgr.GetString(-1, "MSG_AutoAdjustDTS", true); 

        // Groups and teams tab - grids
        gdvGTAvailable.Columns[1].HeaderText = m_StrResMgr.GetString(-1, "FLD_TEAM_Name", true);
        gdvGTAvailable.Columns[2].HeaderText = m_StrResMgr.GetString(-1, "FLD_TEAM_Type", true);
        gdvGTMemberOf.Columns[1].HeaderText = m_StrResMgr.GetString(-1, "FLD_TEAM_Name", true);
        gdvGTMemberOf.Columns[2].HeaderText = m_StrResMgr.GetString(-1, "FLD_TEAM_Type", true);

        //Wind Auth grids
        gdvViewUserWinAuth.Columns[1].HeaderText = m_StrResMgr.GetString(-1, "GEN_COL_HEADER_NAME", true);
        gdvViewUserWinAuth.Columns[2].HeaderText = m_StrResMgr.GetString(-1, "GEN_TXT_STATUS", true);

        // Validator text
        this.vrfGeneralUserId.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_USER_EMPTY_USER_ID", true);
        this.vrfGeneralLastName.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_USER_EMPTY_LAST_NAME", true);
        this.vreGeneralUserIdInvalidate.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_USERID_INVALID_CHARACTERS", true);
        
        // The three confirmation prompts are reset on every request. The matching OK handlers
        // replace them with GEN_USER_DEL_ERROR when the typed word does not match.
        lblDelMsg.Text = m_StrResMgr.GetString(-1, "GEN_USER_DEL_MSG", true);
        lblDelMsgGroup.Text = m_StrResMgr.GetString(-1, "GEN_GROUP_DEL_MSG", true);
        lblDelMsgTeam.Text = m_StrResMgr.GetString(-1, "GEN_TEAM_DEL_MSG", true);
        btnDelOK.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK", true);
        btnDelOKTeam.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK", true);
        btnDelOKGroup.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK", true);
    }
    /// <summary>
    /// Page load handler
    /// </summary>
    /// <param name="sender">object</param>
    /// <param name="e">EventArgs</param>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Both session objects are read before SetInterfaceStrings, which needs the resource
        // manager, and before any rights test, which needs the logged-in user.
        m_CurrentUser = (Valraria.Data.User)Session["loggedInUser"];      
        m_StrResMgr = (StrResourceMgr)Session["StringResourceManager"];

        m_LicenseCtrl = new LicenseControl();
        // Interface strings
        this.SetInterfaceStrings();

        if (!IsPostBack)
        {
            // The address-book settings are read inside a pushed activation context that is popped
            // straight after the call. The same push/pop pairing wraps every other
            // ValrariaSession-level call on this page.
            IntPtr prevContext = ValrariaSession.PushActivationContext();

            var abSysSetting = ABMaster.ReadAbSystemSettings(LoginString);
            ValrariaSession.PopActivationContext(prevContext);

            // With TAPI formatting switched on, all four phone boxes get the same client-side
            // format function name.
            if (abSysSetting.TapiFormatPhoneNumber)
            {
                txtPhone1.ClientFormatMethod = txtPhone2.ClientFormatMethod = txtPhone3.ClientFormatMethod = txtPhone4.ClientFormatMethod = "PhoneEdit_TapiFormat";

            }
        }

        short queryFlag = (short)ValrariaCopyFlags.NONE;
        if (!IsPostBack)
        {
            // Get page state
            m_State = PageState.AddNew;
            // Defaults before the query string is read: add a blank new user, with no source key
            // and no copy flags.
            hdfUserKey.Value = "";
            hdfUserCopyFlag.Value = ((short)ValrariaCopyFlags.NONE).ToString();

            // Flag and Key must both be present for any refinement; otherwise the page stays a
            // plain add.
            if (Request.QueryString["Flag"] != null && Request.QueryString["Key"] != null)
            {
                // An "Add new" query must contain a "User" key
                if (new MxKey(Request.QueryString["Key"]).IsForObject("User"))
                {
                    // A key that names any other kind of object is ignored. hdfUserKey then stays
                    // empty and the page behaves as a plain add.
                    hdfUserKey.Value = Request.QueryString["Key"];
                }

                // Refine page state
                try
                {
                    // Flag is a bit set of ValrariaCopyFlags. When NEW_ITEM is clear and a user
                    // key is present, the key names an existing user to edit or view. Otherwise
                    // the flags are kept, and the page adds a new user, copying from the keyed
                    // user the parts whose bits are set: preferences, rights, details,
                    // groups/teams or UDFs.
                    queryFlag = System.Convert.ToInt16(Request.QueryString["Flag"]);
                    if ((queryFlag & (short)ValrariaCopyFlags.NEW_ITEM) == 0 && hdfUserKey.Value != "")
                    {
                        // Any one of the three conditions grants Modify. A user without UserModify
                        // or the other-users right can still edit their own record because of the
                        // key comparison.
                        if (m_CurrentUser.Rights.UserModify.Value								//	(a) if I may modify users or
                            || m_CurrentUser.Rights.AllowModifyOtherUsersGeneralInfo.Value		//	(b) if I may modify General info of other users or
                            || hdfUserKey.Value == m_CurrentUser.Key)							//	(c) if I am modifying my own general info
                        {
                            m_State = PageState.Modify;				// ... then I am allowed to modify this user.
                        }
                        else
                        {
                            m_State = PageState.View;				// ... else I can only look at this user.
                        }

                        // Editing or viewing an existing user never copies anything, so the stored
                        // flag is reset.
                        hdfUserCopyFlag.Value = ((short)ValrariaCopyFlags.NONE).ToString();
                    }
                    else											// No user key, or request for a new user.
                    {
                        hdfUserCopyFlag.Value = queryFlag.ToString();
                    }
                }
                catch (Exception)
                {
                    // A Flag that does not parse as a 16-bit integer stores the ERROR flag
                    // instead, and the state stays AddNew.
                    hdfUserCopyFlag.Value = ((uint)ValrariaCopyFlags.ERROR).ToString();
                }
            }

            // Set view state flag
            ViewState["PageState"] = m_State;
            // The postback branch below restores state and key only from ViewState, never from the
            // query string, so both must be stored here.
            ViewState["UserKey"] = hdfUserKey.Value;

            // Initial page tabs
            InitPageTabs();
            // Calling the tab handler directly selects the General view and sets the sub-title
            // before any data is bound.
            pgtUserPropTabs_TabClicked(
                this.pgtUserPropTabs, new Controls_PageTabs.Tab("General", "General"));

            // Create access classes once for the page
            Valraria.Data.UserAccess uac = CreateUserAccess();

            // Read back from the hidden field, so the copy logic below sees the flags actually
            // stored, including the reset value for Modify and View.
            queryFlag = System.Convert.ToInt16(hdfUserCopyFlag.Value);

            // Get current user data
            Valraria.Data.User copyUser = null;
            string timeZoneId="";
            bool autoAdjust = true; 
            Valraria.Data.User u = null;
            // For an existing user the stored time zone and auto-adjust flag are read. timeZoneId
            // stays empty when none is stored, and InitTab_UserGeneral then falls back to the
            // browser's offset.
            if (m_State != PageState.AddNew)
            {
                u = uac.GetUser(hdfUserKey.Value);
                TimeZoneInfo tmInfo = null;
                uac.GetUserTimeZoneInfo(u.Key, ref tmInfo, ref autoAdjust);
                if (tmInfo != null)
                    timeZoneId = tmInfo.Id;
            }
            else
            {
                // A new user starts empty. When a source key exists, each copy bit clones one
                // part. Copying preferences also takes the source's time zone and forces
                // auto-adjust on when the source has a zone.
                u = new Valraria.Data.User();
                if (hdfUserKey.Value != "")
                {
                    copyUser = uac.GetUser(hdfUserKey.Value);
                    if ((queryFlag & (short)ValrariaCopyFlags.PREFERENCES) != 0)
                    {
                        u.ClonePreferences(copyUser);

                        TimeZoneInfo tmrInfo = null;
                        uac.GetUserTimeZoneInfo(copyUser.Key, ref tmrInfo, ref autoAdjust);
                        if (tmrInfo != null)
                        {
                            timeZoneId = tmrInfo.Id;
                            autoAdjust = true;
                        }
                    }
                    if ((queryFlag & (short)ValrariaCopyFlags.RIGHTS) != 0)
                    {
                        u.CloneAccessSettings(copyUser);
                    }
                    if ((queryFlag & (short)ValrariaCopyFlags.DETAILS) != 0)
                    {
                        u.CloneDetailInfo(copyUser);
                    }
                }
            }

            // copyUser is passed on only when DETAILS is set; InitTab_UserGeneral then reads
            // licence states for the module grid under the source user's id.
            if (m_State == PageState.AddNew && (queryFlag & (short)ValrariaCopyFlags.DETAILS) != 0)
            {
                //copying General info
                InitTab_UserGeneral(u, copyUser, timeZoneId, autoAdjust);
            }
            else
            {
                //initiate UI but not copy.
                InitTab_UserGeneral(u, null, timeZoneId, autoAdjust);
            }
            InitTab_Udfs(u);
            
            // Rights shown in the modify control come from one of three places. Modify and View
            // use the user's own rights. A copy with RIGHTS uses the source user's rights.
            // Otherwise defaults are built from a fresh User with AllowPublicEntries turned on.
            Valraria.Data.RightList ur = null;
            if (m_State != PageState.AddNew)
            {
                ur = uac.GetUserRights(u.Key);
            }
            else if (hdfUserKey.Value != "" && (queryFlag & (short)ValrariaCopyFlags.RIGHTS) != 0)
            {
                ur = uac.GetUserRights(hdfUserKey.Value);
            }
            else
            {
                // Setting default user rights value
                // 1] Default allow for public
                u.Rights.AllowPublicEntries.Value = true;

                ur = u.Rights.ToCompoundRightList();
            }
            if(ur != null && ur.Count > 0)
            { 
                // The team edition hides the administrator role and the currency and system-table
                // privileges. Each removal steps i back by one so the item that slides into slot i
                // is still examined. For example, with [A, Admin, B], removing index 1 gives [A,
                // B], and i returns to 1 so B is checked.
                for(int i =0; i < ur.Count; i++)
                {
                    Right r = ur[i];
                    if(r is SecurityRole && ((SecurityRole)r).RightCode.ToString().ToUpper() == "ADMINISTRATOR")
                    {
                        if (Editions.IsTeamEdtion())
                        {
                            ur.Remove(i);
                            i--;
                        }
                    }
                    else if (r is SecurityPrivilege && ((SecurityPrivilege)r).RightCode.ToString().ToLower() == "allowmanagecurrrencies")
                    {
                        if (Editions.IsTeamEdtion())
                        {
                            ur.Remove(i);
                            i--;
                        }
                    }
                    else if (r is SecurityPrivilege && ((SecurityPrivilege)r).RightCode.ToString().ToLower() == "modifysystemtables")
                    {
                        if (Editions.IsTeamEdtion())
                        {
                            ur.Remove(i);
                            i--;
                        }
                    }
                }
            }
            InitTab_UserRights(u, ur);

            // Membership is read from the edited user, from the source user when GROUPSTEAMS is
            // set, or from nobody. With nobody, every group and team is listed as available.
            string sUserKey = null;
            if (m_State != PageState.AddNew)
            {
                sUserKey = u.Key;
            }
            else
            {
                if ((queryFlag & (short)ValrariaCopyFlags.GROUPSTEAMS) != 0 && hdfUserKey.Value != "")
                {
                    sUserKey = hdfUserKey.Value;
                }
                else
                {
                    sUserKey = null;
                }
            }
            InitTab_UserGroupsAndTeams(sUserKey);

            InitTab_WinAuth(u);

            InitTab_Distribution(u);
        }
        else // is Postback
        {
            // Postbacks do not rebind the tabs; grids and controls keep their content through
            // ViewState. Only state and key are restored here, which assumes the first request
            // stored PageState.
            m_State = (PageState)ViewState["PageState"];
            hdfUserKey.Value = (string)ViewState["UserKey"] ?? "";
        }

        // The sub-title is rebuilt on every request from whichever views are active.
        SetPageTitle();
    }

    #region User Message Box

    /// <summary>
    /// Set page title based on page state and selected view
    /// </summary>
    private void SetPageTitle()
    {
        // When the group-properties view is active, the title names that group, using the group
        // name box, instead of the user.
        if (mtvUserRoot.Views[mtvUserRoot.ActiveViewIndex] == vueGroupProps)
        {
            SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_PROP_FOR", true) + this.txtUserGroupName.Text;
        }
        else
        {
            string pageTitleText = "";
            if (m_State == PageState.AddNew)
            {
                pageTitleText = m_StrResMgr.GetString(-1, "GEN_USER_ADD_USER1", true);
            }
            else
            {
                pageTitleText = m_StrResMgr.GetString(-1, "GEN_USER_MODIFY_USER", true);
            }

            // Otherwise the active tab name is appended after " > ". For example, editing a user
            // on the access tab gives the GEN_USER_MODIFY_USER text, " > ", then the
            // GEN_TAB_ACCESS_RIGHT text. Views not listed here, such as the message view, leave
            // just the prefix.
            if (mtvUserProperties.Views[mtvUserProperties.ActiveViewIndex] == vueUserGeneral)
            {
                pageTitleText += " > " + m_StrResMgr.GetString(-1, "GEN_TAB_GENERAL_INF", true);
            }
            else if (mtvUserProperties.Views[mtvUserProperties.ActiveViewIndex] == vueUserUdfs)
            {
                pageTitleText += " > " + m_StrResMgr.GetString(-1, "GEN_TAB_UDF", true);
            }
            else if (mtvUserProperties.Views[mtvUserProperties.ActiveViewIndex] == vueUserAccessRights)
            {
                pageTitleText += " > " + m_StrResMgr.GetString(-1, "GEN_TAB_ACCESS_RIGHT", true);
            }
            else if (mtvUserProperties.Views[mtvUserProperties.ActiveViewIndex] == vueUserGroupsAndTeams)
            {
                pageTitleText += " > " + m_StrResMgr.GetString(-1, "GEN_TAB_GRPTEAM", true);
            }
            else if (mtvUserProperties.Views[mtvUserProperties.ActiveViewIndex] == vueDistributions)
            {
                pageTitleText += " > " + m_StrResMgr.GetString(-1, "GEN_TXT_MAXEX", true);
            }
            else if (mtvUserProperties.Views[mtvUserProperties.ActiveViewIndex] == vueUserWinAuth)
            {
                pageTitleText += " > " + m_StrResMgr.GetString(-1, "GEN_LOGIN_WINDOW_AUTH", true);
            }

            SectionSubTitle.Text = pageTitleText;
        }
    }


    #endregion

    #region Messaging

    /// <summary>
    /// Returns how many users currently hold the licence for this module and prefix. Save and bind
    /// code compare it with the seat count from GetInstalledLicenseCount.
    /// </summary>
    private int GetEnabledLicenseCount(string LoginString, Valraria.License.LicenseType moduleId, string modulePrefix)
    {
        return m_LicenseCtrl.GetEnabledLicenseCount(LoginString, moduleId, modulePrefix);
    }

    /// <summary>
    /// True when the given user id already holds the module licence. The save path uses it to let a
    /// user keep a seat in a module that is full.
    /// </summary>
    private bool CheckUserLicense(string LoginString, string userID, Valraria.License.LicenseType moduleId, string modulePrefix)
    {

        return m_LicenseCtrl.CheckUserLicense(LoginString, userID, moduleId, modulePrefix);
    }

    /// <summary>
    /// Grants the user's licence for one module when bEnable is true, and revokes it otherwise.
    /// </summary>
    private void UpdateUserLicense(string LoginString, string UserId, LicenseType moduleId, string modulePrefix, bool bEnable)
    {
        m_LicenseCtrl.UpdateUserLicense(LoginString, UserId, moduleId, modulePrefix, bEnable);
    }

    /// <summary>
    /// Count of enabled users for a licence type. Callers pass MaxMisc to get the overall user
    /// count that GetMaxModuleInstalledLicenseCount limits.
    /// </summary>
    private int GetEnabledUsersCount(string LoginString, Valraria.License.LicenseType moduleId)
    {
        return m_LicenseCtrl.LicenseManagerGetEnabledUsers(LoginString, moduleId);
    }

    /// <summary>
    /// True for the built-in ids MASTER, EMAILUSER and WEBUSER, compared ignoring case after
    /// trimming, so " webuser " matches. These ids skip the licence pre-check on save and always
    /// keep an enabled module licence. sUserId must not be null, because Trim is called on it.
    /// </summary>
    private bool IsIgnoreUser(string sUserId)
    {
        return (string.Compare(sUserId.Trim(), "MASTER", true) == 0
                    || string.Compare(sUserId.Trim(), "EMAILUSER", true) == 0
                    || string.Compare(sUserId.Trim(), "WEBUSER", true) == 0);
    }

    // Save user.
    protected void btnUserSave_Click(object sender, System.EventArgs e)
    {
        // Nothing can be saved in View state. This handler also runs from the message box's OK
        // button, with a null sender.
        if (m_State == PageState.View)
        {
            return;
        }

        //Check all emails filled
        bool err = false;

        // The primary address is required. Only one of the two checks below can fail for a given
        // value, because the format check runs only on non-empty text.
        if (txtEmail1.Text.Trim().Equals(""))
        {
            this.emlGeneral.IsValid = false;
            this.vrfGeneralEmail.IsValid = false;
            this.vrfGeneralEmail.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_USER_EMPTY_EMAIL_ADDRESS", true);
            err = true;
        }
         //All emails filled, check now they are non-duplicate
        if (txtEmail1.Text.Trim() != "")
        {
            // The pattern is not anchored, so a match anywhere in the trimmed text is enough to
            // pass.
            if (!Regex.Match(txtEmail1.Text.Trim(), "\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*").Success)
            {
                this.lblStar.Visible = true;
                this.emlGeneral.IsValid = false;
                this.emlGeneral.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_USER_NEW_USER_EMAIL_INVALID", true);
                err = true;
            }
        }

        // On a validation error, the General tab is forced active so the validator messages can be
        // seen, and the title is rebuilt to match.
        if (err)
        {
            string pageTitleText = "";
            if (m_State == PageState.AddNew)
            {
                pageTitleText = m_StrResMgr.GetString(-1, "GEN_USER_ADD_USER1", true);
            }
            else
            {
                pageTitleText = m_StrResMgr.GetString(-1, "GEN_USER_MODIFY_USER", true);
            }
            pageTitleText += " > " + m_StrResMgr.GetString(-1, "GEN_TAB_GENERAL_INF", true);
            this.SectionSubTitle.Text = pageTitleText;

            this.mtvUserProperties.SetActiveView(vueUserGeneral);
            pgtUserPropTabs.SetActiveTab("General");

            return;
        }

        // Create UserAccess object
        Valraria.Data.UserAccess uac = CreateUserAccess();

        // Check no more than one user with the same e-mail address
        if (!GetModuleLoginValue(Valraria.License.LicenseType.HostedCloud) &&
            GetModuleLoginValue(Valraria.License.LicenseType.Portal))
        {
            // The duplicate-address check runs only when the HostedCloud row in the licence grid
            // is not enabled and the Portal row is. Addresses are compared ignoring case, against
            // the trimmed typed value. When editing, the user with the same UserId is skipped so
            // the user's own stored address does not count.
            bool isSameAddr = false;
            UserList userlistExceptCurrentUser = uac.ReadListLight();
            if (userlistExceptCurrentUser != null && userlistExceptCurrentUser.Count > 0)
            {
                Valraria.Data.User currentUser = null;
                if (m_State != PageState.AddNew)
                {
                    // The edited user is read again from the store to get its UserId for the skip
                    // test.
                    currentUser = uac.GetUser(hdfUserKey.Value);
                    foreach (Valraria.Data.User listUser in userlistExceptCurrentUser)
                    {
                        if (listUser.UserId.Value != currentUser.UserId.Value)
                        {
                            if (listUser.Details.EmailAddress.Value.ToLowerInvariant() == txtEmail1.Text.Trim().ToLowerInvariant())
                            {
                                isSameAddr = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    foreach (Object o in userlistExceptCurrentUser)
                    {
                        if (((Valraria.Data.User)o).Details.EmailAddress.Value.ToLowerInvariant() == txtEmail1.Text.Trim().ToLowerInvariant())
                        {
                            isSameAddr = true;
                            break;
                        }
                    }
                }
            }

            if (isSameAddr)
            {
                this.vcmGeneral.IsValid = false;
                this.vcmGeneral.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_USER_DUPLICATED_EMAIL", true);
                string pageTitleText = "";
                if (m_State == PageState.AddNew)
                {
                    pageTitleText = m_StrResMgr.GetString(-1, "GEN_USER_ADD_USER1", true);
                }
                else
                {
                    pageTitleText = m_StrResMgr.GetString(-1, "GEN_USER_MODIFY_USER", true);
                }
                pageTitleText += " > " + m_StrResMgr.GetString(-1, "GEN_TAB_GENERAL_INF", true);
                this.SectionSubTitle.Text = pageTitleText;

                pgtUserPropTabs.SetActiveTab("General");
                this.mtvUserProperties.SetActiveView(vueUserGeneral);
                return;
            }
        }

        // Licence pre-check, skipped for the built-in ids. It may switch module drop-downs to
        // Disabled and stop the save with a message that lists the modules over their limit.
        if (!IsIgnoreUser(txtUserId.Text))
        {


            string limsg = null;

            // bMeetMax is true while the overall enabled-user count is below the MaxMisc limit. At
            // exactly the limit, an existing user who already holds any listed module licence
            // still counts as within it, since saving them adds no new enabled user.
            int nMaxModulesMax = GetMaxModuleInstalledLicenseCount();

            int activeUsers = GetEnabledUsersCount(LoginString, LicenseType.MaxMisc);
            Boolean bMeetMax = (activeUsers < nMaxModulesMax);

            bool isCurUserLicensed = false;
            if (!bMeetMax && activeUsers == nMaxModulesMax && m_State != PageState.AddNew)
            {
                foreach (GridViewRow row in this.gdvLicModules.Rows)
                {
                    LicenseType moduleId = (LicenseType)System.Convert.ToInt32(((HiddenField)row.FindControl("hdfLicModuleId")).Value);
                    string modulePrefix = ((HiddenField)row.FindControl("hdfLicPrefix")).Value;
                    if (CheckUserLicense(LoginString, txtUserId.Text.Trim(), moduleId, modulePrefix))
                    {
                        bMeetMax = true;
                        break;
                    }
                }
            }

            {
                bool hasMobilePack = false;
                // Every row except HostedCloud that is marked Enabled is checked against its own
                // seat count. A new seat needs active+1 <= max; a seat the user already holds
                // needs active <= max. With max 5 and active 5, an unlicensed user fails, the row
                // is switched to Disabled and its name is added to the message, while a licensed
                // user passes.
                foreach (GridViewRow row in this.gdvLicModules.Rows)
                {
                    LicenseType moduleId = (LicenseType)System.Convert.ToInt32(((HiddenField)row.FindControl("hdfLicModuleId")).Value);
                    string modulePrefix = ((HiddenField)row.FindControl("hdfLicPrefix")).Value;
                    if ((moduleId == LicenseType.MaxMobileSync) || (moduleId == LicenseType.MaxSmartConnect))
                    {
                        hasMobilePack = true;
                    }
                    if (moduleId != LicenseType.HostedCloud)
                    {
                        int nMaxModule = GetInstalledLicenseCount(moduleId, modulePrefix);
                        int activeModuleUsers = GetEnabledLicenseCount(LoginString, moduleId, modulePrefix);

                        DropDownList ddlEnabled = (DropDownList)row.FindControl("ddlLicEnabled");
                        bool bAlreadyLicensed = false;
                        if (m_State != PageState.AddNew)
                        {
                            bAlreadyLicensed = CheckUserLicense(LoginString, txtUserId.Text.Trim(), moduleId, modulePrefix);
                        }

                        //max license
                        if (ddlEnabled.SelectedIndex == 0)                  //if enabled
                        {

                            isCurUserLicensed = true;
                            // isCurUserLicensed records that at least one module was requested,
                            // which decides whether the combined message below is added.
                            if ((activeModuleUsers + 1 <= nMaxModule && !bAlreadyLicensed) ||
                                (activeModuleUsers <= nMaxModule && bAlreadyLicensed))
                            {
                                //enble
                                if (!bMeetMax)
                                {
                                    ddlEnabled.SelectedIndex = 1;
                                }
                            }
                            else
                            {
                                //disable
                                ddlEnabled.SelectedIndex = 1;

                                string sModuleName = ((Label)row.FindControl("lblModuleName")).Text;
                                // The trailing colon added for display in BindLicenseModules is
                                // stripped before the name goes into the message.
                                sModuleName = (sModuleName.EndsWith(":")) ? sModuleName.Substring(0, sModuleName.Length - 1) : sModuleName;

                                // The format receives the message built so far as its first
                                // argument and the module name as its second, so each over-limit
                                // module extends the same text.
                                limsg = string.Format(m_StrResMgr.GetString(-1, "MSG_USER_TooManyEnabledUsers_1", true), limsg, sModuleName);
                            }
                        }
                    }
                }

                // When the overall limit blocks a user who asked for at least one module, a
                // combined message wraps the per-module text. Its wording depends on whether a
                // mobile module row is present.
                if (!bMeetMax && isCurUserLicensed)                       //cannot meet max limit
                {
                    if (hasMobilePack)
                    {
                        limsg = string.Format(m_StrResMgr.GetString(-1, "MSG_USER_TooManyEnabledUsersCombined", true), limsg);
                    }
                    else
                    {
                        limsg = string.Format(m_StrResMgr.GetString(-1, "MSG_USER_TooManyEnabledUsersCombinedNoMobile", true), limsg);
                    }
                }


                // Any message stops the save and shows the message view. Its OK button reruns this
                // handler with the form as it now stands, including the drop-downs switched to
                // Disabled above.
                if (!string.IsNullOrEmpty(limsg))
                {
                    this.ShowMessage(MSG_ON_SAVE, "", limsg);
                    return;
                }
            }
        }


        ///////////////////////////////////

        if (m_State == PageState.AddNew)
        {
            // Server-side repeats of the required-field checks for a new user, reported through
            // the message box using the validators' texts.
            if (txtUserId.Text.Trim().Length == 0)
            {
                this.ShowMessage(MSG_ON_SAVE, "", this.vrfGeneralUserId.ErrorMessage);
                return;
            }

            if (txtLastName.Text.Trim().Length == 0)
            {
                this.ShowMessage(MSG_ON_SAVE, "", this.vrfGeneralLastName.ErrorMessage);
                return;
            }
        }

        if (m_State == PageState.AddNew)
        {
            // The whole user id must match: a letter first, then letters, digits, $, # or _. The
            // match must start at index 0 and cover the full length. "AB_1" passes; "1AB" fails
            // because the match starts at 1, and "AB-1" fails because the match covers only 2 of 4
            // characters.
            Regex reg0 = new Regex(@"[A-Za-z][$#_A-Za-z0-9]*");
            Match m0 = reg0.Match(this.txtUserId.Text);
            if (!m0.Success || (m0.Index != 0) || (m0.Length != this.txtUserId.Text.Length))
            {
                this.ShowMessage(MSG_ON_SAVE, "", this.vreGeneralUserIdInvalidate.ErrorMessage);
                return;
            }
        }

        // UPDATE EXISTING USER
        Valraria.Data.User u = null;
        // Holds the generated password of a new user so the success message can show it.
        string backupPassword = null;
        try
        {
            //add UDF
            u = null;
            // GetTabData_UserEmails fills these with e-mail UDF fields, split by whether a stored
            // value already exists. They are written after the user row is stored, because the UDF
            // calls need u.Key.
            List<MxField> udfValuesToUpdate = new List<MxField>();
            List<MxField> udfValuesToInsert = new List<MxField>();

            if (m_State != PageState.AddNew)
            {
                //User Update
                u = uac.GetUser(hdfUserKey.Value);
                GetTabData_UserGeneral(u);
                GetTabData_UserEmails(u, ref udfValuesToUpdate, ref udfValuesToInsert);

                // Updates the user row. The e-mail UDFs collected above follow, existing ones
                // updated and new ones inserted.
                uac.Update(u);

                // New added UDF may be stored in two seperate lists, one for inserting another one for updating
                UdfAccess udfa = CreateDetailFieldAccess();

                foreach (MxField field in udfValuesToUpdate)
                {
                    udfa.Update(field, u.Key);
                }

                foreach (MxField field in udfValuesToInsert)
                {
                    udfa.Insert(field, u.Key);
                }
            }
            else
            {
                // ADD NEW USER
                Valraria.Data.User copyUser = null;
                // A new user is built from the form. Any copy from a source user is repeated
                // below, because the User object built on the first request is not kept across
                // postbacks.
                u = new Valraria.Data.User();
                GetTabData_UserGeneral(u);
                GetTabData_UserEmails(u, ref udfValuesToUpdate, ref udfValuesToInsert);
                // Fill with sensible data for new users:
                //      - Workdays run from 8 to 5
                //      - Hotlist filter should be setup for current user, with wildcard (*) as the default.
                u.Calendar.WorkingHoursFrom.Value = 16;
                u.Calendar.WorkingHoursTo.Value = 34;

                if (hdfUserKey.Value != "")
                {
                    copyUser = uac.GetUser(hdfUserKey.Value);
                    // Only preferences and access settings are cloned here; details were already
                    // placed into the form on the first request and come back through
                    // GetTabData_UserGeneral.
                    if ((System.Convert.ToInt16(hdfUserCopyFlag.Value) & (short)ValrariaCopyFlags.PREFERENCES) != 0)
                    {
                        u.ClonePreferences(copyUser);
                    }
                    if ((System.Convert.ToInt16(hdfUserCopyFlag.Value) & (short)ValrariaCopyFlags.RIGHTS) != 0)
                    {
                        u.CloneAccessSettings(copyUser);
                    }
                } // end cloning

                u.Calendar.EmailAppointmentNotification.Value = 2;

                u.Calendar.UserBusy.Value = "*";										// with wildcard (filter for all API calls)
                u.Calendar.HotlistUserBusy.Value = "*";                                 // with wildcard (filter for Minder calls)
                u.Calendar.HotlistUserModify.Value = "*";								// with wildcard (filter for Minder calls)

                u.Calendar.IncludeAbsInEmailReminders.Value = true;
                u.Calendar.IncludeiCalAttachment.Value = true;

                // The insert is bracketed by OperationStart and OperationEnd, with the operation
                // id that OperationStart returns.
                string Operation = ABMaster.OperationStart(LoginString);
                uac.Insert(u);
                ABMaster.OperationEnd(LoginString, Operation);
                // The password is set as administrator inside a pushed activation context, popped
                // right after the call. A failure throws MxUserChangePasswordException, which the
                // generic catch below shows on the General tab; the user row inserted above is
                // already stored by then.
                IntPtr prevContext = ValrariaSession.PushActivationContext();
                bool UseNtAuthentication = (bool)Session["USE_NT_AUTHENTICATION"];
                TokenManager tmgr = ValrariaSession.GetTokenManager(UseNtAuthentication, System.Web.HttpContext.Current.Application);
                string instance = SessionVars.GetAddressBookWSName(Session);
                string loggedInDb = uac.GetLoggedInDbServer();
                // Assign password to new user
                backupPassword = GeneratePassword.GenerateSecurePassword(10);
                bool okay = LoginManagerSQL.ChangePasswordAsAdmin(tmgr, instance, loggedInDb, u.UserId.Value,
                        backupPassword, true, UseNtAuthentication);
                ValrariaSession.PopActivationContext(prevContext);
                if (!okay)
                {
                    throw new MxUserChangePasswordException();
                }
                // Save UDF

                UdfAccess udfa = CreateDetailFieldAccess();

                foreach (MxField field in udfValuesToUpdate)
                {
                    udfa.Update(field, u.Key);
                }

                foreach (MxField field in udfValuesToInsert)
                {
                    udfa.Insert(field, u.Key);
                }

                // Copying preferences also copies the source user's two notification rules,
                // re-owned by the new user. A rule the source does not have is skipped.
                if ((System.Convert.ToInt16(hdfUserCopyFlag.Value) & (short)ValrariaCopyFlags.PREFERENCES) != 0)
                {
                    MonitoringRuleAccess mda = CreateNotificationRuleAccess();
                    MonitoringRule m1 = mda.Read(copyUser.Key, MonitoringRuleType.NotifyOnScheduling);
                    if (m1 != null)
                    {
                        m1.Owner.Value = u.Key;
                        mda.Insert(m1);
                    }
                    MonitoringRule m2 = mda.Read(copyUser.Key, MonitoringRuleType.NotifyOnServer);
                    if (m2 != null)
                    {
                        m2.Owner.Value = u.Key;
                        mda.Insert(m2);
                    }
                }
                // With the UDF bit, every UDF value of the source user is inserted for the new
                // user. Otherwise only yes/no-style definitions get a value: the first option
                // marked Default. A definition with no default option gets no value.
                if ((System.Convert.ToInt16(hdfUserCopyFlag.Value) & (short)ValrariaCopyFlags.UDF) != 0)
                {
                    UdfAccess uda = CreateUdfAccess();
                    foreach (UdfDefinition ud in uda.ReadUdfDefinitionAndUdfList(hdfUserKey.Value, false))
                    {
                        uda.Insert(ud.Field, u.Key);
                    }
                }
                else
                {
                    UdfAccess uda = CreateUdfAccess();
                    foreach (UdfDefinition ud in uda.ReadUdfDefinitionList(u.Key))
                    {
                        if (ud.YesNoStyle)
                        {
                            MxTable field = (MxTable)ud.NewEmptyField(false);
                            foreach (Option o in ud.Items)
                            {
                                if (o.Default)
                                {
                                    field.Items.Add(o);
                                    break;
                                }
                            }
                            if (0 < field.Items.Count)
                            {
                                uda.Insert(field, u.Key);
                            }
                        }
                    }
                }
                // The copied settings are the source user's per-user settings, those with TaskCode
                // equal to its user id, except column setup and the IMAP and SMTP credentials.
                // Each one is retargeted to the new user id and inserted only when no setting with
                // the same application, task, key and sub-key exists yet.
                if ((System.Convert.ToInt16(hdfUserCopyFlag.Value) & (short)ValrariaCopyFlags.PREFERENCES) != 0)
                {
                    ConfigSettingAccess csa = CreateConfigSettingAccess();
                    ConfigSettingList csCopyList = csa.ReadList(MxSearchString.MakeAND(MxSearchString.MakeEQ("TaskCode", copyUser.UserId.Value),
                                                                                       MxSearchString.MakeAND(new string[] { MxSearchString.MakeNEQ("KeyCode", "Column Setup"),
                                                                                                                             MxSearchString.MakeNEQ("KeyCode", "ImapCredential"),
                                                                                                                             MxSearchString.MakeNEQ("KeyCode", "SmtpCredential"),
                                                                                                                           }
                                                                                                                          )
                                                                                      ));
                    foreach(ConfigSetting csc in csCopyList)
                    {
                        csc.TaskCode.Value = u.UserId.Value;
                        var csSrchItem = csa.GetConfigSetting(csc.ApplicationCode.Value, csc.TaskCode.Value, csc.KeyCode.Value, csc.SubKeyCode.Value);
                        if (null == csSrchItem)
                        {
                            csa.Insert(csc);
                        }
                    }
                }
                else
                {
                    // Without a preferences copy, two default settings are created for the new
                    // user: hotlist option filters, and EMAIL_DEFAULT_SEPARATELY with integer
                    // value 1.
                    ConfigSettingAccess csa = CreateConfigSettingAccess();
                    ConfigSetting cef1 = new ConfigSetting();
                    cef1.ApplicationCode.Value = "";
                    cef1.TaskCode.Value = u.UserId.Value;
                    cef1.KeyCode.Value = "Hotlist";
                    cef1.SubKeyCode.Value = "OptionFilters";
                    cef1.IntegerValue.Value = 0;
                    cef1.StringValue.Value = "CompleteTask_False;CarryForwardTask_True;MyTask_false;ShowApp_false;CompleteApp_False;CarryForwardApp_False";
                    csa.Insert(cef1);
                    ConfigSetting cef3 = new ConfigSetting();
                    cef3.ApplicationCode.Value = "";
                    cef3.TaskCode.Value = u.UserId.Value;
                    cef3.KeyCode.Value = "EMAIL_DEFAULT_SEPARATELY";
                    cef3.SubKeyCode.Value = "";
                    cef3.IntegerValue.Value = 1;
                    cef3.StringValue.Value = "";
                    csa.Insert(cef3);
                }
            }

            //Save Module login
            foreach (GridViewRow row in this.gdvLicModules.Rows)
            {
                // Licence grants for every module row, for both new and existing users. The seat
                // count is lowered to the MAX_HOSTED_USERS system setting when that is smaller.
                // With max 5 and active 5, an unlicensed user's request is stored as disabled and
                // a licensed user keeps the seat. Built-in ids are always enabled, and rows set to
                // Disabled revoke the licence.
                LicenseType moduleId = (LicenseType)System.Convert.ToInt32(((HiddenField)row.FindControl("hdfLicModuleId")).Value);
                string modulePrefix = ((HiddenField)row.FindControl("hdfLicPrefix")).Value;

                int nMaxModule = GetInstalledLicenseCount(moduleId, modulePrefix);
                int activeModuleUsers = GetEnabledLicenseCount(LoginString, moduleId, modulePrefix);
                ConfigSettingList csList = ABMaster.CreateConfigSettingAccess(this.LoginString).ReadList(MxSearchString.MakeEQ("KeyCode", "MAX_HOSTED_USERS"), (int)ConfigSettingType.SYSTEM);
                if (csList.Count > 0 && csList[0].IntegerValue.Value < nMaxModule)
                {
                    nMaxModule = csList[0].IntegerValue.Value;
                }

                bool bAlreadyLicensed = CheckUserLicense(LoginString, u.UserId.Value, moduleId, modulePrefix);
                if (((DropDownList)row.FindControl("ddlLicEnabled")).SelectedIndex == 0)                   //if enabled
                {
                    if ((activeModuleUsers < nMaxModule && !bAlreadyLicensed) ||
                        (activeModuleUsers <= nMaxModule && bAlreadyLicensed) || IsIgnoreUser(u.UserId.Value))
                    {
                        //can enable
                        UpdateUserLicense(LoginString, u.UserId.Value, moduleId, modulePrefix, true);
                    }
                    else
                    {
                        //cannot enable
                        UpdateUserLicense(LoginString, u.UserId.Value, moduleId, modulePrefix, false);
                    }
                }
                else
                {
                    UpdateUserLicense(LoginString, u.UserId.Value, moduleId, modulePrefix, false);
                }
            }

            /**
             * Save groups and teams
             */
            TeamAccess ta = CreateTeamAccess();

            GroupAccess ga = CreateGroupAccess();

            // Current memberships come from the store: every team and every system group is tested
            // with IsMemberOf for this user.
            TeamList cur_teams = new TeamList();
            GroupList cur_groups = new GroupList();

            foreach (Valraria.Data.Team tm in ta.ReadList())
            {
                if (ta.IsMemberOf(tm.Key, u.Key))
                {
                    cur_teams.Add(tm);
                }
            }
            foreach (Group grp in ga.GetSystemGroupList())
            {
                if (ga.IsMemberOf(grp.Key, u.Key))
                {
                    cur_groups.Add(grp);
                }
            }

            // The Member-of grid is compared with the current memberships. A grid row that matches
            // a current membership removes it from cur_teams or cur_groups; a row with no match is
            // queued to add. Whatever remains in the cur lists is then removed. For example,
            // current groups {A, B} and grid {B, C}: B matches, C is added, A is removed.
            ArrayList teamsToAdd = new ArrayList();
            ArrayList groupsToAdd = new ArrayList();
            foreach (GridViewRow gvr in this.gdvGTMemberOf.Rows)
            {
                int gtType = System.Convert.ToInt16(((HiddenField)gvr.FindControl("hdfGTMemberItemType")).Value);
                string gtKey = ((HiddenField)gvr.FindControl("hdfGTMemberItemKey")).Value;
                bool gtFound = false;
                if (gtType == (short)GroupTeamType.Security)
                {
                    for (int i = 0; i < cur_groups.Count; ++i)
                    {
                        if (cur_groups[i].Key == gtKey)
                        {
                            gtFound = true;
                            cur_groups.Remove(i);
                            break;
                        }
                    }
                }
                else	// team
                {
                    for (int i = 0; i < cur_teams.Count; ++i)
                    {
                        if (cur_teams[i].Key == gtKey)
                        {
                            gtFound = true;
                            cur_teams.Remove(i);
                            break;
                        }
                    }
                }
                if (!gtFound)
                {
                    if (gtType == (short)GroupTeamType.Security)
                    {
                        groupsToAdd.Add(gtKey);
                    }
                    else
                    {
                        teamsToAdd.Add(gtKey);
                    }
                }
            }

            // Removals run before additions. Teams are added with the whole user object, groups
            // with the key only.
            foreach (Valraria.Data.Team t in cur_teams)
            {
                ta.RemoveTeamMember(t.Key, u.Key);
            }

            foreach (Group g in cur_groups)
            {
                ga.RemoveGroupMember(g.Key, u.Key);
            }

            foreach (string team_key in teamsToAdd)
            {
                ta.AddTeamMember(team_key, u);
            }

            // group privilege conflicts

            bool bPublicAllowanceConflict = false;
            bool bPrivateAllowanceConflict = false;

            // For each added security group, the conflict check compares the group's entry
            // privileges with the user's settings in the rights control. The two flags remember
            // whether any added group produced each kind of conflict.
            bool hasGroupsToAdd = groupsToAdd.Count > 0;
            foreach (string group_key in groupsToAdd)
            {
                ga.AddGroupMember(group_key, u.Key);

                ConflictCode code = CheckGroupUserPrivConflict(group_key);

                if (code == ConflictCode.PublicAllowanceConflict)
                {
                    bPublicAllowanceConflict = true;
                }
                else if (code == ConflictCode.PrivateAllowanceConflict)
                {
                    bPrivateAllowanceConflict = true;
                }
            }




            // A new user gets the rights set in the modify control only now, after the insert gave
            // it a key. For an existing user, SaveRights writes rights directly from the access
            // tab.
            if (m_State == PageState.AddNew)
            {
                // Assign current user rights to new user.
                Valraria.Data.RightList rlist = ucUserRightsModify.GetSecurityRightList();
                uac.UpdateUserRights(u.Key, rlist);
            }

            if (m_State == PageState.AddNew)
            {
                // Windows logins collected in the session while adding are written under the new
                // user id, and the session list is cleared.
                WinUsersChangeSaveWithNewUser(u.UserId.Value);
            }

            // The time zone is saved for both new and existing users, from the region list and the
            // DST box.
            uac.UpdateUserTimeZoneInfo(u.Key, ddlGenTMRegion.SelectedValue, ckGenTMUseDST.Checked);

            // Refresh data for the logged-in user.
            if (m_CurrentUser.Key == u.Key)
            {
                Session["loggedInUser"] = u;
            }

            // A new user gets a message with the upper-cased id and the generated password, or a
            // Windows-authentication notice when NT authentication is in use. OK then redirects to
            // the list with the new key.
            if (m_State == PageState.AddNew)
            {
                string msg = string.Format(m_StrResMgr.GetString(-1, "MSG_USER_NEW_USER_PASSWORD", true), this.txtUserId.Text.ToUpper(), backupPassword);
                if ((bool)Session["USE_NT_AUTHENTICATION"] == true)
                {
                    msg = m_StrResMgr.GetString(-1, "MSG_USER_NEW_USER_WINDOWS", true);
                }
                this.ShowMessage(MSG_ON_ADDNEW_OK, u.Key, msg);
            }
            else
            {
                string msg = "";
                // For an existing user with groups added, a public conflict sets public entries to
                // Allow and private to Disallow, a private conflict does the reverse, and a
                // message is shown. With no conflict, or with no groups added, the page redirects
                // to the users list.
                if (hasGroupsToAdd)
                {
                    if (bPublicAllowanceConflict)
                    {
                        // show message
                        msg = m_StrResMgr.GetString(-1, "MSG_USER_ADDGRP_PRIVATECONFLICT", true);
                        UpdatePrivilegeList(uac, u.Key, RightValues.Allow, RightValues.Disallow);
                    }
                    else if (bPrivateAllowanceConflict)
                    {
                        // show message
                        msg = m_StrResMgr.GetString(-1, "MSG_USER_ADDGRP_PUBLICCONFLICT", true);
                        UpdatePrivilegeList(uac, u.Key, RightValues.Disallow, RightValues.Allow);
                    }
                    else
                    {
                        Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/Users.aspx?CID=user&CurrentKey=" + u.Key);
                    }

                    this.ShowMessage(MSG_ON_ADDNEW_OK, u.Key, msg);
                }
                else
                {
                    Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/Users.aspx?CID=user&CurrentKey=" + u.Key);
                }
            }
            // After a successful add, ViewState switches to Modify with the new key. A later
            // postback on this page then edits the stored user instead of inserting it again.
            if (m_State == PageState.AddNew)
            {
                // Switch page to "Modify State" after successfully adding a new user
                ViewState["PageState"] = PageState.Modify;
                hdfUserKey.Value = u.Key;
                ViewState["UserKey"] = u.Key;
            }
        }
        catch (MxDupKeyInsertException)
        {
            // A duplicate user id arrives as MxDupKeyInsertException and is shown on the General
            // tab, with the trimmed id filled into the message.
            this.vcmGeneral.IsValid = false;
            this.vcmGeneral.ErrorMessage = string.Format(m_StrResMgr.GetString(-1, "MSG_USER_EXISIT", true), this.txtUserId.Text.Trim());

            pgtUserPropTabs.SetActiveTab("General");
            this.mtvUserProperties.SetActiveView(vueUserGeneral);
        }
        catch (Exception ex)
        {
            // Any other failure shows its message on the General tab. Work already stored before
            // the failure is left as it is.
            this.vcmGeneral.IsValid = false;
            this.vcmGeneral.ErrorMessage = ex.Message;

            pgtUserPropTabs.SetActiveTab("General");
            this.mtvUserProperties.SetActiveView(vueUserGeneral);
        }

    }

    /// <summary>
    /// Sets AllowPublicEntries and AllowPrivateEntries in the modify control's privilege list to
    /// the given values, then stores that list for userKey. Other privileges are stored as the
    /// control holds them.
    /// </summary>
    private void UpdatePrivilegeList(UserAccess ua, string userKey, RightValues publicVal, RightValues privateVal)
    {
        RightList plist = ucUserRightsModify.GetSecurityPrivilegeList();
        foreach (SecurityPrivilege p in plist)
        {
            if (p.RightCode == RightCodePrivileges.AllowPublicEntries)
            {
                p.Access = publicVal;
            }
            if (p.RightCode == RightCodePrivileges.AllowPrivateEntries)
            {
                p.Access = privateVal;
            }
        }
        ua.UpdateUserRights(userKey, plist);
    }

    /// <summary>
    /// Checks whether the group being added conflicts with user privileges.
    /// </summary>
    /// <param name="sGroupKey"></param>
    /// <returns></returns>
    private ConflictCode CheckGroupUserPrivConflict(string sGroupKey)
    {
        // A privilege missing from the user's list counts as Disallow. A conflict arises when the
        // group disallows one kind of entry and the user already disallows the other. A group
        // disallowing public entries with a user disallowing private ones gives
        // PrivateAllowanceConflict; the mirror case gives PublicAllowanceConflict. The first
        // conflict found while walking the group's list is returned.
        RightList userPrivs = ucUserRightsModify.GetSecurityPrivilegeList();
        bool bUserPublicDisallow = true;
        bool bUserPrivateDisallow = true;

        foreach (SecurityPrivilege p in userPrivs)
        {
            if (p.RightCode == RightCodePrivileges.AllowPublicEntries)
            {
                bUserPublicDisallow = (p.Access == RightValues.Disallow);
            }
            else if (p.RightCode == RightCodePrivileges.AllowPrivateEntries)
            {
                bUserPrivateDisallow = (p.Access == RightValues.Disallow);
            }
        }

        GroupAccess ga = CreateGroupAccess();
        RightList groupPrivs = ga.GetGroupPrivilegeRights(sGroupKey);

        foreach (SecurityPrivilege priv in groupPrivs)
        {
            if (priv.RightCode == RightCodePrivileges.AllowPublicEntries &&
                priv.Access == RightValues.Disallow)
            {
                if (bUserPrivateDisallow)
                {
                    return ConflictCode.PrivateAllowanceConflict;
                }
            }
            if (priv.RightCode == RightCodePrivileges.AllowPrivateEntries &&
                priv.Access == RightValues.Disallow)
            {
                if (bUserPublicDisallow)
                {
                    return ConflictCode.PublicAllowanceConflict;
                }
            }
        }

        return ConflictCode.NoConflict;
    }

    // Cancel user.
    protected void btnUserCancel_Click(object sender, System.EventArgs e)
    {
        // Drops any Windows logins collected for an unsaved new user, then returns to the list
        // with the edited user's key selected. The key is empty when adding.
        if (Session["initialWinUser"] != null) Session["initialWinUser"] = null;
        Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/Users.aspx?CID=user&CurrentKey=" + hdfUserKey.Value);
    }
    #endregion

    #region Access Page
    // Refreshes the access page after changes in groups/teams membership
    private void RefreshUserAccessRights()
    {
        // Rebuilds the compound rights in the view control from the modify control's rights plus
        // every security group in the Member-of grid. The view thus reflects membership changes
        // that are not yet saved. Team rows are left out.
        GroupAccess ga = CreateGroupAccess();
        GroupList newGroupList = new GroupList();
        foreach (GridViewRow gvr in this.gdvGTMemberOf.Rows)
        {
            int gtType = System.Convert.ToInt16(((HiddenField)gvr.FindControl("hdfGTMemberItemType")).Value);
            string gtKey = ((HiddenField)gvr.FindControl("hdfGTMemberItemKey")).Value;
            if (gtType == (short)GroupTeamType.Security)
            {
                newGroupList.Add(ga.GetGroup(gtKey));
            }
        }
        RightList newRType = ucUserRightsModify.GetSecurityRightList();
        RightList compoundGroupRight = CreateRightAccess().GetCompoundUserRightList(newRType, newGroupList);

        if (compoundGroupRight != null)
        {
            ucUserRightsView.BindData(compoundGroupRight, ucUserRightsModify.GetSecurityPrivilegeList());
        }
    }
    /// <summary>
    /// The overall user limit: the MaxMisc licence count, looked up with an empty prefix.
    /// </summary>
    private int GetMaxModuleInstalledLicenseCount()
    {
        return GetInstalledLicenseCount(LicenseType.MaxMisc, "");
    }

    /// <summary>
    /// Seat count for one licence type. When LicenseManagerGetType returns 3, the count is
    /// int.MaxValue, so every limit check passes; otherwise the licence manager's count for the
    /// type is used. Portal, WinNTAuth and the two mobile types then go through
    /// GetReducedLicenseCount with a global category: Valraria for WinNTAuth, Mobile for the mobile
    /// types, ProductUsers for Portal.
    /// </summary>
    private int GetInstalledLicenseCount(LicenseType licenseType, string prefix)
    {
        int cnt = 0;
        LicenseControl licCtl = new LicenseControl();
        int featureBmp;
        int typeCode;
        int subType;
        if (licCtl.LicenseManagerGetType(out featureBmp, out typeCode, out subType) == 3)
        {
            cnt = int.MaxValue;
        }
        else
        {
            cnt = licCtl.LicenseManagerGetLicenseCount(licenseType);
        }

        if (LicenseType.WinNTAuth == licenseType ||
            LicenseType.Portal == licenseType ||
            LicenseType.MaxMobileSync == licenseType ||
            LicenseType.MaxSmartConnect == licenseType)
        {
            GlobalAccess.GlobalLicenseType gType = GlobalAccess.GlobalLicenseType.ProductUsers;
            if (licenseType == LicenseType.WinNTAuth)
            {
                gType = GlobalAccess.GlobalLicenseType.Valraria;
            }
            else if (licenseType == LicenseType.MaxMobileSync ||
                     licenseType == LicenseType.MaxSmartConnect)
            {
                gType = gType = GlobalAccess.GlobalLicenseType.Mobile;
            }
            IntPtr prevContext = ValrariaSession.PushActivationContext();
            cnt = new GlobalAccess().GetReducedLicenseCount(ValrariaSession.AbMaster.GetConnectionSqlDatabaseName(LoginString), gType, cnt);
            ValrariaSession.PopActivationContext(prevContext);
        }

        return cnt;
    }

    #endregion

    #region User Security tab

    #region Page view event

    /// <summary>
    /// Adds the tab strip entries once, on the first request. General and Right are always added,
    /// GroupTeam when the logged-in user may read users, and WinAuth when the edition offers
    /// Windows authentication. The ids must match those tested in pgtUserPropTabs_TabClicked.
    /// </summary>
    private void InitPageTabs()
    {
        pgtUserPropTabs.Tabs.Add("General", m_StrResMgr.GetString(-1, "GEN_TAB_GENERAL", true));
        pgtUserPropTabs.Tabs.Add("Right", m_StrResMgr.GetString(-1, "GEN_TAB_ACCESS_RIGHT", true));
        if (m_CurrentUser.Rights.UserRead.Value)
        {
            pgtUserPropTabs.Tabs.Add("GroupTeam", m_StrResMgr.GetString(-1, "GEN_TAB_GRPTEAM", true));
        }
        if (Editions.isWindowsAuthenticationAvailable(Session))
        {
            pgtUserPropTabs.Tabs.Add("WinAuth", m_StrResMgr.GetString(-1, "GEN_LOGIN_WINDOW_AUTH", true));
        }
    }

    protected void pgtUserPropTabs_TabClicked(object sender, Controls_PageTabs.Tab e)
    {
        // Switching to Right or GroupTeam also hides that tab's delete-confirmation panel and
        // clears its typed word, so an unfinished confirmation does not carry over.
        if (e.Id == "General")
        {
            mtvUserProperties.SetActiveView(vueUserGeneral);
        }
        else if (e.Id == "Udf")
        {
            mtvUserProperties.SetActiveView(vueUserUdfs);
        }
        else if (e.Id == "Right")
        {
            mtvUserProperties.SetActiveView(vueUserAccessRights);
            panDelRights.Visible = false;
            txtDelRights.Text = "";
        }
        else if (e.Id == "GroupTeam")
        {
            mtvUserProperties.SetActiveView(vueUserGroupsAndTeams);
            panDelRightsTeam.Visible = false;
            txtDelRightsTeam.Text = "";
        }
        else if (e.Id == "WinAuth")
        {
            mtvUserProperties.SetActiveView(vueUserWinAuth);
        }
        else if (e.Id == "Distribution")
        {
            mtvUserProperties.SetActiveView(vueDistributions);
        }

        SetPageTitle();
    }

    /// <summary>
    /// Initializes the "Groups and Teams" grid
    /// </summary>
    private void InitTab_UserGroupsAndTeams(string userKey)
    {
        // Membership editing is turned off in View state, and in Modify state when the logged-in
        // user lacks UserModify.
        if (m_State == PageState.View ||
            (m_State == PageState.Modify && !m_CurrentUser.Rights.UserModify.Value)
        )
        {
            panViewUserGroupsTeams.Enabled = btnUserGTSave.Enabled = false;
        }
        else
        {
            panViewUserGroupsTeams.Enabled = btnUserGTSave.Enabled = true;
        }

        // Both branches build the same table. With no key, every team and group is listed as
        // available.
        if (userKey != null && userKey != "")
        {
            DataTable userTeamGroupTable = InitUserMemberOfGroupsTeamsTable(userKey);
            BindAvailableTeamGroupGrid(userTeamGroupTable);
            BindMemberOfTeamGroupGrid(userTeamGroupTable);
        }
        else
        {
            DataTable userTeamGroupTable = InitUserMemberOfGroupsTeamsTable(null);
            BindAvailableTeamGroupGrid(userTeamGroupTable);
            BindMemberOfTeamGroupGrid(userTeamGroupTable);
        }
    }

    /// <summary>
    /// Gets group/team type string.
    /// </summary>
    /// <param name="typeCode">type code</param>
    /// <returns></returns>
    private string GetGroupTeamTypeString(int typeCode)
    {
        string typeString;
        // Maps a team type code to its localized name. Codes other than Security, Sales and Price
        // give an empty string.
        switch (typeCode)
        {
            case (int)GroupTeamType.Security:
                typeString = m_StrResMgr.GetString(-1, "GEN_USER_TEAM_SECURITY", true);
                break;

            case (int)GroupTeamType.Sales:
                typeString = m_StrResMgr.GetString(-1, "GEN_USER_TEAM_SALES", true);
                break;

            case (int)GroupTeamType.Price:
                typeString = m_StrResMgr.GetString(-1, "GEN_USER_TEAM_MARKETING", true);
                break;
            default:
                typeString = "";
                break;
        }
        return typeString;
    }

    /// <summary>
    /// Creates the user member of table for "Groups and Teams" grid
    /// </summary>
    /// <returns>DataTable</returns>
    private DataTable CreateUserMemberOfGroupsTeamsTable()
    {
        // Key is the primary key, so Rows.Find can flip IsMember for a checked item, and a key
        // added twice makes Rows.Add throw. Both grids are DataViews over one such table, filtered
        // on IsMember.
        DataTable tempTable = new DataTable();

        tempTable.Columns.Add("Key", typeof(string));
        tempTable.Columns.Add("Name", typeof(string));
        tempTable.Columns.Add("Type", typeof(string));
        tempTable.Columns.Add("TypeCode", typeof(string));
        tempTable.Columns.Add("IsMember", typeof(bool));
        tempTable.PrimaryKey = new DataColumn[] { tempTable.Columns["Key"] };

        return tempTable;
    }

    /// <summary>
    /// Initializes the user member of table for "Groups and Teams" grid
    /// </summary>
    /// <param name="userKey">User key</param>
    /// <returns>DataTable</returns>
    private DataTable InitUserMemberOfGroupsTeamsTable(string userKey)
    {
        // Teams are added first, then system groups, with names HTML-encoded before binding.
        // Without a user key nobody is a member, so every row lands in the Available grid.
        DataTable tempTable = CreateUserMemberOfGroupsTeamsTable();

        TeamAccess ta = CreateTeamAccess();
        foreach (Valraria.Data.Team team in ta.ReadList())
        {
            DataRow r = tempTable.NewRow();
            r["Key"] = team.Key;
            r["Name"] = Server.HtmlEncode(team.Name.Value);
            r["TypeCode"] = team.Type;
            if (userKey == null || userKey == "")
            {
                r["IsMember"] = false;
            }
            else
            {
                r["IsMember"] = ta.IsMemberOf(team.Key, userKey);
            }
            r["Type"] = GetGroupTeamTypeString(team.Type); ;

            tempTable.Rows.Add(r);
        }

        GroupAccess ga = CreateGroupAccess();

        // the team edition hides the administration and configuration system groups
        foreach (Group grp in ga.GetSystemGroupList())
        {
            // In the team edition, the six listed system groups are not offered at all.
            if (((grp.Id.Value == "A_CAA") ||
                (grp.Id.Value == "C_ADM") || 
                (grp.Id.Value == "C_CFG") || 
                (grp.Id.Value == "P_ADM") || 
                (grp.Id.Value == "P_CFG") || 
                (grp.Id.Value == "R_SSRS")) && Editions.IsTeamEdtion())
            {
                continue;
            }
            
            DataRow r = tempTable.NewRow();
            r["Key"] = grp.Key;
            r["Name"] = Server.HtmlEncode(grp.Name.Value);
            r["TypeCode"] = -1; //-1 --> Security
            if (userKey == null || userKey == "")
            {
                r["IsMember"] = false;
            }
            else
            {
                r["IsMember"] = ga.IsMemberOf(grp.Key, userKey);
            }
            r["Type"] = GetGroupTeamTypeString(-1);

            tempTable.Rows.Add(r);
        }

        return tempTable;
    }


    /// <summary>
    /// Reads the user member of table for "Groups and Teams" grid
    /// </summary>
    /// <returns>DataTable</returns>
    private DataTable ReadUserMemberOfGroupsTeamsTable()
    {
        // Rebuilds the table from the rows of both grids rather than from the store, so moves
        // between grids that are not yet saved survive sorting and add/remove clicks. Available
        // rows get IsMember false; Member-of rows get true.
        DataTable tempTable = CreateUserMemberOfGroupsTeamsTable();

        foreach (GridViewRow gvr in this.gdvGTAvailable.Rows)
        {
            DataRow r = tempTable.NewRow();
            r["Key"] = ((HiddenField)gvr.FindControl("hdfGTAvailItemKey")).Value;
            r["Name"] = ((Label)gvr.FindControl("lblGTAvailItemName")).Text;
            r["TypeCode"] = System.Convert.ToInt16(((HiddenField)gvr.FindControl("hdfGTAvailItemType")).Value);
            r["Type"] = GetGroupTeamTypeString(System.Convert.ToInt16(r["TypeCode"]));
            r["IsMember"] = false;
            tempTable.Rows.Add(r);
        }

        foreach (GridViewRow gvr in this.gdvGTMemberOf.Rows)
        {
            DataRow r = tempTable.NewRow();
            r["Key"] = ((HiddenField)gvr.FindControl("hdfGTMemberItemKey")).Value;
            r["Name"] = ((Label)gvr.FindControl("lblGTMemberItemName")).Text;
            r["TypeCode"] = System.Convert.ToInt16(((HiddenField)gvr.FindControl("hdfGTMemberItemType")).Value);
            r["Type"] = GetGroupTeamTypeString(System.Convert.ToInt16(r["TypeCode"]));
            r["IsMember"] = true;
            tempTable.Rows.Add(r);
        }

        return tempTable;
    }

    private void BindAvailableTeamGroupGrid(DataTable gtTable)
    {
        // Checked keys are collected before DataBind replaces the rows and reapplied afterwards,
        // so sorting keeps the user's selection. Sorting defaults to Name ascending on the first
        // bind.
        StringCollection checkedItems = new StringCollection();
        foreach (GridViewRow gvr in this.gdvGTAvailable.Rows)
        {
            if (((CheckBox)gvr.FindControl("chkGTAvailItem")).Checked)	// Checked
            {
                checkedItems.Add(((HiddenField)gvr.FindControl("hdfGTAvailItemKey")).Value);
            }
        }

        if (ViewState["AvailableGrid_SortField"] == null)
        {
            ViewState["AvailableGrid_SortField"] = "Name";
        }
        if (ViewState["AvailableGrid_SortDirection"] == null)
        {
            ViewState["AvailableGrid_SortDirection"] = "ASC";
        }

        DataView dv = new DataView(gtTable);
        // Only non-members show here; the Member-of grid shows the other half of the same table.
        dv.RowFilter = "IsMember=false";
        dv.Sort = ViewState["AvailableGrid_SortField"].ToString() + " " + ViewState["AvailableGrid_SortDirection"].ToString();

        gdvGTAvailable.DataSource = dv;
        gdvGTAvailable.DataBind();

        foreach (GridViewRow gvr in this.gdvGTAvailable.Rows)
        {
            if (checkedItems.Contains(((HiddenField)gvr.FindControl("hdfGTAvailItemKey")).Value))
            {
                ((CheckBox)gvr.FindControl("chkGTAvailItem")).Checked = true;
            }
        }
    }

    private void BindMemberOfTeamGroupGrid(DataTable gtTable)
    {
        // Works like the available grid, but filtered to members and with its own sort keys in
        // ViewState.
        StringCollection checkedItems = new StringCollection();
        foreach (GridViewRow gvr in this.gdvGTMemberOf.Rows)
        {
            if (((CheckBox)gvr.FindControl("chkGTMemberItem")).Checked)	// Checked
            {
                checkedItems.Add(((HiddenField)gvr.FindControl("hdfGTMemberItemKey")).Value);
            }
        }

        if (ViewState["MemberGrid_SortField"] == null)
        {
            ViewState["MemberGrid_SortField"] = "Name";
        }
        if (ViewState["MemberGrid_SortDirection"] == null)
        {
            ViewState["MemberGrid_SortDirection"] = "ASC";
        }

        DataView dv = new DataView(gtTable);
        dv.RowFilter = "IsMember=true";
        dv.Sort = ViewState["MemberGrid_SortField"].ToString() + " " + ViewState["MemberGrid_SortDirection"].ToString();

        gdvGTMemberOf.DataSource = dv;
        gdvGTMemberOf.DataBind();

        foreach (GridViewRow gvr in this.gdvGTMemberOf.Rows)
        {
            if (checkedItems.Contains(((HiddenField)gvr.FindControl("hdfGTMemberItemKey")).Value))
            {
                ((CheckBox)gvr.FindControl("chkGTMemberItem")).Checked = true;
            }
        }
    }

    protected void gdvGTAvailable_OnSorting(object sender, GridViewSortEventArgs e)
    {
        // Clicking the current sort column flips ASC and DESC. Clicking another column changes the
        // field but keeps the current direction. Starting from Name ASC, a click on Name gives
        // Name DESC, and a following click on Type gives Type DESC.
        DataTable dt = ReadUserMemberOfGroupsTeamsTable();

        if (ViewState["AvailableGrid_SortField"] == null)
        {
            ViewState["AvailableGrid_SortField"] = e.SortExpression;
            ViewState["AvailableGrid_SortDirection"] = "ASC";
        }
        else if (ViewState["AvailableGrid_SortField"].ToString() == e.SortExpression)
        {
            if (ViewState["AvailableGrid_SortDirection"] == null)
            {
                ViewState["AvailableGrid_SortDirection"] = "ASC";
            }
            else if (ViewState["AvailableGrid_SortDirection"].ToString() == "ASC")
            {
                ViewState["AvailableGrid_SortDirection"] = "DESC";
            }
            else
            {
                ViewState["AvailableGrid_SortDirection"] = "ASC";
            }
        }
        else
        {
            ViewState["AvailableGrid_SortField"] = e.SortExpression;
        }

        BindAvailableTeamGroupGrid(dt);
    }

    protected void gdvGTMemberOf_OnSorting(object sender, GridViewSortEventArgs e)
    {
        // Same toggling as the available grid, using the Member-of sort keys.
        DataTable dt = ReadUserMemberOfGroupsTeamsTable();

        if (ViewState["MemberGrid_SortField"] == null)
        {
            ViewState["MemberGrid_SortField"] = e.SortExpression;
            ViewState["MemberGrid_SortDirection"] = "ASC";
        }
        else if (ViewState["MemberGrid_SortField"].ToString() == e.SortExpression)
        {
            if (ViewState["MemberGrid_SortDirection"] == null)
            {
                ViewState["MemberGrid_SortDirection"] = "ASC";
            }
            else if (ViewState["MemberGrid_SortDirection"].ToString() == "ASC")
            {
                ViewState["MemberGrid_SortDirection"] = "DESC";
            }
            else
            {
                ViewState["MemberGrid_SortDirection"] = "ASC";
            }
        }
        else
        {
            ViewState["MemberGrid_SortField"] = e.SortExpression;
        }

        BindMemberOfTeamGroupGrid(dt);
    }

    protected bool IsGroupHasDelRights(StringCollection checkedItems)
    {
        // True when any checked security-group row in the Available grid grants delete, either
        // through a permission whose Delete is Allow or through an AllowDelete privilege set to
        // Allow. Teams are not inspected. A true result makes the page ask for a typed
        // confirmation before the move.
        foreach (string itemKey in checkedItems)
        {
            GroupAccess groupAccess = CreateGroupAccess();
            foreach (GridViewRow gvr in this.gdvGTAvailable.Rows)
            {
                if (((CheckBox)gvr.FindControl("chkGTAvailItem")).Checked
                    && ((HiddenField)gvr.FindControl("hdfGTAvailItemKey")).Value == itemKey
                    && System.Convert.ToInt16(((HiddenField)gvr.FindControl("hdfGTAvailItemType")).Value) == -1)
                {
                    Group group = groupAccess.GetGroup(itemKey);

                    RightList grpPermList = groupAccess.GetGroupPermissionRights(itemKey);
                    RightList grpPrvList = groupAccess.GetGroupPrivilegeRights(itemKey);

                    foreach (SecurityPermissions perms in grpPermList)
                    {
                        if (perms.Delete == RightValues.Allow)
                        {
                            return true;
                        }
                    }

                    foreach (SecurityPrivilege priv in grpPrvList)
                    {
                        if (priv.RightCode == RightCodePrivileges.AllowDelete)
                        {
                            if (priv.Access == RightValues.Allow)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    protected void btnDelOKTeam_Click(object sender, System.EventArgs e)
    {
        // The typed word is compared case-sensitively with the localized confirmation word. The
        // keys checked when Add was pressed come back from ViewState. On a mismatch the panel
        // stays open with an error text, and the box is cleared either way.
        if (String.Compare(txtDelRightsTeam.Text, m_StrResMgr.GetString(-1, "GEN_USER_DEL_TEXT", true), false) == 0)
        {
            SaveGroupTeam((StringCollection)this.ViewState["checkedItems"]);
        }
        else
        {
            lblDelMsgTeam.Text = m_StrResMgr.GetString(-1, "GEN_USER_DEL_ERROR", true);
            txtDelRightsTeam.Focus();
        }
        txtDelRightsTeam.Text = "";
    }

    protected void SaveGroupTeam(StringCollection checkedItems)
    {
        // Marks the given keys as members in the grid-built table, rebinds both grids and
        // refreshes the compound rights view. Nothing is written to the store here;
        // btnUserSave_Click stores memberships.
        DataTable gtTable = ReadUserMemberOfGroupsTeamsTable();
        foreach (string itemKey in checkedItems)
        {
            DataRow dr = gtTable.Rows.Find(itemKey);
            if (dr != null)
            {
                dr["IsMember"] = true;
            }
        }

        BindAvailableTeamGroupGrid(gtTable);
        BindMemberOfTeamGroupGrid(gtTable);

        RefreshUserAccessRights();

        this.panDelRightsTeam.Visible = false;
    }

    protected void btnGroupTeamAdd_Click(object sender, System.EventArgs e)
    {
        // The checked keys are also kept in ViewState, so the confirmation OK handler can finish
        // the move on a later postback.
        StringCollection checkedItems = new StringCollection();
        foreach (GridViewRow gvr in this.gdvGTAvailable.Rows)
        {
            if (((CheckBox)gvr.FindControl("chkGTAvailItem")).Checked)
            {
                checkedItems.Add(((HiddenField)gvr.FindControl("hdfGTAvailItemKey")).Value);
            }
        }
        this.ViewState["checkedItems"] = checkedItems;

        if (checkedItems.Count == 0)
        {
            this.panDelRightsTeam.Visible = false;
        }
        else
        {
            // The typed-word limit is set to the length of the confirmation word.
            if (IsGroupHasDelRights(checkedItems))
            {
                this.panDelRightsTeam.Visible = true;
                txtDelRightsTeam.Focus();
                txtDelRightsTeam.MaxLength = m_StrResMgr.GetString(-1, "GEN_USER_DEL_TEXT", true).Length;
            }
            else
            {
                SaveGroupTeam(checkedItems);
            }
        }
    }

    protected void btnGroupTeamRemove_Click(object sender, System.EventArgs e)
    {
        // Moves checked Member-of rows back to Available with no confirmation and refreshes the
        // compound rights view. Like adding, nothing is stored until the user is saved.
        DataTable gtTable = ReadUserMemberOfGroupsTeamsTable();

        StringCollection checkedItems = new StringCollection();
        foreach (GridViewRow gvr in this.gdvGTMemberOf.Rows)
        {
            if (((CheckBox)gvr.FindControl("chkGTMemberItem")).Checked)
            {
                checkedItems.Add(((HiddenField)gvr.FindControl("hdfGTMemberItemKey")).Value);
            }
        }
        if (checkedItems.Count != 0)
        {
            foreach (string itemKey in checkedItems)
            {
                DataRow dr = gtTable.Rows.Find(itemKey);
                if (dr != null)
                {
                    dr["IsMember"] = false;
                }
            }
            BindAvailableTeamGroupGrid(gtTable);
            BindMemberOfTeamGroupGrid(gtTable);
        }

        RefreshUserAccessRights(); // Refreshes the compound rights tree.
    }

    protected void lnbGTAvailItemName_Click(object sender, System.EventArgs e)
    {
        // Finds the row whose link raised the event, by comparing controls, and opens that group's
        // properties.
        string groupKey = null;
        foreach (GridViewRow gvr in this.gdvGTAvailable.Rows)
        {
            if (gvr.FindControl("lnbGTAvailItemName") == sender)
            {
                groupKey = ((HiddenField)gvr.FindControl("hdfGTAvailItemKey")).Value;
                break;
            }
        }

        if (groupKey != null)
        {
            lnbGTGroupItem_Clicked(sender, groupKey);
        }
    }

    protected void lnbGTMemberItemName_Click(object sender, System.EventArgs e)
    {
        string groupKey = null;
        foreach (GridViewRow gvr in this.gdvGTMemberOf.Rows)
        {
            if (gvr.FindControl("lnbGTMemberItemName") == sender)
            {
                groupKey = ((HiddenField)gvr.FindControl("hdfGTMemberItemKey")).Value;
                break;
            }
        }

        if (groupKey != null)
        {
            lnbGTGroupItem_Clicked(sender, groupKey);
        }
        // Also closes any open group delete confirmation left from an earlier edit.
        panDelRightsGroup.Visible = false;
        txtDelRightsGroup.Text = "";

    }

    protected void lnbGTGroupItem_Clicked(object sender, string groupKey)
    {
        // Switches to the group-properties view before loading it, so SetPageTitle inside
        // InitTab_UserGroupProp sees that view as active.
        this.mtvUserProperties.SetActiveView(vueGroupProps);
        InitTab_UserGroupProp(groupKey);
    }

    private void InitTab_UserGroupProp(string groupKey)
    {
        // Loads the group's id, name and rights into the property view. The starting permission
        // and privilege lists go to the session for isNewDelGroupRightsAdded. The current public
        // and private entry values go to ViewState so saveUserGroupRights can tell when either
        // changes to Disallow. An unknown key leaves the fields as they were.
        GroupAccess ga = CreateGroupAccess();
        Group grp = ga.GetGroup(groupKey);

        if (grp != null)
        {
            hdfUserGroupKey.Value = grp.Key;
            txtUserGroupID.Text = grp.Id.Value;
            txtUserGroupName.Text = grp.Name.Value;

            // Bind tree view rights display
            ucUserGroupRights.BindData(ga.GetGroupPermissionRights(groupKey),
                ga.GetGroupPrivilegeRights(groupKey),
                ga.GetGroupUserRoleRights(groupKey),
                ga.GetGroupPrintingRights(groupKey));

            Session["initialGroupPermissionRights"] = ga.GetGroupPermissionRights(groupKey);
            Session["initialGroupPrivilegeRights"] = ga.GetGroupPrivilegeRights(groupKey);

            RightList userPrivs = ucUserGroupRights.GetSecurityPrivilegeList();
            foreach (SecurityPrivilege p in userPrivs)
            {
                if (p.RightCode == RightCodePrivileges.AllowPrivateEntries)
                {
                    this.ViewState["__OldAllowPrivateEntriesVal"] = p.Access;
                }
                if (p.RightCode == RightCodePrivileges.AllowPublicEntries)
                {
                    this.ViewState["__OldAllowPublicEntriesVal"] = p.Access;
                }
            }
        }

        this.panDelRightsGroup.Visible = false;
        SetPageTitle();
    }

    protected bool isNewDelGroupRightsAdded()
    {
        // True when any permission's Delete, or the AllowDelete privilege, moved from a value
        // other than Allow to Allow, compared with the lists saved in the session when the group
        // was opened. Permissions are matched by Key; the privilege is found in the new list
        // through the starting entry's Key.
        RightList initialPermList = (RightList)Session["initialGroupPermissionRights"];
        RightList initialPrivList = (RightList)Session["initialGroupPrivilegeRights"];

        RightList newPermList = ucUserGroupRights.GetSecurityPermissionList();
        RightList newPrivList = ucUserGroupRights.GetSecurityPrivilegeList();

        for (int i = 0; i < initialPermList.Count; i++)
        {
            SecurityPermissions initialPermRight = (SecurityPermissions)initialPermList[i];

            for (int j = 0; j < newPermList.Count; j++)
            {
                if (newPermList[j].Key == initialPermRight.Key)
                {
                    SecurityPermissions newPermRight = (SecurityPermissions)newPermList[j];
                    if (initialPermRight.Delete != RightValues.Allow)
                    {
                        if (newPermRight.Delete == RightValues.Allow)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        for (int i = 0; i < initialPrivList.Count; i++)
        {
            SecurityPrivilege initialPrivRight = (SecurityPrivilege)initialPrivList[i];
            if (initialPrivRight.RightCode == RightCodePrivileges.AllowDelete)
            {
                if (initialPrivRight.Access != RightValues.Allow &&
                    ((SecurityPrivilege)newPrivList[initialPrivList[i].Key]).Access == RightValues.Allow)
                {
                    return true;
                }
            }
        }

        return false;
    }

    protected void btnDelOKGroup_Click(object sender, System.EventArgs e)
    {
        // The typed word is compared case-sensitively with the localized confirmation word, as on
        // the other two confirmation panels.
        if (String.Compare(txtDelRightsGroup.Text, m_StrResMgr.GetString(-1, "GEN_USER_DEL_TEXT", true), false) == 0)
        {
            saveUserGroupRights();
        }
        else
        {
            lblDelMsgGroup.Text = m_StrResMgr.GetString(-1, "GEN_USER_DEL_ERROR", true);
            txtDelRightsGroup.Focus();
        }
        txtDelRightsGroup.Text = "";
    }

    protected void btnUserGroupSave_Click(object sender, System.EventArgs e)
    {
        // Granting delete needs the typed confirmation; any other change saves at once.
        if (isNewDelGroupRightsAdded())
        {
            this.panDelRightsGroup.Visible = true;
            txtDelRightsGroup.Focus();
            txtDelRightsGroup.MaxLength = m_StrResMgr.GetString(-1, "GEN_USER_DEL_TEXT", true).Length;
        }
        else
        {
            saveUserGroupRights();
        }
    }

    protected void saveUserGroupRights()
    {
        // Works in two stages: rename the group, then store its rights. The second stage runs only
        // when the first succeeded, and errors from either go to lblErrMsgGroup. When an entry
        // privilege changed to Disallow, the edited user's own entry privileges are adjusted and a
        // message is shown; otherwise the view returns to the groups tab.
        GroupAccess ga = CreateGroupAccess();
        Group grp = null;

        bool allowPublicAllowParentGrp = false;
        bool allowPrivateAllowParentGrp = false;

        bool allowPublicOnOff = false;
        bool allowPrivateOnOff = false;

        #region Update Settings
        bool bSettingsSaved = true;
        grp = ga.GetGroup(hdfUserGroupKey.Value);
        RightList grpPrivilegeList = ucUserGroupRights.GetSecurityPrivilegeList();
        RightValues NewPublicMode = RightValues.None, NewPrivateateMode = RightValues.None;

        foreach (SecurityPrivilege priv in grpPrivilegeList)
        {
            if (priv.RightCode == RightCodePrivileges.AllowPublicEntries)
            {
                NewPublicMode = priv.Access;
            }
            if (priv.RightCode == RightCodePrivileges.AllowPrivateEntries)
            {
                NewPrivateateMode = priv.Access;
            }
        }

        if (grp == null)
        {
            bSettingsSaved = false;
            this.lblErrMsgGroup.Text = "Internal error, the group does not exist.";
        }
        else
        {
            try
            {
                grp.Name.Value = txtUserGroupName.Text;
                ga.Update(grp);

                if (this.ViewState["__OldAllowPublicEntriesVal"] != null &&
                    this.ViewState["__OldAllowPrivateEntriesVal"] != null)
                {
                    RightValues oldPublic = (RightValues)this.ViewState["__OldAllowPublicEntriesVal"];
                    RightValues oldPrivate = (RightValues)this.ViewState["__OldAllowPrivateEntriesVal"];

                    // A change counts only when the value is now Disallow and differs from the
                    // value stored when the group was opened. If the new public value is Disallow,
                    // the public case is chosen: the user gets public Allow and private Disallow.
                    // Otherwise the private case sets the reverse.
                    if ((oldPublic != NewPublicMode && NewPublicMode == RightValues.Disallow) ||
                        (oldPrivate != NewPrivateateMode && NewPrivateateMode == RightValues.Disallow))
                    {
                        allowPublicAllowParentGrp = true;

                        if (NewPublicMode == RightValues.Disallow) allowPublicOnOff = true;
                        else if (NewPrivateateMode == RightValues.Disallow) allowPrivateOnOff = true;
                    }
                }
            }
            catch (Exception exc)
            {
                this.lblErrMsgGroup.Text = exc.Message;
                bSettingsSaved = false;
            }
        }
        #endregion

        string allowPublic_OnOff = "";
        #region Update Rights
        if (bSettingsSaved)
        {
            RightList grpRightList = ucUserGroupRights.GetSecurityRightList();
            try
            {
                ga.UpdateGroupRights(grp.Key, grpRightList);
                if (allowPublicOnOff)
                {
                    allowPublic_OnOff = m_StrResMgr.GetString(-1, "MSG_SG_ALLOWPUBLIC_OFF", true);
                    UpdatePrivilegeList(hdfUserKey.Value, Valraria.Data.RightValues.Allow, Valraria.Data.RightValues.Disallow);
                }
                else if (allowPrivateOnOff)
                {
                    allowPublic_OnOff = m_StrResMgr.GetString(-1, "MSG_SG_ALLOWPRIVATE_OFF", true);
                    UpdatePrivilegeList(hdfUserKey.Value, Valraria.Data.RightValues.Disallow, Valraria.Data.RightValues.Allow);
                }
            }
            catch (Exception exc)
            {
                this.lblErrMsgGroup.Text = exc.Message;
                bSettingsSaved = false;
            }
        }
        #endregion

        if (bSettingsSaved)
        {
            // Update team/group name in the grid
            foreach (GridViewRow gvr in this.gdvGTAvailable.Rows)
            {
                // Keeps the renamed group's link text in both grids up to date without rebinding
                // them.
                if (((HiddenField)gvr.FindControl("hdfGTAvailItemKey")).Value == hdfUserGroupKey.Value)
                {
                    ((LinkButton)gvr.FindControl("lnbGTAvailItemName")).Text = txtUserGroupName.Text;
                    break;
                }
            }
            foreach (GridViewRow gvr in this.gdvGTMemberOf.Rows)
            {
                if (((HiddenField)gvr.FindControl("hdfGTMemberItemKey")).Value == hdfUserGroupKey.Value)
                {
                    ((LinkButton)gvr.FindControl("lnbGTMemberItemName")).Text = txtUserGroupName.Text;
                    break;
                }
            }

            if (allowPublicAllowParentGrp)
            {
                this.ShowMessage(MSG_ON_GRPSAVE, "", allowPublic_OnOff);
            }
            else
            {
                this.mtvUserProperties.SetActiveView(vueUserGroupsAndTeams);
            }

            SetPageTitle();
        }
        this.panDelRightsGroup.Visible = false;
    }

    /// <summary>
    /// Same adjustment as the overload above, but it creates its own UserAccess and writes only
    /// when the page is not adding a new user.
    /// </summary>
    private void UpdatePrivilegeList(string userKey, Valraria.Data.RightValues publicVal, Valraria.Data.RightValues privateVal)
    {
        UserAccess ua = CreateUserAccess();

        RightList rlist = ucUserRightsModify.GetSecurityPrivilegeList();
        foreach (SecurityPrivilege priv in rlist)
        {
            if (priv.RightCode == RightCodePrivileges.AllowPublicEntries)
            {
                priv.Access = publicVal;
            }
            if (priv.RightCode == RightCodePrivileges.AllowPrivateEntries)
            {
                priv.Access = privateVal;
            }
        }
        if (m_State != PageState.AddNew)
        {
            ua.UpdateUserRights(userKey, rlist);
        }
    }

    protected void btnUserGroupCancel_Click(object sender, System.EventArgs e)
    {
        // Leaves the group view without saving and hides any pending delete confirmation.
        this.panDelRightsGroup.Visible = false;
        this.mtvUserProperties.SetActiveView(vueUserGroupsAndTeams);
        SetPageTitle();
    }
    #endregion

    #endregion

    #region TAB_UserGeneral

    /// <summary>
    /// True only when the EnableHostedCloudMode app setting equals "true", ignoring case. A missing
    /// setting throws inside the try and yields false.
    /// </summary>
    private bool IsEnabledHostedCloudMode()
    {
        bool isHostedCloudMode = false;
        try
        {
            isHostedCloudMode = (String.Compare(ConfigurationManager.AppSettings["EnableHostedCloudMode"].ToString(), "true", true) == 0);
        }
        catch (System.Exception)
        {
            isHostedCloudMode = false;
        }

        return isHostedCloudMode;
    }
    /// <summary>
    /// Fills the General tab: text limits from the field definitions, enabled state, the reports-to
    /// list, the user's detail values, the e-mail boxes, the licence grid and the time-zone list.
    /// copyUser changes only the user id under which the licence grid reads licence states.
    /// </summary>
    private void InitTab_UserGeneral(Valraria.Data.User u, Valraria.Data.User copyUser, string timezoneId, bool autoAdjust)
    {
        txtUserId.MaxLength = u.UserId.MaximumCharacters;
        txtMrMs.MaxLength = u.Details.MrMs.MaximumCharacters;
        txtFirstName.MaxLength = u.Details.FirstName.MaximumCharacters;
        txtLastName.MaxLength = u.Details.LastName.MaximumCharacters;
        txtInitial.MaxLength = u.Details.Initial.MaximumCharacters;
        txtSalution.MaxLength = u.Details.Salutation.MaximumCharacters;
        txtPosition.MaxLength = u.Details.Position.MaximumCharacters;
        txtCompany.MaxLength = u.Details.Company.MaximumCharacters;
        txtDept.MaxLength = u.Details.Department.MaximumCharacters;
        txtDivision.MaxLength = u.Details.Division.MaximumCharacters;
        txtAddr1.MaxLength = u.Details.AddressLine1.MaximumCharacters;
        txtAddr2.MaxLength = u.Details.AddressLine2.MaximumCharacters;
        txtCity.MaxLength = u.Details.City.MaximumCharacters;
        txtStCoProv.MaxLength = u.Details.StateProvince.MaximumCharacters;
        txtZip.MaxLength = u.Details.ZipCode.MaximumCharacters;
        txtCountry.MaxLength = u.Details.Country.MaximumCharacters;
        txtWebsite.MaxLength = u.Details.WebSite.MaximumCharacters;
        txtPhone1.MaxLength = u.Details.Phone1.MaximumCharacters;
        txtPhoneExt1.MaxLength = u.Details.Phone1Extension.MaximumCharacters;
        txtPhone2.MaxLength = u.Details.Phone2.MaximumCharacters;
        txtPhoneExt2.MaxLength = u.Details.Phone2Extension.MaximumCharacters;
        txtPhone3.MaxLength = u.Details.Phone3.MaximumCharacters;
        txtPhoneExt3.MaxLength = u.Details.Phone3Extension.MaximumCharacters;
        txtPhone4.MaxLength = u.Details.Phone4.MaximumCharacters;
        txtPhoneExt4.MaxLength = u.Details.Phone4Extension.MaximumCharacters;
        // The last-name blur script gets the client ids of the name boxes and the display-name
        // box, plus the first e-mail display-name box only when adding. Otherwise an empty id is
        // passed in that slot.
        txtLastName.Attributes.Add("onblur", "OnBlur_LastName('" + txtFirstName.ClientID + "', '" + txtInitial.ClientID + "', '" + txtLastName.ClientID + "', '" + txtDisplayName.ClientID + "', '" + (m_State == PageState.AddNew ? this.txtEmailDisplay1.ClientID : "") + "')");
        
        if (m_State == PageState.View)
        {
            this.panViewUserGeneral.Enabled = btnUserGenSave.Enabled = false;
        }
        else
        {
            this.panViewUserGeneral.Enabled = btnUserGenSave.Enabled = true;
        }

        // create table for report to
        DataTable dt = CreateColumnSetupAccess().ReadUserView("", "", 0, "");
        DataRow dr = dt.NewRow();
        dr["KEY"] = "";
        dr["DATA0002"] = "<" + m_StrResMgr.GetString(-1, "GEN_USER_REPORTS_TO_NONE", true) + ">";
        dt.Rows.InsertAt(dr, 0);

        DataRow drWebuser = null;
        DataRow drEmailuser = null;
        DataRow drHyzacfrcpluser = null; 
        bool isHostedCloudMode = General.IsEnabledHostedCloudMode();
        foreach (DataRow r in dt.Rows)
        {
            // DATA0002 is the text shown; rows without it fall back to DATA0001, the column that
            // is also compared with the built-in ids below.
            if (r["DATA0002"] == System.DBNull.Value || r["DATA0002"].ToString() == "")
            {
                // no alternating name
                r["DATA0002"] = r["DATA0001"];
            }

            if (isHostedCloudMode && String.Compare(r["DATA0001"].ToString(), "WEBUSER", true) == 0)
            {
                drWebuser = r;
            }
            if (isHostedCloudMode && String.Compare(r["DATA0001"].ToString(), "EMAILUSER", true) == 0)
            {
                drEmailuser = r;
            }
            if (isHostedCloudMode && String.Compare(r["DATA0001"].ToString(), "HYZACFRCPL", true) == 0)
            {
                drHyzacfrcpluser = r;
            }
        }
        // In hosted-cloud mode the WEBUSER and EMAILUSER rows are dropped, and the HYZACFRCPL row
        // too unless that is the logged-in user. An exception in any removal ends the removals
        // silently, and the list is bound as it stands.
        if (isHostedCloudMode)
        {
            try
            {
                dt.Rows.Remove(drWebuser);
                dt.Rows.Remove(drEmailuser);
                if (CurrentUser.UserId.Value != "HYZACFRCPL")
                    dt.Rows.Remove(drHyzacfrcpluser);
            }
            catch (System.Exception)
            {

            }
        }

        DataView dv = new DataView(dt);
        this.ddlReportTo.DataSource = dv;
        this.ddlReportTo.DataTextField = "DATA0002";
        this.ddlReportTo.DataValueField = "Key";
        this.ddlReportTo.DataBind();

        BindGeneralPageReportList(dt);

        // The user id can be typed only when adding; an existing id is shown but fixed.
        if (m_State == PageState.AddNew)
        {
            txtUserId.Enabled = true;
            txtUserId.Text = "";
        }
        else
        {
            txtUserId.Enabled = false;
            txtUserId.Text = u.UserId.Value;
        }

        if (m_State == PageState.Modify || m_State == PageState.AddNew || m_State == PageState.View)
        {
            txtMrMs.Text = u.Details.MrMs.Value;
            txtFirstName.Text = u.Details.FirstName.Value;
            txtInitial.Text = u.Details.Initial.Value;
            txtLastName.Text = u.Details.LastName.Value;
            txtSalution.Text = u.Details.Salutation.Value;
            txtDisplayName.Text = u.AlternateDisplayName.Value;
            txtPosition.Text = u.Details.Position.Value; 

            for (int i = 0; i < ddlReportTo.Items.Count; ++i)
            {
                if (ddlReportTo.Items[i].Value == u.Details.ReportTo.Value)
                {
                    ddlReportTo.SelectedIndex = i;
                    break;
                }
            }

            txtCompany.Text = u.Details.Company.Value;
            txtDept.Text = u.Details.Department.Value;
            txtDivision.Text = u.Details.Division.Value;
            txtAddr1.Text = u.Details.AddressLine1.Value;
            txtAddr2.Text = u.Details.AddressLine2.Value;
            txtCity.Text = u.Details.City.Value;
            txtStCoProv.Text = u.Details.StateProvince.Value;
            txtZip.Text = u.Details.ZipCode.Value;
            txtCountry.Text = u.Details.Country.Value;
            txtPhone1.Text = u.Details.Phone1.Value;
            txtPhoneExt1.Text = u.Details.Phone1Extension.Value;
            txtPhone2.Text = u.Details.Phone2.Value;
            txtPhoneExt2.Text = u.Details.Phone2Extension.Value;
            txtPhone3.Text = u.Details.Phone3.Value;
            txtPhoneExt3.Text = u.Details.Phone3Extension.Value;
            txtPhone4.Text = u.Details.Phone4.Value;
            txtPhoneExt4.Text = u.Details.Phone4Extension.Value;

            // The public/private radios mirror AllowPublicAccess, and GetTabData_UserGeneral
            // writes rdbPublic back to it.
            if (u.Rights.AllowPublicAccess.Value)
            {
                this.rdbPublic.Checked = true;
                this.rdbPrivate.Checked = false;
            }
            else
            {
                this.rdbPublic.Checked = false;
                this.rdbPrivate.Checked = true;
            }

            //email
            this.InitTab_UserGeneral_Email(u, isHostedCloudMode);

            txtWebsite.Text = u.Details.WebSite.Value;

            //login module
            string modifiedUserID = u.UserId.Value;
            if (copyUser != null)
            {
                modifiedUserID = copyUser.UserId.Value;
            }
            // A false return means some module, or the overall count, is over its limit. The
            // validator warns only for existing users.
            if (!BindLicenseModules(modifiedUserID, u) && PageState.AddNew != m_State)
            {
                this.vcmGeneral.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_USER_TooManyEnabledUsers", true);
                this.vcmGeneral.IsValid = false;
            }
        }

        if (m_State == PageState.AddNew)
        {
            this.Page.SetFocus(txtUserId);
        }
        else
        {
            this.Page.SetFocus(txtMrMs);
        }

        // Time zone
        TimeZoneInfo zoneInfo = TimeZoneHelper.LookupTimeZoneByClientTimeOffset(Convert.ToInt32((string)Session["currentUserBrowserTimeZoneOffSet"]) * -1);

        // Every system zone is listed. The stored zone id, when not empty, is selected ignoring
        // case; otherwise the zone found from the negated browser offset kept in the session is
        // selected.
        foreach (TimeZoneInfo t in TimeZoneInfo.GetSystemTimeZones())
        {

            ListItem li = new ListItem(t.DisplayName, t.Id);
            ddlGenTMRegion.Items.Add(li);
            if (timezoneId != "")
            {
                if (string.Compare(li.Value, timezoneId, true) == 0)
                    li.Selected = true;
            }
            else
            {
                if (string.Compare(li.Value, zoneInfo.Id, true) == 0)
                    li.Selected = true;
            }
        }

        // Auto-adjust comes from the caller: the stored flag, the copied source's flag, or true by
        // default.
        ckGenTMUseDST.Checked = autoAdjust; 
    }

    /// <summary>
    /// Shows the primary address from Details.EmailAddress, and the second and third addresses and
    /// three display names from UDFs picked by TypeId. A new user reads only the definitions, for
    /// the logged-in user's key; an existing user reads definitions with values. Address 2, address
    /// 3 and all three display-name definitions must exist, because their properties are read
    /// without a null check.
    /// </summary>
    private void InitTab_UserGeneral_Email(Valraria.Data.User u, bool isHostedCloudMode)
    {
        txtEmail1.MaxLength = u.Details.EmailAddress.MaximumCharacters;
        txtEmail1.Text = u.Details.EmailAddress.Value.Trim();

        bool isUdfAccessible = true;

        UdfDefinitionList udfl = null;
        UdfDefinition udfAdress1 = null;
        UdfDefinition udfAdress2 = null;
        UdfDefinition udfAdress3 = null;
        
        UdfDefinition udfDisplayName1 = null;
        UdfDefinition udfDisplayName2 = null;
        UdfDefinition udfDisplayName3 = null;
        
        List<UdfDefinition> defsEmailAddress = new List<UdfDefinition>();
        List<UdfDefinition> defsDisplayName = new List<UdfDefinition>();

        if (isUdfAccessible)
        {
            if (m_State == PageState.AddNew)
            {
                udfl = CreateDetailFieldAccess().ReadUdfDefinitionList(CurrentUser.Key);
            }
            else
            {
                udfl = CreateDetailFieldAccess().ReadUdfDefinitionAndUdfList(u.Key, true);
            }
            foreach (UdfDefinition ud in udfl)
            {
                if (ud.TypeId == USER_EMAIL_ADDRESS1)
                {
                    udfAdress1 = ud;
                }
                else if (ud.TypeId == USER_EMAIL_ADDRESS2)
                {
                    udfAdress2 = ud;
                }
                else if (ud.TypeId == USER_EMAIL_ADDRESS3)
                {
                    udfAdress3 = ud;
                }
                else if (ud.TypeId == USER_EMAIL_DISPLAY_NAME1)
                {
                    udfDisplayName1 = ud;
                }
                else if (ud.TypeId == USER_EMAIL_DISPLAY_NAME2)
                {
                    udfDisplayName2 = ud;
                }
                else if (ud.TypeId == USER_EMAIL_DISPLAY_NAME3)
                {
                    udfDisplayName3 = ud;
                }
            }

            if (udfAdress1 != null) defsEmailAddress.Add(udfAdress1);
            if (udfAdress2 != null) defsEmailAddress.Add(udfAdress2);
            if (udfAdress3 != null) defsEmailAddress.Add(udfAdress3);

            if (udfDisplayName1 != null) defsDisplayName.Add(udfDisplayName1);
            if (udfDisplayName2 != null) defsDisplayName.Add(udfDisplayName2);
            if (udfDisplayName3 != null) defsDisplayName.Add(udfDisplayName3);
        }

        if (isUdfAccessible)
        {
            // 1] Email address

            this.txtEmail2.Text = "";
            this.txtEmail2.MaxLength = udfAdress2.MaximumCharacters;

            if (udfAdress2.Field != null)
            {
                this.txtEmail2.Text = ((MxString)udfAdress2.Field).Value;
            }                

            this.txtEmail3.Text = "";
            this.txtEmail3.MaxLength = udfAdress3.MaximumCharacters;

            if (udfAdress3.Field != null)
            {
                this.txtEmail3.Text = ((MxString)udfAdress3.Field).Value;
            }
            // 2] Email display names

            this.txtEmailDisplay1.Text = "";
            this.txtEmailDisplay1.MaxLength = udfDisplayName1.MaximumCharacters;

            // Display name 1 with no stored value is built from first name, initial and last name
            // for an existing user. A new user gets an empty box.
            if (udfDisplayName1.Field == null && m_State != PageState.AddNew)
            {
                this.txtEmailDisplay1.Text = AbEntry.ConstructFullName(u.Details.FirstName.Value, u.Details.Initial.Value, u.Details.LastName.Value, true);
            }
            else if (udfDisplayName1.Field != null)
            {
                this.txtEmailDisplay1.Text = ((MxString)udfDisplayName1.Field).Value;
            }

            this.txtEmailDisplay2.Text = "";
            this.txtEmailDisplay2.MaxLength = udfDisplayName2.MaximumCharacters;

            if (udfDisplayName2.Field != null)
            {
                this.txtEmailDisplay2.Text = ((MxString)udfDisplayName2.Field).Value;
            }

            this.txtEmailDisplay3.Text = "";
            this.txtEmailDisplay3.MaxLength = udfDisplayName3.MaximumCharacters;

            if (udfDisplayName3.Field != null)
            {
                this.txtEmailDisplay3.Text = ((MxString)udfDisplayName3.Field).Value;
            }

            this.lblEmail1.Text = m_StrResMgr.GetString(-1, "FLD_USER_EMAIL", true) + " 1:";
            this.lblEmail2.Text = m_StrResMgr.GetString(-1, "FLD_USER_EMAIL", true) + " 2:";
            this.lblEmail3.Text = m_StrResMgr.GetString(-1, "FLD_USER_EMAIL", true) + " 3:";
            this.lblEmailDisplay1.Text = m_StrResMgr.GetString(-1, "FLD_USER_DISP_NAME", true);
            this.lblEmailDisplay2.Text = m_StrResMgr.GetString(-1, "FLD_USER_DISP_NAME", true);
            this.lblEmailDisplay3.Text = m_StrResMgr.GetString(-1, "FLD_USER_DISP_NAME", true);
        }
        else
        {
            lblEmail1.Text = m_StrResMgr.GetString(-1, "FLD_USER_EMAIL", true) + ":";
            txtEmail1.Width = Unit.Pixel(382);
            lblEmailDisplay1.Visible = false;
            txtEmailDisplay1.Visible = false;

            rowEmail2.Visible = false;
            rowEmail3.Visible = false;
        }
    }

    /// <summary>
    /// Returns false only when the EnableWindowsAccessManagement app setting equals "false",
    /// ignoring case; a missing or any other value returns true. The local isEnabled holds the
    /// opposite of the result.
    /// </summary>
    private bool IsEnabledWindowsAccessManagement()
    {
        bool isEnabled = false;
        try
        {
            isEnabled = (String.Compare(ConfigurationManager.AppSettings["EnableWindowsAccessManagement"].ToString(), "false", true) == 0);
        }
        catch (System.Exception)
        {
            isEnabled = false;
        }

        return !isEnabled;
    }

    // Creates the module access table for a user and binds it to the licence grid.
    private bool BindLicenseModules(string userId, Valraria.Data.User u)
    {
        // Builds one row per licence module plus a service row, and binds the licence grid.
        // bMeetMax starts as overall enabled users <= limit and becomes false when any shown
        // module has more active users than seats; the caller uses it only to warn.
        int nMaxModulesMax = GetMaxModuleInstalledLicenseCount();
        int nEnabledUsersCount = GetEnabledUsersCount(LoginString, LicenseType.MaxMisc);
        Boolean bMeetMax = (nEnabledUsersCount <= nMaxModulesMax);

        List<LicenseDef> modules = m_LicenseCtrl.GetLicenseList();
        DataTable tbl = new DataTable();
        tbl.Columns.Add("ModuleId", typeof(int));
        tbl.Columns.Add("ModuleName", typeof(string));
        tbl.Columns.Add("Prefix", typeof(string));
        tbl.Columns.Add("Enabled", typeof(int));
        tbl.Columns.Add("Editable", typeof(int));

        string l = "";
        //This string is used for debug
        hidDebugMsg.Value = "";

        // NoUserEditRights means adding without UserInsert, or editing without UserModify. It
        // locks the public/private radios and makes every licence row read-only.
        Valraria.Data.User curUser = ((Valraria.Data.User)Session["loggedInUser"]);
        Boolean NoUserEditRights = ((!curUser.Rights.UserInsert.Value && m_State == PageState.AddNew) || 
            (!curUser.Rights.UserModify.Value && m_State != PageState.AddNew));
        if (NoUserEditRights)
        {
            this.rdbPrivate.Enabled = false;
            this.rdbPublic.Enabled = false;
        }

        LicenseDef ldef;
        foreach (Valraria.License.LicenseDef m in modules)
        {
            ldef = m;
            // Mobile sync never gets a row in this grid.
            if (ldef.LicenseType == LicenseType.MaxMobileSync)
            {
                continue;
            }

            int nMaxModule = GetInstalledLicenseCount(ldef.LicenseType, ldef.Prefix);
            int activeModuleUsers = GetEnabledLicenseCount(LoginString, ldef.LicenseType, ldef.Prefix);
            // The MAX_HOSTED_USERS system setting, when present and smaller, caps the seat count.
            // The same query runs once for each module.
            ConfigSettingList csList = ABMaster.CreateConfigSettingAccess(this.LoginString).ReadList(MxSearchString.MakeEQ("KeyCode", "MAX_HOSTED_USERS"), (int)ConfigSettingType.SYSTEM);
            if (csList.Count > 0 && csList[0].IntegerValue.Value < nMaxModule)
            {
                nMaxModule = csList[0].IntegerValue.Value;
            }

            // hidDebugMsg collects "(prefix - seats : active)" for each module, joined by " | ".
            // Two modules give, for example, "(A - 5 : 3) | (B - 10 : 10)".
            l = string.Format("({0} - {1} : {2})", ldef.Prefix, nMaxModule, activeModuleUsers);
            if (hidDebugMsg.Value == "")
            {
                hidDebugMsg.Value = l;
            }
            else
            {
                hidDebugMsg.Value = hidDebugMsg.Value + " | " + l;
            }

            //only for WinAuth Login, if "EnableWindowsAccessManagement" configured to be false, hide it regardless of licence count
            if (((nMaxModule > 0) ||
                    (ldef.LicenseType == LicenseType.WinNTAuth) ||
                    (ldef.LicenseType == LicenseType.Portal)) &&
                (ldef.LicenseType != LicenseType.WinNTAuth || this.IsEnabledWindowsAccessManagement()))
            {
                // A row is shown when the module has seats, or for WinNTAuth and Portal whatever
                // their seats. WinNTAuth is still hidden when IsEnabledWindowsAccessManagement is
                // false.
                DataRow row = tbl.NewRow();
                row["ModuleId"] = (int)ldef.LicenseType;
                row["Prefix"] = ldef.Prefix;
                row["ModuleName"] = this.GetLicenseModuleName(ldef.LicenseType, ldef.ShortDescription) + ":";

                if (string.IsNullOrEmpty(userId))
                {
                    // Without a user id, a module starts Enabled only while seats remain: 3 active
                    // of 5 gives Enabled, 5 of 5 gives Disabled. With an id, the row shows whether
                    // that user holds the licence.
                    row["Enabled"] = (activeModuleUsers >= nMaxModule) ? 0 : 1;
                }
                else
                {
                    row["Enabled"] = CheckUserLicense(LoginString, userId, ldef.LicenseType, ldef.Prefix) ? 1 : 0;
                }

                // One over-subscribed module is enough to report the limit as not met.
                if (activeModuleUsers > nMaxModule)
                {
                    bMeetMax = false;
                }

                if (NoUserEditRights)
                {
                    row["Editable"] = 0;
                }
                else if (m_State != PageState.AddNew)
                {
                    // When editing, the built-in ids cannot change their accounting or
                    // Windows-access rows, while their mobile rows stay editable.
                    row["Editable"] = (this.IsIgnoreUser(userId) &&
                                      (ldef.LicenseType == LicenseType.MaxAccounting || ldef.LicenseType == LicenseType.WinNTAuth))
                                      ? 0 : 1;

                    if (IsIgnoreUser(userId) 
                        && (ldef.LicenseType == LicenseType.MaxMobileSync || ldef.LicenseType == LicenseType.MaxSmartConnect))
                    {
                        row["Editable"] = 1;
                    }
                }
                else
                {
                    row["Editable"] = 1;
                }

                tbl.Rows.Add(row);
            }
        }

        // The service row is always added last, after all module rows.
        tbl.Rows.Add(getServiceRow(tbl, u, userId, NoUserEditRights));
        this.gdvLicModules.DataSource = tbl.DefaultView;
        this.gdvLicModules.DataBind();

        return bMeetMax;
    }

    /// <summary>
    /// Extra row for service login. It is Enabled from the user's AllowServiceLogin when a user id
    /// is given, and editable unless NoUserEditRights.
    /// </summary>
    private DataRow getServiceRow(DataTable licTbl, Valraria.Data.User u, string userId, Boolean NoUserEditRights)
    {
        DataRow row = licTbl.NewRow();
        row["ModuleId"] = 6;
        row["Prefix"] = "";
        row["ModuleName"] = this.m_StrResMgr.GetString(-1, "FLD_USER_SERVICE", true) + ":";

        if (string.IsNullOrEmpty(userId))
        {
            row["Enabled"] = false;
        }
        else
        {
            row["Enabled"] = u.Rights.AllowServiceLogin.Value ? 1 : 0;
        }

        row["Editable"] = NoUserEditRights ? 0 : 1;

        return row;
    }

    /// <summary>
    /// Localized names for four module types. For accounting, the word "Accounting" inside the
    /// licence's own description is replaced by the localized text, so "Accounting Pro" becomes the
    /// localized word followed by " Pro". Other types, or an empty resource, use the description
    /// unchanged.
    /// </summary>
    private string GetLicenseModuleName(Valraria.License.LicenseType moduleType, string defaultName)
    {
        string name = null;
        switch (moduleType)
        {
            case LicenseType.WinNTAuth:
                name = m_StrResMgr.GetString(-1, "FLD_USER_WINDOWS_ACCESS", true);
                break;

            case LicenseType.Portal:
                name = m_StrResMgr.GetString(-1, "FLD_USER_PORTAL", true);
                break;

            case LicenseType.MaxAccounting:
                name = m_StrResMgr.GetString(-1, "FLD_USER_ACCOUNTING", true);
                break;
            case LicenseType.MaxMobileSync:
                name = m_StrResMgr.GetString(-1, "FLD_USER_MaxMobileSync", true);
                break;

        }
        if (string.IsNullOrEmpty(name))
        {
            name = defaultName;
        }
        else if ((int)LicenseType.MaxAccounting == (int)moduleType)
        {
            name = defaultName.Replace("Accounting", name);
        }
        return name;
    }
    /// <summary>
    /// True when the first grid row for the type has its drop-down on index 0, meaning Enabled. A
    /// type with no row gives false.
    /// </summary>
    private bool GetModuleLoginValue(Valraria.License.LicenseType moduleType)
    {
        foreach (GridViewRow gvr in this.gdvLicModules.Rows)
        {
            LicenseType moduleId = (LicenseType)System.Convert.ToInt32(((HiddenField)gvr.FindControl("hdfLicModuleId")).Value);
            if (moduleType == moduleId)
            {
                if (((DropDownList)gvr.FindControl("ddlLicEnabled")).SelectedIndex == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        return false;
    }

    private void BindGeneralPageReportList(DataTable userTable)
    {
        // Binds the reports-to list from the same table and columns as the binding just before the
        // call.
        DataView dv = new DataView(userTable);
        ddlReportTo.DataSource = dv;
        ddlReportTo.DataTextField = "DATA0002";
        ddlReportTo.DataValueField = "Key";
        ddlReportTo.DataBind();
    }

    protected void gdvLicModules_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Item 0 of the drop-down means Enabled and item 1 means Disabled, and every reader of the
        // grid relies on that order. A hidden Enabled value of "1" selects item 0 and anything
        // else selects item 1. An Editable value of "0" disables the control.
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            string enabledValue = ((HiddenField)e.Row.FindControl("hdfLicEnabled")).Value;
            DropDownList ddlEnabled = (DropDownList)e.Row.FindControl("ddlLicEnabled");

            if (enabledValue == "1")
            {
                ddlEnabled.SelectedIndex = 0;
            }
            else
            {
                ddlEnabled.SelectedIndex = 1;
            }

            ddlEnabled.Items[0].Text = m_StrResMgr.GetString(-1, "GEN_USER_ENABLED", true);
            ddlEnabled.Items[1].Text = m_StrResMgr.GetString(-1, "GEN_USER_DISABLED", true);


            if (((HiddenField)e.Row.FindControl("hdfLicEditable")).Value == "0")
            {
                ddlEnabled.Enabled = false;
            }
        }
    }

    protected void ddlLicEnabled_SelectedIndexChanged(object sender, EventArgs e)
    {
        DropDownList locDdlEnabled = ((DropDownList)(sender));

        GridViewRow parentRow = (GridViewRow)locDdlEnabled.NamingContainer;

        string modulePrefix = ((HiddenField)parentRow.FindControl("hdfLicPrefix")).Value;
        LicenseType moduleId = (LicenseType)System.Convert.ToInt32(((HiddenField)parentRow.FindControl("hdfLicModuleId")).Value);


        int activeModuleUsers = GetEnabledLicenseCount(LoginString, moduleId, modulePrefix);
        int nMaxModule = GetInstalledLicenseCount(moduleId, modulePrefix);
        ConfigSettingList csList = ABMaster.CreateConfigSettingAccess(this.LoginString).ReadList(MxSearchString.MakeEQ("KeyCode", "MAX_HOSTED_USERS"), (int)ConfigSettingType.SYSTEM);
        if (csList.Count > 0 && csList[0].IntegerValue.Value < nMaxModule)
        {
            nMaxModule = csList[0].IntegerValue.Value;
        }
    }
    #endregion

    #region GetTabData

    // Collect data for user general tab.
    private void GetTabData_UserGeneral(Valraria.Data.User u)
    {
        if (m_State == PageState.AddNew)
        {
            // User ids are stored upper-case and are set only when adding; an existing user keeps
            // its id.
            u.UserId.Value = txtUserId.Text.ToUpperInvariant();
        }

        u.Details.MrMs.Value = txtMrMs.Text;
        u.Details.FirstName.Value = txtFirstName.Text;
        u.Details.Initial.Value = txtInitial.Text;
        u.Details.LastName.Value = txtLastName.Text;
        u.Details.Salutation.Value = txtSalution.Text;
        u.AlternateDisplayName.Value = txtDisplayName.Text;
        u.Details.Position.Value = txtPosition.Text;
        u.Details.ReportTo.Value = ddlReportTo.SelectedValue;

        

        u.Details.Company.Value = txtCompany.Text;
        u.Details.Department.Value = txtDept.Text;
        u.Details.Division.Value = txtDivision.Text;
        u.Details.AddressLine1.Value = txtAddr1.Text;
        u.Details.AddressLine2.Value = txtAddr2.Text;
        u.Details.City.Value = txtCity.Text;
        u.Details.StateProvince.Value = txtStCoProv.Text;
        u.Details.ZipCode.Value = txtZip.Text;
        u.Details.Country.Value = txtCountry.Text;
        u.Details.Phone1.Value = txtPhone1.Text;
        u.Details.Phone1Extension.Value = txtPhoneExt1.Text;
        u.Details.Phone2.Value = txtPhone2.Text;
        u.Details.Phone2Extension.Value = txtPhoneExt2.Text;
        u.Details.Phone3.Value = txtPhone3.Text;
        u.Details.Phone3Extension.Value = txtPhoneExt3.Text;
        u.Details.Phone4.Value = txtPhone4.Text;
        u.Details.Phone4Extension.Value = txtPhoneExt4.Text;
        u.Rights.AllowPublicAccess.Value = rdbPublic.Checked;
        u.Details.WebSite.Value = txtWebsite.Text;

        //Rights access
        if (this.IsEnabledWindowsAccessManagement())
        {
            // Windows login is written only when access management is enabled; otherwise the
            // stored value is kept. Portal login and service login follow the Portal and
            // HostedCloud rows, and a missing row means false.
            u.Rights.AllowValrariaLogin.Value = GetModuleLoginValue(LicenseType.WinNTAuth);
        }
        u.Rights.AllowPortalLogin.Value = GetModuleLoginValue(LicenseType.Portal);
        u.Rights.AllowServiceLogin.Value = GetModuleLoginValue(LicenseType.HostedCloud);
        
    }

    /// <summary>
    /// Copies the primary address into Details. When all three address definitions and all three
    /// display-name definitions are found, it also writes the six boxes into UDF fields, with
    /// address 1 holding the primary address. If any definition is missing, no UDF field is
    /// touched.
    /// </summary>
    private void GetTabData_UserEmails(Valraria.Data.User u, ref List<MxField> udfUpdate, ref List<MxField> udfInsert)
    {
        u.Details.EmailAddress.Value = txtEmail1.Text.Trim();

        bool isHostedCloudMode = General.IsEnabledHostedCloudMode();

        UdfDefinitionList udfl = null;
        UdfDefinition udfAdress1 = null;
        UdfDefinition udfAdress2 = null;
        UdfDefinition udfAdress3 = null;

        UdfDefinition udfDisplayName1 = null;
        UdfDefinition udfDisplayName2 = null;
        UdfDefinition udfDisplayName3 = null;

        List<UdfDefinition> defsEmailAddress = new List<UdfDefinition>();
        List<UdfDefinition> defsDisplayName = new List<UdfDefinition>();

        if (m_State == PageState.AddNew)
        {
            udfl = CreateDetailFieldAccess().ReadUdfDefinitionList(CurrentUser.Key);
        }
        else
        {
            udfl = CreateDetailFieldAccess().ReadUdfDefinitionAndUdfList(u.Key, true);
        }
        foreach (UdfDefinition ud in udfl)
        {
            if (ud.TypeId == USER_EMAIL_ADDRESS1)
            {
                udfAdress1 = ud;
            }
            else if (ud.TypeId == USER_EMAIL_ADDRESS2)
            {
                udfAdress2 = ud;
            }
            else if (ud.TypeId == USER_EMAIL_ADDRESS3)
            {
                udfAdress3 = ud;
            }
            else if (ud.TypeId == USER_EMAIL_DISPLAY_NAME1)
            {
                udfDisplayName1 = ud;
            }
            else if (ud.TypeId == USER_EMAIL_DISPLAY_NAME2)
            {
                udfDisplayName2 = ud;
            }
            else if (ud.TypeId == USER_EMAIL_DISPLAY_NAME3)
            {
                udfDisplayName3 = ud;
            }
        }

        if (udfAdress1 != null) defsEmailAddress.Add(udfAdress1);
        if (udfAdress2 != null) defsEmailAddress.Add(udfAdress2);
        if (udfAdress3 != null) defsEmailAddress.Add(udfAdress3);

        if (udfDisplayName1 != null) defsDisplayName.Add(udfDisplayName1);
        if (udfDisplayName2 != null) defsDisplayName.Add(udfDisplayName2);
        if (udfDisplayName3 != null) defsDisplayName.Add(udfDisplayName3);

        // Each list holds at most three entries, one for each matching TypeId, so a count of 3
        // means every definition was found.
        bool isEmailConfigurationValid = (defsEmailAddress.Count == 3);
        bool isDisplayNameConfigurationValid = (defsDisplayName.Count == 3);

        if (isEmailConfigurationValid && isDisplayNameConfigurationValid)
        {
            ((MxString)GetMxField(defsEmailAddress[0], ref udfInsert, ref udfUpdate)).Value = this.txtEmail1.Text.Trim();
            ((MxString)GetMxField(defsEmailAddress[1], ref udfInsert, ref udfUpdate)).Value = this.txtEmail2.Text.Trim();
            ((MxString)GetMxField(defsEmailAddress[2], ref udfInsert, ref udfUpdate)).Value = this.txtEmail3.Text.Trim();

            ((MxString)GetMxField(defsDisplayName[0], ref udfInsert, ref udfUpdate)).Value = this.txtEmailDisplay1.Text;
            ((MxString)GetMxField(defsDisplayName[1], ref udfInsert, ref udfUpdate)).Value = this.txtEmailDisplay2.Text;
            ((MxString)GetMxField(defsDisplayName[2], ref udfInsert, ref udfUpdate)).Value = this.txtEmailDisplay3.Text;
        }
    }

    /// <summary>
    /// Returns the field to write to. It is the stored field, queued for update, or a new empty
    /// one, queued for insert, so the caller can assign the value either way.
    /// </summary>
    private MxField GetMxField(UdfDefinition d, ref List<MxField> udfValuesToInsert, ref List<MxField> udfValuesToUpdate)
    {
        MxField field = null;

        if (d.Field == null)
        {
            field = d.NewEmptyField(false);
            udfValuesToInsert.Add(field);
        }
        else
        {
            field = d.Field;
            udfValuesToUpdate.Add(field);
        }

        return field;
    }
    #endregion

    #region Access Page

    // Initialize user access tab.
    private void InitTab_UserRights(Valraria.Data.User user, Valraria.Data.RightList userRights)
    {
        // The modify and save buttons are disabled in View state, and in Modify state when the
        // logged-in user lacks UserModify.
        if (m_State == PageState.View ||
            (m_State == PageState.Modify && !m_CurrentUser.Rights.UserModify.Value))
        {
            this.btnUserAR1Modify.Enabled = this.btnUserAR1Save.Enabled = false;
        }
        else
        {
            this.btnUserAR1Modify.Enabled = this.btnUserAR1Save.Enabled = true;
        }

        // The view control always shows rights read-only, and the modify control always edits; the
        // page state only enables or disables the buttons.
        this.ucUserRightsView.PageState = PageState.View;
        this.ucUserRightsModify.PageState = PageState.Modify;

        // Get compound user rights
        RightList compoundUserRights = user.Rights.ToCompoundRightList();

        // The view control shows rights built from the User object; the modify control shows the
        // list passed in, already filtered by Page_Load. Team-edition removals use the same
        // step-back loop as Page_Load.
        if (compoundUserRights != null && compoundUserRights.Count > 0)
        {
            for (int i = 0; i < compoundUserRights.Count; ++i)
            {
                Right r = compoundUserRights[i];
                if (r is SecurityRole && ((SecurityRole)r).RightCode.ToString().ToUpper() == "ADMINISTRATOR")
                {
                    if (Editions.IsTeamEdtion())
                    {
                        compoundUserRights.Remove(i);
                        --i;
                    }
                }
                else if (r is SecurityPrivilege && ((SecurityPrivilege)r).RightCode.ToString().ToLower() == "allowmanagecurrrencies")
                {
                    if (Editions.IsTeamEdtion())
                    {
                        compoundUserRights.Remove(i);
                        --i;
                    }
                }
                else if (r is SecurityPrivilege && ((SecurityPrivilege)r).RightCode.ToString().ToLower() == "modifysystemtables")
                {
                    if (Editions.IsTeamEdtion())
                    {
                        compoundUserRights.Remove(i);
                        --i;
                    }
                }
            }
        }

        if (compoundUserRights != null)
        {
            this.ucUserRightsView.BindData(compoundUserRights);
        }

        if (userRights != null)
        {
            this.ucUserRightsModify.BindData(userRights);
        }

        // Baseline for isNewDelRightsAdded; SaveRights replaces it after each save.
        Session["initialUserRights"] = compoundUserRights; //copy original user rights
    }

    /// <summary>
    /// True when any permission's Delete, or the AllowDelete privilege, changes from a value other
    /// than Allow to Allow compared with the baseline. Entries are matched by Key, and types are
    /// compared exactly with GetType, so only SecurityPermissions and SecurityPrivilege entries are
    /// checked.
    /// </summary>
    protected bool isNewDelRightsAdded()
    {
        RightList initialRightsList = (RightList)Session["initialUserRights"];
        RightList newRightsList = ucUserRightsModify.GetSecurityRightList();

        //Check permissions
        for (int i = 0; i < initialRightsList.Count; i++)
        {
            if (initialRightsList[i].GetType() == typeof(Valraria.Data.SecurityPermissions))
            {
                Valraria.Data.SecurityPermissions initialPermRight = (Valraria.Data.SecurityPermissions)initialRightsList[i];
                for (int j = 0; j < newRightsList.Count; j++)
                {
                    if (newRightsList[j].Key == initialPermRight.Key)
                    {
                        Valraria.Data.SecurityPermissions newPermRight = (Valraria.Data.SecurityPermissions)newRightsList[j];
                        if (initialPermRight.Delete != RightValues.Allow)
                        {
                            if (newPermRight.Delete == RightValues.Allow)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            else if (initialRightsList[i].GetType() == typeof(Valraria.Data.SecurityPrivilege))
            {
                Valraria.Data.SecurityPrivilege initialPrivRight = (Valraria.Data.SecurityPrivilege)initialRightsList[i];
                if (initialPrivRight.RightCode == RightCodePrivileges.AllowDelete)
                {
                    for (int j = 0; j < newRightsList.Count; j++)
                    {
                        if (newRightsList[j].Key == initialPrivRight.Key)
                        {
                            Valraria.Data.SecurityPrivilege newPrivRight = (Valraria.Data.SecurityPrivilege)newRightsList[j];
                            if (initialPrivRight.Access != RightValues.Allow)
                            {
                                if (newPrivRight.Access == RightValues.Allow)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Refreshes the compound view first, then writes the modify control's rights for an existing
    /// user. A new user's rights are written by btnUserSave_Click after the insert. The baseline is
    /// replaced, and the page returns to the read-only view with tabs enabled.
    /// </summary>
    protected void SaveRights()
    {
        pgtUserPropTabs.Enabled = true;
        RefreshUserAccessRights();

        RightList rlist = ucUserRightsModify.GetSecurityRightList();
        if (m_State != PageState.AddNew)
        {
            CreateUserAccess().UpdateUserRights(hdfUserKey.Value, rlist);
        }

        Session["initialUserRights"] = rlist; //copy original user rights

        panDelRights.Visible = false;
        pgtUserPropTabs.Enabled = true;
        mtvUserRights.SetActiveView(vueUserRightsView);
    }

    protected void btnUserRightModify_Click(object sender, System.EventArgs e)
    {
        // Tabs are disabled while rights are being modified, so the user finishes with Save or
        // Cancel, which both enable them again.
        mtvUserRights.SetActiveView(vueUserRightsModify);
        pgtUserPropTabs.Enabled = false;
    }

    protected void btnUserRightDefMxDist_Click(object sender, System.EventArgs e)
    {
    }

    protected void btnUserRightSave_Click(object sender, System.EventArgs e)
    {
        // Granting delete needs the typed confirmation word; other changes save at once.
        if (isNewDelRightsAdded())
        {
            this.panDelRights.Visible = true;
            txtDelRights.Focus();
            txtDelRights.MaxLength = m_StrResMgr.GetString(-1, "GEN_USER_DEL_TEXT", true).Length;
        }
        else
        {
            SaveRights();
        }
    }

    protected void btnUserRightCancel_Click(object sender, System.EventArgs e)
    {
        this.panDelRights.Visible = false;
        pgtUserPropTabs.Enabled = true;
        mtvUserRights.SetActiveView(vueUserRightsView);
    }

    protected void btnDelOK_Click(object sender, System.EventArgs e)
    {

        // Same case-sensitive check of the typed word as on the group and team panels.
        if (String.Compare(txtDelRights.Text, m_StrResMgr.GetString(-1, "GEN_USER_DEL_TEXT", true), false) == 0)
        {
            SaveRights();
        }
        else
        {
            lblDelMsg.Text = m_StrResMgr.GetString(-1, "GEN_USER_DEL_ERROR", true);
            txtDelRights.Focus();
        }
        txtDelRights.Text = "";
    }
    #endregion

    #region UDF
    private void InitTab_Udfs(Valraria.Data.User u)
    {
        // Only enables or disables the UDF panel and its save button, according to the page state.
        if (m_State == PageState.View)
        {
            this.panViewUserUdfs.Enabled = btnUserUdfSave.Enabled = false;
        }
        else
        {
            this.panViewUserUdfs.Enabled = btnUserUdfSave.Enabled = true;
        }
    }
    #endregion

    #region Windows user
    private void InitTab_WinAuth(Valraria.Data.User u)
    {
        // The inner multiview always starts on the list view, not the delete confirmation.
        WinUserEditMultiView.SetActiveView(WinUserEditView);

        // The lockout rules match the other tabs; when locked, the grid is not loaded at all.
        if (m_State == PageState.View ||
            (m_State == PageState.Modify && !m_CurrentUser.Rights.UserModify.Value))
        {
            this.panViewUserWinAuth.Enabled = btnUserWinAdd.Enabled = btnUserWinDelete.Enabled = false;
            return;
        }

        // Delete starts disabled until a row is checked. The user id is kept in
        // hidWinAuthUserIdTemp for later handlers. When adding it is empty, so the grid reads the
        // session list.
        this.panViewUserWinAuth.Enabled = btnUserWinAdd.Enabled = true;
        btnUserWinDelete.Enabled = false;

        hidWinAuthUserIdTemp.Value = u.UserId.Value;
        Init_WinAuthUsersGrid(u.UserId.Value);
    }

    private void Init_WinAuthUsersGrid(string userid)
    {
        // With a user id, the logins come from the store. Without one, they come from
        // Session["initialWinUser"], the list kept while a new user is being added.
        if (!String.IsNullOrEmpty(userid))
        {
            List<NtUserInfo> allNTUserInfoByUser = GetWindowsAuthenticationUserList(userid);

            DataTable lsMemberTbl = ReadWindowsAuthenticationUserMemberTable(allNTUserInfoByUser, userid);

            BindWindowsAuthenticationUsersTable(lsMemberTbl);
        }
        else
        {
            List<NtUserInfo> allNTUserInfoByUser = new List<NtUserInfo>();
            if (Session["initialWinUser"] != null)
                allNTUserInfoByUser = (List<NtUserInfo>)Session["initialWinUser"];

            DataTable lsTbl = ReadWindowsAuthenticationUserMemberTable(allNTUserInfoByUser, null);

            BindWindowsAuthenticationUsersTable(lsTbl);
        }
    }

    private void BindWindowsAuthenticationUsersTable(DataTable mTbl)
    {
        string cSortField = "NtUser";
        string cSortDirection = "ASC";

        DataView dvList = new DataView(mTbl);

        // The first call seeds SortField NtUser and SortDirection ASC in ViewState. Later calls
        // take the field from ViewState and invert the stored direction when building the sort
        // expression.
        if (this.ViewState["SortField"] == null && this.ViewState["SortDirection"] == null)
        {
            this.ViewState["SortField"] = cSortField; ;
            this.ViewState["SortDirection"] = cSortDirection;
        }
        else if (this.ViewState["SortField"].ToString() != "")
        {
            if (this.ViewState["SortDirection"].ToString() == "ASC")
            {
                cSortDirection = "DESC";
            }
            else
            {
                cSortDirection = "ASC";
            }
            cSortField = this.ViewState["SortField"].ToString();
        }
        dvList.Sort = cSortField + " " + cSortDirection;

        gdvViewUserWinAuth.DataSource = dvList;
        gdvViewUserWinAuth.DataBind();
    }

    private List<NtUserInfo> GetWindowsAuthenticationUserList(string userid)
    {
        // Reads a user's Windows logins inside a pushed activation context, popped before
        // returning.
        IntPtr prevContext = ValrariaSession.PushActivationContext();
        bool UseNtAuthentication = (bool)Session["USE_NT_AUTHENTICATION"];
        TokenManager tmgr = ValrariaSession.GetTokenManager(UseNtAuthentication, System.Web.HttpContext.Current.Application);
        List<NtUserInfo> lsUserWithNtUser = LoginManagerSQL.GetAllNtuserList(SessionVars.GetAddressBookWSName(Session), UseNtAuthentication, userid);
        ValrariaSession.PopActivationContext(prevContext);
        return lsUserWithNtUser;
    }

    //Get or Read the table (userid, ntgroup)
    private DataTable ReadWindowsAuthenticationUserMemberTable(List<NtUserInfo> allNTUserInfoByUser, string userid)
    {
        // Builds the grid table. NtUser is the primary key, so two logins with the same name make
        // Rows.Add throw. DataTable comparisons ignore case by default, so "a" and "A" count as
        // the same name.
        DataTable tbl = this.CreateWindowsAuthenticationTable();

        for (int i = 0; i < allNTUserInfoByUser.Count; i++)
        {
            DataRow r = tbl.NewRow();
            r["UserID"] = userid;
            r["NtUser"] = allNTUserInfoByUser[i].NtUser;
            r["Enabled"] = allNTUserInfoByUser[i].NtUserEnabled;
            tbl.Rows.Add(r);
        }

        return tbl;
    }

    private DataTable CreateWindowsAuthenticationTable()
    {
        DataTable tbl = new DataTable();
        tbl.Columns.Add("UserID", typeof(string));
        tbl.Columns.Add("NtUser", typeof(string));
        tbl.Columns.Add("Enabled", typeof(string));
        tbl.PrimaryKey = new DataColumn[] { tbl.Columns["NtUser"] };

        return tbl;
    }

    private void Init_WinAuthUsersEdit(string userid, string ntUser, bool enabled)
    {
        // With both values given, the editor shows an existing login. Otherwise it is cleared for
        // a new login tied to the user id kept in hidWinAuthUserIdTemp.
        if (userid != null && ntUser != null)
        {
            this.txtWinUserNameValue.Text = ntUser;
            WebUserNameValue.Value = userid;
            ckWinUserEnabeld.Checked = enabled;
        }
        else
        {
            this.txtWinUserNameValue.Text = "";
            ckWinUserEnabeld.Checked = enabled;
            WebUserNameValue.Value = hidWinAuthUserIdTemp.Value;
        }
    }

    protected void chkWinAuthUsers_CheckedChanged(object sender, EventArgs e)
    {
        //judge if there is at least on item checked
        bool checked_exist = false;
        // Delete is enabled while at least one row is checked. Other handlers call this directly
        // after rebinding, to refresh the button.
        foreach (GridViewRow row in gdvViewUserWinAuth.Rows)
        {
            if (((CheckBox)row.FindControl("chkSelect")).Checked == true)
            {
                checked_exist = true;
                break;
            }
        }

        //make sure that at least one is checked to delete
        if (checked_exist)
        {
            btnUserWinDelete.Enabled = true;
        }
        else
        {
            btnUserWinDelete.Enabled = false;
        }
    }

    protected void btnUserWinAdd_Click(object sender, EventArgs e)
    {
        // Opens the editor empty and disabled, for a new login.
        Init_WinAuthUsersEdit(null, null, false);

        this.mtvUserProperties.SetActiveView(vueUserWinAuthAdd);
    }

    protected void lnbWinUserName_Click(object sender, EventArgs e)
    {
        string ntUser = "";
        bool enabled = false;
        string webUser = "";

        foreach (GridViewRow row in gdvViewUserWinAuth.Rows)
        {
            if (((LinkButton)row.FindControl("lnbName")) == (LinkButton)sender)
            {
                // Finds the clicked link's row. A hidden Enabled value of "0" means disabled;
                // anything else means enabled.
                webUser = ((HiddenField)row.FindControl("hidWinAuthUserId")).Value;
                ntUser = ((HiddenField)row.FindControl("hidWinAuthNtUserId")).Value;
                enabled = ((HiddenField)row.FindControl("hidWinAuthNtUserEnabled")).Value == "0" ? false : true;
                break;
            }
        }

        Init_WinAuthUsersEdit(webUser, ntUser, enabled);

        this.mtvUserProperties.SetActiveView(vueUserWinAuthAdd);
    }
    protected void btnUserWinDelete_Click(object sender, EventArgs e)
    {
        WinUserEditMultiView.SetActiveView(WinUserDeleteView);
    }

    protected void WinUserDeleteYesButton_OnClick(object sender, EventArgs e)
    {
        // An existing user's logins change in the store at once. A user being added only changes
        // the session list, which is written when the user is saved.
        if (m_State != PageState.AddNew)
        {
            WinUserChangeDeleteIntoDatabase();
        }
        else
        {
            WinUserChangeDeleteIntoSession();
        }
    }

    protected void WinUserChangeDeleteIntoSession()
    {
        // When adding a new user the Windows accounts are kept in the session
        List<NtUserInfo> allNTUserInfoByUser = GetCheckedWinUserInfoList();
        List<NtUserInfo> initialWinUser = new List<NtUserInfo>();
        if (Session["initialWinUser"] != null)
            initialWinUser = (List<NtUserInfo>)Session["initialWinUser"];

        for (int i = 0; i < allNTUserInfoByUser.Count; i++)
        {
            for (int j = 0; j < initialWinUser.Count; j++)
            {
                if (allNTUserInfoByUser[i].NtUser.ToLower() == initialWinUser[j].NtUser.ToLower())
                {
                    initialWinUser.Remove(initialWinUser[j]);
                    break;
                }
            }
        }

        //store the values back to session
        Session["initialWinUser"] = initialWinUser;

        //Init the grid
        DataTable lsTbl = ReadWindowsAuthenticationUserMemberTable(initialWinUser, null);

        BindWindowsAuthenticationUsersTable(lsTbl);

        chkWinAuthUsers_CheckedChanged(null, EventArgs.Empty);
        WinUserEditMultiView.SetActiveView(WinUserEditView);
        this.mtvUserProperties.SetActiveView(vueUserWinAuth);
    }

    protected void WinUserChangeDeleteIntoDatabase()
    {
        // Removes the checked logins of the user kept in hidWinAuthUserIdTemp. The grid is rebuilt
        // from a fresh read only when the removal reports success. With nothing checked no call is
        // made, and the confirmation view simply closes.
        string WebUserName = hidWinAuthUserIdTemp.Value;
        List<NtUserInfo> currentWinUserInfo = null;

        List<string> ConfigSettingIds = GetCheckedWinUserList();

        bool removed = false;
        IntPtr prevContext = ValrariaSession.PushActivationContext();
        bool UseNtAuthentication = (bool)Session["USE_NT_AUTHENTICATION"];
        TokenManager tmgr = ValrariaSession.GetTokenManager(UseNtAuthentication, System.Web.HttpContext.Current.Application);
        string instance = SessionVars.GetAddressBookWSName(Session);
        if (ConfigSettingIds.Count > 0)
        {
            removed = LoginManagerSQL.LoginAuthNtUSerRemove(instance, UseNtAuthentication, WebUserName, ConfigSettingIds);

            currentWinUserInfo = LoginManagerSQL.GetAllNtuserList(instance, UseNtAuthentication, WebUserName);         //read from Database
        }
        ValrariaSession.PopActivationContext(prevContext);

        if (removed)
        {
            DataTable lsTbl = ReadWindowsAuthenticationUserMemberTable(currentWinUserInfo, WebUserName);

            BindWindowsAuthenticationUsersTable(lsTbl);
            chkWinAuthUsers_CheckedChanged(null, EventArgs.Empty);

            WinUserEditMultiView.SetActiveView(WinUserEditView);

            this.mtvUserProperties.SetActiveView(vueUserWinAuth);
        }
        else
        {
            WinUserEditMultiView.SetActiveView(WinUserEditView);
        }
    }

    protected void WinUserDeleteNoButton_OnClick(object sender, EventArgs e)
    {
        WinUserEditMultiView.SetActiveView(WinUserEditView);
    }

    protected void btnWinUserChangeSave_Click(object sender, EventArgs e)
    {
        if (m_State != PageState.AddNew)
        {
            WinUserChangeSaveIntoDatabase();
        }
        else
        {
            WinUserChangeSaveIntoSession();
        }
    }

    protected void WinUserChangeSaveIntoSession()
    {
        //define config setting elements
        bool isExisting = false;     //is new add or modify
        string WebUserName = WebUserNameValue.Value;
        string ntUser = this.txtWinUserNameValue.Text.Trim();
        bool NtUserEnabled = ckWinUserEnabeld.Checked;

        List<NtUserInfo> allNTUserInfoByUser = new List<NtUserInfo>();
        List<NtUserInfo> initialWinUser = new List<NtUserInfo>();

        // A blank name stops here with a required-field message, leaving the session list
        // unchanged.
        if (String.IsNullOrEmpty(ntUser))
        {
            this.vcmWinUserValidator.IsValid = false;
            this.vcmWinUserValidator.ErrorMessage = m_StrResMgr.GetString(-1, "GEN_ITEM_TXT_REQUIRED_FIELD", true); ;
            return;
        }

        if (Session["initialWinUser"] != null)
            initialWinUser = (List<NtUserInfo>)Session["initialWinUser"];

        for (int i = 0; i < initialWinUser.Count; i++)
        {
            if (initialWinUser[i].NtUser.ToLower() == ntUser.ToLower())
            {
                allNTUserInfoByUser.Add(new NtUserInfo(initialWinUser[i].NtUser, NtUserEnabled ? 1 : 0));
                isExisting = true;
            }
            else
            {
                allNTUserInfoByUser.Add(new NtUserInfo(initialWinUser[i].NtUser, initialWinUser[i].NtUserEnabled));
            }
        }

        if (!isExisting)       //no user exist with the same id
        {
            allNTUserInfoByUser.Add(new NtUserInfo(ntUser, NtUserEnabled ? 1 : 0));
        }

        //store the values back to session CopyWinUser
        Session["initialWinUser"] = allNTUserInfoByUser;

        //Init the grid
        DataTable lsTbl = ReadWindowsAuthenticationUserMemberTable(allNTUserInfoByUser, null);

        BindWindowsAuthenticationUsersTable(lsTbl);

        this.mtvUserProperties.SetActiveView(vueUserWinAuth);
    }
    protected void WinUsersChangeSaveWithNewUser(string userid)
    {
        // Writes every login collected in the session for the newly inserted user, inside one
        // activation context, then clears the session list so it cannot be applied to another
        // user.
        List<NtUserInfo> allNTUserInfoByUser = new List<NtUserInfo>();
        if (Session["initialWinUser"] != null)
            allNTUserInfoByUser = (List<NtUserInfo>)Session["initialWinUser"];
        IntPtr prevContext = ValrariaSession.PushActivationContext();
        bool UseNtAuthentication = (bool)Session["USE_NT_AUTHENTICATION"];
        TokenManager tmgr = ValrariaSession.GetTokenManager(UseNtAuthentication, System.Web.HttpContext.Current.Application);
        string instance = SessionVars.GetAddressBookWSName(Session);
        // One window user
        foreach (NtUserInfo info in allNTUserInfoByUser)
        {
            string ntUser = info.NtUser.Trim();
            bool NtUserEnabled = (info.NtUserEnabled == 1) ? true : false;
            LoginManagerSQL.LoginAuthNtUSerSetup(instance, UseNtAuthentication, userid, ntUser, NtUserEnabled);
        }
        ValrariaSession.PopActivationContext(prevContext);
        //clean the variable
        Session["initialWinUser"] = null;
    }
    protected void WinUserChangeSaveIntoDatabase()
    {
        //define config setting elements
        bool saved = false;
        // Adds or updates one login for the user in WebUserNameValue, then reads the list again.
        // The grid is rebound only when the setup call reports success.
        string WebUserName = WebUserNameValue.Value;
        string ntUser = this.txtWinUserNameValue.Text.Trim();
        bool NtUserEnabled = ckWinUserEnabeld.Checked;
        List<NtUserInfo> currentWinUserInfo = null;

        //00-Set Validator info
        this.vcmWinUserValidator.IsValid = true;
        this.vcmWinUserValidator.ErrorMessage = "";
        //0- Are there any setting info? If not, return in warning
        if (String.IsNullOrEmpty(ntUser))
        {
            this.vcmWinUserValidator.IsValid = false;
            this.vcmWinUserValidator.ErrorMessage = m_StrResMgr.GetString(-1, "GEN_ITEM_TXT_REQUIRED_FIELD", true); ;
            return;
        }
        //1- Save info to db
        IntPtr prevContext = ValrariaSession.PushActivationContext();
        bool UseNtAuthentication = (bool)Session["USE_NT_AUTHENTICATION"];
        TokenManager tmgr = ValrariaSession.GetTokenManager(UseNtAuthentication, System.Web.HttpContext.Current.Application);
        string instance = SessionVars.GetAddressBookWSName(Session);
        saved = LoginManagerSQL.LoginAuthNtUSerSetup(instance, UseNtAuthentication, WebUserName, ntUser, NtUserEnabled);
        currentWinUserInfo = LoginManagerSQL.GetAllNtuserList(instance, UseNtAuthentication, WebUserName);             //read from Database
        ValrariaSession.PopActivationContext(prevContext);
        //2- Show User the result
        if (saved)
        {
            //read data, init the grid
            //2-1-Read data
            DataTable lsTbl = ReadWindowsAuthenticationUserMemberTable(currentWinUserInfo, WebUserName);
            //2-2-Init the grid
            BindWindowsAuthenticationUsersTable(lsTbl);

            //2-3-Init the screen
            this.mtvUserProperties.SetActiveView(vueUserWinAuth);
        }
    }

    protected void btnWinUserChangeCancel_Click(object sender, EventArgs e)
    {
        this.mtvUserProperties.SetActiveView(vueUserWinAuth);
    }

    protected void gdvViewUserWinAuth_OnSorting(object sender, GridViewSortEventArgs e)
    {
        // Checked rows are remembered by login name, the grid is rebuilt, and the checks are
        // restored. Clicking the same column (compared ignoring case) flips the stored direction;
        // a new column changes only the field.
        string WebUserName = hidWinAuthUserIdTemp.Value;
        Hashtable checkedItems = this.GetCheckedWinUserItems();

        if (this.ViewState["SortField"].ToString().ToUpper() != e.SortExpression.ToUpper())
        {
            this.ViewState["SortField"] = e.SortExpression;
        }
        else
        {
            if (this.ViewState["SortDirection"].ToString() == "ASC")
            {
                this.ViewState["SortDirection"] = "DESC";
            }
            else
            {
                this.ViewState["SortDirection"] = "ASC";
            }
        }

        Init_WinAuthUsersGrid(WebUserName);
        SetCheckedWinUserItems(checkedItems);
    }

    private List<Valraria.Authentication.NtUserInfo> GetCheckedWinUserInfoList()
    {
        // Collects name and enabled flag of each checked row, for removal from the session list.
        List<Valraria.Authentication.NtUserInfo> checkedItems = new List<NtUserInfo>();

        foreach (GridViewRow gvr in this.gdvViewUserWinAuth.Rows)
        {
            if (((CheckBox)gvr.FindControl("chkSelect")).Checked)	// Checked
            {
                string ntuserid = ((HiddenField)gvr.FindControl("hidWinAuthNtUserId")).Value;
                bool enabled = ((HiddenField)gvr.FindControl("hidWinAuthNtUserEnabled")).Value == "0" ? false : true;
                NtUserInfo ntInfo = new NtUserInfo(ntuserid, enabled ? 1 : 0);
                checkedItems.Add(ntInfo);
            }
        }
        return checkedItems;
    }

    private List<string> GetCheckedWinUserList()
    {
        // Collects just the names of checked rows, for removal from the store.
        List<string> checkedItems = new List<string>();
        foreach (GridViewRow gvr in this.gdvViewUserWinAuth.Rows)
        {
            if (((CheckBox)gvr.FindControl("chkSelect")).Checked)	// Checked
            {
                string ntuserid = ((HiddenField)gvr.FindControl("hidWinAuthNtUserId")).Value;
                checkedItems.Add(ntuserid);
            }
        }
        return checkedItems;
    }

    private Hashtable GetCheckedWinUserItems()
    {
        // Keys are login names and the values are always true; SetCheckedWinUserItems needs only
        // the lookup.
        Hashtable checkedItems = new Hashtable();
        foreach (GridViewRow gvr in this.gdvViewUserWinAuth.Rows)
        {
            if (((CheckBox)gvr.FindControl("chkSelect")).Checked)	// Checked
            {
                checkedItems[((HiddenField)gvr.FindControl("hidWinAuthNtUserId")).Value] = true;
            }
        }
        return checkedItems;
    }
    private void SetCheckedWinUserItems(Hashtable checkedItems)
    {
        foreach (GridViewRow gvr in this.gdvViewUserWinAuth.Rows)
        {
            // Re-checks rows whose login name was checked before the rebind, then refreshes the
            // delete button.
            if (checkedItems[((HiddenField)gvr.FindControl("hidWinAuthNtUserId")).Value] != null)
            {
                ((CheckBox)gvr.FindControl("chkSelect")).Checked = true;
            }
        }
        chkWinAuthUsers_CheckedChanged(null, EventArgs.Empty);
    }
    public string GetUserEnabledStr(string enabledValue)
    {
        // Maps the stored flag to text: "0" gives Disabled, anything else Enabled.
        if (enabledValue == "0")
        {
            return m_StrResMgr.GetString(-1, "GEN_USER_DISABLED", true);
        }
        else
        {
            return m_StrResMgr.GetString(-1, "GEN_USER_ENABLED", true);
        }
    }

    public string GetUserEnabled(Object teamObj)
    {
        // Reads one column from a bound DataRowView of the Windows-login table; the two helpers
        // below do the same for UserID and NtUser.
        return ((DataRowView)teamObj)["Enabled"].ToString();
    }

    public string GetUserKey(Object teamObj)
    {
        return ((DataRowView)teamObj)["UserID"].ToString();
    }

    public string GetUserName(Object teamObj)
    {
        return ((DataRowView)teamObj)["NtUser"].ToString();
    }
    #endregion

    #region Distribution
    private void InitTab_Distribution(Valraria.Data.User u)
    {
        // The lockout rules match the other tabs; when locked, the method returns right after
        // disabling.
        if (m_State == PageState.View ||
            (m_State == PageState.Modify && !m_CurrentUser.Rights.UserModify.Value))
        {
            this.panViewUserDist.Enabled = btnUserDistSave.Enabled = false;
            return;
        }

        this.panViewUserDist.Enabled = btnUserDistSave.Enabled = true;
    }
    #endregion

    #region Message Box
    protected void ShowMessage(string sender, string argument, string msg)
    {
        // Stores what OK should do in two hidden fields and switches to the message view. The
        // fields carry that choice through the postback the OK button causes.
        hdfMsgSender.Value = sender;
        hdfMsgArg.Value = argument;
        lblMessage.Text = msg;
        this.mtvUserProperties.SetActiveView(vueMessage);
    }

    protected void btnMsgOK_Click(object sender, System.EventArgs e)
    {
        string senderValue = hdfMsgSender.Value;
        string argumentVal = hdfMsgArg.Value;
        // The fields are cleared before dispatch. A save rerun that shows another message sets
        // them again.
        hdfMsgSender.Value = hdfMsgArg.Value = "";

        if (senderValue == MSG_ON_SAVE)
        {
            // Reruns the whole save with the current form, including any drop-downs the licence
            // check switched to Disabled.
            btnUserSave_Click(null, EventArgs.Empty);
        }
        else if (senderValue == MSG_ON_GRPSAVE)
        {
            this.mtvUserProperties.SetActiveView(vueUserGroupsAndTeams);
            SetPageTitle();
        }
        else if (senderValue == MSG_ON_ADDNEW_OK)
        {
            // The argument carries the saved user's key, so the list opens with that user
            // selected.
            Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/Users.aspx?CID=user&CurrentKey=" + argumentVal);
        }
        else if (senderValue == MSG_STOP_SAVE)		// Return page to top
        {
            Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/Users.aspx?CID=user");
        }
    }
    #endregion
}
}
