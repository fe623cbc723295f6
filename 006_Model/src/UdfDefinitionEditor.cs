/*
 * Reads and writes user-defined field definition rows through the inherited Command, pairing Build
 * methods that declare SQL parameters with Execute methods that fill them by the same names.
 * BuildSelectQuery declares columns 1 to 22 for ExecuteInsert. BuildFilteredQuery declares every
 * column except 1, 2, 13 and 14 for ExecuteUpdate. BuildRecordQuery declares only column 0 for
 * ExecuteDelete. The Apply methods fill a new row with default values and a style word, and
 * UdfDefinitionRow keeps the 23 column values in one object array indexed like the parameter name
 * table.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;

internal class UdfDefinitionEditor : FieldSchemaTable
{
    /// <summary>
    /// Sizes every new UdfDefinitionRow and bounds BuildSelectQuery's range; ParameterNameIds holds
    /// exactly this many entries.
    /// </summary>
    private const int ColumnCount = 23;

    // String table ids of the command parameter names, indexed by column.
    private static readonly int[] ParameterNameIds =
    {
        192793, 193502, 193508, 193506, 193524, 193533, 193414, 193411,
        193429, 193426, 193439, 193447, 193453, 193463, 193465, 193345,
        193352, 193367, 193372, 193370, 193391, 193397, 193395
    };

    /// <summary>
    /// Nineteen of the 23 columns. It leaves out 1 and 2, which AssignIdentity sets, and 13 and 14,
    /// which AddRecordParameters binds only on insert. Column 0 stays in so that
    /// AddRecordIdParameter has a parameter to fill.
    /// </summary>
    private static readonly int[] FilteredColumns =
    {
        0, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 15, 16, 17, 18, 19, 20, 21, 22
    };

    public UdfDefinitionEditor(IAccessContext context)
        : base(context, null, StringTableLoader.GetString(59998))
    {
        SearchMode = false;
        OnBeforeBuild(true);
    }

    /// <summary>
    /// Valid columns are 0 to 22; any other index throws IndexOutOfRangeException from the array
    /// lookup.
    /// </summary>
    private static string ParameterName(int column)
    {
        return StringTableLoader.GetString(ParameterNameIds[column]);
    }

    /// <summary>
    /// For each index, declares a parameter named from ParameterNameIds and typed by Columns2, then
    /// appends the column name to arguments, so the format string receives names in the order the
    /// indexes were given.
    /// </summary>
    private void DeclareColumns(List<object> arguments, IEnumerable<int> columns)
    {
        foreach (int column in columns)
        {
            SecureRecordBase.DataColumn dataColumn = Columns2[column];
            DeclareParameter(ParameterName(column), dataColumn);
            arguments.Add(dataColumn.Name);
        }
    }

    public void BuildSelectQuery()
    {
        ResetCommandParameters();
        // Placeholder {0} is the clause name, so column c lands at placeholder {c}; column 1 is
        // {1} and column 22 is {22}.
        var arguments = new List<object> { ClauseContext.Name };
        // Range(1, 22) yields 1 through 22 and skips the record id in column 0.
        DeclareColumns(arguments, Enumerable.Range(1, ColumnCount - 1));
        Command.CommandText = string.Format(StringTableLoader.GetString(193401), arguments.ToArray());
    }

    /// <summary>
    /// Uses the parameters BuildSelectQuery declared and stores the first column of the first
    /// result row as the new RecordId.
    /// </summary>
    public void ExecuteInsert(UdfDefinitionRow row, SqlTransaction transaction)
    {
        AssignIdentity(row, transaction);
        AddRecordParameters(row, true);
        row.RecordId = Command.ExecuteScalar();
    }

    /// <summary>
    /// Runs as an iterator, so nothing happens until the caller starts enumerating, not even
    /// setting CommandText. The reader is disposed when enumeration ends or the loop is left early.
    /// </summary>
    public IEnumerable<UdfDefinitionRow> ReadRecords(string firstClause, string secondClause)
    {
        var sql = new StringBuilder(512);
        AppendSelect(sql);
        AppendTableHeader(sql);
        AppendBlock2(sql, firstClause);
        AppendBlock(sql, secondClause);
        Command.CommandText = sql.ToString();
        using (SqlDataReader reader = Command.ExecuteReader())
        {
            while (reader.Read())
            {
                var row = new UdfDefinitionRow();
                // The implicit conversion hands GetValues the row's own array, so reader columns
                // fill the properties directly by position. Reader columns beyond the 23 slots are
                // ignored, and if the reader has fewer columns the remaining slots stay DBNull.
                reader.GetValues(row);
                yield return row;
            }
        }
    }

    public void BuildFilteredQuery()
    {
        ResetCommandParameters();
        // Placeholders {0} and {1} take the clause text and alias, so the names start at {2}:
        // column 0 is {2}, column 3 is {3} and column 22 is {20}.
        var arguments = new List<object> { ClauseContext.ToSqlText(), ClauseContext.Alias };
        DeclareColumns(arguments, FilteredColumns);
        Command.CommandText = string.Format(StringTableLoader.GetString(192801), arguments.ToArray());
    }

    /// <summary>
    /// Binds column 0 and the shared columns but not 1, 2, 13 or 14, the same set that
    /// BuildFilteredQuery declares.
    /// </summary>
    public void ExecuteUpdate(UdfDefinitionRow row)
    {
        AddRecordIdParameter(row);
        AddRecordParameters(row, false);
        Command.ExecuteNonQuery();
    }

    public void BuildRecordQuery()
    {
        ResetCommandParameters();
        // Declares only the record id column, which is all ExecuteDelete fills.
        SecureRecordBase.DataColumn recordColumn = Columns2[0];
        DeclareParameter(ParameterName(0), recordColumn);
        Command.CommandText = string.Format(StringTableLoader.GetString(194166), ClauseContext.ToSqlText(), ClauseContext.Alias, recordColumn.Name);
    }

    public void ExecuteDelete(UdfDefinitionRow row)
    {
        AddRecordIdParameter(row);
        Command.ExecuteNonQuery();
    }

    /// <summary>
    /// Builds its text from the alias, table header and one clause, and runs it at once without
    /// adding parameters; unlike ReadRecords it returns nothing.
    /// </summary>
    public void ExecuteScript(string clause)
    {
        var sql = new StringBuilder(512);
        AppendAlias(sql);
        AppendTableHeader(sql);
        AppendBlock2(sql, clause);
        Command.CommandText = sql.ToString();
        Command.ExecuteNonQuery();
    }

    /// <summary>
    /// Takes ids from AccessBase within the caller's transaction and writes them to columns 1 and 2
    /// and to their parameters. ApplyDefaults and ExecuteInsert both call this, so a row that goes
    /// through both gets its pair from the later call.
    /// </summary>
    protected virtual void AssignIdentity(UdfDefinitionRow row, SqlTransaction transaction)
    {
        long machineId;
        long sequenceNumber;
        AccessBase.AllocateDefaultIdRange(transaction, 10, out machineId, out sequenceNumber);
        row.DataMachineId = machineId;
        row.SequenceNumber = sequenceNumber;

        SetParameterValue(ParameterName(1), row.DataMachineId);
        SetParameterValue(ParameterName(2), row.SequenceNumber);
    }

    /// <summary>
    /// Runs the query on its own SqlCommand over the transaction's connection, so Command's text
    /// and parameters stay as built. A null scalar, as when no row comes back, gives TypeId 1;
    /// otherwise it gives the scalar plus one, so a result of 41 gives 42. The cast expects a boxed
    /// int.
    /// </summary>
    protected virtual void AssignTypeId(UdfDefinitionRow row, SqlTransaction transaction)
    {
        using (var command = new SqlCommand("", transaction.Connection, transaction))
        {
            command.CommandText = string.Format(StringTableLoader.GetString(193959), new object[0]);
            object result = command.ExecuteScalar();
            row.TypeId = result == null ? 1 : (int)result + 1;
        }
    }

    /// <summary>
    /// Gives a row its identity and next type id from the database, then fixed defaults: table 1,
    /// zero flags and privileges, the current user as owner, creator and read-only id, the current
    /// time as creation date, and DBNull for requestor, custom sort and TAG. StyleId, ClientType
    /// and Description keep whatever the row already held.
    /// </summary>
    internal void ApplyDefaults(UdfDefinitionRow row, SqlTransaction transaction)
    {
        AssignIdentity(row, transaction);
        row.TableId = 1;
        AssignTypeId(row, transaction);
        row.CodeId = 0;
        row.MaxMergeLock = 0;
        row.Hotlist = 0;
        row.DefType = 1;
        row.Priv = 0;
        row.OwnerId = Context.CurrentUserId;
        row.CreatorId = Context.CurrentUserId;
        row.CreateDate = Context.DateTimeContext.Now;
        row.ReadPriv = 0;
        row.ReadOnlyId = Context.CurrentUserId;
        row.Mandatory = 0;
        row.RequestorId = SecureRecordBase.DbNullValue;
        row.CustomSort = SecureRecordBase.DbNullValue;
        row.Inactive = 0;
        row.TAG = SecureRecordBase.DbNullValue;
    }

    /// <summary>
    /// Sets the same field defaults as ApplyDefaults but with table 2 and StyleId 0, and makes no
    /// database calls, so identity, TypeId and CodeId keep the row's values.
    /// </summary>
    internal void ApplyDefaultStyle(UdfDefinitionRow row)
    {
        row.TableId = 2;
        row.MaxMergeLock = 0;
        row.StyleId = 0;
        row.Hotlist = 0;
        row.DefType = 1;
        row.Priv = 0;
        row.OwnerId = Context.CurrentUserId;
        row.CreatorId = Context.CurrentUserId;
        row.CreateDate = Context.DateTimeContext.Now;
        row.ReadPriv = 0;
        row.ReadOnlyId = Context.CurrentUserId;
        row.Mandatory = 0;
        row.RequestorId = SecureRecordBase.DbNullValue;
        row.CustomSort = SecureRecordBase.DbNullValue;
        row.Inactive = 0;
        row.TAG = SecureRecordBase.DbNullValue;
    }

    internal void ApplyDefaultsWithStyle(UdfDefinitionRow row, SqlTransaction transaction)
    {
        ApplyDefaults(row, transaction);
        // 1024 is 0x400 and shares no bits with the masks FormatStyleFlags tests, so that method
        // turns this style into the empty string.
        row.StyleId = 1024;
    }

    /// <summary>
    /// Like the Apply...Style methods after it, this runs ApplyDefaults and then replaces StyleId
    /// with flags parsed from a string table name. The ref call adjusts the local word before it is
    /// stored, here with a character limit of 80.
    /// </summary>
    internal void ApplyCaptionStyle(UdfDefinitionRow row, SqlTransaction transaction)
    {
        ApplyDefaults(row, transaction);
        uint style = ParseStyleFlags(StringTableLoader.GetString(57379));
        UdfDefinitionRecord.SetMaximumCharacters(80, ref style);
        row.StyleId = style;
    }

    internal void ApplyLabelStyle(UdfDefinitionRow row, SqlTransaction transaction)
    {
        ApplyDefaults(row, transaction);
        uint style = ParseStyleFlags(StringTableLoader.GetString(61132));
        UdfDefinitionRecord.SetDecimalPlaces(2, ref style);
        row.StyleId = style;
    }

    /// <summary>
    /// With no helper call, the stored style is just the parsed flags, or 0 if the name matches
    /// none of ParseStyleFlags' keys.
    /// </summary>
    internal void ApplyValueStyle(UdfDefinitionRow row, SqlTransaction transaction)
    {
        ApplyDefaults(row, transaction);
        uint style = ParseStyleFlags(StringTableLoader.GetString(60659));
        row.StyleId = style;
    }

    internal void ApplyHeaderStyle(UdfDefinitionRow row, SqlTransaction transaction)
    {
        ApplyDefaults(row, transaction);
        uint style = ParseStyleFlags(StringTableLoader.GetString(193545));
        UdfDefinitionRecord.SetMaximumCharacters(255, ref style);
        row.StyleId = style;
    }

    internal void ApplyGroupStyle(UdfDefinitionRow row, SqlTransaction transaction)
    {
        ApplyDefaults(row, transaction);
        uint style = ParseStyleFlags(StringTableLoader.GetString(59290));
        UdfDefinitionRecord.SetSingleSelectFlag(true, ref style);
        row.StyleId = style;
    }

    /// <summary>
    /// Lowercases the input and compares it with four string table keys in turn. The first exact
    /// match picks its flag word, and no match gives 0. Only the input is lowercased, so a key
    /// stored with capitals can never match.
    /// </summary>
    internal static uint ParseStyleFlags(string text)
    {
        string key = ModelHelpers.SysString.ToLower(text);
        if (key == StringTableLoader.GetString(193560))
            return 8960u;
        if (key == StringTableLoader.GetString(193583))
            return 768u;
        if (key == StringTableLoader.GetString(193587))
            return 512u;
        if (key == StringTableLoader.GetString(191424))
            return 256u;
        return 0u;
    }

    /// <summary>
    /// Works in reverse of ParseStyleFlags and tests the widest mask first: 8960 is 0x2300 and
    /// contains 768 (0x300), which in turn contains 512 and 256. Testing 256 first would map 0x2300
    /// to the last name. So 0x2300 gives the first key, 0x0300 the second and 0x0100 the fourth,
    /// and a word with none of these bits gives the empty string.
    /// </summary>
    internal static string FormatStyleFlags(uint flags)
    {
        if ((flags & 8960u) == 8960u)
            return StringTableLoader.GetString(193560);
        if ((flags & 768u) == 768u)
            return StringTableLoader.GetString(193583);
        if ((flags & 512u) == 512u)
            return StringTableLoader.GetString(193587);
        if ((flags & 256u) == 256u)
            return StringTableLoader.GetString(191424);
        return "";
    }

    protected void AddRecordIdParameter(UdfDefinitionRow row)
    {
        SetParameterValue(ParameterName(0), row.RecordId);
    }

    /// <summary>
    /// On insert, fills an empty creator or creation date from the current user and clock before
    /// binding them, so rows built without ApplyDefaults still get both. On update, columns 13 and
    /// 14 are neither filled nor bound; columns 3 to 12 and 15 to 22 are bound in both cases.
    /// </summary>
    protected void AddRecordParameters(UdfDefinitionRow row, bool isInsert)
    {
        if (isInsert)
        {
            if (SecureRecordBase.IsNullValue(row.CreatorId))
                row.CreatorId = Context.CurrentUserId;
            if (SecureRecordBase.IsNullValue(row.CreateDate))
                row.CreateDate = Context.DateTimeContext.Now;
            SetParameterValue(ParameterName(13), row.CreatorId);
            SetParameterValue(ParameterName(14), row.CreateDate);
        }

        SetParameterValue(ParameterName(3), row.TableId);
        SetParameterValue(ParameterName(4), row.TypeId);
        SetParameterValue(ParameterName(5), row.CodeId);
        SetParameterValue(ParameterName(6), row.MaxMergeLock);
        SetParameterValue(ParameterName(7), row.StyleId);
        SetParameterValue(ParameterName(8), row.Hotlist);
        SetParameterValue(ParameterName(9), row.DefType);
        SetParameterValue(ParameterName(10), row.ClientType);
        SetParameterValue(ParameterName(11), row.Priv);
        SetParameterValue(ParameterName(12), row.OwnerId);
        SetParameterValue(ParameterName(15), row.ReadPriv);
        SetParameterValue(ParameterName(16), row.ReadOnlyId);
        SetParameterValue(ParameterName(17), row.Mandatory);
        SetParameterValue(ParameterName(18), row.Description);
        SetParameterValue(ParameterName(19), row.RequestorId);
        SetParameterValue(ParameterName(20), row.CustomSort);
        SetParameterValue(ParameterName(21), row.Inactive);
        SetParameterValue(ParameterName(22), row.TAG);
    }

    /// <summary>
    /// Each property reads or writes one slot of the array. That same array goes to GetValues and
    /// through the implicit conversion, so slot indexes must stay in step with ParameterNameIds and
    /// the query's column order.
    /// </summary>
    public class UdfDefinitionRow : ISecDescriptor2Lvl, ISecDataDescriptor, ISecDescriptor
    {
        protected object[] values;

        public object RecordId { get { return values[0]; } set { values[0] = value; } }
        public object DataMachineId { get { return values[1]; } set { values[1] = value; } }
        public object SequenceNumber { get { return values[2]; } set { values[2] = value; } }
        public object TableId { get { return values[3]; } set { values[3] = value; } }
        public object TypeId { get { return values[4]; } set { values[4] = value; } }
        public object CodeId { get { return values[5]; } set { values[5] = value; } }
        public object MaxMergeLock { get { return values[6]; } set { values[6] = value; } }
        public object StyleId { get { return values[7]; } set { values[7] = value; } }
        public object Hotlist { get { return values[8]; } set { values[8] = value; } }
        public object DefType { get { return values[9]; } set { values[9] = value; } }
        public object ClientType { get { return values[10]; } set { values[10] = value; } }
        public object Priv { get { return values[11]; } set { values[11] = value; } }
        public object OwnerId { get { return values[12]; } set { values[12] = value; } }
        public object CreatorId { get { return values[13]; } set { values[13] = value; } }
        public object CreateDate { get { return values[14]; } set { values[14] = value; } }
        public object ReadPriv { get { return values[15]; } set { values[15] = value; } }
        public object ReadOnlyId { get { return values[16]; } set { values[16] = value; } }
        public object Mandatory { get { return values[17]; } set { values[17] = value; } }
        public object Description { get { return values[18]; } set { values[18] = value; } }
        public object RequestorId { get { return values[19]; } set { values[19] = value; } }
        public object CustomSort { get { return values[20]; } set { values[20] = value; } }
        public object Inactive { get { return values[21]; } set { values[21] = value; } }
        public object TAG { get { return values[22]; } set { values[22] = value; } }

        public UdfDefinitionRow()
        {
            // A new row has 23 slots, all DBNull until set.
            values = new object[ColumnCount];
            ClearValues();
        }

        /// <summary>
        /// Keeps the given array without copying it. Clone passes in a shallow Array.Clone copy, so
        /// the two rows have separate slots but share the element objects.
        /// </summary>
        protected UdfDefinitionRow(object[] values)
        {
            this.values = values;
        }

        /// <summary>
        /// Replaces the array with a new one of count slots; earlier values are dropped and the new
        /// slots are null, not DBNull.
        /// </summary>
        public void SetColumnCount(int count)
        {
            values = new object[count];
        }

        public object this[int idx]
        {
            get { return values[idx]; }
            set { values[idx] = value; }
        }

        public int GetColumnCount()
        {
            return values.Length;
        }

        /// <summary>
        /// Returns the live array rather than a copy, so writes through it change the row.
        /// </summary>
        public static implicit operator object[](UdfDefinitionRow row)
        {
            return row.values;
        }

        public void ClearValues()
        {
            for (int i = 0; i < values.Length; i++)
                values[i] = DBNull.Value;
        }

        public UdfDefinitionRow Clone()
        {
            return new UdfDefinitionRow((object[])values.Clone());
        }

        /// <summary>
        /// Rows are equal when their arrays match slot by slot under each element's Equals.
        /// DBNull.Value is a single instance, so two unset slots compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            if (obj == null)
                return false;
            var other = obj as UdfDefinitionRow;
            if (other == null)
                return false;
            if (values.Length != other.values.Length)
                return false;
            return values.SequenceEqual(other.values);
        }

        /// <summary>
        /// Returns a fixed string table text for a system type id or a zero Priv, and otherwise the
        /// owner id as text; ReadAccess follows the same rule with ReadPriv and ReadOnlyId.
        /// </summary>
        public string FullAccess
        {
            get
            {
                if (UdfDefinitionRecord.IsSystem((int)TypeId) || Convert.ToInt16(Priv) == 0)
                    return StringTableLoader.GetString(61837);
                return OwnerId.ToString();
            }
        }

        public string ReadAccess
        {
            get
            {
                if (UdfDefinitionRecord.IsSystem((int)TypeId) || Convert.ToInt16(ReadPriv) == 0)
                    return StringTableLoader.GetString(61837);
                return ReadOnlyId.ToString();
            }
        }

        /// <summary>
        /// Folds every slot into a hash that starts at 19 and multiplies by 31, so equal rows hash
        /// alike. For two slots hashing to 1 and 2: 19*31+1 = 590, then 590*31+2 = 18292.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 19;
            foreach (object value in values)
                hash = hash * 31 + value.GetHashCode();
            return hash;
        }
    }
}
