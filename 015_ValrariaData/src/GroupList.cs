using System;
using System.Resources;
using System.Collections;

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for GroupList.
	/// </summary>
	[Serializable]
	public class GroupList : CollectionBase, IDisposable
	{
		#region Constructor/Destructor
		/// <summary>
		/// Constructor 
		/// </summary>
		public GroupList()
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
		/// Wrapped Add method to eliminate need to cast
		/// </summary>
		/// <param name="pGroup"></param>
		public int Add(Group pGroup)
		{
			// No duplicate check: the same group can be added twice, and key lookups return the
			// first match.
			return base.List.Add( pGroup );
		}

		/// <summary>
		/// Wrapped Remove method to eliminate need to cast
		/// </summary>
		/// <param name="iIndex">
		/// Index of item that should be removed
		/// </param>
		public void Remove(int iIndex) 
		{
			// Check to see if there is a 'Group' at the supplied index.
			if (iIndex < 0 || iIndex > Count - 1)
				throw new System.OverflowException("Invalid Index");
			else
				List.RemoveAt(iIndex);
		}

		/// <summary>
		/// Wrapped Insert method to eliminate need to cast
		/// </summary>
		/// <param name="index">
		/// Index at which the item should be inserted
		/// </param>
		public void Insert(int index, Group value) 
		{
			// Index range and null values are checked by CollectionBase, not here.
			base.List.Insert(index, value);
		}

		/// <summary>
		/// Wrapped SetItem method to eliminate need to cast
		/// </summary>
		/// <param name="value">Group to set</param>
		/// <param name="index">Index of row to set</param>
		public void SetItem( int index, Group value )
		{
			base.List[index] = (Group)value;
		}

		/// <summary>
		/// Wrapped GetItem method to eliminate need to cast
		/// </summary>
		/// <param name="sKey">Key of the row to get</param>
		/// <returns>Requested Group</returns>
		public Group GetItem( string sKey )
		{
			// Linear scan in list order; the first group whose key text matches exactly, with
			// case-sensitive comparison, wins.
			for (int i=0; i >= 0 && i<base.List.Count; ++i)
			{
				// Get a copy of the Group grid row
				Group tempGroup = base.List[i] as Group;
				// Entries that are not Group objects are skipped.
				if (tempGroup != null)
				{
					if (0 == tempGroup.m_key.ToString().CompareTo(sKey))
						return tempGroup;
				}
			}
			// A missing key throws instead of returning null.
			throw new MxFindObjectException(sKey);
		}

		/// <summary>
		/// Wrapped Parameterized Property to eliminate need to cast
		/// </summary>
		public Group this[ string sKey ]
		{
			get 
			{
				// Same search as GetItem: first exact key match, or MxFindObjectException.
				for (int i=0; i >= 0 && i<base.List.Count; ++i)
				{
					// Get a copy of the Group grid row
					Group tempGroup = base.List[i] as Group;
					if (tempGroup != null)
					{
						if (0 == tempGroup.m_key.ToString().CompareTo(sKey))
							return tempGroup;
					}
				}
				throw new MxFindObjectException(sKey);
			}
		}

		/// <summary>
		/// Wrapped Parameterized Property to eliminate need to cast
		/// </summary>
		public Group this[ int index ]
		{
			// Returns null if the entry at this index is not a Group.
			get { return base.List[index] as Group; }
			set { base.List[index] = (Group)value; }
		}
		#endregion
	}
}
