/*
 * Holds one campaign row as an array of column values plus a separate set of user-defined field
 * (UDF) values, and moves them between object properties and SQL. BindScope makes one binding per
 * scoped field: UDF fields go through Udf, the rest read and write Values by column index.
 * ApplyValues pushes object properties in through those bindings and ReadObject builds a new
 * object from them. TryLoad selects the row by the key's Id and Number. SetDefaults fills a new
 * row with a fresh key, and Save inserts when no earlier copy is given, or otherwise updates only
 * the changed columns. Creator must be set before any SQL or binding work, because the CrudSession
 * is built lazily from it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Access.Sql;

internal class CampaignRecord : AccessFilter
{
    /// <summary>
    /// Column values indexed by the column positions Crud hands out; null until EnsureValues runs
    /// or MergeInto copies a clone in, and HasData reports exactly that.
    /// </summary>
    protected CrudSession.ValueRow Values;
    internal CrudSession crudInstance;

    public CampaignSchema Schema { get; protected set; }
    public CampaignKey Key { get; protected set; }

    /// <summary>
    /// Filled by BindScope; Dictionary.Add throws if the same field is bound twice, so overlapping
    /// scopes cannot be bound one after another.
    /// </summary>
    protected Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding> FieldBindings = new Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding>(64);

    /// <summary>
    /// The key object is created from a schema field, and the UDF set shares this record's context
    /// and schema.
    /// </summary>
    public CampaignRecord(IAccessContext c, CampaignSchema d) : base(c) { Schema = d; Key = d[StringTableLoader.GetString(16879)].CreateObject<CampaignKey>(); Udf = new UdfRecordSet(c, Schema); }

    /// <summary>
    /// Values is cloned into the target only when this record has a row, so the target keeps its
    /// own row otherwise; UDF values are merged in either case.
    /// </summary>
    public override void MergeInto(AccessFilter s) { CampaignRecord t = s as CampaignRecord; if (HasData) t.Values = Values.Clone(); Udf.MergeInto(t.Udf); }

    /// <summary>
    /// Clearing goes through Crud, so Creator must already be set; Values itself is left as it is.
    /// </summary>
    public override void Clear() { CrudSession f = Crud; f.Clear(); Udf.Clear(); Key.Clear(); }

    /// <summary>
    /// Values is created first so that the GetValue and SetValue accessors on bound bindings have a
    /// row to work on; one reserved field code, schema-unknown codes and fields without a binding
    /// are skipped.
    /// </summary>
    public void BindScope(IScope uf) { EnsureValues(); foreach (string fieldCode in uf.GetScope()) { if (!ModelHelpers.SysString.Equal(fieldCode, StringTableLoader.GetString(16533))) { MxFieldSchema f = Schema[fieldCode]; if (f != null) { SecureRecordBase.ColumnBinding i = CreateBinding(f, uf.GetPropertyScope(fieldCode)); if (i != null) { FieldBindings.Add(f, i); } } } } }

    public bool TryLoad(SqlConnection c, SqlTransaction t, CampaignKey key, ReadOption readOpts)
    {
        // With no row, the base table is not queried at all, and success depends only on the UDF
        // load.
        bool i = HasData;
        if (i)
        {
            using (SqlCommand q = new SqlCommand("", c, t))
            {
                CrudSession pp = Crud;
                SqlCommand r = q;
                // Points Crud at this command so AddFieldParameter attaches its parameters to it.
                pp.UseCommand(r);
                SecureRecordBase.DataColumn x = Crud.FindOrAddField(StringTableLoader.GetString(46884));
                SecureRecordBase.DataColumn y = Crud.FindOrAddField(StringTableLoader.GetString(46883));
                // Both key parts are passed as parameters and joined into a two-column condition,
                // not written into the SQL text.
                string sqlWhere = x.Name + StringTableLoader.GetString(41128) + Crud.AddFieldParameter(x, key.Id, null) + StringTableLoader.GetString(41140) + y.Name + StringTableLoader.GetString(41128) + Crud.AddFieldParameter(y, key.Number, null);
                StringBuilder e = new StringBuilder(1024);
                Crud.AppendSelectWithOptions(e, readOpts);
                Crud.AppendTableHeader(e);
                Crud.AppendBlock2(e, sqlWhere);
                q.CommandText = e.ToString();

                bool found = false;
                using (SqlDataReader v = q.ExecuteReader())
                    if (v.HasRows && v.Read())
                    {
                        // In search mode the reader can return more columns than the row holds;
                        // GetValues copies only as many as the array fits, so the row grows first.
                        // For example, a 40-slot row and 45 columns become a 45-slot row.
                        if (Crud.SearchMode && v.FieldCount > Values.GetLength())
                            Values.Resize(v.FieldCount);
                        v.GetValues((object[])Values);
                        found = true;
                    }
                // When no row is found, Key is left unchanged.
                if (!found)
                    return false;
            }
        }

        // A failed UDF load still returns false after the base row has been overwritten; Key is
        // assigned only when both parts succeed.
        if (Udf.HasData && !Udf.LoadWithOption(c, t, key, readOpts))
            return false;
        Key.Assign(key);

        return true;
    }

    /// <summary>
    /// p is the previously stored state; null means the record is new and is inserted instead of
    /// updated.
    /// </summary>
    public void Save(SqlTransaction transaction, CampaignRecord p)
    {
        bool arrayIsModified = false;
        CampaignRecord o = p;
        if (o == null)
        {
            using (SqlCommand t = new SqlCommand("", transaction.Connection, transaction))
            {
                List<SecureRecordBase.DataColumn> f = new List<SecureRecordBase.DataColumn>();
                var sqlBuf = new StringBuilder(1024);

                CrudSession uu = Crud;
                SqlCommand v = t;
                uu.UseCommand(v);

                f.Add(Crud.FindOrAddField(StringTableLoader.GetString(46830)));
                Crud.AppendColumnsAndValues(sqlBuf, (object[])Values, f);
                t.CommandText = sqlBuf.ToString();

                Convert.ToInt32(t.ExecuteScalar());
            }
        }

        if (Udf.HasData)
        {
            // Access is validated before any UDF change is saved, and a returned exception is
            // thrown, which stops the save.
            if (!Schema.DefaultEntry)
            {
                Exception vex = Udf.ValidateAccess(Schema.ValrariaType, p == null ? null : p.Udf);
                if (vex != null)
                    throw vex;
            }
            // A UDF change alone marks the record modified, so the base row still gets its audit
            // stamp and update.
            arrayIsModified |= Udf.SaveChanges(transaction, p == null ? null : p.Udf);
        }

        // After an insert there is no earlier row to compare with, so nothing more is written.
        if (p == null)
            return;
        if (!arrayIsModified)
            arrayIsModified = !Values.Equals(p.Values);

        if (arrayIsModified)
            using (SqlCommand u = new SqlCommand("", transaction.Connection, transaction))
            {
                var sqlBuf = new StringBuilder(1024);
                Crud.UseCommand(u);

                SecureRecordBase.DataColumn iov = Crud.FindOrAddField(StringTableLoader.GetString(46884));
                SecureRecordBase.DataColumn jov = Crud.FindOrAddField(StringTableLoader.GetString(46883));
                string whereCampaignKey = iov.Name + StringTableLoader.GetString(41128) + Crud.AddFieldParameter(iov, Key.Id, null) + StringTableLoader.GetString(41140) + jov.Name + StringTableLoader.GetString(41128) + Crud.AddFieldParameter(jov, Key.Number, null);

                // Stamping before the comparison below makes the audit columns differ from
                // p.Values, so they are included in the changed-column list.
                if (arrayIsModified)
                    StampAudit();

                // The UPDATE is built and run only when at least one column differs; the WHERE
                // uses Key, not p.Key.
                if (Crud.TryAppendChangedColumns(sqlBuf, (object[])Values, (object[])p.Values, null))
                {
                    Crud.AppendTableHeader(sqlBuf);
                    Crud.AppendBlock2(sqlBuf, whereCampaignKey);
                    u.CommandText = sqlBuf.ToString();
                    u.ExecuteNonQuery();
                }
            }
    }

    public void Prepare(SqlTransaction transaction) { }

    /// <summary>
    /// Order matters: the id range is stored, then LoadKey replaces Key, then the key columns read
    /// the new Key, and finally the UDF set is tied to that key.
    /// </summary>
    public void SetDefaults(SqlTransaction transaction)
    {
        long fileMin, fileMax;
        // Allocates a block of 16 ids; its lower and upper bounds go into two columns.
        AccessBase.AllocateDefaultIdRange(transaction, 16, out fileMin, out fileMax);

        SecureRecordBase.DataColumn.SetLongColumn(fileMin, Crud.FindOrAddField(StringTableLoader.GetString(41054)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetLongColumn(fileMax, Crud.FindOrAddField(StringTableLoader.GetString(46814)), (i, v) => Values[i] = v);
        LoadKey(transaction);

        SecureRecordBase.DataColumn.SetStringColumn(Key.Id, Crud.FindOrAddField(StringTableLoader.GetString(41070)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetIntColumn(Key.Number, Crud.FindOrAddField(StringTableLoader.GetString(41077)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(46228)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetDoubleColumn((double)uint.MaxValue, Crud.FindOrAddField(StringTableLoader.GetString(41080)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(46756)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetIntColumn(65535, Crud.FindOrAddField(StringTableLoader.GetString(40972)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(30973)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetDoubleColumn(0.0, Crud.FindOrAddField(StringTableLoader.GetString(40980)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetDoubleColumn(0.0, Crud.FindOrAddField(StringTableLoader.GetString(40977)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(29187)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(17855)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(40994)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(41012)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetDoubleColumn(0.0, Crud.FindOrAddField(StringTableLoader.GetString(42944)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetIntColumn(15, Crud.FindOrAddField(StringTableLoader.GetString(42967)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(42968)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(32785)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetDoubleColumn(0.0, Crud.FindOrAddField(StringTableLoader.GetString(42979)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetDoubleColumn(0.0, Crud.FindOrAddField(StringTableLoader.GetString(43002)), (i, v) => Values[i] = v);
        // Read once so that every date column below holds the same instant.
        System.DateTime nowTime = ((DateTimeSchema)Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;
        SecureRecordBase.DataColumn.SetDateTimeColumn(nowTime, Crud.FindOrAddField(StringTableLoader.GetString(46192)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(46094)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(46742)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetDateTimeColumn(nowTime, Crud.FindOrAddField(StringTableLoader.GetString(42904)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetDateTimeColumn(nowTime, Crud.FindOrAddField(StringTableLoader.GetString(46725)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(46742)), (i, v) => Values[i] = v);

        Udf.AssignEntityKey(Key);
    }

    /// <summary>
    /// Replaces Key with a new object built from a saved file record. Trailing '0' characters are
    /// trimmed, so "AB1200" becomes "AB12", and the number part is always 0.
    /// </summary>
    protected void LoadKey(SqlTransaction t)
    {
        string f = AccessBase.SaveFileRecord(t, FileNumber.OPPORTUNITY_FILE, StringTableLoader.GetString(60801), StringTableLoader.GetString(42921)).TrimEnd('0');
        int g = 0;
        Key = Schema[StringTableLoader.GetString(16533)].CreateObject<CampaignKey>();
        Key.Assign(f, g);
    }

    /// <summary>
    /// Each binding writes the property whose ID matches its field code; bound columns land in
    /// Values through SetValue, and UDF fields land in Udf.
    /// </summary>
    public void ApplyValues(ICampaignObject m)
    {
        foreach (var kv in FieldBindings)
        {
            SecureRecordBase.ColumnBinding n = kv.Value;
            n.WriteValue(m.Property2(kv.Key.Code.ID));
        }
    }

    /// <summary>
    /// Builds a fresh object instead of changing m; fields matching the reserved code are copied
    /// from m, and all others are read from storage.
    /// </summary>
    public ICampaignObject ReadObject(ICampaignObject m, IScope n, ReadOption r)
    {
        ICampaignObject e = Schema.CreateObject<ICampaignObject>();

        foreach (var kv in FieldBindings)
        {
            MxFieldSchema f = kv.Key;
            SecureRecordBase.ColumnBinding g = kv.Value;

            if (g != null)
            {
                IValue v = f.CreateObject<IValue>();
                if (f.Code.Any(new string[] { StringTableLoader.GetString(16533) }))
                    m.Property2(f.Code.ID).CopyTo(v);
                else
                    g.ReadValue(v);
                v.CopyTo(e.Property2(g.ID));
            }
        }

        return e;
    }

    /// <summary>
    /// Both date columns read Now separately from the same schema clock, and the user column gets
    /// the current user.
    /// </summary>
    internal void StampAudit()
    {
        SecureRecordBase.DataColumn.SetDateTimeColumn(((DateTimeSchema)Schema[StringTableLoader.GetString(54502)]).DateTimeContext.Now, Crud.FindOrAddField(StringTableLoader.GetString(33488)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetDateTimeColumn(((DateTimeSchema)Schema[StringTableLoader.GetString(54502)]).DateTimeContext.Now, Crud.FindOrAddField(StringTableLoader.GetString(33634)), (i, v) => Values[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(33505)), (i, v) => Values[i] = v);
    }

    public bool HasData => Values != null;

    /// <summary>
    /// An existing row is kept, so repeated calls do not lose values.
    /// </summary>
    internal void EnsureValues() { if (Values == null) Values = new CrudSession.ValueRow(); }

    /// <summary>
    /// These two act as getter and setter for bound bindings; i is the column position from Crud.
    /// </summary>
    internal object GetValue(int i) => Values[i];
    internal void SetValue(int i, object v) => Values[i] = v;

    public Func<CrudSession> Creator { get; set; }

    /// <summary>
    /// Created on first use and then reused; a null Creator throws here.
    /// </summary>
    internal CrudSession Crud => (crudInstance ?? (crudInstance = Creator()));

    internal SecureRecordBase.ColumnBinding CreateBinding(MxFieldSchema d, IScope s) { SecureRecordBase.ColumnBinding v; if (UdfRecordSet.IsUdfField(d)) v = Udf.CreateValueAccessor(d, s); else v = CreateBoundBinding(d, s); return v; }

    /// <summary>
    /// ResolveFieldType may return null, and BindScope then skips the field; otherwise the binding
    /// reads and writes Values directly.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateBoundBinding(MxFieldSchema d, IScope s) { SecureRecordBase.ColumnBinding v = Crud.ResolveFieldType(d, s); if (v != null) { v.Getter = GetValue; v.Setter = SetValue; } return v; }

    public UdfRecordSet Udf { get; protected set; }

    /// <summary>
    /// Forwards to Udf, which the constructor always sets.
    /// </summary>
    public Func<ClientCodeTable> UdfCreator { get => Udf.Creator; set => Udf.Creator = value; }
}
