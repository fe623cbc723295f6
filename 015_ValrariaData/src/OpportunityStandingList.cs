using System;
using System.Runtime.InteropServices;
using System.Collections;

using Valraria.SharedUtilities;

namespace Valraria.Data
{
	/// <summary>
	/// A typed collection for OpportunityStanding.
	///
	/// Direct acccess to the individual elements by index will be the preferred way
	/// to retrieve objects.
	/// </summary>
	[Serializable()] 
	public class OpportunityStandingList : System.Collections.CollectionBase, IDisposable
	{
		#region constructors

		/// <summary>
		/// The default constructor.
		/// </summary>
		public OpportunityStandingList()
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
		public int Add(OpportunityStanding pOpportunityStanding)
		{
			// Returns the index at which the item was added.
			return this.List.Add(pOpportunityStanding);
		}

		/// <summary>
		/// Simple wrappers around base class methods.
		/// </summary>
		public void Remove(int iIndex)
		{

			// Check to see if there is a OpportunityStanding at the supplied index.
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
		public void Insert(int index, OpportunityStanding value)
		{
			this.List.Insert(index, value);
		}

		/// <summary>
		/// Simple wrappers around base class methods.
		/// </summary>
		public void SetItem(int index, OpportunityStanding value)
		{
			this.List[index] = value;
		}

		/// <summary>
		/// Search for the item with the supplied key.
		/// </summary>
		public OpportunityStanding GetItem(string sKey)
		{
			OpportunityStanding	pItem;

			for (int i = 0; i < this.List.Count; i++)
			{
				// Items are compared by the full string form of their key with an ordinal-style
				// CompareTo, and the first match wins.
				pItem = this.List[i] as OpportunityStanding;
				if(0 == pItem.m_key.ToString().CompareTo(sKey))
				{
					return pItem;
				}
			}

			// A missing key throws rather than returning null, unlike
			// OpportunityRole.GetOpportunityRoleById.
			throw new MxFindObjectException(sKey);
		}

		/// <summary>
		/// Simple wrappers around base class methods.
		/// </summary>
		public OpportunityStanding this[string sKey]
		{
			// Does the same search as GetItem; the two must be kept in step.
			get
			{
				OpportunityStanding	pItem;

				for (int i = 0; i < this.List.Count; i++)
				{
					pItem = this.List[i] as OpportunityStanding;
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
		public OpportunityStanding this[int index]
		{
			// Returns null, not an exception, when the stored item is not an OpportunityStanding.
			get
			{
				// The appropriate item is retrieved from the List object by calling the Item property.
				return this.List[index] as OpportunityStanding;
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
			// Suppressing finalization has no effect here because no finalizer is declared; it
			// follows the standard dispose pattern.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
