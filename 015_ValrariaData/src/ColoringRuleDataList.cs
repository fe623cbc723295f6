/*
 * Keeps ColoringRuleData objects in a CollectionBase list, reachable by position or by the key
 * string each item carries, and disposes through the IDisposable pattern.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Valraria.Data
{
	public class ColoringRuleDataList : CollectionBase, IDisposable
	{
		private void Dispose_Members ()
		{
		}

		public ColoringRuleDataList () : base()
		{
		}

		public int Add (ColoringRuleData pColoringRuleData)
		{
			return List.Add (pColoringRuleData);
		}

		public void Remove (int iIndex)
		{
			// Valid indexes run from 0 to Count - 1. Any other index, such as 3 in a list of
			// three, throws OverflowException rather than the list's own exception.
			if (iIndex <= Count - 1 && iIndex >= 0)
			{
				List.RemoveAt (iIndex);
			}
			else
			{
				throw new OverflowException ("Index out of range");
			}
		}

		public void Insert (int index, ColoringRuleData value)
		{
			List.Insert (index, value);
		}

		public void SetItem (int index, ColoringRuleData value)
		{
			List [index] = value;
		}

		public ColoringRuleData GetItem (string sKey)
		{
			// Linear search that compares each item's key with string.CompareTo and returns the
			// first match. If nothing matches, it throws MxFindObjectException.
			for (int i = 0; i < List.Count; i++)
			{
				ColoringRuleData coloringRuleData = List [i] as ColoringRuleData;
				if (0 == coloringRuleData.m_key.ToString ().CompareTo (sKey))
				{
					return coloringRuleData;
				}
			}
			throw new MxFindObjectException (sKey);
		}

		public ColoringRuleData this [string sKey] => GetItem (sKey);

		public ColoringRuleData this [int index]
		{
			get => List [index] as ColoringRuleData;
			set => List [index] = value;
		}

		protected virtual void Dispose ([MarshalAs (UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Dispose_Members ();
			}
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}
	}
}
