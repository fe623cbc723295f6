/*
 * Builds process rows on top of ProcessSetupSearchBuilder and gives them a positional record type.
 * ProcessList passes an access context, a null second argument and a string-table entry to its
 * base, and reports the size of the base's Columns2 collection. ProcessRecord holds ten slots in
 * an object array, with DBNull.Value for unset columns. Its members copy, clear and compare that
 * array, and also expose it directly.
 */
using System;
using System.Data;
using System.Linq;
using Valraria.Authentication;
using Valraria.Data;
using Valraria.Model;

internal class ProcessList : ProcessSetupSearchBuilder
{
    /// <summary>
    /// SearchMode ends false; searchMode only controls whether OnBeforeBuild(true) runs here.
    /// </summary>
    public ProcessList(IAccessContext accessContext, bool searchMode = false) : base (accessContext, null, StringTableLoader.GetString(17144))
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

    public class ProcessRecord
    {
        /// <summary>
        /// Slot order: ProcessId at 0, ProcessNumber at 1, then EntityType through Inactive at 2 to
        /// 9. There is no RecordId slot, so the id sits at index 0.
        /// </summary>
        protected object[] values;

        public object ProcessId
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

        public object ProcessNumber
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

        public object EntityType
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

        public object Name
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

        public object CreateDate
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

        public object CreatorId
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

        public object LastModifyDate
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

        public object ModifiedById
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

        public object Tag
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

        public object Inactive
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

        /// <summary>
        /// The only public constructor; all ten slots start as DBNull.Value.
        /// </summary>
        public ProcessRecord()
        {
            this.values = new object[] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
        }

        protected ProcessRecord(object[] values) 
        {
            this.values = values;
        }

        /// <summary>
        /// Leaves c null slots and drops earlier values; properties indexed beyond c - 1 then throw
        /// IndexOutOfRangeException.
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
        /// Exposes the live array, not a copy.
        /// </summary>
        public static implicit operator object[] (ProcessList.ProcessRecord r) => r.values;

        public void ClearValues()
        {
            for (int i = 0; i < values.Length; i++) values[i] = DBNull.Value;
        }

        /// <summary>
        /// Shallow copy: the array is new, but the slot objects are shared.
        /// </summary>
        public ProcessList.ProcessRecord Clone()
        {
            return new ProcessList.ProcessRecord((object[])values.Clone());
        }

        /// <summary>
        /// Two records are equal when they have the same length and equal slots pair by pair.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj) return true;

            ProcessList.ProcessRecord other = obj as ProcessList.ProcessRecord;
            if (other == null) return false;

            if (this.values.Length != other.values.Length) return false;

            return this.values.SequenceEqual(other.values);
        }

        public override int GetHashCode()
        {
            int hc = 19;
            // Multiply-add over the slots in order, seeded with 19 and scaled by 31, wrapping on
            // overflow when unchecked.
            foreach (var value in values) hc = hc*31 + value.GetHashCode();
            return hc;
        }
        
    }
}
