using System;
using System.Collections;
using System.Collections.Generic;

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for MxCoreFieldList.
	/// </summary>
	[Serializable] // 02 10 15 FENID-B36 - Added for Serialization for Save as and multiple selected data save all
	public class MxCoreFieldList : CollectionBase, IDisposable
	{
		#region Constructor

		public MxCoreFieldList()
		{
			hash = new Dictionary<string, MxField>();
		}
		#endregion

		#region IDisposable Members

		protected virtual void Dispose( bool disposing )
		{
			if (disposing)
			{
				IDisposable disposableHash = hash as IDisposable;
				if (disposableHash != null)
				{
					disposableHash.Dispose();
				}
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion 

		#region Class members

		private Dictionary<string, MxField> hash;

		#endregion

		#region Public

		// Add Item with field name as key
		public int Add( MxField pMxField )
		{
			// Only add field with it's name as the key if it it a core field with an OptionId of 0, or
			// it a UDF
			string key;
			// Ids from 1 through 82000, and any negative id, are keyed by their number as text;
			// zero and ids above 82000 are keyed by field name.
			int iOptionId = pMxField.m_iOptionListId;
			if ( iOptionId != 0 )
			{
				const int iFormId = 82000;
				if ( iOptionId <= iFormId )
				{
					key = iOptionId.ToString();
				}
				else
				{
					key = pMxField.m_sFieldName;
				}
			}
			else
			{
				key = pMxField.m_sFieldName;
			}
			// On a duplicate key the first field stays reachable by key, but every field is still
			// appended to the list.
			if (!hash.ContainsKey(key))
			{
				hash.Add(key, pMxField);
			}
			return List.Add(pMxField);
		}

		// Remove Item by index
		public void Remove(int iIndex)
		{ 
			// Check to see if there is an item at the passed index.
			if(iIndex <= Count - 1 && iIndex >= 0)
			{ 
				MxField pField = this[iIndex];
				string sField = ( pField.m_iOptionListId != 0 && pField.m_iOptionListId <= 82000 ) ? pField.m_iOptionListId.ToString() : pField.m_sFieldName;
				// If there is then remove the key from hash table first.
				if(hash.ContainsKey(sField) && object.ReferenceEquals(hash[sField], pField))
				{
					hash.Remove(sField);
				}
				List.RemoveAt(iIndex);
			}
			else 
			{ 
				// An index outside 0..Count-1 throws OverflowException rather than
				// ArgumentOutOfRangeException.
				throw new OverflowException("There is no index " + iIndex + ".");
			}
		}

		/// <summary>
		/// An unknown name gives null, not an exception.
		/// </summary>
		public MxField this[string name]
		{
			get 
			{
				if( hash.ContainsKey(name))
				{
					return hash[name];
				}
				else
				{
					return null;
				}
			}
		}

		public MxField this[int index]
		{
			get 
			{ 
				return List[index] as MxField; 
			}
		}	

		#endregion
	}
}
