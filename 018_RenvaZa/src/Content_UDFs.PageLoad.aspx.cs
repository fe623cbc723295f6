/*
 * Code-behind for the user-defined-field setup page, which shows either a navigation list of field
 * categories or the field tree for one category, chosen by ContentID. Page_Load gates access,
 * exposes localized menu labels and control client ids to client script, and applies user rights.
 * On first load it sets the interface strings and builds the list or tree. LoadUDFList reads the
 * logged-in user's rights and the category's field setups, stores a category code in
 * Session["UdfClient"] and fills UdfTreeView in sort order. WriteSubTitleBreadCrumb derives the
 * subtitle from whichever panel is visible and from the setups held in session, and the static web
 * method lets client script poll a formula-save status kept in session.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;

using Valraria.Authentication;
using Valraria.Data;
using Valraria.Web;
using Valraria.Web.UI.Webcontrols;
using Valraria.Portal.Shared;

namespace RenvaZa {
public partial class Content_UDFs : MaxAdminContentPage
{
    /// <summary>
    /// Runs on every request. The access check comes first and returns early, so when read access
    /// is denied m_StrResMgr stays unassigned and none of the later steps run.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Hiding the multiview hides every view inside it, so nothing of the setup UI renders for
        // a user without read access.
        if (RenvaZa.SessionVars.IsUdfReadAccessDenied(Session))
        {
            UDFsMultiView.Visible = false;
            return;
        }
        // The resource manager comes from session and every later string lookup goes through it,
        // so the session must already hold it under this key.
        m_StrResMgr = (RenvaZa.StrResourceMgr)Session["StringResourceManager"];

        // Each hidden field holds a localized field-type label with "..." appended; GetMenuItemDiv
        // emits script that reads these values by field name, so the names here must match the
        // textId arguments used in CreateAddFieldMenu.
        Page.RegisterHiddenField("mnuAlpha", m_StrResMgr.GetString(-1, "GEN_UDF_TYPE_ALPHANUM", true) + "...");
        Page.RegisterHiddenField("mnuDate", m_StrResMgr.GetString(-1, "GEN_UDF_TYPE_DATE", true) + "...");
        Page.RegisterHiddenField("mnuAge", m_StrResMgr.GetString(-1, "GEN_UDF_TYPE_AGE", true) + "...");
        Page.RegisterHiddenField("mnuNum", m_StrResMgr.GetString(-1, "GEN_UDF_TYPE_NUM", true) + "...");
        Page.RegisterHiddenField("mnuTbl", m_StrResMgr.GetString(-1, "GEN_UDF_TYPE_TBL", true) + "...");
        Page.RegisterHiddenField("mnuYesNo", m_StrResMgr.GetString(-1, "GEN_UDF_TYPE_YESNO", true) + "...");
        Page.RegisterHiddenField("mnuFormula", m_StrResMgr.GetString(-1, "GEN_UDF_TYPE_FORMULA", true) + "...");

        // Register client side variables
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerCurrentSelectedTreeNodeValuePath",
                "var CurrentSelectedTreeNodeValuePath=\"" + CurrentSelectedTreeNodeValuePath.ClientID + "\";", true);
        // Each block uses a distinct key, so ClientScript emits every one once. The variables hold
        // the rendered ClientID of each control, which carries naming-container prefixes, so
        // client script can find the controls without hard-coding those ids.
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerInserRight",
                "var InserRight=\"" + InserRight.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerMofifyRight",
                "var MofifyRight=\"" + MofifyRight.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerDeleteRight",
                "var DeleteRight=\"" + DeleteRight.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerCurrentSelectedTreeNodeOrder",
                "var CurrentSelectedTreeNodeOrder=\"" + CurrentSelectedTreeNodeOrder.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerCurrentTableElemText",
                "var CurrentTableElemText=\"" + CurrentTableElemText.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerNewlyCreatedNodeValue",
                "var NewlyCreatedNodeValue=\"" + NewlyCreatedNodeValue.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerNewlyCreatedNodeOrder",
                "var NewlyCreatedNodeOrder=\"" + NewlyCreatedNodeOrder.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerUdfTreeViewEnabledFlag",
                "var UdfTreeViewEnabledFlag=\"" + UdfTreeViewEnabledFlag.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerMainUdfPanel",
                "var MainUdfPanel=\"" + MainUdfPanel.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerUdfItemPanel",
                "var UdfItemPanel=\"" + UdfItemPanel.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerItemsButton",
                "var ItemsButton=\"" + ItemsButton.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerItemsButton2",
                "var ItemsButton2=\"" + ItemsButton2.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerResetOrderButton",
                "var ResetOrderButton=\"" + ResetOrderButton.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerResetOrderButton2",
                "var ResetOrderButton2=\"" + ResetOrderButton2.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerDeleteUdfButton",
                "var DeleteUdfButton=\"" + DeleteUdfButton.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerDeleteUdfButton2",
                "var DeleteUdfButton2=\"" + DeleteUdfButton2.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerSaveAsButton",
                "var SaveAsButton=\"" + SaveAsButton.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerSaveAsButton2",
                "var SaveAsButton2=\"" + SaveAsButton2.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerMoveUpButton",
                "var MoveUpButton=\"" + MoveUpButton.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerMoveUpButton2",
                "var MoveUpButton2=\"" + MoveUpButton2.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerMoveDownButton",
                "var MoveDownButton=\"" + MoveDownButton.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerMoveDownButton2",
                "var MoveDownButton2=\"" + MoveDownButton2.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerMoveToButton",
                "var MoveToButton=\"" + MoveToButton.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerMoveToButton2",
                "var MoveToButton2=\"" + MoveToButton2.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerUdfItemTreeView",
                "var UdfItemTreeView=\"" + UdfItemTreeView.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerMoveUpUdfItemButton",
                "var MoveUpUdfItemButton=\"" + MoveUpUdfItemButton.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerMoveUpUdfItemButton2",
                "var MoveUpUdfItemButton2=\"" + MoveUpUdfItemButton2.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerMoveDownUdfItemButton",
                "var MoveDownUdfItemButton=\"" + MoveDownUdfItemButton.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "registerMoveDownUdfItemButton2",
                "var MoveDownUdfItemButton2=\"" + MoveDownUdfItemButton2.ClientID + "\";", true);

        // Only on the first request are the tree-view buttons reset to disabled; on postbacks
        // their enabled state comes back from view state.
        if (!IsPostBack)
        {
            // Disable all buttons on the tree view
            EnableDisableControlsForUserRights(false);
        }

        // Unlike the first-load block, this runs on every request, including postbacks, so a user
        // without full access cannot have these submit, move, delete and reset controls re-enabled
        // between requests.
        if (!CheckFullAccess())
        {
            UdfItemSubmitButton.Enabled = false;
            UdfFolderSubmitButton.Enabled = false;
            UdfAlphanumericSubmitButton.Enabled = false;
            UdfFormulaSubmitButton.Enabled = false;
            UdfNumericSubmitButton.Enabled = false;
            UdfDateSubmitButton.Enabled = false;
            UdfTableSubmitButton.Enabled = false;
            UdfYesNoSubmitButton.Enabled = false;
            UdfItemSubmitButton.Enabled = false;
            UdfMoveToSubmitButton.Enabled = false;

            MoveUpUdfItemButton.Enabled = false;
            MoveDownUdfItemButton.Enabled = false;
            DeleteUdfItemButton.Enabled = false;
            MoveUpUdfItemButton2.Enabled = false;
            ResetOrderUdfItemButton.Enabled = false;
            ResetOrderUdfItemButton2.Enabled = false;
            ResetOrderButton.Enabled = false;
            ResetOrderButton2.Enabled = false;
            MoveDownUdfItemButton2.Enabled = false;
            DeleteUdfItemButton2.Enabled = false;

            btnInsertField.Enabled = false;
        }

        // Initial setup runs only on the first request; on postbacks the panels, tree and strings
        // come from view state and from event handlers.
        if (!IsPostBack)
        {
            // Set the text strings in the user interface
            SetInterfaceStrings();

            // Hide all panels first
            HideAllPanels();
            // Show the first panel
            MainUdfPanel.Visible = true;

            // load the correct setup
            switch (ContentID.ToUpper())
            {
                // The five category ids all take the same path; LoadUDFList receives the
                // upper-cased id and maps it to the matching setup list and to a session code.
                case "UDFAB":
                    LoadUDFList(ContentID.ToUpper());
                    break;
                case "UDFOPP":
                    LoadUDFList(ContentID.ToUpper());
                    break;
                case "UDFCS":
                    LoadUDFList(ContentID.ToUpper());
                    break;
                case "UDFCAM":
                    LoadUDFList(ContentID.ToUpper());
                    break;
                case "UDFUSER":
                    LoadUDFList(ContentID.ToUpper());
                    break;

                // Any other id, including "UDF", shows the category navigation list instead of a
                // tree.
                default:
                    // Asume the "UDF" id is used and load the navigation list
                    LoadUDFsNavigation();
                    break;
            }
        }

        // The message is JavaScript-string encoded so it can be embedded in a script literal,
        // where quotes or line breaks in the localized text would otherwise break the script.
        strLoadingWait = HttpUtility.JavaScriptStringEncode(m_StrResMgr.GetString(-1, "MSG_SAVING_WAIT", true));
        // The menu is rebuilt on every request because a dynamically added LiteralControl is not
        // recreated from view state on postback.
        CreateAddFieldMenu();

        // set the title of the left panel box
        if (ContentID.ToUpper() == "UDF")
        {
            ((LeftPanelMenu)Master).SetTitle(m_StrResMgr.GetString(-1, "GEN_UDF_HEADER", true));
        }
        else
        {
            ((LeftPanelMenu)Master).SetTitle(m_StrResMgr.GetString(-1, "GEN_UDF_TITLE_" + ContentID.ToUpperInvariant(), true));
        }
    }

    /// <summary>
    /// Builds one drop-down menu entry whose click closes the menu and posts back as the given
    /// button. The target name is written with a fixed naming-container prefix, so it only matches
    /// while the button sits under that exact control hierarchy. The label is written at render
    /// time by reading the hidden field named by textId, e.g. ("AddDateButton", "mnuDate") shows
    /// the localized date label with "...".
    /// </summary>
    private string GetMenuItemDiv(string button, string textId)
    {
        return string.Format("<div class=\"ddmenucommand\" onclick=\"ddmh( null, 'unclick' ); " + 
             "__doPostBack('ctl00$ctl00$MaxAdminLeftPanelMenu$MaxAdminPageContent${0}','');\" style=\"width:150px\">" +
                "<script type=\"text/javascript\">document.write(document.getElementById(\"{1}\").value);</script></div>", button, textId);
    }

    /// <summary>
    /// The menu content depends on category and edition. For example, UDFCAM outside team edition
    /// gets alphanumeric, date, formula, numeric, table and yes/no, six entries, while UDFUSER gets
    /// four, with both age and formula left out.
    /// </summary>
    private void CreateAddFieldMenu()
    {
        string retVal = "<div class=\"ddmenulist\" id=\"addFieldMenu\">";
        retVal += GetMenuItemDiv("AddAlphanumericButton", "mnuAlpha");
        retVal += GetMenuItemDiv("AddDateButton", "mnuDate");
        // CompareTo on the upper-cased id returns 0 only on an exact match, so the age entry is
        // left out just for the user and campaign categories.
        if ((ContentID.ToUpper().CompareTo("UDFUSER") != 0) && (ContentID.ToUpper().CompareTo("UDFCAM") != 0))
        {
            retVal += GetMenuItemDiv("AddAgeButton", "mnuAge");
        }
        if (ContentID.ToUpper().CompareTo("UDFUSER") != 0 && !Valraria.Portal.Shared.Editions.IsTeamEdtion())
        {
            retVal += GetMenuItemDiv("AddFormulaButton", "mnuFormula");
        }
        retVal += GetMenuItemDiv("AddNumericButton", "mnuNum");
        retVal += GetMenuItemDiv("AddTableButton", "mnuTbl");
        retVal += GetMenuItemDiv("AddYesNoButton", "mnuYesNo");
        retVal += "</div>";

        // Clearing first keeps the placeholder to a single menu even if this method runs more than
        // once in a request.
        phAddFieldMenu.Controls.Clear();
        phAddFieldMenu.Controls.Add(new LiteralControl(retVal));
    }

    /// <summary>
    /// Copies the master page's content image onto the section image just before rendering, after
    /// event handlers have run; when the master's URL is null or empty the image keeps its markup
    /// value.
    /// </summary>
    protected override void OnPreRender(EventArgs e)
    {
        if (((LeftPanelMenu)Master).ContentImageUrl != String.Empty && ((LeftPanelMenu)Master).ContentImageUrl != null)
        {
            SectionImage.ImageUrl = ResolveUrl(((LeftPanelMenu)Master).ContentImageUrl);
        }

        base.OnPreRender(e);
    }

    /// <summary>
    /// Returns the localized return-type name of the formula setup in session, or an empty string
    /// when no setup is held or it is not a formula. The match is on the exact runtime type, so a
    /// subclass of one of these three types yields an empty string.
    /// </summary>
    private string GetFormulaTypeName()
    {
        string formulaTypeStr = "";
        UdfSetup currentUdfSetup = GetCurrentUdfSetupFromSession();
        if (currentUdfSetup != null)
        {
            if (currentUdfSetup.GetType().Equals(typeof(UdfSetupAlphanumericFormula)))
            {
                formulaTypeStr = m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_RETURNTYPE_ALPHANUMERIC", true);
            }
            else if (currentUdfSetup.GetType().Equals(typeof(UdfSetupNumericFormula)))
            {
                formulaTypeStr = m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_RETURNTYPE_NUMERIC", true);
            }
            else if (currentUdfSetup.GetType().Equals(typeof(UdfSetupDateFormula)))
            {
                formulaTypeStr = m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_RETURNTYPE_DATE", true);
            }
        }
        return formulaTypeStr;
    }
    
    /// <summary>
    /// Builds SectionSubTitle as the category name followed by " &gt; " and the action for the
    /// first visible panel in the order checked here. For example, on UDFOPP with the alphanumeric
    /// panel visible and an existing setup in session, the text is the opportunity label, " &gt; ",
    /// the modify label and the alphanumeric-field label. Ids other than the five categories give
    /// an empty category part.
    /// </summary>
    private void WriteSubTitleBreadCrumb()
    {
        string udfCategoryStr = "";
        switch (ContentID.ToUpper())
        {
            case "UDFAB":
                udfCategoryStr = m_StrResMgr.GetString(-1, "GEN_UDF_FOR_AB", true);
                break;
            case "UDFOPP":
                udfCategoryStr = m_StrResMgr.GetString(-1, "GEN_UDF_FOR_OPP", true);
                break;
            case "UDFCS":
                udfCategoryStr = m_StrResMgr.GetString(-1, "GEN_UDF_FOR_CS", true);
                break;
            case "UDFCAM":
                udfCategoryStr = m_StrResMgr.GetString(-1, "GEN_UDF_FOR_CAM", true);
                break;
            case "UDFUSER":
                udfCategoryStr = m_StrResMgr.GetString(-1, "GEN_UDF_FOR_USER", true);
                break;
            default:
                break;
        }

        string currentPanelStr = "";

        // A setup counts as new when its Creator value is empty. Any exception, such as no setup
        // in session, is treated as "not new".
        bool newUdfItem = false; 
        try
        {
            newUdfItem = GetCurrentUdfSetupFromSession().Creator.Value.Length == 0;
        }
        catch (Exception)
        {
            newUdfItem = false;
        }

        if (UdfItemPanel.Visible)
        {
            // The field name is HTML-encoded because the hidden field value comes from the client
            // and is shown in a label.
            currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_UDF_ITEMS", true) + " [ Field name: " + HttpUtility.HtmlEncode(CurrentTableElemText.Value) + " ]";
        }
        else if (UdfItemUpdatePanel.Visible)
        {
            // Same rule as for the field setup, applied to the item being edited; a failed lookup
            // counts as an existing item.
            bool newUdfSetupItem = false; 
            try
            {
                newUdfSetupItem = GetCurrentUdfSetupItemFromSession().Creator.Value.Length == 0;
            }
            catch (Exception)
            {
                newUdfSetupItem = false;
            }

            if (newUdfSetupItem)
            {
                // The item wording depends on the type of the setup in Session["UdfSetupEdit"]: a
                // UdfSetupYesNoTable gives yes/no-item text, every other type gives table-item
                // text.
                if (Session["UdfSetupEdit"].GetType().Equals(typeof(UdfSetupYesNoTable)))
                {
                    currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_YESNO_ITEM", true);
                }
                else
                {
                    currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_TABLE_ITEM", true);
                }
            }
            else if (Session["UdfSetupEdit"].GetType().Equals(typeof(UdfSetupYesNoTable)))
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_YESNO_ITEM", true);
            }
            else
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_TABLE_ITEM", true);
            }
        }
        else if (MainUdfPanel.Visible)
        {
            // The main panel shows only the category name, with no action suffix.
            currentPanelStr = "";
        }
        else if (UdfFolderPanel.Visible)
        {
            // For each field panel the wording is "add" when a clone of a setup is held in
            // session, as during a save-as, or when the setup is new, and "modify" otherwise.
            if (GetCurrentCloneUdfSetupFromSession() != null || newUdfItem)
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_FOLDER1", true);
            }
            else
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_FOLDER1", true);
            }
        }
        else if (UdfAlphanumericPanel.Visible)
        {
            if (GetCurrentCloneUdfSetupFromSession() != null || newUdfItem)
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_ALPHA_FLD", true);
            }
            else
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_ALPHA_FLD", true);
            }
        }
        else if (UdfFormulaPanel.Visible)
        {
            if (GetCurrentCloneUdfSetupFromSession() != null || newUdfItem)
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_FLD", true);
            }
            else
            {
                // Only the modify wording for formulas names the return type; GetFormulaTypeName
                // returns an empty string when the setup is not a formula type, leaving doubled
                // spaces in the text.
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + GetFormulaTypeName() + " " +
                    m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_FLD", true);
            }
        }
        else if (UdfNumericPanel.Visible)
        {
            if (GetCurrentCloneUdfSetupFromSession() != null || newUdfItem)
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_NUMERIC_FLD", true);
            }
            else
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_NUMERIC_FLD", true);
            }
        }
        else if (UdfDatePanel.Visible)
        {
            if (GetCurrentCloneUdfSetupFromSession() != null || newUdfItem)
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_DATE_FLD", true);
            }
            else
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_DATE_FLD", true);
            }
        }
        else if (UdfAgePanel.Visible)
        {
            if (GetCurrentCloneUdfSetupFromSession() != null || newUdfItem)
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_AGE_FLD", true);
            }
            else
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_AGE_FLD", true);
            }
        }
        else if (UdfTablePanel.Visible)
        {
            if (GetCurrentCloneUdfSetupFromSession() != null || newUdfItem)
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_TABLE_FLD", true);
            }
            else
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_TABLE_FLD", true);
            }
        }
        else if (UdfYesNoPanel.Visible)
        {
            if (GetCurrentCloneUdfSetupFromSession() != null || newUdfItem)
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_YESNO_FLD", true);
            }
            else
            {
                currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_YESNO_FLD", true);
            }
        }
        else if (UdfMoveToPanel.Visible)
        {
            currentPanelStr = " > " + m_StrResMgr.GetString(-1, "GEN_UDF_MOVETO", true);
        }

        SectionSubTitle.Text = udfCategoryStr + currentPanelStr;
    }
    /// <summary>
    /// Fills HomePageTable with one row per subsection of the "UDF" content node, each row holding
    /// an image link and a text link to the same URL, then writes the subtitle.
    /// </summary>
    private void LoadUDFsNavigation()
    {
        XmlNode udfsSection = General.GetContentNode(this, "UDF");
        XmlNodeList sections = udfsSection["subsections"].ChildNodes;

        bool hosted = false;

        try
        {
            // A missing setting makes ToString throw, which the catch turns into not hosted. The
            // comparison ignores case, so "True" also enables hosted mode.
            hosted = string.Compare(ConfigurationManager.AppSettings["EnableHostedCloudMode"].ToString(), "true", true) == 0;
        }
        catch (Exception)
        {
            hosted = false;
        }

        foreach (XmlNode section in sections)
        {
            string id = section.Attributes["id"].Value;
            // These id comparisons are case-sensitive, so they only match lower-case ids in the
            // content node. The user category is hidden in hosted mode, and the campaign and case
            // categories are hidden in team edition.
            if ((id.CompareTo("udfuser") == 0) && hosted) continue;
            if (Editions.IsTeamEdtion() && (id.CompareTo("udfcam") == 0 || id.CompareTo("udfcs") == 0))
            {
                continue;
            }

            // The label key comes from the upper-cased id, e.g. "udfab" looks up
            // "GEN_SHORTCUT_UDFAB".
            string text = m_StrResMgr.GetString(-1, "GEN_SHORTCUT_" + section.Attributes["id"].Value.ToUpperInvariant(), true);
            string image = string.Empty;
            // The image element is optional; without it the image URL starts from an empty string.
            if (section["image"] != null)
            {
                image = section["image"].InnerText;
            }
            string url = General.FormCIDUrl(udfsSection, id);

            TableRow row = new TableRow();
            TableCell cellImg = new TableCell();
            HyperLink linkImg = new HyperLink();
            linkImg.ImageUrl = ResolveUrl(image);
            linkImg.CssClass = "homePageLinkImage";
            linkImg.NavigateUrl = url;

            cellImg.Controls.Add(linkImg);
            row.Cells.Add(cellImg);

            TableCell cellLink = new TableCell();
            HyperLink link = new HyperLink();
            link.Text = text;
            link.NavigateUrl = url;
            link.CssClass = "homePageLinkText";

            cellLink.Controls.Add(link);
            row.Cells.Add(cellLink);

            HomePageTable.Rows.Add(row);

        }
        WriteSubTitleBreadCrumb();
    }

    /// <summary>
    /// Page method polled by client script for the formula-save status kept in session. It returns
    /// null when ValrariaSession.AbMaster is null, letting the caller react to a lost session.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static String CheckFormulaUdfSave()
    {
        HttpSessionState session = HttpContext.Current.Session;

        // Throws an exception when broken database, and session is gone. Answer with new login screen.
        if (Valraria.Web.ValrariaSession.AbMaster == null)
            return null;

        if (session["__max_formual_udf_saved__"] != null)
        {
            string result = session["__max_formual_udf_saved__"].ToString();
            // A non-empty value other than the three status words "true", "false" and
            // "save_pressed" is treated as a one-time message: it is cleared and returned, so the
            // next call returns "". The status words are returned unchanged on every call until
            // something else replaces them.
            if (result.Length > 0 && result != "true" && result != "false" && result != "save_pressed")
            {
                session["__max_formual_udf_saved__"] = "";
                return result;
            }
            else if (result.Length > 0)
            {
                return result;
            }
        }
        // No entry or an empty entry both give an empty string.
        return "";
    }

    /// <summary>
    /// Expects one of the five upper-cased category ids. It applies the logged-in user's insert,
    /// modify and delete rights to both toolbars, reads that category's field setups, orders them
    /// and rebuilds UdfTreeView from scratch.
    /// </summary>
    private void LoadUDFList(string type)
    {
        ClearValidators();
        UDFsMultiView.SetActiveView(UDFView);

        // Set the css style of the treeview
        UdfTreeView.RootNodeStyle.CssClass = "rootnode";
        UdfTreeView.NodeStyle.CssClass = "itemnode";

        // Variables used to setup the tree
        UdfSetupList udfList = null;
        UdfAccess ua = CreateUdfAccess();
        // The user is looked up from the login string in session, so that entry must exist before
        // this runs.
        User user = ua.GetLoggedInUser(Session["loginString"].ToString());
        SaveAsButton.Enabled = user.Rights.SetupUdfInsert.Value;
        // The hidden fields get lower-cased bool text, "true" or "false", which client script
        // reads through the ids registered in Page_Load.
        InserRight.Value = user.Rights.SetupUdfInsert.Value.ToString().ToLower();
        MofifyRight.Value = user.Rights.SetupUdfModify.Value.ToString().ToLower();
        DeleteRight.Value = user.Rights.SetupUdfDelete.Value.ToString().ToLower();
        DeleteUdfButton.Enabled = user.Rights.SetupUdfDelete.Value;
        MoveToButton.Enabled = user.Rights.SetupUdfModify.Value;
        ResetOrderButton.Enabled = user.Rights.SetupUdfModify.Value;
        ResetOrderButton2.Enabled = user.Rights.SetupUdfModify.Value;
        ResetOrderUdfItemButton.Enabled = user.Rights.SetupUdfModify.Value;
        ResetOrderUdfItemButton2.Enabled = user.Rights.SetupUdfModify.Value;
        MoveUpButton.Enabled = user.Rights.SetupUdfModify.Value;
        MoveDownButton.Enabled = user.Rights.SetupUdfModify.Value;

        // Buttons on first area (Add-Block)
        AddTableButton.Enabled = user.Rights.SetupUdfInsert.Value;
        AddYesNoButton.Enabled = user.Rights.SetupUdfInsert.Value;
        AddDateButton.Enabled = user.Rights.SetupUdfInsert.Value;
        AddAgeButton.Enabled = user.Rights.SetupUdfInsert.Value;
        AddAlphanumericButton.Enabled = user.Rights.SetupUdfInsert.Value;
        AddFormulaButton.Enabled = user.Rights.SetupUdfInsert.Value;
        AddNumericButton.Enabled = user.Rights.SetupUdfInsert.Value;
        AddFolderButton.Enabled = user.Rights.SetupUdfInsert.Value;

        // Second area
        SaveAsButton2.Enabled = user.Rights.SetupUdfInsert.Value;
        // Same values as set for the first toolbar; both toolbars share these three hidden fields.
        InserRight.Value = user.Rights.SetupUdfInsert.Value.ToString().ToLower();
        MofifyRight.Value = user.Rights.SetupUdfModify.Value.ToString().ToLower();
        DeleteRight.Value = user.Rights.SetupUdfDelete.Value.ToString().ToLower();
        DeleteUdfButton2.Enabled = user.Rights.SetupUdfDelete.Value;
        MoveToButton2.Enabled = user.Rights.SetupUdfModify.Value;
        MoveUpButton2.Enabled = user.Rights.SetupUdfModify.Value;
        MoveDownButton2.Enabled = user.Rights.SetupUdfModify.Value;

        // Buttons on second area (Add-Block)
        AddTableButton2.Enabled = user.Rights.SetupUdfInsert.Value;
        AddYesNoButton2.Enabled = user.Rights.SetupUdfInsert.Value;
        AddDateButton2.Enabled = user.Rights.SetupUdfInsert.Value;
        AddAgeButton2.Enabled = user.Rights.SetupUdfInsert.Value;
        AddAlphanumericButton2.Enabled = user.Rights.SetupUdfInsert.Value;
        AddFormulaButton2.Enabled = user.Rights.SetupUdfInsert.Value;
        AddNumericButton2.Enabled = user.Rights.SetupUdfInsert.Value;
        AddFolderButton2.Enabled = user.Rights.SetupUdfInsert.Value;
    
        // Get the Udf list
        switch (type)
        {
            case "UDFAB":
                udfList = ua.ReadAbEntryUdfSetupList();
                // Session["UdfClient"] keeps a short category code for later requests on this
                // page.
                Session["UdfClient"] = "AB";
                break;
            case "UDFOPP":
                udfList = ua.ReadOpportunityUdfSetupList();
                Session["UdfClient"] = "OPP";
                break;
            case "UDFCS":
                udfList = ua.ReadCSCaseUdfSetupList();
                Session["UdfClient"] = "CS";
                break;
            case "UDFCAM":
                udfList = ua.ReadCampaignUdfSetupList();
                Session["UdfClient"] = "CAM";
                break;
            case "UDFUSER":
                udfList = ua.ReadUserUdfSetupList();
                Session["UdfClient"] = "USER";
                break;
            default:
                break;
        }

        //Add the udfs to a sorted list.
        SortedList sl = new SortedList();
        foreach (UdfSetup us in udfList)
        {
            // The key joins sort value and name as text, so ordering is by string comparison, not
            // by number: if the sort values render as digits, 10 sorts before 2. A duplicate key
            // gets "A" appended until it is unique, e.g. "3Age" then "3AgeA".
            String key = us.AlternateSortValue.ToString() + us.Name.ToString();
            while (sl.ContainsKey(key)) key += "A";
            // The setups with these two ids are added only outside team edition; every other setup
            // is always kept.
            if (us.Id == 57998 || us.Id == 57997)
            {
                if (Editions.IsTeamEdtion() == false)
                {
                    sl.Add(key, us);
                }
            }
            else
            {
                sl.Add(key, us);
            }
        }

        // The same collection is emptied and refilled in sorted order, so the tree is built in key
        // order.
        udfList.Clear();
        //Add the udfs back to the collection List in sorted order.
        foreach (UdfSetup us in sl.Values)
        {
            udfList.Add(us);
        }

        // Create the tree from the supplied data
        UdfTreeView.Nodes.Clear();
        TreeNode root = CreateRootNode();
        root.Expanded = true;
        root.ShowCheckBox = false;
        UserAccess currentUserAccess = CreateUserAccess();

        // The whole ordered list is handed to PopulateUdfTreeBranch together with the root node,
        // which is added to the tree only after the branch is filled.
        PopulateUdfTreeBranch(currentUserAccess, udfList, "", root, 0, true);

        UdfTreeView.Nodes.Add(root);

        // The subtitle is written last, after the view and panels for this load are set.
        WriteSubTitleBreadCrumb();
    }
}
}
