using System;
using System.Resources;
using System.Collections;

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for GroupMemberList.
	/// </summary>
	[Serializable]
	public class GroupMemberList : CollectionBase, IDisposable
	{
		/// <summary>
		/// Wrapped Add method to eliminate need to cast
		/// </summary>
		/// <param name="groupMember"></param>
		public int Add(GroupMember groupMember)
		{
			// Duplicate members are allowed; nothing checks for an existing group and user pair.
			return base.List.Add( groupMember );
		}

		/// <summary>
		/// Wrapped Add method to eliminate need to cast
		/// </summary>
		internal int Add(string groupId, string userId, string userName)
		{
			// Used while loading so the user name is kept, which the public key-based constructor
			// leaves empty.
			GroupMember groupMember = new GroupMember(groupId, userId, userName);
			return base.List.Add( groupMember );
		}

		#region Constructor/Destructor
		/// <summary>
		/// Constructor 
		/// </summary>
		public GroupMemberList()
		{
		}
		#endregion

		#region Disposing functions
		/// <summary>
		/// Virtual dispose function used to destroy the current COM
		/// object and all telling objects.  Derived classes instead
		/// overload their own equivalent dispose function and then
		/// call this one here manually since we are calling this
		/// function from the base class
		/// </summary>
		/// <param name="disposing">
		/// Boolean flag set to "true" to manually destroy objects, "false"
		/// when the garbage collector is destroying the objects
		/// </param>
		virtual protected void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// Manually destroy all interfaces here
			}
		}

		/// <summary>
		/// Dispose the list
		/// </summary>
		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Wrapper Functions
		/// <summary>
		/// Wrapped Remove method to eliminate need to cast
		/// </summary>
		/// <param name="index">
		/// Index of item that should be removed
		/// </param>
		public void Remove(int index) 
		{
			// Check to see if there is a 'GroupMember' at the supplied index.
			if (index < 0 || index > Count - 1)
				throw new System.OverflowException("Invalid Index");
			else
				List.RemoveAt(index);
		}

		/// <summary>
		/// Wrapped Parameterized Property to eliminate need to cast
		/// </summary>
		public GroupMember this[ int index ]
		{
			// Read-only indexer; returns null if the entry is not a GroupMember.
			get { return base.List[index] as GroupMember; }
		}
		#endregion
	}
}
