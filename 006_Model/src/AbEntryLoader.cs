/*
 * Copies address-book entries between data-layer records (AbEntry, Address) and schema-driven
 * model objects, moving only the properties named in the caller's IScope. LoadEntryFields is the
 * main dispatcher: for each scoped property it looks up the field schema and hands off to a helper
 * based on the field code or schema type. The phone, email, address, territory, key and
 * account-manager helpers work in both directions. A data-access object is created lazily on first
 * use through EntryAccess and released in Dispose. SetSecurity installs the handlers that the
 * security-status fields and the address handler rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;

/// <summary>
/// Shares its copy helpers (CopyStringField, ParseUidFromString and the like) with UdfFieldWriter,
/// and adds the entry-specific mapping on top of them.
/// </summary>
internal class AbEntryLoader : UdfFieldWriter
{
    /// <summary>
    /// Filled lazily by the EntryAccess getter, and disposed and set to null in Dispose so that a
    /// later use would build a new one.
    /// </summary>
    protected AbEntryAccess entryAccess;
    /// <summary>
    /// A cached handler built by SecHandlerAddress from abEntrySecHandler's context. SetSecurity
    /// sets it to null so it is rebuilt for the new context.
    /// </summary>
    protected AddressSecHandler addressSecHandler;
    /// <summary>
    /// Set by SetSecurity, and null when no security context was given. LoadEntryFields passes it
    /// to SecStatus2LvlExField.Update.
    /// </summary>
    protected AbEntrySecHandler abEntrySecHandler;

    /// <summary>
    /// Only forwards the context. The access object and security handlers start out null until
    /// EntryAccess or SetSecurity supplies them.
    /// </summary>
    public AbEntryLoader(AccessContext ac) : base(ac)
    {
    }

    protected void LoadEntryFields(AbEntry abject, IScope scope, IAbEntryObject iAbEntry)
    {
        // The security descriptor is read only when the scope names one of two specific
        // properties, so an entry that needs no access fields skips this read. In every other case
        // desc stays null on its way to the access and status branches below.
        ISecDescriptor2LvlEx desc = null;
        if (scope.Contains(StringTableLoader.GetString(32052)) || scope.Contains(StringTableLoader.GetString(29978)))
        {
            desc = abject.GetSecDescriptor(accessContext);
        }
        foreach (var prop in scope.GetScope())
        {
            // The key property is skipped here because callers set the model key separately, for
            // example through ResetKey or Key.TryParse in TryLoadEntry.
            if (ModelHelpers.CaselessSysEqual(prop, StringTableLoader.GetString(16533))) continue;
            MxFieldSchema schema = iAbEntry.Schema[prop];
            // Properties that the model schema does not know are ignored instead of raising an
            // error.
            if (schema == null) continue;
            // Checks on specific field codes come before the generic checks on schema type. That
            // way the label, account-manager and full-name fields get their own handling even if
            // their schema type would also match a generic branch.
            if (schema.Code.Any(new string[] { StringTableLoader.GetString(16571) }))
                SetEntryLabel(abject, iAbEntry.Property<IStringValue>(StringTableLoader.GetString(16571)));
            else if (schema.Code.Any(new string[] { StringTableLoader.GetString(11848) }))
                LoadAccountManagers(abject, iAbEntry.Property<UidKeyEnum>(prop), iAbEntry);
            else if (schema.Code.Any(new string[] { StringTableLoader.GetString(16875) }))
                SetFullName(abject, iAbEntry.Property<StringValue>(prop));
            else if (schema is StringSchema)
                CopyStringField((MxString)abject.FieldList[schema.Code.MaxID], iAbEntry.Property<StringValue>(prop));
            else if (schema is StringEnumSchema)
                CopyTableToEnumField((MxTable)abject.FieldList[schema.Code.MaxID], iAbEntry.Property<StringEnumField>(prop));
            else if (schema is DateTimeSchema)
                CopyFieldToDateTime((MxDateTime)abject.FieldList[schema.Code.MaxID], iAbEntry.Property<DateTimeField>(prop));
            else if (schema is UidKeySchema)
                ParseUidFromString((MxString)abject.FieldList[schema.Code.MaxID], true, iAbEntry.Property<UidKey>(prop));
            else if (schema is KeySchema)
            {
                // Within key schemas, one code maps to the entry's own key (resolved through
                // LoadEntryKey) and another maps to the territory key. All other key fields are
                // parsed from the string field at the schema's MaxID.
                if (schema.Code.Any(new string[] { StringTableLoader.GetString(54704) }))
                    LoadEntryKey(abject.Key, iAbEntry.Property<AbEntryKey>(prop));
                else if (FieldCode.Equals(schema.Code.ID, StringTableLoader.GetString(53895)))
                    ParseTerritoryKey((MxString)abject.FieldList[StringTableLoader.GetString(54675)], iAbEntry.Property<TerritoryKey>(prop));
                else
                    ParseKeyFromString((MxString)abject.FieldList[schema.Code.MaxID], iAbEntry.Property<AbEntryKey>(prop));
            }
            else if (schema is SecAccess2LvlSchema)
                CopyDescriptorToAccess(desc, iAbEntry.Property<ISecAccess2Lvl>(prop));
            else if (schema is CurrencySchema)
                CopyDoubleToCurrency((MxDouble)abject.FieldList[schema.Code.MaxID], iAbEntry.Property<ICurrency>(prop), scope.GetPropertyScope(prop));
            else if (schema is DurationSchema)
                CopyFieldToDuration((MxDuration)abject.FieldList[schema.Code.MaxID], iAbEntry.Property<Duration>(prop));
            else if (schema is NumericSchema)
                CopyDoubleToNumeric((MxDouble)abject.FieldList[schema.Code.MaxID], (Numeric)iAbEntry.Property<NumericField>(prop), scope.GetPropertyScope(prop));
            else if (schema is BooleanSchema)
                CopyFieldToBoolean(abject.FieldList[schema.Code.MaxID], iAbEntry.Property<BooleanFieldValue>(prop), scope.GetPropertyScope(prop));
            else if (schema is AddressSchema)
                SaveAddressFields(abject.CurrentAddress, scope.GetPropertyScope(StringTableLoader.GetString(11525)), iAbEntry.Property<AddressObject>(prop), iAbEntry.Key.Value);
            else if (schema is PhoneSchema)
            {
                // Maps the four phone field codes to phone slots 1 to 4. Any unrecognised code
                // falls back to slot 1, the same slot whose Boolean flag SavePhoneField sets to
                // true.
                int type;
                if (FieldCode.Equals(schema.Code.ID, StringTableLoader.GetString(8978))) type = 1;
                else if (FieldCode.Equals(schema.Code.ID, StringTableLoader.GetString(8985))) type = 2;
                else if (FieldCode.Equals(schema.Code.ID, StringTableLoader.GetString(8992))) type = 3;
                else if (FieldCode.Equals(schema.Code.ID, StringTableLoader.GetString(9007))) type = 4;
                else type = 1;
                // The phone's own sub-scope decides which phone properties are filled.
                SavePhoneField(abject, type, scope.GetPropertyScope(prop), iAbEntry.Property<PhoneField>(prop));
            }
            else if (schema is PhoneEnumSchema)
                SavePhoneFields(abject, scope.GetPropertyScope(StringTableLoader.GetString(54779)).GetPropertyScope(StringTableLoader.GetString(30915)), iAbEntry.Property<PhoneEnumArray>(StringTableLoader.GetString(54779)));
            else if (schema is EmailSchema)
            {
                // Email codes map to slots 1 to 3, with slot 1 as the fallback for any
                // unrecognised code.
                int index;
                if (FieldCode.Equals(schema.Code.ID, StringTableLoader.GetString(11531))) index = 1;
                else if (FieldCode.Equals(schema.Code.ID, StringTableLoader.GetString(11538))) index = 2;
                else if (FieldCode.Equals(schema.Code.ID, StringTableLoader.GetString(11545))) index = 3;
                else index = 1;
                // The enum branches below read their sub-scope and value from fixed property
                // names, not from prop. This is because every slot shares the same nested item
                // scope.
                SaveEmailField(abject, index, scope.GetPropertyScope(prop), iAbEntry.Property<EmailField>(prop));
            }
            else if (schema is EmailEnumSchema)
                SaveEmailFields(abject, scope.GetPropertyScope(StringTableLoader.GetString(54658)).GetPropertyScope(StringTableLoader.GetString(30915)), iAbEntry.Property<EmailEnumField>(StringTableLoader.GetString(54658)));
            else if (schema is TerritorySchema)
                LoadTerritory((MxString)abject.FieldList[schema.Code.MaxID], iAbEntry.Property<ITerritoryObject>(prop));
            else if (schema is TerritoryStatusSchema)
                CopyIntegerToRef((MxInteger)abject.FieldList[schema.Code.MaxID], iAbEntry.Property<RefIntegerField>(prop), scope.GetPropertyScope(prop));
            else if (schema is SecStatus2LvlExSchema)
                iAbEntry.Property<SecStatus2LvlExField>(prop).Update(abEntrySecHandler, desc, scope.GetPropertyScope(prop));
            else if (schema is AbEntrySchema && schema.Code.Any(new string[] { StringTableLoader.GetString(54715) }))
                LoadEntryKey(abject.Key, iAbEntry.Property<AbEntryObject>(prop).Key);
        }
    }

    /// <summary>
    /// Fills a model address from a data-layer Address, and is also given the owning entry's key as
    /// a string. The model key is replaced only when the data key is non-empty and parses.
    /// </summary>
    protected void SaveAddressFields(Address adr, IScope scope, IAddressObject iAdr, string refAbEntryKey)
    {
        // An empty data key leaves the model address key as it was.
        if (!string.IsNullOrEmpty(adr.Key))
        {
            // The key object is created from the schema of the key property, so it matches the
            // model's key type.
            AddressKey key = iAdr.Schema[StringTableLoader.GetString(16533)].CreateObject<AddressKey>();
            if (key.TryParse(adr.Key))
                iAdr.ResetKey(key);
        }
        // Each property is matched by name before its schema type is considered. This lets the
        // three named properties take priority over the general string and geolocation copies.
        foreach (var prop in scope.GetScope())
        {
            // Skips the key property, which was already handled above the loop.
            if (ModelHelpers.CaselessSysEqual(StringTableLoader.GetString(16533), prop)) continue;
            MxFieldSchema schema = iAdr.Schema[prop];
            // One named Boolean property is always set to true, whatever the data record holds.
            if (ModelHelpers.CaselessSysEqual(StringTableLoader.GetString(17697), prop))
                iAdr.Property<BooleanFieldValue>(prop).Value = true;
            else if (ModelHelpers.CaselessSysEqual(StringTableLoader.GetString(16529), prop))
                iAdr.Property<MxEntityKey>(prop).TryParse(refAbEntryKey);
            else if (ModelHelpers.CaselessSysEqual(StringTableLoader.GetString(16462), prop))
                CopyStringField((MxString)adr.FieldList[StringTableLoader.GetString(17755)], iAdr.Property<StringValue>(prop));
            else if (schema is StringSchema)
                CopyStringField((MxString)adr.FieldList[schema.Code.MaxID], iAdr.Property<StringValue>(prop));
            else if (schema is GeoLocationSchema)
                CopyAddressLocation(adr, iAdr.Property<IGeoLocation>(StringTableLoader.GetString(49854)));
        }
    }

    /// <summary>
    /// The reverse of SaveAddressFields: copies the model address's scoped properties into a data
    /// Address. The key is carried over only when the model has one.
    /// </summary>
    protected void CopyAddressToData(IAddressObject iAdr, Address adr)
    {
        if (iAdr.Key.HasValue)
            adr.ResetKey(iAdr.Key.Value);
        foreach (var prop in iAdr.GetScope())
        {
            MxFieldSchema schema = iAdr.Schema[prop];
            // Boolean properties are skipped, so the flag that SaveAddressFields forces to true
            // never reaches the data record.
            if (schema is BooleanSchema)
                continue;
            else if (schema is StringSchema)
                CopyStringValue(iAdr.Property<StringValue>(prop), (MxString)adr.FieldList[schema.Code.MaxID]);
            else if (schema is GeoLocationSchema)
                CopyLocationToAddress(iAdr.Property<IGeoLocation>(StringTableLoader.GetString(49854)), adr);
        }
    }

    /// <summary>
    /// Writes a type label chosen by the runtime type of the entry. The checks run in the order
    /// Company, Contact, DefaultEntry, Individual, and the first match wins. A DefaultEntry gets
    /// null, and any other type gets a shared fallback string.
    /// </summary>
    protected void SetEntryLabel(AbEntry abAccess, IStringValue myField)
    {
        var c = abAccess as Company;
        if (c != null)
        {
            myField.Value = StringTableLoader.GetString(16751);
            return;
        }
        var r = abAccess as Contact;
        if (r != null)
        {
            myField.Value = StringTableLoader.GetString(16762);
            return;
        }
        if (abAccess is DefaultEntry)
        {
            myField.Value = null;
            return;
        }
        if (abAccess is Individual)
        {
            myField.Value = StringTableLoader.GetString(16759);
            return;
        }
        myField.Value = StringTableLoader.GetString(55482);
    }

    /// <summary>
    /// Builds the display name with DisplayNameBinding.FormatName. For a Company, only the
    /// company-name field is passed and the three name parts are empty strings. Individual and
    /// Contact pass last, first and middle name plus the company name. Any other type gets the same
    /// fallback string that SetEntryLabel uses.
    /// </summary>
    protected void SetFullName(AbEntry abAccess, IStringValue iAbbrev)
    {
        MxString lastName = abAccess.FieldList[StringTableLoader.GetString(12163)] as MxString;
        MxString firstName = abAccess.FieldList[StringTableLoader.GetString(12181)] as MxString;
        MxString middleName = abAccess.FieldList[StringTableLoader.GetString(12184)] as MxString;
        MxString coName = abAccess.FieldList[StringTableLoader.GetString(12221)] as MxString;
        if (abAccess is Company)
            iAbbrev.Value = AbEntryQuery.DisplayNameBinding.FormatName("", "", "", coName.Value);
        else if (abAccess is Individual)
            iAbbrev.Value = AbEntryQuery.DisplayNameBinding.FormatName(lastName.Value, firstName.Value, middleName.Value, coName.Value);
        else if (abAccess is Contact)
            iAbbrev.Value = AbEntryQuery.DisplayNameBinding.FormatName(lastName.Value, firstName.Value, middleName.Value, coName.Value);
        else
            iAbbrev.Value = StringTableLoader.GetString(55482);
    }

    /// <summary>
    /// Copies one numbered phone from the entry's flat fields into a phone object. Property names
    /// are lowercased and matched against known names, and the data field name comes from a format
    /// template with phoneType as its argument. For example, phoneType 3 fills the template with 3.
    /// </summary>
    protected void SavePhoneField(AbEntry abAccess, int phoneType, IScope iScope, IPhoneField iPhone)
    {
        foreach (var propName in iScope.GetScope())
        {
            var mySchema = iPhone.Schema[propName];
            switch (mySchema)
            {
                case BooleanSchema bools:
                    // The Boolean flag is true only for slot 1, so in SavePhoneFields only the
                    // first phone is marked this way.
                    iPhone.Property<BooleanFieldValue>(propName).Value = (phoneType == 1 ? true : false);
                    continue;
                case StringSchema str:
                    string myFieldName;
                    string lowerName = ModelHelpers.ToSysLower(propName);
                    if (lowerName == StringTableLoader.GetString(52229))
                        myFieldName = string.Format(StringTableLoader.GetString(36134), phoneType);
                    else if (lowerName == StringTableLoader.GetString(60627) || lowerName == StringTableLoader.GetString(54373))
                        myFieldName = string.Format(StringTableLoader.GetString(36146), phoneType);
                    else if (lowerName == StringTableLoader.GetString(36124))
                        myFieldName = string.Format(StringTableLoader.GetString(36155), phoneType);
                    else
                        throw new MxNotImplementedException(iPhone.Schema, propName);
                    CopyStringField(abAccess.FieldList[myFieldName] as MxString, iPhone.Property<StringValue>(propName));
                    continue;
                default:
                    continue;
            }
        }
    }

    /// <summary>
    /// Walks four phone slots and passes i + 1, so array index 0 becomes phone type 1 and index 3
    /// becomes type 4. The same sub-scope is applied to each slot.
    /// </summary>
    protected void SavePhoneFields(AbEntry abAccess, IScope iScope, PhoneEnumArray iPhoneEnum)
    {
        for (int i = 0; i < 4; i++)
        {
            SavePhoneField(abAccess, (i + 1), iScope, iPhoneEnum[i]);
        }
    }

    /// <summary>
    /// Copies one numbered email from the entry's fields into an email object. It follows the same
    /// pattern as SavePhoneField, and emailIndex 1 is the only index flagged true.
    /// </summary>
    protected void SaveEmailField(AbEntry abAccess, int emailIndex, IScope iScope, IEmailField iEmail)
    {
        string myFieldName;
        foreach (var propName in iScope.GetScope())
        {
            var mySchema = iEmail.Schema[propName];
            switch (mySchema)
            {
                case BooleanSchema bools:
                    iEmail.Property<BooleanFieldValue>(propName).Value = (emailIndex == 1 ? true : false);
                    continue;
                case StringSchema str:
                    MxString myField;
                    if (ModelHelpers.CaselessSysEqual(propName, StringTableLoader.GetString(18395)))
                    {
                        myFieldName = string.Format(StringTableLoader.GetString(36053), emailIndex);
                        myField = abAccess.FieldList[myFieldName] as MxString;
                    }
                    else if (ModelHelpers.CaselessSysEqual(propName, new string[] { StringTableLoader.GetString(11525), StringTableLoader.GetString(16462) }))
                    {
                        // Slot 1 uses a fixed field name. Other slots build the name from a
                        // template with 58850 + emailIndex, so index 2 gives 58852 and index 3
                        // gives 58853.
                        myFieldName = (emailIndex == 1) ? StringTableLoader.GetString(36072) : string.Format(StringTableLoader.GetString(63509), 58850 + emailIndex);
                        myField = abAccess.FieldList[myFieldName] as MxString;
                    }
                    else
                        throw new MxNotImplementedException(iEmail.Schema, propName);
                    // Both string branches end here with the field resolved using as. A property
                    // that is neither of the two names throws before this point.
                    CopyStringField(myField, iEmail.Property<StringValue>(propName));
                    continue;
                default:
                    continue;
            }
        }
    }

    /// <summary>
    /// Three email slots, with array index i copied as emailIndex i + 1.
    /// </summary>
    protected void SaveEmailFields(AbEntry abAccess, IScope iScope, EmailEnumField iEmailEnum)
    {
        for (int i = 0; i < 3; i++)
        {
            SaveEmailField(abAccess, (i + 1), iScope, iEmailEnum[i]);
        }
    }

    /// <summary>
    /// The reverse of SaveEmailField: writes one email object back into the entry's fields. A null
    /// email is ignored, and only properties that actually hold a value are written, so unset
    /// properties leave the data fields unchanged.
    /// </summary>
    protected void LoadEmailField(IEmailField abEmail, int emailIndex, IScope iScope, AbEntry abAccess)
    {
        if (abEmail == null) return;
        string myFieldName;
        foreach (var propName in iScope.GetScope())
        {
            var mySchema = abEmail.Schema[propName];
            switch (mySchema)
            {
                case BooleanSchema bools:
                    continue;
                case StringSchema str:
                    if (((IHasPropertyValue)abEmail).HasPropertyValue(propName))
                    {
                        // The match here is an exact string comparison, while SaveEmailField
                        // matches without regard to case.
                        if (propName == StringTableLoader.GetString(18395))
                        {
                            myFieldName = string.Format(StringTableLoader.GetString(36053), emailIndex);
                            CopyStringValue(abEmail.Property<StringValue>(propName), abAccess.FieldList[myFieldName] as MxString);
                        }
                        else if (propName == StringTableLoader.GetString(11525))
                        {
                            myFieldName = (emailIndex == 1) ? StringTableLoader.GetString(36072) : string.Format(StringTableLoader.GetString(63509), 58850 + emailIndex);
                            // The address-type property is written through SetUdfString, not a
                            // plain copy. Its UDF definition is looked up by code 7 and a name
                            // built around the same field name that SaveEmailField reads.
                            SetUdfString(
                                new UdfFieldCode(new FieldCode(StringTableLoader.GetString(25961)), accessContext.UdfDefinitionAccess.ReadByCode(7, StringTableLoader.GetString(36086) + myFieldName + StringTableLoader.GetString(17879))),
                                abEmail.Property<StringValue>(propName).Value,
                                abAccess.FieldList[myFieldName] as MxString,
                                new ValrariaDataExtensions.SecDescriptor(StringTableLoader.GetString(61837), StringTableLoader.GetString(61837)));
                        }
                        else
                            throw new MxNotImplementedException(abEmail.Schema, propName);
                    }
                    continue;
                default:
                    continue;
            }
        }
    }

    /// <summary>
    /// Applies LoadEmailField to email slots 0 to 2 as indices 1 to 3. Null slots are skipped
    /// inside LoadEmailField.
    /// </summary>
    protected void LoadEmailFields(EmailEnumField iEmailEnum, IScope iScope, AbEntry abAccess)
    {
        for (int i = 0; i < 3; i++)
        {
            LoadEmailField(iEmailEnum[i], (i + 1), iScope, abAccess);
        }
    }

    /// <summary>
    /// A missing data field clears the territory object. Otherwise a key is built from the
    /// territory schema, parsed from the field and installed with ResetKey, which is not
    /// conditional on the result of TryParse.
    /// </summary>
    protected void LoadTerritory(MxString myField, ITerritoryObject territory)
    {
        if (myField != null)
        {
            var key = territory.Schema[StringTableLoader.GetString(16533)].CreateObject<TerritoryKey>();
            key.TryParse(myField.Value);
            territory.ResetKey(key);
        }
        else
            territory.Clear();
    }

    /// <summary>
    /// Same rule for a bare key: parse when the field exists, clear when it is null.
    /// </summary>
    protected void ParseTerritoryKey(MxString myField, TerritoryKey key)
    {
        if (myField != null) key.TryParse(myField.Value);
        else key.Clear();
    }

    /// <summary>
    /// A null key or a key with no value writes an empty string, never null, into the data field.
    /// </summary>
    protected void FormatTerritoryKey(TerritoryKey key, MxString myField)
    {
        if (key != null && key.HasValue) myField.Value = key.Value;
        else myField.Value = "";
    }

    /// <summary>
    /// Unlike FormatTerritoryKey, this writes ToKeyValue() and not the raw Value. It is internal,
    /// so other classes in the assembly can call it.
    /// </summary>
    internal void FormatAbEntryKey(AbEntryKey key, MxString myField)
    {
        if (key != null && key.HasValue) myField.Value = key.ToKeyValue();
        else myField.Value = "";
    }

    /// <summary>
    /// Reads the account-manager UIDs for the entry and adds each one to the model enum with the
    /// flag set to true. A read failure is rethrown as DataLayerException tagged with the
    /// AccountManager field name, and a null or empty result clears the enum.
    /// </summary>
    protected void LoadAccountManagers(AbEntry abEntry, UidKeyEnum iAccntManager, IAbEntryObject iAbEntry)
    {
        System.Collections.Generic.List<string> uidList = null;
        try
        {
            uidList = EntryAccess.ReadAccountManagers(abEntry);
        }
        catch (Exception ex)
        {
            throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, iAbEntry.Schema, abEntry.AccountManager.FieldName, ex);
        }
        if (uidList != null && uidList.Count > 0)
        {
            foreach (string uid in uidList)
                iAccntManager.AddKey(uid, true);
        }
        else
            iAccntManager.Clear();
    }

    /// <summary>
    /// Writes the model's account managers back to the entry. With several managers, every UID goes
    /// into uidList (created when null) for the caller to store, and the single AccountManager
    /// field gets a fixed assigned value. One manager is copied directly, and none, or no value at
    /// all, leaves the field empty.
    /// </summary>
    protected void SaveAccountManagers(UidKeyEnum iAccntManager, AbEntry abEntry, ref System.Collections.Generic.List<string> uidList)
    {
        if (iAccntManager.HasValue)
        {
            int count = iAccntManager.Count;
            if (count > 1)
            {
                if (uidList == null)
                    uidList = new System.Collections.Generic.List<string>();
                foreach (var uid in iAccntManager)
                {
                    // A current-user expression is replaced with the key of
                    // accessContext.CurrentUserId, so the list holds concrete UIDs.
                    if (UidKey.IsCurrentUserExpression(uid))
                        uidList.Add(UidKey.Uid2Key(accessContext.CurrentUserId));
                    else
                        uidList.Add(uid.Value);
                }
                UidKey item = iAccntManager.Schema.Item.CreateObject<UidKey>(t => t.Assign(StringTableLoader.GetString(61852)));
                CopyUidToString(item, abEntry.AccountManager, true);
            }
            else if (iAccntManager.Count == 1)
                CopyUidToString(iAccntManager.First(), abEntry.AccountManager, true);
            else
                abEntry.AccountManager.Value = "";
        }
        else
            abEntry.AccountManager.Value = "";
    }

    /// <summary>
    /// Resolves the entry key through the partner list instead of using abEntryKey itself.
    /// </summary>
    protected void LoadEntryKey(string abEntryKey, AbEntryKey iAbEntryKey)
    {
        LoadPartnerKey(abEntryKey, iAbEntryKey);
    }

    /// <summary>
    /// Reads one entry by key and loads it into iPartnerEntry, creating that object when it is
    /// null, which is why it is passed by ref. It returns false when nothing is found, and then the
    /// object is neither created nor cleared.
    /// </summary>
    protected bool TryLoadEntry(ref IAbEntryObject iPartnerEntry, string compEntryKey, AbEntrySchema schema, IScope scope)
    {
        AbEntryUdfEvaluator evaluator = new AbEntryUdfEvaluator(schema);
        // The evaluator decides whether the scope needs UDF columns and security. If it does, the
        // fuller read is used so those values are present for LoadEntryFields.
        evaluator.Evaluate(scope);
        // The argument 2 is passed to both read methods.
        string accessKeyValues = MxSearchString.MakeKEY(compEntryKey);
        AbEntryList iAbEntryList;
        try
        {
            if (evaluator.HasUdfs)
                iAbEntryList = EntryAccess.ReadListFull(accessKeyValues, evaluator.Udfs, evaluator.HasSecurity, 2);
            else
                iAbEntryList = EntryAccess.ReadList(accessKeyValues, 2);
        }
        catch (Exception ex)
        {
            throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, iPartnerEntry.Schema, ex);
        }
        if (iAbEntryList == null) return false;
        if (iAbEntryList.Count < 1) return false;
        if (iPartnerEntry != null)
        {
            // An existing object is cleared before its key is set, so values from an earlier entry
            // do not survive the reload.
            iPartnerEntry.Clear();
            iPartnerEntry.Key.TryParse(iAbEntryList[0].Key);
        }
        else
        {
            iPartnerEntry = new EntryObject(schema, iAbEntryList[0]);
        }
        // Only the first row is used, even if the read returned more.
        LoadEntryFields(iAbEntryList[0], scope, iPartnerEntry);
        return true;
    }

    /// <summary>
    /// Takes the first partner returned for the entry and parses its key. When there are no
    /// partners, the key is cleared.
    /// </summary>
    protected void LoadPartnerKey(string abEntryKey, AbEntryKey iAbEntryKey)
    {
        System.Collections.Hashtable udfLOV = new System.Collections.Hashtable();
        var partnerList = EntryAccess.ReadPartnerList(abEntryKey, ref udfLOV);
        if (partnerList != null && partnerList.Count > 0)
            iAbEntryKey.TryParse(partnerList[0].Key);
        else
            iAbEntryKey.Clear();
    }

    /// <summary>
    /// A model entry built straight from a data row. Its access lists come from the row's security
    /// descriptor, captured when the object is constructed.
    /// </summary>
    protected class EntryObject : AbEntryObject
    {
        private ISecDescriptor2LvlEx desc;

        public EntryObject(AbEntrySchema schema, AbEntry abEntry) : base(schema)
        {
            // The key must parse, or construction fails with InvalidKeyException. So a constructed
            // EntryObject always has both a key and a descriptor.
            if (base.Key.TryParse(abEntry.Key))
            {
                desc = abEntry.GetSecDescriptor(schema.AContext);
            }
            else
                throw new InvalidKeyException(schema, (string)null);
        }

        protected override IEnumerable<string> GetFullAccess()
        {
            return desc.FullAccess;
        }

        protected override IEnumerable<string> GetReadAccess()
        {
            return desc.ReadAccess;
        }
    }

    /// <summary>
    /// Disposes only the access object that this loader created lazily, then lets the base class
    /// dispose its own resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (entryAccess != null)
            {
                entryAccess.Dispose();
                entryAccess = null;
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the access object on first use with the context's login string and caches it. It is
    /// virtual, so subclasses can supply a different source.
    /// </summary>
    protected virtual AbEntryAccess EntryAccess
    {
        get
        {
            return entryAccess ?? (entryAccess = accessContext.ValrariaData.CreateAbEntryAccess(accessContext.LoginString));
        }
    }

    /// <summary>
    /// Replaces the entry and UDF security handlers for a new context, or clears both when the
    /// context is null. The cached address handler is always reset so that it is rebuilt from the
    /// new entry handler.
    /// </summary>
    public void SetSecurity(ISecContext ctx)
    {
        addressSecHandler = null;
        switch (ctx)
        {
            case null:
                abEntrySecHandler = null;
                UdfSecHandler = null;
                break;
            default:
                abEntrySecHandler = new AbEntrySecHandler(ctx);
                UdfSecHandler = new UdfSecHandler(ctx);
                break;
        }
    }

    /// <summary>
    /// Returns null while no entry handler is set. Otherwise it builds the address handler once
    /// from the entry handler's SC and caches it until the next SetSecurity.
    /// </summary>
    protected AddressSecHandler SecHandlerAddress
    {
        get
        {
            if (abEntrySecHandler == null) return null;
            if (addressSecHandler == null)
                addressSecHandler = new AddressSecHandler(abEntrySecHandler.SC);
            return addressSecHandler;
        }
    }
}
