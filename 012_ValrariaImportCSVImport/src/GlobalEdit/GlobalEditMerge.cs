/*
 * Applies one global-edit field rule to a single property of an address-book entry, opportunity,
 * case or lead. Each MergeXxxChanges overload cleans the field key, returns early when the schema
 * lacks that property or the rule is None, and then hands the property object to DoMergeChanges.
 * DoMergeChanges chooses a branch from the property's runtime type, writes or clears the value,
 * and sets the caller's ref flag to true when it changes something. The flag is only ever raised,
 * never lowered, so one flag can gather changes over many fields of a record. PreprocessSecurity
 * separately removes from an entry's read-access list any key that is already in its write list.
 */
using QuaneTec.Client.Object;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Valraria.Import.CSVImport.GlobalEdit
{
    class GlobalEditMerge
    {
        /// <summary>
        /// Merge for an address-book entry under its default schema. Territory fields get extra
        /// handling: a user whose role is not a sales manager may only fill an unmanaged entry.
        /// Whenever the territory changes, TerritoryStatus is also set.
        /// </summary>
        internal static void MergeABChanges(GlobalEditField field, AbEntryDefaultSchema schema, AbEntry entry, User user, ISchemaProvider schemaProvider, ref bool bFieldModified)
        {
            // The cleaned label is used both for the schema check and for fetching the property,
            // so the two always refer to the same field.
            string fieldLabel = GlobalEditProcess.CleanGlobalEditFieldKey(field.MaxFieldKey);
            if (!schema.HasProperty(fieldLabel))
            {
                // Not a field we can edit.
                return;
            }

            // A rule of None means there is nothing to apply, so the field is left as it is even
            // when the schema has it.
            if (field.MaxFieldRule != GlobalEditFieldRule.None)
            {
                var pVal = entry.Property(fieldLabel);
                // A local flag is used so that TerritoryStatus is only set when this field
                // changed, not when an earlier field already raised the caller's flag.
                bool bPropertyModified = false;

                bool skipField = false;
                bool isSalesManager = false;
                if (pVal is TerritoryKey)
                {
                    // The role lookup only happens for territory fields, so other fields don't
                    // depend on the user's role data.
                    isSalesManager = ((user.Property<Role>("Role")).Property<MxBoolean>("SalesManager")).Value;
                    if (!isSalesManager)
                    {
                        // If the user is not a SalesManager then AccountManager and Territory need to be handled specially
                        // Only fill in the value if the entry is not currently managed.
                        var amVal = entry.Property("AccountManager");
                        // Example: the territory is empty but AccountManager holds a value, so the
                        // entry counts as managed and a non-manager's edit is skipped.
                        skipField = (pVal.HasValue || amVal.HasValue);
                    }
                }

                if (skipField == false)
                {
                    // The merge writes to the local flag. Its result goes to the caller only
                    // through the block below.
                    DoMergeChanges(field, schema, fieldLabel, pVal, schemaProvider, ref bPropertyModified);
                }

                if (bPropertyModified == true)
                {
                    if(bFieldModified == false)
                    {
                        // Only modified the returned value once so that multiple fields aren't unnecessarily updated.
                        bFieldModified = true;
                    }
                    // The explicit cast to MxRefInteger throws if TerritoryStatus is not that
                    // type. The value written is 201 for a sales manager and 101 otherwise.
                    if (pVal is TerritoryKey)
                    {
                        var termStatus = (MxRefInteger)entry.Property("TerritoryStatus");
                        termStatus.Value = (isSalesManager ? 201 : 101);
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as the default-schema overload above, including the territory and
        /// AccountManager check, but for an AbEntrySchema.
        /// </summary>
        internal static void MergeABChanges(GlobalEditField field, AbEntrySchema schema, AbEntry entry, User user, ISchemaProvider schemaProvider, ref bool bFieldModified)
        {
            string fieldLabel = GlobalEditProcess.CleanGlobalEditFieldKey(field.MaxFieldKey);
            if (!schema.HasProperty(fieldLabel))
            {
                // Not a field we can edit.
                return;
            }

            if (field.MaxFieldRule != GlobalEditFieldRule.None)
            {
                var pVal = entry.Property(fieldLabel);
                bool bPropertyModified = false;

                bool skipField = false;
                bool isSalesManager = false;
                if (pVal is TerritoryKey)
                {
                    isSalesManager = ((user.Property<Role>("Role")).Property<MxBoolean>("SalesManager")).Value;
                    if (!isSalesManager)
                    {
                        // If the user is not a SalesManager then AccountManager and Territory need to be handled specially
                        // Only fill in the value if the entry is not currently managed.
                        var amVal = entry.Property("AccountManager");
                        skipField = (pVal.HasValue || amVal.HasValue);
                    }
                }

                if (skipField == false)
                {
                    DoMergeChanges(field, schema, fieldLabel, pVal, schemaProvider, ref bPropertyModified);
                }

                if (bPropertyModified == true)
                {
                    if (bFieldModified == false)
                    {
                        // Only modified the returned value once so that multiple fields aren't unnecessarily updated.
                        bFieldModified = true;
                    }
                    if (pVal is TerritoryKey)
                    {
                        var termStatus = (MxRefInteger)entry.Property("TerritoryStatus");
                        termStatus.Value = (isSalesManager ? 201 : 101);
                    }
                }
            }
        }

        /// <summary>
        /// Opportunity merges pass the caller's flag straight through, because no follow-up field
        /// has to react to this one, and there is no territory special case.
        /// </summary>
        internal static void MergeOppChanges(GlobalEditField field, OpportunityDefaultSchema schema, Opportunity entry, ISchemaProvider schemaProvider, ref bool bFieldModified)
        {
            string fieldLabel = GlobalEditProcess.CleanGlobalEditFieldKey(field.MaxFieldKey);
            if (!schema.HasProperty(fieldLabel))
            {
                // Not a field we can edit.
                return;
            }

            if (field.MaxFieldRule != GlobalEditFieldRule.None)
            {
                var pVal = entry.Property(fieldLabel);
                DoMergeChanges(field, schema, fieldLabel, pVal, schemaProvider, ref bFieldModified);
            }
        }

        /// <summary>
        /// Same as the default-schema opportunity overload, for an OpportunitySchema.
        /// </summary>
        internal static void MergeOppChanges(GlobalEditField field, OpportunitySchema schema, Opportunity entry, ISchemaProvider schemaProvider, ref bool bFieldModified)
        {
            string fieldLabel = GlobalEditProcess.CleanGlobalEditFieldKey(field.MaxFieldKey);
            if (!schema.HasProperty(fieldLabel))
            {
                // Not a field we can edit.
                return;
            }

            if (field.MaxFieldRule != GlobalEditFieldRule.None)
            {
                var pVal = entry.Property(fieldLabel);
                DoMergeChanges(field, schema, fieldLabel, pVal, schemaProvider, ref bFieldModified);
            }
        }

        /// <summary>
        /// Case merge for the default case schema. It only checks the schema and the rule before
        /// delegating.
        /// </summary>
        internal static void MergeCaseChanges(GlobalEditField field, CaseDefaultSchema schema, Case entry, ISchemaProvider schemaProvider, ref bool bFieldModified)
        {
            string fieldLabel = GlobalEditProcess.CleanGlobalEditFieldKey(field.MaxFieldKey);
            if (!schema.HasProperty(fieldLabel))
            {
                // Not a field we can edit.
                return;
            }

            if (field.MaxFieldRule != GlobalEditFieldRule.None)
            {
                var pVal = entry.Property(fieldLabel);
                DoMergeChanges(field, schema, fieldLabel, pVal, schemaProvider, ref bFieldModified);
            }
        }

        /// <summary>
        /// Same as the default-schema case overload, for a CaseSchema.
        /// </summary>
        internal static void MergeCaseChanges(GlobalEditField field, CaseSchema schema, Case entry, ISchemaProvider schemaProvider, ref bool bFieldModified)
        {
            string fieldLabel = GlobalEditProcess.CleanGlobalEditFieldKey(field.MaxFieldKey);
            if (!schema.HasProperty(fieldLabel))
            {
                // Not a field we can edit.
                return;
            }

            if (field.MaxFieldRule != GlobalEditFieldRule.None)
            {
                var pVal = entry.Property(fieldLabel);
                DoMergeChanges(field, schema, fieldLabel, pVal, schemaProvider, ref bFieldModified);
            }
        }

        /// <summary>
        /// Lead merge. There is a single schema type here, so there is only one overload.
        /// </summary>
        internal static void MergeLeadChanges(GlobalEditField field, LeadSchema schema, Lead entry, ISchemaProvider schemaProvider, ref bool bFieldModified)
        {
            string fieldLabel = GlobalEditProcess.CleanGlobalEditFieldKey(field.MaxFieldKey);
            if (!schema.HasProperty(fieldLabel))
            {
                // Not a field we can edit.
                return;
            }

            if (field.MaxFieldRule != GlobalEditFieldRule.None)
            {
                var pVal = entry.Property(fieldLabel);
                DoMergeChanges(field, schema, fieldLabel, pVal, schemaProvider, ref bFieldModified);
            }
        }

        /// <summary>
        /// Checks the property's runtime type in a fixed order, and only the first branch that
        /// matches runs. The order matters: MxInteger explicitly excludes MxRefInteger so that
        /// reference integers reach their own list-lookup branch further down. Any fill value that
        /// doesn't fit the chosen branch leaves the field and the flag untouched.
        /// </summary>
        internal static void DoMergeChanges(GlobalEditField field, MxEntrySchema schema, string fieldKey,
            MxObject fieldToFill, ISchemaProvider schemaProvider, ref bool bFieldModified)
        {
            // If the user has chosen Replace rules, the fill value will not be null
            // but an empty string.
            object fillValue = field.MaxFieldValue;
            // Turning null into an empty string lets every later ToString call and length test
            // treat a missing value as a request to blank the field.
            if (fillValue == null)
            {
                fillValue = "";
            }

            // A field counts as empty when it has no value, or when it is a string of length zero.
            // So an MxString holding "" is still filled under ReplaceIfEmpty.
            bool emptyField = (fieldToFill.HasValue == false);
            if (emptyField == false && fieldToFill is MxString)
            {
                var mxStr = (MxString)fieldToFill;
                if (mxStr.Value.Length == 0)
                {
                    emptyField = true;
                }
            }

            // ReplaceIfEmpty on a field that already has a value returns before any type branch
            // runs, so no type can be overwritten by it.
            if (field.MaxFieldRule == GlobalEditFieldRule.ReplaceIfEmpty && emptyField == false)
            {
                // Do nothing.
                return;
            }
            else if (field.MaxFieldRule == GlobalEditFieldRule.Clear)
            {
                // Clear on a field that has a value: plain strings are set to "", while reference
                // strings and all other types go through Clear().
                if (emptyField == false)
                {
                    if (fieldToFill is MxRefString)
                    {
                        fieldToFill.Clear();
                    }
                    else if (fieldToFill is MxString)
                    {
                        var mxStr = (MxString)fieldToFill;
                        mxStr.Value = "";
                    }
                    else
                    {
                        fieldToFill.Clear();
                    }
                    bFieldModified = true;
                }
                else
                {
                    // Clear on an already-empty field still calls Clear(). Any exception is
                    // swallowed, and the flag is only raised when Clear() did not throw.
                    try
                    {
                        fieldToFill.Clear();
                        bFieldModified = true;
                    }
                    catch (Exception) { }
                }

                // Only a Territory value goes on into the type branches below. Every other type
                // returns here with the clear applied.
                if (!(fieldToFill is Territory))
                {
                    return;
                }
            }

            // String branch. A non-empty fill replaces the text. An empty fill only blanks a field
            // that currently has text, so an empty field with an empty fill is left alone.
            if (fieldToFill is MxString)
            {
                string val = fillValue.ToString();
                if (val.Length > 0)
                {
                    MxString fillMxStr = (MxString)fieldToFill;
                    fillMxStr.Value = val;
                    bFieldModified = true;
                    return;
                }
                else
                {
                    if (emptyField == false)
                    {
                        // The text is first set to "" and then Clear() is called, so the field
                        // ends up with no characters and no value.
                        MxString fillMxStr = (MxString)fieldToFill;
                        fillMxStr.Value = "";
                        fillMxStr.Clear();
                        bFieldModified = true;
                        return;
                    }
                }
            }
            else if (fieldToFill is MxInteger && fieldToFill is MxRefInteger == false)
            {
                // Only string fill values are handled. Any other type, such as a boxed number,
                // leaves the integer unchanged.
                if (fillValue is string)
                {
                    if (((string)fillValue).Length > 0)
                    {
                        try
                        {
                            MxInteger fillMxInt = (MxInteger)fieldToFill;
                            // Int32.Parse uses the current culture. Input like "12.5" or "abc"
                            // throws, the exception is swallowed, and both the field and the flag
                            // stay as they were.
                            fillMxInt.Value = Int32.Parse((string)fillValue);
                            bFieldModified = true;
                        }
                        catch { }
                    }
                    else
                    {
                        // An empty fill clears the integer only when it currently holds a value.
                        if (emptyField == false)
                        {
                            MxInteger fillMxInt = (MxInteger)fieldToFill;
                            fillMxInt.Clear();
                            bFieldModified = true;
                            return;
                        }
                    }
                }
            }
            else if (fieldToFill is MxNumeric)
            {
                if (fillValue is string)
                {
                    if (((string)fillValue).Length > 0)
                    {
                        try
                        {
                            MxNumeric fillMxNumeric = (MxNumeric)fieldToFill;
                            // The invariant culture with the Float style accepts a sign, a decimal
                            // point and an exponent but no thousands separator. So "1.5e3" gives
                            // 1500, while "1,5" fails and is ignored.
                            fillMxNumeric.Value = Double.Parse((string)fillValue, NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                            bFieldModified = true;
                        }
                        catch { }
                    }
                    else
                    {
                        // As with integers, an empty fill only clears a number that currently has
                        // a value.
                        if (emptyField == false)
                        {
                            MxNumeric fillMxNumeric = (MxNumeric)fieldToFill;
                            fillMxNumeric.Clear();
                            bFieldModified = true;
                            return;
                        }
                    }
                }
            }
            else if (fieldToFill is MxDateTime)
            {
                if (field.MaxFieldRule == GlobalEditFieldRule.Clear)
                {
                    MxDateTime fillMxDate = (MxDateTime)fieldToFill;
                    fillMxDate.Clear();
                    bFieldModified = true;
                    return;
                }
                else
                {
                    // A DateTime fill keeps only its date part. For example, a value at 15:30 is
                    // stored as midnight of the same day, marked as local time.
                    if (fillValue is DateTime)
                    {
                        DateTime dt = (DateTime)fillValue;
                        MxDateTime fillMxDate = (MxDateTime)fieldToFill;
                        fillMxDate.Value = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, DateTimeKind.Local);
                        bFieldModified = true;
                        return;
                    }
                    else if (fillValue is string)
                    {
                        // A string fill is only used to clear the date. A non-empty string is not
                        // parsed and leaves the field as it is.
                        string val = (string)fillValue;
                        if (val.Length == 0)
                        {
                            if (emptyField == false)
                            {
                                MxDateTime fillMxDate = (MxDateTime)fieldToFill;
                                fillMxDate.Clear();
                                bFieldModified = true;
                                return;
                            }
                        }
                    }
                }
            }
            else if (fieldToFill is MxBoolean)
            {
                if (fillValue is string)
                {
                    string val = (string)fillValue;
                    // Text matching ignores case. "Yes", "TRUE" and "1" give true, while "no",
                    // "false", "0" and the empty string give false.
                    bool bYes = (val.ToLowerInvariant() == "yes" || val.ToLowerInvariant() == "true" || val.ToLowerInvariant() == "1");
                    bool bNo = (val.ToLowerInvariant() == "no" || val.ToLowerInvariant() == "false" || val.ToLowerInvariant() == "0" ||
                        val.Length == 0);

                    // Text that matches neither list, such as "maybe", leaves the boolean and the
                    // flag unchanged. An empty fill sets false even on an empty field.
                    if (bYes == true || bNo == true)
                    {
                        MxBoolean fillMxBool = (MxBoolean)fieldToFill;
                        fillMxBool.Value = bYes;
                        bFieldModified = true;
                        return;
                    }
                }
                else if (fillValue is bool)
                {
                    MxBoolean fillMxBool = (MxBoolean)fieldToFill;
                    fillMxBool.Value = (bool)fillValue;
                    bFieldModified = true;
                    return;
                }
                else if (fillValue is Int32)
                {
                    // Only 0 and 1 are accepted as integer fills. For example, 2 is ignored and 1
                    // sets true.
                    Int32 val = (Int32)fillValue;
                    if (val == 0 || val == 1)
                    {
                        MxBoolean fillMxBool = (MxBoolean)fieldToFill;
                        fillMxBool.Value = (val == 1);
                        bFieldModified = true;
                        return;
                    }
                }
            }
            else if (fieldToFill is AbEntryKey)
            {
                // The fill value is used directly as the key's uid, with no lookup against the
                // schema's items.
                AbEntryKey fillMxEntityKey = (AbEntryKey)fieldToFill;
                string uid = fillValue.ToString();
                if (string.IsNullOrEmpty(uid) == false)
                {
                    fillMxEntityKey.Assign(uid);
                    bFieldModified = true;
                    return;
                }
                else
                {
                    // An empty uid clears the key only when it currently holds a value, so an
                    // empty key and an empty fill do nothing.
                    if (emptyField == false)
                    {
                        fillMxEntityKey.Clear();
                        bFieldModified = true;
                        return;
                    }
                }
            }
            else if (fieldToFill is SalesProcessKey)
            {
                // Same handling as the address-book key: assign a non-empty uid, or clear a key
                // that has a value.
                SalesProcessKey fillMxEntityKey = (SalesProcessKey)fieldToFill;
                string uid = fillValue.ToString();
                if (string.IsNullOrEmpty(uid) == false)
                {
                    fillMxEntityKey.Assign(uid);
                    bFieldModified = true;
                    return;
                }
                else
                {
                    if (emptyField == false)
                    {
                        fillMxEntityKey.Clear();
                        bFieldModified = true;
                        return;
                    }
                }
            }
            else if (fieldToFill is SalesStageSetupKey)
            {
                // Same handling as the other entity keys, for sales-stage setup keys.
                SalesStageSetupKey fillMxEntityKey = (SalesStageSetupKey)fieldToFill;
                string uid = fillValue.ToString();
                if (string.IsNullOrEmpty(uid) == false)
                {
                    fillMxEntityKey.Assign(uid);
                    bFieldModified = true;
                    return;
                }
                else
                {
                    if (emptyField == false)
                    {
                        fillMxEntityKey.Clear();
                        bFieldModified = true;
                        return;
                    }
                }
            }
            else if (fieldToFill is MxStringEnum)
            {
                // Multi-select values are separated by '|', and empty parts are dropped. For
                // example, "A||B" gives A and B, while "|" gives nothing and so follows the empty
                // path below.
                string itemsToFill = fillValue.ToString();
                string[] values = itemsToFill.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                MxStringEnum fillMxEnum = (MxStringEnum)fieldToFill;
                if (values.Length > 0)
                {
                    // The schema provider supplies the allowed items. Only keys that match one of
                    // them are added, so unknown keys in the fill are ignored.
                    var items = schemaProvider.GetFieldItems(schema, fieldKey);
                    if (field.MaxFieldRule == GlobalEditFieldRule.Remove)
                    {
                        // Matches are collected first and removed in a second loop, so Items is
                        // not changed while it is being enumerated.
                        List<MxStringItem> itemsToRemove = new List<MxStringItem>();
                        if (fillMxEnum.HasValue == true)
                        {
                            foreach (MxStringItem item in fillMxEnum.Items)
                            {
                                string key = item.Property<MxStringItemKey>("Key").Value;
                                foreach (string val in values)
                                {
                                    if (key == val)
                                    {
                                        itemsToRemove.Add(item);
                                    }
                                }
                            }

                            foreach (MxStringItem item in itemsToRemove)
                            {
                                fillMxEnum.Items.Remove(item);
                                // The flag is raised once per removed item. If no key matches, the
                                // field and the flag are unchanged.
                                bFieldModified = true;
                            }
                        }
                    }
                    else
                    {
                        // Replace and ReplaceIfEmpty empty the selection first. Any other rule
                        // that reaches here adds to what is already selected.
                        if (field.MaxFieldRule == GlobalEditFieldRule.Replace ||
                            field.MaxFieldRule == GlobalEditFieldRule.ReplaceIfEmpty)
                        {
                            // The clear happens before matching. If none of the fill keys match an
                            // allowed item, the field is left empty and the flag is not raised.
                            fillMxEnum.Clear();
                        }

                        foreach (MxStringItem item in items)
                        {
                            string val = item.Property<MxStringItemKey>("Key").Value;
                            foreach (string valToFind in values)
                            {
                                if (val == valToFind)
                                {
                                    fillMxEnum.Add(item);
                                    bFieldModified = true;
                                }
                            }
                        }
                    }
                 }
                else 
                {
                    // With no usable values, only Replace clears a non-empty selection. Other
                    // rules leave it as it is.
                    if (emptyField == false)
                    {
                        if (field.MaxFieldRule == GlobalEditFieldRule.Replace)
                        {
                            fillMxEnum.Clear();
                            bFieldModified = true;
                            return;
                        }
                    }
                }
            }
            else if (fieldToFill is MxRefInteger)
            {
                // The fill is compared with the text of each allowed item's integer value. For
                // example, "3" matches the item whose value is 3, but "03" does not.
                string val = fillValue.ToString();
                if (string.IsNullOrEmpty(val) == false)
                {
                    var items = schemaProvider.GetFieldItems(schema, fieldKey);
                    // The loop does not stop at the first match, so every allowed item is checked.
                    foreach (MxRefInteger comboItem in items)
                    {
                        string display = comboItem.DisplayValue;
                        int keyValue = comboItem.Value;
                        if (keyValue.ToString() == val.ToLowerInvariant())
                        {
                            MxRefInteger fillMxRefInt = (MxRefInteger)(fieldToFill);
                            fillMxRefInt.Value = keyValue;
                            bFieldModified = true;
                        }
                    }
                }
                else
                {
                    if (field.MaxFieldRule == GlobalEditFieldRule.Clear)
                    {
                        MxRefInteger fillMxRefInt = (MxRefInteger)(fieldToFill);
                        fillMxRefInt.Clear();
                        bFieldModified = true;
                        return;
                    }
                }
            }
            else if (fieldToFill is MxRefLong)
            {
                // Same matching as the integer reference branch, but against long values from the
                // schema's item list.
                string val = fillValue.ToString();
                if (string.IsNullOrEmpty(val) == false)
                {
                    var items = schemaProvider.GetFieldItems(schema, fieldKey);
                    foreach (MxRefLong comboItem in items)
                    {
                        string display = comboItem.DisplayValue;
                        long keyValue = comboItem.Value;
                        if (keyValue.ToString() == val.ToLowerInvariant())
                        {
                            MxRefLong fillMxRefInt = (MxRefLong)(fieldToFill);
                            fillMxRefInt.Value = keyValue;
                            bFieldModified = true;
                        }
                    }
                }
                else
                {
                    if (field.MaxFieldRule == GlobalEditFieldRule.Clear)
                    {
                        MxRefLong fillMxRefInt = (MxRefLong)(fieldToFill);
                        fillMxRefInt.Clear();
                        bFieldModified = true;
                        return;
                    }
                }
            }
            else if (fieldToFill is MxUidKeyEnum)
            {
                // Here the empty test uses the raw string, not the split parts. So "|" passes the
                // test with zero values, and under Replace the selection is cleared and nothing is
                // added.
                string itemsToFill = fillValue.ToString();
                string[] values = itemsToFill.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                MxUidKeyEnum fillMxEnum = (MxUidKeyEnum)fieldToFill;
                if (string.IsNullOrEmpty(itemsToFill) == false)
                {
                    // Allowed items are matched by their Value text, and the matching item object
                    // itself is added to the field.
                    var items = schemaProvider.GetFieldItems(schema, fieldKey);
                    if (field.MaxFieldRule == GlobalEditFieldRule.Remove)
                    {
                        // Matches are collected first and removed afterwards, so the list being
                        // enumerated is not changed inside the loop.
                        List<MxUidKey> itemsToRemove = new List<MxUidKey>();
                        if (fillMxEnum.HasValue == true)
                        {
                            foreach (MxUidKey item in fillMxEnum.Items)
                            {
                                string val = item.Value;
                                foreach (string valToFind in values)
                                {
                                    if (val == valToFind)
                                    {
                                        itemsToRemove.Add(item);
                                    }
                                }
                            }

                            foreach (MxUidKey item in itemsToRemove)
                            {
                                fillMxEnum.Items.Remove(item);
                                bFieldModified = true;
                            }
                        }
                    }
                    else
                    {
                        // Replace and ReplaceIfEmpty clear the current keys before matching. Other
                        // rules add to the existing set.
                        if (field.MaxFieldRule == GlobalEditFieldRule.Replace ||
                            field.MaxFieldRule == GlobalEditFieldRule.ReplaceIfEmpty)
                        {
                            fillMxEnum.Clear();
                        }

                        foreach (MxUidKey item in items)
                        {
                            string val = item.Value;
                            foreach (string valToFind in values)
                            {
                                if (val == valToFind)
                                {
                                    fillMxEnum.Add(item);
                                    bFieldModified = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // An empty fill clears the set only under Replace, and only when the field
                    // currently has keys.
                    if (emptyField == false)
                    {
                        if (field.MaxFieldRule == GlobalEditFieldRule.Replace)
                        {
                            fillMxEnum.Clear();
                            bFieldModified = true;
                            return;
                        }
                    }
                }
            }
            else if (fieldToFill is MxUidKey)
            {
                string val = fillValue.ToString();
                if (string.IsNullOrEmpty(val) == false)
                {
                    // "Leader" is parsed directly from the fill text. For every other key, the
                    // fill has to match the Value of an item in the schema list, and that item's
                    // Uid is then assigned.
                    if (fieldKey == "Leader")
                    {
                        var fillMxUid = (MxUidKey)fieldToFill;
                        // The flag is raised only when the text parses. Otherwise the leader key
                        // is left as it was.
                        if (fillMxUid.TryParse(val) == true)
                        {
                            bFieldModified = true;
                        }
                    }
                    else
                    {
                        var items = schemaProvider.GetFieldItems(schema, fieldKey);
                        foreach (MxUidKey comboItem in items)
                        {
                            string display = comboItem.Value;
                            // Each item whose Value equals the fill text assigns its Uid. If
                            // several match, the last one checked is the one that stays.
                            if (display == val)
                            {
                                MxUidKey fillMxUid = (MxUidKey)(fieldToFill);
                                fillMxUid.Assign(comboItem.Uid);
                                bFieldModified = true;
                            }
                        }
                    }
                }
                else
                {
                    // An empty fill clears the key only when it currently has a value.
                    if (emptyField == false)
                    {
                        fieldToFill.Clear();
                        bFieldModified = true;
                        return;
                    }
                }
            }
            else if (fieldToFill is TerritoryKey)
            {
                TerritoryKey fillMxUid = (TerritoryKey)fieldToFill;
                // Clear never changes a territory key here. Any other rule writes the fill only
                // when it is non-empty and differs from the current value.
                if (field.MaxFieldRule != GlobalEditFieldRule.Clear)
                {
                    string val = fillValue.ToString();
                    if (string.IsNullOrEmpty(val) == false && val != fillMxUid.Value)
                    {
                        // The TryParse result is not checked, so the flag is raised whether or not
                        // parsing succeeded.
                        fillMxUid.TryParse(val);

                        bFieldModified = true;
                        return;
                    }
                }
            }
            else if (fieldToFill is MxSecAccess2Lvl)
            {
                // A key ending in "Read" targets the read list, and any other key targets the
                // write list.
                var fillMxSec = (MxSecAccess2Lvl)fieldToFill;
                bool readField = (fieldKey.EndsWith("Read"));
                // Public on a write field makes both the write and the read list public. On a read
                // field only the read list is touched. The method returns early only after a read
                // change.
                if (field.MaxFieldRule == GlobalEditFieldRule.Public)
                {
                    if (readField == false)
                    {
                        if (fillMxSec.Write.IsPublic == false)
                        {
                            fillMxSec.Write.MakePublic();
                            bFieldModified = true;
                        }
                    }
                    if (fillMxSec.Read.IsPublic == false)
                    {
                        fillMxSec.Read.MakePublic();
                        bFieldModified = true;
                        return;
                    }
                }
                else if (field.MaxFieldRule == GlobalEditFieldRule.Replace)
                {
                    // Replace rebuilds the chosen list from '|'-separated uids. Entries that fail
                    // to parse are skipped, and the flag is raised even when the list ends up
                    // empty.
                    string val = fillValue.ToString();
                    string[] secitems = val.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    if (readField == true)
                    {
                        fillMxSec.Read.Clear();
                        foreach (string sec in secitems)
                        {
                            MxUidKey newSec = new MxUidKey();
                            if (newSec.TryParse(sec) == true)
                            {
                                fillMxSec.Read.Add(newSec);
                            }
                        }
                    }
                    else
                    {
                        fillMxSec.Write.Clear();
                        foreach (string sec in secitems)
                        {
                            MxUidKey newSec = new MxUidKey();
                            if (newSec.TryParse(sec) == true)
                            {
                                fillMxSec.Write.Add(newSec);
                            }
                        }
                    }
                    bFieldModified = true;
                    return;
                }
            }
            else if (fieldToFill is SalesTeam)
            {
                // The team is chosen by matching the fill text against each listed team's key
                // Value, and that team's key Id is then assigned.
                string val = fillValue.ToString();
                if (string.IsNullOrEmpty(val) == false)
                {
                    bool bFoundItem = false;
                    var items = schemaProvider.GetFieldItems(schema, fieldKey);
                    // Every team is checked. If several match, the last one assigned is the one
                    // that stays.
                    foreach (SalesTeam item in items)
                    {
                        if (item.Key.Value == val)
                        {
                            ((SalesTeam)fieldToFill).Key.Assign(item.Key.Id);
                            bFoundItem = true;
                        }
                    }
                    // When no team matches, the caller's flag is left as it was, so any change
                    // already reported for the record is kept.
                    if (bFoundItem == false)
                    {
                        return;
                    }
                    else
                    {
                        bFieldModified = true;
                        return;
                    }
                }
            }
            else if (fieldToFill is ProcessSetupKey)
            {
                // Same handling as the other entity keys: assign a non-empty uid, or clear a key
                // that has a value.
                ProcessSetupKey fillMxEntityKey = (ProcessSetupKey)fieldToFill;
                string uid = fillValue.ToString();
                if (string.IsNullOrEmpty(uid) == false)
                {
                    fillMxEntityKey.Assign(uid);
                    bFieldModified = true;
                    return;
                }
                else
                {
                    if (emptyField == false)
                    {
                        fillMxEntityKey.Clear();
                        bFieldModified = true;
                        return;
                    }
                }
            }
            else if (fieldToFill is ProcessStageSetupKey)
            {
                // Same handling as the process setup key, for process-stage setup keys.
                ProcessStageSetupKey fillMxEntityKey = (ProcessStageSetupKey)fieldToFill;
                string uid = fillValue.ToString();
                if (string.IsNullOrEmpty(uid) == false)
                {
                    fillMxEntityKey.Assign(uid);
                    bFieldModified = true;
                    return;
                }
                else
                {
                    if (emptyField == false)
                    {
                        fillMxEntityKey.Clear();
                        bFieldModified = true;
                        return;
                    }
                }
            }
            else if (fieldToFill is LeadStatusField)
            {
                // The fill is a JSON object with "key" and "value" members. For example,
                // {"key":"S1","value":"2"} sets the status value to 2 and assigns S1 to the
                // status's stage key.
                string val = fillValue.ToString();
                if (string.IsNullOrEmpty(val) == false)
                {
                    try
                    {
                        var jsonObj = JToken.Parse(val);
                        // A bare JSON value such as "5" has no child values, so it is skipped.
                        if (jsonObj != null && jsonObj.HasValues == true)
                        {
                            var key = jsonObj.Value<string>("key");
                            var value = jsonObj.Value<string>("value");

                            LeadStatusField fillStatus = fieldToFill as LeadStatusField;
                            // Int32.Parse throws when "value" is missing or is not a whole number.
                            // The catch below swallows this, and the flag is not raised.
                            fillStatus.Property<MxInteger>("Value").Value = Int32.Parse(value);

                            // A missing or empty key leaves the stage key unchanged, while the
                            // value is still updated.
                            if(key != null && key.Length > 0)
                            {
                                fillStatus.Property<ProcessStageSetupKey>("key").Assign(key);
                            }

                            // If assigning the key throws after the value was set, the value stays
                            // changed but the flag is not raised, because the catch skips this
                            // line.
                            bFieldModified = true;
                            return;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Removes from the read list every key whose Uid also appears in the write list, and keeps
        /// the order of the rest. For example, read {A, B} with write {B} leaves read {A}.
        /// </summary>
        internal static void PreprocessSecurity(AbEntrySchema schema, AbEntry entry)
        {
            if (schema.HasProperty("SecAccess") == false)
            {
                return;
            }
            // Only an MxSecAccess2Lvl property is handled. Any other type under "SecAccess" is
            // left as it is.
            var fillVal = entry.Property("SecAccess");
            if (fillVal is MxSecAccess2Lvl)
            {
                var fillSec = (MxSecAccess2Lvl)fillVal;
                // The keys to keep are collected first, and the read list is rebuilt afterwards,
                // so it is not changed while it is being enumerated.
                List<MxUidKey> modifiedRead = new List<MxUidKey>();
                foreach (MxUidKey readKey in fillSec.Read)
                {
                    bool found = false;
                    foreach (MxUidKey writeKey in fillSec.Write)
                    {
                        if (writeKey.Uid == readKey.Uid)
                        {
                            found = true;
                        }
                    }
                    if (found == false)
                    {
                        modifiedRead.Add(readKey);
                    }
                }
                // The list is rebuilt even when nothing was removed. This method does not report
                // any change flag.
                fillSec.Read.Clear();
                foreach (MxUidKey item in modifiedRead)
                {
                    fillSec.Read.Add(item);
                }
            }
        }

        /// <summary>
        /// Same pruning as the address-book overload: drop every read key whose Uid is already in
        /// the write list.
        /// </summary>
        internal static void PreprocessSecurity(LeadSchema schema, Lead entry)
        {
            if (schema.HasProperty("SecAccess") == false)
            {
                return;
            }
            var fillVal = entry.Property("SecAccess");
            if (fillVal is MxSecAccess2Lvl)
            {
                var fillSec = (MxSecAccess2Lvl)fillVal;
                // As above, the kept keys are gathered before the read list is cleared and filled
                // again.
                List<MxUidKey> modifiedRead = new List<MxUidKey>();
                foreach (MxUidKey readKey in fillSec.Read)
                {
                    bool found = false;
                    foreach (MxUidKey writeKey in fillSec.Write)
                    {
                        if (writeKey.Uid == readKey.Uid)
                        {
                            found = true;
                        }
                    }
                    if (found == false)
                    {
                        modifiedRead.Add(readKey);
                    }
                }
                fillSec.Read.Clear();
                foreach (MxUidKey item in modifiedRead)
                {
                    fillSec.Read.Add(item);
                }
            }
        }
    }
}
