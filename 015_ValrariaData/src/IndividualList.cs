/*
 * Holds Individual objects in an untyped CollectionBase list and adds typed add, insert, replace
 * and remove by position, plus lookup by key string. A key lookup walks the list from the start
 * and returns the first Individual whose m_key text compares equal to the given string. When
 * nothing matches it throws MxFindObjectException. GetItem and the string indexer run the same
 * search.
 */
using System;
using System.Collections;

namespace Valraria.Data
{
    public class IndividualList : CollectionBase, IDisposable
    {
    //  methods
        public int Add(Individual pIndividual)
        {
            return List.Add(pIndividual);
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

        public void Insert(int index,Individual value)
        {
            List.Insert (index,value);
        }

        public void SetItem(int index,Individual value)
        {
            List[index]=value;
        }

        public Individual GetItem(string sKey)
        {
            int i;
            Individual pIndividual;
            for ( i=0; (i<List.Count); i++)
            {
                if (List[i] is Individual)
                    pIndividual = (Individual) List[i];
                else
                    pIndividual = null;

                // string.CompareTo uses the current culture's comparison, so 0 means the strings
                // are equal under culture rules. For an Individual the key looks like "120@3", as
                // built by BuildKey.
                if ( 0 == pIndividual.m_key.ToString().CompareTo( sKey) )
                    return pIndividual;
            }

            throw new MxFindObjectException( sKey);
        }


    //  properties
        public Individual this[string sKey]
        {
            get 
            { 
                int i;
                Individual pIndividual;
                for ( i=0; (i<List.Count); i++)
                {
                    if (List[i] is Individual)
                        pIndividual = (Individual) List[i];
                    else
                        pIndividual = null;

                    if ( 0 == pIndividual.m_key.ToString().CompareTo( sKey) )
                        return pIndividual;
                }

                throw new MxFindObjectException( sKey);
            } // get
        }

        public Individual this[int index]
        {
            // The 'as' cast returns null rather than throwing when the stored item is not an
            // Individual; an index out of range still throws.
            get { return ( List[index] as Individual); } // get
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
