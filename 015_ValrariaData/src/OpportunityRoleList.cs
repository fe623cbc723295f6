using System;
using System.Runtime.InteropServices;
using System.Collections;

using Valraria.SharedUtilities;

namespace Valraria.Data
{
	/// <summary>
	/// A typed collection for OpportunityRole.
	///
	/// Direct acccess to the individual elements by index will be the preferred way
	/// to retrieve objects.
	/// </summary>
	[Serializable()] 
	public class OpportunityRoleList : System.Collections.CollectionBase, IDisposable
	{
		#region constructors

		/// <summary>
		/// The default constructor.
		/// </summary>
		public OpportunityRoleList()
		{
		}
		#endregion constructors

		#region dispose

		/// <summary>
		/// Currently not used, but required.
		/// </summary>
		private void ReleaseResources()
		{
		}
		#endregion dispose

		#region methods

		/// <summary>
		/// Simple wrappers around base class methods.
		/// </summary>
		public int Add(OpportunityRole pOpportunityRole)
		{
			// Returns the index at which the role was added.
			return this.List.Add(pOpportunityRole);
		}

		/// <summary>
		/// Simple wrappers around base class methods.
		/// </summary>
		public void Remove(int iIndex)
		{

			// Check to see if there is a OpportunityRole at the supplied index.
			if ((iIndex >= 0) && (iIndex <= this.Count - 1))
			{
				this.List.RemoveAt(iIndex);
			}
			else
			{
				throw (new System.OverflowException(ar.coe(22930)));
			}
		}

		/// <summary>
		/// Simple wrappers around base class methods.
		/// </summary>
		public void Insert(int index, OpportunityRole value)
		{
			this.List.Insert(index, value);
		}

		/// <summary>
		/// Simple wrappers around base class methods.
		/// </summary>
		public void SetItem(int index, OpportunityRole value)
		{
			this.List[index] = value;
		}

		/// <summary>
		/// Search for the item with the supplied key.
		/// </summary>
		public OpportunityRole GetItem(string sKey)
		{
			OpportunityRole	pItem;

			for (int i = 0; i < this.List.Count; i++)
			{
				// Items are matched by the full string of their key, and the first match wins; a
				// non-role item would be null here and throw.
				pItem = this.List[i] as OpportunityRole;
				if(0 == pItem.m_key.ToString().CompareTo(sKey))
				{
					return pItem;
				}
			}

			// A missing key throws instead of returning null.
			throw new MxFindObjectException(sKey);
		}

		/// <summary>
		/// Simple wrappers around base class methods.
		/// </summary>
		public OpportunityRole this[string sKey]
		{
			// Does the same search as GetItem; a change to one should be made in both.
			get
			{
				OpportunityRole	pItem;

				for (int i = 0; i < this.List.Count; i++)
				{
					pItem = this.List[i] as OpportunityRole;
					if(0 == pItem.m_key.ToString().CompareTo(sKey))
					{
						return pItem;
					}
				}

				throw new MxFindObjectException(sKey);
			}
		}

		/// <summary>
		/// Simple wrappers around base class methods.
		/// </summary>
		public OpportunityRole this[int index]
		{
			// Returns null when the stored item is not an OpportunityRole.
			get
			{
				// The appropriate item is retrieved from the List object by calling the Item property.
				return this.List[index] as OpportunityRole;
			}
			set
			{
				// The appropriate item is set in the List object by setting the Item property.
				this.List[index] = value;
			}
		}
		#endregion methods

		#region IDisposable Members

		/// <summary>
		/// Free resources used.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
		{
			if( bDisposing )
			{
				this.ReleaseResources();
			}
		}

		/// <summary>
		/// IDisponsable required method.
		/// </summary>
		public void Dispose()
		{
			// Suppressing finalization has no effect here because no finalizer is declared.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
