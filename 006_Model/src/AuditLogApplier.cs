/*
 * Rebuilds one audited change from a series of audit log records and applies it to model objects.
 * Records are passed to ShouldIgnoreRecord. It accepts the first record, and later records from
 * source 20725 or 36298 that carry the same key id and number, and hands each accepted record to
 * ReadRecord. ReadRecord fixes the entry's identity from the first record and loads field values,
 * from XML or from user-defined-field documents, into the shared Changes dictionary as Org/New
 * pairs. NextIndex then folds raw key fields into composite keys and trims the dictionary. After
 * that, ApplyCreated, ApplyModified and the two Populate overloads write Key and the collected
 * values to their targets, choosing original or new values by OperationType.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Valraria.Model;
using Valraria.Model.Access;

class AuditLogApplier : AuditEntry
{
    //Key
    public CaseKey Key { get; protected set; }

    /// <summary>
    /// Stored so that UdfAccess can look up user-defined-field definitions when ReadRecord handles
    /// records from source 36298.
    /// </summary>
    protected IAccessContext AccessContext2;
    /// <summary>
    /// When true, NextIndex empties Changes if no keys other than 17609 and 17606 remain.
    /// </summary>
    protected bool ClearKnownKeys;

    /// <summary>
    /// Passes the context to the base class and also keeps it for UdfAccess; special becomes
    /// ClearKnownKeys.
    /// </summary>
    public AuditLogApplier(IAccessContext context, CaseKeyInitializer key, bool special) : base(context)
    {
        this.AccessContext2 = context;
        this.Key = key;
        this.ClearKnownKeys = special;
    }

    /// <summary>
    /// Returns true, after reading the record, when the record belongs to this entry. The first
    /// record (Created still null) always belongs. A later record belongs only if it comes from
    /// source 20725 or 36298 and has the same KeyId and KeyNumber. Records from other sources or
    /// keys are not read and yield false.
    /// </summary>
    public override bool ShouldIgnoreRecord(AuditLogEntry header)
    {
        bool isCurrentKey = false;
        if (Created == null)
        {
            isCurrentKey = true;
        }
        else
        {
            string source = header.DataSource;
            if (source == StringTableLoader.GetString(20725))
                isCurrentKey = header.KeyId == this.KeyId && header.KeyNumber == this.KeyNumber;
            else if (source == StringTableLoader.GetString(36298))
                isCurrentKey = header.KeyId == this.KeyId && header.KeyNumber == this.KeyNumber;
        }
        if (isCurrentKey)
            ReadRecord(header);

        return isCurrentKey;
    }

    /// <summary>
    /// Merges one accepted record into this entry. The first record sets the identity fields. Later
    /// records must carry the same OperationId, key and EntityType, or an AuditLogException is
    /// thrown. Values then load from XML for source 20725, or from a user-defined-field document
    /// for source 36298; other sources contribute identity only.
    /// </summary>
    public override void ReadRecord(AuditLogEntry header)
    {
        if (Created == null)
        {
            KeyId = header.KeyId;
            KeyNumber = header.KeyNumber;
            Created = header.CreatedAt;
            Creator = header.Creator;
            Application = header.Application;
            OperationId = header.OperationId;
            OperationTag = header.OperationTag;
            // Records from source 20725 keep their own operation type; a first record from any
            // other source gets the type 59998.
            OperationType = header.DataSource == StringTableLoader.GetString(20725) ? header.OperationType : StringTableLoader.GetString(59998);
            Source = StringTableLoader.GetString(16679);
            EntityType = header.EntityType;
        }
        else
        {
            if (OperationId != header.OperationId)
                throw new AuditLogException(ErrorCode.OperationIdProcessAuditLog);
            if (KeyId != header.KeyId || KeyNumber != header.KeyNumber || EntityType != header.EntityType)
                throw new AuditLogException(ErrorCode.DataKeyProcessAuditLog);
            if (header.DataSource == StringTableLoader.GetString(20725))
            {
                // A later record can change the type only to 36342 or 24716, so the last such
                // value seen in the series wins.
                if (header.OperationType == StringTableLoader.GetString(36342) || header.OperationType == StringTableLoader.GetString(24716))
                    OperationType = header.OperationType;
            }
        }

        string source = header.DataSource;
        if (source == StringTableLoader.GetString(20725))
        {
            // New data loads first with special set. Original data gets special only when the
            // record has no new data, so whenever either document exists, exactly one pass runs
            // with special true.
            if (header.NewData != null)
                ApplyXmlNodes(header.NewData.ChildNodes[0], true, true);
            if (header.OriginalData == null)
                return;
            ApplyXmlNodes(header.OriginalData.ChildNodes[0], false, header.NewData == null);
            return;
        }
        if (source != StringTableLoader.GetString(36298))
            return;

        // The user-defined-field id is read from the header under 35864; when the result is the
        // null default, the record is rejected as malformed.
        int? udfId = this.SelectParsed<int?>(header, StringTableLoader.GetString(35864), text => (int?)Convert.ToInt32(text), default(int?));
        if (!udfId.HasValue)
            throw new AuditLogException(ErrorCode.MalformedUdfAuditLog);

        // If ReadById returns null, no definition is found and nothing is loaded, without an
        // error.
        UdfDefinitionRecord udf = UdfAccess.ReadById(32, udfId.Value);
        if (udf != null)
            ApplyUdfDocuments(udf, header.OperationType, header.OriginalData, header.NewData);
    }

    /// <summary>
    /// Sets count to the number of raw changed fields, then merges key fields and drops unchanged
    /// pairs, and returns how many changes remain. The steps run in a fixed order: the two key
    /// merges, then RemoveUnchanged, then MergeCompositeValue.
    /// </summary>
    public override int NextIndex(ref int count)
    {
        int rows = Changes.Count;
        count = rows;

        this.MergeAbEntryKey(ref Changes);
        this.MergeContactKeys(ref Changes);
        this.RemoveUnchanged(ref Changes, null);
        this.MergeCompositeValue(ref Changes);

        if (ClearKnownKeys)
        {
            // Assuming the two names differ, the union has exactly two members only when every
            // remaining key is one of them. Keys {17609} give 2 and are cleared; keys {17609, X}
            // give 3 and are kept; an empty dictionary also gives 2.
            if (Changes.Keys.Union(new string[] { StringTableLoader.GetString(17609), StringTableLoader.GetString(17606) }).Count() == 2)
                Changes.Clear();
        }

        return Changes.Count;
    }

    /// <summary>
    /// Replaces the raw customerId (36249) and contactOrgId (35875) fields with one AbEntryKey
    /// under 16642. Type 36342 builds it from the New sides and type 24716 from the Org sides,
    /// leaving the other side null; 59998 and any other type leave the dictionary unchanged. Both
    /// raw entries are read without checking the TryGetValue results, and Add throws if 16642
    /// already exists.
    /// </summary>
    protected void MergeAbEntryKey(ref Dictionary<string, ValuePair<IValue>> output)
    {
        string operationType = OperationType;
        if (operationType == StringTableLoader.GetString(36342))
        {
            ValuePair<IValue> customerId, contactOrgId;
            ValuePair<IValue> owner = new ValuePair<IValue>();
            output.TryGetValue(StringTableLoader.GetString(36249), out customerId);
            output.TryGetValue(StringTableLoader.GetString(35875), out contactOrgId);
            owner.New = new AbEntryKey(customerId.AsNew<StringValue>().Value, contactOrgId.AsNew<IntegerValue>().Value);
            output.Add(StringTableLoader.GetString(16642), owner);

            output.Remove(StringTableLoader.GetString(36249));
            output.Remove(StringTableLoader.GetString(35875));
            return;
        }
        if (operationType == StringTableLoader.GetString(59998))
            return;
        if (operationType == StringTableLoader.GetString(24716))
        {
            ValuePair<IValue> customerId, contactOrgId;
            ValuePair<IValue> owner = new ValuePair<IValue>();
            output.TryGetValue(StringTableLoader.GetString(36249), out customerId);
            output.TryGetValue(StringTableLoader.GetString(35875), out contactOrgId);
            owner.Org = new AbEntryKey(customerId.AsOrg<StringValue>().Value, contactOrgId.AsOrg<IntegerValue>().Value);
            output.Add(StringTableLoader.GetString(16642), owner);

            output.Remove(StringTableLoader.GetString(36249));
            output.Remove(StringTableLoader.GetString(35875));
        }
    }

    /// <summary>
    /// Combines the contact fields 35889 and 36259 into one ContactKey pair under 16762, then
    /// removes both raw fields for every operation type, including types not handled here. Type
    /// 36342 builds only a New key and type 24716 only an Org key, each only when its string part
    /// is non-empty.
    /// </summary>
    protected void MergeContactKeys(ref Dictionary<string, ValuePair<IValue>> output)
    {
        ValuePair<IValue> abContactId, contactId;
        ValuePair<IValue> abContact = new ValuePair<IValue> { };
        var isContactPair = output.TryGetValue(StringTableLoader.GetString(35889), out abContactId);
        var isContactIdPair = output.TryGetValue(StringTableLoader.GetString(36259), out contactId);

        string operationType = OperationType;
        if (operationType == StringTableLoader.GetString(36342))
        {
            if (!string.IsNullOrEmpty(abContactId.AsNew<StringValue>().Value) && contactId != null)
            {
                abContact.New = new ContactKey(abContactId.AsNew<StringValue>().Value, contactId.AsNew<IntegerValue>().Value);
                output.Add(StringTableLoader.GetString(16762), abContact);
            }
        }
        else if (operationType == StringTableLoader.GetString(59998))
        {
            // When neither raw field exists, there is nothing to merge and nothing to remove.
            if (abContactId == null && contactId == null)
                return;
            // Only the integer part changed. Org uses both original parts, and New pairs the
            // original string with the new integer: for string A and an integer moving from 4 to
            // 7, Org is (A, 4) and New is (A, 7).
            if (abContactId.New == null && contactId != null && contactId.New != null)
            {
                abContact.Org = new ContactKey(abContactId.AsOrg<StringValue>().Value, contactId.AsOrg<IntegerValue>().Value);
                abContact.New = new ContactKey(abContactId.AsOrg<StringValue>().Value, contactId.AsNew<IntegerValue>().Value);
            }
            else if (abContactId.New != null && !string.IsNullOrEmpty(abContactId.AsNew<StringValue>().Value))
            {
                // The string part changed to a non-empty value. The New key takes the new integer
                // when there is one and the original integer otherwise; an Org key is added only
                // when the original string is non-empty.
                if (contactId.New != null)
                {
                    if (!string.IsNullOrEmpty(abContactId.AsOrg<StringValue>().Value))
                        abContact.Org = new ContactKey(abContactId.AsOrg<StringValue>().Value, contactId.AsOrg<IntegerValue>().Value);
                    abContact.New = new ContactKey(abContactId.AsNew<StringValue>().Value, contactId.AsNew<IntegerValue>().Value);
                }
                else
                {
                    if (!string.IsNullOrEmpty(abContactId.AsOrg<StringValue>().Value))
                        abContact.Org = new ContactKey(abContactId.AsOrg<StringValue>().Value, contactId.AsOrg<IntegerValue>().Value);
                    abContact.New = new ContactKey(abContactId.AsNew<StringValue>().Value, contactId.AsOrg<IntegerValue>().Value);
                }
            }
            else if (abContactId.New != null && string.IsNullOrEmpty(abContactId.AsNew<StringValue>().Value) &&
                contactId.New != null && contactId.AsNew<IntegerValue>().Value == 0)
                abContact.Org = new ContactKey(abContactId.AsOrg<StringValue>().Value, contactId.AsOrg<IntegerValue>().Value);

            // The pair is added even when no branch above filled either side, so an empty pair can
            // appear under 16762 for this type.
            output.Add(StringTableLoader.GetString(16762), abContact);
        }
        else if (operationType == StringTableLoader.GetString(24716))
        {
            if (!string.IsNullOrEmpty(abContactId.AsOrg<StringValue>().Value))
            {
                abContact.Org = new ContactKey(abContactId.AsOrg<StringValue>().Value, contactId.AsOrg<IntegerValue>().Value);
                output.Add(StringTableLoader.GetString(16762), abContact);
            }
        }
        output.Remove(StringTableLoader.GetString(35889));
        output.Remove(StringTableLoader.GetString(36259));
    }

    /// <summary>
    /// Replaces the integer fields 33732 and 33748 with a string pair under 29329, built by
    /// FormatCompositeValue. Nothing happens unless both fields are present. The new entry is added
    /// only when both sides were built, but the raw fields are removed either way.
    /// </summary>
    protected void MergeCompositeValue(ref Dictionary<string, ValuePair<IValue>> output)
    {
        ValuePair<IValue> firstContact;
        var isFirstContact = output.TryGetValue(StringTableLoader.GetString(33732), out firstContact);
        if (!isFirstContact)
            return;
        ValuePair<IValue> sortName;
        if (!output.TryGetValue(StringTableLoader.GetString(33748), out sortName))
            return;

        ValuePair<IValue> sortNames = new ValuePair<IValue>();
        if (firstContact.Org != null && sortName.Org != null)
            sortNames.Org = new StringValue(FormatCompositeValue(firstContact.AsOrg<IIntegerValue>().Value, sortName.AsOrg<IIntegerValue>().Value));
        if (firstContact.New != null && sortName.New != null)
            sortNames.New = new StringValue(FormatCompositeValue(firstContact.AsNew<IIntegerValue>().Value, sortName.AsNew<IIntegerValue>().Value));
        if (sortNames.Org != null && sortNames.New != null)
            output.Add(StringTableLoader.GetString(29329), sortNames);

        output.Remove(StringTableLoader.GetString(33732));
        output.Remove(StringTableLoader.GetString(33748));
    }

    protected string FormatCompositeValue(int firstContact, int sortName)
    {
        return null;
    }

    /// <summary>
    /// Sends each child element of the record's XML root to a typed loader by element name, writing
    /// into Changes. Several names are stored under a different key (33764 as 29435, 33785 as 29250
    /// and others); unmatched elements are ignored.
    /// </summary>
    protected void ApplyXmlNodes(XmlNode node, bool isNew, bool special)
    {
        foreach (XmlNode child in node.ChildNodes)
        {
            string name = child.Name;
            // The contact fields 35889 and 36259 always load with special set, whatever the caller
            // passed.
            if (name == StringTableLoader.GetString(36249))
                LoadStringField(ref Changes, child.Name, child.InnerText, isNew, special);
            else if (name == StringTableLoader.GetString(35875))
                LoadIntegerField(ref Changes, child.Name, child.InnerText, isNew, special, null);
            else if (name == StringTableLoader.GetString(35889))
                LoadStringField(ref Changes, child.Name, child.InnerText, isNew, true);
            else if (name == StringTableLoader.GetString(36259))
                LoadIntegerField(ref Changes, child.Name, child.InnerText, isNew, true, null);
            else if (name == StringTableLoader.GetString(32036)
                || name == StringTableLoader.GetString(18395)
                || name == StringTableLoader.GetString(16566)
                || name == StringTableLoader.GetString(28693)
                || name == StringTableLoader.GetString(16571)
                || name == StringTableLoader.GetString(28691)
                || name == StringTableLoader.GetString(28698))
                LoadStringField(ref Changes, child.Name, child.InnerText, isNew, special);
            else if (name == StringTableLoader.GetString(33732)
                || name == StringTableLoader.GetString(33748)
                || name == StringTableLoader.GetString(31943)
                || name == StringTableLoader.GetString(29369))
                LoadIntegerField(ref Changes, child.Name, child.InnerText, isNew, special, null);
            else if (name == StringTableLoader.GetString(33764))
                LoadUidKey(ref Changes, StringTableLoader.GetString(29435), child.InnerText, isNew, special);
            else if (name == StringTableLoader.GetString(33770))
                LoadUidKey(ref Changes, StringTableLoader.GetString(29366), child.InnerText, isNew, special);
            else if (name == StringTableLoader.GetString(33785))
                LoadDateTimeField(ref Changes, StringTableLoader.GetString(29250), child.InnerText, isNew, special);
            else if (name == StringTableLoader.GetString(33684))
                LoadUidKey(ref Changes, StringTableLoader.GetString(29271), child.InnerText, isNew, special);
            else if (name == StringTableLoader.GetString(33701))
                LoadDateTimeField(ref Changes, StringTableLoader.GetString(29292), child.InnerText, isNew, special);
            else if (name == StringTableLoader.GetString(33707))
                LoadDateTimeField(ref Changes, StringTableLoader.GetString(17713), child.InnerText, isNew, special);
        }
    }

    /// <summary>
    /// Uses the same two-pass scheme as ReadRecord: new values with special set, then original
    /// values with special only when there is no new document. The first child of each document is
    /// passed on as the root.
    /// </summary>
    protected void ApplyUdfDocuments(Valraria.Model.Access.UdfDefinitionRecord udf, string operation, XmlDocument orgXml, XmlDocument newXml)
    {
        if (newXml != null)
            ApplyUdfNode(udf, newXml.ChildNodes[0], true, true);
        if (orgXml != null)
            ApplyUdfNode(udf, orgXml.ChildNodes[0], false, newXml == null);
    }

    /// <summary>
    /// List and multi-select fields read the text of the child selected by 33723 and store it
    /// unchanged as an enum field under 32064 or 32073; if that child is missing, nothing loads.
    /// Every other field type goes through LoadUdfField.
    /// </summary>
    protected void ApplyUdfNode(Valraria.Model.Access.UdfDefinitionRecord udf, XmlNode node, bool isNew, bool special)
    {
        switch (udf.TypeId)
        {
            case (int)ValueTypes.MxListUdf:
                {
                    XmlNode itemList = node.SelectSingleNode(StringTableLoader.GetString(33723));
                    if (itemList != null)
                        this.LoadEnumField(ref Changes, true, StringTableLoader.GetString(32064)
                            , itemList.InnerText
                            , isNew
                            , special
                            , (_) => _);
                }
                break;
            case (int)ValueTypes.MxMultiSelectUdf:
                {
                    XmlNode itemList = node.SelectSingleNode(StringTableLoader.GetString(33723));
                    if (itemList != null)
                        this.LoadEnumField(
                            ref Changes
                            , true
                            , StringTableLoader.GetString(32073)
                            , itemList.InnerText
                            , isNew
                            , special
                            , (_) => _);
                }
                break;
            default:

                LoadUdfField(ref Changes, udf, node, isNew, special);
                break;
        }
    }

    /// <summary>
    /// A created record only anchors the mutable to Key and drops any attached object.
    /// </summary>
    public override void ApplyCreated(Mutable mutable, IScope scope)
    {
        mutable.Anchor = Key;
        mutable.Object = null;
    }

    /// <summary>
    /// Parses Key into the object's key, then applies new values when the operation type is 36342
    /// and original values otherwise.
    /// </summary>
    public override void Populate(IObject mxObject, MxObjectSchema mxObjectSchema, IScope scope)
    {
        mxObject.GetKey().TryParse(Key);
 
        ApplyScope(OperationType == StringTableLoader.GetString(36342), mxObjectSchema, scope, mxObject);
    }

    /// <summary>
    /// Applies original values through the schema target 31766. It is skipped for type 36342, and
    /// also when that target is absent. When the HasLessOrAll check for 16879 passes, it only
    /// anchors Key. Otherwise a fresh case object keyed by Key receives the original values and
    /// becomes the mutable's object.
    /// </summary>
    public override void ApplyModified(Mutable mutable, IScope scope)
    {
        if (OperationType == StringTableLoader.GetString(36342))
            return;

        MutableTarget mt;
        if (!mutable.Schema.TryGetTarget(StringTableLoader.GetString(31766), out mt))
            return;

        IScope mScope = scope.GetPropertyScope(mt.Name);
        if (Scope.HasLessOrAll(mScope, new string[] { StringTableLoader.GetString(16879) }))
        {
            mutable.SetAnchor(Key);
            return;
        }
        // The target must be a CaseMutableTarget; any other type makes this cast throw
        // InvalidCastException.
        CaseSchema schema = ((CaseMutableTarget)mt).Schema;

        ICaseObject state = schema.CreateObject<ICaseObject>();
        state.Key.Assign(Key);

        ApplyScope(false, schema, mScope, state);
        mutable.SetObject(state);
    }

    /// <summary>
    /// Mirrors ApplyModified for new values: it is skipped for type 24716 instead of 36342, and
    /// ApplyScope receives true.
    /// </summary>
    public override void Populate(Mutable mutable, IScope scope)
    {
        if (OperationType == StringTableLoader.GetString(24716))
            return;

        MutableTarget mt;
        if (!mutable.Schema.TryGetTarget(StringTableLoader.GetString(31766), out mt))
            return;

        IScope mScope = scope.GetPropertyScope(mt.Name);
        if (Scope.HasLessOrAll(mScope, new string[] { StringTableLoader.GetString(16879) }))
        {
            mutable.SetAnchor(Key);
            return;
        }
        CaseSchema schema = ((CaseMutableTarget)mt).Schema;

        ICaseObject state = schema.CreateObject<ICaseObject>();
        state.Key.Assign(Key);

        ApplyScope(true, schema, mScope, state);
        mutable.SetObject(state);
    }

    /// <summary>
    /// Address-book entry objects and UDF items take the chosen side as a key. The as cast yields
    /// null when that side holds another type, and the target is then only cleared. All other
    /// values use the base handling.
    /// </summary>
    protected override void ApplyValueChange(IValue value, string key, ValuePair<IValue> pair, bool isNew)
    {
        if (value is IAbEntryObject abEntry)
        {
            SetAbEntryKey(abEntry, (isNew ? pair.New : pair.Org) as AbEntryKey);
            return;
        }

        if (value is IUdfItem)
        {
            SetUdfKey((IUdfItem)value, (isNew ? pair.New : pair.Org) as StringValue);
            return;
        }

        base.ApplyValueChange(value, key, pair, isNew);
    }

    /// <summary>
    /// Clears the key before assigning, so a null key leaves it empty instead of keeping the
    /// previous one.
    /// </summary>
    protected void SetAbEntryKey(IAbEntryObject abEntry, AbEntryKey key)
    {
        if (abEntry == null)
            return;

        abEntry.Key.Clear();
        if (key != null)
            abEntry.Key.Assign(key);
    }

    /// <summary>
    /// Clears the item. If the string parses into the item's key, it then sets property 16462 from
    /// the schema's display value for that key id. A null or unparseable value leaves the item
    /// cleared.
    /// </summary>
    protected void SetUdfKey(IUdfItem udfItem, StringValue udfValue)
    {
        if (udfItem == null)
            return;

        udfItem.Clear();
        if (udfValue != null
            && udfItem.Key.TryParse(udfValue.Value))
            ((IMultiValue)udfItem).Property<IStringValue>(StringTableLoader.GetString(16462)).Value = udfItem.Schema.Value2DisplayValue(udfItem.Key.Id);
    }

    /// <summary>
    /// Read through the stored context on every access; nothing is cached.
    /// </summary>
    protected Valraria.Model.Access.IUdfDefinitionAccess UdfAccess => AccessContext2.UdfDefinitionAccess;
}
