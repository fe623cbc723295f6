/*
 * Holds Lead objects in a CollectionBase list, reached by position or by key text that compares
 * equal under String.CompareTo to an item's m_key.ToString(). Dispose has no local cleanup and
 * leaves the leads alone.
 */
using System;
namespace Valraria.Data
{
	[Serializable()]
	public class LeadList : System.Collections.CollectionBase, IDisposable
	{

		public LeadList()  : base()
		{
		}

		private void DisposeEO()
		{
		}

		public int Add(Lead pLead)
		{
			return List.Add(pLead);
		}

		public void Remove(int iIndex)
		{
			// Indexes below 0, or at or past Count, raise OverflowException with the text "Invalid
			// index".
			if ((iIndex >= 0) && (iIndex <= (Count - 1)))
			{
				List.RemoveAt(iIndex);
			}
			else
			{
				throw new System.OverflowException("Invalid index");
			}
		}

		public void Insert(int index, Lead value)
		{
			List.Insert(index, value);
		}

		public void SetItem(int index, Lead value)
		{
			List[index] = value;
		}

		public Lead GetItem(string sKey)
		{
			// Returns the first lead whose key text matches; otherwise throws
			// MxFindObjectException with sKey. The string indexer repeats this search.
			Lead item = null;
			int iIndex = 0;
			while (iIndex < List.Count)
			{
				item = List[iIndex] as Lead;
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

		public Lead this[string sKey]
		{
			get
			{
				Lead item = null;
				int iIndex = 0;
				while (iIndex < List.Count)
				{
					item = List[iIndex] as Lead;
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

		public Lead this[int index]
		{
			get
			{
				return List[index] as Lead;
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
