/*
 * Keeps one child record's security row and its user-defined field (UDF) rows in memory, loads
 * them inside a caller's SQL transaction, and writes back only what changed. For an existing
 * record the usual order is CollectUdfFields, then LoadRecord, SnapshotSecurityData,
 * ApplyFieldValues and Save. For a new one it is CreateNewRecord, then Save, which inserts because
 * no snapshot was taken. The primary row goes through the eagerly built Accessor. UDF rows go
 * through a ClientCodeTable that is created only on first use, and they are grouped into one
 * FieldRowSet per UDF TypeId.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using aej;
using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class CustomChildSecurityDescriptor : ISecDescriptor2LvlAppl
{
    IAccessContext context;
    CustomChildSchema schema;
    CustomChildKey key;

    protected ClientCodeTable udfCrudService;
    protected Func<ClientCodeTable> udfCrudFactory;
    /// <summary>
    /// Current UDF buffers keyed by UdfFieldCode.TypeId; null means no UDF field was requested, and
    /// every load, apply and save step for UDF data is then skipped.
    /// </summary>
    protected Dictionary<int, FieldRowSet> udfFieldValues;
    /// <summary>
    /// Deep copies of udfFieldValues taken by SnapshotSecurityData; FieldRowSet.ComputeChanges
    /// diffs against them to decide which UDF rows to insert, update or delete.
    /// </summary>
    protected Dictionary<int, FieldRowSet> savedUdfFieldValues;

    public CustomChildSqlBuilder Accessor;
    protected SecurityRecord securityData;
    /// <summary>
    /// Snapshot of securityData. While it is null, Save treats the primary row as new and inserts
    /// it instead of computing a column-by-column UPDATE.
    /// </summary>
    protected SecurityRecord originalSecurityData;

    public IAccessContext Context { get => context; protected set => context = value; }
    public CustomChildSchema Schema { get => schema; protected set => schema = value; }
    public CustomChildKey Key { get => key; protected set => key = value; }

    public bool HasData { get => securityData != null; }
    public bool HasUdfData { get => udfFieldValues != null; }

    /// <summary>
    /// The SQL builder is produced immediately, but the UDF factory is only stored, so the
    /// ClientCodeTable is built by the UdfCrud getter only when UDF data is actually touched.
    /// </summary>
    public CustomChildSecurityDescriptor(CustomChildSchema schema, Func<CustomChildSqlBuilder> dataProvider, Func<ClientCodeTable> udfGetCrud)
    {
        this.Schema = schema;
        this.Context = Schema.AContext;

        this.Accessor = dataProvider.Invoke();
        this.udfCrudFactory = udfGetCrud;
    }

    public void SetKey(CustomChildKey data)
    {
        Key = data;
    }

    public void EnsureSecurityData()
    {
        if (securityData == null)
            securityData = new SecurityRecord();
    }

    /// <summary>
    /// Call after LoadRecord and before ApplyFieldValues so the copies hold database state. Each
    /// FieldRowSet is cloned separately, so later edits to the live buffers do not alter the
    /// baseline.
    /// </summary>
    public void SnapshotSecurityData()
    {
        if (this.HasData)
            this.originalSecurityData = this.securityData.Clone();

        if (this.HasUdfData)
        {
            savedUdfFieldValues = new Dictionary<int, FieldRowSet>();
            foreach (var pair in udfFieldValues)
            {
                var entityNativeUdfData = pair.Value.Clone();
                savedUdfFieldValues.Add(pair.Key, entityNativeUdfData);
            }
        }
    }

    /// <summary>
    /// Prepares empty buffers for the fields named in the scope. The special field from string
    /// 16879 and names unknown to the schema are skipped; UDF fields get a row set and any other
    /// field makes sure a primary record exists.
    /// </summary>
    public void CollectUdfFields(ICustomChildObject sender, IScope scope, bool isGet = true)
    {
        foreach (string name in scope.GetScope())
        {
            if (ModelHelpers.CaselessSysEqual(name, StringTableLoader.GetString(16879)))
                continue;

            MxFieldSchema sch = Schema[name];
            if (sch == null)
                continue;

            if (sch.Code is UdfFieldCode)
            {
                if (udfFieldValues == null)
                    udfFieldValues = new Dictionary<int, FieldRowSet>(32);

                FieldRowSet udf = FieldRowSet.FromSchema(sch);

                // Dictionary.Add throws on a duplicate key, so two scope fields with the same
                // TypeId, or a second call without resetting udfFieldValues, raise
                // ArgumentException.
                udfFieldValues.Add((sch.Code as UdfFieldCode).TypeId, udf);
                continue;
            }

            // When Udf data need and iData is present just skip
            if (securityData != null)
                continue;

            // Reached only for the first plain field, because the check above skips the rest; one
            // primary record serves every non-UDF field.
            securityData = new SecurityRecord();

        }
    }

    /// <summary>
    /// Builds a new primary record in memory without writing it. It takes a new id from the
    /// database and a range of 100 machine/sequence ids, fills each column with a default, a
    /// timestamp or the current user, and sets Key from the new id with sequence number 1.
    /// </summary>
    public void CreateNewRecord(SqlTransaction t)
    {
        DateTime now = ((DateTimeSchema)Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;

        string newId = AccessBase.FindFirstMatching(t, StringTableLoader.GetString(17150), StringTableLoader.GetString(100887));
        int seqInc = 1; // In this place we create only one object at time

        if (newId == null)
            throw new AccessSqlException(ErrorCode.AccessInvalidNewMaxId, Schema[StringTableLoader.GetString(16879)].ValrariaType);

        long machId, mSeqId;
        // Both out values must be non-zero; a zero in either one aborts creation with
        // AccessInvalidNewMachSeqId before any record state changes.
        AccessBase.AllocateDefaultIdRange(t, 100, out mSeqId, out machId);

        if (mSeqId == 0 || machId == 0)
            throw new AccessSqlException(ErrorCode.AccessInvalidNewMachSeqId, Schema[StringTableLoader.GetString(16879)].ValrariaType);

        securityData = new SecurityRecord();
        // The record is replaced first, then the builder is reset, so the columns that
        // FindOrAddField registers below are those of a fresh build.
        this.Accessor.OnBeforeBuild(true);

        // Each SetXxxColumn call converts the value for its column and hands it to store, which
        // writes it into securityData at that column's index.
        Action<int, object> store = (f, v) => this.securityData[f] = v;
        Func<int, SecureRecordBase.DataColumn> column = id => this.Accessor.FindOrAddField(StringTableLoader.GetString(id));

        // Machine
        SecureRecordBase.DataColumn.SetLongColumn(mSeqId, column(41054), store);
        SecureRecordBase.DataColumn.SetLongColumn(machId, column(46814), store);

        SecureRecordBase.DataColumn.SetStringColumn(newId, column(128482), store);
        SecureRecordBase.DataColumn.SetIntColumn(seqInc, column(128500), store);

        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, column(52229), store);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, column(8277), store);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, column(8275), store);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, column(8281), store);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, column(8295), store);

        SecureRecordBase.DataColumn.SetIntColumn(0, column(128329), store);
        SecureRecordBase.DataColumn.SetIntColumn(0, column(128337), store);
        SecureRecordBase.DataColumn.SetIntColumn(0, column(128345), store);
        SecureRecordBase.DataColumn.SetIntColumn(0, column(128353), store);
        SecureRecordBase.DataColumn.SetIntColumn(0, column(128361), store);
        SecureRecordBase.DataColumn.SetIntColumn(0, column(128369), store);
        SecureRecordBase.DataColumn.SetIntColumn(0, column(128377), store);
        SecureRecordBase.DataColumn.SetIntColumn(0, column(128257), store);
        SecureRecordBase.DataColumn.SetIntColumn(0, column(128289), store);
        SecureRecordBase.DataColumn.SetIntColumn(0, column(128299), store);
        SecureRecordBase.DataColumn.SetIntColumn(0, column(128317), store);
        SecureRecordBase.DataColumn.SetIntColumn(0, column(128199), store);

        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, column(46756), store);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, column(46314), store);

        SecureRecordBase.DataColumn.SetIntColumn(0, column(49812), store);
        SecureRecordBase.DataColumn.SetIntColumn(0, column(46305), store);

        // Time of changes
        SecureRecordBase.DataColumn.SetDateTimeColumn(now, column(46192), store);
        SecureRecordBase.DataColumn.SetStringColumn(this.Accessor.Context.CurrentUserId, column(46094), store);
        SecureRecordBase.DataColumn.SetStringColumn(this.Accessor.Context.CurrentUserId, column(72709), store);
        SecureRecordBase.DataColumn.SetDateTimeColumn(now, column(46725), store);

        // Key is replaced only after every column is set, so a throw above leaves the previous Key
        // in place.
        this.Key = Schema[StringTableLoader.GetString(16533)].CreateObject<CustomChildKey>();
        this.Key.Assign(newId, seqInc);
    }

    /// <summary>
    /// Returns false when the primary row is missing or the security handler refuses read access,
    /// and in that case UDF data is not loaded. When HasData is false the primary read is skipped
    /// and only UDF rows are fetched, so the method returns true.
    /// </summary>
    public bool LoadRecord(SqlTransaction t, CustomChildKey id)
    {
        if (HasData)
        {
            using (SqlCommand q = new SqlCommand(string.Empty, t.Connection, t))
            {
                this.Accessor.UseCommand(q);
                this.Accessor.OnBeforeBuild(true);
                // id.Id is embedded as a quoted literal, so it goes through EscapeSqlValue;
                // id.Number is formatted directly as a number.
                q.CommandText = string.Format(StringTableLoader.GetString(100831), EscapeSqlValue(id.Id), id.Number);
                bool exist = false;
                using (var r = q.ExecuteReader())
                {
                    // Get a first row from non udf data
                    if (r.HasRows)
                    {
                        if (r.Read())
                        {
                            // Values are copied by position into the record's backing array, so
                            // the record's column order has to match the column order of the query
                            // the builder produced.
                            r.GetValues((object[])securityData);
                            // CanRead receives this descriptor, so ApplicationId, FullAccess and
                            // ReadAccess are evaluated against the row just read.
                            exist = this.Context.Security.CustomChildHandler.CanRead(this);
                        }
                    }
                }

                if (!exist)
                    return false;
            }
        }

        // Get user defined data
        if (HasUdfData)
        {
            using (SqlCommand q = new SqlCommand(string.Empty, t.Connection, t))
            {
                // The IN-style list is the joined set of registered TypeIds, so only UDF types
                // collected earlier are fetched; for keys 3 and 7 the list holds 3 and 7 with the
                // separator from string 29850 between them.
                string c1table =
                    string.Format(StringTableLoader.GetString(98996),
                    UdfCrud.FindOrAddField(StringTableLoader.GetString(36249)).Name, EscapeSqlValue(id.Id),
                    UdfCrud.FindOrAddField(StringTableLoader.GetString(36259)).Name, id.Number,
                    UdfCrud.FindOrAddField(StringTableLoader.GetString(47860)).Name,
                    string.Join(StringTableLoader.GetString(29850), udfFieldValues.Select(x => x.Key)));

                string gparamsql = string.Format(StringTableLoader.GetString(98911),
                    UdfCrud.FindOrAddField(StringTableLoader.GetString(47860)).Name,
                    UdfCrud.FindOrAddField(StringTableLoader.GetString(98920)).Name);


                UdfCrud.UseCommand(q);
                // GetValues all Udf data for object, and cereate objects for them
                int currentudfTypedId = 0;
                FieldRowSet currentUfd = null;
                // Records are appended to the row set of their TypeId. The dictionary is looked up
                // again only when TypeId changes from the previous record, so runs with the same
                // type reuse currentUfd. Every returned TypeId must be a registered key, or the
                // indexer throws KeyNotFoundException.
                foreach (ClientCodeTable.ClientCodeRecord r in UdfCrud.ReadRecords(c1table, gparamsql))
                {
                    if (currentudfTypedId != (int)r.TypeId)
                    {
                        currentudfTypedId = (int)r.TypeId;
                        currentUfd = udfFieldValues[currentudfTypedId];
                    }
                    currentUfd.Entries.Add(r);
                }
            }

        }

        return true; 
    }

    /// <summary>
    /// Copies each scoped property of sender into the in-memory buffers and never touches the
    /// database. A scope name the schema does not know raises InvalidOperationException; fields
    /// whose column binding cannot be resolved are skipped.
    /// </summary>
    public bool ApplyFieldValues(ICustomChildObject sender, IScope scope, SqlTransaction t)
    {
        var updScope = scope.GetScope();
        foreach (string name in updScope)
        {
            
            var fSch = Schema[name];

            if (fSch == null)
                throw new InvalidOperationException(StringTableLoader.GetString(9074));

            // Don't copy special wellknown fields
            if (fSch.Code.Equals(StringTableLoader.GetString(16879)))
                continue;


            SecureRecordBase.ColumnBinding clo = null;
            if (fSch.Code is UdfFieldCode)
            {
                clo = UdfCrud.ResolveFieldType(fSch, scope.GetPropertyScope(name));

                if (clo == null)
                    continue;

                int typeId = (fSch.Code as UdfFieldCode).TypeId;
                FieldRowSet udfObj;
                // TryGetValue leaves udfObj null when this TypeId was not registered by
                // CollectUdfFields, so the two calls must use matching scopes.
                udfFieldValues.TryGetValue(typeId, out udfObj);
                // Copy data from valraria api to our internal buffer
                clo.WriteFrom((f, v) => udfObj.SetValue(this.Key, f, v), sender[clo.ID]);
                continue;
            }

            // Plain fields resolve against the primary-row builder; a null binding means the field
            // has no column here and is ignored.
            clo = Accessor.ResolveFieldType(fSch, scope.GetPropertyScope(name));
            if (clo != null)
            {
                // Copy data from valraria api to our internal buffer
                clo.WriteFrom((fd, v) => { securityData[fd] = v; }, sender[clo.ID]);
                continue;
            }


        }

        return true;
    }

    /// <summary>
    /// Always returns true. It inserts an unsnapshotted primary row, saves UDF differences, and
    /// then, unless skipRowUpdate is set, issues one UPDATE of the changed primary columns whenever
    /// the UDF save or the row comparison reported a change.
    /// </summary>
    public bool Save(SqlTransaction t, bool skipRowUpdate = false)
    {
        bool commit = false;

        if (HasData)
        {
            using (SqlCommand q = new SqlCommand(string.Empty, t.Connection, t))
            {
                // A record from CreateNewRecord has no snapshot, so its full column set is written
                // here.
                if (originalSecurityData == null)
                {
                    this.Accessor.UseCommand(q);
                    var selFields = new List<SecureRecordBase.DataColumn>();
                    var updQuery1 = new StringBuilder(1024);
                    selFields.Add(this.Accessor.FindOrAddField(StringTableLoader.GetString(46830)));
                    this.Accessor.AppendColumnsAndValues(updQuery1, (object[])securityData, selFields);

                    q.CommandText = updQuery1.ToString();
                    Convert.ToInt32(q.ExecuteScalar());
                }
            }
        }

        // Verify, do we have to make update of row for UDF data 
        if (HasUdfData)
        {
            // Update only needed udf data
            commit |= SaveUdfChanges(t);
        }

        // Verify, how is different primary row
        if (HasData && this.originalSecurityData != null && securityData != null)
            // Primary row is different, we need update it
            commit |= !securityData.Equals(originalSecurityData);

        // With skipRowUpdate true, this returns before any UPDATE is emitted, so only the insert
        // and UDF writes above reach the database.
        if (skipRowUpdate)
            return true;

        // commit can be true only from UDF changes, for example after an insert. The null checks
        // below then give the column diff two records to compare.
        if (commit)
        {
            using (SqlCommand q = new SqlCommand(string.Empty, t.Connection, t))
            {
                this.Accessor.UseCommand(q);
                var updQuery2 = new StringBuilder(1024);
                if (this.securityData == null)
                    this.securityData = new SecurityRecord();
                if (this.originalSecurityData == null)
                    this.originalSecurityData = new SecurityRecord();
                
                // The modified time and user are stamped before the diff, so they count as changed
                // columns whenever they differ from the snapshot.
                SecureRecordBase.DataColumn.SetDateTimeColumn(((DateTimeSchema)Schema[StringTableLoader.GetString(17609)]).DateTimeContext.Now, this.Accessor.FindOrAddField(StringTableLoader.GetString(46725)), (f, v) => this.securityData[f] = v);
                SecureRecordBase.DataColumn.SetStringColumn(Accessor.Context.CurrentUserId, this.Accessor.FindOrAddField(StringTableLoader.GetString(72709)), (f, v) => this.securityData[f] = v);
                
                // The WHERE clause is built from the current Key, so Key must identify the stored
                // row, whether from SetKey, CreateNewRecord or the caller.
                string par = Accessor.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), (KeySchema)Schema[StringTableLoader.GetString(16533)], Key));
                // Emit UPDATE to database
                if (Accessor.TryAppendChangedColumns(updQuery2, (object[])this.securityData, (object[])this.originalSecurityData, null))
                {
                    Accessor.AppendTableHeader(updQuery2);
                    Accessor.AppendBlock2(updQuery2, par);
                    q.CommandText = updQuery2.ToString();
                    q.ExecuteNonQuery();
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true if at least one UDF row was deleted, updated or inserted. Deletes run first,
    /// then updates, then inserts, each group sharing one prepared command.
    /// </summary>
    protected bool SaveUdfChanges(SqlTransaction t)
    {

        bool commit = false;
        using (SqlCommand q = new SqlCommand(string.Empty, t.Connection, t))
        {
            // Reading UdfCrud here also creates udfCrudService on first use, which the direct
            // field calls below rely on.
            UdfCrud.UseCommand(q);

            List<ClientCodeTable.ClientCodeRecord> insObj = null;
            List<ClientCodeTable.ClientCodeRecord> updObj = null;
            List<ClientCodeTable.ClientCodeRecord> delObj = null;
            // Each list stays null when there is no change of that kind, so a null list is skipped
            // and does not set commit.
            FieldRowSet.ComputeChanges(ref insObj, ref updObj, ref delObj, savedUdfFieldValues, udfFieldValues);

            if (delObj != null)
            {
                udfCrudService.BuildDeleteCommand();
                foreach (var item in delObj)
                    UdfCrud.DeleteRecord(item);
                commit = true;
            }
            
            if (updObj != null)
            {
                udfCrudService.BuildUpdateCommand();
                foreach (var item in updObj)
                    UdfCrud.UpdateRecord(item);
                commit = true;
            }

            if (insObj != null)
            {
                udfCrudService.BuildSelectCommand();
                foreach (var item in insObj)
                    UdfCrud.InsertRecord(item);
                commit = true;
            }

        }

        return commit;
    }

    /// <summary>
    /// Dynamically build UdfCrud for internal UDF table processsing
    /// </summary>
    public ClientCodeTable UdfCrud
    {
        // Calls the factory at most once per descriptor; later reads return the cached instance.
        get { return udfCrudService ?? (udfCrudService = this.udfCrudFactory()); }
    }

    /// <summary>
    /// Doubles single quotes for use inside a quoted SQL literal, turning a'b into a''b. A null
    /// value passes through Convert.ToString(object) first.
    /// </summary>
    private static string EscapeSqlValue(object value)
    {
        return Convert.ToString(value)?.Replace("'", "''");
    }

    #region ISecDescriptor2LvlAppl Members

    /// <summary>
    /// Null when no primary record is loaded; otherwise the record's AppId converted to a string,
    /// or null as the fallback.
    /// </summary>
    public string ApplicationId
    {
        get
        {
            if (securityData == null)
                return null;

            return SecureRecordBase.DataColumn.ToStringOrDefault(securityData.AppId, null);
        }
    }

    /// <summary>
    /// A zero or missing Private value yields the shared access string from the table; any other
    /// value limits full access to OwnerId.
    /// </summary>
    public string FullAccess
    {
        get
        {
            if (securityData == null)
                return null; // Denny acecss to everything

            if (SecureRecordBase.DataColumn.ToInt16Value(securityData.Private, (short)0) == 0)
                return StringTableLoader.GetString(61837);

            return SecureRecordBase.DataColumn.ToStringOrDefault(securityData.OwnerId, null);
        }
    }

    /// <summary>
    /// Works like FullAccess, but uses ReadPriv to choose between the shared access string and
    /// ReadOnlyId.
    /// </summary>
    public string ReadAccess
    {
        get
        {
            if (securityData == null)
                return null; // Denny acecss to everything

            if (SecureRecordBase.DataColumn.ToInt16Value(securityData.ReadPriv, (short)0) == 0)
                return StringTableLoader.GetString(61837);

            return SecureRecordBase.DataColumn.ToStringOrDefault(securityData.ReadOnlyId, null);
        }
    }

    #endregion
}
