/*
 * Keeps ColoringRule objects in a CollectionBase list that can be read by position or by key. Key
 * lookups scan the list in order, compare each rule's m_key string with CompareTo, return the
 * first match and throw MxFindObjectException when none matches. Disposal releases nothing.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
	/// <summary>
	/// List of ColoringRules
	/// </summary>
	public class ColoringRuleList : CollectionBase, IDisposable
	{
		public ColoringRuleList()
		{
		}

		private void ReleaseManagedResources()
		{
		}

		public int Add(ColoringRule pColoringRule)
		{
			return List.Add(pColoringRule);
		}

		public void Remove(int iIndex)
		{
			int iLastIndex = Count - 1;
			// Out-of-range indexes throw OverflowException here instead of reaching RemoveAt.
			if (iIndex > iLastIndex || iIndex < 0)
			{
				throw new OverflowException(ar.coe(22930));
			}
			List.RemoveAt(iIndex);
		}

		public void Insert(int index, ColoringRule value)
		{
			List.Insert(index, value);
		}

		public void SetItem(int index, ColoringRule value)
		{
			List[index] = value;
		}

		/// <summary>
		/// Same search as the string indexer; with duplicate keys the earlier rule wins.
		/// </summary>
		public ColoringRule GetItem(string sKey)
		{
			for (int i = 0; i < List.Count; i++)
			{
				ColoringRule rule = List[i] as ColoringRule;
				string sRuleKey = rule.m_key.ToString();
				if (0 == sRuleKey.CompareTo(sKey))
				{
					return rule;
				}
			}
			throw new MxFindObjectException(sKey);
		}

		public ColoringRule this[string sKey]
		{
			get
			{
				for (int i = 0; i < List.Count; i++)
				{
					ColoringRule rule = List[i] as ColoringRule;
					string sRuleKey = rule.m_key.ToString();
					if (0 == sRuleKey.CompareTo(sKey))
					{
						return rule;
					}
				}
				throw new MxFindObjectException(sKey);
			}
		}

		public ColoringRule this[int index]
		{
			get
			{
				return List[index] as ColoringRule;
			}
			set
			{
				List[index] = value;
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseManagedResources();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
