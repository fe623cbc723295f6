/*
 * Stores MappingEntry records in a CollectionBase list and finds them by index or by a linear scan
 * for an exact Key match. GetItem and the string indexer run the same loop and throw
 * MxFindObjectException when no entry matches. Remove checks bounds itself and throws
 * OverflowException.
 */
using System;
using System.Collections;

namespace Valraria.Data
{
	/// <summary>
	/// A keyed entry held by a <see cref="MappingEntryList"/>.
	/// </summary>
	internal class MappingEntry
	{
		public int Id;
		public int ParentId;
		public MappingEntry Parent;
		public string Name;
		public bool Enabled;
		public int Type;
		public string Value;
		public string Key;

		public MappingEntry()
		{
			Id = 0;
			ParentId = 0;
			Parent = null;
			Name = "";
			Enabled = false;
			Value = "";
			Type = 0;
			Key = "";
		}
	}

	/// <summary>
	/// A collection of <see cref="MappingEntry"/> objects.
	/// </summary>
	internal class MappingEntryList : CollectionBase, IDisposable
	{
		public MappingEntryList()
			: base()
		{
		}

		public int Add(MappingEntry entry)
		{
			return List.Add(entry);
		}

		public void Remove(int iIndex)
		{
			// Accepts only indexes from 0 to Count-1; with Count 3, index 3 or -1 throws.
			if ((iIndex > Count - 1) || (iIndex < 0))
				throw (new System.OverflowException("MaxVariantList:Remove>Index was outside the bounds of the array.\n"));
			else
				List.RemoveAt(iIndex);
		}

		public void Insert(int index, MappingEntry value)
		{
			List.Insert(index, value);
		}

		public void SetItem(int index, MappingEntry value)
		{
			List[index] = value;
		}

		public MappingEntry GetItem(string sKey)
		{
			for (int i = 0; i < List.Count; i++)
			{
				MappingEntry item = List[i] as MappingEntry;
				// CompareTo returns 0 only when the two strings compare equal under the current
				// culture.
				if (0 == item.Key.CompareTo(sKey))
				{
					return item;
				}
			}
			// Reached only after every entry has been checked, so when keys repeat, the first
			// match in list order is returned.
			throw new MxFindObjectException(sKey);
		}

		public MappingEntry this[string sKey]
		{
			get
			{
				for (int i = 0; i < List.Count; i++)
				{
					MappingEntry item = List[i] as MappingEntry;
					if (0 == item.Key.CompareTo(sKey))
					{
						return item;
					}
				}
				throw new MxFindObjectException(sKey);
			}
		}

		public MappingEntry this[int index]
		{
			get
			{
				return List[index] as MappingEntry;
			}
			set
			{
				List[index] = value;
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
