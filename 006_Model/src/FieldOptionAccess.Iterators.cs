/*
 * Supplies enumerable sequences and small helper objects nested in FieldOptionAccess for building
 * field option lists. The enumerator classes are hand-written state machines, and each instance
 * serves as both the sequence and its cursor. GetEnumerator hands out the instance itself on the
 * first call from the creating thread and a fresh instance otherwise, then assigns the public
 * parameter fields into private working fields. MoveNext advances through integer states and keeps
 * disposable resources recorded in negative states so Dispose knows what to release. If an
 * exception escapes MoveNext, it disposes the instance. The remaining classes capture a key,
 * schema or list so that one method can serve as a delegate, and DelegateCache declares static
 * delegate fields beside a singleton whose methods match their signatures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Environment = System.Environment;

internal partial class FieldOptionAccess : AccessBase, IFieldOptionAccess, IAccess, IDisposable,
    IFieldOptionStringHandler, IFieldOptionIntegerHandler, IFieldOptionStringItem2Handler,
    IFieldOptionTerritoryHandler, IFieldOptionProcessHandler, IFieldOptionSalesProcessHandler,
    IFieldOptionLocationHandler, IFieldOptionResourceHandler, IFieldOptionApptUserHandler,
    IFieldOptionCalendarLegendLocationHandler, IFieldOptionCalendarLegendUserHandler,
    IFieldOptionUdfOptionHandler, IFieldOptionStringEnumOptionHandler, IFieldOptionUdfItemOptionHandler,
    IFieldOptionCurrecnyCodeHandler, IFieldOptionCurrencyISOCodeHandler
{
    private sealed partial class SalesStageSetupEnumerator : IEnumerable<ISalesStageSetupObject>, IEnumerator<ISalesStageSetupObject>
    {
        /// <summary>
        /// Releases whatever the current state says is held: -4 or 1 mean both the search
        /// enumerator and the searcher are open, and -3 means only the searcher is. The finally
        /// disposes the searcher even if disposing the enumerator throws. States 0, -1 and -2 hold
        /// nothing, so Dispose does nothing then.
        /// </summary>
        void IDisposable.Dispose()
        {
            int s = state;
            if (s == -4 || s == -3 || s == 1)
            {
                try
                {
                    if (s == -4 || s == 1)
                    {
                        DisposeEnumerator();
                    }
                }
                finally
                {
                    DisposeSearcher();
                }
            }
        }

        /// <summary>
        /// The first call (state 0) builds the opportunity filter, ensures a sort order, opens a
        /// searcher and reads. Later calls (state 1) resume the open enumerator. It returns false
        /// without results when the filter is null, when Read fails or when results run out, and it
        /// releases resources in each of those cases.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            // handled stays false only when an exception leaves the try block; the finally then
            // disposes so that an open searcher or enumerator is released.
            bool handled = false;
            try
            {
                if (state == 0)
                {
                    // Marks the machine as running before any call that can throw, so a failure at
                    // this point leaves nothing to dispose.
                    state = -1;
                    Clause filter = Provider.BuildOpportunityClause(entityObject);
                    // A null clause means there is nothing to search. The state stays -1, so later
                    // MoveNext calls also return false.
                    if (filter == null)
                    {
                        handled = true;
                        return false;
                    }

                    // Adds a default field order only when the field option has none, so an
                    // explicit sort order is kept.
                    if (!fieldOption.HasSortOrder)
                        fieldOption.AddFieldOrder(StringTableLoader.GetString(53711), StringTableLoader.GetString(89514));

                    searcher = Provider.Context.CreateAccess<ISalesStageSetupSearcher>(null, null);
                    // -3 records that the searcher is open, so Dispose releases it if Read throws.
                    state = -3;
                    // When Read returns false, the state stays -3, the -4 block below is skipped
                    // and the searcher is disposed, which ends the sequence.
                    if (searcher.Read(salesStageSetupSchema, scope, filter, fieldOption))
                    {
                        enumerator = searcher.GetEnumerator();
                        // -4 records that both the enumerator and the searcher are open.
                        state = -4;
                    }
                }
                else if (state == 1)
                {
                    // Resumes after a yielded item; the enumerator and the searcher are still
                    // open.
                    state = -4;
                }
                else
                {
                    // Covers -1 (finished) and -2 (never handed out by GetEnumerator), so calls
                    // after the end keep returning false.
                    handled = true;
                    return false;
                }

                if (state == -4)
                {
                    if (enumerator.MoveNext())
                    {
                        current = enumerator.Current;
                        state = 1;
                        handled = true;
                        return true;
                    }
                    // Once results are exhausted, DisposeEnumerator drops the state to -3 and
                    // DisposeSearcher then drops it to -1, releasing resources in reverse order of
                    // acquisition.
                    DisposeEnumerator();
                    enumerator = null;
                }

                DisposeSearcher();
                searcher = null;
                handled = true;
                return false;
            }
            finally
            {
                if (!handled)
                {
                    ((IDisposable)this).Dispose();
                }
            }
        }

        /// <summary>
        /// Sets the state to -1 before disposing, so a later Dispose or MoveNext finds nothing left
        /// to release.
        /// </summary>
        private void DisposeSearcher()
        {
            state = -1;
            if (searcher != null)
            {
                searcher.Dispose();
            }
        }

        /// <summary>
        /// Moves the state back to -3 (searcher still open) before disposing the enumerator, so
        /// that if this throws, Dispose still releases the searcher.
        /// </summary>
        private void DisposeEnumerator()
        {
            state = -3;
            if (enumerator != null)
            {
                enumerator.Dispose();
            }
        }

        /// <summary>
        /// Returns the last item yielded; nothing clears it after the sequence ends.
        /// </summary>
        ISalesStageSetupObject IEnumerator<ISalesStageSetupObject>.Current
        {
            get { return current; }
        }

        /// <summary>
        /// Reset is not supported; call GetEnumerator again to start a new pass.
        /// </summary>
        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            get { return current; }
        }

        /// <summary>
        /// Returns this instance when it is still in its unenumerated state -2 and on its creating
        /// thread; otherwise it returns a new instance at state 0 with the same Provider. In both
        /// cases the public parameter values are assigned into the working fields at this point, so
        /// assigning new values to them afterwards does not affect an enumeration already handed
        /// out.
        /// </summary>
        IEnumerator<ISalesStageSetupObject> IEnumerable<ISalesStageSetupObject>.GetEnumerator()
        {
            SalesStageSetupEnumerator result;
            if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
            {
                state = 0;
                result = this;
            }
            else
            {
                result = new SalesStageSetupEnumerator(0);
                result.Provider = Provider;
            }
            result.salesStageSetupSchema = PublicSalesStageSetupSchema;
            result.scope = PublicScope;
            result.entityObject = EntityObject;
            result.fieldOption = FieldOption;
            return result;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<ISalesStageSetupObject>)this).GetEnumerator();
        }
    }

    /// <summary>
    /// Captures a target list and a schema so that CollectUidKeys can run as a per-key delegate.
    /// </summary>
    private sealed class UidKeyCollector
    {
        public List<UidKey> UidKeys;
        public UidKeySchema Schema;

        /// <summary>
        /// Creates a UidKey through Schema, passing CreateObject a delegate bound to a
        /// DefaultUidFilter that carries this entity key, and appends the returned object to
        /// UidKeys. It always returns true. UidKeys must be set beforehand, or Add throws.
        /// </summary>
        internal bool CollectUidKeys(MxEntityKeyBase key)
        {
            var filter = new DefaultUidFilter();
            filter.EntityKey = key;
            UidKeys.Add(Schema.CreateObject<UidKey>(new Func<UidKey, bool>(filter.MatchesDefaultEntryUid)));
            return true;
        }
    }

    private sealed class DefaultUidFilter
    {
        public MxEntityKeyBase EntityKey;

        /// <summary>
        /// Assigns the captured entity key's default entry uid to the given key and returns the
        /// result that Assign reports.
        /// </summary>
        internal bool MatchesDefaultEntryUid(UidKey key)
        {
            return key.Assign(EntityKey.GetDefaultEntryUid());
        }
    }

    /// <summary>
    /// Yields one IIntegerValue for each CaseSeveritySchema.Severity member, holding that member's
    /// numeric value. State 0 means ready, -3 means the enum enumerator is open, 1 means an item
    /// was just yielded and -1 means finished.
    /// </summary>
    private sealed class IntegerSeveritiesIterator : IEnumerable<IIntegerValue>, IEnumerator<IIntegerValue>
    {
        private int state;
        private IIntegerValue current;
        private int initialThreadId;
        private IntegerSchema schema;
        /// <summary>
        /// Parameter set by the creator. GetEnumerator assigns it into schema, and MoveNext reads
        /// only schema.
        /// </summary>
        public IntegerSchema Schema;
        private IEnumerator enumerator;

        public IntegerSeveritiesIterator(int initialState)
        {
            state = initialState;
            initialThreadId = Environment.CurrentManagedThreadId;
        }

        /// <summary>
        /// Only states -3 and 1 have an open enumerator to release.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (state == -3 || state == 1)
            {
                DisposeEnumerator();
            }
        }

        /// <summary>
        /// The first call fetches the enum values, and each call then wraps the next value in a new
        /// schema object; for example, a member with value 3 yields an IIntegerValue whose Value is
        /// 3.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            bool handled = false;
            try
            {
                if (state == 0)
                {
                    state = -1;
                    // The order that Enum.GetValues returns becomes the yield order.
                    enumerator = Enum.GetValues(typeof(CaseSeveritySchema.Severity)).GetEnumerator();
                    state = -3;
                }
                else if (state == 1)
                {
                    state = -3;
                }
                else
                {
                    handled = true;
                    return false;
                }

                // If CreateObject throws here, handled stays false, so the finally disposes the
                // enumerator.
                if (enumerator.MoveNext())
                {
                    var severity = (CaseSeveritySchema.Severity)enumerator.Current;
                    IIntegerValue item = schema.CreateObject<IIntegerValue>();
                    item.Value = (int)severity;
                    current = item;
                    state = 1;
                    handled = true;
                    return true;
                }

                DisposeEnumerator();
                enumerator = null;
                handled = true;
                return false;
            }
            finally
            {
                if (!handled)
                {
                    ((IDisposable)this).Dispose();
                }
            }
        }

        /// <summary>
        /// Sets the state to -1 first, so a repeated Dispose does not release the enumerator again.
        /// </summary>
        private void DisposeEnumerator()
        {
            state = -1;
            // The non-generic enumerator of an array need not implement IDisposable, so the cast
            // is checked rather than assumed.
            IDisposable disposable = enumerator as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        IIntegerValue IEnumerator<IIntegerValue>.Current
        {
            get { return current; }
        }

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            get { return current; }
        }

        /// <summary>
        /// Hands out this instance at state -2 on its creating thread, otherwise a new instance;
        /// either way Schema is assigned into schema at this point.
        /// </summary>
        IEnumerator<IIntegerValue> IEnumerable<IIntegerValue>.GetEnumerator()
        {
            IntegerSeveritiesIterator result;
            if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
            {
                state = 0;
                result = this;
            }
            else
            {
                result = new IntegerSeveritiesIterator(0);
            }
            result.schema = Schema;
            return result;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<IIntegerValue>)this).GetEnumerator();
        }
    }

    /// <summary>
    /// Same state machine as IntegerSeveritiesIterator, run over the CasePrioritySchema.Priority
    /// members.
    /// </summary>
    private sealed class IntegerPrioritiesIterator : IEnumerable<IIntegerValue>, IEnumerator<IIntegerValue>
    {
        private int state;
        private IIntegerValue current;
        private int initialThreadId;
        private IntegerSchema schema;
        public IntegerSchema Schema;
        private IEnumerator enumerator;

        public IntegerPrioritiesIterator(int initialState)
        {
            state = initialState;
            initialThreadId = Environment.CurrentManagedThreadId;
        }

        void IDisposable.Dispose()
        {
            if (state == -3 || state == 1)
            {
                DisposeEnumerator();
            }
        }

        /// <summary>
        /// State 0 opens the enum enumerator, state 1 resumes it and any other state returns false;
        /// an escaping exception triggers Dispose.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            bool handled = false;
            try
            {
                if (state == 0)
                {
                    state = -1;
                    enumerator = Enum.GetValues(typeof(CasePrioritySchema.Priority)).GetEnumerator();
                    state = -3;
                }
                else if (state == 1)
                {
                    state = -3;
                }
                else
                {
                    handled = true;
                    return false;
                }

                if (enumerator.MoveNext())
                {
                    var priority = (CasePrioritySchema.Priority)enumerator.Current;
                    IIntegerValue item = schema.CreateObject<IIntegerValue>();
                    item.Value = (int)priority;
                    current = item;
                    state = 1;
                    handled = true;
                    return true;
                }

                DisposeEnumerator();
                enumerator = null;
                handled = true;
                return false;
            }
            finally
            {
                if (!handled)
                {
                    ((IDisposable)this).Dispose();
                }
            }
        }

        /// <summary>
        /// Moves to -1 before releasing, which makes a second Dispose a no-op.
        /// </summary>
        private void DisposeEnumerator()
        {
            state = -1;
            IDisposable disposable = enumerator as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        IIntegerValue IEnumerator<IIntegerValue>.Current
        {
            get { return current; }
        }

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            get { return current; }
        }

        /// <summary>
        /// Uses the same reuse rule and Schema assignment as the severity iterator.
        /// </summary>
        IEnumerator<IIntegerValue> IEnumerable<IIntegerValue>.GetEnumerator()
        {
            IntegerPrioritiesIterator result;
            if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
            {
                state = 0;
                result = this;
            }
            else
            {
                result = new IntegerPrioritiesIterator(0);
            }
            result.schema = Schema;
            return result;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<IIntegerValue>)this).GetEnumerator();
        }
    }

    /// <summary>
    /// Captures a schema and a list so that AddStatus can be called repeatedly to build a list of
    /// lead statuses.
    /// </summary>
    private sealed class LeadStatusBuilder
    {
        public LeadStatusSchema StatusSchema;
        public List<LeadStatus> Statuses;

        /// <summary>
        /// Builds one LeadStatus and appends it to Statuses. Its integer property gets the numeric
        /// status, and its process stage key is assigned from the uid and number, or cleared when
        /// procStageUid is null (procStageNum is then ignored). The description is stored in its
        /// string property.
        /// </summary>
        internal void AddStatus(LeadStatusSchema.Status status, string procStageUid, int procStageNum, string description)
        {
            LeadStatus item = StatusSchema.CreateObject<LeadStatus>();
            item.Property<IntegerValue>(StringTableLoader.GetString(31508)).Value = (int)status;
            if (procStageUid != null)
            {
                item.Property<ProcessStageSetupKey>(StringTableLoader.GetString(16879)).Assign(procStageUid, procStageNum);
            }
            else
            {
                item.Property2(StringTableLoader.GetString(16879)).Clear();
            }
            item.Property<StringValue>(StringTableLoader.GetString(16875)).Value = description;
            Statuses.Add(item);
        }
    }

    /// <summary>
    /// The methods each read, test or set a single value, and their signatures match the static
    /// delegate fields; Instance is the object they run on.
    /// </summary>
    [Serializable]
    private sealed class DelegateCache
    {
        public static Func<IntegerField, bool> IsZeroIntegerField;
        public static Func<IntegerField, bool> IsZeroIntegerFieldCheck;
        public static Action<IIntegerValue> SetOneAction;
        public static Action<IIntegerValue> SetTwoAction;
        public static Func<UidKey, string> UidGetter;
        public static Func<UidKey, bool> AssignFirstUidPredicate;
        public static Func<UidKey, bool> AssignSecondUidPredicate;
        public static Func<UidKey, string> UidTextGetter;
        public static Func<IUdfItem, string> UdfItemValueGetter;
        public static Func<CultureInfo, int> CultureLcidGetter;
        public static Func<int, RegionInfo> RegionInfoFactory;
        public static Func<RegionInfo, string> IsoCurrencySymbolGetter;
        public static Func<IGrouping<string, RegionInfo>, RegionInfo> FirstRegionSelector;
        public static readonly DelegateCache Instance = new DelegateCache();

        /// <summary>
        /// Returns true only when the field's value is zero.
        /// </summary>
        internal bool CheckFieldIsZero(IntegerField field)
        {
            return field.Value == 0;
        }

        /// <summary>
        /// Performs the same test as CheckFieldIsZero; its signature matches
        /// IsZeroIntegerFieldCheck.
        /// </summary>
        internal bool CheckFieldIsZeroAlt(IntegerField field)
        {
            return field.Value == 0;
        }

        internal void SetValueToOne(IIntegerValue value)
        {
            value.Value = 1;
        }

        internal void SetValueToTwo(IIntegerValue value)
        {
            value.Value = 2;
        }

        internal string GetUid(UidKey key)
        {
            return key.Uid;
        }

        /// <summary>
        /// Assigns a fixed uid read from the string table and returns the result of Assign.
        /// </summary>
        internal bool AssignFirstUid(UidKey key)
        {
            return key.Assign(StringTableLoader.GetString(66407));
        }

        /// <summary>
        /// Same as AssignFirstUid, but uses a different string table entry.
        /// </summary>
        internal bool AssignSecondUid(UidKey key)
        {
            return key.Assign(StringTableLoader.GetString(66409));
        }

        internal string GetUidText(UidKey key)
        {
            return key.Uid;
        }

        /// <summary>
        /// The cast to IMultiValue throws InvalidCastException for an item that does not implement
        /// it; the property name is then read from the string table.
        /// </summary>
        internal string GetUdfItemValue(IUdfItem item)
        {
            return ((IMultiValue)item).Property<IStringValue>(StringTableLoader.GetString(29677)).Value;
        }

        internal int GetLcid(CultureInfo culture)
        {
            return culture.LCID;
        }

        /// <summary>
        /// The RegionInfo constructor throws ArgumentException for a neutral or unknown culture
        /// identifier, so only specific-culture LCIDs succeed.
        /// </summary>
        internal RegionInfo CreateRegionInfo(int lcid)
        {
            return new RegionInfo(lcid);
        }

        internal string GetIsoCurrencySymbol(RegionInfo region)
        {
            return region.ISOCurrencySymbol;
        }

        /// <summary>
        /// Enumerable.First throws InvalidOperationException on an empty group, although groups
        /// produced by GroupBy always hold at least one element.
        /// </summary>
        internal RegionInfo GetFirstRegion(IGrouping<string, RegionInfo> group)
        {
            return Enumerable.First<RegionInfo>(group);
        }
    }

    /// <summary>
    /// Captures a schema and a list so that AddValue can append one integer value per
    /// LeadStatusSchemaV1 status.
    /// </summary>
    private sealed class IntegerValueBuilder
    {
        public IntegerSchema Schema;
        public List<IIntegerValue> Values;

        internal void AddValue(LeadStatusSchemaV1.Status status)
        {
            IIntegerValue item = Schema.CreateObject<IIntegerValue>();
            item.Value = (int)status;
            Values.Add(item);
        }
    }

    private sealed class EntityKeyLookup
    {
        public MxEntityKey EntityKey;

        /// <summary>
        /// Non-entity keys, and null, since the as-cast yields null, are rejected with false.
        /// Otherwise the method returns whether the key parsed the captured entity key's Value.
        /// </summary>
        internal bool TryParseEntityKey(MxKey key)
        {
            MxEntityKeyBase entityKey = key as MxEntityKeyBase;
            if (entityKey == null)
            {
                return false;
            }
            return entityKey.TryParse(EntityKey.Value);
        }
    }

    private sealed class EntityKeyMatcher
    {
        public MxEntityKey EntityKey;

        /// <summary>
        /// Non-entity keys are rejected in the same way. Otherwise the method assigns the captured
        /// key's type, id and number and returns the result of Assign.
        /// </summary>
        internal bool MatchesEntityKey(MxKey key)
        {
            MxEntityKeyBase entityKey = key as MxEntityKeyBase;
            if (entityKey == null)
            {
                return false;
            }
            return entityKey.Assign(EntityKey.EntityType, EntityKey.Id, EntityKey.Number);
        }
    }

    private sealed class Int32KeyParseFilter
    {
        public IObject Object;

        /// <summary>
        /// Parses the captured object's own key value into the given key; Object must be set before
        /// this runs.
        /// </summary>
        internal bool TryParseKey(MxInt32KeyBase key)
        {
            return key.TryParse(Object.GetKey().Value);
        }
    }

    /// <summary>
    /// Yields exactly five string values, each read from the string table, in a fixed order and
    /// then ends. It holds no resources, so Dispose is empty.
    /// </summary>
    private sealed class StringValueEnumerator : IEnumerable<IStringValue>, IEnumerator<IStringValue>
    {
        private int state;
        private IStringValue current;
        private int initialThreadId;
        private MxFieldSchema schema;
        public MxFieldSchema Schema;

        public StringValueEnumerator(int initialState)
        {
            state = initialState;
            initialThreadId = Environment.CurrentManagedThreadId;
        }

        void IDisposable.Dispose()
        {
        }

        /// <summary>
        /// Each case sets -1 before building its item, so an exception leaves the sequence
        /// finished, and then stores the next case number. State 5 ends with false, and -1 and -2
        /// also return false.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            IStringValue item;
            switch (state)
            {
                case 0:
                    state = -1;
                    item = schema.CreateObject<IStringValue>();
                    item.Value = StringTableLoader.GetString(57379);
                    current = item;
                    state = 1;
                    return true;
                case 1:
                    state = -1;
                    item = schema.CreateObject<IStringValue>();
                    item.Value = StringTableLoader.GetString(61132);
                    current = item;
                    state = 2;
                    return true;
                case 2:
                    state = -1;
                    item = schema.CreateObject<IStringValue>();
                    item.Value = StringTableLoader.GetString(60659);
                    current = item;
                    state = 3;
                    return true;
                case 3:
                    state = -1;
                    item = schema.CreateObject<IStringValue>();
                    item.Value = StringTableLoader.GetString(29442);
                    current = item;
                    state = 4;
                    return true;
                case 4:
                    state = -1;
                    item = schema.CreateObject<IStringValue>();
                    item.Value = StringTableLoader.GetString(59290);
                    current = item;
                    state = 5;
                    return true;
                case 5:
                    state = -1;
                    return false;
                default:
                    return false;
            }
        }

        IStringValue IEnumerator<IStringValue>.Current
        {
            get { return current; }
        }

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            get { return current; }
        }

        /// <summary>
        /// Hands out this instance at state -2 on its creating thread, otherwise a fresh one;
        /// Schema is then assigned into schema.
        /// </summary>
        IEnumerator<IStringValue> IEnumerable<IStringValue>.GetEnumerator()
        {
            StringValueEnumerator result;
            if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
            {
                state = 0;
                result = this;
            }
            else
            {
                result = new StringValueEnumerator(0);
            }
            result.schema = Schema;
            return result;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<IStringValue>)this).GetEnumerator();
        }
    }

    private sealed partial class IntegerValueEnumerator : IEnumerable<IIntegerValue>, IEnumerator<IIntegerValue>
    {
        /// <summary>
        /// Yields one IIntegerValue for each RecentEntrySchema.RecentEntryTypeSchema.Type member,
        /// using the same states and disposal rules as IntegerSeveritiesIterator.
        /// </summary>
        private int state;
        private IIntegerValue current;
        private int initialThreadId;
        /// <summary>
        /// MoveNext creates each item through schema rather than through Schema.
        /// </summary>
        private MxFieldSchema schema;
        public MxFieldSchema Schema;
        private IEnumerator enumerator;

        public IntegerValueEnumerator(int initialState)
        {
            state = initialState;
            initialThreadId = Environment.CurrentManagedThreadId;
        }

        void IDisposable.Dispose()
        {
            if (state == -3 || state == 1)
            {
                DisposeEnumerator();
            }
        }

        /// <summary>
        /// State 0 opens the enum enumerator, state 1 resumes it and all other states return false.
        /// An exception from CreateObject leaves handled false, so the finally disposes the
        /// enumerator.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            bool handled = false;
            try
            {
                if (state == 0)
                {
                    state = -1;
                    enumerator = Enum.GetValues(typeof(RecentEntrySchema.RecentEntryTypeSchema.Type)).GetEnumerator();
                    state = -3;
                }
                else if (state == 1)
                {
                    state = -3;
                }
                else
                {
                    handled = true;
                    return false;
                }

                if (enumerator.MoveNext())
                {
                    var type = (RecentEntrySchema.RecentEntryTypeSchema.Type)enumerator.Current;
                    IIntegerValue item = schema.CreateObject<IIntegerValue>();
                    item.Value = (int)type;
                    current = item;
                    state = 1;
                    handled = true;
                    return true;
                }

                DisposeEnumerator();
                enumerator = null;
                handled = true;
                return false;
            }
            finally
            {
                if (!handled)
                {
                    ((IDisposable)this).Dispose();
                }
            }
        }

        /// <summary>
        /// Moves to -1 before releasing, and checks the cast because an array's non-generic
        /// enumerator need not be disposable.
        /// </summary>
        private void DisposeEnumerator()
        {
            state = -1;
            IDisposable disposable = enumerator as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        IIntegerValue IEnumerator<IIntegerValue>.Current
        {
            get { return current; }
        }

        /// <summary>
        /// Reset is not supported, so every pass needs a new enumerator.
        /// </summary>
        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            get { return current; }
        }
    }
}
