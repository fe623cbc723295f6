/*
 * Builds one change set for an AbEntry from a run of audit log records that share an operation id
 * and key, then applies that change set to mutable objects. ShouldIgnoreRecord accepts the first
 * record it sees, and later ones only from three data sources with matching identity. It hands
 * each accepted record to ReadRecord. ReadRecord fixes the identity on the first record and then
 * dispatches by data source to XML readers for entries, addresses, user-defined fields or record
 * access rights, all of which fill the inherited Changes dictionary of original/new value pairs.
 * NextIndex post-processes that dictionary once, and the Apply and Populate overrides project the
 * result using Key and OperationType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Valraria.Model;
using Valraria.Model.Access;

////////////////////////////////////////////////////////////////////////////////
internal class AbEntryAuditChange : AuditEntry
{
    ////////////////////////////////////////////////////////////////////
    private AbEntryKey key;
    /// <summary>
    /// Kept beside the base class's copy so schemas, and the UDF definition access, are built from
    /// the same context the object was created with.
    /// </summary>
    protected IAccessContext accessContext;
    /// <summary>
    /// When true, NextIndex clears a change set whose keys are only the two stamp fields stored
    /// under 17609 and 17606.
    /// </summary>
    protected bool removeEmptyChanges;
    /// <summary>
    /// Null until the first entry-source record with a type code node is read, then fixed for the
    /// object's life; it picks the address reader or the entry reader, and decides which key the
    /// shared name element and the combined address line come from.
    /// </summary>
    protected string entryType;
    public AbEntryKey Key
    {
        get { return key; }
        protected set { key = value; }
    }

    /// <summary>
    /// Read through the context on every access rather than cached.
    /// </summary>
    protected IUdfDefinitionAccess UdfAccess
    {
        get { return accessContext.UdfDefinitionAccess; }
    }

    /// <summary>
    /// Instantiates an ab entry audit log entry object.
    /// </summary>
    /// <param name="context">A user access context object.</param>
    /// <param name="entryKey">The key for the entry to be updated.</param>
    /// <param name="removeEmpty">true to drop a change set that holds only its date and user stamp fields.</param>
    public AbEntryAuditChange(IAccessContext context, AuditLogKey2 entryKey, bool removeEmpty)
        : base(context)
    {
        accessContext = context;
        Key = entryKey;
        removeEmptyChanges = removeEmpty;
    }

    /// <summary>
    /// Determines if an audit log belongs to this object.
    /// </summary>
    /// <param name="record">An audit log structure.</param>
    /// <returns>true if the audit log belongs to this object; otherwise, false.</returns>
    public override bool ShouldIgnoreRecord(AuditLogEntry record)
    {
        // r becomes true only when the record is accepted, and an accepted record is also read, so
        // a true result means its data is already in Changes.
        bool r = false;
        // The first record is accepted regardless of source or keys, because the identity to
        // compare against is only set by reading it.
        if (Created == null)
        {
            r = true;
        }
        else
        {
            string source = record.DataSource;
            // Later records from any other data source are rejected without being read.
            if ((source == StringTableLoader.GetString(34677)) || (source == StringTableLoader.GetString(36298)) || (source == StringTableLoader.GetString(34565)))
            {
                // A record joins this change set only if its key id, key number and operation id
                // all equal the values copied from the first record.
                r = ((record.KeyId == KeyId) && (record.KeyNumber == KeyNumber) && (record.OperationId == OperationId));
            }
        }
        // Callers that get true must not pass the same record to ReadRecord again, or its values
        // would be loaded twice.
        if (r)
        {
            ReadRecord(record);
        }
        return (r);
    }

    /// <summary>
    /// Read an audit log to this object. 
    /// </summary>
    /// <param name="record">An audit log structure.</param>
    public override void ReadRecord(AuditLogEntry record)
    {
        ////////////////////////////////////////////////////////////////
        if (Created == null)
        {
            // Created doubles as the "already initialised" flag tested here and in
            // ShouldIgnoreRecord, so it is set together with the other identity fields from the
            // first record.
            KeyId = record.KeyId;
            KeyNumber = record.KeyNumber;
            Created = record.CreatedAt;
            Creator = record.Creator;
            Application = record.Application;

            OperationId = record.OperationId;
            OperationTag = record.OperationTag;
            // Only entry-source records supply their own operation type; a first record from
            // either other source gets a fixed type string, which a later entry-source record may
            // replace below.
            OperationType = ((record.DataSource == StringTableLoader.GetString(34677)) ? record.OperationType : StringTableLoader.GetString(59998));
            Source = StringTableLoader.GetString(16642);

            EntityType = record.EntityType;
        }
        else
        {
            // A direct caller that skips ShouldIgnoreRecord gets an exception here instead of a
            // silent rejection for a record from another operation.
            if (OperationId != record.OperationId)
            {
                throw (new AuditLogException(ErrorCode.OperationIdProcessAuditLog));
            }
            // Key id, key number and entity type mismatches raise a separate error code from the
            // operation id check.
            if ((KeyId != record.KeyId) || (KeyNumber != record.KeyNumber) || (EntityType != record.EntityType))
            {
                throw (new AuditLogException(ErrorCode.DataKeyProcessAuditLog));
            }
            //////////////////////////////////////////////////////////////////
            if (record.DataSource == StringTableLoader.GetString(34677))
            {
                // Only the two types 36342 and 24716 replace the current operation type; for
                // example a first UDF record sets the fixed type and a later entry record of type
                // 36342 overrides it, while other entry types leave it alone. These two values
                // later steer NextIndex, SetEmailValues, ApplyModified and Populate.
                if ((record.OperationType == StringTableLoader.GetString(36342)) || (record.OperationType == StringTableLoader.GetString(24716)))
                {
                    OperationType = record.OperationType;
                }
            }
        }
        string source = record.DataSource;
        ////////////////////////////////////////////////////////////////////////
        if (source == StringTableLoader.GetString(34677))
        {
            if (entryType == null)
            {
                // The type code is taken from the first character of the code node's text, so
                // "4..." maps to the address type through EntryTypeName.
                string code = SelectFirstText(record, StringTableLoader.GetString(34363), null);
                if (!string.IsNullOrEmpty(code))
                {
                    entryType = EntryTypeName(code[0]);
                }
                // Both a missing or empty code node and a first character outside '1'–'5' end here
                // as a malformed-record exception.
                if (entryType == null)
                {
                    throw (new AuditLogException(ErrorCode.MalformedAbEntryAuditLog));
                }
            }
            if (entryType == StringTableLoader.GetString(11525))
            {
                // New data is read first with overwrite and initial set; original data is read
                // second without overwrite, and counts as the initial pass only when the record
                // has no new data. The same ordering is used for UDF and record-access records.
                if (record.NewData != null) ReadAddressNode(record.NewData.ChildNodes[0], true, true);
                if (record.OriginalData != null) ReadAddressNode(record.OriginalData.ChildNodes[0], false, record.NewData == null);
            }
            else
            {
                if (record.NewData != null) ReadEntryNode(record.NewData.ChildNodes[0], true, true);
                if (record.OriginalData != null) ReadEntryNode(record.OriginalData.ChildNodes[0], false, record.NewData == null);
            }
        }
        ////////////////////////////////////////////////////////////////////
        else if (source == StringTableLoader.GetString(36298))
        {
            // A missing node yields null and a malformed-UDF exception; text that is present but
            // not numeric makes Convert.ToInt32 throw instead.
            var et = SelectParsed<int?>(record, StringTableLoader.GetString(35864), (x) => Convert.ToInt32(x), null);
            if (et == null) { throw (new AuditLogException(ErrorCode.MalformedUdfAuditLog)); }
            // A parsed value of 65535 ends reading of this record with nothing applied.
            if (et.Value == 65535) { return; }
            var ed = UdfAccess.ReadById(7, et.Value);
            // An id with no definition is skipped silently rather than treated as malformed.
            if (ed != null) { ApplyUdfChange(ed, record.OperationType, record.OriginalData, record.NewData); }
        }
        ////////////////////////////////////////////////////////////////////
        else if (source == StringTableLoader.GetString(34565))
        {
            // The user type parsed here is passed unchanged to ApplyRecordAccess, which acts only
            // on the values 1 and 1001.
            var udt = SelectParsed<int?>(record, StringTableLoader.GetString(34250), (x) => Convert.ToInt32(x), null);
            if (udt == null) { throw (new AuditLogException(ErrorCode.MalformedRecordAccessRightsAuditLog)); }
            if (record.NewData != null) { ApplyRecordAccess(record.NewData.ChildNodes[0], udt.Value, true, true); }
            if (record.OriginalData != null) { ApplyRecordAccess(record.OriginalData.ChildNodes[0], udt.Value, false, record.NewData == null); }
        }
    }

    /// <summary>
    /// The ref index receives the entry count before post-processing, while the return value is the
    /// count after it, so a caller can compare the two.
    /// </summary>
    public override int NextIndex(ref int index)
    {
        // AddCombinedAddress uses Dictionary.Add, so NextIndex may run only once per change set; a
        // second call would throw because key 11270 already exists.
        index = Changes.Count;
        ////////////////////////////////////////////////////////////////
        AddCombinedAddress(ref Changes);
        // The combined address, enum and access resolutions are done before RemoveUnchanged, so
        // those derived entries pass through the same filtering as ordinary fields.
        ApplyUidEnum(ref Changes, StringTableLoader.GetString(11848), StringTableLoader.GetString(34276));
        ApplySecAccess2Lvl(ref Changes, StringTableLoader.GetString(29978), StringTableLoader.GetString(34494), StringTableLoader.GetString(32933), accessContext);
        Func<string, ValuePair<IValue>, bool> filter = null;
        // Only for operation type 36342 is a filter passed; it returns false for the name,
        // first-line and prefix keys (12221, 12163, 12184) and true for every other key. With any
        // other operation type the filter is null, and what either result means is decided by
        // RemoveUnchanged.
        if (OperationType == StringTableLoader.GetString(36342))
        {
            filter = (x, y) =>
            {
                if ((x == StringTableLoader.GetString(12221)) || (x == StringTableLoader.GetString(12163)) || (x == StringTableLoader.GetString(12184)))
                {
                    return (false);
                }
                return (true);
            };
        }
        RemoveUnchanged(ref Changes, filter);
        if (removeEmptyChanges)
        {
            // The union has exactly two elements only when every remaining key is one of the two
            // stamp names: keys {17609, 17606} give 2 and are cleared, keys {17609, 12163} give 3
            // and are kept, and an empty dictionary also gives 2, making Clear a no-op.
            if (Changes.Keys.Union(new string[] { StringTableLoader.GetString(17609), StringTableLoader.GetString(17606) }).Count() == 2)
            {
                Changes.Clear();
            }
        }
        return (Changes.Count);
    }

    /// <summary>
    /// Joins up to three parts into one line, skipping null or empty ones. With prefix "P", first
    /// "A" and second "Bc" the result is "P" + s30457 + "A" + s29405 + s29854 + "Bc", where sN is
    /// string-table entry N. All three empty gives "".
    /// </summary>
    protected string CombineAddressLine(string first, string second, string prefix)
    {
        string r = "";
        if (!(string.IsNullOrEmpty(prefix)))
        {
            r += prefix;
            // The separator after the prefix is added only when at least one of the other two
            // parts follows it.
            if (!(string.IsNullOrEmpty(first)) || !(string.IsNullOrEmpty(second)))
            {
                r += StringTableLoader.GetString(30457);
            }
        }
        if (!(string.IsNullOrEmpty(first)))
        {
            r += first;
            // A part exactly one character long gets string 29405 appended; longer parts do not.
            if (1 == first.Length)
            {
                r += StringTableLoader.GetString(29405);
            }
            // The separator between the two parts appears only when both are present.
            if (!(string.IsNullOrEmpty(second)))
            {
                r += StringTableLoader.GetString(29854);
            }
        }
        if (!(string.IsNullOrEmpty(second)))
        {
            r += second;
            if (1 == second.Length)
            {
                r += StringTableLoader.GetString(29405);
            }
        }
        return (r);
    }

    /// <summary>
    /// Derives the summary entry under key 11270 from other entries already in the dictionary.
    /// Missing source entries give null pairs, whose text is null, and CombineAddressLine skips
    /// them, so the summary is added even when nothing feeds it.
    /// </summary>
    protected void AddCombinedAddress(ref Dictionary<string, ValuePair<IValue>> rl)
    {
        ////////////////////////////////////////////////////////////////////
        if (entryType != StringTableLoader.GetString(16751))
        {
            ValuePair<IValue> first, second, prefix;
            rl.TryGetValue(StringTableLoader.GetString(12163), out first);
            rl.TryGetValue(StringTableLoader.GetString(12181), out second);
            rl.TryGetValue(StringTableLoader.GetString(12184), out prefix);
            rl.Add(StringTableLoader.GetString(11270), new ValuePair<IValue>
            {
                Org = new StringValue { Value = CombineAddressLine(OrgText(first), OrgText(second), OrgText(prefix)) },
                New = new StringValue { Value = CombineAddressLine(NewText(first), NewText(second), NewText(prefix)) }
            });
        }
        else
        {
            // For type 16751 entries the summary copies only the name entry; here a missing pair
            // leaves Value null rather than "".
            ValuePair<IValue> name;
            rl.TryGetValue(StringTableLoader.GetString(12221), out name);
            rl.Add(StringTableLoader.GetString(11270), new ValuePair<IValue>
            {
                Org = new StringValue { Value = OrgText(name) },
                New = new StringValue { Value = NewText(name) }
            });
        }
    }

    private static string OrgText(ValuePair<IValue> pair)
    {
        // Yields null when the pair or its original side is missing; otherwise the side is treated
        // as a StringValue.
        return (((pair != null) && (pair.Org != null)) ? pair.AsOrg<StringValue>().Value : null);
    }

    private static string NewText(ValuePair<IValue> pair)
    {
        return (((pair != null) && (pair.New != null)) ? pair.AsNew<StringValue>().Value : null);
    }

    /// <summary>
    /// Maps the five known type codes; any other character gives null, which ReadRecord treats as
    /// malformed and ReadEntryNode stores as "".
    /// </summary>
    private static string EntryTypeName(char code)
    {
        switch (code)
        {
            case '1':
                return (StringTableLoader.GetString(16751));
            case '2':
                return (StringTableLoader.GetString(16759));
            case '3':
                return (StringTableLoader.GetString(16762));
            case '4':
                return (StringTableLoader.GetString(11525));
            case '5':
                return (StringTableLoader.GetString(17697));
            default:
                return (null);
        }
    }

    /// <summary>
    /// Compares name with each listed string-table entry and stops at the first match; an empty id
    /// list gives false.
    /// </summary>
    private static bool IsNamed(string name, params int[] ids)
    {
        foreach (int id in ids)
        {
            if (name == StringTableLoader.GetString(id))
            {
                return (true);
            }
        }
        return (false);
    }

    /// <summary>
    /// Routes each child element of an entry XML by name to a loader that writes into Changes;
    /// elements matching no branch are ignored. Some keys reuse the element name, others are
    /// renamed to fixed keys that NextIndex and the Apply methods look up. The same overwrite and
    /// initial values go to every loader.
    /// </summary>
    protected void ReadEntryNode(XmlNode xml, bool overwrite, bool initial)
    {
        foreach (XmlNode node in xml.ChildNodes)
        {
            string name = node.Name;
            ////////////////////////////////////////////////////////
            if (IsNamed(name, 12166, 12202, 12097, 12116, 36249))
            {
                // These five elements are stored under their own element names.
                LoadStringField(ref Changes, node.Name, node.InnerText, overwrite, initial);
            }
            else if (IsNamed(name, 34287))
            {
                LoadStringField(ref Changes, StringTableLoader.GetString(12193), node.InnerText, overwrite, initial);
            }
            else if (IsNamed(name, 34293))
            {
                LoadStringField(ref Changes, StringTableLoader.GetString(12163), node.InnerText, overwrite, initial);
            }
            else if (IsNamed(name, 34296))
            {
                LoadStringField(ref Changes, StringTableLoader.GetString(12181), node.InnerText, overwrite, initial);
            }
            ////////////////////////////////////////////////////////
            else if (IsNamed(name, 17891))
            {
                // The shared name element lands in a key chosen by entry type: the name key 12221
                // for type 16751, the address object's 18395 property for address entries, and the
                // prefix key 12184 otherwise. AddCombinedAddress reads from whichever key it was
                // stored in.
                if (entryType == StringTableLoader.GetString(16751))
                {
                    LoadStringField(ref Changes, StringTableLoader.GetString(12221), node.InnerText, overwrite, initial);
                }
                else if (entryType == StringTableLoader.GetString(11525))
                {
                    AddAddressChange(ref Changes, StringTableLoader.GetString(11525), StringTableLoader.GetString(18395), node.InnerText, overwrite, initial);
                }
                else
                {
                    LoadStringField(ref Changes, StringTableLoader.GetString(12184), node.InnerText, overwrite, initial);
                }
            }
            else if (IsNamed(name, 34176))
            {
                // This element is used only for type 16759 entries, as their name; for every other
                // type it is dropped.
                if (entryType == StringTableLoader.GetString(16759))
                {
                    LoadStringField(ref Changes, StringTableLoader.GetString(12221), node.InnerText, overwrite, initial);
                }
            }
            ////////////////////////////////////////////////////////
            else if (IsNamed(name, 34189))
            {
                // The numeric text is combined with KeyId into an AddressKey whose Value is
                // stored; non-numeric text makes Convert.ToInt32 throw.
                AddAddressChange(ref Changes, StringTableLoader.GetString(11525), node.Name, new AddressKey(KeyId, Convert.ToInt32(node.InnerText)).Value, overwrite, initial);
            }
            else if (IsNamed(name, 34225, 34112, 17789, 34135, 17786, 34150))
            {
                // These address elements keep their element names, which AddAddressChange maps to
                // address properties.
                AddAddressChange(ref Changes, StringTableLoader.GetString(11525), node.Name, node.InnerText, overwrite, initial);
            }
            ////////////////////////////////////////////////////////
            else if (IsNamed(name, 33707))
            {
                LoadDateTimeField(ref Changes, StringTableLoader.GetString(17713), node.InnerText, overwrite, initial);
            }
            else if (IsNamed(name, 33485))
            {
                LoadUidKey(ref Changes, StringTableLoader.GetString(17705), node.InnerText, overwrite, initial);
            }
            else if (IsNamed(name, 33634))
            {
                // 17609 and 17606 are the two stamp keys that NextIndex ignores when deciding
                // whether a change set is empty.
                LoadDateTimeField(ref Changes, StringTableLoader.GetString(17609), node.InnerText, overwrite, initial);
            }
            else if (IsNamed(name, 33505))
            {
                LoadUidKey(ref Changes, StringTableLoader.GetString(17606), node.InnerText, overwrite, initial);
            }
            ////////////////////////////////////////////////////////
            else if (IsNamed(name, 34159))
            {
                // Three email slots, indexed 0 to 2, each stored under its own key built by
                // AddEmailChange.
                AddEmailChange(ref Changes, 0, node.Name, node.InnerText, overwrite, initial);
            }
            else if (IsNamed(name, 34172))
            {
                AddEmailChange(ref Changes, 1, node.Name, node.InnerText, overwrite, initial);
            }
            else if (IsNamed(name, 34049))
            {
                AddEmailChange(ref Changes, 2, node.Name, node.InnerText, overwrite, initial);
            }
            ////////////////////////////////////////////////////////
            else if (IsNamed(name, 34070))
            {
                // The last argument is 1 for the initial pass and 0 otherwise; ApplyRecordAccess
                // passes -1 to the same loader.
                LoadStringEnumField(ref Changes, StringTableLoader.GetString(34276), node.InnerText, overwrite, initial ? 1 : 0);
            }
            else if (IsNamed(name, 34074))
            {
                LoadIntegerField(ref Changes, StringTableLoader.GetString(16684), node.InnerText, overwrite, initial, null);
            }
            else if (IsNamed(name, 34014))
            {
                LoadIntegerField(ref Changes, StringTableLoader.GetString(11748), node.InnerText, overwrite, initial, null);
            }
            else if (IsNamed(name, 34031))
            {
                LoadIntegerField(ref Changes, StringTableLoader.GetString(54675), node.InnerText, overwrite, initial, null);
            }
            ////////////////////////////////////////////////////////
            else if (IsNamed(name, 53088))
            {
                // Each of the two access keys, 34494 and 32933, has a numeric element and a text
                // element feeding one entry; ApplySecAccess2Lvl in NextIndex later resolves both.
                // Non-numeric text in the numeric form throws.
                LoadSecAccessField(ref Changes, StringTableLoader.GetString(34494), Convert.ToInt32(node.InnerText), null, overwrite, initial ? 1 : 0);
            }
            else if (IsNamed(name, 36174))
            {
                LoadSecAccessField(ref Changes, StringTableLoader.GetString(34494), null, node.InnerText, overwrite, initial ? 1 : 0);
            }
            else if (IsNamed(name, 34389))
            {
                LoadSecAccessField(ref Changes, StringTableLoader.GetString(32933), Convert.ToInt32(node.InnerText), null, overwrite, initial ? 1 : 0);
            }
            else if (IsNamed(name, 34398))
            {
                LoadSecAccessField(ref Changes, StringTableLoader.GetString(32933), null, node.InnerText, overwrite, initial ? 1 : 0);
            }
            ////////////////////////////////////////////////////////
            else if (IsNamed(name, 34044, 33921, 33929))
            {
                // Four phone slots, indexed 0 to 3, each fed by three elements that AddPhoneChange
                // maps to three properties of one phone object.
                AddPhoneChange(ref Changes, 0, node.Name, node.InnerText, overwrite, initial);
            }
            else if (IsNamed(name, 33947, 33960, 33968))
            {
                AddPhoneChange(ref Changes, 1, node.Name, node.InnerText, overwrite, initial);
            }
            else if (IsNamed(name, 33858, 33879, 33887))
            {
                AddPhoneChange(ref Changes, 2, node.Name, node.InnerText, overwrite, initial);
            }
            else if (IsNamed(name, 33897, 33918, 33798))
            {
                AddPhoneChange(ref Changes, 3, node.Name, node.InnerText, overwrite, initial);
            }
            ////////////////////////////////////////////////////////
            else if (IsNamed(name, 33808))
            {
                // An empty type element is skipped, and an unknown first character is stored as
                // "".
                if (!string.IsNullOrEmpty(node.InnerText))
                {
                    string ty = EntryTypeName(node.InnerText[0]) ?? "";
                    LoadStringField(ref Changes, StringTableLoader.GetString(16571), ty, overwrite, initial);
                }
            }
            else if (IsNamed(name, 36259))
            {
                LoadIntegerField(ref Changes, node.Name, node.InnerText, overwrite, initial, null);
            }
        }
    }

    /// <summary>
    /// Handles only the elements that belong to an address-type entry, and puts all of them into
    /// the single address object under key 11525, as ReadEntryNode does for the same elements.
    /// </summary>
    protected void ReadAddressNode(XmlNode xml, bool overwrite, bool initial)
    {
        foreach (XmlNode node in xml.ChildNodes)
        {
            string name = node.Name;
            ////////////////////////////////////////////////////////
            if (IsNamed(name, 34189))
            {
                AddAddressChange(ref Changes, StringTableLoader.GetString(11525), node.Name, new AddressKey(KeyId, Convert.ToInt32(node.InnerText)).Value, overwrite, initial);
            }
            else if (IsNamed(name, 17891))
            {
                AddAddressChange(ref Changes, StringTableLoader.GetString(11525), StringTableLoader.GetString(18395), node.InnerText, overwrite, initial);
            }
            else if (IsNamed(name, 34225, 34112, 17789, 34135, 17786, 34150))
            {
                AddAddressChange(ref Changes, StringTableLoader.GetString(11525), node.Name, node.InnerText, overwrite, initial);
            }
        }
    }

    /// <summary>
    /// Chooses the value node by the definition's TypeId. Five type ids store a single node under
    /// fixed keys and are skipped when that node is missing; any other type passes the whole XML
    /// node to LoadUdfField.
    /// </summary>
    protected void ReadUdfNode(UdfDefinitionRecord r, XmlNode xml, bool overwrite, bool initial)
    {
        XmlNode vn;
        switch (r.TypeId)
        {
            ////////////////////////////////////////////////////////
            case 58851:
                vn = xml.SelectSingleNode(StringTableLoader.GetString(34542));
                if (vn == null) break;
                LoadStringField(ref Changes, StringTableLoader.GetString(51317), vn.InnerText, overwrite, initial);
                break;
            ////////////////////////////////////////////////////////
            case 59900:
                vn = xml.SelectSingleNode(StringTableLoader.GetString(33723));
                if (vn == null) break;
                LoadEnumField<string>(ref Changes, true, StringTableLoader.GetString(51325), vn.InnerText, overwrite, initial, (x) => x);
                break;
            ////////////////////////////////////////////////////////
            case 60030:
                vn = xml.SelectSingleNode(StringTableLoader.GetString(33723));
                if (vn == null) break;
                LoadEnumField<string>(ref Changes, true, StringTableLoader.GetString(32064), vn.InnerText, overwrite, initial, (x) => x);
                break;
            ////////////////////////////////////////////////////////
            case 60031:
                vn = xml.SelectSingleNode(StringTableLoader.GetString(33723));
                if (vn == null) break;
                LoadEnumField<string>(ref Changes, true, StringTableLoader.GetString(51213), vn.InnerText, overwrite, initial, (x) => x);
                break;
            ////////////////////////////////////////////////////////
            case 60059:
                vn = xml.SelectSingleNode(StringTableLoader.GetString(34517));
                if (vn == null) break;
                LoadDateTimeField(ref Changes, StringTableLoader.GetString(51228), vn.InnerText, overwrite, initial);
                break;
            ////////////////////////////////////////////////////////
            default:
                LoadUdfField(ref Changes, r, xml, overwrite, initial);
                break;
        }
    }

    /// <summary>
    /// Three type ids are treated as email slots 0 to 2 and written through SetEmailValues from the
    /// same value node's text in the original and new documents. Every other type is read
    /// new-then-original through ReadUdfNode, following the same overwrite and initial pattern as
    /// entry records.
    /// </summary>
    protected void ApplyUdfChange(UdfDefinitionRecord r, string opt, XmlDocument xo, XmlDocument xn)
    {
        switch (r.TypeId)
        {
            case 58850:
                SetEmailValues(ref Changes, 0, StringTableLoader.GetString(47988), opt, SelectText(xo, StringTableLoader.GetString(34542)), SelectText(xn, StringTableLoader.GetString(34542)));
                break;
            case 58852:
                SetEmailValues(ref Changes, 1, StringTableLoader.GetString(47996), opt, SelectText(xo, StringTableLoader.GetString(34542)), SelectText(xn, StringTableLoader.GetString(34542)));
                break;
            case 58853:
                SetEmailValues(ref Changes, 2, StringTableLoader.GetString(47876), opt, SelectText(xo, StringTableLoader.GetString(34542)), SelectText(xn, StringTableLoader.GetString(34542)));
                break;
            default:
                if (xn != null) ReadUdfNode(r, xn.ChildNodes[0], true, true);
                if (xo != null) ReadUdfNode(r, xo.ChildNodes[0], false, xn == null);
                break;
        }
    }

    /// <summary>
    /// User type 1 needs both a flag node and an id node, and does nothing if either is missing.
    /// Bit 0 routes the id to key 34494, otherwise bit 1 routes it to 32933, so a=3 updates only
    /// 34494, a=2 only 32933 and a=0 nothing. User type 1001 stores the id as an enum value, and
    /// every other user type is ignored.
    /// </summary>
    protected void ApplyRecordAccess(XmlNode xml, int userType, bool overwrite, bool initial)
    {
        if (userType == 1)
        {
            var nf = xml.SelectSingleNode(StringTableLoader.GetString(47884));
            if (nf == null) return;
            // Non-numeric flag text makes Convert.ToInt32 throw.
            int a = Convert.ToInt32(nf.InnerText);
            var ni = xml.SelectSingleNode(StringTableLoader.GetString(47893));
            if (ni == null) return;
            if ((a & 0x1) == 0x1)
            {
                LoadSecAccessField(ref Changes, StringTableLoader.GetString(34494), null, ni.InnerText, overwrite, -1);
            }
            else if ((a & 0x2) == 0x2)
            {
                LoadSecAccessField(ref Changes, StringTableLoader.GetString(32933), null, ni.InnerText, overwrite, -1);
            }
        }
        else if (userType == 1001)
        {
            var ni = xml.SelectSingleNode(StringTableLoader.GetString(47893));
            if (ni != null)
            {
                LoadStringEnumField(ref Changes, StringTableLoader.GetString(34276), ni.InnerText, overwrite, -1);
            }
        }
    }

    /// <summary>
    /// All address elements of one record merge into one AddressObject kept under id, which every
    /// call here sets to 11525. The factory lambda creates the object when needed; the update
    /// lambda receives the object being filled, o, and a second object, ro, supplied by
    /// LoadValueCore. The non-overwrite branches consult ro.
    /// </summary>
    protected void AddAddressChange(ref Dictionary<string, ValuePair<IValue>> rl, string id, string field, string value, bool overwrite, bool initial)
    {
        LoadValueCore<AddressObject>(ref rl, id, overwrite, initial,
            () => new AddressSchema(accessContext, new FieldCode(StringTableLoader.GetString(47934))).CreateObject<AddressObject>(),
            (ref AddressObject o, AddressObject ro) =>
            {
                if (field == StringTableLoader.GetString(34189))
                {
                    // The new pass always parses the key. The original pass parses it only when ro
                    // has a key and o does not yet have one. The TryParse result is ignored either
                    // way.
                    if (overwrite)
                    {
                        o.Key.TryParse(value);
                        return;
                    }
                    if ((ro == null) || (ro.Key == null) || !ro.Key.HasValue)
                    {
                        return;
                    }
                    if (!o.Key.HasValue)
                    {
                        o.Key.TryParse(value);
                    }
                }
                else if ((field == StringTableLoader.GetString(18395)) || (field == StringTableLoader.GetString(17789)) || (field == StringTableLoader.GetString(17786)))
                {
                    ApplyAddressProperty(o, ro, field, overwrite, value);
                }
                else if (field == StringTableLoader.GetString(34225))
                {
                    // When property 17755 is stored and 16462 is still empty, the same text is
                    // copied into 16462.
                    if (ApplyAddressProperty(o, ro, StringTableLoader.GetString(17755), overwrite, value) && !o.HasPropertyValue(StringTableLoader.GetString(16462)))
                    {
                        o.Property<StringValue>(StringTableLoader.GetString(16462)).Value = value;
                    }
                }
                else if (field == StringTableLoader.GetString(34112))
                {
                    ApplyAddressProperty(o, ro, StringTableLoader.GetString(17768), overwrite, value);
                }
                else if (field == StringTableLoader.GetString(34135))
                {
                    ApplyAddressProperty(o, ro, StringTableLoader.GetString(17666), overwrite, value);
                }
                else if (field == StringTableLoader.GetString(34150))
                {
                    ApplyAddressProperty(o, ro, StringTableLoader.GetString(17680), overwrite, value);
                }
            });
    }

    /// <summary>
    /// With overwrite the property is set and true is returned. Without overwrite the result is
    /// false if ro lacks the property, and true with no write if o already has a value. Only when
    /// ro has the property and o lacks it does the original-pass value get written.
    /// </summary>
    private static bool ApplyAddressProperty(AddressObject o, AddressObject ro, string property, bool overwrite, string value)
    {
        if (!overwrite)
        {
            if ((ro == null) || !ro.HasPropertyValue(property))
            {
                return (false);
            }
            if (o.HasPropertyValue(property))
            {
                return (true);
            }
        }
        o.Property<StringValue>(property).Value = value;
        return (true);
    }

    protected void AddPhoneChange(ref Dictionary<string, ValuePair<IValue>> rl, int index, string field, string value, bool overwrite, bool initial)
    {
        // The slot key is the prefix plus the 1-based slot number, so index 0 gives prefix + "1";
        // SetEmailValues and AddEmailChange build their keys the same way.
        FieldCode code = new FieldCode(StringTableLoader.GetString(47896) + (index + 1).ToString());
        LoadValueCore<PhoneField>(ref rl, code.ID, overwrite, initial,
            () => new PhoneSchema(accessContext, code).CreateObject<PhoneField>(),
            (ref PhoneField o, PhoneField ro) =>
            {
                // In each slot's triple the first element fills 18395, the second fills 28560 and
                // also 16462 when that is empty, and the third fills 9014.
                if (IsNamed(field, 34044, 33947, 33858, 33897))
                {
                    ApplyPhoneProperty(o, ro, StringTableLoader.GetString(18395), overwrite, value);
                }
                else if (IsNamed(field, 33921, 33960, 33879, 33918))
                {
                    if (ApplyPhoneProperty(o, ro, StringTableLoader.GetString(28560), overwrite, value) && !o.Property<StringValue>(StringTableLoader.GetString(16462)).HasValue)
                    {
                        o.Property<StringValue>(StringTableLoader.GetString(16462)).Value = value;
                    }
                }
                else if (IsNamed(field, 33929, 33968, 33887, 33798))
                {
                    ApplyPhoneProperty(o, ro, StringTableLoader.GetString(9014), overwrite, value);
                }
            });
    }

    /// <summary>
    /// Same write rules as ApplyAddressProperty, but the check on ro reads the property's HasValue
    /// instead of calling HasPropertyValue.
    /// </summary>
    private static bool ApplyPhoneProperty(PhoneField o, PhoneField ro, string property, bool overwrite, string value)
    {
        if (!overwrite)
        {
            if ((ro == null) || !ro.Property<StringValue>(property).HasValue)
            {
                return (false);
            }
        }
        if (overwrite || (!o.Property<StringValue>(property).HasValue))
        {
            o.Property<StringValue>(property).Value = value;
        }
        return (true);
    }

    protected void AddEmailChange(ref Dictionary<string, ValuePair<IValue>> rl, int index, string field, string value, bool overwrite, bool initial)
    {
        FieldCode code = new FieldCode(StringTableLoader.GetString(47919) + (index + 1).ToString());
        LoadValueCore<EmailField>(ref rl, code.ID, overwrite, initial,
            () => new EmailSchema(accessContext, code).CreateObject<EmailField>(),
            (ref EmailField o, EmailField ro) =>
            {
                // Elements 34159, 34172 and 34049 fill property 18395, while 47988, 47996 and
                // 47876 fill 11525 and also 16462 when that is empty.
                if (IsNamed(field, 34159, 34172, 34049))
                {
                    ApplyEmailProperty(o, ro, StringTableLoader.GetString(18395), overwrite, value);
                }
                else if (IsNamed(field, 47988, 47996, 47876))
                {
                    if (ApplyEmailProperty(o, ro, StringTableLoader.GetString(11525), overwrite, value) && !o.Property<StringValue>(StringTableLoader.GetString(16462)).HasValue)
                    {
                        o.Property<StringValue>(StringTableLoader.GetString(16462)).Value = value;
                    }
                }
            });
    }

    private static bool ApplyEmailProperty(EmailField o, EmailField ro, string property, bool overwrite, string value)
    {
        if (!overwrite)
        {
            if ((ro == null) || !ro.Property<StringValue>(property).HasValue)
            {
                return (false);
            }
        }
        if (overwrite || (!o.Property<StringValue>(property).HasValue))
        {
            o.Property<StringValue>(property).Value = value;
        }
        return (true);
    }

    protected void SetEmailValues(ref Dictionary<string, ValuePair<IValue>> rl, int index, string field, string opt, string vo, string vn)
    {
        // Operation 24716 needs original text and other operations need new text; otherwise
        // nothing is recorded. Missing text is then treated as "". For example, with an ordinary
        // operation, vo null and vn "b" record "" to "b", while vo "a" and vn "a" record nothing.
        if (opt == StringTableLoader.GetString(24716))
        {
            if (vo == null) { return; }
        }
        else if (vn == null)
        {
            return;
        }
        if (vo == null) { vo = ""; }
        if (vn == null) { vn = ""; }
        // Equal texts are kept for the two special operation types, so their entries exist even
        // when nothing differs.
        if ((opt != StringTableLoader.GetString(36342)) && (opt != StringTableLoader.GetString(24716)) && vn.Equals(vo))
        {
            return;
        }
        FieldCode code = new FieldCode(StringTableLoader.GetString(47919) + (index + 1).ToString());
        ValuePair<IValue> vx;
        if (!rl.TryGetValue(code.ID, out vx))
        {
            vx = new ValuePair<IValue>();
            rl.Add(code.ID, vx);
        }
        // Both sides are created on demand, so a slot already started by AddEmailChange under the
        // same key is reused.
        if (vx.Org == null)
        {
            vx.Org = new EmailSchema(accessContext, code).CreateObject<EmailField>();
        }
        if (vx.New == null)
        {
            vx.New = new EmailSchema(accessContext, code).CreateObject<EmailField>();
        }
        EmailField org = vx.AsOrg<EmailField>();
        // The original side is filled only while empty, so the first record to touch the slot
        // keeps its original text.
        if (!org.Property<StringValue>(StringTableLoader.GetString(11525)).HasValue)
        {
            org.Property<StringValue>(StringTableLoader.GetString(11525)).Value = vo;
        }
        if (!org.Property<StringValue>(StringTableLoader.GetString(16462)).HasValue)
        {
            org.Property<StringValue>(StringTableLoader.GetString(16462)).Value = vo;
        }
        EmailField cur = vx.AsNew<EmailField>();
        // The new side is overwritten on every call, so the last record's text wins.
        cur.Property<StringValue>(StringTableLoader.GetString(11525)).Value = vn;
        cur.Property<StringValue>(StringTableLoader.GetString(16462)).Value = vn;
    }

    public override void ApplyCreated(Mutable mutable, IScope scope)
    {
        // A created entry is represented by its key alone, with no object attached.
        mutable.Anchor = Key;
        mutable.Object = null;
    }

    public override void Populate(IObject obj, MxObjectSchema schema, IScope scope)
    {
        obj.GetKey().TryParse((MxKey)Key);
        // The merged flag passed to ApplyScope is true only for operation type 36342.
        ApplyScope(OperationType == StringTableLoader.GetString(36342), schema, scope, obj);
    }

    public override void ApplyModified(Mutable mutable, IScope scope)
    {
        // Operation type 36342 leaves modified mutables untouched; every other type applies the
        // entry unmerged.
        if (OperationType == StringTableLoader.GetString(36342))
        {
            return;
        }
        ApplyEntryTarget(mutable, scope, false);
    }

    public override void Populate(Mutable mutable, IScope scope)
    {
        // Operation type 24716 leaves the mutable untouched; every other type applies the entry
        // merged.
        if (OperationType == StringTableLoader.GetString(24716))
        {
            return;
        }
        ApplyEntryTarget(mutable, scope, true);
    }

    private void ApplyEntryTarget(Mutable mutable, IScope scope, bool merged)
    {
        MutableTarget target;
        // Without a target named 31843 in the mutable's schema, nothing is applied.
        if (!mutable.Schema.TryGetTarget(StringTableLoader.GetString(31843), out target))
        {
            return;
        }
        scope = scope.GetPropertyScope(target.Name);
        // When the narrowed scope passes Scope.HasLessOrAll for 16879, only the key is anchored
        // and no object is built.
        if (Scope.HasLessOrAll(scope, new string[] { StringTableLoader.GetString(16879) }))
        {
            mutable.SetAnchor(Key);
            return;
        }
        // The target must be an AbEntryMutableTarget, or the cast throws InvalidCastException.
        AbEntrySchema schema = ((AbEntryMutableTarget)target).Schema;
        IAbEntryObject entry = schema.CreateObject<IAbEntryObject>();
        entry.Key.Assign((MxEntityKey)Key);
        ApplyScope(merged, schema, scope, entry);
        mutable.SetObject((IObject)entry);
    }

    /// <summary>
    /// Two names get special conversions from the side chosen by useNew; every other name goes to
    /// the base implementation.
    /// </summary>
    protected override void ApplyValueChange(IValue value, string name, ValuePair<IValue> pair, bool useNew)
    {
        if (name == StringTableLoader.GetString(54675))
        {
            // The chosen side must be an IIntegerValue and the target a TerritoryObject; the "as"
            // cast yields null otherwise, and SetIntegerKey then dereferences it.
            SetIntegerKey((TerritoryObject)value, (useNew ? pair.New : pair.Org) as IIntegerValue);
            return;
        }
        if (name == StringTableLoader.GetString(16684))
        {
            SetBooleanValue((BooleanFieldValue)value, (useNew ? pair.New : pair.Org) as IIntegerValue);
            return;
        }
        base.ApplyValueChange(value, name, pair, useNew);
    }

    protected void SetIntegerKey(TerritoryObject target, IIntegerValue source)
    {
        // The target is cleared first, so a source without a value leaves it empty rather than
        // holding an old value.
        target.Clear();
        if (!source.HasValue)
        {
            return;
        }
        target.Key.Assign(source.Value);
    }

    protected void SetBooleanValue(BooleanFieldValue target, IIntegerValue source)
    {
        target.Clear();
        if (!source.HasValue)
        {
            return;
        }
        // Any positive value gives true, while zero or a negative value gives false; for example 2
        // gives true and -1 gives false.
        target.Value = source.Value > 0;
    }
}
