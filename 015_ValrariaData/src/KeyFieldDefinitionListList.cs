/*
 * KeyFieldDefinitionListList is a typed CollectionBase of KeyFieldDefinitionList items that can be
 * added, inserted or replaced by position and found by key. Key lookups scan in order and return
 * the first item whose m_key text compares equal to the given string, throwing
 * MxFindObjectException when none matches.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security;

namespace Valraria.Data
{
    [Serializable()]
    public class KeyFieldDefinitionListList
    : System.Collections.CollectionBase, IDisposable
    {
        public KeyFieldDefinitionListList()
        {
        }

        // Destructor
        private void Destruct()
        {
        }

        // IList implementation.
        public int Add(KeyFieldDefinitionList pKeyFieldDefinitionList)
        {
            // Add an object to the collection, at the end.
            return (List.Add((object)pKeyFieldDefinitionList));
        }
        public void Remove(int iIndex)
        {
            // Check to see if there is an item at the supplied index.
            if (iIndex > Count - 1 || iIndex < 0)
            {
                // Remove checks the index itself and throws OverflowException, instead of the
                // ArgumentOutOfRangeException that RemoveAt would raise.
                throw new System.OverflowException("The index was out of range.");
            }
            List.RemoveAt(iIndex);
        }
        public void Insert(int index, KeyFieldDefinitionList value)
        {
            List.Insert(index, value);
        }
        public void SetItem(int index, KeyFieldDefinitionList value)
        {
            List[index] = value;
        }
        public KeyFieldDefinitionList GetItem(string sKey)
        {
            for (int i = 0; i < List.Count; ++i)
            {
                KeyFieldDefinitionList item = List[i] as KeyFieldDefinitionList;
                // string.CompareTo is culture-sensitive, so key equality here follows the current
                // culture. GetItem and the string indexer run this same scan.
                if (0 == item.m_key.ToString().CompareTo(sKey))
                {
                    return item;
                }
            }
            throw new MxFindObjectException(sKey);
        }
        public KeyFieldDefinitionList this[string sKey]
        {
            get
            {
                for (int i = 0; i < List.Count; ++i)
                {
                    KeyFieldDefinitionList item = List[i] as KeyFieldDefinitionList;
                    if (0 == item.m_key.ToString().CompareTo(sKey))
                    {
                        return item;
                    }
                }
                throw new MxFindObjectException(sKey);
            }
        }
        public KeyFieldDefinitionList this[int index]
        {
            // The int indexer casts with as, so an item of another type reads as null.
            get { return List[index] as KeyFieldDefinitionList; }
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
    }
}
