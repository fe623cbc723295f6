// CampaignList.cs - Implementation of Campaign List

using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Valraria.SharedUtilities;
using System.Security;

namespace Valraria.Data
{
	#region CampaignList

	/// <summary>
	/// CampaignList
	/// </summary>
	[Serializable()]
	public class CampaignList : System.Collections.CollectionBase, IDisposable 
	{
		public CampaignList()
		{
		}

		#region IDisposable Members

		private	void	Cleanup()
		{
		}

		#endregion

		/// <summary>
		/// Returns the index at which the campaign was stored.
		/// </summary>
		public int Add( Campaign pCampaign )
		{
			return List.Add( pCampaign );
        }

        /// <summary>
        /// Accepts only 0 to Count-1. For example, on an empty list any index throws
        /// OverflowException with a message from k.i.
        /// </summary>
        public void Remove(int iIndex)
        {
            if (iIndex >= 0 && iIndex < Count)
                List.RemoveAt(iIndex);
            else
                throw new System.OverflowException(k.i(22930));
        }

		public void Insert( int index, Campaign value )
		{
			List.Insert( index, value );
		}

		/// <summary>
		/// Replaces the element at index. CollectionBase throws for an index outside the list.
		/// </summary>
		public void SetItem( int index, Campaign value )
		{
			List[index] = value;
		}
		
		/// <summary>
		/// Scans in order with a culture-sensitive key comparison and returns the first match. A
		/// missing or null key throws MxFindObjectException.
		/// </summary>
		public Campaign GetItem( string sKey )
		{
			for( int i=0, iCount=List.Count; i<iCount && i<List.Count; ++i )
			{
				Campaign	pCampaign = List[ i ] as Campaign;
				if( 0 == pCampaign.m_key.ToString().CompareTo( sKey ) )
					return pCampaign;
			}
			throw new MxFindObjectException( sKey );
		}
		
		/// <summary>
		/// Same lookup as GetItem, in indexer form.
		/// </summary>
		[IndexerName("Item")]
		public Campaign this[string sKey]
		{
			get
			{
				for( int i=0, iCount=List.Count; i<iCount && i<List.Count; ++i )
				{
					Campaign	pCampaign = List[ i ] as Campaign;
					if( 0 == pCampaign.m_key.ToString().CompareTo( sKey ) )
						return pCampaign;
				}
				throw new MxFindObjectException( sKey );
			}
		}
		
		/// <summary>
		/// Range errors come from CollectionBase, not from this class.
		/// </summary>
		[IndexerName("Item")]
		public Campaign  this[int index]
		{
			get
			{
				return List[index] as Campaign;
			}
			set
			{
				List[index] = value;
			}
		}

		protected virtual void Dispose( [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing )
		{
			if( disposing )
				Cleanup();
		}

		

		/// <summary>
		/// Standard dispose pattern: the disposing path runs, then finalization is suppressed.
		/// </summary>
		public void Dispose()
		{
			this.Dispose( true );
			System.GC.SuppressFinalize( this );
		}

	}
	#endregion
}
