using System.Collections.Generic;
using System.Text;
using System;
using System.Diagnostics;
using Valraria.Util;
using System.Linq;
using Valraria.Model;

namespace Valraria.Model 
{
    #region MxEnum2Schema

    /// <summary>
    /// Schema for fields that are monovalued collections of multivalued fields
    /// of a particular type.
    /// 
    /// Used by PhoneEnumSchema, etc.
    /// </summary>
    public abstract class MxEnum2Schema<SItem> : MxEnum2SchemaBase 
    where SItem : MxFieldSchema 
    {
        private SItem _item;

        public SItem Item
        {
            get { return _item; }
            internal set { _item = value; }
        }

        #region Constructors
        /// <summary>
        /// For holding primitive fields (date, number, phone, etc)
        /// </summary>
        /// <param name="mtype">Valraria Type Name</param>
        /// <param name="ctx">AccessConext instance containing session information</param>
        /// <param name="code">Field Code</param>
        public MxEnum2Schema(string mtype, IAccessContext ctx, FieldCode code)
            : base(mtype, ctx, code)
        {
            Item = null;
        }

        #endregion

        /// <summary>
        /// Retrieves the MxFieldSchema with the specified field code
        /// </summary>
        /// <param name="fcode">Scode for requested field</param>
		/// <param name="psch">Schema corresponding to fcode</param>
        /// <returns>True if the child field exists</returns>
        public override bool TryGetProperty(string fcode, out MxFieldSchema psch) 
        {
            MxFieldSchema fsch=null;
            psch = fsch;

            // fcode is passed by ref, so after this call it holds whatever part of the code is
            // left below the child. That remainder is resolved further down only when the child is
            // itself multi-valued.
            var childCode = FieldCode.ParseScode(ref fcode, Code.ID);

            MxFieldSchema sch;
            if (String.IsNullOrEmpty(childCode))
                return false;
            else if (ModelHelpers.SysString.Equal(childCode, AddressSchema.SUBFIELD_POBOX_SUFFIX, AddressSchema.SUBFIELD_POBOX_PREFIX))
                sch = (MxFieldSchema)this.Item;
            else
            {
                MxMultiValueBaseSchema msch = this.Item as MxMultiValueBaseSchema;
                if (msch != null) {
					if (!msch.TryGetProperty(childCode, out sch))
						return false;
				}
                else
                    sch = (MxFieldSchema)this.Item;
            }

            // If code is left over but the child is a plain field, the leftover is ignored and the
            // child itself is returned.
            if (fcode!=null && sch is MxMultiValueBaseSchema)
                return ((MxMultiValueBaseSchema)sch).TryGetProperty(fcode, out psch);
            else
            {
                psch = sch;
                return true;
            }
        }

        /// <summary>
        /// Follows the same path as TryGetProperty, but throws on an empty child code and asks
        /// multi-valued children to create missing properties instead of failing.
        /// </summary>
        internal override MxFieldSchema EnsureProperty(string fcode)
        {
            var childCode = FieldCode.ParseScode(ref fcode, Code.ID);

            MxFieldSchema sch;
            if (String.IsNullOrEmpty(childCode))
                throw new MxException("Illegal field code specified for Valraria.Model.MxMultiValueSchema.GetField");
            else if (ModelHelpers.SysString.Equal(childCode, AddressSchema.SUBFIELD_POBOX_SUFFIX, AddressSchema.SUBFIELD_POBOX_PREFIX))
                sch = (MxFieldSchema)this.Item;
                else
                {
                    MxMultiValueBaseSchema msch = this.Item as MxMultiValueBaseSchema;
                    if (msch != null)
                        sch = msch.EnsureProperty(childCode);
                    else
                        sch = (MxFieldSchema)this.Item;
                }

            if (fcode != null && sch is MxMultiValueBaseSchema)
                return ((MxMultiValueBaseSchema)sch).EnsureProperty(fcode);
            else
                return sch;
        }

        internal void SetItem(SItem pairSchema)
        {
            this.Item = pairSchema;
        }

    }

    #endregion

    #region MxItemEnumSchema
    /// <summary>
    /// Abstract schema for ListEnumerations of telephone numbers, email addresses,
    /// internet addresses, etc.
    /// </summary>
    /// <typeparam name="T">Parameter type held by the Collection. </typeparam>
    public abstract class MxItemEnumSchema<T> : MxEnumSchema, ItemEnumSchema
        where T : MxMultiValueSchema
    {
        T item;

        /// <summary>
        /// Collection item
        /// </summary>
        public T Item
        {
            get { return item; }
            private set { item = value; }
        }

        /// <summary>
        /// Constructs a new abstract MxItemEnumSchema 
        /// </summary>
        /// <param name="ctx">Valraria access context</param>
        /// <param name="code">Field code associated with schema.  Retrieved by page classification.</param>
        /// <param name="name">Schema name</param>
        /// <param name="item">Item schema</param>
        public MxItemEnumSchema(IAccessContext ctx, FieldCode code, string name, T item)
            : base(ctx, code, name)
        {
            this.Item = item;
        }

		#region ItemEnumSchema Members

		public MxMultiValueSchema GetItemSchema()
        {
            return (MxMultiValueSchema)this.Item;
        }

		#endregion
	}

    #endregion

    #region MxEnumSchema

    /// <summary>
    /// Abstract schema for enumeration of values of same type.  For example, all parameters
    /// are of type Numeric.
    /// </summary>
	public abstract class MxEnumSchema : MxFieldSchema
    {
        bool _singleSelect;
        /// <summary>
        /// Indicates if this is a single selection field.  Asbolute Selection By 
        /// Default.
        /// </summary>
        public bool SingleSelect
        {
            get { return _singleSelect; }
            set { _singleSelect = value; }
        }

        #region constructors
        /// <summary>
        /// Constructs a predefined schema with specified access context and page classification
        /// </summary>
        /// <param name="ctx">IAccessContext.  An instance of the Valraria.Security.AccessContext class.</param>
        /// <param name="code">Field code.  Determined by page classification.</param>
        public MxEnumSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            // Every constructor makes enumerations single-select with options by default.
            // Subclasses change SingleSelect after the base constructor runs.
            SingleSelect = true;
            HasOption = true;
        }

        /// <summary>
        /// For use by the Valraria.Model.Access software module only
        /// </summary>
        protected MxEnumSchema(IAccessContext ctx, FieldCode code, Valraria.Model.Access.UdfDefinitionRecord def)
            : base(ctx, code, def)
        {
            SingleSelect = true;
            HasOption = true;
        }

        /// <summary>
        /// Instantiates a new default schema for a childless field.
        /// </summary>
        /// <param name="ctx">IAccessContext.  An instance of the Valraria.Security.AccessContext class.</param>
        /// <param name="code">Field code</param>
        /// <param name="name">schema name</param>
        public MxEnumSchema(IAccessContext ctx, FieldCode code, string name)
            : base(ctx, code, name)
        {
            SingleSelect = true;
            HasOption = true;
        }

        #endregion

        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    #endregion

	#region MxListEnumBase

    /// <summary>
    /// List Enumeration Base class.  This class provides most of the functionality
    /// required for any MX ListSchema.  In fact, most ListSchemas are in fact 
    /// MxListEnumBases, differing only by their constructor and templated members
    /// </summary>
    /// <typeparam name="TItem">Collection parameter type</typeparam>
	[DebuggerDisplay("{ToStringProperty}")]
    public class MxListEnumBase<TItem> : List<TItem>, IListEnum<TItem>
    {
        protected bool hasValue;
        protected IMetadataObject _metadata;

        /// <summary>
        /// True if implicitly cleared (non-empty) or has one or more children.
        /// </summary>
        public bool HasValue
        {
            get { return hasValue; }
        }

        /// <summary>
        /// True if it has metadata.  Some fields never allowed to have metadata.
        /// </summary>
        public bool HasMetadata { get { return _metadata != null; } }

        /// <summary>
        /// Returns the field's metadata.  
        /// </summary>
        public virtual IMetadataObject Metadata 
        {
            get
            {
                // Metadata is created on first read, so reading Metadata makes HasMetadata true
                // from then on.
                if (_metadata == null)
                    _metadata = new MetadataObject(new MetadataSchema(null, new FieldCode("meta.[")));
                return _metadata;
            }
        }

        #region Constructors
        /// <summary>
        /// Constructs a new MxListBase that contains no elements.
        /// </summary>
        public MxListEnumBase()
            : base()
        {
            hasValue = false;
            _metadata = null;
        }

        /// <summary>
        /// Constructs a new MxListBase with specified initial capacity
        /// </summary>
        /// <param name="size">Initial collection size</param>
        public MxListEnumBase(int size)
            : base(size)
        {
            hasValue = false;
            _metadata = null;
        }

        /// <summary>
        /// Constructs a new MxListBase that contains a copy the supplied collection
        /// </summary>
        /// <param name="items">A collection of items</param>
        public MxListEnumBase(System.Collections.Generic.IEnumerable<TItem> items)
            : base()
        {
            // HasValue becomes true here even when items is empty, unlike the other constructors.
            AddRange(items);
            _metadata = null;
        }
        #endregion

        /// <summary>
        /// Clears all elements and sets the HasValue flag to false
        /// </summary>
        public new void Clear()
        {
            hasValue = false;
            _metadata = null;
            base.Clear();
        }

		public virtual void CopyTo(IValue o) 
        {
            MxListEnumBase<TItem> v = o as MxListEnumBase<TItem>;
            if (v == null)
                throw new MxInvalidCastException(o, this.GetType().Name);

            // Items are appended to v without clearing it first, so v should be empty for an exact
            // copy.
            if (HasValue)
            {
                v.hasValue = true;
				foreach (TItem i in this)
					v.Add(i);
            }
            else
                v.hasValue = false;

            // Metadata
			if (_metadata != null)
				_metadata.CopyTo(o.Metadata);
        }

		/// <summary>
		/// Reduces this list and o to their differences. Each item is tagged 1 if it is only in
		/// this list, 0 if it is in both, and -1 if it is only in o. Shared items are dropped from
		/// both lists.
		/// </summary>
		public virtual void Compact(IValue o) 
        { 
            MxListEnumBase<TItem> v = o as MxListEnumBase<TItem>;
            if (v==null) return;

            // This section Compare()'s the two Collections
            Dictionary<TItem, int> ch_state = null;
            if (HasValue)
            {
                if (v!=null && v.HasValue)
                {
                    // Dictionary.Add throws on a repeated item in this list, and on a null item,
                    // so duplicates cannot go through this comparison.
                    ch_state = new Dictionary<TItem, int>();
                    foreach (TItem i in this) ch_state.Add(i, 1);
                    foreach (TItem i in v)
                        if (ch_state.ContainsKey(i)) ch_state[i] = 0;
                        else ch_state.Add(i, -1);
                    this.Clear();
                }
            }
            // If either side has no value, both lists are left exactly as they were.
            if (ch_state == null) return;
            v.Clear();


            // Copy the results of the operation
            foreach (KeyValuePair<TItem, int> kvp in ch_state)
            {
                // The two lists are filled in step, and default(TItem) holds the place on the
                // other side. For example, this {a,b} and o {b,c} become this {a,default} and o
                // {default,c}, in the dictionary's enumeration order.
                if (kvp.Value > 0) 
                { this.Add(kvp.Key); v.Add(default(TItem)); }
                
                else if (kvp.Value < 0)
                { this.Add(default(TItem)); v.Add(kvp.Key); }
            }
        }

        /// <summary>
        /// Sets the HasValue flag to true and Clears the list
        /// </summary>
        public void SetValue()
        {
            hasValue = true;
            base.Clear();
        }


        /// <summary>
        /// Sets the HasValue flag to true and adds the element into the list
        /// </summary>
        /// <param name="key">Adds the element into the list</param>
        /// <returns>Always true.</returns>
        public bool Add(TItem key)
        {
            hasValue = true;
            base.Add(key);
            return true;
        }

        /// <summary>
        /// Truncate to specified length
        /// </summary>
        /// <param name="length">Desired length of collection</param>
        public void Truncate(int length)
        {
            // HasValue is left as it was, even when the list is truncated to zero.
            if (this.Count > length)
                base.RemoveRange(length, this.Count - length);
        }

        public bool AddRange(System.Collections.Generic.IEnumerable<TItem> keys)
        {
            hasValue = true;
            base.AddRange(keys);
            return true;
        }

        public virtual bool Equals(IValue obj)
        {
            return this.Equals(obj as MxListEnumBase<TItem>);
        }

        public bool Equals(MxListEnumBase<TItem> obj)
        {
            if (obj==null) return false;
            // Only the items and their order are compared. HasValue and metadata are not part of
            // equality, so an explicitly cleared empty list equals an empty list that was never
            // set.
            if (!this.SequenceEqual(obj)) return false;
            return true;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as MxListEnumBase<TItem>);
        }

        public override int GetHashCode()
        {
            // Hash is 19*31 + h, folded once per item. For example, items hashing 1 and 2 give
            // (19*31+1)*31+2 = 18292. Overflow wraps in the default unchecked context. An empty
            // list hashes to 0, which matches Equals, where any two empty lists are equal.
            if (this.Count>0) 
            {
                int hashCode = 19;
                foreach (TItem i in this) hashCode = hashCode * 31 + (i == null ? 0 : i.GetHashCode());
                return hashCode;
            }
            return 0;
        }

        /// <summary>
        /// Get's the entity tag for object concurrency testing.
        /// </summary>
        /// <returns>Object concurrency tag</returns>
        public virtual int GetETag()
        {
            return this.GetHashCode();
        }

        /// <summary>
        /// Get the scode/value pairs that were set in the field text.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (HasValue && Count > 0)
            {
                // One or two items are shown in full. Longer lists show the first item and the
                // count.
                return Count == 1
                    ? string.Format("{0}{{{1}}}", base.ToString(), this[0].ToString())
                    : (Count == 2
                        ? string.Format("{0}{{{1},{2}}}", base.ToString(), this[0].ToString(), this[1].ToString())
                        : string.Format("{0}{{{1},... } [{2}]", base.ToString(), this[0].ToString(), Count));
            }
            return string.Format("{0}{{}}", base.ToString());
        }

        private string ToStringProperty { get { return ToString(); } }

        public virtual string DisplayValue { get { return null; } }
    }

	#endregion

    #region MxListEnum<T>

    /// <summary>
    /// List Enumeration.  This class extends the MxListEnumBase by defining
    /// a display value and an entity tag built from its items.
    /// The list is recommended for use when defining enumerations (ListSchema's)
    /// where the generic collection parameter is of an interface type, and hence
    /// most parameters will be MxValue or derived-class types.
    /// </summary>
    /// <typeparam name="TItem">Collection parameter type</typeparam>
    public abstract class MxListEnum<TItem> : MxListEnumBase<TItem> 
        where TItem : IValue
    {
        /// <summary>
        /// Constructs a new MxList that contains no elements.
        /// </summary>
        public MxListEnum()
            : base()
        { }

        /// <summary>
        /// Constructs a new MxListEnum with specified initial capacity
        /// </summary>
        /// <param name="size">Initial collection size</param>
        public MxListEnum(int size)
            : base(size)
        { }

        /// <summary>
        /// Constructs a new MxListEnum that contains a copy the supplied collection
        /// </summary>
        /// <param name="items">A collection of items</param>
        public MxListEnum(System.Collections.Generic.IEnumerable<TItem> items)
            : base(items)
        { }

        public override string DisplayValue
        {
            get
            {
				// An explicitly cleared list and a list that was never set both display as empty
				// text. Null items and items with no display text are skipped, so no stray
				// separators appear.
				if (!this.HasValue) return "";
                StringBuilder sb = new StringBuilder();

                foreach (TItem i in this)
                    if (i != null && !String.IsNullOrEmpty(i.DisplayValue))
					{
						if (sb.Length > 0)
							sb.Append(", ");
                        sb.Append(i.DisplayValue);
					}

                return sb.ToString();
            }
        }

        /// <summary>
        /// Get's the entity tag for object concurrency testing.
        /// </summary>
        /// <returns>Object concurrency tag</returns>
        public override int GetETag()
        {
            if (this.Count > 0)
            {
                int hashCode = 19;
                // Uses each item's ETag rather than its hash, and folds them with the same 19/31
                // scheme as GetHashCode; a null placeholder adds 0.
                foreach (TItem i in this) hashCode = hashCode * 31 + (i == null ? 0 : i.GetETag());
                return hashCode;
            }
            return 0;
        }
    }

    #endregion

    #region MxObjectEvaluator<T>

    public class MxObjectEvaluator<T> 
        where T:MxObjectSchema
    {
        /// <summary>Called for each field code in an evaluated scope, with the scope's short code.</summary>
        public delegate void Evaluator(FieldCode code, string scode);

        private T _Schema;
        public Evaluator Evaluators;

        /// <summary>
        /// Schema used for evaluation
        /// </summary>
        public T Schema { get { return _Schema; } protected set { _Schema = value; } }

        /// <summary>
        /// Creates an instance model evaluator relative to a supplied schema
        /// </summary>
        /// <param name="sch">MxFieldSchema</param>
        public MxObjectEvaluator(T sch)
        { Schema = sch; }

        public virtual void Evaluate(IScope scope) 
        {
			// scan the modify scope and use the evaluator to affect any business
			// rule updates that are required.
			foreach (string s in scope.GetScope())
			{
                // The "obj" entry of the scope is never evaluated.
                if (s == "obj") continue;
                // Schema must be an MxMultiValueSchema or this cast throws. Scope codes with no
                // matching field are skipped. Evaluators must be assigned before Evaluate is
                // called.
                MxFieldSchema f = ((MxMultiValueSchema) Schema)[s];
                if (f != null) Evaluators.Invoke(f.Code, s);
			}
        }
    }

    #endregion

    #region NumericSchema

    /// <summary>
    /// Schema for pseudo-predefined numeric fields.
    /// </summary>
    public class NumericSchema : MxFieldSchema
    {
        #region Members

        /// <summary>
        /// The Valraria Type for this schema.
        /// </summary>
        public override string ValrariaType { get { return codeMax.cptypeNum; } }


        double? _Min;
        /// <summary>
        /// Minimum value allowed for the field.  Generates a warning if Min exceeded.
        /// </summary>
        public double? MinValue
        {
            get { return _Min; }
            set { _Min = value; }
        }


        double? _Max;
        /// <summary>
        /// Maximum value allowed for the field.  Generates a warning if Max exceeded.
        /// </summary>
        public double? MaxValue
        {
            get { return _Max; }
            set { _Max = value; }
        }

        int _DecimalPlaces;
        /// <summary>
        /// Decimal places that are displayed.
        /// </summary>
        public int DecimalPlaces
        {
            get { return _DecimalPlaces; }
            set { _DecimalPlaces = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a predefined schema with specified access context and page classification
        /// </summary>
        /// <param name="ctx">IAccessContext.  An instance of the Valraria.Security.AccessContext class.</param>
        /// <param name="code">Field code.  Determined by page classification.</param>
        public NumericSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            // encode the current numeric feature set
            Version = new VersionInfo(1, 0);
            _Min = null;
            _Max = null;
            _DecimalPlaces = 0;
        }

        /// <summary>
        /// For use by the Valraria.Model.Access software module only.
        /// </summary>
        public NumericSchema(IAccessContext ctx, FieldCode code, Valraria.Model.Access.UdfDefinitionRecord def)
            : base(ctx, code, def)
        {
            Version = new VersionInfo(1, 0);
            this.Name = def.Name;
            this.Path = def.Path;
            this.AppliesTo = ClientName.ClientType2ClientName(def.ClientType);
            this.Hidden = def.Inactive;
            this.Nullable = true;
            if (def.Formula)
                this.Assignable = false;

            _Min = null;
            _Max = null;
            // A negative place count from the definition is stored as 0.
            _DecimalPlaces = def.DecimalPlaces >= 0 ? def.DecimalPlaces : 0;

            this.Aggregatable = AggregableOperators;
            HasSecDescriptor = true;
            // Formula fields are not assignable and do not take the definition's access settings.
            if (!def.Formula)
            {
                FullAccess = def.FullAccess;
                ReadAccess = def.ReadAccess;
            }
        }
        
        /// <summary>
        /// For use by field queries.
        /// </summary>
        public NumericSchema(IAccessContext ctx, FieldCode code, Model.MxFunction fx, MxFieldSchema baseType)
            : base(ctx, code, fx, baseType)
        {
            this.Assignable = false;
            this.Queryable = QueryOperators;
            this.Aggregatable = AggregableOperators;
            _Min = null;
            _Max = null;
            _DecimalPlaces = 0;
        }

        #endregion

        #region Operator Support

        public static string[] QueryOperators
        {
            get
            {
                // Each read builds a new array, so a caller that changes the result does not
                // affect other schemas.
                return new string[] {
                    codeMax.opEQ, codeMax.opNE,
                    codeMax.opGT, codeMax.opGE,
                    codeMax.opLT, codeMax.opLE,
					codeMax.opAEQ, codeMax.opANE,
                    codeMax.opISNULL, codeMax.opNOTNULL 
                };
            }
        }

        /// <summary>
        /// The default operator types for the schema.
        /// </summary>
        /// <returns></returns>
        public override string[] GetDefaultOperators()
        {
            return QueryOperators;
        }

        public static string[] AggregableOperators
        {
            get
            {
                return new string[]{
                    codeMax.fnCount,
                    codeMax.fnMin,
					codeMax.fnMax,
					codeMax.fnSum
                };
            }
        }

        #endregion

        /// <summary>
        /// Abstract interface must be overridden to compare other data types to instances
		/// of thie schema.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;

            return base.Equals(obj);
        }

        /// <summary>
        /// Returns this object hash.
        /// </summary>
        /// <returns>Integer code of this object</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
		/// This method is used to generate a sorting field for queries.  It is
		/// designed to provide a linear ordering to the values stored in the
		/// Numeric field instances.  The sort tag generated consists of two parts:  
		/// 
		/// a.  1 or 0 based on the sign of the value.  This sorts negative values before
		/// positive values.
		/// 
		/// b.  The first part of the value with a fixed point representation where there
		/// are 20 leading zeroes.  That is:  [1/0][00000000000000000000.XXXXXXXXXXX]
        /// </summary>
		/// <param name="val"></param>
        /// <returns>a linearized representation of the number</returns>
        public virtual string GetSortValue(INumeric val)
        {
            // An INumeric with no value gets an empty key, which sorts ahead of every key that has
            // a value.
            return ModelHelpers.HasValue(val) ? GetSortValue(val.Value) : "";
        }

        public static string GetSortValue(double v)
        {
            // The spec has 20 integer digits and 17 fraction digits, and the point is removed, so
            // every key is one flag digit plus 37 digits. Equal-length digit strings then sort as
            // text in numeric order. For example, 12.5 gives "1" +
            // "0000000000000000001250000000000000000".
            string spec = "00000000000000000000.00000000000000000";
            if (v >= 0) // use the base representation
                return string.Format("1{0}", v.ToString(spec).Replace(".", String.Empty));
            else // use -1 * (v+MAXINT) to reverse the sort order of all negative numbers
                return string.Format("0{0}", (int.MaxValue - Math.Abs(v)).ToString(spec).Replace(".", String.Empty));
        }

		/// <summary>
        /// Check constraints that are required via the schema, e.g. uniform date format for 
		/// all state rendering.
		/// </summary>
        /// <param name="v">The value to be checked</param>
		/// <param name="msg">Diagnostic message if false returned</param>
        /// <returns>True if value is valid</returns>
		public override bool Validate(IValue v, ref string msg)
		{
			// A value that does not implement INumeric fails with no message. A value that is
			// empty always passes.
			if (!typeof(INumeric).IsAssignableFrom(v.GetType()))
				return false;
			INumeric num = (INumeric)v;

            if (num.HasValue)
            {
                // Min is checked before max. msg is written only when it is still null, so a
                // message already supplied by the caller is kept.
                if (_Min != null && num.Value < _Min)
                {
                    if (msg == null)
                        msg = String.Format("{0} value '{1}' below minimum value: {2}.", Code.ID, num.Value, _Min);
                    return false;
                }
                if (_Max != null && num.Value > _Max)
                {
                    if (msg == null)
                        msg = String.Format("{0} value '{1}' exceeds maximum value: {2}.", Code.ID, num.Value, _Max);
                    return false;
                }
            }
			return true;
		}

		/// <summary>
		/// This generates a property (access) item for the specified schema.
		/// </summary>
		/// <returns></returns>
		public override T CreateObject<T>()
		{
			// Only a request for exactly INumeric gets a plain Numeric. Every other T gets a
			// NumericField, cast with "as", so an incompatible T yields null.
			if (typeof(T) == typeof(INumeric))
				return new Numeric(this) as T;

			return new NumericField(this) as T;
		}

        public override void GetAttributes(Attributes attrb)
        {
            if (_Min != null) attrb.SetValue(codeAttributes.fieldMin, _Min.Value);
            else attrb.SetValue(codeAttributes.fieldMin, null);
            if (_Max != null) attrb.SetValue(codeAttributes.fieldMax, _Max.Value);
            else attrb.SetValue(codeAttributes.fieldMax, null);
            attrb.SetValue(codeAttributes.decPlaces, _DecimalPlaces);
        }

        /// <summary>  
        /// Formats the value with the schema's decimal places.
        /// </summary>
        public virtual string GetDisplayValue(INumeric o)
        {
            // DecimalPlaces of 0 or below formats with "F0". For example, 3.14159 with 2 places
            // gives "3.14", with the current culture's decimal separator.
            return (ModelHelpers.HasValue(o)) ? o.Value.ToString("F" + ((DecimalPlaces > 0) ? DecimalPlaces.ToString() : "0"), System.Globalization.CultureInfo.CurrentCulture) : "";
        }

    }

    #endregion

    #region Numeric

    /// <summary>
    /// An instance of Valraria.Model.NumericSchema or derived classes.
    /// </summary>
    public class Numeric : MxValue, INumeric /* MxValue : Minimal Property Support */
    {
        #region Members

        NumericSchema _schema;
        /// <summary>
		/// Schema for this instance.
        /// </summary>
        public NumericSchema Schema { get { return _schema; } protected set { _schema = value; } }
        
        /// <summary>
		/// Returns the realized value for this instance.
        /// </summary>
        protected double? _value;


        #endregion

        #region Properties

        /// <summary>
        /// Indicates if the instance has a value supplied.
        /// </summary>
        public override bool HasValue { get { return _value != null; } }
        
        /// <summary>
        /// The key part of the member parameter.
        /// </summary>
        public double Value
        {   get { return _value.Value; }
            set { _value = value; }
        }

        /// <summary>
        /// Returns the realized value of this instance or an empty string.
        /// </summary>
        public override string DisplayValue
        {
            get { return Schema.GetDisplayValue(this); }
        }

        /// <summary>
        /// Returns the schema reported value tag for this instance
        /// or an empty string.
        /// </summary>
        public virtual string SortValue
        {
            get { return Schema.GetSortValue(this); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of this class.
        /// </summary>
        /// <param name="schema"></param>
        public Numeric(NumericSchema schema)
        {
            Schema = schema;
            _value = null;
        }

        #endregion

        /// <summary>
        /// Clears the instance of any non-default information (FullClear, implicit and explit isnull support)
        /// </summary>
        public override void Clear()
        {
            _value = null;
            base.Clear();
        }

        /// <summary>
        /// Copies the parameter to the destination object.  If the object type is not 
        /// convertible to the destination throws MxInvalidCastException.
        /// </summary>
        /// <param name="obj">Destination object of convertible type</param>
        public override void CopyTo(IValue obj)
        {
            INumeric o = obj as INumeric;
            if (o == null)
                throw new MxInvalidCastException(obj, codeMax.cptypeNum);

            // An empty source leaves the target's existing value in place rather than clearing it.
            if (_value != null)
                o.Value = Value;
            
            base.CopyTo(obj);
        }

        /// <summary>
        /// Does nothing for numeric values.
        /// </summary>
        /// <param name="o"></param>
        public override void Compact(IValue o)
        {
        }

        /// <summary>
        /// Determines whether the specified object is an equal Numeric.
        /// </summary>
        /// <param name="o"></param>
        /// <returns>True if the values are equal</returns>
        public override bool Equals(object o)
        {
            return Equals(o as Numeric);
        }

        /// <summary>
        /// Returns the hash code for this object.
        /// </summary>
        /// <returns>hash as an integer</returns>
        public override int GetHashCode()
        { 
            return _value == null ? 0 : _value.GetHashCode(); 
        }

		/// <summary>
		/// Determines whether the specified value is an equal Numeric.
		/// </summary>
		/// <param name="o"></param>
		/// <returns>True if the values are equal</returns>
		public virtual bool Equals(IValue o)
        {   
            return Equals(o as Numeric);
        }

        /// <summary>
        /// Determines whether both instances hold the same value.
        /// </summary>
        /// <param name="v"></param>
        /// <returns>True if the values are equal</returns>
        public bool Equals(Numeric v)
        {
            if (v == null) return false;
            // Two empty values are equal, and an empty value never equals a set one.
            if (_value == null)
            {
                if (v._value == null) return true;
            }
            else
            {
                if (v._value == null) return false;
            }

            return _value.Equals(v._value);
        }

        /// <summary>
        /// For debugging and display purposes.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return HasValue ? _value.ToString() : "<null>";
        }

        public override IMetadataObject Metadata
        {
            get
            {
                if (_metadata == null)
                    _metadata = new MetadataObject(new MetadataSchema(Schema.AContext, new FieldCode("meta.[")));
                return _metadata;
            }
        }
    }

    #endregion

    #region NumericField

    /// <summary>
    /// A concrete Numeric field instance.
    /// </summary>
    public class NumericField : Numeric
    {
        public NumericField(NumericSchema sch)
            : base(sch)
        { }
    }

    #endregion

    #region PhoneEnumSchema

    /// <summary>
    /// Schema for composite ListEnumeration containing a PhoneSchema children.
    /// </summary>
    public sealed class PhoneEnumSchema : MxEnum2Schema<PhoneSchema>
    {
        /// <summary>
        /// Constructs a new PhoneEnumSchema.  Multi-selection enabled.
        /// </summary>
        public PhoneEnumSchema(IAccessContext ctx, FieldCode code, Valraria.Model.PhoneSchema phoneSchema) 
            : base(codeMax.cptypePhoneMulti, ctx, code)
        {
            // The base constructor sets single select, so multi-select has to be set after it.
            this.SingleSelect = false;

            Item = phoneSchema;
        }

        public override T CreateObject<T>()
        {
            // Any T that PhoneEnumArray can be assigned to, its interfaces included, gets the
            // array. Other T are created by the phone item schema.
            if (typeof(T).IsAssignableFrom(typeof(PhoneEnumArray)))
                return new PhoneEnumArray(this) as T;
            else
                return Item.CreateObject<T>();
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;
            if (!typeof(IPhoneEnumField).IsAssignableFrom(v.GetType()))
                return false;

            // Null entries are skipped. The first phone that fails stops the check, and its
            // message is the one reported.
            foreach (IPhoneField f in (IPhoneEnumField)v)
            {
                if (f== null) continue;
                if (!f.Schema.Validate(f, ref msg))
                    return false;
            }
            return true;
        }
    }

    #endregion
}

#region PhoneEnumArray
/// <summary>
/// A concrete instance of PhoneEnumSchema.
/// </summary>
internal class PhoneEnumArray : MxEnum2Array<PhoneEnumSchema, PhoneSchema, IPhoneField>, IPhoneEnumField
{
	/// <summary>
	/// The 4 is passed to the base constructor unchanged.
	/// </summary>
	public PhoneEnumArray(PhoneEnumSchema c) 
		: base(c, 4) 
	{ }

    /// <summary>
    /// The only scope code this array reports is opAEQ.
    /// </summary>
    public bool Contains(string scode)
    {
        if (scode == codeMax.opAEQ) return true;
        return false;
    }

    public IEnumerable<string> GetScope()
    {
        return new string[] { codeMax.opAEQ };
    }

    public IScope GetPropertyScope(string scode)
    {
        if (scode == codeMax.opAEQ)
        {
            List<string> l = new List<string>();
            foreach (IPhoneField item in this)
            {
                if (item == null) continue;
                l.AddRange(item.GetScope());
            }
            // Combines the scopes of all non-null phones, with each code listed once.
            return new Scope(l.Distinct());
        }
        return null;
    }

    public void SetScope(IScope scope) { }

	public override string ToString()
	{
        string l = null;
		foreach (PhoneField i in this) 
        {
            // Each phone is rendered as type\local\area.ext, and an absent part is left empty. A
            // null or empty phone adds an empty entry between the commas.
            string m = (i == null || !i.HasValue) ? "" : String.Format(
                "{0}\\{1}\\{2}.{3}",
                   (i.Property<BooleanFieldValue>(codeMax.fldPhoneType).HasValue ? i.Property<BooleanFieldValue>(codeMax.fldPhoneType).Value.ToString() : "" ),
                   (i.Property<StringValue>(codeMax.fldPhoneLocalNumber).HasValue ? i.Property<StringValue>(codeMax.fldPhoneLocalNumber).Value.ToString() : "" ),
                   (i.Property<StringValue>(codeMax.fldPhoneAreaCode).HasValue ? i.Property<StringValue>(codeMax.fldPhoneAreaCode).Value.ToString() : "" ),
                   (i.Property<StringValue>(codeMax.fldPhoneExtension).HasValue ? i.Property<StringValue>(codeMax.fldPhoneExtension).Value.ToString() : "" ));
            // "{{{ " is passed as an argument rather than as the format, so its braces are output
            // literally.
            l = l == null
                ? String.Format("{0}{1}", "{{{ ", m)
                : String.Format("{0}{1}{2}", l, ", ", m);
		}
        // With no phones, l is still null at this point, so the whole value is just " }}}".
        l += " }}}";
        return string.Format("{0}.Value={1}", Schema.Code.ID, l);
	}
}
#endregion

namespace Valraria.Model
{
    #region RefStringSchema

    /// <summary>
    /// An instance of MxStringSchema.
    /// </summary>
    public class RefStringSchema : StringSchema
    {
        /// <summary>
        /// The Valraria Type for this schema.
        /// </summary>
        public override string ValrariaType { get { return "REF"; } }

        #region Constructors
        /// <summary>
        /// Constructs a predefined schema with specified access context and page classification
        /// </summary>
        /// <param name="ctx">IAccessContext.  An instance of the Valraria.Model.IAccessContext class.</param>
        /// <param name="code">Field code.  Determined by page classification.</param>
        public RefStringSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        { }
        #endregion

        /// <summary>
		/// Abstract interface must be overridden to compare other data types to instances
		/// of this schema.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;

            return base.Equals(obj);
        }

        /// <summary>
        /// Returns this object hash.
        /// </summary>
        /// <returns>Integer code of this object</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

    }

    #endregion

    #region RefStringConstSchema

    /// <summary>
	/// An instance of MxStringSchema.
	/// </summary>
    public class RefStringConstSchema : RefStringSchema
    {
        /// <summary>
        /// Validation table
        /// </summary>
        protected Dictionary<string, string> map;

		#region Constructors
		/// <summary>
		/// Constructs a predefined schema with specified access context and page classification
		/// </summary>
		/// <param name="ctx">IAccessContext.  An instance of the Valraria.Security.AccessContext class.</param>
		/// <param name="code">Field code.  Determined by page classification.</param>
        public RefStringConstSchema(IAccessContext ctx, FieldCode code, Dictionary<string, string> map)
			: base(ctx, code) 
        { this.map = map; }
        #endregion

		/// <summary>
		/// Convert a stored key to its display text.
		/// </summary>
		/// <param name="o">String holding the key to look up.</param>
		/// <returns>Display text for the key</returns>
        public override string GetDisplayValue(IStringValue o)
        {
            // A key with no value displays as empty text. A key that is set but missing from the
            // map displays as "<invalid>".
            string v = "";
            if (ModelHelpers.HasValue(o))
                if (!map.TryGetValue(o.Value, out v)) 
                    return "<invalid>";

            return v;
        }
    }

	#endregion
}
