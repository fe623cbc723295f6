/*
 * Turns audit-log records for one appointment into before-and-after field values, then writes
 * those values onto a mutable or schema object. ReadRecord takes the identity from the first
 * accepted record and checks each later record against it. It parses each record's new and
 * original XML through ParseAuditXml into the shared Changes dictionary, keyed by column, with a
 * ValuePair holding an Org side and a New side. Populate and ApplyModified later walk a scope's
 * columns, pick one side of each pair, and assign it through typed Apply* helpers. The nested
 * ScalarValue, RecordValue and ListValue classes are the IValue containers stored in Changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Valraria.Model;

internal class AppointmentAuditEntry : AuditEntry {
  private AppointmentKey key_;
  public AppointmentKey Key {
    get { return key_; }
    protected set { key_ = value; }
  }
  /// <summary>
  /// The writeable argument is accepted but not stored; only the key and context are kept.
  /// </summary>
  public AppointmentAuditEntry(IAccessContext context, AppointmentKeyAdapter key, bool writeable) :
    base(context)
  {
    this.Key = key;
  }
  /// <summary>
  /// Returns true when the record was passed to ReadRecord. Before any record has been read
  /// (Created is null) every record is accepted. After that, only records from the one matching
  /// data source with the same KeyId and KeyNumber are accepted.
  /// </summary>
  public override bool ShouldIgnoreRecord(AuditLogEntry record)
  {
    bool check = false;
    if (Created == null)
    {
      check = true;
    }
    else
    {
      if (record.DataSource == StringTableLoader.GetString(36412))
        check = record.KeyId == KeyId && record.KeyNumber == KeyNumber;
    }
    if (check)
      ReadRecord(record);
    return check;
  }
  /// <summary>
  /// On creation, only the key is recorded as the anchor and any previously set object is dropped,
  /// so no field values are carried.
  /// </summary>
  public override void ApplyCreated(Mutable mutable, IScope scope)
  {
    mutable.Anchor = Key;
    mutable.Object = null;
  }
  /// <summary>
  /// The status flag passed to ApplyFieldValues is true only for the one matching operation type.
  /// In ApplyFieldValue, true selects the New side of each pair and false the Org side.
  /// </summary>
  public override void Populate(IObject @object, MxObjectSchema schema, IScope scope)
  {
    @object.GetKey().TryParse(Key);
    ApplyFieldValues(OperationType == StringTableLoader.GetString(36342), schema, scope, @object);
  }
  /// <summary>
  /// Skips the matching operation type entirely. If the target's scope asks for no more than the
  /// listed key property, only the anchor key is set. Otherwise a fresh appointment object is built
  /// from the Org side of each change (status false).
  /// </summary>
  public override void ApplyModified(Mutable mutable, IScope scope)
  {
    if (OperationType == StringTableLoader.GetString(36342))
      return;

    MutableTarget m;
    if (!mutable.Schema.TryGetTarget(StringTableLoader.GetString(26867), out m))
      return;

    IScope t = scope.GetPropertyScope(m.Name);
    if (Scope.HasLessOrAll(t, new string[] { StringTableLoader.GetString(16879) }))
    {
      mutable.SetAnchor(Key);
    }
    else
    {
      // The cast assumes the target found under this name is always an AppointmentMutableTarget;
      // any other target type throws InvalidCastException here.
      AppointmentSchema schema = ((AppointmentMutableTarget)m).Schema;
      IAppointmentObject object_ = schema.CreateObject<IAppointmentObject>();
      object_.Key.Assign(Key);
      ApplyFieldValues(false, schema, t, object_);
      mutable.SetObject(object_);
    }
  }
  /// <summary>
  /// Mirrors ApplyModified but skips a different operation type and builds the object from the New
  /// side of each change (status true).
  /// </summary>
  public override void Populate(Mutable mutable, IScope scope)
  {
    if (OperationType == StringTableLoader.GetString(24716))
      return;

    MutableTarget m;
    if (!mutable.Schema.TryGetTarget(StringTableLoader.GetString(26867), out m))
      return;

    IScope t = scope.GetPropertyScope(m.Name);
    if (Scope.HasLessOrAll(t, new string[] { StringTableLoader.GetString(16879) }))
    {
      mutable.SetAnchor(Key);
    }
    else
    {
      AppointmentSchema schema = ((AppointmentMutableTarget)m).Schema;
      IAppointmentObject object_ = schema.CreateObject<IAppointmentObject>();
      object_.Key.Assign(Key);
      ApplyFieldValues(true, schema, t, object_);
      mutable.SetObject(object_);
    }
  }
  /// <summary>
  /// The first record sets the entry's identity fields. Every later record must share its
  /// OperationId, KeyId, KeyNumber and EntityType, or an AuditLogException is thrown. A later
  /// record from the matching source can still update OperationType, but only to the one specific
  /// value checked here.
  /// </summary>
  public override void ReadRecord(AuditLogEntry record)
  {
    string created = Created;

    bool status = false;

    if (created == null)
    {
      status = true;

      KeyId = record.KeyId;
      KeyNumber = record.KeyNumber;
      Created = record.CreatedAt;
      Creator = record.Creator;
      Application = record.Application;
      OperationId = record.OperationId;
      OperationTag = record.OperationTag;
      // Records from any other data source get a fixed operation type instead of the record's own
      // value.
      OperationType = record.DataSource == StringTableLoader.GetString(36412) ? record.OperationType : StringTableLoader.GetString(59998);
      Source = StringTableLoader.GetString(26765);
      EntityType = record.EntityType;
    }
    else
    {
      if (OperationId != record.OperationId)
        throw new AuditLogException(ErrorCode.OperationIdProcessAuditLog);
      if (KeyId != record.KeyId || KeyNumber != record.KeyNumber || EntityType != record.EntityType)
        throw new AuditLogException(ErrorCode.DataKeyProcessAuditLog);
      if (record.DataSource == StringTableLoader.GetString(36412) && record.OperationType == StringTableLoader.GetString(59998))
        OperationType = record.OperationType;
    }

    if (record.DataSource == StringTableLoader.GetString(36412))
    {
      int type = 0;
      // The numeric record type defaults to 0 and decides how ParseAuditXml routes its one
      // type-dependent element. Convert.ToInt32 throws if the selected text is not an integer.
      SelectParsed(record, StringTableLoader.GetString(36336), (t) => type = Convert.ToInt32(t), 0);

      // New data is parsed first with org false, using the original data's first child as a
      // fallback source. Original data is then parsed with org true, so MergeValue keeps the
      // earliest Org value it sees.
      if (record.NewData != null)
        ParseAuditXml(type, record.NewData.ChildNodes[0], record.OriginalData != null ? record.OriginalData.ChildNodes[0] : null, false, true);
      if (record.OriginalData != null)
        ParseAuditXml(type, record.OriginalData.ChildNodes[0], null, true, status);
    }
  }
  /// <summary>
  /// Both the out count and the return value equal the number of distinct columns collected in
  /// Changes so far.
  /// </summary>
  public override int NextIndex(ref int count)
  {
    count = Changes.Count;
    return Changes.Count;
  }
  /// <summary>
  /// Fills the name and id fields of an address-book or lead record from node only when the record
  /// lacks them. Values already taken from the new data are kept.
  /// </summary>
  internal void ApplyUserInfo(RecordValue record, XmlNode node, string nameField, string idField)
  {
    if (!record.HasField(StringTableLoader.GetString(30314)) && node != null)
      TryInvokeText((t) => record[StringTableLoader.GetString(30314)] = t, node, nameField);

    if (!record.HasField(StringTableLoader.GetString(28560)) && node != null)
      TryInvokeText((t) => record[StringTableLoader.GetString(28560)] = Convert.ToInt32(t), node, idField);
  }
  /// <summary>
  /// Scans the direct children of node. Three element names become string changes, and four more
  /// build up at most one address-book record and one lead record, each with a name field and an
  /// integer id. One further element is routed by type: 1 or 101 gives a string column, 2 gives a
  /// list column, and any other type keeps its text in content. node2, when given, is the fallback
  /// source for values missing from node.
  /// </summary>
  protected void ParseAuditXml(int type, XmlNode node, XmlNode node2, bool org, bool status)
  {
    string content = null;
    RecordValue abEntry = null;
    RecordValue leadEntry = null;

    foreach (XmlNode i in node.ChildNodes)
    {
      string name = i.Name;

      if (name == StringTableLoader.GetString(36231))
      {
        AddStringValue(ref Changes, StringTableLoader.GetString(32036), i.InnerText, org, status);
      }
      else if (name == StringTableLoader.GetString(36239))
      {
        AddStringValue(ref Changes, StringTableLoader.GetString(16539), i.InnerText, org, status);
      }
      else if (name == StringTableLoader.GetString(36240))
      {
        AddStringValue(ref Changes, StringTableLoader.GetString(32044), i.InnerText, org, status);
      }
      else if (name == StringTableLoader.GetString(36249))
      {
        ModelHelpers.EnsureObject<RecordValue>(ref abEntry)[StringTableLoader.GetString(30314)] = i.InnerText;
      }
      else if (name == StringTableLoader.GetString(36259))
      {
        // Convert.ToInt32 throws on non-numeric id text, which aborts parsing of this record.
        ModelHelpers.EnsureObject<RecordValue>(ref abEntry)[StringTableLoader.GetString(28560)] = Convert.ToInt32(i.InnerText);
      }
      else if (name == StringTableLoader.GetString(36274))
      {
        ModelHelpers.EnsureObject<RecordValue>(ref leadEntry)[StringTableLoader.GetString(30314)] = i.InnerText;
      }
      else if (name == StringTableLoader.GetString(36282))
      {
        ModelHelpers.EnsureObject<RecordValue>(ref leadEntry)[StringTableLoader.GetString(28560)] = Convert.ToInt32(i.InnerText);
      }
      else if (name == StringTableLoader.GetString(36174))
      {
        if (type == 1 || type == 101)
        {
          AddStringValue(ref Changes, StringTableLoader.GetString(17688), i.InnerText, org, status);
        }
        else if (type == 2)
        {
          AddObjectValue(ref Changes, StringTableLoader.GetString(53112), i.InnerText, org, status);
        }
        else
        {
          content = i.InnerText;
        }
      }
    }

    // Only type 0 stores content. For example, with type 5 the text goes into content and is then
    // discarded. An empty content is replaced from node2 when one is present.
    if (type == 0)
    {
      if (string.IsNullOrEmpty(content) && node2 != null)
        TryInvokeText((t) => content = t, node2, StringTableLoader.GetString(36183));

      AddObjectValue(ref Changes, StringTableLoader.GetString(30096), content, org, status);
    }

    if (ModelHelpers.HasValue(abEntry))
    {
      ApplyUserInfo(abEntry, node2, StringTableLoader.GetString(36187), StringTableLoader.GetString(36200));
      AddRecordValue(ref Changes, StringTableLoader.GetString(53096), abEntry, org, status);
    }
    if (ModelHelpers.HasValue(leadEntry))
    {
      ApplyUserInfo(leadEntry, node2, StringTableLoader.GetString(36218), StringTableLoader.GetString(36109));
      AddRecordValue(ref Changes, StringTableLoader.GetString(53106), leadEntry, org, status);
    }
  }
  /// <summary>
  /// Finds or creates the pair for col, then fills the requested side. The New side is loaded on
  /// every call, so the last write wins. The Org side is loaded only while it has no value, so the
  /// first write wins. For example, original values "A" and then "B" leave Org as "A". If the
  /// existing side is not of type T, p is null and nothing is loaded. The status argument is not
  /// consulted.
  /// </summary>
  protected void MergeValue<T>(
    ref Dictionary<string, ValuePair<IValue>> values, string col, bool org, bool status,
    Func<T> createFunc, Action<T> loadFunc)
    where T : ScalarValue
  {
    ValuePair<IValue> v;
    if (!values.TryGetValue(col, out v))
    {
      v = new ValuePair<IValue>();
      values.Add(col, v);
    }

    T p = null;

    if (org)
    {
      if (v.Org == null)
        v.Org = p = createFunc();
      else
        p = v.AsOrg<T>();
    }
    else
    {
      if (v.New == null)
        v.New = p = createFunc();
      else
        p = v.AsNew<T>();
    }

    if (p == null)
      return;

    if (!org)
    {
      loadFunc(p);
    }
    else
    {
      if (!p.HasValue)
        loadFunc(p);
    }
  }
  /// <summary>
  /// Same lookup as MergeValue, but loadFunc always runs, so repeated calls append to the list on
  /// either side instead of replacing it.
  /// </summary>
  protected void MergeListValue<T>(
    ref Dictionary<string, ValuePair<IValue>> values, string col, bool org, bool status,
    Func<T> createFunc, Action<T> loadFunc)
    where T : ListValue
  {
    ValuePair<IValue> v;
    if (!values.TryGetValue(col, out v))
    {
      v = new ValuePair<IValue>();
      values.Add(col, v);
    }

    T p = null;

    if (org)
    {
      if (v.Org == null)
        v.Org = p = createFunc();
      else
        p = v.AsOrg<T>();
    }
    else
    {
      if (v.New == null)
        v.New = p = createFunc();
      else
        p = v.AsNew<T>();
    }

    if (p == null)
      return;

    loadFunc(p);
  }
  protected void AddStringValue(
    ref Dictionary<string, ValuePair<IValue>> values, string col, object value, bool org, bool status)
  {
    MergeValue<ScalarValue>(ref values, col, org, status, () => new ScalarValue(), (t) => t.SetValue(value));
  }
  protected void AddObjectValue(
    ref Dictionary<string, ValuePair<IValue>> values, string col, object value, bool org, bool status)
  {
    // Each call adds one ScalarValue, so a column written twice holds two entries; duplicates are
    // removed later by Distinct in the Apply* helpers.
    MergeListValue<ListValue>(ref values, col, org, status, () => new ListValue(), (t) => t.Add(new ScalarValue(value)));
  }
  internal void AddRecordValue(
    ref Dictionary<string, ValuePair<IValue>> values, string col, RecordValue record, bool org, bool status)
  {
    MergeListValue<ListValue>(ref values, col, org, status, () => new ListValue(), (t) => t.Add(record));
  }
  /// <summary>
  /// Columns in the scope that are missing from the schema, or that have no entry in Changes, leave
  /// the object untouched. Changes is keyed by the field code's ID, not by the column name.
  /// </summary>
  protected void ApplyFieldValues(bool status, MxObjectSchema schema, IScope scope, IObject @object)
  {
    foreach (string col in scope.GetScope())
    {
      MxFieldSchema field = schema[col];
      if (field == null)
        continue;

      ValuePair<IValue> v;
      if (Changes.TryGetValue(field.Code.ID, out v))
        ApplyFieldValue(@object, col, field, v, status);
    }
  }
  /// <summary>
  /// The org flag picks the side: true applies v.New, false applies v.Org. Four named columns use
  /// dedicated converters, and the rest are routed by schema type. A string or date-time field
  /// whose chosen side has no value is cleared. Fields of any other schema type are left unchanged.
  /// </summary>
  protected void ApplyFieldValue(IObject @object, string col, MxFieldSchema f, ValuePair<IValue> v, bool org)
  {
    if (col == StringTableLoader.GetString(30096))
    {
      ApplyUserEnumValues(((IMultiValue)@object).Property<ApptUserEnumField>(col),
        (org ? v.New : v.Org) as ListValue);
    }
    else if (col == StringTableLoader.GetString(53112))
    {
      ApplyResourceEnumValues(((IMultiValue)@object).Property<ResourceEnumField>(col),
        (org ? v.New : v.Org) as ListValue);
    }
    else if (col == StringTableLoader.GetString(17688))
    {
      ApplyLocationValue(((IMultiValue)@object).Property<LocationObject>(col),
        (org ? v.New : v.Org) as ScalarValue);
    }
    else if (col == StringTableLoader.GetString(53096))
    {
      ApplyAbEntryValues(((IMultiValue)@object).Property<AbEntryEnumField>(col),
        (org ? v.New : v.Org) as ListValue);
    }
    else if (f is StringSchema)
    {
      ApplyStringField(@object, col, v, org);
    }
    else if (f is DateTimeSchema)
    {
      ApplyDateTimeField(@object, col, v, org);
    }
  }
  internal void ApplyStringField(IObject @object, string col, ValuePair<IValue> v, bool org)
  {
    if (org)
    {
      if (ModelHelpers.HasValue(v.New))
        ((IMultiValue)@object).Property<IStringValue>(col).Value =
          (string)((ScalarValue)v.New).Value;
      else
        @object.Property2(col).Clear();
    }
    else
    {
      if (ModelHelpers.HasValue(v.Org))
        ((IMultiValue)@object).Property<IStringValue>(col).Value =
          (string)((ScalarValue)v.Org).Value;
      else
        @object.Property2(col).Clear();
    }
  }
  internal void ApplyDateTimeField(IObject @object, string col, ValuePair<IValue> v, bool org)
  {
    if (org)
    {
      if (ModelHelpers.HasValue(v.New))
        ApplyDateValue((string)((ScalarValue)v.New).Value,
          ((IMultiValue)@object).Property<DateTimeField>(col));
      else
        @object.Property2(col).Clear();
    }
    else
    {
      if (ModelHelpers.HasValue(v.Org))
        ApplyDateValue((string)((ScalarValue)v.Org).Value,
          ((IMultiValue)@object).Property<DateTimeField>(col));
      else
        @object.Property2(col).Clear();
    }
  }
  /// <summary>
  /// An empty or unparsable string clears the value. When both parse flags come back true the full
  /// date and time is kept; otherwise only the date part is set.
  /// </summary>
  internal void ApplyDateValue(string v, DateTimeValue value)
  {
    if (string.IsNullOrEmpty(v))
    {
      value.Clear();
    }
    else if (DateTimeSchema.TryParseWithFlags(out DateTime d, out bool d1, out bool d2, v,
      value.Schema.DateTimeContext.IsDatabaseUtc))
    {
      if (d1 && d2)
        value.SetDateTime(d);
      else
        value.SetDate(d);
    }
    else
    {
      value.Clear();
    }
  }
  internal void ApplyUserEnumValues(ApptUserEnumField item, ListValue enums)
  {
    if (!ModelHelpers.HasValue(enums))
    {
      item.Clear();
      return;
    }

    // The field is always cleared first, so the result is exactly the distinct non-empty keys in
    // the list and never a merge with earlier contents.
    item.Clear();
    foreach (ScalarValue org in enums.Distinct())
    {
      if (ModelHelpers.HasValue(org))
      {
        ApptUserObject object_ = item.Schema.CreateObject<ApptUserObject>();
        object_.Key.Assign((string)org.Value);
        item.Add(object_);
      }
    }
  }
  internal void ApplyResourceEnumValues(ResourceEnumField item, ListValue enums)
  {
    if (!ModelHelpers.HasValue(enums))
    {
      item.Clear();
      return;
    }

    item.Clear();
    foreach (ScalarValue org in enums.Distinct())
    {
      if (ModelHelpers.HasValue(org))
      {
        ResourceObject object_ = item.Schema.CreateObject<ResourceObject>();
        object_.Key.Assign((string)org.Value);
        item.Add(object_);
      }
    }
  }
  internal void ApplyLocationValue(LocationObject location, ScalarValue d)
  {
    if (ModelHelpers.HasValue(d))
    {
      // Only the key property of the location is assigned; other location properties are left
      // unchanged.
      location.Property<UidKey>(StringTableLoader.GetString(16879)).Assign(
        (string)d.Value);
    }
    else
    {
      location.Clear();
    }
  }
  internal void ApplyAbEntryValues(AbEntryEnumField item, ListValue enums)
  {
    if (!ModelHelpers.HasValue(enums))
    {
      item.Clear();
      return;
    }

    item.Clear();
    foreach (IValue i in enums.Distinct())
    {
      RecordValue org = i as RecordValue;
      // Entries missing either the name or the integer id are skipped. Both values are needed to
      // build the two-part key.
      if (org.HasField(StringTableLoader.GetString(30314)) && org.HasField(StringTableLoader.GetString(28560)))
      {
        IAbEntryObject object_ = item.Schema.CreateObject<IAbEntryObject>();
        object_.Key.Assign((string)org[StringTableLoader.GetString(30314)], (int)org[StringTableLoader.GetString(28560)]);
        item.Add(object_);
      }
    }
  }
  internal void ApplyLeadValues(LeadEnumField item, ListValue enums)
  {
    if (!ModelHelpers.HasValue(enums))
    {
      item.Clear();
      return;
    }

    item.Clear();
    foreach (IValue i in enums.Distinct())
    {
      RecordValue org = i as RecordValue;
      if (org.HasField(StringTableLoader.GetString(30314)) && org.HasField(StringTableLoader.GetString(28560)))
      {
        ILeadObject object_ = item.Schema.CreateObject<ILeadObject>();
        object_.Key.Assign((string)org[StringTableLoader.GetString(30314)], (int)org[StringTableLoader.GetString(28560)]);
        item.Add(object_);
      }
    }
  }
  /// <summary>
  /// Holds one value plus a separate has-value flag, so null can be stored as a set value.
  /// </summary>
  internal class ScalarValue : IValue
  {
    private bool has_;
    private object val_;
    public bool HasValue
    {
      get { return has_; }
      protected set { has_ = value; }
    }
    public object Value {
      get { return val_; }
      protected set { val_ = value; }
    }
    public bool HasMetadata { get { return false; } }
    public IMetadataObject Metadata { get { return null; } }
    public string DisplayValue { get { return null; } }
    public ScalarValue()
    {
      HasValue = false;
      Value = null;
    }
    public ScalarValue(object value)
    {
      HasValue = true;
      Value = value;
    }
    /// <summary>
    /// Only the flag is reset; the old Value object stays referenced.
    /// </summary>
    public void Clear()
    {
      HasValue = false;
    }
    public void SetValue(object value)
    {
      Value = value;
      HasValue = true;
    }
    public void CopyTo(IValue dest) { }
    public int GetETag() { return 0; }
    public void Compact(IValue o) { }
    /// <summary>
    /// Unset or null values hash to 0, consistent with EqualsValue treating two null values as
    /// equal.
    /// </summary>
    public override int GetHashCode()
    {
      return HasValue && Value != null ? Value.GetHashCode() : 0;
    }
    public override bool Equals(object obj)
    {
      return EqualsValue(obj as ScalarValue);
    }
    /// <summary>
    /// Two instances whose Values are both null compare equal even if only one has HasValue set.
    /// Otherwise equality defers to Value.Equals.
    /// </summary>
    protected bool EqualsValue(ScalarValue value)
    {
      if (value == null)
        return false;

      object v = Value;
      if (v == null)
      {
        if (value.Value == null)
          return true;
      }

      if (Value == null)
        return false;

      return this == value ? true : Value.Equals(value.Value);
    }
  }
  /// <summary>
  /// Named fields, each held as a ScalarValue; used for entries that have both a name and an
  /// integer id.
  /// </summary>
  internal class RecordValue : IValue
  {
    protected Dictionary<string, ScalarValue> fieldValues = new Dictionary<string, ScalarValue>(8);
    /// <summary>
    /// True when at least one field holds a value, so an entry holding only a name still counts as
    /// present.
    /// </summary>
    public bool HasValue { get { return fieldValues.Any((t) => t.Value.HasValue); } }
    public bool HasMetadata { get { return false; } }
    public IMetadataObject Metadata { get { return null; } }
    public string DisplayValue { get { return null; } }
    public object this[string name] {
      get
      {
        // A read of a missing name inserts an empty ScalarValue. This raises the field count that
        // EqualsRecord compares, while HasField still reports false.
        if (!fieldValues.TryGetValue(name, out ScalarValue v))
          fieldValues[name] = v = new ScalarValue();
        return v.Value;
      }
      set
      {
        if (!fieldValues.TryGetValue(name, out ScalarValue v))
          fieldValues[name] = v = new ScalarValue();
        v.SetValue(value);
      }
    }
    public bool HasField(string field)
    {
      if (!fieldValues.TryGetValue(field, out var val))
        return false;
      return val.HasValue;
    }
    public void Clear()
    {
      fieldValues.Clear();
    }
    public void CopyTo(IValue dest) { }
    public int GetETag() { return 0; }
    public void Compact(IValue o) { }
    public override bool Equals(object obj)
    {
      return EqualsRecord(obj as RecordValue);
    }
    protected bool EqualsRecord(RecordValue obj)
    {
      if (obj == null)
        return false;
      if (this == obj)
        return true;
      // Equal counts plus an empty set difference mean every key/value pair matches, with
      // ScalarValue.Equals deciding value equality.
      if (fieldValues.Count == obj.fieldValues.Count)
        return !fieldValues.Except(obj.fieldValues).Any();
      return false;
    }
    public override int GetHashCode()
    {
      int count = fieldValues.Count;
      int hash = 0;

      if (count > 0)
      {
        // Seed 19 and multiplier 31 fold the fields in dictionary order, and unset fields add only
        // the multiplier. For example, one field whose value hashes to 5 gives 19 × 31 + 5 = 594.
        // An empty record hashes to 0.
        int code = 19;
        foreach (var i in fieldValues)
        {
          if (ModelHelpers.HasValue(i.Value))
            code = code * 31 + i.Value.GetHashCode();
          else
            code *= 31;
        }
        hash = code;
      }

      return hash;
    }
  }
  internal class ListValue : IValue, IEnumerable<IValue>
  {
    protected List<IValue> items;
    /// <summary>
    /// HasValue means at least one Add since construction or the last Clear. The items themselves
    /// are not inspected.
    /// </summary>
    public bool HasValue { get { return items != null; } }
    public bool HasMetadata { get { return false; } }
    public IMetadataObject Metadata { get { return null; } }
    public string DisplayValue { get { return null; } }
    public void Clear()
    {
      items = null;
    }
    /// <summary>
    /// The backing list is created on first Add, which is what makes HasValue become true.
    /// </summary>
    public void Add(IValue val)
    {
      if (items == null)
        items = new List<IValue>();
      items.Add(val);
    }
    public void CopyTo(IValue dest) { }
    public int GetETag() { return 0; }
    public void Compact(IValue o) { }
    public IEnumerator<IValue> GetEnumerator()
    {
      if (items == null)
        return null;
      return items.GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
