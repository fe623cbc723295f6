/*
 * Shows and edits one set of access rights as four grids: area permissions with read, insert,
 * modify and delete boxes, plus single-box privileges, user roles and printing rights. Each grid
 * is bound to a DataTable keyed by right code. The constructor fills these tables with False rows
 * chosen by edition. A public BindData overload maps NEV, PREV and YESV onto False, Null and True,
 * names the rows, drops unavailable features, binds the grids and sets box states. On save the Get
 * methods read the boxes back into new RightList objects, while PageState, kept in ViewState,
 * switches the grids between view and edit.
 */
namespace RenvaZa
{
    using System;
    using RenvaZa.Content.Controls;
    using System.Data;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

	using Valraria.Data;
    using Valraria.Web.UI.Webcontrols;

    /// <summary>
    ///		View Control for administrator access rights.
    /// </summary>
    public class Controls_AccessRightsCtrl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Backing tables for the permission, privilege, user role and printing grids, in that
        /// order. Each has an Id primary key of its right-code enum so the LoadSecurity methods can
        /// use Rows.Find. SetTblRowNames addresses rows by position, so the order in which the Init
        /// methods add rows is significant.
        /// </summary>
        DataTable
            m_PerTbl,
            m_PriTbl,
            m_RolTbl,
            m_PrnTbl;

        /// <summary>
        /// Current view or edit mode. The PageState setter mirrors it into ViewState under
        /// RightsPageState, and Page_Load reads it back from there on postback.
        /// </summary>
        PageState m_PageState;
        /// <summary>
        /// Taken from session in OnInit. It is used for captions, row names and column headers
        /// without a null check, so it must be present before Page_Load or BindData run.
        /// </summary>
        StrResourceMgr m_StrResMgr;
        /// <summary>
        /// Starts false and is set true in Page_Load when the hosting page's path contains
        /// UserDetails.aspx.
        /// </summary>
        bool m_isUserMode;

        /// <summary>
        /// Label1 to Label3 caption the privilege, user role and printing grids, going by the
        /// resource keys Page_Load assigns to them; each grid sits inside its own panel.
        /// </summary>
        protected Label lblPermission;
        protected Panel PanelPermission;
        protected GridView gdvPermission;
        protected Label Label1;
        protected Panel PanelPrivilege;
        protected GridView gdvPrivilege;
        protected Label Label2;
        protected Panel PanelRoles;
        protected GridView gdvUserRole;
        protected Label Label3;
        protected Panel PanelPrinting;
        protected GridView gdvPrinting;

        #region Constructors...

        /// <summary>
        /// Builds the four schemas first and then fills the rows, because the Init methods write
        /// into named columns that must already exist.
        /// </summary>
        public Controls_AccessRightsCtrl()
        {
            m_PerTbl = new DataTable();
            m_PriTbl = new DataTable();
            m_RolTbl = new DataTable();
            m_PrnTbl = new DataTable();

            // Read, Insert, Modify and Delete hold TriStateCheckBox states: True, False or Null.
            // Null is paired with RightValues.PREV both when loading and when reading back.
            m_PerTbl.Columns.Add("Id", typeof(RightCodePermissions));
            m_PerTbl.Columns.Add("Name", typeof(String));
            m_PerTbl.Columns.Add("Read", typeof(TriStateCheckBox.CheckState));
            m_PerTbl.Columns.Add("Insert", typeof(TriStateCheckBox.CheckState));
            m_PerTbl.Columns.Add("Modify", typeof(TriStateCheckBox.CheckState));
            m_PerTbl.Columns.Add("Delete", typeof(TriStateCheckBox.CheckState));
            // The key is what lets Rows.Find(p.RightCode) locate a row. Adding a second row with
            // the same code makes ADO.NET throw a ConstraintException.
            m_PerTbl.PrimaryKey = new DataColumn[] { m_PerTbl.Columns["Id"] };

            // The privilege, role and printing tables share one shape: Id, Name and a single
            // Access state.
            m_PriTbl.Columns.Add("Id", typeof(RightCodePrivileges));
            m_PriTbl.Columns.Add("Name", typeof(String));
            m_PriTbl.Columns.Add("Access", typeof(TriStateCheckBox.CheckState));
            m_PriTbl.PrimaryKey = new DataColumn[] { m_PriTbl.Columns["Id"] };

            m_RolTbl.Columns.Add("Id", typeof(RightCodeUserRoles));
            m_RolTbl.Columns.Add("Name", typeof(String));
            m_RolTbl.Columns.Add("Access", typeof(TriStateCheckBox.CheckState));
            m_RolTbl.PrimaryKey = new DataColumn[] { m_RolTbl.Columns["Id"] };

            m_PrnTbl.Columns.Add("Id", typeof(RightCodePrintings));
            m_PrnTbl.Columns.Add("Name", typeof(String));
            m_PrnTbl.Columns.Add("Access", typeof(TriStateCheckBox.CheckState));
            m_PrnTbl.PrimaryKey = new DataColumn[] { m_PrnTbl.Columns["Id"] };
            // Which rows exist depends on Editions.IsTeamEdtion at construction time.
            // SetTblRowNames must see the same edition result, or its fixed indexes will not line
            // up.
            InitPermissionGrid();
            InitPrivilegeGrid();
            InitUserRoleGrid();
            InitPrintingGrid();

            // Assigning the field directly skips the grid enabling and the ViewState write that
            // the PageState setter performs.
            m_PageState = PageState.View;
        }

        public PageState PageState
        {
            get
            {
                return m_PageState;
            }

            // Any value other than PageState.View enables all four grids; View disables them.
            // SetCtrlViewState then copies each grid's Enabled flag down to the boxes in its rows.
            set
            {
                m_PageState = value;

                if (m_PageState == PageState.View)
                {
                    gdvPermission.Enabled = false;
                    gdvPrivilege.Enabled = false;
                    gdvUserRole.Enabled = false;
                    gdvPrinting.Enabled = false;
                }
                else
                {
                    gdvPermission.Enabled = true;
                    gdvPrivilege.Enabled = true;
                    gdvUserRole.Enabled = true;
                    gdvPrinting.Enabled = true;
                }

                // ViewState holds this key only after Page_Load's first pass or an earlier set. A
                // set made before that skips the row walk, and the states are applied when
                // BindData next calls SetCtrlViewState.
                if (null != this.ViewState["RightsPageState"])
                {
                    SetCtrlViewState();
                }

                // Written after the row refresh so that the next postback restores this mode in
                // Page_Load.
                ViewState["RightsPageState"] = m_PageState;
            }
        }

        #endregion

        #region Event Handling...
        protected override void OnInit(EventArgs e)
        {
            // Because of the as cast, a missing or differently typed session entry leaves the
            // field null; the dereferences in Page_Load and BindData would then throw
            // NullReferenceException.
            m_StrResMgr = Session["StringResourceManager"] as StrResourceMgr;
            base.OnInit (e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Only forwards to the base class; the load-time work is in Page_Load.
            base.OnLoad (e);
        }

        /// <summary>
        /// On the first request it sets captions and layout and then records the mode. On postback
        /// it restores m_PageState into the field, bypassing the setter, so neither the grids nor
        /// their rows are touched.
        /// </summary>
        protected void Page_Load(Object sender, EventArgs e)
        {
            if (false == IsPostBack)
            {
                lblPermission.Text = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_PERMISSIONS", true);
				Label1.Text = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_PRIVILGES", true);
				Label2.Text = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_USER_ROLE", true);
                Label3.Text = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_ALLOW_PRINTING", true);

                // In hosted cloud mode the printing caption and panel are hidden and the
                // permission panel height is set to 325px. The printing rows are still created and
                // bound.
                if (General.IsEnabledHostedCloudMode())
                {
                    Label3.Visible = false;
                    PanelPrinting.Visible = false;
                    PanelPermission.Style["height"] = "325px";
                }

                // In team edition the role table has only two rows, because InitUserRoleGrid adds
                // the other four only outside it, so the roles panel is shortened to 45px.
                if (Valraria.Portal.Shared.Editions.IsTeamEdtion())
                {
                    PanelRoles.Style["height"] = "45px";
                }

                // Reading PageState returns the current field: View from the constructor, unless a
                // caller set it earlier. Storing the key also makes later PageState sets call
                // SetCtrlViewState.
                ViewState["RightsPageState"] = PageState;
            }
            else if(null == this.ViewState["RightsPageState"])
            {
                m_PageState = PageState.View;   //If page is posting back, and cannot recover the pagestate from viewstate. 
            }
            else
            {
                // The value was stored as a boxed PageState, so this cast unboxes it back.
                m_PageState = (PageState)this.ViewState["RightsPageState"];
            }

            // Evaluated on every request, first load and postback alike, so the flag is set again
            // on each round trip.
            if (this.Page.AppRelativeVirtualPath.Contains("UserDetails.aspx"))
            {
                m_isUserMode = true;
            }
        }

        /// <summary>
        /// Makes the write boxes of one permission row depend on Read. If Read is True they become
        /// editable; otherwise they take Read's value and are locked. Example: Read set to Null
        /// makes Insert, Modify and Delete Null and disabled. Setting Read back to True re-enables
        /// them but keeps their Null values. For SEC_LIB_COMPETITOR only Insert and Modify follow
        /// Read, and Delete is left as it is.
        /// </summary>
        private void OnPermRead_ValueChanged(RightCodePermissions permId, TriStateCheckBox cbRead, TriStateCheckBox cbInsert, TriStateCheckBox  cbModify, TriStateCheckBox cbDelete)
        {
            if (permId == RightCodePermissions.SEC_LIB_COMPETITOR)
            {
                if (cbRead.Value == TriStateCheckBox.CheckState.True)
                {
                    cbInsert.Enabled = cbModify.Enabled = true;
                }
                else
                {
                    // Read is False or Null here, so the locked boxes become False or Null and
                    // never stay True while Read denies access.
                    cbInsert.Value = cbModify.Value = cbRead.Value;
                    cbInsert.Enabled = cbModify.Enabled = false;
                }
            }
            else
            {
                if (cbRead.Value == TriStateCheckBox.CheckState.True)
                {
                    cbInsert.Enabled = cbModify.Enabled = cbDelete.Enabled = true;
                }
                else
                {
                    cbInsert.Value = cbModify.Value = cbDelete.Value = cbRead.Value;
                    cbInsert.Enabled = cbModify.Enabled = cbDelete.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Handles a change in a row's Read box. The sender's NamingContainer is its GridViewRow,
        /// so the sibling boxes and the hdfPerId hidden field are looked up within that same row.
        /// </summary>
        protected void PerRead_CheckValueChanged(Object sender, EventArgs e)
        {
            TriStateCheckBox
                cbRead;
            TriStateCheckBox
                cbInsert,
                cbModify,
                cbDelete;

            GridViewRow gdvRow;

            RightCodePermissions
                permId;

            cbRead = (TriStateCheckBox)sender;
            gdvRow = (GridViewRow)cbRead.NamingContainer;
            // int.Parse throws if the hidden value is empty or not numeric. The value is cast
            // straight to the enum, so it must be a valid permission code.
            permId = (RightCodePermissions)int.Parse(((HiddenField)gdvRow.FindControl("hdfPerId")).Value);
            cbInsert = (TriStateCheckBox)gdvRow.FindControl("tchPerInsert");
            cbModify = (TriStateCheckBox)gdvRow.FindControl("tchPerModify");
            cbDelete = (TriStateCheckBox)gdvRow.FindControl("tchPerDelete");
            OnPermRead_ValueChanged(permId, cbRead, cbInsert, cbModify, cbDelete);
        }

        #endregion

        #region Internal Functions...

        /// <summary>
        /// Adds one permission row per area with all four boxes False. Outside team edition there
        /// are 19 rows. Team edition skips SEC_ORD, SEC_CAMP, SEC_CS, SEC_KB, SEC_QUOTA and
        /// SEC_DASHBOARD, which leaves 13. SetTblRowNames names rows by these positions, so any
        /// change here needs a matching change there.
        /// </summary>
        private void InitPermissionGrid()
        {
            DataRow dr;

            //1. Permission
            dr = m_PerTbl.NewRow();
            dr["Id"] = RightCodePermissions.SEC_LEADS;
            // The chained assignment stores the same boxed False value in all four state columns.
            dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
            m_PerTbl.Rows.Add(dr);

            dr = m_PerTbl.NewRow();
            dr["Id"] = RightCodePermissions.SEC_CONTACTS;
            dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
            m_PerTbl.Rows.Add(dr);

            dr = m_PerTbl.NewRow();
            dr["Id"] = RightCodePermissions.SEC_UDF;
            dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
            m_PerTbl.Rows.Add(dr);

            dr = m_PerTbl.NewRow();
            dr["Id"] = RightCodePermissions.SEC_UDF_MAP;
            dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
            m_PerTbl.Rows.Add(dr);

            dr = m_PerTbl.NewRow();
            dr["Id"] = RightCodePermissions.SEC_NOTES;
            dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
            m_PerTbl.Rows.Add(dr);

            dr = m_PerTbl.NewRow();
            dr["Id"] = RightCodePermissions.SEC_DOCS;
            dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
            m_PerTbl.Rows.Add(dr);

            dr = m_PerTbl.NewRow();
            dr["Id"] = RightCodePermissions.SEC_MAIL_ADDR;
            dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
            m_PerTbl.Rows.Add(dr);

            dr = m_PerTbl.NewRow();
            dr["Id"] = RightCodePermissions.SEC_KB_FILES;
            dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
            m_PerTbl.Rows.Add(dr);

            // SEC_ORD is added only outside team edition, so in team edition every later row sits
            // one index lower.
            if (!Valraria.Portal.Shared.Editions.IsTeamEdtion())
            {
                dr = m_PerTbl.NewRow();
                dr["Id"] = RightCodePermissions.SEC_ORD;
                dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
                m_PerTbl.Rows.Add(dr);
            }

            dr = m_PerTbl.NewRow();
            dr["Id"] = RightCodePermissions.SEC_OPP;
            dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
            m_PerTbl.Rows.Add(dr);

            dr = m_PerTbl.NewRow();
            dr["Id"] = RightCodePermissions.SEC_LIB_STRATEGY;
            dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
            m_PerTbl.Rows.Add(dr);

            // SEC_CAMP, SEC_CS and SEC_KB follow, again only outside team edition; BindData may
            // later remove SEC_KB when the knowledge base is unavailable.
            if (!Valraria.Portal.Shared.Editions.IsTeamEdtion())
            {
                dr = m_PerTbl.NewRow();
                dr["Id"] = RightCodePermissions.SEC_CAMP;
                dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
                m_PerTbl.Rows.Add(dr);

                dr = m_PerTbl.NewRow();
                dr["Id"] = RightCodePermissions.SEC_CS;
                dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
                m_PerTbl.Rows.Add(dr);

                dr = m_PerTbl.NewRow();
                dr["Id"] = RightCodePermissions.SEC_KB;
                dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
                m_PerTbl.Rows.Add(dr);
            }

            dr = m_PerTbl.NewRow();
            dr["Id"] = RightCodePermissions.SEC_USERGROUP;
            dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
            m_PerTbl.Rows.Add(dr);

            dr = m_PerTbl.NewRow();
            dr["Id"] = RightCodePermissions.SEC_LIB_COMPETITOR;
            dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
            m_PerTbl.Rows.Add(dr);

            dr = m_PerTbl.NewRow();
            dr["Id"] = RightCodePermissions.SEC_LIB_ACTIONPLAN;
            dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
            m_PerTbl.Rows.Add(dr);

            // SEC_QUOTA and SEC_DASHBOARD end the table outside team edition; BindData removes
            // SEC_QUOTA when quota management is unavailable.
            if (!Valraria.Portal.Shared.Editions.IsTeamEdtion())
            {
                dr = m_PerTbl.NewRow();
                dr["Id"] = RightCodePermissions.SEC_QUOTA;
                dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
                m_PerTbl.Rows.Add(dr);

                dr = m_PerTbl.NewRow();
                dr["Id"] = RightCodePermissions.SEC_DASHBOARD;
                dr["Read"] = dr["Insert"] = dr["Modify"] = dr["Delete"] = TriStateCheckBox.CheckState.False;
                m_PerTbl.Rows.Add(dr);
            }
        }

        /// <summary>
        /// Adds one privilege row per code with Access False. Outside team edition there are 17
        /// rows. Team edition omits PRIV_SYS_EDIT, the three template and field rows,
        /// SITEADMIN_MANAGE_CURRENCY and PRIV_AUDITLOG, leaving 11, and SetTblRowNames follows the
        /// same layout.
        /// </summary>
        private void InitPrivilegeGrid()
        {
            DataRow dr;

            dr = m_PriTbl.NewRow();
            dr["Id"] = RightCodePrivileges.PRIV_GLOBAL_EDIT;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PriTbl.Rows.Add(dr);

            dr = m_PriTbl.NewRow();
            dr["Id"] = RightCodePrivileges.PRIV_PUBLIC;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PriTbl.Rows.Add(dr);

            dr = m_PriTbl.NewRow();
            dr["Id"] = RightCodePrivileges.PRIV_PRIVATE;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PriTbl.Rows.Add(dr);

            dr = m_PriTbl.NewRow();
            dr["Id"] = RightCodePrivileges.PRIV_TRANSFER;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PriTbl.Rows.Add(dr);

            dr = m_PriTbl.NewRow();
            dr["Id"] = RightCodePrivileges.PRIV_IMPORT;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PriTbl.Rows.Add(dr);

            dr = m_PriTbl.NewRow();
            dr["Id"] = RightCodePrivileges.PRIV_EXPORT;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PriTbl.Rows.Add(dr);

            dr = m_PriTbl.NewRow();
            dr["Id"] = RightCodePrivileges.PRIV_SYNC;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PriTbl.Rows.Add(dr);

            // Because PRIV_SYS_EDIT is edition-dependent, PRIV_NOTE_PROP lands at index 8 outside
            // team edition and at index 7 inside it.
            if (!Valraria.Portal.Shared.Editions.IsTeamEdtion())
            {
                dr = m_PriTbl.NewRow();
                dr["Id"] = RightCodePrivileges.PRIV_SYS_EDIT;
                dr["Access"] = TriStateCheckBox.CheckState.False;
                m_PriTbl.Rows.Add(dr);
            }

            dr = m_PriTbl.NewRow();
            dr["Id"] = RightCodePrivileges.PRIV_NOTE_PROP;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PriTbl.Rows.Add(dr);
            
            if (!Valraria.Portal.Shared.Editions.IsTeamEdtion())
            {
                dr = m_PriTbl.NewRow();
                dr["Id"] = RightCodePrivileges.PRIV_EMAIL_TEMPLATE;
                dr["Access"] = TriStateCheckBox.CheckState.False;
                m_PriTbl.Rows.Add(dr);

                dr = m_PriTbl.NewRow();
                dr["Id"] = RightCodePrivileges.PRIV_KEY_TEMPLATE;
                dr["Access"] = TriStateCheckBox.CheckState.False;
                m_PriTbl.Rows.Add(dr);

                dr = m_PriTbl.NewRow();
                dr["Id"] = RightCodePrivileges.PRIV_DISTRIBUTION_FLD;
                dr["Access"] = TriStateCheckBox.CheckState.False;
                m_PriTbl.Rows.Add(dr);
            }

            dr = m_PriTbl.NewRow();
            dr["Id"] = RightCodePrivileges.SITEADMIN_SEC_OTHERNOTE;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PriTbl.Rows.Add(dr);

            dr = m_PriTbl.NewRow();
            dr["Id"] = RightCodePrivileges.SITEADMIN_SEC_PRIVENTRY;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PriTbl.Rows.Add(dr);

            dr = m_PriTbl.NewRow();
            dr["Id"] = RightCodePrivileges.SITEADMIN_GENINFO;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PriTbl.Rows.Add(dr);

            if (!Valraria.Portal.Shared.Editions.IsTeamEdtion())
            {
                dr = m_PriTbl.NewRow();
                dr["Id"] = RightCodePrivileges.SITEADMIN_MANAGE_CURRENCY;
                dr["Access"] = TriStateCheckBox.CheckState.False;
                m_PriTbl.Rows.Add(dr);

                dr = m_PriTbl.NewRow();
                dr["Id"] = RightCodePrivileges.PRIV_AUDITLOG;
                dr["Access"] = TriStateCheckBox.CheckState.False;
                m_PriTbl.Rows.Add(dr);
            }           
            
        }

        /// <summary>
        /// Outside team edition this adds six role rows, admin first, then the two sales rows. Team
        /// edition gets only the two sales rows, at positions 0 and 1.
        /// </summary>
        private void InitUserRoleGrid()
        {
            DataRow dr;

            //3. User Role
            if (!Valraria.Portal.Shared.Editions.IsTeamEdtion())
            {
                dr = m_RolTbl.NewRow();
                dr["Id"] = RightCodeUserRoles.SEC_ADMIN;
                dr["Access"] = TriStateCheckBox.CheckState.False;
                m_RolTbl.Rows.Add(dr);

                dr = m_RolTbl.NewRow();
                dr["Id"] = RightCodeUserRoles.SEC_CS_MGR;
                dr["Access"] = TriStateCheckBox.CheckState.False;
                m_RolTbl.Rows.Add(dr);

                dr = m_RolTbl.NewRow();
                dr["Id"] = RightCodeUserRoles.SEC_CS_REP;
                dr["Access"] = TriStateCheckBox.CheckState.False;
                m_RolTbl.Rows.Add(dr);

                dr = m_RolTbl.NewRow();
                dr["Id"] = RightCodeUserRoles.SEC_LIB_APPROVER;
                dr["Access"] = TriStateCheckBox.CheckState.False;
                m_RolTbl.Rows.Add(dr);
            }

            dr = m_RolTbl.NewRow();
            dr["Id"] = RightCodeUserRoles.SEC_SALES_MGR;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_RolTbl.Rows.Add(dr);

            dr = m_RolTbl.NewRow();
            dr["Id"] = RightCodeUserRoles.SEC_SALES_REP;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_RolTbl.Rows.Add(dr);

        }

        /// <summary>
        /// Adds seven printing rows, identical in every edition. Hosted cloud mode hides this
        /// grid's panel in Page_Load rather than removing rows.
        /// </summary>
        private void InitPrintingGrid()
        {
			DataRow dr;

            //4. Printing
            dr = m_PrnTbl.NewRow();
            dr["Id"] = RightCodePrintings.SEC_PRINT_PRINTER;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PrnTbl.Rows.Add(dr);

            dr = m_PrnTbl.NewRow();
            dr["Id"] = RightCodePrintings.SEC_PRINT_FILE_RTF;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PrnTbl.Rows.Add(dr);

            dr = m_PrnTbl.NewRow();
            dr["Id"] = RightCodePrintings.SEC_PRINT_PDF;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PrnTbl.Rows.Add(dr);

            dr = m_PrnTbl.NewRow();
            dr["Id"] = RightCodePrintings.SEC_PRINT_EMAIL;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PrnTbl.Rows.Add(dr);

            dr = m_PrnTbl.NewRow();
            dr["Id"] = RightCodePrintings.SEC_PRINT_HTML;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PrnTbl.Rows.Add(dr);

            dr = m_PrnTbl.NewRow();
            dr["Id"] = RightCodePrintings.SEC_PRINT_WINDOW;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PrnTbl.Rows.Add(dr);

            dr = m_PrnTbl.NewRow();
            dr["Id"] = RightCodePrintings.SEC_PRINT_CUSTOM_REPORT;
            dr["Access"] = TriStateCheckBox.CheckState.False;
            m_PrnTbl.Rows.Add(dr);
        }

        /// <summary>
        /// Applies per-box enabled state and fixed values to the controls in the current grid rows,
        /// so it only reaches rows that exist after DataBind or a ViewState restore. For
        /// permissions it copies the grid's Enabled flag to all four boxes, then overrides special
        /// rows, and in edit mode reapplies the Read rule, which can lock boxes again. Called from
        /// the PageState setter and from BindData.
        /// </summary>
        public void SetCtrlViewState()
        {
            // Set permssion gridview
            TriStateCheckBox
                cbRead,
                cbInsert,
                cbModify,
                cbDelete;

            foreach (System.Web.UI.WebControls.GridViewRow gdvRow in gdvPermission.Rows)
            {
                cbRead = (TriStateCheckBox)gdvRow.FindControl("tchPerRead");
                cbInsert = (TriStateCheckBox)gdvRow.FindControl("tchPerInsert");
                cbModify = (TriStateCheckBox)gdvRow.FindControl("tchPerModify");
                cbDelete = (TriStateCheckBox)gdvRow.FindControl("tchPerDelete");

                // Every box starts from its grid's state, which the PageState setter has already
                // set; the cases below can only change this further.
                cbRead.Enabled = gdvPermission.Enabled;
                cbInsert.Enabled = gdvPermission.Enabled;
                cbModify.Enabled = gdvPermission.Enabled;
                cbDelete.Enabled = gdvPermission.Enabled;

                TriStateCheckBox 
                    permDelete,
                    permRead;

                //For Del ~ (Corporate Library) and Competitor...
                if(((HiddenField)gdvRow.FindControl("hdfPerId")).Value != "")
                {
                    int val = Convert.ToInt16(((HiddenField)gdvRow.FindControl("hdfPerId")).Value);
                    // The row's numeric id selects the override. For this id, Delete is forced to
                    // Null and locked in both modes, so GetSecurityPermissionList reports it as
                    // PREV.
                    if (16 == val) // Competitor
                    {
                        permDelete = (TriStateCheckBox)gdvRow.FindControl("tchPerDelete");

                        if (permDelete != null)
                        {
                            permDelete.Enabled = false;
                            permDelete.Value = TriStateCheckBox.CheckState.Null;
                        }
                    }
                    // For this id and the two below, Read is forced to True and locked in both
                    // modes. In edit mode the Read rule then leaves Insert, Modify and Delete
                    // editable.
                    if (0 == val) // Leads
                    {
                        permRead = (TriStateCheckBox)gdvRow.FindControl("tchPerRead");

                        if (permRead != null)
                        {
                            permRead.Enabled = false;
                            permRead.Value = TriStateCheckBox.CheckState.True;
                        }
                    }
                    if (1 == val) // Contacts 
                    {
                        permRead = (TriStateCheckBox)gdvRow.FindControl("tchPerRead");

                        if (permRead != null)
                        {
                            permRead.Enabled = false;
                            permRead.Value = TriStateCheckBox.CheckState.True;
                        }
                    }
                    if (18 == val) //Account
                    {
                        permRead = (TriStateCheckBox)gdvRow.FindControl("tchPerRead");

                        if (permRead != null)
                        {
                            permRead.Enabled = false;
                            permRead.Value = TriStateCheckBox.CheckState.True;
                        }
                    }

                    // Runs only while editing. In view mode every box is already disabled, and the
                    // True branch of the Read rule would re-enable the write boxes.
                    if (gdvPermission.Enabled)
                    { 
                        // The box values here are the ones just forced above; for example, a row
                        // with Read forced True gets its write boxes enabled.
                        OnPermRead_ValueChanged((RightCodePermissions)val,
                        (TriStateCheckBox)gdvRow.FindControl("tchPerRead"),
                        (TriStateCheckBox)gdvRow.FindControl("tchPerInsert"),
                        (TriStateCheckBox)gdvRow.FindControl("tchPerModify"),
                        (TriStateCheckBox)gdvRow.FindControl("tchPerDelete"));
                    }
                }
            }

            //Privilege
            foreach (GridViewRow gdvRow in gdvPrivilege.Rows)
            {
                ((TriStateCheckBox)gdvRow.FindControl("tchPriAccess")).Enabled = gdvPrivilege.Enabled;
            }

            //User Role
            foreach (GridViewRow gdvRow in gdvUserRole.Rows)
            {
                ((TriStateCheckBox)gdvRow.FindControl("tchRolAccess")).Enabled = gdvUserRole.Enabled;
            }

            //Printing
            foreach (GridViewRow gdvRow in gdvPrinting.Rows)
            {
                ((TriStateCheckBox)gdvRow.FindControl("tchPrnAccess")).Enabled = gdvPrinting.Enabled;
            }
        }

        /// <summary>
        /// Names rows purely by index, so each index must match the add order of the Init methods
        /// under the same edition. An index past the row count throws IndexOutOfRangeException.
        /// BindData calls this before removing any rows, because removals shift later rows to lower
        /// indexes.
        /// </summary>
        private void SetTblRowNames()
        {
            //Permission
            m_PerTbl.Rows[0]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_LEADS", false);
            m_PerTbl.Rows[1]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_AB", false);
            m_PerTbl.Rows[2]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_UDF", false);
            m_PerTbl.Rows[3]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_UDF_SETUP", false);
            m_PerTbl.Rows[4]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_NOTE", false);
            m_PerTbl.Rows[5]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_DOC", false);
            m_PerTbl.Rows[6]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_MAIL_ADDR", false);
            m_PerTbl.Rows[7]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_CO_LIB", false);

            if (!Valraria.Portal.Shared.Editions.IsTeamEdtion())
            {
                // Outside team edition, indexes 8 to 10 are named here, matching the extra SEC_ORD
                // row at 8.
                m_PerTbl.Rows[8]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_ORDREDESK", false);
                m_PerTbl.Rows[9]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_OPP", false);
                m_PerTbl.Rows[10]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_STGY_LIB", false);
            }
            else
            {
                // Team edition has no SEC_ORD row, so index 8 is the next row that
                // InitPermissionGrid adds.
                m_PerTbl.Rows[8]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_OPP", false);
            }

            if (!Valraria.Portal.Shared.Editions.IsTeamEdtion())
            {
                // Covers indexes 11 to 18 of the 19-row layout. The team branch below covers 9 to
                // 12 of the 13-row layout.
                m_PerTbl.Rows[11]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_CAMP", false);
                m_PerTbl.Rows[12]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_CS", false);
                m_PerTbl.Rows[13]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_KB", false);
                m_PerTbl.Rows[14]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_USER_GRP_SETUP", false);
                m_PerTbl.Rows[15]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_ACCOUNTING", false);
                m_PerTbl.Rows[16]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_ACTION_PLAN_LIB", false);
                m_PerTbl.Rows[17]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_QUOTA", false);
                m_PerTbl.Rows[18]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_DASHBOARD", false);
            }
            else
            {
                m_PerTbl.Rows[9]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_USER_GRP_SETUP", false);
                m_PerTbl.Rows[10]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_ACCOUNTING", false);
                m_PerTbl.Rows[11]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_ACTION_PLAN_LIB", false);
                m_PerTbl.Rows[12]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_DASHBOARD", false);
            }

            //Privileges
            m_PriTbl.Rows[0]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_ALLOW_GLOBAL_EDIT", false);
            m_PriTbl.Rows[1]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_ALLOW_PUBLIC_ENTRY", false);
            m_PriTbl.Rows[2]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_ALLOW_PRIV_ENTRY", false);
            m_PriTbl.Rows[3]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_ALLOW_TRANSFER", false);
            m_PriTbl.Rows[4]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_ALLOW_IMPORT", false);
            m_PriTbl.Rows[5]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_ALLOW_EXPORT", false);
            m_PriTbl.Rows[6]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_ALLOW_SYNC", false);
 
            // Outside team edition, indexes 7 to 16 follow InitPrivilegeGrid, including
            // PRIV_SYS_EDIT and the template rows. Team edition lacks those rows, so
            // PRIV_NOTE_PROP sits at 7 and the three site-admin rows at 8 to 10.
            if (!Valraria.Portal.Shared.Editions.IsTeamEdtion())
            {
                m_PriTbl.Rows[7]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_MODIFY_SYS_TBL", false);
                m_PriTbl.Rows[8]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_MODIFY_NOTE_PROP", false);
                m_PriTbl.Rows[9]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_MODIFY_EMAIL_TEMPLATE", false);
                m_PriTbl.Rows[10]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_MODIFY_KEY_FIELDS", false);
                m_PriTbl.Rows[11]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_MODIFY_DISTRIBUTION_FLD", false);
                m_PriTbl.Rows[12]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_MODIFY_OTHER_NOTE", false);
                m_PriTbl.Rows[13]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_MODIFY_OTHER_PRIV_ENTRY", false);
                m_PriTbl.Rows[14]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_MODIFY_OTHER_GEN_INFO", false);
                m_PriTbl.Rows[15]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_ALLOW_MANAGE_CURRENCY", false);
                m_PriTbl.Rows[16]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_READ_AUDIT_LOG", false);
            }
            else
            {
                m_PriTbl.Rows[7]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_MODIFY_NOTE_PROP", false);
                m_PriTbl.Rows[8]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_MODIFY_OTHER_NOTE", false);
                m_PriTbl.Rows[9]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_MODIFY_OTHER_PRIV_ENTRY", false);
                m_PriTbl.Rows[10]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_MODIFY_OTHER_GEN_INFO", false);
            }

            //User Roles
            if (Valraria.Portal.Shared.Editions.IsTeamEdtion())
            {
                // Team edition tables hold only the two sales rows, so only indexes 0 and 1 exist.
                m_RolTbl.Rows[0]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRGHT_SALES_MGR", false);
                m_RolTbl.Rows[1]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_SALES_REPRESENTATIVE", false);
            }
            else
            {
                // The other editions have four rows before the sales rows, which therefore sit at
                // 4 and 5, as InitUserRoleGrid adds them.
                m_RolTbl.Rows[0]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_ADMIN", false);
                m_RolTbl.Rows[1]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_CS_MANAGER", false);
                m_RolTbl.Rows[2]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_CS_REPRESENTATIVE", false);
                m_RolTbl.Rows[3]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_KB_APPROVER", false);
                m_RolTbl.Rows[4]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRGHT_SALES_MGR", false);
                m_RolTbl.Rows[5]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_SALES_REPRESENTATIVE", false);
            }

            //Printings
            m_PrnTbl.Rows[0]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_PRINTER", false);
            // The printing table has the same seven rows in every edition, so one index sequence
            // serves all.
            m_PrnTbl.Rows[1]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_FILE_RTF", false);
            m_PrnTbl.Rows[2]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_FILE_PDF", false);
            m_PrnTbl.Rows[3]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_EMAIL", false);
            m_PrnTbl.Rows[4]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_HTML", false);
            m_PrnTbl.Rows[5]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_PREVIEW", false);
            m_PrnTbl.Rows[6]["Name"] = m_StrResMgr.GetString(-1, "GEN_ACCESSRIGHT_CUSTOM_REPORT", false);

        }

        /// <summary>
        /// Prepares and binds all four grids from the tables, in a fixed order. Row names are set
        /// by position before any removal. Rows for unavailable features are then removed. Each
        /// grid is then bound. Finally SetCtrlViewState runs on the row controls that binding has
        /// just recreated.
        /// </summary>
        private void BindData()
        {
            SetTblRowNames();

            //Permissions Column name
            this.gdvPermission.Columns[0].HeaderText = m_StrResMgr.GetString(-1, "GEN_COL_HEADER_NAME", true);
            // Header texts are set by column index, so the grid's first five columns must be Name,
            // Read, Insert, Modify and Delete, in that order.
            this.gdvPermission.Columns[1].HeaderText = m_StrResMgr.GetString(-1, "GEN_COL_HEADER_READ", true);
            this.gdvPermission.Columns[2].HeaderText = m_StrResMgr.GetString(-1, "GEN_COL_HEADER_INSERT", true);
            this.gdvPermission.Columns[3].HeaderText = m_StrResMgr.GetString(-1, "GEN_COL_HEADER_MODIFY", true);
            this.gdvPermission.Columns[4].HeaderText = m_StrResMgr.GetString(-1, "GEN_COL_HEADER_DELETE", true);

            // Delete rows that the functions are diabled
            try
            {
                // Knowledge Base
                if (!Valraria.Portal.Shared.Editions.IsKnowledgeBaseAvailable())
                {
                    // The rows were added and never accepted, so DataRow.Delete removes them from
                    // the table at once instead of marking them, and Rows.Count drops. The primary
                    // key allows at most one match, so the loop stops after it.
                    for (int i = 0; i < m_PerTbl.Rows.Count; i++)
                    {
                        if ((RightCodePermissions)m_PerTbl.Rows[i]["Id"] == RightCodePermissions.SEC_KB)
                        {
                            m_PerTbl.Rows[i].Delete();
                            break;
                        }
                    }

                    // The same removal applies to the role table. In team edition the approver row
                    // was never added, so this loop ends without a match.
                    for (int i = 0; i < m_RolTbl.Rows.Count; i++)
                    {
                        if ((RightCodeUserRoles)m_RolTbl.Rows[i]["Id"] == RightCodeUserRoles.SEC_LIB_APPROVER)
                        {
                            m_RolTbl.Rows[i].Delete();
                            break;
                        }
                    }
                }

                // Quota Management
                if (!Valraria.Portal.Shared.Editions.IsQuotaManagementAvailable())
                {
                    // SEC_QUOTA exists only outside team edition; when it is absent, nothing is
                    // removed.
                    for (int i = 0; i < m_PerTbl.Rows.Count; i++)
                    {
                        if ((RightCodePermissions)m_PerTbl.Rows[i]["Id"] == RightCodePermissions.SEC_QUOTA)
                        {
                            m_PerTbl.Rows[i].Delete();
                            break;
                        }
                    }
                }

                // Streamline features for cloud admin
                if (General.IsEnabledHostedCloudMode())
                {
                    RightCodePermissions
                        rccpWork;

                    // This loop searches for several codes, so it keeps scanning after a match.
                    // Each removal slides the next row into index i, and i-- makes the loop look
                    // at that index again. Example: with SEC_ORD at 8 and SEC_OPP at 9, removing 8
                    // moves SEC_OPP to 8, and i-- followed by i++ checks index 8 again.
                    for (int i = 0; i < m_PerTbl.Rows.Count; i++)
                    {
                        rccpWork = (RightCodePermissions)m_PerTbl.Rows[i]["Id"];

                        if ((rccpWork == RightCodePermissions.SEC_ORD) ||
                            (rccpWork == RightCodePermissions.SEC_LIB_STRATEGY) ||
                            (rccpWork == RightCodePermissions.SEC_LIB_COMPETITOR))
                        {
                            m_PerTbl.Rows[i].Delete();
                            i--;
                        }
                    }

                    RightCodePrivileges
                        rccpWork2;

                    // The same scan-and-step-back pattern removes the two privilege codes that
                    // cloud mode hides.
                    for (int i = 0; i < m_PriTbl.Rows.Count; i++)
                    {
                        rccpWork2 = (RightCodePrivileges)m_PriTbl.Rows[i]["Id"];

                        if ((rccpWork2 == RightCodePrivileges.PRIV_TRANSFER) ||
                            (rccpWork2 == RightCodePrivileges.PRIV_DISTRIBUTION_FLD))
                        {
                            m_PriTbl.Rows[i].Delete();
                            i--;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Any exception thrown during the removals is caught and ignored, so binding continues
            // with whatever rows remain.
            gdvPermission.DataSource = m_PerTbl;
            gdvPermission.DataBind();

            gdvPrivilege.DataSource = m_PriTbl;
            gdvPrivilege.DataBind();

            gdvUserRole.DataSource = m_RolTbl;
            gdvUserRole.DataBind();

			gdvPrinting.DataSource = m_PrnTbl;
            gdvPrinting.DataBind();

            // Applies enabled states and the Read rule to the newly bound rows. Without this call
            // the boxes would keep the Enabled values from the markup, whatever the mode.
            SetCtrlViewState();
        }

        #endregion

        #region Data Access Functions...

        /// <summary>
        /// Binds the forbidden rights to the selected users.
        /// </summary>
        /// <param name="permissionList">Forbidden rights for Permission.</param>
        /// <param name="privilegeList">Forbidden rights for Privilege.</param>
        /// <param name="userRoleList">Forbidden rights for User Role.</param>
        /// <param name="printingList">Forbidden rights for Printing.</param>
        public void BindData(RightList permissionList, RightList privilegeList, RightList userRoleList, RightList printingList)
        {
            // Each list updates only the rows whose codes it contains. A null list leaves its
            // table at the defaults from construction or an earlier load.
            LoadSecurityPermissions(permissionList);
            LoadSecurityPrivileges(privilegeList);
            LoadSecurityUserRoles(userRoleList);
            LoadSecurityPrintings(printingList);

            BindData();
        }
        /// <summary>
        /// Splits one mixed list by exact runtime type. Items of any other Right type, including
        /// types derived from the four classes, are dropped. Each typed list then goes through the
        /// same Load and BindData steps as the four-list overload.
        /// </summary>
        public void BindData(RightList rightList)
        {
            RightList
                permissionList = new RightList(),
                privilegeList = new RightList(),
                userRoleList = new RightList(),
                printingList = new RightList();

            foreach (Right r in rightList)
            {
                //Get list for each rights
                if (r.GetType() == typeof(SecurityPermissions))
                {
                    permissionList.Add(r);
                }
                else if (r.GetType() == typeof(SecurityPrivilege))
                {
                    privilegeList.Add(r);
                }
                else if (r.GetType() == typeof(SecurityRole))
                {
                    userRoleList.Add(r);
                }
                else if (r.GetType() == typeof(SecurityPrinting))
                {
                    printingList.Add(r);
                }
            }

            LoadSecurityPermissions(permissionList);
            LoadSecurityPrivileges(privilegeList);
            LoadSecurityUserRoles(userRoleList);
            LoadSecurityPrintings(printingList);

            BindData();
        }
        /// <summary>
        /// Splits the list like the single-list overload, then may adjust the public and private
        /// entry privileges based on userRightModifyList. userRightModifyList must not be null,
        /// because its Count is read directly.
        /// </summary>
        public void BindData(RightList rightList, RightList userRightModifyList)
        {
            RightList
                permissionList = new RightList(),
                privilegeList = new RightList(),
                userRoleList = new RightList(),
                printingList = new RightList();

            foreach (Right r in rightList)
            {
                //Get list for each rights
                if (r.GetType() == typeof(SecurityPermissions))
                {
                    permissionList.Add(r);
                }
                else if (r.GetType() == typeof(SecurityPrivilege))
                {
                    privilegeList.Add(r);
                }
                else if (r.GetType() == typeof(SecurityRole))
                {
                    userRoleList.Add(r);
                }
                else if (r.GetType() == typeof(SecurityPrinting))
                {
                    printingList.Add(r);
                }
            }

            // Example: if userRightModifyList holds PRIV_PUBLIC and PRIV_PRIVATE, both with Access
            // PREV, both flags become false. Then, in privilegeList, PRIV_PUBLIC becomes NEV and
            // PRIV_PRIVATE becomes YESV before loading. If only one of the two is PREV, nothing
            // changes.
            if (userRightModifyList.Count > 0)
            {
                bool iRead = true;
                bool iModify = true;
                // The foreach casts each item to SecurityPrivilege, so any other Right type in
                // userRightModifyList throws InvalidCastException.
                foreach (SecurityPrivilege r in userRightModifyList)
                {
                    if (r.RightCode == RightCodePrivileges.PRIV_PUBLIC && r.Access == RightValues.PREV)
                        iRead = false;
                    if (r.RightCode == RightCodePrivileges.PRIV_PRIVATE && r.Access == RightValues.PREV)
                        iModify = false;
                }
                if (!(iRead) && !(iModify))
                {
                    foreach (SecurityPrivilege r in privilegeList)
                    {
                        if (r.RightCode == RightCodePrivileges.PRIV_PUBLIC)
                            r.Access = RightValues.NEV;
                        if (r.RightCode == RightCodePrivileges.PRIV_PRIVATE)
                            r.Access = RightValues.YESV;
                    }
                }
            }
            

            // The adjusted privilegeList is loaded like the others, so the changed values show up
            // in the privilege grid.
            LoadSecurityPermissions(permissionList);
            LoadSecurityPrivileges(privilegeList);
            LoadSecurityUserRoles(userRoleList);
            LoadSecurityPrintings(printingList);

            BindData();
        }

        /// <summary>
        /// Writes each permission's four RightValues into its table row: NEV becomes False, PREV
        /// becomes Null and YESV becomes True. Codes without a row, such as those omitted for team
        /// edition, are ignored. A value outside those three leaves the cell as it was: False from
        /// the Init method, or the result of an earlier load.
        /// </summary>
        private void LoadSecurityPermissions(RightList permissionList)
        {
            DataRow dr;

            if(permissionList == null)
                return;

            // The foreach casts each item to SecurityPermissions, so a list holding any other
            // Right type throws InvalidCastException.
            foreach (SecurityPermissions p in permissionList)
            {
                // Rows.Find compares p.RightCode with the Id primary key and returns null when no
                // row carries that code.
                dr = m_PerTbl.Rows.Find(p.RightCode);
                if(dr != null)
                {
                    switch(p.Read)
                    {
                            case RightValues.NEV:
                                dr["Read"] = TriStateCheckBox.CheckState.False;
                                break;
                            case RightValues.PREV:
                                dr["Read"] = TriStateCheckBox.CheckState.Null;
                                break;
                            case RightValues.YESV:
                                dr["Read"] = TriStateCheckBox.CheckState.True;
                                break;
                    }
                    switch(p.Insert)
                    {
                            case RightValues.NEV:
                                dr["Insert"] = TriStateCheckBox.CheckState.False;
                                break;
                            case RightValues.PREV:
                                dr["Insert"] = TriStateCheckBox.CheckState.Null;
                                break;
                            case RightValues.YESV:
                                dr["Insert"] = TriStateCheckBox.CheckState.True;
                                break;
                    }
                    switch(p.Modify)
                    {
                            case RightValues.NEV:
                                dr["Modify"] = TriStateCheckBox.CheckState.False;
                                break;
                            case RightValues.PREV:
                                dr["Modify"] = TriStateCheckBox.CheckState.Null;
                                break;
                            case RightValues.YESV:
                                dr["Modify"] = TriStateCheckBox.CheckState.True;
                                break;
                    }
                    switch(p.Delete)
                    {
                            case RightValues.NEV:
                                dr["Delete"] = TriStateCheckBox.CheckState.False;
                                break;
                            case RightValues.PREV:
                                dr["Delete"] = TriStateCheckBox.CheckState.Null;
                                break;
                            case RightValues.YESV:
                                dr["Delete"] = TriStateCheckBox.CheckState.True;
                                break;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same NEV, PREV and YESV to False, Null and True mapping to the privilege
        /// table's single Access column. Missing codes and unknown values are skipped the same way.
        /// </summary>
        private void LoadSecurityPrivileges(RightList privilegeList)
        {
            DataRow dr;

            if(privilegeList == null)
                return;

            foreach (SecurityPrivilege p in privilegeList)
            {
                dr = m_PriTbl.Rows.Find(p.RightCode);
                if(dr != null)
                {
                    switch(p.Access)
                    {
                            case RightValues.NEV:
                                dr["Access"] = TriStateCheckBox.CheckState.False;
                                break;
                            case RightValues.PREV:
                                dr["Access"] = TriStateCheckBox.CheckState.Null;
                                break;
                            case RightValues.YESV:
                                dr["Access"] = TriStateCheckBox.CheckState.True;
                                break;
                    }
                }
            }
        }

        /// <summary>
        /// Role version of LoadSecurityPrivileges. A role code with no row in m_RolTbl, such as an
        /// admin role under team edition, is ignored.
        /// </summary>
        private void LoadSecurityUserRoles(RightList userRoleList)
        {
            DataRow dr;

            if(userRoleList == null)
                return;

            foreach (SecurityRole r in userRoleList)
            {
                dr = m_RolTbl.Rows.Find(r.RightCode);
                if(dr != null)
                {
                    switch(r.Access)
                    {
                            case RightValues.NEV:
                                dr["Access"] = TriStateCheckBox.CheckState.False;
                                break;
                            case RightValues.PREV:
                                dr["Access"] = TriStateCheckBox.CheckState.Null;
                                break;
                            case RightValues.YESV:
                                dr["Access"] = TriStateCheckBox.CheckState.True;
                                break;
                    }
                }
            }
        }

        /// <summary>
        /// Printing version of the same mapping. All seven printing codes have rows in every
        /// edition, so only codes outside them are skipped.
        /// </summary>
        private void LoadSecurityPrintings(RightList printingList)
        {
            DataRow dr;

            if(printingList == null)
                return;

            foreach (SecurityPrinting r in printingList)
            {
                dr = m_PrnTbl.Rows.Find(r.RightCode);
                if(dr != null)
                {
                    switch(r.Access)
                    {
                            case RightValues.NEV:
                                dr["Access"] = TriStateCheckBox.CheckState.False;
                                break;
                            case RightValues.PREV:
                                dr["Access"] = TriStateCheckBox.CheckState.Null;
                                break;
                            case RightValues.YESV:
                                dr["Access"] = TriStateCheckBox.CheckState.True;
                                break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the forbidden rights list for selected users.
        /// </summary>
        /// <returns>Selected forbidden rights when Save is attempted</returns>
        public RightList GetSecurityPermissionList()
        {
            // Builds the list from the box values in the current grid rows, not from m_PerTbl. It
            // therefore reflects posted changes and covers only rows still bound after BindData's
            // removals. Each row yields one SecurityPermissions, mapping True to YESV, False to
            // NEV, Null to PREV and any other state to NEV.
            RightList
                permissionList = new RightList();

            SecurityPermissions
                permItem;

            foreach (GridViewRow gdvRow in gdvPermission.Rows)
            {
                permItem = new SecurityPermissions();
                // The hidden field carries the right code as text. Convert.ToInt16 throws on empty
                // or non-numeric text, so every bound row must carry its id.
                permItem.RightCode = (RightCodePermissions)Convert.ToInt16(((HiddenField)gdvRow.FindControl("hdfPerId")).Value);

                switch (((TriStateCheckBox)gdvRow.FindControl("tchPerRead")).Value)
                {
                    case TriStateCheckBox.CheckState.True:
                        permItem.Read = RightValues.YESV;
                        break;

                    case TriStateCheckBox.CheckState.False:
                        permItem.Read = RightValues.NEV;
                        break;

                    case TriStateCheckBox.CheckState.Null:
                        permItem.Read = RightValues.PREV;
                        break;

                    default:
                        permItem.Read = RightValues.NEV;
                        break;
                }

                switch (((TriStateCheckBox)gdvRow.FindControl("tchPerInsert")).Value)
                {
                    case TriStateCheckBox.CheckState.True:
                        permItem.Insert = RightValues.YESV;
                        break;

                    case TriStateCheckBox.CheckState.False:
                        permItem.Insert = RightValues.NEV;
                        break;

                    case TriStateCheckBox.CheckState.Null:
                        permItem.Insert = RightValues.PREV;
                        break;

                    default:
                        permItem.Insert = RightValues.NEV;
                        break;
                }

                switch (((TriStateCheckBox)gdvRow.FindControl("tchPerModify")).Value)
                {
                    case TriStateCheckBox.CheckState.True:
                        permItem.Modify = RightValues.YESV;
                        break;

                    case TriStateCheckBox.CheckState.False:
                        permItem.Modify = RightValues.NEV;
                        break;

                    case TriStateCheckBox.CheckState.Null:
                        permItem.Modify = RightValues.PREV;
                        break;

                    default:
                        permItem.Modify = RightValues.NEV;
                        break;
                }

                switch (((TriStateCheckBox)gdvRow.FindControl("tchPerDelete")).Value)
                {
                    case TriStateCheckBox.CheckState.True:
                        permItem.Delete = RightValues.YESV;
                        break;

                    case TriStateCheckBox.CheckState.False:
                        permItem.Delete = RightValues.NEV;
                        break;

                    case TriStateCheckBox.CheckState.Null:
                        permItem.Delete = RightValues.PREV;
                        break;

                    default:
                        permItem.Delete = RightValues.NEV;
                        break;
                }

                // A row is added even when its boxes are locked, so the list always has one entry
                // per bound permission row.
                permissionList.Add(permItem);
            }
            return permissionList;
        }

        /// <summary>
        /// Returns the forbidden rights list for selected users.
        /// </summary>
        /// <returns>Selected forbidden rights when Save is attempted</returns>
        public RightList GetSecurityPrivilegeList()
        {
            // Applies the same reverse mapping to each privilege row's Access box, taking the code
            // from hdfPriId. Any state other than True or Null yields NEV.
            RightList
                privilegeList = new RightList();

            SecurityPrivilege
                privItem;

            foreach (GridViewRow gdvRow in gdvPrivilege.Rows)
            {
                privItem = new SecurityPrivilege();
                privItem.RightCode = (RightCodePrivileges)Convert.ToInt16(((HiddenField)gdvRow.FindControl("hdfPriId")).Value);

                switch (((TriStateCheckBox)gdvRow.FindControl("tchPriAccess")).Value)
                {
                    case TriStateCheckBox.CheckState.True:
                        privItem.Access = RightValues.YESV;
                        break;

                    case TriStateCheckBox.CheckState.False:
                        privItem.Access = RightValues.NEV;
                        break;

                    case TriStateCheckBox.CheckState.Null:
                        privItem.Access = RightValues.PREV;
                        break;

                    default:
                        privItem.Access = RightValues.NEV;
                        break;
                }
                privilegeList.Add(privItem);
            }
            return privilegeList;
        }

        /// <summary>
        /// Returns the forbidden rights list for selected users.
        /// </summary>
        /// <returns>Selected forbidden rights when Save is attempted</returns>
        public RightList GetSecurityUserRoleList()
        {
            // Applies the same reverse mapping to each role row, taking the code from hdfRolId.
            // The list has two entries in team edition and up to six elsewhere.
            RightList
                userRoleList = new RightList();

            SecurityRole
                rolItem;

            foreach (GridViewRow gdvRow in gdvUserRole.Rows)
            {
                rolItem = new SecurityRole();
                rolItem.RightCode = (RightCodeUserRoles)Convert.ToInt16(((HiddenField)gdvRow.FindControl("hdfRolId")).Value);

                switch (((TriStateCheckBox)gdvRow.FindControl("tchRolAccess")).Value)
                {
                    case TriStateCheckBox.CheckState.True:
                        rolItem.Access = RightValues.YESV;
                        break;

                    case TriStateCheckBox.CheckState.False:
                        rolItem.Access = RightValues.NEV;
                        break;

                    case TriStateCheckBox.CheckState.Null:
                        rolItem.Access = RightValues.PREV;
                        break;

                    default:
                        rolItem.Access = RightValues.NEV;
                        break;
                }
                userRoleList.Add(rolItem);
            }

            return userRoleList;
        }

        /// <summary>
        /// Returns the forbidden rights list for selected users.
        /// </summary>
        /// <returns>Selected forbidden rights when Save is attempted</returns>
        public RightList GetSecurityPrintingList()
        {
            // Applies the same reverse mapping to each printing row, taking the code from
            // hdfPrnId. Seven entries are returned whenever all seven rows are bound.
            RightList
                printingList = new RightList();

            SecurityPrinting
                prnItem;

            foreach (GridViewRow gdvRow in gdvPrinting.Rows)
            {
                prnItem = new SecurityPrinting();
                prnItem.RightCode = (RightCodePrintings)Convert.ToInt16(((HiddenField)gdvRow.FindControl("hdfPrnId")).Value);

                switch (((TriStateCheckBox)gdvRow.FindControl("tchPrnAccess")).Value)
                {
                        case TriStateCheckBox.CheckState.True:
                        prnItem.Access = RightValues.YESV;
                        break;

                        case TriStateCheckBox.CheckState.False:
                        prnItem.Access = RightValues.NEV;
                        break;

                        case TriStateCheckBox.CheckState.Null:
                        prnItem.Access = RightValues.PREV;
                        break;

                        default:
                        prnItem.Access = RightValues.NEV;
                        break;
                    }
                printingList.Add(prnItem);
            }

            return printingList;
        }

        /// <summary>
        /// Returns the forbidden rights for selected users.
        /// </summary>
        /// <returns>Selected forbidden rights when Save is attempted</returns>
        public RightList GetSecurityRightList()
        {
            // Concatenates the four lists in the order permissions, privileges, roles, printings.
            // Every item has one of the exact four types, so BindData(RightList) sorts each item
            // back into its own table.
            RightList 
                rightList = new RightList();

            foreach (Right r in GetSecurityPermissionList())
            {
                rightList.Add(r);
            }

            foreach (Right r in GetSecurityPrivilegeList())
            {
                rightList.Add(r);
            }

            foreach (Right r in GetSecurityUserRoleList())
            {
                rightList.Add(r);
            }

            foreach (Right r in GetSecurityPrintingList())
            {
                rightList.Add(r);
            }

            return rightList;
        }

        #endregion
    }
}
