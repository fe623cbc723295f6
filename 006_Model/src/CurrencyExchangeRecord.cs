/*
 * Holds one currency-exchange row as a value array and moves it between schema-described objects
 * and SQL Server through a repository created on first use. BindFields pairs schema fields with
 * column bindings whose getter and setter read and write that array. LoadFromObject fills the
 * array from an object, and BuildObject turns it back into a new object. LoadByKey reads a row by
 * key id, InitializeNew fills the columns of a new row and gives it a fresh key, and Save inserts
 * the row or updates only the columns that differ from an earlier copy. Creator must be set before
 * any member reaches Crud.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Data;

class CurrencyExchangeRecord : AccessFilter
{
    private CurrencyExchangeSchema schema;
    private CurrencyExchangeKey key;

    /// <summary>
    /// Row values read and written by column ordinal through GetValue and SetValue; null until
    /// EnsureData creates them, which is what HasData reports.
    /// </summary>
    protected CurrencyExchangeRepository.Record2 values;

    /// <summary>
    /// Factory behind Crud; it is called once, the first time Crud is read.
    /// </summary>
    private Func<CurrencyExchangeRepository> creator;

    internal CurrencyExchangeRepository crud;

    /// <summary>
    /// Set from two result columns by LoadByKey, or from the allocated id range by InitializeNew.
    /// </summary>
    protected long dataMachineId;
    protected long sequenceNumber;

    protected string lastKey;

    public CurrencyExchangeSchema Schema
    {
        get { return schema; }
        protected set { schema = value; }
    }

    public CurrencyExchangeKey Key
    {
        get { return key; }
        protected set { key = value; }
    }

    /// <summary>
    /// Filled by BindFields; LoadFromObject and BuildObject walk only these entries, so a field
    /// that was never bound is neither written nor read.
    /// </summary>
    protected Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding> fieldBindings = new Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding>(64);

    public CurrencyExchangeRecord(IAccessContext ac, CurrencyExchangeSchema schema)
        : base(ac)
    {
        Schema = schema;
        // The constructor gives the record an empty key object built from the schema's key entry;
        // InitializeNew later swaps it for a new one.
        Key = schema[StringTableLoader.GetString(16879)].CreateObject<CurrencyExchangeKey>();
    }

    public override void MergeInto(AccessFilter rhs)
    {
        var x = rhs as CurrencyExchangeRecord;

        do
        {
            // When this record has no values the target is left as it was.
            if (!HasData) break;

            x.values = values.Clone();
        }
        while (false);
    }

    public override void Clear()
    {
        // Reading Crud here creates the repository if it does not exist yet.
        Crud.Clear();

        Key.Clear();
    }


    public void BindFields(IScope cs)
    {
        // Bindings index into values, so the array must exist before any binding is used.
        EnsureData();

        // In search mode every non-null schema field is bound; otherwise only the field ids listed
        // in the scope are bound.
        if (Crud.SearchMode)
        {
            foreach (MxFieldSchema a in Schema)
            {
                if (a == null) continue;

                var f = BindField(a, cs.GetPropertyScope(a.Code.ID));

                // Dictionary.Add throws on a key that is already present, so binding the same
                // field twice on one record fails.
                if (f != null) fieldBindings.Add(a, f);
            };
        }
        else
        {
            foreach (string id in cs.GetScope())
            {
                // This id is never bound from the scope; BuildObject treats fields that match it
                // separately.
                if (Valraria.Model.ModelHelpers.SysString.Equal(id, StringTableLoader.GetString(16533))) continue;

                var fs = Schema[id];

                // Scope ids that the schema does not know are ignored.
                if (fs == null) continue;

                var f = BindField(fs, cs.GetPropertyScope(fs.Code.ID));

                if (f != null) fieldBindings.Add(fs, f);
            };
        }
    }

    public bool LoadByKey(SqlConnection sc, SqlTransaction st, CurrencyExchangeKey k, ReadOption a)
    {
        do
        {
            // Without a values array the query is skipped, and the method only takes the key and
            // returns true.
            if (!HasData) break;

            using (var sx = new SqlCommand("", sc, st))
            {
                var asq = Crud;

                var wk = sx;

                asq.UseCommand(wk);

                do
                {
                    var ssp = Crud.FindOrAddField(StringTableLoader.GetString(87463));

                    // The WHERE fragment comes from a format string filled with the key column's
                    // name and a parameter that carries k.Id.
                    var snh = string.Format(StringTableLoader.GetString(87471),
                        ssp.Name,
                        Crud.AddFieldParameter(ssp, k.Id, null));

                    StringBuilder ssr = new StringBuilder(1024);

                    // The statement is built in order: select list with the read options, then the
                    // table, then the WHERE block.
                    Crud.AppendSelectWithOptions(ssr, a);
                    Crud.AppendTableHeader(ssr);
                    Crud.AppendBlock2(ssr, snh);

                    sx.CommandText = ssr.ToString();

                    bool u = false;

                    using (var dr = sx.ExecuteReader())
                    {
                        // Only the first row is read, even if the key matches more than one.
                        if (dr.HasRows && dr.Read())
                        {
                            dr.GetValues(values);

                            // Both ids are read as int values and widened to long; the column
                            // lookup is by name.
                            dataMachineId = SecureRecordBase.DataColumn.ToInt32Value(values[Crud.FindFieldByName(StringTableLoader.GetString(33732), true).Ordinal], default(int?));
                            sequenceNumber = SecureRecordBase.DataColumn.ToInt32Value(values[Crud.FindFieldByName(StringTableLoader.GetString(33748), true).Ordinal], default(int?));

                            u = true;
                        }
                    }

                    // When no row is found the method returns false before the key is assigned, so
                    // Key keeps its earlier value.
                    if (!u) return false;

                    break;
                }
                while (true);
            } // sx        

        } while (false);

        Key.Assign(k);

        return true;

    }

    /// <summary>
    /// cd is the earlier state of the same row: null means insert the current values, and non-null
    /// means update only the columns that changed.
    /// </summary>
    public void Save(SqlTransaction st, CurrencyExchangeRecord cd)
    {
        bool sns = false;

        do
        {
            if (cd != null) break;

            using (var sx = new SqlCommand("", st.Connection, st))
            {
                var fl = new List<SecureRecordBase.DataColumn>();
                StringBuilder ssr = new StringBuilder(1024);

                Crud.UseCommand(sx);

                // One extra column is added to the list passed to AppendColumnsAndValues along
                // with the values.
                fl.Add(Crud.FindOrAddField(StringTableLoader.GetString(46830)));

                Crud.AppendColumnsAndValues(ssr, values, fl);

                sx.CommandText = ssr.ToString();

                // The scalar result is converted to int and then discarded.
                System.Convert.ToInt32(sx.ExecuteScalar());
            }
        }
        while (false);

        do
        {
            if (cd == null) break;

            if (sns) break;

            // Any difference found by Equals between the two value arrays leads to an update.
            sns = !(values.Equals(cd.values));
        }
        while (false);

        do
        {
            if (!sns) break;

            using (var sx = new SqlCommand("", st.Connection, st))
            {
                StringBuilder ssr = new StringBuilder(1024);
                var wq = Crud;

                var ag = sx;

                wq.UseCommand(ag);

                do
                {
                    var snj = Crud.FindOrAddField(StringTableLoader.GetString(87463));

                    // The row to update is chosen by the current Key.Id and the same format string
                    // as LoadByKey.
                    string s = string.Format(StringTableLoader.GetString(87471),
                            snj.Name,
                            Crud.AddFieldParameter(snj, Key.Id, null));

                    // The command runs only when at least one column differs between values and
                    // cd.values; otherwise nothing is sent.
                    if (Crud.TryAppendChangedColumns(ssr, values, cd.values, null))
                    {
                        Crud.AppendTableHeader(ssr);
                        Crud.AppendBlock2(ssr, s);

                        sx.CommandText = ssr.ToString();

                        sx.ExecuteNonQuery();
                    }
                    break;
                }
                while (true);

            }

        }
        while (false);
    }

    public void AfterSave(SqlTransaction st)
    {
    }

    public void InitializeNew(SqlTransaction st)
    {
        // Both ids are allocated inside the caller's transaction.
        AccessBase.AllocateDefaultIdRange(st, 5, out dataMachineId, out sequenceNumber);

        // The new key number is a timestamp value with sequenceNumber as its suffix, converted to
        // int.
        int n = System.Convert.ToInt32(AccessBase.MakeTimestampWithSuffix(System.Convert.ToUInt32(sequenceNumber)));

        // Each setter writes through the callback straight into values, so EnsureData must have
        // run before this method.
        SecureRecordBase.DataColumn.SetLongColumn(dataMachineId, Crud.FindOrAddField(StringTableLoader.GetString(33732)), (ssr, wq) =>
        {
            values[ssr] = wq;
        });

        SecureRecordBase.DataColumn.SetLongColumn(sequenceNumber, Crud.FindOrAddField(StringTableLoader.GetString(33748)), (ssr, wq) =>
        {
            values[ssr] = wq;
        });

        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(18395)), (ssr, wq) =>
        {
            values[ssr] = wq;
        });

        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(87474)), (ssr, wq) =>
        {
            values[ssr] = wq;
        });

        // The creation time comes from the schema's DateTimeContext, not from the system clock.
        SecureRecordBase.DataColumn.SetDateTimeColumn(new DateTime?((Schema[StringTableLoader.GetString(18428)] as DateTimeSchema).DateTimeContext.Now),
            Crud.FindOrAddField(StringTableLoader.GetString(33707)), (ssr, wq) =>
            {
                values[ssr] = wq;
            });

        // The user id is taken from the repository's access context.
        SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(33485)), (ssr, wq) =>
        {
            values[ssr] = wq;
        });

        SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(87366)), (ssr, wq) =>
        {
            values[ssr] = wq;
        });

        // This replaces the key made in the constructor with a new one from the key schema, which
        // is then given the number n.
        Key = (Schema[StringTableLoader.GetString(16533)] as KeySchema).CreateObject<CurrencyExchangeKey>();

        Key.Assign(n);

    }

    /// <summary>
    /// Each bound field reads the matching property of cc and stores it through the binding's
    /// setter into values, so BindFields must run first.
    /// </summary>
    public void LoadFromObject(ICurrencyExchangeObject cc)
    {
        foreach (KeyValuePair<MxFieldSchema, SecureRecordBase.ColumnBinding> p in fieldBindings)
        {
            p.Value.WriteValue(cc.Property2(p.Key.Code.ID));
        };
    }

    /// <summary>
    /// Returns a new object and leaves cc unchanged; cc is read only for fields that match the key
    /// id.
    /// </summary>
    public ICurrencyExchangeObject BuildObject(ICurrencyExchangeObject cc, IScope cs, ReadOption ro)
    {
        var fr = Schema.CreateObject<ICurrencyExchangeObject>();

        foreach (var kp in fieldBindings)
        {
            var fs = kp.Key;
            var fb = kp.Value;

            if (fb != null)
            {

                var fv = fs.CreateObject<IValue>();

                // Fields that match the key id take their value from cc; all other fields take it
                // from the record's values.
                if (fs.Code.Any(new[] { StringTableLoader.GetString(16533) }))
                {
                    cc.Property2(fs.Code.ID).CopyTo(fv);
                }
                else
                {
                    fb.ReadValue(fv);
                }

                fv.CopyTo(fr.Property2(fb.ID));
            }
        }

        return fr;
    }

    public bool HasData
    {
        get { return values != null; }
    }

    /// <summary>
    /// An existing values array is kept, so repeated calls do not lose loaded data.
    /// </summary>
    internal void EnsureData()
    {
        do
        {
            if (values != null) break;

            values = new CurrencyExchangeRepository.Record2();
        }
        while (false);
    }

    public Func<CurrencyExchangeRepository> Creator
    {
        get { return creator; }
        set { creator = value; }
    }

    internal CurrencyExchangeRepository Crud
    {
        get
        {
            do
            {
                if (crud != null) break;

                crud = Creator();
            }
            while (false);

            return crud;
        }
    }

    internal SecureRecordBase.ColumnBinding BindField(MxFieldSchema ds, IScope cs)
    {
        return CreateFieldBinding(ds, cs);
    }

    /// <summary>
    /// The repository resolves the binding type; a null result leaves the field unbound, and both
    /// BindFields branches skip it.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateFieldBinding(MxFieldSchema ds, IScope cs)
    {
        var a = Crud.ResolveFieldType(ds, cs);

        do
        {
            if (a == null) break;

            // The getter and setter close over this record, so the binding reads and writes this
            // record's values array.
            a.Getter = GetValue;

            a.Setter = SetValue;
        }
        while (false);

        return a;
    }

    internal object GetValue(int v)
    {
        return values[v];
    }

    internal void SetValue(int s, object v)
    {
        values[s] = v;
    }
}
