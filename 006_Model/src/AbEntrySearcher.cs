/*
 * Runs the search through an inner IAbEntrySearcher taken from the access context and leaves
 * paging and error reporting to it. Each entry the inner searcher yields is then loaded in full by
 * an ObjectWriter before it is returned. Until a Read call succeeds there is no inner searcher, so
 * enumeration yields nothing and paging is reported as unsupported. Read also stores the caller's
 * scope and options, and every later LoadEntry reuses them.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;

class AbEntrySearcher : AccessBase,
    IAbEntrySearcher
{
    protected ISecContext SecurityContext;

    protected IScope Scope;

    protected IAbEntrySearcher Searcher;

    protected ObjectWriter EntryLoader;

    protected ReadOption ReadOptions;

    public ErrorCode LastErrorCode
    {
        get
        {
            // With no inner searcher yet, this reports Unknown2 rather than throwing.
            if (Searcher == null)
                return ErrorCode.Unknown2;
            return Searcher.LastErrorCode;
        }
    }

    public AbEntrySearcher(IAccessContext c,
        Action<IAbEntrySearcher> initializer = null)
        : base(c)
    {
        // The initializer runs after the base constructor, so it can configure the fully built
        // instance, for example through SetSecurity.
        if (initializer == null)
            return;
        initializer(this);
    }

    public void SetSecurity(ISecContext ctx)
    {
        SecurityContext = ctx;
    }

    public void SetCache(IAbEntryObjectCache<IAbEntryObject> cache)
    {
    }

    /// <summary>
    /// Read entry objects with simple select options (QUERY PAGING)
    /// </summary>
    /// <param name="schema"></param>
    /// <param name="scope"></param>
    /// <param name="q"></param>
    /// <param name="top"></param>
    /// <returns></returns>
    public bool Read(AbEntrySchema schema,
        IScope scope,
        Clause q,
        int top)
    {
        // The row limit is wrapped into a ReadOption and forwarded to the overload below.
        return Read(schema, scope, q, new ReadOption(top));
    }

    /// <summary>
    /// Read entry objects with simple select options (PAGING with Parameters)
    /// </summary>
    /// <param name="schema"></param>
    /// <param name="scope"></param>
    /// <param name="q"></param>
    /// <param name="options"></param>
    /// <returns></returns>
    public bool Read(AbEntrySchema schema,
        IScope scope,
        Clause q,
        ReadOption options)
    {
        this.Searcher = Context.CreateAccess
            <IAbEntrySearcher>(null, "A1 AB.AB");
        // The inner search always runs under Scope("AB", "A1"). The caller's scope is only used
        // afterwards to bind loader fields and build the result objects. On failure Searcher is
        // already replaced, but Scope, ReadOptions and EntryLoader keep any earlier values.
        if (!Searcher.Read(schema, new Scope("AB", "A1"), q, options))
            return false;

        this.Scope = scope;
        this.ReadOptions = options;

        // These factories create the sub-readers the loader uses. Only the main creator gets
        // search mode and the caller's DefaultMode.
        EntryLoader = new ObjectWriter(Context, schema)
        {
            Creator = () =>
            {
                return new EntityCrud(Context, true)
                {
                    SearchMode = true,
                    DefaultMode =
                        options.DefaultMode
                };
            },
            UdfCreator = () =>
            {
                return new ClientCodeTable(Context, true);
            },
            ArCreator = () =>
            {
                return new RecordSharingStore(Context);
            },
            PartnerCreator = () =>
            {
                return new ActivityDataAccess(Context, true);
            },
            AddressCreator = () =>
            {
                return new EntityCrud(Context, false);
            }
        };

        // The loader's fields are bound once here, after Scope is assigned, and then reused for
        // every entry.
        EntryLoader.BindFields(Scope);

        return true;
    }


    /// <summary>
    /// Supporting Right Paging
    /// </summary>
    /// <returns></returns>
    public override bool IsPagingSupported()
    {
        if (Searcher == null)
            return false;
        return Searcher.IsPagingSupported();
    }

    /// <summary>
    /// Supporting Paging
    /// </summary>
    /// <param name="options"></param>
    /// <returns></returns>
    public override string GetNextPageKey(ReadOption options)
    {
        if (Searcher == null)
            return null;

        return Searcher.GetNextPageKey(options);
    }


    /// <summary>
    /// Iterating the selected entries
    /// </summary>
    /// <returns></returns>
    public IEnumerator<IAbEntryObject> GetEnumerator()
    {
        // Entries are loaded lazily, one per MoveNext. An item is null when its full load fails.
        if (Searcher != null)
            foreach (var i in Searcher)
            {
                yield return this.LoadEntry(i);
            }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Processing the entry
    /// </summary>
    /// <param name="entry"></param>
    /// <returns></returns>
    protected IAbEntryObject LoadEntry(IAbEntryObject entry)
    {
        // Clear Tables in reader
        EntryLoader.Clear();

        // The single loader is shared by all entries, so it is cleared first to drop the previous
        // entry's tables. A failed load returns null instead of throwing.
        if (!EntryLoader.LoadEntry(
            Connection, null, entry.Key, ReadOptions)) return null;

        return EntryLoader.ToEntryObject(
            entry, Scope, ReadOptions);
    }


    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Both checks are needed because Read may never have run, or may have failed before
            // the loader was created.
            if(EntryLoader != null)
                EntryLoader.Dispose();

            if(Searcher != null)
                Searcher.Dispose();
        }
        base.Dispose(disposing);
    }
}
