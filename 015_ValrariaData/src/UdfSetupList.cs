using System;
using System.Collections;

namespace Valraria.Data
{
	/// <summary>
	/// A collection that stores 'UdfSetup' objects.
	/// </summary>
	[Serializable()]
	public class UdfSetupList : CollectionBase, IDisposable
	{
		//------------------------------------------------------------------------------
		//------------------------------------------------------------------------------
		public UdfSetupList()
		{
			// UdfSetupList
			/////////////////////////////
			/////////////////////////////
			/////////////////////////////
		}

		private void ReleaseResources()
		{
		}

		/// <summary>
		/// Add a UdfSetup to the collection
		/// </summary>
		public Int32 Add(UdfSetup pUdfSetup)
		{
			return List.Add(pUdfSetup);
		}

		/// <summary>
		/// Remove a UdfSetup from the collection
		/// </summary>
		public void Remove(Int32 iIndex)
		{
			// An index outside 0 to Count - 1 throws OverflowException here rather than the range
			// exception that CollectionBase would raise.
			if ((iIndex >= 0) && (iIndex <= Count - 1))
				List.RemoveAt(iIndex);
			else
				throw new OverflowException(ar.coe(22930));
		}

		/// <summary>
		/// Insert
		/// </summary>
		public void Insert(Int32 index, UdfSetup value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Set item
		/// </summary>
		public void SetItem(Int32 index, UdfSetup value)
		{
			List[index] = value;
		}

		/// <summary>
		/// Searches based on specified property.
		/// </summary>

		public UdfSetup GetItem(string sKey)
		{
			// This is a linear, ordinal, case-sensitive search on m_key.ToString(). When keys
			// repeat, the first match wins.
			for (Int32 i = 0; i < List.Count; ++i)
				if (0==((UdfSetup)List[i]).m_key.ToString().CompareTo(sKey))
					return (UdfSetup)List[i];
			// A missing key throws rather than returning null, so callers must catch the exception
			// or know the key is present.
			throw new MxFindObjectException(sKey);
		}

		/// <summary>
		/// Searches based on specified property.
		/// </summary>

		public UdfSetup this[string sKey]
		{
			get
			{
				// This indexer runs the same search as GetItem and throws the same way when the
				// key is not found.
				for (Int32 i = 0; i < List.Count; ++i)
					if (0==((UdfSetup)List[i]).m_key.ToString().CompareTo(sKey))
						return (UdfSetup)List[i];
				throw new MxFindObjectException(sKey);
			}
		}

		/// <summary>
		/// This indexer is so we can reference the UdfSetup in the collection by position
		/// </summary>
		public UdfSetup this[int index] 
		{
			get { return ((UdfSetup)List[index]); } 
			set { List[index] = value; }
		}

		protected virtual void Dispose(bool disposing)
		{ 
			if (disposing)
				ReleaseResources();
		}
		
		/// <summary>
		/// The finalizer is suppressed after the resources are released, following the standard
		/// dispose pattern.
		/// </summary>
		public void Dispose()
		{ 
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
