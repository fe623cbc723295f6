/*
 * StringSchema describes a plain string field: its maximum length, encryption and URL flags, its
 * query operators and its exported attributes. It can be built empty, from a UDF definition
 * record, from a function over another schema, or with a name, and it checks string values against
 * MaxLength. StringValue holds the field's text, gets its display text from its schema and creates
 * metadata lazily. StringItemKey builds a UDF item key from a string and throws if the string does
 * not parse.
 */
using System;
using System.Collections.Generic;
using Valraria.Model;

namespace Valraria.Model
{
    public class StringSchema : MxFieldSchema
    {
        public const string MxType = "StringField";
        public override string ValrariaType { get { return MxType; } }

        /// <summary>
        /// -1 means no length limit, both for Validate and in the exported attributes.
        /// </summary>
        public int MaxLength;
        public bool Encrypted;

        public bool URL;

        //Getting Query Operators
        public static string[] QueryOperators { get { return new string[] { "neq", "eq", "nct", "ct", "beginswith", "endswith", "beginsnotwith", "endsnotwith", "before", "after", "neqic", "eqic" }; } }

        public override string[] GetDefaultOperators()
        {
            return QueryOperators;
        }

        public StringSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {

            Version = new VersionInfo(1, 0);

            MaxLength = -1;
            Encrypted = false;
            URL = false;
        }

        /// <summary>
        /// Values are copied from the definition record; formula fields become not assignable and
        /// keep the base access settings.
        /// </summary>
        public StringSchema(IAccessContext ctx, FieldCode code, Valraria.Model.Access.UdfDefinitionRecord def)
            : base(ctx, code, def)
        {
            Version = new VersionInfo(1, 0);

            Name = def.Name;
            Path = def.Path;
            AppliesTo = ClientName.ClientType2ClientName(def.ClientType);

            Nullable = true;
            Hidden = def.Inactive;
            if (def.Formula) Assignable = false;

            MaxLength = def.MaximumCharacters;
            Encrypted = def.Encrypted;
            URL = def.Url;

            Aggregatable = new string[] { Aggregation.Count };

            HasSecDescriptor = true;
            if (!def.Formula)
            {
                FullAccess = def.FullAccess;
                ReadAccess = def.ReadAccess;
            }
        }
        /// <summary>
        /// Schemas built from a function are always not assignable and have no length limit.
        /// </summary>
        public StringSchema(IAccessContext ctx, FieldCode code,
            MxFunction fx, MxFieldSchema bsch)
            : base(ctx, code, fx, bsch)
        {
            Version = new VersionInfo(1, 0);

            Assignable = false;

            MaxLength = -1;
            Encrypted = false;
            URL = false;
        }
        public StringSchema(IAccessContext ctx, FieldCode code, String name)
            : base(ctx, code, name)
        {
            Version = new VersionInfo(1, 0);

            MaxLength = -1;
            Encrypted = false;
            URL = false;
        }

        public override T CreateObject<T>()
        {
            return (new StringValue(this) as T);
        }

        /// <summary>
        /// Only a positive MaxLength is exported; -1 or 0 is reported as a null MaxLength.
        /// </summary>
        public override void GetAttributes(Attributes attrb)
        {
            if (MaxLength > 0)
            {
                attrb.SetValue("MaxLength", (int)MaxLength);
            }
            else
            {
                attrb.SetValue("MaxLength", null);
            }
            attrb.SetValue("Encrypted", Encrypted);
        }
        /// <summary>
        /// The reference check settles identity at once, and other cases go to the base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj) return true;
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Any IStringValue passes when MaxLength is -1 or the value is null; otherwise the text
        /// must be no longer than MaxLength, so with MaxLength 5 the text "abcdef" (length 6)
        /// fails.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (typeof(IStringValue).IsAssignableFrom(v.GetType()))
            {


                if (MaxLength != -1)
                {
                    var sv = (IStringValue)v;

                    if (sv != null)
                        if (sv.HasValue)
                        {
                            if (sv.Value.Length > MaxLength)
                            {
                                // An existing message is kept, so the first failure reported to
                                // the caller wins.
                                if (msg == null)
                                {
                                    msg = String.Format("Field {0} in object is length {1} which is too long, maximum length {2}.", this.Code.ID, sv.Value.Length, MaxLength);
                                }
                                return false;
                            }
                        }
                }

                return true;
            }
            return false;
        }

        public virtual string GetDisplayValue(IStringValue o)
        {

            return (ModelHelpers.HasValue(o) ? o.Value : "");
        }



        /// <summary>
        /// Returns true when ModelHelpers.SysString.Equal matches the code against the NotContain,
        /// Contain or Thesauraus operator codes, otherwise false; pcode and psch are left
        /// unchanged.
        /// </summary>
        public override bool TryGetProperty(string code, Func<MxFieldSchema, bool> fnstop, ref string pcode, ref MxFieldSchema psch)
        {
            if (!ModelHelpers.SysString.Equal(code,
                    MxQueryOperator.NotContain,
                    MxQueryOperator.Contain,
                    MxQueryOperator.Thesauraus))
                return false;

            return true;
        }
    }


    /// <summary>
    /// StringValue holds a string for a StringSchema; a null _value means no value, and the empty
    /// string counts as a value.
    /// </summary>
    public class StringValue : MxValue, IStringValue
    {
        private StringSchema _schema;
        protected String _value;
        public StringSchema Schema
        {
            get
            {
                return _schema;
            }

            protected set
            {
                _schema = value;
            }
        }

        public override bool HasValue { get { return (_value != null); } }

        public String Value
        {
            get
            {
                return ((_value));
            }
            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// Display text comes from the schema's virtual GetDisplayValue, which gives "" when there
        /// is no value.
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                return Schema.GetDisplayValue(this);
            }
        }
        public StringValue()
        {
            Schema = null;
            _value = null;
        }

        /// <summary>
        /// Creates a schema-less value; DisplayValue and Metadata both read Schema, so a schema
        /// should be set before using them.
        /// </summary>
        public StringValue(String v) { Schema = null; _value = v; }
        public StringValue(StringSchema schema) : this(schema, null) { }
        public StringValue(StringSchema schema, String v)
        {
            Schema = schema;
            _value = v;
        }

        public override void Clear()
        {
            _value = null;
            base.Clear();
        }

        /// <summary>
        /// A null source value is not written, so copying an empty value leaves the target's text
        /// as it was; other targets throw MxInvalidCastException, and the base copy then runs.
        /// </summary>
        public override void CopyTo(IValue obj)
        {
            if (obj is IStringValue other)
            {

                if (_value != null) other.Value = _value;
            }
            else throw new MxInvalidCastException(obj, StringSchema.MxType);
            base.CopyTo(obj);
        }
        public override void Compact(IValue o)
        {

        }

        public override bool Equals(System.Object obj) { return Equals(obj as StringValue); }

        public override int GetHashCode()
        {
            return (_value != null ? _value.GetHashCode() : 0);
        }

        public virtual bool Equals(IValue obj) { return Equals(obj as StringValue); }

        /// <summary>
        /// Two null values are equal, null against set text is not, and two texts compare with
        /// ordinal string equality.
        /// </summary>
        public bool Equals(StringValue v)
        {
            if (v == null) return false;
            if (_value == null)
            {
                if (v._value == null) return true;
            }
            else
            {
                if (v._value != null) return _value.Equals(v._value);
            }
            return false;
        }

        /// <summary>
        /// Text is shown in double quotes so that "" stays distinct from the &lt;null&gt; shown for
        /// a missing value.
        /// </summary>
        public override string ToString()
        {
            return HasValue ? string.Format("\"{0}\"", _value) : "<null>";
        }

        public override IMetadataObject Metadata
        {
            get
            {
                if (_metadata == null)
                    _metadata = new MetadataObject(new MetadataSchema(Schema.AContext,
                         new FieldCode(MetadataSchema.MxId)));

                return _metadata;
            }
        }
    }

    public class StringItemKey : UdfItemKey
    {
        public StringItemKey()
            : base()
        {
        }
        public StringItemKey(KeySchema schema)
            : base(schema)
        {
        }
        /// <summary>
        /// The key is parsed through TryParse, and a string that does not parse throws
        /// InvalidKeyException tagged with the string enum type.
        /// </summary>
        public StringItemKey(String skey)
            : base()
        {
            if (!TryParse(skey))
                throw new InvalidKeyException(MxObjectClassType.UDFStringEnumType, skey);
        }
    }
}
