/*
 * Supplies the selectable options for model fields. String schemas are matched in a fixed order to
 * a list type id, whose user-defined items are read, or are routed to dedicated readers. Integer
 * schemas are dispatched by name match or by schema type. String item schemas are built from
 * definition records, filling only the properties the scope asks for. Several readers run SQL on
 * the inherited Connection, and the user key readers pass their list through FilterKeysByAccess
 * before returning it. Read methods that find no handler for a schema return null rather than an
 * empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access;
using MxQuery = Valraria.Model.Query;

internal partial class FieldOptionAccess : AccessBase, IFieldOptionAccess, IFieldOptionStringHandler, IFieldOptionIntegerHandler, IFieldOptionStringItem2Handler, IFieldOptionTerritoryHandler, IFieldOptionProcessHandler, IFieldOptionSalesProcessHandler, IFieldOptionLocationHandler, IFieldOptionResourceHandler, IFieldOptionApptUserHandler, IFieldOptionCalendarLegendLocationHandler, IFieldOptionCalendarLegendUserHandler, IFieldOptionUdfOptionHandler, IFieldOptionStringEnumOptionHandler, IFieldOptionUdfItemOptionHandler, IFieldOptionCurrecnyCodeHandler,IFieldOptionCurrencyISOCodeHandler
{
    /// <summary>
    /// Backing store for LastErrorCode; in the code shown it is only written by Update, which
    /// copies it from the delegated access object.
    /// </summary>
    private ErrorCode errorCode;
    protected bool SharedDataLoaded;
    protected bool SharedDataEnabled;
    protected IUserObject CachedLoginUser;
    /// <summary>
    /// The user list ReadLeadOwnerKeys walks whenever its role and ownership checks let it into the
    /// user loop, so it must be populated before that call.
    /// </summary>
    private List<IUserObject> cachedUsers;
    private List<ISecGroupObject> cachedGroups;

    /// <summary>
    /// Public to read, but only this class and its subclasses can set it.
    /// </summary>
    public ErrorCode LastErrorCode
    {
        get { return errorCode; }
        protected set { errorCode = value; }
    }

    #region ctor

    /// <summary>
    /// Only hands the context to the base; unlike the public constructor it runs no creation
    /// callback.
    /// </summary>
    internal FieldOptionAccess(AccessContext c)
        : base(c)
    {
    }

    /// <summary>
    /// Constructor for FieldOptionAccess
    /// </summary>
    /// <param name="c">Valraria Accesss Context</param>
    public FieldOptionAccess(IAccessContext c, Action<IFieldOptionAccess> OnCreation)
        : base(c)
    {
        // The callback receives this instance after the base constructor has run, so it can
        // configure or register it; a null callback is simply skipped.
        if (OnCreation != null)
            OnCreation(this);
    }



    #endregion


    #region User Defined Picklist

    /// <summary>
    /// Delegates the picklist update to a UdfDefinitionAccess2 bound to this Context, and the using
    /// block disposes it even if Update throws.
    /// </summary>
    public bool Update(Dictionary<int, StringEnumField2> items, UdfDefinitionAccessOptions options)
    {
        using (UdfDefinitionAccess2 op = new UdfDefinitionAccess2(this.Context, null))
        {
            var flag = op.Update(items, options);
            // The error code is copied before disposal so that callers read it from LastErrorCode
            // on this object rather than from the short-lived delegate.
            LastErrorCode = op.LastErrorCode;
            return flag;
        }
    }

    #endregion


    /// <summary>
    /// Filled once per instance from the string table, and because it is a field initializer it
    /// runs before the base constructor.
    /// </summary>
    private string[] allowedUids = new string[]
    {
      StringTableLoader.GetString(149163),
      StringTableLoader.GetString(149181),
      StringTableLoader.GetString(149063),
      StringTableLoader.GetString(149065),
      StringTableLoader.GetString(149075),
      StringTableLoader.GetString(149093),
      StringTableLoader.GetString(149103),
      StringTableLoader.GetString(149105),
      StringTableLoader.GetString(149115)
    };

    #region Status (old)
    /// <summary>
    /// Tests run top to bottom and the first match wins, so order matters where a partial match
    /// could also satisfy a later exact code test. Different tests can share one list id: both
    /// partial matches above the first code test give 60004, and any of five partial matches gives
    /// 60010.
    /// </summary>
    public IEnumerable<IStringValue> Read(StringSchema schema, IObject obj, FieldOption options)
    {
        // Every branch below either assigns a nonzero list id or returns, so 0 never reaches
        // RetrieveStrings.
        int typeId = 0;
        if (schema.Code.Any(new string[] { StringTableLoader.GetString(52180) }))
        {
            typeId = 60001;
        }
        else if (schema.MatchPartial(StringTableLoader.GetString(149005)))
        {
            typeId = 60004;
        }
        else if (schema.MatchPartial(StringTableLoader.GetString(149017)))
        {
            typeId = 60004;
        }
        else if (schema.Code.Any(new string[] { StringTableLoader.GetString(12166) }))
        {
            typeId = 60005;
        }
        else if (schema.Code.Any(new string[] { StringTableLoader.GetString(52163) }))
        {
            typeId = 60006;
        }
        else if (schema.MatchPartial(StringTableLoader.GetString(149039)))
        {
            typeId = 60007;
        }
        else if (schema.MatchPartial(StringTableLoader.GetString(149052)))
        {
            typeId = 60008;
        }
        else if (schema.MatchPartial(StringTableLoader.GetString(148938)))
        {
            typeId = 60009;
        }
        else if (schema.MatchPartial(StringTableLoader.GetString(148954))
            || schema.MatchPartial(StringTableLoader.GetString(148980))
            || schema.MatchPartial(StringTableLoader.GetString(148871))
            || schema.MatchPartial(StringTableLoader.GetString(148882))
            || schema.MatchPartial(StringTableLoader.GetString(148909)))
        {
            typeId = 60010;
        }
        else if (schema.Code.Any(new string[] { StringTableLoader.GetString(54454) }))
        {
            typeId = 60011;
        }
        else if (schema.Code.Any(new string[] { StringTableLoader.GetString(54457) }))
        {
            typeId = 60012;
        }
        else if (schema.Code.Any(new string[] { StringTableLoader.GetString(148920) }))
        {
            typeId = 60014;
        }
        else if (schema.Code.Any(new string[] { StringTableLoader.GetString(89354) }))
        {
            typeId = 60015;
        }
        else if (schema.MatchPartial(StringTableLoader.GetString(148812))
            || schema.MatchPartial(StringTableLoader.GetString(148830))
            || schema.MatchPartial(StringTableLoader.GetString(148841))
            || schema.MatchPartial(StringTableLoader.GetString(148740)))
        {
            typeId = 60032;
        }
        else if (schema.Code.Any(new string[] { StringTableLoader.GetString(148759) }))
        {
            typeId = 60044;
        }
        else if (schema.Code.Any(new string[] { StringTableLoader.GetString(30973) }))
        {
            typeId = 60200;
        }
        else if (schema.Code.Any(new string[] { StringTableLoader.GetString(31882) }))
        {
            typeId = 60026;
        }
        else if (schema.Code.Any(new string[] { StringTableLoader.GetString(148762) }))
        {
            typeId = 60057;
        }
        else if (schema.Match(StringTableLoader.GetString(148780)))
        {
            // Two different exact matches both read the field's stored values instead of a typed
            // list.
            return this.ReadStringFieldValues(schema);
        }
        else if (schema.Match(StringTableLoader.GetString(148785)))
        {
            return this.ReadStringFieldValues(schema);
        }
        else if (schema.Match(StringTableLoader.GetString(148677)))
        {
            // These two matches bypass list ids and read options that depend on the object, the
            // second variant by entity.
            return this.ReadStringOptions(schema, obj, options);
        }
        else if (schema.Match(StringTableLoader.GetString(148695)))
        {
            return this.ReadStringOptionsByEntity(schema, obj, options);
        }
        else
        {
            // Unsupported schemas give null, not an empty sequence, so callers must check for null
            // before enumerating.
            return null;
        }

        // Reached only by the branches that set typeId.
        return RetrieveStrings(schema, typeId, options);
    }
    #endregion Status

    #region Status

    /// <summary>
    /// Name matches are tried before the type checks, and the first hit decides the reader. Three
    /// separate matches and the recent-entry type schema all share ReadIntegerFieldValues.
    /// </summary>
    public IEnumerable<IIntegerValue> Read(IntegerSchema schema, IObject obj, FieldOption options)
    {
        if (schema.Match(StringTableLoader.GetString(148709)) || schema.Match(StringTableLoader.GetString(148720)))
        {
            return this.ReadIntegerFieldValues(schema, options);
        }
        if (schema.Match(StringTableLoader.GetString(148618)) || schema.Match(StringTableLoader.GetString(148638)))
        {
            return this.ReadLeadStatusIntegers(schema, obj, options);
        }
        if (schema.Match(StringTableLoader.GetString(148649)))
        {
            return this.ReadDocumentTypeOptions(schema, obj, options);
        }
        if (schema.Match(StringTableLoader.GetString(148671)))
        {
            return this.ReadNoteTypeFieldOptions(schema, obj, options);
        }
        if (schema.Match(StringTableLoader.GetString(148545)))
        {
            return this.ReadIntegerFieldValues(schema, options);
        }
        // From here the dispatch is by runtime schema type; CommentSchema is cast because its
        // reader needs the concrete type.
        if (schema is CasePrioritySchema)
        {
            return this.ReadCasePriorities(schema, options);
        }
        if (schema is CaseSeveritySchema)
        {
            return this.ReadCaseSeverities(schema, options);
        }
        if (schema is RecentEntrySchema.RecentEntryTypeSchema)
        {
            return this.ReadIntegerFieldValues(schema, options);
        }
        if (schema is CommentSchema)
        {
            return this.ReadCommentTypeOptions((CommentSchema)schema, options);
        }
        // not supported fields
        return null;
    }

    public IEnumerable<IStringItem2> Read(StringItemSchema2 schema, IObject obj, IScope scope, FieldOption options)
    {
        // The flag is set on the shared UdfDefinitionAccess of the Context and is left set after
        // this call returns.
        Context.UdfDefinitionAccess.ItemsInScope = true;
        // The cast to UdfFieldCode throws InvalidCastException for any other code type; its TypeId
        // picks which definition list is read.
        var udfItems = new List<UdfDefinitionRecord>(Context.UdfDefinitionAccess.ReadItemsById(0, ((UdfFieldCode)schema.Code).TypeId));
        // MxCustomComparer alone decides the item order; the list is copied first because Sort
        // works in place.
        udfItems.Sort(new MxCustomComparer<UdfDefinitionRecord>());
        List<IStringItem2> itemList = new List<IStringItem2>();
        foreach (var udfItem in udfItems)
        {
            // Inactive records appear only when the caller asks for disabled options.
            if (options.IncludeDisabled || !udfItem.Inactive)
            {
                var item = schema.CreateObject<StringItem2>();
                // Each property is written only if the scope requests it, so properties outside
                // the scope keep whatever defaults CreateObject gives them.
                if (scope.Contains(StringTableLoader.GetString(16533)))
                {
                    // The record's CodeId reaches the key by being formatted as a string and
                    // parsed back.
                    item.Property<StringItemKey>(StringTableLoader.GetString(16533)).TryParse(udfItem.CodeId.ToString());
                }
                if (scope.Contains(StringTableLoader.GetString(31529)))
                {
                    item.Property<IStringValue>(StringTableLoader.GetString(31529)).Value = udfItem.Name;
                }
                // This scope entry receives the same Name as the one above, so both properties
                // show identical text.
                if (scope.Contains(StringTableLoader.GetString(16462)))
                {
                    item.Property<IStringValue>(StringTableLoader.GetString(16462)).Value = udfItem.Name;
                }
                if (scope.Contains(StringTableLoader.GetString(29691)))
                {
                    item.Property<IBooleanValue>(StringTableLoader.GetString(29691)).Value = udfItem.Inactive;
                }
                if (scope.Contains(StringTableLoader.GetString(29687)))
                {
                    item.Property<UidKey>(StringTableLoader.GetString(29687)).Assign(udfItem.RequestedBy);
                }
                if (scope.Contains(StringTableLoader.GetString(17705)))
                {
                    item.Property<UidKey>(StringTableLoader.GetString(17705)).Assign(udfItem.Creator);
                }
                if (scope.Contains(StringTableLoader.GetString(17713)))
                {
                    var _scopeCreateDate = item.Property<IDateTimeValue>(StringTableLoader.GetString(17713));
                    // The ISO creation date is parsed using the DateTimeContext of the property's
                    // own schema.
                    _scopeCreateDate.ParseIso(udfItem.CreateDate, _scopeCreateDate.Schema.DateTimeContext);
                }
                if (scope.Contains(StringTableLoader.GetString(29677)))
                {
                    // The sort value combines SortOrder and Name through GetSortValue, letting the
                    // option be sorted on a single string.
                    item.Property<IStringValue>(StringTableLoader.GetString(29677)).Value =
                        StringEnumSchema2.GetSortValue(udfItem.SortOrder, udfItem.Name);
                }
                itemList.Add(item);
            }
        }

        return itemList;
    }

    /// <summary>
    /// The string options of one list type, read like the string items above: in the comparer's
    /// order, inactive items only with IncludeDisabled, each option holding the item's name.
    /// </summary>
    public IEnumerable<IStringValue> RetrieveStrings(StringSchema schema, int typeId, FieldOption options)
    {
        // Uses the same first argument, 0, and the same comparer as the string item reader, so
        // both produce lists in the same order.
        var udfItems = new List<UdfDefinitionRecord>(Context.UdfDefinitionAccess.ReadItemsById(0, typeId));
        udfItems.Sort(new MxCustomComparer<UdfDefinitionRecord>());
        List<IStringValue> values = new List<IStringValue>();
        foreach (var udfItem in udfItems)
        {
            if (options.IncludeDisabled || !udfItem.Inactive)
            {
                // Each option is created from the field's schema, which keeps it tied to that
                // field.
                var value = schema.CreateObject<IStringValue>();
                value.Value = udfItem.Name;
                values.Add(value);
            }
        }
        return values;
    }

    /// <summary>
    /// The list from GetFilteredUserKeys is handed to FilterKeysByAccess and the same list instance
    /// is returned, so callers see whatever that call leaves in it.
    /// </summary>
    internal List<UidKey> ReadUidKeys(UidKeySchema c, bool toQueueoption)
    {
        List<UidKey> cx = new List<UidKey>();
        cx.AddRange(GetFilteredUserKeys(c, toQueueoption));
        FilterKeysByAccess(cx);

        return cx;
    }

    /// <summary>
    /// Maps 3→10, 4→11, 5→12 and 6→16. Any other status, for example 7 or 0, falls through and
    /// gives 0.
    /// </summary>
    protected int MapReasonStatus(int opportunityStatus)
    {
        switch (opportunityStatus)
        {
            case 3:
                return 10;
            case 4:
                return 11;
            case 5:
                return 12;
            case 6:
                return 16;
        }
        return 0;
    }

    /// <summary>
    /// Runs the stored query and creates one setup object per row, sharing the given schema and
    /// scope. Column 0 is the id, column 1 the step count with 0 as the fallback, and column 2 the
    /// reason.
    /// </summary>
    public IEnumerable<ISalesProcessSetupObject> ReadSalesProcessSetup(SalesProcessSetupSchema fsch, IScope scope)
    {
        SalesProcessSetupSchema mamFMT3 = fsch;
        IScope mamFMT4 = scope;
        var mamLST = new List<SalesProcessSetupObject>();
        Action<string, int, string> forEachItem =
            (id, steps, reason) => mamLST.Add(new SalesProcessSetupObject(mamFMT3, mamFMT4) { Id = id, Steps = steps, Reason = reason });

        using (System.Data.SqlClient.SqlCommand cmd = Connection.CreateCommand())
        {
            cmd.CommandText = StringTableLoader.GetString(148561);
            using (System.Data.SqlClient.SqlDataReader r = cmd.ExecuteReader())
            {
                if (r.HasRows)
                    while (r.Read())
                    {
                        string itemId = SecureRecordBase.DataColumn.ToStringValue(r[0], null);
                        int itemSteps = SecureRecordBase.DataColumn.ToInt32Value(r[1], 0);
                        string itemReason = SecureRecordBase.DataColumn.ToStringValue(r[2], null);
                        // Rows with a null id or a null reason are skipped, so the result can have
                        // fewer entries than the query returned rows.
                        if (itemId != null && itemReason != null)
                        {
                            forEachItem(itemId, itemSteps, itemReason);
                        }
                    }
            }
        }
        return mamLST;
    }

    /// <summary>
    /// A sales process key takes priority; failing that, a setup key is taken from whichever of
    /// three properties is set. Both paths build a key clause on the same setup key field, and with
    /// neither present the result stays null.
    /// </summary>
    internal MxQuery.Clause BuildOpportunityClause(IObject o)
    {
        MxQuery.Clause result = null;
        IOpportunityObject opp = o as IOpportunityObject;
        if (MxMultiValue.HasPropertyValue(opp, StringTableLoader.GetString(27973)))
        {
            SalesProcessKey key = ((IMultiValue)opp).Property<SalesProcessKey>(StringTableLoader.GetString(27973));
            result = new MxQuery.MxEntityKeyClause(StringTableLoader.GetString(18245),
                opp.Schema[StringTableLoader.GetString(28147)] as KeySchema,
                opp.Schema[StringTableLoader.GetString(28147)].CreateObject<SalesProcessSetupKey>(delegate(SalesProcessSetupKey x)
                {
                    // Only the Id is copied, into a new key created from the opportunity's setup
                    // key schema.
                    x.Id = key.Id;
                }));
        }
        else if (MxMultiValue.HasPropertyValue(opp, StringTableLoader.GetString(28147))
            || MxMultiValue.HasPropertyValue(opp, StringTableLoader.GetString(162593))
            || MxMultiValue.HasPropertyValue(opp, StringTableLoader.GetString(162616)))
        {
            SalesProcessSetupKey setupKey;
            // Inner priority: the direct setup key first, then the 162616 path, and otherwise the
            // nested process path. The nested path is the one used when only the 162593 property
            // has a value.
            if (MxMultiValue.HasPropertyValue(opp, StringTableLoader.GetString(28147)))
            {
                setupKey = ((IMultiValue)opp).Property<SalesProcessSetupKey>(StringTableLoader.GetString(28147));
            }
            else if (MxMultiValue.HasPropertyValue(opp, StringTableLoader.GetString(162616)))
            {
                setupKey = ((IMultiValue)opp).Property<SalesProcessSetupObject>(StringTableLoader.GetString(28040))
                    .Property<SalesProcessSetupKey>(StringTableLoader.GetString(16533));
            }
            else
            {
                setupKey = ((IMultiValue)opp).Property<SalesProcessObject>(StringTableLoader.GetString(27989))
                    .Property<SalesProcessSetupObject>(StringTableLoader.GetString(26447))
                    .Property<SalesProcessSetupKey>(StringTableLoader.GetString(16533));
            }
            result = new MxQuery.MxEntityKeyClause(StringTableLoader.GetString(18245),
                opp.Schema[StringTableLoader.GetString(28147)] as KeySchema,
                opp.Schema[StringTableLoader.GetString(28147)].CreateObject<SalesProcessSetupKey>(delegate(SalesProcessSetupKey x)
                {
                    x.Id = setupKey.Id;
                }));
        }
        return result;
    }

    /// <summary>
    /// Same as ReadUidKeys, except the keys come from GetSecondaryFilteredUserKeys.
    /// </summary>
    internal List<UidKey> ReadUidKeysAll(UidKeySchema c, bool toQueueoption)
    {
        List<UidKey> cx = new List<UidKey>();
        cx.AddRange(GetSecondaryFilteredUserKeys(c, toQueueoption));
        FilterKeysByAccess(cx);

        return cx;
    }

    /// <summary>
    /// Builds options in a fixed order: Unqualified, then one Active entry per database row, then
    /// Converted and Archived when searching. Unqualified is offered when there is no object, or
    /// when the object's status holds the integer 0.
    /// </summary>
    public IEnumerable<LeadStatus> ReadStatusFieldOptions(LeadStatusSchema fsch, IObject o, IScope scope,
        FieldOption options)
    {
        IList<LeadStatus> val = new List<LeadStatus>();
        // A null id falls back to the status's own ToId value; database rows always pass their
        // column-0 string.
        Action<LeadStatusSchema.Status,string, int, string> addStatus = (s,i, j, k) => val.Add(new LeadStatus(fsch, scope) { Status = s, Id = (i == null) ? s.ToId() : i, Step = j, Description = k });
        LeadStatus obs = null;
        if (ModelHelpers.HasValue(o))
        {
            obs = ((IMultiValue)o).Property<LeadStatus>(StringTableLoader.GetString(29187));
            if (obs.HasPropertyValue<IntegerField>(StringTableLoader.GetString(31529),
                (f) => ModelHelpers.SysNumeric.Equal(f.Value, 0)))
            {
                addStatus(LeadStatusSchema.Status.Unqualified, null, 0,
                    fsch.Status2DisplayValue(LeadStatusSchema.Status.Unqualified));
            }
        }
        else
        {
            addStatus(LeadStatusSchema.Status.Unqualified, null, 0, fsch.Status2DisplayValue(LeadStatusSchema.Status.Unqualified));
        }

        using (SqlCommand ct = Connection.CreateCommand())
        {
            // If the current status carries a stage setup key, that key's id goes into the query;
            // otherwise the current user's id does.
            ct.CommandText = MxMultiValue.HasPropertyValue(obs, StringTableLoader.GetString(16879))
                ? string.Format(StringTableLoader.GetString(162518), obs.Property<ProcessStageSetupKey>(StringTableLoader.GetString(16879)).Id)
                : string.Format(StringTableLoader.GetString(162197), Context.CurrentUserId);
            using (SqlDataReader opp = ct.ExecuteReader())
            {
                if (opp.HasRows)
                {
                    while (opp.Read())
                    {

                        // Typed getters are used here, so a null in columns 0 to 2 throws instead
                        // of being skipped as in ReadSalesProcessSetup.
                        addStatus(LeadStatusSchema.Status.Active, opp.GetString(0), opp.GetInt32(1),
                            opp.GetString(2));

                    }
                }
            }
        }

        // Converted and Archived are offered only for search, never as choices when editing.
        if (options.Search)
        {
            addStatus(LeadStatusSchema.Status.Converted, null, 0, fsch.Status2DisplayValue(LeadStatusSchema.Status.Converted));
            addStatus(LeadStatusSchema.Status.Archived, null, 0, fsch.Status2DisplayValue(LeadStatusSchema.Status.Archived));
        }
        return val;
    }

    /// <summary>
    /// Integer counterpart of ReadStatusFieldOptions with no database read: Active is always
    /// present, Unqualified is conditional, and Converted and Archived appear only for search.
    /// </summary>
    public IEnumerable<IIntegerValue> ReadLeadStatusIntegers(IntegerSchema schema, IObject obj, FieldOption options)
    {
        List<IIntegerValue> result = new List<IIntegerValue>();
        Action<LeadStatusSchemaV1.Status> a = X => result.Add(schema.CreateObject<IntegerField>(x =>
            {
                // The option value is the enum's numeric value, so reordering or renumbering
                // LeadStatusSchemaV1.Status changes stored values; the schema gives its label.
                x.Value = (int)X;
            })
        );

        if (ModelHelpers.HasValue(obj))
        {
            // Unqualified is offered only when the object's status integer is 0; a nonzero status
            // drops it.
            if (((IHasPropertyValue)obj).HasPropertyValue<IntegerField>(StringTableLoader.GetString(29187), x => ModelHelpers.SysNumeric.Equal(x.Value, 0)))
            {
                a(LeadStatusSchemaV1.Status.Unqualified);
            }
        }
        else
        {
            a(LeadStatusSchemaV1.Status.Unqualified);
        }

        a(LeadStatusSchemaV1.Status.Active);

        if (options.Search)
        {
            a(LeadStatusSchemaV1.Status.Converted);
            a(LeadStatusSchemaV1.Status.Archived);
        }

        return result;
    }

    /// <summary>
    /// Returns lead-owner candidates from cachedUsers. The user pass runs for sales managers, when
    /// the role is ignored, or when includeNonUsers is set. Otherwise it runs only for a lead with
    /// no owner or one owned by the current user, and in every other case the list comes back
    /// empty.
    /// </summary>
    internal List<UidKey> ReadLeadOwnerKeys(UidKeySchema c, IObject value, bool ignoreRole, bool qryop, bool includeNonUsers)
    {
        List<UidKey> q = new List<UidKey>();
        bool isUserOrGroup = false;
        bool isSalesManager = (ignoreRole || Context.Security.Role.SalesManager) || includeNonUsers;

        #region User
        if (isSalesManager)
        {
            isUserOrGroup = true;
        }
        else if (value is LeadObject)
        {
            if (MxMultiValue.HasPropertyValue(value, StringTableLoader.GetString(29366)))
            {
                if (ModelHelpers.SysString.Equal(
                    Context.CurrentUserId,
                    ((IMultiValue)value).Property<UidKey>(StringTableLoader.GetString(29366)).Uid)
                )
                {
                    isUserOrGroup = true;
                }
            }
            else
            {
                isUserOrGroup = true;
            }
        }
        if (isUserOrGroup)
        {

            foreach (IUserObject user in cachedUsers)
            {
                // qryop skips the per-user boolean check, so query lists can include users that
                // check would leave out.
                if (qryop || ((IMultiValue)user).Property<IBooleanValue>(StringTableLoader.GetString(30400)).Value == true)
                {
                    bool? lead = ((IMultiValue)user).Property<PermissionsField>(StringTableLoader.GetString(61792))
                        .Property<PermissionField>(StringTableLoader.GetString(16684)).Read;
                    // Only an explicit true counts; a missing or false read permission leaves the
                    // user out.
                    if (lead.HasValue && lead == true)
                    {
                        AddUserKey(q, user);
                    }
                }
            }
            // Access filtering runs only when users were gathered; the empty result of the other
            // path is returned as it is.
            FilterKeysByAccess(q);
        }
        #endregion User
        return q;
    }
    #endregion
}
