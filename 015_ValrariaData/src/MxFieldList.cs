using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security;

namespace Valraria.Data
{
	/// <summary>
	/// Typed collection of fields that are looked up by position or by each field's Key.
	/// </summary>
	public class MxFieldList
    : System.Collections.CollectionBase, IDisposable
	{
		public MxFieldList()
		{
		}

		// Destructor
        private void Destruct()
        {
        }

        // IList implementation.
		public int Add(MxField pMxField)
        {
			// Add an object to the collection, at the end.
			return(List.Add((object)pMxField));
		}
		/// <summary>
		/// Out-of-range indexes throw OverflowException rather than the list's usual
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void Remove(int iIndex)
        {
			// Check to see if there is an item at the supplied index.
			if (iIndex > Count - 1 || iIndex < 0)
            {
				throw new System.OverflowException("The index was out of range.");
			}
			List.RemoveAt(iIndex);
		}
		public void Insert(int index, MxField value)
        {
			List.Insert(index, value);
		}
        public void SetItem(int index, MxField value)
        {
            List[index] = value;
        }
        /// <summary>
        /// Returns the first field whose Key matches exactly and throws MxFindObjectException when
        /// none does. Duplicate keys are never reachable by this lookup beyond the first.
        /// </summary>
        public MxField GetItem(string sKey)
        {
			for (int i = 0; i < List.Count; ++i)
            {
				MxField item = List[i] as MxField;
				if (0 == item.Key.CompareTo(sKey))
                {
					return item;
				}
			}
			throw new MxFindObjectException(sKey);
		}
        public MxField this[string sKey]
        {
			get
            {
				for (int i = 0; i < List.Count; ++i)
                {
					MxField item = List[i] as MxField;
					if (0 == item.Key.CompareTo(sKey))
                    {
						return item;
					}
				}
				throw new MxFindObjectException(sKey);
			}
		}
        public MxField this[int index]
        {
            get { return List[index] as MxField; }
            set { List[index] = value; }
        }

		//! IDisposable implementation.
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
			if (disposing)
				Destruct();
		}

		//! IDisposable Dispose() implementation.
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	    // Constants the callers use: each holds its own name.
	    internal const int FIELDLIST_EXTENDED = 1000;
	}
}
