/*
 * Holds one lead as a base row plus child sets for user-defined fields, phones, emails and links,
 * and moves it between API objects and SQL. LoadFieldValues first builds a column binding for each
 * requested field; those bindings decide which columns and child fields take part later.
 * ApplyProcessSetup writes an incoming object through the bindings, SaveLead gives a new lead its
 * key and stamps, and Persist inserts or updates the row and saves each child set in one
 * transaction. LoadFromDatabase reads a lead back, and BuildLeadObject turns the bindings into an
 * object filtered by read permission. Every base-row binding shares the row through GetValueAt and
 * SetValueAt.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;
using System.Linq;
using System.Text;
using Valraria.Model.Access.Sql;

/// <summary>
/// new Domain Model of Lead Object
/// </summary>
internal partial class LeadRecord : AccessFilter, ISecDescriptor2Lvl, ISecDataDescriptor, ISecDescriptor
{
    /// <summary>
    /// Base row of the lead, null until EnsureValues runs; HasData and HasWorkFlowData both test
    /// it, so base and workflow steps are skipped while it is null.
    /// </summary>
    protected LeadList.LeadRecord values;

    /// <summary>
    /// Backing field of Crud, filled from Creator on first access.
    /// </summary>
    internal LeadList crud;

    protected ILeadProcessWorkFlowEngine workFlowEngine;

    protected LeadProcessWFDataProvider workFlowDataProvider;

    /// <summary>
    /// Stage setup key copied from incoming data in ApplyProcessSetup and passed to the engine's
    /// Process.
    /// </summary>
    protected ProcessStageSetupKey stageSetupKey;

    /// <summary>
    /// Filled by the workflow query in LoadFromDatabase and passed, with stageKey, to the engine's
    /// Load.
    /// </summary>
    protected ProcessStageSetupKey secondStageSetupKey;

    /// <summary>
    /// Current process stage key, read in LoadFromDatabase and handed to the engine's Load.
    /// </summary>
    protected ProcessStageKey stageKey;

    public LeadSchema Schema { get; protected set; }

    // Object Key
    public LeadKey Key { get; set; }

    // Field
    protected Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding> fieldValues = new Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding>(64);

    /// <summary>
    /// Creates the keys and child sets but not Crud, so Creator must be set before any member that
    /// touches Crud is used.
    /// </summary>
    public LeadRecord(IAccessContext c, LeadSchema d)
        : base(c)
    {
        Schema = d;
        Key = d[StringTableLoader.GetString(16879)].CreateObject<LeadKey>();
        DcUdf = new UdfRecordSet(c, Schema);
        Phones = new EntityChildren(c);
        Emails = new EntityDataSet(c);
        Links = new EntityRowCache(c);
        workFlowDataProvider = new LeadProcessWFDataProvider(c);
        stageSetupKey = Schema[StringTableLoader.GetString(26395)].CreateObject<ProcessStageSetupKey>();
        secondStageSetupKey = Schema[StringTableLoader.GetString(26395)].CreateObject<ProcessStageSetupKey>();
        // For schemas whose major version is below Version_1_Latest, the stage key schema is found
        // inside a nested process stage schema; newer schemas hold it directly.
        if (Schema.Version.Major < LeadSchema.Version_1_Latest.Major)
        {
            stageKey = ((ProcessStageSchema)d[StringTableLoader.GetString(64508)])[StringTableLoader.GetString(16533)].CreateObject<ProcessStageKey>();
        }
        else
        {
            stageKey = Schema[StringTableLoader.GetString(26379)].CreateObject<ProcessStageKey>();
        }
    }

    public override void MergeInto(AccessFilter a)
    {   
        // The argument is expected to be a LeadRecord; each child set merges itself into the
        // matching set of the target.
        var o = a as LeadRecord;

        // Assign crud
        if (HasData) {
            // The target gets its own copy of the row, made by Clone, and only when this record
            // has one; otherwise its row is left as it was.
            o.values = values.Clone();
        }

        // Assign dcUdf
        DcUdf.MergeInto(o.DcUdf);

        // Assign phone
        Phones.MergeInto(o.Phones);
        
        // Assign email
        Emails.MergeInto(o.Emails);

        // Assign link
        Links.MergeInto(o.Links);
    }

    public override void Clear()
    {
        // Reading Crud here creates it through Creator if that has not happened yet.
        Crud.Clear();
        DcUdf.Clear();
        Phones.Clear();
        Emails.Clear();
        Links.Clear();
        Key.Clear();
    }

    // Phase 2-2: Read
    public void LoadFieldValues(IScope s)
    {
        // Creating a binding writes through GetValueAt and SetValueAt, so the row must exist
        // first.
        EnsureValues();
        // In search mode every field of the schema is bound. Otherwise only names in the scope
        // that resolve to a schema field are bound, and one named entry is always skipped.
        if (Crud.SearchMode)
        {
            foreach (MxFieldSchema p in Schema)
            {
                if (p == null)
                    continue;

                var f = CreateFieldValue(p, s.GetPropertyScope(p.Code.ID));
                if (f != null)
                {
                    // Dictionary.Add throws on a repeated key, so binding the same field schema
                    // twice on one record fails.
                    fieldValues.Add(p, f);
                }
            }
        }
        else
        {
            foreach (var p in s.GetScope())
            {
                if (ModelHelpers.SysString.Equal(p, StringTableLoader.GetString(16533))) 
                    continue;

                var f = Schema[p];
                if (f != null)
                {
                    var t = CreateFieldValue(f, s.GetPropertyScope(f.Code.ID));
                    if (t != null)
                    {
                        fieldValues.Add(f, t);
                    }
                }
            }
            
        }
    }

    /// <summary>
    /// Reads one lead by key within the given transaction. Returns false when the base row is
    /// missing or when any child set that has data fails its load call. Key is assigned from k only
    /// when every part succeeds.
    /// </summary>
    public bool LoadFromDatabase(SqlConnection c, SqlTransaction x, LeadKey k, ReadOption r)
    {
        // base
        while (HasData)
        {
            using (var z = new SqlCommand("", c, x))
            {
                var b = Crud;
                b.UseCommand(z);

                var g1 = Crud.FindOrAddField(StringTableLoader.GetString(46884));
                var g2 = Crud.FindOrAddField(StringTableLoader.GetString(46883));
                // Both key values go in as parameters on the shared command, so only column names
                // and parameter names are built into the SQL text.
                string where = g1.Name + " = " + Crud.AddFieldParameter(g1, k.Id, null) + 
                    " AND " + g2.Name + " = " + Crud.AddFieldParameter(g2, k.Number, null);
                    
                StringBuilder t = new StringBuilder(1024);
                Crud.AppendSelectWithOptions(t, r);
                Crud.AppendTableHeader(t);
                Crud.AppendBlock2(t, where);
                
                z.CommandText = t.ToString();
                var f = false;

                // SQLDataReader.Read() will open a DB cursor.
                using (var sr = z.ExecuteReader())
                {
                    if (sr.HasRows && sr.Read())
                    {
                        // In search mode the reader can return more columns than the row holds, so
                        // the row is grown to FieldCount before GetValues fills it. GetValues
                        // copies only as many values as the array can hold.
                        if (Crud.SearchMode && sr.FieldCount > values.GetLength())
                        {
                            values.Resize(sr.FieldCount);
                        }

                        sr.GetValues((object[])values);
                        f = true;
                    }
                }

                // No matching row makes the whole load fail before any child set is touched.
                if (!f)
                {
                    return false;
                }
            }
            break;
        }

        // workflow
        while (HasWorkFlowData)
        {
            using (var z = new SqlCommand("", c, x))
            {
                // This command text is built with string.Format, so the id goes through
                // QuoteLiteral first, while the number is formatted as is.
                z.CommandText = string.Format(StringTableLoader.GetString(138785), QuoteLiteral(k.Id), k.Number);

                using (var sr = z.ExecuteReader())
                {
                    if (sr.HasRows && sr.Read())
                    {
                        // Columns 0 and 1 fill stageKey and columns 2 and 3 fill
                        // secondStageSetupKey. With no row, both keys keep their values and the
                        // load still goes on.
                        stageKey.Assign(sr.GetString(0), sr.GetInt32(1));
                        secondStageSetupKey.Assign(sr.GetString(2), sr.GetInt32(3));
                    }
                }
            }
            break;
        }

        // dcUdf
        if (DcUdf.HasData && !DcUdf.LoadWithOption(c, x, k, r))
        {
            return false;
        }

        // phone
        if (Phones.HasData && !Phones.InsertChildren(c, x, k))
        {
            return false;
        }

        // email
        if (Emails.HasData && !Emails.LoadRows(c, x, k))
        {
            return false;
        }

        // link
        if (Links.HasData && !Links.Load(c, x, k))
        {
            return false;
        }

        // Key takes the loaded key only after every part has loaded.
        Key.Assign(k);
        return true;
    }

    // Phase 2-1: Insert
    protected void InitializeKey(SqlTransaction x)
    {
        // Replaces Key with a new key built from the value AccessBase.SaveFileRecord returns for
        // the leads file within this transaction, with 0 as the key's second part.
        var r = AccessBase.SaveFileRecord(x, FileNumber.LEADS_FILE, StringTableLoader.GetString(138324), StringTableLoader.GetString(138327));
        Key = Schema[StringTableLoader.GetString(16533)].CreateObject<LeadKey>();
        Key.Assign(r, 0);
    }

    public void SaveLead(SqlTransaction x)
    {
        // Prepares a new lead before Persist inserts it. The key must be fixed first, because the
        // key columns and every child set's parent key are taken from it.
        InitializeKey(x);

        // base
        SecureRecordBase.DataColumn.SetStringColumn(Key.Id, Crud.FindOrAddField(StringTableLoader.GetString(36274)), SetValueAt);
        SecureRecordBase.DataColumn.SetIntColumn(Key.Number, Crud.FindOrAddField(StringTableLoader.GetString(36282)), SetValueAt);
        // One now value is used for both date-time columns, so the two stamps on a new lead are
        // equal.
        var now = ((DateTimeSchema)Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;
        SecureRecordBase.DataColumn.SetDateTimeColumn(now, Crud.FindOrAddField(StringTableLoader.GetString(33707)), SetValueAt);
        SecureRecordBase.DataColumn.SetDateTimeColumn(now, Crud.FindOrAddField(StringTableLoader.GetString(33634)), SetValueAt);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(33485)), SetValueAt);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(70255)), SetValueAt);
        // The remaining columns start at 0 or an empty string.
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(16566)), SetValueAt);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(36174)), SetValueAt);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(34398)), SetValueAt);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(43934)), SetValueAt);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(34389)), SetValueAt);

        // dcUdf
        var i_dcUdf = DcUdf;
        var i_key = Key;
        // Each child set gets the same key so that its rows refer to this lead.
        i_dcUdf.AssignEntityKey(i_key);

        // phone
        Phones.SetParentKey(Key);

        // email
        Emails.SetParentKey(Key);

        // link
        Links.ApplyKey(Key);
    }

    // Phase 2-3: Update
    public void Persist(SqlTransaction x, LeadRecord o)
    {
        // Collects whether anything changed; when an earlier record is given, the UPDATE runs only
        // if this ends up true.
        var isDifferent = false;
        
        // Workflow
        while (HasWorkFlowData)
        {
            // Workflow runs before the base row is written, so any stage columns it sets are part
            // of the insert or the change check. The earlier row supplies its starting status.
            isDifferent |= ProcessWorkFlow(x, o == null ? null : o.values);
            break;
        }

        // base
        if (o == null)
        {
            // NEW
            using (var sc = new SqlCommand("", x.Connection, x))
            {
                // With no earlier record the whole row is inserted through AppendColumnsAndValues,
                // which is given one extra column in its own list.
                StringBuilder t = new StringBuilder(1024);
                Crud.UseCommand(sc);
                var g1 = new List<SecureRecordBase.DataColumn> { Crud.FindOrAddField(StringTableLoader.GetString(46830)) };
                Crud.AppendColumnsAndValues(t, (object[])values, g1);
                sc.CommandText = t.ToString();
                Convert.ToInt32(sc.ExecuteScalar());
            }
        }

        // dcUdf
        if (DcUdf.HasData)
        {
            // Outside the default entry, access to user-defined fields is checked against the
            // earlier values. A returned exception is thrown, so nothing of DcUdf is saved.
            if (!Schema.DefaultEntry)
            {
                var ex = DcUdf.ValidateAccess(Schema.ValrariaType, o == null ? null : o.DcUdf);
                if (ex != null) { throw ex; }
            }

            // Each child set saves its own difference against the earlier record's matching set,
            // which is null for a new lead, and reports whether anything changed.
            isDifferent |= DcUdf.SaveChanges(x, o == null ? null : o.DcUdf);
        }

        // phone
        if (Phones.HasData)
        {
            isDifferent |= Phones.SaveChanges(x, o == null ? null : o.Phones);
        }

        // email
        if (Emails.HasData)
        {
            isDifferent |= Emails.SaveChanges(x, o == null ? null : o.Emails);
        }

        // link
        if (Links.HasData)
        {
            isDifferent |= Links.SaveChanges(x, o == null ? null : o.Links);
        }
        
        // base - update
        if (o != null)
        {
            // When workflow and children showed no change, the two base rows are compared with
            // Equals to decide.
            if (!isDifferent)
            {
                isDifferent = !(values.Equals(o.values));
            }

            if (isDifferent)
            {
                using (var sc = new SqlCommand("", x.Connection, x))
                {
                    StringBuilder t = new StringBuilder(1024);
                    Crud.UseCommand(sc);
                    var g1 = Crud.FindOrAddField(StringTableLoader.GetString(46884));
                    var g2 = Crud.FindOrAddField(StringTableLoader.GetString(46883));
                    string where = g1.Name + " = " + Crud.AddFieldParameter(g1, Key.Id, null) +
                        " AND " + g2.Name + " = " + Crud.AddFieldParameter(g2, Key.Number, null);

                    // Modification time and user are stamped into the row before the changed
                    // columns are collected, so those stamps go into the same UPDATE.
                    if (isDifferent) SetStatusFields();

                    // Only columns that differ from the earlier row are written; if none differ,
                    // no UPDATE is executed.
                    if (Crud.TryAppendChangedColumns(t, (object[])values, (object[])o.values, null))
                    {
                        Crud.AppendTableHeader(t);
                        Crud.AppendBlock2(t, where);
                        sc.CommandText = t.ToString();
                        sc.ExecuteNonQuery();
                    }
                }
            }
        }
    }

    internal void SetStatusFields()
    {
        // Writes the current time, from the schema's date-time context, and the current user into
        // the row; Persist calls this only after a change was found.
        SecureRecordBase.DataColumn.SetDateTimeColumn(((DateTimeSchema)Schema[StringTableLoader.GetString(54502)]).DateTimeContext.Now, Crud.FindOrAddField(StringTableLoader.GetString(33634)), SetValueAt);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(70255)), SetValueAt);
    }

    /// <summary>
    /// Writes an incoming lead object into this record through each binding in fieldValues. The
    /// stage setup field is checked against the process setup key, then copied into stageSetupKey
    /// and the row. The process setup field is only validated and never written. All other fields
    /// are written as they are.
    /// </summary>
    public void ApplyProcessSetup(ILeadObject o, LeadList.LeadRecord childData = null)
    {
        var source = (IMultiValue)o;
        var properties = (IHasPropertyValue)o;

        foreach (var i in fieldValues)
        {
            if (i.Key.Code.Any(StringTableLoader.GetString(159038)))
            {
                // A stage setup value that is absent skips the field and leaves stageSetupKey and
                // the row unchanged.
                if (!source.Property<ProcessStageSetupKey>(StringTableLoader.GetString(159038)).HasValue)
                {
                    continue;
                }
                if (!properties.HasPropertyValue(StringTableLoader.GetString(26456)))
                {
                    throw new MxValidationException(Schema, ErrorCode.MissingProcessSetupKey);
                }
                // The stage setup must name the same process as the process setup and have a
                // nonzero number. For example, process setup id A with stage setup id B throws,
                // and so does stage setup number 0.
                if (source.Property<ProcessSetupKey>(StringTableLoader.GetString(26456)).Id != source.Property<ProcessStageSetupKey>(StringTableLoader.GetString(26395)).Id)
                {
                    throw new MxValidationException(Schema, ErrorCode.ProcessStageSetupKeyIdProcessSetupKeyIdNotEqual);
                }
                if (source.Property<ProcessStageSetupKey>(StringTableLoader.GetString(26395)).Number == 0)
                {
                    throw new MxValidationException(Schema, ErrorCode.InvalidProcessStageSetupKey);
                }
                // If Assign reports false, the field is skipped without being written.
                if (!stageSetupKey.Assign(source.Property<ProcessStageSetupKey>(StringTableLoader.GetString(159038)).Value))
                {
                    continue;
                }

                // The earlier row's status is decoded with the status schema that fits the schema
                // version. Only when an earlier row exists and its status is the enum default is
                // the status column set to 1.
                if (Schema.Version.Major < LeadSchema.Version_1_Latest.Major)
                {
                    if (childData != null)
                    {
                        var status = LeadStatusSchema.Data2Status(SecureRecordBase.DataColumn.ReadInt32(index => childData[index], Crud.FindOrAddField(StringTableLoader.GetString(29187)), 0));
                        if (status == default(LeadStatusSchema.Status))
                        {
                            SecureRecordBase.DataColumn.SetIntColumn(1, Crud.FindOrAddField(StringTableLoader.GetString(29187)), SetValueAt);
                        }
                    }
                }
                else if (childData != null)
                {
                    var status = LeadStatusSchemaV1.Data2Status(SecureRecordBase.DataColumn.ReadInt32(index => childData[index], Crud.FindOrAddField(StringTableLoader.GetString(29187)), 0));
                    if (status == default(LeadStatusSchemaV1.Status))
                    {
                        SecureRecordBase.DataColumn.SetIntColumn(1, Crud.FindOrAddField(StringTableLoader.GetString(29187)), SetValueAt);
                    }
                }

                i.Value.WriteValue(o.Property2(i.Key.Code.ID));
                continue;
            }

            if (i.Key.Code.Any(StringTableLoader.GetString(159022)))
            {
                if (!source.Property<ProcessSetupKey>(StringTableLoader.GetString(26456)).HasValue)
                {
                    continue;
                }
                if (!properties.HasPropertyValue(StringTableLoader.GetString(26395)))
                {
                    throw new MxValidationException(Schema, ErrorCode.MissingProcessStageSetupKey);
                }
                // A process setup key with number 0 is accepted and dropped, and any other number
                // throws.
                if (source.Property<ProcessSetupKey>(StringTableLoader.GetString(26456)).Number == 0)
                {
                    continue;
                }
                throw new MxValidationException(Schema, ErrorCode.InvalidProcessSetupKey);
            }

            // Ordinary fields are written straight through their binding.
            i.Value.WriteValue(o.Property2(i.Key.Code.ID));

            // Only older schemas, with no stage setup key yet and while on the lead status field,
            // go on to take the stage setup key from the status object's own property, when it has
            // one.
            if (Schema.Version.Major >= LeadSchema.Version_1_Latest.Major || stageSetupKey.HasValue || !(i.Key is LeadStatusSchema))
            {
                continue;
            }

            LeadStatus leadStatus = source.Property<LeadStatus>(StringTableLoader.GetString(16566));
            if (leadStatus.HasPropertyValue(StringTableLoader.GetString(16533)))
            {
                stageSetupKey.Assign(leadStatus.Property<ProcessStageSetupKey>(StringTableLoader.GetString(16533)).Value);
            }
        }
    }

    // Phase 3: Find
    public ILeadObject BuildLeadObject(ILeadObject o, IScope s, ReadOption r, bool fromScope = false)
    {
        // Builds a new lead object of this schema holding every bound field the caller may read.
        // The o argument is used only for its security status field, and only when metadata is
        // requested.
        var root = StringTableLoader.GetString(16684);

        var orignRoot = Schema.CreateObject<ILeadObject>();
        foreach (var i in fieldValues)
        {
            var k = i.Key;
            var v = i.Value;

            if (v == null)
            {
                continue;
            }

            var f = k.CreateObject<IValue>();

            // Normally each value is read from the loaded row. With fromScope the row is not read;
            // instead the field whose ID matches that one string entry gets default access. That
            // is the current user in both access lists, or public when public entries are allowed.
            if (!fromScope)
            {
                v.ReadValue(f);
            }
            else
            {
                if (ModelHelpers.SysString.Equal(v.ID, StringTableLoader.GetString(29978)))
                {
                    if (!Context.Security.Privilege.AllowPublicEntries)
                    {
                        ((SecAccess2LvlObject)f).Property<SecAccessList>(StringTableLoader.GetString(54899)).AddFromString(Context.CurrentUserId);
                        ((SecAccess2LvlObject)f).Property<SecAccessList>(StringTableLoader.GetString(53344)).AddFromString(Context.CurrentUserId);
                    }
                    else
                    {
                        ((SecAccess2LvlObject)f).MakePublic();
                    }
                }
            }

            // A field the caller may not read is left out of the result; the read itself does not
            // fail.
            if (!CanRead(k, f, root, r))
            {
                continue;
            }

            f.CopyTo(orignRoot.Property2(v.ID));
        }

        // With metadata requested, a scope-built object gets every security flag set. Otherwise
        // the lead security handler computes the flags for this record, and ApplySecurityScope
        // then applies them to the result.
        if (r.Metadata)
        {
            var sec = ((IMultiValue)o).Property<SecStatus2LvlField>(StringTableLoader.GetString(32052));
            if (fromScope)
            {
                sec.Update(true, true, true, true);
            }
            else
            {
                sec.Update(Context.Security.LeadHandler, this,
                    new Scope(new[]
                    {
                        StringTableLoader.GetString(26089),
                        StringTableLoader.GetString(26089),
                        StringTableLoader.GetString(26097),
                        StringTableLoader.GetString(26107)
                    }));
            }
            Schema.ApplySecurityScope(orignRoot, orignRoot.GetScope(), s, sec, root);
        }

        return orignRoot;
    }

    #region Partial

    public bool HasData
    {
        get
        {
            // True once EnsureValues or a load has provided a row.
            return values != null;
        }
    }

    internal void EnsureValues()
    {
        // Creates an empty row only once; later calls keep the existing values.
        if (values != null) { return; }
        values = new LeadList.LeadRecord();
    }

    private static string QuoteLiteral(string s)
    {
        // Doubles each single quote, so it's becomes it''s; null is returned as null.
        return s == null ? null : s.Replace("'", "''");
    }

    /// <summary>
    /// Getter and setter shared by every base-row binding; both index the row directly, so it must
    /// exist first.
    /// </summary>
    internal object GetValueAt(int i) { return values[i]; }

    internal void SetValueAt(int i, object o) { values[i] = o; }

    internal SecureRecordBase.ColumnBinding CreateFieldValue(MxFieldSchema f, IScope s)
    {
        // Picks the binding kind for one field, and the first matching test wins. Link key parts
        // bind to the link set, and uid and date-time fields bind to row columns through Crud. The
        // process setup and stage setup fields use entity key bindings, phones and emails become
        // binding collections over their sets, user-defined fields go to DcUdf, and everything
        // else goes to CreateDefaultValue.
        if (f.Code.Any(StringTableLoader.GetString(16485)))
        {
            return CreateLinkNumberField((MxEntityKeySchema)f, s);
        }
        if (f.Code.Any(StringTableLoader.GetString(25572)))
        {
            return CreateLinkIdField((MxEntityKeySchema)f, s);
        }
        if (f.Code.Any(StringTableLoader.GetString(54704)))
        {
            return CreateLinkOwnerField((MxEntityKeySchema)f, s);
        }
        if (f.Code.Any(StringTableLoader.GetString(17705), StringTableLoader.GetString(17606)))
        {
            SecureRecordBase.ColumnBinding t = Crud.FindKeyAccessor(Crud.Context, (UidKeySchema)f, s, true);
            t.SetGetter(GetValueAt);
            t.SetSetter(SetValueAt);
            return t;
        }
        if (f.Code.Any(StringTableLoader.GetString(17713), StringTableLoader.GetString(17609)))
        {
            SecureRecordBase.ColumnBinding t = Crud.BuildDateTimeWithFlag((DateTimeSchema)f, s, true);
            t.SetGetter(GetValueAt);
            t.SetSetter(SetValueAt);
            return t;
        }
        if (f.Code.Equals(StringTableLoader.GetString(159022)))
        {
            SecureRecordBase.ColumnBinding t;
            // Outside search mode the process setup key is bound with BuildEntityKey and one extra
            // string table name. In search mode the generic resolver is used.
            if (!Crud.SearchMode)
            {
                t = Crud.BuildEntityKey<ProcessSetupKey>(
                (KeySchema)f, StringTableLoader.GetString(160357));
            }
            else
            {
                t = Crud.ResolveFieldType(f, s);
            }
            t.SetGetter(GetValueAt);
            t.SetSetter(SetValueAt);
            return t;
        }
        if (f.Code.Equals(StringTableLoader.GetString(159038)))
        {
            SecureRecordBase.ColumnBinding t;
            // Same choice for the stage setup key, except BuildEntityKeyRange takes two string
            // table names.
            if (!Crud.SearchMode)
            {
                t = Crud.BuildEntityKeyRange<ProcessStageSetupKey>(
                (KeySchema)f, StringTableLoader.GetString(160357), StringTableLoader.GetString(160372));
            }
            else
            {
                t = Crud.ResolveFieldType(f, s);
            }
            t.SetGetter(GetValueAt);
            t.SetSetter(SetValueAt);
            return t;
        }
        if (f is PhoneSchema)
        {
            return CreatePhoneFields((PhoneSchema)f, s);
        }
        if (f is EmailSchema)
        {
            return CreateEmailFields((EmailSchema)f, s);
        }
        if (UdfRecordSet.IsUdfField(f))
        {
            return DcUdf.CreateValueAccessor(f, s);
        }
        return CreateDefaultValue(f, s);
    }

    internal SecureRecordBase.ColumnBinding CreateDefaultValue(MxFieldSchema f, IScope s)
    {
        // ResolveFieldType can return null; that null is passed on, and LoadFieldValues then skips
        // the field.
        SecureRecordBase.ColumnBinding t = Crud.ResolveFieldType(f, s);
        if (t != null)
        {
            t.SetGetter(GetValueAt);
            t.SetSetter(SetValueAt);
        }
        return t;
    }

    public Func<LeadList> Creator { get; set; }

    public LeadList Crud
    {
        get
        {
            // Creator is called only on first access; if it is unset, invoking the null delegate
            // throws.
            if (crud == null)
            {
                crud = Creator();
            }
            return crud;
        }
    }

    public UdfRecordSet DcUdf { get; protected set; }

    public Func<ClientCodeTable> UdfCreator
    {
        get
        {
            return DcUdf.Creator;
        }
        set
        {
            DcUdf.Creator = value;
        }
    }

    public EntityChildren Phones;

    public Func<EntityLinkAccess> PhoneCreator
    {
        get
        {
            return Phones.Creator;
        }
        set
        {
            Phones.Creator = value;
        }
    }

    internal SecureRecordBase.BindingCollection CreatePhoneFields(PhoneSchema f, IScope s)
    {
        // Registers the phone schema at its index in the phone set and returns one binding per
        // requested sub-field. With no scope, a single default sub-field name is used.
        Phones.AddField(f.Index, f);
        var t = new SecureRecordBase.BindingCollection(f.Code.ID);
        IEnumerable<string> i;
        if (s != null)
        {
            i = s.GetScope();
        }
        else
        {
            i = Extensions.AsEnumerable<string>(StringTableLoader.GetString(28560));
        }
        foreach (var p in i)
        {
            var g = f[p];
            if (g == null) continue;
            SecureRecordBase.ColumnBinding k = null;
            // Sub-fields matching either of the two listed codes share one number column. Other
            // boolean and string sub-fields get their own columns, and any other type gets no
            // binding.
            if (g.Code.Any(StringTableLoader.GetString(60627), StringTableLoader.GetString(54373)))
            {
                k = new SqlClauseBuilder.StringAccessor(g.Code.ID, Phones.Crud.GetOrAddField(StringTableLoader.GetString(60627), true))
                {
                    DefaultValue = ""
                };
            }
            else if (g is BooleanSchema)
            {
                k = new SqlClauseBuilder.BooleanClause2((BooleanSchema)g, Phones.Crud.GetOrAddFieldBySchema(g, true))
                {
                    DefaultValue = false
                };
            }
            else if (g is StringSchema)
            {
                k = new SqlClauseBuilder.StringAccessor(g.Code.ID, Phones.Crud.GetOrAddFieldBySchema(g, true))
                {
                    DefaultValue = ""
                };
            }
            if (k == null)
            {
                continue;
            }
            // The lambdas capture f, so every binding reads and writes this phone's slot, f.Index,
            // in the phone set.
            k.SetGetter(i_index => Phones.GetValue(f.Index, i_index));
            k.SetSetter((i_index, i_value) => Phones.SetValue(f.Index, i_index, i_value));
            t.Items.Add(k);
        }
        return t;
    }

    public EntityDataSet Emails;

    public Func<EntityTableAccess> EmailCreator
    {
        get
        {
            return Emails.Creator;
        }
        set
        {
            Emails.Creator = value;
        }
    }

    internal SecureRecordBase.BindingCollection CreateEmailFields(EmailSchema f, IScope s)
    {
        // Same pattern as CreatePhoneFields, applied to the email set with its own default
        // sub-field and column names.
        Emails.EnsureField(f.Index, f);
        var t = new SecureRecordBase.BindingCollection(f.Code.ID);
        IEnumerable<string> i;
        if (s != null)
        {
            i = s.GetScope();
        }
        else
        {
            i = Extensions.AsEnumerable<string>(StringTableLoader.GetString(11525));
        }
        foreach (var p in i)
        {
            var g = f[p];
            if (g == null) continue;
            SecureRecordBase.ColumnBinding k = null;
            // Sub-fields matching either of the two listed codes share one address column, with an
            // empty string as the default.
            if (g.Code.Any(StringTableLoader.GetString(54347), StringTableLoader.GetString(54373)))
            {
                k = new SqlClauseBuilder.StringAccessor(g.Code.ID, Emails.Crud.GetOrAddField(StringTableLoader.GetString(54347), true))
                {
                    DefaultValue = ""
                };
            }
            else if (g is BooleanSchema)
            {
                k = new SqlClauseBuilder.BooleanClause2((BooleanSchema)g, Emails.Crud.GetOrAddFieldBySchema(g, true)) 
                { 
                    DefaultValue = false
                };
            }
            else if (g is StringSchema)
            {
                k = new SqlClauseBuilder.StringAccessor(g.Code.ID, Emails.Crud.GetOrAddFieldBySchema(g, true))
                {
                    DefaultValue = ""
                };
            }
            if (k == null)
            {
                continue;
            }
            // Each binding reads and writes this email's slot, f.Index, in the email set.
            k.SetGetter(i_index => Emails.GetValue(f.Index, i_index));
            k.SetSetter((i_index, i_value) => Emails.SetValue(f.Index, i_index, i_value));
            t.Items.Add(k);
        }
        return t;
    }

    public EntityRowCache Links;

    public Func<LinkAccess> LinkCreator
    {
        get
        {
            return Links.Creator;
        }
        set
        {
            Links.Creator = value;
        }
    }

    internal SecureRecordBase.ColumnBinding CreateLinkIdField(MxEntityKeySchema f, IScope s)
    {
        // All three link binding kinds use the same three link columns and differ only in the side
        // they register and access. The Id kind uses the right side, the Number kind the left
        // side, and the Owner kind the type side.
        Links.AddRightField(f);
        return new LeadQueryBuilder.EntityKeyWriter(f.Code.ID,
            Links.Crud.GetOrAddField(StringTableLoader.GetString(138254), true),
            Links.Crud.GetOrAddField(StringTableLoader.GetString(161541), true),
            Links.Crud.GetOrAddField(StringTableLoader.GetString(161538), true))
        {
            Getter = i_index => Links.GetRightValue(i_index),
            Setter = (i_index, i_value) => Links.SetRightValue(i_index, i_value)
        };
    }

    internal SecureRecordBase.ColumnBinding CreateLinkNumberField(MxEntityKeySchema f, IScope s)
    {
        // Registers a left-side field; reads and writes go to the left values of the link set.
        Links.AddLeftField(f);
        return new LeadQueryBuilder.EntityKeyWriter(f.Code.ID,
            Links.Crud.GetOrAddField(StringTableLoader.GetString(138254), true),
            Links.Crud.GetOrAddField(StringTableLoader.GetString(161541), true),
            Links.Crud.GetOrAddField(StringTableLoader.GetString(161538), true))
        {
            Getter = i_index => Links.GetLeftValue(i_index),
            Setter = (i_index, i_value) => Links.SetLeftValue(i_index, i_value)
        };
    }

    internal SecureRecordBase.ColumnBinding CreateLinkOwnerField(MxEntityKeySchema f, IScope s)
    {
        // Registers a type field; reads and writes go to the type values of the link set.
        Links.AddTypeField(f);
        return new LeadQueryBuilder.EntityKeyWriter(f.Code.ID,
            Links.Crud.GetOrAddField(StringTableLoader.GetString(138254), true),
            Links.Crud.GetOrAddField(StringTableLoader.GetString(161541), true),
            Links.Crud.GetOrAddField(StringTableLoader.GetString(161538), true))
        {
            Getter = i_index => Links.GetTypeValue(i_index),
            Setter = (i_index, i_value) => Links.SetTypeValue(i_index, i_value)
        };
    }
    #endregion
}
