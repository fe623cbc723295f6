using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Valraria.Data
{
    /// <summary>
    /// The Valraria.Data.OptionList class describes the available options for select-lists fields like i.e the contact country field
    /// </summary>
    [Serializable]
    public class OptionList : System.Collections.CollectionBase, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the OptionList.
        /// </summary>
        public OptionList()
        {
        }

        /// <summary>
        /// Free other resources owned by the object
        /// </summary>
        private void FreeResources()
        {
        }

        /// <summary>
        /// Add a option to the list-collection
        /// </summary>
        /// <param name="pOption">The <see cref="Valraria.Data.Option"/> which should be added</param>
        /// <returns>The zero-based index of the added object in the collection</returns>
        public int Add(Option pOption)
        {
            // No duplicate check: two options with the same key can coexist, and key lookups then
            // return the first one.
            return this.List.Add(pOption);
        }

        /// <summary>
        /// Removes the specified option from the list
        /// </summary>
        /// <param name="iIndex">The zero based index of the <see cref="Valraria.Data.Option">Option</see> in the collection</param>
        public void Remove(int iIndex)
        {
            // Valid indexes run from 0 to Count - 1; an empty list rejects every index.
            if (iIndex <= this.Count - 1 && iIndex >= 0)
            {
                this.List.RemoveAt(iIndex);
            }
            else
            {
                // Out-of-range indexes raise OverflowException here, whereas Insert, SetItem and
                // the indexer raise the exceptions of the underlying list.
                throw (new OverflowException("Item not found"));
            }
        }

        /// <summary>
        /// Insert an object at index
        /// </summary>
        public void Insert(int index, Option value)
        {
            this.List.Insert(index, value);
        }

        /// <summary>
        /// Establishes a new object at index
        /// </summary>
        /// <param name="index">The zero based index of the <see cref="Valraria.Data.Option">Option</see> in the collection</param>
        /// <param name="value">The new <see cref="Valraria.Data.Option">Option</see></param>
        public void SetItem(int index, Option value)
        {
            this.List[index] = value;
        }

        /// <summary>
        /// Returns a <see cref="Valraria.Data.Option"/> from the list-collection identified by the sKey parameter
        /// </summary>
        /// <param name="sKey">The key which identifies the <see cref="Valraria.Data.Option"/> to retireve</param>
        public Option this[string sKey]
        {
            get
            {
                // Linear search in list order; the first match wins.
                for (int iOption = 0; iOption < this.List.Count; iOption++)
                {
                    Option pOption = this.List[iOption] as Option;
                    // Compares the key's string form with a culture-sensitive CompareTo, and
                    // assumes every entry is a non-null Option.
                    if (0 == pOption.m_key.ToString().CompareTo(sKey))
                    {
                        return pOption;
                    }
                }
                // A missing key throws instead of returning null, so callers must catch or check
                // beforehand.
                throw (new MxFindObjectException(sKey));
            }
        }

        /// <summary>
        /// Returns the <see cref="Valraria.Data.Option">Option</see> at the specified index from the collection
        /// </summary>
        /// <param name="index">The zero based index of the <see cref="Valraria.Data.Option">Option</see> in the collection</param>
        public Option this[int index]
        {
            get
            {
                return this.List[index] as Option;
            }
            set
            {
                this.List[index] = value;
            }
        }

        /// <summary>
        /// Retrieves the <see cref="Valraria.Data.Option">Option</see> for the given display value (language dependent)
        /// </summary>
        public Option ItemWithDisplayValue(string sDisplayValue)
        {
            for (int iOption = 0; iOption < this.List.Count; iOption++)
            {
                Option pOption = this.List[iOption] as Option;
                // Display values are language dependent, so this lookup only matches text in the
                // language the list was loaded in.
                if (0 == pOption.m_sDisplayVal.CompareTo(sDisplayValue))
                {
                    return pOption;
                }
            }
            throw (new MxFindObjectException(sDisplayValue));
        }

        /// <summary>
        /// Retrieves the <see cref="Valraria.Data.Option">Option</see> for the given field value (language independant)
        /// </summary>
        public Option ItemWithFieldValue(string sFieldValue)
        {
            for (int iOption = 0; iOption < this.List.Count; iOption++)
            {
                Option pOption = this.List[iOption] as Option;
                // Field values are language independent, which makes this the lookup to use for
                // stored values.
                if (0 == pOption.m_sFieldVal.CompareTo(sFieldValue))
                {
                    return pOption;
                }
            }
            throw (new MxFindObjectException(sFieldValue));
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.FreeResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The list has no finalizer, so suppressing finalization changes nothing for the
            // contained options, which are not disposed here.
            System.GC.SuppressFinalize(this);
        }
    }
}
