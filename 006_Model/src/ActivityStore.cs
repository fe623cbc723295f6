/*
 * Maps an activity table through SqlSchemaMapper and defines ActivityRecord, a row held as a
 * positional object array of sixteen slots. Each named property reads or writes one fixed index,
 * so the property order must match the order in which the array is filled. A record built with no
 * arguments starts with every slot set to DBNull. A record built from an array wraps that array
 * directly, and Data and the implicit conversion return the same array, so a write through either
 * side is seen by both.
 */
using Valraria.Model;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

internal class ActivityStore : SqlSchemaMapper
{
    /// <summary>
    /// Passes the context, a null second argument and a string from the string table to the base
    /// mapper.
    /// </summary>
    public ActivityStore(IAccessContext context) : base(context, null, StringTableLoader.GetString(17150)) { }

    public class ActivityRecord
    {
        /// <summary>
        /// Shared with callers through Data, the indexer and the implicit conversion; slot n is the
        /// column of the nth property below.
        /// </summary>
        protected object[] values;

        #region Sequential structure

        public object EntityType { get { return values[0]; } set { values[0] = value; } }

        public object KeyId { get { return values[1]; } set { values[1] = value; } }

        public object KeyNumber { get { return values[2]; } set { values[2] = value; } }

        public object OwnerType { get { return values[3]; } set { values[3] = value; } }

        public object OwnerId { get { return values[4]; } set { values[4] = value; } }

        public object Private { get { return values[5]; } set { values[5] = value; } }

        public object Subject { get { return values[6]; } set { values[6] = value; } }

        public object StartDate { get { return values[7]; } set { values[7] = value; } }

        public object EndDate { get { return values[8]; } set { values[8] = value; } }

        public object ActivityFlags { get { return values[9]; } set { values[9] = value; } }

        public object CreatorId { get { return values[10]; } set { values[10] = value; } }

        public object Priority { get { return values[11]; } set { values[11] = value; } }

        public object Completed { get { return values[12]; } set { values[12] = value; } }

        public object ClientId { get { return values[13]; } set { values[13] = value; } }

        public object ContactNumber { get { return values[14]; } set { values[14] = value; } }

        public object Duration { get { return values[15]; } set { values[15] = value; } }

        #endregion

        public object[] Data
        {
            get
            {
                return values;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ActivityRecord()
        {
            // Sixteen DBNull entries, one per property, so a new record reads as database nulls
            // rather than CLR nulls.
            values = new object[]
                    {
                        System.DBNull.Value, // EntityType.
                        System.DBNull.Value, // KeyId.
                        System.DBNull.Value, // KeyNumber.
                        System.DBNull.Value, // OwnerType.
                        System.DBNull.Value, // OwnerId.
                        System.DBNull.Value, // Private.
                        System.DBNull.Value, // Subject.
                        System.DBNull.Value, // StartDate.
                        System.DBNull.Value, // EndDate.
                        System.DBNull.Value, // ActivityFlags.
                        System.DBNull.Value, // CreatorId.
                        System.DBNull.Value, // Priority.
                        System.DBNull.Value, // Completed.
                        System.DBNull.Value, // ClientId.
                        System.DBNull.Value, // ContactNumber.
                        System.DBNull.Value  // Duration.
                    };
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ActivityRecord(object[] data)
        {
            // Keeps the caller's array without copying it. The named properties need at least
            // sixteen elements, while the indexer accepts any index that is valid for the given
            // array.
            values = data;
        }

        public object this[int idx]
        {
            get { return values[idx]; }
            set { values[idx] = value; }
        }

        public static implicit operator object[](ActivityRecord data)
        {
            return data.values;
        }

        public ActivityRecord Clone()
        {
            // Array.Clone copies the array but not the objects in it, so the clone has its own
            // slots while sharing any reference-type values.
            return new ActivityRecord((object[])values.Clone());
        }

        public override bool Equals(object obj)
        {
            if (this == obj) return true;
            if (obj == null) return false;

            var other = obj as ActivityRecord;
            if (other == null) return false;

            // Arrays of different lengths are unequal. Otherwise SequenceEqual compares slot by
            // slot with each element's Equals, so two records with a boxed 5 in the same slot
            // match.
            if (values.Length != other.values.Length) return false;

            return values.SequenceEqual(other.values);
        }

        public override int GetHashCode()
        {
            // Starts at 19, then for each element multiplies by 31 and adds the element's hash,
            // counting null as 0. For two null slots that is 19*31 = 589, then 589*31 = 18259.
            // Because elements use their own GetHashCode, records that Equals treats as equal get
            // the same hash.
            int result = 19;
            foreach (var element in values)
                result = result * 31 + (element == null ? 0 : element.GetHashCode());

            return result;
        }
    }
}
