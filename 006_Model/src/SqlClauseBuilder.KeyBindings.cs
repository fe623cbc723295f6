/*
 * Moves field values between model value objects and database row positions, and builds SQL
 * comparison text for some key clauses. Each binding reads through a callback that maps a column
 * ordinal to a raw value and fills the model value in ReadInto. In WriteFrom it passes ordinal and
 * value pairs to a write callback. Remap re-resolves its stored columns through the builder's
 * ResolveFieldReference. Shared static helpers hold the null and default rules for currency,
 * entity key and numeric values. DelegateValueBinding and OperatorClauseBinding take part in
 * building query clauses instead: a GetValue delegate supplies the value that goes into the
 * comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal abstract partial class SqlClauseBuilder : SecureRecordBase
{
    public partial class EmailAddressBinding : SecureRecordBase.ColumnBinding
    {
        /// <summary>
        /// Chooses what to write for an email field in priority order: the field's own value, then
        /// DefaultValue, then a null. A null is written only when both the field schema and the
        /// column allow it. A nullable schema over a non-null column throws ColumnNotNullable. A
        /// non-nullable schema with no value and no default throws with ErrorCode.Developer.
        /// </summary>
        public override void WriteFrom(System.Action<int, object> c, Valraria.Model.IValue d)
        {
            Valraria.Model.EmailAddressField e = d as Valraria.Model.EmailAddressField;
            if (e.HasValue)
            {
                c(Column.Ordinal, DbValueConverter.ToDbValue(e.Value));
            }
            else if (DefaultValue != null)
            {
                // The default is converted the same way as a real value, so a set default is
                // written in preference to a null even when the column allows null.
                c(Column.Ordinal, DbValueConverter.ToDbValue(DefaultValue));
            }
            else if (e.Schema.Nullable)
            {
                if (Column.AllowNull)
                {
                    c(Column.Ordinal, DBNull.Value);
                }
                else
                {
                    throw new Valraria.Model.MxInvalidCastException(Valraria.Model.ErrorCode.ColumnNotNullable, e);
                }
            }
            else
            {
                throw new Valraria.Model.MxInvalidCastException(Valraria.Model.ErrorCode.Developer, e);
            }
        }
    }

    /// <summary>
    /// Corresponding to Schema = Currency in database
    /// </summary>
    public class CurrencyBinding : SecureRecordBase.ColumnBindingBase
    {
        /// <summary>
        /// Column that holds the amount; ReadInto, WriteFrom and Remap all go through it.
        /// </summary>
        public SecureRecordBase.DataColumn colValue { get; protected set; }

        /// <summary>
        /// Optional column that holds the currency code. It is null when the single-column
        /// constructor was used, which makes reads take the corporate code and makes writes skip
        /// the code.
        /// </summary>
        public SecureRecordBase.DataColumn colCurrencyCode { get; protected set; }

        /// <summary>
        /// Provide this value if nothing was set
        /// </summary>
        public double? DefaultValue { get; set; }

        public CurrencyBinding(Valraria.Model.CurrencySchema schema, SecureRecordBase.DataColumn column)
            : base(schema.Code.ID)
        {
            this.colValue = column;
            this.colCurrencyCode = null;
        }

        public CurrencyBinding(Valraria.Model.CurrencySchema schema, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn column2)
            : base(schema.Code.ID)
        {
            this.colValue = column;
            this.colCurrencyCode = column2;
        }

        /// <summary>
        /// Loads the amount first through LoadCurrencyValue, then sets CurrencyCode from the code
        /// column or from the schema's corporate code.
        /// </summary>
        public override void ReadInto(System.Func<int, object> c, Valraria.Model.IValue d)
        {
            Valraria.Model.ICurrency val = d as Valraria.Model.ICurrency;
            CurrencyBinding.LoadCurrencyValue(c, this.colValue, DefaultValue, val);
            SecureRecordBase.DataColumn col = this.colCurrencyCode;
            if (col != null)
            {
                object obj = c(this.colCurrencyCode.Ordinal);
                string currencyCode;
                // A DB null becomes a null code before the lookup, so the schema's GetCurrencyCode
                // decides what a missing code maps to.
                if (DbValueConverter.IsDbNull(obj))
                {
                    currencyCode = null;
                }
                else
                {
                    currencyCode = DbValueConverter.ToStringValue(obj);
                }
                val.CurrencyCode = ((Valraria.Model.CurrencySchema)val.Schema).GetCurrencyCode(currencyCode);
            }
            else
            {
                // Without a code column, every loaded currency gets the schema's corporate
                // currency code, whatever else the row holds.
                val.CurrencyCode = ((Valraria.Model.CurrencySchema)val.Schema).GetCorporateCurrencyCode();
            }
        }

        /// <summary>
        /// The amount is written first through SaveCurrencyValue, which can throw before the code
        /// column is touched.
        /// </summary>
        public override void WriteFrom(System.Action<int, object> c, Valraria.Model.IValue d)
        {
            Valraria.Model.ICurrency val = d as Valraria.Model.ICurrency;
            CurrencyBinding.SaveCurrencyValue(val, DefaultValue, this.colValue, c);
            SecureRecordBase.DataColumn col = this.colCurrencyCode;
            // A null CurrencyCode writes nothing to the code column, while an empty one writes a
            // DB null. For example, "" gives DbNullValue and "EUR" goes through ToDbValue.
            if (col != null && val.CurrencyCode != null)
            {
                object currencyCode = val.CurrencyCode.Length == 0
                    ? SecureRecordBase.DbNullValue
                    : DbValueConverter.ToDbValue(val.CurrencyCode);
                c(this.colCurrencyCode.Ordinal, currencyCode);
            }
        }

        /// <summary>
        /// Re-resolves the amount column against the source c, passing updateName through for
        /// renaming.
        /// </summary>
        public override void Remap(SqlClauseBuilder d, SecureRecordBase.NamedSource c, Func<string, string> updateName = null)
        {
            this.colValue = d.ResolveFieldReference(c, this.colValue, updateName);
            if (this.colCurrencyCode != null)
            {
                throw new NotImplementedException("Update column Currency Code");
            }
        }

        /// <summary>
        /// A DB value always wins. A DB null on a nullable schema clears the field even when
        /// DefaultValue is set. Only a non-nullable schema falls back to the default, and without
        /// one it is cleared as well. Example: DB null, non-nullable schema, DefaultValue 0 gives
        /// Value = 0; the same row with a nullable schema gives Clear().
        /// </summary>
        internal static void LoadCurrencyValue(Func<int, object> funcOrdinalToValue, SecureRecordBase.DataColumn colValue, double? DefaultValue, Valraria.Model.ICurrency currency)
        {
            var obj = funcOrdinalToValue(colValue.Ordinal);
            if (!DbValueConverter.IsDbNull(obj))
            {
                currency.Value = DbValueConverter.ToDoubleValue(obj);
            }
            else if (currency.Schema.Nullable)
            {
                currency.Clear();
            }
            else if (DefaultValue != null)
            {
                currency.Value = DefaultValue.Value;
            }
            else
            {
                currency.Clear();
            }
        }

        /// <summary>
        /// When the currency has no value, a column that allows null receives DbNullValue even if a
        /// default exists. The default is used only for NOT NULL columns, and with neither option
        /// the method throws FieldSetNullInvalidAccess with the schema code. Example: no value,
        /// AllowNull false, DefaultValue 1.5 writes 1.5.
        /// </summary>
        internal static void SaveCurrencyValue(Valraria.Model.ICurrency Currency, double? DefaultValue, SecureRecordBase.DataColumn colValue, Action<int, object> actOrdinalToValue)
        {
            if (Valraria.Model.ModelHelpers.HasValue(Currency))
            {
                actOrdinalToValue(colValue.Ordinal, DbValueConverter.FromNullableDouble(Currency.Value));
            }
            else
            {
                if (colValue.AllowNull)
                {
                    actOrdinalToValue(colValue.Ordinal, SecureRecordBase.DbNullValue);
                }
                else if (DefaultValue != null)
                {
                    actOrdinalToValue(colValue.Ordinal, DefaultValue.Value);
                }
                else
                {
                    throw new Valraria.Model.SqlAccessException(Valraria.Model.ErrorCode.FieldSetNullInvalidAccess, Currency.Schema.Code);
                }
            }
        }
    }

    /// <summary>
    /// Category for Field Type of simple identifier plus integer
    /// </summary>
    internal class EntityKeyBinding<T0> : SecureRecordBase.ColumnBindingBase
        where T0 : Valraria.Model.MxEntityKeyBase
    {
        /// <summary>
        /// Column that holds the identifier string; both LoadEntityKey and SaveEntityKey read its
        /// Ordinal.
        /// </summary>
        public SecureRecordBase.DataColumn primaryColumn;
        /// <summary>
        /// Optional column that holds the integer record number. When it is null, reads use 0 and
        /// writes skip it.
        /// </summary>
        public SecureRecordBase.DataColumn secondaryColumn;

        /// <summary>
        /// Leaves both columns null. A derived class must set primaryColumn before any read or
        /// write, because the static helpers use its Ordinal.
        /// </summary>
        protected EntityKeyBinding(Valraria.Model.MxFieldSchema _Schema)
            : base(_Schema.Code.ID)
        {
        }

        public EntityKeyBinding(Valraria.Model.MxFieldSchema schema, SecureRecordBase.DataColumn column)
            : base(schema.Code.ID)
        {
            primaryColumn = column;
            secondaryColumn = null;
        }

        public EntityKeyBinding(Valraria.Model.MxFieldSchema schema, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn RecordIdColumn)
            : base(schema.Code.ID)
        {
            primaryColumn = column;
            secondaryColumn = RecordIdColumn;
        }

        public EntityKeyBinding(string schemaName, SecureRecordBase.DataColumn column)
            : base(schemaName)
        {
            primaryColumn = column;
            secondaryColumn = null;
        }

        public EntityKeyBinding(string schemaName, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn RecordIdColumn)
            : base(schemaName)
        {
            primaryColumn = column;
            secondaryColumn = RecordIdColumn;
        }

        public override void ReadInto(System.Func<int, object> c, Valraria.Model.IValue d)
        {
            SqlClauseBuilder.EntityKeyBinding<T0>.LoadEntityKey(c, primaryColumn, secondaryColumn, d as T0);
        }

        public override void WriteFrom(System.Action<int, object> c, Valraria.Model.IValue d)
        {
            SqlClauseBuilder.EntityKeyBinding<T0>.SaveEntityKey(d as T0, primaryColumn, secondaryColumn, c);
        }

        /// <summary>
        /// A null or empty identifier clears the field and never reads the record column. Otherwise
        /// the record id is read from colRecordId with ToInt32Value and default 0, or is 0 when
        /// there is no record column. Example: identifier "A12" with no record column gives
        /// Assign("A12", 0).
        /// </summary>
        internal static void LoadEntityKey(Func<int, object> funcGetOrdinal, SecureRecordBase.DataColumn colIdentifier, SecureRecordBase.DataColumn colRecordId, Valraria.Model.MxEntityKeyBase field)
        {
            var Identifier = SecureRecordBase.DataColumn.ToStringOrDefault(funcGetOrdinal(colIdentifier.Ordinal), null);
            if (!string.IsNullOrEmpty(Identifier))
            {
                int? RecordId;
                if (null != colRecordId)
                    RecordId = SecureRecordBase.DataColumn.ToInt32Value(funcGetOrdinal(colRecordId.Ordinal), 0);
                else
                {
                    RecordId = 0;
                }

                field.Assign(Identifier, RecordId.Value);
            }
            else
            {
                field.Clear();
            }
        }

        /// <summary>
        /// A key is written only when it has both Id and Number. The Id goes to the identifier
        /// column, and the Number goes to the record column if there is one.
        /// </summary>
        internal static void SaveEntityKey(Valraria.Model.MxEntityKeyBase val, SecureRecordBase.DataColumn colIdentifier, SecureRecordBase.DataColumn colRecordId, Action<int, object> actOrdinalToValue)
        {
            if (val.HasId && val.HasNumber)
            {
                actOrdinalToValue(colIdentifier.Ordinal, val.Id);

                if (colRecordId != null)
                {
                    actOrdinalToValue(colRecordId.Ordinal, val.Number);
                }
            }
            else if (colIdentifier.AllowNull)
            {
                // With a nullable identifier column, an incomplete key writes DbNullValue there.
                // The record column then gets DbNullValue or 0, depending on its own AllowNull. If
                // the identifier column is NOT NULL and the key is incomplete, neither column is
                // written.
                actOrdinalToValue(colIdentifier.Ordinal, SecureRecordBase.DbNullValue);

                if (colRecordId != null)
                {
                    actOrdinalToValue(colRecordId.Ordinal, colRecordId.AllowNull ? SecureRecordBase.DbNullValue : (object)0);
                }
            }
        }

        /// <summary>
        /// The secondary column is resolved only when present, so a single-column binding stays
        /// single-column after remapping.
        /// </summary>
        public override void Remap(SqlClauseBuilder d, SecureRecordBase.NamedSource c, Func<string, string> updateName = null)
        {
            this.primaryColumn = d.ResolveFieldReference(c, this.primaryColumn, updateName);
            if (this.secondaryColumn != null)
            {
                this.secondaryColumn = d.ResolveFieldReference(c, this.secondaryColumn, updateName);
            }
        }
    }

    /// <summary>
    /// Category for Field Type of simple identifier plus integer and string
    /// </summary>
    internal class AliasedKeyClause : SecureRecordBase.ColumnBinding
    {
        /// <summary>
        /// Hold the entity type, the code and the record number. ReadInto reads idColumn first and
        /// touches the other two only when it holds a code.
        /// </summary>
        public SecureRecordBase.DataColumn typeColumn;
        public SecureRecordBase.DataColumn idColumn;
        public SecureRecordBase.DataColumn numberColumn;

        public AliasedKeyClause(string SchemaCode, SecureRecordBase.DataColumn EntityTypeColumn, SecureRecordBase.DataColumn IdentifierColumn, SecureRecordBase.DataColumn RecordIdColumn)
            : base(SchemaCode)
        {
            typeColumn = EntityTypeColumn;
            idColumn = IdentifierColumn;
            numberColumn = RecordIdColumn;
        }

        /// <summary>
        /// A null or empty code clears the value without reading the other columns. Otherwise the
        /// entity type (default 0) is passed to the schema's CreateKey, and the kind of key
        /// returned decides what is assigned. An MxEntityKey gets the type, code and record number,
        /// a UidKey gets only the code, and any other key clears the object.
        /// </summary>
        public override void ReadInto(System.Func<int, object> c, Valraria.Model.IValue d)
        {
            var _Code = SecureRecordBase.DataColumn.ToStringOrDefault(c(this.idColumn.Ordinal), null);
            if (string.IsNullOrEmpty(_Code))
            {
                d.Clear();
            }
            else
            {
                var _MutableObject = d as Valraria.Model.IMutable;

                var _EntityType = SecureRecordBase.DataColumn.ToInt32Value(c(this.typeColumn.Ordinal), 0);
                var _Anchor = _MutableObject.Schema.CreateKey(_EntityType);
                if (_Anchor is Valraria.Model.MxEntityKey)
                {
                    (_Anchor as Valraria.Model.MxEntityKey).Assign((Valraria.Model.EntityType)_EntityType, _Code
                        , SecureRecordBase.DataColumn.ToInt32Value(c(this.numberColumn.Ordinal), 0)
                    );

                    // The filled key is attached to the object with SetAnchor, rather than
                    // assigned to the object itself.
                    _MutableObject.SetAnchor(_Anchor);
                }
                else if (_Anchor is Valraria.Model.UidKey)
                {
                    (_Anchor as Valraria.Model.UidKey).Assign(_Code);

                    _MutableObject.SetAnchor(_Anchor);
                }
                else
                {
                    _MutableObject.Clear();
                }
            }
        }

        public override void WriteFrom(System.Action<int, object> c, Valraria.Model.IValue d)
        {
            Valraria.Model.IMutable _val = d as Valraria.Model.IMutable;
            // Anchor takes precedence; Object is used only when Anchor is null.
            Valraria.Model.IValue _anchor = _val.Anchor != null ? _val.Anchor : _val.Object;

            Int32 _entityType;
            String _code;
            Int32 _recordId;

            if (_anchor is Valraria.Model.MxEntityKey)
            {
                var _casted = _anchor as Valraria.Model.MxEntityKey;

                // An MxEntityKey missing its type, Id or Number is rebuilt from its key text. The
                // first entry of ModelHelpers.Keys whose TryParse accepts Value is used. The
                // as-cast yields null when no entry matches or the match is not an MxEntityKey,
                // and a key without HasKey becomes null directly.
                if (!_casted.HasEntityType || !_casted.HasId || !_casted.HasNumber)
                {
                    if (_casted.HasKey)
                        _casted = Valraria.Model.ModelHelpers.Keys.FirstOrDefault(x => (x as Valraria.Model.MxEntityKeyBase)?.TryParse(_casted.Value) == true) as Valraria.Model.MxEntityKey;
                    else
                        _casted = null;
                }

                if (_casted != null)
                {
                    _entityType = (Int32)_casted.EntityType;
                    _code = _casted.Id;
                    _recordId = _casted.Number;
                }
                else
                {
                    _entityType = 0;
                    _code = null;
                    _recordId = 0;
                }
            }
            else if (_anchor is Valraria.Model.UidKey)
            {
                var _casted = _anchor as Valraria.Model.UidKey;

                // UidKey anchors write their Uid with the fixed type 4 and record number 0.
                _entityType = 4;
                _code = _casted.Uid;
                _recordId = 0;
            }
            else
            {
                _entityType = 0;
                _code = null;
                _recordId = 0;
            }

            // Only a non-empty code writes the collected values. A null or empty code from any
            // branch writes 0, null and 0 instead, so the three columns are always set together.
            if (!string.IsNullOrEmpty(_code))
            {
                SecureRecordBase.DataColumn.SetIntColumn(_entityType, typeColumn, c);
                SecureRecordBase.DataColumn.SetStringColumn(_code, idColumn, c);
                SecureRecordBase.DataColumn.SetIntColumn(_recordId, numberColumn, c);
                return;
            }

            SecureRecordBase.DataColumn.SetIntColumn(0, typeColumn, c);
            SecureRecordBase.DataColumn.SetStringColumn(null, idColumn, c);
            SecureRecordBase.DataColumn.SetIntColumn(0, numberColumn, c);
        }

        public override void Remap(SqlClauseBuilder d, SecureRecordBase.NamedSource c, Func<string, string> updateName = null)
        {
            // All three columns are re-resolved, matching the constructor that requires all three.
            this.typeColumn = d.ResolveFieldReference(c, this.typeColumn, updateName);
            this.idColumn = d.ResolveFieldReference(c, this.idColumn, updateName);
            this.numberColumn = d.ResolveFieldReference(c, this.numberColumn, updateName);
        }
    }

    /// <summary>
    /// Category for UserId used by being database column.
    /// </summary>
    public class KeyAccessor<T0> : SecureRecordBase.ColumnBindingBase where T0 : Valraria.Model.UidKey
    {
        /// <summary>
        /// Column that stores the Uid string for the key.
        /// </summary>
        public SecureRecordBase.DataColumn Column { get; protected set; }

        /// <summary>
        /// Use the value already present in the data
        /// when the field value is either null or empty.
        /// </summary>
        public bool UsePresetIfNoValue { get; set; }

        /// <summary>
        /// Supplies CurrentUserId when a key holds the current-user expression.
        /// </summary>
        protected Valraria.Model.IAccessContext accessContext;

        public KeyAccessor(Valraria.Model.IAccessContext By, string SchemaCodeId, SecureRecordBase.DataColumn UidColumn)
            : base(SchemaCodeId)
        {
            accessContext = By;
            Column = UidColumn;
            UsePresetIfNoValue = false;
        }

        public KeyAccessor(Valraria.Model.IAccessContext By, string SchemaCodeId, SecureRecordBase.DataColumn UidColumn, bool UsePresetValueWhenEmpty)
            : base(SchemaCodeId)
        {
            accessContext = By;
            Column = UidColumn;
            UsePresetIfNoValue = UsePresetValueWhenEmpty;
        }

        /// <summary>
        /// The raw column value is handed to AssignValue together with the instance cast to T0.
        /// </summary>
        public override void ReadInto(Func<int, object> _Data2Uid, Valraria.Model.IValue Instance)
        {
            AssignValue(_Data2Uid(this.Column.Ordinal), Instance as T0);
        }

        /// <summary>
        /// Passes no reader, so the preset branch of WriteKey is skipped. When WriteKey refuses, a
        /// key with a schema raises FieldGetNullInvalidAccess with its code. A key without a schema
        /// raises FieldSetNullInvalidAccess with a null code.
        /// </summary>
        public override void WriteFrom(Action<int, object> _Uid2Data, Valraria.Model.IValue Instance)
        {
            var Uid = Instance as T0;
            if (WriteKey(_Uid2Data, null, Uid)) return;
            if (Uid.Schema != null)
            {
                throw new Valraria.Model.SqlAccessException(Valraria.Model.ErrorCode.FieldGetNullInvalidAccess, Uid.Schema.Code);
            }
            else
            {
                throw new Valraria.Model.SqlAccessException(Valraria.Model.ErrorCode.FieldSetNullInvalidAccess, (Valraria.Model.FieldCode)null);
            }
        }

        /// <summary>
        /// Passes the existing row reader so that UsePresetIfNoValue can accept an empty key when
        /// the row already holds a value. Any refusal throws FieldGetNullInvalidAccess using
        /// Uid.Schema.Code.
        /// </summary>
        public override void WriteFromSource(Action<int, object> _Uid2Data, Func<int, object> _Data2Uid, Valraria.Model.IValue Instance)
        {
            var Uid = Instance as T0;
            if (WriteKey(_Uid2Data, _Data2Uid, Uid)) return;

            throw new Valraria.Model.SqlAccessException(Valraria.Model.ErrorCode.FieldGetNullInvalidAccess, Uid.Schema.Code);
        }

        public override void Remap(SqlClauseBuilder d, SecureRecordBase.NamedSource c, Func<string, string> updateName = null)
        {
            this.Column = d.ResolveFieldReference(c, this.Column, updateName);
        }

        /// <summary>
        /// A value that IsNullValue reports as null, or an empty string, clears the key. Any other
        /// value is cast to string and assigned, so a non-null value that is not a string makes the
        /// cast throw InvalidCastException.
        /// </summary>
        public void AssignValue(object value, T0 Uid)
        {
            var retStr = SecureRecordBase.IsNullValue(value) ? null : (string)value;
            if (!string.IsNullOrEmpty(retStr))
            {
                Uid.Assign(retStr);
            }
            else
            {
                Uid.Clear();
            }
        }

        /// <summary>
        /// Returns true when the column was written or may be left as it is. Returns false when the
        /// key is empty and nothing may be written, and both callers turn false into an exception.
        /// </summary>
        public bool WriteKey(Action<int, object> _Uid2Data, Func<int, object> _Data2Uid, T0 Uid)
        {
            if (Uid.HasValue)
            {
                // A current-user expression is replaced at write time by
                // accessContext.CurrentUserId instead of storing the expression's own Uid.
                if (!Valraria.Model.UidKey.IsCurrentUserExpression(Uid))
                {
                    _Uid2Data(this.Column.Ordinal, Uid.Uid);
                }
                else
                {
                    _Uid2Data(this.Column.Ordinal, accessContext.CurrentUserId);
                }
            }
            else if (_Data2Uid != null && UsePresetIfNoValue)
            {
                // Nothing is written in this branch. The result only reports whether the row
                // already holds a non-null value, so an empty key over an empty preset still
                // fails.
                return !SecureRecordBase.IsNullValue(_Data2Uid(this.Column.Ordinal));
            }
            else if (this.Column.AllowNull)
            {
                // A nullable column receives DbNullValue when the key has no schema or a nullable
                // one. A non-nullable schema refuses even though the column would accept null.
                if (Uid.Schema == null)
                {
                    _Uid2Data(this.Column.Ordinal, SecureRecordBase.DbNullValue);
                }
                else if (Uid.Schema.Nullable)
                {
                    _Uid2Data(this.Column.Ordinal, SecureRecordBase.DbNullValue);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Category for Enumerable UserId seperated by comma
    /// </summary>
    public class UidKeyEnumBinding : SecureRecordBase.ColumnBindingBase
    {
        /// <summary>
        /// Column that holds the comma-separated Uid list; exposed read-only through Column and
        /// replaced only by Remap.
        /// </summary>
        protected SecureRecordBase.DataColumn column;
        public SecureRecordBase.DataColumn Column
        {
            get
            {
                return column;
            }
        }

        public UidKeyEnumBinding(Valraria.Model.UidKeyEnumSchema schema, SecureRecordBase.DataColumn column)
            : base(schema.Code.ID)
        {
            this.column = column;
        }

        public UidKeyEnumBinding(string SchemaCode, SecureRecordBase.DataColumn column)
            : base(SchemaCode)
        {
            this.column = column;
        }

        public override void ReadInto(Func<int, object> funcGetOrdinal, Valraria.Model.IValue field)
        {
            // The raw value and the field, cast to UidKeyEnum, are handed to LoadUidKeys.
            LoadUidKeys(funcGetOrdinal(Column.Ordinal), field as Valraria.Model.UidKeyEnum);
        }

        public override void WriteFrom(Action<int, object> actOrdinalToValue, Valraria.Model.IValue field)
        {
            // Writing always throws InvalidOperationException, so this binding can only be used to
            // read.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// The raw value is split on commas with empty pieces dropped, and each piece becomes a new
        /// UidKey from Schema.Item.CreateObject. For example, "u1,,u2" yields two keys. A string of
        /// only commas yields an empty list: a nullable schema then clears the enum, and otherwise
        /// SetValue() is called. A null value clears it.
        /// </summary>
        public void LoadUidKeys(object string_UidSeperatedByComma, Valraria.Model.UidKeyEnum UidEnum)
        {
            if (!SecureRecordBase.IsNullValue(string_UidSeperatedByComma))
            {
                var list = ((string)string_UidSeperatedByComma).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x =>
                    {
                        var uid = UidEnum.Schema.Item.CreateObject<Valraria.Model.UidKey>();
                        uid.Assign(x);
                        return uid;
                    }).ToList();

                if (list.Count > 0)
                {
                    // The parsed keys are passed to AddRange on the existing enum instance.
                    UidEnum.AddRange(list);
                }
                else if (UidEnum.Schema.Nullable)
                {
                    UidEnum.Clear();
                }
                else
                {
                    UidEnum.SetValue();
                }
            }
            else
            {
                UidEnum.Clear();
            }
        }

        public override void Remap(SqlClauseBuilder d, SecureRecordBase.NamedSource c, Func<string, string> updateName = null)
        {
            this.column = d.ResolveFieldReference(c, this.column, updateName);
        }
    }

    /// <summary>
    /// Regard as not mapped column
    /// </summary>
    internal class EmptyBinding : SecureRecordBase.ColumnBinding
    {
        public EmptyBinding(string SchemaCode)
            : base(SchemaCode)
        {
        }

        /// <summary>
        /// Reading does nothing, so the field keeps whatever it held before the row was loaded;
        /// WriteFrom likewise contributes no column and Remap has no columns to resolve.
        /// </summary>
        public override void ReadInto(Func<int, object> funcGetOrdinal, Valraria.Model.IValue field)
        {
        }

        public override void WriteFrom(Action<int, object> actOrdinalToValue, Valraria.Model.IValue field)
        {
        }

        public override void Remap(SqlClauseBuilder d, SecureRecordBase.NamedSource c, Func<string, string> updateName = null)
        {
        }
    }

    public class DelegateValueBinding<T0, T1> : SqlClauseBuilder.ClauseBase<T0, T1>
        where T0 : Valraria.Model.Query.ValueClause<T1>
        where T1 : Valraria.Model.IValue
    {
        /// <summary>
        /// Must be assigned before a clause is built. GetKeyValue invokes it directly, so a null
        /// delegate throws NullReferenceException.
        /// </summary>
        public Func<T1, object> GetValue { get; set; }

        public DelegateValueBinding(SqlClauseBuilder owner, Valraria.Model.MxFieldSchema schema)
            : base(owner, schema)
        {
        }

        public DelegateValueBinding(SqlClauseBuilder owner, SecureRecordBase.DataColumn column)
            : base(owner, column)
        {
        }

        protected override object GetKeyValue(T1 field)
        {
            return GetValue(field);
        }
    }

    public class OperatorClauseBinding<T0, T1> : SqlClauseBuilder.ClauseBase<T0, T1>
        where T0 : Valraria.Model.Query.ValueClause<T1>
        where T1 : Valraria.Model.IValue
    {
        /// <summary>
        /// Supplies the value for each comparison; it must be set before BuildComparison or
        /// BuildInList runs, since GetKeyValue calls it directly.
        /// </summary>
        public Func<T1, object> GetValue { get; set; }

        public OperatorClauseBinding(SqlClauseBuilder owner, Valraria.Model.MxFieldSchema schema)
            : base(owner, schema)
        {
            // Operators lists five formats, but BuildComparison produces text only for "=" and
            // "<>".
            Operators = new string[] { "=", "<>", "<", ">", "like" };
        }

        public OperatorClauseBinding(SqlClauseBuilder Owner, SecureRecordBase.DataColumn column)
            : base(Owner, column)
        {
            Operators = new string[] { "=", "<>", "<", ">", "like" };
        }

        protected override object GetKeyValue(T1 field)
        {
            return GetValue(field);
        }

        /// <summary>
        /// For "=" and "&lt;&gt;" it returns the column name, the operator and the result of
        /// SqlValueFormatter.AddTypedParameter for the column type and table alias, followed by a
        /// trailing space. Any other format, including the rest of Operators, sets LastErrorCode to
        /// QueryInvalidSyntax and returns null.
        /// </summary>
        protected override string BuildComparison(string clauseFormat, T1 field, T0 clause)
        {
            String _Stmt = null;
            switch (clauseFormat)
            {
                case "=":
                case "<>":
                    _Stmt = string.Format("{0} {1} {2} ", ColumnName, clauseFormat
                            , SqlValueFormatter.AddTypedParameter(ColumnDbType, this.GetKeyValue(field), TableAlias)
                        );
                    break;

                default:
                    LastErrorCode = Valraria.Model.ErrorCode.QueryInvalidSyntax;
                    break;
            }

            return _Stmt;
        }

        /// <summary>
        /// Builds one "=" comparison per field and joins them with "and" when clause.OP is "like",
        /// otherwise with "or". It passes whether OP starts with "!" as the flag to
        /// JoinWithSeparator. Example: OP "in" with two fields gives two equality pieces joined by
        /// "or".
        /// </summary>
        protected override string BuildInList(string clauseFormat, IEnumerable<T1> fields, T0 clause)
        {
            List<string> prefix = new List<string>();
            foreach (var field in fields)
            {
                prefix.Add(BuildComparison("=", field, clause));
            }
            return SqlClauseBuilder.JoinWithSeparator(
                Valraria.Model.ModelHelpers.SysString.Equal(clause.OP, "like") ? "and" : "or"
                , Valraria.Model.ModelHelpers.SysString.StartWith(clause.OP, "!")
                , prefix);
        }
    }

    /// <summary>
    /// Category for field type having columns of record id, identifier and entity type.
    /// </summary>
    internal class HybridFieldAccessor<T0> : SecureRecordBase.ColumnBinding where T0 : Valraria.Model.MxHybridEntityKey
    {
        /// <summary>
        /// The record id column, plus idColumn and numberColumn, which the constructor fills from
        /// StatementColumn and EntityTypeColumn.
        /// </summary>
        public SecureRecordBase.DataColumn recordIdColumn;
        public SecureRecordBase.DataColumn idColumn;
        public SecureRecordBase.DataColumn numberColumn;

        public HybridFieldAccessor(string SchemaCode, SecureRecordBase.DataColumn RecordIdColumn, SecureRecordBase.DataColumn StatementColumn, SecureRecordBase.DataColumn EntityTypeColumn)
            : base(SchemaCode)
        {
            recordIdColumn = RecordIdColumn;
            idColumn = StatementColumn;
            // numberColumn receives the entity type column, so ReadInto's third value is the
            // entity type.
            numberColumn = EntityTypeColumn;
        }

        /// <summary>
        /// All three columns are read with null defaults and passed to Assign as they are, so a row
        /// holding nulls still goes through Assign rather than Clear.
        /// </summary>
        public override void ReadInto(System.Func<int, object> c, Valraria.Model.IValue d)
        {
            var mt = d as T0;
            var RecordId = SecureRecordBase.DataColumn.ToInt32Value(c(this.recordIdColumn.Ordinal), null);
            var Id = SecureRecordBase.DataColumn.ToStringValue(c(this.idColumn.Ordinal), null);
            var EntityType = SecureRecordBase.DataColumn.ToInt32Value(c(this.numberColumn.Ordinal), null);
            mt.Assign(RecordId, Id, EntityType);
        }

        /// <summary>
        /// Only the record id column is written; idColumn and numberColumn are used for reading
        /// alone. A field without a value writes 0 rather than a null.
        /// </summary>
        public override void WriteFrom(System.Action<int, object> c, Valraria.Model.IValue d)
        {
            var mt = d as T0;
            if (mt.HasValue)
            {
                SecureRecordBase.DataColumn.SetIntColumn(mt.RecordId, recordIdColumn, c);
            }
            else
            {
                SecureRecordBase.DataColumn.SetIntColumn(0, recordIdColumn, c);
            }
        }

        public override void Remap(SqlClauseBuilder d, SecureRecordBase.NamedSource c, Func<string, string> updateName = null)
        {
            this.recordIdColumn = d.ResolveFieldReference(c, this.recordIdColumn, updateName);
            this.idColumn = d.ResolveFieldReference(c, this.idColumn, updateName);
            this.numberColumn = d.ResolveFieldReference(c, this.numberColumn, updateName);
        }
    }

    public partial class NumericAccessor : SecureRecordBase.ColumnBindingBase
    {
        /// <summary>
        /// Column that holds the number; Remap replaces it.
        /// </summary>
        public SecureRecordBase.DataColumn Column { get; protected set; }

        /// <summary>
        /// Value used when the column holds a DB null; applied by LoadNumericValue on read.
        /// </summary>
        public double? DefaultValue { get; set; }

        public NumericAccessor(Valraria.Model.NumericSchema schema, SecureRecordBase.DataColumn column)
            : base(schema.Code.ID)
        {
            this.Column = column;
        }

        public override void ReadInto(System.Func<int, object> c, Valraria.Model.IValue d)
        {
            Valraria.Model.INumeric Number = d as Valraria.Model.INumeric;
            // The field is cast to INumeric and loaded with this binding's column and default.
            NumericAccessor.LoadNumericValue(c, this.Column, this.DefaultValue, Number);
        }

        public override void WriteFrom(System.Action<int, object> c, Valraria.Model.IValue d)
        {
            NumericAccessor.WriteNumeric(d as Valraria.Model.NumericField, this.DefaultValue, this.Column, c);
        }

        public override void Remap(SqlClauseBuilder d, SecureRecordBase.NamedSource c, Func<string, string> updateName = null)
        {
            this.Column = d.ResolveFieldReference(c, this.Column, updateName);
        }

        /// <summary>
        /// A DB value wins, otherwise DefaultValue, otherwise Clear(). Unlike LoadCurrencyValue,
        /// the schema's nullability is not consulted, so a set default also fills nullable fields.
        /// Example: DB null with DefaultValue 2 gives Value = 2.
        /// </summary>
        internal static void LoadNumericValue(Func<int, object> funcOrdinalToValue, SecureRecordBase.DataColumn colValue, double? DefaultValue, Valraria.Model.INumeric number)
        {
            var obj = funcOrdinalToValue(colValue.Ordinal);
            if (!DbValueConverter.IsDbNull(obj))
            {
                number.Value = DbValueConverter.ToDoubleValue(obj);
            }
            else if (DefaultValue != null)
            {
                number.Value = DefaultValue.Value;
            }
            else
            {
                number.Clear();
            }
        }
    }
}
