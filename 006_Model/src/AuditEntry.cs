/*
 * Rebuilds an audit record's field changes as pairs of original and new values, and writes either
 * side onto model objects. Subclasses read each AuditLogEntry, often through the XPath helpers,
 * and pass texts to the Load... methods. These methods find or create a ValuePair per key in a
 * changes dictionary and fill its Org side from original data or its New side from new data.
 * RemoveUnchanged then drops pairs whose sides are equal and compacts the rest. ApplyUidEnum and
 * ApplySecAccess2Lvl fold raw entries into combined ones under a target key. ApplyScope copies the
 * chosen side of each change onto a target object for the names in a scope.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Xml;
using Valraria.Model;
using Valraria.Model.Access;

internal abstract class AuditEntry
{
    /// <summary>
    /// Backing fields for the public properties below, which only subclasses can set.
    /// RemoveUnchanged and ApplyUidEnum read OperationType to decide which sides of a pair count.
    /// </summary>
    private string created;
    private string creator;
    private string application;
    private string operationId;
    private string operationTag;
    private string operationType;
    private string source;
    private int entityType;
    private string keyId;
    private int keyNumber;
    /// <summary>
    /// Holds the currency code once LoadCurrencyCode has resolved it. While it is null, the next
    /// read of the currencyCode property loads it again.
    /// </summary>
    protected string CachedCurrencyCode;
    /// <summary>
    /// Passed to every schema the Load... methods create, and consulted for date parsing and for
    /// the corporate currency.
    /// </summary>
    protected IAccessContext AccessContext;

    public string Created
    {
        get
        {
            return created;
        }
        protected set
        {
            created = value;
        }
    }

    public string Creator
    {
        get
        {
            return creator;
        }
        protected set
        {
            creator = value;
        }
    }

    public string Application
    {
        get
        {
            return application;
        }
        protected set
        {
            application = value;
        }
    }

    public string OperationId
    {
        get
        {
            return operationId;
        }
        protected set
        {
            operationId = value;
        }
    }

    public string OperationTag
    {
        get
        {
            return operationTag;
        }
        protected set
        {
            operationTag = value;
        }
    }

    public string OperationType
    {
        get
        {
            return operationType;
        }
        protected set
        {
            operationType = value;
        }
    }

    public string Source
    {
        get
        {
            return source;
        }
        protected set
        {
            source = value;
        }
    }

    public int EntityType
    {
        get
        {
            return entityType;
        }
        protected set
        {
            entityType = value;
        }
    }

    public string KeyId
    {
        get
        {
            return keyId;
        }
        protected set
        {
            keyId = value;
        }
    }

    public int KeyNumber
    {
        get
        {
            return keyNumber;
        }
        protected set
        {
            keyNumber = value;
        }
    }

    /// <summary>
    /// Change set keyed by field code ID, the key ApplyScope looks up. Org holds the value from
    /// original data and New the value from new data; either may be null when that side was never
    /// loaded.
    /// </summary>
    protected Dictionary<string, ValuePair<IValue>> Changes = new Dictionary<string, ValuePair<IValue>>();

    public AuditEntry(IAccessContext context)
    {
        AccessContext = context;
    }

    /// <summary>
    /// Subclasses implement applying and populating. ApplyScope and ApplyValueChange are the shared
    /// means here for copying one side of Changes onto an object.
    /// </summary>
    public abstract void ApplyCreated(Mutable target, IScope scope);
    public abstract void ApplyModified(Mutable target, IScope scope);
    public abstract void Populate(Mutable target, IScope scope);
    public abstract void Populate(IObject target, MxObjectSchema schema, IScope scope);

    /// <summary>
    /// Returns false, so by default no record is marked to be ignored. Subclasses may override it.
    /// </summary>
    public virtual bool ShouldIgnoreRecord(AuditLogEntry record)
    {
        return false;
    }

    public abstract void ReadRecord(AuditLogEntry record);

    public abstract int NextIndex(ref int index);

    /// <summary>
    /// Returns the inner text of the first node matching xpath under the document's first child. It
    /// returns null when the document, that child or the match is missing. For an empty document
    /// ChildNodes[0] yields null rather than throwing, and the second check handles that case.
    /// </summary>
    protected static string SelectText(XmlDocument document, string xpath)
    {
        if (document == null)
        {
            return null;
        }
        XmlNode node = document.ChildNodes[0];
        if (node == null)
        {
            return null;
        }
        node = node.SelectSingleNode(xpath);
        if (node == null)
        {
            return null;
        }
        return node.InnerText;
    }

    /// <summary>
    /// Wraps SelectText. A missing node gives an empty Nullable, while present text goes through
    /// parse, whose exceptions propagate. Example: with int.Parse, text "7" gives 7 and a missing
    /// node gives null.
    /// </summary>
    protected static Nullable<T> SelectNullable<T>(XmlDocument document, string xpath, Func<string, T> parse) where T : struct
    {
        var text = SelectText(document, xpath);
        if (text != null)
        {
            return new Nullable<T>(parse(text));
        }
        return default(Nullable<T>);
    }

    /// <summary>
    /// Tries the record's new data first and falls back to its original data, so a field present in
    /// both reports the new text. defaultValue is returned only when neither document has the node.
    /// Unlike SelectText, the first child is used without a null check, so each present document
    /// must have one.
    /// </summary>
    protected string SelectFirstText(AuditLogEntry record, string xpath, string defaultValue = null)
    {
        XmlNode node;
        if (record.NewData != null)
        {
            node = record.NewData.ChildNodes[0].SelectSingleNode(xpath);
            if (node != null)
            {
                return node.InnerText;
            }
        }
        if (record.OriginalData != null)
        {
            node = record.OriginalData.ChildNodes[0].SelectSingleNode(xpath);
            if (node != null)
            {
                return node.InnerText;
            }
        }
        return defaultValue;
    }

    /// <summary>
    /// Runs action on the matched node's text and reports whether a node was found. An empty
    /// element still counts as found and passes an empty string.
    /// </summary>
    protected bool TryInvokeText(Action<string> action, XmlNode parent, string xpath)
    {
        XmlNode valueNode = parent.SelectSingleNode(xpath);
        if (valueNode == null)
        {
            return false;
        }
        action(valueNode.InnerText);
        return true;
    }

    /// <summary>
    /// Returns false both when the node is missing and when evaluate rejects the text, so the
    /// result alone cannot tell the two cases apart.
    /// </summary>
    protected bool TryEvaluateText(Func<string, bool> evaluate, XmlNode parent, string xpath)
    {
        XmlNode valueNode = parent.SelectSingleNode(xpath);
        if (valueNode == null)
        {
            return false;
        }
        return evaluate(valueNode.InnerText);
    }

    /// <summary>
    /// When neither document has the text, returns defaultValue without calling parse. Otherwise
    /// parse's result, or its exception, is passed through.
    /// </summary>
    protected T SelectParsed<T>(AuditLogEntry record, string xpath, Func<string, T> parse, T defaultValue = default(T))
    {
        var text = SelectFirstText(record, xpath);
        if (text == null)
        {
            return defaultValue;
        }
        return parse(text);
    }

    /// <summary>
    /// Dispatches on the user-defined field's DataType and reads the value child whose name comes
    /// from the string table for that type. A missing value child leaves changes untouched, and
    /// DataType values other than 0 to 3 are ignored.
    /// </summary>
    protected void LoadUdfField(ref Dictionary<string, ValuePair<IValue>> changes, UdfDefinitionRecord definition, XmlNode node, bool isNew, bool addIfMissing = true)
    {
        XmlNode valueNode;
        switch (definition.DataType)
        {
            case 0:
                valueNode = node.SelectSingleNode(StringTableLoader.GetString(33723));
                if (valueNode == null)
                {
                    return;
                }
                // Yes/no and single-select fields hold one value, so they load as single-select
                // lists. All other text fields accumulate as multi-select lists.
                if (definition.YesNoStyle || definition.SingleSelect)
                {
                    LoadEnumField<string>(ref changes, false, definition.TypeIdCode, valueNode.InnerText, isNew, addIfMissing, r => r);
                    return;
                }
                LoadEnumField<string>(ref changes, true, definition.TypeIdCode, valueNode.InnerText, isNew, addIfMissing, r => r);
                return;
            case 1:
                valueNode = node.SelectSingleNode(StringTableLoader.GetString(34517));
                if (valueNode == null)
                {
                    return;
                }
                LoadDateTimeField(ref changes, definition.TypeIdCode, valueNode.InnerText, isNew, addIfMissing);
                return;
            case 2:
                valueNode = node.SelectSingleNode(StringTableLoader.GetString(34520));
                if (valueNode == null)
                {
                    return;
                }
                // Fields that show a currency symbol load as Currency, so ApplyCurrency can attach
                // a currency code later. The rest load as plain numerics.
                if (definition.DisplayCurrencySymbol)
                {
                    LoadCurrencyField(ref changes, definition.TypeIdCode, valueNode.InnerText, isNew, addIfMissing, null);
                    return;
                }
                LoadNumericField(ref changes, definition.TypeIdCode, valueNode.InnerText, isNew, addIfMissing, null);
                return;
            case 3:
                valueNode = node.SelectSingleNode(StringTableLoader.GetString(34542));
                if (valueNode != null)
                {
                    LoadStringField(ref changes, definition.TypeIdCode, valueNode.InnerText, isNew, addIfMissing);
                }
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// Shorthand for LoadValueCore that builds missing values with T's parameterless constructor.
    /// </summary>
    protected void LoadTypedValue<T>(ref Dictionary<string, ValuePair<IValue>> changes, string key, bool isNew, bool addIfMissing, ValueSetter<T> setter) where T : class, IValue, new()
    {
        this.LoadValueCore<T>(ref changes, key, isNew, addIfMissing, () => new T(), setter);
    }

    /// <summary>
    /// Finds the pair for key, or creates it when addIfMissing allows; without addIfMissing an
    /// unknown key is skipped entirely. It then gets or creates the value on the side chosen by
    /// isNew. The setter receives that value by reference plus the opposite side's value, which may
    /// be null. The setter runs only when the value is non-null, so a side that AsNew or AsOrg
    /// returns as null is left alone.
    /// </summary>
    protected void LoadValueCore<T>(ref Dictionary<string, ValuePair<IValue>> changes, string key, bool isNew, bool addIfMissing, Func<T> create, ValueSetter<T> setter) where T : class, IValue
    {
        T value;
        ValuePair<IValue> pair;
        if (!changes.TryGetValue(key, out pair))
        {
            if (!addIfMissing)
            {
                return;
            }
            pair = new ValuePair<IValue>();
            changes.Add(key, pair);
        }
        if (isNew)
        {
            if (pair.New != null)
            {
                value = pair.AsNew<T>();
            }
            else
            {
                pair.New = value = create();
            }
        }
        else
        {
            if (pair.Org == null)
            {
                pair.Org = value = create();
            }
            else
            {
                value = pair.AsOrg<T>();
            }
        }
        if (value != null)
        {
            setter(ref value, isNew ? pair.AsOrg<T>() : pair.AsNew<T>());
        }
    }

    /// <summary>
    /// Uses the same lookup as LoadValueCore but also decides how repeated loads combine. On the
    /// new side assign runs every time, so the last text wins. On the original side it runs only
    /// while the value has none yet, so the first text that sets one wins. Example: original texts
    /// "A" then "B" leave "A"; new texts "A" then "B" leave "B".
    /// </summary>
    protected void ApplyValue<T>(ref Dictionary<string, ValuePair<IValue>> changes, string key, Func<T> create, Action<T> assign, bool isNew, bool addIfMissing = true) where T : class, IValue
    {
        T value;
        ValuePair<IValue> pair;
        if (!changes.TryGetValue(key, out pair))
        {
            if (!addIfMissing)
            {
                return;
            }
            pair = new ValuePair<IValue>();
            changes.Add(key, pair);
        }
        if (isNew)
        {
            if (pair.New != null)
            {
                value = pair.AsNew<T>();
            }
            else
            {
                pair.New = value = create();
            }
        }
        else
        {
            if (pair.Org == null)
            {
                pair.Org = value = create();
            }
            else
            {
                value = pair.AsOrg<T>();
            }
        }
        if (value == null)
        {
            return;
        }
        if (isNew)
        {
            assign(value);
            return;
        }
        if (!value.HasValue)
        {
            assign(value);
        }
    }

    /// <summary>
    /// Copies the side chosen by useNew onto target for each name the scope returns. Names with no
    /// field in schema, or whose field code has no entry in Changes, are skipped and their
    /// properties stay untouched. target must implement IMultiValue, otherwise the cast throws.
    /// </summary>
    protected void ApplyScope(bool useNew, MxObjectSchema schema, IScope scope, IObject target)
    {
        foreach (string name in scope.GetScope())
        {
            MxFieldSchema field = schema[name];
            if (field == null)
            {
                continue;
            }
            ValuePair<IValue> pair;
            if (Changes.TryGetValue(field.Code.ID, out pair))
            {
                ApplyValueChange(((IMultiValue)target).Property<IValue>(name), field.Code.ID, pair, useNew);
            }
        }
    }

    /// <summary>
    /// Picks a copier by the target's type, checking in this order and stopping at the first match.
    /// The source side is cast with as, so a source of another type arrives as null and the copier
    /// only clears the target.
    /// </summary>
    protected virtual void ApplyValueChange(IValue target, string key, ValuePair<IValue> pair, bool useNew)
    {
        var stringEnum = target as StringEnumField;
        if (stringEnum != null)
        {
            ApplyStringEnum(stringEnum, (useNew ? pair.New : pair.Org) as MxListEnumBase<string>);
            return;
        }
        if (target is StringValue)
        {
            ApplyStringValue((StringValue)target, (useNew ? pair.New : pair.Org) as StringValue);
            return;
        }
        if (target is ICurrency)
        {
            ApplyCurrency(target as ICurrency, (useNew ? pair.New : pair.Org) as ICurrency);
            return;
        }
        ApplyGenericValue(target, useNew ? pair.New : pair.Org);
    }

    /// <summary>
    /// Always clears first, so a null source leaves the target empty. For an encrypted field the
    /// source is not copied; the target gets a fixed text from the string table instead.
    /// </summary>
    protected void ApplyStringValue(StringValue target, StringValue source)
    {
        if (target == null)
        {
            return;
        }
        target.Clear();
        if (source == null)
        {
            return;
        }
        if (target.Schema.Encrypted)
        {
            target.Value = StringTableLoader.GetString(57401);
            return;
        }
        source.CopyTo(target);
    }

    /// <summary>
    /// Clears both the amount and the currency code before copying, so nothing of the target's
    /// earlier value survives. When the source has no currency code, the default from currencyCode
    /// is filled in after the copy.
    /// </summary>
    protected void ApplyCurrency(ICurrency target, ICurrency source)
    {
        if (target == null)
        {
            return;
        }
        target.Clear();
        target.CurrencyCode = null;
        if (source == null)
        {
            return;
        }
        source.CopyTo(target);
        if (string.IsNullOrEmpty(source.CurrencyCode))
        {
            target.CurrencyCode = currencyCode;
        }
    }

    /// <summary>
    /// Clears the target and copies the source onto it when there is one; a null source leaves the
    /// target empty.
    /// </summary>
    protected void ApplyGenericValue(IValue target, IValue source)
    {
        if (target == null)
        {
            return;
        }
        target.Clear();
        if (source != null)
        {
            source.CopyTo(target);
        }
    }

    /// <summary>
    /// Loads text as a string value. Per ApplyValue, later texts replace earlier ones only on the
    /// new side.
    /// </summary>
    protected void LoadStringField(ref Dictionary<string, ValuePair<IValue>> changes, string key, string text, bool isNew, bool addIfMissing = true)
    {
        ApplyValue<StringValue>(ref changes, key, () => new StringSchema(AccessContext, new FieldCode(StringTableLoader.GetString(62622))).CreateObject<StringValue>(), r => r.Value = text, isNew, addIfMissing);
    }

    /// <summary>
    /// Empty or unparsable text still creates the date value but leaves it unset, so a later text
    /// on the original side can still fill it. Text with both a date and a time part sets a full
    /// date-time, and any other parsed result sets only the date. Whether the database stores UTC
    /// is passed to the parser.
    /// </summary>
    protected void LoadDateTimeField(ref Dictionary<string, ValuePair<IValue>> changes, string key, string text, bool isNew, bool addIfMissing = true)
    {
        ApplyValue<DateTimeValue>(ref changes, key, () => new DateTimeSchema(AccessContext.DateTimeContext, AccessContext, new FieldCode(StringTableLoader.GetString(53437))).CreateObject<DateTimeValue>(), r =>
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            DateTime value;
            bool hasDate, hasTime;
            if (!DateTimeSchema.TryParseWithFlags(out value, out hasDate, out hasTime, text, AccessContext.DateTimeContext.IsDatabaseUtc))
            {
                return;
            }
            if (hasDate & hasTime)
            {
                r.SetDateTime(value);
                return;
            }
            r.SetDate(value);
        }, isNew, addIfMissing);
    }

    /// <summary>
    /// Default parsing uses Convert.ToInt32 under the current culture. A null text parses to 0, and
    /// bad text throws FormatException out of the assign step.
    /// </summary>
    protected void LoadIntegerField(ref Dictionary<string, ValuePair<IValue>> changes, string key, string text, bool isNew, bool addIfMissing = true, Func<string, int> parse = null)
    {
        parse = parse ?? (s => Convert.ToInt32(s));
        ApplyValue<IntegerValue>(ref changes, key, () => new IntegerSchema(AccessContext, new FieldCode(StringTableLoader.GetString(34444))).CreateObject<IntegerValue>(), r => r.Value = parse(text), isNew, addIfMissing);
    }

    /// <summary>
    /// Works like LoadIntegerField, but with a 64-bit value parsed by Convert.ToInt64.
    /// </summary>
    protected void LoadLongField(ref Dictionary<string, ValuePair<IValue>> changes, string key, string text, bool isNew, bool addIfMissing = true, Func<string, long> parse = null)
    {
        parse = parse ?? (s => Convert.ToInt64(s));
        ApplyValue<LongValue>(ref changes, key, () => new LongSchema(AccessContext, new FieldCode(StringTableLoader.GetString(34452))).CreateObject<LongValue>(), r => r.Value = parse(text), isNew, addIfMissing);
    }

    /// <summary>
    /// Default parsing uses the invariant culture, so "1.5" reads as 1.5 whatever the thread
    /// culture is.
    /// </summary>
    protected void LoadNumericField(ref Dictionary<string, ValuePair<IValue>> changes, string key, string text, bool isNew, bool addIfMissing = true, Func<string, double> parse = null)
    {
        parse = parse ?? (s => Convert.ToDouble(s, CultureInfo.InvariantCulture));
        ApplyValue<Numeric>(ref changes, key, () => new NumericSchema(AccessContext, new FieldCode(StringTableLoader.GetString(61030))).CreateObject<Numeric>(), r => r.Value = parse(text), isNew, addIfMissing);
    }

    /// <summary>
    /// Stores only the amount. The currency code stays unset here and is supplied by ApplyCurrency
    /// when the value is copied out. Subclasses may override this method.
    /// </summary>
    protected virtual void LoadCurrencyField(ref Dictionary<string, ValuePair<IValue>> changes, string key, string text, bool isNew, bool addIfMissing = true, Func<string, double> parse = null)
    {
        parse = parse ?? (s => Convert.ToDouble(s, CultureInfo.InvariantCulture));
        ApplyValue<Currency>(ref changes, key, () => new CurrencySchema(AccessContext, new FieldCode(StringTableLoader.GetString(28405))).CreateObject<Currency>(), r => r.Value = parse(text), isNew, addIfMissing);
    }

    /// <summary>
    /// Default parsing treats any integer above zero as true: "1" gives true, while "0" and "-1"
    /// give false.
    /// </summary>
    protected void LoadBooleanField(ref Dictionary<string, ValuePair<IValue>> changes, string key, string text, bool isNew, bool addIfMissing = true, Func<string, bool> parse = null)
    {
        parse = parse ?? (s => Convert.ToInt32(s) > 0);
        ApplyValue<IBooleanValue>(ref changes, key, () => new BooleanSchema(AccessContext, new FieldCode(StringTableLoader.GetString(34449))).CreateObject<BooleanFieldValue>(), r => r.Value = parse(text), isNew, addIfMissing);
    }

    /// <summary>
    /// Multi-select lists add every text on both sides, so repeated entries accumulate.
    /// Single-select lists add every new text, but add an original text only while the list is
    /// still empty, which keeps the first original.
    /// </summary>
    protected void LoadEnumField<T>(ref Dictionary<string, ValuePair<IValue>> changes, bool multiSelect, string key, string text, bool isNew, bool addIfMissing, Func<string, T> parse)
    {
        if (multiSelect)
        {
            LoadTypedValue<MxListEnumBase<T>>(ref changes, key, isNew, addIfMissing, (ref MxListEnumBase<T> list, MxListEnumBase<T> other) => list.Add(parse(text)));
            return;
        }
        LoadTypedValue<MxListEnumBase<T>>(ref changes, key, isNew, addIfMissing, (ref MxListEnumBase<T> list, MxListEnumBase<T> other) =>
        {
            if (isNew)
            {
                list.Add(parse(text));
                return;
            }
            if (!list.HasValue)
            {
                list.Add(parse(text));
            }
        });
    }

    protected void ApplyStringEnum(StringEnumField target, MxListEnumBase<string> source)
    {
        // A missing or empty source clears the target. Otherwise the target is cleared and takes
        // the source's items, so no earlier item stays.
        if (source == null || !source.HasValue)
        {
            target.Clear();
            return;
        }
        target.Clear();
        foreach (string item in source)
        {
            // Null items are kept as empty keys rather than dropped, so the target has as many
            // items as the source.
            target.Add(item == null ? new StringItemKey() : new StringItemKey(item));
        }
    }

    /// <summary>
    /// The original side is built once, from the first text, through the UidKey constructor; later
    /// original texts are ignored. The new side is created empty and then set from every text, with
    /// a null or empty text clearing it, so the last new text wins.
    /// </summary>
    protected void LoadUidKey(ref Dictionary<string, ValuePair<IValue>> changes, string key, string text, bool isNew, bool addIfMissing = true)
    {
        UidKey uid;
        ValuePair<IValue> pair;
        if (!changes.TryGetValue(key, out pair))
        {
            if (!addIfMissing)
            {
                return;
            }
            pair = new ValuePair<IValue>();
            changes.Add(key, pair);
        }
        if (isNew)
        {
            if (pair.New != null)
            {
                uid = pair.AsNew<UidKey>();
            }
            else
            {
                pair.New = uid = new UidKey();
            }
        }
        else
        {
            if (pair.Org == null)
            {
                pair.Org = uid = new UidKey(text, false);
            }
            else
            {
                uid = null;
            }
        }
        if (uid != null && isNew)
        {
            if (!string.IsNullOrEmpty(text))
            {
                uid.Assign(text);
                return;
            }
            uid.Clear();
        }
    }

    /// <summary>
    /// mode 0 skips keys not yet in changes, and any other mode may add them. A negative mode adds
    /// every text on both sides. A positive mode adds every new text, but adds an original text
    /// only while the list is empty.
    /// </summary>
    protected void LoadStringEnumField(ref Dictionary<string, ValuePair<IValue>> changes, string key, string text, bool isNew, int mode)
    {
        LoadTypedValue<MxListEnumBase<string>>(ref changes, key, isNew, mode != 0, (ref MxListEnumBase<string> list, MxListEnumBase<string> other) =>
        {
            if (mode < 0)
            {
                list.Add(text);
                return;
            }
            if (isNew)
            {
                list.Add(text);
                return;
            }
            if (!list.HasValue)
            {
                list.Add(text);
            }
        });
    }

    /// <summary>
    /// Follows the same mode rules as LoadStringEnumField. With a non-negative mode the flag and
    /// the text are applied separately. Each is set on every new load, but on the original side
    /// only while the access has no flag, or no uid, yet. A null flag or null text leaves its own
    /// part unchanged.
    /// </summary>
    protected void LoadSecAccessField(ref Dictionary<string, ValuePair<IValue>> changes, string key, int? flag, string text, bool isNew, int mode)
    {
        LoadTypedValue<AuditLogSecAccess>(ref changes, key, isNew, mode != 0, (ref AuditLogSecAccess access, AuditLogSecAccess other) =>
        {
            if (mode < 0)
            {
                access.Add(text);
                return;
            }
            if (flag.HasValue)
            {
                if (isNew)
                {
                    access.Set(flag.Value);
                }
                else if (!access.HasFlag())
                {
                    access.Set(flag.Value);
                }
            }
            if (text == null)
            {
                return;
            }
            if (isNew)
            {
                access.Set(text);
                return;
            }
            if (!access.HasUid())
            {
                access.Set(text);
            }
        });
    }

    /// <summary>
    /// Keys are collected and removed after the loop, because removing from a Dictionary while
    /// enumerating it throws. Unless OperationType is one of the two types read here, a pair is
    /// unchanged when both sides are equal or both are null. An unchanged pair is removed only if
    /// filter is null or accepts it. Other pairs are compacted against the opposite side: New when
    /// present and the type is not the first, otherwise Org when present and the type is not the
    /// second.
    /// </summary>
    protected void RemoveUnchanged(ref Dictionary<string, ValuePair<IValue>> changes, Func<string, ValuePair<IValue>, bool> filter = null)
    {
        var keys = new List<string>();
        foreach (var entry in changes)
        {
            bool unchanged = false;
            bool isSkipped = OperationType == StringTableLoader.GetString(36342);
            if (!isSkipped && OperationType != StringTableLoader.GetString(24716))
            {
                if (entry.Value.Org != null && entry.Value.New != null)
                {
                    unchanged = entry.Value.Org.Equals((object)entry.Value.New);
                }
                else if (entry.Value.Org == null && entry.Value.New == null)
                {
                    unchanged = true;
                }
            }
            if (unchanged)
            {
                if (filter == null || filter(entry.Key, entry.Value))
                {
                    keys.Add(entry.Key);
                }
                continue;
            }
            if (entry.Value.New != null && OperationType != StringTableLoader.GetString(36342))
            {
                entry.Value.New.Compact(entry.Value.Org);
                continue;
            }
            if (entry.Value.Org != null && OperationType != StringTableLoader.GetString(24716))
            {
                entry.Value.Org.Compact(entry.Value.New);
            }
        }
        foreach (var key in keys)
        {
            changes.Remove(key);
        }
    }

    /// <summary>
    /// Replaces the string list under sourceKey with a uid-key pair under targetKey. Blank items,
    /// and items matching a string-table marker ignoring case, are dropped. The original list is
    /// skipped for one operation type and the new list for the other, the same two types
    /// RemoveUnchanged checks. DiffLists then splits the keys into Org and New. Because sourceKey
    /// is removed before the add, targetKey may equal it; any other existing targetKey makes Add
    /// throw.
    /// </summary>
    protected void ApplyUidEnum(ref Dictionary<string, ValuePair<IValue>> changes, string targetKey, string sourceKey)
    {
        ValuePair<IValue> pair;
        changes.TryGetValue(sourceKey, out pair);
        if (pair == null)
        {
            return;
        }
        Func<string, bool> isUsable = s => !string.IsNullOrEmpty(s) && string.Compare(s, StringTableLoader.GetString(61852), StringComparison.OrdinalIgnoreCase) != 0;
        var addedKeys = new List<UidKey>();
        var removedKeys = new List<UidKey>();
        var orgUdfData = pair.AsOrg<MxListEnumBase<string>>();
        if (orgUdfData != null && OperationType != StringTableLoader.GetString(36342))
        {
            foreach (string item in orgUdfData)
            {
                if (isUsable(item))
                {
                    removedKeys.Add(new UidKey(item, false));
                }
            }
        }
        var newUdfData = pair.AsNew<MxListEnumBase<string>>();
        if (newUdfData != null && OperationType != StringTableLoader.GetString(24716))
        {
            foreach (string item in newUdfData)
            {
                if (isUsable(item))
                {
                    addedKeys.Add(new UidKey(item, false));
                }
            }
        }
        changes.Remove(sourceKey);
        var schema = new UidKeyEnumSchema(AccessContext, new FieldCode(StringTableLoader.GetString(34553)));
        UidKeyEnum orgKeys = schema.CreateObject<UidKeyEnum>();
        orgKeys.SetKeys(this.DiffLists<UidKey>(removedKeys, addedKeys, false));
        UidKeyEnum newKeys = schema.CreateObject<UidKeyEnum>();
        newKeys.SetKeys(this.DiffLists<UidKey>(removedKeys, addedKeys, true));
        pair = new ValuePair<IValue>
        {
            Org = orgKeys,
            New = newKeys
        };
        changes.Add(targetKey, pair);
    }

    /// <summary>
    /// Combines the user and group access entries into one two-level access pair under targetKey,
    /// and removes both source keys. Each present entry is first reduced by MergeSecAccess to lists
    /// of removed and added uids, while a missing entry leaves its list empty on both sides.
    /// Nothing happens when neither key is present.
    /// </summary>
    protected void ApplySecAccess2Lvl(ref Dictionary<string, ValuePair<IValue>> changes, string targetKey, string userKey, string groupKey, IAccessContext context)
    {
        ValuePair<IValue> user;
        changes.TryGetValue(userKey, out user);
        ValuePair<IValue> group;
        changes.TryGetValue(groupKey, out group);
        if (user == null && group == null)
        {
            return;
        }
        ValuePair<IValue> userShare = null;
        ValuePair<IValue> groupShare = null;
        if (user != null)
        {
            userShare = MergeSecAccess(user.Org as AuditLogSecAccess, user.New as AuditLogSecAccess);
        }
        if (group != null)
        {
            groupShare = MergeSecAccess(group.Org as AuditLogSecAccess, group.New as AuditLogSecAccess);
        }
        changes.Remove(userKey);
        changes.Remove(groupKey);
        ValuePair<IValue> result = new ValuePair<IValue>
        {
            Org = new SecAccess2LvlSchema(context, new FieldCode(StringTableLoader.GetString(29978))).CreateObject<SecAccess2LvlObject>(),
            New = new SecAccess2LvlSchema(context, new FieldCode(StringTableLoader.GetString(29978))).CreateObject<SecAccess2LvlObject>()
        };
        // The property named by the first string-table entry receives the user lists, and the one
        // named by the second receives the group lists. The Org side gets removed uids and the New
        // side gets added uids.
        if (userShare != null)
        {
            ((SecAccessList)userShare.Org).CopyTo(((SecAccess2LvlObject)result.Org).Property<SecAccessList>(StringTableLoader.GetString(53344)));
            ((SecAccessList)userShare.New).CopyTo(((SecAccess2LvlObject)result.New).Property<SecAccessList>(StringTableLoader.GetString(53344)));
        }
        else
        {
            ((SecAccess2LvlObject)result.Org).Property<SecAccessList>(StringTableLoader.GetString(53344)).Clear();
            ((SecAccess2LvlObject)result.New).Property<SecAccessList>(StringTableLoader.GetString(53344)).Clear();
        }
        if (groupShare != null)
        {
            ((SecAccessList)groupShare.Org).CopyTo(((SecAccess2LvlObject)result.Org).Property<SecAccessList>(StringTableLoader.GetString(54899)));
            ((SecAccessList)groupShare.New).CopyTo(((SecAccess2LvlObject)result.New).Property<SecAccessList>(StringTableLoader.GetString(54899)));
        }
        else
        {
            ((SecAccess2LvlObject)result.Org).Property<SecAccessList>(StringTableLoader.GetString(54899)).Clear();
            ((SecAccess2LvlObject)result.New).Property<SecAccessList>(StringTableLoader.GetString(54899)).Clear();
        }
        changes.Add(targetKey, result);
    }

    /// <summary>
    /// Merge is called on current before any list is built, so the added side reflects whatever
    /// that merge leaves in current. A public access set contributes a single marker uid from the
    /// string table instead of its members. Otherwise blank and marker-matching uids are dropped as
    /// in ApplyUidEnum. Org ends up with the uids found only in the original and New with those
    /// found only in current.
    /// </summary>
    protected ValuePair<IValue> MergeSecAccess(AuditLogSecAccess original, AuditLogSecAccess current)
    {
        var addedUids = new List<string>();
        var removedUids = new List<string>();
        Func<string, bool> isUsable = s => !string.IsNullOrEmpty(s) && string.Compare(s, StringTableLoader.GetString(61852), StringComparison.OrdinalIgnoreCase) != 0;
        if (current != null)
        {
            current.Merge(original, true);
        }
        if (original != null)
        {
            if (!original.IsPublic())
            {
                foreach (string uid in original)
                {
                    if (isUsable(uid))
                    {
                        removedUids.Add(uid);
                    }
                }
            }
            else
            {
                removedUids.Add(StringTableLoader.GetString(61837));
            }
        }
        if (current != null)
        {
            if (!current.IsPublic())
            {
                foreach (string uid in current)
                {
                    if (isUsable(uid))
                    {
                        addedUids.Add(uid);
                    }
                }
            }
            else
            {
                addedUids.Add(StringTableLoader.GetString(61837));
            }
        }
        return new ValuePair<IValue>
        {
            Org = new SecAccessList((IEnumerable<string>)this.DiffLists<string>(removedUids, addedUids, false)),
            New = new SecAccessList((IEnumerable<string>)this.DiffLists<string>(removedUids, addedUids, true))
        };
    }

    /// <summary>
    /// Counts each current item as +1. Each original item then either cancels a matching current
    /// item, removing it, or is recorded as -1, so only items in exactly one list remain. Each
    /// remaining item yields one element: the item itself when its sign matches the requested
    /// direction, otherwise null. Example: original {a, b} and current {b, c} leave c at +1 and a
    /// at -1, so added gives c plus one null. A duplicate within current makes Add throw.
    /// </summary>
    protected List<T> DiffLists<T>(IEnumerable<T> original, IEnumerable<T> current, bool added) where T : class
    {
        var keyDic = new Dictionary<T, int>();
        if (current != null)
        {
            foreach (var key in current)
            {
                keyDic.Add(key, 1);
            }
        }
        if (original != null)
        {
            foreach (var key in original)
            {
                if (keyDic.ContainsKey(key))
                {
                    keyDic.Remove(key);
                    continue;
                }
                keyDic.Add(key, -1);
            }
        }
        var result = new List<T>();
        foreach (var entry in keyDic)
        {
            result.Add(added && entry.Value > 0 || !added && entry.Value < 0 || entry.Value == 0 ? entry.Key : default(T));
        }
        return result;
    }

    /// <summary>
    /// Uses the context's corporate currency code and falls back to the ISO currency symbol of the
    /// region of the current thread's culture, so the fallback depends on that culture. Subclasses
    /// may override this method.
    /// </summary>
    protected virtual void LoadCurrencyCode()
    {
        CachedCurrencyCode = AccessContext.CorporateCurrencyCode;
        if (CachedCurrencyCode == null)
        {
            var regionInfo = new RegionInfo(Thread.CurrentThread.CurrentCulture.LCID);
            CachedCurrencyCode = regionInfo.ISOCurrencySymbol;
        }
    }

    /// <summary>
    /// Loads the code on first read and caches it. Only a null cache triggers loading, so a
    /// resolved code is reused for the life of the entry.
    /// </summary>
    protected string currencyCode
    {
        get
        {
            if (CachedCurrencyCode == null)
            {
                LoadCurrencyCode();
            }
            return CachedCurrencyCode;
        }
    }

    /// <summary>
    /// Setter used by LoadTypedValue. It receives the side being loaded by reference and the
    /// opposite side of the same pair, which may be null.
    /// </summary>
    protected delegate void ValueSetter<T>(ref T value, T other);
}
