/*
 * Shows teams and security groups together in one sortable grid with checkboxes, and reports which
 * keys the user ticked. The first request builds an empty four-column table, stores it in session
 * and fills it from the Teams and Groups fields. Postbacks reuse the session table, so sorting can
 * rebind without reloading data. Each rebind carries the ticked checkboxes over by key. The
 * TypeCode column, posted back through a hidden field, tells groups ("-1") from teams.
 */
using System;
using System.Data;
using System.Collections;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Specialized;
using Valraria.Data;
using RenvaZa;

namespace RenvaZa {
public partial class Controls_GroupTeamListCtrl : System.Web.UI.UserControl {
  private DataTable m_ListTbl;

  /// <summary>
  /// Teams and Groups must be assigned before BindData runs. Either may be null, in which case its
  /// rows are left out.
  /// </summary>
  public TeamList  Teams;
  public GroupList Groups;

  protected global::System.Web.UI.WebControls.GridView gdvGroupTeam;

  protected void Page_Load(object sender, EventArgs e) { 
    if ( !IsPostBack ) {
      m_ListTbl = CreateListTable();
      // Postbacks read the table back from this session entry, so sorting can rebind without
      // calling BindData again.
      Session["GroupTeamListTable"] = m_ListTbl;
      BindData();
    }
    else {
      m_ListTbl = (DataTable) Session["GroupTeamListTable"];
    }
  }

  protected void gdvGroupTeam_Sorting(object sender, GridViewSortEventArgs e) { 
    // Clicking the current sort column flips its direction. Clicking another column switches the
    // field but keeps the direction, so Name DESC followed by a click on Type gives Type DESC.
    if( this.ViewState["SortField"].ToString().ToUpper() == e.SortExpression.ToUpper() ) { 
      if( this.ViewState["SortDirection"].ToString().ToUpper() == "ASC" ) { 
        this.ViewState["SortDirection"] = "DESC";
      }
      else { 
        this.ViewState["SortDirection"] = "ASC";
      }
    }
    else { 
      this.ViewState["SortField"] = e.SortExpression;
    }

    BindGridView();
  }
  
  public void BindData() {
    TeamList teams = Teams; 
    GroupList groups = Groups;

    // Clears only the rows, so the column set and primary key stay in place. Because Key is the
    // primary key, a team and a group with the same key make Rows.Add throw.
    m_ListTbl.Rows.Clear();

    if( teams != null ) {
      foreach( Team team in teams ) { 
        DataRow dr = m_ListTbl.NewRow();
        dr["Key"]      = team.Key;
        dr["Name"]     = team.Name.Value;
        // Type 0 is labelled a sales team and every other value a marketing team; TypeCode keeps
        // the raw number.
        if( team.Type == 0 ) { 
          dr["Type"]     = "Team - Sales";
        }
        else { 
          dr["Type"]     = "Team - Marketing";
        }

        dr[ "TypeCode" ] = team.Type.ToString();
        m_ListTbl.Rows.Add( dr );
      }
    }

    if( groups != null ) { 
      foreach( Group group in groups ) { 
        DataRow dr = m_ListTbl.NewRow();
        dr["Key"]      = group.Key;
        dr["Name"]     = group.Name.Value;
        dr["Type"]     = "Security";
        // "-1" is the marker GetSelectedGroupsAndTeams uses to put a key in the group list rather
        // than the team list.
        dr[ "TypeCode" ] = "-1";
        m_ListTbl.Rows.Add( dr );
      }
    }

    BindGridView();
  }

  public void GetSelectedGroupsAndTeams( out StringCollection selectedGroups,
                                         out StringCollection selectedTeams ) {
    selectedGroups = new StringCollection();
    selectedTeams = new StringCollection();
    
    foreach( GridViewRow row in gdvGroupTeam.Rows ) {
      if( ((CheckBox)row.FindControl("chkGroupTeam")).Checked ) { 
        if( ((HiddenField)row.FindControl("hdfType")).Value == "-1" ) { 
          selectedGroups.Add( ((HiddenField)row.FindControl("hdfKey")).Value );
        }
        else { 
          selectedTeams.Add( ((HiddenField)row.FindControl("hdfKey")).Value );
        }
      }
    }
  }

  public void SelectAll() {
    foreach( GridViewRow row in gdvGroupTeam.Rows ) {
      ((CheckBox)row.FindControl("chkGroupTeam")).Checked = true;
    }    
  }

  public void ClearAll() {
    foreach( GridViewRow row in gdvGroupTeam.Rows ) {
      ((CheckBox)row.FindControl("chkGroupTeam")).Checked = false;
    }    
  }

  private void BindGridView() {
    // Collects the keys of rows ticked before the rebind. DataBind recreates the rows, so without
    // this the ticks would be lost on every sort.
    Hashtable hs = new Hashtable();
    foreach( GridViewRow row in gdvGroupTeam.Rows ) {
      if( ((CheckBox)row.FindControl("chkGroupTeam")).Checked ) {
        hs.Add( ((HiddenField)row.FindControl("hdfKey")).Value,
                true );
      }
    }

    if( this.ViewState["SortField"] == null ) {
      this.ViewState["SortField"] = "Name";
    }

    if( this.ViewState["SortDirection"] == null ) {
      this.ViewState["SortDirection"] = "ASC"; 
    }
    
    DataView dv = new DataView( m_ListTbl );
    // The sort string has the form "Name ASC" and defaults to Name ascending on the first bind.
    dv.Sort = this.ViewState["SortField"].ToString() + " " + this.ViewState["SortDirection"];
    gdvGroupTeam.DataSource = dv;
    gdvGroupTeam.DataBind();
    foreach( GridViewRow row in gdvGroupTeam.Rows ) {
      if( hs[((HiddenField)row.FindControl("hdfKey")).Value] != null ) {
        ((CheckBox)row.FindControl("chkGroupTeam")).Checked = true; 
      }
    }
  }

  private DataTable CreateListTable() {
    DataTable tbl = new DataTable();
    tbl.Columns.Add( "Key"     , typeof( String ) );
    tbl.Columns.Add( "Name"    , typeof( String ) );
    tbl.Columns.Add( "Type"    , typeof( String ) );
    tbl.Columns.Add( "TypeCode", typeof( String )); 
    tbl.PrimaryKey = new DataColumn[] { tbl.Columns[ "Key" ] };
    return tbl;
  }
}
}
