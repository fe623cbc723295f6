/*
 * Keeps OpportunityActivity objects in an ordered, index-based collection built on CollectionBase.
 * Items can also be looked up by the string form of each item's m_key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Valraria.Data
{
    [Serializable()]
    public class OpportunityActivityList : CollectionBase , IDisposable
    {
        public OpportunityActivityList()
        {
        }

        public int Add
        (
            OpportunityActivity pOpportunityActivity
        )
        {
            // Returns the index at which the activity was appended.
            return List.Add( pOpportunityActivity );
        }

        /// <summary>
        /// Indexes outside 0..Count-1 throw OverflowException rather than the list's own exception;
        /// with 3 items, for example, both 3 and -1 throw.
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

        public void Insert ( int index, OpportunityActivity value )
        {
            // Insert an entry.
            List.Insert( index, value );
        }

        public void SetItem ( int index, OpportunityActivity value )
        {
            // Replace the entry at the specified index.
            List[index] = value;
        }

        /// <summary>
        /// Linear search in which the first item whose m_key string compares equal to sKey wins.
        /// String.CompareTo compares by culture. When nothing matches it throws
        /// MxFindObjectException instead of returning null.
        /// </summary>
        public OpportunityActivity GetItem ( string sKey )
        {
            for ( int i=0 ; i<List.Count ; i++ )
                if ( ( List[i] as OpportunityActivity ).m_key.ToString().CompareTo( sKey ) == 0 )
                    return ( List[i] as OpportunityActivity );

            throw new MxFindObjectException( sKey );
        }

        /// <summary>
        /// Indexer form of GetItem with the same search and the same exception when nothing
        /// matches.
        /// </summary>
        public OpportunityActivity this [string sKey]
        {
            get
            {
                for ( int i=0 ; i<List.Count ; i++ )
                    if ( ( List[i] as OpportunityActivity ).m_key.ToString().CompareTo( sKey ) == 0 )
                        return ( List[i] as OpportunityActivity );

                throw new MxFindObjectException( sKey );
            }
        }

        /// <summary>
        /// An index outside the list throws from the underlying list; the getter casts with as, so
        /// an item that is not an OpportunityActivity comes back as null.
        /// </summary>
        public OpportunityActivity this [int index]
        {
            get
            {
                return ( List[index] as OpportunityActivity );
            }

            set
            {
                List[index] = value;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Empty hook for subclasses; the public Dispose calls it with true and then suppresses
        /// finalization.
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
