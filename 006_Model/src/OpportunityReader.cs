/*
 * Finds matching opportunity records through an inner searcher, then re-loads each hit through a
 * cursor entity and returns it filtered for the caller's scope. Read must run first: it creates
 * the searcher with the stored security context, queries under a fixed opportunity scope, and only
 * on success keeps the caller's scope, options and a fresh cursor. Enumeration, paging and error
 * reporting delegate to that searcher and give empty results or defaults before Read.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using Query = Valraria.Model.Query;

internal class OpportunityReader : AccessBase, IOpportunitySearcher
{
    protected ISecContext SecurityContext;
    protected IScope Scope;
    protected IOpportunitySearcher Searcher;
    protected OpportunityEntity Cursor;
    protected ReadOption Options;



    public ErrorCode LastErrorCode
    {
        get
        {
            // Before Read creates a searcher there is no inner error to report, so a fixed code is
            // returned.
            if (null == Searcher) return ErrorCode.Unknown2;

            return Searcher.LastErrorCode;
        }
    }


    public OpportunityReader(IAccessContext c, Action<IOpportunitySearcher> init = null)
        : base(c)
    {
        if (null != init)
        {
            init(this);
        }
    }

    /// <summary>
    /// Must be set before Read, which passes this context to the searcher it creates.
    /// </summary>
    public void SetSecurity(ISecContext ctx)
    {
        SecurityContext = ctx;
    }


    public bool Read(OpportunitySchema schema, IScope scope, Query.Clause q, int top)
    {
        return Read(schema, scope, q, new ReadOption(top));
    }

    public bool Read(OpportunitySchema schema, IScope scope, Query.Clause q, ReadOption options)
    {
        Searcher = Context.CreateAccess<IOpportunitySearcher>(a =>
        {
            a.SetSecurity(SecurityContext);
        });

        // The caller's scope is not used for the search; it is applied later when each hit is
        // filtered. On failure, Scope, Options and Cursor keep their earlier values.
        if (!Searcher.Read(schema, new Valraria.Model.Scope(ScopeOption.Opportunity), q, options))
        {
            return false;
        }

        Scope = scope;
        Options = options;

        Cursor = new OpportunityEntity(Context, schema)
        {
            Creator = () => { return new CrudCommands(Context, true) { SearchMode = true, DefaultMode = options.DefaultMode }; }
           ,UdfCreator = () => { return new ClientCodeTable(Context, true); }
           ,PartnerCreator = () => { return new ActivityDataAccess(Context, true); }
        };

        Cursor.LoadFieldValues(Scope);

        return true;
    }

    public override bool IsPagingSupported()
    {
        if (null == Searcher) return false;

        return Searcher.IsPagingSupported();
    }

    public override string GetNextPageKey(ReadOption options)
    {
        if (null == Searcher) return null;

        return Searcher.GetNextPageKey(options);
    }




    public IEnumerator<IOpportunityObject> GetEnumerator()
    {
        if (null != Searcher)
        {
            foreach (var i in Searcher)
            {
                // Hits are mapped lazily, one per enumeration step.
                yield return MapOpportunity(i);
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }


    internal IOpportunityObject MapOpportunity(IOpportunityObject obj)
    {
        // One cursor is reused for every hit, so it is cleared first; a hit that fails to load
        // yields null instead of being skipped.
        Cursor.Clear();

        if (!Cursor.LoadRecord(Connection, null, obj.Key, Options)) return null;

        return Cursor.CreateFilteredObject(obj, Scope, Options);
    }


    protected override void Dispose(bool disposing)
    {
        // Cursor and searcher may still be null if Read never ran.
        if (disposing)
        {
            {
                var x = Cursor;
                if (null != x)
                {
                    x.Dispose();
                }
            }

            if (null != Searcher)
            {
                Searcher.Dispose();
            }
        }

        base.Dispose(disposing);
    }
}
