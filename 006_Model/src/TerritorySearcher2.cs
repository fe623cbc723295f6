using System;
using System.Collections;
using System.Collections.Generic;

using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;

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
        // Unknown2 marks that no search has run yet.
        LastErrorCode = ErrorCode.Unknown2;
        if (d != null) d(this);
    }




    #region ITerritorySearcher Members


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

    /// <summary>
    /// The non-generic enumerator passes on to the generic GetEnumerator, declared outside this
    /// file.
    /// </summary>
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
