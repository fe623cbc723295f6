/*
 * Turns incoming typed values for UDF field codes into pending inserts, updates and deletes, and
 * reads stored UDF values back onto an object. Each Copy override hands non-UDF codes to the
 * FieldMapper base and otherwise follows one pattern: build a field from its definition when none
 * exists, check create, update or delete permission through UdfSecHandler for user-defined codes,
 * set the value, and queue the field as created, changed or cleared. SaveChanges must be called
 * afterwards to write the three queues through the lazily created UdfAccess. LoadUdfValues goes
 * the other way, turning value-table rows into fields on the target, and Dispose releases both
 * lazily created accessors.
 */
using System.Collections.Generic;
using System;
using System.Text;
using Valraria.Model.Security;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using ISecDescriptor2Lvl = Valraria.Model.Security.ISecDescriptor2Lvl;
using MxException = Valraria.Model.MxException;

internal partial class UdfFieldWriter : FieldMapper
{
    /// <summary>
    /// Fields created by a Copy call that received a value; SaveChanges inserts each one.
    /// </summary>
    protected List<MxField> InsertFields;

    /// <summary>
    /// Existing fields whose value differed after a Copy call; fields set to the same value are not
    /// queued here.
    /// </summary>
    protected List<MxField> UpdateFields;

    /// <summary>
    /// Existing modifiable fields whose source had no value; SaveChanges deletes them by key only,
    /// even when an owner is given.
    /// </summary>
    protected List<MxField> DeleteFields;

    /// <summary>
    /// Backing store for UdfHelper, created on first use and released in Dispose.
    /// </summary>
    protected UdfAccess UdfAccessor;

    /// <summary>
    /// Backing store for ASysUdf, used to read definitions of system UDF codes; created on first
    /// use and released in Dispose.
    /// </summary>
    protected DetailFieldAccess DetailAccessor;

    /// <summary>
    /// Backing store for UdfSecHandler; while it is null, IsUserDefined returns false and every
    /// permission check below is skipped.
    /// </summary>
    private Valraria.Model.Security.UdfSecHandler udfSecHandler;

    /// <summary>
    /// The three queues start empty so Copy calls can add to them and SaveChanges can walk them
    /// without further setup.
    /// </summary>
    public UdfFieldWriter(AccessContext context)
        : base(context)
    {
        InsertFields = new List<MxField>();
        UpdateFields = new List<MxField>();
        DeleteFields = new List<MxField>();
    }

    /// <summary>
    /// Only codes that are UdfFieldCode take the UDF path; any other string value is copied by the
    /// base mapper and is never queued for SaveChanges.
    /// </summary>
    public override void CopyStringValue(StringValue source, MxString target)
    {
        if (source.Schema.Code is UdfFieldCode)
        {
            SetUdfString((UdfFieldCode)source.Schema.Code, source.Value, target, source.Schema);
        }
        else
        {
            base.CopyStringValue(source, target);
        }
    }

    /// <summary>
    /// A non-null value creates or updates the field, a null value queues an existing field for
    /// deletion, and a null value with no field does nothing. The descriptor supplies the
    /// permissions checked for user-defined codes.
    /// </summary>
    protected void SetUdfString(UdfFieldCode code, string value, MxString field, ISecDescriptor2Lvl descriptor)
    {
        bool isUdf = IsUserDefined(code);
        if (value != null)
        {
            bool changed = false;
            bool created = false;
            if (field == null)
            {
                // Create permission is checked before building the field, so a denied caller never
                // causes a definition read.
                if (isUdf && !UdfSecHandler.CanCreate(descriptor))
                {
                    throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, StringTableLoader.GetString(48462), code);
                }
                // Null comes back when no definition has the code's type id or its field is not an
                // MxString; both are reported as a denied create.
                field = NewEmptyField<MxString>(code);
                if (field == null)
                {
                    throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, StringTableLoader.GetString(48462), code);
                }
                created = true;
            }
            // Update permission is only needed when an existing field is overwritten, not when the
            // field was just built above.
            if (!created && isUdf && !UdfSecHandler.CanUpdate(descriptor))
            {
                throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, StringTableLoader.GetString(48462), code);
            }
            // A read-only field is left untouched and nothing is queued, without an error.
            if (!field.Modifiable)
            {
                return;
            }
            try
            {
                // The old value is compared before assignment; for example an existing "red" set
                // to "red" leaves changed false, so no update is queued.
                if (!created && !field.Value.Equals(value))
                {
                    changed = true;
                }
                field.Value = value;
            }
            catch (Exception ex)
            {
                // Any failure from the comparison or the setter is rethrown as an MxException with
                // InvalidParameter, carrying the field name, key and maximum character count in
                // its message.
                throw new MxException(StringTableLoader.GetString(48473) + field.FieldName + StringTableLoader.GetString(17961) + field.Key + StringTableLoader.GetString(48490) + field.MaximumCharacters + StringTableLoader.GetString(48505) + ex.Message, StatusCode.Data, ErrorCode.InvalidParameter);
            }
            // A created field goes to the insert queue even when its value is empty, since only a
            // null value skips this branch.
            if (created)
            {
                InsertFields.Add(field);
            }
            else if (changed)
            {
                UpdateFields.Add(field);
            }
            return;
        }
        // A null value with no existing field leaves nothing to clear.
        if (field == null)
        {
            return;
        }
        // Delete permission is checked only for user-defined codes; system codes skip it.
        if (isUdf)
        {
            if (!UdfSecHandler.CanDelete(descriptor))
            {
                throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, StringTableLoader.GetString(48462), code);
            }
        }
        // Unlike the typed Copy methods, this path does not look at a Nullable flag before queuing
        // the delete.
        if (field.Modifiable)
        {
            DeleteFields.Add(field);
        }
    }

    /// <summary>
    /// Copies a multi-option enum value into an MxTable of Option items, one per selected key that
    /// the schema knows.
    /// </summary>
    public override void CopyEnumFieldToTable(StringEnumField source, MxTable target)
    {
        if (!(source.Schema.Code is UdfFieldCode))
        {
            base.CopyEnumFieldToTable(source, target);
            return;
        }
        bool isUdf = IsUserDefined(source.Schema.Code);
        if (source.HasValue)
        {
            bool changed = false;
            bool created = false;
            if (target == null)
            {
                // Create permission comes from the source schema, which acts as the security
                // descriptor for every typed Copy method.
                if (isUdf && !UdfSecHandler.CanCreate(source.Schema))
                {
                    throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
                }
                // Null here means the definition is missing or its field is not an MxTable.
                target = NewEmptyField<MxTable>((UdfFieldCode)source.Schema.Code);
                if (target == null)
                {
                    throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
                }
                created = true;
            }
            if (!created && isUdf && !UdfSecHandler.CanUpdate(source.Schema))
            {
                throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
            }
            // A read-only table is left as it is and not queued.
            if (!target.Modifiable)
            {
                return;
            }
            try
            {
                // The signature of the old options is taken before the list is cleared, so the
                // rebuilt list can be compared with it.
                string previousItems = null;
                if (!created)
                {
                    previousItems = BuildOptionSignature(target.Items);
                    target.Items.Clear();
                }
                // Each selected key is turned into an Option carrying the code's type id, the
                // schema's display text and the key's value.
                foreach (StringItemKey key in source)
                {
                    StringItem value;
                    // Keys missing from the schema's item map are dropped without an error, so a
                    // source with only unknown keys yields an empty table.
                    if (source.Schema.Items.TryGetValue(key, out value))
                    {
                        target.Items.Add(new Option(((UdfFieldCode)source.Schema.Code).TypeId, value.Value, key.Value));
                    }
                }
                if (!created)
                {
                    // The comparison ignores order: options with field values B then A give the
                    // same signature as A then B, so only a different set counts as a change.
                    changed = !BuildOptionSignature(target.Items).Equals(previousItems);
                }
            }
            catch (Exception ex)
            {
                // Failures while rebuilding the options are reported as NotSupportedValue with the
                // field name and key.
                throw new MxException(StringTableLoader.GetString(48473) + target.FieldName + StringTableLoader.GetString(17961) + target.Key + StringTableLoader.GetString(48505) + ex.Message, StatusCode.Data, ErrorCode.NotSupportedValue);
            }
            if (created)
            {
                // A new table with no options is not inserted; for example a source whose keys are
                // all unknown to the schema leaves nothing to save.
                if (target.Items.Count > 0)
                {
                    InsertFields.Add(target);
                }
            }
            else if (changed)
            {
                UpdateFields.Add(target);
            }
            return;
        }
        if (target == null)
        {
            return;
        }
        if (isUdf)
        {
            if (!UdfSecHandler.CanDelete(source.Schema))
            {
                throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
            }
        }
        // The table is queued for deletion only when the schema allows an empty value and the
        // field is modifiable; otherwise the missing value is ignored.
        if (target.Modifiable && source.Schema.Nullable)
        {
            DeleteFields.Add(target);
        }
    }

    /// <summary>
    /// Copies a date into an MxDateTime as a formatted string, picking one of two format strings
    /// from the string table depending on the schema's IgnoreYear flag.
    /// </summary>
    public override void CopyDateTimeToField(DateTimeField source, MxDateTime target)
    {
        if (!(source.Schema.Code is UdfFieldCode))
        {
            base.CopyDateTimeToField(source, target);
            return;
        }
        bool isUdf = IsUserDefined(source.Schema.Code);
        if (source.HasValue)
        {
            bool changed = false;
            bool created = false;
            if (target == null)
            {
                if (isUdf && !UdfSecHandler.CanCreate(source.Schema))
                {
                    throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
                }
                target = NewEmptyField<MxDateTime>((UdfFieldCode)source.Schema.Code);
                if (target == null)
                {
                    throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
                }
                created = true;
            }
            if (!created && isUdf && !UdfSecHandler.CanUpdate(source.Schema))
            {
                throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
            }
            // Read-only dates are skipped before any formatting takes place.
            if (!target.Modifiable)
            {
                return;
            }
            DateTime value = source.Value;
            // A source that has a value but no date part cannot be stored and is rejected below
            // with an MxValueException.
            if (source.HasDate)
            {
                string previousDate = null;
                if (!created)
                {
                    // DateValue is read before and after assignment, so a change is judged on the
                    // stored form rather than on the raw DateTime.
                    previousDate = target.DateValue;
                }
                if (source.Schema.IgnoreYear)
                {
                    target.Value = value.ToString(StringTableLoader.GetString(48387));
                }
                else
                {
                    target.Value = value.ToString(StringTableLoader.GetString(48814));
                }
                if (!created)
                {
                    // Two inputs that format to the same stored date, for example times differing
                    // only in parts the format drops, do not count as a change.
                    changed = !target.DateValue.Equals(previousDate);
                }
            }
            else
            {
                throw new MxValueException(source.Schema, source.ToString(), ErrorCode.NotSupportedValue);
            }
            if (created)
            {
                InsertFields.Add(target);
            }
            else if (changed)
            {
                UpdateFields.Add(target);
            }
            return;
        }
        if (target == null)
        {
            return;
        }
        if (isUdf)
        {
            if (!UdfSecHandler.CanDelete(source.Schema))
            {
                throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
            }
        }
        // As with the other typed fields, a cleared date is only deleted when the schema is
        // nullable.
        if (target.Modifiable && source.Schema.Nullable)
        {
            DeleteFields.Add(target);
        }
    }

    /// <summary>
    /// Stores a boolean as a one-option MxTable holding the schema's True or False item.
    /// </summary>
    public override void CopyBooleanToField(BooleanFieldValue source, MxField target)
    {
        if (!(source.Schema.Code is UdfFieldCode))
        {
            base.CopyBooleanToField(source, target);
            return;
        }
        // Only the single radio button schema type is handled; any other boolean schema on a UDF
        // code returns here without copying or queuing anything.
        if (source.Schema.Type != BooleanSchema.SchemaType.OneRadioButton)
        {
            return;
        }
        bool isUdf = IsUserDefined(source.Schema.Code);
        if (source.HasValue)
        {
            bool changed = false;
            bool created = false;
            if (target == null)
            {
                if (isUdf && !UdfSecHandler.CanCreate(source.Schema))
                {
                    throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
                }
                // The field is built as an MxTable even though the parameter is typed MxField; the
                // casts below rely on the existing field being an MxTable as well.
                target = NewEmptyField<MxTable>((UdfFieldCode)source.Schema.Code);
                if (target == null)
                {
                    throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
                }
                created = true;
            }
            if (!created && isUdf && !UdfSecHandler.CanUpdate(source.Schema))
            {
                throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
            }
            if (!target.Modifiable)
            {
                return;
            }
            string previousItems = null;
            if (!created)
            {
                // The old option set is captured as a signature before clearing, as in
                // CopyEnumFieldToTable.
                previousItems = BuildOptionSignature(((MxTable)target).Items);
                ((MxTable)target).Items.Clear();
            }
            // Exactly one option is added: the schema's True item for true and its False item for
            // false, each with its display value and key.
            if (source.Value)
            {
                ((MxTable)target).Items.Add(new Option(((UdfFieldCode)source.Schema.Code).TypeId, source.Schema.True.DisplayValue, source.Schema.True.Key));
            }
            else
            {
                ((MxTable)target).Items.Add(new Option(((UdfFieldCode)source.Schema.Code).TypeId, source.Schema.False.DisplayValue, source.Schema.False.Key));
            }
            if (!created)
            {
                // Flipping true to false changes the signature and queues an update; setting the
                // same value again does not.
                changed = !BuildOptionSignature(((MxTable)target).Items).Equals(previousItems);
            }
            if (created)
            {
                // A new boolean table always holds one option, so it is always inserted, unlike an
                // empty enum table.
                InsertFields.Add(target);
            }
            else if (changed)
            {
                UpdateFields.Add(target);
            }
            return;
        }
        if (target == null)
        {
            return;
        }
        if (isUdf)
        {
            if (!UdfSecHandler.CanDelete(source.Schema))
            {
                throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
            }
        }
        // Clearing the boolean deletes the field only when the schema is nullable and the field is
        // modifiable.
        if (target.Modifiable && source.Schema.Nullable)
        {
            DeleteFields.Add(target);
        }
    }

    /// <summary>
    /// Copies a numeric value into an MxDouble, using the same create, permission and queue rules
    /// as the other typed fields.
    /// </summary>
    public override void CopyNumericToDouble(Numeric source, MxDouble target)
    {
        if (!(source.Schema.Code is UdfFieldCode))
        {
            base.CopyNumericToDouble(source, target);
            return;
        }
        bool isUdf = IsUserDefined(source.Schema.Code);
        if (source.HasValue)
        {
            bool changed = false;
            bool created = false;
            if (target == null)
            {
                if (isUdf && !UdfSecHandler.CanCreate(source.Schema))
                {
                    throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
                }
                target = NewEmptyField<MxDouble>((UdfFieldCode)source.Schema.Code);
                if (target == null)
                {
                    throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
                }
                created = true;
            }
            if (!created && isUdf && !UdfSecHandler.CanUpdate(source.Schema))
            {
                throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
            }
            if (!target.Modifiable)
            {
                return;
            }
            try
            {
                // The 0.0 start is only a placeholder; it is read only when the field already
                // existed and has been overwritten with its real old value.
                double previousValue = 0.0;
                if (!created)
                {
                    previousValue = target.Value;
                }
                target.Value = source.Value;
                if (!created)
                {
                    // The check runs after assignment, so it sees the value as the field stored
                    // it; 2.5 replaced by 2.5 queues nothing.
                    changed = !target.Value.Equals(previousValue);
                }
            }
            catch (Exception ex)
            {
                // Setter failures are wrapped as NotSupportedValue with the field name and key.
                throw new MxException(StringTableLoader.GetString(48473) + target.FieldName + StringTableLoader.GetString(17961) + target.Key + StringTableLoader.GetString(48505) + ex.Message, StatusCode.Data, ErrorCode.NotSupportedValue);
            }
            if (created)
            {
                InsertFields.Add(target);
            }
            else if (changed)
            {
                UpdateFields.Add(target);
            }
            return;
        }
        if (target == null)
        {
            return;
        }
        if (isUdf)
        {
            if (!UdfSecHandler.CanDelete(source.Schema))
            {
                throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
            }
        }
        // A numeric field without a value is deleted only for nullable schemas.
        if (target.Modifiable && source.Schema.Nullable)
        {
            DeleteFields.Add(target);
        }
    }

    /// <summary>
    /// Same flow as CopyNumericToDouble, but reading the value from an ICurrency source.
    /// </summary>
    public override void CopyCurrencyToDouble(ICurrency source, MxDouble target)
    {
        if (!(source.Schema.Code is UdfFieldCode))
        {
            base.CopyCurrencyToDouble(source, target);
            return;
        }
        bool isUdf = IsUserDefined(source.Schema.Code);
        if (source.HasValue)
        {
            bool changed = false;
            bool created = false;
            if (target == null)
            {
                if (isUdf && !UdfSecHandler.CanCreate(source.Schema))
                {
                    throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
                }
                target = NewEmptyField<MxDouble>((UdfFieldCode)source.Schema.Code);
                if (target == null)
                {
                    throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
                }
                created = true;
            }
            if (!created && isUdf && !UdfSecHandler.CanUpdate(source.Schema))
            {
                throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
            }
            if (!target.Modifiable)
            {
                return;
            }
            try
            {
                double previousValue = 0.0;
                if (!created)
                {
                    previousValue = target.Value;
                }
                // The currency value is stored as a plain double in the target field.
                target.Value = source.Value;
                if (!created)
                {
                    // Equality is tested on the stored double, so rewriting an unchanged amount
                    // queues no update.
                    changed = !target.Value.Equals(previousValue);
                }
            }
            catch (Exception ex)
            {
                throw new MxException(StringTableLoader.GetString(48473) + target.FieldName + StringTableLoader.GetString(17961) + target.Key + StringTableLoader.GetString(48505) + ex.Message, StatusCode.Data, ErrorCode.NotSupportedValue);
            }
            if (created)
            {
                InsertFields.Add(target);
            }
            else if (changed)
            {
                UpdateFields.Add(target);
            }
            return;
        }
        if (target == null)
        {
            return;
        }
        if (isUdf)
        {
            if (!UdfSecHandler.CanDelete(source.Schema))
            {
                throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, StringTableLoader.GetString(48462), (UdfFieldCode)source.Schema.Code);
            }
        }
        // A missing currency value deletes the field only when the schema is nullable and the
        // field is modifiable.
        if (target.Modifiable && source.Schema.Nullable)
        {
            DeleteFields.Add(target);
        }
    }

    /// <summary>
    /// Writes the queued changes in a fixed order: all inserts, then all updates, then all deletes.
    /// The first failure stops the run and is rethrown as a DataLayerException, so writes made
    /// before it stay done; the method does not clear the queues itself.
    /// </summary>
    protected void SaveChanges(string key, MxAbObject owner = null)
    {
        if (InsertFields != null)
        {
            foreach (MxField item in InsertFields)
            {
                try
                {
                    // With an owner, inserts and updates go through the owner overloads; without
                    // one, the key identifies the record.
                    if (owner != null)
                    {
                        UdfHelper.Insert(item, owner, true);
                    }
                    else
                    {
                        UdfHelper.Insert(item, key);
                    }
                }
                catch (Exception innerException)
                {
                    // Each phase wraps its failure with its own error code, so callers can tell an
                    // insert failure from an update or delete failure.
                    throw new DataLayerException(ErrorCode.CreateFailValrariaDataLayer, StringTableLoader.GetString(36091), innerException);
                }
            }
        }
        if (UpdateFields != null)
        {
            foreach (MxField item2 in UpdateFields)
            {
                try
                {
                    if (owner != null)
                    {
                        UdfHelper.Update(item2, owner);
                    }
                    else
                    {
                        UdfHelper.Update(item2, key);
                    }
                }
                catch (Exception innerException2)
                {
                    throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, StringTableLoader.GetString(36091), innerException2);
                }
            }
        }
        // No deletes queued means the method can stop after the updates.
        if (DeleteFields == null)
        {
            return;
        }
        foreach (MxField item3 in DeleteFields)
        {
            try
            {
                // Deletes always use the key, whether or not an owner was passed.
                UdfHelper.Delete(item3, key);
            }
            catch (Exception innerException3)
            {
                throw new DataLayerException(ErrorCode.DeleteFailValrariaDataLayer, StringTableLoader.GetString(36091), innerException3);
            }
        }
    }

    /// <summary>
    /// Reads stored UDF rows for one client and contact, filtered to the given type ids, and adds a
    /// field per type to the target's FieldList. Table fields collect one option per row; scalar
    /// fields take each row's value, so a later row of the same type overwrites an earlier one.
    /// </summary>
    public void LoadUdfValues<T>(T target, string clientId, int contactNumber, IEnumerable<int> typeIds, string udfKey) where T : MxAbObject
    {
        string lastTypeKey = "";
        // The values table is a shared object obtained from the access layer, so it is cleared
        // before the new filter and sort order are set.
        BridaTix.IUDFValuesTbl valuesTable = accessContext.MaAccess.Get<BridaTix.IUDFValuesTbl>(StringTableLoader.GetString(48402));
        valuesTable.Clear();
        valuesTable.Client_Id = clientId;
        valuesTable.Contact_Number = contactNumber;
        // The type id filter is the ids joined into one string by a separator from the string
        // table.
        valuesTable.SetEnumValue(StringTableLoader.GetString(47860), string.Join(StringTableLoader.GetString(29850), typeIds));
        valuesTable.SetSortOrder(StringTableLoader.GetString(48423));
        // Select(0) positions on the first matching row and GetNext advances; both return false
        // once no row is left.
        bool hasRow = valuesTable.Select(0);
        while (hasRow)
        {
            MxField field = null;
            // The row's type key is compared with the previous row's to decide whether a new field
            // must be started.
            string typeKey = string.Format(StringTableLoader.GetString(11362), valuesTable.Type_Id);
            UdfDefinition udfDefinition = null;
            UdfDefinitionList udfDefinitionList = null;
            try
            {
                // The UDF definition list is read inside the loop, once per row, and any read
                // failure becomes a DataLayerException.
                udfDefinitionList = UdfHelper.ReadUdfDefinitionList(udfKey);
            }
            catch (Exception innerException)
            {
                throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, StringTableLoader.GetString(36091), innerException);
            }
            // There is no break, so when several definitions share the row's type id, the last one
            // is used.
            foreach (UdfDefinition item in udfDefinitionList)
            {
                if (item.TypeId == valuesTable.Type_Id)
                {
                    udfDefinition = item;
                }
            }
            // When the UDF list has no match, the detail-field definitions for the same key are
            // tried, with an accessor that is disposed as soon as the lookup ends.
            if (udfDefinition == null)
            {
                using (DetailFieldAccess detailFieldAccess = accessContext.ValrariaData.CreateDetailFieldAccess(accessContext.LoginString))
                {
                    UdfDefinitionList udfDefinitionList2 = null;
                    try
                    {
                        udfDefinitionList2 = detailFieldAccess.ReadUdfDefinitionList(udfKey);
                    }
                    catch (Exception innerException2)
                    {
                        throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, StringTableLoader.GetString(36091), innerException2);
                    }
                    foreach (UdfDefinition item2 in udfDefinitionList2)
                    {
                        if (item2.TypeId == valuesTable.Type_Id)
                        {
                            udfDefinition = item2;
                        }
                    }
                }
            }
            // A row whose type id is in neither definition list cannot be read and is skipped.
            if (udfDefinition == null)
            {
                hasRow = valuesTable.GetNext();
                continue;
            }
            // A field is started only when the type differs from the previous row; if rows of one
            // type are not adjacent, a type seen again gets a second field added.
            if (lastTypeKey != typeKey)
            {
                // udfDefinition is known to be set here, since rows without one were skipped above.
                field = udfDefinition.NewEmptyField(false);
                target.FieldList.Add(field);
                lastTypeKey = typeKey;
            }
            else
            {
                // For a repeated type, the field added for an earlier row is looked up in
                // FieldList by a key built from the type id.
                field = target.FieldList[string.Format(StringTableLoader.GetString(63509), valuesTable.Type_Id)];
            }
            // Table rows hold a code id that is turned into an option key and matched against the
            // definition's items; a row whose key has no item adds nothing.
            if (field is MxTable)
            {
                string key = string.Format(StringTableLoader.GetString(63509), valuesTable.Code_Id);
                Option option = udfDefinition.Items.ItemWithFieldValue(key);
                if (option != null)
                {
                    ((MxTable)field).Items.Add(new Option(valuesTable.Type_Id, option.DisplayValue, key));
                }
            }
            else if (field is MxDateTime)
            {
                ((MxDateTime)field).Value = valuesTable.DateCol;
            }
            else if (field is MxDouble)
            {
                ((MxDouble)field).Value = valuesTable.NumericCol;
            }
            else if (field is MxString)
            {
                ((MxString)field).Value = valuesTable.AlphaNumericCol;
            }
            // Advancing happens after the row is applied, and also in the skip branch above, so
            // every row is visited once.
            hasRow = valuesTable.GetNext();
        }
    }

    /// <summary>
    /// Builds an order-independent text form of an option list by sorting the options' field values
    /// and appending each with a separator; for example options C, A give "A" then "C", each
    /// followed by the separator.
    /// </summary>
    private string BuildOptionSignature(OptionList options)
    {
        List<string> list = new List<string>();
        foreach (Option item in options)
        {
            list.Add(item.FieldValue);
        }
        list.Sort();
        StringBuilder stringBuilder = new StringBuilder();
        foreach (string item2 in list)
        {
            stringBuilder.Append(item2);
            stringBuilder.Append(StringTableLoader.GetString(48432));
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// A code is user-defined only when a security handler is set and the code is not a system
    /// code; for example with no handler even a custom field returns false, so no permission check
    /// is run for it.
    /// </summary>
    protected bool IsUserDefined(FieldCode code)
    {
        if (UdfSecHandler == null)
        {
            return false;
        }
        return !UdfDefinitionRecord.IsSystem(code);
    }

    /// <summary>
    /// Both accessors are disposed and nulled; a later use of UdfHelper or ASysUdf would create a
    /// fresh accessor.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            UdfAccess udfAccessor = UdfAccessor;
            if (udfAccessor != null)
            {
                ((MxAccess)udfAccessor).Dispose();
            }
            UdfAccessor = null;
            if (DetailAccessor != null)
            {
                ((MxAccess)DetailAccessor).Dispose();
            }
            DetailAccessor = null;
        }
        base.Dispose(disposing);
    }

    internal Valraria.Model.Security.UdfSecHandler UdfSecHandler
    {
        get
        {
            return udfSecHandler;
        }
        set
        {
            udfSecHandler = value;
        }
    }

    /// <summary>
    /// Creates the UdfAccess from the context's login string on first use and keeps it for the
    /// writer's lifetime.
    /// </summary>
    protected UdfAccess UdfHelper
    {
        get
        {
            UdfAccess udfAccessor = UdfAccessor;
            if (udfAccessor == null)
            {
                udfAccessor = (UdfAccessor = accessContext.ValrariaData.CreateUdfAccess(accessContext.LoginString));
            }
            return UdfAccessor;
        }
    }

    /// <summary>
    /// A new empty field of the code's definition, read from the UDF or, for a system field, the
    /// detail-field definitions of the code's key; null when no definition holds the code's type
    /// or its field is not a T.
    /// </summary>
    protected T NewEmptyField<T>(UdfFieldCode code) where T : MxField
    {
        // System codes read their definitions through the detail-field accessor, other codes
        // through the UDF accessor, both by the code's key.
        UdfDefinitionList list = code.isSystemUdf ? ASysUdf.ReadUdfDefinitionList(code.Key) : UdfHelper.ReadUdfDefinitionList(code.Key);
        UdfDefinition definition = null;
        // As in LoadUdfValues, the last definition matching the type id wins.
        foreach (UdfDefinition item in list)
            if (item.TypeId == code.TypeId)
                definition = item;
        return definition == null ? null : definition.NewEmptyField(false) as T;
    }

    /// <summary>
    /// Creates the DetailFieldAccess from the context's login string on first use, mirroring
    /// UdfHelper.
    /// </summary>
    protected DetailFieldAccess ASysUdf
    {
        get
        {
            DetailFieldAccess detailFieldAccess = DetailAccessor;
            if (detailFieldAccess == null)
            {
                detailFieldAccess = (DetailAccessor = accessContext.ValrariaData.CreateDetailFieldAccess(accessContext.LoginString));
            }
            return DetailAccessor;
        }
    }
}
