/*
 * Renders a custom pager inside a GridView pager template. It offers first, previous, next and
 * last buttons, a window of numbered page links, links to the pages just outside that window, and
 * a records-per-page list. It finds its grid two naming containers up and takes texts, image URLs
 * and the button count from the grid's PagerSettings wherever its own matching property is empty.
 * Page_Init sets texts, tooltips, which of each image or link pair is visible, and the page-size
 * selection. Page_Load builds the numbered links and enables or disables the end buttons from the
 * grid's current page and page count; a page-size change is passed on through PageSizeChanged.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using RenvaZa;

namespace RenvaZa {
public partial class Controls_MaxGridViewPagger : UserControl {
  /// <summary>
  /// Numbered links use this command name with a 1-based page number as the argument.
  /// </summary>
  public const string m_CommandName = "Page";
  public const string m_WhiteSpace  = " ";
  #region Declarations 
  private string    m_NextPageText;
  private string    m_LastPageText;
  private string    m_PrevPageText;
  private string    m_FirstPageText;
  private string    m_NextPageTooltip;
  private string    m_LastPageTooltip;
  private string    m_PrevPageTooltip;
  private string    m_FirstPageTooltip;
  private string    m_LastPageImageUrl_Disable;
  private string    m_NextPageImageUrl_Disable;
  private string    m_FirstPageImageUrl_Disable;
  private string    m_PreviousPageImageUrl_Disable;
  private string    m_LastPageImageUrl;
  private string    m_NextPageImageUrl;
  private string    m_FirstPageImageUrl;
  private string    m_PreviousPageImageUrl;
  private string    m_NumberTextCssClass;
  private string    m_NumberButtonCssClass;
  /// <summary>
  /// -1 means the grid's PagerSettings.PageButtonCount is used; any other value overrides it.
  /// </summary>
  private int       m_PageButtonCount;
  private StrResourceMgr m_StrResMgr;
  protected global::System.Web.UI.WebControls.ImageButton imbFirst;
  protected global::System.Web.UI.WebControls.LinkButton lnbFirst;
  protected global::System.Web.UI.WebControls.ImageButton imbPrev;
  protected global::System.Web.UI.WebControls.LinkButton lnbPrev;
  protected global::System.Web.UI.WebControls.LinkButton lnbPrevHiddenPage;
  protected global::System.Web.UI.WebControls.PlaceHolder phdNumBtns;
  protected global::System.Web.UI.WebControls.LinkButton lnbNextHiddenPage;
  protected global::System.Web.UI.WebControls.ImageButton imbNext;
  protected global::System.Web.UI.WebControls.LinkButton lnbNext;
  protected global::System.Web.UI.WebControls.ImageButton imbLast;
  protected global::System.Web.UI.WebControls.LinkButton lnbLast;
  protected global::System.Web.UI.WebControls.Label lblRecPerPage;
  protected global::System.Web.UI.WebControls.DropDownList ddlRecPerPage;
  protected global::System.Web.UI.WebControls.HiddenField hdfCommand;

  #endregion

  #region Events
  public event PageSizeChangedDel PageSizeChanged;
  #endregion

  #region Properties
  public string NumberTextCssClass {
    get { return m_NumberTextCssClass; }
    set { m_NumberTextCssClass = value; }
  }

  public string NumberButtonCssClass {
    get { return m_NumberButtonCssClass; }
    set { m_NumberButtonCssClass = value; }
  }

  public string NextPageText {
    get { return m_NextPageText; }
    set { m_NextPageText = value; }
  }

  public string LastPageText {
    get { return m_LastPageText; }
    set { m_LastPageText = value; }
  }

  public string PreviousPageText {
    get { return m_PrevPageText; }
    set { m_PrevPageText = value; }
  }

  public string FirstPageText {
    get { return m_FirstPageText; }
    set { m_FirstPageText= value; }
  }

  public string NextPageToolTip {
    get { return m_NextPageTooltip; }
    set { m_NextPageTooltip = value; }
  }

  public string LastPageToolTip {
    get { return m_LastPageTooltip; }
    set { m_LastPageTooltip = value; }
  }

  public string PrevPageToolTip {
    get { return m_PrevPageTooltip; }
    set { m_PrevPageTooltip = value; }
  }

  public string FirstPageToolTip {
    get { return m_FirstPageTooltip; }
    set { m_FirstPageTooltip = value; }
  }

  public string LastPageImageUrl_Disable {
    get { return m_LastPageImageUrl_Disable; }
    set { m_LastPageImageUrl_Disable = value; }
  }

  public string NextPageImageUrl_Disable {
    get { return m_NextPageImageUrl_Disable; }
    set { m_NextPageImageUrl_Disable = value; }
  }

  public string FirstPageImageUrl_Disable {
    get { return m_FirstPageImageUrl_Disable; }
    set { m_FirstPageImageUrl_Disable = value; }
  }

  public string PreviousPageImageUrl_Disable {
    get { return m_PreviousPageImageUrl_Disable; }
    set { m_PreviousPageImageUrl_Disable = value; }
  }

  public string LastPageImageUrl {
    get { return m_LastPageImageUrl; }
    set { m_LastPageImageUrl = value; }
  }

  public string NextPageImageUrl {
    get { return m_NextPageImageUrl; }
    set { m_NextPageImageUrl = value; }
  }

  public string FirstPageImageUrl {
    get { return m_FirstPageImageUrl; }
    set { m_FirstPageImageUrl = value; }
  }

  public string PreviousPageImageUrl {
    get { return m_PreviousPageImageUrl; }
    set { m_PreviousPageImageUrl = value; }
  }

  public int PageButtonCount {
    get { return m_PageButtonCount; }
    set { m_PageButtonCount = value; }
  }

  #endregion

  public Controls_MaxGridViewPagger() {
    m_NextPageTooltip = "Next Page";
    m_LastPageTooltip = "Last Page";
    m_FirstPageTooltip= "First Page";
    m_PrevPageTooltip = "Previous Page";
    m_NextPageText    = ">";
    m_LastPageText    = ">>";
    m_PrevPageText    = "<";
    m_FirstPageText   = "<<"; 
    // When an image URL is empty, the grid's PagerSettings value is used instead. When a disabled
    // URL is empty, a disabled button keeps its normal image.
    m_LastPageImageUrl_Disable = m_NextPageImageUrl_Disable = m_FirstPageImageUrl_Disable = m_PreviousPageImageUrl_Disable = "";
    m_LastPageImageUrl = m_NextPageImageUrl = m_FirstPageImageUrl = m_PreviousPageImageUrl = "";
    m_NumberTextCssClass = m_NumberButtonCssClass = "";
    m_PageButtonCount = -1;
  }
  #region Events Handling

  protected void Page_Init(object sender, EventArgs e) {
    m_StrResMgr = (StrResourceMgr)Session["StringResourceManager"];
    this.EnableViewState = false;
    // The naming container two steps up is taken to be the grid; if it is null, none of the setup
    // below runs.
    GridView gdvInstance = (GridView) this.NamingContainer.NamingContainer;
    if (gdvInstance == null)
      return;
    PagerSettings settings = gdvInstance.PagerSettings;
    // Each text comes from this control, or from the grid's PagerSettings when this control's
    // value is empty. Because the constructor sets "<<", "<", ">" and ">>", the grid's texts are
    // used only when a page clears them.
    lnbFirst.Text = string.IsNullOrEmpty(m_FirstPageText) ? settings.FirstPageText
                                                         : m_FirstPageText;
    lnbLast.Text  = string.IsNullOrEmpty(m_LastPageText)  ? settings.LastPageText 
                                                         : m_LastPageText;
    lnbNext.Text  = string.IsNullOrEmpty(m_NextPageText)  ? settings.NextPageText  
                                                         : m_NextPageText;
    lnbPrev.Text  = string.IsNullOrEmpty(m_PrevPageText)  ? settings.PreviousPageText 
                                                         : m_PrevPageText;
    
     lblRecPerPage.Text     = m_StrResMgr.GetFieldLabel( -1, "GEN_RECS_PER_PAGE"); 

    imbLast.ToolTip     = lnbLast.ToolTip    = m_LastPageTooltip;
    imbNext.ToolTip     = lnbNext.ToolTip    = m_NextPageTooltip;
    imbFirst.ToolTip    = lnbFirst.ToolTip   = m_FirstPageTooltip;
    imbPrev.ToolTip     = lnbPrev.ToolTip    = m_PrevPageTooltip;

    // The image button replaces the text link whenever either the grid or this control supplies an
    // image URL. The URL itself is assigned later, in AddNumberButtons.
    if (!string.IsNullOrEmpty(settings.LastPageImageUrl) || !string.IsNullOrEmpty(m_LastPageImageUrl)) {
      imbLast.Visible = true;
      lnbLast.Visible = false;
    }
    else {
      imbLast.Visible = false;
      lnbLast.Visible = true;
    }

    if (!string.IsNullOrEmpty(settings.NextPageImageUrl) || !string.IsNullOrEmpty(m_NextPageImageUrl)) {
      imbNext.Visible = true;
      lnbNext.Visible = false;
    }
    else {
      imbNext.Visible = false;
      lnbNext.Visible = true;
    }

    if (!string.IsNullOrEmpty(settings.PreviousPageImageUrl) || !string.IsNullOrEmpty(m_PreviousPageImageUrl)) {
      imbPrev.Visible = true;
      lnbPrev.Visible = false;
    }
    else {
      imbPrev.Visible = false;
      lnbPrev.Visible = true;
    }

    if (!string.IsNullOrEmpty(settings.FirstPageImageUrl) || !string.IsNullOrEmpty(m_FirstPageImageUrl)) {
      imbFirst.Visible = true;
      lnbFirst.Visible = false;
    }
    else {
      imbFirst.Visible = false;
      lnbFirst.Visible = true;
    }

    // Selects the entry that matches the grid's current page size, so the list must contain an
    // item with that value or the assignment throws.
    ddlRecPerPage.SelectedValue = gdvInstance.PageSize.ToString();
  }


  protected void Page_Load(object sender, EventArgs e) {
    // The numbered links are built only while hdfCommand holds no recorded command.
    if (string.IsNullOrEmpty(hdfCommand.Value)) {
      AddNumberButtons();
    }
  }

  protected void PageNavigation_Command(object sender, CommandEventArgs e) {
    // For a click on page 7 this stores "Page|7".
    hdfCommand.Value = e.CommandName+"|"+ e.CommandArgument;
  }

  private void AddNumberButtons() {
    int count, currentIndex, numBtns;

    GridView gdvInstance = (GridView) this.NamingContainer.NamingContainer;
    count = gdvInstance.PageCount;
    currentIndex = gdvInstance.PageIndex;

    numBtns = (m_PageButtonCount == -1) ? gdvInstance.PagerSettings.PageButtonCount : m_PageButtonCount;
    
    // Pages are shown in fixed windows of numBtns. Example with 12 pages, 5 buttons and current
    // index 11: group 2 gives indexes 10 to 14, the top is cut to 11 and the bottom moves back to
    // 7, so pages 8 to 12 are listed.
    int curGrp = currentIndex / numBtns;
    
    int numBtmIndex = curGrp * numBtns;
    int numTopIndex = numBtmIndex + numBtns - 1;

    if( numTopIndex > ( count - 1 ) ) { 
      numTopIndex = count - 1;
      // The window is shifted back only if it would still start at index 0 or later. With 3 pages
      // and 5 buttons the shift would give -2, so the window stays at 0 to 2.
      if( numTopIndex - numBtns + 1 >= 0 ) { 
        numBtmIndex = (numTopIndex - numBtns) + 1;
      }
    }

    phdNumBtns.Controls.Clear();
    for (int i = numBtmIndex; i <= numTopIndex; i++) {
      int displayIndex = i + 1 ; 
      // The current page is shown as plain text with NumberTextCssClass and every other page as a
      // link with NumberButtonCssClass. Each falls back to a default class name when its own is
      // empty.
      if (currentIndex != i) {
        LinkButton btn = new LinkButton();
        btn.Text = displayIndex.ToString();
        btn.CommandName = m_CommandName;
        // The argument is the 1-based page number, one more than the zero-based index i.
        btn.CommandArgument = displayIndex.ToString(); 
        btn.CssClass = string.IsNullOrEmpty(m_NumberButtonCssClass) ? "_defPagerLnkBtn"
                                                                    : m_NumberButtonCssClass;
        btn.Command += new CommandEventHandler(PageNavigation_Command);
        phdNumBtns.Controls.Add(btn);
      }
      else {
        Label lbl = new Label();
        lbl.Text = displayIndex.ToString(); ;
        lbl.CssClass = string.IsNullOrEmpty(m_NumberTextCssClass) ? "_defPagerCurrentLink"
                                                                  : m_NumberTextCssClass;
        phdNumBtns.Controls.Add(lbl);
      }

      Label lblSpace = new Label();
      lblSpace.Text = m_WhiteSpace;
      phdNumBtns.Controls.Add(lblSpace);
    }

    // hide prev bullet
    lnbPrevHiddenPage.CommandArgument = Convert.ToString(numBtmIndex);
    // Read as 1-based numbers, numBtmIndex is the page before the window and numTopIndex + 2 the
    // page after it. In the example above they are pages 7 and 13, and the next link is hidden
    // because the window reaches the last page.
    lnbNextHiddenPage.CommandArgument = Convert.ToString(numTopIndex + 2);
    if (numBtmIndex == 0) { 
      lnbPrevHiddenPage.Visible = false;
    }

    imbFirst.ImageUrl = string.IsNullOrEmpty(m_FirstPageImageUrl) ? gdvInstance.PagerSettings.FirstPageImageUrl
                                                                        : m_FirstPageImageUrl;
    imbPrev.ImageUrl  = string.IsNullOrEmpty(m_PreviousPageImageUrl) ? gdvInstance.PagerSettings.PreviousPageImageUrl
                                                                          : m_PreviousPageImageUrl;

    // On the first page, the first and previous buttons are disabled and show their disabled
    // images when those are set.
    if (currentIndex == 0) {
      lnbFirst.Enabled = imbFirst.Enabled =  false;
      if (!string.IsNullOrEmpty(m_FirstPageImageUrl_Disable)) {
        imbFirst.ImageUrl = m_FirstPageImageUrl_Disable;
      }
      lnbPrev.Enabled  = imbPrev.Enabled  =  false;
      if (!string.IsNullOrEmpty(m_PreviousPageImageUrl_Disable)) {
        imbPrev.ImageUrl = m_PreviousPageImageUrl_Disable;
      }
    }

    // hide next bullet 
    if( numTopIndex == count - 1 ) { 
      lnbNextHiddenPage.Visible = false;
    }
    imbLast.ImageUrl = string.IsNullOrEmpty(m_LastPageImageUrl) ?  gdvInstance.PagerSettings.LastPageImageUrl
                                                                    : m_LastPageImageUrl;
    imbNext.ImageUrl = string.IsNullOrEmpty(m_NextPageImageUrl) ? gdvInstance.PagerSettings.NextPageImageUrl
                                                                    : m_NextPageImageUrl;

    // On the last page, next and last are disabled the same way. With a single page both branches
    // apply, so all four buttons are disabled.
    if (currentIndex == count - 1) {
      lnbLast.Enabled = imbLast.Enabled =  false;
      if (!string.IsNullOrEmpty(m_LastPageImageUrl_Disable)) {
        imbLast.ImageUrl = m_LastPageImageUrl_Disable;
      }
      lnbNext.Enabled  = imbNext.Enabled  =  false;
      if (!string.IsNullOrEmpty(m_NextPageImageUrl_Disable)) {
        imbNext.ImageUrl = m_NextPageImageUrl_Disable;
      }
    }
  }

  protected void ddlRecPerPage_SelectedIndexChanged(object sender, EventArgs e) {
    if (PageSizeChanged != null) {
      // The selected value must be a whole number; subscribers receive it as the new page size.
      PageSizeChanged(this, Convert.ToInt32(ddlRecPerPage.SelectedValue));
    }
  }
  #endregion Event Handling

  
}
}
