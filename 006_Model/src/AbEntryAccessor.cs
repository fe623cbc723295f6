/*
 * Creates, reads, updates, deletes and validates address-book entries by moving values between
 * model objects (IAbEntryObject) and data-layer records (AbEntry). Create and Update open an
 * operation and clear per-call state with ResetState. They then build or load CurrentEntry, copy
 * the object's scoped fields into it with CopyFieldsFromObject, and write it with SaveEntry.
 * During the copy, account managers, rights, address and partner keys are staged in instance
 * fields, and SaveEntry applies them afterwards, so these steps must run in that order on one
 * instance. The address and entity-rights accessors are created on first use and released in
 * Dispose.
 */
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Mandatory;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal class AbEntryAccessor : AbEntryLoader, IAbEntryAccess
{
	/// <summary>
	/// Record being created or updated. LoadEntry or LoadExistingEntry sets it; the copy and save
	/// steps read and change it.
	/// </summary>
	protected AbEntry CurrentEntry;
	/// <summary>
	/// Account managers stored on an existing entry. LoadExistingEntry reads them only when the
	/// evaluator finds an account-manager field in the scope.
	/// </summary>
	private List<string> AccountManagers;
	/// <summary>
	/// Staged account managers. On create they are seeded from the user's default entry;
	/// CopyFieldsFromObject passes them by ref to SaveAccountManagers; SaveEntry writes them.
	/// </summary>
	private List<string> tempAccountManagers;
	/// <summary>
	/// Rights as stored for the entry loaded by LoadExistingEntry.
	/// </summary>
	private EntityRights SecurityRights;
	/// <summary>
	/// Rights that SaveEntry writes. They come from the default entry, from CopyAccessRights, or
	/// are copied from SecurityRights when the object has no rights value.
	/// </summary>
	private EntityRights ModifiedRights;
	/// <summary>
	/// Address value staged by CopyFieldsFromObject and applied only in SaveEntry.
	/// </summary>
	private IAddressObject Address;
	/// <summary>
	/// Partner link stored on the existing entry. SaveEntry compares it with NewPartnerKey.
	/// </summary>
	private AbEntryKey PartnerKey;
	/// <summary>
	/// Partner key taken from the object. When it stays null, SaveEntry leaves partner links alone.
	/// </summary>
	private AbEntryKey NewPartnerKey;
	protected AddressAccess addressAccessor;
	protected EntityRightsAccess entityRightsAccessor;

	/// <summary>
	/// The optional callback receives the instance after base construction.
	/// </summary>
	public AbEntryAccessor(AccessContext c, Action<IAbEntryAccess> d = null) : base(c)
	{
		d?.Invoke(this);
	}

	#region IAccess methods
	public Boolean Create(IAbEntryObject o, AbEntryAccessOptions opt)
	{
		IAbEntryObject eo = o;
		Boolean result = default(Boolean);

		using (OpenOperation())
		{
			String entryType = null;
			String parentKey = null;

			ResetState();

			// With CreateWithKey the caller's key is kept. An empty Id, or a Number of 60000 or
			// more, is rejected before anything is loaded.
			if (opt.CreateWithKey)
			{
				if (String.IsNullOrEmpty(eo.Key.Id))
					throw new InvalidKeyException(eo.Schema, null);
				else if (eo.Key.Number >= 60000)
					throw new InvalidKeyException(eo.Schema, null);

				// A positive number selects the type string 16762 and needs a parent key. The
				// parent key is the object's 16529 property or, if unset, a key with the same Id
				// and number 0. For example, key Id "X" number 5 with no 16529 value gives parent
				// key ("X", 0).
				if (eo.Key.Number > 0)
				{
					entryType = StringTableLoader.GetString(16762);
					parentKey = ((IHasPropertyValue)eo).HasPropertyValue(StringTableLoader.GetString(16529))
						? ((IMultiValue)eo).Property<AbEntryKey>(StringTableLoader.GetString(16529)).Value
						: eo.Schema[StringTableLoader.GetString(16533)].CreateObject<AbEntryKey>(ek => ek.Assign(eo.Key.Id, 0)).Value;
				}
				else
					entryType = ((IMultiValue)eo).Property<IStringValue>(StringTableLoader.GetString(16571)).Value;
			}
			else
			{
				// Without a caller key, the type comes from property 16571 when present. A 16529
				// property supplies the parent key and makes 16762 the type if none was given.
				if (eo.Contains(StringTableLoader.GetString(16571)))
					entryType = ((IMultiValue)eo).Property<IStringValue>(StringTableLoader.GetString(16571)).Value;

				if (eo.Contains(StringTableLoader.GetString(16529)))
				{
					entryType = entryType ?? StringTableLoader.GetString(16762);
					parentKey = ((IMultiValue)eo).Property<AbEntryKey>(StringTableLoader.GetString(16529)).Value;
				}
			}

			// The create right is checked before any default entry is read.
			if (!abEntrySecHandler.CanCreate())
				throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, eo.Schema);

			LoadEntry(entryType, parentKey, opt.IgnoreDefault, eo);

			// The evaluator collects the UDF option-list ids that the object's scope uses.
			var evaluator = new AbEntryUdfEvaluator(eo.Schema);
			evaluator.Evaluate(eo);

			// Merges default-entry UDF fields with the object's own. A default whose option-list
			// id the object already uses is dropped, so the object's value wins; any other id is
			// added to the evaluator's set. For example, object ids {3} and defaults {3,7} keep
			// only default 7, and the set becomes {3,7}. The loop enumerates a ConvertAll copy, so
			// RemoveAll does not disturb it.
			if (InsertFields != null && InsertFields.Count > 0)
				foreach (int optionListId in InsertFields.ConvertAll(e => e.OptionListId))
					if (evaluator.Udfs.Contains(optionListId))
						InsertFields.RemoveAll(e => e.OptionListId == optionListId);
					else
						evaluator.Udfs.Add(optionListId);

			// LoadEntry built a new record, so the caller's key is applied after it.
			if (opt.CreateWithKey)
				CurrentEntry.ResetKey(eo.Key.Value);

			// The object is its own scope here, so every property in its scope is copied.
			CopyFieldsFromObject(eo, eo);
			SaveEntry(true, opt, eo);
			OnAfterSave();
		}

		// Runs after the operation is closed. With ReadAfterSave, the object is reloaded for the
		// same property set through a CloneScope; otherwise only the new key is parsed back into
		// it.
		if (opt.ReadAfterSave)
		{
			IScope scope = new CloneScope(eo, eo.Schema);
			TryLoadEntry(ref eo, CurrentEntry.Key, eo.Schema, scope);
		}
		else
			eo.Key.TryParse(CurrentEntry.Key);

		return result;
	}

	public IAbEntryObject Read(AbEntrySchema sch, IScope scope, AbEntryKey key)
	{
		IAbEntryObject eo = null;
		// Returns null when no entry matches the key.
		if (TryLoadEntry(ref eo, key.Value, sch, scope))
			return eo;
		else
			return null;
	}

	public Boolean Update(IAbEntryObject o, AbEntryAccessOptions opt)
	{
		IAbEntryObject eo = o;
		Boolean result = default;

		using (OpenOperation())
		{
			ResetState();

			// Loads the stored record with the UDFs the object's scope needs. It also captures
			// account managers, rights and partner link for SaveEntry to compare against.
			if (!LoadExistingEntry(eo.Key.Value, eo.Schema, eo))
				throw new ObjectNotFoundException(eo.Schema, eo.Key);

			// The update right is checked against the stored record's descriptor, not the incoming
			// object.
			var descriptor = CurrentEntry.GetSecDescriptor(accessContext);

			if (!abEntrySecHandler.CanUpdate(descriptor))
				throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, eo.Schema, eo.Key);

			CopyFieldsFromObject(eo, eo);
			SaveEntry(false, opt, eo);
			OnAfterSave();
		}

		if (opt.ReadAfterSave)
		{
			IScope scope = new CloneScope(eo, eo.Schema);
			TryLoadEntry(ref eo, eo.Key.Value, eo.Schema, scope);
		}

		return result;
	}

	public void Delete(IAbEntryObject o)
	{
		using (OpenOperation())
		{
			// The entry is looked up first so its security descriptor can decide whether deletion
			// is allowed; a missing entry is reported as not found.
			var entry = FindEntry(o.Key.Value, null, o.Schema);
			if (entry == null)
				throw new ObjectNotFoundException(o.Schema, o.Key);

			var descriptor = entry.GetSecDescriptor(accessContext);
			if (abEntrySecHandler.CanDelete(descriptor))
				try { EntryAccess.Delete(o.Key.Value); }
				catch (Exception x) { throw new DataLayerException(ErrorCode.DeleteFailValrariaDataLayer, o.Schema, x); }
			else
				throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema, o.Key);
		}
	}
	#endregion

	#region IValidateAccess methods
	public void Validate(IAbEntryObject o, ref List<ValidationFieldCheck> v)
	{
		// Any list passed in is replaced, so earlier checks are discarded.
		v = new List<ValidationFieldCheck>();

		String entryType = null;
		if (o.HasProperty(StringTableLoader.GetString(16571)))
			entryType = ((IMultiValue)o).Property<StringValue>(StringTableLoader.GetString(16571)).Value;

		AbEntry entry;
		// An empty record of the object's type is used only to ask UdfHelper which fields the
		// mandatory formulas need. A missing or unrecognised type falls back to Company.
		if (entryType == StringTableLoader.GetString(16762))
			entry = new Valraria.Data.Contact();
		else if (entryType == StringTableLoader.GetString(16759))
			entry = new Valraria.Data.Individual();
		else
			entry = new Valraria.Data.Company();

		String[] neededFields = UdfHelper.GetNeededFieldsForMandatoryCheck(entry);

		AbEntryFormulaFieldMap fieldMap = new AbEntryFormulaFieldMap();
		List<String> fieldValues = fieldMap.GetFieldValueList(neededFields, o);

		HashSet<String> mandatoryFields = new HashSet<String>();
		Dictionary<String, int> calculatedFields = UdfHelper.GetCalculatedMandatoryFields(entry, fieldValues.ToArray());

		MandatoryManager mandatory = accessContext.Mandatory;

		// Only a calculated value of 1 marks a field mandatory. Its name is formatted with string
		// 11362, and a failed format is ignored.
		foreach (String cr in calculatedFields.Keys)
		{
			if (calculatedFields[cr] == 1)
			{
				try
				{
					mandatoryFields.Add(String.Format(StringTableLoader.GetString(11362), cr));
				}
				catch
				{ }
			}
		}

		// Each top-level scoped path is checked, starting from the root prefix 25961.
		foreach (String path in o.GetScope())
			ValidateMandatoryFields(o, o.Schema, ref v, mandatory, entryType, StringTableLoader.GetString(25961), path, mandatoryFields);
	}

	/// <summary>
	/// Walks the schema recursively. A nested multi-value schema recurses into its own scope and
	/// extends the path prefix with separator 17961 and the property name. A leaf is reported as
	/// required when any one of three conditions holds.
	/// </summary>
	public void ValidateMandatoryFields(IAbEntryObject c, MxMultiValueSchema d, ref List<ValidationFieldCheck> e, MandatoryManager f, String g, String h, String i, HashSet<String> j)
	{
		if (d[i] is MxMultiValueSchema)
		{
			MxMultiValueSchema k = (MxMultiValueSchema)c.Schema[i];
			foreach (String l in c.GetPropertyScope(i).GetScope())
				ValidateMandatoryFields(c, k, ref e, f, g, h + StringTableLoader.GetString(17961) + i, l, j);
		}
		else
		{
			MxFieldSchema k = d[i];
			Boolean required = false;
			// Field ids beginning with prefix 30814 count only when their formatted name is in the
			// calculated mandatory set.
			if (k.Code.ID.IndexOf(StringTableLoader.GetString(30814)) == 0 && j.Contains(k.Code.ID))
				required = true;
			if ("" == f.GetRule(k, g))
				required = true;
			if (ShouldValidate(c, g, k))
				required = true;

			if (required)
				e.Add(new ValidationFieldCheck(h + StringTableLoader.GetString(17961) + i, true));
		}
	}

	/// <summary>
	/// True only for field 16529 on type 16762 when the object has no key yet, so a new entry of
	/// that type must supply that field.
	/// </summary>
	private Boolean ShouldValidate(IAbEntryObject c, String d, MxFieldSchema e)
	{
		Boolean f1 = e.Code.ID == StringTableLoader.GetString(16529);
		if (f1)
		{
			if (d == StringTableLoader.GetString(16762) && !c.Key.HasValue)
				return true;
		}
		return false;
	}
	#endregion

	/// <summary>
	/// Builds a new CurrentEntry of type c. Unless e (ignore defaults) is set, it first reads the
	/// current user's default entry and takes its rights, account managers and UDF fields. Type
	/// 16762 needs parent key d to resolve to an existing entry, otherwise InvalidKeyException is
	/// thrown. Every other path returns true.
	/// </summary>
	protected Boolean LoadEntry(String c, String d, Boolean e, IAbEntryObject f)
	{
		DefaultEntry l = null;
		List<MxField> ei = null;
		MxFieldSchema keySchema = f.Schema[StringTableLoader.GetString(16529)];

		if (!e)
		{
			// The default entry is keyed by the current user's id through UserIdSetter.
			try { l = EntryAccess.ReadDefaultEntry(f.Schema[StringTableLoader.GetString(17705)].CreateObject<UidKey>(UserIdSetter).Value); }
			catch (Exception m) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, f.Schema, StringTableLoader.GetString(50399), m); }

			if (l != null)
			{
				try { ModifiedRights = AEntityRights.Read(l.Key); }
				catch (Exception m) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, f.Schema, StringTableLoader.GetString(53694), m); }

				try { tempAccountManagers = EntryAccess.ReadAccountManagers(l.Key); }
				catch (Exception m) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, f.Schema, l.AccountManager.FieldName, m); }

				ei = ReadUdfFields(Valraria.Data.AbEntry.ToAbEntryKey(l.Key), c);
			}
		}

		if (c == StringTableLoader.GetString(16762))
		{
			if (d == null)
				throw new InvalidKeyException(keySchema, null);

			AbEntry t = FindEntry(d, null, f.Schema);
			if (t == null)
				throw new InvalidKeyException(keySchema, null);

			if (l != null)
				CurrentEntry = new Valraria.Data.Contact(t, l);
			else
				CurrentEntry = new Valraria.Data.Contact(d);
		}
		else if (c == StringTableLoader.GetString(16759))
		{
			if (l != null)
				CurrentEntry = new Valraria.Data.Individual(l);
			else
				CurrentEntry = new Valraria.Data.Individual();
		}
		else if (l != null)
			CurrentEntry = new Valraria.Data.Company(l);
		else
			CurrentEntry = new Valraria.Data.Company();

		// InsertFields is replaced only when defaults were read. With e set, whatever it held is
		// kept.
		if (ei != null)
			InsertFields = ei;

		return true;
	}

	/// <summary>
	/// Copies each scoped property into CurrentEntry by schema kind. Names that match 16533,
	/// properties with no schema and type code 16571 are skipped; key and type are set by Create.
	/// Code checks come before schema-type checks, so a code match wins over the type branch.
	/// </summary>
	protected void CopyFieldsFromObject(IAbEntryObject c, IScope d)
	{
		foreach (String m in d.GetScope())
		{
			if (ModelHelpers.CaselessSysEqual(m, StringTableLoader.GetString(16533)))
				continue;

			MxFieldSchema e = c.Schema[m];

			if (e == null || e.Code.Any(new String[] { StringTableLoader.GetString(16571) }))
				continue;
			else if (e.Code.Any(new String[] { StringTableLoader.GetString(11848) }))
			{
				// Account managers go into the staged list, not directly into the record.
				SaveAccountManagers(((IMultiValue)c).Property<UidKeyEnum>(m), CurrentEntry, ref tempAccountManagers);
			}
			else if (e is StringSchema)
			{
				CopyStringValue(((IMultiValue)c).Property<StringValue>(m), (MxString)CurrentEntry.FieldList[e.Code.MaxID]);
			}
			else if (e is StringEnumSchema)
			{
				CopyEnumFieldToTable(((IMultiValue)c).Property<StringEnumField>(m), (MxTable)CurrentEntry.FieldList[e.Code.MaxID]);
			}
			else if (e is DateTimeSchema)
			{
				CopyDateTimeToField(((IMultiValue)c).Property<DateTimeField>(m), (MxDateTime)CurrentEntry.FieldList[e.Code.MaxID]);
			}
			else if (e is KeySchema)
			{
				// Key fields with code 54704 become the staged partner key. Codes 53895 and 54595
				// are formatted into fixed fields 54675 and 11846. Any other key is written as
				// text to the field named by the code's MaxID.
				if (e.Code.Any(new String[] { StringTableLoader.GetString(54704) }))
				{
					CopyKey(((IMultiValue)c).Property<AbEntryKey>(m), ref NewPartnerKey);
				}
				else if (FieldCode.Equals(e.Code.ID, StringTableLoader.GetString(53895)))
				{
					FormatTerritoryKey(((IMultiValue)c).Property<TerritoryKey>(m), (MxString)CurrentEntry.FieldList[StringTableLoader.GetString(54675)]);
				}
				else if (FieldCode.Equals(e.Code.ID, StringTableLoader.GetString(54595)))
				{
					FormatAbEntryKey(((IMultiValue)c).Property<AbEntryKey>(m), (MxString)CurrentEntry.FieldList[StringTableLoader.GetString(11846)]);
				}
				else
					CopyKeyToString(((IMultiValue)c).Property<AbEntryKey>(m), (MxString)CurrentEntry.FieldList[e.Code.MaxID]);
			}
			else if (e is SecAccess2LvlSchema)
			{
				// Rights write into the record's owner and read-access fields and into
				// ModifiedRights.
				CopyAccessRights(((IMultiValue)c).Property<ISecAccess2Lvl>(m), CurrentEntry.Owner, CurrentEntry.ReadAccess);
			}
			else if (e is CurrencySchema)
			{
				CopyCurrencyToDouble(((IMultiValue)c).Property<ICurrency>(m), (MxDouble)CurrentEntry.FieldList[e.Code.MaxID]);
			}
			else if (e is NumericSchema)
			{
				CopyNumericToDouble((Valraria.Model.Numeric)((IMultiValue)c).Property<NumericField>(m), (MxDouble)CurrentEntry.FieldList[e.Code.MaxID]);
			}
			else if (e is AddressSchema)
			{
				// The address is held until SaveEntry, which decides whether to copy it, link an
				// existing record or create one.
				Address = ((IMultiValue)c).Property<AddressObject>(m);
			}
			else if (e is PhoneSchema)
			{
				// Maps the phone code to slot 1 to 4: 8978 to 1, 8985 to 2, 8992 to 3, 9007 to 4,
				// and anything else to slot 1.
				int dc;
				if (FieldCode.Equals(e.Code.ID, StringTableLoader.GetString(8978)))
				{
					dc = 1;
				}
				else if (FieldCode.Equals(e.Code.ID, StringTableLoader.GetString(8985)))
				{
					dc = 2;
				}
				else if (FieldCode.Equals(e.Code.ID, StringTableLoader.GetString(8992)))
				{
					dc = 3;
				}
				else if (FieldCode.Equals(e.Code.ID, StringTableLoader.GetString(9007)))
					dc = 4;
				else
					dc = 1;
				CopyPhoneField(((IMultiValue)c).Property<PhoneField>(m), dc, d.GetPropertyScope(m), CurrentEntry);

			}
			else if (e is PhoneEnumSchema)
				CopyPhoneFields(((IMultiValue)c).Property<PhoneEnumArray>(StringTableLoader.GetString(54779)), d.GetPropertyScope(StringTableLoader.GetString(54779)).GetPropertyScope(StringTableLoader.GetString(30915)), CurrentEntry);
			else if (e is EmailSchema)
			{
				// Email codes 11531, 11538 and 11545 map to slots 1 to 3; any other code uses slot
				// 1.
				int emailNumber;
				if (FieldCode.Equals(e.Code.ID, StringTableLoader.GetString(11531)))
				{
					emailNumber = 1;
				}
				else if (FieldCode.Equals(e.Code.ID, StringTableLoader.GetString(11538)))
				{
					emailNumber = 2;
				}
				else if (FieldCode.Equals(e.Code.ID, StringTableLoader.GetString(11545)))
					emailNumber = 3;
				else
					emailNumber = 1;
				LoadEmailField(((IMultiValue)c).Property<EmailField>(m), emailNumber, d.GetPropertyScope(m), CurrentEntry);
			}
			else if (e is EmailEnumSchema)
				LoadEmailFields(((IMultiValue)c).Property<EmailEnumField>(StringTableLoader.GetString(54658)), d.GetPropertyScope(StringTableLoader.GetString(54658)).GetPropertyScope(StringTableLoader.GetString(30915)), CurrentEntry);
			else if (e is TerritoryStatusSchema)
			{
				CopyIntegerValue(((IMultiValue)c).Property<RefIntegerField>(m), (MxInteger)CurrentEntry.FieldList[e.Code.MaxID]);
			}
			else if (e is BooleanSchema)
			{
				CopyBooleanToField(((IMultiValue)c).Property<BooleanFieldValue>(m), (MxInteger)CurrentEntry.FieldList[e.Code.MaxID]);
			}
			else if (e is AbEntrySchema)
			{
				// A nested entry is used only with code 54715, and then only its key, as the
				// partner key.
				if (!e.Code.Any(new String[] { StringTableLoader.GetString(54715) }))
					continue;
				else
					CopyKey(((IMultiValue)c).Property<AbEntryObject>(m).Key, ref NewPartnerKey);
			}
		}
	}

	/// <summary>
	/// Maps each string sub-field to a record field whose name is formatted with slot d. For
	/// example, slot 2 with sub-field 18395 targets the field named by format 36134 with 2. Boolean
	/// and other schema kinds are skipped; an unknown string sub-field throws
	/// MxNotImplementedException.
	/// </summary>
	protected void CopyPhoneField(IPhoneField c, Int32 d, IScope e, AbEntry f)
	{
		foreach (String g in e.GetScope())
		{
			MxFieldSchema h = c.Schema[g];
			switch (h)
			{
				case BooleanSchema _: break;
				case StringSchema _:
					String i;
					if (g == StringTableLoader.GetString(18395))
						i = String.Format(StringTableLoader.GetString(36134), d);
					else if (g == StringTableLoader.GetString(28560))
						i = String.Format(StringTableLoader.GetString(36146), d);
					else if (g == StringTableLoader.GetString(9014))
						i = String.Format(StringTableLoader.GetString(36155), d);
					else
						throw new MxNotImplementedException(c.Schema, g);

					CopyStringValue(((IMultiValue)c).Property<StringValue>(g), f.FieldList[i] as MxString);
					break;
			}
		}
	}

	protected void CopyPhoneFields(PhoneEnumArray c, IScope d, AbEntry e)
	{
		// Copies array indexes 0 to 3 into slots 1 to 4.
		for (Int32 counter1 = 0; counter1 < 4; ++counter1)
			CopyPhoneField(c[counter1], counter1 + 1, d, e);
	}

	protected void CopyKey(AbEntryKey c, ref AbEntryKey d)
	{
		// Stores the reference itself, so later changes to the model key are seen through it.
		d = c;
	}

	protected void CopyAccessRights(ISecAccess2Lvl c, MxString d, MxString e)
	{
		if (c.HasValue)
		{
			// When stored rights have members but none are staged yet, a new EntityRights is
			// created so the write calls have a target.
			if (SecurityRights != null && ModifiedRights == null)
			{
				if (SecurityRights.FullAccessMembers.Count > 0 || SecurityRights.ReadAccessMembers.Count > 0)
					ModifiedRights = new EntityRights();
			}

			WriteFullAccessRights(((IMultiValue)c).Property<SecAccessList>(StringTableLoader.GetString(53344)), d, ref ModifiedRights);
			WriteReadAccessRights(((IMultiValue)c).Property<SecAccessList>(StringTableLoader.GetString(54899)), e, ref ModifiedRights);
		}
		else
		{
			// With no rights value on the object, the stored rights are carried over unchanged.
			ModifiedRights = SecurityRights;
		}
	}

	/// <summary>
	/// Collects UDF fields from two definition lists and keeps those that apply to entry type d,
	/// have a field and are not formula-style. The first list also excludes data type 6. Any
	/// failure while reading either list is wrapped in one DataLayerException.
	/// </summary>
	protected List<MxField> ReadUdfFields(String c, String d)
	{
		List<MxField> result = new List<MxField>();

		UdfDefinitionList ax = null;
		UdfDefinitionList ar = null;
		try
		{
			ax = UdfHelper.ReadUdfDefinitionAndUdfList(c, false);
			ar = ((UdfAccess)ASysUdf).ReadUdfDefinitionAndUdfList(c, false);
		}
		catch (Exception x)
		{
			throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, StringTableLoader.GetString(36091), x);
		}


		foreach (UdfDefinition t in ax)
		{
			if (UdfDefinitionAppliesToType(t, d) && t.Field != null && !t.FormulaStyle && t.DataType != 6)
				result.Add(t.Field);
		}

		foreach (UdfDefinition t in ar)
		{
			if (UdfDefinitionAppliesToType(t, d) && t.Field != null && !t.FormulaStyle)
				result.Add(t.Field);
		}

		return result;
	}

	/// <summary>
	/// Types 16762 and 16759 use their own checks; every other type uses the Company rule.
	/// </summary>
	private Boolean UdfDefinitionAppliesToType(UdfDefinition c, String d)
	{
		if (d == StringTableLoader.GetString(16762))
		{
			if (!Valraria.Data.AbEntryAccess.UdfDefinitionAppliesToContact(c))
				return false;
		}
		else if (d == StringTableLoader.GetString(16759))
		{
			if (!Valraria.Data.AbEntryAccess.UdfDefinitionAppliesToIndividual(c))
				return false;
		}
		else
		{
			if (!Valraria.Data.AbEntryAccess.UdfDefinitionAppliesToCompany(c))
				return false;
		}

		return true;
	}

	/// <summary>
	/// Clears all staged data so nothing from an earlier call on this instance is saved by the next
	/// one.
	/// </summary>
	protected void ResetState()
	{
		CurrentEntry = null;
		AccountManagers = tempAccountManagers = null;
		SecurityRights = ModifiedRights = null;
		Address = null;
		PartnerKey = NewPartnerKey = null;
	}

	protected void OnAfterSave()
	{
	}

	/// <summary>
	/// Looks up an entry by key through a KEY search string. A non-null d reads those extra fields
	/// as well. Returns the first match, or null when nothing matches.
	/// </summary>
	protected AbEntry FindEntry(String c, ArrayList d, AbEntrySchema e)
	{
		String searchString = Valraria.Data.MxSearchString.MakeKEY(c);

		AbEntryList ss;
		try
		{
			ss = EntryAccess.ReadList(searchString, MaSearchViewOption.FullInfo);
		}
		catch (Exception x)
		{
			throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, e, x);
		}

		try
		{
			if (d != null)
				ss = EntryAccess.ReadListFull(searchString, d, MaSearchViewOption.FullInfo);
			else
				ss = EntryAccess.ReadList(searchString, MaSearchViewOption.FullInfo);
		}
		catch (Exception x)
		{
			throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, e, x);
		}

		if (ss == null)
			return null;
		else if (ss.Count < 1)
			return null;
		else
			return ss[0];
	}

	/// <summary>
	/// Evaluates the scope to decide what else to read: the UDF fields, account managers, rights
	/// and partner key. Returns false when the key matches nothing; every read failure is wrapped
	/// in DataLayerException.
	/// </summary>
	protected Boolean LoadExistingEntry(String c, AbEntrySchema d, IScope e)
	{
		AbEntryUdfEvaluator ft = new AbEntryUdfEvaluator(d);
		ft.Evaluate(e);

		String searchString = Valraria.Data.MxSearchString.MakeKEY(c);

		AbEntryList ss;
		try
		{
			if (ft.HasUdfs)
				ss = EntryAccess.ReadListFull(searchString, ft.Udfs, MaSearchViewOption.FullInfo);
			else
				ss = EntryAccess.ReadList(searchString, MaSearchViewOption.FullInfo);
		}
		catch (Exception x)
		{
			throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, d, x);
		}

		if (ss == null)
			return false;

		if (ss.Count < 1)
			return false;

		CurrentEntry = ss[0];
		AccountManagers = tempAccountManagers = null;
		if (ft.HasAccountManager)
		{
			try { AccountManagers = EntryAccess.ReadAccountManagers(c); }
			catch (Exception x) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, d, d[StringTableLoader.GetString(11848)].Label, x); }
		}

		SecurityRights = ModifiedRights = null;
		if (ft.HasSecurity)
		{
			try { SecurityRights = AEntityRights.Read(c); }
			catch (Exception x) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, d, StringTableLoader.GetString(53694), x); }
		}

		PartnerKey = NewPartnerKey = null;
		if (ft.HasPartner)
		{
			// PartnerKey holds the stored link so SaveEntry can tell whether the object added,
			// removed or changed it.
			PartnerKey = d[StringTableLoader.GetString(16533)].CreateObject<AbEntryKey>();
			LoadPartnerKey(CurrentEntry.Key, PartnerKey);
		}

		return true;
	}

	/// <summary>
	/// Writes CurrentEntry. c chooses insert (true) or update (false). k carries the address key to
	/// link; null is passed as "".
	/// </summary>
	protected Boolean SaveEntry(Boolean c, AbEntryAccessOptions d, IAbEntryObject e)
	{
		Boolean result = false;
		Boolean createAddress = false;
		String k = null;

		if (c)
		{
			// A new address for a Contact needs the address create right, and k starts as string
			// 35990.
			if (d.CreateNewAddress && CurrentEntry is Valraria.Data.Contact)
			{
				if (!SecHandlerAddress.CanCreate())
					throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, Address.Schema);

				createAddress = true;
				k = StringTableLoader.GetString(35990);
			}

			if (Address != null)
			{
				// A Contact with an address key is linked to that existing address record. Any
				// other address is copied into the entry's current address.
				if ((CurrentEntry is Valraria.Data.Contact) && Address.Key.HasValue)
				{
					AddressList ts = null;
					try { ts = AAddress.ReadList(Valraria.Data.MxSearchString.MakeKEY(Address.Key.Value)); }
					catch (Exception x) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, Address.Schema, x); }

					if (ts == null || ts.Count < 1)
						throw new ObjectNotFoundException(Address.Schema, Address.Key);

					CurrentEntry.CurrentAddress = ts[0];
					k = ts[0].Key;
				}
				else
				{
					CopyAddressToData(Address, CurrentEntry.CurrentAddress);
				}
			}

			try
			{
				// Staged rights are passed only when either member list has more than one member;
				// otherwise null is passed.
				if (ModifiedRights != null && (ModifiedRights.ReadAccessMembers.Count > 1 || ModifiedRights.FullAccessMembers.Count > 1))
				{
					EntryAccess.Insert(CurrentEntry, k ?? "", ModifiedRights);
				}
				else
				{
					EntryAccess.Insert(CurrentEntry, k ?? "", null);
				}
			}
			catch (Exception x)
			{
				throw new DataLayerException(ErrorCode.CreateFailValrariaDataLayer, e.Schema, x);
			}
		}
		else
		{
			// Update does not accept CreateNewAddress.
			if (d.CreateNewAddress)
				throw new MxAbEntryAddressException();

			if (Address != null)
			{
				String aq = CurrentEntry.CurrentAddress.Key;

				// A different address key switches the entry to another address. A number below
				// 60000 is treated as an entry key: that entry must exist, and the caller needs
				// the update right on it. Its current address is used when it has the same key,
				// otherwise the address is read directly. Keys of 60000 or more are read as
				// addresses.
				if (Address.Key.HasValue && aq != Address.Key.Value)
				{
					AbEntry bb = null;
					Valraria.Data.Address cf;

					if (Address.Key.Number < 60000)
					{
						AbEntryKey bc = e.Schema[StringTableLoader.GetString(16533)].CreateObject<AbEntryKey>();
						bc.Assign(Address.Key.Id, Address.Key.Number);
						bb = FindEntry(bc.Value, null, e.Schema);

						// A missing entry is reported as not found before its rights are checked.
						if (bb == null)
							throw new ObjectNotFoundException(Address.Schema, Address.Key);

						if (!abEntrySecHandler.CanUpdate(bb.GetSecDescriptor(accessContext)))
							throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, Address.Schema, Address.Key);

						if (bb != null && bb.CurrentAddress.Key != Address.Key.Value)
						{
							AddressList ts = null;
							try { ts = AAddress.ReadList(Valraria.Data.MxSearchString.MakeKEY(Address.Key.Value)); }
							catch (Exception x) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, Address.Schema, x); }

							if (ts == null || ts.Count < 1)
								throw new ObjectNotFoundException(Address.Schema, Address.Key);

							cf = ts[0];
						}
						else
						{
							cf = bb.CurrentAddress;
						}
					}
					else
					{
						AddressList ts = null;
						try { ts = AAddress.ReadList(Valraria.Data.MxSearchString.MakeKEY(Address.Key.Value)); }
						catch (Exception x) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, Address.Schema, x); }

						if (ts == null || ts.Count < 1)
							throw new ObjectNotFoundException(Address.Schema, Address.Key);

						cf = ts[0];
					}

					CopyAddressToData(Address, cf);
					CurrentEntry.CurrentAddress = cf;
					k = CurrentEntry.CurrentAddress.Key;
				}
				else
				{
					CopyAddressToData(Address, CurrentEntry.CurrentAddress);
				}
			}

			try { EntryAccess.Update(CurrentEntry, k ?? "", ModifiedRights); }
			catch (Exception x) { throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, e.Schema, x); }
		}

		// After an insert with CreateNewAddress, an address owned by the new entry is created. It
		// gets description 35994 when blank, then the entry is updated to point at it, and its key
		// is written back to the model address.
		if (createAddress && Address != null)
		{
			Valraria.Data.Address aa = new Valraria.Data.Address(CurrentEntry.Key);
			CopyAddressToData(Address, aa);

			if (String.IsNullOrEmpty(aa.Description.Value))
				aa.Description.Value = StringTableLoader.GetString(35994);

			try { AAddress.Insert(aa); }
			catch (Exception x) { throw new DataLayerException(ErrorCode.CreateFailValrariaDataLayer, Address.Schema, x); }

			CurrentEntry.CurrentAddress = aa;
			try { EntryAccess.Update(CurrentEntry, aa.Key, null); }
			catch (Exception x) { throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, e.Schema, x); }

			Address.Key.TryParse(aa.Key);
		}

		// Account managers are written when either list has more than one item. The staged list is
		// sent when it has more than one item, otherwise null.
		if (tempAccountManagers != null && tempAccountManagers.Count > 1 || AccountManagers != null && AccountManagers.Count > 1)
		{
			try { if (tempAccountManagers != null && tempAccountManagers.Count > 1) EntryAccess.UpdateAccountManagers(CurrentEntry, tempAccountManagers); else EntryAccess.UpdateAccountManagers(CurrentEntry, null); }
			catch (Exception x) { throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, e.Schema, e.Schema[StringTableLoader.GetString(11848)].Label, x); }
		}

		// Partner links: clearing a stored link deletes it, setting one where none existed adds
		// it, and a changed key adds a link with the flag set to true. An unchanged key does
		// nothing.
		if (NewPartnerKey != null)
		{
			if (!NewPartnerKey.HasValue && ModelHelpers.HasValue(PartnerKey))
				EntryAccess.DeletePartnerLink(CurrentEntry, PartnerKey.Value);
			else if (NewPartnerKey.HasValue && !ModelHelpers.HasValue(PartnerKey))
				EntryAccess.AddPartnerLink(CurrentEntry, NewPartnerKey.Value, false, "");
			else if (!NewPartnerKey.Equals(PartnerKey) && PartnerKey != null)
			{
				EntryAccess.AddPartnerLink(CurrentEntry, NewPartnerKey.Value, true, "");
			}
		}

		// Commits the pending changes for the entry's key.
		SaveChanges(CurrentEntry.Key, null);
		return result;
	}

	/// <summary>
	/// Releases the lazily created accessors before the base class disposes.
	/// </summary>
	protected override void Dispose(Boolean disposing)
	{
		if (disposing)
		{
			if (addressAccessor != null)
			{
				addressAccessor.Dispose();
				addressAccessor = null;
			}

			if (entityRightsAccessor != null)
			{
				entityRightsAccessor.Dispose();
				entityRightsAccessor = null;
			}
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// Creates the address accessor on first use with the context's login; Dispose releases it.
	/// </summary>
	protected AddressAccess AAddress
	{
		get
		{
			if (addressAccessor == null)
				addressAccessor = accessContext.ValrariaData.CreateAddressAccess(accessContext.LoginString);

			return addressAccessor;
		}
	}

	/// <summary>
	/// Creates the entity-rights accessor on first use; Dispose releases it.
	/// </summary>
	protected EntityRightsAccess AEntityRights
	{
		get
		{
			if (entityRightsAccessor == null)
				entityRightsAccessor = accessContext.ValrariaData.CreateEntityRightsAccess(accessContext.LoginString);

			return entityRightsAccessor;
		}
	}

	/// <summary>
	/// Sets the given key to the current user's id and returns the result of Assign.
	/// </summary>
	private Boolean UserIdSetter(UidKey c)
	{
		return c.Assign(accessContext.CurrentUserId);
	}
}
