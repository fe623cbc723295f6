using System;
using System.Collections.Generic;
using System.Collections;
using Valraria.SharedUtilities;

namespace Valraria.Data
{
	/// <summary>
	/// Untyped collection of EmailProfile objects; lookup by key is a linear scan comparing each
	/// item's current key string.
	/// </summary>
	public class EmailProfileList : System.Collections.CollectionBase, System.IDisposable
	{
		#region Constructors

		public EmailProfileList()
		{
		} // EmailProfileList

		#endregion // Constructors

		#region Functions

		/// <summary>
		/// Adds the EmailProfile in the given param to end of the list.
		/// </summary>
		public int Add( EmailProfile pEmailProfile )
		{
			return List.Add( pEmailProfile );
		} // Add

		/// <summary>
		/// Removes the item at the given index.  
		/// </summary>
		public void Remove( int iIndex ) 
		{
			int miSize = Count - 1;

			// Valid indexes are 0 to Count-1; on an empty list every index fails. The failure
			// throws OverflowException, not ArgumentOutOfRangeException.
			if ( ( iIndex < 0 ) || ( iIndex > miSize ) )
			{
				throw (new OverflowException(Resources.GetString(22930)));
			}

			List.RemoveAt( iIndex );
            
		} // Remove

		public void Insert( int index, EmailProfile value ) 
		{
			List.Insert( index, value );
		} // Insert

		public void SetItem( int index, EmailProfile value ) 
		{
			List[index] = value;
		} // SetItem

		public EmailProfile GetItem( string sKey )
		{
			for ( int i=0; i<List.Count; i++ )
			{
				EmailProfile pEmailProfile = List[ i ] as EmailProfile;
				// The comparison is ordinal and case-sensitive, so the key text must match
				// exactly; the first match wins if keys repeat.
				if ( 0 == string.Compare( pEmailProfile.m_key.ToString(), sKey ) )
				{
					return pEmailProfile;
				}
			}
			// A missing key throws instead of returning null, and the string indexer below behaves
			// the same way.
			throw (new MxFindObjectException(sKey));
		} // GetItem

		public EmailProfile this[ string sKey ]
		{
			get
			{
				for ( int i=0; i<List.Count; i++ )
				{
					EmailProfile pEmailProfile = List[ i ] as EmailProfile;
					if ( 0 == string.Compare( pEmailProfile.m_key.ToString(), sKey ) )
					{
						return pEmailProfile;
					}
				}
				throw (new MxFindObjectException(sKey));
			} // get
		} // this( sKey )

		/// <summary>
		/// Access to items of the List by Index
		/// </summary>
		public EmailProfile this[ int index ]
		{
			get
			{
				// An item that is not an EmailProfile comes back as null instead of throwing.
				return List[ index ] as EmailProfile;
			}
			set
			{
				List[ index ] = value;
			} 
		} // this[ index ]


		#endregion // Functions

		#region Disposable Framework

		void CleanUp()
		{
		} // CleanUp

		/// <param name="disposeManagedResources"></param>
		protected virtual void Dispose( bool disposeManagedResources )
		{
			if ( disposeManagedResources )
			{
				// clean up managed resources
				//
				CleanUp();
			}
		} // Dispose

		public void Dispose() 
		{ 
			// Overridden and shadowed methods for Dispose() must call
			// this Dispose(Boolean) method so that you only have to 
			// override one method.
			//
			Dispose( true ); 

			// Finalization is suppressed because Dispose(true) has already done the cleanup.
			System.GC.SuppressFinalize( this );
		} // Dispose

		#endregion // Disposable Framework
	} // EmailProfileList
} // Valraria.Data
