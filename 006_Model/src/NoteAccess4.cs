/*
 * Reads, creates, updates and deletes single notes through the data layer, and runs query searches
 * over them. Every key read builds a key search string, fetches a list, uses only its first note,
 * checks read permission on it, then copies fields into the model object through scope-aware field
 * writes. Create validates, inserts a new note, then assigns the generated sequence number to the
 * model key before writing fields back. Update and Delete first call TryLoadNote, which leaves the
 * loaded note in CurrentNote for the permission check and the data-layer call that follow.
 * NoteSearcher keeps the last query result with its schema and scope and turns notes into model
 * objects only when enumerated; data-layer exceptions are wrapped as DataLayerException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Schema = Valraria.Model.NoteSchema;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class NoteAccess4 : NoteRepository, INoteAccess
{
    /// <summary>
    /// Set only by a successful TryLoadNote, so a failed load leaves the previous note in place;
    /// Update and Delete read it right after loading.
    /// </summary>
    protected Note CurrentNote;

    /// <summary>
    /// The optional callback receives the constructed instance for extra setup; null skips it.
    /// </summary>
    public NoteAccess4(AccessContext c, Action<INoteAccess> a) : base(c)
    {
        if (a != null) a(this);
    }

    public INoteObject ReadById(Schema schema, IScope scope, NoteKey key)
    {
        NoteList l;
        // When several notes match the key, only the first one is used.
        try { l = Accessor.ReadList(MxSearchString.MakeKEY(key.Value)); }
        catch(Exception e) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, schema, e); }
        
        if (l == null) 
            return null;

        if (l.Count == 0) return null;

        // A denied read returns null just like a missing note, so callers cannot tell the two
        // apart.
        if (!securityHandler.CanRead(l[0].GetSecDescriptor())) return null;

        return CreateNoteObject(l[0], schema, scope);
    }

    /// <summary>
    /// Unlike ReadById, not-found and denied cases come back as error codes, while a failing
    /// data-layer read still throws DataLayerException.
    /// </summary>
    public ErrorCode Read(INoteObject o, IScope scope, NoteKey key)
    {
        NoteList l;
        try { l = Accessor.ReadList(MxSearchString.MakeKEY(key.Value)); }
        catch(Exception e) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, o.Schema, e); }

        if (l == null)
            return ErrorCode.ObjectNotFound;

        switch(l.Count)
        {
            case 0: return ErrorCode.ObjectNotFound;
            default:
                if (!securityHandler.CanRead(l[0].GetSecDescriptor())) return ErrorCode.ReadAccessDenied;
                o.Key.TryParse(key.Value);
                break;
        }

        WriteScopedFields(l[0], scope, o);

        return ErrorCode.Ok;
    }

    /// <summary>
    /// Returns null for every input.
    /// </summary>
    public INoteObject ReadDefault(NoteSchema sch, IScope scope, UidKey key) { return null; }

    /// <summary>
    /// Either throws or returns true: validation failure throws ObjectValidationException, insert
    /// failure throws DataLayerException.
    /// </summary>
    public bool Create(INoteObject o, IScope scope)
    {
        string error = null;

        // verify the user has appropriate fields to execute this operation
        if (!o.Schema.Validate(o, ref error))
        {
            throw new ObjectValidationException(ErrorCode.CreateValidationFail, XCaption.SchemaError, error);
        }

        // create a new Valraria data object from the model object
        var note = new Note(GetParentKey(
            o as NoteObject, DataIndex.NoteDataIndexOccurrencetype, DataIndex.NoteDataIndexOccurrencetypeSetId
            ));

        // copy updates made to the model into the data object
        ReadScopedFields(o, scope, note);

        // The using block disposes the operation even when Insert throws.
        try
        {
            // perform the create operation in the Valraria data_layer
            using (OpenOperation())
            {
                Accessor.Insert(note);
            }
        }
        catch (Exception e) { throw new DataLayerException(ErrorCode.CreateFailValrariaDataLayer, o.Schema, e); }

        // The sequence number exists only after the insert, so it must be assigned here, before the
        // write-back.
        o.Key.Assign(note.SequenceNumber.Value);

        // copy updates from the Valraria data object back to the model object
        WriteScopedFields(note, scope, o);

        // return a value indicating the create operation has succeeded          
        return true;
    }

    protected bool TryLoadNote(string key, INoteObject o)
    {
        NoteList l;
        try { l = Accessor.ReadList(MxSearchString.MakeKEY(key)); }
        catch (Exception e) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, o.Schema, e); }
        
        if (l == null) 
            return false;

        switch (l.Count)
        {
            case 0: return false;
            default:
                if(!securityHandler.CanRead(l[0].GetSecDescriptor())) return false;
                break;
        }

        CurrentNote = l[0];

        return true;
    }

    public bool Update(INoteObject o, IScope scope)
    {
        string error = null;

        // verify the object defintion can be updated by calling validate(~)
        if (!o.Schema.Validate(o, ref error)) throw new ObjectValidationException(ErrorCode.UpdateValidationFail, XCaption.SchemaError, error, o.Key);
        // The stored note is loaded first so the model's changes are applied over the current
        // record rather than a blank one.
        if (!TryLoadNote(o.Key.Value, o)) throw new ObjectNotFoundException(o.Schema, o.Key);

        //copy updated properties in the model to the Valraria data
        ReadScopedFields(o, scope, CurrentNote);

        // Permission is checked after the fields were copied into CurrentNote, but a denial throws
        // before anything reaches the data layer.
        if (!securityHandler.CanUpdate(CurrentNote.GetSecDescriptor())) 
            throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema, o.Key);

        try
        {
            using (OpenOperation())
            {
                Accessor.Update(CurrentNote);
            }
        }
        catch (Exception ex) { throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, o.Schema, ex); }


        //sync the model again just in case the Valraria data layer changes the data as part of our update (not usually the case)
        WriteScopedFields(CurrentNote, scope, o);

        // return a value indicating the update operation has succeeded      
        return true;
    }

    public void Delete(INoteObject o)
    {
        if (!TryLoadNote(o.Key.Value, o)) throw new ObjectNotFoundException(o.Schema, o.Key);

        if (!securityHandler.CanDelete(CurrentNote.GetSecDescriptor())) 
            throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema, o.Key);

        try
        {
            using (OpenOperation())
            {
                // The delete goes by key value; the loaded note serves only the permission check.
                Accessor.Delete(o.Key.Value);
            }
        }
        catch (Exception e) { throw new DataLayerException(ErrorCode.DeleteFailValrariaDataLayer, o.Schema, e); }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    /// <summary>
    /// Copying is not supported here and always throws.
    /// </summary>
    public void Copy(NoteSchema schema, INoteObject o, IScope scope, Clause q)
    {
        throw new NotSupportedException();
    }
}

internal class NoteSearcher : NoteRepository, INoteSearcher
{
    protected NoteList ResultList;
    protected NoteSchema ResultSchema;
    protected IScope ResultScope;

    //Initial query, after success this field is Ok
    public ErrorCode LastErrorCode { get; protected set; }

    /// <summary>
    /// LastErrorCode is Unknown2 after construction, Unknown while a Read runs, and
    /// ReadAccessDenied or Ok when it ends without throwing.
    /// </summary>
    public NoteSearcher(AccessContext c, Action<INoteSearcher> x = null) : base(c) 
    {
        LastErrorCode = ErrorCode.Unknown2;
        if (x != null) x(this);
    }

    public bool Read(NoteSchema sch, IScope scope, Clause q, int top) 
    {
        // The record limit is wrapped in a ReadOption with all other options at their defaults.
        return Read(sch, scope, q, new ReadOption(top));
    }

    public bool Read(NoteSchema sch, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;

        string mxQStr = null;

        // A null clause is sent to the data layer as an empty query string.
        if (q != null) 
        {
            var xq = new NoteQueryBuilder(accessContext, dateTimeContext);
            mxQStr = xq.Do(q);
        }
        else mxQStr = "";
            
        try
        {
            // Of the options, only Top is passed on; the rest are not used by this method.
            ResultList = Accessor.ReadList(mxQStr, options.Top);
        }
        catch(MxMaAccessReadException)
        {
            // On a denied read ResultList, ResultSchema and ResultScope keep their earlier values.
            LastErrorCode = ErrorCode.ReadAccessDenied;   //no results, permissions
            return false;
        }
        catch(Exception ex) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, sch, ex); }

        ResultSchema = sch;
        ResultScope = scope;

        LastErrorCode = ErrorCode.Ok;
        // An empty or null result still leaves LastErrorCode at Ok, which separates "nothing
        // found" from "access denied".
        return ResultList != null && ResultList.Count > 0;
    }

    public bool IsPagingSupported() => false;
    public string GetNextPageKey(ReadOption options) => null;

    /// <summary>
    /// Model objects are created anew on every enumeration; before any successful Read this yields
    /// nothing.
    /// </summary>
    public IEnumerator<INoteObject> GetEnumerator()
    {
        if (ResultList == null) yield break;
        foreach (Note n in ResultList) yield return CreateNoteObject(n, ResultSchema, ResultScope);
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();

    protected bool TryReadByKey(ref INoteObject o, string key, Schema schema, IScope scope)
    {
        var xq = MxSearchString.MakeKEY(key);
        // At most two notes are fetched and only the first is used; exceptions here are not
        // wrapped.
        var l = Accessor.ReadList(xq, 2);
        if (l == null) return false;
        if (l.Count < 1) return false;

        if (!securityHandler.CanRead(l[0].GetSecDescriptor())) return false;

        if (o != null)
        {
            o.Clear();
            o.Key.TryParse(l[0].Key);
        }
        else o = new NoteContext(schema, l[0]);

        WriteScopedFields(l[0], scope, o);

        return true;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }
}
