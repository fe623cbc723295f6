using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;
using System.Linq;

internal class DocumentAccessBase : FieldMapper
{
    /// <summary>
    /// Created on demand by Access and reused after that; Dispose disposes it and sets it back to
    /// null.
    /// </summary>
    protected DocumentAccess documentAccess;

    public DocumentAccessBase(AccessContext c)
      : base(c)
    {
    }

    /// <summary>
    /// The DocumentRecordObject constructor already takes the key and the owner and read-access
    /// values from c, so this call only has to fill the fields named in the scope.
    /// </summary>
    protected IDocumentObject ToDocumentObject(Document c, DocumentSchema d, IScope e)
    {
        DocumentObject documentObject = new DocumentRecordObject(d, c);
        return this.CopyDocumentToObject(c, e, (IDocumentObject)documentObject);
    }

    /// <summary>
    /// For each scope name except one fixed string-table name, looks up the field schema on e and
    /// copies the matching source field into e's property. A name whose schema matches no branch is
    /// left as it was. Returns the same e that was passed in.
    /// </summary>
    protected IDocumentObject CopyDocumentToObject(Document c, IScope d, IDocumentObject e)
    {
        foreach (string index1 in d.GetScope())
        {
            if (index1 != StringTableLoader.GetString(16533))
            {
                MxFieldSchema mxFieldSchema1 = e.Schema[index1];
                MxFieldSchema mxFieldSchema2 = mxFieldSchema1;
                // This test runs before the type checks, so a field whose Code matches this value
                // is read from one fixed named source field even when it is a StringSchema, and
                // not from its own Code.MaxID field.
                if (mxFieldSchema2.Code.Any(new string[] { StringTableLoader.GetString(16462) }))
                {
                    this.CopyStringField((MxString)((MxAbObject)c).FieldList[StringTableLoader.GetString(18395)], ((IMultiValue)e).Property<StringValue>(index1));
                }
                else
                {
                    if (mxFieldSchema2 is StringSchema)
                    {
                        // Ordinary typed fields are read from the source entry keyed by the
                        // schema's Code.MaxID.
                        base.CopyStringField((MxString)((MxAbObject)c).FieldList[mxFieldSchema2.Code.MaxID], ((IMultiValue)e).Property<StringValue>(index1));
                        continue;
                    }
                    if (mxFieldSchema2 is DateTimeSchema)
                    {
                        this.CopyFieldToDateTime((MxDateTime)((MxAbObject)c).FieldList[mxFieldSchema2.Code.MaxID], ((IMultiValue)e).Property<DateTimeField>(index1));
                        continue;
                    }
                    if (mxFieldSchema2 is UidKeySchema)
                    {
                        this.ParseUidFromString((MxString)((MxAbObject)c).FieldList[mxFieldSchema2.Code.MaxID], true, ((IMultiValue)e).Property<UidKey>(index1));
                        continue;
                    }
                    if (mxFieldSchema2 is IntegerSchema)
                    {
                        // The integer copy also receives the property's own scope from d.
                        this.CopyIntegerField((MxInteger)((MxAbObject)c).FieldList[mxFieldSchema2.Code.MaxID], ((IMultiValue)e).Property<IntegerField>(index1), d.GetPropertyScope(index1));
                        continue;
                    }
                    if (mxFieldSchema2 is SecAccess2LvlSchema)
                    {
                        // Two-level access is built from the document's Owner and ReadAccess
                        // values, not from a field-list entry.
                        this.ApplySecAccess2Lvl(c.Owner, c.ReadAccess, ((IMultiValue)e).Property<ISecAccess2Lvl>(index1));
                        continue;
                    }
                    if (mxFieldSchema2 is MutableSchema)
                    {
                        // Mutable values always come from one fixed named source field, whatever
                        // the schema's code is.
                        this.AssignStringToMutable((MxString)((MxAbObject)c).FieldList[StringTableLoader.GetString(16529)], ((IMultiValue)e).Property<Mutable>(index1));
                        continue;
                    }
                    else if (mxFieldSchema2 is SecStatus2LvlSchema)
                    {
                        ((IMultiValue)e).Property<SecStatus2LvlField>(index1).Update((ISecHandler2Lvl)this.accessContext.Security.DocumentSecHandler, c.GetSecDescriptor(), d.GetPropertyScope(index1));
                        continue;
                    }
                }
            }
        }
        return e;
    }

    /// <summary>
    /// Both a missing field and a field flagged as null give the target an empty string, so this
    /// method never writes null into d.
    /// </summary>
    protected void CopyStringField(MxString c, IStringValue d)
    {
        MxString mxString1 = c;
        if (mxString1 != null && !((MxField)c).IsNull)
            d.Value = c.Value;
        else
            d.Value = "";
    }

    /// <summary>
    /// Only string, date-time, UID key, integer and two-level access schemas are written back;
    /// mutable and security-status properties are skipped. Access keys go into two fixed named
    /// fields instead of a field keyed by Code.MaxID. Returns e.
    /// </summary>
    protected Document CopyObjectToDocument(IDocumentObject c, IScope d, Document e)
    {
        foreach (string index1 in d.GetScope())
        {
            if (index1 != StringTableLoader.GetString(16533))
            {
                MxFieldSchema mxFieldSchema1 = c.Schema[index1];
                MxFieldSchema mxFieldSchema2 = mxFieldSchema1;
                if (mxFieldSchema2 is StringSchema)
                {
                    this.CopyStringValue(((IMultiValue)c).Property<StringValue>(index1), (MxString)((MxAbObject)e).FieldList[mxFieldSchema2.Code.MaxID]);
                    continue;
                }
                if (mxFieldSchema2 is DateTimeSchema)
                {
                    this.CopyDateTimeToField(((IMultiValue)c).Property<DateTimeField>(index1), (MxDateTime)((MxAbObject)e).FieldList[mxFieldSchema2.Code.MaxID]);
                    continue;
                }
                if (mxFieldSchema2 is UidKeySchema)
                {
                    this.CopyUidToString(((IMultiValue)c).Property<UidKey>(index1), (MxString)((MxAbObject)e).FieldList[mxFieldSchema2.Code.MaxID], true);
                    continue;
                }
                if (mxFieldSchema2 is IntegerSchema)
                    this.CopyIntegerValue(((IMultiValue)c).Property<IntegerField>(index1), (MxInteger)((MxAbObject)e).FieldList[mxFieldSchema2.Code.MaxID]);
                else if (mxFieldSchema2 is SecAccess2LvlSchema)
                    this.CopySecAccessKeys(((IMultiValue)c).Property<SecAccess2LvlObject>(index1), (MxString)((MxAbObject)e).FieldList[StringTableLoader.GetString(29435)], (MxString)((MxAbObject)e).FieldList[StringTableLoader.GetString(32933)]);
            }
        }
        return e;
    }

    /// <summary>
    /// Setting the field to null after disposing means a second Dispose call will not dispose the
    /// same access twice.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            DocumentAccess documentAccess1;
            if ((documentAccess1 = this.documentAccess) != null)
            {
                ((MxAccess)documentAccess1).Dispose();
                this.documentAccess = (DocumentAccess)null;
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Returns the cached access, or creates one from the context's data source and login string
    /// and caches it.
    /// </summary>
    protected DocumentAccess Access
    {
        get
        {
            DocumentAccess documentAccess1;
            if ((documentAccess1 = this.documentAccess) != null)
                return documentAccess1;
            return this.documentAccess = this.accessContext.ValrariaData.CreateDocumentAccess(this.accessContext.LoginString);
        }
    }

    /// <summary>
    /// Record object tied to a data-layer Document: it throws InvalidKeyException when the document
    /// key does not parse, and it copies the owner and read-access values as they are.
    /// </summary>
    protected class DocumentRecordObject : DocumentObject
    {
        public DocumentRecordObject(DocumentSchema c, Valraria.Data.Document d)
          : base(c)
        {
            if (!this.Key.TryParse(((Valraria.Data.MxObject)d).Key))
                throw new InvalidKeyException();
            this.fullAccess = d.Owner.Value;
            this.readAccess = d.ReadAccess.Value;
        }
    }
}
