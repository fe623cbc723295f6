/*
 * A collection of SearchCatalog objects that can be looked up either by position or by key string.
 * Lookup by key scans the list in order and compares each entry's m_key text with the requested
 * key. If no entry matches, the lookup throws MxFindObjectException. Dispose holds no resources
 * and only suppresses finalization.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using MaxUtil;

namespace Valraria.Data
{
    public class SearchCatalogList : System.Collections.CollectionBase , IDisposable
    {			
        public SearchCatalogList()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public int Add(SearchCatalog pSearchCatalog)
        {
            // Returns the index of the new entry, which equals Count before the add.
            return List.Add(pSearchCatalog);
        }

        public void Remove(int iIndex)
        {
            // Valid indices run from 0 to Count-1, so with Count 3 an index of 3 throws here
            // before RemoveAt is reached.
            if (iIndex > Count - 1 || iIndex < 0)
                throw (new System.OverflowException("Value must be between 0 and List.Count - 1."));
            else
                List.RemoveAt(iIndex);
        }

        public void Insert(int index, SearchCatalog value)
        {
            List.Insert(index, value);
        }

        public void SetItem(int index, SearchCatalog value)
        {
            List[index] = value;
        }

        public SearchCatalog GetItem(string sKey)
        {
            for (int i = 0; i < List.Count; i++)
            {
                SearchCatalog oCatalog = (SearchCatalog)List[i];
                // CompareTo returning 0 means the strings are equal under the current culture's
                // comparison; with duplicate keys the earliest entry wins.
                if (0 == oCatalog.m_key.ToString().CompareTo(sKey))
                    return oCatalog;
            }
            throw (new MxFindObjectException(sKey));
        }

        public SearchCatalog this[string sKey]
        {
            get
            {
                for (int i = 0; i < List.Count; i++)
                {
                    SearchCatalog oCatalog = (SearchCatalog)List[i];
                    if (0 == oCatalog.m_key.ToString().CompareTo(sKey))
                        return oCatalog;
                }
                // Same scan as GetItem, so a missing key throws instead of returning null.
                throw (new MxFindObjectException(sKey));
            }
        }

        public SearchCatalog this[int index]
        {
            get
            {
                // The as-cast yields null rather than throwing if the slot holds some other type.
                return List[index] as SearchCatalog;
            }
            set
            {
                List[index] = value;
            }
        }
    }
}
