/*
 * Holds one related-entry row for the data layer. It combines a buffer of column values, a query
 * object created on first use that builds the SQL, and a companion set of user-defined fields that
 * is loaded and saved alongside the row. LoadScope picks the schema fields to bind and wires each
 * binding's getter and setter to the buffer; CopyValuesTo and CloneObject then move those values
 * into model objects. Persist fills a new row with defaults and a newly saved file key,
 * SaveChanges inserts or updates it, and TryLoad reads it back by key. Creator must be set before
 * anything touches Crud, because Crud invokes it on first access.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;

internal class RelatedEntryRecord : AccessFilter
{
    /// <summary>
    /// Row buffer indexed by column ordinal. It stays null until EnsureValues runs, and HasData is
    /// exactly that null check, so a record never given a buffer skips the main table in TryLoad
    /// and MergeInto.
    /// </summary>
    protected ActivityQuery.ActivityRow values;
    private Func<ActivityQuery> m_Creator;
    /// <summary>
    /// Cached query object; Crud fills it from Creator the first time it is read.
    /// </summary>
    internal ActivityQuery crudAccessor;
    private UdfRecordSet m_DcUdf;
    public Valraria.Model.RelatedEntrySchema Schema { get; protected set; }
    public RelatedEntryKey Key { get; protected set; }
    /// <summary>
    /// Bindings chosen by LoadScope, keyed by field schema. Dictionary.Add throws on a duplicate
    /// key, so a scope listing the same field twice, or a second LoadScope call, raises
    /// ArgumentException.
    /// </summary>
    protected Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding> fieldValues = new Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding>(64);
    /// <summary>
    /// The key object is created from the schema's key field, and a fresh user-defined-field set
    /// shares this context and schema. Creator and UdfCreator still have to be assigned before any
    /// database call.
    /// </summary>
    public RelatedEntryRecord(IAccessContext context, RelatedEntrySchema schema) : base(context)
    {
        Schema = schema;
        Key = schema[StringTableLoader.GetString(16879)].CreateObject<RelatedEntryKey>();
        UdfRecord = new UdfRecordSet(context, Schema);
    }
    /// <summary>
    /// Resets the query object, the key and the user-defined fields, but leaves the row buffer and
    /// the bound fields in place; reading Crud here creates the query object if it does not exist
    /// yet.
    /// </summary>
    public override void Clear()
    {
        Crud.Clear();
        Key.Clear();
        UdfRecord.Clear();
    }
    /// <summary>
    /// The target's row is replaced by a clone of this one only when this record has data; the
    /// user-defined-field set merges in either case. The argument is expected to be a
    /// RelatedEntryRecord.
    /// </summary>
    public override void MergeInto(AccessFilter original)
    {
        var target = original as RelatedEntryRecord;
        if (HasData)
        {
            target.values = values.Clone();
        }
        UdfRecord.MergeInto(target.UdfRecord);
    }
    public void LoadScope(IScope scope)
    {
        // The buffer must exist first, because the setters and getters attached in
        // CreateFieldValue read and write it.
        EnsureValues();
        foreach (string item in scope.GetScope())
        {
            // Names absent from the schema are skipped, as are fields for which no binding can be
            // resolved.
            MxFieldSchema mxFieldSchema = Schema[item];
            if (mxFieldSchema != null)
            {
                SecureRecordBase.ColumnBinding field = CreateFieldValue(mxFieldSchema, scope.GetPropertyScope(item));
                if (field != null)
                {
                    fieldValues.Add(mxFieldSchema, field);
                }
            }
        }
    }
    /// <summary>
    /// Prepares a new row in memory without writing it to the main table; SaveChanges with a null
    /// original performs the insert. The identity and unique id come from one call to
    /// AllocateDefaultIdRange, with 26 passed as given.
    /// </summary>
    public void Persist(SqlTransaction trans)
    {
        // The file key is fetched first because it is both stored in a column and assigned as the
        // record key at the end.
        string text = GetLeadsFileKey(trans);
        AccessBase.AllocateDefaultIdRange(trans, 26, out long identity, out long uniqueId);
        EnsureValues();
        SecureRecordBase.DataColumn.SetLongColumn(identity, Crud.FindOrAddField(StringTableLoader.GetString(41054)), SetValueAt);
        SecureRecordBase.DataColumn.SetLongColumn(uniqueId, Crud.FindOrAddField(StringTableLoader.GetString(46814)), SetValueAt);
        SecureRecordBase.DataColumn.SetLongColumn(AccessBase.GetUniqueTimestamp(), Crud.FindOrAddField(StringTableLoader.GetString(156756)), SetValueAt);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(156764)), SetValueAt);
        SecureRecordBase.DataColumn.SetIntColumn(14, Crud.FindOrAddField(StringTableLoader.GetString(29200)), SetValueAt);
        // One default date is shared by the three date columns below.
        DateTime dateTime = new DateTime(1900, 1, 1);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(29187)), SetValueAt);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(89471)), SetValueAt);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(40980)), SetValueAt);
        SecureRecordBase.DataColumn.SetDateTimeColumn(dateTime, Crud.FindOrAddField(StringTableLoader.GetString(82374)), SetValueAt);
        SecureRecordBase.DataColumn.SetDateTimeColumn(dateTime, Crud.FindOrAddField(StringTableLoader.GetString(73250)), SetValueAt);
        SecureRecordBase.DataColumn.SetDateTimeColumn(dateTime, Crud.FindOrAddField(StringTableLoader.GetString(132956)), SetValueAt);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(73174)), SetValueAt);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(49737)), SetValueAt);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(132967)), SetValueAt);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(132982)), SetValueAt);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(132986)), SetValueAt);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(89354)), SetValueAt);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(132879)), SetValueAt);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(132883)), SetValueAt);
        SecureRecordBase.DataColumn.SetStringColumn(text, Crud.FindOrAddField(StringTableLoader.GetString(132889)), SetValueAt);
        SecureRecordBase.DataColumn.SetStringColumn(Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(46094)), SetValueAt);
        // The current time comes from the date-time context of one schema field rather than
        // directly from the system clock.
        SecureRecordBase.DataColumn.SetDateTimeColumn(((DateTimeSchema)Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now, Crud.FindOrAddField(StringTableLoader.GetString(46192)), SetValueAt);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(132897)), SetValueAt);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(42967)), SetValueAt);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(52229)), SetValueAt);
        // The key is assigned after the row is filled, and the user-defined fields take the same
        // key.
        Key.Assign(text, 0);
        UdfRecord.AssignEntityKey(Key);
    }
    protected string GetLeadsFileKey(SqlTransaction trans)
    {
        return AccessBase.SaveFileRecord(trans, Valraria.Model.Access.Sql.FileNumber.LEADS_FILE, StringTableLoader.GetString(59986), StringTableLoader.GetString(132465));
    }
    /// <summary>
    /// With a buffer present, selects the row whose id column equals key.Id and copies it into the
    /// buffer; no row returns false. The user-defined fields then load if they have data, and a
    /// failure there also returns false. Key is updated only on full success, so a failed load
    /// keeps the previous key.
    /// </summary>
    public bool TryLoad(SqlConnection conn, SqlTransaction trans, RelatedEntryKey key, Valraria.Model.Access.ReadOption option)
    {
        if (HasData)
        {
            using (SqlCommand cmd = new SqlCommand("", conn, trans))
            {
                Crud.UseCommand(cmd);
                // The filter combines the id column name with a parameter added to the command, so
                // key.Id is sent as a SQL parameter.
                SecureRecordBase.DataColumn idColumn = Crud.FindOrAddField(StringTableLoader.GetString(132765));
                string arg = string.Format(StringTableLoader.GetString(93424), idColumn.Name, Crud.AddFieldParameter(idColumn, key.Id, null));
                StringBuilder sql = new StringBuilder(1024);
                Crud.AppendSelectWithOptions(sql, option);
                Crud.AppendTableHeader(sql);
                Crud.AppendBlock2(sql, arg);
                cmd.CommandText = sql.ToString();
                bool found = false;
                SqlDataReader reader = cmd.ExecuteReader();
                try
                {
                    // Only the first row is read; any further rows are ignored.
                    if (reader.HasRows && reader.Read())
                    {
                        // GetValues fills the buffer by position, so the column order of the
                        // generated SELECT must match the buffer ordinals.
                        reader.GetValues((object[])values);
                        found = true;
                    }
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Dispose();
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
        }
        if (UdfRecord.HasData && !UdfRecord.LoadWithOption(conn, trans, key, option))
        {
            return false;
        }
        Key.Assign((MxEntityKey)key);
        return true;
    }
    /// <summary>
    /// A null original means a new row: every buffer value is inserted, then the user-defined
    /// fields are saved with no baseline. Otherwise only columns that differ from the original's
    /// buffer are updated, filtered by this record's Key.Id, and the user-defined fields are saved
    /// against the original's set.
    /// </summary>
    public void SaveChanges(SqlTransaction trans, RelatedEntryRecord original)
    {
        if (original == null)
        {
            using (SqlCommand sqlCommand = new SqlCommand("", trans.Connection, trans))
            {
                List<SecureRecordBase.DataColumn> columns = new List<SecureRecordBase.DataColumn>();
                StringBuilder sql = new StringBuilder(1024);
                Crud.UseCommand(sqlCommand);
                columns.Add(Crud.FindOrAddField(StringTableLoader.GetString(46830)));
                Crud.AppendColumnsAndValues(sql, (object[])values, columns);
                sqlCommand.CommandText = sql.ToString();
                // The insert runs here, inside the caller's transaction.
                Convert.ToInt32(sqlCommand.ExecuteScalar());
            }
            if (UdfRecord.HasData)
            {
                UdfRecord.SaveChanges(trans, null);
            }
            return;
        }
        // Equal buffers skip the UPDATE entirely; TryAppendChangedColumns can also report nothing
        // to write, and then no command runs.
        if (!values.Equals(original.values))
        {
            using (SqlCommand sqlCommand = new SqlCommand("", trans.Connection, trans))
            {
                StringBuilder stringBuilder = new StringBuilder(1024);
                Crud.UseCommand(sqlCommand);
                SecureRecordBase.DataColumn idColumn = Crud.FindOrAddField(StringTableLoader.GetString(132765));
                // Key must already be assigned, by Persist or TryLoad, or the filter matches the
                // wrong id.
                string arg = string.Format(StringTableLoader.GetString(93424), idColumn.Name, Crud.AddFieldParameter(idColumn, Key.Id, null));
                if (Crud.TryAppendChangedColumns(stringBuilder, (object[])values, (object[])original.values, null))
                {
                    Crud.AppendTableHeader(stringBuilder);
                    Crud.AppendBlock2(stringBuilder, arg);
                    sqlCommand.CommandText = stringBuilder.ToString();
                    sqlCommand.ExecuteNonQuery();
                }
            }
        }
        if (UdfRecord.HasData)
        {
            UdfRecord.SaveChanges(trans, original.UdfRecord);
        }
    }
    public void Flush(SqlTransaction trans)
    {
    }
    /// <summary>
    /// Writes every bound value into the target's matching property, skipping the key field.
    /// </summary>
    public void CopyValuesTo(IRelatedEntryObject target)
    {
        foreach (KeyValuePair<MxFieldSchema, SecureRecordBase.ColumnBinding> pair in fieldValues)
        {
            if (pair.Key.Code.Equals(StringTableLoader.GetString(16879)))
            {
                continue;
            }
            pair.Value.WriteValue(target.Property2(pair.Key.Code.ID));
        }
    }
    /// <summary>
    /// Builds a new object from the schema. For each binding, the key field is copied from target,
    /// user-defined fields are read through their own binding, and every other field is read from
    /// the row buffer through GetValueAt. Each value is then copied into the property with the
    /// binding's ID.
    /// </summary>
    public IRelatedEntryObject CloneObject(IRelatedEntryObject target, IScope scope, Valraria.Model.Access.ReadOption option)
    {
        IRelatedEntryObject relatedEntryObject = Schema.CreateObject<IRelatedEntryObject>();
        foreach (KeyValuePair<MxFieldSchema, SecureRecordBase.ColumnBinding> field in fieldValues)
        {
            MxFieldSchema column = field.Key;
            SecureRecordBase.ColumnBinding abstractField = field.Value;
            if (abstractField != null)
            {
                IValue val = column.CreateObject<IValue>();
                if (column.Code.Any(new string[] { StringTableLoader.GetString(16879) }))
                {
                    target.Property2(column.Code.ID).CopyTo(val);
                }
                else if (column.Code is UdfFieldCode)
                {
                    abstractField.ReadValue(val);
                }
                else
                {
                    abstractField.ReadInto(GetValueAt, val);
                }
                val.CopyTo(relatedEntryObject.Property2(abstractField.ID));
            }
        }
        return relatedEntryObject;
    }
    public bool HasData => values != null;
    /// <summary>
    /// Creates the buffer only once; later calls keep the existing values.
    /// </summary>
    internal void EnsureValues()
    {
        if (values != null)
        {
            return;
        }
        values = new ActivityQuery.ActivityRow();
    }
    public Func<ActivityQuery> Creator
    {
        get
        {
            return m_Creator;
        }
        set
        {
            m_Creator = value;
        }
    }
    internal ActivityQuery Crud
    {
        get
        {
            // The first read invokes Creator, which throws if Creator was never set.
            if (crudAccessor == null)
            {
                crudAccessor = Creator.Invoke();
            }
            return crudAccessor;
        }
    }
    /// <summary>
    /// User-defined fields get an accessor from the user-defined-field set and keep their own
    /// storage. Ordinary fields are resolved by the query object and wired to this record's buffer.
    /// The result is null when the query object cannot resolve the field.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateFieldValue(MxFieldSchema schema, IScope scope)
    {
        SecureRecordBase.ColumnBinding field;
        if (UdfRecordSet.IsUdfField(schema))
        {
            field = UdfRecord.CreateValueAccessor(schema, scope);
            return field;
        }
        field = Crud.ResolveFieldType(schema, scope);
        if (field != null)
        {
            field.SetSetter(SetValueAt);
            field.SetGetter(GetValueAt);
        }
        return field;
    }
    /// <summary>
    /// The index is a column ordinal; the buffer must already exist (see EnsureValues).
    /// </summary>
    internal object GetValueAt(int index)
    {
        return values[index];
    }
    internal void SetValueAt(int index, object value)
    {
        values[index] = value;
    }
    public UdfRecordSet UdfRecord
    {
        get
        {
            return m_DcUdf;
        }
        protected set
        {
            m_DcUdf = value;
        }
    }
    /// <summary>
    /// Forwards to the user-defined-field set, which the constructor creates, so this can be set
    /// right after construction.
    /// </summary>
    public Func<ClientCodeTable> UdfCreator
    {
        get
        {
            return UdfRecord.Creator;
        }
        set
        {
            UdfRecord.Creator = value;
        }
    }
}
