/*
 * Stores link records, each tied to a parent id, parent number, entity type and index and carrying
 * description, number, extension and default values, through SQL insert, select, update and delete
 * commands on one shared Command. Each Build*Command method resets that command's parameters,
 * declares the ones it needs and sets the command text, and the matching Insert, Update6 or Delete
 * call then fills those parameters from a LinkRecord and runs it, so a Build call must come before
 * its action. LinkRecord keeps its fields in one object array whose slots line up with the column
 * positions in Columns2, which lets a data reader fill a record directly.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;

internal class EntityLinkAccess : PhoneFieldMapper
{
    #region Constructors
    /// <summary>
    /// The base receives a null second argument and a string-table entry; search mode is switched
    /// off here, while reads in PhoneLogAccess switch it on, and the build hook runs after that.
    /// </summary>
    public EntityLinkAccess(IAccessContext context)
        : base(context, null, StringTableLoader.GetString(158923))
    {
        SearchMode = false;
        OnBeforeBuild(true);
    }
    #endregion

    #region Create
    public void BuildInsertCommand()
    {
        // Columns 1 to 8 match LinkRecord slots ParentId through Default; slot 0, the record id,
        // is left out, and Insert takes it from the scalar value the command returns.
        SecureRecordBase.DataColumn parentIdType = Columns2[1];
        SecureRecordBase.DataColumn parentNumberType = Columns2[2];
        SecureRecordBase.DataColumn entityTypeType = Columns2[3];
        SecureRecordBase.DataColumn indexType = Columns2[4];
        SecureRecordBase.DataColumn descriptionType = Columns2[5];
        SecureRecordBase.DataColumn numberType = Columns2[6];
        SecureRecordBase.DataColumn extensionType = Columns2[7];
        SecureRecordBase.DataColumn defaultType = Columns2[8];

        ResetCommandParameters();
        // Each parameter name must be the same string-table entry that AddLinkParameters uses for
        // the value, since that name is what ties the declared parameter to the value set later.
        DeclareParameter(StringTableLoader.GetString(136698), parentIdType);
        DeclareParameter(StringTableLoader.GetString(136577), parentNumberType);
        DeclareParameter(StringTableLoader.GetString(136584), entityTypeType);
        DeclareParameter(StringTableLoader.GetString(136599), indexType);
        DeclareParameter(StringTableLoader.GetString(136606), descriptionType);
        DeclareParameter(StringTableLoader.GetString(136603), numberType);
        DeclareParameter(StringTableLoader.GetString(136608), extensionType);
        DeclareParameter(StringTableLoader.GetString(136621), defaultType);
        Command.CommandText = string.Format(StringTableLoader.GetString(136628), ClauseContext.Name, parentIdType.Name, parentNumberType.Name, entityTypeType.Name, indexType.Name, descriptionType.Name, numberType.Name, extensionType.Name, defaultType.Name);
    }

    /// <summary>
    /// Requires BuildInsertCommand to have run since any other Build call, because every Build
    /// resets the parameters. With create true all eight link values are set, and the single value
    /// the command returns becomes RecordId.
    /// </summary>
    public void Insert(LinkRecord record)
    {
        AddLinkParameters(record, true);
        record.RecordId = Command.ExecuteScalar();
    }
    #endregion

    #region Read
    /// <summary>
    /// This is an iterator, so nothing runs until enumeration starts; the query text is written
    /// into the shared Command and the reader opened lazily, and the finally block disposes the
    /// reader when the loop ends or the caller disposes the enumerator early.
    /// </summary>
    public IEnumerable<LinkRecord> ReadLinks(string searchString, string orderString)
    {
        SqlDataReader reader = null;

        try
        {
            StringBuilder sb = new StringBuilder(512);
            // The query is assembled as select list, table header, search clause and order clause,
            // in that order.
            AppendSelect(sb);
            AppendTableHeader(sb);
            AppendBlock2(sb, searchString);
            AppendBlock(sb, orderString);

            Command.CommandText = sb.ToString();
            reader = Command.ExecuteReader();
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    LinkRecord record = new LinkRecord();
                    // GetValues writes through the implicit object[] conversion straight into the
                    // record's own array, copying as many columns as the smaller of the row width
                    // and the 11 slots; slots with no column keep DBNull.
                    reader.GetValues(record);
                    yield return record;
                }
            }
        }
        finally
        {
            if (reader != null)
                reader.Dispose();
        }
    }
    #endregion

    #region Update
    public void BuildUpdateCommand()
    {
        // Only the record id and the editable slots 5 to 8 are declared; parent id, parent number,
        // entity type and index have no parameters and cannot be changed through this command.
        SecureRecordBase.DataColumn recordIdType = Columns2[0];
        SecureRecordBase.DataColumn descriptionType = Columns2[5];
        SecureRecordBase.DataColumn numberType = Columns2[6];
        SecureRecordBase.DataColumn extensionType = Columns2[7];
        SecureRecordBase.DataColumn defaultType = Columns2[8];

        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(136353), recordIdType);
        DeclareParameter(StringTableLoader.GetString(136606), descriptionType);
        DeclareParameter(StringTableLoader.GetString(136603), numberType);
        DeclareParameter(StringTableLoader.GetString(136608), extensionType);
        DeclareParameter(StringTableLoader.GetString(136621), defaultType);
        Command.CommandText = string.Format(StringTableLoader.GetString(136360), ClauseContext.ToSqlText(), ClauseContext.Alias, recordIdType.Name, descriptionType.Name, numberType.Name, extensionType.Name, defaultType.Name);
    }

    /// <summary>
    /// Needs BuildUpdateCommand first; create false sets only description, number, extension and
    /// default, matching the parameters declared there.
    /// </summary>
    public void Update6(LinkRecord record)
    {
        AddRecordIdParameter(record);
        AddLinkParameters(record, false);
        Command.ExecuteNonQuery();
    }
    #endregion

    #region Delete
    public void BuildDeleteCommand()
    {
        // Only the record id is declared, so Delete must set nothing else.
        SecureRecordBase.DataColumn recordIdType = Columns2[0];

        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(136353), recordIdType);
        Command.CommandText = string.Format(StringTableLoader.GetString(134033), ClauseContext.ToSqlText(), ClauseContext.Alias, recordIdType.Name);
    }

    public void Delete(LinkRecord record)
    {
        AddRecordIdParameter(record);
        Command.ExecuteNonQuery();
    }
    #endregion

    #region Privates
    protected void AddRecordIdParameter(LinkRecord record)
    {
        SetParameterValue(StringTableLoader.GetString(136353), record.RecordId);
    }

    /// <summary>
    /// The create flag decides whether the four parent and position values are set, because the
    /// update command declares no parameters for them.
    /// </summary>
    protected void AddLinkParameters(LinkRecord record, bool create)
    {
        if (create)
        {
            SetParameterValue(StringTableLoader.GetString(136698), record.ParentId);
            SetParameterValue(StringTableLoader.GetString(136577), record.ParentNumber);
            SetParameterValue(StringTableLoader.GetString(136584), record.EntityType);
            SetParameterValue(StringTableLoader.GetString(136599), record.Index);
        }
        SetParameterValue(StringTableLoader.GetString(136606), record.Description);
        SetParameterValue(StringTableLoader.GetString(136603), record.Number);
        SetParameterValue(StringTableLoader.GetString(136608), record.Extension);
        SetParameterValue(StringTableLoader.GetString(136621), record.Default);
    }
    #endregion

    #region Factory
    public static LinkRecord FromEntityKey(MxEntityKey key, short index)
    {
        // The key's entity type is cast to short and then widened to int by the LinkRecord
        // constructor, so the slot holds a boxed int.
        return Create(key.Id, key.Number, (short)key.EntityType, index);
    }

    public static LinkRecord Create(string parentId, int parentNumber, short entityType, short index)
    {
        return new LinkRecord(parentId, parentNumber, entityType, index);
    }
    #endregion

    /// <summary>
    /// Holds one row as an 11-slot object array: slot 0 RecordId, slots 1 to 8 the columns written
    /// by the insert, 9 NormNumber and 10 RevNumber, which no command in this class sets.
    /// </summary>
    public class LinkRecord
    {
        protected object[] values;

        #region Properties
        public object RecordId
        {
            get { return values[0]; }
            set { values[0] = value; }
        }

        public object ParentId
        {
            get { return values[1]; }
            set { values[1] = value; }
        }

        public object ParentNumber
        {
            get { return values[2]; }
            set { values[2] = value; }
        }

        public object EntityType
        {
            get { return values[3]; }
            set { values[3] = value; }
        }

        public object Index
        {
            get { return values[4]; }
            set { values[4] = value; }
        }

        public object Description
        {
            get { return values[5]; }
            set { values[5] = value; }
        }

        public object Number
        {
            get { return values[6]; }
            set { values[6] = value; }
        }

        public object Extension
        {
            get { return values[7]; }
            set { values[7] = value; }
        }

        public object Default
        {
            get { return values[8]; }
            set { values[8] = value; }
        }

        public object NormNumber
        {
            get { return values[9]; }
            set { values[9] = value; }
        }

        public object RevNumber
        {
            get { return values[10]; }
            set { values[10] = value; }
        }
        #endregion

        #region Constructors
        public LinkRecord()
        {
            // All slots start as DBNull so a reader can fill them; ClearValues restores this
            // state.
            values = new object[] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
        }

        public LinkRecord(string parentId, int parentNumber, int entityType, int index)
        {
            // Values for a new link: no record id yet, empty Number, false Default and empty
            // NormNumber and RevNumber, while Description and Extension stay DBNull.
            values = new object[] { DBNull.Value, parentId, parentNumber, entityType, index, DBNull.Value, string.Empty, DBNull.Value, false, string.Empty, string.Empty };
        }

        /// <summary>
        /// Keeps the given array without copying; Clone hands it a shallow copy so the two records
        /// don't share slots.
        /// </summary>
        protected LinkRecord(object[] values)
        {
            this.values = values;
        }
        #endregion

        public object this[int idx]
        {
            get { return values[idx]; }
            set { values[idx] = value; }
        }

        /// <summary>
        /// Returns the live array rather than a copy, so writes through it change the record;
        /// ReadLinks relies on this to fill records.
        /// </summary>
        public static implicit operator object[](LinkRecord record)
        {
            return record.values;
        }

        public void ClearValues()
        {
            for (int i = 0; i < values.Length; i++)
                values[i] = DBNull.Value;
        }

        public LinkRecord Clone()
        {
            return new LinkRecord((object[])values.Clone());
        }

        public override bool Equals(object obj)
        {
            // Records are equal when their arrays have the same length and each pair of slots is
            // equal by object.Equals; DBNull slots compare equal because DBNull.Value is a single
            // instance, but a boxed int and a boxed short holding the same number are not equal.
            if (ReferenceEquals(this, obj))
                return true;
            if (obj == null)
                return false;
            LinkRecord other = obj as LinkRecord;
            if (other == null)
                return false;
            if (values.Length != other.values.Length)
                return false;
            return values.SequenceEqual(other.values);
        }

        public override int GetHashCode()
        {
            // Seeds with 19 and folds each slot as hash * 31 + slot hash; for two slots hashing to
            // 5 and 7 the result is (19 * 31 + 5) * 31 + 7 = 18421. Slots are expected to hold
            // DBNull rather than null, since GetHashCode is called on each one.
            int hash = 19;
            foreach (object value in values)
                hash = hash * 31 + value.GetHashCode();
            return hash;
        }
    }
}
