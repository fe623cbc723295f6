using System;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
    /// <summary>Summary description for UdfDefinitionList.</summary>
    [Serializable]
    public class UdfDefinitionList : System.Collections.CollectionBase, IDisposable
    {
        // member functions
        #region Construction/Destruction

        /// <summary>Default constructor</summary>
        public UdfDefinitionList()
        {
        }

        private void FinalRelease()
        {
        }

        #endregion

        #region Public functions

        /// <summary>Adds a new UdfDefinition object to the end of the list.</summary>
        /// <param name="pUdfDefinition">pUdfDefinition A UdfDefinition object to be added to this list.</param>
        /// <returns>Index in list at which new item is copied</returns>
        public Int32 Add(UdfDefinition pUdfDefinition)
        {
            return List.Add(pUdfDefinition);
        }

        /// <summary>Removes UdfDefinition from specified index</summary>
        /// <param name="iIndex">Index of the UdfDefinition we want to remove</param>
        public void Remove(Int32 iIndex)
        {
            // Out-of-range indexes raise OverflowException rather than the
            // ArgumentOutOfRangeException that RemoveAt itself would raise.
            if (iIndex >= 0 && iIndex <= (Count - 1))
            {
                List.RemoveAt(iIndex);
            }
            else
            {
                throw new OverflowException("Attempt to remove a UdfDefinition from a UdfDefinitionList using an index that was less than 0 or exceeded loaded items.");
            }
        }

        /// <summary>Inserts a UdfDefinition object into the list at the position specified by index</summary>
        /// <param name="index">
        /// index of the position in the list where the new item is inserted which will shift all items after it down one.
        /// </param>
        /// <param name="value">The UdfDefinition object to be inserted into the list</param>
        public void Insert(Int32 index, UdfDefinition value)
        {
            // Any index the underlying list rejects, such as a negative one or one above Count,
            // throws from there.
            List.Insert(index, value);
        }

        /// <summary>Overwrites a UdfDefinition object in the list at the position specified by the zero based index</summary>
        /// <param name="index">index of the position in the list where the new item is to be inserted</param>
        /// <param name="value">The UdfDefinition object which overwrites the item in the list at the passed-in index</param>
        public void SetItem(Int32 index, UdfDefinition value)
        {
            List[index] = value;
            return;
            ;
        }

        /// <summary>Obtains an item from the list with the specified key</summary>
        /// <param name="sKey">The key of the UdfDefinition to be obtained</param>
        /// <returns>Returns the UdfDefinition contained in the list with the specified key</returns>
        public UdfDefinition GetItem(String sKey)
        {
            UdfDefinition pFoundUdf;
            // This is a linear scan, and the first definition whose Key equals sKey wins. A null
            // sKey never compares equal, so it throws.
            for (Int32 index = 0; index < Count; index++)
            {
                pFoundUdf = this[index];
                // Key is built from type and style. A definition whose style changes after it is
                // added is found only under its new key.
                if (0 == pFoundUdf.Key.CompareTo(sKey))
                {
                    return (pFoundUdf);
                }
            }
            // A missing key throws rather than returning null.
            throw new MxFindObjectException(sKey);
            ;
        }

        #endregion

        #region Index positions

        /// <summary>Read-only indexer, returns a UdfDefinition at the passed-in string key</summary>
        public UdfDefinition this[String sKey]
        {
            get
            {
                UdfDefinition pFoundUdf;
                for (Int32 index = 0; index < Count; index++)
                {
                    pFoundUdf = this[index];
                    // Same lookup as GetItem, with the same first-match and throw-on-missing
                    // rules.
                    if (0 == pFoundUdf.Key.CompareTo(sKey))
                    {
                        return (pFoundUdf);
                    }
                }
                throw new MxFindObjectException(sKey);
                ;
            }
        }

        /// <summary>Indexer, used to set or get a UdfDefinition based on the passed-in zero based index</summary>
        public UdfDefinition this[Int32 index]
        {
            get
            {
                // Items that are not UdfDefinition come back as null because of the "as" cast.
                return (List[index] as UdfDefinition);
            }
            set
            {
                List[index] = value;
            }
        }
        #endregion

        #region IDisposable
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            if (disposing)
            {
                FinalRelease();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion


    } // End of class UdfDefinitionList
}
