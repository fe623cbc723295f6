/*
 * Translates opportunity data in both directions between the data-layer Opportunity record and the
 * model's IOpportunityObject, driven by a scope that lists which properties to touch.
 * ApplyScopedFields reads the record into the model. It looks up each scoped name in the model
 * schema and dispatches it to a Copy helper by field code or schema type, and the first matching
 * check wins. ApplyScopedFieldsToOpportunity writes model values back into the record's FieldList,
 * except that sales-process and sales-stage keys are recorded on a SalesProcessUpdateModel
 * instead. Several readers open a short-lived sales-process access from the shared access context
 * and dispose it in a finally block, while an opportunity access is created lazily, cached, and
 * released in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;

internal class OpportunityObjectMapper : UdfFieldWriter
{
    /// <summary>
    /// Backing field for OpportunityAccessor; it stays null until first use and is disposed and
    /// reset to null by Dispose.
    /// </summary>
    protected OpportunityAccess opportunityAccess;

    public OpportunityObjectMapper(AccessContext c) : base(c) { }

    /// <summary>
    /// Fills modelObject from dataObject for every name in scope. Each name goes through a fixed
    /// chain of checks and is handled by the first one that matches, so order decides. The code
    /// checks for entries 27964, 27905 and 16875 run before any schema-type check and win over
    /// them. Names that match no check are left untouched, and the name equal to entry 16533 is
    /// skipped outright.
    /// </summary>
    public void ApplyScopedFields(Valraria.Data.Opportunity dataObject, IScope scope, IOpportunityObject modelObject)
    {
        foreach (string item in scope.GetScope())
        {
            // This is an exact, case-sensitive string comparison against string-table entry 16533,
            // so only that exact spelling is skipped.
            if (item == StringTableLoader.GetString(16533)) continue;

            MxFieldSchema schema = modelObject.Schema[item];

            // Matching is by field code rather than schema type, so this branch takes precedence
            // over every type-based branch further down for the same name.
            if (schema.Code.Any(new[] { StringTableLoader.GetString(27964) }))
            {
                // The whole record is passed because the age helper reads both the age field and
                // the record's Status.
                this.CopyOpportunityAge(dataObject, ((IMultiValue)modelObject).Property<Numeric>(item), scope.GetPropertyScope(item));
                continue;
            }

            if (schema.Code.Any(new[] { StringTableLoader.GetString(27905) }))
            {
                this.CopySalesStageAge(dataObject, ((IMultiValue)modelObject).Property<Numeric>(item), scope.GetPropertyScope(item));
                continue;
            }

            if (schema.Code.Any(new[] { StringTableLoader.GetString(16875) }))
            {
                // This overload takes the whole record and always reads the field at entry 28584,
                // not the field at schema.Code.MaxID.
                this.CopyStringField(dataObject, ((IMultiValue)modelObject).Property<StringValue>(item));
                continue;
            }


            // Code.MaxID is passed along so CopyContactObject can choose between the client fields
            // and the contact key.
            if (schema is AbEntrySchema)
            {
                this.CopyContactObject(dataObject, schema.Code.MaxID, ((IMultiValue)modelObject).Property<AbEntryObject>(item));
                continue;
            }


            // The type-based branches below each cast the FieldList entry at schema.Code.MaxID to
            // the data type that fits the schema; a field of another type makes the cast throw
            // InvalidCastException.
            if (schema is StringSchema)
            {
                this.CopyStringField(
                    (Valraria.Data.MxString)dataObject.FieldList[schema.Code.MaxID],
                    ((IMultiValue)modelObject).Property<StringValue>(item));
                continue;
            }

            if (schema is UidKeySchema)
            {
                this.ParseUidFromString((Valraria.Data.MxString)dataObject.FieldList[schema.Code.MaxID], true, ((IMultiValue)modelObject).Property<UidKey>(item));
                continue;
            }

            if (schema is DateTimeSchema)
            {
                this.CopyFieldToDateTime((Valraria.Data.MxDateTime)dataObject.FieldList[schema.Code.MaxID], ((IMultiValue)modelObject).Property<DateTimeField>(item));
                continue;
            }

            if (schema is IntegerSchema)
            {
                this.CopyIntegerField((Valraria.Data.MxInteger)dataObject.FieldList[schema.Code.MaxID], ((IMultiValue)modelObject).Property<IIntegerValue>(item), scope.GetPropertyScope(item));
                continue;
            }

            if (schema is LongSchema)
            {
                this.CopyIntegerToLong((Valraria.Data.MxInteger)dataObject.FieldList[schema.Code.MaxID], ((IMultiValue)modelObject).Property<ILongValue>(item), scope.GetPropertyScope(item));
                continue;
            }

            if (schema is CurrencySchema)
            {
                // The whole record is passed because some currency codes also need the separate
                // currency field at entry 32774 (see CopyCurrencyValue).
                this.CopyCurrencyValue(dataObject, ((IMultiValue)modelObject).Property<ICurrency>(item), scope.GetPropertyScope(item));
                continue;
            }

            if (schema is DurationSchema)
            {
                this.CopyFieldToDuration((Valraria.Data.MxDuration)dataObject.FieldList[schema.Code.MaxID], ((IMultiValue)modelObject).Property<Duration>(item));
                continue;
            }

            if (schema is NumericSchema)
            {
                this.CopyDoubleToNumeric((Valraria.Data.MxDouble)dataObject.FieldList[schema.Code.MaxID], ((IMultiValue)modelObject).Property<Numeric>(item), scope.GetPropertyScope(item));
                continue;
            }

            if (schema is BooleanSchema)
            {
                // The cast to MxBoolean checks the field's type before it is handed to the helper
                // as a plain MxField.
                this.CopyFieldToBoolean((MxField)(MxBoolean)dataObject.FieldList[schema.Code.MaxID], ((IMultiValue)modelObject).Property<BooleanFieldValue>(item), scope.GetPropertyScope(item));
                continue;
            }

            if (schema is StringEnumSchema)
            {
                this.CopyTableToEnumField((Valraria.Data.MxTable)dataObject.FieldList[schema.Code.MaxID], ((IMultiValue)modelObject).Property<StringEnumField>(item));
                continue;
            }

            if (schema is SalesTeamSchema)
            {
                // The team's sub-scope is fetched under entry 28492, not under the current item
                // name.
                this.CopySalesTeam(dataObject, scope.GetPropertyScope(StringTableLoader.GetString(28492)), ((IMultiValue)modelObject).Property<ISalesTeamObject>(item));
                continue;
            }

            if (schema is MxEntityKeyEnum2Schema)
            {
                // OnEntityKeyEnum2Copied is empty in this class, so these properties are filled
                // only when a subclass overrides it.
                this.OnEntityKeyEnum2Copied(((IMultiValue)modelObject).Property<MxEntityKeyEnum2>(item));
                continue;
            }

            // The key and object branches from here on are reached only by names whose schema
            // matched none of the type checks above.
            if (schema.Code.Any(new[] { StringTableLoader.GetString(16485) }))
            {
                this.CopyClientKey(dataObject, ((IMultiValue)modelObject).Property<AbEntryKey>(item));
                continue;
            }

            if (schema.Code.Any(new[] { StringTableLoader.GetString(29347) }))
            {
                this.CopyContactKey(dataObject, ((IMultiValue)modelObject).Property<AbEntryKey>(item));
                continue;
            }

            if (schema.Code.Any(new[] { StringTableLoader.GetString(27994) }))
            {
                // The stage key comes from the process's stage list rather than a record field, so
                // this branch performs a sales-process read.
                this.CopySalesStageKey(dataObject, ((IMultiValue)modelObject).Property<SalesStageKey>(item));
                continue;
            }

            if (schema.Code.Any(new[] { StringTableLoader.GetString(27973) }))
            {
                this.CopySalesProcessKey(dataObject, ((IMultiValue)modelObject).Property<SalesProcessKey>(item));
                continue;
            }

            if (schema.Code.Any(new[] { StringTableLoader.GetString(28058) }))
            {
                this.CopySalesStageSetupKey(dataObject, ((IMultiValue)modelObject).Property<SalesStageSetupKey>(item));
                continue;
            }

            if (schema.Code.Any(new[] { StringTableLoader.GetString(28147) }))
            {
                this.CopySalesProcessSetupKey(dataObject, ((IMultiValue)modelObject).Property<SalesProcessSetupKey>(item));
                continue;
            }

            if (schema.Code.Any(new[] { StringTableLoader.GetString(27989) }))
            {
                // Object-valued properties receive the item's own property scope, which lists
                // which of their sub-properties to fill.
                this.CopySalesProcessObject(dataObject, scope.GetPropertyScope(item), ((IMultiValue)modelObject).Property<SalesProcessObject>(item));
                continue;
            }

            if (schema.Code.Any(new[] { StringTableLoader.GetString(28040) }))
            {
                this.CopySalesProcessSetupObject(dataObject, scope.GetPropertyScope(item), ((IMultiValue)modelObject).Property<SalesProcessSetupObject>(item));
                continue;
            }

            if (schema.Code.Any(new[] { StringTableLoader.GetString(28023) }))
            {
                this.CopySalesStageObject(dataObject, scope.GetPropertyScope(item), ((IMultiValue)modelObject).Property<SalesStageObject>(item));
                continue;
            }

            if (schema.Code.Any(new[] { StringTableLoader.GetString(28085) }))
            {
                this.CopySalesStageSetupObject(dataObject, scope.GetPropertyScope(item), ((IMultiValue)modelObject).Property<SalesStageSetupObject>(item));
                continue;
            }

            // The name in item is not used here. The property at entry 32052 is always updated,
            // with the opportunity security handler and a fixed three-entry scope, and the data
            // record is not read.
            if (schema is SecStatusSchema)
            {
                ((IMultiValue)modelObject).Property<SecStatusField>(StringTableLoader.GetString(32052)).Update(
                    accessContext.Security.OpportunityHandler,
                    new Scope(new[] { StringTableLoader.GetString(26089), StringTableLoader.GetString(26097), StringTableLoader.GetString(26107) }));
                continue;
            }

            if (schema.Code.Any(new[] { StringTableLoader.GetString(16488) }))
            {
                this.CopyCampaignKey(dataObject, ((IMultiValue)modelObject).Property<CampaignKey>(item));
                continue;
            }
        }
    }

    /// <summary>
    /// Sets the property from the string form of the record field at entry 28584. A null or empty
    /// result becomes string.Empty, so both paths assign a value and the property is never left
    /// null.
    /// </summary>
    protected void CopyStringField(Valraria.Data.Opportunity dataObject, IStringValue property)
    {
        string name = dataObject.FieldList[StringTableLoader.GetString(28584)].ToString();

        if (!string.IsNullOrEmpty(name))
        {
            property.Value = name;
            return;
        }
        else
        {
            property.Value = string.Empty;
        }
    }

    /// <summary>
    /// For each name in propertyScope, a caseless match on entry 16533 sets the team key. A match
    /// on entry 30422 or 16462 copies TeamName into the sub-property of that name, and all other
    /// names are skipped.
    /// </summary>
    protected void CopySalesTeam(Valraria.Data.Opportunity dataObject, IScope propertyScope, ISalesTeamObject property)
    {
        foreach (string name in propertyScope.GetScope())
        {
            switch (ModelHelpers.CompareCaseless(name, StringTableLoader.GetString(16533)))
            {
                case 0:
                    if (string.IsNullOrEmpty(dataObject.Team.Value))
                    {
                        // An empty team value assigns the fixed key 65535 instead of parsing.
                        property.Key.Assign(65535);
                    }
                    else
                    {
                        property.Key.TryParse(dataObject.Team.Value);
                    }

                    break;

                default:
                    if (!ModelHelpers.CaselessSysEqual(name, new[] { StringTableLoader.GetString(30422), StringTableLoader.GetString(16462) }))
                    {
                        // A continue inside the switch moves the foreach on to the next scoped
                        // name, skipping the copy below.
                        continue;
                    }

                    this.CopyStringField(dataObject.TeamName, ((IMultiValue)property).Property<StringValue>(name));
                    break;
            }
        }
    }

    /// <summary>
    /// Writes model values into dataObject for each scoped name, the reverse of ApplyScopedFields,
    /// and name comparisons here are caseless. The four sales key codes update sem rather than the
    /// record. No checks exist here for entries 27964, 27905, 16875 or 16485 or for the sales
    /// object codes, and there is no Duration or SecStatus branch.
    /// </summary>
    protected void ApplyScopedFieldsToOpportunity(IOpportunityObject modelObject, IScope scope, Valraria.Data.Opportunity dataObject, SalesProcessUpdateModel sem)
    {
        foreach (string item in scope.GetScope())
        {
            // Entry 16533 is skipped by a caseless comparison here, whereas the read direction
            // compares exactly.
            if (ModelHelpers.CaselessSysEqual(item, StringTableLoader.GetString(16533))) continue;

            MxFieldSchema schema = modelObject.Schema[item];

            // The name checks for entries 16762 and 29347 come before every type check, so those
            // names are always written as key strings into the field at Code.MaxID.
            if (ModelHelpers.CaselessSysEqual(item, StringTableLoader.GetString(16762)))
            {
                // A null contact object writes nothing; otherwise its Key is written through
                // CopyKeyToString.
                this.SetContactObjectKeyValue(((IMultiValue)modelObject).Property<AbEntryObject>(item), (Valraria.Data.MxString)dataObject.FieldList[schema.Code.MaxID]);
                continue;
            }

            if (ModelHelpers.CaselessSysEqual(item, StringTableLoader.GetString(29347)))
            {
                this.SetEntryKeyValue(((IMultiValue)modelObject).Property<AbEntryKey>(item), (Valraria.Data.MxString)dataObject.FieldList[schema.Code.MaxID]);
                continue;
            }

            if (schema is StringSchema)
            {
                this.CopyStringValue(((IMultiValue)modelObject).Property<StringValue>(item), (Valraria.Data.MxString)dataObject.FieldList[schema.Code.MaxID]);
                continue;
            }

            if (schema is UidKeySchema)
            {
                this.CopyUidToString(((IMultiValue)modelObject).Property<UidKey>(item), (Valraria.Data.MxString)dataObject.FieldList[schema.Code.MaxID], true);
                continue;
            }

            if (schema is DateTimeSchema)
            {
                this.CopyDateTimeToField(((IMultiValue)modelObject).Property<DateTimeField>(item), (Valraria.Data.MxDateTime)dataObject.FieldList[schema.Code.MaxID]);
                continue;
            }

            if (schema is IntegerSchema)
            {
                this.CopyIntegerValue(((IMultiValue)modelObject).Property<IIntegerValue>(item), (Valraria.Data.MxInteger)dataObject.FieldList[schema.Code.MaxID]);
                continue;
            }

            if (schema is LongSchema)
            {
                this.CopyLongToInteger(((IMultiValue)modelObject).Property<ILongValue>(item), (Valraria.Data.MxInteger)dataObject.FieldList[schema.Code.MaxID]);
                continue;
            }

            if (schema is CurrencySchema)
            {
                // The whole record is passed because a currency code may also be stored in the
                // field at entry 32774.
                this.ApplyCurrencyValue(((IMultiValue)modelObject).Property<ICurrency>(item), dataObject);
                continue;
            }

            if (schema is NumericSchema)
            {
                this.CopyNumericToDouble(((IMultiValue)modelObject).Property<Numeric>(item), (Valraria.Data.MxDouble)dataObject.FieldList[schema.Code.MaxID]);
                continue;
            }

            if (schema is BooleanSchema)
            {
                this.CopyBooleanToField(((IMultiValue)modelObject).Property<BooleanFieldValue>(item), (MxField)(MxBoolean)dataObject.FieldList[schema.Code.MaxID]);
                continue;
            }

            if (schema is StringEnumSchema)
            {
                this.CopyEnumFieldToTable(((IMultiValue)modelObject).Property<StringEnumField>(item), (Valraria.Data.MxTable)dataObject.FieldList[schema.Code.MaxID]);
                continue;
            }

            if (schema is SalesTeamSchema)
            {
                // As in the read direction, the team's sub-scope comes from entry 28492.
                this.CopyTeamKeyToOpportunity(((IMultiValue)modelObject).Property<ISalesTeamObject>(item), scope.GetPropertyScope(StringTableLoader.GetString(28492)), dataObject);
                continue;
            }

            if (schema is MxEntityKeyEnum2Schema)
            {
                this.OnEntityKeyEnum2Applied(((IMultiValue)modelObject).Property<MxEntityKeyEnum2>(item));
                continue;
            }

            // These four key branches set a flag and a key on sem and write no FieldList entry.
            if (schema.Code.Any(new[] { StringTableLoader.GetString(28058) }))
            {
                this.ApplySalesStageSetupKey(((IMultiValue)modelObject).Property<SalesStageSetupKey>(item), sem);
                continue;
            }

            if (schema.Code.Any(new[] { StringTableLoader.GetString(28147) }))
            {
                this.ApplySalesProcessSetupKey(((IMultiValue)modelObject).Property<SalesProcessSetupKey>(item), sem);
                continue;
            }

            if (schema.Code.Any(new[] { StringTableLoader.GetString(27994) }))
            {
                this.ApplySalesStageKey(((IMultiValue)modelObject).Property<SalesStageKey>(item), sem);
                continue;
            }

            if (schema.Code.Any(new[] { StringTableLoader.GetString(27973) }))
            {
                this.ApplySalesProcessKey(((IMultiValue)modelObject).Property<SalesProcessKey>(item), sem);
                continue;
            }

            if (schema.Code.Any(new[] { StringTableLoader.GetString(16488) }))
            {
                this.SetCampaignKeyValue(((IMultiValue)modelObject).Property<CampaignKey>(item), (Valraria.Data.MxString)dataObject.FieldList[schema.Code.MaxID]);
                continue;
            }
        }
    }

    /// <summary>
    /// Writes the team only when the key has a value and the scope contains entry 16533 (caseless).
    /// Otherwise dataObject.Team is left as it was, so clearing the model key never blanks the
    /// record's team.
    /// </summary>
    protected void CopyTeamKeyToOpportunity(ISalesTeamObject property, IScope propertyScope, Valraria.Data.Opportunity dataObject)
    {
        if (ModelHelpers.HasValue(property.Key))
        {
            foreach (string name in propertyScope.GetScope())
            {
                if (ModelHelpers.CompareCaseless(StringTableLoader.GetString(16533), name) == 0)
                {
                    dataObject.Team.Value = property.Key.Value;
                }
            }
        }
    }

    /// <summary>
    /// Empty virtual hook for the read direction; subclasses override it to fill MxEntityKeyEnum2
    /// properties.
    /// </summary>
    protected virtual void OnEntityKeyEnum2Copied(MxEntityKeyEnum2 property) { }

    /// <summary>
    /// Empty virtual hook for the write direction, paired with OnEntityKeyEnum2Copied.
    /// </summary>
    protected virtual void OnEntityKeyEnum2Applied(MxEntityKeyEnum2 property) { }

    /// <summary>
    /// Without a usable process key (null record, null field or IsNull) the whole object is
    /// cleared. Otherwise entry 16879 parses the record's process key into property.Key, and
    /// entries 52229 and 54373 copy SalesProcessName. Other names are ignored.
    /// </summary>
    protected void CopySalesProcessObject(Valraria.Data.Opportunity dataObject, IScope propertyScope, SalesProcessObject property)
    {
        if (dataObject != null && dataObject.SalesProcessKey != null && !((MxField)dataObject.SalesProcessKey).IsNull)
        {
            foreach (string key in propertyScope.GetScope())
            {
                if (ModelHelpers.SysString.Equal(key, StringTableLoader.GetString(16879)))
                {
                    property.Key.TryParse(dataObject.SalesProcessKey.Value);
                }
                else if (ModelHelpers.SysString.Equal(key, new[] { StringTableLoader.GetString(52229), StringTableLoader.GetString(54373) }))
                {
                    property.Property<StringValue>(key).Value = dataObject.SalesProcessName.Value;
                }
            }
        }
        else
        {
            property.Clear();
        }
    }

    /// <summary>
    /// Has the same shape as CopySalesProcessObject, but the key comes from
    /// CopySalesProcessSetupKey, which opens its own sales-process access and uses the process's
    /// OriginalProcessKey.
    /// </summary>
    protected void CopySalesProcessSetupObject(Valraria.Data.Opportunity dataObject, IScope propertyScope, SalesProcessSetupObject property)
    {
        if (dataObject != null && dataObject.SalesProcessKey != null && !((MxField)dataObject.SalesProcessKey).IsNull)
        {
            foreach (string key in propertyScope.GetScope())
            {
                if (ModelHelpers.SysString.Equal(key, StringTableLoader.GetString(16879)))
                {
                    this.CopySalesProcessSetupKey(dataObject, property.Key);
                }
                else if (ModelHelpers.SysString.Equal(key, new[] { StringTableLoader.GetString(52229), StringTableLoader.GetString(54373) }))
                {
                    property.Property<StringValue>(key).Value = dataObject.SalesProcessName.Value;
                }
            }
        }
        else
        {
            property.Clear();
        }
    }

    /// <summary>
    /// Derives the key from the current stage's OpportunitySearchKey split on '|' with empty parts
    /// dropped. For example, "T|42" gives table "T" and id 42, and "T||42" gives the same two
    /// parts, while "|42" leaves one part and clears the key. A non-integer second part makes
    /// int.Parse throw, and that exception leaves the method after the access is disposed.
    /// </summary>
    protected void CopySalesStageSetupKey(Valraria.Data.Opportunity dataObject, SalesStageSetupKey property)
    {
        // A null record leaves the property untouched, whereas a missing process key clears it.
        if (dataObject == null)
        {
            return;
        }

        if (dataObject.SalesProcessKey == null || ((MxField)dataObject.SalesProcessKey).IsNull)
        {
            property.Clear();
            return;
        }

        // The access is created on each call and disposed in finally even when the read or the
        // parse throws.
        var access = accessContext.ValrariaData.CreateSalesProcessAccess(accessContext.LoginString);

        try
        {
            SalesProcessStageList list = access.ReadSalesProcessStages(dataObject.SalesProcessKey.Value);

            bool found = false;

            // There is no break, so every stage flagged Current is processed; if several are, the
            // last one decides the key.
            foreach (SalesProcessStage stage in list)
            {
                if (stage.Current)
                {
                    found = true;

                    string[] pair = stage.OpportunitySearchKey.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                    if (pair.Length == 2 && pair[0].Length > 0)
                    {
                        string table = pair[0];
                        int id = int.Parse(pair[1]);

                        property.Assign(table, id);
                    }
                    else
                    {
                        property.Clear();
                    }
                }
            }

            // Finding no current stage, including when the stage list is empty, clears the key.
            if (!found)
            {
                property.Clear();
            }
        }
        finally
        {
            if (access != null)
            {
                access.Dispose();
            }
        }
    }

    /// <summary>
    /// A null record leaves the property unchanged, and a null or IsNull process key clears it.
    /// Otherwise the raw key string is parsed.
    /// </summary>
    protected void CopySalesProcessKey(Valraria.Data.Opportunity dataObject, SalesProcessKey property)
    {
        if (dataObject == null)
        {
            return;
        }

        if (dataObject.SalesProcessKey != null && !((MxField)dataObject.SalesProcessKey).IsNull)
        {
            property.TryParse(dataObject.SalesProcessKey.Value);
            return;
        }
        else
        {
            property.Clear();
        }
    }

    /// <summary>
    /// Reads the sales process for the record's key and parses its OriginalProcessKey. The key is
    /// cleared when the read returns null or OriginalProcessKey is null or empty.
    /// </summary>
    protected void CopySalesProcessSetupKey(Valraria.Data.Opportunity dataObject, SalesProcessSetupKey property)
    {
        if (dataObject == null)
        {
            return;
        }

        if (dataObject.SalesProcessKey == null || ((MxField)dataObject.SalesProcessKey).IsNull)
        {
            property.Clear();
        }
        else
        {
            SalesProcessAccess access = accessContext.ValrariaData.CreateSalesProcessAccess(accessContext.LoginString);

            try
            {
                SalesProcess salesProcess = access.ReadSalesProcessByKey(dataObject.SalesProcessKey.Value);

                if (salesProcess != null && !string.IsNullOrEmpty(salesProcess.OriginalProcessKey))
                {
                    property.TryParse(salesProcess.OriginalProcessKey);
                    // This return skips the Clear below, and the finally block still disposes the
                    // access.
                    return;
                }

                property.Clear();
            }
            finally
            {
                if (access != null)
                {
                    access.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Finds the stage flagged Current and releases the access before filling the object, so the
    /// access is held only for the read. Entry 16879 sets the key from the stage's Key, and entries
    /// 52229 and 54373 copy Description. Entry 32880 gets the age, 32892 the TargetAge as a double,
    /// and 53711 the ProbabilityClose. No current stage clears the object.
    /// </summary>
    protected void CopySalesStageObject(Valraria.Data.Opportunity dataObject, IScope propertyScope, SalesStageObject property)
    {
        if (dataObject == null || dataObject.SalesProcessKey == null || ((MxField)dataObject.SalesProcessKey).IsNull)
        {
            property.Clear();
        }
        else
        {
            SalesProcessStage current = null;

            SalesProcessAccess access = accessContext.ValrariaData.CreateSalesProcessAccess(accessContext.LoginString);

            try
            {
                foreach (SalesProcessStage stage in access.ReadSalesProcessStages(dataObject.SalesProcessKey.Value))
                {
                    if (stage.Current)
                    {
                        current = stage;
                        // The break keeps the first stage flagged Current, whereas
                        // CopySalesStageKey and CopySalesStageSetupKey let the last one win.
                        break;
                    }
                }
            }
            finally
            {
                if (access != null)
                {
                    access.Dispose();
                }
            }

            if (current != null)
            {
                foreach (string code in propertyScope.GetScope())
                {
                    IScope innerScope = propertyScope.GetPropertyScope(code);

                    if (ModelHelpers.SysString.Equal(code, StringTableLoader.GetString(16879)))
                    {
                        property.Key.TryParse(current.Key.ToString());
                    }
                    else if (ModelHelpers.SysString.Equal(code, new[] { StringTableLoader.GetString(52229), StringTableLoader.GetString(54373) }))
                    {
                        property.Property<StringValue>(code).Value = current.Description.Value;
                    }
                    else if (ModelHelpers.SysString.Equal(code, StringTableLoader.GetString(32880)) || ModelHelpers.SysString.Equal(code, StringTableLoader.GetString(32892)))
                    {
                        Numeric intValue = property.Property<Numeric>(code);

                        // The outer test admits both codes and this inner test separates them:
                        // 32880 gets the live age and 32892 the stored target.
                        if (ModelHelpers.SysString.Equal(code, StringTableLoader.GetString(32880)))
                        {
                            // The age is measured against the access context's
                            // DateTimeContext.Now, not the machine clock.
                            intValue.Value = current.GetAge(accessContext.DateTimeContext.Now);
                        }
                        else
                        {
                            intValue.Value = Convert.ToDouble(current.TargetAge.Value);
                        }
                    }
                    else if (ModelHelpers.SysString.Equal(code, StringTableLoader.GetString(53711)))
                    {
                        IIntegerValue intValue = property.Property<IntegerField>(code);
                        intValue.Value = current.ProbabilityClose.Value;
                    } // else skip.
                }
            }
            else
            {
                property.Clear();
            }
        }
    }

    /// <summary>
    /// Matches CopySalesStageObject except for the key, which is parsed from the current stage's
    /// OpportunitySearchKey as in CopySalesStageSetupKey. A malformed pair clears only the key, not
    /// the other sub-properties copied in the same loop.
    /// </summary>
    protected void CopySalesStageSetupObject(Valraria.Data.Opportunity dataObject, IScope propertyScope, SalesStageSetupObject property)
    {
        if (dataObject == null || dataObject.SalesProcessKey == null || ((MxField)dataObject.SalesProcessKey).IsNull)
        {
            property.Clear();
        }
        else
        {
            SalesProcessStage current = null;

            SalesProcessAccess access = accessContext.ValrariaData.CreateSalesProcessAccess(accessContext.LoginString);

            try
            {
                foreach (SalesProcessStage stage in access.ReadSalesProcessStages(dataObject.SalesProcessKey.Value))
                {
                    if (stage.Current)
                    {
                        current = stage;
                        break;
                    }
                }
            }
            finally
            {
                if (access != null)
                {
                    access.Dispose();
                }
            }

            if (current != null)
            {
                foreach (string code in propertyScope.GetScope())
                {
                    IScope innerScope = propertyScope.GetPropertyScope(code);

                    if (ModelHelpers.SysString.Equal(code, StringTableLoader.GetString(16879)))
                    {
                        // "T|42" splits into ["T", "42"]; "42" alone gives one part and falls to
                        // Key.Clear.
                        string[] pair = current.OpportunitySearchKey.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                        if (pair.Length == 2 && pair[0].Length > 0)
                        {
                            string table = pair[0];
                            int id = int.Parse(pair[1]);

                            property.Key.Assign(table, id);
                        }
                        else
                        {
                            property.Key.Clear();
                        }
                    }
                    else if (ModelHelpers.SysString.Equal(code, new[] { StringTableLoader.GetString(52229), StringTableLoader.GetString(54373) }))
                    {
                        property.Property<StringValue>(code).Value = current.Description.Value;
                    }
                    else if (ModelHelpers.SysString.Equal(code, StringTableLoader.GetString(32880)) || ModelHelpers.SysString.Equal(code, StringTableLoader.GetString(32892)))
                    {
                        Numeric intValue = property.Property<Numeric>(code);

                        if (ModelHelpers.SysString.Equal(code, StringTableLoader.GetString(32880)))
                        {
                            intValue.Value = current.GetAge(accessContext.DateTimeContext.Now);
                        }
                        else
                        {
                            intValue.Value = Convert.ToDouble(current.TargetAge.Value);
                        }
                    }
                    else if (ModelHelpers.SysString.Equal(code, StringTableLoader.GetString(53711)))
                    {
                        IIntegerValue intValue = property.Property<IntegerField>(code);
                        intValue.Value = current.ProbabilityClose.Value;
                    } // else skip.
                }
            }
            else
            {
                property.Clear();
            }
        }
    }

    /// <summary>
    /// Sets the value to the age of the first stage flagged Current, measured at
    /// DateTimeContext.Now. A null record, a missing or IsNull process key, or no current stage
    /// clears the value instead.
    /// </summary>
    protected void CopySalesStageAge(Valraria.Data.Opportunity dataObject, Numeric modelValue, IScope scope)
    {
        SalesProcessStage age = null;

        if (dataObject != null && dataObject.SalesProcessKey != null && !((MxField)dataObject.SalesProcessKey).IsNull)
        {
            SalesProcessAccess access = accessContext.ValrariaData.CreateSalesProcessAccess(accessContext.LoginString);

            try
            {
                foreach (SalesProcessStage stage in access.ReadSalesProcessStages(dataObject.SalesProcessKey.Value))
                {
                    if (stage.Current)
                    {
                        age = stage;
                        break;
                    }
                }
            }
            finally
            {
                if (access != null)
                {
                    access.Dispose();
                }
            }
        }

        if (age != null)
        {
            modelValue.Value = age.GetAge(accessContext.DateTimeContext.Now);
        }
        else
        {
            modelValue.Clear();
        }
    }

    /// <summary>
    /// fieldCode is the schema's Code.MaxID. Any code other than entry 29347 builds the key from
    /// ClientId plus ContactNumber, while entry 29347 parses ContactKey. A null record, or a null
    /// or IsNull source field, clears the whole object.
    /// </summary>
    protected void CopyContactObject(Valraria.Data.Opportunity dataObject, string fieldCode, AbEntryObject property)
    {
        if (dataObject == null)
        {
            property.Clear();
            return;
        }

        if (fieldCode != StringTableLoader.GetString(29347))
        {
            if (dataObject.ClientId != null && !((MxField)dataObject.ClientId).IsNull)
            {
                property.Key.Assign(dataObject.ClientId.Value, dataObject.ContactNumber.Value);
            }
            else
            {
                property.Clear();
            }
        }
        else
        {
            if (dataObject.ContactKey != null && !((MxField)dataObject.ContactKey).IsNull)
            {
                property.Key.TryParse(dataObject.ContactKey.Value);
            }
            else
            {
                property.Clear();
            }
        }
    }

    /// <summary>
    /// Applies the same ClientId plus ContactNumber rule as CopyContactObject, but to a bare key.
    /// </summary>
    protected void CopyClientKey(Valraria.Data.Opportunity dataObject, AbEntryKey property)
    {
        if (dataObject != null && dataObject.ClientId != null && !((MxField)dataObject.ClientId).IsNull)
        {
            property.Assign(dataObject.ClientId.Value, dataObject.ContactNumber.Value);
        }
        else
        {
            property.Clear();
        }
    }

    /// <summary>
    /// TryParse runs only when both the record and the field exist, and a false result from it
    /// clears the key just as a missing record or field does.
    /// </summary>
    protected void CopyCampaignKey(Valraria.Data.Opportunity dataObject, CampaignKey property)
    {
        if (!(dataObject != null && dataObject.CampaignAssigned != null && property.TryParse(dataObject.CampaignAssigned.Value)))
        {
            property.Clear();
        }
    }

    /// <summary>
    /// A null model key writes nothing and leaves dataValue as it was; otherwise CopyKeyToString
    /// does the write.
    /// </summary>
    protected void SetCampaignKeyValue(CampaignKey modelValue, Valraria.Data.MxString dataValue)
    {
        if (modelValue == null)
        {
            return;
        }

        this.CopyKeyToString(modelValue, dataValue);
    }

    protected void SetContactObjectKeyValue(AbEntryObject modelValue, Valraria.Data.MxString dataValue)
    {
        if (modelValue != null)
        {
            this.CopyKeyToString(modelValue.Key, dataValue);
        }
    }

    /// <summary>
    /// A null record, or a null or IsNull ContactKey, clears the key; otherwise ContactKey is
    /// parsed.
    /// </summary>
    protected void CopyContactKey(Valraria.Data.Opportunity dataObject, AbEntryKey property)
    {
        if (dataObject != null && dataObject.ContactKey != null && !((MxField)dataObject.ContactKey).IsNull)
        {
            property.TryParse(dataObject.ContactKey.Value);
        }
        else
        {
            property.Clear();
        }
    }

    /// <summary>
    /// Follows the same null rule as SetCampaignKeyValue: a null key leaves the data field
    /// untouched.
    /// </summary>
    protected void SetEntryKeyValue(AbEntryKey modelValue, Valraria.Data.MxString dataValue)
    {
        if (modelValue != null)
        {
            this.CopyKeyToString(modelValue, dataValue);
        }
    }

    /// <summary>
    /// Parses the Key of the stage flagged Current. Finding no current stage, or a null or IsNull
    /// process key, clears the property, and a null record leaves it unchanged.
    /// </summary>
    protected void CopySalesStageKey(Valraria.Data.Opportunity dataObject, SalesStageKey property)
    {
        if (dataObject == null)
        {
            return;
        }

        if (dataObject.SalesProcessKey != null && !dataObject.SalesProcessKey.IsNull)
        {
            SalesProcessAccess access = accessContext.ValrariaData.CreateSalesProcessAccess(accessContext.LoginString);

            try
            {
                SalesProcessStageList list = access.ReadSalesProcessStages(dataObject.SalesProcessKey.Value);

                bool found = false;

                // There is no break, so when several stages are flagged Current the last parsed
                // key remains.
                foreach (SalesProcessStage stage in list)
                {
                    if (stage.Current)
                    {
                        found = true;
                        property.TryParse(stage.Key.ToString());
                    }
                }

                if (!found)
                {
                    property.Clear();
                }
            }
            finally
            {
                if (access != null)
                {
                    access.Dispose();
                }
            }
        }
        else
        {
            property.Clear();
        }
    }

    /// <summary>
    /// The four Apply helpers share one pattern: set a flag on sem, then store the key's Value, or
    /// null when the key is null or has no value. The flag is set even for an empty key, so an
    /// empty scoped key still registers on sem.
    /// </summary>
    protected void ApplySalesStageKey(SalesStageKey property, SalesProcessUpdateModel sem)
    {
        sem.ProcessReset = true;

        if (property != null && property.HasValue)
        {
            sem.PreviousProcessKey = property.Value;
        }
        else
        {
            sem.PreviousProcessKey = null;
        }
    }

    /// <summary>
    /// Sets ApplyStage and copies this key into sem.SalesStageKey.
    /// </summary>
    protected void ApplySalesStageSetupKey(SalesStageSetupKey property, SalesProcessUpdateModel sem)
    {
        sem.ApplyStage = true;

        if (property != null && property.HasValue)
        {
            sem.SalesStageKey = property.Value;
        }
        else
        {
            sem.SalesStageKey = null;
        }
    }

    /// <summary>
    /// Sets StageFound and copies this key into sem.SalesProcessKey.
    /// </summary>
    protected void ApplySalesProcessSetupKey(SalesProcessSetupKey property, SalesProcessUpdateModel sem)
    {
        sem.StageFound = true;

        if (property != null && property.HasValue)
        {
            sem.SalesProcessKey = property.Value;
        }
        else
        {
            sem.SalesProcessKey = null;
        }
    }

    /// <summary>
    /// Sets ProcessChanged and copies this key into sem.OriginalStageKey.
    /// </summary>
    protected void ApplySalesProcessKey(SalesProcessKey property, SalesProcessUpdateModel sem)
    {
        sem.ProcessChanged = true;

        if (property != null && property.HasValue)
        {
            sem.OriginalStageKey = property.Value;
        }
        else
        {
            sem.OriginalStageKey = null;
        }
    }

    /// <summary>
    /// Scans every currency from ACurrency.ReadList and matches ShortName caselessly against cur.
    /// It returns the first match's Key, or null when nothing matches or the list is empty. The
    /// enumerator is disposed when it supports IDisposable, as a foreach would do.
    /// </summary>
    protected string FindCurrencyKeyByShortName(string cur)
    {
        System.Collections.IEnumerator enumerator = base.ACurrency.ReadList().GetEnumerator();

        try
        {
            while (enumerator.MoveNext())
            {
                Valraria.Data.Currency c = (Valraria.Data.Currency)enumerator.Current;

                if (ModelHelpers.CaselessSysEqual(c.ShortName.Value, cur))
                {
                    return (string)c.Key;
                }
            }
        }
        finally
        {
            if (enumerator is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }

        return null;
    }

    /// <summary>
    /// For entries 30792 and 30904, the amount comes from the field at Code.MaxID. The currency
    /// code comes from the currency key in the field at entry 32774, which ReadCurrencyPrefix turns
    /// into a prefix that the schema maps to a code. A missing or empty field at entry 32774 passes
    /// a null prefix, and a missing or IsNull amount clears the value. Other codes go to the base
    /// CopyDoubleToCurrency.
    /// </summary>
    protected void CopyCurrencyValue(Valraria.Data.Opportunity dataObject, ICurrency modelValue, IScope scope)
    {
        // The as cast yields null when the field is not an MxDouble; the first branch treats that
        // null as no value.
        Valraria.Data.MxDouble dataValue = dataObject.FieldList[modelValue.Schema.Code.MaxID] as Valraria.Data.MxDouble;

        if (modelValue.Schema.Code.Any(new[] { StringTableLoader.GetString(30792), StringTableLoader.GetString(30904) }))
        {
            if (dataValue != null && !((MxField)dataValue).IsNull)
            {
                string prefix = null;
                Valraria.Data.MxString prefixDataValue = dataObject.FieldList[StringTableLoader.GetString(32774)] as Valraria.Data.MxString;
                if (prefixDataValue != null && !string.IsNullOrEmpty(prefixDataValue.Value))
                {
                    prefix = base.ACurrency.ReadCurrencyPrefix(prefixDataValue.Value);
                }

                modelValue.CurrencyCode = ((CurrencySchema)modelValue.Schema).GetCurrencyCode(prefix);
                modelValue.Value = dataValue.Value;
            }
            else
            {
                modelValue.Clear();
            }
        }
        else
        {
            base.CopyDoubleToCurrency(dataValue, modelValue, scope);
        }
    }

    /// <summary>
    /// For entries 30792 and 30904, a non-empty CurrencyCode is resolved to a currency key by short
    /// name and stored in the field at entry 32774. An unknown code throws InvalidKeyException
    /// before this call writes anything, and an empty code leaves that field as it is. Both
    /// branches then write the amount through CopyCurrencyToDouble.
    /// </summary>
    protected void ApplyCurrencyValue(Valraria.Model.ICurrency modelValue, Valraria.Data.Opportunity dataObject)
    {
        if (modelValue.Schema.Code.Any(new[] { StringTableLoader.GetString(30792), StringTableLoader.GetString(30904) }))
        {
            if (!string.IsNullOrEmpty(modelValue.CurrencyCode))
            {
                string key = this.FindCurrencyKeyByShortName(modelValue.CurrencyCode);

                if (string.IsNullOrEmpty(key))
                {
                    throw new InvalidKeyException();
                }

                ((Valraria.Data.MxString)dataObject.FieldList[StringTableLoader.GetString(32774)]).Value = key;
            }

            base.CopyCurrencyToDouble(modelValue, (Valraria.Data.MxDouble)dataObject.FieldList[modelValue.Schema.Code.MaxID]);
        }
        else
        {
            base.CopyCurrencyToDouble(modelValue, (Valraria.Data.MxDouble)dataObject.FieldList[modelValue.Schema.Code.MaxID]);
        }
    }

    protected void CopyOpportunityAge(Valraria.Data.Opportunity dataObject, Numeric modelValue, IScope scope)
    {
        if (((MxField)dataObject.OpportunityAge).IsNull)
        {
            modelValue.Value = 0;
        }
        else if (dataObject.Status.Value < 3)
        {
            modelValue.Value = Convert.ToDouble(dataObject.OpportunityAge.ToString());
        }
        else
        {
            modelValue.Value = dataObject.OpportunityAge.Value;
        }
    }

    /// <summary>
    /// Collects UDF fields for clientId from two definition sources, base.UdfHelper first and then
    /// ASysUdf, keeping that order and any duplicates. Definitions without a Field or marked
    /// FormulaStyle are left out.
    /// </summary>
    protected List<MxField> ReadUdfFields(string clientId)
    {
        List<MxField> list = new List<MxField>();

        Valraria.Data.UdfDefinitionList asysList = null;
        UdfDefinitionList aList = null;

        try
        {
            asysList = base.UdfHelper.ReadUdfDefinitionAndUdfList(clientId, false);
            aList = this.ASysUdf.ReadUdfDefinitionAndUdfList(clientId, false);
        }
        catch (Exception e)
        {
            // Either read failing is rethrown as DataLayerException with ReadFailValrariaDataLayer
            // and the original as the inner exception, so no partial list is returned.
            throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, StringTableLoader.GetString(36091), e);
        }

        foreach (Valraria.Data.UdfDefinition udf in asysList)
        {
            if (udf.Field != null && !udf.FormulaStyle)
            {
                list.Add(udf.Field);
            }
        }

        foreach (Valraria.Data.UdfDefinition udf in aList)
        {
            if (udf.Field != null && !udf.FormulaStyle)
            {
                list.Add(udf.Field);
            }
        }

        return list;
    }

    /// <summary>
    /// Checks in order: a set value under entry 16485, then one under entry 16529, then the object
    /// under entry 16642 if the model has that property. The first two return a new key that the
    /// schema builds with the same Id and Number. The third returns that object's Key directly,
    /// without a copy step. Returns null when none apply.
    /// </summary>
    internal AbEntryKey ResolveContactEntryKey(IOpportunityObject modelObject)
    {
        if (((IHasPropertyValue)modelObject).HasPropertyValue(StringTableLoader.GetString(16485)))
        {
            AbEntryKey key = ((IMultiValue)modelObject).Property<AbEntryKey>(StringTableLoader.GetString(16485));
            return modelObject.Schema[StringTableLoader.GetString(16485)].CreateObject<AbEntryKey>((AbEntryKey k) => k.Assign(key.Id, key.Number));
        }
        else if (((IHasPropertyValue)modelObject).HasPropertyValue(StringTableLoader.GetString(16529)))
        {
            AbEntryKey contactname = ((IMultiValue)modelObject).Property<AbEntryKey>(StringTableLoader.GetString(16529));
            return modelObject.Schema[StringTableLoader.GetString(16529)].CreateObject<AbEntryKey>((AbEntryKey k) => k.Assign(contactname.Id, contactname.Number));
        }
        else if (modelObject.HasProperty(StringTableLoader.GetString(16642)))
        {
            return ((IMultiValue)modelObject).Property<AbEntryObject>(StringTableLoader.GetString(16642)).Key;
        }
        
        return null;
    }

    /// <summary>
    /// A null context removes the UDF security handler; otherwise a new handler wraps sctx and
    /// replaces any earlier one.
    /// </summary>
    public void SetSecurity(Valraria.Model.Security.ISecContext sctx)
    {
        if (sctx != null)
        {
            UdfSecHandler = new UdfSecHandler(sctx);
        }
        else
        {
            UdfSecHandler = null;
        }
    }

    /// <summary>
    /// Disposes the cached opportunity access only when disposing is true, and nulls the field so a
    /// second Dispose does not repeat it. Base cleanup runs in both cases.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (opportunityAccess != null)
            {
                opportunityAccess.Dispose();
                opportunityAccess = null;
            }
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the opportunity access with the context's login on first use and reuses it
    /// afterwards. This class owns the access and releases it in Dispose, and the next read after
    /// Dispose creates a fresh one.
    /// </summary>
    protected OpportunityAccess OpportunityAccessor
    {
        get
        {
            if (opportunityAccess == null)
            {
                opportunityAccess = accessContext.ValrariaData.CreateOpportunityAccess(accessContext.LoginString);
            }

            return opportunityAccess;
        }
    }
}
