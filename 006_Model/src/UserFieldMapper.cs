/*
 * Copies user account data in both directions between a stored User record and an IUserObject,
 * driven by the field codes that an IScope lists. WriteUserFields moves values from the record
 * into the object, and ReadUserFields moves them back. Each one matches a field code to a helper
 * for roles, privileges, permissions, login types or group keys, and passes any other code to a
 * detail-field copier that picks a conversion by the field's schema type. The write helpers
 * overwrite target values outright. The role, privilege and permission readers copy only values
 * present on the object, so flags the caller left unset keep their stored values. A data-access
 * object is created lazily on the first group lookup and released in Dispose.
 */
using System;
using Valraria.Data;
using Valraria.Model;

internal class UserFieldMapper : UdfFieldWriter
{
    /// <summary>
    /// Null until Access is first read, and null again after a managed Dispose.
    /// </summary>
    protected UserAccess CachedAccess;

    #region Constructor And Dispose

    public UserFieldMapper(AccessContext ac) : base(ac)
    {
    }

    protected override void Dispose(bool disposing)
    {
        // Only a managed dispose releases the cached access object. Setting the field to null
        // afterwards means a later read of Access builds a fresh object instead of returning a
        // disposed one.
        if (disposing && CachedAccess != null)
        {
            CachedAccess.Dispose();
            CachedAccess = null;
        }

        // The base class is disposed after this class has released its own cached object.
        base.Dispose(disposing);
    }

    #endregion

    /// <summary>
    /// Builds the access object from the context's login string on the first read and returns that
    /// same instance on every later read until Dispose clears it.
    /// </summary>
    protected UserAccess Access
    {
        get
        {
            if (CachedAccess == null)
            {
                CachedAccess = accessContext.ValrariaData.CreateUserAccess(accessContext.LoginString);
            }

            return CachedAccess;
        }
    }

    #region Translate functions

    /// <summary>
    /// Record to object: for each code in the scope, copies the matching part of the record into
    /// the user object. The first branch whose string-table code equals the scope entry wins, so
    /// the order of the checks matters only if two codes could compare equal.
    /// </summary>
    public void WriteUserFields(User ud, IScope o, IUserObject u)
    {
        foreach (var i in o.GetScope())
        {
            // Skipped on write. ReadUserFields handles this same code by copying the object's Uid
            // into the record's UserId.
            if (FieldCode.Equals(StringTableLoader.GetString(16533), i))
            {
                continue;
            }
            else if (FieldCode.Equals(StringTableLoader.GetString(61761), i))
            {
                WriteStringField(ud, u.Property<StringValue>(i));
            }
            else if (FieldCode.Equals(StringTableLoader.GetString(30400), i))
            {
                // Despite its Read prefix, this helper sets the object's boolean from the record.
                // The value is true when any of the three login flags is set.
                ReadLoginFlag(ud, u.Property<BooleanFieldValue>(i), o.GetPropertyScope(i));
            }
            else if (FieldCode.Equals(StringTableLoader.GetString(61770), i))
            {
                // The object's login-type list is rebuilt from scratch from the record's login
                // flags.
                WriteLoginTypes(ud, u.Property<IMxEnum2List<UserSchema.TypeEnumSchema, UserSchema.TypeSchema, IIntegerValue>>(i));
            }
            else if (FieldCode.Equals(StringTableLoader.GetString(61789), i) || FieldCode.Equals(StringTableLoader.GetString(61787), i))
            {
                // Both codes go to the same role copy, so either one writes all six role flags.
                WriteRoles(ud.Rights, u.Property<IRole>(i));
            }
            else if (FieldCode.Equals(StringTableLoader.GetString(61812), i))
            {
                WritePrivileges(ud.Rights, u.Property<PrivilegesField>(i));
            }
            else if (FieldCode.Equals(StringTableLoader.GetString(61792), i))
            {
                WritePermissions(ud.Rights, u.Property<PermissionsField>(i));
            }
            else if (FieldCode.Equals(StringTableLoader.GetString(30422), i) || FieldCode.Equals(StringTableLoader.GetString(16462), i))
            {
                // These codes use the record's top-level FieldList, keyed by the schema code's
                // MaxID, not the Details list. The cast throws if that entry is not an MxString.
                CopyStringField((MxString)ud.FieldList[u.Schema[i].Code.MaxID], u.Property<StringValue>(i));
            }
            else if (FieldCode.Equals(StringTableLoader.GetString(61823), i))
            {
                // Group lookup by the record key goes through LoadGroupList, which creates the
                // cached access object on first use.
                WriteGroupKeys(LoadGroupList(ud.Key), u.Property<UidKeyEnum>(i));
            }
            else
            {
                // Any code not matched above is treated as a detail field and converted according
                // to its schema type.
                WriteDetailField(ud.Details, i, u, o);
            }
        }
    }

    /// <summary>
    /// Object to record: the mirror of WriteUserFields, copying values from the user object back
    /// into the record for each code in the scope.
    /// </summary>
    public void ReadUserFields(IUserObject u, IScope o, User ud)
    {
        foreach (var i in o.GetScope())
        {
            if (FieldCode.Equals(StringTableLoader.GetString(16533), i))
            {
                // The UidKey is fetched by looking the string-table code up again rather than by
                // i, which holds the same code once this branch is taken.
                ud.UserId.Value = u.Property<UidKey>(StringTableLoader.GetString(16533)).Uid;
            }
            else if (FieldCode.Equals(StringTableLoader.GetString(61761), i))
            {
                ReadStringField(u.Property<StringValue>(i), ud);
            }
            else if (FieldCode.Equals(StringTableLoader.GetString(61770), i))
            {
                ReadLoginTypes(u.Property<IMxEnum2List<UserSchema.TypeEnumSchema, UserSchema.TypeSchema, IIntegerValue>>(i), ud);
            }
            else if (FieldCode.Equals(StringTableLoader.GetString(61789), i) || FieldCode.Equals(StringTableLoader.GetString(61787), i))
            {
                ReadRoles(u.Property<IRole>(i), ud.Rights);
            }
            else if (FieldCode.Equals(StringTableLoader.GetString(61812), i))
            {
                ReadPrivileges(u.Property<PrivilegesField>(i), ud.Rights);
            }
            else if (FieldCode.Equals(StringTableLoader.GetString(61792), i))
            {
                ReadPermissions(u.Property<PermissionsField>(i), ud.Rights);
            }
            else if (FieldCode.Equals(StringTableLoader.GetString(30422), i))
            {
                // Only one of the two codes paired on the write side has a branch here. The other
                // code reaches ReadDetailField.
                CopyStringValue(u.Property<StringValue>(i), (MxString)ud.FieldList[u.Schema[i].Code.MaxID]);
            }
            else
            {
                // Codes with no branch here go to ReadDetailField. That includes the codes
                // WriteUserFields sends to ReadLoginFlag and WriteGroupKeys.
                ReadDetailField(u, i, ud.Details);
            }
        }
    }

    /// <summary>
    /// Looks up the field's schema and copies the record's detail value into the object using a
    /// converter for that schema type. The first matching type test wins, and a schema that matches
    /// none of them is skipped without error.
    /// </summary>
    public void WriteDetailField(User.DetailsClass a, string i, IUserObject u, IScope o)
    {
        var sc = u.Schema[i];

        if (sc is StringSchema)
        {
            // Detail values are keyed by the schema code's MaxID. Each cast throws
            // InvalidCastException if the stored entry has a different Mx type.
            CopyStringField((MxString)a.FieldList[sc.Code.MaxID], u.Property<StringValue>(i));
        }
        else if (sc is EmailSchema)
        {
            // Email fields do not use MaxID. They always use one fixed detail key and copy through
            // a fixed string sub-property of the email field.
            CopyStringField((MxString)a.FieldList[StringTableLoader.GetString(57074)], u.Property<EmailField>(i).Property<StringValue>(StringTableLoader.GetString(11525)));
        }
        else if (sc is DateTimeSchema)
        {
            CopyFieldToDateTime((MxDateTime)a.FieldList[sc.Code.MaxID], u.Property<DateTimeField>(i));
        }
        else if (sc is CurrencySchema)
        {
            // Currency, numeric and boolean conversions also receive the property's own scope from
            // the IScope.
            CopyDoubleToCurrency((MxDouble)a.FieldList[sc.Code.MaxID], u.Property<ICurrency>(i), o.GetPropertyScope(i));
        }
        else if (sc is NumericSchema)
        {
            // The numeric property is cast to the concrete Numeric type, so an object that returns
            // another NumericField implementation makes this cast throw.
            CopyDoubleToNumeric((MxDouble)a.FieldList[sc.Code.MaxID], (Numeric)u.Property<NumericField>(i), o.GetPropertyScope(i));
        }
        else if (sc is BooleanSchema)
        {
            CopyFieldToBoolean((MxBoolean)a.FieldList[sc.Code.MaxID], u.Property<BooleanFieldValue>(i), o.GetPropertyScope(i));
        }
        else if (sc is StringEnumSchema)
        {
            // String-enum values are stored in the record as an MxTable.
            CopyTableToEnumField((MxTable)a.FieldList[sc.Code.MaxID], u.Property<StringEnumField>(i));
        }
    }

    /// <summary>
    /// The reverse of WriteDetailField, with the same schema type tests and the same keys. No
    /// property scope is passed on this side.
    /// </summary>
    public void ReadDetailField(IUserObject u, string i, User.DetailsClass a)
    {
        var sc = u.Schema[i];

        if (sc is StringSchema)
        {
            CopyStringValue(u.Property<StringValue>(i), (MxString)a.FieldList[sc.Code.MaxID]);
        }
        else if (sc is EmailSchema)
        {
            CopyStringValue(u.Property<EmailField>(i).Property<StringValue>(StringTableLoader.GetString(11525)), (MxString)a.FieldList[StringTableLoader.GetString(57074)]);
        }
        else if (sc is DateTimeSchema)
        {
            CopyDateTimeToField(u.Property<DateTimeField>(i), (MxDateTime)a.FieldList[sc.Code.MaxID]);
        }
        else if (sc is CurrencySchema)
        {
            CopyCurrencyToDouble(u.Property<ICurrency>(i), (MxDouble)a.FieldList[sc.Code.MaxID]);
        }
        else if (sc is NumericSchema)
        {
            CopyNumericToDouble((Numeric)u.Property<NumericField>(i), (MxDouble)a.FieldList[sc.Code.MaxID]);
        }
        else if (sc is BooleanSchema)
        {
            CopyBooleanToField(u.Property<BooleanFieldValue>(i), (MxBoolean)a.FieldList[sc.Code.MaxID]);
        }
        else if (sc is StringEnumSchema)
        {
            CopyEnumFieldToTable(u.Property<StringEnumField>(i), (MxTable)a.FieldList[sc.Code.MaxID]);
        }
    }

    public void WriteStringField(User u, StringValue v)
    {
    }

    public void ReadStringField(StringValue p, User u)
    {
    }

    /// <summary>
    /// All six record role flags overwrite the matching IRole properties, whether or not the object
    /// already held values.
    /// </summary>
    protected void WriteRoles(User.RightsClass p, IRole role)
    {
        role.Administrator = p.Administrator.Value;
        role.CustomerServiceManager = p.CustomerServiceManager.Value;
        role.CustomerServiceRepresentative = p.CustomerServiceRepresentative.Value;
        role.KnowledgeBaseApprover = p.KnowledgeBaseApprover.Value;
        role.SalesManager = p.SalesManager.Value;
        role.SalesRepresentative = p.SalesRepresentative.Value;
    }

    /// <summary>
    /// Each role flag is copied only when the IRole reports a value for its property name, so a
    /// role left unset on the object keeps the record's current value.
    /// </summary>
    protected void ReadRoles(IRole role, User.RightsClass p)
    {
        if (role.HasPropertyValue(StringTableLoader.GetString(59897)))
        {
            p.Administrator.Value = role.Administrator;
        }

        if (role.HasPropertyValue(StringTableLoader.GetString(59771)))
        {
            p.SalesManager.Value = role.SalesManager;
        }

        if (role.HasPropertyValue(StringTableLoader.GetString(59656)))
        {
            p.SalesRepresentative.Value = role.SalesRepresentative;
        }

        if (role.HasPropertyValue(StringTableLoader.GetString(59684)))
        {
            p.CustomerServiceManager.Value = role.CustomerServiceManager;
        }

        if (role.HasPropertyValue(StringTableLoader.GetString(59699)))
        {
            p.CustomerServiceRepresentative.Value = role.CustomerServiceRepresentative;
        }

        if (role.HasPropertyValue(StringTableLoader.GetString(59601)))
        {
            p.KnowledgeBaseApprover.Value = role.KnowledgeBaseApprover;
        }
    }

    /// <summary>
    /// Sixteen permission areas, each taking a PermissionField by a fixed string-table key and four
    /// record flags. ReadPermissions uses the same keys in the same order.
    /// </summary>
    protected void WritePermissions(User.RightsClass r, PermissionsField o)
    {
        SetPermissionFlags(r.UserInsert, r.UserRead, r.UserModify, r.UserDelete, o.Property<PermissionField>(StringTableLoader.GetString(8814)));

        SetPermissionFlags(r.SetupUdfInsert, r.SetupUdfRead, r.SetupUdfModify, r.SetupUdfDelete, o.Property<PermissionField>(StringTableLoader.GetString(8819)));

        SetPermissionFlags(r.AbEntryInsert, r.AbEntryRead, r.AbEntryModify, r.AbEntryDelete, o.Property<PermissionField>(StringTableLoader.GetString(8713)));

        SetPermissionFlags(r.MailingAddressInsert, r.MailingAddressRead, r.MailingAddressModify, r.MailingAddressDelete, o.Property<PermissionField>(StringTableLoader.GetString(8733)));

        SetPermissionFlags(r.CustomerServiceInsert, r.CustomerServiceRead, r.CustomerServiceModify, r.CustomerServiceDelete, o.Property<PermissionField>(StringTableLoader.GetString(8736)));

        SetPermissionFlags(r.OpportunityInsert, r.OpportunityRead, r.OpportunityModify, r.OpportunityDelete, o.Property<PermissionField>(StringTableLoader.GetString(16650)));

        SetPermissionFlags(r.UdfInsert, r.UdfRead, r.UdfModify, r.UdfDelete, o.Property<PermissionField>(StringTableLoader.GetString(8752)));

        SetPermissionFlags(r.NoteInsert, r.NoteRead, r.NoteModify, r.NoteDelete, o.Property<PermissionField>(StringTableLoader.GetString(8642)));

        SetPermissionFlags(r.DocumentInsert, r.DocumentRead, r.DocumentModify, r.DocumentDelete, o.Property<PermissionField>(StringTableLoader.GetString(8648)));

        SetPermissionFlags(r.KnowledgeBaseInsert, r.KnowledgeBaseRead, r.KnowledgeBaseModify, r.KnowledgeBaseDelete, o.Property<PermissionField>(StringTableLoader.GetString(8658)));

        SetPermissionFlags(r.CampaignInsert, r.CampaignRead, r.CampaignModify, r.CampaignDelete, o.Property<PermissionField>(StringTableLoader.GetString(16670)));

        SetPermissionFlags(r.ActionPlanLibInsert, r.ActionPlanLibRead, r.ActionPlanLibModify, r.ActionPlanLibDelete, o.Property<PermissionField>(StringTableLoader.GetString(8672)));

        SetPermissionFlags(r.CompanyLibraryInsert, r.CompanyLibraryRead, r.CompanyLibraryModify, r.CompanyLibraryDelete, o.Property<PermissionField>(StringTableLoader.GetString(8690)));

        SetPermissionFlags(r.QuotaInsert, r.QuotaRead, r.QuotaModify, r.QuotaDelete, o.Property<PermissionField>(StringTableLoader.GetString(8577)));

        SetPermissionFlags(r.DashboardInsert, r.DashboardRead, r.DashboardModify, r.DashboardDelete, o.Property<PermissionField>(StringTableLoader.GetString(8591)));

        SetPermissionFlags(r.ProductCatalogInsert, r.ProductCatalogRead, r.ProductCatalogModify, r.ProductCatalogDelete, o.Property<PermissionField>(StringTableLoader.GetString(8593)));
    }

    protected void ReadPermissions(PermissionsField o, User.RightsClass r)
    {
        ReadPermissionFlags(o.Property<PermissionField>(StringTableLoader.GetString(8814)), r.UserInsert, r.UserRead, r.UserModify, r.UserDelete);

        ReadPermissionFlags(o.Property<PermissionField>(StringTableLoader.GetString(8819)), r.SetupUdfInsert, r.SetupUdfRead, r.SetupUdfModify, r.SetupUdfDelete);

        ReadPermissionFlags(o.Property<PermissionField>(StringTableLoader.GetString(8713)), r.AbEntryInsert, r.AbEntryRead, r.AbEntryModify, r.AbEntryDelete);

        ReadPermissionFlags(o.Property<PermissionField>(StringTableLoader.GetString(8733)), r.MailingAddressInsert, r.MailingAddressRead, r.MailingAddressModify, r.MailingAddressDelete);

        ReadPermissionFlags(o.Property<PermissionField>(StringTableLoader.GetString(8736)), r.CustomerServiceInsert, r.CustomerServiceRead, r.CustomerServiceModify, r.CustomerServiceDelete);

        ReadPermissionFlags(o.Property<PermissionField>(StringTableLoader.GetString(16650)), r.OpportunityInsert, r.OpportunityRead, r.OpportunityModify, r.OpportunityDelete);

        ReadPermissionFlags(o.Property<PermissionField>(StringTableLoader.GetString(8752)), r.UdfInsert, r.UdfRead, r.UdfModify, r.UdfDelete);

        ReadPermissionFlags(o.Property<PermissionField>(StringTableLoader.GetString(8642)), r.NoteInsert, r.NoteRead, r.NoteModify, r.NoteDelete);

        ReadPermissionFlags(o.Property<PermissionField>(StringTableLoader.GetString(8648)), r.DocumentInsert, r.DocumentRead, r.DocumentModify, r.DocumentDelete);

        ReadPermissionFlags(o.Property<PermissionField>(StringTableLoader.GetString(8658)), r.KnowledgeBaseInsert, r.KnowledgeBaseRead, r.KnowledgeBaseModify, r.KnowledgeBaseDelete);

        ReadPermissionFlags(o.Property<PermissionField>(StringTableLoader.GetString(16670)), r.CampaignInsert, r.CampaignRead, r.CampaignModify, r.CampaignDelete);

        ReadPermissionFlags(o.Property<PermissionField>(StringTableLoader.GetString(8672)), r.ActionPlanLibInsert, r.ActionPlanLibRead, r.ActionPlanLibModify, r.ActionPlanLibDelete);

        ReadPermissionFlags(o.Property<PermissionField>(StringTableLoader.GetString(8690)), r.CompanyLibraryInsert, r.CompanyLibraryRead, r.CompanyLibraryModify, r.CompanyLibraryDelete);

        ReadPermissionFlags(o.Property<PermissionField>(StringTableLoader.GetString(8577)), r.QuotaInsert, r.QuotaRead, r.QuotaModify, r.QuotaDelete);

        ReadPermissionFlags(o.Property<PermissionField>(StringTableLoader.GetString(8591)), r.DashboardInsert, r.DashboardRead, r.DashboardModify, r.DashboardDelete);

        ReadPermissionFlags(o.Property<PermissionField>(StringTableLoader.GetString(8593)), r.ProductCatalogInsert, r.ProductCatalogRead, r.ProductCatalogModify, r.ProductCatalogDelete);
    }

    /// <summary>
    /// Maps the record's insert/read/modify/delete flags to the field's Create/Read/Update/Delete,
    /// overwriting all four.
    /// </summary>
    protected void SetPermissionFlags(MxBoolean insert, MxBoolean read, MxBoolean modify, MxBoolean delete, PermissionField p)
    {
        p.Create = insert.Value;
        p.Read = read.Value;
        p.Update = modify.Value;
        p.Delete = delete.Value;
    }

    /// <summary>
    /// Copies each of the field's nullable flags only when it has a value. For example, Create =
    /// true with the other three null sets insert to true and leaves read, modify and delete
    /// unchanged.
    /// </summary>
    protected void ReadPermissionFlags(PermissionField p, MxBoolean insert, MxBoolean read, MxBoolean modify, MxBoolean delete)
    {
        if (p.Create.HasValue)
        {
            insert.Value = p.Create.Value;
        }

        if (p.Read.HasValue)
        {
            read.Value = p.Read.Value;
        }

        if (p.Update.HasValue)
        {
            modify.Value = p.Update.Value;
        }

        if (p.Delete.HasValue)
        {
            delete.Value = p.Delete.Value;
        }
    }

    protected void WritePrivileges(User.RightsClass p, PrivilegesField u)
    {
        // The helper always overwrites the named boolean sub-property of the privileges field with
        // the record flag's value.
        Action<MxBoolean, string, PrivilegesField> set = (b, s, f) => { f.Property<BooleanFieldValue>(s).Value = b.Value; };

        set(p.AllowGlobalEdit, StringTableLoader.GetString(60236), u);

        set(p.AllowPublicEntries, StringTableLoader.GetString(60247), u);

        set(p.AllowPrivateEntries, StringTableLoader.GetString(60261), u);

        set(p.AllowImport, StringTableLoader.GetString(50322), u);

        set(p.AllowExport, StringTableLoader.GetString(60276), u);

        set(p.AllowSyncContactsWithOutlook, StringTableLoader.GetString(60275), u);

        set(p.AllowModifySystemTables, StringTableLoader.GetString(60160), u);

        set(p.ModifyNoteProperties, StringTableLoader.GetString(60179), u);

        set(p.AllowModifyEmailTemplates, StringTableLoader.GetString(60200), u);

        set(p.AllowModifyKeyFields, StringTableLoader.GetString(60101), u);

        set(p.AllowModifyOtherUsersGeneralInfo, StringTableLoader.GetString(60117), u);

        set(p.AllowModifyOtherUsersPrivateEntries, StringTableLoader.GetString(60137), u);

        set(p.AllowModifyDeleteOtherUsersNotes, StringTableLoader.GetString(60032), u);

        set(p.AllowManageCurrencies, StringTableLoader.GetString(60062), u);

        set(p.AllowReadAuditLog, StringTableLoader.GetString(60079), u);
    }

    protected void ReadPrivileges(PrivilegesField u, User.RightsClass p)
    {
        // The lambda captures u and copies a privilege only when the field holds a value for that
        // name, so absent privileges keep the record's current setting.
        Action<string, MxBoolean> set = (s, b) =>
        {
            if (u.HasPropertyValue(s))
            {
                b.Value = u.Property<BooleanFieldValue>(s).Value;
            }
        };

        set(StringTableLoader.GetString(60236), p.AllowGlobalEdit);

        set(StringTableLoader.GetString(60247), p.AllowPublicEntries);

        set(StringTableLoader.GetString(60261), p.AllowPrivateEntries);

        set(StringTableLoader.GetString(50322), p.AllowImport);

        set(StringTableLoader.GetString(60276), p.AllowExport);

        set(StringTableLoader.GetString(60275), p.AllowSyncContactsWithOutlook);

        set(StringTableLoader.GetString(60160), p.AllowModifySystemTables);

        set(StringTableLoader.GetString(60179), p.ModifyNoteProperties);

        set(StringTableLoader.GetString(60200), p.AllowModifyEmailTemplates);

        set(StringTableLoader.GetString(60101), p.AllowModifyKeyFields);

        set(StringTableLoader.GetString(60117), p.AllowModifyOtherUsersGeneralInfo);

        set(StringTableLoader.GetString(60137), p.AllowModifyOtherUsersPrivateEntries);

        set(StringTableLoader.GetString(60032), p.AllowModifyDeleteOtherUsersNotes);

        set(StringTableLoader.GetString(60062), p.AllowManageCurrencies);

        set(StringTableLoader.GetString(60079), p.AllowReadAuditLog);
    }

    /// <summary>
    /// Encodes the record's three login flags as integer codes 1, 2 and 3. For example, if only
    /// AllowPortalLogin is set, the list becomes [2]. If all three are set, it becomes [1, 2, 3].
    /// </summary>
    protected void WriteLoginTypes(User u, IMxEnum2List<UserSchema.TypeEnumSchema, UserSchema.TypeSchema, IIntegerValue> p)
    {
        // Clearing first makes the list reflect only the current flags, not entries from an
        // earlier write.
        p.Clear();

        if (u.Rights.AllowValrariaLogin.Value)
        {
            p.Add(new IntegerValue(p.Schema.Item) { Value = 1 });
        }

        if (u.Rights.AllowPortalLogin.Value)
        {
            p.Add(new IntegerValue(p.Schema.Item) { Value = 2 });
        }

        if (u.Rights.AllowServiceLogin.Value)
        {
            p.Add(new IntegerValue(p.Schema.Item) { Value = 3 });
        }

        // When no flag added an entry, a single 0 is added, so the list is never left empty.
        if (!p.HasValue)
        {
            p.Add(new IntegerValue(p.Schema.Item) { Value = 0 });
        }
    }

    /// <summary>
    /// Decodes login-type codes back into record flags. For example, [1, 3] sets the first and
    /// third flags true and leaves the portal flag false.
    /// </summary>
    protected void ReadLoginTypes(IMxEnum2List<UserSchema.TypeEnumSchema, UserSchema.TypeSchema, IIntegerValue> p, User u)
    {
        // All five login flags are reset to false first. That includes the two wireless flags,
        // which no code in the loop below sets back to true.
        u.Rights.AllowValrariaLogin.Value = false;
        u.Rights.AllowPortalLogin.Value = false;

        u.Rights.AllowServiceLogin.Value = false;
        u.Rights.AllowWirelessLogin.Value = false;
        u.Rights.AllowWirelessLoginLite.Value = false;

        // An empty list leaves every login flag false.
        if (p.HasValue)
        {
            foreach (var value in p)
            {
                if (value.HasValue)
                {
                    // Entries without a value, and codes other than 1, 2 and 3 (including the 0
                    // that WriteLoginTypes adds), are ignored.
                    switch (value.Value)
                    {
                        case 1:
                            u.Rights.AllowValrariaLogin.Value = true;
                            break;
                        case 2:
                            u.Rights.AllowPortalLogin.Value = true;
                            break;
                        case 3:
                            u.Rights.AllowServiceLogin.Value = true;
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The scope argument o is not used.
    /// </summary>
    protected void ReadLoginFlag(User u, BooleanFieldValue p, IScope o)
    {
        p.Value = u.Rights.AllowValrariaLogin.Value || u.Rights.AllowPortalLogin.Value || u.Rights.AllowServiceLogin.Value;
    }

    /// <summary>
    /// Adds each group's key to the enum with true as the second argument. Nothing removes keys
    /// that the enum already holds.
    /// </summary>
    protected void WriteGroupKeys(GroupList groups, UidKeyEnum keys)
    {
        foreach (Group group in groups)
        {
            keys.AddKey(group.Key, true);
        }
    }

    /// <summary>
    /// Virtual, so a subclass can supply groups without going through the cached access object. The
    /// default implementation creates that object on its first call.
    /// </summary>
    protected virtual GroupList LoadGroupList(string key)
    {
        return Access.ReadGroupList(key);
    }

    #endregion
}
