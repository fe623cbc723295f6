/*
 * Stores Customization objects in a CollectionBase list with typed add, insert, replace and
 * remove, and looks them up by index or by key string. Key lookups walk the list from the front
 * and return the first customization whose m_key text equals the given string. They throw
 * MxFindObjectException if nothing matches.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for CustomizationList.
	/// </summary>
	public class CustomizationList :	System.Collections.CollectionBase, IDisposable
	{
		public CustomizationList()
		{
		}

		private void Reset()
		{
		}


		public int Add(Customization pCustomization) 
		{
			return List.Add(pCustomization);
		}
 
		public void Remove(int iIndex) 
		{
			// Check to see if there is a customization at the supplied index.
			if ( (iIndex > Count - 1) || (iIndex < 0) ) {
				throw new System.OverflowException("Invalid index");
			}
			else {
				List.RemoveAt(iIndex);
			}
		}

		public void Insert(int index, Customization value) 
		{ 
			List.Insert(index, value);
		}
 
		public void SetItem(int index, Customization value) 
		{ 
			List[index] = value;
		}

		public Customization GetItem(string sKey)
		{
			int i = 0;
			while (i<List.Count)
			{
				for (int j=0; j<List.Count; j+=1)
				{
					Customization customization = List[j] as Customization;
					switch (customization.m_key.ToString().CompareTo(sKey))
					{
						case 0:
							return customization;

						default:
							break;
					} // end switch
				}
				i += 1;
			}
			throw new MxFindObjectException(sKey);
		}

		public Customization this[string sKey]
		{
			get
			{
				int i = 0;
				while (i<List.Count)
				{
					for (int j=0; j<List.Count; j+=1)
					{
						Customization customization = List[j] as Customization;
						// The match uses the customization's key, so the string passed in must be
						// in the same text form that MxKey.ToString produces.
						switch (customization.m_key.ToString().CompareTo(sKey))
						{
							case 0:
								return customization;

							default:
								break;
						} // end switch
					}
					i += 1;
				}
				throw new MxFindObjectException(sKey);
			}
		}

		public Customization this[int index]  
		{
			get  
			{ 
				return List[index] as Customization; 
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
			// Dispose(true) only calls the empty Reset, so the items stay in the list, and
			// SuppressFinalize then skips finalization.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
