/*
 * Maps document objects to and from records in the data layer, by key, and enforces per-document
 * read and update permissions. Create validates the object, inserts a new record and can attach
 * binary data taken from SQL upload storage. Update depends on LoadReadableDocument to fill the
 * shared currentDocument field before it is changed and written back. Data-layer failures are
 * wrapped in exceptions that carry the object's schema, and each successful write copies the
 * stored record back into the object.
 */
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using System;
using MxException = Valraria.Model.MxException;
using MxKey = Valraria.Model.MxKey;

internal class DocumentAccessor : DocumentAccessBase, IDocumentAccess, IAccess, IDisposable
{
    /// <summary>
    /// Set only by LoadReadableDocument when it returns true, and then read and written by Update.
    /// </summary>
    protected Document currentDocument;

    /// <summary>
    /// The callback runs after the base constructor, so it gets a fully built accessor; when it is
    /// null, nothing more is done.
    /// </summary>
    public DocumentAccessor(AccessContext c, Action<IDocumentAccess> d)
      : base(c)
    {
        if (d == null)
            return;
        d((IDocumentAccess)this);
    }

    /// <summary>
    /// Any exception raised while reading or converting becomes ObjectNotFoundException, while an
    /// empty result returns null. When several records match the key, the first one is used.
    /// </summary>
    public IDocumentObject ReadById(DocumentKey key, DocumentSchema schema, IScope scope)
    {
        try
        {
            DocumentList documentList2 = this.Access.ReadList(MxSearchString.MakeKEY(key.Value));
            if (documentList2 == null)
                return (IDocumentObject)null;
            if (((System.Collections.CollectionBase)documentList2).Count == 0)
            {
                return (IDocumentObject)null;
            }
            return this.ToDocumentObject(documentList2[0], schema, scope);
        }
        catch (Exception)
        {
            throw new ObjectNotFoundException((MxFieldSchema)schema, (MxKey)key);
        }
    }

    /// <summary>
    /// A missing record gives ObjectNotFound, but a thrown exception becomes
    /// ObjectNotFoundException instead of an error code.
    /// </summary>
    public ErrorCode Read(IDocumentObject o, DocumentKey key, IScope scope)
    {
        try
        {
            DocumentList documentList2 = this.Access.ReadList(MxSearchString.MakeKEY(key.Value));
            if (documentList2 == null)
            {
                return ErrorCode.ObjectNotFound;
            }
            if (((System.Collections.CollectionBase)documentList2).Count == 0)
            {
                return ErrorCode.ObjectNotFound;
            }
            // The key is parsed before the fields are copied, so the object carries the requested
            // key even if the copy later throws.
            o.Key.TryParse(key.Value);
            this.CopyDocumentToObject(documentList2[0], scope, o);
        }
        catch (Exception)
        {
            throw new ObjectNotFoundException((MxFieldSchema)o.Schema, (MxKey)key);
        }
        return ErrorCode.Ok;
    }

    public IDocumentObject ReadDefault(UidKey key, DocumentSchema sch, IScope scope)
    {
        return (IDocumentObject)null;
    }

    public void Create(IDocumentObject o, IScope scope, DocumentAccessOptions options)
    {
        string paramName = (string)null;
        if (!o.Schema.Validate(o, ref paramName))
            throw new ObjectValidationException(ErrorCode.CreateValidationFail, StringTableLoader.GetString(26858), paramName);
        // The new record is built under the parent key taken from the object, and its fields come
        // from the object before the insert.
        Document document1 = new Document(this.GetParentKey(o as DocumentObject, StringTableLoader.GetString(16529), StringTableLoader.GetString(29348)));
        this.CopyObjectToDocument(o, scope, document1);
        try
        {
            DocumentAccess documentAccess1 = this.Access;
            Document document2 = document1;
            documentAccess1.Insert(document2);
            // Binary data is attached only after Insert, because SetData needs the key of the
            // record that was just inserted.
            if (((IMultiValue)o).Property<StringValue>(StringTableLoader.GetString(53362)).HasValue)
            {
                if (((IMultiValue)o).Property<StringValue>(StringTableLoader.GetString(17891)).HasValue && ((IMultiValue)o).Property<StringValue>(StringTableLoader.GetString(53334)).HasValue)
                {
                    // The record id is the two property values joined with no separator, so "A"
                    // and "17" give "A17".
                    string recordId = ((IMultiValue)o).Property<StringValue>(StringTableLoader.GetString(17891)).Value + ((IMultiValue)o).Property<StringValue>(StringTableLoader.GetString(53334)).Value;
                    string str = ((IMultiValue)o).Property<StringValue>(StringTableLoader.GetString(53362)).Value;
                    DatabaseConnection connection = DatabaseConnection.OpenForAccessContext(this.accessContext, null);
                    try
                    {
                        System.IO.MemoryStream memoryStream1 = this.LookupBinaryFile(connection.Connection, str);
                        if (memoryStream1 != null)
                        {
                            this.Access.SetData(((Valraria.Data.MxObject)document1).Key, recordId, memoryStream1.ToArray());
                            // The stored upload is removed only after SetData succeeds and only
                            // when the options ask for cleanup.
                            if (options.BinaryFileCleanup)
                                this.DeleteBinaryFile(connection.Connection, str);
                        }
                    }
                    finally
                    {
                        // The connection is released even when the lookup or the SetData call
                        // throws.
                        if (connection != null)
                            ((IDisposable)connection).Dispose();
                    }
                }
                else
                    throw new MxException(StringTableLoader.GetString(49005));
            }
        }
        catch (Exception ex)
        {
            throw new DataLayerException(ErrorCode.CreateFailValrariaDataLayer, (MxFieldSchema)o.Schema, ex);
        }
        // The key is assigned only after a successful insert, and the object is then refreshed
        // from the stored record.
        o.Key.Assign(document1.RecordId.Value);
        this.CopyDocumentToObject(document1, scope, o);
    }

    protected void DeleteBinaryFile(System.Data.SqlClient.SqlConnection c, string d)
    {
        Valraria.Model.Access.Sql.BinaryUploadStorage.DeleteBinaryData(c, d);
    }

    /// <summary>
    /// Returns the stream when one exists and throws when it does not, so callers never see null.
    /// </summary>
    protected System.IO.MemoryStream LookupBinaryFile(System.Data.SqlClient.SqlConnection c, string d)
    {
        System.IO.MemoryStream memoryStream1 = Valraria.Model.Access.Sql.BinaryUploadStorage.LookupBinaryData(c, d);
        if (memoryStream1 != null)
            return memoryStream1;
        throw new MxException(StringTableLoader.GetString(48953));
    }

    /// <summary>
    /// Returns false both when no record matches and when the caller may not read it. Update
    /// therefore reports an unreadable document as not found.
    /// </summary>
    protected bool LoadReadableDocument(string c, IDocumentObject d)
    {
        DocumentList documentList2;
        try
        {
            documentList2 = this.Access.ReadList(MxSearchString.MakeKEY(c));
        }
        catch (Exception ex)
        {
            throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, (MxFieldSchema)d.Schema, ex);
        }
        if (documentList2 == null)
        {
            return false;
        }
        if (((System.Collections.CollectionBase)documentList2).Count == 0)
        {
            return false;
        }
        if (!this.accessContext.Security.DocumentSecHandler.CanRead(documentList2[0].GetSecDescriptor()))
            return false;
        this.currentDocument = documentList2[0];
        return true;
    }

    public void Update(IDocumentObject o, IScope scope, DocumentAccessOptions options)
    {
        string paramName = (string)null;
        if (!o.Schema.Validate(o, ref paramName))
            throw new ObjectValidationException(ErrorCode.UpdateValidationFail, (MxFieldSchema)o.Schema, paramName, (MxKey)o.Key);
        // Loading here fills currentDocument, which all of the remaining steps act on.
        if (!this.LoadReadableDocument(o.Key.Value, o))
            throw new ObjectNotFoundException((MxFieldSchema)o.Schema, (MxKey)o.Key);
        if (!this.accessContext.Security.DocumentSecHandler.CanUpdate(this.currentDocument.GetSecDescriptor()))
            throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, (MxFieldSchema)o.Schema, (MxKey)o.Key);
        this.CopyObjectToDocument(o, scope, this.currentDocument);
        // Update permission is checked a second time after the copy, because the copied values can
        // change the record's security descriptor.
        if (!this.accessContext.Security.DocumentSecHandler.CanUpdate(this.currentDocument.GetSecDescriptor()))
            throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, (MxFieldSchema)o.Schema, (MxKey)o.Key);
        try
        {
            this.Access.Update(this.currentDocument);
        }
        catch (Exception ex)
        {
            throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, (MxFieldSchema)o.Schema, ex);
        }
        // The object is refreshed from the updated record, so it shows the values as they were
        // stored.
        this.CopyDocumentToObject(this.currentDocument, scope, o);
    }

    public void Delete(IDocumentObject o)
    {
        try
        {
            // Only the key is passed, and any failure is wrapped together with the object's
            // schema.
            this.Access.Delete(o.Key.Value);
        }
        catch (Exception ex)
        {
            throw new DataLayerException(ErrorCode.DeleteFailValrariaDataLayer, (MxFieldSchema)o.Schema, ex);
        }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    public void Copy(IDocumentObject o, Valraria.Model.Query.Clause q)
    {
        throw new NotSupportedException();
    }
}
