/*
 * Searches territories in two steps: Read compiles the clause into search text, reads a capped
 * list from the data layer and caches it with the schema and scope, and the enumerator later loads
 * each cached territory into an object with that schema and scope. Read must therefore come before
 * enumeration, and a new Read replaces the cache. Paging is not offered.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

/// <summary>
/// Provides a search conduit.
/// </summary>
partial class TerritorySearcher2 : TerritoryAccessBase2, ITerritorySearcher
{
    /// <summary>
    /// Error code.
    /// </summary>
    private ErrorCode _lastErrorCode;


    /// <summary>
    /// Returns the error code returned from the last operation.
    /// </summary>
    public ErrorCode LastErrorCode
    {
        get
        {
            return _lastErrorCode;
        }
        protected set
        {
            _lastErrorCode = value;
        }
    }



    /// <summary>
    /// C'tor
    /// </summary>
    public TerritorySearcher2(AccessContext c,
        Action<TerritorySearcher2> d = null)
        : base(c)
    {
        LastErrorCode = ErrorCode.Unknown2;
        if (d != null) d(this);
    }




    #region ITerritorySearcher Members

    /// <summary>The territories found by the last read, and the schema and scope to load them with.</summary>
    protected TerritoryList Found;
    protected TerritorySchema FoundSchema;
    protected IScope FoundScope;

    public bool Read(TerritorySchema schema, IScope scope, Clause q, int maxRecords)
    {
        // The int overload wraps its limit in a ReadOption so both paths share one body.
        return Read(schema, scope, q, new ReadOption(maxRecords));
    }

    public bool Read(TerritorySchema schema, IScope scope, Clause q, ReadOption options)
    {
        // Stays Unknown if the data-layer read throws, since Ok is set only after it succeeds.
        LastErrorCode = ErrorCode.Unknown;
        // A null clause passes empty search text.
        string search = q == null ? "" : new TerritoryQueryHandler(accessContext, dateTimeContext).Do(q);
        try
        {
            Found = DataAccessor.ReadList(search, options.Top);
        }
        catch (Exception x)
        {
            throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, schema, x);
        }
        FoundSchema = schema;
        FoundScope = scope;
        LastErrorCode = ErrorCode.Ok;
        // Ok with false means the read worked but matched nothing.
        return Found != null && Found.Count > 0;
    }

    public IEnumerator<ITerritoryObject> GetEnumerator()
    {
        // Before any Read, enumeration yields nothing.
        if (Found == null) yield break;
        // Objects are built on each pass, so enumerating twice gives new instances; a territory
        // key that does not parse throws InvalidKeyException.
        foreach (Territory t in Found)
            yield return LoadTerritoryObject(t, FoundSchema, FoundScope);
    }


    public bool IsPagingSupported()
    {
        return false;
    }


    public string GetNextPageKey(ReadOption options)
    {
        return null;
    }


    #endregion
    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }


    #endregion
    #region Disposable Members


    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }


    #endregion
}
