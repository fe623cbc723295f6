/*
 * ExcelReportLibList is a CollectionBase of ExcelReportLib items with typed add, insert and set
 * methods and a bounds-checked Remove. Both the GetItem and string-indexer lookups scan the items
 * in order, comparing each item's key text with the requested key and throwing
 * MxFindObjectException when none matches.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for ExcelReportLibList.
	/// </summary>
	public class ExcelReportLibList : CollectionBase, IDisposable
	{
		public ExcelReportLibList()
		{
		}

		public int Add(ExcelReportLib pExcelReportLib)
		{
			return List.Add(pExcelReportLib);
		}

		public void Remove(int iIndex)
		{
			// Valid indexes run from 0 to Count-1; with Count 3, an index of 3 or -1 throws
			// OverflowException.
			if (iIndex > Count - 1 || iIndex < 0)
				throw(new System.OverflowException("The CLASSNAME##List index is out of bounds"));
			else
				List.RemoveAt(iIndex);
		}

		public void Insert(int index, ExcelReportLib value) 
		{
			List.Insert(index, value);
		}

		public void SetItem(int index, ExcelReportLib value)
		{
			List[index] = value;
		}

		public ExcelReportLib GetItem(string sKey)
		{
		int		kk;
		ExcelReportLib		lpExcelReportLib=null;
		string	itemKey;

			if (List.Count > 0)
			{
				for (kk = 0; kk < List.Count; kk++)
				{	
					lpExcelReportLib = List[kk] as ExcelReportLib;
					itemKey = ((MxObject)lpExcelReportLib).c.ToString();
					// string.CompareTo compares by the current culture. The first match is
					// returned, so later items with the same key are never reached.
					if (0 == itemKey.CompareTo(sKey))
					{
						return(lpExcelReportLib);
					}
				}
			}
			// Reached on an empty list as well as when no key matches.
			throw(new MxFindObjectException(sKey));
		}

		/// <summary>
		/// Works the same way as GetItem.
		/// </summary>
		public ExcelReportLib this[string sKey]
		{
			get
			{
			int		kk;
			ExcelReportLib		lpExcelReportLib=null;
			string	itemKey;

				if (List.Count > 0)
				{
					for (kk = 0; kk < List.Count; kk++)
					{	
						lpExcelReportLib = List[kk] as ExcelReportLib;
						itemKey = ((MxObject)lpExcelReportLib).c.ToString();
						if (0 == itemKey.CompareTo(sKey))
						{
							return(lpExcelReportLib);
						}
					}
				}
				throw(new MxFindObjectException(sKey));
			}
	
		}

		public ExcelReportLib this[int index]  
		{
			get  
			{
				// An index out of range throws from the underlying list.
				return(List[index] as ExcelReportLib);
			}
			set  
			{
				List[index] = value;
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
		{
		}
		/// <summary>
		/// Dispose(true) does nothing here, so the contained items are not disposed; the call only
		/// suppresses finalization.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
