/*
 * Translates between UDF setup records and generic schema objects in both directions.
 * ApplySchemaValues fills a schema object's in-scope fields from a setup, and CopyValuesToSetup
 * reads them back into a setup. CreateSetup, CreateSchema, ParseUdfFor and the target-name helpers
 * pick concrete classes by comparing names against strings from StringTableLoader. LoadUdfSetups
 * reads stored setups through a UdfAccess object that UdfAccessor creates on first use and Dispose
 * releases. SetSecurity should run before ApplySchemaValues reaches a SecStatus2Lvl field, because
 * that branch passes the handler SetSecurity creates.
 */
using System;
using System.Collections.Generic;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;
using static Valraria.Model.MetadataSchema;
using MxException = Valraria.Model.MxException;

internal class UdfSetupBuilder : FieldMapper
{
    protected SqlClauseBuilder SchemaSource;
    /// <summary>
    /// Filled lazily by the UdfAccessor property and disposed in Dispose only when it was ever
    /// created.
    /// </summary>
    protected UdfAccess CachedUdfAccess;
    /// <summary>
    /// Null until SetSecurity runs; ApplySchemaValues passes it to SecStatus2LvlField.Update, so a
    /// setup with that field applied before SetSecurity gets a null handler.
    /// </summary>
    protected SchemaSecHandler SecurityHandler;

    public UdfSetupBuilder(AccessContext c)
        : base(c)
    { }

    /// <summary>
    /// Each call replaces the handler with a new one built on the given context.
    /// </summary>
    public void SetSecurity(ISecContext sctx)
    {
        SecurityHandler = new SchemaSecHandler(sctx);
    }

    /// <summary>
    /// Walks every field name in scope d and writes the matching value from setup c into schema
    /// object e, dispatching first on the field's schema type and then on its field code; the first
    /// matching check wins and each branch ends with continue. Flag i allows the applies-to list to
    /// be rewritten, flag f allows table items to be added, and k is handed to GetTargetNames.
    /// Names that match no branch are left untouched.
    /// </summary>
    protected void ApplySchemaValues(UdfSetup c, IScope d, ISchemaObject e, Boolean f, Boolean i, Boolean k)
    {
        // A null list means the setup targets no known entity, and then nothing at all is written,
        // not even the fields unrelated to targets.
        List<string> g = GetTargetNames(c, k);
        if (g == null)
        {
            return;
        }

        foreach (string n in d.GetScope())
        {
            String h = n;
            // This field code is skipped here and in CopyValuesToSetup, so it is never copied in
            // either direction.
            if (FieldCode.Equals(h, StringTableLoader.GetString(16533)))
            {
                continue;
            }
            MxFieldSchema fs = e.Schema[h];
            if (fs is AppliesToEnumSchema)
            {
                // The list is cleared before the names are added so that targets from an earlier
                // state do not remain; when i is false the field is left as it was.
                if (i)
                {
                    e.Property<AppliesToEnumSchema.AppliesToEnum>(StringTableLoader.GetString(11303)).Clear();
                    e.Property<AppliesToEnumSchema.AppliesToEnum>(StringTableLoader.GetString(11303)).AddRange(g);
                }
                continue;
            }
            if (fs is FolderSchema)
            {
                // A missing or empty parent folder becomes key 0 instead of being left unset; a
                // non-empty value is parsed with TryParse, so unparsable text does not throw here.
                if (c.ParentFolder != null && !String.IsNullOrEmpty(c.ParentFolder.Value)) e.Property<IFolderObject>(StringTableLoader.GetString(9090)).Key.TryParse(c.ParentFolder.Value);
                else e.Property<IFolderObject>(StringTableLoader.GetString(9090)).Key.Assign(0);
                continue;
            }
            if (fs is SecAccess2LvlSchema)
            {
                ApplySecAccess2Lvl(c.Owner, c.ReadAccess, e.Property<SecAccess2LvlObject>(h));
                continue;
            }
            if (fs is UidKeySchema)
            {
                // Setup-side values are looked up in FieldList by the schema code's MaxID, so the
                // cast to MxString only holds if that slot holds a string field.
                ParseUidFromString((MxString)c.FieldList[fs.Code.MaxID], true, e.Property<UidKey>(h));
                continue;
            }
            if (fs is DateTimeSchema)
            {
                CopyFieldToDateTime((MxDateTime)c.FieldList[fs.Code.MaxID], e.Property<DateTimeField>(h));
                continue;
            }
            if (FieldCode.Equals(h, StringTableLoader.GetString(65405)))
            {
                if (f)
                {
                    // Builds one enum entry per table item: the key is the item's CodeIdValue as
                    // text, and only the subfields named in the hierarchy scope are copied, so a
                    // scope with just the name subfield produces entries with only Value set. Each
                    // entry is registered in the field's StringEnumSchema and its key is appended
                    // to the field value.
                    Action<UdfSetupTableItem> r = item =>
                        {
                            IScope o = Scope.GetHierarchyScope(d, StringTableLoader.GetString(45403));
                            var p = new StringItemKey(item.CodeIdValue.ToString());
                            var q = new StringItem();
                            if (o.Contains(StringTableLoader.GetString(31529)))
                                q.Value = item.Name.Value;
                            if (o.Contains(StringTableLoader.GetString(29691)))
                                q.Inactive = item.IsInactive.Value;
                            if (o.Contains(StringTableLoader.GetString(29677)))
                                q.SortValue = item.AlternateSortValue.Value;
                            if (o.Contains(StringTableLoader.GetString(29687)))
                                q.RequestedBy = new UidKey(item.RequestedBy.Value, true);
                            (fs as StringEnumSchema).AddItem(p, q);
                            e.Property<StringEnumField>(h).Add(p);
                        };
                    // Both table kinds are enumerated in the same way; any other setup type adds
                    // no items, and when f is false the field is skipped entirely.
                    if (c is UdfSetupTable)
                    {
                        foreach (UdfSetupTableItem t in (c as UdfSetupTable).Items)
                        {
                            r(t);
                        }
                    }
                    else if (c is UdfSetupYesNoTable)
                    {
                        foreach (UdfSetupTableItem t in (c as UdfSetupYesNoTable).Items)
                        {
                            r(t);
                        }
                    }
                }
                continue;
            }
            if (fs is BooleanSchema)
            {
                // The property scope of this field is passed along, so only sub-parts of the
                // boolean that are in scope are copied.
                CopyFieldToBoolean((MxBoolean)c.FieldList[fs.Code.MaxID], e.Property<BooleanFieldValue>(h), d.GetPropertyScope(h));
                continue;
            }
            if (FieldCode.Equals(h, StringTableLoader.GetString(29677)))
            {
                CopyStringField(c.AlternateSortValue, e.Property<StringValue>(h));
                continue;
            }
            if (FieldCode.Equals(h, StringTableLoader.GetString(9157)))
            {
                // GetMandatoryFormula can return "", null or a stored formula, and that result
                // becomes the rule as is.
                e.Property<FormulaExpressionField>(h).Rule = GetMandatoryFormula(c);
                continue;
            }
            if (FieldCode.Equals(h, StringTableLoader.GetString(9167)))
            {
                e.Property<FormulaExpressionField>(h).Rule = GetFormulaText(c);
                continue;
            }
            if (fs is SecStatus2LvlSchema)
            {
                // Writes to one fixed property name rather than to h, always with the same
                // three-member scope, and needs SecurityHandler to have been set by SetSecurity.
                e.Property<SecStatus2LvlField>(StringTableLoader.GetString(32052)).Update(SecurityHandler, c.Cast<ISecDescriptor2Lvl>(), new Scope(new string[] { StringTableLoader.GetString(26089), StringTableLoader.GetString(26097), StringTableLoader.GetString(26107) }));
                continue;
            }
            if (FieldCode.Equals(h, StringTableLoader.GetString(26307)))
            {
                CopyStringField(c.Tag, e.Property<StringValue>(h));
                continue;
            }
        }
    }

    /// <summary>
    /// Returns "" when Mandatory is true, the stored formula when Mandatory is false and a
    /// non-empty formula is stored, and null otherwise, including when Mandatory is null. Only the
    /// false case touches the data layer.
    /// </summary>
    protected virtual String GetMandatoryFormula(UdfSetup c)
    {
        if (c.Mandatory != null)
        {
            if (c.Mandatory.Value)
            {
                return "";
            }
            // Reads the formula through UdfAccessor, which creates the access object on first use.
            String set_ = UdfAccessor.ReadMandatoryFormula(c);
            if (!String.IsNullOrEmpty(set_))
            {
                return set_;
            }
        }
        return null;
    }

    /// <summary>
    /// Handles the three formula setup kinds the same way: a null Formula gives null, otherwise its
    /// Value; any other setup type also gives null.
    /// </summary>
    protected String GetFormulaText(UdfSetup c)
    {
        if (c is UdfSetupAlphanumericFormula)
        {
            UdfSetupAlphanumericFormula udf_cv = (UdfSetupAlphanumericFormula)c;
            if (udf_cv.Formula == null)
            {
                return null;
            }
            return udf_cv.Formula.Value;
        }
        else if (c is UdfSetupDateFormula)
        {
            UdfSetupDateFormula udf_cv = (UdfSetupDateFormula)c;
            if (udf_cv.Formula == null)
            {
                return null;
            }
            return udf_cv.Formula.Value;
        }
        else if (c is UdfSetupNumericFormula)
        {
            UdfSetupNumericFormula udf_cv = (UdfSetupNumericFormula)c;
            if (udf_cv.Formula == null)
            {
                return null;
            }
            return udf_cv.Formula.Value;
        }
        return null;
    }

    /// <summary>
    /// Builds the target names for a setup from its For flags, checked in a fixed order so that
    /// only the first matching group contributes. For an address book or lead setup with ToCompany
    /// and ToLead set, the result holds two names; if no To flag is set, the list is empty but not
    /// null. Only a setup with none of the For flags yields null, which ApplySchemaValues treats as
    /// a reason to write nothing.
    /// </summary>
    public List<string> GetTargetNames(UdfSetup c, Boolean d)
    {
        List<string> cl = new List<string>();

        if (c.ForAbEntry || c.ForLead)
        {
            if (c.ToCompany)
            {
                cl.Add(StringTableLoader.GetString(16751));
            }
            if (c.ToContact)
            {
                cl.Add(StringTableLoader.GetString(16762));
            }
            if (c.ToIndividual)
            {
                cl.Add(StringTableLoader.GetString(16759));
            }
            if (c.ToLead)
            {
                cl.Add(StringTableLoader.GetString(16684));
            }
        }
        else if (c.ForOpportunity)
        {
            cl.Add(StringTableLoader.GetString(16650));
        }
        else if (c.ForCSCase)
        {
            cl.Add(StringTableLoader.GetString(16679));
        }
        else if (c.ForCampaign)
        {
            cl.Add(StringTableLoader.GetString(16670));
        }
        else if (c.ForCustom)
        {
            // For custom setups the flag chooses between two different names; CreateSchema and
            // LoadUdfSetups accept either one.
            if (d)
            {
                cl.Add(StringTableLoader.GetString(26823));
            }
            else
            {
                cl.Add(StringTableLoader.GetString(26936));
            }
        }
        else if (c.ForUser)
        {
            cl.Add(StringTableLoader.GetString(26043));
        }
        else
        {
            cl = null;
        }
        return cl;
    }

    /// <summary>
    /// Returns the text after the last backslash, so "A\B\C" gives "C"; a string with no backslash,
    /// or with one only at index 0, is returned unchanged, and null comes back as null.
    /// </summary>
    protected string StripFolderPath(string c)
    {
        for (string s = c; s != null; )
        {
            int i = c.LastIndexOf('\\');
            if (i > 0)
            {
                return c.Substring(i + 1);
            }
            return c;
        }
        return c;
    }

    /// <summary>
    /// Maps a target name to a new schema instance bound to accessContext. Most kinds get a field
    /// code made of a shared prefix plus the name, while the email, email-message and phone kinds
    /// use the bare name. An unknown name returns null; otherwise all properties are created before
    /// the schema is returned.
    /// </summary>
    protected MxMultiValueSchema CreateSchema(String c)
    {
        MxMultiValueSchema n_ = null;
        if (c == StringTableLoader.GetString(16642) || c == StringTableLoader.GetString(16751) || c == StringTableLoader.GetString(16759) || c == StringTableLoader.GetString(16762))
            n_ = new AbEntrySchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c), ClientType.AbEntry);
        else if (c == StringTableLoader.GetString(16650))
            n_ = new OpportunitySchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(16679))
            n_ = new CaseSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(26936))
            n_ = new CustomSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(26823))
            n_ = new CustomChildSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(26043))
            n_ = new UserSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(26846))
            n_ = new NoteSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(26858))
            n_ = new DocumentSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(50227))
            n_ = new TaskSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(11525))
            n_ = new AddressSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(50412))
            n_ = new EmailProfileSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(50221))
            n_ = new SearchCatalogSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(50443))
            n_ = new AuditLogSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(26765))
            n_ = new AppointmentSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(45511))
            n_ = new FreeTimeSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(57359))
            n_ = new SchemaSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(11533))
            n_ = new EmailSchema((IAccessContext)accessContext, new FieldCode(c));
        else if (c == StringTableLoader.GetString(50526))
            n_ = new EmailMessageSchema(accessContext, new FieldCode(c));
        else if (c == StringTableLoader.GetString(8980))
            n_ = new PhoneSchema((IAccessContext)accessContext, new FieldCode(c));
        else if (c == StringTableLoader.GetString(54675))
            n_ = new TerritorySchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(50294))
            n_ = new NotificationTargetSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(50276))
            n_ = new NotificationSetupSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(50248))
            n_ = new NotificationMessageSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(28492))
            n_ = new SalesTeamSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(8593))
            n_ = new ProductSetupSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(32073))
            n_ = new ProductSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(65169))
            n_ = new RecentEntrySchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));
        else if (c == StringTableLoader.GetString(16684))
            n_ = new LeadSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c), ClientType.Lead);
        else if (c == StringTableLoader.GetString(16582))
            n_ = new CurrencyExchangeSchema(accessContext, new FieldCode(StringTableLoader.GetString(17961) + c));

        if (n_ != null)
        {
            n_.CreateAllProperties(true);
        }
        return n_;
    }

    /// <summary>
    /// Reads the stored setups for target name c, passing d and e through to the matching
    /// UdfAccessor reader. When d is null, the address book, opportunity and case kinds also append
    /// their fixed built-in setups. Each built-in setup is read in its own try block, so one that
    /// fails is skipped without stopping the others. An unknown name returns an empty list, not
    /// null.
    /// </summary>
    protected virtual UdfSetupList LoadUdfSetups(string c, string d, Boolean e)
    {
        UdfSetupList nc_ = new UdfSetupList();
        // The four address-book-related names share one reader, so any of them gives the same
        // list.
        if (c == StringTableLoader.GetString(16642) || c == StringTableLoader.GetString(16751) || c == StringTableLoader.GetString(16759) || c == StringTableLoader.GetString(16762))
        {
            nc_ = UdfAccessor.ReadAbEntryUdfSetupList(d, e);
            if (d == null)
            {
                try
                {
                    nc_.Add(UdfAccessor.ReadAbEntryCategoryUdfSetup());
                }
                catch { }

                try
                {
                    nc_.Add(UdfAccessor.ReadAbEntryDoNotSolicitByUdfSetup());
                }
                catch { }

                try
                {
                    nc_.Add(UdfAccessor.ReadAbEntryMaxExchangeDistributionUdfSetup());
                }
                catch { }
            }
        }
        else if (c == StringTableLoader.GetString(16684))
        {
            nc_ = UdfAccessor.ReadAbEntryAndLeadUdfSetupList(d, e);
        }
        else if (c == StringTableLoader.GetString(16650))
        {
            nc_ = UdfAccessor.ReadOpportunityUdfSetupList(d, e);
            if (d == null)
            {
                try
                {
                    nc_.Add(UdfAccessor.ReadOpportunityCategoryUdfSetup());
                }
                catch { }

                try
                {
                    nc_.Add(UdfAccessor.ReadOpportunityProductUdfSetup());
                }
                catch { }
            }
        }
        else if (c == StringTableLoader.GetString(16679))
        {
            nc_ = UdfAccessor.ReadCSCaseUdfSetupList(d, e);
            if (d == null)
            {
                try
                {
                    nc_.Add(UdfAccessor.ReadCSCaseProductUdfSetup());
                }
                catch { }

                try
                {
                    nc_.Add(UdfAccessor.ReadCSCaseCategoryUdfSetup());
                }
                catch { }
            }
        }
        else if (c == StringTableLoader.GetString(26936) || c == StringTableLoader.GetString(26823))
        {
            nc_ = UdfAccessor.ReadCustomUdfSetupList(d, e);
        }
        else if (c == StringTableLoader.GetString(26043))
        {
            nc_ = UdfAccessor.ReadUserUdfSetupList(d, e);
        }
        else if (c == StringTableLoader.GetString(26765))
        {
            // Appointments have no list reader and get only their two built-in setups, whatever d
            // is.
            try
            {
                nc_.Add(UdfAccessor.ReadAppointmentProductUdfSetup());
            }
            catch { }

            try
            {
                nc_.Add(UdfAccessor.ReadAppointmentCategoryUdfSetup());
            }
            catch { }
        }
        return nc_;
    }

    /// <summary>
    /// Copies the in-scope fields of schema object c back into setup e, the reverse of
    /// ApplySchemaValues, checking schema types and field codes in order with one branch per field.
    /// Target names, name, folder, security, uid, boolean, field-schema details and tag are
    /// handled; other names are ignored.
    /// </summary>
    protected void CopyValuesToSetup(ISchemaObject c, IScope d, UdfSetup e)
    {
        foreach (string h in d.GetScope())
        {
            string i = h;
            if (i == StringTableLoader.GetString(16533))
            {
                continue;
            }
            MxFieldSchema j = c.Schema[i];
            if (j is AppliesToEnumSchema)
            {
                ApplyTargets(c.Property<AppliesToEnumSchema.AppliesToEnum>(i), e);
                continue;
            }
            if (ModelHelpers.EqualSysCaseless(i, StringTableLoader.GetString(17891)))
            {
                // The setup name comes from the schema object's field-schema name, and a null or
                // empty name becomes "".
                e.Name.Value = String.IsNullOrEmpty(c.FieldSchema.Name) ? "" : c.FieldSchema.Name;
                continue;
            }
            if (j is FolderSchema)
            {
                FolderKey fok = c.Property<FolderObject>(i).Key;
                // With no folder key, the folder is resolved by name: a missing name property
                // throws, an empty name clears the parent folder, and a non-empty name is looked
                // up with a numeric type that depends on the setup's For flag. A lookup that finds
                // nothing or returns TypeId 0 also clears the parent folder.
                if (!fok.HasValue)
                {
                    StringValue svl = c.Property<FolderObject>(i).Property<StringValue>(StringTableLoader.GetString(9107));
                    if (!svl.HasValue)
                    {
                        throw new MxException(StringTableLoader.GetString(45512));
                    }
                    if (svl.Value != "")
                    {
                        UdfDefinitionRecord fos = null;
                        if (e.ForOpportunity)
                        {
                            fos = accessContext.UdfDefinitionAccess.ReadFolderByName(32768, svl.Value);
                        }
                        else if (e.ForCSCase)
                        {
                            fos = accessContext.UdfDefinitionAccess.ReadFolderByName(32, svl.Value);
                        }
                        else if (e.ForCustom)
                        {
                            fos = accessContext.UdfDefinitionAccess.ReadFolderByName(512, svl.Value);
                        }
                        else if (e.ForUser)
                        {
                            fos = accessContext.UdfDefinitionAccess.ReadFolderByName(16, svl.Value);
                        }
                        else
                        {
                            fos = accessContext.UdfDefinitionAccess.ReadFolderByName(7, svl.Value);
                        }
                        if (fos != null && fos.TypeId != 0)
                        {
                            // The found TypeId is turned into a FolderKey through the folder
                            // schema's key property, and that key's text is stored.
                            e.ParentFolder.Value = (j as FolderSchema)[StringTableLoader.GetString(16533)].CreateObject<FolderKey>(f_p0 => f_p0.Assign(fos.TypeId)).Value;
                        }
                        else
                        {
                            e.ParentFolder.Value = "";
                        }
                    }
                    else
                    {
                        e.ParentFolder.Value = "";
                    }
                }
                else
                {
                    // The root folder is stored as "", the same as no folder, which matches
                    // ApplySchemaValues assigning key 0 when the value is empty.
                    if (!(FolderKey.Root).Equals(fok))
                    {
                        e.ParentFolder.Value = fok.Value;
                    }
                    else
                    {
                        e.ParentFolder.Value = "";
                    }
                }
                continue;
            }
            if (j is SecAccess2LvlSchema)
            {
                CopySecAccessKeys(c.Property<SecAccess2LvlObject>(i), e.Owner, e.ReadAccess);
                continue;
            }
            if (j is UidKeySchema)
            {
                CopyUidToString(c.Property<UidKey>(i), (MxString)e.FieldList[j.Code.MaxID], true);
                continue;
            }
            if (j is BooleanSchema)
            {
                CopyBooleanToField(c.Property<BooleanFieldValue>(i), (MxBoolean)e.FieldList[j.Code.MaxID]);
                continue;
            }
            if (ModelHelpers.EqualSysCaseless(i, StringTableLoader.GetString(9215)))
            {
                ApplyFieldSchema(c.FieldSchema, e);
                continue;
            }
            if (ModelHelpers.EqualSysCaseless(i, StringTableLoader.GetString(26307)))
            {
                // The tag is copied only while the setup has none, so an existing tag is never
                // overwritten from the schema object.
                if (String.IsNullOrEmpty(e.Tag.Value))
                {
                    CopyStringValue(c.Property<StringValue>(i), e.Tag);
                }
                continue;
            }
        }
    }

    /// <summary>
    /// Name and inactive state are always copied; an empty sort value or a requested-by without a
    /// value leaves the table item's current values in place.
    /// </summary>
    protected void CopyItemToTableItem(StringItem c, UdfSetupTableItem d)
    {
        d.Name.Value = c.Value;
        d.IsInactive.Value = c.Inactive;
        if (!String.IsNullOrEmpty(c.SortValue))
        {
            d.AlternateSortValue.Value = c.SortValue;
        }
        if (ModelHelpers.HasValue(c.RequestedBy))
        {
            d.RequestedBy.Value = c.RequestedBy.Value;
        }
    }

    /// <summary>
    /// Copies all four values unconditionally, even empty ones, unlike the conditional reverse copy
    /// above.
    /// </summary>
    protected void CopyTableItemToItem(UdfSetupTableItem c, StringItem d)
    {
        d.Value = c.Name.Value;
        d.Inactive = c.IsInactive.Value;
        d.SortValue = c.AlternateSortValue.Value;
        d.RequestedBy = new UidKey(c.RequestedBy.Value, true);
    }

    /// <summary>
    /// Chooses the concrete setup class from type name c: e selects the formula variant where one
    /// exists, and f selects the yes/no table for any of the four table type names. A null name
    /// returns null, and an unknown name throws ObjectValidationException.
    /// </summary>
    protected UdfSetup CreateSetup(string c, UdfSetupFor d, Boolean e, Boolean f)
    {
        UdfSetup i = null;
        if (c == null)
        {
            return i;
        }
        if (c == StringTableLoader.GetString(57379))
        {
            if (e)
            {
                i = new UdfSetupAlphanumericFormula(d);
            }
            else
            {
                i = new UdfSetupAlphanumeric(d);
            }
        }
        else if (c == StringTableLoader.GetString(61406))
        {
            if (e)
            {
                UdfSetupAlphanumericFormula udf_cv = new UdfSetupAlphanumericFormula(d);
                // The URL-style type name differs from plain alphanumeric only by this flag.
                udf_cv.UrlStyle.Value = true;
                i = udf_cv;
            }
            else
            {
                UdfSetupAlphanumeric udf_cv = new UdfSetupAlphanumeric(d);
                udf_cv.UrlStyle.Value = true;
                i = udf_cv;
            }
        }
        else if (c == StringTableLoader.GetString(61132))
        {
            if (e)
            {
                i = new UdfSetupNumericFormula(d);
            }
            else
            {
                i = new UdfSetupNumeric(d);
            }
        }
        else if (c == StringTableLoader.GetString(29473))
        {
            if (e)
            {
                // The currency type name differs from plain numeric only by turning on the
                // currency symbol.
                i = new UdfSetupNumericFormula(d) { DisplayCurrencySymbol = { Value = true } };
            }
            else
            {
                i = new UdfSetupNumeric(d) { DisplayCurrencySymbol = { Value = true } };
            }
        }
        else if (c == StringTableLoader.GetString(60659))
        {
            if (e)
            {
                i = new UdfSetupDateFormula(d);
            }
            else
            {
                i = new UdfSetupDate(d);
            }
        }
        else if (c == StringTableLoader.GetString(45558) || c == StringTableLoader.GetString(59290) || c == StringTableLoader.GetString(45555) || c == StringTableLoader.GetString(45468))
        {
            if (f)
            {
                i = new UdfSetupYesNoTable(d);
            }
            else
            {
                i = new UdfSetupTable(d);
            }
        }
        else
        {
            throw new ObjectValidationException(ErrorCode.CreateValidationFail, StringTableLoader.GetString(57359), StringTableLoader.GetString(45475));
        }
        return i;
    }

    /// <summary>
    /// Returns the For kind of the first name in c that is recognized, so later names are ignored
    /// once one matches. A null sequence, or one with no recognized name, throws
    /// ObjectValidationException.
    /// </summary>
    protected UdfSetupFor ParseUdfFor(IEnumerable<String> c)
    {
        if (c != null)
        {
            foreach (string f in c)
            {
                if (f == StringTableLoader.GetString(16642) || f == StringTableLoader.GetString(16751) || f == StringTableLoader.GetString(16759) || f == StringTableLoader.GetString(16762))
                {
                    return UdfSetupFor.AbEntry;
                }
                if (f == StringTableLoader.GetString(16684))
                {
                    return UdfSetupFor.Lead;
                }
                if (f == StringTableLoader.GetString(16650))
                {
                    return UdfSetupFor.Opportunity;
                }
                if (f == StringTableLoader.GetString(16679))
                {
                    return UdfSetupFor.CSCase;
                }
                if (f == StringTableLoader.GetString(16670))
                {
                    return UdfSetupFor.Campaign;
                }
                if (f == StringTableLoader.GetString(26936) || f == StringTableLoader.GetString(26823))
                {
                    return UdfSetupFor.Custom;
                }
                if (f == StringTableLoader.GetString(26043))
                {
                    return UdfSetupFor.User;
                }
            }
        }
        throw new ObjectValidationException(ErrorCode.CreateValidationFail, StringTableLoader.GetString(57359), StringTableLoader.GetString(45503));
    }

    /// <summary>
    /// Only address book and lead setups are changed: all four To flags are reset and then set from
    /// the names in c, so names outside that set are ignored. The first name listed sets company,
    /// individual and contact together. If no flag ends up set, for example when c is empty,
    /// MxException is thrown. Setups of other kinds are left as they are.
    /// </summary>
    public void ApplyTargets(IEnumerable<string> c, UdfSetup d)
    {
        if (d.ForAbEntry || d.ForLead)
        {
            d.ToContact = d.ToLead = d.ToIndividual = d.ToCompany = false;
            foreach (string f in c)
            {
                if (f == StringTableLoader.GetString(16642))
                {
                    d.ToCompany = true;
                    d.ToIndividual = true;
                    d.ToContact = true;
                }
                else if (f == StringTableLoader.GetString(16751))
                {
                    d.ToCompany = true;
                }
                else if (f == StringTableLoader.GetString(16759))
                {
                    d.ToIndividual = true;
                }
                else if (f == StringTableLoader.GetString(16762))
                {
                    d.ToContact = true;
                }
                else if (f == StringTableLoader.GetString(16684))
                {
                    d.ToLead = true;
                }
            }
            if (!d.ToCompany && !d.ToIndividual && !d.ToContact && !d.ToLead)
            {
                throw new MxException(StringTableLoader.GetString(45503));
            }
        }
    }

    /// <summary>
    /// Copies the type-specific settings from a field schema into the matching setup subclass; if
    /// the setup is not of the expected subclass, nothing is written.
    /// </summary>
    protected void ApplyFieldSchema(MxFieldSchema c, UdfSetup d)
    {
        if (c is HyperlinkSchema)
        {
            if (d is UdfSetupAlphanumeric)
            {
                (d as UdfSetupAlphanumeric).UrlStyle.Value = true;
            }
        }
        else if (c is StringSchema)
        {
            StringSchema d_cv = (StringSchema)c;
            if (d is UdfSetupAlphanumeric)
            {
                // A negative MaxLength leaves the setup's maximum-character count unchanged, while
                // UrlStyle is always overwritten from the schema's URL flag.
                if (d_cv.MaxLength >= 0)
                {
                    (d as UdfSetupAlphanumeric).MaximumCharacters.Value = d_cv.MaxLength;
                }
                (d as UdfSetupAlphanumeric).UrlStyle.Value = d_cv.URL;
            }
        }
        else if (c is DateTimeSchema)
        {
            if (d is UdfSetupDate)
            {
                (d as UdfSetupDate).AnnuallyRecurringEventWithYear.Value = (c as DateTimeSchema).IgnoreYear;
            }
        }
        else if (c is StringEnumSchema)
        {
            if (d is UdfSetupTable)
            {
                (d as UdfSetupTable).SingleSelection.Value = (c as StringEnumSchema).SingleSelect;
            }
        }
        else if (c is NumericSchema)
        {
            NumericSchema d_cv = (NumericSchema)c;
            // Decimal places are copied for both plain numeric and numeric formula setups.
            if (d is UdfSetupNumeric)
            {
                (d as UdfSetupNumeric).DecimalPlaces.Value = (c as NumericSchema).DecimalPlaces;
            }
            else if (d is UdfSetupNumericFormula)
            {
                (d as UdfSetupNumericFormula).DecimalPlaces.Value = d_cv.DecimalPlaces;
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The cached access object is disposed only on an explicit dispose, and only if
        // UdfAccessor ever created it; the base class is disposed afterwards either way.
        if (disposing) if (CachedUdfAccess != null) CachedUdfAccess.Dispose();
        base.Dispose(disposing);
    }

    protected UdfAccess UdfAccessor
    {
        get
        {
            // Creates the access object from the context's login string on first read, then
            // returns the same instance until Dispose.
            return CachedUdfAccess ?? (CachedUdfAccess = accessContext.ValrariaData.CreateUdfAccess(accessContext.LoginString));
        }
    }
}
