/*
 * Groups rows that share one Id and Number into a list of Record objects. Each Record wraps a raw
 * object array whose first 45 slots map to typed properties by fixed ordinal. Both Add overloads
 * accept a row only when its Id and Number match the first row held, so the list stays bound to
 * that first row's key. Query methods pick a master row, resolve the organizer, and return
 * deduplicated user, resource, location, client and lead rows through the nested comparers. These
 * filtered queries are deferred and reflect the list when enumerated. GetSecDescriptor feeds the
 * organizer and user owners into an ApptSecDescriptor, while Extend and CloneTo append columns to
 * rows or copy the whole set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;

namespace Valraria.Model.Access.Sql
{
    [Serializable]
    [XmlRoot("AppointmentData")]
    public class AppointmentData : List<AppointmentData.Record>
    {
        /// <summary>
        /// Number of typed columns that Record exposes, ordinals 0 to 44. The parameterless Record
        /// constructor allocates exactly this many slots, while rows built from data arrays may be
        /// longer.
        /// </summary>
        public const int FixLength = 45;

        public bool HasValue => Count > 0;

        public AppointmentData() : base() { }
        public AppointmentData(int capacity) : base(capacity) { }

        /// <summary>
        /// Compares against this[0] only, so the list must be non-empty; both Add overloads check
        /// Count before calling. Number must match exactly while Id ignores case, so "ab" with 7
        /// matches a first row holding "AB" with 7.
        /// </summary>
        public bool IsSame(string id, int number)
        {
            int first = this[0].Number;

            if (first != number)
                return false;

            if (string.Compare(this[0].Id, id, StringComparison.OrdinalIgnoreCase) != 0)
                return false;

            return true;
        }

        public Record GetRecord(int id)
        {
            return (from rec in this
                    where rec.RecordId == id
                    select rec).FirstOrDefault();
        }

        /// <summary>
        /// Tries each preferred owner in order and returns the first row whose owner type is
        /// Attendee.User and whose OwnerId matches it ignoring case, so preferred order wins over
        /// row order. With no match or a null list it falls back to the first user row in list
        /// order. It returns null when no user row exists.
        /// </summary>
        public Record GetMasterRecord(IEnumerable<string> preferred)
        {
            if (preferred != null)
            {
                foreach (var alt in preferred)
                {
                    var found = (from rec in this
                                 where rec.OwnerType == (int)AppointmentFlag.Attendee.User && string.Compare(rec.OwnerId, alt, StringComparison.OrdinalIgnoreCase) == 0
                                 select rec).FirstOrDefault();
                    if (found != null)
                        return found;
                }
            }
            var rec0 = (from rec in this
                        where rec.OwnerType == (int)AppointmentFlag.Attendee.User
                        select rec).FirstOrDefault();
            if (rec0 != null)
                return rec0;
            return null;
        }

        /// <summary>
        /// The master row's OrganizerId wins when non-empty. Otherwise rows are scanned by
        /// ascending RecordId, and each row is checked for OrganizerId before Creator, so a lower
        /// row's Creator beats a higher row's OrganizerId. For example, with row 1 holding only
        /// Creator "A" and row 2 holding OrganizerId "B", the result is "A". Returns null when
        /// every row has both fields empty.
        /// </summary>
        public string GetOrganizer(Record recMaster)
        {
            if (!string.IsNullOrEmpty(recMaster.OrganizerId))
                return recMaster.OrganizerId;

            foreach (var rec in (from rec in this orderby rec.RecordId select rec))
            {
                if (!string.IsNullOrEmpty(rec.OrganizerId))
                    return rec.OrganizerId;
                if (!string.IsNullOrEmpty(rec.Creator))
                    return rec.Creator;
            }

            return null;
        }

        /// <summary>
        /// Keeps the first row per OwnerId, ignoring case, in list order. GetAttendees projects
        /// those rows to their OwnerId values.
        /// </summary>
        public IEnumerable<Record> GetAttendeeRecords() => (from rec in this where rec.OwnerType == (int)AppointmentFlag.Attendee.User select rec).Distinct(new AttendeeComparer());
        public IEnumerable<string> GetAttendees() => (from rec in GetAttendeeRecords() select rec.OwnerId);

        public IEnumerable<Record> GetResourceRecords() => (from rec in this where rec.OwnerType == (int)AppointmentFlag.Attendee.Resource select rec).Distinct(new AttendeeComparer());
        public IEnumerable<ResourceKey> GetResourceKeys() => (from rec in GetResourceRecords() select new ResourceKey(rec.OwnerId, false));

        public IEnumerable<LocationKey> GetLocationKeys() => (from rec in GetLocationRecords() select new LocationKey(rec.OwnerId, false));
        /// <summary>
        /// Location and OrgLoc owner types are merged into one result and deduplicated together by
        /// OwnerId. The same owner appearing under both types therefore yields a single row.
        /// </summary>
        public IEnumerable<Record> GetLocationRecords() => (from rec in this where rec.OwnerType == (int)AppointmentFlag.Attendee.Location || rec.OwnerType == (int)AppointmentFlag.Attendee.OrgLoc select rec).Distinct(new AttendeeComparer());

        /// <summary>
        /// Default ordinals 23 and 24 are the ClientId and ContactNumber columns. Rows with an
        /// empty ClientId are excluded before deduplication, and rows sharing client id and contact
        /// number collapse to the first one.
        /// </summary>
        public IEnumerable<Record> GetAbEntryRecords() => (from rec in this where !string.IsNullOrEmpty(rec.ClientId) select rec).Distinct(
            new AbEntryComparer(ordClientId: 23, ordContactNumber: 24));

        /// <summary>
        /// Same filtering with caller-chosen ordinals, which can address any index the rows hold,
        /// including slots appended by Extend. Every row must be long enough for both ordinals, or
        /// the indexing throws.
        /// </summary>
        public IEnumerable<Record> GetAbEntryRecords(int ordClientId, int ordContactNumber) => (from rec in this where !string.IsNullOrEmpty(SecureRecordBase.DataColumn.ToStringOrDefault(rec.Columns[ordClientId], null)) select rec).Distinct(
            new AbEntryComparer(ordClientId, ordContactNumber));

        /// <summary>
        /// Default ordinals 41 and 42 are the LeadId and LeadNumber columns. Empty lead ids are
        /// skipped, and duplicates by id and number keep the first row.
        /// </summary>
        public IEnumerable<Record> GetLeadRecords() => (from rec in this where !string.IsNullOrEmpty(rec.LeadId) select rec).Distinct(
            new LeadComparer(ordLeadId: 41, ordLeadNumber: 42));

        public IEnumerable<Record> GetLeadRecords(int ordLeadId, int ordLeadNumber) => (from rec in this where !string.IsNullOrEmpty(SecureRecordBase.DataColumn.ToStringOrDefault(rec.Columns[ordLeadId], null)) select rec).Distinct(
            new LeadComparer(ordLeadId, ordLeadNumber));

        /// <summary>
        /// Ignores rows whose column idx holds a null value, then orders the rest newest first and
        /// converts the top value. For two rows with a non-null date and one with null, the later
        /// of the two dates comes back. Null is returned when every row is null at idx.
        /// </summary>
        public DateTime? GetLastModifyDate(int idx)
        {
            var recs = (from rec in this where SecureRecordBase.IsNullValue(rec.Columns[idx]) == false select rec).ToList();
            if (recs.Count() == 0)
                return null;
            return SecureRecordBase.DataColumn.ToNullableDateTime((from rec in recs orderby SecureRecordBase.DataColumn.ToNullableDateTime(rec.Columns[idx], null) descending select rec).First().Columns[idx], null);
        }

        /// <summary>
        /// Slot 1 is read as Id and slot 2 as Number, matching the Record ordinals. A mismatch with
        /// the first row returns false and leaves the list unchanged. The array itself becomes the
        /// record's storage, so later writes to it by the caller show through the record.
        /// </summary>
        public bool Add(object[] data)
        {
            if (this.Count > 0 && !this.IsSame(SecureRecordBase.DataColumn.ToStringValue(data[1], null), SecureRecordBase.DataColumn.ToInt32Value(data[2], null)))
                return false;
            this.Add(new Record(data));
            return true;
        }

        /// <summary>
        /// Reads the key from fields 1 and 2, then copies every field into a fresh array sized to
        /// FieldCount. That array can exceed FixLength when the source returns extra columns.
        /// </summary>
        public bool Add(IDataRecord rec)
        {
            if (this.Count > 0 && !this.IsSame(rec.GetString(1), rec.GetInt32(2)))
                return false;

            object[] data = new object[rec.FieldCount];
            rec.GetValues(data);
            this.Add(new Record(data));
            return true;
        }

        /// <summary>
        /// Appends the same data values to every row the predicate accepts. Rows that fail the
        /// predicate keep their length, so rows in one list can end up with different column
        /// counts, which matters for Record.Equals.
        /// </summary>
        public void Extend(object[] data, Func<Record, bool> pr)
        {
            foreach (var rec in from rec in this where pr(rec) select rec)
                rec.Extend(data);
        }

        /// <summary>
        /// Each record's column array is copied, so resizing or reassigning slots in the copy
        /// leaves the original untouched. Column values that are reference objects are still shared
        /// between the two.
        /// </summary>
        public void CloneTo(out AppointmentData appt)
        {
            appt = new AppointmentData(this.Count);
            foreach (var rec in this)
            {
                rec.CloneTo(out Record rec2);
                appt.Add(rec2);
            }
        }

        /// <summary>
        /// The organizer, passed through Extensions.AsEnumerable, becomes the full-access list, and
        /// the deduplicated user owners become the read-access list. recMaster supplies both the
        /// first organizer candidate and the Private flag.
        /// </summary>
        public Valraria.Model.Security.IApptSecDescriptor GetSecDescriptor(Record recMaster)
        {
            return new ApptSecDescriptor(Extensions.AsEnumerable<string>(GetOrganizer(recMaster)), GetAttendees(), recMaster.Private);
        }

        /// <summary>
        /// Wraps one row as an object array. Getters convert the raw slot on each read, and setters
        /// store the value back into the same slot, so the array is the only storage.
        /// </summary>
        public class Record
        {
            protected object[] columns;

            public int RecordId { get => SecureRecordBase.DataColumn.ToInt32Value(columns[0], null); set => columns[0] = value; }
            public string Id { get => SecureRecordBase.DataColumn.ToStringValue(columns[1], null); set => columns[1] = value; }
            public int Number { get => SecureRecordBase.DataColumn.ToInt32Value(columns[2], null); set => columns[2] = value; }
            public short OwnerType { get => SecureRecordBase.DataColumn.ToInt16Value(columns[3], null); set => columns[3] = value; }
            public string OwnerId { get => SecureRecordBase.DataColumn.ToStringValue(columns[4], null); set => columns[4] = value; }
            [XmlElement(IsNullable = true)]
            public string OrganizerId { get => SecureRecordBase.DataColumn.ToStringOrDefault(columns[5], null); set => columns[5] = value; }
            public string Creator { get => SecureRecordBase.DataColumn.ToStringValue(columns[6], null); set => columns[6] = value; }
            /// <summary>
            /// Booleans are written in SmallInt form through ToDbTypedBool and read back with false
            /// as the default; Completed follows the same pattern.
            /// </summary>
            public bool Private { get => SecureRecordBase.ToBoolOrDefault(columns[7], false); set => columns[7] = SecureRecordBase.ToDbTypedBool(value, SqlDbType.SmallInt); }
            public int Type { get => SecureRecordBase.DataColumn.ToInt32Value(columns[8], null); set => columns[8] = value; }
            public DateTime StartDate { get => SecureRecordBase.DataColumn.ToDateTimeValue(columns[9], null); set => columns[9] = value; }
            public DateTime EndDate { get => SecureRecordBase.DataColumn.ToDateTimeValue(columns[10], null); set => columns[10] = value; }
            public string Subject { get => SecureRecordBase.DataColumn.ToStringValue(columns[11], null); set => columns[11] = value; }
            public bool Completed { get => SecureRecordBase.ToBoolOrDefault(columns[12], false); set => columns[12] = SecureRecordBase.ToDbTypedBool(value, SqlDbType.SmallInt); }
            public string Priority { get => SecureRecordBase.DataColumn.ToStringValue(columns[13], null); set => columns[13] = value; }
            public short Flags { get => SecureRecordBase.DataColumn.ToInt16Value(columns[14], 0); set => columns[14] = value; }
            public short IconType { get => SecureRecordBase.DataColumn.ToInt16Value(columns[15], 0); set => columns[15] = value; }
            public short Rsvp { get => SecureRecordBase.DataColumn.ToInt16Value(columns[16], 0); set => columns[16] = value; }
            public short PegBoardState { get => SecureRecordBase.DataColumn.ToInt16Value(columns[17], 0); set => columns[17] = value; }
            public short AlertFlag { get => SecureRecordBase.DataColumn.ToInt16Value(columns[18], 0); set => columns[18] = value; }
            [XmlElement(IsNullable = true)]
            public DateTime? LeadDate { get => SecureRecordBase.DataColumn.ToNullableDateTime(columns[19], null); set => columns[19] = value; }
            [XmlElement(IsNullable = true)]
            public DateTime? SnoozeDate { get => SecureRecordBase.DataColumn.ToNullableDateTime(columns[20], null); set => columns[20] = value; }
            public short EmailFlag { get => SecureRecordBase.DataColumn.ToInt16Value(columns[21], 0); set => columns[21] = value; }
            [XmlElement(IsNullable = true)]
            public DateTime? EmailDate { get => SecureRecordBase.DataColumn.ToNullableDateTime(columns[22], null); set => columns[22] = value; }
            [XmlElement(IsNullable = true)]
            public string ClientId { get => SecureRecordBase.DataColumn.ToStringOrDefault(columns[23], null); set => columns[23] = value ?? DBNull.Value as object; }
            public int ContactNumber { get => SecureRecordBase.DataColumn.ToInt32Value(columns[24], 0); set => columns[24] = value; }
            public short EntityType { get => SecureRecordBase.DataColumn.ToInt16Value(columns[25], 0); set => columns[25] = value; }
            [XmlElement(IsNullable = true)]
            public string MasterId { get => SecureRecordBase.DataColumn.ToStringOrDefault(columns[26], null); set => columns[26] = value; }
            public int MasterNumber { get => SecureRecordBase.DataColumn.ToInt32Value(columns[27], 0); set => columns[27] = value; }
            [XmlElement(IsNullable = true)]
            public string PlanId { get => SecureRecordBase.DataColumn.ToStringOrDefault(columns[28], null); set => columns[28] = value; }
            public int PlanNumber { get => SecureRecordBase.DataColumn.ToInt32Value(columns[29], 0); set => columns[29] = value; }
            public int RecurringId { get => SecureRecordBase.DataColumn.ToInt32Value(columns[30], 0); set => columns[30] = value; }
            [XmlElement(IsNullable = true)]
            public DateTime? Recurring_Start { get => SecureRecordBase.DataColumn.ToNullableDateTime(columns[31], null); set => columns[31] = value; }
            [XmlElement(IsNullable = true)]
            public DateTime? Recurring_End { get => SecureRecordBase.DataColumn.ToNullableDateTime(columns[32], null); set => columns[32] = value; }
            public short Recurring_Freq { get => SecureRecordBase.DataColumn.ToInt16Value(columns[33], 0); set => columns[33] = value; }
            public short Recurring_Occur { get => SecureRecordBase.DataColumn.ToInt16Value(columns[34], 0); set => columns[34] = value; }
            public short Recurring_DayOfWeek { get => SecureRecordBase.DataColumn.ToInt16Value(columns[35], 0); set => columns[35] = value; }
            public short Recurring_Skip { get => SecureRecordBase.DataColumn.ToInt16Value(columns[36], 0); set => columns[36] = value; }
            public short Recurring_Move { get => SecureRecordBase.DataColumn.ToInt16Value(columns[37], 0); set => columns[37] = value; }
            public DateTime CreateDate { get => SecureRecordBase.DataColumn.ToDateTimeValue(columns[38], null); set => columns[38] = value; }
            public long DataMachId { get => SecureRecordBase.DataColumn.ToInt64Value(columns[39], null); set => columns[39] = value; }
            public long SeqNo { get => SecureRecordBase.DataColumn.ToInt64Value(columns[40], null); set => columns[40] = value; }
            [XmlElement(IsNullable = true)]
            public string LeadId { get => SecureRecordBase.DataColumn.ToStringOrDefault(columns[41], null); set => columns[41] = value ?? DBNull.Value as object; }
            public int LeadNumber { get => SecureRecordBase.DataColumn.ToInt32Value(columns[42], 0); set => columns[42] = value; }
            public DateTime? LastModifyDate { get => SecureRecordBase.DataColumn.ToNullableDateTime(columns[43], null); set => columns[43] = value; }
            public string ModifiedBy { get => SecureRecordBase.DataColumn.ToStringValue(columns[44], null); set => columns[44] = value; }

            /// <summary>
            /// Returns the live array, not a copy. Extend replaces it with a resized array, so a
            /// reference taken before Extend no longer reflects the record.
            /// </summary>
            public object[] Columns { get => columns; }

            public Record()
            {
                this.columns = new object[FixLength];
            }

            public Record(object[] columns)
            {
                this.columns = columns;
            }

            /// <summary>
            /// Array.Resize allocates a new array of cur plus data.Length and copies the old slots;
            /// the loop then fills from index cur. A 45-slot row extended with three values ends at
            /// 48 slots, with the new values at 45 to 47.
            /// </summary>
            public void Extend(object[] data)
            {
                int cur = columns.Length;
                Array.Resize(ref this.columns, cur + data.Length);
                for (int i = 0; i < data.Length; this.columns[cur++] = data[i++])
                    ;
            }

            public void CloneTo(out AppointmentData.Record rec)
            {
                rec = new AppointmentData.Record((object[])this.columns.Clone());
            }

            /// <summary>
            /// Hashes only RecordId. Equals requires every column to match, so equal records always
            /// share a RecordId and therefore a hash.
            /// </summary>
            public override int GetHashCode()
            {
                return RecordId.GetHashCode();
            }

            /// <summary>
            /// Rows of different lengths are never equal. Otherwise slots are compared pairwise
            /// with object equality through SequenceEqual.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (ReferenceEquals(this, obj))
                    return true;

                if (!(obj is AppointmentData.Record rec))
                    return false;

                if (this.Columns.Length != rec.Columns.Length)
                    return false;

                return this.Columns.SequenceEqual(rec.Columns);
            }
        }

        /// <summary>
        /// Treats two rows as the same owner when OwnerId matches ignoring case; the owner type is
        /// not compared. The owner queries rely on this through Distinct.
        /// </summary>
        public class AttendeeComparer : System.Collections.Generic.IEqualityComparer<AppointmentData.Record>
        {
            public bool Equals(Record x, Record y) => string.Compare(x.OwnerId, y.OwnerId, StringComparison.OrdinalIgnoreCase) == 0;

            /// <summary>
            /// Hashing ignores case, so owners that differ only by case share a bucket and Distinct
            /// treats them as duplicates.
            /// </summary>
            public int GetHashCode(Record o)=> StringComparer.OrdinalIgnoreCase.GetHashCode(o.OwnerId);
        }

        /// <summary>
        /// Rows match when the string at ordClientId matches ignoring case and the integer at
        /// ordContactNumber is equal. The ordinals are stored per instance, so one comparer class
        /// can target the default columns or appended ones.
        /// </summary>
        public class AbEntryComparer : System.Collections.Generic.IEqualityComparer<AppointmentData.Record>
        {
            protected int ordClientId;
            protected int ordContactNumber;

            public AbEntryComparer(int ordClientId = 23, int ordContactNumber = 24)
            {
                this.ordClientId = ordClientId;
                this.ordContactNumber = ordContactNumber;
            }

            public bool Equals(Record x, Record y)
            {
                string cIdx = SecureRecordBase.DataColumn.ToStringValue(x.Columns[ordClientId], null);
                int cNum = SecureRecordBase.DataColumn.ToInt32Value(x.Columns[ordContactNumber], 0);

                if (string.Compare(cIdx, SecureRecordBase.DataColumn.ToStringValue(y.Columns[ordClientId], null), StringComparison.OrdinalIgnoreCase) != 0)
                    return false;
                if (cNum != SecureRecordBase.DataColumn.ToInt32Value(y.Columns[ordContactNumber], 0))
                    return false;

                return true;
            }

            public int GetHashCode(Record o)
            {
                string cIdx = SecureRecordBase.DataColumn.ToStringValue(o.Columns[ordClientId], null);
                int cNum = SecureRecordBase.DataColumn.ToInt32Value(o.Columns[ordContactNumber], 0);

                // Combines both key parts with XOR. Hashing cIdx requires a non-null
                // ClientId, which holds for rows already filtered on a non-empty value.
                return StringComparer.OrdinalIgnoreCase.GetHashCode(cIdx) ^ cNum.GetHashCode();
            }
        }

        /// <summary>
        /// Applies the same matching as AbEntryComparer to the lead id and lead number ordinals.
        /// Hashing combines the case-insensitive id hash with the number by XOR, so equal rows hash
        /// alike.
        /// </summary>
        public class LeadComparer : System.Collections.Generic.IEqualityComparer<AppointmentData.Record>
        {
            protected int ordLeadId;
            protected int ordLeadNumber;

            public LeadComparer(int ordLeadId = 41, int ordLeadNumber = 42)
            {
                this.ordLeadId = ordLeadId;
                this.ordLeadNumber = ordLeadNumber;
            }

            public bool Equals(Record x, Record y)
            {
                string cIdx = SecureRecordBase.DataColumn.ToStringValue(x.Columns[ordLeadId], null);
                int cNum = SecureRecordBase.DataColumn.ToInt32Value(x.Columns[ordLeadNumber], 0);

                if (string.Compare(cIdx, SecureRecordBase.DataColumn.ToStringValue(y.Columns[ordLeadId], null), StringComparison.OrdinalIgnoreCase) != 0)
                    return false;
                if (cNum != SecureRecordBase.DataColumn.ToInt32Value(y.Columns[ordLeadNumber], 0))
                    return false;

                return true;
            }

            public int GetHashCode(Record o)
            {
                string cIdx = SecureRecordBase.DataColumn.ToStringValue(o.Columns[ordLeadId], null);
                int cNum = SecureRecordBase.DataColumn.ToInt32Value(o.Columns[ordLeadNumber], 0);

                return StringComparer.OrdinalIgnoreCase.GetHashCode(cIdx) ^ cNum.GetHashCode();
            }
        }

        /// <summary>
        /// Copies both owner sequences into lists at construction, which enumerates the deferred
        /// queries from GetSecDescriptor once. Later changes to the source rows do not alter the
        /// descriptor.
        /// </summary>
        internal class ApptSecDescriptor : Valraria.Model.Security.IApptSecDescriptor, Valraria.Model.Security.ISecDescriptor2LvlEx, Valraria.Model.Security.ISecDataDescriptorEx, Valraria.Model.Security.ISecDescriptor
        {
            protected List<string> fullAccess = new List<string>();
            protected List<string> readAccess = new List<string>();
            protected bool isPrivate;

            public IEnumerable<string> FullAccess => fullAccess;
            public IEnumerable<string> ReadAccess => readAccess;
            public bool Private => isPrivate;

            public ApptSecDescriptor(IEnumerable<string> fullAccess, IEnumerable<string> readAccess, bool bPrivate)
            {
                this.fullAccess.AddRange(fullAccess);
                this.readAccess.AddRange(readAccess);
                isPrivate = bPrivate;
            }
        }
    }
}
