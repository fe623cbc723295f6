/*
 * Sets up the record filter for searching with no SqlCommand, SearchMode off and the full set of
 * fields required as soon as it is constructed. SearchResultRow holds one result as a fixed array
 * of 18 values, with a named property for each slot, raw indexed access, copying, and value
 * equality with a matching hash. CountSearchResults returns Columns2.Count from the base builder.
 */
using Valraria.Model;
using System;
using System.Collections.Generic;
using System.Linq;

internal class SearchAccessFilter : RecordAccessFilter
{
    /// <summary>
    /// The named properties cover slots 0 to 17 of Values in order; the indexer reaches the same
    /// slots by number.
    /// </summary>
    public class SearchResultRow
    {
        protected Object[] Values;

        public Object RecordId
        {
            get { return Values[0]; }
            set { Values[0] = value; }
        }

        public Object EntityType
        {
            get { return Values[1]; }
            set { Values[1] = value; }
        }

        public Object Name
        {
            get { return Values[2]; }
            set { Values[2] = value; }
        }

        public Object Description
        {
            get { return Values[3]; }
            set { Values[3] = value; }
        }

        public Object Target
        {
            get { return Values[4]; }
            set { Values[4] = value; }
        }

        public Object RowHeight
        {
            get { return Values[5]; }
            set { Values[5] = value; }
        }

        public Object RowFlags
        {
            get { return Values[6]; }
            set { Values[6] = value; }
        }

        public Object Private
        {
            get { return Values[7]; }
            set { Values[7] = value; }
        }

        public Object OwnerId
        {
            get { return Values[8]; }
            set { Values[8] = value; }
        }

        public Object ReadPriv
        {
            get { return Values[9]; }
            set { Values[9] = value; }
        }

        public Object ReadOnlyId
        {
            get { return Values[10]; }
            set { Values[10] = value; }
        }

        public Object RequestedById
        {
            get { return Values[11]; }
            set { Values[11] = value; }
        }

        public Object CreateDate
        {
            get { return Values[12]; }
            set { Values[12] = value; }
        }

        public Object CreatorId
        {
            get { return Values[13]; }
            set { Values[13] = value; }
        }

        public Object LastModifyDate
        {
            get { return Values[14]; }
            set { Values[14] = value; }
        }

        public Object ModifiedById
        {
            get { return Values[15]; }
            set { Values[15] = value; }
        }

        public Object Rank
        {
            get { return Values[16]; }
            set { Values[16] = value; }
        }

        public Object Tag
        {
            get { return Values[17]; }
            set { Values[17] = value; }
        }


        /// <summary>
        /// Every slot starts as DBNull.Value rather than null, which GetHashCode needs because it
        /// calls GetHashCode on each element.
        /// </summary>
        public SearchResultRow()
        {
            this.Values = new Object[]
            {
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value
            };
        }

        /// <summary>
        /// Keeps the given array without copying it; CopyRecord passes a fresh clone.
        /// </summary>
        protected SearchResultRow(Object[] a)
        {
            Values = a;   
        }

        /// <summary>
        /// idx must be between 0 and Values.Length - 1, or the array access throws
        /// IndexOutOfRangeException.
        /// </summary>
        public Object this[Int32 idx]
        {
            get { return Values[idx]; }
            set { Values[idx] = value; }
        }

        /// <summary>
        /// Returns the backing array itself, so writes through the array also change the row.
        /// </summary>
        public static implicit operator Object[] (SearchResultRow r)
        {
            return r.Values;
        }

        public void ClearValues()
        {
            // The increment inside the loop condition resets each slot in turn to DBNull.Value.
            for(Int32 i = 0; i < Values.Length; Values[i++] = DBNull.Value);
        }

        /// <summary>
        /// Array.Clone is shallow: the new row has its own array, but the elements refer to the
        /// same objects as in this row.
        /// </summary>
        public SearchResultRow CopyRecord()
        {
            return new SearchResultRow((Object[]) Values.Clone());
        }

        /// <summary>
        /// Rows are equal when their arrays have the same length and the same elements in order,
        /// each compared with the element's own Equals.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            if(ReferenceEquals(this, obj))
            {
                return true;
            }
            if(ReferenceEquals(obj, null))
            {
                return false;
            }
            SearchResultRow a = obj as SearchResultRow;
            if(a == null)
            {
                return false;
            }
            if(Values.Length != a.Values.Length)
            {
                return false;
            }
            return ((IEnumerable<Object>)Values).SequenceEqual(a.Values);
        }

        /// <summary>
        /// With slot hashes h0 and h1 the result is (19*31 + h0)*31 + h1, and so on for later
        /// slots; overflow wraps in the default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            Int32 hash = 19;
            foreach(Object next in Values)
            {
                hash = hash * 31 + next.GetHashCode();
            }
            return hash;
        }
    }

    /// <summary>
    /// SearchMode is set to false after the base constructor runs, so CreateField returns no column
    /// for the search-only name; OnBeforeBuild(true) then requires the full field set.
    /// </summary>
    public SearchAccessFilter(IAccessContext ctx) :base(ctx, null, StringTableLoader.GetString(17144))
    {
        SearchMode = false;
        OnBeforeBuild(true);
    }

    /// <summary>
    /// Returns the count of Columns2 from the base builder; no query runs here.
    /// </summary>
    public Int32 CountSearchResults()
    {
        return Columns2.Count;
    }
}
