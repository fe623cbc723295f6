/*
 * Rebuilds one opportunity change from a run of audit log records that share an operation id, key
 * and entity type. ShouldIgnoreRecord accepts the first record and later matching ones and hands
 * each to ReadRecord. ReadRecord takes the header from the first record and loads field values
 * from the record's new and original XML into the shared Changes map, either as plain fields or as
 * Udf fields. NextIndex then merges split fields (entity values, currency codes, AbEntry and
 * contact keys) according to the operation type and reports how many changes remain. The schema
 * overrides turn the stored Key and changes into anchors or opportunity objects for the created
 * and modified sides.
 */
using System.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access;

/// <summary>
/// State builds up across calls. KeyId, KeyNumber, Created, OperationType and the other header
/// values are set once, by the first record ReadRecord sees. Changes is the single map that every
/// Load helper and Merge method here reads and writes.
/// </summary>
internal class OpportunityAuditProcessor : AuditEntry
{
	/// <summary>
	/// Backing field for Key; written only through the protected setter.
	/// </summary>
	private OpportunityKey _key;
	/// <summary>
	/// Cache from sales team id to display name; null until the salesTeams property first fills it.
	/// </summary>
	private Dictionary<int, string> salesTeams_;
	/// <summary>
	/// Kept here so UdfAccess can reach the context's Udf definition access.
	/// </summary>
	protected IAccessContext accessContext;
	/// <summary>
	/// When true, NextIndex discards a change set made only of the two recheck fields.
	/// </summary>
	protected bool useDefaultKeys;

	#region Properties
	public OpportunityKey Key
	{
		get { return _key; }
		protected set { _key = value; }
	}
	#endregion

	#region Constructor
	/// <summary>
	/// The RecordOpportunityKey is stored as Key, which later anchors the created and modified
	/// sides and keys the opportunity objects built for them.
	/// </summary>
	public OpportunityAuditProcessor(IAccessContext context, RecordOpportunityKey head, bool defaultKeys) : base(context)
	{
		accessContext = context;
		Key = head;
		useDefaultKeys = defaultKeys;
	}
	#endregion

	#region Implementation
	/// <summary>
	/// Returns true when the record was taken into this entry, and reads it as a side effect.
	/// Before any record is read (Created is null), every record is accepted, whatever its source.
	/// After that, only records from the 20788 or 36298 data sources whose KeyId and KeyNumber both
	/// match are accepted; anything else returns false and is left unread.
	/// </summary>
	public override bool ShouldIgnoreRecord(AuditLogEntry head)
	{
		bool result = false;

		if (Created == null)
		{
			result = true;
		}
		else if (head.DataSource == StringTableLoader.GetString(20788) || head.DataSource == StringTableLoader.GetString(36298))
		{
			result = head.KeyId == KeyId && head.KeyNumber == KeyNumber;
		}

		if (result == true)
		{
			ReadRecord(head);
		}

		return result;
	}

	/// <summary>
	/// Merges one audit record into this entry. The first record sets the header fields. Each later
	/// record must share its OperationId, key and EntityType, or an AuditLogException is thrown, so
	/// records from different operations never mix. Field data then goes one of two ways by
	/// DataSource: the 20788 source carries XML field documents, the 36298 source carries a Udf
	/// value. Any other source contributes only the header checks.
	/// </summary>
	public override void ReadRecord(AuditLogEntry head)
	{
		if (Created == null)
		{
			KeyId = head.KeyId;
			KeyNumber = head.KeyNumber;
			Created = head.CreatedAt;
			Creator = head.Creator;
			Application = head.Application;
			OperationId = head.OperationId;
			OperationTag = head.OperationTag;
			// Only a 20788 record keeps its own operation type; a first record from any other
			// source sets the 59998 type.
			OperationType = head.DataSource == StringTableLoader.GetString(20788) ? head.OperationType : StringTableLoader.GetString(59998);
			Source = StringTableLoader.GetString(16650);
			EntityType = head.EntityType;
		}
		else
		{
			// The operation id is checked before the key, so a record differing in both reports
			// OperationIdProcessAuditLog.
			if (OperationId != head.OperationId)
				throw new AuditLogException(ErrorCode.OperationIdProcessAuditLog);
			else if (KeyId != head.KeyId || KeyNumber != head.KeyNumber || EntityType != head.EntityType)
				throw new AuditLogException(ErrorCode.DataKeyProcessAuditLog);
			else if (head.DataSource == StringTableLoader.GetString(20788))
			{
				// A later 20788 record can switch the type to 36342 or 24716 but never back to
				// 59998; when both appear, the last one read wins.
				if (head.OperationType == StringTableLoader.GetString(36342) || head.OperationType == StringTableLoader.GetString(24716))
					OperationType = head.OperationType;
			}
		}

		string source = head.DataSource;
		if (source == StringTableLoader.GetString(20788))
		{
			// NewData is applied first as the new side with mirror on. OriginalData is then
			// applied as the Org side, with mirror passed true only when the record has no
			// NewData. In each case the first child node of the document holds the field elements.
			if (head.NewData != null)
			{
				ApplyXmlFields(head.NewData.ChildNodes[0], true, true);
			}
			if (head.OriginalData != null)
			{
				ApplyXmlFields(head.OriginalData.ChildNodes[0], false, head.NewData == null);
			}
			return;
		}

		if (source != StringTableLoader.GetString(36298))
			return;

		// The Udf id is parsed from the record with Convert.ToInt32; when no value is found the
		// default null comes back and the record is rejected as MalformedUdfAuditLog.
		int? udfId = SelectParsed<int?>(head, StringTableLoader.GetString(35864), text => Convert.ToInt32(text), null);
		if (!udfId.HasValue)
			throw new AuditLogException(ErrorCode.MalformedUdfAuditLog);

		UdfDefinitionRecord udf;
		// The three ids that ApplyUdfNode maps to fixed enum fields are read with 33248 as the
		// first argument; every other id uses 32768.
		if (udfId == 60025 || udfId == 60028 || udfId == 60045)
			udf = UdfAccess.ReadById(33248, udfId.Value);
		else
			udf = UdfAccess.ReadById(32768, udfId.Value);

		// A definition that cannot be read (null) is skipped without error, leaving Changes
		// untouched.
		if (udf != null)
			ApplyUdfDocuments(udf, head.OperationType, head.OriginalData, head.NewData);
	}

	/// <summary>
	/// recordCount receives the number of raw entries before any merging; the return value is the
	/// number left after merging and RemoveUnchanged. Merges can both remove entries (AbEntry and
	/// contact parts) and add them (entity value, combined keys), so the two counts are not
	/// ordered.
	/// </summary>
	public override int NextIndex(ref int recordCount)
	{
		int recordCountHolder = Changes.Count;

		recordCount = recordCountHolder;

		// The merges edit Changes in place and run before RemoveUnchanged, so that step sees the
		// combined entries. Each merge branches on OperationType, so ReadRecord must have run at
		// least once beforehand.
		MergeEntityValues(ref Changes);
		MergeCurrencyCodes(ref Changes);
		MergeAbEntryKeys(ref Changes);
		MergeContactKeys(ref Changes);
		RemoveUnchanged(ref Changes, null);

		if (useDefaultKeys)
		{
			string[] rechecks = { StringTableLoader.GetString(17609), StringTableLoader.GetString(17606) };
			// Assuming the two recheck names differ, a union count of 2 means no other key
			// remains. For example, keys {17609} give union {17609, 17606} and are cleared, while
			// keys {17609, X} give 3 and are kept.
			if (Changes.Keys.Union(rechecks).Count() == 2)
			{
				Changes.Clear();
			}
		}

		return Changes.Count;
	}
	#endregion

	#region Aggregation methods

	/// <summary>
	/// Replaces the 36249 and 36259 part entries with one 16642 AbEntryKey entry. An insertion
	/// builds the key from the parts' New values, and a deletion builds it from their Org values.
	/// For both of these types, both parts must be present, because AsNew or AsOrg is called on the
	/// looked-up pairs. Dictionary.Add throws if 16642 already exists, so this runs once per map.
	/// </summary>
	protected void MergeAbEntryKeys(ref Dictionary<string, ValuePair<IValue>> _entries)
	{
		string operationType = OperationType;

		if (operationType == StringTableLoader.GetString(36342))
		{
			ValuePair<IValue> primaryAbEntry, primaryAbEntry2;
			ValuePair<IValue> auditRecord = new ValuePair<IValue>();
			_entries.TryGetValue(StringTableLoader.GetString(36249), out primaryAbEntry);
			_entries.TryGetValue(StringTableLoader.GetString(36259), out primaryAbEntry2);
			auditRecord.New = new AbEntryKey(primaryAbEntry.AsNew<StringValue>().Value, primaryAbEntry2.AsNew<IntegerValue>().Value);
			_entries.Add(StringTableLoader.GetString(16642), auditRecord);
			_entries.Remove(StringTableLoader.GetString(36249));
			_entries.Remove(StringTableLoader.GetString(36259));
		}
		else if (operationType == StringTableLoader.GetString(59998))
		{
			// For the 59998 type the two parts stay as separate entries.
			return;
		}
		else if (operationType == StringTableLoader.GetString(24716))
		{
			ValuePair<IValue> primaryAbEntry3, primaryAbEntry4;
			ValuePair<IValue> auditRecord2 = new ValuePair<IValue>();
			_entries.TryGetValue(StringTableLoader.GetString(36249), out primaryAbEntry3);
			_entries.TryGetValue(StringTableLoader.GetString(36259), out primaryAbEntry4);
			auditRecord2.Org = new AbEntryKey(primaryAbEntry3.AsOrg<StringValue>().Value, primaryAbEntry4.AsOrg<IntegerValue>().Value);
			_entries.Add(StringTableLoader.GetString(16642), auditRecord2);
			_entries.Remove(StringTableLoader.GetString(36249));
			_entries.Remove(StringTableLoader.GetString(36259));
		}
	}

	/// <summary>
	/// Replaces the 33614 string part and the 33629 integer part with one 16762 ContactKey entry,
	/// built according to the operation type. The raw parts are removed in every case that gets
	/// past the early return.
	/// </summary>
	protected void MergeContactKeys(ref Dictionary<string, ValuePair<IValue>> _entries)
	{
		ValuePair<IValue> primaryContact;
		ValuePair<IValue> primaryContact2;
		ValuePair<IValue> auditRecord = new ValuePair<IValue>();
		bool hasContact = _entries.TryGetValue(StringTableLoader.GetString(33614), out primaryContact);
		bool hasContact2 = _entries.TryGetValue(StringTableLoader.GetString(33629), out primaryContact2);

		string operationType = OperationType;

		if (operationType == StringTableLoader.GetString(36342))
		{
			// An insertion yields a contact key only when the string part has a non-empty new
			// value and the integer part exists.
			if (primaryContact != null && !string.IsNullOrEmpty(primaryContact.AsNew<StringValue>().Value) && primaryContact2 != null)
			{
				auditRecord.New = new ContactKey(primaryContact.AsNew<StringValue>().Value, primaryContact2.AsNew<IntegerValue>().Value);
				_entries.Add(StringTableLoader.GetString(16762), auditRecord);
			}
		}
		else if (operationType == StringTableLoader.GetString(59998))
		{
			if (primaryContact == null && primaryContact2 == null) return;

			// Only the integer part changed: the Org key uses both old parts, and the New key
			// keeps the old string with the new integer.
			if (primaryContact != null && primaryContact.New == null && primaryContact2 != null && primaryContact2.New != null)
			{
				auditRecord.Org = new ContactKey(primaryContact.AsOrg<StringValue>().Value, primaryContact2.AsOrg<IntegerValue>().Value);
				auditRecord.New = new ContactKey(primaryContact.AsOrg<StringValue>().Value, primaryContact2.AsNew<IntegerValue>().Value);
			}
			else if (primaryContact != null && primaryContact.New != null && !string.IsNullOrEmpty(primaryContact.AsNew<StringValue>().Value) && primaryContact2 != null)
			{
				// The string part has a non-empty new value. The Org key is built only when an old
				// string exists. The New key takes the new integer if one was given, and the old
				// integer otherwise.
				if (primaryContact2.New != null)
				{
					if (!string.IsNullOrEmpty(primaryContact.AsOrg<StringValue>().Value))
					{
						auditRecord.Org = new ContactKey(primaryContact.AsOrg<StringValue>().Value, primaryContact2.AsOrg<IntegerValue>().Value);
					}
					auditRecord.New = new ContactKey(primaryContact.AsNew<StringValue>().Value, primaryContact2.AsNew<IntegerValue>().Value);
				}
				else
				{
					if (!string.IsNullOrEmpty(primaryContact.AsOrg<StringValue>().Value))
					{
						auditRecord.Org = new ContactKey(primaryContact.AsOrg<StringValue>().Value, primaryContact2.AsOrg<IntegerValue>().Value);
					}
					auditRecord.New = new ContactKey(primaryContact.AsNew<StringValue>().Value, primaryContact2.AsOrg<IntegerValue>().Value);
				}
			}
			else if (primaryContact != null && primaryContact.New != null && string.IsNullOrEmpty(primaryContact.AsNew<StringValue>().Value) && primaryContact2 != null && primaryContact2.AsNew<IntegerValue>().Value == 0)
			{
				// Both parts were cleared (empty string, integer 0): only the Org key is set, so
				// the entry records a removal.
				auditRecord.Org = new ContactKey(primaryContact.AsOrg<StringValue>().Value, primaryContact2.AsOrg<IntegerValue>().Value);
			}
			// Added for every case that got past the early return, even when neither side was set.
			_entries.Add(StringTableLoader.GetString(16762), auditRecord);
		}
		else if (operationType == StringTableLoader.GetString(24716))
		{
			// A deletion adds a key only when an old string part exists.
			if (!string.IsNullOrEmpty(primaryContact.AsOrg<StringValue>().Value))
			{
				auditRecord.Org = new ContactKey(primaryContact.AsOrg<StringValue>().Value, primaryContact2.AsOrg<IntegerValue>().Value);
				_entries.Add(StringTableLoader.GetString(16762), auditRecord);
			}
		}
		_entries.Remove(StringTableLoader.GetString(33614));
		_entries.Remove(StringTableLoader.GetString(33629));
	}

	/// <summary>
	/// Builds a 28602 entry from the 33634 and 33651 entries, taking each side from 33634 when it
	/// has one and falling back to 33651. For example, 33634 {Org null, New 5} with 33651 {Org 3}
	/// gives {Org 3, New 5}. The source entries are left in the map.
	/// </summary>
	protected void MergeEntityValues(ref Dictionary<string, ValuePair<IValue>> _entries)
	{
		ValuePair<IValue> org, newValue;
		ValuePair<IValue> auditRecord = new ValuePair<IValue>();
		bool hasOrg = _entries.TryGetValue(StringTableLoader.GetString(33634), out org);
		bool hasNew = _entries.TryGetValue(StringTableLoader.GetString(33651), out newValue);

		string operationType = OperationType;

		if (operationType == StringTableLoader.GetString(36342))
		{
			if (org != null)
			{
				// For an insertion the 33634 pair itself is added under 28602, so both keys refer
				// to one shared object.
				_entries.Add(StringTableLoader.GetString(28602), org);
			}
		}
		else if (operationType == StringTableLoader.GetString(59998))
		{
			if (org != null && org.Org != null)
			{
				auditRecord.Org = org.Org;
			}
			else if (newValue != null)
			{
				auditRecord.Org = newValue.Org;
			}

			if (org != null && org.New != null)
			{
				auditRecord.New = org.New;
			}
			else if (newValue != null)
			{
				auditRecord.New = newValue.New;
			}

			// For the 59998 type the entry is kept only when a New value was found.
			if (auditRecord != null && auditRecord.New != null)
				_entries.Add(StringTableLoader.GetString(28602), auditRecord);
		}
		else if (operationType == StringTableLoader.GetString(24716))
		{
			if (org != null && org.Org != null)
			{
				auditRecord.Org = org.Org;
			}
			else if (newValue != null)
			{
				auditRecord.Org = newValue.Org;
			}

			// For a deletion the entry is kept only when an Org value was found.
			if (auditRecord != null && auditRecord.Org != null)
				_entries.Add(StringTableLoader.GetString(28602), auditRecord);
		}
	}

	/// <summary>
	/// Aligns the two currency entries, 30792 and 30904, with the code text held in 33542. It
	/// stamps the matching code on each side, drops currency entries that end up with no relevant
	/// side or no change, and finally drops the 33542 text entry once no currency entry needs it.
	/// </summary>
	protected void MergeCurrencyCodes(ref Dictionary<string, ValuePair<IValue>> _entries)
	{
		ValuePair<IValue> modCur;
		ValuePair<IValue> curCurrencyCode;
		ValuePair<IValue> modCurCurrencyCode;
		bool modCurExists = _entries.TryGetValue(StringTableLoader.GetString(33542), out modCur);
		bool curCurrencyCodeExists = _entries.TryGetValue(StringTableLoader.GetString(30904), out curCurrencyCode);
		bool modCurCurrencyCodeExists = _entries.TryGetValue(StringTableLoader.GetString(30792), out modCurCurrencyCode);

		string modCurCurrencyCodeNewValue = null;
		string key = null;
		bool removeModCurCurrencyCodeNewValue = false;
		bool removeCurCurrencyCodeNewValue = false;

		string operationType = OperationType;

		if (operationType == StringTableLoader.GetString(36342))
		{
			// Insertion: a currency entry without a New side is dropped; otherwise its New code is
			// taken from the text entry's New value.
			if (modCurCurrencyCode != null)
			{
				if (modCurCurrencyCode.New == null)
				{
					_entries.Remove(StringTableLoader.GetString(30792));
					removeModCurCurrencyCodeNewValue = true;
				}
				else if (modCur.New != null)
				{
					modCurCurrencyCode.AsNew<Currency>().CurrencyCode = modCur.AsNew<StringValue>().Value;
				}
			}

			if (curCurrencyCode != null)
			{
				if (curCurrencyCode.New == null)
				{
					_entries.Remove(StringTableLoader.GetString(30904));
					removeCurCurrencyCodeNewValue = true;
				}
				else if (modCur.New != null)
				{
					curCurrencyCode.AsNew<Currency>().CurrencyCode = modCur.AsNew<StringValue>().Value;
				}
			}
		}
		else if (operationType == StringTableLoader.GetString(59998))
		{
			if (modCur == null && modCurCurrencyCode == null && curCurrencyCode == null)
				return;

			// Derives the old code (modCurCurrencyCodeNewValue) and the new code (key) from the
			// text entry. Org empty and New set gives key = New and old null. Org set and New null
			// gives both = Org. Both set gives old = Org and key = New; for example, Org USD and
			// New EUR give old USD and key EUR.
			if (modCur != null && (!string.IsNullOrEmpty(modCur.AsOrg<StringValue>().Value) || modCur.New != null))
			{
				if (string.IsNullOrEmpty(modCur.AsOrg<StringValue>().Value) && modCur.New != null && modCur.New.HasValue)
				{
					key = modCur.AsNew<StringValue>().Value;
				}
				else if (!string.IsNullOrEmpty(modCur.AsOrg<StringValue>().Value) && modCur.New == null)
				{
					modCurCurrencyCodeNewValue = key = modCur.AsOrg<StringValue>().Value;
				}
				else if (!string.IsNullOrEmpty(modCur.AsOrg<StringValue>().Value) && modCur.New != null && modCur.New.HasValue)
				{
					modCurCurrencyCodeNewValue = modCur.AsOrg<StringValue>().Value;
					key = modCur.AsNew<StringValue>().Value;
				}
			}

			if (modCurCurrencyCode != null)
			{
				// Each currency entry's Org code is overwritten with the old code, which is null
				// when the text entry had no Org value.
				modCurCurrencyCode.AsOrg<Currency>().CurrencyCode = modCurCurrencyCodeNewValue;
				if (modCurCurrencyCode.New != null)
				{
					modCurCurrencyCode.AsNew<Currency>().CurrencyCode = key;
				}
				else if (modCurCurrencyCode.New == null && modCurCurrencyCodeNewValue != key)
				{
					// A currency entry with no New side but a changed code gets a New copy of its
					// Org amount carrying the new code. For example, an Org of 10 USD with key EUR
					// gives a New of 10 EUR, so a code-only change still appears as a currency
					// change.
					Currency value = new CurrencySchema(AccessContext, new FieldCode(StringTableLoader.GetString(28405))).CreateObject<Currency>();
					value.Value = ((Currency)modCurCurrencyCode.Org).Value;
					value.CurrencyCode = key;
					modCurCurrencyCode.New = value;
				}

				// The entry is dropped when it still has no New side or when Org equals New by
				// Currency.Equals.
				if (modCurCurrencyCode.New == null)
				{
					_entries.Remove(StringTableLoader.GetString(30792));
					removeModCurCurrencyCodeNewValue = true;
				}
				else if (modCurCurrencyCode.Org.Equals(modCurCurrencyCode.New))
				{
					_entries.Remove(StringTableLoader.GetString(30792));
					removeModCurCurrencyCodeNewValue = true;
				}
			}

			if (curCurrencyCode != null)
			{
				curCurrencyCode.AsOrg<Currency>().CurrencyCode = modCurCurrencyCodeNewValue;
				if (curCurrencyCode.New != null)
				{
					curCurrencyCode.AsNew<Currency>().CurrencyCode = key;
				}
				else if (curCurrencyCode.New == null && modCurCurrencyCodeNewValue != key)
				{
					Currency value = new CurrencySchema(AccessContext, new FieldCode(StringTableLoader.GetString(28405))).CreateObject<Currency>();
					value.Value = ((Currency)curCurrencyCode.Org).Value;
					value.CurrencyCode = key;
					curCurrencyCode.New = value;
				}

				if (curCurrencyCode.New == null)
				{
					_entries.Remove(StringTableLoader.GetString(30904));
					removeCurCurrencyCodeNewValue = true;
				}
				else if (curCurrencyCode.Org.Equals(curCurrencyCode.New))
				{
					_entries.Remove(StringTableLoader.GetString(30904));
					removeCurCurrencyCodeNewValue = true;
				}
			}
		}
		else if (operationType == StringTableLoader.GetString(24716))
		{
			// Deletion mirrors the insertion branch on the Org side: a currency entry without an
			// Org side is dropped, and otherwise it takes the text entry's Org code.
			if (modCurCurrencyCode != null)
			{
				if (modCurCurrencyCode.Org == null)
				{
					_entries.Remove(StringTableLoader.GetString(30792));
					removeModCurCurrencyCodeNewValue = true;
				}
				else if (modCur.Org != null)
				{
					modCurCurrencyCode.AsOrg<Currency>().CurrencyCode = modCur.AsOrg<StringValue>().Value;
				}
			}

			if (curCurrencyCode != null)
			{
				if (curCurrencyCode.Org == null)
				{
					_entries.Remove(StringTableLoader.GetString(30904));
					removeCurCurrencyCodeNewValue = true;
				}
				else if (modCur.Org != null)
				{
					curCurrencyCode.AsOrg<Currency>().CurrencyCode = modCur.AsOrg<StringValue>().Value;
				}
			}
		}

		// The text entry goes only when every currency entry present was dropped. For example,
		// 30792 dropped and 30904 absent removes it, while 30792 dropped and 30904 kept leaves it.
		if ((removeModCurCurrencyCodeNewValue == true && removeCurCurrencyCodeNewValue == true)
			|| (removeModCurCurrencyCodeNewValue == true && curCurrencyCode == null)
			|| (removeCurCurrencyCodeNewValue == true && modCurCurrencyCode == null))
		{
			_entries.Remove(StringTableLoader.GetString(33542));
		}
	}

	#endregion

	#region Nodes walk
	/// <summary>
	/// Routes IAbEntryObject and ISalesTeamObject targets to their own setters, using the New or
	/// Org side as the flag selects. A side of the wrong type becomes null through the as cast and
	/// so clears the key. All other targets go to the base handling.
	/// </summary>
	protected override void ApplyValueChange(IValue current, string fieldCode, ValuePair<IValue> value, bool newValue)
	{
		if (current as IAbEntryObject != null)
		{
			SetAbEntryKey((IAbEntryObject)current, (newValue ? value.New : value.Org) as AbEntryKey);
			return;
		}

		if (current is ISalesTeamObject)
		{
			SetSalesTeamValue((ISalesTeamObject)current, (newValue ? value.New : value.Org) as IntegerValue);
			return;
		}

		base.ApplyValueChange(current, fieldCode, value, newValue);
	}

	protected void SetSalesTeamValue(ISalesTeamObject current, IntegerValue newValue)
	{
		if (current == null) return;

		SalesTeamKey key = current.Key;
		// The key is cleared first, so a null or empty value leaves the object with no team.
		key.Clear();

		if (newValue != null && newValue.HasValue)
		{
			// The name comes from the lazily loaded cache and is null for an id that is not in it.
			current.Key.Assign(newValue.Value);
			((IMultiValue)current).Property<StringValue>(StringTableLoader.GetString(16462)).Value = GetSalesTeamName(current.Key.Id);
		}
	}

	protected void SetAbEntryKey(IAbEntryObject current, AbEntryKey newValue)
	{
		if (current == null) return;

		AbEntryKey key = current.Key;
		// Cleared before assigning, so a null AbEntryKey leaves the key empty.
		key.Clear();

		if (newValue != null)
		{
			current.Key.Assign((MxEntityKey)newValue);
		}
	}

	/// <summary>
	/// Dispatches each child element of a field document to a typed loader, by element name. Some
	/// elements are stored under a different field code than their element name. Elements with
	/// names not listed here are ignored.
	/// </summary>
	protected void ApplyXmlFields(XmlNode node, bool isNew, bool mirror)
	{
		foreach (XmlNode childNode in node.ChildNodes)
		{
			string n = childNode.Name;

			if (n == StringTableLoader.GetString(28584) || n == StringTableLoader.GetString(36249) || n == StringTableLoader.GetString(28475))
				LoadStringField(ref Changes, childNode.Name, childNode.InnerText, isNew, mirror);
			else if (n == StringTableLoader.GetString(33614))
				LoadStringField(ref Changes, childNode.Name, childNode.InnerText, isNew, true);
			else if (n == StringTableLoader.GetString(33629))
				LoadIntegerField(ref Changes, childNode.Name, childNode.InnerText, isNew, true, null);
			else if (n == StringTableLoader.GetString(16566) || n == StringTableLoader.GetString(36259))
				LoadIntegerField(ref Changes, childNode.Name, childNode.InnerText, isNew, mirror, null);
			else if (n == StringTableLoader.GetString(36174))
				LoadUidKey(ref Changes, StringTableLoader.GetString(28502), childNode.InnerText, isNew, mirror);
			else if (n == StringTableLoader.GetString(33554))
				LoadIntegerField(ref Changes, StringTableLoader.GetString(28492), childNode.InnerText, isNew, mirror, null);
			else if (n == StringTableLoader.GetString(30899))
				LoadCurrencyField(ref Changes, childNode.Name, childNode.InnerText, isNew, mirror, null);
			else if (n == StringTableLoader.GetString(33562))
				AddDefaultedValue(ref Changes, StringTableLoader.GetString(30904), childNode.InnerText, isNew, mirror);
			else if (n == StringTableLoader.GetString(33542))
				AddDefaultedText(ref Changes, childNode.Name, childNode.InnerText, isNew, mirror);
			else if (n == StringTableLoader.GetString(33579))
				LoadDateTimeField(ref Changes, StringTableLoader.GetString(16539), childNode.InnerText, isNew, mirror);
			else if (n == StringTableLoader.GetString(33598))
				AddDefaultedValue(ref Changes, StringTableLoader.GetString(30792), childNode.InnerText, isNew, mirror);
			else if (n == StringTableLoader.GetString(33485))
				LoadUidKey(ref Changes, StringTableLoader.GetString(17705), childNode.InnerText, isNew, mirror);
			else if (n == StringTableLoader.GetString(33707))
				LoadDateTimeField(ref Changes, StringTableLoader.GetString(17713), childNode.InnerText, isNew, mirror);
			else if (n == StringTableLoader.GetString(28536))
				LoadStringField(ref Changes, StringTableLoader.GetString(18395), childNode.InnerText, isNew, mirror);
			else if (n == StringTableLoader.GetString(33488))
				LoadDateTimeField(ref Changes, StringTableLoader.GetString(17609), childNode.InnerText, isNew, mirror);
			else if (n == StringTableLoader.GetString(33505))
				LoadUidKey(ref Changes, StringTableLoader.GetString(17606), childNode.InnerText, isNew, mirror);
			else if (n == StringTableLoader.GetString(33634) || n == StringTableLoader.GetString(33651))
				AddDefaultedCurrency(ref Changes, childNode.Name, childNode.InnerText, isNew, mirror);
			else if (n == StringTableLoader.GetString(33411))
				LoadStringField(ref Changes, StringTableLoader.GetString(28536), childNode.InnerText, isNew, mirror);
			else if (n == StringTableLoader.GetString(33438))
				LoadLongField(ref Changes, StringTableLoader.GetString(28691), childNode.InnerText, isNew, mirror, null);
		}
	}

	/// <summary>
	/// Forces mirror to true, so the argument has no effect, then loads the text as a currency
	/// field.
	/// </summary>
	protected void AddDefaultedValue(ref Dictionary<string, ValuePair<IValue>> entries, string fieldCode, string text, bool isNew, bool mirror = true)
	{
		if (!mirror)
			mirror = true;

		LoadCurrencyField(ref entries, fieldCode, text, isNew, mirror, null);
	}

	/// <summary>
	/// Forces mirror to true, so the argument has no effect, then loads the text as a string field.
	/// </summary>
	protected void AddDefaultedText(ref Dictionary<string, ValuePair<IValue>> entries, string fieldCode, string text, bool isNew, bool mirror = true)
	{
		if (!mirror)
			mirror = true;

		LoadStringField(ref entries, fieldCode, text, isNew, mirror);
	}

	/// <summary>
	/// Forces mirror to true, so the argument has no effect, then loads the text through
	/// LoadDateTimeField.
	/// </summary>
	protected void AddDefaultedCurrency(ref Dictionary<string, ValuePair<IValue>> entries, string fieldCode, string text, bool isNew, bool mirror = true)
	{
		if (!mirror)
			mirror = true;

		LoadDateTimeField(ref entries, fieldCode, text, isNew, mirror);
	}

	/// <summary>
	/// Applies the Udf documents in the same order and with the same mirror rule as the XML field
	/// documents in ReadRecord: new first, then original, mirrored only when new is absent.
	/// </summary>
	protected void ApplyUdfDocuments(UdfDefinitionRecord udf, string operationType, XmlDocument orgData, XmlDocument newData)
	{
		if (newData != null)
		{
			ApplyUdfNode(udf, newData.ChildNodes[0], true, true);
		}
		if (orgData != null)
		{
			ApplyUdfNode(udf, orgData.ChildNodes[0], false, newData == null);
		}
	}

	/// <summary>
	/// The three special type ids each read one child node and load it as a string enum field under
	/// a fixed field code; a missing node loads nothing. Any other type goes to the general Udf
	/// loader.
	/// </summary>
	protected void ApplyUdfNode(UdfDefinitionRecord udf, XmlNode node, bool isNew, bool mirror)
	{
		int typeId = udf.TypeId;
		XmlNode valueNode;

		if (typeId == 60025)
		{
			valueNode = node.SelectSingleNode(StringTableLoader.GetString(33723));
			if (valueNode != null)
				LoadEnumField<string>(ref Changes, true, StringTableLoader.GetString(32064), valueNode.InnerText, isNew, mirror, text => text);
			return;
		}

		if (typeId == 60028)
		{
			valueNode = node.SelectSingleNode(StringTableLoader.GetString(33723));
			if (valueNode != null)
				LoadEnumField<string>(ref Changes, true, StringTableLoader.GetString(32073), valueNode.InnerText, isNew, mirror, text => text);
			return;
		}

		if (typeId == 60045)
		{
			valueNode = node.SelectSingleNode(StringTableLoader.GetString(33723));
			if (valueNode != null)
				LoadEnumField<string>(ref Changes, true, StringTableLoader.GetString(28132), valueNode.InnerText, isNew, mirror, text => text);
			return;
		}

		LoadUdfField(ref Changes, udf, node, isNew, mirror);
	}
	#endregion

	#region Overridden SchemaObject
	public override void ApplyCreated(Mutable instance, IScope scope)
	{
		// The created side refers to the opportunity only by its Key; any object set earlier is
		// cleared.
		instance.Anchor = Key;
		instance.Object = null;
	}

	public override void Populate(IObject auditObject, MxObjectSchema auditSchema, IScope auditScope)
	{
		auditObject.GetKey().TryParse(Key);
		// The flag passed to ApplyScope is true only for the 36342 operation type.
		ApplyScope(OperationType == StringTableLoader.GetString(36342), auditSchema, auditScope, auditObject);
	}

	/// <summary>
	/// Builds the modified side unless the operation is 36342. It needs a 31748 target on the
	/// schema and returns quietly without one. When the property scope passes Scope.HasLessOrAll
	/// against 16879, only the Key anchor is set. Otherwise a new opportunity object keyed by Key
	/// is filled with ApplyScope(false, …) and attached.
	/// </summary>
	public override void ApplyModified(Mutable instance, IScope scope)
	{
		if (OperationType == StringTableLoader.GetString(36342)) return;

		MutableTarget target;
		if (!instance.Schema.TryGetTarget(StringTableLoader.GetString(31748), out target)) return;

		scope = scope.GetPropertyScope(target.Name);

		bool scopeLow = Scope.HasLessOrAll(scope, new string[] { StringTableLoader.GetString(16879) });
		if (scopeLow)
		{
			instance.SetAnchor(Key);
			return;
		}

		// The cast expects the 31748 target to be an OpportunityMutableTarget and throws
		// InvalidCastException otherwise.
		OpportunitySchema schema = ((OpportunityMutableTarget)target).Schema;
		IOpportunityObject object2 = schema.CreateObject<IOpportunityObject>();
		object2.Key.Assign(Key);
		ApplyScope(false, schema, scope, object2);
		instance.SetObject(object2);
	}

	/// <summary>
	/// Counterpart of ApplyModified: it is skipped for the 24716 type instead of 36342 and passes
	/// true to ApplyScope. Otherwise it uses the same target lookup, scope check and object
	/// building.
	/// </summary>
	public override void Populate(Mutable instance, IScope scope)
	{
		if (OperationType == StringTableLoader.GetString(24716)) return;

		MutableTarget target;
		if (!instance.Schema.TryGetTarget(StringTableLoader.GetString(31748), out target)) return;

		scope = scope.GetPropertyScope(target.Name);

		bool scopeLow = Scope.HasLessOrAll(scope, new string[] { StringTableLoader.GetString(16879) });
		if (scopeLow)
		{
			instance.SetAnchor(Key);
			return;
		}

		OpportunitySchema schema = ((OpportunityMutableTarget)target).Schema;
		IOpportunityObject object2 = schema.CreateObject<IOpportunityObject>();
		object2.Key.Assign(Key);
		ApplyScope(true, schema, scope, object2);
		instance.SetObject(object2);
	}
	#endregion

	#region Methods
	/// <summary>
	/// Returns null when the id is not in the cache, since TryGetValue leaves the default.
	/// </summary>
	protected string GetSalesTeamName(int key)
	{
		string value;
		salesTeams.TryGetValue(key, out value);
		return value;
	}
	#endregion

	#region Properties
	/// <summary>
	/// Loaded on first use, once per instance, through a field option access. It reads every sales
	/// team with only the 16533 and 16462 properties in scope, and maps each key id to its display
	/// value.
	/// </summary>
	protected Dictionary<int, string> salesTeams
	{
		get
		{
			if (this.salesTeams_ == null)
			{
				this.salesTeams_ = new Dictionary<int, string>(256);
				using (IFieldOptionAccess access = AccessContext.CreateAccess<IFieldOptionAccess>(null, StringTableLoader.GetString(957)))
				{
					foreach (ISalesTeamObject salesTeam in access.ReadSalesTeam(ModelHelpers.GetSchema<SalesTeamSchema>(AccessContext), new Scope(new string[] { StringTableLoader.GetString(16533), StringTableLoader.GetString(16462) }), null, new FieldOption(0)))
					{
						// Dictionary.Add throws if two teams share an id.
						salesTeams_.Add(salesTeam.Key.Id, salesTeam.DisplayValue);
					}
				}
			}

			return this.salesTeams_;
		}
	}

	/// <summary>
	/// Reads through the context given to the constructor, on every call.
	/// </summary>
	protected IUdfDefinitionAccess UdfAccess
	{
		get { return accessContext.UdfDefinitionAccess; }
	}
	#endregion
}
