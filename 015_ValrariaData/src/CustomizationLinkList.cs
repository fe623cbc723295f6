/*
 * Keeps CustomizationLink objects in a CollectionBase list and finds them by position or by key
 * string. GetItem and the string indexer scan the list in order and return the first link whose
 * key string matches. If nothing matches, including when the list is empty, they throw
 * MxFindObjectException.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for CustomizationLinkList.
	/// </summary>
	public class CustomizationLinkList :	System.Collections.CollectionBase, IDisposable
	{
		public CustomizationLinkList()
		{
		}

		private void Reset()
		{
		}


		public int Add(CustomizationLink pCustomizationLink) 
		{
			return List.Add(pCustomizationLink);
		}
 
		public void Remove(int iIndex) 
		{
			// Check to see if there is a customizationlink at the supplied index.
			if ( (iIndex > Count - 1) || (iIndex < 0) ) {
				throw new System.OverflowException("Invalid index");
			}
			else {
				List.RemoveAt(iIndex);
			}
		}

		public void Insert(int index, CustomizationLink value) 
		{ 
			List.Insert(index, value);
		}
 
		public void SetItem(int index, CustomizationLink value) 
		{ 
			List[index] = value;
		}

		public CustomizationLink GetItem(string sKey)
		{
			int i = 0;
			while (i<List.Count)
			{
				for (int j=0; j<List.Count; j+=1)
				{
					CustomizationLink customizationLink = List[j] as CustomizationLink;
					// CompareTo returns 0 only when the link's key string and sKey compare equal,
					// and that ends the search with this link.
					switch (customizationLink.m_key.ToString().CompareTo(sKey))
					{
						case 0:
							return customizationLink;

						default:
							break;
					} // end switch
				}
				i += 1;
			}
			throw new MxFindObjectException(sKey);
		}

		public CustomizationLink this[string sKey]
		{
			get
			{
				int i = 0;
				while (i<List.Count)
				{
					for (int j=0; j<List.Count; j+=1)
					{
						CustomizationLink customizationLink = List[j] as CustomizationLink;
						switch (customizationLink.m_key.ToString().CompareTo(sKey))
						{
							case 0:
								return customizationLink;

							default:
								break;
						} // end switch
					}
					i += 1;
				}
				throw new MxFindObjectException(sKey);
			}
		}

		public CustomizationLink this[int index]  
		{
			get  
			{ 
				return List[index] as CustomizationLink; 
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
					// Reset holds no state to clear, so disposing leaves the stored links in the
					// list.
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
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
