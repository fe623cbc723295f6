using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
	/// <summary>
	/// A list of UdfSetupTableItem objects.
	/// </summary>
    [Serializable()]
    public class UdfSetupTableItemList : CollectionBase, IDisposable
    {
        #region Construction and Destruction
		/// <summary>
		/// Constructor.
		/// </summary>
		public UdfSetupTableItemList()
		{
		}

		private void onAfterDispose()
		{
		}

		/// <summary>
		/// Releases the resources held by the list.
		/// </summary>
		/// <param name="disposing">True when called by the application, false when called by the garbage collector.</param>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				onAfterDispose();
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Add a UdfSetupTableItem to the list. 
		/// NOTE - we are not checking that the item is not already in the list.
		/// </summary>
		/// <param name="pUdfSetupTableItem">The item to add to the list.</param>
		/// <returns>The index of the object that was just added.</returns> 
		public int Add( UdfSetupTableItem pUdfSetupTableItem )
		{
			// Duplicates are accepted, and a key lookup then returns only the first match.
			return List.Add( pUdfSetupTableItem );
		}

		/// <summary>
		/// Remove the object at the given index from the list.
		/// </summary>
		/// <param name="iIndex">The index to remove.</param>
		/// <exception cref="OverflowException">If the supplied index is bigger than the number of items in the list or less than 0.</exception>
		public void Remove( int iIndex )
		{
			// Check to see that the index is valid before removing.
			if (( iIndex > Count - 1 ) || ( iIndex < 0 )) 
			{
				// Indexes outside 0 to Count-1 raise OverflowException rather than the usual
				// ArgumentOutOfRangeException, and callers must catch that type.
				throw new OverflowException("Index was out of range. Must be non-negative and less than the size of the collection.");
			}
			else 
			{
				List.RemoveAt( iIndex );
			}
		}

		/// <summary>
		/// Insert an object at the given index in the list.
		/// </summary>
		/// <param name="index">The index of the collection to insert the value into</param>
		/// <param name="value">The UdfSetupTableItem to insert.</param>
		public void Insert( int index, UdfSetupTableItem value ) 
		{
			List.Insert( index, value );
		}

		/// <summary>
		/// Set the object contained at an index in the collection.
		/// </summary>
		/// <param name="index">The index of the collection to change the value</param>
		/// <param name="value">The value to set the UdfSetupTableItem to.</param>
		public void SetItem( int index, UdfSetupTableItem value ) 
		{
			List[ index ] = value;
		}

		/// <summary>
		/// Get the UdfSetupTableItem object identified by the key.
		/// </summary>
		/// <param name="sKey">The Key that identifies the object to retrieve.</param>
		/// <returns>The UdfSetupTableItem object identified by the given key.</returns>
		/// <exception cref="MxFindObjectException">If the UdfSetupTableItem object can not be found for the provided key.</exception>
		public UdfSetupTableItem GetItem(string sKey )
		{
			int i = 0;
			// This is a linear search by the full key string, so a lookup costs time in proportion
			// to the list length. An unknown key throws MxFindObjectException instead of returning
			// null.
			while( ( i < List.Count ) && ( ( (UdfSetupTableItem)List[ i ] ).m_key.ToString().CompareTo( sKey ) != 0 ) )
			{
				i ++;
			}

			if( i >= List.Count ) 
			{
				throw new MxFindObjectException( sKey );
			}

			return (UdfSetupTableItem)List[ i ] ;
		}
		#endregion

		#region Implementation Of Interface IDisposable
		/// <summary>
		/// Releases the resources held by the list.
		/// </summary>
		public void Dispose()
		{
			// The list has no finalizer, so disposing only runs the cleanup hook.
			Dispose(true);

			// If this is being called from the application then suppress the finalisation which will avoid double disposal
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Property Accessors
		//
		// Indexers
		//
		// The items in the collection can be reached by key and by ordinal.
		//
		/// <summary>
		/// Indexer that allows access to one of the members of the list by key.
		/// </summary>
		public UdfSetupTableItem this[ string sKey ]
		{
			get
			{
				int i = 0;
				// This does the same search as GetItem, so the two must be kept in step if the
				// matching rule changes.
				while( ( i < List.Count ) && ( ( (UdfSetupTableItem)List[ i ] ).m_key.ToString().CompareTo( sKey ) != 0 ) )
				{
					i ++;
				}

				if( i >= List.Count ) 
				{
					throw new MxFindObjectException( sKey );
				}

				return (UdfSetupTableItem)List[ i ] ;
			}
		}

		/// <summary>
		/// Indexer that allows access to one of the members of the list by ordinal.
		/// </summary>
		public UdfSetupTableItem this[ int index ]
		{
			get
			{
				// The cast with as returns null, not an exception, when the stored object is not a
				// UdfSetupTableItem. An out-of-range index still throws.
				return List[ index ] as UdfSetupTableItem;
			}
			set
			{
				List[ index ] = value;
			}
		}
		#endregion
	}
}
