/*
 * Keeps CustomIndependent objects in a CollectionBase list with typed add, insert and index
 * access, plus lookup by the key string each item builds in UpdateObjectKey. Dispose leaves the
 * items themselves undisposed, since ReleaseItems is empty.
 */
using System;
using System.Collections;
using Valraria;


namespace Valraria.Data
{
	/// <summary>
	/// The Valraria CustomIndependentList Collection.
	/// </summary>
	//--------------------------------------------------------------------
	public class CustomIndependentList : CollectionBase, System.IDisposable
	//--------------------------------------------------------------------
	{
		//--------------------------------------------------------------------
		public
		CustomIndependentList()
		//--------------------------------------------------------------------
		{
		}
		//--------------------------------------------------------------------
		private void ReleaseItems()
		//--------------------------------------------------------------------
		{
		}
		//--------------------------------------------------------------------
		public int Add(CustomIndependent pCustomIndependent)
		//--------------------------------------------------------------------
		{
			return List.Add(pCustomIndependent);
		}
		//--------------------------------------------------------------------
		public void Remove(int iIndex)
		//--------------------------------------------------------------------
		{
			// The loop body runs at most once. An index from 0 to Count - 1 is removed and the
			// method returns. A negative index breaks out of the loop, and an index at or past
			// Count skips it, so both reach the OverflowException. Example: with 3 items, both 3
			// and -1 throw.
			for (int index = iIndex; index <= Count - 1; index += 1)
			{
				if (iIndex < 0)
					break;
				List.RemoveAt(iIndex);
				return;
			}
			throw new System.OverflowException(StringLookup.coe(22930));
		}
		//--------------------------------------------------------------------
		public void Insert(int index, CustomIndependent value)
		//--------------------------------------------------------------------
		{
			List.Insert(index, value);
		}
		//--------------------------------------------------------------------
		public void SetItem(int index, CustomIndependent value)
		//--------------------------------------------------------------------
		{
			List[index] = value;
		}
		//--------------------------------------------------------------------
		public CustomIndependent GetItem(string sKey)
		//--------------------------------------------------------------------
		{
			// A linear search that returns the first item whose key string equals sKey by
			// String.CompareTo. It throws MxFindObjectException when none matches instead of
			// returning null.
			for (int index = 0; index < List.Count; index += 1)
			{
				CustomIndependent obj = List[index] as CustomIndependent;
				if (0 == obj.m_key.ToString().CompareTo(sKey))
					return obj;
			}
			throw new MxFindObjectException(sKey);
		}
		//--------------------------------------------------------------------
		public CustomIndependent this[string sKey]
		//--------------------------------------------------------------------
		{
			get
			{
				CustomIndependent item = GetItem(sKey);
				return item;
			}
		}
		//--------------------------------------------------------------------
		public CustomIndependent this[int index]
		//--------------------------------------------------------------------
		{
			get
			{
				return List[index] as CustomIndependent;
			}
			set
			{
				List[index] = value;
			}
		}
		//--------------------------------------------------------------------
		protected virtual void Dispose(bool disposing)
		//--------------------------------------------------------------------
		{
			if (disposing)
			{
				ReleaseItems();
			}
		}
		//--------------------------------------------------------------------
		public void Dispose()
		//--------------------------------------------------------------------
		{
			// SuppressFinalize completes the usual dispose pattern, and the class defines no
			// finalizer of its own.
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
