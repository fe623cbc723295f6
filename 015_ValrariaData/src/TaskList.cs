/*
 * Holds Task objects in an index-based collection built on CollectionBase, with lookup by the
 * string form of each task's m_key. Its members work the same way as those of
 * OpportunityActivityList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Valraria.Data
{
    [Serializable()]
    public class TaskList : CollectionBase , IDisposable
    {
        public TaskList()
        {
        }

        public int Add
        (
            Task pTask
        )
        {
            // Returns the index at which the task was appended.
            return List.Add( pTask );
        }

        /// <summary>
        /// Any index outside 0..Count-1 throws OverflowException; with an empty list, every index
        /// throws.
        /// </summary>
        public void Remove ( int iIndex )
        {
            // Check to see if there is an entry at the intended position.
            if ( iIndex > Count-1 || iIndex < 0 )
                // Throw an exception.
                throw new System.OverflowException ( otypes.oType.GetString(24) /* This error should never happen! */ );
            else
                // Remove the entry at the specified index.
                List.RemoveAt( iIndex );
        }

        public void Insert ( int index, Task value )
        {
            // Insert an entry.
            List.Insert( index, value );
        }

        public void SetItem ( int index, Task value )
        {
            // Replace the entry at the specified index.
            List[index] = value;
        }

        /// <summary>
        /// Returns the first task whose m_key string compares equal to sKey under culture-sensitive
        /// String.CompareTo; when nothing matches it throws MxFindObjectException instead of
        /// returning null.
        /// </summary>
        public Task GetItem ( string sKey )
        {
            for ( int i=0 ; i<List.Count ; i++ )
                if ( ( List[i] as Task ).m_key.ToString().CompareTo( sKey ) == 0 )
                    return ( List[i] as Task );

            throw new MxFindObjectException( sKey );
        }

        /// <summary>
        /// Indexer form of GetItem with the same search and exception.
        /// </summary>
        public Task this [string sKey]
        {
            get
            {
                for ( int i=0 ; i<List.Count ; i++ )
                    if ( ( List[i] as Task ).m_key.ToString().CompareTo( sKey ) == 0 )
                        return ( List[i] as Task );

                throw new MxFindObjectException( sKey );
            }
        }

        /// <summary>
        /// An out-of-range index throws from the underlying list; the getter casts with as, so a
        /// non-Task item comes back as null.
        /// </summary>
        public Task this [int index]
        {
            get
            {
                return ( List[index] as Task );
            }

            set
            {
                List[index] = value;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Empty hook for subclasses; Dispose calls it with true and then suppresses finalization.
        /// </summary>
        protected virtual void Dispose ( bool disposing )
        {
        }

        public void Dispose ()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
