using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Query;

/// <summary>
/// Data Agent for Notes
/// </summary>
internal class NoteStore : SqlQueryBuilder
{
    public NoteStore(IAccessContext c) : base(c, null, StringTableLoader.GetString(61028))
    {
        this.SearchMode = false;
        OnBeforeBuild(true);
    }

    /// <summary>
    /// Prepares the command that reads Notes and declares its parameters.
    /// </summary>
    public void BuildSelectCommand()
    {
        // Column positions 1 to 19 line up with the Record2 slots of the same index. Position 0 is
        // the record id, which is not declared as a parameter here.
        var dataMachine = Columns2[1];
        var sequence = Columns2[2];
        var owner = Columns2[3];
        var client = Columns2[4];
        var contact = Columns2[5];
        var type = Columns2[6];
        var isPrivate = Columns2[7];
        var date = Columns2[8];
        var time = Columns2[9];
        var newRecord = Columns2[10];
        var ownedBy = Columns2[11];
        var noteType = Columns2[12];
        var readPriv = Columns2[13];
        var readOnlyId = Columns2[14];
        var synchFlags = Columns2[15];
        var entityType = Columns2[16];
        var textCol = Columns2[17];
        var richText = Columns2[18];
        var noteFlags = Columns2[19];

        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(135468), dataMachine);
        DeclareParameter(StringTableLoader.GetString(135466), sequence);
        DeclareParameter(StringTableLoader.GetString(135479), owner);
        DeclareParameter(StringTableLoader.GetString(135485), client);
        DeclareParameter(StringTableLoader.GetString(135483), contact);
        DeclareParameter(StringTableLoader.GetString(135361), type);
        DeclareParameter(StringTableLoader.GetString(135374), isPrivate);
        DeclareParameter(StringTableLoader.GetString(135380), date);
        DeclareParameter(StringTableLoader.GetString(135378), time);
        DeclareParameter(StringTableLoader.GetString(135384), newRecord);
        DeclareParameter(StringTableLoader.GetString(135397), ownedBy);
        DeclareParameter(StringTableLoader.GetString(135404), noteType);
        DeclareParameter(StringTableLoader.GetString(135402), readPriv);
        DeclareParameter(StringTableLoader.GetString(135409), readOnlyId);
        DeclareParameter(StringTableLoader.GetString(135416), synchFlags);
        DeclareParameter(StringTableLoader.GetString(135301), entityType);
        DeclareParameter(StringTableLoader.GetString(135298), textCol);
        DeclareParameter(StringTableLoader.GetString(135304), richText);
        DeclareParameter(StringTableLoader.GetString(135317), noteFlags);

        // The format string takes the table name first and then the nineteen column names in this
        // exact order. Reordering the arguments would shift every placeholder.
        Command.CommandText = string.Format(StringTableLoader.GetString(135314),
                                            ClauseContext.Name,
                                            dataMachine.Name,
                                            sequence.Name,
                                            owner.Name,
                                            client.Name,
                                            contact.Name,
                                            type.Name,
                                            isPrivate.Name,
                                            date.Name,
                                            time.Name,
                                            newRecord.Name,
                                            ownedBy.Name,
                                            noteType.Name,
                                            readPriv.Name,
                                            readOnlyId.Name,
                                            synchFlags.Name,
                                            entityType.Name,
                                            textCol.Name,
                                            richText.Name,
                                            noteFlags.Name);
    }

    /// <summary>
    /// Allocates the data machine id and sequence number before the other parameters are set, so
    /// the insert always carries freshly taken identifiers. The value that ExecuteScalar returns
    /// becomes the record id.
    /// </summary>
    public void InsertRecord(Record2 item, SqlTransaction transaction)
    {
        // This must run before the command executes. Those two parameters are set only here, so
        // they would otherwise keep whatever values an earlier insert left in them.
        ReadSequenceNumbers(item, transaction);
        AddRecordParameters(item);

        item.RecordId = Command.ExecuteScalar();
    }

    /// <summary>
    /// Reads the notes that match the scope.
    /// </summary>
    /// <returns>List of <see cref="Record2"/></returns>
    public IEnumerable<Record2> EnumerateRecords(Clause scope)
    {
        // The query text is rebuilt on every call from the scope. It replaces whatever CommandText
        // the shared Command held before.
        StringBuilder sb = new StringBuilder(512);

        var clause = ToSqlWithOption(scope, null);
        AppendSelect(sb);
        AppendTableHeader(sb);
        AppendBlock2(sb, clause);

        Command.CommandText = sb.ToString();
        // This is an iterator, so nothing executes until the caller enumerates. The reader stays
        // open until enumeration finishes or the enumerator is disposed.
        using (var rdr = Command.ExecuteReader())
        {
            if (rdr.HasRows)
            {
                while (rdr.Read())
                {
                    // Each row gets its own Record2, and the reader copies the row's columns
                    // straight into its backing array through the implicit object[] conversion.
                    var r = new Record2();
                    rdr.GetValues(r);
                    yield return r;
                }
            }
        }
    }

    /// <summary>
    /// Sets the record id parameter.
    /// </summary>
    protected void AddRecordIdParameter(Record2 item)
    {
        SetParameterValue(StringTableLoader.GetString(136900), item.RecordId);
    }

    /// <summary>
    /// Allocates the record's identifiers.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <param name="transaction">The transaction.</param>
    protected void ReadSequenceNumbers(Record2 item, SqlTransaction transaction)
    {
        // Takes identifiers from the shared id range inside the caller's transaction, so they
        // follow the fate of that transaction along with the insert.
        AccessBase.AllocateDefaultIdRange(transaction, 6, out long dataMachineId, out long sequenceNumber);

        item.DataMachineId = dataMachineId;
        item.SequenceNumber = sequenceNumber;

        // These parameter names match the ones BuildSelectCommand declares for columns 1 and 2.
        SetParameterValue(StringTableLoader.GetString(135468), item.DataMachineId);
        SetParameterValue(StringTableLoader.GetString(135466), item.SequenceNumber);
    }

    /// <summary>
    /// Adds the parameters.
    /// </summary>
    protected void AddRecordParameters(Record2 item)
    {
        SetParameterValue(StringTableLoader.GetString(135479), item.OwnerId);
        SetParameterValue(StringTableLoader.GetString(135485), item.ClientId);
        SetParameterValue(StringTableLoader.GetString(135483), item.ContactNumber);

        SetParameterValue(StringTableLoader.GetString(135361), item.Type);
        SetParameterValue(StringTableLoader.GetString(135374), item.Private);
        SetParameterValue(StringTableLoader.GetString(135380), item.DateCol);
        SetParameterValue(StringTableLoader.GetString(135378), item.TimeCol);
        SetParameterValue(StringTableLoader.GetString(135384), item.NewRecord);
        SetParameterValue(StringTableLoader.GetString(135397), item.OwnedById);
        SetParameterValue(StringTableLoader.GetString(135404), item.NoteType);
        SetParameterValue(StringTableLoader.GetString(135402), item.ReadPriv);
        SetParameterValue(StringTableLoader.GetString(135409), item.ReadOnlyId);
        SetParameterValue(StringTableLoader.GetString(135416), item.SynchFlags);
        SetParameterValue(StringTableLoader.GetString(135301), item.EntityType);
        // The text column is written only when RichText is DBNull. When rich text is present, the
        // plain text is sent as DBNull, so a record stores one form or the other, never both.
        SetParameterValue(StringTableLoader.GetString(135298), DBNull.Value.Equals(item.RichText) ? item.TextCol : DBNull.Value);
        SetParameterValue(StringTableLoader.GetString(135304), item.RichText);
        SetParameterValue(StringTableLoader.GetString(135317), item.NoteFlags);
    }

    /// <summary>
    /// The int arguments are boxed into slots 1 and 2. Ids from ReadSequenceNumbers are stored as
    /// long, so the boxed types can differ between the two paths.
    /// </summary>
    public static Record2 CreateRecord(int dataMachineId, int sequenceNumber)
    {
        return new Record2(dataMachineId, sequenceNumber);
    }

    /// <summary>
    /// Row object for notes
    /// </summary>
    public class Record2
    {
        // Avoid making full-blown objects for every database row returned.
        protected object[] values;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Record2"/> class.
        /// </summary>
        public Record2()
        {
            // Twenty-one slots, 0 to 20, all starting as DBNull so that unset columns are sent to SQL
            // as NULL.
            values = new object[]
            {
                DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
                DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
                DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
                DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
                DBNull.Value
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Record2"/> class.
        /// </summary>
        /// <param name="entType">The data machine id.</param>
        /// <param name="inNumber">The sequence number.</param>
        public Record2(int entType, int inNumber)
        {
            // Only the data machine id (slot 1) and the sequence number (slot 2) are filled in.
            // The record id stays DBNull until an insert assigns it.
            values = new object[]
            {
                DBNull.Value, entType, inNumber, DBNull.Value, DBNull.Value,
                DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
                DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
                DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
                DBNull.Value
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Record2"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        protected Record2(object[] row)
        {
            // Keeps the given array itself rather than a copy. Clone passes in a fresh copy for
            // exactly this reason.
            values = row;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Gets or sets the record id.
        /// </summary>
        /// <value>
        /// The record id.
        /// </value>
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

        /// <summary>
        /// Gets or sets the owner id.
        /// </summary>
        /// <value>
        /// The owner id.
        /// </value>
        public object OwnerId
        {
            get { return values[3]; }
            set { values[3] = value; }
        }

        /// <summary>
        /// Gets or sets the client id.
        /// </summary>
        /// <value>
        /// The client id.
        /// </value>
        public object ClientId
        {
            get { return values[4]; }
            set { values[4] = value; }
        }

        /// <summary>
        /// Gets or sets the contact number.
        /// </summary>
        /// <value>
        /// The contact number.
        /// </value>
        public object ContactNumber
        {
            get { return values[5]; }
            set { values[5] = value; }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public object Type
        {
            get { return values[6]; }
            set { values[6] = value; }
        }

        /// <summary>
        /// Gets or sets the private.
        /// </summary>
        /// <value>
        /// The private.
        /// </value>
        public object Private
        {
            get { return values[7]; }
            set { values[7] = value; }
        }

        /// <summary>
        /// Gets or sets the date col.
        /// </summary>
        /// <value>
        /// The date col.
        /// </value>
        public object DateCol
        {
            get { return values[8]; }
            set { values[8] = value; }
        }

        /// <summary>
        /// Gets or sets the time col.
        /// </summary>
        /// <value>
        /// The time col.
        /// </value>
        public object TimeCol
        {
            get { return values[9]; }
            set { values[9] = value; }
        }

        /// <summary>
        /// Gets or sets the new record.
        /// </summary>
        /// <value>
        /// The new record.
        /// </value>
        public object NewRecord
        {
            get { return values[10]; }
            set { values[10] = value; }
        }

        /// <summary>
        /// Gets or sets the owned by id.
        /// </summary>
        /// <value>
        /// The owned by id.
        /// </value>
        public object OwnedById
        {
            get { return values[11]; }
            set { values[11] = value; }
        }

        /// <summary>
        /// Gets or sets the type of the note.
        /// </summary>
        /// <value>
        /// The type of the note.
        /// </value>
        public object NoteType
        {
            get { return values[12]; }
            set { values[12] = value; }
        }

        /// <summary>
        /// Gets or sets the read priv.
        /// </summary>
        /// <value>
        /// The read priv.
        /// </value>
        public object ReadPriv
        {
            get { return values[13]; }
            set { values[13] = value; }
        }

        /// <summary>
        /// Gets or sets the read only id.
        /// </summary>
        /// <value>
        /// The read only id.
        /// </value>
        public object ReadOnlyId
        {
            get { return values[14]; }
            set { values[14] = value; }
        }

        /// <summary>
        /// Gets or sets the synch flags.
        /// </summary>
        /// <value>
        /// The synch flags.
        /// </value>
        public object SynchFlags
        {
            get { return values[15]; }
            set { values[15] = value; }
        }

        /// <summary>
        /// Gets or sets the type of the entity.
        /// </summary>
        /// <value>
        /// The type of the entity.
        /// </value>
        public object EntityType
        {
            get { return values[16]; }
            set { values[16] = value; }
        }

        /// <summary>
        /// Gets or sets the text col.
        /// </summary>
        /// <value>
        /// The text col.
        /// </value>
        public object TextCol
        {
            get { return values[17]; }
            set { values[17] = value; }
        }

        /// <summary>
        /// Gets or sets the rich text.
        /// </summary>
        /// <value>
        /// The rich text.
        /// </value>
        public object RichText
        {
            get { return values[18]; }
            set { values[18] = value; }
        }

        /// <summary>
        /// Gets or sets the note flags.
        /// </summary>
        /// <value>
        /// The note flags.
        /// </value>
        public object NoteFlags
        {
            get { return values[19]; }
            set { values[19] = value; }
        }

        /// <summary>
        /// Gets or sets the important.
        /// </summary>
        /// <value>
        /// The important.
        /// </value>
        public object Important
        {
            get { return values[20]; }
            set { values[20] = value; }
        }

        /// <summary>
        /// Returns the value of the element at position idx.
        /// </summary>
        /// <param name="idx">Element's position in the array</param>
        /// <returns>The value</returns>
        public object this[int idx]
        {
            get => values[idx];
            set => values[idx] = value;
        }

        /// <summary>
        /// Exposes the live backing array, so any writes through the result change this record
        /// directly.
        /// </summary>
        public static implicit operator object[](Record2 r) => r.values;

        /// <summary>
        /// The copy is shallow. The array is new, but the values inside it are shared, which is
        /// fine for boxed values and strings.
        /// </summary>
        public Record2 Clone() => new Record2((object[])values.Clone());

        #endregion

        #region Equality

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj == null)
            {
                return false;
            }

            if (!(obj is Record2 other))
            {
                return false;
            }

            if (values.Length != other.values.Length)
            {
                return false;
            }

            // SequenceEqual compares slot by slot with object.Equals. A boxed int and a boxed long
            // holding the same number therefore count as unequal.
            return values.SequenceEqual(other.values);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var retval = 19;

                foreach (var o in values)
                {
                    // Each slot must be non-null, because calling GetHashCode on a null entry
                    // throws. DBNull.Value is an object and hashes normally.
                    retval = retval * 31 + o.GetHashCode();
                }

                return retval;
            }
        }

        #endregion

    }
}
