using System;

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for GroupMember
	/// </summary>
	[Serializable]
	public class GroupMember : IDisposable
	{
		#region Member variables
		/// <summary>
		/// Raw ids; the Group and User properties rebuild keys from them on each read.
		/// </summary>
		internal string m_GroupId;
		internal string m_UserId;
		internal string m_UserName;
		#endregion

		#region Constructor/Destructor
		/// <summary>
		/// Constructor
		/// </summary>
		public GroupMember()
		{
		}

		/// <summary>
		/// Parameterized Constructor used by GroupMemberList
		/// </summary>
		/// <param name="groupKey">Key of the group</param>
		/// <param name="userKey">Key of the user</param>
		public GroupMember( string groupKey, string userKey )
		{
			// Group key is decoded with User.GetUserIdFromKey, the same helper used for the user key.
			m_GroupId = Valraria.Data.User.GetUserIdFromKey( groupKey );
			m_UserId = Valraria.Data.User.GetUserIdFromKey( userKey );
			// Members created from keys have no user name; it is only set by the internal
			// constructor.
			m_UserName = "";
		}

		/// <summary>
		/// Parameterized Constructor used by GroupList
		/// </summary>
		internal GroupMember( string groupId, string userId, string userName )
		{
			m_GroupId = groupId;
			m_UserId = userId;
			m_UserName = userName;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Group of this member
		/// </summary>
		public string Group
		{
			// Built with the user key helper, so the result has the users object type, not the
			// groups one.
			get { return Valraria.Data.User.GetUserKeyFromId( m_GroupId ); }
		}

		/// <summary>
		/// User of this member
		/// </summary>
		public string User
		{
			get { return Valraria.Data.User.GetUserKeyFromId( m_UserId ); }
		}

		/// <summary>
		/// User Name
		/// </summary>
		public string UserName
		{
			get { return m_UserName; }
		}

		public string GroupId
		{
			// Trims trailing pad characters and removes the
			// POSSIBLE_SUITCASE_BUILDER_INVALID_GROUP_IDS text, matching how Group.Read derives Id
			// from a security group.
			get { return m_GroupId.TrimEnd(MxConverter.ToCharArray(GlobalDefines.PAD_CHAR)).Replace(GlobalDefines.POSSIBLE_SUITCASE_BUILDER_INVALID_GROUP_IDS,""); }
		}
		#endregion

		#region Disposing functions
		/// <summary>
		/// Virtual dispose function used to destroy the current COM
		/// object and all telling interfaces.  Derived classes instead
		/// overload their own equivalent dispose function and then
		/// call this one here manually since we are calling this
		/// function from the base class
		/// </summary>
		/// <param name="disposing">
		/// Boolean flag set to "true" to manually destroy interfaces, "false"
		/// when the garbage collector is destroying the interfaces
		/// </param>
		virtual protected void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// Manually destroy all interfaces here

			}
		}

		/// <summary>
		/// Dispose the member
		/// </summary>
		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize(this);
		}
		#endregion
	}

}
