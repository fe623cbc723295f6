/*
 * Creates, updates, deletes and validates opportunity records by mapping model objects onto
 * Valraria.Data opportunity entities and writing them through OpportunityAccessor. Create and
 * Update share one path. They validate the object, check the security handler, Reset the per-call
 * state, build or load the data entity, merge user-defined fields and apply scoped fields. They
 * then persist inside OpenOperation and either reload the record or copy its key back. The fields
 * mxOpportunity, salesProcessUpdate, contactCache and partnerCache carry state between these steps
 * within a single call, so Reset has to run before any step reads them. Sales process and stage
 * changes are gathered in a SalesProcessUpdateModel and applied after the insert or update.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Mandatory;

/// <summary>
/// Maps between IOpportunityObject and the data-layer opportunity. The instance fields hold the
/// working state of one call, and the next Reset overwrites them.
/// </summary>
class OpportunityAccess4 : OpportunityObjectMapper, IOpportunityAccess
{
    /// <summary>
    /// The data-layer entity being created, loaded or saved. Create and LoadOpportunity set it, and
    /// Reset clears it.
    /// </summary>
    private Valraria.Data.Opportunity mxOpportunity;
    /// <summary>
    /// The sales process and stage to apply after saving. Fill fills it on create and
    /// PersistOpportunity reads it. It stays null until the first Reset, which puts a fresh
    /// instance here.
    /// </summary>
    private SalesProcessUpdateModel salesProcessUpdate;
    /// <summary>
    /// Contact keys gathered by OnEntityKeyEnum2Applied. On create they are passed to Insert and
    /// each one is linked as a partner.
    /// </summary>
    private List<string> contactCache;
    /// <summary>
    /// Partner keys that LoadOpportunity reads when the evaluator asks for partners, and that
    /// OnEntityKeyEnum2Copied copies back. Null means no partner data was read.
    /// </summary>
    private List<string> partnerCache;

    #region Public methods -----

    /// <summary>
    /// Runs the optional init callback after the base mapper is constructed, so the callback can
    /// configure this instance.
    /// </summary>
    public OpportunityAccess4(AccessContext c, Action<IOpportunityAccess> init = null) : base(c)
    {
        #region Initialize the object

        if (init != null) { init(this); }

        #endregion
    }

    /// <summary>
    /// The scope argument is not used; this gives the same result as the two-argument overload.
    /// </summary>
    public bool Create(IOpportunityObject o, IScope scope, OpportunityAccessOptions opt)
    {
        return Create(o, opt);
    }

    public bool Create(IOpportunityObject o, OpportunityAccessOptions opt)
    {
        // Receives the error details from schema validation, which go into the exception.
        string context = null;

        // The do/while(false) runs exactly once and has no break, so it only groups the steps.
        do
        {
            #region Validate the object
            {
                if (!o.Schema.Validate(o, ref context))
                {
                    throw new ObjectValidationException(
                        ErrorCode.CreateValidationFail, o.Schema, context);
                }
            }
            #endregion

            #region Access Rights
            {
                // Validation runs before this permission check, so an invalid object reports a
                // validation error even when the user cannot create.
                if (!accessContext.Security.OpportunityHandler.CanCreate())
                {
                    throw new MxAccessDeniedException(
                        ErrorCode.CreateAccessDenied, o.Schema);
                }
            }
            #endregion

            // Must run before Fill: it creates the SalesProcessUpdateModel that Fill writes into,
            // and it clears caches left by an earlier call.
            Reset();

            // Check for default opportunity entry.

            Valraria.Data.DefaultOpportunityEntry defaults = null;
            List<Valraria.Data.MxField> udfs = null;

            // With IgnoreDefault set, no default entry, default UDFs or default sales stage are
            // used.
            if (!opt.IgnoreDefault)
            {
                defaults = Fill(o, ref udfs);
            }

            // Initialize target Valraria.Data.Opportunity object.

            AbEntryKey entryKey = ResolveContactEntryKey(o);

            // With no contact key, the defaults entry is not passed to the constructor, but the
            // UDFs and the sales stage gathered by Fill still apply.
            if (ModelHelpers.HasValue(entryKey))
            {
                if (defaults != null)
                {
                    mxOpportunity = new Valraria.Data.Opportunity(entryKey.Value, defaults);
                }
                else
                {
                    mxOpportunity = new Valraria.Data.Opportunity(entryKey.Value);
                }
            }
            else
            {
                // new root key

                mxOpportunity = new Valraria.Data.Opportunity();
            }

            mxOpportunity.SetFieldLabels(accessContext.AddressBookKey, accessContext.CurrentUserId);

            {
                // force the key to what we want to have

                if (opt.CreateWithKey)
                {
                    // CreateWithKey needs a key from the caller; an empty Id fails before anything
                    // is written.
                    if (string.IsNullOrEmpty(o.Key.Id))
                    {
                        throw new InvalidKeyException(o.Schema, null);
                    }
                    mxOpportunity.ResetKey(o.Key.Value);
                }
            }

            // prepare the evaluator

            PartnerFieldEvaluator evaluator = new PartnerFieldEvaluator(o.Schema);
            // The evaluator records which UDF option lists and partner data the object uses.
            // LoadOpportunity and PersistOpportunity use it to decide what to read and save.
            evaluator.Evaluate(o);

            #region Udfs of the default entry
            if (udfs != null)
            {
                // InsertFields gets the default UDF list, and the loop below then edits the udfs
                // list.
                InsertFields = udfs;

                if (udfs.Count > 0)
                {
                    // ConvertAll takes a separate list of ids, so RemoveAll can change udfs during
                    // the walk. A default UDF whose option list the object already sets is
                    // dropped; otherwise its id is added to evaluator.Udfs. Example: with the
                    // evaluator holding {7} and default ids [7, 9], the field with 7 is removed
                    // and 9 is added, giving {7, 9}.
                    udfs.ConvertAll(u => u.OptionListId).ForEach(
                        delegate (int optionListId)
                        {
                            if (evaluator.Udfs.Contains(optionListId))
                            {
                                udfs.RemoveAll(delegate (Valraria.Data.MxField u)
                                { return u.OptionListId == optionListId; });
                            }
                            else
                            {
                                evaluator.Udfs.Add(optionListId);
                            }
                        });
                }
            }
            #endregion

            // Copies the object's scoped fields onto mxOpportunity and hands salesProcessUpdate
            // along with them.
            ApplyScopedFieldsToOpportunity(o, o, mxOpportunity, salesProcessUpdate);

            // The write happens inside OpenOperation; by using-semantics the returned object is
            // disposed even if PersistOpportunity throws.
            using (IDisposable stack = OpenOperation())
            {
                PersistOpportunity(true, evaluator, o);
            }

            if (opt.ReadAfterSave)
            {
                ReloadOpportunity(o, o, evaluator);
            }
            else
            {
                // Without a reload, only the key is parsed back, and the rest of o keeps the
                // values the caller set.
                o.Key.TryParse(mxOpportunity.Key);
            }

        } while (false);

        return true;
    }

    /// <summary>
    /// Reads the logged-in user's default opportunity entry, returns it and passes its UDF fields
    /// back through partnerUdfs. If that entry names a sales process that can be read, its current
    /// stage is recorded in salesProcessUpdate so PersistOpportunity applies it on insert.
    /// </summary>
    private Valraria.Data.DefaultOpportunityEntry Fill(IOpportunityObject c, ref List<Valraria.Data.MxField> partnerUdfs)
    {
        Valraria.Data.DefaultOpportunityEntry defaultEntry = null;

        do
        {
            #region Default Entry
            {
                try
                {
                    defaultEntry = OpportunityAccessor.ReadDefaultOpportunityEntry(
                        OpportunityAccessor.GetLoggedInUserKey(), false);
                }
                catch (Exception e)
                {
                    // Any failure while reading is wrapped with a read-failure code, and the
                    // original exception is kept as the inner cause.
                    throw new DataLayerException(
                        ErrorCode.ReadFailValrariaDataLayer, c.Schema,
                        StringTableLoader.GetString(32908), e);
                }
            }
            #endregion

            #region Partner Udfs

            // UDF fields are read by the default entry's key and reach Create through the ref
            // parameter.
            partnerUdfs = ReadUdfFields(defaultEntry.Key);

            #endregion

            #region Sales Process Stage of Sales Process is Attached.

            // Every path through the loop body ends in break, so it runs at most once. A non-empty
            // process key is what lets it run; a key of length 0 skips it.
            int audit = defaultEntry.SalesProcessKey.Value.Length;

            for (int iter = 0; iter < audit; iter++)
            {
                Valraria.Data.SalesProcessAccess spAccess
                    = accessContext.ValrariaData.CreateSalesProcessAccess(
                        accessContext.LoginString);

                Valraria.Data.SalesProcess spEntity
                    = spAccess.ReadSalesProcessByKey(
                        defaultEntry.SalesProcessKey.Value);

                // No process exists for the key, so salesProcessUpdate keeps its initial values.
                if (spEntity == null)
                {
                    break;
                }

                // Stages are read for the default entry. The finally block below disposes the list
                // even if parsing throws.
                Valraria.Data.SalesProcessStageList spStages
                    = spAccess.ReadSalesProcessStages(spEntity.Key, defaultEntry);

                try
                {
                    if (spStages.Count > 0)
                    {
                        foreach (Valraria.Data.SalesProcessStage spe in spStages)
                        {
                            // Only stages marked Current are taken; if several are current and
                            // parse, the last one's keys remain.
                            if (spe.Current)
                            {
                                SalesStageSetupKey ssSetupKey
                                    = c.Schema[StringTableLoader.GetString(28058)]
                                    .CreateObject<SalesStageSetupKey>();

                                // A stage whose search key does not parse as a setup key is
                                // skipped.
                                if (ssSetupKey.TryParseFromOpportunitySearchKey(spe.OpportunitySearchKey))
                                {
                                    // Setting both flags makes PersistOpportunity's insert branch
                                    // look up the stage and pass it to Insert.
                                    salesProcessUpdate.StageFound = true;
                                    salesProcessUpdate.ApplyStage = true;

                                    salesProcessUpdate.SalesProcessKey = spEntity.Key;
                                    salesProcessUpdate.SalesStageKey = ssSetupKey.Value;
                                }
                            }
                        }
                    }

                }
                finally
                {
                    if (spStages != null)
                    {
                        spStages.Dispose();
                    }
                }

                break;
            }

            #endregion

        } while (false);

        return defaultEntry;
    }

    public bool Update(IOpportunityObject o, IScope scope, OpportunityAccessOptions opt)
    {
        return Update(o, opt);
    }

    /// <summary>
    /// Unlike Create, Reset runs here before validation and the permission check. The existing
    /// record is loaded with the evaluator, so its UDFs and partners are read before the object's
    /// fields are applied over them.
    /// </summary>
    public bool Update(IOpportunityObject o, OpportunityAccessOptions opt)
    {
        Reset();

        string context = null;

        do
        {
            #region Validate the object
            {
                if (!o.Schema.Validate(o, ref context))
                {
                    throw new ObjectValidationException(
                        ErrorCode.UpdateValidationFail,
                        StringTableLoader.GetString(16650), context, o.Key);
                }
            }
            #endregion

            #region Access Rights
            {
                if (!accessContext.Security.OpportunityHandler.CanUpdate())
                {
                    throw new MxAccessDeniedException(
                        ErrorCode.UpdateAccessDenied, o.Schema);
                }
            }
            #endregion

            PartnerFieldEvaluator evaluator =
                new PartnerFieldEvaluator(o.Schema);
            evaluator.Evaluate(o);

            // Loads the record by the object's key into mxOpportunity; a missing record raises
            // ObjectNotFoundException.
            bool found = LoadOpportunity(o.Key.Value, evaluator, o);

            if (!found)
            {
                throw new ObjectNotFoundException(o.Schema, o.Key);
            }

            ApplyScopedFieldsToOpportunity(o, o, mxOpportunity, salesProcessUpdate);

            using (IDisposable stack = OpenOperation())
            {
                // With append false, the update branch of PersistOpportunity handles any sales
                // process changes.
                PersistOpportunity(false, evaluator, o);
            }

            if (opt.ReadAfterSave)
            {
                ReloadOpportunity(o, o, evaluator);
            }
            else
            {
                o.Key.TryParse(mxOpportunity.Key);
            }

        } while (false);

        return true;
    }


    /// <summary>
    /// Permission is checked before Reset, so a refused delete leaves the instance's state as it
    /// was. The record must exist: LoadOpportunity with no evaluator reads only the base record,
    /// and the key is then deleted within the same operation.
    /// </summary>
    public void Delete(IOpportunityObject o)
    {
        bool permit = accessContext.Security.OpportunityHandler.CanDelete();

        if (!permit)
        {
            throw new MxAccessDeniedException(
                ErrorCode.DeleteAccessDenied, o.Schema);
        }

        Reset();

        using (IDisposable stack = OpenOperation())
        {
            if (LoadOpportunity(o.Key.Value, null, o))
            {
                try
                {
                    OpportunityAccessor.Delete(o.Key.Value);
                }
                catch (Exception e)
                {
                    throw new DataLayerException(
                        ErrorCode.DeleteFailValrariaDataLayer, o.Schema, e);
                }
            }
            else
            {
                throw new ObjectNotFoundException(o.Schema, o.Key);
            }
        }
    }

    /// <summary>
    /// Builds v afresh with one entry for each field that must be filled, walking every property in
    /// o's scope. Formula-driven mandatory fields are worked out first from a blank data
    /// opportunity and the object's values. They are passed down as a set of formatted names that
    /// AddMandatoryChecks matches against field codes.
    /// </summary>
    public void Validate(IOpportunityObject o, ref List<ValidationFieldCheck> v)
    {
        v = new List<ValidationFieldCheck>();

        Valraria.Data.Opportunity objOpportunity = new Valraria.Data.Opportunity();

        string[] fields = UdfHelper.GetNeededFieldsForMandatoryCheck(objOpportunity);

        OpportunityFormulaFieldMap objFieldMap = new OpportunityFormulaFieldMap();
        List<string> m_aryFormulaDefFieldList = objFieldMap.GetFieldValueList(fields, o);

        System.Collections.Generic.HashSet<string> m_arrlstAddedDefMandatory
            = new System.Collections.Generic.HashSet<string>();
        Dictionary<string, int> m_dictCalculatedMandatoryFields
            = UdfHelper.GetCalculatedMandatoryFields(objOpportunity, m_aryFormulaDefFieldList.ToArray());

        MandatoryManager mandatory = accessContext.Mandatory;

        foreach (string key in m_dictCalculatedMandatoryFields.Keys)
        {
            // Only entries whose calculated value is 1 are taken; for example {A:1, B:0} adds only
            // A.
            if (m_dictCalculatedMandatoryFields[key] != 1) { continue; }

            // Any failure while formatting or adding a name is ignored, so that field simply is
            // not marked.
            try { m_arrlstAddedDefMandatory.Add(string.Format(StringTableLoader.GetString(11362), key)); } catch { }
        }

        foreach (string property in o.GetScope())
        {
            AddMandatoryChecks(o, o.Schema, ref v, mandatory, StringTableLoader.GetString(25659), property, m_arrlstAddedDefMandatory);
        }
    }

    // recursive
    public void AddMandatoryChecks(
        IOpportunityObject o, MxMultiValueSchema xs, ref List<ValidationFieldCheck> v,
        MandatoryManager mandatory, string context, string p, HashSet<string> prov)

    {
        // Looks up p in schema xs; an unknown property adds nothing. A multi-value field, except
        // for one excluded name, recurses into its own scope with the context path extended and
        // adds no entry for itself. Any other field is checked against the formula set, its rule
        // and Mandatory().
        MxFieldSchema fs = xs[p];

        do
        {
            if (fs == null) { break; }

            MxMultiValueSchema mv = fs as MxMultiValueSchema;

            if (mv != null)
            {
                if (!ModelHelpers.SysString.Equals(p, StringTableLoader.GetString(28492)))
                {
                    MxMultiValueSchema xsp = (MxMultiValueSchema)o.Schema[p];
                    foreach (string property in o.GetPropertyScope(p).GetScope())
                    {
                        AddMandatoryChecks(o, xsp, ref v, mandatory, context + StringTableLoader.GetString(17961) + p, property, prov);
                    }
                    break;
                }
            }

            bool mandatoryCheck = false;

            // Only fields whose code ID starts with this prefix (IndexOf == 0) are checked against
            // the formula set prov.
            if (fs.Code.ID.IndexOf(StringTableLoader.GetString(30814)) == 0)
            {
                if (prov.Contains(fs.Code.ID))
                {
                    mandatoryCheck = true;
                }
            }

            string rule = mandatory.GetRule(fs, StringTableLoader.GetString(16650));
            // An empty rule marks the field mandatory; a null rule skips the status test below.
            if ("" == rule)
            {
                mandatoryCheck = true;
            }
            else
            {
                if (rule != null
                    && fs.Code.Any(StringTableLoader.GetString(29213), StringTableLoader.GetString(32785)))
                {
                    // This assignment replaces any earlier true from the formula set. The result
                    // follows HasPropertyValue with a test that is true for any status other than
                    // 0 or 2; for example 1 counts and 2 does not.
                    mandatoryCheck = o.HasPropertyValue<IIntegerValue>(
                        StringTableLoader.GetString(29187),
                        delegate (IIntegerValue spStatus)
                        {
                            return (spStatus.Value != 0 && spStatus.Value != 2);
                        });
                }
            }
            if (Mandatory(o, fs))
            {
                mandatoryCheck = true;
            }
            if (mandatoryCheck)
            {
                // The entry's path is the context, a separator and the property name, the same
                // form the nested calls build.
                v.Add(new ValidationFieldCheck(context + StringTableLoader.GetString(17961) + p, true));
            }

        } while (false);
    }

    /// <summary>
    /// Two fixed field codes become mandatory from the object's state. The first applies only while
    /// the object has no key yet; the second applies when a certain other property has a value.
    /// Every other code returns false.
    /// </summary>
    private bool Mandatory(IOpportunityObject o, MxFieldSchema fo)
    {
        do
        {
            if (fo.Code.ID == StringTableLoader.GetString(16485))
            {
                if (!o.Key.HasValue)
                {
                    return true;
                }
            }
            if (fo.Code.ID == StringTableLoader.GetString(28058))
            {
                if (o.HasPropertyValue(StringTableLoader.GetString(28147)))
                {
                    return true;
                }
                break;
            }
        } while (false);
        return false;
    }

    #endregion

    #region Supporting methods -----

    /// <summary>
    /// Writes mxOpportunity: append inserts and otherwise updates, then salesProcessUpdate is
    /// applied, UDFs are saved if the evaluator found any, and unified note logging is closed. It
    /// expects mxOpportunity to be set and salesProcessUpdate to be non-null, which means Reset and
    /// then a build or load must come first.
    /// </summary>
    protected void PersistOpportunity(bool append, PartnerFieldEvaluator eval, IOpportunityObject oe)
    {
        Valraria.Data.Opportunity mxo = mxOpportunity;
        mxo.UnifiedNoteLogging = true;

        do
        {
            if (append)
            {
                try
                {
                    string salesProcess = null;
                    string salesStage = null;

                    // A stage is passed to Insert only when Fill found one and ApplyStage is still
                    // set; otherwise both keys stay null.
                    if (salesProcessUpdate.StageFound
                        && salesProcessUpdate.ApplyStage)
                    {
                        using (Valraria.Data.SalesProcessAccess spAccess
                            = accessContext.ValrariaData.CreateSalesProcessAccess(
                                accessContext.LoginString))
                        {
                            salesProcess = salesProcessUpdate.SalesProcessKey;
                            bool alreadyExistInAddedSalesProcess; // Not used

                            salesStage = MakeSalesStageKey(salesProcess,
                                salesProcessUpdate.SalesStageKey, spAccess,
                                out alreadyExistInAddedSalesProcess);
                        }
                    }

                    // contactCache stays null when no contact keys were applied; otherwise it is
                    // passed to Insert and each key is then linked as a partner.
                    OpportunityAccessor.Insert(mxo, "", "", contactCache, salesProcess, salesStage);

                    if (contactCache != null)
                    {
                        foreach (string k in contactCache)
                        {
                            OpportunityAccessor.AddPartnerLink(mxo, k, false, "");
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new DataLayerException(
                        ErrorCode.CreateFailValrariaDataLayer,
                        oe.Schema, e);
                }
            }
            else
            {
                try
                {
                    OpportunityAccessor.Update(mxo);

                    // With StageFound set, the request can change the process, clear it, or only
                    // move the stage.
                    if (salesProcessUpdate.StageFound)
                    {
                        using (Valraria.Data.SalesProcessAccess spAccess
                            = accessContext.ValrariaData.CreateSalesProcessAccess(
                                accessContext.LoginString))
                        {
                            string currentProcess = mxo.SalesProcessKey.Value;
                            Valraria.Data.SalesProcess spEntity = null;
                            string originalProcess = null;

                            if (!string.IsNullOrEmpty(currentProcess))
                            {
                                spEntity = spAccess.ReadSalesProcessByKey(currentProcess);
                                if (spEntity != null)
                                {
                                    originalProcess = spEntity.OriginalProcessKey;
                                }
                            }

                            // No process is requested: if the current process record has an
                            // OriginalProcessKey, UpdateSalesProcess gets empty keys; otherwise
                            // nothing changes.
                            if (string.IsNullOrEmpty(salesProcessUpdate.SalesProcessKey))
                            {
                                if (!string.IsNullOrEmpty(originalProcess))
                                {
                                    OpportunityAccessor.UpdateSalesProcess(mxo, "", "");
                                }
                            }
                            else if (salesProcessUpdate.ApplyStage
                                && !string.IsNullOrEmpty(salesProcessUpdate.SalesStageKey))
                            {
                                bool current;

                                // A different process, or a changed process with no original
                                // stage, sets process and stage together, looking the stage up in
                                // the requested process. Example: original "P1" with requested
                                // "P2" takes this path.
                                if (originalProcess != salesProcessUpdate.SalesProcessKey
                                    || (salesProcessUpdate.ProcessChanged
                                        && string.IsNullOrEmpty(salesProcessUpdate.OriginalStageKey)))
                                {
                                    string salesStage = MakeSalesStageKey(salesProcessUpdate.SalesProcessKey,
                                        salesProcessUpdate.SalesStageKey, spAccess, out current);
                                    OpportunityAccessor.UpdateSalesProcess(mxo, salesProcessUpdate.SalesProcessKey, salesStage);
                                }
                                else
                                {
                                    // Same process: the stage is looked up in the current process
                                    // and is written only if it is not already current.
                                    string salesStage = MakeSalesStageKey(currentProcess,
                                        salesProcessUpdate.SalesStageKey, spAccess, out current);
                                    if (!current)
                                    {
                                        OpportunityAccessor.UpdateSalesStage(mxo, salesStage);
                                    }
                                }
                            }
                        }
                    }
                    else if (salesProcessUpdate.ApplyStage)
                    {
                        using (Valraria.Data.SalesProcessAccess spAccess
                            = accessContext.ValrariaData.CreateSalesProcessAccess(
                                accessContext.LoginString))
                        {
                            string currentProcess = mxo.SalesProcessKey.Value;

                            if (!string.IsNullOrEmpty(currentProcess))
                            {
                                bool current;
                                string salesStage = MakeSalesStageKey(currentProcess,
                                    salesProcessUpdate.SalesStageKey, spAccess, out current);
                                if (!current)
                                {
                                    OpportunityAccessor.UpdateSalesStage(mxo, salesStage);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // If the record's key parses as an opportunity key, the failure is reported as
                    // a data-layer update error; otherwise it is reported as an invalid key.
                    if (oe.Schema[StringTableLoader.GetString(16533)].CreateObject<OpportunityKey>().TryParse(mxo.Key))
                    {
                        throw new DataLayerException(
                            ErrorCode.UpdateFailValrariaDataLayer,
                            oe.Schema, e);
                    }
                    throw new InvalidKeyException(oe.Schema, mxo.Key);
                }
            }

            // UDF values are saved only when the evaluator found UDFs on the object.
            if (eval.HasUdfs)
            {
                SaveChanges(mxOpportunity.Key, mxOpportunity);
            }
        } while (false);

        #region Unified Notes handling

        try
        {
            // 0 is passed for an insert and 1 for an update. Any exception here is swallowed, so
            // the method returns normally after a successful write.
            OpportunityAccessor.FinishUnifiedNoteLogging(mxOpportunity, append ? 0 : 1, oe.Schema.AContext.DateTimeContext.Now);
        }
        catch { }

        #endregion
    }

    /// <summary>
    /// Reads the record with key k into mxOpportunity and returns false if none is found. With an
    /// evaluator that has UDFs, the full read includes those option lists; with partners, it also
    /// fills partnerCache. A null evaluator reads only the base record. Read failures become
    /// DataLayerException.
    /// </summary>
    protected bool LoadOpportunity(string k, PartnerFieldEvaluator sx, IOpportunityObject oe)
    {
        string primitive = Valraria.Data.MxSearchString.MakeKEY(k);

        do
        {
            Valraria.Data.OpportunityList ol;

            try
            {
                if (sx != null && sx.HasUdfs)
                {
                    ol = OpportunityAccessor.ReadListFull(primitive, sx.Udfs, 0);
                }
                else
                {
                    ol = OpportunityAccessor.ReadList(primitive);
                }
            }
            catch (Exception e)
            {
                throw new DataLayerException(
                    ErrorCode.ReadFailValrariaDataLayer, oe.Schema, e);
            }

            if (ol == null) { return false; }
            // An empty list counts as not found; if several records come back, only the first is
            // used.
            if (ol.Count < 1) { return false; }

            mxOpportunity = ol[0];
        }
        while (false);

        try
        {
            if (sx != null && sx.HasPartner)
            {
                partnerCache = new List<string>();

                // ReadPartnerList fills xContacts by reference, but only the keys of the returned
                // entries are kept.
                Hashtable xContacts = new Hashtable();

                foreach (Valraria.Data.AbEntry entry in OpportunityAccessor.ReadPartnerList(mxOpportunity, ref xContacts))
                {
                    partnerCache.Add(entry.Key);
                }
            }
        }
        catch (Exception e)
        {
            throw new DataLayerException(
                ErrorCode.ReadFailValrariaDataLayer, oe.Schema, e);
        }

        return true;
    }

    /// <summary>
    /// Re-reads the record by mxOpportunity's key and copies its scoped fields back into objGet. If
    /// the record cannot be found, objGet is left unchanged and no error is raised.
    /// </summary>
    protected void ReloadOpportunity(IOpportunityObject objGet, IScope scope, PartnerFieldEvaluator eval)
    {
        do
        {
            bool found = this.LoadOpportunity(mxOpportunity.Key, eval, objGet);

            if (!found)
            {
                break;
            }

            objGet.Key.TryParse(mxOpportunity.Key);

            ApplyScopedFields(mxOpportunity, scope, objGet);
        }
        while (false);

    }

    /// <summary>
    /// Adds to contactCache each entity key that converts to an AbEntryKey with a value; other
    /// kinds of key and empty keys are skipped. The cache is created on first use and is then added
    /// to, not replaced.
    /// </summary>
    protected override void OnEntityKeyEnum2Applied(MxEntityKeyEnum2 vkc)
    {
        if (contactCache == null) { contactCache = new List<string>(); }

        foreach (MxEntityKey mxEntityKey in vkc)
        {
            AbEntryKey ak;
            if (mxEntityKey.TryCreate<AbEntryKey>(out ak) && ak.HasValue)
            {
                contactCache.Add(ak.Value);
            }
        }
    }

    /// <summary>
    /// When partners were read, pks is replaced with those keys in partnerCache that parse as
    /// AbEntryKey. When the cache is null, pks is left as it is.
    /// </summary>
    protected override void OnEntityKeyEnum2Copied(MxEntityKeyEnum2 pks)
    {
        if (partnerCache == null) { return; }

        pks.Clear();

        foreach (string i in partnerCache)
        {
            AbEntryKey k = new AbEntryKey();
            if (k.TryParse(i))
            {
                pks.Add(k);
            }
        }
    }

    /// <summary>
    /// Looks in process np for the stage whose OpportunitySearchKey equals the search key built
    /// from setup key ss. It returns that stage's key and passes its Current flag out in cd. The
    /// result is null with cd false when np or ss is empty, there is no stage list or no stage
    /// matches; if several match, the last one wins.
    /// </summary>
    private string MakeSalesStageKey(string np, string ss, Valraria.Data.SalesProcessAccess spAccess, out bool cd)
    {
        string np0 = null;

        do
        {
            // cd is set before any break, so the out parameter has a value on every path.
            cd = false;

            if (string.IsNullOrEmpty(np)) { break; }
            if (string.IsNullOrEmpty(ss)) { break; }

            Valraria.Data.SalesProcessStageList spStages = spAccess.ReadSalesProcessStages(np);

            if (spStages == null) { break; }

            SalesStageSetupKey ssKeySetup = new SalesStageSetupKey();
            ssKeySetup.Assign(ss);

            string key = string.Format(StringTableLoader.GetString(32793), ssKeySetup.Id, ssKeySetup.Number);

            foreach (Valraria.Data.SalesProcessStage spEntry in (System.Collections.CollectionBase)spStages)
            {
                if (spEntry.OpportunitySearchKey == key)
                {
                    np0 = spEntry.Key;
                    cd = spEntry.Current;
                }
            }

        } while (false);

        return np0;
    }

    /// <summary>
    /// Clears the per-call state. Callers run it before Fill or LoadOpportunity so that nothing
    /// from an earlier operation carries into the next one.
    /// </summary>
    private void Reset()
    {
        mxOpportunity = null;
        salesProcessUpdate = new SalesProcessUpdateModel();
        contactCache = null;
        partnerCache = null;
    }

    #endregion
}
