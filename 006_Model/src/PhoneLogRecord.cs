/*
 * Holds one phone-log row as an array of column values and moves it between the database and
 * phone-log objects. A field map binds schema fields to slots of that array through ReadSlot and
 * WriteSlot, so BuildFieldMap, which also calls EnsureValues, has to run before SetFieldValues or
 * BuildPhoneLogObject. TryReadRow fills the array with a SELECT on both key parts. SaveRow either
 * inserts the row or updates only the columns that differ from an original record.
 * AddCommandParameters takes a fresh key and seeds the starting values of a new row. The column
 * list behind Crud is built lazily through Creator.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Access.Sql;

internal class PhoneLogRecord : AccessFilter
{
    private PhoneLogSchema _schema;
    private PhoneLogKey _key;
    /// <summary>
    /// Row values indexed by column slot; null until EnsureValues runs, which is exactly what
    /// HasData reports.
    /// </summary>
    protected PhoneLogList.PhoneLogRecord Values;
    /// <summary>
    /// Factory Crud calls on first use; it has to be set before Crud, Clear or any SQL method runs.
    /// </summary>
    private Func<PhoneLogList> _creator;
    /// <summary>
    /// Stays null until Crud first reads it, then holds the list Crud returns from then on.
    /// </summary>
    internal PhoneLogList CrudCache;

    /// <summary>
    /// Fields picked by BuildFieldMap together with their bindings; 64 only presizes the
    /// dictionary. Add throws on a field that is already present, so calling BuildFieldMap twice on
    /// one record throws for any field mapped the first time.
    /// </summary>
    protected Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding> FieldMap = new Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding>(64);

    public PhoneLogRecord(IAccessContext context, PhoneLogSchema schema) : base(context)
    {
        this.Schema = schema;
        // Starts with an empty key object from the schema field with this code; LoadKey later
        // replaces it with a key created from another field.
        this.Key = schema[StringTableLoader.GetString(16879)].CreateObject<PhoneLogKey>();
    }

    public PhoneLogSchema Schema
    {
        get
        {
            return _schema;
        }
        set
        {
            _schema = value;
        }
    }

    public PhoneLogKey Key
    {
        get
        {
            return _key;
        }
        set
        {
            _key = value;
        }
    }

    public bool HasData
    {
        get
        {
            return Values != null;
        }
    }

    internal PhoneLogList Crud
    {
        get
        {
            // The list is created only when the cache is empty, so every later call returns the
            // same instance.
            PhoneLogList crud = CrudCache;
            if (crud == null)
            {
                CrudCache = Creator.Invoke();
            }
            return CrudCache;
        }
    }

    public Func<PhoneLogList> Creator
    {
        get
        {
            return _creator;
        }
        set
        {
            _creator = value;
        }
    }

    public override void Clear()
    {
        // Clears the column list and the key but leaves Values and FieldMap as they are, so
        // bindings built earlier still reach the same array.
        Crud.Clear();
        Key.Clear();
    }

    public override void MergeInto(AccessFilter filter)
    {
        // Copies a clone of the value array only when this record has one; otherwise the target
        // keeps its own values. Key and field map are never copied.
        PhoneLogRecord target = filter as PhoneLogRecord;
        if (HasData)
        {
            target.Values = Values.Clone();
        }
    }

    public void BuildFieldMap(IScope scope)
    {
        // The binding accessors index into Values, so the array has to exist before any binding is
        // created.
        EnsureValues();
        // In search mode every non-null schema field is bound. Otherwise only codes listed in the
        // scope are bound, skipping one fixed code and any code the schema does not know.
        if (Crud.SearchMode)
        {
            foreach (MxFieldSchema field in Schema)
            {
                if (field == null)
                {
                    continue;
                }
                // A field whose type Crud cannot resolve gets no binding and is left out of the
                // map.
                SecureRecordBase.ColumnBinding binding = CreateFieldBinding(field, scope.GetPropertyScope(field.Code.ID));
                if (binding != null)
                {
                    FieldMap.Add(field, binding);
                }
            }
        }
        else
        {
            foreach (string code in scope.GetScope())
            {
                if (!ModelHelpers.SysString.Equal(code, StringTableLoader.GetString(16533)))
                {
                    MxFieldSchema field = Schema[code];
                    if (field != null)
                    {
                        SecureRecordBase.ColumnBinding binding = CreateFieldBinding(field, scope.GetPropertyScope(field.Code.ID));
                        if (binding != null)
                        {
                            FieldMap.Add(field, binding);
                        }
                    }
                }
            }
        }
    }

    protected void LoadKey(SqlTransaction transaction)
    {
        // Gets a new id from a file-record call inside the same transaction. The number part is
        // always 0, so a new row's key is (id, 0).
        string id = AccessBase.SaveFileRecord(transaction, FileNumber.PHONE_LOG_FILE, StringTableLoader.GetString(133913), StringTableLoader.GetString(133924));
        int number = 0;
        // Replaces Key with a new object rather than filling the one made in the constructor.
        Key = Schema[StringTableLoader.GetString(16533)].CreateObject<PhoneLogKey>();
        Key.Assign(id, number);
    }

    public void AddCommandParameters(SqlTransaction transaction)
    {
        // Each call below finds or adds a column in Crud and writes its starting value into that
        // column's slot through the lambda, so Values has to exist (EnsureValues) before this
        // runs.
        LoadKey(transaction);
        SecureRecordBase.DataColumn.SetStringColumn(Key.Id, Crud.FindOrAddField(StringTableLoader.GetString(133851)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetIntColumn(Key.Number, Crud.FindOrAddField(StringTableLoader.GetString(133871)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(31915)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(32036)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(31922)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(17688)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(31930)), (i, v) => Values[i] = v);
        // The clock is read once, so all four date columns below get the same instant.
        DateTime now = ((DateTimeSchema)Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;
        SecureRecordBase.DataColumn.SetDateTimeColumn(now, Crud.FindOrAddField(StringTableLoader.GetString(16539)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetDateTimeColumn(now, Crud.FindOrAddField(StringTableLoader.GetString(32044)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetDateTimeColumn(now, Crud.FindOrAddField(StringTableLoader.GetString(33707)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetDateTimeColumn(now, Crud.FindOrAddField(StringTableLoader.GetString(33634)), (i, v) => Values[i] = v);
        // The current user id goes into two separate columns.
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(33485)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(70255)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(133887)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(133761)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(133782)), (i, v) => Values[i] = v);
    }

    public bool TryReadRow(SqlConnection connection, SqlTransaction transaction, PhoneLogKey key, ReadOption options)
    {
        // With no value array there is nothing to fill, so the query is skipped and the key is
        // accepted as found.
        if (HasData)
        {
            using (SqlCommand command = new SqlCommand("", connection, transaction))
            {
                Crud.UseCommand(command);
                SecureRecordBase.DataColumn idColumn = Crud.FindOrAddField(StringTableLoader.GetString(133799));
                SecureRecordBase.DataColumn numberColumn = Crud.FindOrAddField(StringTableLoader.GetString(133803));
                // Matches both key parts. The key values go in as command parameters; only the
                // column names and the joining fragments are text.
                string where = idColumn.Name + StringTableLoader.GetString(41128) + Crud.AddFieldParameter(idColumn, key.Id, null) + StringTableLoader.GetString(41140) + numberColumn.Name + StringTableLoader.GetString(41128) + Crud.AddFieldParameter(numberColumn, key.Number, null);
                StringBuilder sql = new StringBuilder(1024);
                Crud.AppendSelectWithOptions(sql, options);
                Crud.AppendTableHeader(sql);
                Crud.AppendBlock2(sql, where);
                command.CommandText = sql.ToString();
                bool found = false;
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    // Only the first row is used. GetValues copies by position, so the column
                    // order of the SELECT decides which slot each value lands in.
                    if (reader.HasRows && reader.Read())
                    {
                        reader.GetValues((object[])Values);
                        found = true;
                    }
                }
                // When no row matched, Key keeps its previous value.
                if (!found)
                {
                    return false;
                }
            }
        }
        // On success the record takes on the requested key.
        Key.Assign((MxEntityKey)key);
        return true;
    }

    public void SaveRow(SqlTransaction transaction, PhoneLogRecord original)
    {
        // A null original means the row is new and is inserted; otherwise an update runs only when
        // the value arrays differ.
        if (original == null)
        {
            using (SqlCommand command = new SqlCommand("", transaction.Connection, transaction))
            {
                List<SecureRecordBase.DataColumn> outputColumns = new List<SecureRecordBase.DataColumn>();
                StringBuilder sql = new StringBuilder(1024);
                Crud.UseCommand(command);
                // One column is asked back as output. ExecuteScalar returns it and it goes through
                // Convert.ToInt32, but the number is not kept.
                outputColumns.Add(Crud.FindOrAddField(StringTableLoader.GetString(46830)));
                Crud.AppendColumnsAndValues(sql, (object[])Values, outputColumns);
                command.CommandText = sql.ToString();
                Convert.ToInt32(command.ExecuteScalar());
            }
        }
        else if (!Values.Equals(original.Values))
        {
            using (SqlCommand command = new SqlCommand("", transaction.Connection, transaction))
            {
                StringBuilder sql = new StringBuilder(1024);
                Crud.UseCommand(command);
                SecureRecordBase.DataColumn idColumn = Crud.FindOrAddField(StringTableLoader.GetString(133799));
                SecureRecordBase.DataColumn numberColumn = Crud.FindOrAddField(StringTableLoader.GetString(133803));
                string where = idColumn.Name + StringTableLoader.GetString(41128) + Crud.AddFieldParameter(idColumn, Key.Id, null) + StringTableLoader.GetString(41140) + numberColumn.Name + StringTableLoader.GetString(41128) + Crud.AddFieldParameter(numberColumn, Key.Number, null);
                // Builds a SET list from the columns whose values differ between the two arrays;
                // when none differ, no command runs.
                if (Crud.TryAppendChangedColumns(sql, (object[])Values, (object[])original.Values, null))
                {
                    Crud.AppendTableHeader(sql);
                    Crud.AppendBlock2(sql, where);
                    command.CommandText = sql.ToString();
                    command.ExecuteNonQuery();
                }
            }
        }
    }

    public void SetFieldValues(IPhoneLogObject phoneLog)
    {
        foreach (KeyValuePair<MxFieldSchema, SecureRecordBase.ColumnBinding> entry in FieldMap)
        {
            // The field whose code the constructor also uses to create the key object is never
            // written back from the object.
            if (entry.Key.Code.Equals((object)StringTableLoader.GetString(16879)))
            {
                continue;
            }
            // Every other mapped field reads the object's property with the same code id and
            // stores it into the row through the binding's setter.
            entry.Value.WriteValue(phoneLog.Property2(entry.Key.Code.ID));
        }
    }

    public IPhoneLogObject BuildPhoneLogObject(IPhoneLogObject source, IScope scope, ReadOption options)
    {
        // Starts from a fresh object of the schema, so properties missing from FieldMap stay as
        // the schema creates them.
        IPhoneLogObject result = Schema.CreateObject<IPhoneLogObject>();
        foreach (KeyValuePair<MxFieldSchema, SecureRecordBase.ColumnBinding> entry in FieldMap)
        {
            MxFieldSchema field = entry.Key;
            SecureRecordBase.ColumnBinding binding = entry.Value;
            if (binding != null)
            {
                IValue value = field.CreateObject<IValue>();
                // Three sources: the field with this code is copied from source, user-defined
                // fields read through the binding's ReadValue, and all other fields read their
                // slot from Values.
                if (field.Code.Any(new string[] { StringTableLoader.GetString(16879) }))
                {
                    source.Property2(field.Code.ID).CopyTo(value);
                }
                else if ((object)field.Code is UdfFieldCode)
                {
                    binding.ReadValue(value);
                }
                else
                {
                    binding.ReadInto(i => Values[i], value);
                }
                // The target property is chosen by binding.ID, not by field.Code.ID.
                value.CopyTo(result.Property2(binding.ID));
            }
        }
        return result;
    }

    internal void EnsureValues()
    {
        // An existing array is kept, so repeated calls never discard values already loaded.
        if (Values != null)
        {
            return;
        }
        Values = new PhoneLogList.PhoneLogRecord();
    }

    internal SecureRecordBase.ColumnBinding CreateFieldBinding(MxFieldSchema field, IScope scope)
    {
        SecureRecordBase.ColumnBinding binding = Crud.ResolveFieldType(field, scope);
        if (binding != null)
        {
            // Both accessors read the Values field each time they are called, so an array later
            // assigned by MergeInto or EnsureValues is seen by bindings that already exist.
            binding.SetSetter(WriteSlot);
            binding.SetGetter(ReadSlot);
        }
        return binding;
    }

    internal object ReadSlot(int index)
    {
        return Values[index];
    }

    internal void WriteSlot(int index, object value)
    {
        Values[index] = value;
    }
}
