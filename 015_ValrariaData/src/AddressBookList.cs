/*
 * Holds AddressBook objects in a CollectionBase list, read by position or found by key text, which
 * must compare equal under String.CompareTo to an item's m_key.ToString(). ReadAddressBookList in
 * GlobalAccess fills one of these lists. Dispose has no local cleanup and leaves the books it
 * holds alone.
 */
using System;
namespace Valraria.Data
{
	[Serializable()]
	public class AddressBookList : System.Collections.CollectionBase, IDisposable
	{
		public AddressBookList()  : base()
		{
		}

		private void DisposeEO()
		{
		}

		public int Add(AddressBook pAddressBook)
		{
			return List.Add(pAddressBook);
		}

		/// <summary>
		/// Indexes below 0, or at or past Count, raise OverflowException with the text "Invalid
		/// index".
		/// </summary>
		public void Remove(int iIndex)
		{
			if ((iIndex >= 0) && (iIndex <= (Count - 1)))
			{
				List.RemoveAt(iIndex);
			}
			else
			{
				throw new System.OverflowException("Invalid index");
			}
		}

		public void Insert(int index, AddressBook value)
		{
			List.Insert(index, value);
		}

		public void SetItem(int index, AddressBook value)
		{
			List[index] = value;
		}

		/// <summary>
		/// Scans from the front and returns the first match. If nothing matches, the loop ends at
		/// Count and MxFindObjectException carries the missing key. The string indexer below
		/// repeats this search.
		/// </summary>
		public AddressBook GetItem(string sKey)
		{
			AddressBook item = null;
			int iIndex = 0;
			while (iIndex < List.Count)
			{
				item = List[iIndex] as AddressBook;
				if (0 == item.m_key.ToString().CompareTo(sKey))
				{
					break;
				}
				iIndex++;
			}
			if (iIndex >= List.Count)
			{
				throw new MxFindObjectException(sKey);
			}
			return item;
		}

		public AddressBook this[string sKey]
		{
			get
			{
				AddressBook item = null;
				int iIndex = 0;
				while (iIndex < List.Count)
				{
					item = List[iIndex] as AddressBook;
					if (0 == item.m_key.ToString().CompareTo(sKey))
					{
						break;
					}
					iIndex++;
				}
				if (iIndex >= List.Count)
				{
					throw new MxFindObjectException(sKey);
				}
				return item;
			}
		}

		public AddressBook this[int index]
		{
			get
			{
				return List[index] as AddressBook;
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
				DisposeEO();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
