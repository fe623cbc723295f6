/*
 * Builds phone-log rows on top of PhoneLogQueryBuilder and gives them a positional record type.
 * PhoneLogList passes an access context, a null second argument and a string-table entry to its
 * base, and reports the size of the base's Columns2 collection. PhoneLogRecord keeps 17 slots in
 * an object array, with DBNull.Value for unset columns. CreateRecord fills only the id and number
 * slots from a PhoneLogKey.
 */
using System;
using System.Data;
using System.Linq;
using Valraria.Authentication;
using Valraria.Data;
using Valraria.Model;

internal class PhoneLogList : PhoneLogQueryBuilder
{
    /// <summary>
    /// SearchMode ends false whatever is passed; searchMode only decides whether
    /// OnBeforeBuild(true) runs during construction.
    /// </summary>
    public PhoneLogList(IAccessContext accessContext, bool searchMode = false) : base (accessContext, null, StringTableLoader.GetString(17150))
    {
        this.SearchMode = false;

        if (searchMode)
        {
            this.OnBeforeBuild(true);
        }
    }

    /// <summary>
    /// Returns the count of the base's Columns2 collection at call time.
    /// </summary>
    public int CountItems()
    {
        return this.Columns2.Count;
    }

    /// <summary>
    /// Id goes to slot 1 and Number to slot 2; RecordId and the remaining 14 slots stay
    /// DBNull.Value.
    /// </summary>
    public static PhoneLogList.PhoneLogRecord CreateRecord(PhoneLogKey from) => new PhoneLogList.PhoneLogRecord(from.Id, from.Number);

    public class PhoneLogRecord
    {
        /// <summary>
        /// The properties, constructors, indexer and raw-array conversion share one slot order:
        /// RecordId at 0, PhoneLogId at 1, PhoneLogNumber at 2, then Source through
        /// RelatedTo_Number at 3 to 16.
        /// </summary>
        protected object[] values;

        public object RecordId
        {
            get
            {
                return values[0];
            }

            set
            {
                values[0] = value;
            }
        }

        public object PhoneLogId
        {
            get
            {
                return values[1];
            }

            set
            {
                values[1] = value;
            }
        }

        public object PhoneLogNumber
        {
            get
            {
                return values[2];
            }

            set
            {
                values[2] = value;
            }
        }

        public object Source
        {
            get
            {
                return values[3];
            }

            set
            {
                values[3] = value;
            }
        }

        public object Subject
        {
            get
            {
                return values[4];
            }

            set
            {
                values[4] = value;
            }
        }

        public object Details
        {
            get
            {
                return values[5];
            }

            set
            {
                values[5] = value;
            }
        }

        public object Location
        {
            get
            {
                return values[6];
            }

            set
            {
                values[6] = value;
            }
        }

        public object Direction
        {
            get
            {
                return values[7];
            }

            set
            {
                values[7] = value;
            }
        }

        public object StartDate
        {
            get
            {
                return values[8];
            }

            set
            {
                values[8] = value;
            }
        }

        public object EndDate
        {
            get
            {
                return values[9];
            }

            set
            {
                values[9] = value;
            }
        }

        public object Create_Date
        {
            get
            {
                return values[10];
            }

            set
            {
                values[10] = value;
            }
        }

        public object Creator_Id
        {
            get
            {
                return values[11];
            }

            set
            {
                values[11] = value;
            }
        }

        public object Last_Modify_Date
        {
            get
            {
                return values[12];
            }

            set
            {
                values[12] = value;
            }
        }

        public object Modified_By_Id
        {
            get
            {
                return values[13];
            }

            set
            {
                values[13] = value;
            }
        }

        public object RelatedTo
        {
            get
            {
                return values[14];
            }

            set
            {
                values[14] = value;
            }
        }

        public object RelatedTo_Id
        {
            get
            {
                return values[15];
            }

            set
            {
                values[15] = value;
            }
        }

        /// <summary>
        /// Slot 16 is the last of the 17 slots the public constructors allocate.
        /// </summary>
        public object RelatedTo_Number
        {
            get
            {
                return values[16];
            }

            set
            {
                values[16] = value;
            }
        }

        /// <summary>
        /// All 17 slots start as DBNull.Value, so unset columns read as database nulls.
        /// </summary>
        public PhoneLogRecord()
        {
            this.values = new object[] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
        }

        /// <summary>
        /// Only slots 1 and 2 are filled; a null phoneLogId is stored as a C# null, not
        /// DBNull.Value.
        /// </summary>
        public PhoneLogRecord(string phoneLogId, int phoneLogNumber)
        {
            this.values = new object[] { DBNull.Value, phoneLogId, phoneLogNumber, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
        }

        /// <summary>
        /// Keeps the caller's array as is, without copying; Clone passes it a fresh copy.
        /// </summary>
        protected PhoneLogRecord(object[] values) 
        {
            this.values = values;
        }

        /// <summary>
        /// The new array holds c nulls, not DBNull.Value, and earlier values are lost; ClearValues
        /// turns the nulls into DBNull.Value.
        /// </summary>
        public void Resize(int c)
        {
            values = new object[c];
        }

        public object this[int idx]
        {
            get { return values[idx]; }
            set { values[idx] = value; }
        }

        public int GetLength() => values.Length;

        /// <summary>
        /// Returns the live array, so edits through it change this record.
        /// </summary>
        public static implicit operator object[] (PhoneLogList.PhoneLogRecord r) => r.values;

        public void ClearValues()
        {
            for (int i = 0; i < values.Length; i++) values[i] = DBNull.Value;
        }

        /// <summary>
        /// Shallow copy: the array is new, but the objects in its slots are shared with the
        /// original.
        /// </summary>
        public PhoneLogList.PhoneLogRecord Clone()
        {
            return new PhoneLogList.PhoneLogRecord((object[])values.Clone());
        }

        /// <summary>
        /// Two records are equal when they have the same length and equal slots pair by pair;
        /// DBNull.Value equals itself, so two fresh records compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj) return true;

            PhoneLogList.PhoneLogRecord other = obj as PhoneLogList.PhoneLogRecord;
            if (other == null) return false;

            if (this.values.Length != other.values.Length) return false;

            return this.values.SequenceEqual(other.values);
        }

        public override int GetHashCode()
        {
            int hc = 19;
            // Multiply-add over the slots in order, seeded with 19 and scaled by 31, wrapping on
            // overflow in an unchecked context and using each slot's own hash.
            foreach (var value in values) hc = hc*31 + value.GetHashCode();
            return hc;
        }
        
    }
}
