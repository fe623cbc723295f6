using System;
using System.Collections;

namespace Valraria.Data
{
	/// <summary>
	/// A collection of <see cref="ImportMappingOpportunity"/> objects.
	/// </summary>
	[Serializable]
	public class ImportMappingOpportunityList : CollectionBase, IDisposable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ImportMappingOpportunityList"/> class.
		/// </summary>
		public ImportMappingOpportunityList()
			: base()
		{
		}

		/// <summary>
		/// Adds an <see cref="ImportMappingOpportunity"/> object to the collection.
		/// </summary>
		public int Add(ImportMappingOpportunity pImportMappingOpportunity)
		{
			return List.Add(pImportMappingOpportunity);
		}

		/// <summary>
		/// Removes the <see cref="ImportMappingOpportunity"/> object at the supplied index from the collection.
		/// </summary>
		public void Remove(int iIndex)
		{
			// Check to see if there is an item at the supplied index.
			if ((iIndex > Count - 1) || (iIndex < 0))
				throw (new System.OverflowException("MaxVariantList:Remove>Index was outside the bounds of the array.\n"));
			else
				List.RemoveAt(iIndex);
		}

		/// <summary>
		/// Inserts an <see cref="ImportMappingOpportunity"/> object into the collection.
		/// </summary>
		public void Insert(int index, ImportMappingOpportunity value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Sets an <see cref="ImportMappingOpportunity"/> object in the collection.
		/// </summary>
		public void SetItem(int index, ImportMappingOpportunity value)
		{
			List[index] = value;
		}

		/// <summary>
		/// Returns the <see cref="ImportMappingOpportunity"/> object with the supplied <paramref name="sKey"/>.
		/// </summary>
		/// <param name="sKey">Key of the object to be returned.</param>
		public ImportMappingOpportunity GetItem(string sKey)
		{
			// Entries that are not ImportMappingOpportunity are skipped, not treated as errors.
			for (int i = 0; i < List.Count; i++)
			{
				ImportMappingOpportunity item = List[i] as ImportMappingOpportunity;
				if (item != null)
				{
					// Comparison is ordinal-by-culture CompareTo, so keys must match exactly
					// including case; the first match wins when keys repeat.
					if (0 == (item.m_key.ToString().CompareTo(sKey)))
					{
						return item;
					}
				}
			}
			// A missing key throws rather than returning null, so callers must catch
			// MxFindObjectException or check existence first.
			throw new MxFindObjectException(sKey);
		}

		/// <summary>
		/// Overloaded read only indexer that returns the <see cref="ImportMappingOpportunity"/> object with the supplied <paramref name="sKey"/>.
		/// </summary>
		public ImportMappingOpportunity this[string sKey]
		{
			get
			{
				// Same linear search as GetItem: cost grows with list size and a missing key
				// throws.
				for (int i = 0; i < List.Count; i++)
				{
					ImportMappingOpportunity item = List[i] as ImportMappingOpportunity;
					if (item != null)
					{
						if (0 == (item.m_key.ToString().CompareTo(sKey)))
						{
							return item;
						}
					}
				}
				throw new MxFindObjectException(sKey);
			}
		}

		#region Dispose

		/// <summary>
		/// Releases the unmanaged resources and disposes of the managed resources.
		/// </summary>
		/// <param name="disposing">When <see langword="true"/>, releases both managed and unmanaged resources; 
		/// When <see langword="false"/> releases only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
			}
		}

		/// <summary>
		/// Releases the unmanaged resources and disposes of the managed resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// No finalizer is declared here, but suppression keeps derived types with one from
			// running it twice.
			GC.SuppressFinalize(this);
		}
		#endregion

		/// <summary>
		/// Overloaded indexer that returns the <see cref="ImportMappingOpportunity"/> object at the supplied <paramref name="index"/>.
		/// </summary>
		public ImportMappingOpportunity this[int index]
		{
			get
			{
				// Returns null if the slot holds another type; an out-of-range index throws from
				// the underlying list.
				return List[index] as ImportMappingOpportunity;
			}
			set
			{
				List[index] = value;
			}
		}
	}
}
