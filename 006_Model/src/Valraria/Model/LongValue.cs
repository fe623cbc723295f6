using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Valraria.Model
{
    /// <summary>
    /// An opaque bindable value of Valraria's 64-bit integer type.
    /// </summary>
    /// <remarks>This implementation is mutable. If you require non-mutable
    /// values in your application, you can easily write another implementation
    /// that masks out the ValueExt.Set and ValueExt.Clear functions.</remarks>
    public class LongValue : MxValue, ILongValue
    {
        private LongSchema schema;

        /// <value>Casting specialization of the getable Schema property of IValueExt.</value>
        public LongSchema Schema
        {
            get
            {
                return schema;
            }
            protected set
            {
                schema = value;
            }
        }

        /// <summary>
        /// Indicator of whether this ILongValue has an assigned value, as distinct from a default.
        /// </summary>
        public override bool HasValue
        {
            get
            {
                return this._value.HasValue;
            }
        }

        /// <summary>
        /// Null means unset. Reading Value while unset throws InvalidOperationException.
        /// </summary>
        protected long? _value;
        public long Value
        {
            get
            {
                return _value.Value;
            }
            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// The text that should appear in this value's place in a view list.
        /// This implementation returns the value of the same name from the schema
        /// associated with this value.
        /// </summary>
        public override string DisplayValue
        {
            get { return Schema.GetDisplayValue(this); }
        }

        /// <summary>
        /// A version of this value that may sort naturally in the same way 
        /// </summary>
        public string SortValue
        {
            get { return Schema.GetSortValue(this); }
        }

        /// <summary>
        /// Construct a new ILongValue given a schema and initial value.
        /// </summary>
        /// <param name="schema">The type of the new value.</param>
        public LongValue(LongSchema schema)
        {
            Schema = schema;
            _value = null;
        }

        /// <summary>
        /// Construct a new ILongValue given a schema and initial value.
        /// </summary>
        /// <param name="schema">The type of the new value.</param>
        /// <param name="value">The initial value to write into the new value.</param>
        public LongValue(LongSchema schema, long value)
        {
            Schema = schema;
            _value = value;
        }

        /// <summary>
        /// The local value is cleared before the base class clears its own state.
        /// </summary>
        public override void Clear()
        {
            this._value = null;
            base.Clear();
        }

        public override void CopyTo(IValue obj)
        {
            LongValue lobj = obj as LongValue;
            // The type is checked before the cast result is used, so lobj is never null on the
            // copy line.
            if (!(obj is LongValue))
                throw new MxInvalidCastException(obj, "Target argument must derive from LongValue as source does.", null);
            lobj._value = this._value;
            base.CopyTo(obj);
        }

        /// <summary>
        /// This operation has no meaning with this kind of value.
        /// </summary>
        /// <param name="o">ignored.</param>
        public override void Compact(IValue o)
        {
        }

        /// <summary>
        /// Test for the value of the object, not just a reference.
        /// </summary>
        /// <param name="obj">The object to be tested for value equality with the this object.</param>
        /// <returns>True iff all the primitive values in obj match those in this instance.</returns>
        public override bool Equals(object obj)
        {
            // Anything that is not a LongValue, including null, compares unequal.
            return Equals(obj as LongValue);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode()
        {
            // Every unset value hashes to 0, which matches Equals treating two unset values as
            // equal.
            if (!this._value.HasValue)
                return 0;
            return this._value.GetHashCode();
        }

        /// <summary>
        /// Test for the value of the object, not just a reference.
        /// </summary>
        /// <param name="obj">The object to be tested for value equality with the this object.</param>
        /// <returns>True iff all the primitive values in obj match those in this instance.</returns>
        public virtual bool Equals(IValue obj)
        {
            return Equals(obj as LongValue);
        }

        public bool Equals(LongValue obj)
        {
            if (obj == null)
                return false;
            bool thisHasValue = this._value.HasValue;
            bool thatHasValue = obj._value.HasValue;

            // Two unset values are equal, one set and one unset are not, and two set values are
            // compared by number.
            if (thisHasValue && !thatHasValue)
                return false;
            else if (!thisHasValue && thatHasValue)
                return false;
            else if (!thisHasValue && !thatHasValue)
                return true;

            if (!this._value.Equals(obj._value))
                return false;
            
            return true;
        }

        /// <summary>
        /// Returns a String that represents the current Object.
        /// </summary>
        /// <returns>A String that represents the current Object.</returns>
        public override string ToString()
        {
            if (this.HasValue)
                return this._value.ToString();
            else
                return "<Unset>";
        }

        /// <summary>
        /// Get a pointer to the metadata for this object, allocating a MetadataObject
        /// based on a well-known schema if necessary.
        /// </summary>
        public override IMetadataObject Metadata
        {
            get
            {
                // The metadata object is created lazily on first read and then reused.
                if (_metadata == null)
                {
                    _metadata = new MetadataObject(new MetadataSchema(Schema.AContext, new FieldCode(StringTable.GetString(16467))));
                }

                return _metadata;
            }
        }
    }
}
