/*
 * Runs a document query and lists the results as IDocumentObject. Read turns the clause into a
 * query string, fetches a DocumentList through Access, and stores the schema and scope that
 * enumeration will use. Each Document is converted only when the enumerator reaches it. Paging is
 * reported as unsupported.
 */
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections;
using System.Collections.Generic;

internal class DocumentSearcher2 : DocumentAccessBase, IDocumentSearcher, ISearcher<IDocumentObject>, IAccess, IDisposable, IEnumerable<IDocumentObject>, IEnumerable
{
    private ErrorCode lastErrorCode;
    protected DocumentList documentList;
    protected DocumentSchema schema;
    protected IScope scope;

    public ErrorCode LastErrorCode
    {
        get
        {
            return this.lastErrorCode;
        }
        protected set
        {
            this.lastErrorCode = value;
        }
    }

    /// <summary>
    /// The optional callback runs inside the constructor, before LastErrorCode is set to Unknown2.
    /// </summary>
    public DocumentSearcher2(AccessContext c, Action<IDocumentSearcher> d = null)
      : base(c)
    {
        if (d != null)
            d((IDocumentSearcher)this);
        this.LastErrorCode = ErrorCode.Unknown2;
    }

    public bool Read(DocumentSchema sch, IScope scope, Clause q, int top = 0)
    {
        return this.Read(sch, scope, q, new ReadOption(0)
        {
            Top = top
        });
    }

    /// <summary>
    /// A null clause becomes an empty query string. LastErrorCode stays Unknown unless the read
    /// succeeds. A data-layer failure is wrapped in DataLayerException and leaves the earlier list,
    /// schema and scope as they were. Returns true only if at least one document came back.
    /// </summary>
    public bool Read(DocumentSchema sch, IScope scope, Clause q, ReadOption options)
    {
        this.LastErrorCode = ErrorCode.Unknown;
        string doThis;
        if (q == null)
            doThis = "";
        else
            doThis = new DocumentQueryHandler(this.accessContext, this.dateTimeContext).Do(q);
        try
        {
            this.documentList = this.Access.ReadList(doThis, options.Top);
        }
        catch (Exception ex)
        {
            throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, (MxFieldSchema)sch, ex);
        }
        this.schema = sch;
        this.scope = scope;
        this.LastErrorCode = ErrorCode.Ok;
        return ((System.Collections.CollectionBase)this.documentList).Count > 0;
    }

    public bool IsPagingSupported()
    {
        return false;
    }

    public string GetNextPageKey(ReadOption options)
    {
        return (string)null;
    }

    /// <summary>
    /// If Read has not been called, this yields nothing; otherwise it converts each document with
    /// the schema and scope from the last successful Read.
    /// </summary>
    public IEnumerator<IDocumentObject> GetEnumerator()
    {
        if (this.documentList != null)
        {
            foreach (Document current in (System.Collections.CollectionBase)this.documentList)
                yield return this.ToDocumentObject(current, this.schema, this.scope);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    /// <summary>
    /// Reads at most two documents for the key and uses only the first. An existing c is cleared,
    /// given the new key and reused; a null c is replaced by a new record object. Returns false,
    /// leaving c untouched, when nothing matches.
    /// </summary>
    protected bool TryReadByKey(ref IDocumentObject c, string d, DocumentSchema e, IScope f)
    {
        string serialize = MxSearchString.MakeKEY(d);
        DocumentList documentList = this.Access.ReadList(serialize, 2);
        if (documentList == null || ((System.Collections.CollectionBase)documentList).Count < 1)
            return false;
        if (c != null)
        {
            c.Clear();
            c.Key.TryParse(((Valraria.Data.MxObject)documentList[0]).Key);
        }
        else
            c = (IDocumentObject)new DocumentRecordObject(e, documentList[0]);
        this.CopyDocumentToObject(documentList[0], f, c);
        return true;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }
}
