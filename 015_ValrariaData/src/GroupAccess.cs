/*
 * Reads, creates, updates and deletes security groups, and manages group membership and group
 * rights, through COM data objects created by the host. A filtered search goes through
 * m_GroupDbObj. The unfiltered list and every write and key lookup go through m_SysGroupsDbObj.
 * Each operation on these shared objects starts with Clear, then sets filters or a key, selects,
 * and walks rows with GetNext. Membership calls create and release their own members object.
 * Adding or removing a member, and changing group rights, are followed by rebuilding the affected
 * users' effective rights through RightAccess. The two shared objects live as long as the instance
 * and are released on Dispose.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;

using Valraria.SharedUtilities;

using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// Derives from MxAbAccess, which supplies m_pMaHost, m_sLoginString, m_bPopulateFieldLabels
	/// and fieldNamesResource once InitAbFields has run.
	/// </summary>
	public class GroupAccess : MxAbAccess
	{
		// Whether read groups get their field labels attached (set by UserAccess).
		internal bool m_bCaching;
		#region Protected Properties

		private ISecurityGroup		  m_GroupDbObj = null;
		private ISysGroups m_SysGroupsDbObj = null;
		#endregion

		#region Constructors

		public GroupAccess( IMaHost pMaHost, string sLoginString ) : base()
		{
			// The flag turns true only after both data objects are created. If InitAbFields or
			// either CreateObject throws, the finally block disposes the base so a half-built
			// instance is not left holding resources.
			bool bKeepObject = false;
			
			try
			{
				InitAbFields( ref pMaHost, sLoginString );
				m_GroupDbObj = pMaHost.CreateObject( w.c(23430), sLoginString ) as ISecurityGroup;
				m_SysGroupsDbObj = pMaHost.CreateObject( w.c(20742), sLoginString ) as ISysGroups;
				bKeepObject = true;
			}
			finally
			{
				if( !bKeepObject )
					base.Dispose(true);
			}
		}

		#endregion

		#region Public Interface for derived classes to use

		#region Read General Access Methods

		/// <summary>
		/// Called only from Dispose(true). After it runs, both data objects are released and no
		/// read or write method on this instance can be used.
		/// </summary>
		private void CleanupMaAccessObjects()
		{
			m_GroupDbObj.Clear();
			m_SysGroupsDbObj.Clear();
			MxAccess.ReleaseComObject(m_GroupDbObj);
			MxAccess.ReleaseComObject(m_SysGroupsDbObj);
		}

		/// <summary>
		/// Unfiltered list read through the system-groups object. Field labels are always loaded
		/// here, unlike the filtered path, which loads them only when m_bPopulateFieldLabels is set.
		/// </summary>
		private GroupList GetListRows(int iMaxRecords)
		{
			Group aGroup = null;
			GroupList aGroupList = new GroupList();

			// iterate through and find the rows needed
			try
			{
				// condition the db object
				m_SysGroupsDbObj.Clear();

				// A true Select leaves the object on the first row. The do-while reads that row
				// before GetNext advances, so every selected row, including the first, reaches
				// Read.
				if ( m_SysGroupsDbObj.Select( iMaxRecords ) )
				{
					do
					{
						aGroup = new Group();
						// The flag is copied onto the group, but SetFieldLabels below is called
						// whatever its value.
						bool bPopulate = m_bPopulateFieldLabels;
						aGroup.populateFieldLabels = bPopulate;
						
						aGroup.SetFieldLabels( m_pMaHost, m_sLoginString, fieldNamesResource );
						
					// Rows that Read rejects are skipped without error, so the list
					// can be shorter than the number of rows selected.
					if ( aGroup.Read( m_SysGroupsDbObj ) )
							aGroupList.Add( aGroup );

					} while ( m_SysGroupsDbObj.GetNext() );

					// EndSelect is reached only when Select succeeded. A failed select with event
					// code 2007 falls through and returns the empty list; any other code throws.
					m_SysGroupsDbObj.EndSelect();
				}
				else if ( 2007 != m_SysGroupsDbObj.GetLastEventCode() )
				{
					// if here, must be some error but not "not found"
					throw new MxMaAccessReadException(m_SysGroupsDbObj.GetLastEventDesc());
				}
			}
			catch ( System.Runtime.InteropServices.COMException eDB )
			{
				// Only the text of the COM exception is carried over, as the message of the new
				// exception.
				throw new MxMaAccessComException( eDB.ToString() );
			}
			
			return aGroupList;
		}
				
		/// <summary>
		/// A null, empty or whitespace-only search string takes the unfiltered path. For example, "
		/// " trims to length 0 and goes to GetListRows on the system-groups object. Any other
		/// string is parsed into filters on m_GroupDbObj.
		/// </summary>
		public GroupList ReadList( string sSearchString, int iMaxRecords )
		{

			if ( null == sSearchString || 0 == sSearchString.Trim().Length)
			{
				return GetListRows( iMaxRecords );
			}

			Group aGroup = null;
			GroupList aGroupList = new GroupList();

			// iterate through and find the rows needed
			try
			{
				// condition the db object
				m_GroupDbObj.Clear();

				// apply filters from search string
				if ( null != sSearchString && 0 < sSearchString.Length )
				{
					GroupSearchString aS = new GroupSearchString( m_pMaHost, m_sLoginString, sSearchString );
					// SetFilters keeps a reference to m_GroupDbObj and pushes the parsed filters
					// onto it. It must therefore run after Clear and before Select, or the filters
					// would be wiped or not used.
					aS.SetFilters( ref m_GroupDbObj );
				}

				if ( m_GroupDbObj.Select( iMaxRecords ) )
				{
					do
					{
						aGroup = new Group();
						bool bPopulate = m_bPopulateFieldLabels;
						aGroup.populateFieldLabels = bPopulate;
						
						if( bPopulate )
							aGroup.SetFieldLabels( m_pMaHost, m_sLoginString, fieldNamesResource );
						
					if ( aGroup.Read( m_GroupDbObj ) )
							aGroupList.Add( aGroup );

					} while ( m_GroupDbObj.GetNext() );

					m_GroupDbObj.EndSelect();
				}
				else if ( 2007 != m_GroupDbObj.GetLastEventCode() )
				{
					// if here, must be some error but not "not found"
					throw new MxMaAccessReadException(m_GroupDbObj.GetLastEventDesc());
				}
			}
			catch ( System.Runtime.InteropServices.COMException eDB )
			{
				throw new MxMaAccessComException( eDB.ToString() );
			}
			
			return aGroupList;
		}
		/// <summary>
		/// Passes 0 as the record limit, the same value GetSystemGroupList uses.
		/// </summary>
		public GroupList ReadList( string sSearchString )
		{
		    return ReadList(sSearchString, 0);
		}
		/// <summary>
		/// The empty string routes to GetListRows, so this returns the unfiltered list.
		/// </summary>
		public GroupList ReadList()
		{
		    return ReadList("", 0);
		}
		#endregion Read Access Methods

		#region Write CRUD Access Methods


		/// <summary>
		/// The true flag asks Write to write in insert mode. After a successful insert
		/// the group is read back from the data object so its key matches what was stored.
		/// </summary>
		public void Insert( Group group )
		{
			// use this connection object
			try
			{
				m_SysGroupsDbObj.Clear();
				
				// Insert ignores the value Write leaves in this flag. Only Write's return value
				// decides whether the row is inserted or MxSaveObjectPropsException is thrown.
				bool bWriteRecord = true;
				if ( group.Write( m_SysGroupsDbObj, true, ref bWriteRecord ) )
				{
					// add
					if ( !m_SysGroupsDbObj.Insert() )
						throw new MxMaAccessInsertException(m_SysGroupsDbObj.GetLastEventDesc());
						
					// re-build key from mamaster
					group.Read( m_SysGroupsDbObj );
				}
				else
				{
					throw new MxSaveObjectPropsException();
				}
			}
			catch ( System.Runtime.InteropServices.COMException eDB )
			{
				throw new MxMaAccessComException( eDB.ToString() );
			}
		}

		/// <summary>
		/// The record is located by the key the group held before Write could change
		/// it. Selecting after the write would look for the new key.
		/// </summary>
		public void Update( Group group )
		{
			// use this connection object
			try
			{
				m_SysGroupsDbObj.Clear();

				// save off key as property will be changed and it's needed to find record.
				string sOriginalKey = group.m_key.ToString();
					
				// update uses original key
				Group.Read( ref m_SysGroupsDbObj, sOriginalKey );

				// Select(1) looks for the single record matching the original key. If none
				// matches, MxFindObjectException is thrown and nothing is written.
				if ( m_SysGroupsDbObj.Select( 1 ) )
				{
					bool bWriteRecord = false;
					// Write may report that nothing changed by leaving bWriteRecord
					// false. In that case no Update call is made and the group is not read back.
					if ( group.Write( m_SysGroupsDbObj, false, ref bWriteRecord ) )
					{
						// Update and the read-back run only when Write set the flag. A false Write
						// still throws, whatever the flag holds.
						if ( bWriteRecord )
						{
							// update
							if ( !m_SysGroupsDbObj.Update() )
								throw new MxMaAccessUpdateException(m_SysGroupsDbObj.GetLastEventDesc());;
								
							// re-build key from mamaster
							group.Read( m_SysGroupsDbObj );
						}
					}
					else
					{
						throw new MxSaveObjectPropsException();
					}

					// EndSelect runs whether or not a write happened, closing the selection opened
					// above.
					m_SysGroupsDbObj.EndSelect();
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch ( System.Runtime.InteropServices.COMException eDB )
			{
				throw new MxMaAccessComException( eDB.ToString() );
			}

		}

		/// <summary>
		/// Deletion order is rights, then members, then the group row. The key must be for object
		/// type "GRP"; any other key throws MxKeyTypeException before any data is touched.
		/// </summary>
		public void Delete(string groupKey)
		{
			try
			{
				bool bIsGroupKey;
				// The MxKey is disposed as soon as its type has been checked, since only the
				// boolean is needed afterwards.
				using (MxKey mxKey = new MxKey(groupKey))
				{
					bIsGroupKey = mxKey.IsForObject("GRP");
				}

				if (bIsGroupKey)
				{
					//remove access rights
					this.RemoveGroupRights(groupKey);

					m_SysGroupsDbObj.Clear();

					// build the key to retrieve
					Group.Read(ref m_SysGroupsDbObj, groupKey);

					//remove all members of the group
					IGroupMembers magMembers = this.m_pMaHost.CreateObject("MaMultMembers", this.m_sLoginString) as IGroupMembers;
					magMembers.Clear ();
					// Original_Group_Id is filled by Group.Read above, so that call
					// must stay before this one.
					magMembers.Group_Id = m_SysGroupsDbObj.Original_Group_Id;
					// Select(0) with only Group_Id set picks every membership row of this group.
					// Each row is deleted in turn. If the group has no members, the loop is
					// skipped and EndSelect still runs.
					if ( magMembers.Select(0) )
					{
						do
						{
							if ( !magMembers.Delete() )
								throw new MxMaAccessDeleteException();
						} while ( magMembers.GetNext());
					}
					magMembers.EndSelect ();
					MxAccess.ReleaseComObject(magMembers);
				}
				else
				{
					throw new MxKeyTypeException(groupKey);
				}

				// Relies on the key filter that Group.Read set earlier on
				// m_SysGroupsDbObj. The member cleanup in between uses a separate object, so this
				// filter is still in place.
				if ( m_SysGroupsDbObj.Select( 1 ) )
				{
					// A failed delete throws without giving a description, unlike Insert and
					// Update.
					if ( !m_SysGroupsDbObj.Delete() )
						throw new MxMaAccessDeleteException();

					
					m_SysGroupsDbObj.EndSelect();
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch ( System.Runtime.InteropServices.COMException eDB )
			{
				throw new MxMaAccessComException( eDB.ToString() );
			}
		}
		/// <summary>
		/// Delegates to the key-based overload using the group's own key, so the same GRP key check
		/// applies.
		/// </summary>
		public void Delete( Group group )
		{
			Delete(group.m_key.ToString());
		}
		#endregion

		#region Read Special Methods

		/// <summary>
		/// Reads every system group with no field labels set. Unlike GetListRows, a failed Select
		/// returns the empty list without checking the event code.
		/// </summary>
		public GroupList GetSystemGroupList()
		{
			Group aGroup = null;
			GroupList aGroupList = new GroupList();

			try
			{
				m_SysGroupsDbObj.Clear();

				if ( m_SysGroupsDbObj.Select( 0 ) )
				{
					do
					{
						aGroup = new Group();
						
						// read all sys groups
						if ( aGroup.Read( m_SysGroupsDbObj ) )
							aGroupList.Add( aGroup );
					} while ( m_SysGroupsDbObj.GetNext() );

					m_SysGroupsDbObj.EndSelect();
				}
			}
			catch ( System.Runtime.InteropServices.COMException eDB )
			{
				throw new MxMaAccessComException( eDB.ToString() );
			}

			return aGroupList;
		}

		/// <summary>
		/// Returns null for an empty key, for a missing row, or for a row that Read
		/// rejects. Only COM errors throw.
		/// </summary>
		public Group GetGroup(string groupKey)
		{
			if (string.IsNullOrEmpty(groupKey))
				return null;

			Group ret;
			try
			{
				// get group by key
				m_SysGroupsDbObj.Clear();

				// build the key to retrieve
				Group.Read(ref m_SysGroupsDbObj, groupKey);

				if ( m_SysGroupsDbObj.Select( 1 ) )
				{
					Group aGroup = new Group();
					if ( !aGroup.Read( m_SysGroupsDbObj ) )
					{
						ret = null;
					}
					else
					{
						m_SysGroupsDbObj.EndSelect();
						ret = aGroup;
					}
				}
				else
				{
					ret = null;
				}
			}
			catch ( System.Runtime.InteropServices.COMException eDB )
			{
				throw new MxMaAccessComException( eDB.ToString() );
			}

			return ret;
		}
		#endregion

		#region Read GroupM Special Methods

		public GroupMember AddGroupMember(string groupKey, string userKey)
		{
			// A fresh members object is used per call, so the shared data objects keep their
			// current filters.
			IGroupMembers membersDbObj = this.m_pMaHost.CreateObject("MaMultMembers", this.m_sLoginString) as IGroupMembers;

			GroupMember ret = null;
			try
			{
				membersDbObj.Clear();
				// The group key goes through the same key-to-id conversion as the user key. Both
				// ids identify rows in the members table.
				membersDbObj.Group_Id = User.GetUserIdFromKey(groupKey);
				membersDbObj.User_Id = User.GetUserIdFromKey(userKey);

				// An insert the object refuses throws MxSaveObjectPropsException, and no rights
				// are rebuilt.
				if ( !membersDbObj.Insert() )
				{
					throw new MxSaveObjectPropsException();
				}

				RightAccess rightAccess = new RightAccess(this.m_pMaHost, this.m_sLoginString);
				// The user key is rebuilt from the id stored on the members object, and that
				// user's effective rights are recomputed now that the new group applies to them.
				rightAccess.RebuildUserEffectiveRights(User.GetUserKeyFromId(membersDbObj.User_Id));

				ResourceAccess resourceAccess = new ResourceAccess(this.m_pMaHost, this.m_sLoginString);
				// The returned member carries both ids plus a display name looked up through
				// ResourceAccess, so each call makes one extra lookup.
				ret = new GroupMember(membersDbObj.Group_Id, membersDbObj.User_Id, resourceAccess.GetUserDisplayName (User.GetUserKeyFromId(membersDbObj.User_Id)));
				
			}
			catch ( System.Runtime.InteropServices.COMException eDB )
			{
				{
					throw new MxMaAccessComException( eDB.ToString() );
				}

			}
			MxAccess.ReleaseComObject(membersDbObj);
			return ret;
		}

		public void RemoveGroupMember(string groupKey, string userKey)
		{
			IGroupMembers membersDbObj = this.m_pMaHost.CreateObject("MaMultMembers", this.m_sLoginString) as IGroupMembers;

			try
			{
				membersDbObj.Clear();
				membersDbObj.Group_Id = User.GetUserIdFromKey(groupKey);
				membersDbObj.User_Id = User.GetUserIdFromKey(userKey);

				// Select(1) on the group and user pair finds the one membership row. A missing
				// pair throws MxFindObjectException instead of doing nothing.
				if (membersDbObj.Select(1))
				{
					if (!membersDbObj.Delete ())
						throw new MxMaAccessDeleteException();

					RightAccess rightAccess = new RightAccess(this.m_pMaHost, this.m_sLoginString);
					// After the row is deleted, only the removed user's effective rights are
					// rebuilt.
					rightAccess.RebuildUserEffectiveRights(User.GetUserKeyFromId(membersDbObj.User_Id));
				}
				else
				{
					throw new MxFindObjectException();
				}				
			}
			catch ( System.Runtime.InteropServices.COMException eDB )			
			{
				throw new MxMaAccessComException( eDB.ToString() );
			}
			MxAccess.ReleaseComObject(membersDbObj);
		}

		/// <summary>
		/// Builds one entry per membership row of the group, each with a friendly name looked up
		/// through UserAccess. A group with no rows yields an empty list, and the event code is not
		/// checked.
		/// </summary>
		public GroupMemberList GetGroupMemberList(string groupKey)
		{
			GroupMemberList groupMemberList = new GroupMemberList();

			UserAccess userAccess = new UserAccess(this.m_pMaHost, this.m_sLoginString);
			IGroupMembers membersDbObj = this.m_pMaHost.CreateObject("MaMultMembers", this.m_sLoginString) as IGroupMembers;
			    
			try
			{
				membersDbObj.Clear();
				membersDbObj.Group_Id = User.GetUserIdFromKey(groupKey);
				if (membersDbObj.Select(0))
				{
					do
					{
						groupMemberList.Add(membersDbObj.Group_Id, membersDbObj.User_Id, userAccess.GetUsersFriendlyName(membersDbObj.User_Id));
					} while ( membersDbObj.GetNext() );            
				}
			}
			catch ( System.Runtime.InteropServices.COMException eDB )
			{
				throw new MxMaAccessComException( eDB.ToString() );
			}
			MxAccess.ReleaseComObject(membersDbObj);

			return groupMemberList;
		}

		/// <summary>
		/// Groups membership rows by group key across the whole members table. For example, rows
		/// (G1,U1), (G1,U2) and (G2,U1) give G1 mapped to [U1,U2] and G2 mapped to [U1]. When the
		/// universe is restricted, only groups whose key is in the visible list are kept.
		/// </summary>
		public Hashtable GetAllGroupsWithMembers()
		{
			Hashtable GroupMemberHash = new Hashtable ();
			UserAccess userAccess = new UserAccess(this.m_pMaHost, this.m_sLoginString);
			OptionAccess optionAccess = new OptionAccess (this.m_pMaHost, this.m_sLoginString);
            System.Collections.ArrayList visibleUsers;
            bool isUserAndGroupsRestricted = optionAccess.IsUserAndGroupUniverseRestricted();
            
			if (isUserAndGroupsRestricted) {
                visibleUsers = optionAccess.ReadUserAndGroupUniverseKeyList ();
            } else {
                // visibleUsers stays null only when there is no restriction. The short-circuit in
                // the loop then means Contains is never called on it.
                visibleUsers = null;
            }
            
		    IGroupMembers membersDbObj = this.m_pMaHost.CreateObject("MaMultMembers", this.m_sLoginString) as IGroupMembers;

			try
			{
				membersDbObj.Clear();
			  
				// No Group_Id is set before this Select(0), so it covers every membership row.
				if (membersDbObj.Select(0))
				{
					do
					{
					    string groupKey = User.GetUserKeyFromId(membersDbObj.Original_Group_Id);
					    
					    //Only show people in the "visible universe" if we're restricting to a model of visibility.
					    if (!isUserAndGroupsRestricted || visibleUsers.Contains(groupKey)) {
					        // A group's list is created when its first row is seen, so groups
					        // without members never appear in the table.
					        if (!GroupMemberHash.ContainsKey(groupKey)) {
					                GroupMemberHash.Add(groupKey, new GroupMemberList () );
					        }
					        (GroupMemberHash[groupKey] as GroupMemberList).Add(membersDbObj.Group_Id, membersDbObj.User_Id, userAccess.GetUsersFriendlyName(membersDbObj.User_Id));
					    }
					} while ( membersDbObj.GetNext() );            
				}
			}
			catch ( System.Runtime.InteropServices.COMException eDB )
			{
				throw new MxMaAccessComException( eDB.ToString() );
			}
			MxAccess.ReleaseComObject(membersDbObj);

			return GroupMemberHash;
		}
		#endregion

		public ResourceList GetGroupAvailableUserList(string groupKey)
		{
			ResourceAccess resourceAccess = new ResourceAccess(this.m_pMaHost, this.m_sLoginString);
			ResourceList userList = resourceAccess.GetUserList();

			//remove members already in the group
			for (int i = userList.Count - 1; i >= 0; i--)
			{
				string userKey = userList[i].m_key.ToString();
				if (this.IsMemberOf(groupKey, userKey))
					userList.Remove(i);
			}

			return userList;
		}
		#region public methods

		/// <summary>
		/// Returns true when a membership row exists for the pair, matched on Original_Group_Id and
		/// User_Id. The members object is created and released within the call.
		/// </summary>
		public bool IsMemberOf(string groupKey, string userKey)
		{
			IGroupMembers aTable;
			try
			{
				aTable = this.m_pMaHost.CreateObject("MaMultMembers", this.m_sLoginString) as IGroupMembers;

			    aTable.Clear();
				aTable.Original_Group_Id = User.GetUserIdFromKey(groupKey);
				aTable.User_Id = User.GetUserIdFromKey(userKey);
    
				bool ret = ((aTable.Select(1)) ? true : false);
				aTable.EndSelect();

			    MxAccess.ReleaseComObject(aTable);
				return ret;
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{ 
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// Copies into groupKey each member of otherGroupKey who is not already in it. The returned
		/// list holds only the members actually added. The loop bound stops at the smaller of the
		/// starting count and the list's current count.
		/// </summary>
		public GroupMemberList AddMembersFromGroup (string groupKey, string otherGroupKey)
		{
			GroupMemberList otherGroupMemberList = this.GetGroupMemberList (otherGroupKey);
			GroupMemberList retMemberList = new GroupMemberList ();
			for (int i = 0, length=otherGroupMemberList.Count ; i < length && i < otherGroupMemberList.Count ; i++)
			{
				GroupMember groupMember = otherGroupMemberList[i];
				string userKey = User.GetUserKeyFromId(groupMember.m_UserId);
				if (!this.IsMemberOf (groupKey, userKey))
				{
					this.AddGroupMember (groupKey, User.GetUserKeyFromId(groupMember.m_UserId));
					retMemberList.Add (groupMember);
				}
			}
			return retMemberList;
		}

		/// <summary>
		/// Removes from groupKey each user who is also a member of otherGroupKey. Each returned
		/// entry is rebuilt with groupKey's id, the removed user's id and the name from the other
		/// group's list.
		/// </summary>
		public GroupMemberList RemoveMembersInGroup (string groupKey, string otherGroupKey)
		{
			GroupMemberList otherGroupMemberList = this.GetGroupMemberList (otherGroupKey);
			GroupMemberList retMemberList = new GroupMemberList ();
			for (int i = 0, length=otherGroupMemberList.Count ; i < length && i < otherGroupMemberList.Count ; i++)
			{
				GroupMember groupMember = otherGroupMemberList[i];
			    string userKey = User.GetUserKeyFromId(groupMember.m_UserId);
				if (this.IsMemberOf (groupKey, userKey))
				{
					this.RemoveGroupMember (groupKey, User.GetUserKeyFromId(groupMember.m_UserId));
				    string userName = groupMember.m_UserName;
				    string userStringKey = User.GetUserKeyFromId(groupMember.m_UserId);
					retMemberList.Add (User.GetUserIdFromKey(groupKey), User.GetUserIdFromKey(userStringKey), userName);
				}
			}
			return retMemberList;
		}


		/// <summary>
		/// Team members are matched by valrariaCode, used as a user id. Only users not yet in the
		/// group are added, and they are returned with the team's name for them.
		/// </summary>
		public GroupMemberList AddMembersFromTeam (string groupKey, string teamKey)
		{
			TeamAccess teamAccess = new TeamAccess (this.m_pMaHost, this.m_sLoginString);
			GroupMemberList retMemberList = new GroupMemberList ();
			TeamMemberList teamMemberList = teamAccess.GetTeamMemberList (teamKey);
			for (int i = 0, length=teamMemberList.Count ; i < length && i < teamMemberList.Count ; i++)
			{
				TeamMember teamMember = teamMemberList[i];
				string userKey = User.GetUserKeyFromId(teamMember.valrariaCode);
				if (!this.IsMemberOf (groupKey, userKey))
				{
					this.AddGroupMember (groupKey, User.GetUserKeyFromId(teamMember.valrariaCode));
					string userName = teamMember.name;
					string userStringKey = User.GetUserKeyFromId(teamMember.valrariaCode);
					retMemberList.Add (User.GetUserIdFromKey(groupKey), User.GetUserIdFromKey(userStringKey), userName);
				}
			}
			return retMemberList;
		}

		/// <summary>
		/// Removes from the group each team member it currently contains. Each returned entry uses
		/// the group's id and the member's valrariaCode directly as the user id.
		/// </summary>
		public GroupMemberList RemoveMembersInTeam (string groupKey, string teamKey)
		{
			TeamAccess teamAccess = new TeamAccess (this.m_pMaHost, this.m_sLoginString);
			GroupMemberList retMemberList = new GroupMemberList ();
			TeamMemberList teamMemberList = teamAccess.GetTeamMemberList (teamKey);
			for (int i = 0, length=teamMemberList.Count ; i < length && i < teamMemberList.Count ; i++)
			{
				TeamMember teamMember = teamMemberList[i];
				string userKey = User.GetUserKeyFromId(teamMember.valrariaCode);
				if (this.IsMemberOf (groupKey, userKey))
				{
					this.RemoveGroupMember (groupKey, User.GetUserKeyFromId(teamMember.valrariaCode));
					string userName = teamMember.name;
					retMemberList.Add (User.GetUserIdFromKey(groupKey), teamMember.valrariaCode, userName);
				}
			}
			return retMemberList;
		}
		#endregion public methods

		#region Group Rights Methods

		/// <summary>
		/// These getters pass the group key to RightAccess as the rights owner and return its list
		/// unchanged.
		/// </summary>
		public RightList GetGroupRights(string groupKey)
		{
			RightAccess rightAccess = new RightAccess(this.m_pMaHost, this.m_sLoginString);
			return rightAccess.GetRightListByOwner(groupKey);
		}

		public RightList GetGroupPermissionRights(string groupKey)
		{
			RightAccess rightAccess = new RightAccess(this.m_pMaHost, this.m_sLoginString);
			return rightAccess.GetSecurityPermissionListByOwner(groupKey);
		}
		public RightList GetGroupPrivilegeRights(string groupKey)
		{
			RightAccess rightAccess = new RightAccess(this.m_pMaHost, this.m_sLoginString);
			return rightAccess.GetSecurityPrivilegeListByOwner(groupKey);
		}
		public RightList GetGroupUserRoleRights(string groupKey)
		{
			RightAccess rightAccess = new RightAccess(this.m_pMaHost, this.m_sLoginString);
			return rightAccess.GetSecurityRoleListByOwner(groupKey);
		}
		public RightList GetGroupPrintingRights(string groupKey)
		{
			RightAccess rightAccess = new RightAccess(this.m_pMaHost, this.m_sLoginString);
			return rightAccess.GetSecurityPrintingListByOwner(groupKey);
		}

		/// <summary>
		/// Returns the list RightAccess builds from the source group's rights. This method itself
		/// stores nothing under any group.
		/// </summary>
		public RightList CloneGroupRights(string fromGroupKey)
		{
			RightAccess rightAccess = new RightAccess(this.m_pMaHost, this.m_sLoginString);
			return rightAccess.CloneRightList(fromGroupKey);
		}

		public void CreateGroupRights(string groupKey, RightList rightList)
		{


			RightAccess rightAccess = new RightAccess(this.m_pMaHost, this.m_sLoginString);

			// The rights are stored first, then each current member's effective rights are rebuilt
			// so the new rights take part. A group without members only stores the rights.
			rightAccess.CreateRightsByOwner(groupKey, rightList);

			GroupMemberList memberList = this.GetGroupMemberList(groupKey);
			for (int i = 0; i < memberList.Count; i++)
			{
				GroupMember member = memberList[i];
				rightAccess.RebuildUserEffectiveRights(User.GetUserKeyFromId(member.m_UserId));
			}
		}

		public void UpdateGroupRights(string groupKey, RightList rightList)
		{
			RightAccess rightAccess = new RightAccess(this.m_pMaHost, this.m_sLoginString);
			// Each current member is rebuilt after the update, one RebuildUserEffectiveRights call
			// per member.
			rightAccess.UpdateRightsByOwner(groupKey, rightList);

			GroupMemberList memberList = this.GetGroupMemberList(groupKey);
			for (int i = 0; i < memberList.Count; i++)
			{
				GroupMember member = memberList[i];
				rightAccess.RebuildUserEffectiveRights(User.GetUserKeyFromId(member.m_UserId));
			}
		}

		public void RemoveGroupRights(string groupKey)
		{
			RightAccess rightAccess = new RightAccess(this.m_pMaHost, this.m_sLoginString);
			// Besides Delete, this can be called on its own. It leaves the membership in place and
			// only rebuilds the members' rights.
			rightAccess.RemoveRightsByOwner(groupKey);

			GroupMemberList memberList = this.GetGroupMemberList(groupKey);
			for (int i = 0; i < memberList.Count; i++)
			{
				GroupMember member = memberList[i];
				rightAccess.RebuildUserEffectiveRights(User.GetUserKeyFromId(member.m_UserId));
			}
		}
		#endregion
		#endregion Public Interface

		#region IDisposable Methods
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			// With disposing true, the COM objects are cleared and released, and the base is
			// disposed even if the cleanup throws. The finalizer path skips the managed COM
			// cleanup.
			if( disposing )
			{
				try
				{
					CleanupMaAccessObjects();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
		#endregion
		
	} // GroupAccess
}
