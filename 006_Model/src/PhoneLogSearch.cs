/*
 * Wraps an inner searcher that finds matching phone-log keys and turns each hit into a full object
 * by reading that row. Read has to succeed first: it creates the inner searcher, queries it with a
 * one-code scope and builds a single shared PhoneLogRecord whose field map follows the caller's
 * scope. Enumeration reuses that record for every item, clearing it and reading the row by key
 * before building the result. Until Read sets the inner searcher, paging reports false or null and
 * enumeration yields nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class PhoneLogSearch : AccessBase, IPhoneLogSearcher, ISearcher<IPhoneLogObject>, IAccess, IDisposable, IEnumerable<IPhoneLogObject>, IEnumerable
{
    protected ISecContext SecurityContext;
    protected IScope Scope;
    protected IPhoneLogSearcher Searcher;
    protected PhoneLogRecord Record;
    protected ReadOption ReadOptions;

    public ErrorCode LastErrorCode
    {
        get
        {
            // Before Read there is no inner searcher, so a fixed code is reported in place of its
            // error.
            if (Searcher == null)
                return ErrorCode.Unknown2;
            return Searcher.LastErrorCode;
        }
    }

    public PhoneLogSearch(IAccessContext context, Action<IPhoneLogSearcher> initialize) : base(context)
    {
        if (initialize != null)
            initialize.Invoke(this);
    }

    public void SetSecurityContext(ISecContext context)
    {
        SecurityContext = context;
    }

    public bool Read(PhoneLogSchema schema, IScope scope, Clause q, int top)
    {
        return Read(schema, scope, q, new ReadOption(top));
    }

    public bool Read(PhoneLogSchema schema, IScope scope, Clause q, ReadOption options)
    {
        this.Searcher = Context.CreateAccess<IPhoneLogSearcher>(null, StringTableLoader.GetString(999));
        // The inner search is given a scope with only one fixed code; on failure the scope,
        // options and record keep their previous values.
        if (!Searcher.Read(schema, new Valraria.Model.Scope(StringTableLoader.GetString(16533)), q, options))
            return false;
        Scope = scope;
        ReadOptions = options;
        Record = new PhoneLogRecord(Context, schema)
        {
            Creator = () => new PhoneLogList(Context, true) { SearchMode = true, DefaultMode = options.DefaultMode }
        };
        Record.BuildFieldMap(scope);
        return true;
    }

    public override bool IsPagingSupported()
    {
        if (Searcher == null)
            return false;
        return Searcher.IsPagingSupported();
    }

    public override string GetNextPageKey(ReadOption options)
    {
        if (Searcher == null)
            return null;
        return Searcher.GetNextPageKey(options);
    }

    public IEnumerator<IPhoneLogObject> GetEnumerator()
    {
        if (Searcher == null)
            yield break;
        foreach (IPhoneLogObject item in Searcher)
            yield return LoadObject(item);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    internal IPhoneLogObject LoadObject(IPhoneLogObject source)
    {
        PhoneLogRecord record = Record;
        // One record is reused for every item. An item whose row is not found comes back as null
        // rather than being skipped.
        record.Clear();
        if (Record.TryReadRow(Connection, null, source.Key, ReadOptions))
            return Record.BuildPhoneLogObject(source, Scope, ReadOptions);
        return null;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            PhoneLogRecord record = Record;
            if (record != null)
                Record.Dispose();
            if (Searcher != null)
                Searcher.Dispose();
        }
        base.Dispose(disposing);
    }
}
