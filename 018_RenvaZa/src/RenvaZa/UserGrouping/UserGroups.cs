/*
 * Groups users into named department and division groups and renders them as a checkbox tree.
 * UserGroups keys UserUnitGroup objects by group name. Each user gets a separate UserUnit in its
 * department group and in its division group, or in a single-space group when both are empty. Each
 * group's Node builds a TreeNode whose children are sorted by display name, and each unit's
 * Selected flag sets its checkbox.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using Valraria.Data;
using System.Collections;

namespace RenvaZa.UserGrouping
{
	[Serializable()]
	public class UserUnit
	{
		/// <summary>
		/// A user placed in two groups has two separate units, so each copy carries its own flag.
		/// </summary>
		public bool Selected = false;
		public UserUnitGroup Parent = null;
		private string m_DisplayName;
		private string m_Key;

		public string DisplayName	{get{return m_DisplayName;}}
		public string Key			{get{return m_Key;}}

		public UserUnit(Valraria.Data.User mxUser)
		{
			m_Key			= mxUser.Key;
			m_DisplayName	= mxUser.DisplayName;
		}

		public UserUnit(string sKey, string sDisplayName)
		{
			m_Key			= sKey;
			m_DisplayName	= sDisplayName;
		}

		internal void SetParent(UserUnitGroup uuGroup)
		{
			Parent = uuGroup;
		}

		/// <summary>
		/// Builds a new node on each read, with the key as value and no select action.
		/// </summary>
		public TreeNode Node
		{
			get
			{
				TreeNode mNode = new TreeNode(m_DisplayName, m_Key);
				mNode.SelectAction = TreeNodeSelectAction.None;
				mNode.ShowCheckBox = true;
				mNode.Checked = Selected;
				return mNode;
			}
		}
	}

	[Serializable()]
	class UserUnitComparer : IComparer
	{
		/// <summary>
		/// Compares display names with the invariant-culture comparer; the casts throw for anything
		/// that is not a UserUnit.
		/// </summary>
		public int Compare(Object x, Object y)
		{
			UserUnit usr1 = (UserUnit)x;
			UserUnit usr2 = (UserUnit)y;
			return Comparer.DefaultInvariant.Compare(usr1.DisplayName, usr2.DisplayName);
		}
	}

	[Serializable()]
	public class UserUnitGroup
	{
		private UserGroupTypeEnum m_Type;
		private Hashtable m_Users;

		private string m_GroupName;

		public UserGroupTypeEnum Type	{get{return m_Type;}}
		public string Name		{get{return m_GroupName;}}
		public Hashtable Users	{get{return m_Users;}}

		public UserUnitGroup(string sName, UserGroupTypeEnum enumType)
		{
			m_GroupName	= sName;
			m_Type		= enumType;
			m_Users		= new Hashtable();
		}

		/// <summary>
		/// A unit whose key is already present is ignored, and its parent is set only when it is
		/// added.
		/// </summary>
		public void Add(UserUnit userUnit)
		{
			if (!m_Users.ContainsKey(userUnit.Key))
			{
				userUnit.SetParent(this);
				m_Users.Add(userUnit.Key, userUnit);
			}
		}

		public TreeNode Node
		{
			get
			{
				// The group name is both the text and the value, and selecting the node expands
				// it.
				TreeNode mNode = new TreeNode(m_GroupName, m_GroupName);
				
				mNode.ShowCheckBox = false;
				mNode.SelectAction = TreeNodeSelectAction.SelectExpand;

				ArrayList usrList = this.SortUsers();
				foreach (UserUnit mUser in usrList)
				{
					mNode.ChildNodes.Add(mUser.Node);					
				}

				return mNode;
			}
		}

		/// <summary>
		/// Copies the units out of the Hashtable, whose order is unspecified, and sorts them by
		/// display name.
		/// </summary>
		private ArrayList SortUsers()
		{
			ArrayList aList = new ArrayList();
			foreach (string usrKey in m_Users.Keys)
			{
				aList.Add((UserUnit)m_Users[usrKey]);
			}
			aList.Sort(new UserUnitComparer());

			ArrayList mFinalList = new ArrayList();
			foreach (UserUnit mSorted in aList)
			{
				mFinalList.Add(mSorted);
			}

			return mFinalList;
		}
	}

	[Serializable()]
	public class UserGroups
	{
		private Hashtable m_Groups;

		public Hashtable Groups	{get{return m_Groups;}}

		public UserGroups(UserList userList)
		{
			m_Groups = new Hashtable();

			foreach (User user in userList)
			{
				// A user with both fields empty goes only into the " " group. Otherwise AddUser is
				// called for each field and skips the empty one, so department "Sales" with
				// division "" lands only in Sales.
				if (user.Details.Department.Value == string.Empty &&
					user.Details.Division.Value == string.Empty)
				{
					this.AddUser(user, " ", UserGroupTypeEnum.None);
					continue;
				}

				this.AddUser(user, user.Details.Department.Value, UserGroupTypeEnum.Department);
				this.AddUser(user, user.Details.Division.Value, UserGroupTypeEnum.Division);
			}
		}

		public UserGroups(UserList userList, UserList SelectedUsers)
		{
			m_Groups = new Hashtable();

			foreach (User user in userList)
			{
				bool IsSelected = false;

				// Linear search: a user is selected when any entry in SelectedUsers has the same
				// Key.
				foreach (User u in SelectedUsers)
				{
					if (u.Key == user.Key)
					{
						IsSelected = true;
						break;
					}
				}

				if (user.Details.Department.Value == string.Empty &&
					user.Details.Division.Value == string.Empty)
				{
					this.AddUser(user, " ", UserGroupTypeEnum.None, IsSelected);
					continue;
				}

				this.AddUser(user, user.Details.Department.Value, UserGroupTypeEnum.Department, IsSelected);
				this.AddUser(user, user.Details.Division.Value, UserGroupTypeEnum.Division, IsSelected);
			}
		}

		/// <summary>
		/// Resets every unit, so units whose key is not in SelectedUsers become unselected.
		/// </summary>
		public void ApplySelectedUsers(UserList SelectedUsers)
		{
			foreach (string g in m_Groups.Keys)
			{
				UserUnitGroup ug = (UserUnitGroup)m_Groups[g];
				foreach (string u in ug.Users.Keys)
				{
					bool IsFound = false;
					foreach (User user in SelectedUsers)
					{
						if (user.Key == u)
							IsFound = true;
					}
					((UserUnit)ug.Users[u]).Selected = IsFound;
				}
			}
		}

		private void AddUser(User user, string sGroupName, UserGroupTypeEnum eGroupType)
		{
			this.AddUser(user, sGroupName, eGroupType, false);
		}

		private void AddUser(User user, string sGroupName, UserGroupTypeEnum eGroupType, bool IsSelected)
		{
			// An empty name adds nothing.
			if (sGroupName == string.Empty) return;

			if (!m_Groups.ContainsKey(sGroupName))
			{
				m_Groups.Add(sGroupName, new UserUnitGroup(sGroupName, eGroupType));
			}
			UserUnit userUnit = new UserUnit(user);
			userUnit.Selected = IsSelected;
			((UserUnitGroup)m_Groups[sGroupName]).Add(userUnit);
		}
	}
}
