/*
 * Creates, updates and deletes custom child records through the data access layer. Each write
 * first passes schema validation and a security check, and the outcome is recorded in
 * LastErrorCode. CurrentChild is the shared record: Create builds it and LoadExisting reads it.
 * PersistChild writes it and saves UDF changes, then LoadUdfValues and FillFromChild copy the
 * stored state back into the model object. Because PersistChild and ReloadAfterSave both read
 * CurrentChild, Create or a successful LoadExisting must run before them. Exceptions from the data
 * layer are wrapped in DataLayerException and rethrown; they are not reported through
 * LastErrorCode.
 */
using System;
using System.Linq;

using BridaTix;

using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class CustomChildAccess2 : CustomChildAccessHandler, ICustomChildAccess
{
    private ErrorCode mLastErrorCode;
    /// <summary>
    /// Each public operation sets this to Unknown2 on entry. It then becomes a specific failure
    /// code, or Ok on success, so read it after a false return.
    /// </summary>
    public ErrorCode
        LastErrorCode
    {
        get { return mLastErrorCode; }
        protected set { mLastErrorCode = value; }
    }
    /// <summary>
    /// This is the record the current operation works on. Create replaces it, and so does a
    /// LoadExisting that finds a readable record.
    /// </summary>
    protected Valraria.Data.CustomChild CurrentChild;

    /// <summary>
    /// The optional callback d runs after base construction and receives the new instance, so the
    /// caller can configure it.
    /// </summary>
    public CustomChildAccess2(AccessContext c, Action<ICustomChildAccess> d = null) :
        base(c)
    {
        if (d != null)
        {
            d(this);
        }
    }
    public bool Create(ICustomChildObject o, IScope scope)
    {
        // Unknown2 means no outcome has been decided yet. Update and Delete test for it later to
        // tell a missing record apart from a code that LoadExisting has already set.
        LastErrorCode = ErrorCode.Unknown2;
        string errOnValidate = null;
        if (!o.Schema.Validate(o, ref errOnValidate))
        {
            LastErrorCode = ErrorCode.CreateValidationFail;
            return false;
        }
        #region Check Create Access
        if (!childSecHandler.CanCreate(o))
        {
            LastErrorCode = ErrorCode.CreateAccessDenied;
            return false;
        }
        #endregion

        // The new data record is built from a parent key taken from o. PopulateHelper3 then copies
        // the object's values into it.
        CurrentChild = new Valraria.Data.CustomChild(GetParentKey(o as CustomChildObject, StringTableLoader.GetString(16529), StringTableLoader.GetString(29348)));
        PopulateHelper3(o, o, CurrentChild);

        CustomChildUdfEvaluator f = new CustomChildUdfEvaluator(o.Schema);
        f.Evaluate(o);
        // The insert happens before o's key is refreshed from CurrentChild.Key, so the key is read
        // from the record as written.
        PersistChild(
            createNewRec: true,
            f: f,
            o: o);
        o.Key.TryParse(CurrentChild.Key);
        // UDF values are reloaded into CurrentChild only when the evaluator found UDFs. This has
        // to happen before FillFromChild copies the record back into o.
        if (f.HasUdfs)
        {
            LoadUdfValues(
                CurrentChild,
                CurrentChild.CustomId.Value,
                CurrentChild.CustomNumber.Value,
                f.Udfs.Cast<int>(),
                new Valraria.Data.CustomChild().Key);
        }
        FillFromChild(CurrentChild, o, o);
        LastErrorCode = ErrorCode.Ok;
        

        return true;
    }
    public bool Update(ICustomChildObject o, IScope scope, CustomChildAccessOptions opt)
    {
        LastErrorCode = ErrorCode.Unknown2;
        string errOnValidate = null;
        if (!o.Schema.Validate(o, ref errOnValidate))
        {
            LastErrorCode = ErrorCode.UpdateValidationFail;
            return false;
        }

        CustomChildUdfEvaluator f = new CustomChildUdfEvaluator(o.Schema);
        f.Evaluate(o);

        // LoadExisting sets CurrentChild and checks read access. When it fails on a denied read,
        // its ReadAccessDenied is kept. When the record is simply missing, ObjectNotFound is set
        // here.
        if(!LoadExisting(o.Key.Value, f, o))
        {
            if (LastErrorCode == ErrorCode.Unknown2)
            {
                LastErrorCode = ErrorCode.ObjectNotFound;
            }
            return false;
        }
        #region Check Update Access
        // Update access is checked against the stored record, not against the incoming object.
        if (!childSecHandler.CanUpdate(CurrentChild.Cast<ISecDescriptor2LvlAppl>()))
        {
            LastErrorCode = ErrorCode.UpdateAccessDenied;
            return false;
        }
        #endregion
        PopulateHelper3(o, o, CurrentChild);
        PersistChild(
            createNewRec: false,
            f: f,
            o: o);
        if (f.HasUdfs)
        {
            LoadUdfValues(
                CurrentChild,
                CurrentChild.CustomId.Value,
                CurrentChild.CustomNumber.Value,
                f.Udfs.Cast<int>(),
                new Valraria.Data.CustomChild().Key);
        }
        FillFromChild(CurrentChild, o, o);

        // With ReadAfterSave, the record is read again by key and o is filled from that fresh
        // copy. Otherwise only o's key is refreshed.
        if (opt.ReadAfterSave)
        {
            ReloadAfterSave(o, o, f);
        }
        else
        {
            o.Key.TryParse(CurrentChild.Key);
        }
        LastErrorCode = ErrorCode.Ok;
        
        return true;
    }
    public bool Delete(ICustomChildObject o)
    {
        LastErrorCode = ErrorCode.Unknown2;
        // A null evaluator is passed, so LoadExisting loads no UDF values for a delete.
        if (!LoadExisting(o.Key.Value, null, o))
        {
            if (LastErrorCode == ErrorCode.Unknown2)
            {
                LastErrorCode = ErrorCode.ObjectNotFound;
            }
            return false;
        }
        #region Check Deletion Access
        if (!childSecHandler.CanDelete(CurrentChild.Cast<ISecDescriptor2LvlAppl>()))
        {
            LastErrorCode = ErrorCode.DeleteAccessDenied;
            return false;
        }
        #endregion
        try
        {
            // The delete uses the key held by o, not CurrentChild.Key.
            Access.Delete(o.Key.Value);
        }
        catch (Exception ex)
        {
            throw new DataLayerException(ErrorCode.DeleteFailValrariaDataLayer, o.Schema, ex);
        }
        LastErrorCode = ErrorCode.Ok;
        return true;
    }

    #region Protected Methods
    /// <summary>
    /// Inserts or updates CurrentChild. After a successful write, and only when UDFs exist, it
    /// builds a CustomChildKey from CustomId and CustomNumber and passes its value to SaveChanges.
    /// </summary>
    protected void PersistChild(
        bool createNewRec,
        CustomChildUdfEvaluator f,
        ICustomChildObject o)
    {
        if (createNewRec)
        {
            #region Insert
            try
            {
                Access.Insert(CurrentChild);
            }
            catch (Exception ex)
            {
                throw new DataLayerException(ErrorCode.CreateFailValrariaDataLayer, o.Schema, ex);
            }
            if (f.HasUdfs)
            {
                CustomChildKey ck = o.Schema[StringTableLoader.GetString(16533)].CreateObject<CustomChildKey>();
                ck.Assign(CurrentChild.CustomId.Value, CurrentChild.CustomNumber.Value);
                SaveChanges(ck.Value, null);
            }
            #endregion
        }
        else
        {
            #region Update
            try
            {
                Access.Update(CurrentChild);
            }
            catch (Exception ex)
            {
                // When an update fails and CurrentChild.Key parses as a child key, the original
                // exception is wrapped. When it does not parse, InvalidKeyException is thrown
                // without the original exception.
                var ck = o.Schema[StringTableLoader.GetString(16533)].CreateObject<CustomChildKey>();
                if (ck.TryParse(CurrentChild.Key))
                {
                    throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, o.Schema, ex);
                }
                else
                {
                    throw new InvalidKeyException(o.Schema, CurrentChild.Key);
                }
            }
            if (f.HasUdfs)
            {
                CustomChildKey ck = o.Schema[StringTableLoader.GetString(16533)].CreateObject<CustomChildKey>();
                ck.Assign(CurrentChild.CustomId.Value, CurrentChild.CustomNumber.Value);
                SaveChanges(ck.Value, null);
            }
            #endregion
        }
    }
    protected bool LoadExisting(string key,
        CustomChildUdfEvaluator funcs,
        ICustomChildObject o)
    {
        #region Read
        Valraria.Data.CustomChildList customChildLst;
        try
        {
            customChildLst = Access.ReadChildList(
                MxSearchString.MakeKEY(key),
                2);
        }
        catch (Exception ex)
        {
            throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, o.Schema, ex);
        }
        // A null or empty result returns false and leaves LastErrorCode untouched, so callers
        // report ObjectNotFound. Only the first entry is used.
        if (customChildLst == null) return false;
        if (customChildLst.Count < 1) return false;
        // Read access is checked before the record becomes CurrentChild. On denial, CurrentChild
        // keeps its earlier value.
        if (childSecHandler.CanRead(
            customChildLst[0]
            .Cast<ISecDescriptor2LvlAppl>()))
        {
            CurrentChild = customChildLst[0];
            if (funcs != null)
            {
                if (funcs.HasUdfs)
                {
                    LoadUdfValues(
                        CurrentChild,
                        CurrentChild.CustomId.Value,
                        CurrentChild.CustomNumber.Value,
                        funcs.Udfs.Cast<int>(),
                        new Valraria.Data.CustomChild().Key);
                }
            }
        }
        else
        {
            o.Schema[StringTableLoader.GetString(16533)].CreateObject<CustomChildKey>();
            LastErrorCode = ErrorCode.ReadAccessDenied;
            return false;
        }

        #endregion
        return true;
    }
    /// <summary>
    /// Reads the saved record again and fills o from it. When nothing is found it returns quietly,
    /// leaving o as Update left it. CurrentChild itself is not replaced.
    /// </summary>
    protected void ReloadAfterSave(ICustomChildObject o,
        IScope scope,
        CustomChildUdfEvaluator f)
    {
        var keySearch = MxSearchString.MakeKEY(CurrentChild.Key);
        Valraria.Data.CustomChildList custLst;
        try
        {
            custLst = Access.ReadChildList(
                keySearch);
        }
        catch (Exception ex)
        {
            throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, "Failed after applying update.", ex);
        }
        if (custLst == null) return;
        if (custLst.Count < 1) return;
        
        o.Key.TryParse(CurrentChild.Key);
        if (f.HasUdfs)
        {
            LoadUdfValues(
                custLst[0],
                custLst[0].CustomId.Value,
                custLst[0].CustomNumber.Value,
                f.Udfs.Cast<int>(),
                new Valraria.Data.CustomChild().Key);
        }
        FillFromChild(custLst[0], scope, o);
    }
    #endregion
}
