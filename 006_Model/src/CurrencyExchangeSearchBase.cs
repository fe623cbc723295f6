/*
 * Holds the schema, scope and field bindings that a search records, and turns a data row into a
 * CurrencyExchangeObject. With no scope only the key is read from column 0. With a scope each
 * binding reads its columns through the record's indexer into the matching property.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Data;

class CurrencyExchangeSearchBase : AccessBase
{
    protected CurrencyExchangeSchema schemaRef;
    protected IScope scope;

    protected List<SecureRecordBase.ColumnBinding> fields;

    public CurrencyExchangeSearchBase(Valraria.Model.IAccessContext c)
        : base(c)
    {
        // The schema comes from the context at first; Read replaces it with the schema passed in.
        schemaRef = Valraria.Model.ModelHelpers.GetSchema<CurrencyExchangeSchema>(c);
    }

    public CurrencyExchangeObject CreateFromRecord(IDataRecord dr)
    {
        var ssr = schemaRef.CreateObject<CurrencyExchangeObject>();

        if (scope == null)
        {
            ssr.Key.Assign(SecureRecordBase.DataColumn.ToInt32Value(dr[0], default(int?)));
        }
        else
        {
            BindFieldValues((i) => dr[i], scope, ssr);
        }

        return ssr;
    }

    public void BindFieldValues(Func<int, object> kl, IScope cs, CurrencyExchangeObject fw)
    {
        // fields must already be set by Read; this loop does not check for null.
        foreach (var fx in fields)
        {
            fx.ReadInto(kl, fw[fx.ID]);
        }

        return;
    }
}
