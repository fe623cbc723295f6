/*
 * Keeps one opportunity row together with its user-defined field set and its partner rows, and
 * reads and writes them through SQL commands built by a lazily created CrudCommands.
 * LoadFieldValues binds field schemas to ColumnBinding objects whose getters and setters reach
 * into Record, the UDF set or the partner rows. ApplyValues pushes a model object's values through
 * those bindings, and CreateFilteredObject reads them back out, filtered by CanRead.
 * InitializeDefaults allocates a key and fills a new record, LoadRecord reads an existing one, and
 * SaveChanges inserts or updates after running the sales-process workflow. Creator must be set
 * before anything touches Crud.
 */
using System;
using System.Collections.Generic;
using Valraria.Model;
using ColumnBinding = SecureRecordBase.ColumnBinding;
using DataColumn = SecureRecordBase.DataColumn;

/// <summary>
/// An access filter over a single opportunity, made of a main record, a UDF record set and partner
/// rows, each loaded and saved only when it holds data.
/// </summary>
internal class OpportunityEntity : AccessFilter
{
    OpportunitySchema m_schema;
    OpportunityKey m_key;

    #region Crud and Creator

    /// <summary>
    /// Column values of the main row, used as an object array by the SQL reader and the command
    /// builders. A null Record means the main row is not part of this entity, which is what HasData
    /// reports.
    /// </summary>
    protected CrudCommands.CrudRecord Record;
    Func<CrudCommands> m_crud_creator;
    protected CrudCommands CrudCache;
    public CrudCommands Crud
    {
        // Built on first use from Creator and then cached. If Creator has not been assigned,
        // invoking the null delegate throws NullReferenceException, so Clear, InitializeDefaults
        // and every load or save depend on it.
        get { return CrudCache ?? (CrudCache = Creator()); }
    }

    public Func<CrudCommands> Creator { get { return m_crud_creator; } set { m_crud_creator = value; } }

    #endregion

    #region UDF and Creator
    UdfRecordSet m_udf;
    public UdfRecordSet Udf
    {
        get { return m_udf; }
        protected set { m_udf = value; }
    }

    /// <summary>
    /// Forwards to the UDF set created in the constructor, so it is usable as soon as the object
    /// exists.
    /// </summary>
    public Func<ClientCodeTable> UdfCreator { get { return Udf.Creator; } set { Udf.Creator = value; } }
    #endregion

    #region Contact Creator
    /// <summary>
    /// Forwards to the Partner field created in the constructor. Replacing Partner afterwards also
    /// changes which creator this property reads and writes.
    /// </summary>
    public Func<ActivityDataAccess> PartnerCreator { get { return Partner.Creator; } set { Partner.Creator = value; } }
    public ActivityRecord Partner;
    #endregion


    public Valraria.Model.OpportunitySchema Schema { get { return m_schema; } protected set { m_schema = value; } }
    public Valraria.Model.OpportunityKey Key { get { return m_key; } set { m_key = value; } }

    /// <summary>
    /// Filled by LoadFieldValues with Add, so binding the same field twice throws
    /// ArgumentException. Holds one entry per field that produced a non-null binding.
    /// </summary>
    internal Dictionary<MxFieldSchema, ColumnBinding> FieldValues = new Dictionary<MxFieldSchema, ColumnBinding>(64);

    /// <summary>
    /// Schema is assigned first because the key object and the UDF set are both built from it.
    /// </summary>
    public OpportunityEntity(Valraria.Model.IAccessContext c, Valraria.Model.OpportunitySchema d) : base(c)
    {
        this.Schema = d;
        this.Key = Schema[StringTableLoader.GetString(16533)].CreateObject<Valraria.Model.OpportunityKey>();
        this.Udf = new UdfRecordSet(c, Schema);
        Partner = new ActivityRecord(c);
        SalesProcessData = new Valraria.Model.SalesProcessWFDataProvider(c);
    }

    public override void Clear()
    {
        // Going through Crud forces the command set to be created, so Creator has to be set even
        // just to clear.
        Crud.Clear();
        Udf.Clear();
        this.Partner.Clear();
        Key.Clear();
    }

    /// <summary>
    /// Copies this entity's parts into p. p must be an OpportunityEntity, because the result of the
    /// as cast is used without a check.
    /// </summary>
    public override void MergeInto(AccessFilter p)
    {
        OpportunityEntity source = p as OpportunityEntity;
        // p keeps its own Record when this entity holds none. The UDF and partner parts are merged
        // whether or not this entity has data.
        if (HasData)
        {
            source.Record = Record.Copy();
        }
        Udf.MergeInto(source.Udf);
        this.Partner.MergeInto(source.Partner);
    }

    public void LoadFieldValues(Valraria.Model.IScope s)
    {
        // The record is created here so that the bindings made below have an array to read and
        // write.
        EnsureRecord();
        // In search mode every field of the schema is bound, and null entries in the schema are
        // skipped. Otherwise only the names listed in the scope are bound, apart from the entry
        // the key is created from, which is handled by Key.
        if (Crud.SearchMode)
        {
            foreach (Valraria.Model.MxFieldSchema field in Schema)
            {
                if (field == null)
                {
                    continue;
                }
                ColumnBinding access = CreateFieldValue(field, s.GetPropertyScope(field.Code.ID));
                if (access != null)
                {
                    FieldValues.Add(field, access);
                }
            }
        }
        else
        {
            foreach (string name in s.GetScope())
            {
                if (!Valraria.Model.ModelHelpers.SysString.Equal(name, StringTableLoader.GetString(16533)))
                {
                    Valraria.Model.MxFieldSchema field = Schema[name];
                    if (field != null)
                    {
                        ColumnBinding access = CreateFieldValue(field, s.GetPropertyScope(field.Code.ID));
                        if (access != null)
                        {
                            FieldValues.Add(field, access);
                        }
                    }
                }
            }
        }
    }

    protected void LoadKey(System.Data.SqlClient.SqlTransaction t)
    {
        // Trailing '0' characters are trimmed from the returned id, so "AB1200" becomes "AB12" and
        // "000" becomes an empty string.
        string id = AccessBase.SaveFileRecord(t, Valraria.Model.Access.Sql.FileNumber.OPPORTUNITY_FILE, StringTableLoader.GetString(96775), StringTableLoader.GetString(42921)).TrimEnd(new char[] {'0',} );
        // A fresh key object replaces the old one, with the number fixed at 0 and the id taken
        // from the allocated record.
        this.Key = Schema[StringTableLoader.GetString(16533)].CreateObject<Valraria.Model.OpportunityKey>();
        Key.Assign(id, 0);
    }

    /// <summary>
    /// Fills a new record with defaults inside transaction t. Record must already exist, since
    /// every write goes through the fill delegate into Record; LoadFieldValues or EnsureRecord
    /// creates it.
    /// </summary>
    public void InitializeDefaults(System.Data.SqlClient.SqlTransaction t)
    {
        long token;
        long dtCreateDate;
        // Allocates a range of 16 from the database and returns a token and a create date, which
        // are written into the first two columns below.
        AccessBase.AllocateDefaultIdRange(t, 16, out token, out dtCreateDate);
        // Each DataColumn setter passes a column index and a converted value to this delegate,
        // which stores the value straight into Record.
        Action<int, object> fill = (_1, _2) =>
        {
            this.Record[_1] = _2;
        };
        DataColumn.SetLongColumn(token, Crud.FindOrAddField(StringTableLoader.GetString(41054)), fill);
        DataColumn.SetLongColumn(dtCreateDate, Crud.FindOrAddField(StringTableLoader.GetString(46814)), fill);
        // LoadKey has to run before the next two lines, because they copy the newly allocated
        // Key.Id and Key.Number into the record.
        LoadKey(t);
        DataColumn.SetStringColumn(Key.Id, Crud.FindOrAddField(StringTableLoader.GetString(41070)), fill);
        DataColumn.SetIntColumn(Key.Number, Crud.FindOrAddField(StringTableLoader.GetString(41077)), fill);
        DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(46210)), fill);
        DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(46228)), fill);
        // This column is initialised to 4294967295.0, the value of uint.MaxValue.
        DataColumn.SetDoubleColumn((double) uint.MaxValue, Crud.FindOrAddField(StringTableLoader.GetString(41080)), fill);
        // The guarded defaults below apply only where the column is still null, so values placed
        // earlier, for example by ApplyValues, are kept.
        if (SecureRecordBase.IsNullValue(Record.ContClientId))
        {
            DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(85911)), fill);
            DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(85926)), fill);
        }
        if (SecureRecordBase.IsNullValue(Record.OwnerId))
        {
            DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(46756)), fill);
        }

        if (SecureRecordBase.IsNullValue(Record.TeamId))
        {
            // 65535 is the same team value for which SyncOwner makes the current user the owner.
            DataColumn.SetIntColumn(65535, Crud.FindOrAddField(StringTableLoader.GetString(40972)), fill);
        }

        if (SecureRecordBase.IsNullValue(Record.Objective))
        {
            DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(30973)), fill);
        }

        if (SecureRecordBase.IsNullValue(Record.NextAction))
        {
            DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(82335)), fill);
        }

        if (SecureRecordBase.IsNullValue(Record.Cost))
        {
            DataColumn.SetDoubleColumn(0.0, Crud.FindOrAddField(StringTableLoader.GetString(40980)), fill);
        }

        if (SecureRecordBase.IsNullValue(Record.ForecastRevenue))
        {
            DataColumn.SetDoubleColumn(0.0, Crud.FindOrAddField(StringTableLoader.GetString(40977)), fill);
        }

        if (SecureRecordBase.IsNullValue(Record.ProcessNumber))
        {
            DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(61694)), fill);
        }

        if (SecureRecordBase.IsNullValue(Record.CurrentStageNumber))
        {
            DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(82875)), fill);
        }
        DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(29187)), fill);
        DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(17855)), fill);
        DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(40994)), fill);
        DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(41012)), fill);
        DataColumn.SetDoubleColumn(0.0, Crud.FindOrAddField(StringTableLoader.GetString(42944)), fill);
        DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(42967)), fill);
        DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(82789)), fill);
        DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(82409)), fill);
        DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(82431)), fill);
        DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(42968)), fill);
        DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(82838)), fill);
        DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(82823)), fill);
        DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(82768)), fill);
        DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(82367)), fill);
        DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(82338)), fill);
        DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(82251)), fill);
        DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(82804)), fill);
        DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(82842)), fill);
        DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(82298)), fill);
        // The time is read once, so both date columns written below hold the same timestamp.
        DateTime now = ((Valraria.Model.DateTimeSchema) Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;
        DataColumn.SetDateTimeColumn(now, Crud.FindOrAddField(StringTableLoader.GetString(46192)), fill);
        DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(46094)), fill);
        DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(46742)), fill);
        DataColumn.SetDateTimeColumn(now, Crud.FindOrAddField(StringTableLoader.GetString(42904)), fill);
        DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(46742)), fill);
        // The partner rows and the UDF set receive the key only after it has been allocated, so
        // that they save under the new opportunity.
        this.Partner.ApplyKey(Key);
        Udf.AssignEntityKey(Key);
    }

    /// <summary>
    /// Loads the opportunity identified by k. It returns false when the main row is missing or when
    /// the UDF or partner part fails to load. Key is assigned only after every part has loaded.
    /// </summary>
    public bool LoadRecord(System.Data.SqlClient.SqlConnection c, System.Data.SqlClient.SqlTransaction t, Valraria.Model.OpportunityKey k, Valraria.Model.Access.ReadOption o)
    {
        // The main row is queried only if a Record exists. Without one, only the UDF and partner
        // parts are read.
        if (HasData)
        {
            using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(string.Empty, c, t))
            {
                Crud.UseCommand(cmd);
                DataColumn id = Crud.FindOrAddField(StringTableLoader.GetString(46884));
                DataColumn number = Crud.FindOrAddField(StringTableLoader.GetString(46883));
                // Builds the filter from the id and number column names and their bound
                // parameters, joined by table strings. Parameters are added to cmd through Crud,
                // which is why UseCommand must come first.
                string std = id.Name + StringTableLoader.GetString(41128) + Crud.AddFieldParameter(id, k.Id, null) + StringTableLoader.GetString(41140) + number.Name + StringTableLoader.GetString(41128) + Crud.AddFieldParameter(number, k.Number, null);
                System.Text.StringBuilder q = new System.Text.StringBuilder(1024);
                Crud.AppendSelectWithOptions(q, o);
                Crud.AppendTableHeader(q);
                Crud.AppendBlock2(q, std);
                cmd.CommandText = q.ToString();
                bool success = false;
                System.Data.SqlClient.SqlDataReader r = cmd.ExecuteReader();
                try
                {
                    if (r.HasRows && r.Read())
                    {
                        // In search mode the reader may return more columns than the record holds,
                        // so the record is widened before GetValues copies the row into it.
                        if (Crud.SearchMode && r.FieldCount > Record.GetFieldCount())
                        {
                            Record.SetFieldCount(r.FieldCount);
                        }
                        r.GetValues((object[]) Record);
                        success = true;
                    }

                }
                finally
                {
                    // The reader is disposed before the function returns. success records whether
                    // a row was read.
                    if (r != null) ((System.IDisposable)r).Dispose();
                }
                if (!success)
                {
                    return false;
                }
            }
        }
        if (Udf.HasData && !Udf.LoadWithOption(c, t, k, o))
        {
            return false;
        }
        if (Partner.HasData && !Partner.LoadRows(c, t, k.Id, k.Number))
        {
            return false;
        }
        Key.Assign(k);
        return true;
    }

    /// <summary>
    /// Saves this entity inside transaction t. o is the copy as it was loaded: null means insert,
    /// and otherwise only changed columns are updated. hasDif collects whether any part changed.
    /// </summary>
    public void SaveChanges(System.Data.SqlClient.SqlTransaction t, OpportunityEntity o)
    {
        bool hasDif = false;

        // The workflow runs first, so the process and stage columns it writes into Record are
        // included in the insert or update.
        if (HasWorkFlowData)
        {
            hasDif = hasDif || ProcessWorkFlow(t, null == o ? null : o.Record);
        }

        if (o == null)
        {
            //Opportunity Insert
            using (System.Data.SqlClient.SqlCommand c = new System.Data.SqlClient.SqlCommand(string.Empty, t.Connection, t))
            {
                List<DataColumn> key = new List<DataColumn>();
                System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
                Crud.UseCommand(c);
                // The insert is given a key list with one column, which AppendColumnsAndValues
                // uses alongside the column values.
                key.Add(Crud.FindOrAddField(StringTableLoader.GetString(46830)));
                Crud.AppendColumnsAndValues(sb, (object[]) Record, key);
                c.CommandText = sb.ToString();
                System.Convert.ToInt32(c.ExecuteScalar());
            }
        }

        if (Udf.HasData)
        {
            // Unless the schema is the default entry, the UDF set checks access against the
            // previous UDF values. A returned exception is thrown, which stops the save before the
            // UDF and partner parts are written.
            if (!Schema.DefaultEntry)
            {
                System.Exception ex = Udf.ValidateAccess(Schema.ValrariaType, null == o ? null : o.Udf);
                if (null != ex)
                {
                    throw ex;
                }
            }

            hasDif |= Udf.SaveChanges(t, null == o ? null : o.Udf);
        }

        if (Partner.HasData)
        {
            hasDif |= Partner.SaveChanges(t, null == o ? null : o.Partner);
        }

        if (null != o)
        {
            // When no part reported a change, the whole record is compared with the loaded copy.
            if (!hasDif)
            {
                hasDif = !Record.Equals(o.Record);
            }

            if (hasDif)
            {
                //Opportunity only update if has change
                using (System.Data.SqlClient.SqlCommand c = new System.Data.SqlClient.SqlCommand(string.Empty, t.Connection, t))
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
                    Crud.UseCommand(c);
                    DataColumn id = Crud.FindOrAddField(StringTableLoader.GetString(46884));
                    DataColumn mbr = Crud.FindOrAddField(StringTableLoader.GetString(46883));
                    string std = string.Format(
                        StringTableLoader.GetString(46902),
                        id.Name, Crud.AddFieldParameter(id, Key.Id, null), mbr.Name, Crud.AddFieldParameter(mbr, Key.Number, null));
                    if (hasDif)
                    {
                        // Audit stamps are written into Record before the changed columns are
                        // collected, so the update also carries them.
                        SetAuditStamps();
                    }

                    // The UPDATE is sent only if at least one column differs from o.Record. The
                    // filter built above matches by Key.Id and Key.Number.
                    if (Crud.TryAppendChangedColumns(sb, (object[]) Record, (object[]) o.Record, null))
                    {
                        Crud.AppendTableHeader(sb);
                        Crud.AppendBlock2(sb, std);
                        c.CommandText = sb.ToString();
                        c.ExecuteNonQuery();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes the current time and the current user id into their record columns. SaveChanges calls
    /// this just before building an update.
    /// </summary>
    internal void SetAuditStamps()
    {
        DataColumn.SetDateTimeColumn(((Valraria.Model.DateTimeSchema) Schema[StringTableLoader.GetString(54502)]).DateTimeContext.Now, Crud.FindOrAddField(StringTableLoader.GetString(33488)), (_1, _2) =>
        {
            Record[_1] = _2;
        });
        DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(33505)), (_1, _2) =>
        {
            Record[_1] = _2;
        });
    }

    /// <summary>
    /// Copies values from o into the record through the bindings made by LoadFieldValues. In
    /// default mode every field is written as a plain value. Otherwise the two setup key fields are
    /// held in ProcessSetupKey and StageSetupKey instead, and each may only be given together with
    /// the other.
    /// </summary>
    public void ApplyValues(Valraria.Model.IOpportunityObject o)
    {
        foreach (KeyValuePair<MxFieldSchema, ColumnBinding> it in FieldValues)
        {
            if (!it.Key.Code.Any(StringTableLoader.GetString(28147)) || Crud.DefaultMode)
            {
                if (!it.Key.Code.Any(StringTableLoader.GetString(28058)) || Crud.DefaultMode)
                {
                    it.Value.WriteValue(o.Property2(it.Key.Code.ID));
                    continue;
                }
                // The key object is created before the presence check, so StageSetupKey is
                // non-null afterwards even when o carries no value.
                StageSetupKey = Schema[StringTableLoader.GetString(28058)].CreateObject<SalesStageSetupKey>();
                // when not exist value ignore
                if (!Valraria.Model.MxMultiValue.HasPropertyValue((Valraria.Model.IValue) o, StringTableLoader.GetString(28058)))
                {
                    continue;
                }
                if (Valraria.Model.MxMultiValue.HasPropertyValue((Valraria.Model.IValue) o, StringTableLoader.GetString(28147)) == false)
                {
                    // A stage value without a process value is rejected.
                    throw new Valraria.Model.MxValidationException(this.Schema, Valraria.Model.ErrorCode.MissingProcessSetupKey);
                }
                this.StageSetupKey.Assign(((Valraria.Model.IMultiValue) o).Property<SalesStageSetupKey>(StringTableLoader.GetString(28058)).Value);
            }
            else
            {
                // As with the stage key, ProcessSetupKey becomes non-null even when o has no
                // value, and that alone makes HasWorkFlowData true for a non-default schema.
                ProcessSetupKey = Schema[StringTableLoader.GetString(28147)].CreateObject<SalesProcessSetupKey>();
                // when not exist value ignore
                if (!Valraria.Model.MxMultiValue.HasPropertyValue((Valraria.Model.IValue) o, StringTableLoader.GetString(28147)))
                {
                    continue;
                }
                if (Valraria.Model.MxMultiValue.HasPropertyValue((Valraria.Model.IValue) o, StringTableLoader.GetString(28058)) == false)
                {
                    throw new Valraria.Model.MxValidationException(this.Schema, Valraria.Model.ErrorCode.MissingProcessStageSetupKey);
                }

                this.ProcessSetupKey.Assign(((Valraria.Model.IMultiValue) o).Property<SalesProcessSetupKey>(StringTableLoader.GetString(28147)).Value);
            }
        }

        // Owner is adjusted only after all values are applied, so it reflects the final TeamId.
        SyncOwner(this.Record);
    }

    /// <summary>
    /// With TeamId null the owner is cleared, with TeamId 65535 the current user becomes owner, and
    /// any other team leaves OwnerId as it is.
    /// </summary>
    protected void SyncOwner(CrudCommands.CrudRecord Client)
    {
        bool isSalesRep = DbValueConverter.IsDbNull(Client.TeamId);

        if (isSalesRep)
        {
            Client.OwnerId = System.DBNull.Value;

        }
        else if (Convert.ToInt32(Client.TeamId) == 65535)
        {
            Client.OwnerId = Crud.Context.CurrentUserId;
        }
    }

    /// <summary>
    /// Builds a new opportunity object from the bound fields, keeping only the values CanRead
    /// allows under the read option.
    /// </summary>
    public Valraria.Model.IOpportunityObject CreateFilteredObject(Valraria.Model.IOpportunityObject profile, Valraria.Model.IScope scope, Valraria.Model.Access.ReadOption read)
    {
        string nl = StringTableLoader.GetString(16650);
        Valraria.Model.IOpportunityObject o = Schema.CreateObject<Valraria.Model.IOpportunityObject>();
        foreach (KeyValuePair<MxFieldSchema, ColumnBinding> it in FieldValues)
        {
            Valraria.Model.MxFieldSchema c = it.Key;
            ColumnBinding v = it.Value;
            // CreateFieldValue never puts a null binding into FieldValues, so this skip applies
            // only to entries added there by other code.
            if (v == null)
            {
                continue;
            }
            Valraria.Model.IValue val = c.CreateObject<Valraria.Model.IValue>();
            // The fields matched here are copied from profile rather than read from the record
            // binding.
            if (c.Code.Any(StringTableLoader.GetString(16533), StringTableLoader.GetString(29313)))
            {
                profile.Property2(c.Code.ID).CopyTo(val);
            }
            else
            {
                v.ReadValue(val);
            }
            if (false == CanRead(c, val, nl, read))
            {
                continue;
            }
            val.CopyTo(o.Property2(v.ID));
        }
        // With metadata requested, the security status taken from profile is either set by the
        // opportunity security handler for a fixed scope or, in default mode, set to true for all
        // four flags. The scope is then applied to the new object.
        if (read.Metadata)
        {
            Valraria.Model.SecStatusField status = ((Valraria.Model.IMultiValue) profile).Property<Valraria.Model.SecStatusField>(StringTableLoader.GetString(32052));
            if (!read.DefaultMode)
            {
                status.Update(Context.Security.OpportunityHandler, new Valraria.Model.Scope(StringTableLoader.GetString(26089), StringTableLoader.GetString(26089), StringTableLoader.GetString(26097), StringTableLoader.GetString(26107)));
            }
            else
            {
                status.Update(true, true, true, true);
            }
            Schema.ApplySecurityScope(o, o.GetScope(), scope, status, nl);
        }


        return o;
    }

    public bool HasData { get { return Record != null; } }


    #region Internal Action
    /// <summary>
    /// Creates an empty record only when none exists, so data that has already been loaded is never
    /// dropped.
    /// </summary>
    internal void EnsureRecord()
    {
        if (Record == null)
        {
            Record = new CrudCommands.CrudRecord();
        }
    }

    /// <summary>
    /// Used as the getter and setter of standard bindings. Because they index whichever Record is
    /// current at the time of the call, they must not run while Record is null.
    /// </summary>
    internal object GetRecordValue(int i)
    {
        return Record[i];
    }
    internal void SetRecordValue(int i, object value)
    {
        Record[i] = value;
    }

    #endregion

    /// <summary>
    /// Picks a binding by field kind, and the first match wins. Fields matching the first test get
    /// no binding, so LoadFieldValues leaves them out.
    /// </summary>
    internal ColumnBinding CreateFieldValue(Valraria.Model.MxFieldSchema schema, Valraria.Model.IScope scope)
    {
        if (schema.Code.Any(StringTableLoader.GetString(28126)))
        {
            ColumnBinding result = null;
            return result;
        }
        if (schema.Code.Any(StringTableLoader.GetString(27934)))
        {
            ColumnBinding result = CreateEntityKeyValue((Valraria.Model.MxEntityKeyEnum2Schema) schema, scope);
            return result;
        }
        if (schema.Code.Any(StringTableLoader.GetString(28502)))
        {
            ColumnBinding result = CreateUidValue((Valraria.Model.UidKeySchema) schema, scope);
            return result;
        }
        if (UdfRecordSet.IsUdfField(schema))
        {
            ColumnBinding result = Udf.CreateValueAccessor(schema, scope);
            return result;
        }
        return CreateStandardValue(schema, scope);
    }
    internal ColumnBinding CreateStandardValue(Valraria.Model.MxFieldSchema schema, Valraria.Model.IScope scope)
    {
        // ResolveFieldType may return null, in which case the field gets no binding.
        ColumnBinding access = Crud.ResolveFieldType(schema, scope);
        if (access != null)
        {
            access.SetGetter(this.GetRecordValue);
            access.SetSetter(this.SetRecordValue);
        }
        return access;
    }
    internal ColumnBinding CreateUidValue(Valraria.Model.UidKeySchema schema, Valraria.Model.IScope scope)
    {
        // In search mode the uid is treated as an ordinary column. Otherwise a key accessor is
        // bound to a named column, which is added to the command set if it is missing.
        if (Crud.SearchMode)
        {
            return CreateStandardValue(schema, scope);
        }
        ColumnBinding access = Crud.CreateKeyAccessor<Valraria.Model.UidKey>(Context, schema, Crud.GetOrAddField(StringTableLoader.GetString(36174), true));
        access.SetGetter(this.GetRecordValue);
        access.SetSetter(this.SetRecordValue);
        return access;
    }

    /// <summary>
    /// Registers the field with the partner rows, and the binding reads and writes partner values
    /// through two partner columns instead of through Record.
    /// </summary>
    internal ColumnBinding CreateEntityKeyValue(Valraria.Model.MxEntityKeyEnum2Schema schema, Valraria.Model.IScope scope)
    {
        Partner.AddOpportunityPartner(schema);
        return new SqlClauseBuilder.EntityKeyEnumClause<Valraria.Model.AbEntryKey>(schema, Partner.Crud.GetOrAddField(StringTableLoader.GetString(36249), true), Partner.Crud.GetOrAddField(StringTableLoader.GetString(36259), true))
        {
            Getter = i => Partner.GetOpportunityPartnerValues(i),
            Setter = (i, value) => Partner.SetOpportunityPartnerValue(i, value)
        };
    }

    protected Valraria.Model.ISalesProcessWorkFlowEngine WorkFlowEngine;
    /// <summary>
    /// Created on first use with the context and the same data provider whose creators are exposed
    /// below. The property is virtual, so a derived class can return another engine.
    /// </summary>
    public virtual Valraria.Model.ISalesProcessWorkFlowEngine WfEngine
    {
        get
        {
            if (null == WorkFlowEngine)
            {
                WorkFlowEngine = new Valraria.Model.SalesProcessWorkFlowEngine(Context, SalesProcessData);
            }

            return WorkFlowEngine;
        }
    }
    protected Valraria.Model.SalesProcessWFDataProvider SalesProcessData;
    public Func<ProcessStore> SalesPorcessCreator { get { return SalesProcessData.SalesPorcessCreator; } set { SalesProcessData.SalesPorcessCreator = value; } }
    public Func<ProcessStageAccess3> SalesStageCreator { get { return SalesProcessData.SalesStageCreator; } set { SalesProcessData.SalesStageCreator = value; } }
    internal Valraria.Model.SalesStageSetupKey StageSetupKey;
    internal Valraria.Model.SalesProcessSetupKey ProcessSetupKey;

    /// <summary>
    /// True once ProcessSetupKey has been set, unless the schema is the default opportunity schema.
    /// SaveChanges runs the workflow only when this is true.
    /// </summary>
    public bool HasWorkFlowData
    {
        get
        {
            return ProcessSetupKey != null && (this.Schema is Valraria.Model.OpportunityDefaultSchema) == false;
        }
    }
    /// <summary>
    /// Runs the sales-process engine and writes the resulting process, stage, change date and
    /// closing probability into Record. o is the loaded record and is null on insert. Returns true
    /// when the record was updated from the engine, and SaveChanges treats that as a change.
    /// </summary>
    public bool ProcessWorkFlow(System.Data.SqlClient.SqlTransaction t, CrudCommands.CrudRecord o)
    {
        if (o != null)
        {
            // A null status is read as 0. The engine is loaded with the previous process, the
            // previous stage when both of its columns are set, the previous status and the stage
            // change date.
            Valraria.Model.OpportunitySchema.Status previous = (Valraria.Model.OpportunitySchema.Status) DataColumn.ToInt32Value(o.Status, new int?(0));
            if (!(SecureRecordBase.IsNullValue(o.ProcessId) || SecureRecordBase.IsNullValue(o.ProcessNumber)))
            {
                Valraria.Model.SalesProcessKey process = Schema[StringTableLoader.GetString(27973)].CreateObject<Valraria.Model.SalesProcessKey>();
                Valraria.Model.SalesStageSetupKey stage = Schema[StringTableLoader.GetString(28058)].CreateObject<Valraria.Model.SalesStageSetupKey>();
                process.Assign(DataColumn.ToStringValue(o.ProcessId, null), DataColumn.ToInt32Value(o.ProcessNumber, (int?) null));
                if (!SecureRecordBase.IsNullValue(o.CurrentStageId) && !SecureRecordBase.IsNullValue(o.CurrentStageNumber))
                {
                    stage.Assign(DataColumn.ToStringValue(o.CurrentStageId, null), DataColumn.ToInt32Value(o.CurrentStageNumber, (int?) null));
                }

                System.DateTime ModifyDate = DataColumn.ToDateTimeValue(o.CurrentStageChangeDate, (System.DateTime?) null);
                WfEngine.Load(process, stage, previous, ModifyDate);
            }
        }
        else if (!SecureRecordBase.IsNullValue(Record.ProcessId) && !SecureRecordBase.IsNullValue(Record.CurrentStageId))
        {
            // A new record with status 0 loses its process and stage columns and has its closing
            // probability set to 0, and the engine is not run.
            if (DataColumn.ToInt32Value(Record.Status, new int?(0)) == 0)
            {
                //Not Win and Not lose, earlier Wofk flow not avaiable
                Record.CurrentStageChangeDate = System.DBNull.Value;
                Record.ProcessId = System.DBNull.Value;
                Record.ProcessNumber = System.DBNull.Value;
                Record.CurrentStageId = System.DBNull.Value;
                Record.CurrentStageNumber = System.DBNull.Value;
                Record.ProbabilityClosing = 0;
                return false;
            }
            // if workflow data provider not provide loaded workflow data use expendable same process and current stage setup key
            if (!Valraria.Model.ModelHelpers.HasValue(ProcessSetupKey))
            {
                this.ProcessSetupKey = Schema[StringTableLoader.GetString(28147)].CreateObject<Valraria.Model.SalesProcessSetupKey>();
                ProcessSetupKey.Assign(DataColumn.ToStringValue(Record.ProcessId, null), DataColumn.ToInt32Value(Record.ProcessNumber, new int?(0)));
                this.StageSetupKey = Schema[StringTableLoader.GetString(28058)].CreateObject<Valraria.Model.SalesStageSetupKey>();
                StageSetupKey.Assign(DataColumn.ToStringValue(Record.CurrentStageId, null), DataColumn.ToInt32Value(Record.CurrentStageNumber, new int?(0)));
            }
        }

        Valraria.Model.OpportunitySchema.Status status = (Valraria.Model.OpportunitySchema.Status) DataColumn.ToInt32Value(Record.Status, new int?(0));

        // When the engine reports no processing, Record is left as it is and false is returned.
        if (!WfEngine.Process(t, ProcessSetupKey, StageSetupKey, status))
        {
            return false;
        }

        // Without a current stage from the engine, the process and stage columns are cleared
        // together, so the five columns are always either all set or all null. The probability is
        // written in both cases.
        if (Valraria.Model.ModelHelpers.HasValue(WfEngine.CurrentStageKey))
        {
            Record.CurrentStageChangeDate = WfEngine.LastUpdateDate;
            Record.ProcessId = WfEngine.CurrentPorcessKey.Id;
            Record.ProcessNumber = WfEngine.CurrentPorcessKey.Number;
            Record.CurrentStageId = WfEngine.CurrentStageKey.Id;
            Record.CurrentStageNumber = WfEngine.CurrentStageKey.Number;
        }
        else
        {
            Record.CurrentStageChangeDate = System.DBNull.Value;
            Record.ProcessId = System.DBNull.Value;
            Record.ProcessNumber = System.DBNull.Value;
            Record.CurrentStageId = System.DBNull.Value;
            Record.CurrentStageNumber = System.DBNull.Value;
        }

        Record.ProbabilityClosing = WfEngine.PobabilityClose;
        return true;
    }
}
