/*
 * Holds one SAML2 configuration row in a record buffer and loads, inserts and updates it through a
 * SamlConfigTable helper created on first use. BindFields creates column bindings whose getters
 * and setters point at that record through ReadSlot and WriteSlot. Values written through a
 * binding therefore land directly in the row that Save sends. Load fills the record by key. Save
 * inserts the record when there is nothing to compare against, and otherwise writes only the
 * changed columns. RegisterDefaults and StampChange fill user and time columns before writing.
 * Creator must be set before any member that touches Crud runs.
 */
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

internal class SamlConfigEntity : AccessFilter
{
    /// <summary>
    /// Null until EnsureData or MergeInto sets it. Slot accessors and the stamping methods index
    /// into it, so it must exist before they run.
    /// </summary>
    protected SamlConfigTable.SamlConfigRecord Data;

    /// <summary>
    /// Set by the Crud getter on first access; code reading this field directly sees null until
    /// then.
    /// </summary>
    internal SamlConfigTable crudHelper;

    public SAML2ConfigSchema Schema { get; protected set; }
    public SAML2ConfigKey Key { get; protected set; }

    /// <summary>
    /// Holds one binding per schema field; Dictionary.Add throws if BindFields binds the same field
    /// twice.
    /// </summary>
    protected Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding> fieldBindings = new Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding>(64);

    public SamlConfigEntity(IAccessContext c, SAML2ConfigSchema d) : base(c)
    {
        Schema = d;
        // The key object is created from the schema field named by a string-table entry.
        Key = d[StringTableLoader.GetString(16879)].CreateObject<SAML2ConfigKey>();
    }
    #region Data Access
    public override void MergeInto(AccessFilter c)
    {
        SamlConfigEntity p = c as SamlConfigEntity;

        // The target receives Data.Clone() only when this entity has a record; otherwise the
        // target's record is left as it was.
        if (HasData) p.Data = Data.Clone();
    }

    public override void Clear()
    {
        // Clears the helper's state and the key; the record buffer itself is kept.
        Crud.Clear();
        Key.Clear();
    }

    public void BindFields(IScope scope)
    {
        // The record must exist before any binding is created, because bindings read and write it
        // through ReadSlot and WriteSlot.
        EnsureData();

        foreach (string c in scope.GetScope())
        {
            MxFieldSchema mxschema = Schema[c];

            if (mxschema != null)
            {
                // Scope names the schema does not know are skipped without error. So are fields
                // for which ResolveFieldType gives no binding.
                SecureRecordBase.ColumnBinding x = CreateField(mxschema, scope.GetPropertyScope(c));

                if (x != null)
                {
                    fieldBindings.Add(mxschema, x);
                }
            }
        }
    }

    public bool Load(SqlConnection connection, SqlTransaction transaction, SAML2ConfigKey key, ReadOption options)
    {
        // Without a record there is nowhere to put the row, so no query runs; the key is still
        // assigned and true is returned.
        if (HasData)
        {
            using (SqlCommand command = new SqlCommand("", connection, transaction))
            {
                StringBuilder builder = new StringBuilder(1024);

                Crud.UseCommand(command);

                SecureRecordBase.DataColumn code = Crud.FindOrAddField(StringTableLoader.GetString(46830));
                // The condition uses a string-table pattern filled with the column's name and with
                // what AddFieldParameter returns for key.Id. Save reuses the same pattern for
                // updates.
                string condition = String.Format(StringTableLoader.GetString(87471), code.Name, Crud.AddFieldParameter(code, key.Id, null));

                // 1. Specify the SELECT clause, optionally applying SET options (such as ROWCOUNT)
                Crud.AppendSelectWithOptions(builder, options);

                // 2. Specify the FROM clause
                Crud.AppendTableHeader(builder);

                // 3. Specify the WHERE clause
                Crud.AppendBlock2(builder, condition);

                command.CommandText = builder.ToString();

                bool hasRows = false;

                using (SqlDataReader reader = command.ExecuteReader())
                {
                    // Only the first row is used, copied by position into the record's slots. With
                    // no row, Load returns false and leaves the key unchanged.
                    if (reader.HasRows && reader.Read())
                    {
                        reader.GetValues((object[])Data);

                        hasRows = true;
                    }
                }

                if (hasRows == false)
                {
                    return false;
                }
            }
        }

        Key.Assign(key);

        return true;
    }


    public void Save(SqlTransaction transaction, SamlConfigEntity valuesToCompare)
    {
        bool changed = false;

        // A null comparison entity means insert: the whole record is written and the generated
        // column is read back as the new key.
        if (valuesToCompare == null)
        {
            using (SqlCommand command = new SqlCommand("", transaction.Connection, transaction))
            {
                List<SecureRecordBase.DataColumn> schemaToGetGeneratedColumns = new List<SecureRecordBase.DataColumn>();
                StringBuilder builder = new StringBuilder(1024);

                Crud.UseCommand(command);

                schemaToGetGeneratedColumns.Add(Crud.FindOrAddField(StringTableLoader.GetString(46830)));

                // 1. Specify the INSERT clause and the generated columns to return
                Crud.AppendColumnsAndValues(builder, (object[])Data, schemaToGetGeneratedColumns);

                command.CommandText = builder.ToString();

                // ExecuteScalar returns the first column of the first row, which here is the
                // generated column added to the list above.
                int keyId = Convert.ToInt32(command.ExecuteScalar());

                // 2. Assign the Key.Id returned by the INSERT query
                Key.Assign(keyId);
            }

            return;
        }

        if (changed == false)
        {
            // Compares whole records; when nothing differs, no command is created and no stamp is
            // written.
            changed = (Data.Equals(valuesToCompare.Data) == false);
        }

        if (changed == false)
        {
            return;
        }

        // Update
        using (SqlCommand command = new SqlCommand("", transaction.Connection, transaction))
        {
            StringBuilder builder = new StringBuilder(1024);

            Crud.UseCommand(command);

            SecureRecordBase.DataColumn code = Crud.FindOrAddField(StringTableLoader.GetString(46830));

            string condition = String.Format(StringTableLoader.GetString(87471), code.Name, Crud.AddFieldParameter(code, Key.Id, null));

            // Stamping happens before the column diff, so the new modification values are part of
            // what TryAppendChangedColumns compares with the old record.
            if (changed)
            {
                // Update the modification time and user
                StampChange();
            }

            // When no changed column is reported, the UPDATE is never completed or executed.
            if (Crud.TryAppendChangedColumns(builder, (object[])Data, (object[])valuesToCompare.Data, null))
            {
                Crud.AppendTableHeader(builder);

                // Specify the WHERE clause
                Crud.AppendBlock2(builder, condition);

                command.CommandText = builder.ToString();
                command.ExecuteNonQuery();
            }
        }
    }

    public void Commit(SqlTransaction transaction)
    {
    }

    public void RegisterDefaults(SqlTransaction transaction)
    {
        // Two user columns both get the current user id, so a new row starts with matching values
        // in them.
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(46094)), (i, v) => Data[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(72709)), (i, v) => Data[i] = v);

        // The time is read once from a schema field's DateTimeContext, so the two time columns
        // below get identical stamps.
        DateTime now = ((DateTimeSchema)Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;

        SecureRecordBase.DataColumn.SetDateTimeColumn(now, Crud.FindOrAddField(StringTableLoader.GetString(46192)), (i, v) => Data[i] = v);
        SecureRecordBase.DataColumn.SetDateTimeColumn(now, Crud.FindOrAddField(StringTableLoader.GetString(46725)), (i, v) => Data[i] = v);

        // One integer column starts at 0, and another string column holds the database name taken
        // from the context's AddressBookKey.
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(147151)), (i, v) => Data[i] = v);

        SecureRecordBase.DataColumn.SetStringColumn(DatabaseConnection.ExtractDatabaseName(Context.AddressBookKey), Crud.FindOrAddField(StringTableLoader.GetString(147164)), (i, v) => Data[i] = v);
    }

    #endregion

    #region Scope Data Population

    /// <summary>
    /// Writes each bound value into the property of c that has the field's code ID.
    /// </summary>
    public void CopyValuesTo(ISAML2Config c)
    {
        foreach (KeyValuePair<MxFieldSchema, SecureRecordBase.ColumnBinding> kv in fieldBindings)
        {
            kv.Value.WriteValue(c.Property2(kv.Key.Code.ID));
        }
    }

    public ISAML2Config ToConfig(ISAML2Config entity, IScope requestScope, ReadOption options)
    {
        // Returns a new object instead of filling entity; entity is read only for fields whose
        // code matches the string-table entry checked below.
        ISAML2Config publicEntity = Schema.CreateObject<ISAML2Config>();

        foreach (KeyValuePair<MxFieldSchema, SecureRecordBase.ColumnBinding> kv in fieldBindings)
        {
            if (kv.Value != null)
            {
                IValue value = kv.Key.CreateObject<IValue>();

                // Values for those fields come from the passed entity instead of the record, so
                // entity must not be null when such a field is bound.
                if (kv.Key.Code.Any(new string[] { StringTableLoader.GetString(16533) }))
                {
                    entity.Property2(kv.Key.Code.ID).CopyTo(value);
                }
                else
                {
                    kv.Value.ReadValue(value);
                }

                // Each value passes through an IValue created from the field schema before it
                // reaches the new object.
                value.CopyTo(publicEntity.Property2(kv.Key.Code.ID));
            }
        }

        return publicEntity;
    }
    #endregion

    internal void StampChange()
    {
        // Writes the current time, taken from a schema field's DateTimeContext, and the current
        // user id into two record columns; Data must already exist.
        SecureRecordBase.DataColumn.SetDateTimeColumn(((DateTimeSchema)Schema[StringTableLoader.GetString(54502)]).DateTimeContext.Now, Crud.FindOrAddField(StringTableLoader.GetString(33634)), (i, v) => Data[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(70255)), (i, v) => Data[i] = v);
    }

    public bool HasData
    {
        get
        {
            return Data != null;
        }
    }

    internal void EnsureData()
    {
        if (Data != null)
        {
            return;
        }

        Data = new SamlConfigTable.SamlConfigRecord();
    }

    /// <summary>
    /// Must be set before Crud is first used; Crud calls it once and keeps the result.
    /// </summary>
    public Func<SamlConfigTable> Creator { get; set; }

    internal SamlConfigTable Crud
    {
        get
        {
            if (crudHelper == null)
            {
                crudHelper = Creator();
            }

            return crudHelper;
        }
    }

    internal SecureRecordBase.ColumnBinding CreateField(MxFieldSchema schema, IScope scope)
    {
        return CreateFieldAccessor(schema, scope);
    }

    internal SecureRecordBase.ColumnBinding CreateFieldAccessor(MxFieldSchema schema, IScope scope)
    {
        // A null result means the field gets no binding, and BindFields skips it.
        SecureRecordBase.ColumnBinding x = Crud.ResolveFieldType(schema, scope);

        if (x != null)
        {
            // Pointing the binding at ReadSlot and WriteSlot makes every binding share this
            // entity's record instead of keeping values of its own.
            x.Getter = ReadSlot;
            x.Setter = WriteSlot;
        }

        return x;
    }

    internal object ReadSlot(int index)
    {
        // index is a slot position in the record, and Data must be non-null when this runs.
        return Data[index];
    }

    internal void WriteSlot(int index, object value)
    {
        Data[index] = value;
    }
}
