/*
 * Collects CustomizationString objects in a CollectionBase list and offers typed access by
 * position and by key string. Each string's key is built from its resource id. GetItem and
 * this[string] return the first entry whose key text equals sKey, and throw MxFindObjectException
 * otherwise.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for CustomizationStringList.
	/// </summary>
	public class CustomizationStringList :	System.Collections.CollectionBase, IDisposable
	{
		public CustomizationStringList()
		{
		}

		private void Reset()
		{
		}


		public int Add(CustomizationString pCustomizationString) 
		{
			return List.Add(pCustomizationString);
		}
 
		public void Remove(int iIndex) 
		{
			// Check to see if there is a customizationstring at the supplied index.
			if ( (iIndex > Count - 1) || (iIndex < 0) ) {
				// Out-of-range indexes, such as 5 in a list of 5, raise OverflowException; Insert
				// and SetItem leave range checks to the underlying list.
				throw new System.OverflowException("Invalid index");
			}
			else {
				List.RemoveAt(iIndex);
			}
		}

		public void Insert(int index, CustomizationString value) 
		{ 
			List.Insert(index, value);
		}
 
		public void SetItem(int index, CustomizationString value) 
		{ 
			List[index] = value;
		}

		public CustomizationString GetItem(string sKey)
		{
			int i = 0;
			while (i<List.Count)
			{
				for (int j=0; j<List.Count; j+=1)
				{
					CustomizationString customizationString = List[j] as CustomizationString;
					// The first match in list order wins, so a key lookup never returns a later
					// entry that shares the same resource id.
					switch (customizationString.m_key.ToString().CompareTo(sKey))
					{
						case 0:
							return customizationString;

						default:
							break;
					} // end switch
				}
				i += 1;
			}
			throw new MxFindObjectException(sKey);
		}

		public CustomizationString this[string sKey]
		{
			get
			{
				int i = 0;
				while (i<List.Count)
				{
					for (int j=0; j<List.Count; j+=1)
					{
						CustomizationString customizationString = List[j] as CustomizationString;
						switch (customizationString.m_key.ToString().CompareTo(sKey))
						{
							case 0:
								return customizationString;

							default:
								break;
						} // end switch
					}
					i += 1;
				}
				throw new MxFindObjectException(sKey);
			}
		}

		public CustomizationString this[int index]  
		{
			get  
			{ 
				return List[index] as CustomizationString; 
			}
			set  
			{ 
				List[index] = value; 
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			switch (disposing)
			{
				case true:
					this.Reset();
					break;

				default:
					break;
			}
		}



		/// <summary>
		/// Dispose method
		/// </summary>
		public void Dispose()
		{
			// Dispose(true) runs the empty Reset and keeps the entries in the list, and
			// GC.SuppressFinalize follows so no finalizer runs for this object.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
