/*
 * Builds lead rows on top of LeadQueryBuilder and gives them a positional record type. LeadList
 * passes a schema, a null second argument and a string-table entry to its base, and reports the
 * size of the base's Columns2 collection. LeadRecord holds one row as a 32-slot object array, and
 * each named property reads and writes a fixed index in it. DBNull.Value marks an unset column.
 * CreateRecord turns a LeadKey into a record that carries only the key's id and number; callers
 * then fill, clear, copy or compare it, or take the raw array through the implicit conversion.
 */
using System;
using System.Data;
using System.Linq;
using Valraria.Authentication;
using Valraria.Data;
using Valraria.Model;

internal class LeadList : LeadQueryBuilder
{
    /// <summary>
    /// Passes the schema, a null second argument and a string looked up by its table index to the
    /// base. SearchMode always ends up false here; the searchMode argument only decides whether
    /// OnBeforeBuild(true) runs before the constructor returns.
    /// </summary>
    public LeadList(LeadSchema schema, bool searchMode = false) : base (schema, null, StringTableLoader.GetString(23439))
    {
        this.SearchMode = false;

        if (searchMode)
        {
            this.OnBeforeBuild(true);
        }
    }

    /// <summary>
    /// Returns the count of the base's Columns2 collection at the moment of the call, so it
    /// reflects whatever the base holds then.
    /// </summary>
    public int CountItems()
    {
        return this.Columns2.Count;
    }

    /// <summary>
    /// The key's Id and Number go into slots 1 and 2 through the two-argument constructor; RecordId
    /// and every other slot start as DBNull.Value.
    /// </summary>
    public static LeadList.LeadRecord CreateRecord(LeadKey from) => new LeadList.LeadRecord(from.Id, from.Number);

    public class LeadRecord
    {
        /// <summary>
        /// Backing storage for one row. The properties, the constructors, the indexer and the
        /// raw-array conversion all rely on the same slot order, so an index changed in one place
        /// moves which column every other path sees.
        /// </summary>
        protected object[] values;

        /// <summary>
        /// Slot 0. CreateRecord leaves it as DBNull.Value, so it holds a value only after a caller
        /// sets it.
        /// </summary>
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

        /// <summary>
        /// Slots 1 and 2 take the id and number given to the two-argument constructor.
        /// </summary>
        public object LeadId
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

        public object LeadNumber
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

        /// <summary>
        /// From here through Longitude, each property maps to the next index in declaration order,
        /// 3 up to 31.
        /// </summary>
        public object Create_Date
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

        public object Creator_Id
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

        public object Last_Modify_Date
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

        public object Modified_By_Id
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

        public object MrMs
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

        public object Salutation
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

        public object First_Name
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

        public object Middle_Name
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

        public object Last_Name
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

        public object Position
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

        public object Company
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

        public object Website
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

        public object Status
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

        public object Assigned_To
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

        public object Address_Line_1
        {
            get
            {
                return values[17];
            }

            set
            {
                values[17] = value;
            }
        }

        public object Address_Line_2
        {
            get
            {
                return values[18];
            }

            set
            {
                values[18] = value;
            }
        }

        public object City
        {
            get
            {
                return values[19];
            }

            set
            {
                values[19] = value;
            }
        }

        public object State_Province
        {
            get
            {
                return values[20];
            }

            set
            {
                values[20] = value;
            }
        }

        public object Zip_Code
        {
            get
            {
                return values[21];
            }

            set
            {
                values[21] = value;
            }
        }

        public object Country
        {
            get
            {
                return values[22];
            }

            set
            {
                values[22] = value;
            }
        }

        public object ArchiveDate
        {
            get
            {
                return values[23];
            }

            set
            {
                values[23] = value;
            }
        }

        public object Process_Def_Id
        {
            get
            {
                return values[24];
            }

            set
            {
                values[24] = value;
            }
        }

        public object Process_Def_Number
        {
            get
            {
                return values[25];
            }

            set
            {
                values[25] = value;
            }
        }

        public object Owner_Id
        {
            get
            {
                return values[26];
            }

            set
            {
                values[26] = value;
            }
        }

        public object Private
        {
            get
            {
                return values[27];
            }

            set
            {
                values[27] = value;
            }
        }

        public object ReadOnly_Id
        {
            get
            {
                return values[28];
            }

            set
            {
                values[28] = value;
            }
        }

        public object ReadPriv
        {
            get
            {
                return values[29];
            }

            set
            {
                values[29] = value;
            }
        }

        public object Latitude
        {
            get
            {
                return values[30];
            }

            set
            {
                values[30] = value;
            }
        }

        /// <summary>
        /// Slot 31 is the last one the public constructors allocate; after Resize to fewer than 32
        /// slots, this and the other high-index properties throw IndexOutOfRangeException.
        /// </summary>
        public object Longitude
        {
            get
            {
                return values[31];
            }

            set
            {
                values[31] = value;
            }
        }

        /// <summary>
        /// Starts all 32 slots as DBNull.Value, so a fresh record reads as an all-null database row
        /// rather than holding C# nulls.
        /// </summary>
        public LeadRecord()
        {
            this.values = new object[] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
        }

        /// <summary>
        /// Fills slot 1 with leadId and slot 2 with the boxed leadNumber; the rest, including
        /// RecordId, stay DBNull.Value. A null leadId is stored as a C# null, not DBNull.Value.
        /// </summary>
        public LeadRecord(string leadId, int leadNumber)
        {
            this.values = new object[] { DBNull.Value, leadId, leadNumber, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
        }

        /// <summary>
        /// Adopts the given array without copying, so the record and the caller share it; Clone
        /// uses this to wrap its own fresh copy.
        /// </summary>
        protected LeadRecord(object[] values) 
        {
            this.values = values;
        }

        /// <summary>
        /// Replaces the storage with a new array of c null entries. Earlier values are dropped, and
        /// the slots stay null, not DBNull.Value, until they are set or ClearValues runs. A
        /// negative c throws.
        /// </summary>
        public void Resize(int c)
        {
            values = new object[c];
        }

        /// <summary>
        /// Raw positional access over the same slots the named properties use; idx must lie from 0
        /// to GetLength() - 1.
        /// </summary>
        public object this[int idx]
        {
            get { return values[idx]; }
            set { values[idx] = value; }
        }

        public int GetLength() => values.Length;

        /// <summary>
        /// Hands out the live backing array, not a copy, so writes through the result change this
        /// record.
        /// </summary>
        public static implicit operator object[] (LeadList.LeadRecord r) => r.values;

        /// <summary>
        /// Resets every slot to DBNull.Value without changing the length, which also turns the
        /// nulls left by Resize into DBNull.Value.
        /// </summary>
        public void ClearValues()
        {
            for (int i = 0; i < values.Length; i++) values[i] = DBNull.Value;
        }

        /// <summary>
        /// Array.Clone is shallow. The new record gets its own array, so setting a slot on one
        /// record does not affect the other, but both point to the same value objects.
        /// </summary>
        public LeadList.LeadRecord Clone()
        {
            return new LeadList.LeadRecord((object[])values.Clone());
        }

        /// <summary>
        /// Two records are equal when they have the same length and each pair of slots is equal by
        /// the elements' own Equals. For example, two fresh records are equal because DBNull.Value
        /// equals itself.
        /// </summary>
        public override bool Equals(object obj)
        {
            // With no operator overload this is a reference check, which returns at once when a
            // record is compared with itself.
            if (this == obj) return true;

            LeadList.LeadRecord other = obj as LeadList.LeadRecord;
            if (other == null) return false;

            if (this.values.Length != other.values.Length) return false;

            return this.values.SequenceEqual(other.values);
        }

        public override int GetHashCode()
        {
            int hc = 19;
            // Folds the slots in order with a 19-seed, times-31 multiply-add, wrapping on overflow
            // in the default unchecked context. Null slots count as 0, so a record left with nulls
            // by Resize still hashes. Records that are equal by Equals hash alike because both use
            // the same values in the same order.
            foreach (var value in values) hc = hc*31 + (value == null ? 0 : value.GetHashCode());
            return hc;
        }
        
    }
}
