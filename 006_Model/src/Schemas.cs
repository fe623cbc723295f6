/*
 * Defines two table builders for SQL commands. FieldSchemaTable turns lower-cased field names into
 * column names and then into typed column descriptors. ClientCodeTable runs insert, read, update
 * and delete for client code rows on one shared Command. Call order matters: a Build…Command
 * method declares the parameters and sets CommandText, and only then can the matching
 * InsertRecord, UpdateRecord or DeleteRecord fill the values and execute. ClientCodeRecord holds
 * the row as a 14-slot object array. Its slot numbers 0 to 13 are the same indexes the Build
 * methods read from Columns2.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;

/// <summary>
/// Column map for one table. Every name ResolveColumnName accepts is registered by
/// OnBeforeBuild(true), and every column name it returns has a type case in CreateField.
/// </summary>
internal class FieldSchemaTable : SqlClauseBuilder
{
    /// <summary>
    /// The base class gets a table name from the string table and an alias that defaults to "U".
    /// </summary>
    public FieldSchemaTable(IAccessContext ctx, SqlCommand cmd, string alias = "U") : base(ctx, cmd, StringTableLoader.GetString(181097), alias)
    {
    }

    /// <summary>
    /// Lower-cases the name with ModelHelpers.ToSysLower, then compares it against 23 known field
    /// names in turn and returns the paired column name for the first match.
    /// </summary>
    protected override string ResolveColumnName(string uname)
    {
        var s = ModelHelpers.ToSysLower(uname);
        if (s == StringTableLoader.GetString(41054)) return StringTableLoader.GetString(33732);
        if (s == StringTableLoader.GetString(46814)) return StringTableLoader.GetString(33748);
        if (s == StringTableLoader.GetString(112559)) return StringTableLoader.GetString(47823);
        if (s == StringTableLoader.GetString(87463)) return StringTableLoader.GetString(47860);
        if (s == StringTableLoader.GetString(182523)) return StringTableLoader.GetString(98920);
        if (s == StringTableLoader.GetString(191468)) return StringTableLoader.GetString(191368);
        if (s == StringTableLoader.GetString(182403)) return StringTableLoader.GetString(182345);
        if (s == StringTableLoader.GetString(191474)) return StringTableLoader.GetString(191390);
        if (s == StringTableLoader.GetString(191482)) return StringTableLoader.GetString(191398);
        if (s == StringTableLoader.GetString(181012)) return StringTableLoader.GetString(45175);
        if (s == StringTableLoader.GetString(191363)) return StringTableLoader.GetString(191407);
        if (s == StringTableLoader.GetString(46756)) return StringTableLoader.GetString(36174);
        if (s == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);
        if (s == StringTableLoader.GetString(46094)) return StringTableLoader.GetString(33485);
        if (s == StringTableLoader.GetString(46192)) return StringTableLoader.GetString(33707);
        if (s == StringTableLoader.GetString(46305)) return StringTableLoader.GetString(34389);
        if (s == StringTableLoader.GetString(46314)) return StringTableLoader.GetString(34398);
        if (s == StringTableLoader.GetString(57513)) return StringTableLoader.GetString(9157);
        if (s == StringTableLoader.GetString(52229)) return StringTableLoader.GetString(18395);
        if (s == StringTableLoader.GetString(134714)) return StringTableLoader.GetString(107402);
        if (s == StringTableLoader.GetString(181016)) return StringTableLoader.GetString(181049);
        if (s == StringTableLoader.GetString(57432)) return StringTableLoader.GetString(29691);
        if (s == StringTableLoader.GetString(66151)) return StringTableLoader.GetString(26307);

        // Any unknown field name gives null, so callers that pass user-supplied names must handle
        // a null result.
        return null;
    }

    /// <summary>
    /// With all false, only one field is required. With all true, the other 22 names that
    /// ResolveColumnName knows are added, so the full set of 23 is registered.
    /// </summary>
    public override void OnBeforeBuild(bool all = false)
    {
        RequireField(StringTableLoader.GetString(46830));
        if (!all)
        {
            return;
        }
        RequireField(StringTableLoader.GetString(41054));
        RequireField(StringTableLoader.GetString(46814));
        RequireField(StringTableLoader.GetString(112559));
        RequireField(StringTableLoader.GetString(87463));
        RequireField(StringTableLoader.GetString(182523));
        RequireField(StringTableLoader.GetString(191468));
        RequireField(StringTableLoader.GetString(182403));
        RequireField(StringTableLoader.GetString(191474));
        RequireField(StringTableLoader.GetString(191482));
        RequireField(StringTableLoader.GetString(181012));
        RequireField(StringTableLoader.GetString(191363));
        RequireField(StringTableLoader.GetString(46756));
        RequireField(StringTableLoader.GetString(46094));
        RequireField(StringTableLoader.GetString(46192));
        RequireField(StringTableLoader.GetString(46305));
        RequireField(StringTableLoader.GetString(46314));
        RequireField(StringTableLoader.GetString(57513));
        RequireField(StringTableLoader.GetString(52229));
        RequireField(StringTableLoader.GetString(134714));
        RequireField(StringTableLoader.GetString(181016));
        RequireField(StringTableLoader.GetString(57432));
        RequireField(StringTableLoader.GetString(66151));
    }

    /// <summary>
    /// Expects a column name as produced by ResolveColumnName, not the field name. It picks the SQL
    /// type, a boolean flag and a size argument for the column.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string uname, int feedback_id)
    {
        if (uname == StringTableLoader.GetString(33732) || uname == StringTableLoader.GetString(33748))
        {
            // The decimal and non-VarChar cases pass -1 as the size. Only the VarChar cases
            // further down give a size: 12, 80 or 255.
            return new SecureRecordBase.DataColumn(ClauseContext, uname, feedback_id, SqlDbType.Decimal, true, -1);
        }
        if (uname == StringTableLoader.GetString(47823) || uname == StringTableLoader.GetString(47860)
            || uname == StringTableLoader.GetString(98920) || uname == StringTableLoader.GetString(191368)
            || uname == StringTableLoader.GetString(182345) || uname == StringTableLoader.GetString(191390)
            || uname == StringTableLoader.GetString(191398) || uname == StringTableLoader.GetString(45175)
            || uname == StringTableLoader.GetString(181049))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, uname, feedback_id, SqlDbType.Int, true, -1);
        }
        if (uname == StringTableLoader.GetString(33363))
        {
            // The same Int column as the group above, except that the boolean flag is false for
            // this column only.
            return new SecureRecordBase.DataColumn(ClauseContext, uname, feedback_id, SqlDbType.Int, false, -1);
        }
        if (uname == StringTableLoader.GetString(9157) || uname == StringTableLoader.GetString(191407)
            || uname == StringTableLoader.GetString(34389) || uname == StringTableLoader.GetString(29691))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, uname, feedback_id, SqlDbType.SmallInt, true, -1);
        }
        if (uname == StringTableLoader.GetString(36174) || uname == StringTableLoader.GetString(34398)
            || uname == StringTableLoader.GetString(33485) || uname == StringTableLoader.GetString(107402))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, uname, feedback_id, SqlDbType.VarChar, true, 12);
        }
        if (uname == StringTableLoader.GetString(18395))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, uname, feedback_id, SqlDbType.VarChar, true, 80);
        }
        if (uname == StringTableLoader.GetString(26307))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, uname, feedback_id, SqlDbType.VarChar, true, 255);
        }
        if (uname == StringTableLoader.GetString(33707))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, uname, feedback_id, SqlDbType.DateTime, true, -1);
        }

        // Every column name ResolveColumnName can return has a case above, so this is reached only
        // when a name arrives from somewhere else.
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), uname));
    }

    /// <summary>
    /// When field.Code.Any reports a match for either of the two listed strings, the fixed column
    /// is returned. That is the same column the field name on the ResolveColumnName line for key
    /// 52229 maps to.
    /// </summary>
    protected override string FormatValue(MxFieldSchema field)
    {
        if (field.Code.Any(new string[] { StringTableLoader.GetString(17855), StringTableLoader.GetString(16875) }))
        {
            return StringTableLoader.GetString(18395);
        }
        // Otherwise the code's ID is resolved like a field name, so an unknown ID yields null.
        return ResolveColumnName(field.Code.ID);
    }
}

/// <summary>
/// Row-level data access for client codes. All statements share the base Command, so each operation
/// replaces the text and parameters left by the previous one.
/// </summary>
internal class ClientCodeTable : UdfSqlBuilder {
    public ClientCodeTable(IAccessContext ctx, bool filtered = true)
        : base(ctx, null, StringTableLoader.GetString(191412)) {
        // SearchMode is switched off for this table.
        this.SearchMode = false;
        // With filtered left at its default of true, OnBeforeBuild(true) runs during construction.
        // Passing false skips that call.
        if (filtered) { OnBeforeBuild(true); }
    }

    /// <summary>
    /// Declares parameters for columns 1 to 13, which is every slot except the record id. It
    /// formats template 191262 with the table name and the column names. These parameter names are
    /// exactly the ones AddRecordParameters sets when isNew is true, and InsertRecord executes this
    /// command.
    /// </summary>
    public void BuildSelectCommand() {
        var clientId = Columns2[1];
        var contactNumber = Columns2[2];
        var type = Columns2[3];
        var code = Columns2[4];
        var lastCode = Columns2[5];
        var date = Columns2[6];
        var mmdd = Columns2[7];
        var numeric = Columns2[8];
        var alphanumeric = Columns2[9];
        var creator = Columns2[10];
        var created = Columns2[11];
        var modifier = Columns2[12];
        var lastModify = Columns2[13];

        // Clears the parameters from any earlier build so that names declared for another
        // statement do not linger.
        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(191408), clientId);
        DeclareParameter(StringTableLoader.GetString(191416), contactNumber);
        DeclareParameter(StringTableLoader.GetString(191296), type);
        DeclareParameter(StringTableLoader.GetString(191307), code);
        DeclareParameter(StringTableLoader.GetString(191314), lastCode);
        DeclareParameter(StringTableLoader.GetString(191322), date);
        DeclareParameter(StringTableLoader.GetString(191329), mmdd);
        DeclareParameter(StringTableLoader.GetString(191338), numeric);
        DeclareParameter(StringTableLoader.GetString(191345), alphanumeric);
        DeclareParameter(StringTableLoader.GetString(191352), creator);
        DeclareParameter(StringTableLoader.GetString(191239), created);
        DeclareParameter(StringTableLoader.GetString(191247), modifier);
        DeclareParameter(StringTableLoader.GetString(191254), lastModify);
        Command.CommandText =
            string.Format(StringTableLoader.GetString(191262),
                                ClauseContext.Name, clientId.Name, contactNumber.Name, type.Name, code.Name, lastCode.Name, date.Name, mmdd.Name, numeric.Name, alphanumeric.Name, creator.Name, created.Name, modifier.Name, lastModify.Name);
    }

    /// <summary>
    /// Stamps the audit fields and binds all 13 values. The scalar the statement returns is stored
    /// as RecordId in slot 0, so the record can then be updated or deleted.
    /// </summary>
    public void InsertRecord(ClientCodeRecord record) {
        AddRecordParameters(record, true);
        record.RecordId = Command.ExecuteScalar();
    }

    /// <summary>
    /// This is an iterator, so nothing runs until it is enumerated. The reader stays open until
    /// enumeration ends or the enumerator is disposed. The method overwrites CommandText, so a
    /// Build…Command method must run again before the next insert, update or delete.
    /// </summary>
    public IEnumerable<ClientCodeRecord> ReadRecords(string firstKeyArg, string secondKeyArg) {
        // 512 is only the starting capacity. The StringBuilder grows if the query is longer.
        var sql = new StringBuilder(512);
        AppendSelect(sql);
        AppendTableHeader(sql);
        AppendBlock2(sql, firstKeyArg);
        AppendBlock(sql, secondKeyArg);
        Command.CommandText = sql.ToString();
        using (SqlDataReader reader = Command.ExecuteReader()) {
            // A query that returns no rows ends the sequence at once.
            if (!reader.HasRows) {
                yield break;
            }
            while (reader.Read()) {
                // The record is sized to the reader's field count, and its slots start as null
                // rather than DBNull. If FieldCount is below 14, the properties that point past
                // the end throw IndexOutOfRangeException.
                var record = new ClientCodeRecord(reader.FieldCount);
                // GetValues receives the record through its implicit conversion to object[], so
                // the reader writes straight into the record's own array.
                reader.GetValues(record);
                yield return record;
            }
        }
    }

    /// <summary>
    /// Only code, last code, date, MMDD, numeric, alphanumeric, modifier and last-modify (slots 4
    /// to 9, 12 and 13) can be updated. Client id, contact number, type, creator and create date
    /// are fixed once inserted. Template 190955 is formatted with the table's SQL text, its alias
    /// and the parameter names.
    /// </summary>
    public void BuildUpdateCommand() {
        var recordId = Columns2[0];
        var code = Columns2[4];
        var lastCode = Columns2[5];
        var date = Columns2[6];
        var mmdd = Columns2[7];
        var numeric = Columns2[8];
        var alphanumeric = Columns2[9];
        var modifier = Columns2[12];
        var lastModify = Columns2[13];

        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(190945), recordId);
        DeclareParameter(StringTableLoader.GetString(191307), code);
        DeclareParameter(StringTableLoader.GetString(191314), lastCode);
        DeclareParameter(StringTableLoader.GetString(191322), date);
        DeclareParameter(StringTableLoader.GetString(191329), mmdd);
        DeclareParameter(StringTableLoader.GetString(191338), numeric);
        DeclareParameter(StringTableLoader.GetString(191345), alphanumeric);
        DeclareParameter(StringTableLoader.GetString(191247), modifier);
        DeclareParameter(StringTableLoader.GetString(191254), lastModify);
        Command.CommandText = string.Format(StringTableLoader.GetString(190955),
                    ClauseContext.ToSqlText(), ClauseContext.Alias, recordId.Name, code.Name, lastCode.Name, date.Name, mmdd.Name, numeric.Name, alphanumeric.Name, modifier.Name, lastModify.Name);
    }

    /// <summary>
    /// The id goes into parameter 190945, which only BuildUpdateCommand and BuildDeleteCommand
    /// declare, so one of them has to come first.
    /// </summary>
    public void UpdateRecord(ClientCodeRecord record) {
        AddRecordIdParameter(record);
        AddRecordParameters(record, false);
        Command.ExecuteNonQuery();
    }

    /// <summary>
    /// Declares only the record id parameter. Template 190553 is formatted with the table's SQL
    /// text, its alias and that one parameter.
    /// </summary>
    public void BuildDeleteCommand() {
        var recordId = Columns2[0];

        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(190945), recordId);
        Command.CommandText = string.Format(StringTableLoader.GetString(190553), ClauseContext.ToSqlText(), ClauseContext.Alias, recordId.Name);
    }

    public void DeleteRecord(ClientCodeRecord record) {
        AddRecordIdParameter(record);
        Command.ExecuteNonQuery();
    }

    protected void AddRecordIdParameter(ClientCodeRecord record) {
        SetParameterValue(StringTableLoader.GetString(190945), record.RecordId);
    }

    /// <summary>
    /// Changes the caller's record as well as the parameters. An insert sets CreatorId and
    /// ModifiedById to the current user, and CreateDate and LastModifyDate from
    /// DateTimeContext.Now. An update refreshes only the modifier and last-modify fields.
    /// </summary>
    protected void AddRecordParameters(ClientCodeRecord record, bool isNew) {
        if (isNew) {
            record.CreatorId = Context.CurrentUserId;
            record.CreateDate = Context.DateTimeContext.Now;
        }
        record.ModifiedById = Context.CurrentUserId;
        record.LastModifyDate = Context.DateTimeContext.Now;
        // The key columns are bound only for inserts, which matches the parameter set
        // BuildUpdateCommand declares.
        if (isNew) {
            SetParameterValue(StringTableLoader.GetString(191408), record.ClientId);
            SetParameterValue(StringTableLoader.GetString(191416), record.ContactNumber);
            SetParameterValue(StringTableLoader.GetString(191296), record.TypeId);
        }
        SetParameterValue(StringTableLoader.GetString(191307), record.CodeId);
        SetParameterValue(StringTableLoader.GetString(191314), record.LastCodeId);
        SetParameterValue(StringTableLoader.GetString(191322), record.DateCol);
        SetParameterValue(StringTableLoader.GetString(191329), record.MMDD);
        SetParameterValue(StringTableLoader.GetString(191338), record.NumericCol);
        SetParameterValue(StringTableLoader.GetString(191345), record.AlphanumericCol);
        if (isNew) {
            SetParameterValue(StringTableLoader.GetString(191352), record.CreatorId);
            SetParameterValue(StringTableLoader.GetString(191239), record.CreateDate);
        }
        SetParameterValue(StringTableLoader.GetString(191247), record.ModifiedById);
        SetParameterValue(StringTableLoader.GetString(191254), record.LastModifyDate);
    }

    /// <summary>
    /// The key's Id becomes the client id and its Number becomes the contact number. The other
    /// slots start as DBNull.
    /// </summary>
    public static ClientCodeRecord CreateFromKey(MxEntityKey key, int typeId) {
        return CreateWithIds(key.Id, key.Number, typeId);
    }

    public static ClientCodeRecord CreateWithIds(string clientId, int contactNumber, int typeId) {
        return new ClientCodeRecord(clientId, contactNumber, typeId);
    }

    /// <summary>
    /// Row values sit in one object array at fixed positions. Empty columns hold DBNull.Value,
    /// except in records made with the count constructor.
    /// </summary>
    public class ClientCodeRecord {
        protected object[] values;

        public object RecordId {
            get { return values[0]; }
            set { values[0] = value; }
        }
        public object ClientId {
            get { return values[1]; }
            set { values[1] = value; }
        }
        public object ContactNumber {
            get { return values[2]; }
            set { values[2] = value; }
        }
        public object TypeId {
            get { return values[3]; }
            set { values[3] = value; }
        }
        public object CodeId {
            get { return values[4]; }
            set { values[4] = value; }
        }
        public object LastCodeId {
            get { return values[5]; }
            set { values[5] = value; }
        }
        public object DateCol {
            get { return values[6]; }
            set { values[6] = value; }
        }
        public object MMDD {
            get { return values[7]; }
            set { values[7] = value; }
        }
        public object NumericCol {
            get { return values[8]; }
            set { values[8] = value; }
        }
        public object AlphanumericCol {
            get { return values[9]; }
            set { values[9] = value; }
        }
        public object CreatorId {
            get { return values[10]; }
            set { values[10] = value; }
        }
        public object CreateDate {
            get { return values[11]; }
            set { values[11] = value; }
        }
        public object ModifiedById {
            get { return values[12]; }
            set { values[12] = value; }
        }
        public object LastModifyDate {
            get { return values[13]; }
            set { values[13] = value; }
        }

        public ClientCodeRecord() {
            // Fourteen DBNull slots, one for each column position 0 to 13.
            values = new object[] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
        }

        /// <summary>
        /// Used for reader results. The slots stay null until GetValues fills them.
        /// </summary>
        public ClientCodeRecord(int count) {
            values = new object[count];
        }

        public ClientCodeRecord(string clientId, int contactNumber, int typeId) {
            // Only client id, contact number and type are set here. The record id stays DBNull
            // until InsertRecord stores the returned id.
            values = new object[] { DBNull.Value, clientId, contactNumber, typeId, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
        }

        /// <summary>
        /// Keeps the given array itself rather than a copy. CloneRecord passes in a shallow clone,
        /// so the copy gets its own array but shares the element objects.
        /// </summary>
        protected ClientCodeRecord(object[] values) {
            this.values = values;
        }

        public void ClearValues() {
            // values can be null only when the protected constructor was given null.
            if (values == null) {
                return;
            }
            for (int i = 0; i < values.Length; i++) {
                values[i] = DBNull.Value;
            }
        }

        public object this[int idx] {
            get { return values[idx]; }
            set { values[idx] = value; }
        }

        /// <summary>
        /// Hands out the internal array, so changes made through the result change the record.
        /// </summary>
        public static implicit operator object[](ClientCodeRecord r) {
            return r.values;
        }

        public ClientCodeRecord CloneRecord() {
            return new ClientCodeRecord((object[])values.Clone());
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            if (obj == null) {
                return false;
            }
            var other = obj as ClientCodeRecord;
            if (other == null) {
                return false;
            }
            if (values.Length != other.values.Length) {
                return false;
            }
            // SequenceEqual compares elements with Equals, so two DBNull values match and boxed
            // numbers match by value.
            return values.SequenceEqual(other.values);
        }

        /// <summary>
        /// Starts at 19 and, for each slot, multiplies by 31 and adds the slot's hash, with null
        /// counting as 0. For example, element hashes 1 and 2 give (19*31+1)*31+2 = 18292. The hash
        /// changes whenever a slot changes, so a record used as a dictionary key should not be
        /// edited afterwards.
        /// </summary>
        public override int GetHashCode() {
            int hash = 19;
            foreach (object value in values) {
                hash = hash * 31 + (value != null ? value.GetHashCode() : 0);
            }
            return hash;
        }
    }
}
