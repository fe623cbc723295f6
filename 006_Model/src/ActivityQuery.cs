/*
 * ActivityQuery is an ActivityFieldQuery with no command and with search mode off, so the lookup
 * bindings in its base return null. It also carries ActivityRow, a 31-slot object array whose
 * named properties each read and write one fixed position. A row converts implicitly to object[]
 * and hands out its own backing array rather than a copy, so writes into that array change the
 * row.
 */
using System;
using System.Linq;
using Valraria.Model;

internal class ActivityQuery : ActivityFieldQuery
{
    /// <summary>
    /// SearchMode is cleared before OnBeforeBuild(true) runs, so the build step already sees
    /// non-search mode.
    /// </summary>
    public ActivityQuery(IAccessContext context) : base(context, null)
    {
        SearchMode = false;
        OnBeforeBuild(true);
    }

    /// <summary>
    /// Property positions run from 0 (RecordId) to 30 (Description). Code that fills or reads the
    /// array by index must keep this order.
    /// </summary>
    public class ActivityRow
    {
        /// <summary>
        /// The array is shared, not copied, by the protected constructor and by the implicit
        /// conversion.
        /// </summary>
        protected object[] Values;

        public object RecordId
        {
            get { return Values[0]; }
            set { Values[0] = value; }
        }

        public object DataMachineId
        {
            get { return Values[1]; }
            set { Values[1] = value; }
        }

        public object SequenceNumber
        {
            get { return Values[2]; }
            set { Values[2] = value; }
        }

        public object OppId
        {
            get { return Values[3]; }
            set { Values[3] = value; }
        }

        public object OppNumber
        {
            get { return Values[4]; }
            set { Values[4] = value; }
        }

        public object StepId
        {
            get { return Values[5]; }
            set { Values[5] = value; }
        }

        public object ActivityId
        {
            get { return Values[6]; }
            set { Values[6] = value; }
        }

        public object Type
        {
            get { return Values[7]; }
            set { Values[7] = value; }
        }

        public object ClientId
        {
            get { return Values[8]; }
            set { Values[8] = value; }
        }

        public object ContactNumber
        {
            get { return Values[9]; }
            set { Values[9] = value; }
        }

        public object Status
        {
            get { return Values[10]; }
            set { Values[10] = value; }
        }

        public object Duration
        {
            get { return Values[11]; }
            set { Values[11] = value; }
        }

        public object Cost
        {
            get { return Values[12]; }
            set { Values[12] = value; }
        }

        public object StartDate
        {
            get { return Values[13]; }
            set { Values[13] = value; }
        }

        public object EndDate
        {
            get { return Values[14]; }
            set { Values[14] = value; }
        }

        public object StartTime
        {
            get { return Values[15]; }
            set { Values[15] = value; }
        }

        public object IconType
        {
            get { return Values[16]; }
            set { Values[16] = value; }
        }

        public object Alarm
        {
            get { return Values[17]; }
            set { Values[17] = value; }
        }

        public object AlarmLeadMin
        {
            get { return Values[18]; }
            set { Values[18] = value; }
        }

        public object RespMemId
        {
            get { return Values[19]; }
            set { Values[19] = value; }
        }

        public object WithRoleId
        {
            get { return Values[20]; }
            set { Values[20] = value; }
        }

        public object Priority
        {
            get { return Values[21]; }
            set { Values[21] = value; }
        }

        public object StandingId
        {
            get { return Values[22]; }
            set { Values[22] = value; }
        }

        public object Score
        {
            get { return Values[23]; }
            set { Values[23] = value; }
        }

        public object MesName
        {
            get { return Values[24]; }
            set { Values[24] = value; }
        }

        public object CreatorId
        {
            get { return Values[25]; }
            set { Values[25] = value; }
        }

        public object CreateDate
        {
            get { return Values[26]; }
            set { Values[26] = value; }
        }

        public object FollowUpTask
        {
            get { return Values[27]; }
            set { Values[27] = value; }
        }

        public object OppType
        {
            get { return Values[28]; }
            set { Values[28] = value; }
        }

        public object NotReserved
        {
            get { return Values[29]; }
            set { Values[29] = value; }
        }

        public object Description
        {
            get { return Values[30]; }
            set { Values[30] = value; }
        }

        /// <summary>
        /// Every slot starts as DBNull.Value rather than null, so a column that was never set reads
        /// as a database null.
        /// </summary>
        public ActivityRow()
        {
            Values = new object[31] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
        }

        /// <summary>
        /// Keeps the given array as is without copying it. Clone relies on this to wrap its fresh
        /// copy.
        /// </summary>
        protected ActivityRow(object[] values)
        {
            Values = values;
        }

        /// <summary>
        /// The index goes straight to the array, so with the default constructor it must be between
        /// 0 and 30, and any other index throws IndexOutOfRangeException.
        /// </summary>
        public object this[int idx]
        {
            get { return Values[idx]; }
            set { Values[idx] = value; }
        }

        /// <summary>
        /// Returns the live array, so a caller that fills it, for example through a data reader's
        /// GetValues, fills this row.
        /// </summary>
        public static implicit operator object[](ActivityRow row)
        {
            return row.Values;
        }

        /// <summary>
        /// The copy is shallow: the new row gets its own array, but both arrays refer to the same
        /// element objects.
        /// </summary>
        public ActivityRow Clone()
        {
            return new ActivityRow((object[])Values.Clone());
        }

        /// <summary>
        /// Rows compare element by element with each value's default equality, so two new rows
        /// filled with DBNull.Value are equal. Arrays of different length are rejected before the
        /// elements are compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            if (obj == null)
                return false;
            ActivityRow other = obj as ActivityRow;
            if (other == null)
                return false;
            if (Values.Length != other.Values.Length)
                return false;
            return Values.SequenceEqual(other.Values);
        }

        /// <summary>
        /// Starts at 19 and, for each element, multiplies by 31 and adds that element's hash. For
        /// two elements with hashes a and b the result is (19*31 + a)*31 + b, and it wraps on
        /// overflow in the default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 19;
            foreach (object value in Values)
                hash = hash * 31 + value.GetHashCode();
            return hash;
        }
    }
}
