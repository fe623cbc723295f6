/*
 * Holds the stored rows for user-defined field values and computes how two snapshots of them
 * differ. `Create` picks a row-set subclass from the field schema. `SetValue` and `GetValue` write
 * and read the set's `ClientCodeRecord` entries, and `Clone` takes a deep snapshot.
 * `ComputeChanges` compares a previous and a current dictionary keyed by type id and hands each
 * shared key to that set's `CollectChanges`. The added, modified and removed lists are passed by
 * `ref` and created only when something goes into them, so a null list means nothing fell into
 * that category. The access filters decide whether a field may be read and merge keyed generic row
 * sets in the same added/modified/removed style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access;
using ClientCodeRecord = ClientCodeTable.ClientCodeRecord;

/// <summary>
/// Base for one field's value rows: `Entries` holds the records for one `TypeId`, and subclasses
/// decide how a value maps to rows and how a previous snapshot differs from this one.
/// </summary>
internal abstract class FieldRowSet {
    private int typeId;

    public abstract void Clear();

    public abstract FieldRowSet Clone();

    public abstract bool ValuesEqual(ClientCodeRecord first, ClientCodeRecord second);

    public abstract void SetValue(MxEntityKey key, int column, object value);

    public abstract object GetValue(int column);

    /// <summary>
    /// Compares this set, as the current state, against `previous` and appends to the three lists.
    /// Any list may arrive null and is created on first use through `EnsureList`.
    /// </summary>
    public abstract void CollectChanges(ref List<ClientCodeRecord> added, ref List<ClientCodeRecord> modified, ref List<ClientCodeRecord> removed, FieldRowSet previous);

    public int TypeId {
        get {
            return typeId;
        }
        protected set {
            typeId = value;
        }
    }

    /// <summary>
    /// A public field so that `Clone` can replace the whole list with copied records; it starts
    /// with a capacity of 32.
    /// </summary>
    public List<ClientCodeRecord> Entries = new List<ClientCodeRecord>(32);

    public FieldRowSet(int typeId) {
        TypeId = typeId;
    }

    /// <summary>
    /// The type id comes from `schema.Code`, which is cast to `UdfFieldCode`; a code of another
    /// type makes the cast throw `InvalidCastException`.
    /// </summary>
    public static FieldRowSet FromSchema(MxFieldSchema schema) {
        return Create(((UdfFieldCode)schema.Code).TypeId, schema);
    }

    /// <summary>
    /// The checks run in order: enum, numeric, string, hyperlink, date. Hyperlink fields reuse
    /// `StringFieldRows`. Any other schema throws `NotImplementedException`, with a string-table
    /// format string filled in with `schema.ValrariaType`.
    /// </summary>
    public static FieldRowSet Create(int typeId, MxFieldSchema schema) {
        StringEnumSchema enumSchema = schema as StringEnumSchema;
        if (enumSchema != null) {
            return new ChoiceFieldRows(typeId, enumSchema);
        }
        NumericSchema numericSchema = schema as NumericSchema;
        if (numericSchema != null) {
            return new NumericFieldRows(typeId, numericSchema);
        }
        if (schema is StringSchema) {
            return new StringFieldRows(typeId, (StringSchema)schema);
        }
        if (schema is HyperlinkSchema) {
            return new StringFieldRows(typeId, (HyperlinkSchema)schema);
        }
        if (schema is DateTimeSchema) {
            return new DateFieldRows(typeId, (DateTimeSchema)schema);
        }
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(195642), schema.ValrariaType));
    }

    /// <summary>
    /// Keys present only in current add all of their entries, keys present in both are diffed by
    /// `CollectChanges`, and keys present only in previous remove all of their entries. For
    /// example, previous keys {1,2} and current keys {2,3} give: the entries of 3 are added, 2 is
    /// compared, and the entries of 1 are removed. A null previous makes every current entry added.
    /// </summary>
    public static void ComputeChanges(ref List<ClientCodeRecord> added, ref List<ClientCodeRecord> modified, ref List<ClientCodeRecord> removed, Dictionary<int, FieldRowSet> previous, Dictionary<int, FieldRowSet> current) {
        if (previous != null) {
            foreach (KeyValuePair<int, FieldRowSet> pair in current) {
                FieldRowSet previousSet;
                if (!previous.TryGetValue(pair.Key, out previousSet)) {
                    EnsureList(ref added).AddRange(pair.Value.Entries);
                } else {
                    pair.Value.CollectChanges(ref added, ref modified, ref removed, previousSet);
                }
            }
            foreach (KeyValuePair<int, FieldRowSet> pair in previous) {
                FieldRowSet currentSet;
                if (!current.TryGetValue(pair.Key, out currentSet)) {
                    EnsureList(ref removed).AddRange(pair.Value.Entries);
                }
            }
        } else {
            foreach (KeyValuePair<int, FieldRowSet> pair in current) {
                EnsureList(ref added).AddRange(pair.Value.Entries);
            }
        }
    }

    /// <summary>
    /// Creates the list only when it is needed, stores it back through the `ref`, and returns that
    /// same instance so callers can chain `Add` or `AddRange`.
    /// </summary>
    public static List<ClientCodeRecord> EnsureList(ref List<ClientCodeRecord> list) {
        if (list == null) {
            list = new List<ClientCodeRecord>();
        }
        return list;
    }
}

/// <summary>
/// Base for single-value fields: only entry 0 carries the value.
/// </summary>
internal abstract class ScalarRowSet : FieldRowSet {
    public ScalarRowSet(int typeId) : base(typeId) {
    }

    public override void Clear() {
        if (Entries == null) {
            return;
        }
        Entries.Clear();
    }

    /// <summary>
    /// A null value, as judged by `IsNullValue`, empties `Entries`, so having no row means having
    /// no value. Otherwise the first record is reused, or a new one is created from the key and
    /// `TypeId`, and the given column is written.
    /// </summary>
    public override void SetValue(MxEntityKey key, int column, object value) {
        if (SecureRecordBase.IsNullValue(value)) {
            Entries.Clear();
            return;
        }
        ClientCodeRecord record;
        if (Entries.Count != 0) {
            record = Entries[0];
        } else {
            record = ClientCodeTable.CreateFromKey(key, TypeId);
            Entries.Add(record);
        }
        record[column] = value;
    }

    /// <summary>
    /// An empty set reads as `DBNull.Value`.
    /// </summary>
    public override object GetValue(int column) {
        if (Entries.Count == 0) {
            return DBNull.Value;
        }
        return Entries[0][column];
    }

    /// <summary>
    /// A previous set with more than one entry is treated as all removed. Then: one current and one
    /// previous entry give modified, but only when `ValuesEqual` is false. One current and no
    /// previous give added. No current and one previous give removed. For example, 2 previous
    /// entries and 1 current entry put both previous entries in removed and the current one in
    /// added. A current count other than one adds nothing.
    /// </summary>
    public override void CollectChanges(ref List<ClientCodeRecord> added, ref List<ClientCodeRecord> modified, ref List<ClientCodeRecord> removed, FieldRowSet previous) {
        if (previous.Entries.Count > 1) {
            EnsureList(ref removed).AddRange(previous.Entries);
            // Emptying the previous snapshot makes the checks below see a count of zero. This
            // changes the caller's previous set itself.
            previous.Entries.Clear();
        }
        if (Entries.Count == 1) {
            if (previous.Entries.Count == 1) {
                if (!ValuesEqual(Entries[0], previous.Entries[0])) {
                    EnsureList(ref modified).AddRange(Entries);
                }
                return;
            }
            EnsureList(ref added).AddRange(Entries);
            return;
        }
        if (previous.Entries.Count == 1) {
            EnsureList(ref removed).AddRange(previous.Entries);
        }
    }
}

/// <summary>
/// Serves both string and hyperlink schemas, which is why it stores the schema as the base
/// `MxFieldSchema`.
/// </summary>
internal class StringFieldRows : ScalarRowSet {
    private MxFieldSchema schema;

    public MxFieldSchema Schema {
        get {
            return schema;
        }
        protected set {
            schema = value;
        }
    }

    public StringFieldRows(int typeId, MxFieldSchema schema) : base(typeId) {
        Schema = schema;
    }

    public override FieldRowSet Clone() {
        // The records are copied one by one, so later `SetValue` calls on the live set leave this
        // snapshot unchanged and `CollectChanges` can still detect the difference.
        return new StringFieldRows(TypeId, Schema) { Entries = new List<ClientCodeRecord>(Entries.Select(record => record.CloneRecord())) };
    }

    public override bool ValuesEqual(ClientCodeRecord first, ClientCodeRecord second) {
        // Only `AlphanumericCol` decides equality, whichever column `SetValue` wrote.
        return object.Equals(first.AlphanumericCol, second.AlphanumericCol);
    }
}

internal class NumericFieldRows : ScalarRowSet {
    private NumericSchema schema;

    public NumericSchema Schema {
        get {
            return schema;
        }
        protected set {
            schema = value;
        }
    }

    public NumericFieldRows(int typeId, NumericSchema schema) : base(typeId) {
        Schema = schema;
    }

    public override FieldRowSet Clone() {
        return new NumericFieldRows(TypeId, Schema) { Entries = new List<ClientCodeRecord>(Entries.Select(record => record.CloneRecord())) };
    }

    public override bool ValuesEqual(ClientCodeRecord first, ClientCodeRecord second) {
        // Only `NumericCol` decides equality.
        return object.Equals(first.NumericCol, second.NumericCol);
    }
}

internal class DateFieldRows : ScalarRowSet {
    private DateTimeSchema schema;

    public DateTimeSchema Schema {
        get {
            return schema;
        }
        protected set {
            schema = value;
        }
    }

    public DateFieldRows(int typeId, DateTimeSchema schema) : base(typeId) {
        Schema = schema;
    }

    public override FieldRowSet Clone() {
        return new DateFieldRows(TypeId, Schema) { Entries = new List<ClientCodeRecord>(Entries.Select(record => record.CloneRecord())) };
    }

    /// <summary>
    /// Ignores `column` and always writes `DateCol`. When the value is a `DateTime`, it also fills
    /// `MMDD` using a format string from the string table. For any other value `MMDD` is left
    /// untouched, so a reused record keeps its earlier `MMDD`.
    /// </summary>
    public override void SetValue(MxEntityKey key, int column, object value) {
        if (SecureRecordBase.IsNullValue(value)) {
            Entries.Clear();
            return;
        }
        ClientCodeRecord record;
        if (Entries.Count != 0) {
            record = Entries[0];
        } else {
            record = ClientCodeTable.CreateFromKey(key, TypeId);
            Entries.Add(record);
        }
        record.DateCol = value;
        DateTime? date = value as DateTime?;
        if (date.HasValue) {
            record.MMDD = date.Value.ToString(StringTableLoader.GetString(193489));
        }
    }

    public override bool ValuesEqual(ClientCodeRecord first, ClientCodeRecord second) {
        // Compares `DateCol` of both records as `DateTime`; `MMDD` does not take part.
        return object.Equals((DateTime)first.DateCol, (DateTime)second.DateCol);
    }
}

/// <summary>
/// Choice fields: a single-select field behaves like a scalar, while a multi-select field keeps one
/// record per selected code.
/// </summary>
internal abstract class EnumFieldRows : FieldRowSet {
    private StringEnumSchema schema;

    public StringEnumSchema Schema {
        get {
            return schema;
        }
        protected set {
            schema = value;
        }
    }

    public EnumFieldRows(int typeId, StringEnumSchema schema) : base(typeId) {
        Schema = schema;
    }

    /// <summary>
    /// Multi-select appends a new record on every non-null call, so setting the same code twice
    /// stores it twice. Single-select overwrites entry 0. A null value clears every selection in
    /// both modes.
    /// </summary>
    public override void SetValue(MxEntityKey key, int column, object value) {
        if (SecureRecordBase.IsNullValue(value)) {
            Entries.Clear();
            return;
        }
        ClientCodeRecord record;
        if (!Schema.SingleSelect) {
            record = ClientCodeTable.CreateFromKey(key, TypeId);
            Entries.Add(record);
        } else if (Entries.Count == 0) {
            record = ClientCodeTable.CreateFromKey(key, TypeId);
            Entries.Add(record);
        } else {
            record = Entries[0];
        }
        record[column] = value;
    }

    public override object GetValue(int column) {
        if (Entries.Count == 0) {
            return DBNull.Value;
        }
        // Ignores `column` and joins the `CodeId` of each entry with a separator from the string
        // table. For example, codes 4 and 9 give "4", the separator, then "9".
        return string.Join(StringTableLoader.GetString(29850), Entries.Select(record => record.CodeId.ToString()));
    }

    public override void CollectChanges(ref List<ClientCodeRecord> added, ref List<ClientCodeRecord> modified, ref List<ClientCodeRecord> removed, FieldRowSet previous) {
        // The single-select path follows the same rules as `ScalarRowSet.CollectChanges`,
        // including clearing a previous set that had more than one entry.
        if (Schema.SingleSelect) {
            if (previous.Entries.Count > 1) {
                EnsureList(ref removed).AddRange(previous.Entries);
                previous.Entries.Clear();
            }
            if (Entries.Count == 1) {
                if (previous.Entries.Count == 1) {
                    if (!ValuesEqual(Entries[0], previous.Entries[0])) {
                        EnsureList(ref modified).AddRange(Entries);
                    }
                    return;
                }
                EnsureList(ref added).AddRange(Entries);
                return;
            }
            if (previous.Entries.Count == 1) {
                EnsureList(ref removed).AddRange(previous.Entries);
            }
            return;
        }
        // Multi-select matches records only by `CodeId` cast to int, so it never reports modified.
        // Previous codes without a match are removed and current codes without a match are added.
        // For example, previous {1,2} and current {2,5} remove 1, add 5 and leave 2 alone. Both
        // loops are quadratic.
        bool found;
        foreach (ClientCodeRecord previousRecord in previous.Entries) {
            found = false;
            foreach (ClientCodeRecord record in Entries) {
                if ((int)previousRecord.CodeId == (int)record.CodeId) {
                    found = true;
                    break;
                }
            }
            if (!found) {
                EnsureList(ref removed).Add(previousRecord);
            }
        }
        foreach (ClientCodeRecord record in Entries) {
            found = false;
            foreach (ClientCodeRecord previousRecord in previous.Entries) {
                if ((int)record.CodeId == (int)previousRecord.CodeId) {
                    found = true;
                    break;
                }
            }
            if (!found) {
                EnsureList(ref added).Add(record);
            }
        }
    }

    /// <summary>
    /// Valid only for single-select; multi-select throws `MxException` with `ErrorCode.Developer`,
    /// since its diff uses `CodeId` membership instead.
    /// </summary>
    public override bool ValuesEqual(ClientCodeRecord first, ClientCodeRecord second) {
        if (!Schema.SingleSelect) {
            throw new MxException("", StatusCode.Unsuccessful, ErrorCode.Developer);
        }
        return object.Equals(first.CodeId, second.CodeId);
    }
}

internal class ChoiceFieldRows : EnumFieldRows {
    public ChoiceFieldRows(int typeId, StringEnumSchema schema) : base(typeId, schema) {
    }

    /// <summary>
    /// Emptying `Entries` is the same as having no selection, as `GetValue` then returns
    /// `DBNull.Value`.
    /// </summary>
    public override void Clear() {
        if (Entries == null) {
            return;
        }
        Entries.Clear();
    }

    public override FieldRowSet Clone() {
        return new ChoiceFieldRows(TypeId, Schema) { Entries = new List<ClientCodeRecord>(Entries.Select(record => record.CloneRecord())) };
    }
}

/// <summary>
/// Holds an access context, decides whether a field may be read or written, and merges keyed row
/// sets into change lists.
/// </summary>
internal abstract class AccessFilter : MxDisposable {
    private IAccessContext context;

    public abstract void MergeInto(AccessFilter target);

    public abstract void Clear();

    public IAccessContext Context {
        get {
            return context;
        }
        protected set {
            context = value;
        }
    }

    public AccessFilter(IAccessContext context) {
        Context = context;
    }

    /// <summary>
    /// A `SecStatusSchema` field counts as writable whatever its `Assignable` flag says.
    /// </summary>
    public bool IsWritable(MxFieldSchema schema) {
        if (schema is SecStatusSchema) {
            return true;
        }
        return schema.Assignable;
    }

    /// <summary>
    /// The checks run in order. When `Intent` is set and `AppliesTo` is non-null, an `entityType`
    /// that is not listed rejects the field before any other rule. Then a non-internal field passes
    /// under `ExplicitAll` or when `value` has a value. An explicitly requested id passes even when
    /// the field is internal. A field with a mandatory rule passes under `ExplicitManadatory`.
    /// </summary>
    public bool CanRead(MxFieldSchema schema, IValue value, string entityType, ReadOption option) {
        if (!string.IsNullOrEmpty(option.Intent) && schema.AppliesTo != null) {
            if (!ModelHelpers.SysString.Contains(schema.AppliesTo, entityType)) {
                return false;
            }
        }
        if (option.ExplicitAll || value.HasValue) {
            if (!schema.Internal) {
                return true;
            }
        }
        if (option.ExplicitFields.Contains(schema.Code.ID)) {
            return true;
        }
        if (option.ExplicitManadatory && Context.Mandatory.GetRule(schema, entityType) != null) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Works like `ComputeChanges` without a modified list. Rows of a new key are added only when
    /// the set's `Matches` accepts them. Rows of a vanished key are all removed without that
    /// filter. Shared keys go to `MergeRowsBy`.
    /// </summary>
    public static void MergeSets<TKey, TSet, TRow>(ref List<TRow> added, ref List<TRow> removed, Dictionary<TKey, TSet> current, Dictionary<TKey, TSet> previous, Func<TRow, TRow, bool> sameRow) where TSet : AccessFilter.RowSet<TRow> {
        if (previous != null) {
            foreach (KeyValuePair<TKey, TSet> pair in current) {
                TSet previousSet;
                if (!previous.TryGetValue(pair.Key, out previousSet)) {
                    foreach (TRow row in pair.Value.Rows) {
                        if (pair.Value.Matches(row)) {
                            ModelHelpers.EnsureObject(ref added).Add(row);
                        }
                    }
                    continue;
                }
                pair.Value.MergeRowsBy(ref added, ref removed, previousSet.Rows, sameRow);
            }
            foreach (KeyValuePair<TKey, TSet> pair in previous) {
                TSet currentSet;
                if (!current.TryGetValue(pair.Key, out currentSet)) {
                    ModelHelpers.EnsureObject(ref removed).AddRange(pair.Value.Rows);
                }
            }
        } else {
            foreach (KeyValuePair<TKey, TSet> pair in current) {
                foreach (TRow row in pair.Value.Rows) {
                    if (pair.Value.Matches(row)) {
                        ModelHelpers.EnsureObject(ref added).Add(row);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same as `MergeSetsFull` with no change callback.
    /// </summary>
    public static void MergeSetsWith<TKey, TSet, TRow>(ref List<TRow> added, ref List<TRow> modified, ref List<TRow> removed, Dictionary<TKey, TSet> current, Dictionary<TKey, TSet> previous, Func<TRow, TRow, bool> sameRow, Func<TRow, TRow, bool> sameValue) where TSet : AccessFilter.RowSet<TRow> {
        MergeSetsFull<TKey, TSet, TRow>(ref added, ref modified, ref removed, current, previous, sameRow, sameValue, null);
    }

    /// <summary>
    /// Keys are handled as in `MergeSets`, but each shared key goes to `MergeRows`, which also
    /// reports value changes through `sameValue` and `onChanged`.
    /// </summary>
    public static void MergeSetsFull<TKey, TSet, TRow>(ref List<TRow> added, ref List<TRow> modified, ref List<TRow> removed, Dictionary<TKey, TSet> current, Dictionary<TKey, TSet> previous, Func<TRow, TRow, bool> sameRow, Func<TRow, TRow, bool> sameValue, Action<TRow, TRow> onChanged) where TSet : AccessFilter.RowSet<TRow> {
        if (previous != null) {
            foreach (KeyValuePair<TKey, TSet> pair in current) {
                TSet previousSet;
                if (!previous.TryGetValue(pair.Key, out previousSet)) {
                    foreach (TRow row in pair.Value.Rows) {
                        if (pair.Value.Matches(row)) {
                            ModelHelpers.EnsureObject(ref added).Add(row);
                        }
                    }
                    continue;
                }
                pair.Value.MergeRows(ref added, ref modified, ref removed, previousSet.Rows, sameRow, sameValue, onChanged);
            }
            foreach (KeyValuePair<TKey, TSet> pair in previous) {
                TSet currentSet;
                if (!current.TryGetValue(pair.Key, out currentSet)) {
                    ModelHelpers.EnsureObject(ref removed).AddRange(pair.Value.Rows);
                }
            }
        } else {
            foreach (KeyValuePair<TKey, TSet> pair in current) {
                foreach (TRow row in pair.Value.Rows) {
                    if (pair.Value.Matches(row)) {
                        ModelHelpers.EnsureObject(ref added).Add(row);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A plain list of rows plus a `Matches` filter, which accepts every row unless overridden.
    /// </summary>
    internal abstract class RowSet<T> {
        private List<T> rows;

        public List<T> Rows {
            get {
                return rows;
            }
            protected set {
                rows = value;
            }
        }

        public RowSet(int capacity = 16) {
            Rows = new List<T>(capacity);
        }

        /// <summary>
        /// Wraps the single row in an enumerable so the list starts with exactly that row.
        /// </summary>
        public RowSet(T row) {
            Rows = new List<T>(Extensions.AsEnumerable(row));
        }

        public RowSet(IEnumerable<T> rows) {
            Rows = new List<T>(rows);
        }

        public void Clear2() {
            if (Rows == null) {
                return;
            }
            Rows.Clear();
        }

        public virtual bool Matches(T row) {
            return true;
        }

        /// <summary>
        /// For each current row, the first previous row for which `sameRow` is true decides the
        /// outcome. If the values are equal, nothing happens. If they differ, `onChanged(previous,
        /// row)` runs, and the current row goes to modified when `Matches` accepts it, otherwise to
        /// removed. A current row with no partner is added only if it matches. Finally, every
        /// previous row with no partner is removed. For example, previous {A1,B1} and current
        /// {A2,C1} with A changed give A2 modified, C1 added and B1 removed.
        /// </summary>
        public void MergeRows(ref List<T> added, ref List<T> modified, ref List<T> removed, List<T> previousRows, Func<T, T, bool> sameRow, Func<T, T, bool> sameValue, Action<T, T> onChanged) {
            bool found;
            foreach (T row in Rows) {
                found = false;
                foreach (T previous in previousRows) {
                    if (!sameRow(row, previous)) {
                        continue;
                    }
                    found = true;
                    if (sameValue(row, previous)) {
                        break;
                    }
                    if (onChanged != null) {
                        onChanged(previous, row);
                    }
                    if (Matches(row)) {
                        ModelHelpers.EnsureObject(ref modified).Add(row);
                    } else {
                        ModelHelpers.EnsureObject(ref removed).Add(row);
                    }
                    break;
                }
                if (found) {
                    continue;
                }
                if (Matches(row)) {
                    ModelHelpers.EnsureObject(ref added).Add(row);
                }
            }
            foreach (T previous in previousRows) {
                found = false;
                foreach (T row in Rows) {
                    if (sameRow(row, previous)) {
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    ModelHelpers.EnsureObject(ref removed).Add(previous);
                }
            }
        }

        /// <summary>
        /// Compares identity only: rows found on both sides produce nothing, current-only rows that
        /// match are added, and previous-only rows are removed.
        /// </summary>
        public void MergeRowsBy(ref List<T> added, ref List<T> removed, List<T> previousRows, Func<T, T, bool> sameRow) {
            bool found;
            foreach (T row in Rows) {
                found = false;
                foreach (T previous in previousRows) {
                    if (sameRow(row, previous)) {
                        found = true;
                        break;
                    }
                }
                if (found) {
                    continue;
                }
                if (Matches(row)) {
                    ModelHelpers.EnsureObject(ref added).Add(row);
                }
            }
            foreach (T previous in previousRows) {
                found = false;
                foreach (T row in Rows) {
                    if (sameRow(row, previous)) {
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    ModelHelpers.EnsureObject(ref removed).Add(previous);
                }
            }
        }
    }
}

/// <summary>
/// Holds the same context and field-readability test as `AccessFilter`, without the row-set merge
/// helpers.
/// </summary>
internal abstract class AccessFilterBase : MxDisposable {
    private IAccessContext context;

    public IAccessContext Context {
        get {
            return context;
        }
        protected set {
            context = value;
        }
    }

    public AccessFilterBase(IAccessContext context) {
        Context = context;
    }

    /// <summary>
    /// The rules match `CanRead`, except that whenever `Intent` is non-empty the `AppliesTo`
    /// membership test runs without `CanRead`'s `AppliesTo != null` condition.
    /// </summary>
    public bool CanReadField(MxFieldSchema schema, IValue value, string entityType, ReadOption option) {
        if (!string.IsNullOrEmpty(option.Intent)) {
            if (!ModelHelpers.SysString.Contains(schema.AppliesTo, entityType)) {
                return false;
            }
        }
        if (option.ExplicitAll || value.HasValue) {
            if (!schema.Internal) {
                return true;
            }
        }
        if (option.ExplicitFields.Contains(schema.Code.ID)) {
            return true;
        }
        if (option.ExplicitManadatory && Context.Mandatory.GetRule(schema, entityType) != null) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does nothing by default; a derived filter overrides it to copy its state into `target`.
    /// </summary>
    public virtual void MergeInto(AccessFilterBase target) {
    }
}
