/*
 * Keeps a list of currency-exchange rows that a clause selects within a transaction. The caller
 * can overwrite bound fields in every row from a document object, or delete all of the rows. A
 * repository is created on first use from the supplied factory and kept for later calls.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Data;

class CurrencyExchangeSet : MxDisposable
{
    private CurrencyExchangeSchema schema;

    protected CurrencyExchangeRepository crudCache;
    protected Func<CurrencyExchangeRepository> creator;

    public CurrencyExchangeSchema Schema
    {
        get { return schema; }
        protected set { schema = value; }
    }

    /// <summary>
    /// True once LoadRows has added at least one row.
    /// </summary>
    public bool HasCurrencyExchangeData
    {
        get { return rows.Count > 0; }
    }

    protected List<CurrencyExchangeRepository.Record2> rows = new List<CurrencyExchangeRepository.Record2>();

    public CurrencyExchangeSet(CurrencyExchangeSchema schema, Func<CurrencyExchangeRepository> cc)
    {
        Schema = schema;

        creator = cc;
    }

    public bool LoadRows(SqlTransaction st, Clause cc)
    {
        using (var sx = new SqlCommand("", st.Connection, st))
        {
            // The repository runs its queries through this command, which is tied to the caller's
            // transaction.
            CurrencyExchangeCrud.UseCommand(sx);

            foreach (var a in CurrencyExchangeCrud.EnumerateRecords(cc))
            {
                // Rows are added to the list without clearing it first, so loading twice keeps
                // both sets of rows.
                rows.Add(a);
            }
        }

        return true;
    }


    /// <summary>
    /// Changes only the rows held in memory; nothing is written to the database here, and the
    /// method returns true even when there are no rows.
    /// </summary>
    public bool ApplyFieldValues(IDocumentObject rc, IScope cs, SqlTransaction st)
    {
        do
        {
            if (!HasCurrencyExchangeData) break;

            var al = CurrencyExchangeCrud.BuildMultiValueProperties(Schema, cs);

            foreach (var wq in rows)
            {
                foreach (var a in al)
                {
                    // Each row gets the same values from rc, field by field, through the binding's
                    // write callback.
                    a.WriteFrom((f, v) =>
                    {
                        wq[f] = v;

                    }, ((IMultiValue)rc).Property<IValue>(a.ID));
                }
            };

        } while (false);


        return true;
    }

    public bool DeleteIfAny(SqlTransaction st)
    {
        do
        {
            // With no loaded rows no command is built and the method still returns true.
            if (!HasCurrencyExchangeData) break;

            DeleteRows(st);

        } while (false);

        return true;
    }

    /// <summary>
    /// Builds the delete command once, then deletes each loaded row by its record id within the
    /// same transaction.
    /// </summary>
    public void DeleteRows(SqlTransaction st)
    {
        using (var sx = new SqlCommand("", st.Connection, st))
        {
            var wq = CurrencyExchangeCrud;

            var ab = sx;

            wq.UseCommand(ab);

            do
            {
                CurrencyExchangeCrud.BuildDeleteCommand();

                break;
            }
            while (true);

            foreach (var n in rows)
            {
                var sno = Convert.ToInt32(n.DataMachineId);

                do
                {
                    var sp = Convert.ToInt32(n.SequenceNumber);

                    break;
                }
                while (true);

                // Each delete uses the command that BuildDeleteCommand prepared above and runs
                // inside the caller's transaction.
                CurrencyExchangeCrud.DeleteRecord(n);
            }

        } //using
    } //delete

    /// <summary>
    /// The factory is called once, the first time this property is read, and the result is reused
    /// after that.
    /// </summary>
    public CurrencyExchangeRepository CurrencyExchangeCrud
    {
        get
        {
            do
            {
                if (crudCache != null) break;

                crudCache = creator();
            }
            while (false);

            return crudCache;
        }
    }


} //class
