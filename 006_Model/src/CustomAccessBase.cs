/*
 * Maps custom objects to and from CustomIndependent records of the Valraria data layer.
 * CustomAccessBase holds a CustomAccess that it creates on first use, plus the security handlers,
 * and copies fields in both directions by testing each scoped property's schema type.
 * CustomSearcher runs a clause query and keeps the rows with the schema and scope, building
 * objects only while they are enumerated. CustomAccessor loads one record by key into its shared
 * _ci field and checks access on it. It writes the record back through insert, update or delete,
 * then refreshes the caller's object and its user-defined field values from that record.
 */
using Valraria.Authentication;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;
using System.Linq;

internal class CustomAccessBase : UdfFieldWriter
{
    protected CustomAccess DataAccess;
    protected string AppIdentifier;
    /// <summary>
    /// Null until SetSecurity runs. The accessor's create, read, update and delete checks and the
    /// SecStatus2LvlAppl copy dereference it, so SetSecurity must come first.
    /// </summary>
    protected CustomSecHandler CustomSecurity;

    /// <summary>Code of the name field, which is read from the NAME column.</summary>
    private static class Name
    {
        public const string Access = "Access";
    }

    /// <summary>
    /// Builds the CustomAccess from the context's login string on first use and reuses it until
    /// Dispose clears DataAccess.
    /// </summary>
    protected CustomAccess Access => DataAccess ?? (DataAccess = accessContext.ValrariaData.CreateCustomAccess(accessContext.LoginString));

    public CustomAccessBase(AccessContext c) : base(c)
    {
    }

    public void SetSecurity(ISecContext sctx)
    {
        AppIdentifier = sctx.ApplicationId;
        CustomSecurity = new CustomSecHandler(sctx);
        UdfSecHandler = new UdfSecHandler(sctx);
    }

    /// <summary>
    /// Fills o from a stored record for each property name in scope, skipping the key. The first
    /// matching test wins, so reordering the tests can change which copier handles a schema that
    /// passes more than one. Most columns are found by the schema code's MaxID and cast to the Mx
    /// type the test implies, so a column of another type throws InvalidCastException. o must
    /// implement IMultiValue or the as cast yields null and the call throws. A schema that matches
    /// no test leaves its property unchanged.
    /// </summary>
    public void LoadObjectFields(CustomIndependent src, IScope scope, ICustomObject o)
    {
        foreach (string key in scope.GetScope())
        {
            if (key == Common.KEY)
                continue;

            MxFieldSchema f = o.Schema[key];
            // A field whose code includes Name.Access is filled from the NAME column, not its own
            // MaxID column. Two branches below also skip FieldList: owner and read access come
            // from the record's Owner and ReadAccess properties, and SecStatus2LvlAppl fields are
            // updated through CustomSecurity.
            if (f.Code.Any(Name.Access))
                CopyStringField(src, (o as IMultiValue).Property<StringValue>(key));
            else if (f is StringSchema)
                CopyStringField((MxString)src.FieldList[f.Code.MaxID], (o as IMultiValue).Property<StringValue>(key));
            else if (f is UidKeySchema)
                ParseUidFromString((MxString)src.FieldList[f.Code.MaxID], true, (o as IMultiValue).Property<UidKey>(key));
            else if (f is DateTimeSchema)
                CopyFieldToDateTime((MxDateTime)src.FieldList[f.Code.MaxID], (o as IMultiValue).Property<DateTimeField>(key));
            else if (f is SecAccess2LvlSchema)
                ApplySecAccess2Lvl(src.Owner, src.ReadAccess, (o as IMultiValue).Property<ISecAccess2Lvl>(key));
            else if (f is IntegerSchema)
                CopyIntegerField((MxInteger)src.FieldList[f.Code.MaxID], (o as IMultiValue).Property<IIntegerValue>(key), scope.GetPropertyScope(key));
            else if (f is CurrencySchema)
                CopyDoubleToCurrency((MxDouble)src.FieldList[f.Code.MaxID], (o as IMultiValue).Property<ICurrency>(key), scope.GetPropertyScope(key));
            else if (f is NumericSchema)
                CopyDoubleToNumeric((MxDouble)src.FieldList[f.Code.MaxID], (o as IMultiValue).Property<NumericField>(key), scope.GetPropertyScope(key));
            else if (f is BooleanSchema)
                CopyFieldToBoolean((MxBoolean)src.FieldList[f.Code.MaxID], (o as IMultiValue).Property<BooleanFieldValue>(key), scope.GetPropertyScope(key));
            else if (f is StringEnumSchema)
                CopyTableToEnumField((MxTable)src.FieldList[f.Code.MaxID], (o as IMultiValue).Property<StringEnumField>(key));
            else if (f is SecStatus2LvlApplSchema)
                (o as IMultiValue).Property<SecStatus2LvlApplField>(key).Update(CustomSecurity, src.Cast<ISecDescriptor2LvlAppl>(), scope.GetPropertyScope(key));
        }
    }

    /// <summary>
    /// Copies the record's NAME column whatever the destination property is. A null or empty value
    /// becomes string.Empty, so dest never receives null.
    /// </summary>
    protected void CopyStringField(CustomIndependent src, IStringValue dest)
    {
        string s = src.FieldList[Common.NAME].ToString();
        if (string.IsNullOrEmpty(s))
            dest.Value = string.Empty;
        else
            dest.Value = s;
    }

    /// <summary>
    /// Writes each scoped property except the key into dest's columns, in the opposite direction to
    /// LoadObjectFields. The UID property is always stored as a string, and security access keys go
    /// to the OWNER and R_ACCESS columns by name. No branch handles SecStatus2LvlAppl or
    /// Name.Access fields, so those are not written here. The same first-match order and cast rules
    /// apply.
    /// </summary>
    protected void StoreObjectFields(ICustomObject src, IScope scope, CustomIndependent dest)
    {
        foreach (string key in scope.GetScope())
        {
            if (key == Common.KEY)
                continue;

            MxFieldSchema f = src.Schema[key];
            if (key == Common.UID)
                CopyStringValue(src.Property<StringValue>(key), (MxString)dest.FieldList[f.Code.MaxID]);
            else if (f is StringSchema)
                CopyStringValue(src.Property<StringValue>(key), (MxString)dest.FieldList[f.Code.MaxID]);
            else if (f is DateTimeSchema)
                CopyDateTimeToField(src.Property<DateTimeField>(key), (MxDateTime)dest.FieldList[f.Code.MaxID]);
            else if (f is UidKeySchema)
                CopyUidToString(src.Property<UidKey>(key), (MxString)dest.FieldList[f.Code.MaxID], true);
            else if (f is SecAccess2LvlSchema)
                CopySecAccessKeys(src.Property<SecAccess2LvlObject>(key), (MxString)dest.FieldList["OWNER"], (MxString)dest.FieldList["R_ACCESS"]);
            else if (f is IntegerSchema)
                CopyIntegerValue(src.Property<IntegerField>(key), (MxInteger)dest.FieldList[f.Code.MaxID]);
            else if (f is CurrencySchema)
                CopyCurrencyToDouble(src.Property<ICurrency>(key), (MxDouble)dest.FieldList[f.Code.MaxID]);
            else if (f is NumericSchema)
                CopyNumericToDouble(src.Property<NumericField>(key), (MxDouble)dest.FieldList[f.Code.MaxID]);
            else if (f is BooleanSchema)
                CopyBooleanToField(src.Property<BooleanFieldValue>(key), (MxBoolean)dest.FieldList[f.Code.MaxID]);
            else if (f is StringEnumSchema)
                CopyEnumFieldToTable(src.Property<StringEnumField>(key), (MxTable)dest.FieldList[f.Code.MaxID]);
        }
    }

    /// <summary>
    /// Disposes the CustomAccess only when called from Dispose, and nulls the field so it never
    /// holds a disposed instance.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            DataAccess?.Dispose();
            DataAccess = null;
        }

        base.Dispose(disposing);
    }
}

/// <summary>
/// Reads many records for a clause and yields them as custom objects; the results last until the
/// next Read.
/// </summary>
internal class CustomSearcher : CustomAccessBase, ICustomSearcher
{
    public ErrorCode LastErrorCode { get; protected set; }
    protected CustomIndependentList Independents;
    protected CustomSchema ActiveSchema;
    protected IScope ActiveScope;

    /// <summary>
    /// The optional callback runs last in construction, when LastErrorCode is already Ok.
    /// </summary>
    public CustomSearcher(AccessContext c, Action<ICustomSearcher> trans = null) : base(c)
    {
        LastErrorCode = ErrorCode.Ok;
        if (trans != null)
            trans.Invoke(this);
    }

    public bool Read(CustomSchema sch, IScope scope, Clause q, int top = 0) => Read(sch, scope, q, new ReadOption() { Top = top });

    /// <summary>
    /// Evaluates which UDFs the scope needs and turns the clause into command text; a null clause
    /// gives empty text. It then reads up to options.Top rows, wrapping any data-layer exception as
    /// ReadFailValrariaDataLayer. UDF values are loaded into every row, and the schema and scope
    /// are kept for GetEnumerator. Returns true when at least one row came back.
    /// </summary>
    public bool Read(CustomSchema sch, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Ok;

        CustomQueryHandler cmd = new CustomQueryHandler(accessContext, dateTimeContext);
        CustomUdfEvaluator qreader = new CustomUdfEvaluator(sch);
        qreader.Evaluate(scope);
        string cmdText = q == null ? "" : cmd.Do(q);

        try
        {
            Independents = Access.ReadIndependentList(cmdText, options.Top);
        }
        catch (Exception e)
        {
            throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, sch, e);
        }

        if (qreader.HasUdfs)
        {
            foreach (CustomIndependent ci in Independents)
            {
                LoadUdfValues(ci, ci.CustomId.Value, ci.CustomNumber.Value, qreader.Udfs.Cast<int>(), new CustomIndependent().Key);
            }
        }

        // If the read above throws, Independents, ActiveSchema and ActiveScope keep their values
        // from the previous call.
        ActiveSchema = sch;
        ActiveScope = scope;

        LastErrorCode = ErrorCode.Ok;
        return Independents.Count > 0;
    }

    /// <summary>
    /// Takes the record's application id, owner (as FullAccess) and read access through
    /// GetStringOrEmpty, plus the parsed key.
    /// </summary>
    internal class IndependentCustomObject : CustomObject
    {
        public IndependentCustomObject(CustomSchema s, CustomKey k, CustomIndependent ci) : base(s)
        {
            ApplicationId = ci.ApplicationId.GetStringOrEmpty();
            FullAccess = ci.Owner.GetStringOrEmpty();
            ReadAccess = ci.ReadAccess.GetStringOrEmpty();
            ResetKey(k);
        }
    }

    /// <summary>
    /// Paging is not offered, and GetNextPageKey always returns null.
    /// </summary>
    public bool IsPagingSupported()
    {
        return false;
    }

    public string GetNextPageKey(ReadOption options)
    {
        return null;
    }

    /// <summary>
    /// Builds objects lazily from the last Read's rows, schema and scope, and yields nothing before
    /// any Read. A row whose key fails to parse throws InvalidKeyException partway through, after
    /// the earlier objects were already yielded.
    /// </summary>
    public IEnumerator<ICustomObject> GetEnumerator()
    {
        if (Independents != null)
        {
            foreach (CustomIndependent ci in Independents)
            {
                CustomKey k = ActiveSchema[Common.KEY].CreateObject<CustomKey>();
                if (!k.TryParse(ci.Key))
                    throw new InvalidKeyException();

                ICustomObject i = new IndependentCustomObject(ActiveSchema, k, ci);
                LoadObjectFields(ci, ActiveScope, i);
                yield return i;
            }
        }
        yield break;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>
/// Creates, reads, updates and deletes single objects through the CustomIndependent record kept in
/// _ci.
/// </summary>
internal class CustomAccessor : CustomAccessBase, ICustomAccess
{
    public ErrorCode LastErrorCode { get; protected set; }
    /// <summary>
    /// Holds the record last inserted or loaded. TryLoadExisting or Create sets it, and
    /// StoreObjectFields, WriteIndependent and ReloadAfterSave then work on it.
    /// </summary>
    CustomIndependent _ci;

    public CustomAccessor(AccessContext c, Action<ICustomAccess> trans = null) : base(c)
    {
        if (trans != null)
            trans.Invoke(this);
    }

    /// <summary>
    /// Unknown2 means no specific failure has been recorded yet. After validation and the create
    /// check, the fields go into a new record, which is inserted. o's key is then parsed from that
    /// record, and its fields and UDF values are reloaded so o shows what was stored. o itself is
    /// passed as the scope.
    /// </summary>
    public bool Create(ICustomObject o, IScope scope)
    {
        LastErrorCode = ErrorCode.Unknown2;

        string reason = null;
        if (!o.Schema.Validate(o, ref reason))
        {
            LastErrorCode = ErrorCode.CreateValidationFail;
            return false;
        }

        if (!CustomSecurity.CanCreate(o))
        {
            LastErrorCode = ErrorCode.CreateAccessDenied;
            return false;
        }

        _ci = new CustomIndependent();
        StoreObjectFields(o, o, _ci);

        CustomUdfEvaluator qreader = new CustomUdfEvaluator(o.Schema);
        qreader.Evaluate(o);

        WriteIndependent(true, qreader, o);
        o.Key.TryParse(_ci.Key);

        if (qreader.HasUdfs)
        {
            LoadUdfValues(_ci, _ci.CustomId.Value, _ci.CustomNumber.Value, qreader.Udfs.Cast<int>(), new CustomIndependent().Key);
        }
        LoadObjectFields(_ci, o, o);

        LastErrorCode = ErrorCode.Ok;
        return true;
    }

    /// <summary>
    /// Returns ObjectNotFound when no row matches, and keeps ReadAccessDenied when TryLoadExisting
    /// set it, because only the Unknown2 sentinel is replaced.
    /// </summary>
    public ErrorCode Read(ICustomObject o, IScope scope, CustomKey key)
    {
        LastErrorCode = ErrorCode.Unknown2;

        CustomUdfEvaluator qreader = new CustomUdfEvaluator(o.Schema);
        qreader.Evaluate(scope);

        if (!TryLoadExisting(key.Value, qreader, o))
        {
            if (LastErrorCode == ErrorCode.Unknown2)
                LastErrorCode = ErrorCode.ObjectNotFound;
            return LastErrorCode;
        }

        o.Key.TryParse(_ci.Key);
        LoadObjectFields(_ci, scope, o);

        LastErrorCode = ErrorCode.Ok;
        return ErrorCode.Ok;
    }

    /// <summary>
    /// Access is checked against the stored record, not the incoming object, so the check must
    /// follow TryLoadExisting. o's fields then overwrite _ci, the record is written, and o is
    /// refreshed from _ci; with ReadAfterSave a second read by key reloads o from the database.
    /// </summary>
    public bool Update(ICustomObject o, IScope scope, CustomAccessOptions opt)
    {
        LastErrorCode = ErrorCode.Unknown2;

        string reason = null;
        if (!o.Schema.Validate(o, ref reason))
        {
            LastErrorCode = ErrorCode.UpdateValidationFail;
            return false;
        }

        CustomUdfEvaluator qreader = new CustomUdfEvaluator(o.Schema);
        qreader.Evaluate(o);

        if (!TryLoadExisting(o.Key.Value, qreader, o))
        {
            if (LastErrorCode == ErrorCode.Unknown2)
                LastErrorCode = ErrorCode.ObjectNotFound;

            return false;
        }

        if (!CustomSecurity.CanUpdate(_ci.Cast<ISecDescriptor2LvlAppl>()))
        {
            LastErrorCode = ErrorCode.UpdateAccessDenied;
            return false;
        }

        StoreObjectFields(o, o, _ci);

        WriteIndependent(false, qreader, o);

        if (qreader.HasUdfs)
        {
            LoadUdfValues(_ci, _ci.CustomId.Value, _ci.CustomNumber.Value, qreader.Udfs.Cast<int>(), new CustomIndependent().Key);
        }
        LoadObjectFields(_ci, o, o);

        if (opt.ReadAfterSave)
            ReloadAfterSave(o, o, qreader);
        else
            o.Key.TryParse(_ci.Key);

        LastErrorCode = ErrorCode.Ok;
        return true;
    }

    /// <summary>
    /// No evaluator is passed, so no UDF values are loaded before the delete check. A data-layer
    /// exception during the delete becomes DeleteFailValrariaDataLayer.
    /// </summary>
    public bool Delete(ICustomObject o)
    {
        LastErrorCode = ErrorCode.Unknown2;

        bool read = TryLoadExisting(o.Key.Value, null, o);
        if (!read)
        {
            if (LastErrorCode == ErrorCode.Unknown2)
                LastErrorCode = ErrorCode.ObjectNotFound;

            return false;
        }

        if (!CustomSecurity.CanDelete(_ci.Cast<ISecDescriptor2LvlAppl>()))
        {
            LastErrorCode = ErrorCode.DeleteAccessDenied;
            return false;
        }

        try
        {
            Access.Delete(o.Key.Value);
            LastErrorCode = ErrorCode.Ok;
        }
        catch (Exception e)
        {
            throw new DataLayerException(ErrorCode.DeleteFailValrariaDataLayer, o.Schema, e);
        }

        return true;
    }

    /// <summary>
    /// After the insert or update, UDF values are saved under a key built from the record's
    /// CustomId and CustomNumber. A failed update throws InvalidKeyException when _ci's key does
    /// not parse for the schema, and otherwise UpdateFailValrariaDataLayer.
    /// </summary>
    protected void WriteIndependent(bool isCreateMode, CustomUdfEvaluator qreader, ICustomObject o)
    {
        if (isCreateMode)
        {
            try
            {
                Access.Insert(_ci);
            }
            catch (Exception e)
            {
                throw new DataLayerException(ErrorCode.CreateFailValrariaDataLayer, o.Schema, e);
            }

            if (qreader.HasUdfs)
            {
                CustomKey k = o.Schema[Common.KEY].CreateObject<CustomKey>();

                k.Assign(_ci.CustomId.Value, _ci.CustomNumber.Value);
                SaveChanges(k.Value, null);
            }
        }
        else
        {
            try
            {
                Access.Update(_ci);
            }
            catch (Exception e)
            {
                if (o.Schema[Common.KEY].CreateObject<CustomKey>().TryParse(_ci.Key))
                    throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, o.Schema, e);
                else
                    throw new InvalidKeyException(o.Schema, _ci.Key);
            }

            if (qreader.HasUdfs)
            {
                CustomKey k = o.Schema[Common.KEY].CreateObject<CustomKey>();

                k.Assign(_ci.CustomId.Value, _ci.CustomNumber.Value);
                SaveChanges(k.Value, null);
            }
        }
    }

    /// <summary>
    /// Reads at most two rows matching key and uses only the first. A null or empty result returns
    /// false without touching LastErrorCode, which callers then turn into ObjectNotFound. A denied
    /// read sets ReadAccessDenied and leaves _ci unchanged. A null qreader skips loading UDF
    /// values.
    /// </summary>
    protected bool TryLoadExisting(string key, CustomUdfEvaluator qreader, ICustomObject o)
    {
        CustomIndependentList list;
        try
        {
            list = Access.ReadIndependentList(MxSearchString.MakeKEY(key), 2);
        }
        catch (Exception e)
        {
            throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, o.Schema, e);
        }

        if (list == null)
            return false;

        if (list.Count < 1)
            return false;

        if (!CustomSecurity.CanRead(list[0].Cast<ISecDescriptor2LvlAppl>()))
        {
            LastErrorCode = ErrorCode.ReadAccessDenied;
            return false;
        }

        _ci = list[0];

        if (qreader != null)
        {
            if (qreader.HasUdfs)
            {
                LoadUdfValues(_ci, _ci.CustomId.Value, _ci.CustomNumber.Value, qreader.Udfs.Cast<int>(), new CustomIndependent().Key);
            }
        }

        return true;
    }

    /// <summary>
    /// Re-reads the row with _ci's key and loads dest from it; if nothing comes back, dest keeps
    /// the values already loaded. Exceptions are wrapped with a fixed message.
    /// </summary>
    protected void ReloadAfterSave(ICustomObject dest, IScope scope, CustomUdfEvaluator qreader)
    {
        string q = MxSearchString.MakeKEY(_ci.Key);

        CustomIndependentList l;
        try
        {
            l = Access.ReadIndependentList(q);
        }
        catch (Exception e)
        {
            throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, "Failed after update.", e);
        }

        if (l == null)
            return;

        if (l.Count < 1)
            return;

        dest.Key.TryParse(_ci.Key);

        LoadObjectFields(l[0], scope, dest);
    }
}
