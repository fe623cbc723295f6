using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Valraria.Data
{
    /// <summary>
    /// The Valraria.RightList class describes a list of <see cref="Valraria.Data.Right">Rights</see> or objects inheriting from it stored in a collection
    /// </summary>
    [Serializable]
    public class RightList : System.Collections.CollectionBase, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the RightList.
        /// </summary>
        public RightList()
        {
        }

        /// <summary>
        /// Free other resources owned by the object
        /// </summary>
        private void FreeResources()
        {
        }

        /// <summary>
        /// Add a <see cref="Valraria.Data.Right">Right</see> to the list-collection
        /// </summary>
        /// <param name="pRight">The <see cref="Valraria.Data.Right">Right</see> to add</param>
        public int Add(Right pRight)
        {
            // Duplicates are not checked; key lookups return the earliest matching entry.
            return this.List.Add(pRight);
        }

        /// <summary>
        /// Removes a <see cref="Valraria.Data.Right">Right</see> from the list-collection
        /// </summary>
        /// <param name="iIndex">The zero based index of the <see cref="Valraria.Data.Right">Right</see> to remove</param>
        public void Remove(int iIndex)
        {
            // The same bounds rule as OptionList: indexes 0 to Count - 1, and anything else throws
            // OverflowException.
            if (iIndex <= this.Count - 1 && iIndex >= 0)
            {
                this.List.RemoveAt(iIndex);
            }
            else
            {
                throw (new OverflowException("Item not found"));
            }
        }

        /// <summary>
        /// Insert a <see cref="Valraria.Data.Right">Right</see> at the specified index
        /// </summary>
        /// <param name="index">The zero based index where the <see cref="Valraria.Data.Right">Right</see> should be inserted</param>
        /// <param name="value">The <see cref="Valraria.Data.Right">Right</see> value</param>
        public void Insert(int index, Right value)
        {
            this.List.Insert(index, value);
        }

        /// <summary>
        /// Sets a new <see cref="Valraria.Data.Right">Right</see> at the specified index
        /// </summary>
        /// <param name="index">The zero based index inside the list where to set the new <see cref="Valraria.Data.Right">Right</see></param>
        /// <param name="value">The new <see cref="Valraria.Data.Right">Right</see></param>
        public void SetItem(int index, Right value)
        {
            this.List[index] = value;
        }

        /// <summary>
        /// Return a <see cref="Valraria.Data.Right">Right</see> from the collection specified by sKey
        /// </summary>
        /// <param name="sKey">The key describing the <see cref="Valraria.Data.Right">Right</see> to return</param>
        public Right GetItem(string sKey)
        {
            // Same search as the string indexer; both throw MxFindObjectException when nothing
            // matches.
            for (int iRight = 0; iRight < this.List.Count; iRight++)
            {
                Right pRight = this.List[iRight] as Right;
                // Every entry must be a non-null Right, since the cast result is dereferenced
                // without a check.
                if (0 == pRight.m_key.ToString().CompareTo(sKey))
                {
                    return pRight;
                }
            }
            throw (new MxFindObjectException(sKey));
        }

        /// <summary>
        /// Returns a <see cref="Valraria.Data.Right">Right</see> from the collection specified by sKey
        /// </summary>
        /// <param name="sKey">The key describing the <see cref="Valraria.Data.Right">Right</see> to return</param>
        public Right this[string sKey]
        {
            get
            {
                for (int iRight = 0; iRight < this.List.Count; iRight++)
                {
                    Right pRight = this.List[iRight] as Right;
                    // Exact key match with culture-sensitive CompareTo; keys differing only in
                    // case do not match.
                    if (0 == pRight.m_key.ToString().CompareTo(sKey))
                    {
                        return pRight;
                    }
                }
                throw (new MxFindObjectException(sKey));
            }
        }

        /// <summary>
        /// Returns the <see cref="Valraria.Data.Right">Right</see> at the given index
        /// </summary>
        /// <param name="index">The index of the <see cref="Valraria.Data.Right">Right</see> to return</param>
        public Right this[int index]
        {
            get
            {
                // Returns null rather than throwing if the entry is not a Right.
                return this.List[index] as Right;
            }
            set
            {
                this.List[index] = value;
            }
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
            // There is no finalizer; the rights held in the list are not disposed.
            System.GC.SuppressFinalize(this);
        }
    }
}
