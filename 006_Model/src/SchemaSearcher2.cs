/*
 * Reads and writes user-defined field setups as schema objects. SchemaSearcher2 takes each value
 * collected from a query clause, builds that value's field schema, and wraps every non-internal
 * field in a SchemaObject whose scope-requested properties are filled in. It then overlays stored
 * UDF setup data onto matching fields, filters them with a folder predicate and can sort them by
 * key. SchemaWriter validates an object and checks permission before it creates, updates or
 * deletes the matching UdfSetup through the data layer, keeping table items in step. After a
 * create or update it calls ApplySchemaValues so the object reflects what was stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;
using static Valraria.Model.MetadataSchema;
using AppliesToEnum = Valraria.Model.MetadataSchema.AppliesToEnumSchema.AppliesToEnum;
using MxException = Valraria.Model.MxException;

#region SchemaSearcher2
/// <summary>
/// Results build up in schemaObjects during Read and are then handed out through the enumerator.
/// LastErrorCode reports how the last Read ended.
/// </summary>
class SchemaSearcher2 : UdfSetupBuilder, ISchemaSearcher
{
    /// <summary>
    /// Unknown2 after construction, Unknown while Read runs, and Ok only once Read finishes without
    /// throwing.
    /// </summary>
    public ErrorCode LastErrorCode { get; protected set; }
    protected List<SchemaObject> schemaObjects = new List<SchemaObject>();

    /// <param name="c">Access context.</param>
    /// <param name="d">Initializes required members.</param>
    public SchemaSearcher2(AccessContext c, Action<ISchemaSearcher> d = null) : base(c)
    {
        if (d != null)
        {
            // The initializer runs before LastErrorCode is set, so any value it gives
            // LastErrorCode is overwritten.
            d(this);
        }

        LastErrorCode = ErrorCode.Unknown2;
    }

    /// <summary>
    /// Reads the list of SchemaObjects for the requested metadata types.
    /// </summary>
    public bool Read(SchemaSchema sch, IScope scope, Clause q, ReadOption options)
    {
        // Set before any step that can throw, so an exception leaves a non-Ok code.
        LastErrorCode = ErrorCode.Unknown;

        var methodQueryClause = new QueryStringBuilder(accessContext, dateTimeContext);
        methodQueryClause.Do(q);
        // With no collected values Read throws rather than returning false.
        if (methodQueryClause.CollectedValues.Count == 0)
            throw new MxException(StringTableLoader.GetString(45422));

        // Loop over method names ("Appliesto"), appending the contents
        foreach (string methodQueryValue in methodQueryClause.CollectedValues)
        {
            // Holds one entry per field code ID for the current value only. The UDF setup pass
            // below looks fields up here by code.
            var dicTmp = new Dictionary<string, SchemaObject>(128);
            var find = CreateSchema(methodQueryValue);

            MxMultiValueSchema record = find;

            // A null schema means the value cannot be handled, so it is reported as unsupported
            // along with the offending value.
            if (record == null)
            {
                throw new MxNotSupportedException(
                    StringTableLoader.GetString(45348),
                    StringTableLoader.GetString(26044),
                    methodQueryValue
                    );
            }

            #region Fields
            foreach (MxFieldSchema s in record)
            {
                // Internal fields never reach the results.
                if (s.Internal) continue;

                var f = new SchemaObject(new SchemaSchema(accessContext, sch.Code), s);
                f.Key.Assign(s.Code.ID);

                // Non-UDF fields and system UDFs get their AppliesTo list rebuilt here. User UDFs
                // keep the list they were constructed with and rely on the setup pass below.
                if ((s.Code is UdfFieldCode) == false ||
                    s.Code is UdfFieldCode && ((UdfFieldCode)s.Code).isSystemUdf == true)
                {
                    f.Property<AppliesToEnum>(StringTableLoader.GetString(11303)).Clear();
                    if (record is AbEntrySchema)
                    {
                        // Address-book entries can apply to several values, so their list comes
                        // from GetAbEntryFieldAppliesTo. Every other record applies only to the
                        // current value.
                        f.Property<AppliesToEnum>(StringTableLoader.GetString(11303)).AddRange(
                            AbEntrySchema.GetAbEntryFieldAppliesTo(s.Code));
                    }
                    else
                    {
                        f.Property<AppliesToEnum>(StringTableLoader.GetString(11303)).Add(methodQueryValue);
                    }
                    if (scope.Contains(StringTableLoader.GetString(32062)) ||
                        scope.Contains(StringTableLoader.GetString(32052)))
                    {
                        // CanUpdate mirrors the field's Assignable flag and is set only when
                        // either scope entry is requested.
                        f.Property<SecStatus2LvlField>(StringTableLoader.GetString(32052)).CanUpdate =
                            f.FieldSchema.Assignable;
                    }
                }


                if (scope.Contains(StringTableLoader.GetString(9205)))
                {
                    f.Property<QueryableEnumSchema.QueryableEnum>(StringTableLoader.GetString(9205)).AddRange(f.FieldSchema.Queryable);
                }
                if (scope.Contains(StringTableLoader.GetString(9196)))
                {
                    f.Property<BooleanFieldValue>(StringTableLoader.GetString(9196)).Value = f.FieldSchema.Sortable;
                }

                // Dictionary.Add throws if two fields share a code ID.
                dicTmp.Add(s.Code.ID, f);
            }
            #endregion Fields

            #region Udfs & Tables
            // The third argument is true only when the scope contains the same entry the writer
            // uses for table items.
            var udfSetupRecords = LoadUdfSetups(
                methodQueryValue,
                null,
                scope.Contains(StringTableLoader.GetString(65405)));

            foreach (UdfSetup udfSetup in udfSetupRecords)
            {
                var isUnknown = false;
                string codeValue;
                // Fixed setup Ids map to known field codes, and Ids 60025 and 60030 share one
                // code. Any other Id is formatted into a code through a string template and
                // flagged isUnknown.
                switch (udfSetup.Id)
                {
                    case 58850:
                        codeValue = StringTableLoader.GetString(11531);
                        break;
                    case 58852:
                        codeValue = StringTableLoader.GetString(11538);
                        break;
                    case 58853:
                        codeValue = StringTableLoader.GetString(11545);
                        break;
                    case 59900:
                        codeValue = StringTableLoader.GetString(51325);
                        break;
                    case 60025:
                    case 60030:
                        codeValue = StringTableLoader.GetString(32064);
                        break;
                    case 60031:
                        codeValue = StringTableLoader.GetString(51213);
                        break;
                    case 58851:
                        codeValue = StringTableLoader.GetString(51317);
                        break;
                    case 60028:
                        codeValue = StringTableLoader.GetString(32073);
                        break;
                    default:
                        codeValue = string.Format(StringTableLoader.GetString(11362), udfSetup.Id);
                        isUnknown = true;
                        break;
                }
                SchemaObject fieldSchemaObject = null;
                // Setups whose code matches no field from this record are skipped, so this pass
                // only enriches fields that already exist.
                if (dicTmp.TryGetValue(codeValue, out fieldSchemaObject))
                {
                    // The last argument is true when the record is a CustomChildSchema.
                    ApplySchemaValues(udfSetup, scope, fieldSchemaObject, true, isUnknown, (record as CustomChildSchema) != null);
                }
            }
            #endregion Udfs & Tables

            // Filter results and add to return list.
            var predicatefieldQueryClause = new UdfFolderFilter(
                methodQueryValue,
                accessContext.UdfDefinitionAccess,
                accessContext
            );
            // A null predicate means no filter applies, so every field for this value is added.
            var fieldPredicate = predicatefieldQueryClause.GetPredicate(q);
            if (fieldPredicate != null)
                schemaObjects.AddRange(dicTmp.Values.Where(fieldPredicate).ToList());
            else
                schemaObjects.AddRange(dicTmp.Values.ToList());
        }

        // Sorting happens only when there is exactly one sort entry and it names this field.
        // Otherwise results stay in the order they were appended.
        if (options != null && options.SortOrder.Count == 1 && options.HasSortOrderField(StringTableLoader.GetString(16879)))
        {
            // The descending direction swaps the comparer arguments, which reverses the order of
            // the Key values.
            if (options.SortOrder[0].Direction == StringTableLoader.GetString(48300))
                schemaObjects.Sort((c, d) => ModelHelpers.SysString.Compare(d.Key.Value, c.Key.Value));
            else
                schemaObjects.Sort((c, d) => ModelHelpers.SysString.Compare(c.Key.Value, d.Key.Value));
        }

        LastErrorCode = ErrorCode.Ok;

        // An empty result returns false without throwing, and LastErrorCode is still Ok.
        return schemaObjects.Count() > 0;
    }

    public bool IsPagingSupported()
    {
        // Every result is returned at once, so GetNextPageKey has no next page and returns null.
        return false;
    }

    public string GetNextPageKey(ReadOption options)
    {
        return null;
    }

    public IEnumerator<ISchemaObject> GetEnumerator()
    {
        // Walks schemaObjects directly, so it yields nothing until Read has added results.
        return schemaObjects.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
#endregion SchemaSearcher2

#region SchemaWriter
/// <summary>
/// Represents a concrete schema access layer.
/// </summary>
class SchemaWriter : UdfSetupBuilder, ISchemaAccess
{
    /// <param name="c">Access context.</param>
    /// <param name="d">Initializes required members.</param>
    public SchemaWriter(AccessContext c, Action<ISchemaAccess> d = null) : base(c)
    {
        if (d != null)
        {
            // The initializer runs after the base constructor, so members set by the base are
            // already available to it.
            d(this);
        }
    }

    /// <summary>
    /// Steps run in order: validate, check permission, build the setup, copy values, insert, assign
    /// the key, insert table items, then refresh the object from the stored setup.
    /// </summary>
    public bool Create(ISchemaObject o, IScope scope)
    {
        string vme = null;

        // Validate fills vme with the message carried by the exception.
        if (o.Schema.Validate((IMultiValue)o, ref vme) == false)
        {
            throw new ObjectValidationException(
                ErrorCode.CreateValidationFail,
                StringTableLoader.GetString(57359),
                vme);
        }

        if (SecurityHandler.CanCreate() == false)
        {
            throw new MxAccessDeniedException(
                ErrorCode.CreateAccessDenied,
                o.Schema);
        }

        // Table-type booleans and yes/no string enums are created with useAsFlag set.
        var useAsFlag = false;
        if ((o.FieldSchema is BooleanSchema &&
            (o.FieldSchema as BooleanSchema).Type == BooleanSchema.SchemaType.Table) ||
            (o.FieldSchema is StringEnumSchema && (o.FieldSchema as StringEnumSchema).YesNo == true)
            )
            useAsFlag = true;

        UdfSetup x = CreateSetup(
            o.FieldSchema.ValrariaType,
            ParseUdfFor((o as IMultiValue).Property<AppliesToEnum>(StringTableLoader.GetString(11303))),
            false,
            useAsFlag
            );

        // A null setup means CreateSetup could not build one for this type and AppliesTo
        // combination.
        if (x == null)
        {
            throw new ObjectValidationException(
                ErrorCode.CreateValidationFail,
                o.Schema,
                StringTableLoader.GetString(45475));
        }

        // Values are copied before the insert so the stored record carries them.
        CopyValuesToSetup(o, scope, x);
        try
        {
            UdfAccessor.UdfSetupInsert(x);
        }
        catch (Exception e)
        {
            // Any data-layer failure is rethrown as a DataLayerException with the original
            // exception attached.
            throw new DataLayerException(
                ErrorCode.CreateFailValrariaDataLayer,
                o.Schema,
                e);
        }
        // The new key is derived from x.Id as it stands after the insert.
        o.Key.Assign(UdfDefinitionRecord.TypeId2Code(x.Id));

        if (x is UdfSetupTable) //CreateSetup checks whether we're a table
        {
            (o as IMultiValue).Property<StringEnumField>(StringTableLoader.GetString(65405)).Clear();
            // Each pending new item is inserted in turn. Its CodeIdValue, read after the by-ref
            // call, becomes the StringItemKey that is added to both the property list and the
            // schema's item map.
            foreach (StringItem item in (o as IMultiValue).Property<StringEnumField>(StringTableLoader.GetString(65405)).Schema.newItems)
            {
                Valraria.Data.UdfSetupTableItem x_item = new Valraria.Data.UdfSetupTableItem();
                CopyItemToTableItem(item, x_item);
                CachedUdfAccess.UdfSetupTableItemInsert(x.Key, ref x_item);
                //Copy Code back to the StringItem
                Valraria.Model.StringItem new_item = new Valraria.Model.StringItem();
                CopyTableItemToItem(x_item, new_item);

                Valraria.Model.StringItemKey new_key = new StringItemKey(x_item.CodeIdValue.ToString());
                (o as IMultiValue).Property<StringEnumField>(StringTableLoader.GetString(65405)).Add(new_key);
                (o as IMultiValue).Property<StringEnumField>(StringTableLoader.GetString(65405)).Schema.AddItem(new_key, new_item);
            }

        }

        // The last argument is true when the first AppliesTo value equals one specific
        // string-table entry.
        ApplySchemaValues(
            x,
            scope,
            o,
            false,
            true,
            (o as IMultiValue).Property<AppliesToEnum>(StringTableLoader.GetString(11303)).First() == StringTableLoader.GetString(26823));

        return true;
    }

    public bool Update(ISchemaObject o, IScope scope)
    {
        string vme = null;

        if (o.Schema.Validate((IMultiValue)o, ref vme) == false)
        {
            throw new ObjectValidationException(
                ErrorCode.UpdateValidationFail,
                o.Schema,
                vme,
                o.Key);
        }

        // The key's code is turned into a type id and paired with 0, the same pattern Delete uses.
        var skey = UdfDefinition.ToUdfDefinitionKey(
        UdfDefinitionRecord.Code2TypeId(o.Key.Value), 0);

        // The lookup uses only the first AppliesTo value. With a null scope, table items count as
        // not requested.
        var found = LoadUdfSetups(
              (o as IMultiValue).Property<AppliesToEnum>(StringTableLoader.GetString(11303)).First(),
              Valraria.Data.MxSearchString.MakeKEY(skey),
              scope?.Contains(StringTableLoader.GetString(65405)) == true);


        if (found != null && found.Count > 0)
        {
            // Only the first matching setup is used. No match throws ObjectNotFoundException at
            // the end of the method.
            var x = found[0];
            // Values are copied onto the loaded setup before the permission check, which uses that
            // setup's descriptor.
            CopyValuesToSetup(o, scope, x);
            if (SecurityHandler.CanUpdate(x.Cast<ISecDescriptor2Lvl>()))
            {
                try
                {
                    UdfAccessor.UdfSetupUpdate(x);
                }
                catch (Exception e)
                {
                    throw new DataLayerException(
                        ErrorCode.UpdateFailValrariaDataLayer, o.Schema, e);
                }
            }
            else
            {
                throw new MxAccessDeniedException(
                    ErrorCode.UpdateAccessDenied,
                    o.Schema,
                    o.Key
                    );
            }
            if (x is UdfSetupTable)
            {
                // Each property value is parsed as an integer, and Int32.Parse throws on
                // non-numeric text. For example, "7" becomes ToUdfSetupTableItemKey(x.Id, 7).
                System.Collections.Generic.List<string> idsToBePersisted = (o as IMultiValue).Property<StringEnumField>(StringTableLoader.GetString(65405)).ConvertAll(c => Valraria.Data.UdfSetupTableItem.ToUdfSetupTableItemKey(x.Id, Int32.Parse(c.Value)));
                for (int i = 0; i < (x as UdfSetupTable).Items.Count; i++)
                {
                    Valraria.Data.UdfSetupTableItem item = (x as UdfSetupTable).Items[i];
                    // Stored items missing from the property list are deleted. The rest are
                    // updated only if the schema's item map holds an entry for their CodeIdValue.
                    if (!idsToBePersisted.Contains(item.Key))
                    {
                        UdfAccessor.UdfSetupTableItemDelete(item.Key);
                    }
                    else
                    {
                        Valraria.Model.StringItem Item_CP = null;
                        if ((o as IMultiValue).Property<StringEnumField>(StringTableLoader.GetString(65405)).Schema.Items.TryGetValue(new StringItemKey(item.CodeIdValue.ToString()), out Item_CP))
                        {
                            CopyItemToTableItem(Item_CP, item);
                            UdfAccessor.UdfSetupTableItemUpdate(x.Key, ref item);
                            // Copying back after the by-ref update lets the model item pick up
                            // values the data layer wrote.
                            CopyTableItemToItem(item, Item_CP);
                        }
                    }
                }

                // New items are inserted the same way as in Create and their generated keys are
                // added back to the property.
                if ((o as IMultiValue).Property<StringEnumField>(StringTableLoader.GetString(65405)).Schema.newItems != null)
                {
                    foreach (StringItem item in (o as IMultiValue).Property<StringEnumField>(StringTableLoader.GetString(65405)).Schema.newItems)
                    {
                        Valraria.Data.UdfSetupTableItem newItem = new Valraria.Data.UdfSetupTableItem();
                        CopyItemToTableItem(item, newItem);

                        UdfAccessor.UdfSetupTableItemInsert(x.Key, ref newItem);
                        Valraria.Model.StringItem receivedItem = new Valraria.Model.StringItem();
                        CopyTableItemToItem(newItem, receivedItem);

                        Valraria.Model.StringItemKey new_key = new Valraria.Model.StringItemKey(newItem.CodeIdValue.ToString());
                        (o as IMultiValue).Property<StringEnumField>(StringTableLoader.GetString(65405)).Add(new_key);
                        (o as IMultiValue).Property<StringEnumField>(StringTableLoader.GetString(65405)).Schema.AddItem(new_key, receivedItem);

                    }
                }
            }
            ApplySchemaValues(
                x,
                scope,
                o,
                false,
                true,
                (o as IMultiValue).Property<AppliesToEnum>(StringTableLoader.GetString(11303)).First() == StringTableLoader.GetString(26823));

        }
        else
        {
            // Reached when the lookup by key and AppliesTo returned nothing.
            throw new ObjectNotFoundException(o.Schema, (o.Key));
        }

        return true;
    }

    /// <summary>
    /// Finds the setup the same way Update does, but reads the key through GetKey. It checks
    /// CanDelete against the stored setup's descriptor before deleting it by key.
    /// </summary>
    public void Delete(ISchemaObject o, IScope scope)
    {
        var skey = UdfDefinition.ToUdfDefinitionKey(
        UdfDefinitionRecord.Code2TypeId(o.GetKey().Value), 0);


        var found = LoadUdfSetups(
            (o as IMultiValue).Property<AppliesToEnum>(StringTableLoader.GetString(11303)).First(),
            Valraria.Data.MxSearchString.MakeKEY(skey),
            scope?.Contains(StringTableLoader.GetString(65405)) == true);

        if (found != null && found.Count > 0)
        {
            var x = found[0];

            if (SecurityHandler.CanDelete(x.Cast<ISecDescriptor2Lvl>()))
            {
                try
                {
                    UdfAccessor.UdfSetupDelete(x.Key);
                }
                catch (Exception e)
                {
                    // Data-layer failures are wrapped the same way as in Create and Update.
                    throw new DataLayerException(
                        ErrorCode.DeleteFailValrariaDataLayer, o.Schema, e);
                }

            }
            else
            {
                throw new MxAccessDeniedException(
                    ErrorCode.DeleteAccessDenied,
                    o.Schema,
                    o.Key
                     );
            }
        }
        else
        {
            // No matching setup means nothing was deleted, and this is reported as not found.
            throw new ObjectNotFoundException(o.Schema, (o.Key));
        }
    }
}
#endregion SchemaWriter
