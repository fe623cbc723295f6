using System;
using System.Collections;
using System.Collections.Generic;

using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

/// <summary>
/// Provides a Task search conduit.
/// </summary>
class TaskSearcher2 : TaskMapper, ITaskSearcher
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
    /// Search results.
    /// </summary>
    protected TaskList Results;


    /// <summary>
    /// Search conditional clauses.
    /// </summary>
    protected TaskSchema Schema;


    protected IScope Scope;


    /// <summary>
    /// C'tor
    /// </summary>
    public TaskSearcher2(
        AccessContext c,
        Action<ITaskSearcher> d = null)
        : base(c)
    {
        // Unknown2 marks that no search has run yet.
        LastErrorCode = ErrorCode.Unknown2;
        if (d != null) d(this);
    }


    public bool Read(
        TaskSchema sch, 
        IScope scope, 
        Clause q, 
        ReadOption options)
    {
        // A missing options object means no limit, passed on as zero.
        return Read(sch, scope, q, options != null ? options.Top : 0);
    }


    /// <summary>
    /// Perform the search, putting the relevant information
    /// into a Task object.
    /// </summary>
    /// <param name="q">Search clauses to use.</param>
    /// <returns>Boolean</returns>
    public bool Read(
        TaskSchema sch, 
        IScope scope,
        Clause q,
        Int32 maxRecords = 0)
    {
        // The error code is set to -1 for the search in progress and becomes Ok only after the
        // read succeeds.
        Int32 count = -1;
        LastErrorCode = (ErrorCode)count;

        // Query dates are compiled using the date-time context of the schema's date field, so that
        // field must exist in the schema.
        var compiled =
            new TaskQueryHandler(
                accessContext,
                ((DateTimeSchema)sch[StringTableLoader.GetString(53437)])
                    .DateTimeContext).Do(q);

        try
        {
            Results = TaskAccessInstance.ReadList(compiled);
        }
        catch(Exception x)
        {
            throw new DataLayerException(
                ErrorCode.ReadFailValrariaDataLayer, sch, x);
        }

        // Schema and scope are stored only after a successful read; the enumerator maps results
        // with them.
        Schema = sch;
        Scope  = scope;
        LastErrorCode = ErrorCode.Ok;
        // False means no results as well as a null list; it does not signal an error.
        return Results != null && Results.Count > 0;
    }                


    public bool IsPagingSupported()
    {
        return false;
    }


    public string GetNextPageKey(ReadOption options)
    {
        return null;
    }


    /// <summary>
    /// Returns an enumerator for the search results.
    /// </summary>
    /// <returns></returns>
    public IEnumerator<ITaskObject> GetEnumerator()
    {
        // Filtering happens while enumerating, so the items yielded can be fewer than
        // Results.Count.
        if (Results != null)
        foreach(Valraria.Data.Task i in Results)
        {
            // Tasks the user may not read are skipped silently.
            if (!securityHandler.CanRead(i.GetSecDescriptor()))
                continue;

            yield return MapToTaskObject(i, Schema, Scope);
        }
    }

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
