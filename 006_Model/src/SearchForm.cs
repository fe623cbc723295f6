/*
 * Sets up a field map over one table and defines ContactRecord, a fixed ten-slot row holder.
 * ContactRecord has the same array-backed storage, shallow cloning and slot-by-slot equality as
 * SharedRecord in the sharing store. The constructor builds only when aBuild is true.
 */
using System;
using System.Linq;

internal class SearchForm : CampaignFieldMap {
    /// <summary>
    /// aBuild defaults to false, so a plain construction leaves OnBeforeBuild uncalled; SearchMode
    /// is cleared first either way.
    /// </summary>
    public SearchForm(Valraria.Model.IAccessContext aAccessContext, bool aBuild = false) : base(aAccessContext, null, StringTableLoader.GetString(23439)) {
        SearchMode = false;
        if (aBuild) {
            OnBeforeBuild(true);
        }
    }

    /// <summary>
    /// Counts the entries Columns2 holds at call time.
    /// </summary>
    public int GetItemCount() { return Columns2.Count; }

    /// <summary>
    /// Slots 0 to 9 map to Record_Id through ActFlag. Unlike SharedRecord, this type does not
    /// implement IEquatable, so typed equality goes through Equals(object).
    /// </summary>
    public class ContactRecord {
        protected object[] values;

        public object Record_Id {
            get { return values[0]; }
            set { values[0] = value; }
        }

        public object CampID {
            get { return values[1]; }
            set { values[1] = value; }
        }

        public object ClientID {
            get { return values[2]; }
            set { values[2] = value; }
        }

        public object ContactNo {
            get { return values[3]; }
            set { values[3] = value; }
        }

        public object StartDate {
            get { return values[4]; }
            set { values[4] = value; }
        }

        public object NextDate {
            get { return values[5]; }
            set { values[5] = value; }
        }

        public object AccStatus {
            get { return values[6]; }
            set { values[6] = value; }
        }

        public object ActCount {
            get { return values[7]; }
            set { values[7] = value; }
        }

        public object ActType {
            get { return values[8]; }
            set { values[8] = value; }
        }

        public object ActFlag {
            get { return values[9]; }
            set { values[9] = value; }
        }

        public ContactRecord() {
            // All ten slots start as DBNull; a later Resize discards them and leaves nulls.
            values = new object[] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
        }

        protected ContactRecord(object[] aValues) {
            values = aValues;
        }

        public void Resize(int aLength) {
            values = new object[aLength];
        }

        public object this[int idx] {
            get { return values[idx]; }
            set { values[idx] = value; }
        }

        public int GetLength() {
            return values.Length;
        }

        /// <summary>
        /// Hands out the live array, so writes through it change this record.
        /// </summary>
        public static implicit operator object[](ContactRecord aRecord) {
            return aRecord.values;
        }

        public void ClearValues() {
            for (int index = 0; index < values.Length; index++) {
                values[index] = DBNull.Value;
            }
        }

        public ContactRecord Clone() {
            // Shallow copy: a new array that shares its element objects with the original.
            return new ContactRecord((object[])values.Clone());
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            if (obj == null) {
                return false;
            }
            ContactRecord other = obj as ContactRecord;
            if (other == null) {
                return false;
            }
            // The length check rules out records of different sizes before any slot is compared.
            if (values.Length != other.values.Length) {
                return false;
            }
            // Compares slot by slot with each element's own Equals.
            return values.SequenceEqual(other.values);
        }

        public override int GetHashCode() {
            // Uses the same 19 and 31 fold as SharedRecord, so records equal by Equals hash the
            // same.
            int hash = 19;
            foreach (object value in values) {
                hash = hash * 31 + value.GetHashCode();
            }
            return hash;
        }
    }
}
