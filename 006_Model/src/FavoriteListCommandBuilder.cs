/*
 * Builds and runs the SQL commands that read and write favorite-list rows through one shared
 * SqlCommand. FavoriteListBase maps schema codes to column names and typed DataColumns. Its
 * ToSqlWithOption joins the caller's clause with a per-user filter, which is left out when the
 * context is privileged. FavoriteListCommandBuilder writes Command.CommandText and its parameters
 * before each Execute call, so a text-setting method has to run before the execute that depends on
 * it. InsertFavoriteList chains GetScalarInt, FormatId, DeleteRows and AccessBase.SaveKeyBlob on
 * that same command. FavoriteListRecord holds a list id, client id and client number in a
 * DBNull-filled object array, and AddClientParameters takes the client fields from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data.SqlClient;
using System.Data;

using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Access;

/// <summary>
/// Every public method here overwrites the inherited Command's text or parameters, so two
/// operations must not be interleaved on one instance.
/// </summary>
internal class FavoriteListCommandBuilder : FavoriteListBase
{
    /// <summary>
    /// Passes a null SqlCommand to the base and an alias from the string table in place of the
    /// default. SearchMode is cleared before OnBeforeBuild(true), so the extra required fields are
    /// registered; SetCommandText later reads them by position.
    /// </summary>
    public FavoriteListCommandBuilder(IAccessContext ct) : base(ct, null, StringTableLoader.GetString(22377)) {
        this.SearchMode = false;
        OnBeforeBuild(true);
    }
    /// <summary>
    /// SetCommandText indexes Columns2 positions 0 to 2, so this count must be at least three
    /// before it is called.
    /// </summary>
    public int ColumnCount()
    {
        return Columns2.Count;
    }
    /// <summary>
    /// Concatenates string-table fragments with ClauseContext.Name and the names of the first three
    /// Columns2 entries, then appends alternateWhereClause as given. The caller must supply it as
    /// finished SQL text.
    /// </summary>
    public void SetCommandText(string alternateWhereClause)
    {
        var c0 = Columns2[0];
        var c1 = Columns2[1];
        var c2 = Columns2[2];

        Command.CommandText =
            StringTableLoader.GetString(107371) + ClauseContext.Name + StringTableLoader.GetString(107274) + c0.Name + StringTableLoader.GetString(30457) + c1.Name + StringTableLoader.GetString(30457) + c2.Name + StringTableLoader.GetString(107298) + alternateWhereClause;
    }
    /// <summary>
    /// Binds the record's client id and number, then runs whatever CommandText is current and
    /// discards the scalar result, so the text must already be set, for example by SetCommandText.
    /// </summary>
    public void ExecuteWithClient(FavoriteListRecord record)
    {
        AddClientParameters(record, true);
        Command.ExecuteScalar();
    }
    public void InsertFavoriteList(FavoriteListKey favoriteListKey, MxEntityKeyEnum2 entityKeys, FavoriteListRecord record, SqlTransaction trans)
    {
        // GetScalarInt replaces CommandText and runs it. Its integer is formatted into one name,
        // which the delete, the key-blob save and the rebuilt command text all share.
        var sql = FormatId(GetScalarInt());
        // Key-type code handed to SaveKeyBlob unchanged.
        var keyType = 19;

        // Runs before SaveKeyBlob, so rows already stored under this name are removed before the
        // new key blob is written.
        DeleteRows(sql);
        if (AccessBase.SaveKeyBlob(trans, sql, entityKeys, keyType))
        {
            // Drops parameters left by earlier calls, so only the list id parameter added below is
            // bound to the rebuilt text.
            ResetCommandParameters();
            var id = favoriteListKey.Id;

            // The generated name doubles as the trailing clause that SetCommandText appends.
            SetCommandText(sql);

            Command.Parameters.AddWithValue(StringTableLoader.GetString(107151), id);
        }

        Command.ExecuteScalar();
    }

    #region SQL Generation of the Query:
    /// <summary>
    /// Runs a fixed scalar query on the shared command and converts the result with
    /// Convert.ToInt32; a null result gives 0, and a DBNull result throws InvalidCastException.
    /// </summary>
    protected int GetScalarInt() {
        Command.CommandText = StringTableLoader.GetString(23574);
        return System.Convert.ToInt32(Command.ExecuteScalar());
    }

    /// <summary>
    /// InsertFavoriteList uses the formatted result both as a table source and as an appended
    /// clause.
    /// </summary>
    internal string FormatId(int id) {
        return string.Format(StringTableLoader.GetString(107156), id);
    }
    /// <summary>
    /// Puts tableSource between string-table fragments four times, runs the text with
    /// ExecuteNonQuery and leaves it as the current CommandText.
    /// </summary>
    protected void DeleteRows(string tableSource) {
        Command.CommandText = StringTableLoader.GetString(107179) +
            tableSource +
            StringTableLoader.GetString(107092) +
            tableSource +
            StringTableLoader.GetString(107039) +
            tableSource +
            StringTableLoader.GetString(106758) +
            tableSource +
            StringTableLoader.GetString(106645);
        Command.ExecuteNonQuery();
    }
    #endregion

    /// <summary>
    /// Clears parameters, then formats ClauseContext's alias and SQL text together with the list
    /// id; the id is written into the text rather than bound as a parameter.
    /// </summary>
    public void SetObjectCommand(IFavoriteListObject favListObj)
    {
        ResetCommandParameters();
        Command.CommandText = String.Format(StringTableLoader.GetString(106666),
            ClauseContext.Alias, ClauseContext.ToSqlText(), favListObj.Key.Id);
    }
    /// <summary>
    /// Builds a text fragment with two header lines, plus one entry per entity key holding the Id
    /// and Number that LeadKey parsed from the key value. Nothing is executed here; only
    /// CommandText is set.
    /// </summary>
    public void BuildKeyListCommand(MxEntityKeyEnum2 entityKeys, IFavoriteListObject favListObj)
    {
        // Only this first column's name is used, inserted into the final template.
        var entType = Columns2[0];
        var tag = StringTableLoader.GetString(20817);
        var favSQLXml = new StringBuilder();
        favSQLXml.AppendLine().AppendFormat(StringTableLoader.GetString(20831), tag);
        favSQLXml.AppendLine().AppendFormat(StringTableLoader.GetString(20838), tag);
        favSQLXml.AppendLine();
        foreach (MxEntityKey entityKey in entityKeys)
        {
            var idr = new LeadKey();
            idr.TryParse(entityKey.Value);
            favSQLXml.AppendFormat(StringTableLoader.GetString(108485), tag, idr.Id);
            favSQLXml.Append(StringTableLoader.GetString(20756));
            favSQLXml.AppendFormat(StringTableLoader.GetString(108511), idr.Number);
        }
        // Template arguments in order are the context SQL text, the alias, the first column name,
        // the built fragment and the list id.
        string insertSQL = string.Format(StringTableLoader.GetString(108530),
            ClauseContext.ToSqlText(), ClauseContext.Alias, entType.Name, favSQLXml.ToString(), favListObj.Key.Id);

        Command.CommandText = insertSQL;
    }
    public void ExecuteRemove(FavoriteListRecord record)
    {
        Command.ExecuteNonQuery();
    }
    /// <summary>
    /// Sets the client id and client number parameters from the record, replacing any values bound
    /// earlier under those names.
    /// </summary>
    protected void AddClientParameters(FavoriteListRecord record, bool withNumber)
    {
        SetParameterValue(StringTableLoader.GetString(108387), record.ClientId);
        SetParameterValue(StringTableLoader.GetString(108392), record.ClientNumber);
    }
    /// <summary>
    /// Binds only the client id, for commands that take no client number.
    /// </summary>
    protected void AddClientIdParameter(FavoriteListRecord record)
    {
        SetParameterValue(StringTableLoader.GetString(108387), record.ClientId);
    }

    /// <summary>
    /// Slot 0 holds the list id, slot 1 the client id and slot 2 the client number. The named
    /// properties and the indexer all read and write this same array.
    /// </summary>
    public class FavoriteListRecord
    {
        protected object[] values;

        public object FavoriteListId
        {
            get { return values[0]; }
            set { values[0] = value; }
        }
        public object ClientId
        {
            get { return values[1]; }
            set { values[1] = value; }
        }
        public object ClientNumber
        {
            get { return values[2]; }
            set { values[2] = value; }
        }
        /// <summary>
        /// Fills every slot with DBNull.Value, so unset fields read as DBNull rather than null.
        /// </summary>
        public FavoriteListRecord()
        {
            var count = 3;
            values = new object[count];
            for (var i = 0; i < count; i++)
                values[i] = DBNull.Value;
        }
        /// <summary>
        /// Sets only the client id; the list id and client number stay DBNull.
        /// </summary>
        public FavoriteListRecord(int clientId)
        {
            values = new object[] { DBNull.Value, clientId, DBNull.Value };
        }
        /// <summary>
        /// Adopts the given array without copying it; Clone passes in a fresh copy.
        /// </summary>
        protected FavoriteListRecord(object[] values)
        {
            this.values = values;
        }
        /// <summary>
        /// Replaces the array with a new one of the given size whose slots are null, not DBNull,
        /// until they are set or ClearValues runs. Earlier values are lost, and a size below 3
        /// makes the named properties throw IndexOutOfRangeException.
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
        public int ValueCount()
        {
            return values.Length;
        }
        /// <summary>
        /// Returns the record's own array, so writes through the converted array change the record.
        /// </summary>
        public static implicit operator object[](FavoriteListRecord record)
        {
            return record.values;
        }
        public void ClearValues()
        {
            for (var i = 0; i < values.Length; i++)
                values[i] = DBNull.Value;
        }
        /// <summary>
        /// Array.Clone copies shallowly: the array is new, but the value objects are the same ones.
        /// </summary>
        public FavoriteListRecord Clone()
        {
            return new FavoriteListRecord((object[])values.Clone());
        }
        /// <summary>
        /// Two records are equal when their arrays have the same length and each pair of slots is
        /// equal by object.Equals. For example, two default records with three DBNull slots compare
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            if (obj == null)
                return false;
            var other = obj as FavoriteListRecord;
            if (other == null)
                return false;
            if (values.Length != other.values.Length)
                return false;
            return values.SequenceEqual(other.values);
        }
        /// <summary>
        /// Starts from 19 and folds in each slot as hash*31 plus that slot's hash, so slots with
        /// hashes a, b and c give ((19*31+a)*31+b)*31+c. Records that are equal by Equals therefore
        /// get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = 19;
            foreach (var value in values)
                hash = hash * 31 + value.GetHashCode();
            return hash;
        }
    }
}

/// <summary>
/// The alias defaults to FL; the table argument comes from the string table.
/// </summary>
internal class FavoriteListBase : SqlClauseBuilder {
    public FavoriteListBase(IAccessContext ct, SqlCommand command, string abbrev = "FL") : base(ct, command, StringTableLoader.GetString(108405), abbrev) {}

    #region Protected *reader functions
    /// <summary>
    /// Maps three known column names to typed DataColumns: two Int and one VarChar of length 24.
    /// Any other name throws NotImplementedException with the name in its message.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal) {
        if (name == StringTableLoader.GetString(108291))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, false, -1);
        if (name == StringTableLoader.GetString(36249))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, false, 24);
        if (name == StringTableLoader.GetString(35875))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, false, -1);
        throw new NotImplementedException(String.Format(StringTableLoader.GetString(43183), name));
    }
    #endregion

    #region Overrides of SqlClauseBuilder
    /// <summary>
    /// One schema code gets a fixed string-table expression; every other code goes through
    /// ResolveColumnName, which can return null.
    /// </summary>
    protected override string FormatValue(MxFieldSchema schema) {
        if (schema.Code.Equals(StringTableLoader.GetString(16879)))
            return StringTableLoader.GetString(33363);
        return ResolveColumnName(schema.Code.ID);
    }
    /// <summary>
    /// Lowercases the code with ModelHelpers.ToSysLower, compares it against four known codes and
    /// returns the matching column name; an unknown code gives null.
    /// </summary>
    protected override string ResolveColumnName(string codeName) {
        var n = ModelHelpers.ToSysLower(codeName);
        if (n == StringTableLoader.GetString(108307))
            return StringTableLoader.GetString(108291);
        if (n == StringTableLoader.GetString(46210))
            return StringTableLoader.GetString(36249);
        if (n == StringTableLoader.GetString(67551))
            return StringTableLoader.GetString(35875);
        if (n == StringTableLoader.GetString(44003))
            return StringTableLoader.GetString(43960);

        return null;
    }
    /// <summary>
    /// The first field is required in every case; the two further fields are added only when
    /// searchTable is true.
    /// </summary>
    public override void OnBeforeBuild(bool searchTable = false) {
        RequireField(StringTableLoader.GetString(108307));
        if (!searchTable)
            return;
        RequireField(StringTableLoader.GetString(108307));
        RequireField(StringTableLoader.GetString(46210));
        RequireField(StringTableLoader.GetString(67551));
    }
    /// <summary>
    /// Ignores the schema and builds the column from the alias through CreateField(string, int), so
    /// the alias must be one of the three names that method knows.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema schema, string alias, int ordinal) {
        return this.CreateField(alias, ordinal);
    }
    /// <summary>
    /// The fourth name returned by ResolveColumnName is swapped for a fixed string here; every
    /// other name takes the base qualification.
    /// </summary>
    protected override string QualifyName(MxFieldSchema schema, ref string codeID) {
        if (codeID == StringTableLoader.GetString(43960))
            return StringTableLoader.GetString(43883);
        return base.QualifyName(schema, ref codeID);
    }
    #endregion

    /// <summary>
    /// Builds a named expression from a string-table template, filled with the context's alias or
    /// name, the column and the link column.
    /// </summary>
    protected SecureRecordBase.TypedAliasedName CreateLinkClause(string columnName, string linkColumn) {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(43081), columnName,
            string.Format(StringTableLoader.GetString(43103), ClauseContext.AliasOrName, columnName, linkColumn));
    }
    /// <summary>
    /// An empty string is returned only when there is no clause and the context is privileged.
    /// Otherwise the terms are joined with a string-table separator.
    /// </summary>
    public override string ToSqlWithOption(Clause clause, ReadOption option) {
        var listTerms = new List<string>();

        if (clause != null)
            listTerms.Add(ToSql(clause));

        if (!Context.ImGod)
            listTerms.Add(FormatUserFilter(Context.CurrentUserId));

        if (listTerms.Count == 0)
            return "";

        return JoinNonEmpty(StringTableLoader.GetString(34658), listTerms);
    }
    /// <summary>
    /// Doubles single quotes in userId before formatting it into the SQL, so a'b becomes a''b; a
    /// null id formats as an empty string.
    /// </summary>
    protected string FormatUserFilter(string userId) {
        return string.Format(StringTableLoader.GetString(108323), ClauseContext.AliasOrName, userId?.Replace("'", "''"));
    }
    /// <summary>
    /// Only the list-key schema code gets an Int32 key accessor typed on FavoriteListKey; all other
    /// schemas go to the base resolver.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope) {
        if (!schema.Code.Equals(StringTableLoader.GetString(16879)))
            return base.ResolveFieldType(schema, scope);
        return this.CreateInt32KeyAccessorDefault<FavoriteListKey>((MxInt32KeySchema)schema);
    }
}
