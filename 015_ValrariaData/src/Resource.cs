/*
 * Resource keeps a name field plus a type and id, and copies them to and from an IResources
 * record. Setting the id also writes the id and a type-based object name into the inherited key,
 * so the type must be set first. ResourceList is a CollectionBase of these objects that can be
 * read by position or by the key's text, with a linear search for key lookups.
 */
using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Valraria.Structure;
using BridaTix;

namespace Valraria.Data
{
	#region "Resource Object"
	[Serializable]
	public class Resource : MxAbObject
	{
		internal int m_ResType;
		internal string m_Id;

		/// <summary>
		/// The prefix is chosen from m_ResType at the moment of assignment; for any other type
		/// value the key's ObjectName keeps whatever it held before, and only Value changes.
		/// </summary>
		internal string ResourceId {
			set {
				m_Id = value;
				switch( m_ResType ) {
					case ( (int) ResourceType.Person ):
						m_key.ObjectName = "PER";
						break;
					case ( (int) ResourceType.Equipment ):
						m_key.ObjectName = "EQ";
						break;
					case ( (int) ResourceType.Money ):
						m_key.ObjectName = "FND";
						break;
				}
				m_key.Value = m_Id; 
			}
		}
	
		public MxString		Name;
		               
		/// <summary>
		/// The loop body runs at most once because of the break, so an empty string returns ""
		/// without building a key; a key not marked FND or EQ (including PER) throws
		/// MxKeyTypeException.
		/// </summary>
		internal static string ExtractKeyValue (string sKey)
		{
			string convertedKey = "";
			for( int c = 0; c < sKey.Length; c++ ){
				using (MxKey key = new MxKey (sKey)) {
					if ((!key.IsForObject("FND") &&
					     !key.IsForObject("EQ")))
					{
						throw new MxKeyTypeException( sKey );
					}
					convertedKey = key.Value;
				}

				break;
			}
			return convertedKey;
		}

		public override void ResetKey (string sKey)
		{
		}

		/// <summary>
		/// The type is assigned before ResourceId so the id setter picks the key prefix for the
		/// loaded type rather than the previous one.
		/// </summary>
		internal bool LoadFromRecord(IResources resource)
		{
			string sResourceName = resource.Name;
			Name.m_sValue = sResourceName;
			m_ResType = resource.Record_Type;
			ResourceId = resource.Resource_Id;
			return true;
		}

		/// <summary>
		/// modify is reset to false before anything else, and FieldPublicEqual also receives it by
		/// reference; id and type are written only when allFlag is true.
		/// </summary>
		internal bool SaveToRecord(IResources resource, bool allFlag, ref bool modify)
		{
			bool localModify = false;
			modify = localModify;

			if (allFlag)
			{
				resource.Resource_Id = m_Id;
				resource.Record_Type = m_ResType;
			}
			string sName = Name.m_sValue;
			if (FieldPublicEqual(resource.Name, sName, ref modify))
			{
				resource.Name = Name.m_sValue;
			}
			return true;
		}

		/// <summary>
		/// Only the first call creates Name (max length 128) and adds it to FieldList, so repeated
		/// calls clear the value without adding duplicate fields.
		/// </summary>
		internal void InitializeFields ()
		{
			if (Name != null) {
				Name.m_sValue = "";
			} else {
				string	sLabel = populateFieldLabels ? "NAME" : "";
				
				MxString n = new MxString( "NAME", sLabel, 0, 128, true );
				Name = n;
				FieldList.Add( n );
			}
			ResourceId = "";
		}

		public Resource ()
		{
			bool bAlreadyDisposed = false;
			try
			{
				// If this throws, the flag stays false and the finally block runs
				// base.Dispose(true) before the exception leaves the constructor.
				InitializeFields ();
				bAlreadyDisposed = true;
			} 
			finally
			{
				if(!bAlreadyDisposed)
					base.Dispose(true);
			}
		}		// Resource (constructor)
	    
		void DisposeManaged ()
		{
		}	// dispose
	    	 
		#region| Property Accessors |

		public ResourceType	Type {
			get { return( (ResourceType) m_ResType ); }
			set { m_ResType = ( (int) value ); }
		}
		#endregion

		#region Object Override
		public override string ToString ()
		{
			return Name.m_sValue;
		}
		#endregion

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// On the disposing path, base.Dispose(true) sits in finally so it still runs if
			// DisposeManaged throws.
			try
			{
				if (disposing)
					DisposeManaged();
				else
					base.Dispose(false);
			}
			finally
			{
				if (disposing)
					base.Dispose(true);
			}
		}
		
	}	// class Resource

	#endregion	


	#region "Resource List"
	[Serializable]
	public class ResourceList : CollectionBase, System.IDisposable
	{
		public ResourceList()
		{
		}

		void DisposeManaged ()
		{
		}	// dispose
	    
	   
		public int Add( Resource pResource )
		{
			return List.Add( pResource );
		}

		public void Remove( int iIndex )
		{
			// The loop body runs only when iIndex is at most Count - 1; with Count 3, index 3
			// skips it and throws, and a negative index loops without removing, then throws.
			for (int itemIndex = iIndex; itemIndex <= Count - 1; itemIndex++ )
			{
				if (iIndex >= 0) {
					List.RemoveAt( iIndex );
					return;
				}
			}
			throw new System.OverflowException( "Tag Index must be between 0 and Collection Size - 1." );
		}
	    
		public void Insert( int index, Resource value )
		{
			List.Insert( index, value );
		}

		public void SetItem( int index, Resource value )
		{
			List[index] = value;
		}

		public Resource GetItem( string sKey )
		{        
			int listCount = List.Count;
			for (int itemIndex = 0; itemIndex < listCount; itemIndex++)
			{
				Resource resource = List[itemIndex] as Resource;
				// String.CompareTo is a culture-sensitive comparison; the first matching item is
				// returned.
				if (0 == resource.m_key.ToString().CompareTo(sKey)) 
				{
					return resource;
				}
				if (itemIndex >= List.Count) break;
			}
			throw new MxFindObjectException( sKey );
		}
	    
		public Resource this[string sKey]		// indexed by Resource id
		{
			get	{ return GetItem( sKey ); }
		}

		public Resource this[int index] 
		{
			get	{ return List[index] as Resource; }
			set	{ List[index] = value; }
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.DisposeManaged();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}	// ResourceList class;
	#endregion	// Resource List
}
