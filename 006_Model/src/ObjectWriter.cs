/*
 * Moves one address book entry between schema-shaped entry objects and a main database row held as
 * an object array, together with four sub-controllers for user-defined fields, access-right rows,
 * partner rows and address rows. BindFields has to run first: it creates the row and fills
 * fieldBindings, whose getter and setter delegates point into the row or into a sub-controller.
 * LoadEntry selects the row by entry id and number, derives clientKind from the record type and
 * loads each sub-controller that holds data, and ToEntryObject then reads the bindings back into a
 * new entry object. ApplyAbEntryValues writes an entry object through the same bindings. SaveEntry
 * inserts the row when no earlier copy is given, saves the sub-controllers and then updates only
 * the changed columns. The nested binding classes map user-key lists and access rights onto flag
 * and id columns, and put lists with more than one member into ArData behind the UidKey.MULTI
 * marker.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;

#endregion

/// <summary>
/// Schema-driven data controller of an address book entry
/// </summary>
internal class ObjectWriter : AccessFilter, ISecDescriptor2LvlEx, ISecDataDescriptorEx, ISecDescriptor
{
    private AbEntrySchema schema;
    private AbEntryKey key;
    /// <summary>
    /// Main row values, indexed by column ordinal through GetRecordValue and SetRecordValue; null
    /// until EnsureRecord or MergeInto sets it, and HasData reports exactly that.
    /// </summary>
    protected EntityCrud.CrudRecord record;
    /// <summary>
    /// Factory that the Crud getter calls on first use; it must be assigned before anything touches
    /// Crud, because invoking a null delegate throws.
    /// </summary>
    private Func<EntityCrud> creator;
    internal EntityCrud crud;

    // data contollers 
    private UdfRecordSet udfData;
    /// <summary>
    /// Shared with the access bindings created here, which register fields and multi-owner rows in
    /// it while values are written.
    /// </summary>
    private MachineAccessState arData;
    public ActivityRecord Partner;
    public AddressRecord Address;

    /// <summary>
    /// Set by LoadEntry when address rows were loaded; it sends SetAddressValue writes to Address
    /// instead of the main row and gates Address.SaveChanges in SaveEntry.
    /// </summary>
    internal bool addressSaved;
    /// <summary>
    /// Derived from the record type by SetClientKind during LoadEntry and null before that; it
    /// selects which bindings ApplyAbEntryValues writes, which name columns get set and whether
    /// address rows load.
    /// </summary>
    internal string clientKind;

    public AbEntrySchema Schema
    {
        get { return schema; }
        protected set { schema = value; }
    }

    public AbEntryKey Key
    {
        get { return key; }
        protected set { key = value; }
    }

    /// <summary>
    /// Filled only by BindFields through Dictionary.Add, so binding the same field twice throws
    /// ArgumentException.
    /// </summary>
    internal Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding> fieldBindings = new Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding>(64);

    /// <summary>
    /// Leaves record null and crud unset; Creator has to be assigned and BindFields called before
    /// loading or saving.
    /// </summary>
    public ObjectWriter(IAccessContext context, AbEntrySchema schema)
        : base(context)
    {
        Schema = schema;
        // Key object is created from a schema subfield found by name, so its shape follows the
        // schema.
        Key = schema[StringTableLoader.GetString(16879)].CreateObject<AbEntryKey>();
        UdfData = new UdfRecordSet(context, Schema);
        ArData = new MachineAccessState(context);
        Partner = new ActivityRecord(context);
        Address = new AddressRecord(context);
    }

    /// <summary>
    /// Copies the contents into the target controller
    /// </summary>
    /// <param name="target">Target controller</param>
    public override void MergeInto(AccessFilter target)
    {
        // The row is copied only when this controller has one, while all four sub-controllers
        // merge unconditionally; addressSaved and clientKind are not carried over.
        ObjectWriter dest = target as ObjectWriter;
        if (HasData)
        {
            dest.record = record.CloneRecord();
        }
        UdfData.MergeInto(dest.UdfData);
        ArData.MergeInto(dest.ArData);
        Partner.MergeInto(dest.Partner);
        Address.MergeInto(dest.Address);
    }

    public override void Clear()
    {
        // Touching Crud here runs Creator if no crud exists yet; record itself stays non-null, so
        // HasData keeps its value after Clear.
        Crud.Clear();
        UdfData.Clear();
        ArData.Clear();
        Partner.Clear();
        Address.Clear();
        Key.Clear();
    }

    /// <summary>
    /// Creates the column bindings of the fields in scope
    /// </summary>
    /// <param name="scope">Scope</param>
    public void BindFields(IScope scope)
    {
        // The row must exist before any binding is created, because default bindings read and
        // write it through GetRecordValue and SetRecordValue.
        EnsureRecord();
        // The security status field is registered with ArData under the argument 1 whatever the
        // scope, the same argument the access-right accessors pass; user key enum fields use 1001.
        ArData.AddField(1, Schema[StringTableLoader.GetString(32052)]);
        // Search mode binds every non-null schema field, with its property scope looked up by
        // field ID; otherwise only names listed in scope are bound, minus one reserved name and
        // names the schema does not know.
        if (Crud.SearchMode)
        {
            foreach (MxFieldSchema field in Schema)
            {
                if (field != null)
                {
                    SecureRecordBase.ColumnBinding binding = CreateFieldAccessor(field, scope.GetPropertyScope(field.Code.ID));
                    if (binding != null)
                    {
                        // A null binding means CreateFieldAccessor chose not to bind the field, so
                        // it is left out of the dictionary.
                        fieldBindings.Add(field, binding);
                    }
                }
            }
        }
        else
        {
            foreach (string name in scope.GetScope())
            {
                // This name is skipped because ToEntryObject copies it from the source object
                // rather than from a binding.
                if (!ModelHelpers.SysString.Equal(name, StringTableLoader.GetString(16533)))
                {
                    MxFieldSchema field = Schema[name];
                    if (field != null)
                    {
                        SecureRecordBase.ColumnBinding binding = CreateFieldAccessor(field, scope.GetPropertyScope(name));
                        if (binding != null)
                        {
                            fieldBindings.Add(field, binding);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false when no row matches or when any sub-controller load fails, and assigns Key
    /// only after every step succeeds. The main SELECT runs only when a row exists, which
    /// BindFields ensures.
    /// </summary>
    public bool LoadEntry(SqlConnection conn, SqlTransaction trans, AbEntryKey entry, ReadOption option)
    {
        if (HasData)
        { // must be initialized
            // Crud.UseCommand attaches this command, so the AddFieldParameter calls below add
            // their parameters to it.
            using (var cm = new SqlCommand("", conn, trans))
            {
                Crud.UseCommand(cm);
                // FindOrAddField makes sure both key columns are in the column set, so the WHERE
                // expression can name them.
                SecureRecordBase.DataColumn keyIdCol = Crud.FindOrAddField(StringTableLoader.GetString(46884));
                SecureRecordBase.DataColumn keyNumCol = Crud.FindOrAddField(StringTableLoader.GetString(46883));
                // Column names and the parameter names from AddFieldParameter are put into a
                // format string; the id and number values travel as command parameters, not as SQL
                // text.
                string expression = string.Format(StringTableLoader.GetString(46902)
                    , keyIdCol.Name, Crud.AddFieldParameter(keyIdCol, entry.Id, null)
                    , keyNumCol.Name, Crud.AddFieldParameter(keyNumCol, entry.Number, null));

                // The clauses are appended in a fixed order: select list with options, then table
                // header, then the WHERE block.
                StringBuilder sb = new StringBuilder(1024);
                Crud.AppendSelectWithOptions(sb, option);
                Crud.AppendTableHeader(sb);
                Crud.AppendBlock2(sb, expression);
                cm.CommandText = sb.ToString();

                bool found = false;
                using (SqlDataReader reader = cm.ExecuteReader())
                {
                    // Only the first row is read; any further rows are ignored.
                    if (reader.HasRows && reader.Read())
                    {
                        // In search mode the reader may return more columns than the row holds, so
                        // the row grows first; otherwise GetValues fills only as many values as
                        // the array can hold.
                        if (Crud.SearchMode && reader.FieldCount > record.GetFieldCount())
                        {
                            record.SetFieldCount(reader.FieldCount);
                        }
                        reader.GetValues((object[])record);
                        // The record type read from the row sets clientKind, which the address
                        // step below and later writes depend on.
                        SetClientKind(SecureRecordBase.DataColumn.ToStringValue(record.Record_Type, null));
                        found = true;
                    }
                }
                // A missing row returns before any sub-controller is touched, and Key is left
                // unchanged.
                if (!found)
                    return false;
            }
        }

        // One client kind always loads address rows, two others load them only when Address_Id >
        // 0, and any other kind never does. For example, a kind from GetString(16751) with
        // Address_Id 0 leaves addressSaved false, so address writes land in the main row.
        if (Address.HasData)
        {
            string clientId = SecureRecordBase.DataColumn.ToStringValue(record.Client_Id, null);
            int addressId = SecureRecordBase.DataColumn.ToInt32Value(record.Address_Id, null);
            // Address key is assembled from the row's Client_Id and Address_Id through the address
            // schema's key subfield.
            AddressKey addressKey = (Schema[StringTableLoader.GetString(11525)] as AddressSchema)[StringTableLoader.GetString(16533)]
                .CreateObject<AddressKey>(k => k.Assign(clientId, addressId));
            if (clientKind == StringTableLoader.GetString(16762))
            {
                Address.LoadRows(conn, trans, addressKey);
                addressSaved = true;
            }
            else if (clientKind == StringTableLoader.GetString(16751) || clientKind == StringTableLoader.GetString(16759))
            {
                if (addressId > 0)
                {
                    Address.LoadRows(conn, trans, addressKey);
                    addressSaved = true;
                }
            }
        }

        if (UdfData.HasData && !UdfData.LoadWithOption(conn, trans, entry, option)) return false;

        /*
         * Read Access Rights
         */
        if (ArData.HasData)
        {
            // Both access ids come from the loaded row, with 0L as the default passed to
            // ReadInt64, and are then used to load the matching machine access rows.
            long fullAccessId = SecureRecordBase.DataColumn.ReadInt64(i => record[i], Crud.FindOrAddField(StringTableLoader.GetString(46798)), 0L);
            long readAccessId = SecureRecordBase.DataColumn.ReadInt64(i => record[i], Crud.FindOrAddField(StringTableLoader.GetString(46814)), 0L);
            if (!ArData.LoadMachineRows(conn, trans, fullAccessId, readAccessId)) return false;
        }

        if (Partner.HasData && !Partner.LoadRows(conn, trans, entry.Id, entry.Number)) return false;

        // Reached only when every enabled load succeeded; a false return above leaves Key as it
        // was.
        Key.Assign((MxEntityKey)entry);

        return true;
    }

    /// <summary>
    /// Write 
    /// </summary>
    /// <param name="transaction">Transaction</param>
    /// <param name="copy">Previously loaded controller; null when the entry is new</param>
    public void SaveEntry(SqlTransaction transaction, ObjectWriter copy)
    {
        bool dataChanged = false;

        if (copy == null)
        {
            // A new entry gets an INSERT built from the whole row, with one extra column added to
            // the column list passed to AppendColumnsAndValues.
            using (SqlCommand cm = new SqlCommand("", transaction.Connection, transaction))
            {
                List<SecureRecordBase.DataColumn> colItems = new List<SecureRecordBase.DataColumn>();
                StringBuilder sb = new StringBuilder(1024);
                Crud.UseCommand(cm);
                colItems.Add(Crud.FindOrAddField(StringTableLoader.GetString(46830)));
                Crud.AppendColumnsAndValues(sb, (object[])record, colItems);
                cm.CommandText = sb.ToString();
                Convert.ToInt32(cm.ExecuteScalar());
            }
        }

        if (UdfData.HasData)
        {
            // Access validation of user-defined fields is skipped for default-entry schemas;
            // otherwise the returned exception is thrown.
            if (!Schema.DefaultEntry)
            {
                Exception e = UdfData.ValidateAccess(Schema.ValrariaType, copy == null ? null : copy.UdfData);
                if (e != null) throw e;
            }
            // Each save uses |=, so one sub-controller reporting a change is enough to force the
            // main-row update below.
            dataChanged |= UdfData.SaveChanges(transaction, copy == null ? null : copy.UdfData);
        }

        if (ArData.HasData)
        {
            dataChanged |= ArData.PersistChanges(transaction, copy == null ? null : copy.ArData);
        }

        if (Partner.HasData)
        {
            dataChanged |= Partner.SaveChanges(transaction, copy == null ? null : copy.Partner);
        }

        // Address rows are saved only when addressSaved is set, which LoadEntry does after loading
        // them.
        if (addressSaved)
        {
            dataChanged |= Address.SaveChanges(transaction, copy == null ? null : copy.Address);
        }

        // modification on an existing ab Entry
        if (copy != null)
        {
            // When no sub-controller changed, a difference between this row and the copy's row
            // still counts as a change.
            if (!dataChanged)
                dataChanged = !record.Equals(copy.record);

            if (dataChanged)
            {
                using (SqlCommand cm = new SqlCommand("", transaction.Connection, transaction))
                {
                    StringBuilder sb = new StringBuilder(1024);
                    Crud.UseCommand(cm);
                    SecureRecordBase.DataColumn keyIdCol = Crud.FindOrAddField(StringTableLoader.GetString(46884));
                    SecureRecordBase.DataColumn keyNumCol = Crud.FindOrAddField(StringTableLoader.GetString(46883));
                    // The WHERE expression uses the current Key, which LoadEntry assigned from the
                    // loaded entry.
                    string expression = string.Format(StringTableLoader.GetString(46902)
                        , keyIdCol.Name, Crud.AddFieldParameter(keyIdCol, Key.Id, null)
                        , keyNumCol.Name, Crud.AddFieldParameter(keyNumCol, Key.Number, null));

                    if (dataChanged)
                    {
                        // Stamping runs before the diff, so the modification time and user columns
                        // differ from the copy and are included in the UPDATE.
                        StampModifiedFields();
                    }

                    // When TryAppendChangedColumns finds nothing to write, no UPDATE is sent.
                    if (Crud.TryAppendChangedColumns(sb, (object[])record, (object[])copy.record, null))
                    {
                        Crud.AppendTableHeader(sb);
                        Crud.AppendBlock2(sb, expression);

                        cm.CommandText = sb.ToString();
                        cm.ExecuteNonQuery();
                    }
                }
            }
        }
    }

    public void OnTransactionCommitted(SqlTransaction transaction)
    {
    }

    /// <summary>
    /// Writes the values of the entry object into the bound columns
    /// </summary>
    /// <param name="entry">Entry object</param>
    public void ApplyAbEntryValues(IAbEntryObject entry)
    {
        foreach (KeyValuePair<MxFieldSchema, SecureRecordBase.ColumnBinding> pair in fieldBindings)
        {
            if (clientKind == StringTableLoader.GetString(16642)
                || ((IEnumerable<string>)pair.Key.AppliesTo).Contains(clientKind))
            {
                pair.Value.WriteValue(entry.Property2(pair.Key.Code.ID));
            }
        }

        if (MxMultiValue.HasPropertyValue((IValue)entry, StringTableLoader.GetString(12184)))
        {
            WriteNameFields(((IMultiValue)entry).Property<IStringValue>(StringTableLoader.GetString(12184)));
        }
        if (MxMultiValue.HasPropertyValue((IValue)entry, StringTableLoader.GetString(12221)))
        {
            WriteSecondaryNames(((IMultiValue)entry).Property<IStringValue>(StringTableLoader.GetString(12221)));
        }
    }

    /// <summary>
    /// Creates an entry object from the bound columns
    /// </summary>
    /// <param name="source">Source entry object</param>
    /// <param name="scope">Scope</param>
    /// <param name="option">Read option</param>
    /// <returns>New entry object</returns>
    public IAbEntryObject ToEntryObject(IAbEntryObject source, IScope scope, ReadOption option)
    {
        IAbEntryObject result = Schema.CreateObject<IAbEntryObject>();

        string kind;
        if (((IHasPropertyValue)source).HasPropertyValue(StringTableLoader.GetString(29200)))
        {
            kind = ((IMultiValue)source).Property<IStringValue>(StringTableLoader.GetString(29200)).Value;
        }
        else if (ClientName.IsClientName(option.Intent, ClientType.Company))
        {
            kind = StringTableLoader.GetString(16751);
        }
        else if (ClientName.IsClientName(option.Intent, ClientType.Individual))
        {
            kind = StringTableLoader.GetString(16759);
        }
        else if (ClientName.IsClientName(option.Intent, ClientType.Contact))
        {
            kind = StringTableLoader.GetString(16762);
        }
        else
        {
            kind = "";
        }

        // Every binding reads into a freshly created value, so fields that CanRead rejects stay
        // unset on the result.
        foreach (KeyValuePair<MxFieldSchema, SecureRecordBase.ColumnBinding> pair in fieldBindings)
        {
            MxFieldSchema field = pair.Key;
            SecureRecordBase.ColumnBinding binding = pair.Value;
            if (binding != null)
            {
                IValue value = field.CreateObject<IValue>();
                // These two codes take their value from the source object instead of the row; one
                // of them is the name BindFields leaves unbound.
                if (field.Code.Any(new string[] { StringTableLoader.GetString(16533), StringTableLoader.GetString(16571) }))
                {
                    source.Property2(field.Code.ID).CopyTo(value);
                }
                else
                {
                    binding.ReadValue(value);
                }
                if (CanRead(field, value, kind, option))
                {
                    value.CopyTo(result.Property2(binding.ID));
                }
            }
        }

        // Metadata updates the source's security status: default mode sets all four flags to true,
        // and otherwise the security handler computes them with this controller as descriptor,
        // which supplies FullAccess and ReadAccess below.
        if (option.Metadata)
        {
            SecStatus2LvlExField status = ((IMultiValue)source).Property<SecStatus2LvlExField>(StringTableLoader.GetString(32052));
            if (option.DefaultMode)
            {
                status.Update(true, true, true, true);
            }
            else
            {
                status.Update((ISecHandler2LvlEx)Context.Security.AbEntryHandler, (ISecDescriptor2LvlEx)this,
                    (IScope)new Scope(new string[] { StringTableLoader.GetString(26089), StringTableLoader.GetString(26089), StringTableLoader.GetString(26097), StringTableLoader.GetString(26107) }));
            }
            // Security scope is applied to the result using both the result's scope and the
            // caller's scope, together with the status and the client kind.
            Schema.ApplySecurityScope(result, result.GetScope(), scope, status, kind);
        }

        return result;
    }

    /// <summary>
    /// The two exact matches are tested before the prefix match, and any other record type maps to
    /// the catch-all kind, which ApplyAbEntryValues treats as applying to every field.
    /// </summary>
    protected void SetClientKind(string recordType)
    {
        if (recordType == StringTableLoader.GetString(46832))
        {
            clientKind = StringTableLoader.GetString(16751);
        }
        else if (recordType == StringTableLoader.GetString(46834))
        {
            clientKind = StringTableLoader.GetString(16759);
        }
        else if (recordType.StartsWith(StringTableLoader.GetString(46844)))
        {
            clientKind = StringTableLoader.GetString(16762);
        }
        else
        {
            clientKind = StringTableLoader.GetString(16642);
        }
    }

    /// <summary>
    /// The primary name goes to one name column for every kind except the kind from
    /// GetString(16751).
    /// </summary>
    protected void WriteNameFields(IStringValue value)
    {
        if (clientKind != StringTableLoader.GetString(16751))
        {
            SecureRecordBase.DataColumn.SetStringColumn(value.Value, Crud.FindOrAddField(StringTableLoader.GetString(46846)), (i, v) => record[i] = v);
        }
    }

    /// <summary>
    /// For the kind from GetString(16751) the secondary name goes into the column WriteNameFields
    /// skips for that kind, so that column is filled either way. Other kinds, except the one from
    /// GetString(16762), use a second column, and that kind writes nothing.
    /// </summary>
    protected void WriteSecondaryNames(IStringValue value)
    {
        if (clientKind != StringTableLoader.GetString(16762))
        {
            if (clientKind == StringTableLoader.GetString(16751))
            {
                SecureRecordBase.DataColumn.SetStringColumn(value.Value, Crud.FindOrAddField(StringTableLoader.GetString(46846)), (i, v) => record[i] = v);
            }
            else
            {
                SecureRecordBase.DataColumn.SetStringColumn(value.Value, Crud.FindOrAddField(StringTableLoader.GetString(34176)), (i, v) => record[i] = v);
            }
        }
    }

    public bool HasData
    {
        get { return record != null; }
    }

    internal void EnsureRecord()
    {
        if (record != null)
            return;
        record = new EntityCrud.CrudRecord();
    }

    public Func<EntityCrud> Creator
    {
        get { return creator; }
        set { creator = value; }
    }

    /// <summary>
    /// Creates crud lazily through Creator on first access and reuses it afterwards.
    /// </summary>
    internal EntityCrud Crud
    {
        get
        {
            if (crud == null)
                crud = Creator();
            return crud;
        }
    }

    /// <summary>
    /// The first matching rule wins, so code checks come before the EmailSchema type test and the
    /// UDF test. Three codes map to null on purpose, which makes BindFields skip them; anything
    /// left over gets a default column binding.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateFieldAccessor(MxFieldSchema field, IScope scope)
    {
        SecureRecordBase.ColumnBinding binding;
        if (field.Code.Any(new string[] { StringTableLoader.GetString(11848) }))
        {
            binding = CreateUidKeyEnumAccessor((UidKeyEnumSchema)field, scope);
        }
        else if (field.Code.Any(new string[] { StringTableLoader.GetString(29978) }))
        {
            binding = CreateSecAccess2LvlAccessor((SecAccess2LvlSchema)field, scope);
        }
        else if (field.Code.Any(new string[] { StringTableLoader.GetString(32052) }))
        {
            binding = CreateSecStatusAccessor((SecStatusSchema)field, scope);
        }
        else if (field.Code.Equals((object)StringTableLoader.GetString(54330)))
        {
            binding = CreateStringAccessor((StringSchema)field);
        }
        else if (field.Code.Equals((object)StringTableLoader.GetString(54569)))
        {
            binding = CreateLongStringAccessor((StringSchema)field);
        }
        else if (field.Code.Any(new string[] { StringTableLoader.GetString(11525) }))
        {
            binding = CreateAddressAccessors((AddressSchema)field, scope);
        }
        else if (field.Code.Any(new string[] { StringTableLoader.GetString(54704) }))
        {
            binding = CreateKeyAccessor((KeySchema)field, scope);
        }
        else if (field.Code.Any(new string[] { StringTableLoader.GetString(54658), StringTableLoader.GetString(54779), StringTableLoader.GetString(54665) }))
        {
            binding = null;
        }
        else if (field is EmailSchema)
        {
            binding = CreateEmailAccessors((EmailSchema)field, scope);
        }
        else if (UdfRecordSet.IsUdfField(field))
        {
            binding = UdfData.CreateValueAccessor(field, scope);
        }
        else
        {
            binding = CreateDefaultAccessor(field, scope);
        }
        return binding;
    }

    /// <summary>
    /// Crud decides the column and type from the field and scope; a null result means the field has
    /// no column and stays unbound.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateDefaultAccessor(MxFieldSchema field, IScope scope)
    {
        SecureRecordBase.ColumnBinding binding = Crud.ResolveFieldType(field, scope);
        if (binding != null)
        {
            binding.Getter = GetRecordValue;
            binding.Setter = SetRecordValue;
        }
        return binding;
    }

    /// <summary>
    /// Plain string fields get an accessor only in search mode; outside it the null result keeps
    /// them out of fieldBindings.
    /// </summary>
    internal SqlClauseBuilder.StringAccessor CreateStringAccessor(StringSchema field)
    {
        SqlClauseBuilder.StringAccessor accessor;
        if (Crud.SearchMode)
            accessor = Crud.CreateStringAccessor(field);
        else
            accessor = null;
        if (accessor != null)
        {
            accessor.Getter = GetRecordValue;
            accessor.Setter = SetRecordValue;
        }
        return accessor;
    }

    /// <summary>
    /// Long string fields follow the same rule, using a different Crud factory.
    /// </summary>
    internal SqlClauseBuilder.StringAccessor CreateLongStringAccessor(StringSchema field)
    {
        SqlClauseBuilder.StringAccessor accessor;
        if (Crud.SearchMode)
            accessor = Crud.CreateStringField(field);
        else
            accessor = null;
        if (accessor != null)
        {
            accessor.Getter = GetRecordValue;
            accessor.Setter = SetRecordValue;
        }
        return accessor;
    }

    /// <summary>
    /// Position is the column ordinal set by Crud, and the row must already exist.
    /// </summary>
    internal object GetRecordValue(int position)
    {
        return record[position];
    }

    internal void SetRecordValue(int position, object value)
    {
        record[position] = value;
    }

    internal void OnLoaded()
    {
    }

    /// <summary>
    /// Modification time comes from the DateTimeContext of a date-time schema field, and the user
    /// id from the Crud context.
    /// </summary>
    internal void StampModifiedFields()
    {
        SecureRecordBase.DataColumn.SetDateTimeColumn(((DateTimeSchema)Schema[StringTableLoader.GetString(17609)]).DateTimeContext.Now,
            Crud.FindOrAddField(StringTableLoader.GetString(46725)), (i, v) => record[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId,
            Crud.FindOrAddField(StringTableLoader.GetString(46742)), (i, v) => record[i] = v);
    }

    # region DataControllers

    /// <summary>
    /// User defined field data controller
    /// </summary>
    public UdfRecordSet UdfData
    {
        get { return udfData; }
        protected set { udfData = value; }
    }
    /// <summary>
    /// Forwards to UdfData.Creator, so it works only after the constructor has created UdfData.
    /// </summary>
    public Func<ClientCodeTable> UdfCreator { set { UdfData.Creator = value; } get { return UdfData.Creator; } }

    /// <summary>
    /// Access rights data controller
    /// </summary>
    public MachineAccessState ArData
    {
        get { return arData; }
        protected set { arData = value; }
    }
    public Func<RecordSharingStore> ArCreator { set { ArData.Creator = value; } get { return ArData.Creator; } }

    #endregion

    /// <summary>
    /// The value lives in a single column; lists of more than one key are kept in ArData, which is
    /// registered here with the argument 1001.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateUidKeyEnumAccessor(UidKeyEnumSchema field, IScope scope)
    {
        ArData.AddField(1001, field);
        UidKeyEnumBinding binding = new UidKeyEnumBinding(field, Crud.GetOrAddField(StringTableLoader.GetString(34070), true), ArData);
        binding.Getter = GetRecordValue;
        binding.Setter = SetRecordValue;
        return binding;
    }

    /// <summary>
    /// The four columns are passed in constructor order full flag, full id, read flag, read id.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateSecAccess2LvlAccessor(SecAccess2LvlSchema field, IScope scope)
    {
        ArData.AddField(1, field);
        SecAccess2LvlBinding binding = new SecAccess2LvlBinding(field
            , Crud.GetOrAddField(StringTableLoader.GetString(49812), true)
            , Crud.GetOrAddField(StringTableLoader.GetString(46756), true)
            , Crud.GetOrAddField(StringTableLoader.GetString(46765), true)
            , Crud.GetOrAddField(StringTableLoader.GetString(46774), true)
            , ArData);
        binding.Getter = GetRecordValue;
        binding.Setter = SetRecordValue;
        return binding;
    }

    /// <summary>
    /// Default-entry schemas get a binding with no columns, no ArData and no delegates, so its
    /// ReadInto reports every right as granted.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateSecStatusAccessor(SecStatusSchema field, IScope scope)
    {
        SecStatusBinding binding;
        if (Schema.DefaultEntry)
        {
            binding = new SecStatusBinding(field, scope);
        }
        else
        {
            ArData.AddField(1, field);
            binding = new SecStatusBinding(field
                , Crud.GetOrAddField(StringTableLoader.GetString(49812), true)
                , Crud.GetOrAddField(StringTableLoader.GetString(46756), true)
                , Crud.GetOrAddField(StringTableLoader.GetString(46765), true)
                , Crud.GetOrAddField(StringTableLoader.GetString(46774), true)
                , ArData, scope);
            binding.Getter = GetRecordValue;
            binding.Setter = SetRecordValue;
        }
        return binding;
    }

    public Func<ActivityDataAccess> PartnerCreator
    {
        set { Partner.Creator = value; }
        get { return Partner.Creator; }
    }

    /// <summary>
    /// Values live in Partner's rows rather than the main row, so getter and setter forward to
    /// Partner.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateKeyAccessor(KeySchema field, IScope scope)
    {
        Partner.AddAbEntryPartner(field);
        return new SqlClauseBuilder.EntityKeyBinding<AbEntryKey>(field.Code.ID
            , Partner.Crud.GetOrAddField(StringTableLoader.GetString(36249), true)
            , Partner.Crud.GetOrAddField(StringTableLoader.GetString(36259), true))
        {
            Getter = i => Partner.GetAbEntryPartnerValue(i),
            Setter = (i, v) => Partner.SetAbEntryPartnerValue(i, v)
        };
    }

    /// <summary>
    /// When scope is null, only one default name is bound. Address subfields are stored in UdfData,
    /// the numbered subfield in a main-row column named from EmailNo, and the flag subfield is
    /// computed.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateEmailAccessors(EmailSchema emailSchema, IScope scope)
    {
        SecureRecordBase.BindingCollection bindings = new SecureRecordBase.BindingCollection(emailSchema.Code.ID);
        IEnumerable<string> names = scope != null
            ? scope.GetScope()
            : Extensions.AsEnumerable<string>(StringTableLoader.GetString(11525));

        foreach (string name in names)
        {
            MxFieldSchema field = emailSchema[name];
            if (field == null)
                continue;

            if (field.Code.Any(new string[] { StringTableLoader.GetString(54347), StringTableLoader.GetString(54373) }))
            {
                // The UDF field id follows EmailNo: 2 gives 58852, 3 gives 58853, and any other
                // number, 1 included, gives 58850.
                int fieldId = emailSchema.EmailNo == 2 ? 58852 : emailSchema.EmailNo == 3 ? 58853 : 58850;
                UdfData.AddField(field, fieldId, emailSchema.Code.ID);
                bindings.Items.Add((SecureRecordBase.ColumnBinding)Crud.CreateStringAccessorWithCallbacks((StringSchema)field
                    , UdfData.Crud.GetOrAddField(StringTableLoader.GetString(46778), true)
                    , i => UdfData.GetValue(fieldId, i)
                    , (i, v) => UdfData.WriteValue(fieldId, i, v)));
            }
            else if (field.Code.Any(new string[] { StringTableLoader.GetString(52229) }))
            {
                bindings.Items.Add((SecureRecordBase.ColumnBinding)Crud.CreateStringAccessorWithCallbacks((StringSchema)field
                    , Crud.GetOrAddField(string.Format(StringTableLoader.GetString(46666), emailSchema.EmailNo), true)
                    , i => GetRecordValue(i)
                    , (i, v) => SetRecordValue(i, v)));
            }
            else if (field.Code.Any(new string[] { StringTableLoader.GetString(46681) }))
            {
                bindings.Items.Add((SecureRecordBase.ColumnBinding)new SqlClauseBuilder.BooleanClause2((BooleanSchema)field
                    , UdfData.Crud.GetOrAddField(StringTableLoader.GetString(46689), true))
                {
                    // The getter ignores the column: it returns true only for email number 1, with
                    // false as the default.
                    Getter = i => emailSchema.EmailNo == 1,
                    DefaultValue = false
                });
            }
        }
        return bindings;
    }

    public Func<EntityCrud> AddressCreator
    {
        set { Address.Creator = value; }
        get { return Address.Creator; }
    }

    /// <summary>
    /// Outside search and default modes the address table is prepared first. Three subfield codes
    /// are never bound, and every write goes through SetAddressValue.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateAddressAccessors(AddressSchema addressSchema, IScope scope)
    {
        if (!Crud.SearchMode && !Crud.DefaultMode)
        {
            Address.EnsureTable(addressSchema);
        }

        SecureRecordBase.BindingCollection bindings = new SecureRecordBase.BindingCollection(addressSchema.Code.ID);
        IEnumerable<string> names = scope != null
            ? scope.GetScope()
            : Extensions.AsEnumerable<string>(StringTableLoader.GetString(16879));

        foreach (string name in names)
        {
            MxFieldSchema field = addressSchema[name];
            if (field == null || field.Code.Any(new string[] { StringTableLoader.GetString(46708), StringTableLoader.GetString(16879), StringTableLoader.GetString(46681) }))
                continue;

            SecureRecordBase.ColumnBinding binding;
            if (field.Code.Any(new string[] { StringTableLoader.GetString(16875) }))
            {
                binding = Crud.CreateStringAccessorForSchema((StringSchema)field, Crud.GetOrAddField(StringTableLoader.GetString(34225), true));
            }
            else if (field.Code.Any(new string[] { StringTableLoader.GetString(52229) }))
            {
                binding = Crud.CreateStringAccessorWithValue((StringSchema)field, Crud.GetOrAddField(StringTableLoader.GetString(46718), true), StringTableLoader.GetString(46602));
            }
            else if (field is GeoLocationSchema)
            {
                binding = Crud.CreateGeoLocationBinding((GeoLocationSchema)field, scope);
            }
            else
            {
                binding = Crud.ResolveFieldType(field, scope != null ? scope.GetPropertyScope(name) : null);
            }

            if (binding == null)
                continue;

            binding.SetGetter(GetRecordValue);
            binding.SetSetter(SetAddressValue);
            bindings.Items.Add(binding);
        }
        return bindings;
    }

    /// <summary>
    /// When address rows were loaded, writes go to Address; otherwise they fill the main row. For
    /// example, a contact-kind entry that loaded its address sends street values to Address.
    /// </summary>
    internal void SetAddressValue(int position, object value)
    {
        if (addressSaved)
        {
            Address.SetValue(position, value);
            return;
        }
        record[position] = value;
    }

    /// <summary>
    /// Private flag 0 means public. Otherwise the multi marker expands to ArData's view owners, and
    /// a valid single owner is returned alone; an invalid owner also falls back to public.
    /// </summary>
    public IEnumerable<string> FullAccess
    {
        get
        {
            int priv = SecureRecordBase.DataColumn.ToInt32Value(record.Private, 0);
            if (priv == 0)
                return Extensions.AsEnumerable<string>(UidKey.Public.Uid);
            string owner = SecureRecordBase.DataColumn.ToStringOrDefault(record.Owner_Id, null);
            if (UidKey.IsMulti(owner, false)) return ArData.GetViewOwners();
            return UidKey.IsValid(owner)
                ? Extensions.AsEnumerable<string>(owner)
                : Extensions.AsEnumerable<string>(UidKey.Public.Uid);
        }
    }

    /// <summary>
    /// Same rules as FullAccess, using the read-only columns and ArData's edit owners.
    /// </summary>
    public IEnumerable<string> ReadAccess
    {
        get
        {
            int priv = SecureRecordBase.DataColumn.ToInt32Value(record.ReadPriv, 0);
            if (priv == 0)
                return Extensions.AsEnumerable<string>(UidKey.Public.Uid);
            string reader = SecureRecordBase.DataColumn.ToStringOrDefault(record.ReadOnly_Id, null);
            if (UidKey.IsMulti(reader, false)) return ArData.GetEditOwners();
            return UidKey.IsValid(reader)
                ? Extensions.AsEnumerable<string>(reader)
                : Extensions.AsEnumerable<string>(UidKey.Public.Uid);
        }
    }

    /// <summary>
    /// Binding of a user key enumeration column
    /// </summary>
    internal class UidKeyEnumBinding : SecureRecordBase.ColumnBindingBase
    {
        private SecureRecordBase.DataColumn column;
        private MachineAccessState arData;

        public SecureRecordBase.DataColumn Column
        {
            get { return column; }
            protected set { column = value; }
        }

        public MachineAccessState ArData
        {
            get { return arData; }
            protected set { arData = value; }
        }

        public UidKeyEnumBinding(UidKeyEnumSchema schema, SecureRecordBase.DataColumn column, MachineAccessState arData)
            : base(schema.Code.ID)
        {
            Column = column;
            ArData = arData;
        }

        /// <summary>
        /// The value is cleared first, so an empty column yields an empty list. The multi marker is
        /// expanded from ArData's manager owners rather than from the column.
        /// </summary>
        public override void ReadInto(Func<int, object> getter, IValue value)
        {
            string uid = SecureRecordBase.DataColumn.ToStringOrDefault(getter(Column.Ordinal), null);
            value.Clear();
            if (string.IsNullOrEmpty(uid))
                return;

            UidKeyEnum keys = value as UidKeyEnum;
            if (UidKey.IsMulti(uid, false))
            {
                foreach (string owner in ArData.GetManagerOwners())
                {
                    keys.AddKey(owner, false);
                }
            }
            else
            {
                keys.AddKey(uid, false);
            }
        }

        /// <summary>
        /// Earlier account managers are always removed first. For example, keys {A, B} write
        /// UidKey.MULTI and register A and B, one key writes its uid, and no value or zero keys
        /// write DB null.
        /// </summary>
        public override void WriteFrom(Action<int, object> setter, IValue value)
        {
            ArData.RemoveAccountManager();
            if (!ModelHelpers.HasValue(value))
            {
                setter(Column.Ordinal, SecureRecordBase.DbNullValue);
                return;
            }

            UidKeyEnum keys = value as UidKeyEnum;
            if (keys.Count > 1)
            {
                setter(Column.Ordinal, SecureRecordBase.DataColumn.BoxString(UidKey.MULTI));
                foreach (UidKey key in keys)
                {
                    ArData.AddAccountManager(key.Uid);
                }
            }
            else if (keys.Count == 1)
            {
                setter(Column.Ordinal, SecureRecordBase.DataColumn.BoxString(keys[0].Uid));
            }
            else
            {
                setter(Column.Ordinal, SecureRecordBase.DbNullValue);
            }
        }
    }

    /// <summary>
    /// Binding of the full and read access columns
    /// </summary>
    internal abstract class AccessBinding : SecureRecordBase.ColumnBindingBase
    {
        /// <summary>
        /// The read methods below return null when the flag is set but the id is neither the multi
        /// marker nor a valid uid, unlike the outer FullAccess and ReadAccess, which fall back to
        /// public.
        /// </summary>
        private SecureRecordBase.DataColumn fullAccessIdColumn;
        private SecureRecordBase.DataColumn fullAccessFlagColumn;
        private SecureRecordBase.DataColumn readAccessIdColumn;
        private SecureRecordBase.DataColumn readAccessFlagColumn;
        private MachineAccessState arData;
        protected MxFieldSchema fieldSchema;

        public SecureRecordBase.DataColumn FullAccessIdColumn
        {
            get { return fullAccessIdColumn; }
            protected set { fullAccessIdColumn = value; }
        }

        public SecureRecordBase.DataColumn FullAccessFlagColumn
        {
            get { return fullAccessFlagColumn; }
            protected set { fullAccessFlagColumn = value; }
        }

        public SecureRecordBase.DataColumn ReadAccessIdColumn
        {
            get { return readAccessIdColumn; }
            protected set { readAccessIdColumn = value; }
        }

        public SecureRecordBase.DataColumn ReadAccessFlagColumn
        {
            get { return readAccessFlagColumn; }
            protected set { readAccessFlagColumn = value; }
        }

        public MachineAccessState ArData
        {
            get { return arData; }
            protected set { arData = value; }
        }

        public AccessBinding(MxFieldSchema schema
            , SecureRecordBase.DataColumn fullAccessFlag, SecureRecordBase.DataColumn fullAccessId
            , SecureRecordBase.DataColumn readAccessFlag, SecureRecordBase.DataColumn readAccessId
            , MachineAccessState arData)
            : base(schema.Code.ID)
        {
            fieldSchema = schema;
            FullAccessFlagColumn = fullAccessFlag;
            FullAccessIdColumn = fullAccessId;
            ReadAccessFlagColumn = readAccessFlag;
            ReadAccessIdColumn = readAccessId;
            ArData = arData;
        }

        internal IEnumerable<string> ReadFullAccessIds(Func<int, object> getter)
        {
            int flag = SecureRecordBase.DataColumn.ToInt32Value(getter(FullAccessFlagColumn.Ordinal), 0);
            if (flag == 0)
                return Extensions.AsEnumerable<string>(UidKey.Public.Uid);
            string uid = SecureRecordBase.DataColumn.ToStringOrDefault(getter(FullAccessIdColumn.Ordinal), null);
            if (UidKey.IsMulti(uid, false))
                return ArData.GetViewOwners();
            if (UidKey.IsValid(uid))
                return Extensions.AsEnumerable<string>(uid);
            return null;
        }

        internal IEnumerable<string> ReadReadAccessIds(Func<int, object> getter)
        {
            int flag = SecureRecordBase.DataColumn.ToInt32Value(getter(ReadAccessFlagColumn.Ordinal), 0);
            if (flag == 0)
                return Extensions.AsEnumerable<string>(UidKey.Public.Uid);
            string uid = SecureRecordBase.DataColumn.ToStringOrDefault(getter(ReadAccessIdColumn.Ordinal), null);
            if (UidKey.IsMulti(uid, false))
                return ArData.GetEditOwners();
            if (UidKey.IsValid(uid))
                return Extensions.AsEnumerable<string>(uid);
            return null;
        }

        /// <summary>
        /// Flag and id are boxed to match each column's type before the setter stores them.
        /// </summary>
        internal void WriteFullAccess(int flag, string uid, Action<int, object> setter)
        {
            setter(FullAccessFlagColumn.Ordinal, SecureRecordBase.DataColumn.BoxIntForColumn(flag, FullAccessFlagColumn));
            setter(FullAccessIdColumn.Ordinal, SecureRecordBase.DataColumn.BoxStringOrNull(uid, FullAccessIdColumn));
        }

        internal void WriteReadAccess(int flag, string uid, Action<int, object> setter)
        {
            setter(ReadAccessFlagColumn.Ordinal, SecureRecordBase.DataColumn.BoxIntForColumn(flag, ReadAccessFlagColumn));
            setter(ReadAccessIdColumn.Ordinal, SecureRecordBase.DataColumn.BoxStringOrNull(uid, ReadAccessIdColumn));
        }
    }

    /// <summary>
    /// Binding of a 2 level access right field
    /// </summary>
    internal class SecAccess2LvlBinding : AccessBinding
    {
        public SecAccess2LvlBinding(SecAccess2LvlSchema schema
            , SecureRecordBase.DataColumn fullAccessFlag, SecureRecordBase.DataColumn fullAccessId
            , SecureRecordBase.DataColumn readAccessFlag, SecureRecordBase.DataColumn readAccessId
            , MachineAccessState arData)
            : base(schema, fullAccessFlag, fullAccessId, readAccessFlag, readAccessId, arData)
        {
        }

        /// <summary>
        /// If no full access ids are found, the value is made public and the read list is left
        /// untouched. Otherwise both lists are filled, with a null read result meaning public, and
        /// a display string is formatted from them.
        /// </summary>
        public override void ReadInto(Func<int, object> getter, IValue value)
        {
            SecAccess2LvlObject access = value as SecAccess2LvlObject;
            IEnumerable<string> fullIds = ReadFullAccessIds(getter);
            List<string> fullAccess = fullIds == null ? null : new List<string>(fullIds);
            if (fullAccess == null)
            {
                access.MakePublic();
                return;
            }

            SecAccessList fullList = access.Property<SecAccessList>(StringTableLoader.GetString(46616));
            fullList.AddAllFromStrings(fullAccess);

            IEnumerable<string> readIds = ReadReadAccessIds(getter);
            List<string> readAccess = readIds == null ? null : new List<string>(readIds);
            SecAccessList readList = access.Property<SecAccessList>(StringTableLoader.GetString(15311));
            if (readAccess != null)
                readList.AddAllFromStrings(readAccess);
            else
                readList.MakePublic();

            access.Property<IStringValue>(StringTableLoader.GetString(16875)).Value =
                string.Format(StringTableLoader.GetString(48357), readList == null ? null : fullList.DisplayValue, readList.DisplayValue);
        }

        public override void WriteFrom(Action<int, object> setter, IValue value)
        {
            // Security rows are cleared before anything else, so only rights written in this call
            // stay in ArData.
            ISecAccess2Lvl access = value as ISecAccess2Lvl;
            ArData.RemoveSecurityRows();

            if (!ModelHelpers.HasValue(access))
            {
                // An empty value nulls all four columns only when the field is nullable; otherwise
                // the columns keep their previous contents.
                if (fieldSchema.Nullable)
                {
                    setter(FullAccessFlagColumn.Ordinal, SecureRecordBase.DbNullValue);
                    setter(FullAccessIdColumn.Ordinal, SecureRecordBase.DbNullValue);
                    setter(ReadAccessFlagColumn.Ordinal, SecureRecordBase.DbNullValue);
                    setter(ReadAccessIdColumn.Ordinal, SecureRecordBase.DbNullValue);
                }
                return;
            }

            ISecAccess fullAccess = ((IMultiValue)access).Property<ISecAccess>(StringTableLoader.GetString(46616));
            // Public full access writes flag 0 for both levels with the current user id and
            // returns without looking at the read list.
            if (fullAccess.IsPublic)
            {
                WriteFullAccess(0, fieldSchema.AContext.CurrentUserId, setter);
                WriteReadAccess(0, fieldSchema.AContext.CurrentUserId, setter);
                return;
            }

            // More than one full-access key writes the multi marker and records each key as a view
            // right; otherwise the single key is written directly.
            if (fullAccess.Count > 1)
            {
                WriteFullAccess(1, UidKey.MULTI, setter);
                foreach (UidKey key in fullAccess)
                {
                    ArData.AddViewRight(key.Uid);
                }
            }
            else
            {
                WriteFullAccess(1, fullAccess[0].Uid, setter);
            }

            ISecAccess readAccess = ((IMultiValue)access).Property<ISecAccess>(StringTableLoader.GetString(15311));
            if (readAccess.IsPublic)
            {
                WriteReadAccess(0, fieldSchema.AContext.CurrentUserId, setter);
                return;
            }

            // Read access follows the same split, recording keys as edit rights.
            if (readAccess.Count > 1)
            {
                WriteReadAccess(1, UidKey.MULTI, setter);
                foreach (UidKey key in readAccess)
                {
                    ArData.AddEditRight(key.Uid);
                }
            }
            else
            {
                WriteReadAccess(1, readAccess[0].Uid, setter);
            }
        }
    }

    /// <summary>
    /// Binding of the security status field
    /// </summary>
    internal class SecStatusBinding : AccessBinding, ISecDescriptor2LvlEx, ISecDataDescriptorEx, ISecDescriptor
    {
        protected IScope scope;

        /// <summary>
        /// Used for default entries: with ArData null, ReadInto skips the handler and grants all
        /// four flags.
        /// </summary>
        public SecStatusBinding(SecStatusSchema schema, IScope scope)
            : base(schema, null, null, null, null, null)
        {
            this.scope = scope;
        }

        public SecStatusBinding(SecStatusSchema schema
            , SecureRecordBase.DataColumn fullAccessFlag, SecureRecordBase.DataColumn fullAccessId
            , SecureRecordBase.DataColumn readAccessFlag, SecureRecordBase.DataColumn readAccessId
            , MachineAccessState arData, IScope scope)
            : base(schema, fullAccessFlag, fullAccessId, readAccessFlag, readAccessId, arData)
        {
            this.scope = scope;
        }

        public override void ReadInto(Func<int, object> getter, IValue value)
        {
            SecStatus2LvlExField status = value as SecStatus2LvlExField;
            if (ArData != null)
            {
                // With columns present, the handler evaluates this binding as the descriptor, so
                // FullAccess and ReadAccess read through its Getter.
                status.Update((ISecHandler2LvlEx)fieldSchema.AContext.Security.AbEntryHandler, (ISecDescriptor2LvlEx)this, scope);
                return;
            }
            status.Update(true, true, true, true);
        }

        /// <summary>
        /// Writes nothing, so values assigned to the status field never reach the row.
        /// </summary>
        public override void WriteFrom(Action<int, object> setter, IValue value)
        {
        }

        public IEnumerable<string> FullAccess
        {
            get { return ReadFullAccessIds(Getter); }
        }

        public IEnumerable<string> ReadAccess
        {
            get { return ReadReadAccessIds(Getter); }
        }
    }
}
