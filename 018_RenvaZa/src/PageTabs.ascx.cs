/*
 * Turns a list of tabs into menu items and reports clicks on them. Tabs must be added to Tabs
 * before the first, non-postback Page_Load. That load creates one item per tab, with its image
 * when one is set, and selects the first item. A click raises TabClickedHandler with a Tab rebuilt
 * from the clicked item's value and text.
 */
using System;
using System.Collections;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace RenvaZa {
public partial class Controls_PageTabs : System.Web.UI.UserControl {
  /// <summary>
  /// Created in the constructor, so Tabs is never null.
  /// </summary>
  private TabCol m_Tabs;

  protected global::System.Web.UI.WebControls.Menu menuTabs;
  
  public class Tab {
    private string m_Id;
    private string m_Text;
    private string m_ImageUrl;

    #region Properties
    public string Id { 
      get { return m_Id; }
      set { m_Id = value; }
    }

    public string Text {
      get { return m_Text; } 
      set { m_Text = value; }
    }

    public string ImageUrl { 
      get { return m_ImageUrl; }
      set { m_ImageUrl = value; }
    }
    #endregion

    public Tab(string Id, string Text) {
      m_Id = Id;
      m_Text = Text;
      m_ImageUrl = "";
    }
  }

  public class TabCol : System.Collections.CollectionBase {
    public Tab this[int index] { 
      get { return (Tab) this.List[index]; }
    }

    public int Add(Tab tab) {
      return this.List.Add( tab );
    }

    public Tab Add(string Id, string text) {
      Tab tab = new Tab(Id, text);
      this.Add(tab);
      return tab;
    }
  }

  public TabCol Tabs { 
    get { return m_Tabs; }
  }

  public event TabClickedEventHandler TabClickedHandler; 

  public bool Enabled {
    get { return menuTabs.Enabled; }
    set { menuTabs.Enabled = value; }
  }

  public Controls_PageTabs() {
    m_Tabs = new TabCol();
  }

  protected void Page_Load( object sender, EventArgs e ) { 
    if ( !IsPostBack ) {
      foreach (Tab tab in m_Tabs) {
        // Only an ImageUrl of exactly "" counts as no image; the Tab constructor sets "" by
        // default.
        if (tab.ImageUrl != "") {
          menuTabs.Items.Add(new MenuItem(tab.Text, tab.Id, tab.ImageUrl));
        } else {
          menuTabs.Items.Add(new MenuItem(tab.Text, tab.Id));
        }
      }

      if( menuTabs.Items.Count > 0 ) { 
        menuTabs.Items[0].Selected = true;
      }
    }
  }

  public void SetActiveTab(int tabIndex) { 
    // Throws if tabIndex is outside the range of the menu's items.
    menuTabs.Items[tabIndex].Selected = true;
  }

  public void SetActiveTab(string tabId) {
    foreach( MenuItem menuItem in menuTabs.Items ) {
      // Selects every item with this value; an unknown id selects nothing.
      if( menuItem.Value == tabId ) { 
        menuItem.Selected = true;
      }
    }
  }

  protected void menuTabs_MenuItemClick( object sender, 
                                         MenuEventArgs e ) {
    foreach (MenuItem menuItem in menuTabs.Items) { 
      if (e.Item.Value == menuItem.Value) {
        // The Tab passed on carries only Id and Text; its ImageUrl is empty even if the original
        // tab had one.
        Tab tab = new Tab( menuItem.Value, menuItem.Text );
        if( TabClickedHandler != null ) {
          TabClickedHandler( this, tab );
        }
      }
    }
  }
}
}
