/*
 * Creates, updates and deletes stored address records, checking schema validation and security
 * before each write. Create reads the owning AbEntry by the object's AbEntry key and requires
 * update rights on it. It then inserts the address and writes the new key back onto the object.
 * When the object is flagged default, it also copies the address into the entry's current address.
 * Update and Delete read the stored address by the object's key, search the AbEntry records linked
 * to it, and require that at least one of them grants update or delete rights. Data-layer
 * exceptions are rethrown as DataLayerException, and empty reads raise ObjectNotFoundException.
 */
using System;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;

internal class AddressAccess2 : AddressAccessBase, IAddressAccess
{
    /// <summary>
    /// The optional callback d receives the instance once base construction is done, so it can
    /// configure the accessor before any call is made.
    /// </summary>
    public AddressAccess2(AccessContext c, Action<IAddressAccess> d)
        : base(c)
    {
        if (d != null)
        {
            d.Invoke(this);
        }
    }

    public bool Create(IAddressObject o, IScope scope)
    {
        string validationResult = null;
        // Validation runs before the security check and any data read, so an invalid object fails
        // with CreateValidationFail without touching storage; Validate fills validationResult with
        // the message that goes into the exception.
        if (!o.Schema.Validate(o, ref validationResult))
        {
            throw new ObjectValidationException(ErrorCode.CreateValidationFail, o.Schema, validationResult);
        }
        if (!AddressSecurityHandler.CanCreate())
        {
            throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, o.Schema);
        }
        // The lookup key comes from the object's AbEntry key, so this read finds the owning entry;
        // a failing read is reported with the owning-object-not-found key.
        string lookupKEY = MxSearchString.MakeKEY(o.Property<AbEntryKey>(AbEntryFieldName).Value);
        AbEntryList abEntries = null;

        try { abEntries = AbAccess.ReadList(lookupKEY); }
        catch (Exception e) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, TXMProviderKeys.DATALAYER_OWNINGOBJECTNOTFOUND, e); }

        // A null list and an empty list both mean the owner is missing; when several entries
        // match, only the first one is used.
        if (abEntries == null || abEntries.Count == 0)
        {
            throw new ObjectNotFoundException(o.Schema, o.Property<AbEntryKey>(AbEntryFieldName));
        }

        var abEntry = abEntries[0];
        // Adding an address counts as changing the entry, so update rights on the entry are
        // required; the denial reports the entry's key, parsed into an AbEntryKey.
        if (!AbEntrySecurityHandler.CanUpdate(abEntry.GetSecDescriptor(accessContext)))
        {
            var key = o.Schema[AbEntryFieldName].CreateObject<AbEntryKey>(k => k.TryParse(abEntry.Key));
            throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema, key);
        }

        // The new record starts from the entry key value; CopyAddressFields fills it from o,
        // limited to scope, and its return value replaces the local reference.
        Valraria.Data.Address newAddress = new Valraria.Data.Address(o.Property<AbEntryKey>(AbEntryFieldName).Value);
        newAddress = CopyAddressFields(newAddress, o, scope);
        // A null or empty description is replaced by the default text and also written back to o,
        // so the caller's object matches the inserted record.
        if (string.IsNullOrEmpty(newAddress.Description.Value))
        {
            newAddress.Description.Value = TXMProviderKeys.DEFAULT_ADDRESS_DESCRIPTION;
            o.Property<StringValue>(AddressDescriptionFieldName).Value = newAddress.Description.Value;
        }
        try { AddressAccess.Insert(newAddress); }
        catch (Exception e) { throw new DataLayerException(ErrorCode.CreateFailValrariaDataLayer, o.Schema, e); }

        // The key is read from newAddress.Key after the insert and set on o with ResetKey, which
        // must come first because the entry update below passes o.Key.Value.
        var nk = o.Schema[AddressFieldName].CreateObject<AddressKey>();
        nk.TryParse(newAddress.Key);

        o.ResetKey(nk);

        // The object counts as default only when the flag has a value and that value is true. In
        // that case, the nine address fields are copied into the entry's CurrentAddress. If this
        // entry update fails, the address inserted above stays stored and a DataLayerException is
        // thrown.
        if (o.HasPropertyValue(IsDefaultAddressFieldName) && o.Property<BooleanFieldValue>(IsDefaultAddressFieldName).Value)
        {
            abEntry.CurrentAddress.Description = newAddress.Description;
            abEntry.CurrentAddress.AddressLine1 = newAddress.AddressLine1;
            abEntry.CurrentAddress.AddressLine2 = newAddress.AddressLine2;
            abEntry.CurrentAddress.City = newAddress.City;
            abEntry.CurrentAddress.Country = newAddress.Country;
            abEntry.CurrentAddress.StateProvince = newAddress.StateProvince;
            abEntry.CurrentAddress.ZipCode = newAddress.ZipCode;
            abEntry.CurrentAddress.Latitude = newAddress.Latitude;
            abEntry.CurrentAddress.Longitude = newAddress.Longitude;

            try { AbAccess.Update(abEntry, o.Key.Value); }
            catch (Exception e) { throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, o.Schema, e); }
        }
        return true;
    }

    public bool Update(IAddressObject o, IScope scope)
    {
        string validationResult = null;
        // Unlike in Create, the validation failure also carries the object's key.
        if (!o.Schema.Validate(o, ref validationResult))
        {
            throw new ObjectValidationException(ErrorCode.UpdateValidationFail, o.Schema, validationResult, o.Key);
        }
        if (!AddressSecurityHandler.CanUpdate())
        {
            throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema, o.Key);
        }

        AddressList abAddress = null;
        Valraria.Data.Address address = null;
        AbEntryList abEntries = null;

        try
        {
            // The stored address is read by the object's key; only the first match is used, and it
            // is the record that is later modified and written.
            abAddress = AddressAccess.ReadList(MxSearchString.MakeKEY(o.Key.Value));
        }
        catch (Exception e) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, o.Schema, e); }

        if (abAddress == null || abAddress.Count == 0)
        {
            throw new ObjectNotFoundException(o.Schema, o.Key);
        }
        address = abAddress[0];

        try
        {
            // The entries are found with a search condition built from an AbEntryKey assigned from
            // the address key's Id and number 0; this search can return several entries.
            abEntries = (
            AbAccess.ReadList(string.Format(TXMProviderKeys.SEARCH_ConditionABAddress,
                                            o.Schema[AbEntryFieldName].CreateObject<AbEntryKey>(k => k.Assign(o.Key.Id, 0)).Value)));
        }
        catch (Exception e) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, o.Schema, e); }

        if (abEntries == null || abEntries.Count == 0)
        {
            throw new ObjectNotFoundException(o.Schema, o.Schema[AbEntryFieldName].CreateObject<AbEntryKey>(k => k.Assign(o.Key.Id, 0)));
        }

        // update Address
        CopyAddressFields(address, o, scope);

        // After the copy, a description in scope that still differs from the stored description
        // throws MxAddressDefaultException with both values.
        if (scope.Contains(AddressDescriptionFieldName) &&
            o.HasPropertyValue(AddressDescriptionFieldName) &&
            o.Property<StringValue>(AddressDescriptionFieldName).Value != address.Description.Value)
        {
            throw new MxAddressDefaultException(o.Property<StringValue>(AddressDescriptionFieldName).Value, address.Description.Value);
        }

        // case will update is default address
        if (scope.Contains(IsDefaultAddressFieldName) &&
            o.HasPropertyValue(IsDefaultAddressFieldName))
        {
            // The anonymous object tracks the parent record found and whether any entry grants
            // update rights; anonymous types are read-only, so each change builds a new instance.
            var abEntryParent = new { Record = (AbEntry)null, HasAccessRights = false };
            // Changing the default flag needs the object's AbEntry key to pick the parent among
            // the entries found; without it InvalidKeyException is thrown.
            if (!o.Property<AbEntryKey>(AbEntryFieldName).HasValue)
            {
                throw new InvalidKeyException(o.Schema[AbEntryFieldName], null);
            }

            // find abentry parent
            foreach (AbEntry ab in abEntries)
            {
                if (o.Property<AbEntryKey>(AbEntryFieldName).Value == ab.Key)
                {
                    abEntryParent = new { Record = ab, HasAccessRights = abEntryParent.HasAccessRights };
                }

                // Rights may come from any entry in the list, not only the parent. Example:
                // entries [A, B], parent B, A allows update: after A, Record is null and rights
                // are true; after B, Record is B and the loop breaks.
                if (AbEntrySecurityHandler.CanUpdate(ab.GetSecDescriptor(accessContext)))
                {
                    abEntryParent = new { Record = abEntryParent.Record, HasAccessRights = true };
                }

                if (abEntryParent.Record != null && abEntryParent.HasAccessRights) break;
            }

            // A parent key that is not among the entries linked to this address is reported as not
            // found.
            if (abEntryParent.Record == null)
            {
                throw new ObjectNotFoundException(o.Schema, o.Property<AbEntryKey>(AbEntryFieldName));
            }

            if (!abEntryParent.HasAccessRights)
            {
                throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema, o.Key);
            }

            // case will make the address non-default
            if (!o.Property<BooleanFieldValue>(IsDefaultAddressFieldName).Value)
            {
                // the current default address cannot be made non-default
                if (abEntryParent.Record.CurrentAddress.Key == address.Key)
                {
                    // An address that is not the parent's current address is stored directly with
                    // AddressAccess.Update.
                    throw new MxAddressDefaultException(address.Key);
                }
                try { AddressAccess.Update(address); }
                catch (Exception e) { throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, o.Schema, e); }
            }
            else  // case will make the address default
            {
                // assign address to abentry as its default address
                if (abEntryParent.Record.CurrentAddress.Key != address.Key)
                {
                    // Making an address default requires update rights on the parent itself, even
                    // when another entry granted rights in the loop above.
                    if (!AbEntrySecurityHandler.CanUpdate(abEntryParent.Record.GetSecDescriptor(accessContext)))
                    {
                        var key = o.Schema[AbEntryFieldName].CreateObject<AbEntryKey>(k => k.TryParse(abEntryParent.Record.Key));
                        throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema, key);
                    }

                    // In this branch AddressAccess.Update is not called; the fields are copied
                    // into the parent's CurrentAddress, and only the entry is updated, passing the
                    // address key.
                    abEntryParent.Record.CurrentAddress.Description = address.Description;
                    abEntryParent.Record.CurrentAddress.AddressLine1 = address.AddressLine1;
                    abEntryParent.Record.CurrentAddress.AddressLine2 = address.AddressLine2;
                    abEntryParent.Record.CurrentAddress.City = address.City;
                    abEntryParent.Record.CurrentAddress.Country = address.Country;
                    abEntryParent.Record.CurrentAddress.StateProvince = address.StateProvince;
                    abEntryParent.Record.CurrentAddress.ZipCode = address.ZipCode;
                    abEntryParent.Record.CurrentAddress.Latitude = address.Latitude;
                    abEntryParent.Record.CurrentAddress.Longitude = address.Longitude;

                    // update them
                    try { AbAccess.Update(abEntryParent.Record, o.Key.Value); }
                    catch (Exception e) { throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, o.Schema, e); }

                }
                else
                {
                    // The address is already the parent's current one, so only the address record
                    // is written.
                    try { AddressAccess.Update(address); }
                    catch (Exception e) { throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, o.Schema, e); }
                }
            }
        }
        else
        {
            // When the default flag is not being changed, update rights on any one linked entry
            // are enough to store the address.
            bool hasDefaultAab = false;
            // get access right of abentry for default  address if it has
            foreach (AbEntry ab in abEntries)
            {
                if (AbEntrySecurityHandler.CanUpdate(ab.GetSecDescriptor(accessContext)))
                {
                    hasDefaultAab = true;
                    break;
                }
            }

            if (hasDefaultAab == false)
            {
                throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema, o.Key);
            }

            try { AddressAccess.Update(address); }
            catch (Exception e) { throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, o.Schema, e); }
        }
        return true;
    }

    public bool Delete(IAddressObject o)
    {
        // A key whose Number is 0 is refused as access denied whatever the permissions, and this
        // check runs before any read.
        if (!AddressSecurityHandler.CanDelete() || o.Key.Number == 0)
        {
            throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema, o.Key);
        }
        AddressList addresss = null;
        Valraria.Data.Address address = null;
        AbEntryList abEntries = null;

        try
        {
            addresss = AddressAccess.ReadList(MxSearchString.MakeKEY(o.Key.Value));
        }
        catch (Exception e) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, o.Schema, e); }
        if (addresss == null || addresss.Count == 0)
        {
            throw new ObjectNotFoundException(o.Schema, o.Key);
        }
        address = addresss[0];

        try
        {
            // This uses the same entry search as in Update, built from the key's Id with number 0.
            abEntries = (
            AbAccess.ReadList(string.Format(TXMProviderKeys.SEARCH_ConditionABAddress,
                                            o.Schema[AbEntryFieldName].CreateObject<AbEntryKey>(k => k.Assign(o.Key.Id, 0)).Value)));
        }
        catch (Exception e) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, o.Schema, e); }

        if (abEntries == null || abEntries.Count == 0)
        {
            throw new ObjectNotFoundException(o.Schema, o.Schema[AbEntryFieldName].CreateObject<AbEntryKey>(k => k.Assign(o.Key.Id, 0)));
        }

        // get access right of abentry for default  address if it has
        bool hasDefaultAab = false;
        // Delete rights on any one linked entry are enough; the first entry that grants them ends
        // the search.
        foreach (AbEntry ab in abEntries)
        {
            if (AbEntrySecurityHandler.CanDelete(ab.GetSecDescriptor(accessContext)))
            {
                hasDefaultAab = true;
                break;
            }
        }

        if (hasDefaultAab == false)
        {
            throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema, o.Key);
        }

        // The record is deleted by the key read from storage, not by the key on o.
        try { AddressAccess.Delete(address.Key); }
        catch (Exception e) { throw new DataLayerException(ErrorCode.DeleteFailValrariaDataLayer, o.Schema, e); }
        return true;
    }

    /// <summary>
    /// Nothing is released here beyond what the base class handles.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }
}
