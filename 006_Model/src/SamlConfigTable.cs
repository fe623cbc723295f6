/*
 * Defines a FieldSchemaMapper for one string-table-named table and a fixed nineteen-slot record
 * type for its rows. SamlConfigAccess hands out instances as the entity's Creator, and the
 * constructor sets SearchMode off before OnBeforeBuild. SamlConfigRecord keeps every column as a
 * boxed value in one array that starts as all DBNull. Its named properties and its indexer read
 * and write that same array.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using Valraria.Model;
using Valraria.Model.Query;

internal class SamlConfigTable : FieldSchemaMapper
{
    public SamlConfigTable(IAccessContext c)
        : base(c, null, StringTableLoader.GetString(65757))
    {
        SearchMode = false;
        OnBeforeBuild(true);
    }

    /// <summary>
    /// Property indices 0 to 18 are the positions a reader or the array conversion uses, so
    /// inserting a field shifts every later index and the constructor's DBNull list must grow with
    /// it.
    /// </summary>
    public class SamlConfigRecord
    {
        protected Object[] values;

        public Object RecordId { get { return values[0]; } set { values[0] = value; } }
        public Object Database { get { return values[1]; } set { values[1] = value; } }
        public Object Status { get { return values[2]; } set { values[2] = value; } }
        public Object IDPId { get { return values[3]; } set { values[3] = value; } }
        public Object IDPName { get { return values[4]; } set { values[4] = value; } }
        public Object IDPLogin { get { return values[5]; } set { values[5] = value; } }
        public Object IDPLogout { get { return values[6]; } set { values[6] = value; } }
        public Object IDPCertificate { get { return values[7]; } set { values[7] = value; } }
        public Object SPIssuer { get { return values[8]; } set { values[8] = value; } }
        public Object SPLogout { get { return values[9]; } set { values[9] = value; } }
        public Object SPSigningAlgorithm { get { return values[10]; } set { values[10] = value; } }
        public Object SPSigningCertificate { get { return values[11]; } set { values[11] = value; } }
        public Object SingleLogout { get { return values[12]; } set { values[12] = value; } }
        public Object HttpBindingType { get { return values[13]; } set { values[13] = value; } }
        public Object Assertion { get { return values[14]; } set { values[14] = value; } }
        public Object CreateDate { get { return values[15]; } set { values[15] = value; } }
        public Object CreatorId { get { return values[16]; } set { values[16] = value; } }
        public Object LastModifyDate { get { return values[17]; } set { values[17] = value; } }
        public Object ModifiedById { get { return values[18]; } set { values[18] = value; } }

        public SamlConfigRecord()
        {
            values = new Object[] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
        }

        /// <summary>
        /// Takes the array as is; within the class only Clone calls it, so there is no public way
        /// to wrap an existing array.
        /// </summary>
        protected SamlConfigRecord(Object[] r)
        {
            values = r;
        }

        /// <summary>
        /// Returns 19 for a record built by the public constructor or cloned from one, since no
        /// member resizes the array.
        /// </summary>
        public Int32 GetFieldCount()
        {
            return values.Length;
        }

        public Object this[int idx]
        {
            get
            {
                return values[idx];
            }

            set
            {
                values[idx] = value;
            }
        }

        /// <summary>
        /// Exposes the internal array, not a copy, so writes through it change the record.
        /// </summary>
        public static implicit operator Object[](SamlConfigRecord r) { return r.values; }

        public SamlConfigRecord Clone()
        {
            return new SamlConfigRecord((Object[])values.Clone());
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            if (obj is SamlConfigRecord == false)
                return false;

            SamlConfigRecord other = obj as SamlConfigRecord;

            if (this.values.Length != other.values.Length)
                return false;

            // Element-wise Equals, so a record equals its Clone until either is changed.
            return this.values.SequenceEqual(other.values);
        }

        public override int GetHashCode()
        {
            int h = 19;

            foreach (Object o in values)
            {
                // Same fold as ProcessStageRecord, h*31 plus each slot's hash starting from 19;
                // over nineteen slots the product soon exceeds the Int32 range and wraps in an
                // unchecked context.
                h = h * 31 + o.GetHashCode();
            }

            return h;
        }
    }
}
