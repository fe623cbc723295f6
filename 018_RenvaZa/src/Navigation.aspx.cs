/*
 * Builds the admin navigation page by reading section entries from an XML config file and adding
 * one nested table per visible section to SectionListTable. Sections are hidden based on session
 * access rights, administrator rights, a license check, an app setting and, for the preferences
 * text, the edition. Each entry shows an image button and an underlined link that both lead to the
 * same walkthrough URL. The title and description come from the session's string resource manager,
 * using keys built from the section id.
 */
using System;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenvaZa;
using Valraria.Portal.Shared;
using Valraria.Web.UI;
using System.Xml;

namespace RenvaZa {
public class Content_Navigation : MaxAdminContentPage
{
    private StrResourceMgr m_StrResMgr;

    protected Table SectionListTable;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Every title and description below comes from this session-held manager, so it is set
        // before LoadSectionListTable runs.
        m_StrResMgr = (StrResourceMgr)Session["StringResourceManager"];

        ((LeftPanelMenu)(object)Master).SetTitle("");

        LoadSectionListTable();
    }

    /// <summary>
    /// formats each section item as an hyperlink in the navigation page, using xml data source included xml file
    /// </summary>
    private void LoadSectionListTable()
    {

        bool IsMaxMolibeInstalled = General.IsMaxMobileLicenseInstalled();
        
        //  Determine if display DBMgr. 
        //  The DBMgr is an optional extra for SOHO users. It is hidden when EnableDBMgr is set to 0.
        bool DisableDBMgr = false;
        try
        {
            // If the key is missing, the indexer returns null and ToString throws; the catch then
            // leaves DBMgr enabled. Only a case-insensitive "0" disables it, so "1" or "false"
            // keep it shown.
            DisableDBMgr = (String.Compare(ConfigurationManager.AppSettings["EnableDBMgr"].ToString(), "0", true) == 0);
        }
        catch (Exception)
        {
            DisableDBMgr = (false);
        }
        //
        XmlDataSource xmlds = new XmlDataSource();
        xmlds.DataFile = "~/Config/sections.xml";
        foreach (System.Xml.XmlNode node in xmlds.GetXmlDocument().GetElementsByTagName("section"))
        {
            String ID = node.Attributes["id"].Value;
            // The "team" and "secgrp" sections share the user-group read check. "dbm" also needs
            // administrator rights and an enabled setting. These id checks are case-sensitive.
            if ((ID.Equals("udf") && SessionVars.IsUdfReadAccessDenied(Session)) ||
                (ID.Equals("team") && SessionVars.IsUserGroupReadAccessDenied(Session)) ||
                (ID.Equals("secgrp") && SessionVars.IsUserGroupReadAccessDenied(Session)) ||
                (ID.Equals("dbm") && (!CurrentUser.Rights.Administrator.Value || DisableDBMgr))
                )
            {
                continue;
            }
            if (ID.Equals("pref") && !SessionVars.ShowAnyPreferences(Session))
            {
                continue;
            }
            // Unlike the checks above, this comparison ignores case, so "Mobile" is also skipped
            // when the license is absent.
            if (!IsMaxMolibeInstalled && String.Compare(ID, "mobile", true) == 0)
            {
                continue;
            }

            // An id of "pref" gives the key "GEN_SECTION_TITLE_PREF".
            String NavTitle = m_StrResMgr.GetString(-1, "GEN_SECTION_TITLE_" + node.Attributes["id"].Value.ToUpperInvariant(), true);
            String ImageURL = node["image"].InnerText;                                       //Image
            String WalkURL = General.FormCIDUrl(node, ID);                                     //Walkthrough

            String NavDescription;
            // Team edition replaces only the preferences description with its own text.
            if ((Editions.IsTeamEdtion() && ID == "pref"))
            {
                NavDescription = m_StrResMgr.GetString(-1, "MSG_SECTION_DESCRIP_PREF_TEAM", true);
            }
            else
            {
                NavDescription = m_StrResMgr.GetString(-1, "MSG_SECTION_DESCRIP_" + node.Attributes["id"].Value.ToUpperInvariant(), true);
            }
            // The inner table is two rows: the image cell spans both, the title sits beside it in
            // the first row and the description sits in the second.
            Table tbMain = new Table();
            TableRow RowSec = new TableRow();
            TableCell CellSecImage = new TableCell();
            CellSecImage.RowSpan = 2;

            ImageButton image = new ImageButton();
            image.ImageUrl = ResolveUrl(ImageURL);
            image.CssClass = "sectionimage";
            // Clicking the image posts the page to WalkURL, while the link below navigates there
            // with a plain request.
            image.PostBackUrl = WalkURL;

            CellSecImage.Controls.Add(image);
            RowSec.Cells.Add(CellSecImage);

            TableCell CellSecTitle = new TableCell();
            // Set the hyperlink's text and navigation URL.
            HyperLink link = new HyperLink();
            link.Font.Underline = true;
            link.Text = NavTitle;
            link.NavigateUrl = WalkURL;
            link.CssClass = "sectiontitlelink";
            CellSecTitle.Controls.Add(link);

            RowSec.Cells.Add(CellSecTitle);
            tbMain.Rows.Add(RowSec);

            TableRow RowDesc = new TableRow();

            LiteralControl DescLabel = new LiteralControl(NavDescription);
            TableCell DescCell = new TableCell();
            DescCell.Controls.Add(DescLabel);

            RowDesc.Cells.Add(DescCell);

            tbMain.Rows.Add(RowDesc);

            TableRow RowCell = new TableRow();
            TableCell Cell = new TableCell();
            Cell.Controls.Add(tbMain);
            RowCell.Cells.Add(Cell);
            RowCell.CssClass = "sectionrow";

            // Add the new row to the table.
            SectionListTable.Rows.Add(RowCell);
        }
    }
}
}
