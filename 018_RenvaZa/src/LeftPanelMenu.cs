/*
 * Builds the left-panel admin navigation tree inside a nested master page. Every request reloads
 * the string resource manager and logged-in user from session, but the tree itself is built only
 * on the first request. LoadNavigationTree walks each section element of the sections XML and
 * skips sections and subsections hidden by session rights or app settings. Each remaining section
 * becomes a child of a single Home root. The node matching the session's current content id is
 * selected and supplies ContentImageUrl. SetTitle passes titles up to the outer
 * ValrariaAdminMasterPage.
 */
using System;
using System.Data;
using System.Configuration;
using System.Drawing;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Xml;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using RenvaZa;

namespace RenvaZa {
public partial class LeftPanelMenu : System.Web.UI.MasterPage
{
    /// <summary>
    /// Assigned only while the tree is built, from the image element of the selected section or
    /// subsection, so it stays null on postbacks, when nothing matches, or when no image element
    /// exists.
    /// </summary>
    public string ContentImageUrl;

    #region Private Members
    private StrResourceMgr m_StrResMgr;
    private Valraria.Data.User CurrentUser;
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        // LoadNavigationTree uses both values without null checks, so the session must already
        // hold the resource manager and the user.
        m_StrResMgr = (StrResourceMgr)Session["StringResourceManager"];
        CurrentUser = (Valraria.Data.User)Session["loggedInUser"];
        if (!IsPostBack)
        {
            // The TreeView keeps its nodes in view state across postbacks, so building again would
            // add a second Home root.
            LoadNavigationTree();
        }

        // For single module only
        if (Session["__SingleModule__"] != null && (bool)Session["__SingleModule__"] == true)
        { 
            // Single-module mode hides the whole menu cell; the tree is still built on the first
            // load.
            tdLeftMenuPanelCell.Visible = false;  
        }
    }

    #region Public Methods

    /// <summary>
    /// Decodes HTML entities before handing the title to the outer master page, which adds its own
    /// prefix; the cast fails if this page is nested under any other master type.
    /// </summary>
    public void SetTitle(string sTitle)
    {
        ((ValrariaAdminMasterPage)Master).SetTitle(Server.HtmlDecode(sTitle));
    }
    #endregion

    #region Private Methods

    private bool IsUdfReadAccessDenied()
    {
        return true;
    }

    private void LoadNavigationTree()
    {
        // Added a check to determine if the mobile sync licence is actually installed or not...if it isn't, there's no point in having it on the tree
        bool bisMaxMobileInstalled = General.IsMaxMobileLicenseInstalled();
        // Some code to hide stuff from certain clients
        bool EnableDBMgr = false;
        // EnableDBMgr becomes true only for the value "0", compared ignoring case. A missing key
        // makes ToString throw, and the catch leaves it false, which keeps the database management
        // section available to administrators.
        try
        {
            // web.config setting of "0" hides database management
            EnableDBMgr = (String.Compare(ConfigurationManager.AppSettings["EnableDBMgr"].ToString(), "0", true) == 0);
        }
        catch (Exception ex) { EnableDBMgr = false; } // Appsetting may not exist in client builds, so we just catch the exception

        // Used to check if UDF tags need to be hidden
        bool DenyUDF = false;
        try
        {
            // Any casing of "true" sets DenyUDF, which later drops only the udfuser subsection.
            DenyUDF = (String.Compare(ConfigurationManager.AppSettings["EnableHostedCloudMode"].ToString(), "true", true) == 0);
        }
        catch (Exception ex) { } // Appsetting may not exist

        string strContentID = "";

        if (Session["MaxAdminContentID"] != null)
        {
            // A session value that is not a string yields null here; no section or subsection then
            // compares equal, so nothing is selected.
            strContentID = Session["MaxAdminContentID"] as System.String;
        }

        // The key phrases required by the resource manager are defined here rather than taken from the sections file

        // #### THE ADMIN SECTIONS DEFINITION FILE IS "XML\AdminSections.npv" ####

        // Navigate home
        TreeNode rootAdmin;
        //this control doesn't need to use imageList from resource manager
        string imageUrl = "~/images/shortcuts/ICO_navBar_Admin_16.png";

        string navigateUrl = "../Navigation.aspx?CID=hmr";
        string toolTip = "";
        // The Home root uses "hmr" as its value and is selected only on an exact, case-sensitive
        // match with the content id.
        rootAdmin = new TreeNode(m_StrResMgr.GetString(-1, "GEN_SECTION_TITLE_HOME", true), "hmr", imageUrl, navigateUrl, toolTip);

        if ("hmr" == strContentID)
        {
            rootAdmin.Selected = true;
        }

        NavigationTree.NodeIndent = 20;
        NavigationTree.NodeStyle.NodeSpacing = Unit.Pixel(5); ;
        NavigationTree.NodeStyle.HorizontalPadding = Unit.Pixel(5); ;
        NavigationTree.NodeStyle.VerticalPadding = Unit.Pixel(2);
        NavigationTree.NodeStyle.ForeColor = Color.Black;

        // Level styles are indexed by depth: 0 is Home, 1 the sections, 2 the subsections. Three
        // entries are added so that indexes 1 and 2 exist before they are assigned.
        NavigationTree.LevelStyles.Add(new TreeNodeStyle());
        NavigationTree.LevelStyles.Add(new TreeNodeStyle());
        NavigationTree.LevelStyles[1].ForeColor = Color.Black;
        NavigationTree.LevelStyles.Add(new TreeNodeStyle());
        NavigationTree.LevelStyles[2].HorizontalPadding = 15;

        NavigationTree.HoverNodeStyle.BackColor = Color.FromArgb(240, 240, 255);
        NavigationTree.HoverNodeStyle.Font.Underline = true;

        NavigationTree.SelectedNodeStyle.Font.Bold = true;

        XmlDocument xmlDoc = General.GetSectionsXMLDocument(Page);

        XmlNodeList sectionNodes = xmlDoc.GetElementsByTagName("section");

        foreach (XmlNode sectionNode in sectionNodes)
        {
            // Every section element must carry an id attribute and, further down, mini_image and
            // subsections children; if any is missing, a NullReferenceException ends the tree
            // build.
            string sectionId = sectionNode.Attributes["id"].Value;

            //Added this to hide UDFs fromn the menu if the settings for udfpage is set to DENY or INHERIT from 'All Users'
            if ((sectionId == "udf") && (SessionVars.IsUdfReadAccessDenied(Session)))
            {
                continue;
            }

            if ((sectionId == "team") && (SessionVars.IsUserGroupReadAccessDenied(Session)))
            {
                continue;
            }
            if ((sectionId == "secgrp") && (SessionVars.IsUserGroupReadAccessDenied(Session)))
            {
                continue;
            }
            // Only administrators see dbm, and only while EnableDBMgr is false. For example, an
            // administrator whose setting is "0" does not get the node.
            if ((sectionId == "dbm") && (!CurrentUser.Rights.Administrator.Value || EnableDBMgr))
            {
                continue;
            }

            if ((sectionId == "pref") && !SessionVars.ShowAnyPreferences(Session))
            {
                continue;
            }

            // The resource key comes from the upper-cased id, so section "pref" looks up
            // "GEN_SECTION_TITLE_PREF".
            string sectionTitle = m_StrResMgr.GetString(-1, "GEN_SECTION_TITLE_" + sectionNode.Attributes["id"].Value.ToUpperInvariant(), true);

            string sectionImageUrl = sectionNode["mini_image"].InnerText;

            string sectionNavigateUrl = General.FormCIDUrl(sectionNode, sectionId);

            sectionImageUrl = ResolveImageUrl(sectionImageUrl);

            TreeNode treeNode = new TreeNode(sectionTitle, sectionId, sectionImageUrl, sectionNavigateUrl, "");

            // Sections match the content id ignoring case, so a session value of "PREF" still
            // selects "pref". Subsections, further down, need an exact match.
            if( String.Compare(sectionId,strContentID,true) == 0 )
            {
                    treeNode.Selected = true;

                    if (sectionNode["image"] != null)
                    {
                        ContentImageUrl = sectionNode["image"].InnerText;
                    }
            }

            // An empty subsections element gives a count of 0, and the section is added with no
            // children.
            XmlNodeList subsectionNodes = sectionNode["subsections"].ChildNodes;

            if (subsectionNodes.Count > 0)
            {
                foreach (XmlNode subsectionNode in subsectionNodes)
                {
                    string subsectionId = subsectionNode.Attributes["id"].Value;

                    // Each preference subsection has its own session flag, except email and
                    // usergroupoptions, which share the system-options flag.
                    if ( ( sectionId == "pref" ) &&
                         ( ( subsectionId == "ab" && !SessionVars.ShowPreferences_AddressBook( Session ) ) ||
                           ( subsectionId == "opps" && !SessionVars.ShowPreferences_Opportunities( Session ) ) ||
                           ( subsectionId == "camps" && !SessionVars.ShowPreferences_Camapigns( Session ) ) ||
                           ( subsectionId == "cases" && !SessionVars.ShowPreferences_CustomerService( Session ) ) ||
                           ( subsectionId == "keyfields" && !SessionVars.ShowPreferences_KeyFields( Session ) ) ||
                           ( subsectionId == "systemfields" && !SessionVars.ShowPreferences_SystemFields( Session ) ) ||
                           ( subsectionId == "manfields" && !SessionVars.ShowPreferences_MandatoryFields( Session ) ) ||
                           ( subsectionId == "locres" && !SessionVars.ShowPreferences_LocationResources( Session ) ) ||
                           ( subsectionId == "email" && !SessionVars.ShowPreferences_SystemOptions( Session ) ) ||
                           ( subsectionId == "usergroupoptions" && !SessionVars.ShowPreferences_SystemOptions( Session ) ) ||
                           ( subsectionId == "auditing" && !SessionVars.ShowPreferences_Auditing( Session ) ) ||
                           ( subsectionId == "security" && !SessionVars.ShowPreferences_Security( Session ) ) ) )
                    {
                        continue;
                    }

                    if (subsectionId.CompareTo("udfuser") == 0 && DenyUDF)
                        continue;


                    // Subsection titles use the GEN_SHORTCUT_ prefix; for example, "ab" looks up
                    // "GEN_SHORTCUT_AB".
                    string subsectionTitle = m_StrResMgr.GetString(-1, "GEN_SHORTCUT_" + subsectionNode.Attributes["id"].Value.ToUpperInvariant(), true);

                    string subsectionImageUrl = String.Empty;

                    string subSectionNavigateUrl = General.FormCIDUrl(sectionNode, subsectionId);

                    // Subsection nodes get no icon; subsectionImageUrl only feeds ContentImageUrl.
                    TreeNode subTreeNode = new TreeNode(subsectionTitle, subsectionId, "", subSectionNavigateUrl, "");

                    // A selected subsection also expands its parent. ContentImageUrl takes the
                    // subsection's image if it has one, otherwise the section's image, otherwise
                    // it is left unchanged.
                    if (subsectionId == strContentID)
                    {
                        subTreeNode.Selected = true;
                        treeNode.Expanded = true;

                        if (subsectionNode["image"] != null)
                        {
                            subsectionImageUrl = subsectionNode["image"].InnerText;
                            ContentImageUrl = subsectionImageUrl;
                        }
                        else if (sectionNode["image"] != null)
                        {
                            ContentImageUrl = sectionNode["image"].InnerText;
                        }
                    }


                    treeNode.ChildNodes.Add(subTreeNode);
                }
            }
            // if there's no mobile license, don't add the navigation to this menu. 
            if (!bisMaxMobileInstalled && string.Compare( sectionId, "mobile", true ) == 0)
            {
                continue;
            }

            rootAdmin.ChildNodes.Add(treeNode);
        }

        // The root is attached only once all of its section children are in place.
        NavigationTree.Nodes.Add(rootAdmin);
     }


    /// <summary>
    /// Resolves app-relative paths such as "~/images/x.png" against the page. Null, empty or
    /// whitespace-only values are returned unchanged.
    /// </summary>
    private string ResolveImageUrl(string nodeImage)
    {
        if ((nodeImage != null) && (nodeImage.Trim() != String.Empty))
        {
            nodeImage = Page.ResolveUrl(nodeImage);
        }

        return nodeImage;
    }
    #endregion

}

public partial class LeftPanelMenu : System.Web.UI.MasterPage
{
    #region Private Fields Auto Generated
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tdLeftMenuPanelCell;
        protected global::System.Web.UI.WebControls.TreeView NavigationTree;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MaxAdminPageContent;
    #endregion
}
}
