/*
 * Shows users grouped under department nodes in a two-level tree, with a checkbox on each user.
 * Node values carry a type prefix, "D|" for departments and "U|" for users, which the methods
 * strip or add to work with plain user keys. BindData rebuilds the tree from a data view and can
 * restore earlier check and collapse state. AddUser, RemoveUser and SetUserCheckedState edit the
 * tree in place, and clicks on user nodes are passed on through UserNodeClicked.
 */
using System;
using System.Data;
using System.Collections.Specialized;
using System.Web.UI.WebControls;
using Valraria.Data;
using RenvaZa;

namespace RenvaZa {
public partial class Controls_UserTreeCtrl : System.Web.UI.UserControl {
  protected global::System.Web.UI.WebControls.TreeView tvwUsers;

  public event TreeNodeEventHandler UserNodeClicked;

  #region Properties
  public bool Enabled { 
    get { return tvwUsers.Enabled; }
    set { tvwUsers.Enabled = value; }
  }
  #endregion
  

  protected void Page_Load(object sender, EventArgs e) { 
  }

  public void tvwUsers_SelectedNodeChanged( object sender, 
                                                 EventArgs e ) {
    String        strNodeType;
    TreeNode      selectedNode;
    
    if( tvwUsers.SelectedNode == null ) { 
      return;
    }
    // The first character of the value is the node type, and Substring(2) drops the two-character
    // prefix, so "U|abc" yields type "U" and key "abc".
    strNodeType = tvwUsers.SelectedNode.Value.Substring( 0,1 );
    
    selectedNode = new TreeNode( tvwUsers.SelectedNode.Text, 
                                 tvwUsers.SelectedNode.Value.Substring( 2 ) );
    // Deselects the node after its text and key have been copied, so the tree keeps no selected
    // node.
    tvwUsers.SelectedNode.Selected = false;
    
    // Clicks on department nodes are not passed on.
    if( strNodeType.ToUpper() == "D" ||
        UserNodeClicked == null) {   
      return;
    }
    
    UserNodeClicked( this, new TreeNodeEventArgs(selectedNode) );
  }


  public StringCollection GetCheckedUsers() { 
    StringCollection users = new StringCollection();

    // Only the second level is read, so department nodes, which have no checkbox, never count.
    foreach( TreeNode parent in tvwUsers.Nodes ) {
      foreach( TreeNode child in parent.ChildNodes ) {
        if( child.Checked ) { 
          users.Add( child.Value.Substring( 2 ) );
        }
      }
    }
    return users;
  }

  public void SelectAll() { 
    foreach( TreeNode parent in tvwUsers.Nodes ) {
      foreach( TreeNode child in parent.ChildNodes ) {
        child.Checked = true;
      }
    }
  }
  
  public void ClearAll() {
    foreach( TreeNode parent in tvwUsers.Nodes ) {
      foreach( TreeNode child in parent.ChildNodes ) {
        child.Checked = false;
      }
    }
  }
  
  public void AddUser( string deptName, string userKey, string userName ) { 
    TreeNode deptNode    = null; 
    TreeNode userNode; 
    
    foreach( TreeNode parent in tvwUsers.Nodes ) {
      // Departments are matched case-insensitively, so "Sales" reuses an existing "SALES" node.
      if( ( "D|" + deptName ).ToUpper() == parent.Value.ToUpper() ) {
        deptNode = parent;
        break;
      }
    }

    if( deptNode == null ) {
      deptNode = new TreeNode();
      deptNode.Text = deptName;
      deptNode.Value = "D|" + deptName;
      deptNode.ShowCheckBox = false;
      deptNode.Expanded = true; 
      tvwUsers.Nodes.Add( deptNode );
    }

    userNode = new TreeNode();
    userNode.Text = userName;
    userNode.Value = "U|" + userKey;
    userNode.ShowCheckBox = true;
    deptNode.ChildNodes.Add( userNode );
  }

  public void RemoveUser(string userKey) { 
    // Both levels are walked backwards so indexes stay valid while nodes are removed. Every
    // department left with no users is removed, including one that was already empty.
    for( int parentIndex = tvwUsers.Nodes.Count - 1; parentIndex >= 0; parentIndex-- ) {
      TreeNode parent = tvwUsers.Nodes[parentIndex];
      for( int childIndex = parent.ChildNodes.Count - 1; childIndex >= 0; childIndex-- ) {
        TreeNode child = parent.ChildNodes[childIndex];
        if( ( "U|" + userKey ) == child.Value ) {
          parent.ChildNodes.Remove( child );
        }   
      }
      if( parent.ChildNodes.Count == 0 ) {
        tvwUsers.Nodes.Remove( parent );
      }
    }
  }
  
  public void BindData( DataView usersView ) {
    BindData( usersView, true );
  }

  public void BindData( DataView usersView, bool restoreCheckState ) { 
    NameValueCollection checkedNodes;
    NameValueCollection collapsedNodes;

    // With restore on, checked users and collapsed departments are remembered by ValuePath so they
    // survive the rebuild. With it off, every user starts unchecked and every department expanded.
    if( restoreCheckState ) {
      SaveTreeViewState( out checkedNodes, out collapsedNodes );
    }
    else {
      checkedNodes   = new NameValueCollection();
      collapsedNodes = new NameValueCollection();
    }

    tvwUsers.Nodes.Clear();
    if( usersView == null ) { 
      return;
    }

    String        strDeptName       = "";
    TreeNode      tvnDeptNode       = null,
                  tvnUserNode;
    Boolean       bEmptyDepartments = false;
    Boolean       bCloudMode        = General.IsEnabledHostedCloudMode();
    User          loggedinUser      = ( (User) Session["loggedInUser"] );
    var           strResourceMgr    = Session[ "StringResourceManager" ] as StrResourceMgr;

    for( int i = 0; i < usersView.Count; i++ ) {
        // CRMCLOUD-1228: Hide EMAILUSER through Webapp UI
        string userId = Valraria.Data.User.GetUserIdFromKey( usersView[i]["UserKey"].ToString() );
        if ( bCloudMode && String.Compare( userId, "WEBUSER" ) == 0 ) continue;
        if ( bCloudMode && String.Compare( userId, "EMAILUSER" ) == 0 ) continue;

        // CRMCLOUD-1024: Hide HYZACFRCPL for all users unless logged in user is also HYZACFRCPL
        if (
            bCloudMode &&
            string.Compare( userId, "HYZACFRCPL" ) == 0 &&
            loggedinUser.UserId.Value != "HYZACFRCPL"
        ) {
            continue;
        }

        // A new department node is started whenever the department differs from the previous row,
        // compared case-insensitively. The view must therefore be sorted by department, or one
        // department will appear as several nodes.
        if( ( tvnDeptNode == null ) || 
            ( strDeptName.ToUpper() != usersView[i]["Department"].ToString().ToUpper() ) ) { 
        strDeptName = usersView[i]["Department"].ToString();
        if( strDeptName != "" ) {
          tvnDeptNode = new TreeNode();
          tvnDeptNode.Text = strDeptName;
          tvnDeptNode.Value = "D|" + strDeptName;
          tvnDeptNode.ShowCheckBox = false;
          tvwUsers.Nodes.Add( tvnDeptNode );
        }
        else if( !bEmptyDepartments ) {
          strDeptName = strResourceMgr.GetString( -1, "GEN_EMPTY_USERS_DEPARTMENT", true );
          tvnDeptNode = new TreeNode();
          tvnDeptNode.Text = strDeptName;
          tvnDeptNode.Value = "D|" + strDeptName;
          tvnDeptNode.ShowCheckBox = false; 
          bEmptyDepartments = true;
          tvwUsers.Nodes.Add( tvnDeptNode );
        }
        // Saved state is matched by ValuePath, so a department keeps its collapsed state only if
        // its name is unchanged.
        if( collapsedNodes[tvnDeptNode.ValuePath] == tvnDeptNode.Value ) { 
          tvnDeptNode.Expanded = false;
        }
        else { 
          tvnDeptNode.Expanded = true;
        }
      }
      tvnUserNode = new TreeNode( usersView[i]["DisplayName"].ToString(), 
                                  "U|" + usersView[i]["UserKey"].ToString() );
      tvnUserNode.ShowCheckBox = true;
      tvnDeptNode.ChildNodes.Add( tvnUserNode );

			// A user stays checked only if found again under the same department, because
			// ValuePath includes the department node's value.
			if ( checkedNodes[ tvnUserNode.ValuePath ] == tvnUserNode.Value ) {
				tvnUserNode.Checked = true;
			}
			else {
				tvnUserNode.Checked = false;
      }
    }
  }

  private void SaveTreeViewState( out NameValueCollection checkedNodes, 
                                  out NameValueCollection collapsedNodes ) {
    checkedNodes   = new NameValueCollection();
    collapsedNodes = new NameValueCollection();

    foreach( TreeNode parent in tvwUsers.Nodes ) {
      if( parent.Expanded == false ) {
        collapsedNodes.Add( parent.ValuePath, 
                            parent.Value );
      }

      foreach( TreeNode child in parent.ChildNodes ) {
        if( child.Checked ) { 
          checkedNodes.Add( child.ValuePath, 
                            child.Value );
        }
      }
    }
  }

  private void UpdateUserCheckState( TreeNodeCollection nodes, 
                                     string userKey, 
                                     bool checkState ) { 
    // Recurses through every level and sets each node whose value matches this user, so a user
    // listed twice is changed in both places.
    foreach( TreeNode node in nodes ) { 
      if( node.Value == "U|" + userKey ) { 
        node.Checked = checkState;
      }

      UpdateUserCheckState( node.ChildNodes, userKey, checkState );
    }
  }

  public void SetUserCheckedState( string userKey, bool checkedState ) { 
    UpdateUserCheckState( tvwUsers.Nodes, userKey, checkedState );
  }
}
}
