/*
 * Builds and runs the SQL for the table named by ClauseContext, and holds each row as a Record2
 * whose eight values sit in one object array. BuildUpdateCommand prepares a parameterized insert
 * that InsertRecord fills and runs, and BuildDeleteCommand prepares the delete that DeleteRecord
 * runs by identity. All of them share one Command, so each build step has to come before its
 * matching execute. EnumerateRecords replaces that Command's text with a select when enumerated.
 * Record2 instances gain allocated ids and the database identity on insert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;

using Valraria.Model;
using Valraria.Model.Query;

/// <summary>
/// CurrencyExchangeRepository serves to create insert statements for Currency 
/// </summary>
internal class CurrencyExchangeRepository : CurrencyExchangeSchema2
{
    /// <summary>
    /// A null command goes to the base, and OnBeforeBuild(true) registers the key field and every
    /// selectable field before any statement is built.
    /// </summary>
    public CurrencyExchangeRepository(IAccessContext env)
        : base(env, null, "L")
    {
        SearchMode = false;
        OnBeforeBuild(true);
    }
    /// <summary>
    /// Prepares the insert that InsertRecord executes; it must run before InsertRecord, because
    /// InsertRecord only sets values on the parameters declared here.
    /// </summary>
    public void BuildUpdateCommand()
    {
        var c1 = Columns2[1];
        var c2 = Columns2[2];
        var c3 = Columns2[3];
        var c4 = Columns2[4];
        var c5 = Columns2[5];
        var c6 = Columns2[6];
        var c7 = Columns2[7];
        
        ResetCommandParameters();
        // The first two parameters are named through the same string table lookups that
        // ApplySequenceValues uses to set them, so both places must keep the same ids.
        DeclareParameter(StringTableLoader.GetString(87322), c1);
        DeclareParameter(StringTableLoader.GetString(87328), c2);
        DeclareParameter("CurrencyID", c3);
        DeclareParameter("Rate", c4);
        DeclareParameter("Descr", c5);
        DeclareParameter("CreatorID", c6);
        DeclareParameter("CreateDate", c7);

        // SELECT SCOPE_IDENTITY() runs in the same batch as the insert, so the single
        // ExecuteScalar in InsertRecord returns the new row's identity.
        Command.CommandText = string.Format(
            @"insert into {0}({1},{2},{3},{4},{5},{6},{7})
                VALUES(@{1},@{2},@{3},@{4},@{5},@{6},@{7});
                SELECT SCOPE_IDENTITY()",
            this.ClauseContext.Name, c1.Name, c2.Name, c3.Name, c4.Name, c5.Name, c6.Name, c7.Name
            );
    }

    public void BuildDeleteCommand()
    {
        // Column 0 is the identity column that the insert leaves out and RecordId holds.
        var c0 = Columns2[0];

        ResetCommandParameters();
        DeclareParameter("CurrencyExchangeThreadID", c0);

        // The placeholder is fixed text, so it matches the parameter name declared just above.
        Command.CommandText = string.Format(
            @"delete from {0} where {1}=@CurrencyExchangeThreadID",
            this.ClauseContext.Name, c0.Name
            );
    }

    /// <summary>
    /// The command must first have been prepared by BuildDeleteCommand.
    /// </summary>
    public void DeleteRecord(CurrencyExchangeRepository.Record2 cr)
    {
        // Only the identity is bound, so RecordId must already hold a value from an earlier insert
        // or read.
        AddRecordIdParameter(cr);
        Command.ExecuteNonQuery();
    }

    /// <summary>
    /// The order matters: allocated ids first, then the data fields, then execution, which writes
    /// the identity back into the record.
    /// </summary>
    public void InsertRecord(CurrencyExchangeRepository.Record2 cr, System.Data.SqlClient.SqlTransaction tr)
    {
        ApplySequenceValues(cr, tr);
        AddRecordParameters(cr);
        // SCOPE_IDENTITY returns a numeric value, so RecordId holds a decimal here rather than an
        // int.
        cr.RecordId = Command.ExecuteScalar();
    }
    /// <summary>
    /// Returns a stream of records.
    /// </summary>
    public IEnumerable<CurrencyExchangeRepository.Record2> EnumerateRecords(Clause c)
    {
        // As an iterator, nothing below runs until the caller starts enumerating.
        var sb = new StringBuilder(512);
        // No read option is passed, and a null clause gives an empty filter, so every row is
        // selected.
        var where = ToSqlWithOption(c, null);
        AppendSelect(sb);
        AppendTableHeader(sb);
        AppendBlock2(sb, where);
        // This overwrites the shared command text, so a prepared insert or delete has to be built
        // again afterwards.
        Command.CommandText = sb.ToString();
        // The reader stays open while the caller iterates and is disposed when the loop ends or
        // the enumerator is disposed early.
        using (var r = Command.ExecuteReader())
            if (r.HasRows)
                while (r.Read())
                {
                    var cr = new Record2();
                    // The implicit conversion hands over the record's own array, so GetValues
                    // writes the row straight into the new record, up to eight columns.
                    r.GetValues(cr);
                    yield return cr;
                }
    }

    protected void AddRecordIdParameter(Record2 cr)
    {
        SetParameterValue("CurrencyExchangeThreadID", cr.RecordId);
    }
    protected void ApplySequenceValues(Record2 cr, System.Data.SqlClient.SqlTransaction tr)
    {
        long id, num;
        // The allocated id and number go both into the record and into the first two insert
        // parameters.
        AccessBase.AllocateDefaultIdRange(tr, 5, out id, out num);
        cr.DataMachineId = id;
        cr.SequenceNumber = num;
        SetParameterValue(StringTableLoader.GetString(87322), cr.DataMachineId);
        SetParameterValue(StringTableLoader.GetString(87328), cr.SequenceNumber);
    }

    protected void AddRecordParameters(Record2 cr)
    {
        SetParameterValue("CurrencyID", cr.CurrencyId);
        SetParameterValue("Rate", cr.Rate);
        SetParameterValue("Descr", cr.Description);
        SetParameterValue("CreatorID", cr.CreatorId);
        SetParameterValue("CreateDate", cr.CreateDate);
    }
    /// <summary>
    /// Returns a new record
    /// </summary>
    public static Record2 CreateRecord(int dataMachineId, int sequenceNumber)
    {
        // Only the two ids are set and the other slots stay DBNull; InsertRecord overwrites both
        // ids with newly allocated values.
        return new Record2(dataMachineId, sequenceNumber);
    }

    public class Record2
    {
        /// <summary>
        /// Slots are 0 identity, 1 and 2 the allocated ids, 3 currency, 4 rate, 5 creator, 6
        /// description, 7 create date.
        /// </summary>
        protected object[] values;

        public object RecordId
        {
            get { return values[0]; }
            set { values[0] = value; }
        }
        public object DataMachineId
        {
            get { return values[1]; }
            set { values[1] = value; }
        }
        public object SequenceNumber
        {
            get { return values[2]; }
            set { values[2] = value; }
        }
        public object CurrencyId
        {
            get { return values[3]; }
            set { values[3] = value; }
        }
        public object Rate
        {
            get { return values[4]; }
            set { values[4] = value; }
        }
        public object CreatorId
        {
            get { return values[5]; }
            set { values[5] = value; }
        }
        public object Description
        {
            get { return values[6]; }
            set { values[6] = value; }
        }

        public object CreateDate
        {
            get { return values[7]; }
            set { values[7] = value; }
        }
        public Record2()
        {
            // Every slot starts as DBNull rather than null, so unset fields read as database
            // nulls.
            values = new object[] { System.DBNull.Value, System.DBNull.Value, System.DBNull.Value, System.DBNull.Value, System.DBNull.Value, System.DBNull.Value, System.DBNull.Value, System.DBNull.Value };
        }
        public Record2(int dataMachineId, int sequenceNumber)
        {
            values = new object[] { System.DBNull.Value, dataMachineId, sequenceNumber, System.DBNull.Value, System.DBNull.Value, System.DBNull.Value, System.DBNull.Value, System.DBNull.Value };
        }
        protected Record2(object[] values)
        {
            // The array is used as given, without copying; Clone relies on this to hand over its
            // copy.
            this.values = values;
        }

        public int GetFieldCount()
        {
            return values.Length;
        }
        public object this[int idx]
        {
            set { values[idx] = value; }
            get { return values[idx]; }
        }
        /// <summary>
        /// This returns the live array, not a copy, so writes through it change the record.
        /// </summary>
        public static implicit operator object[](Record2 r)
        {
            return r.values;
        }
        public Record2 Clone()
        {
            // The array copy is shallow: the clone gets its own slots, but the elements are the
            // same objects.
            return new Record2(values.Clone() as object[]);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            if (obj == null)
                return false;
            var other = obj as Record2;
            if (other == null)
                return false;
            // Records from the public constructors always have eight slots; the protected one can
            // take an array of any length.
            if (values.Length != other.values.Length)
                return false;
            // Elements are compared with Equals, so DBNull.Value slots match and boxed ints match
            // by value; new Record2(1, 2) equals another new Record2(1, 2).
            return values.SequenceEqual(other.values);
        }

        public override int GetHashCode()
        {
            // Folds the element hashes in order from seed 19 with multiplier 31, giving
            // (19*31+a)*31+b for two slots that hash to a and b, so equal records hash alike.
            int hash = 19;
            foreach (var obj in values)
            {
                hash = hash * 31 + obj.GetHashCode();
            }
            return hash;
        }
    }
}
