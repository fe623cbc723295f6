/*
 * Creates, reads, updates and deletes currency exchange rows keyed by ExchangeRateUID. Each write
 * takes a process lock named after the class, then opens a transaction on the shared Connection
 * and commits only after the record or statement has been saved or run. Read builds a select
 * through the CurrencyExchangeSchema2 builder and keeps the field bindings in fields. FillObject
 * then uses those bindings to copy reader columns into the object.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class CurrencyExchangeAccess : CurrencyExchangeSearchBase, ICurrencyExchangeAccess
{
    public CurrencyExchangeAccess(IAccessContext c, System.Action<ICurrencyExchangeAccess> d = null)
        : base(c)
    {
        if (d != null)
            d(this);
    }

    public bool Create(ICurrencyExchangeObject o, IScope scope, CurrencyExchangeOption option)
    {
        if (o == null)
            throw new ObjectNotFoundException("o", ErrorCode.InvalidParameter);

        // The lock is taken before the transaction. Because using blocks dispose in reverse order,
        // the lock is released after the transaction ends.
        using (new AccessBase.ProcessLock(Connection, this.GetType().FullName))
        using (var trans = Connection.BeginTransaction())
        using (CurrencyExchangeRecord save = new CurrencyExchangeRecord(Context, o.Schema) { Creator = () => new CurrencyExchangeRepository(Context) })
        {
            // Fields are bound before InitializeNew and LoadFromObject so the record knows which
            // columns to fill. The generated key is copied back to o only after the commit.
            save.BindFields(o);
            save.InitializeNew(trans);
            save.LoadFromObject(o);
            save.Save(trans, null);

            trans.Commit();

            o.Key.Assign(save.Key);
        }

        if (option != null && option.ReadAfterSave)
        {
            // The re-read happens only when the option asks for it and the scope check on
            // ExchangeRateUID returns false. The object is cleared first so its values come from
            // the stored row.
            if (!Valraria.Model.Scope.HasLessOrAll(scope, new string[] { "ExchangeRateUID" }))
            {
                var key = o.Schema["ExchangeRateUID"].CreateObject<CurrencyExchangeKey>(k => k.Assign(o.Key));
                o.Clear();
                Read(o, scope, key);
            }
        }

        return true;
    }

    public bool Read(ICurrencyExchangeObject o, IScope scope, CurrencyExchangeKey key)
    {
        using (var comm = Connection.CreateCommand())
        {
            string query;
            var sqlb = new System.Text.StringBuilder(1024);
            var qctx = new CurrencyExchangeSchema2(Context, comm, StringTableLoader.GetString(87461)) { SearchMode = true };
            qctx.OnBeforeBuild(true);
            // FillObject reads this field list, so it must be built here before any row is filled.
            fields = qctx.BuildMultiValueProperties(o.Schema, scope);

            query = qctx.ToSql(new Valraria.Model.Query.MxInt32KeyClause("UID", o.Schema["ExchangeRateUID"] as KeySchema, key));

            qctx.AppendSelect(sqlb);
            qctx.AppendTableHeader(sqlb);
            qctx.AppendBlock2(sqlb, query);
            comm.CommandText = sqlb.ToString();

            using (var reader = comm.ExecuteReader())
            {
                // Only the first row is copied. When no row matches, the object keeps its current
                // values and true is still returned.
                if (reader.HasRows && reader.Read())
                    FillObject(i => reader[i], scope, o);
            }
        }
        return true;
    }

    public bool Update(ICurrencyExchangeObject o, IScope scope, CurrencyExchangeOption option)
    {
        if (o == null)
            throw new ObjectNotFoundException("o", ErrorCode.InvalidParameter);

        if (!o.Key.HasValue)
            throw new InvalidKeyException(o.Schema);


        CurrencyExchangeRecord previous = null;


        using (new AccessBase.ProcessLock(Connection, this.GetType().FullName))
        using (var trans = Connection.BeginTransaction())
        using (CurrencyExchangeRecord save = new CurrencyExchangeRecord(Context, o.Schema) { Creator = () => new CurrencyExchangeRepository(Context) })
        {
            save.BindFields(o);
            // The stored row is loaded first and merged into previous, so Save receives the old
            // values alongside the new ones. If no row matches the key, nothing is saved and the
            // transaction is disposed without a commit, yet the method still returns true.
            if (save.LoadByKey(trans.Connection, trans, o.Key, new ReadOption(1)))
            {
                previous = new CurrencyExchangeRecord(Context, o.Schema);
                save.MergeInto(previous);
                save.LoadFromObject(o);
                save.Save(trans, previous);
                trans.Commit();
            }
        }

        if (option != null && option.ReadAfterSave)
        {
            if (!Valraria.Model.Scope.HasLessOrAll(scope, new string[] { "ExchangeRateUID" }))
            {
                var key = o.Schema["ExchangeRateUID"].CreateObject<CurrencyExchangeKey>(k => k.Assign(o.Key));
                o.Clear();
                Read(o, scope, key);
            }
        }
        return true;
    }

    public void Delete(ICurrencyExchangeObject o)
    {
        if (o == null)
            throw new Valraria.Model.ObjectNotFoundException("o", ErrorCode.InvalidParameter);

        if (!o.Key.HasValue)
            throw new InvalidKeyException(o.Schema);

        using (new AccessBase.ProcessLock(Connection, this.GetType().FullName))
        using (var trans = Connection.BeginTransaction())
        {
            using (CurrencyExchangeRecord del = new CurrencyExchangeRecord(Context, o.Schema) { Creator = CreateDeleter })
            {
                // The record is loaded by key inside the same transaction, before the statement
                // runs.
                del.EnsureData();
                del.LoadByKey(trans.Connection, trans, o.Key, new ReadOption(1));
            }

            using (var comm = new SqlCommand("", trans.Connection, trans))
            {
                var sqlb = new System.Text.StringBuilder(1024);
                var qctx = new CurrencyExchangeSchema2(Context, comm, StringTableLoader.GetString(87461));
                qctx.AppendAlias(sqlb);
                qctx.AppendTableHeader(sqlb);
                // The statement is built from the table alias, the table header and a condition
                // matching UID to the object's key. It is committed only after it has executed.
                qctx.AppendBlock2(sqlb, qctx.ToSql(new Valraria.Model.Query.MxInt32KeyClause("UID", o.Schema["ExchangeRateUID"] as KeySchema, o.Key)));
                comm.CommandText = sqlb.ToString();
                comm.ExecuteNonQuery();
                trans.Commit();
            }
        }
    }

    public void FillObject(Func<int, object> read, IScope scope, ICurrencyExchangeObject o)
    {
        foreach (var f in fields)
            f.ReadInto(read, o[f.ID]);
    }

    CurrencyExchangeRepository CreateDeleter()
    {
        return new CurrencyExchangeRepository(Context);
    }

}
