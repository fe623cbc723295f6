/*
 * Holds address-book entries in an untyped CollectionBase list and adds typed add, insert, replace
 * and remove by position, plus lookup by key string. A key lookup walks the list in order and
 * compares each entry's m_key text with the given string. With duplicate keys the first match
 * wins, and a miss throws MxFindObjectException. GetItem and the string indexer run the same
 * search.
 */
using System;
using System.Collections;

namespace Valraria.Data
{
    [Serializable]
    public class AbEntryList : CollectionBase, IDisposable
    {
    //  methods
        public int Add(AbEntry pAbEntry)
        {
            return base.List.Add(pAbEntry);
        }

        /// <summary>
        /// Valid indexes run from 0 to Count-1. Anything outside that range throws
        /// OverflowException instead of reaching RemoveAt, and on an empty list that is every
        /// index.
        /// </summary>
        public void Remove(int iIndex)
        {
            if (iIndex<0 || iIndex>Count-1)
                throw new System.OverflowException(ar.coe(22930));
            else
                List.RemoveAt(iIndex);
        }

        public void Insert(int index,AbEntry value)
        {
            List.Insert (index,value);
        }

        public void SetItem(int index,AbEntry value)
        {
            List[index]=value;
        }

        public AbEntry GetItem(string sKey)
        {
            int i;
            AbEntry pAbEntry;
            for ( i=0; (i<List.Count); i++)
            {
                if (List[i] is AbEntry)
                    pAbEntry = (AbEntry) List[i];
                else
                    pAbEntry = null;

                // string.CompareTo uses the current culture's comparison, so 0 means the strings
                // are equal under culture rules.
                if ( 0 == pAbEntry.m_key.ToString().CompareTo( sKey) )
                    return pAbEntry;
            }

            throw new MxFindObjectException( sKey);
        }


    //  properties
        public AbEntry this[string sKey]
        {
            get 
            { 
                int i;
                AbEntry pAbEntry;
                for ( i=0; (i<List.Count); i++)
                {
                    if (List[i] is AbEntry)
                        pAbEntry = (AbEntry) List[i];
                    else
                        pAbEntry = null;

                    if ( 0 == pAbEntry.m_key.ToString().CompareTo( sKey) )
                        return pAbEntry;
                }

                throw new MxFindObjectException( sKey);
            } // get
        }

        public AbEntry this[int index]
        {
            // The 'as' cast returns null rather than throwing when the stored item is not an
            // AbEntry; an index out of range still throws.
            get { return ( List[index] as AbEntry); } // get
            set { List[index] = value;              } // set
        }

    #region IDisposable Members
        /// <summary>
        /// Releases nothing here. Dispose() calls it with true and then suppresses finalization;
        /// subclasses can override it.
        /// </summary>
        protected virtual void Dispose( bool bDispose)
        {
        }

        public void Dispose()
        {
            Dispose( true);
            GC.SuppressFinalize( this);
        }

        #endregion
    }
}
