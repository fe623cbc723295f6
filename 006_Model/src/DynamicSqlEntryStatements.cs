/*
 * Two editor classes that build and run SQL commands on a command object they inherit, each with a
 * nested record type that stores one row's column values by fixed position in an object array.
 * KeyFieldEditor declares parameters from its Columns2 metadata and sets CommandText from format
 * templates fetched by number from StringTableLoader, so the SQL wording itself does not appear
 * here. Saving a key field runs a fixed sequence on the one Command: fetch a number, format it
 * into a name, delete by that name, store the key blob, rebuild the insert query, bind a record
 * and execute. Every build method overwrites Command.CommandText, and most also reset its
 * parameters, so each build must be followed by its execute before the next build on the same
 * editor. CustomFieldEditor exposes only its column count and its record type.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

internal class KeyFieldEditor : SqlDialect
{
    /// <summary>
    /// SearchMode is set to false before OnBeforeBuild(true) is called, so that call runs with
    /// search mode already off.
    /// </summary>
    public KeyFieldEditor(Valraria.Model.IAccessContext context) : base(context, null, StringTableLoader.GetString(22717))
    {
        this.SearchMode = false;
        this.OnBeforeBuild(true);
    }

    /// <summary>
    /// BuildColumnQuery reads Columns2 indexes 1 through 6, so it needs this count to be at least
    /// seven.
    /// </summary>
    public int GetCount()
    {
        return this.Columns2.Count;
    }

    /// <summary>
    /// Columns2 is read by position: index 1 is taken as the record id column and index 6 as the
    /// display sequence column.
    /// </summary>
    public void BuildColumnQuery(string tableName, int entityType)
    {
        var oRecordId = this.Columns2[1];
        var oDataMachineId = this.Columns2[2];
        var oTypeId = this.Columns2[3];
        var oKeyFieldDataType = this.Columns2[4];
        var oKeyFieldDataId = this.Columns2[5];
        var oDisplaySequence = this.Columns2[6];

        // Parameters left from an earlier build are dropped first, then the four that
        // AddKeyFieldParameters fills are declared; the record id and data machine id column names
        // go into the SQL text but get no parameter.
        this.ResetCommandParameters();
        this.DeclareParameter(StringTableLoader.GetString(22712), oTypeId);
        this.DeclareParameter(StringTableLoader.GetString(22597), oKeyFieldDataType);
        this.DeclareParameter(StringTableLoader.GetString(22594), oKeyFieldDataId);
        this.DeclareParameter(StringTableLoader.GetString(22607), oDisplaySequence);

        // The join text depends on entityType: 1, 2 and 5 each pick their own template with
        // tableName formatted in, and any other value leaves it empty, so the query is built with
        // no join text.
        var joinClause = String.Empty;
        if (entityType == 1)
        {
            joinClause = String.Format(StringTableLoader.GetString(22612), tableName);
        }
        else if (entityType == 2)
        {
            joinClause = String.Format(StringTableLoader.GetString(24462), tableName);
        }
        else if (entityType == 5)
        {
            joinClause = String.Format(StringTableLoader.GetString(24257), tableName);
        }

        // Template placeholders are filled in order: 0 is the context name, 1 to 6 are the column
        // names, 7 is the join text.
        this.Command.CommandText = String.Format(StringTableLoader.GetString(24186),
            this.ClauseContext.Name, oRecordId.Name, oDataMachineId.Name, oTypeId.Name,
            oKeyFieldDataType.Name, oKeyFieldDataId.Name, oDisplaySequence.Name, joinClause);
    }

    /// <summary>
    /// Runs on this editor's Command in a fixed order; if SaveKeyBlob returns false the method
    /// returns after the delete has already run and before any insert, and this method does not
    /// undo that delete.
    /// </summary>
    public void SaveKeyField(int entityType, Valraria.Model.MxEntityKeyEnum2 keys, KeyFieldRecord record, SqlTransaction transaction)
    {
        // The number from QueryNextId is formatted into one name that is used for the delete,
        // passed to SaveKeyBlob and placed in the join template; id 42 gives template 23588 with
        // 42 in its slot.
        var tableName = this.BuildIdFilter(this.QueryNextId());

        this.DeleteKeyField(tableName);
        if (!AccessBase.SaveKeyBlob(transaction, tableName, keys, entityType))
        {
            return;
        }

        // BuildColumnQuery resets the parameters, so it must run before AddKeyFieldParameters; in
        // the other order the bound values would be dropped.
        this.BuildColumnQuery(tableName, entityType);
        this.AddKeyFieldParameters(record, true);
        // The scalar result of the insert is not used.
        this.Command.ExecuteScalar();
    }

    /// <summary>
    /// Overwrites CommandText without resetting parameters. Convert.ToInt32 turns a null result (no
    /// rows) into 0 and throws InvalidCastException on DBNull.
    /// </summary>
    protected int QueryNextId()
    {
        this.Command.CommandText = StringTableLoader.GetString(23574);
        return Convert.ToInt32(this.Command.ExecuteScalar());
    }

    internal string BuildIdFilter(int id)
    {
        return String.Format(StringTableLoader.GetString(23588), id);
    }

    /// <summary>
    /// Runs with whatever parameters are on Command at that moment; in SaveKeyField these are left
    /// over from any earlier build.
    /// </summary>
    protected void DeleteKeyField(string tableName)
    {
        this.Command.CommandText = String.Format(StringTableLoader.GetString(23610), tableName);
        this.Command.ExecuteNonQuery();
    }

    /// <summary>
    /// Sets values under the same four string-table names that BuildColumnQuery declares, so it
    /// must follow that call. includeAll is not read.
    /// </summary>
    protected void AddKeyFieldParameters(KeyFieldRecord record, bool includeAll)
    {
        this.SetParameterValue(StringTableLoader.GetString(22712), record.TypeId);
        this.SetParameterValue(StringTableLoader.GetString(22597), record.KeyFieldDataType);
        this.SetParameterValue(StringTableLoader.GetString(22594), record.KeyFieldDataId);
        this.SetParameterValue(StringTableLoader.GetString(22607), record.DisplaySequence);
    }

    /// <summary>
    /// Only the type id parameter is set; every other declared parameter keeps its previous value.
    /// </summary>
    protected void InsertKeyField(KeyFieldRecord record)
    {
        this.SetParameterValue(StringTableLoader.GetString(22712), record.TypeId);
    }

    /// <summary>
    /// Declares a single type id parameter and formats the context's SQL text, its alias and the
    /// type id column name into template 20948; the caller binds TypeId before executing.
    /// </summary>
    public void BuildNameQuery()
    {
        var oTypeId = this.Columns2[3];

        this.ResetCommandParameters();
        this.DeclareParameter(StringTableLoader.GetString(22712), oTypeId);

        this.Command.CommandText = String.Format(StringTableLoader.GetString(20948),
            this.ClauseContext.ToSqlText(), this.ClauseContext.Alias, oTypeId.Name);
    }

    /// <summary>
    /// Builds a filter text: two header lines with the prefix, one clause per key with a separator
    /// line between clauses, then a closing line. The whole text goes into slot 4 of the final
    /// template.
    /// </summary>
    public void BuildEntityKeyQuery(Valraria.Model.MxEntityKeyEnum2 keys, int entityType)
    {
        var oTypeId = this.Columns2[3];

        this.ResetCommandParameters();
        this.DeclareParameter(StringTableLoader.GetString(22712), oTypeId);

        var commandText = String.Empty;
        var keyTable = String.Empty;
        // The same prefix is formatted into every header, clause, separator and closing fragment.
        var prefix = StringTableLoader.GetString(20817);
        var builder = new StringBuilder();
        builder.AppendLine().AppendFormat(StringTableLoader.GetString(20831), prefix);
        builder.AppendLine().AppendFormat(StringTableLoader.GetString(20838), prefix);
        builder.AppendLine();

        var index = 0;
        // Each key's Value is parsed into a key type chosen by entityType. TryParse's return value
        // is not looked at; the clause uses Id and Number as the key object holds them after the
        // call.
        foreach (Valraria.Model.MxEntityKey key in keys)
        {
            // keyTable is reassigned for every key, so the final template gets the table set
            // during the last pass. For any entityType other than 1, 2 or 5, no clause is written
            // and keyTable stays empty.
            if (entityType == 1)
            {
                keyTable = StringTableLoader.GetString(20835);
                var entryKey = new Valraria.Model.AbEntryKey();
                entryKey.TryParse(key.Value);
                builder.AppendFormat(StringTableLoader.GetString(20851), prefix, entryKey.Id);
                builder.Append(StringTableLoader.GetString(20756));
                builder.AppendFormat(StringTableLoader.GetString(20754), entryKey.Number);
            }
            else if (entityType == 2)
            {
                keyTable = StringTableLoader.GetString(20788);
                var opportunityKey = new Valraria.Model.OpportunityKey();
                opportunityKey.TryParse(key.Value);
                builder.AppendFormat(StringTableLoader.GetString(20673), prefix, opportunityKey.Id);
                builder.Append(StringTableLoader.GetString(20756));
                builder.AppendFormat(StringTableLoader.GetString(20703), opportunityKey.Number);
            }
            else if (entityType == 5)
            {
                keyTable = StringTableLoader.GetString(20725);
                var caseKey = new Valraria.Model.CaseKey();
                caseKey.TryParse(key.Value);
                builder.AppendFormat(StringTableLoader.GetString(20614), prefix, caseKey.Id);
                builder.Append(StringTableLoader.GetString(20756));
                builder.AppendFormat(StringTableLoader.GetString(20637), caseKey.Number);
            }

            // Separators go only between clauses. With three keys, index becomes 1 and then 2
            // after the first two passes, both below 3, giving two separators; after the last pass
            // it is 3, so none is added. Count is evaluated again on each pass.
            if (++index < keys.Count<Valraria.Model.MxEntityKey>())
            {
                builder.AppendLine().AppendFormat(StringTableLoader.GetString(20660), prefix).AppendLine();
            }
        }
        // With no keys, the builder holds only the header lines and this closing line, and
        // keyTable is empty.
        builder.AppendLine().AppendFormat(StringTableLoader.GetString(20659), prefix);

        commandText = String.Format(StringTableLoader.GetString(20664),
            this.ClauseContext.ToSqlText(), this.ClauseContext.Alias, keyTable, oTypeId.Name, builder.ToString());
        this.Command.CommandText = commandText;
    }

    /// <summary>
    /// Binds only the type id through InsertKeyField, then executes whatever CommandText the last
    /// build call left on Command.
    /// </summary>
    public void InsertKeyFieldAndExecute(KeyFieldRecord record)
    {
        this.InsertKeyField(record);
        this.Command.ExecuteNonQuery();
    }

    /// <summary>
    /// Holds one row in a seven-slot array, with each named property mapped to a fixed slot from 0
    /// to 6. The indexer and the implicit object[] conversion expose that same array, so writes
    /// through either one show up in the record.
    /// </summary>
    public class KeyFieldRecord
    {
        protected object[] values;

        public object RecordId
        {
            get { return values[0]; }
            set { values[0] = value; }
        }

        public object DataMachineIdRef
        {
            get { return values[1]; }
            set { values[1] = value; }
        }

        public object SequenceNumberRef
        {
            get { return values[2]; }
            set { values[2] = value; }
        }

        public object TypeId
        {
            get { return values[3]; }
            set { values[3] = value; }
        }

        public object KeyFieldDataType
        {
            get { return values[4]; }
            set { values[4] = value; }
        }

        public object KeyFieldDataId
        {
            get { return values[5]; }
            set { values[5] = value; }
        }

        public object DisplaySequence
        {
            get { return values[6]; }
            set { values[6] = value; }
        }

        public KeyFieldRecord()
        {
            // Every slot starts as DBNull.Value, which a parameter sends as SQL NULL.
            values = new object[] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
        }

        /// <summary>
        /// new KeyFieldRecord(7) gives [DBNull, DBNull, DBNull, 7, 0, -1, 0], so TypeId is 7,
        /// KeyFieldDataType is 0, KeyFieldDataId is -1 and DisplaySequence is 0.
        /// </summary>
        public KeyFieldRecord(int typeId)
        {
            values = new object[] { DBNull.Value, DBNull.Value, DBNull.Value, typeId, 0, -1, 0 };
        }

        /// <summary>
        /// Keeps the given array without copying it; Clone passes in a copy.
        /// </summary>
        protected KeyFieldRecord(object[] values)
        {
            this.values = values;
        }

        /// <summary>
        /// Replaces the array with a new one of the given size whose slots are null rather than
        /// DBNull. Reading a named property past the new length throws IndexOutOfRangeException.
        /// </summary>
        public void Resize(int size)
        {
            values = new object[size];
        }

        public object this[int idx]
        {
            get { return values[idx]; }
            set { values[idx] = value; }
        }

        public int GetValueCount()
        {
            return values.Length;
        }

        public static implicit operator object[](KeyFieldRecord record)
        {
            // Returns the internal array itself, not a copy.
            return record.values;
        }

        public void ClearValues()
        {
            for (int idx = 0; idx < values.Length; ++idx)
            {
                values[idx] = DBNull.Value;
            }
        }

        public KeyFieldRecord Clone()
        {
            // Array.Clone is shallow: the new record gets its own array, but reference-type values
            // in the slots are shared with the original.
            return new KeyFieldRecord((object[])values.Clone());
        }

        /// <summary>
        /// Records are equal when their arrays have the same length and SequenceEqual finds each
        /// slot equal by default equality. DBNull.Value is a single instance, so DBNull slots
        /// always match each other.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            if (obj == null)
                return false;
            var other = obj as KeyFieldRecord;
            if (other == null)
                return false;
            if (values.Length != other.values.Length)
                return false;
            return values.SequenceEqual(other.values);
        }

        public override int GetHashCode()
        {
            // Starts at 19 and folds each slot in order as hash * 31 + slot hash, so the same
            // values in a different order usually give a different result.
            var hash = 19;
            foreach (var value in values)
            {
                hash = hash * 31 + value.GetHashCode();
            }
            return hash;
        }
    }
}

/// <summary>
/// Built the same way as KeyFieldEditor, but on a FavoriteListFilterBuilder base with a different
/// string-table entry. It builds no commands here.
/// </summary>
internal class CustomFieldEditor : FavoriteListFilterBuilder
{
    public CustomFieldEditor(Valraria.Model.IAccessContext context) : base(context, null, StringTableLoader.GetString(22377))
    {
        this.SearchMode = false;
        this.OnBeforeBuild(true);
    }

    public int GetCount()
    {
        return this.Columns2.Count;
    }

    /// <summary>
    /// A 21-slot row record with named properties mapped to slots 0 to 20. Its array sharing,
    /// indexer, Resize, clone and equality work the same way as in KeyFieldRecord.
    /// </summary>
    public class CustomFieldRecord
    {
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

        public object TypeId
        {
            get { return values[3]; }
            set { values[3] = value; }
        }

        public object DateCol
        {
            get { return values[4]; }
            set { values[4] = value; }
        }

        public object OwnerId
        {
            get { return values[5]; }
            set { values[5] = value; }
        }

        public object Private
        {
            get { return values[6]; }
            set { values[6] = value; }
        }

        public object Description
        {
            get { return values[7]; }
            set { values[7] = value; }
        }

        public object ClientIdCount
        {
            get { return values[8]; }
            set { values[8] = value; }
        }

        public object VariableLength
        {
            get { return values[9]; }
            set { values[9] = value; }
        }

        public object CreatorId
        {
            get { return values[10]; }
            set { values[10] = value; }
        }

        public object ClientKeys
        {
            get { return values[11]; }
            set { values[11] = value; }
        }

        public object DataType
        {
            get { return values[12]; }
            set { values[12] = value; }
        }

        public object ProcessType
        {
            get { return values[13]; }
            set { values[13] = value; }
        }

        public object ProcessId
        {
            get { return values[14]; }
            set { values[14] = value; }
        }

        public object RelatedTo
        {
            get { return values[15]; }
            set { values[15] = value; }
        }

        public object RequestorId
        {
            get { return values[16]; }
            set { values[16] = value; }
        }

        public object ReadPriv
        {
            get { return values[17]; }
            set { values[17] = value; }
        }

        public object ReadonlyId
        {
            get { return values[18]; }
            set { values[18] = value; }
        }

        public object RefSetupId
        {
            get { return values[19]; }
            set { values[19] = value; }
        }

        public object Tag
        {
            get { return values[20]; }
            set { values[20] = value; }
        }

        public CustomFieldRecord()
        {
            // All 21 slots start as DBNull.Value; there is no constructor that presets a type id.
            values = new object[]
            {
                DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
                DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
                DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value
            };
        }

        protected CustomFieldRecord(object[] values)
        {
            this.values = values;
        }

        public void Resize(int size)
        {
            values = new object[size];
        }

        public object this[int idx]
        {
            get { return values[idx]; }
            set { values[idx] = value; }
        }

        public int GetValueCount()
        {
            return values.Length;
        }

        public static implicit operator object[](CustomFieldRecord record)
        {
            return record.values;
        }

        public void ClearValues()
        {
            for (int idx = 0; idx < values.Length; ++idx)
            {
                values[idx] = DBNull.Value;
            }
        }

        public CustomFieldRecord Clone()
        {
            // A shallow copy: the new record gets its own array, but the slot objects are shared.
            return new CustomFieldRecord((object[])values.Clone());
        }

        /// <summary>
        /// Equality requires the same array length and slot-by-slot default equality through
        /// SequenceEqual.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            if (obj == null)
                return false;
            var other = obj as CustomFieldRecord;
            if (other == null)
                return false;
            if (values.Length != other.values.Length)
                return false;
            return values.SequenceEqual(other.values);
        }

        public override int GetHashCode()
        {
            // Uses the same 19 and 31 fold as KeyFieldRecord, so records of the two types holding
            // identical values hash alike.
            var hash = 19;
            foreach (var value in values)
            {
                hash = hash * 31 + value.GetHashCode();
            }
            return hash;
        }
    }
}
