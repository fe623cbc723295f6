using System;
using System.Linq;
using System.Text;

namespace Valraria.Model
{
    /// <summary>
    /// EntitySchema for 64-bit integers.
    /// </summary>
    public class LongSchema : MxFieldSchema
    {
        #region Settable Properties
        private long? minValue;
        private long? maxValue;
        #endregion

        #region Readable Properties
        /// <summary>
        /// String indicating the value type of an Entity.
        /// </summary>
        /// <remarks>This property is unique to the implementation of IMutableEntitySchema.</remarks>
        /// <returns>An indicator of type as it could appear in Valraria.</returns>
        public override string ValrariaType
        {
            get
            {
                return "maLongInteger";
            }
        }

        /// <summary>
        /// The smallest allowable value of this type.
        /// </summary>
        public long? MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;
            }
        }

        /// <summary>
        /// The largest allowable value of this type.
        /// </summary>
        public long? MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;
            }
        }
        #endregion

        /// <summary>
        /// Construct a new schema for a 64-bit signed integer field.
        /// </summary>
        /// <param name="ctx">The ocntext of Valraria access in which the new schema should be registered.</param>
        /// <param name="code">An identifier for the type of entity to construct.</param>
        public LongSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            minValue = null;
            maxValue = null;
        }

        /// <summary>
        /// Construct a new schema for a 64-bit signed integer field in a function result set.
        /// </summary>
        /// <param name="ctx">The ocntext of Valraria access in which the new schema should be registered.</param>
        /// <param name="code">An identifier for the type of entity to construct.</param>
        /// <param name="fx">The function.</param>
        /// <param name="baseType">The type expression to which the function was applied.</param>
        public LongSchema(IAccessContext ctx, FieldCode code, MxFunction fx, MxFieldSchema baseType)
            : base(ctx, code, fx, baseType)
        {
            // A schema built for a function result is read-only and not aggregatable, but it still
            // accepts the full comparison operator set.
            Assignable = false;
            Queryable = LongSchema.QueryOperators;
            Aggregatable = null;
        }

        /// <summary>
        /// Get a list of operators that can be applied to a field of this type in a query clause.
        /// </summary>
        /// <returns>A list of strings naming the legal operators.</returns>
        public override string[] GetDefaultOperators()
        {
            return LongSchema.QueryOperators;
        }

        /// <summary>
        /// Get a list of operators that can be applied to a field of this type in a query clause.
        /// </summary>
        public static string[] QueryOperators
        {
            get
            {
                // A new array is built on every get, so callers may modify the result without
                // affecting other callers.
                string[] operators = new string[]
                {
                    "EQUAL_TO",
                    "NOT_EQUAL_TO",
                    "GREATER_OR_EQUAL",
                    "GREATER_THAN",
                    "LESS_OR_EQUAL",
                    "LESS_THAN",
                    "BETWEEN_ON_OR_INCLUSIVE",
                    "BETWEEN_NON_INCLUSIVE",
                    "IN_RANGE",
                    "NOT_IN_RANGE"
                };
                return operators;
            }
        }

        /// <summary>
        /// Construct an IValueExt of this type.
        /// </summary>
        /// <typeparam name="T">indicator of whether a remembered EntityObject or the model Entity should be created.</typeparam>
        /// <returns>The new EntityObject or Entity instance.</returns>
        public override T CreateObject<T>()
        {
            T result;

            // Asking for ILongValue gives a plain LongValue. Any other T gives a LongField, and
            // the as cast yields null if T cannot hold it.
            if (typeof(T) == typeof(ILongValue))
                result = new LongValue(this) as T;
            else
                result = new LongField(this) as T;

            return result;
        }

        /// <summary>
        /// Override to an Attributes object meaningful for this type of entity property.
        /// </summary>
        /// <param name="attrb">The Attributes object to which attribute name-value pairs should be appended.</param>
        public override void GetAttributes(Attributes attrb)
        {
            // Both keys are always written, with null standing for "no limit", so readers can rely
            // on their presence.
            if (MinValue != null)
                attrb.SetValue("MinValue", MinValue.Value);
            else
                attrb.SetValue("MinValue", null);
            if (MaxValue != null)
                attrb.SetValue("MaxValue", MaxValue.Value);
            else
                attrb.SetValue("MaxValue", null);
        }

        /// <summary>
        /// Test for the value of the object, not just a reference.
        /// </summary>
        /// <param name="obj">The object to be tested for value equality with the this object.</param>
        /// <returns>True iff all the primitive values in obj match those in this instance.</returns>
        public override bool Equals(object obj)
        {
            // A reference match short-circuits, and all other comparison is left to the base
            // class.
            if (this == obj)
                return true;

            return base.Equals(obj);
        }

        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Test a value to see if it is intrinsically valid for this schema.
        /// Test the max and min values of the field.
        /// </summary>
        /// <param name="v">reference to the value to be tested.</param>
        /// <param name="msg">Message explaining why a field is invalid, or null if the input is not.</param>
        /// <returns>False if the value is known to be illegal based just on its internal consistency.</returns>
        public override bool Validate(IValue v, ref string msg)
        {
            // A value of any other type is rejected without setting msg.
            if (!typeof(ILongValue).IsAssignableFrom(v.GetType()))
                return false;
            // Both limits at zero means no limits are applied. Null limits also impose none,
            // because a comparison with a null long? is always false.
            if (MinValue == 0 && MaxValue == 0)
                return true;

            // An unset value passes, since only a value that is present is checked against the
            // limits.
            ILongValue vv = (ILongValue)v;
            if (vv.HasValue)
            {
                if (vv.Value < MinValue)
                {
                    // msg is written only when still null, so a message set earlier by the caller
                    // is kept.
                    if (msg == null)
                        msg = string.Format("Field {0}; Value {1} < MinValue {2}", this.Code.ID, vv.Value, MinValue);
                    return false;
                }
                if (vv.Value > MaxValue)
                {
                    if (msg == null)
                        msg = string.Format("Field {0}; Value {1} > MaxValue {2}", this.Code.ID, vv.Value, MaxValue);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A string representation of a value.
        /// </summary>
        /// <param name="o">The object whose value is to be represented.</param>
        /// <returns>A string representation of the current value of the argument.</returns>
        public virtual string GetDisplayValue(ILongValue o)
        {
            // An unset value displays as the empty string.
            if (ModelHelpers.HasValue(o))
                return o.Value.ToString();
            else
                return "";
        }

        /// <summary>
        /// An unset value sorts as the empty string, ahead of every padded number.
        /// </summary>
        public string GetSortValue(ILongValue val)
        {
            if (ModelHelpers.HasValue(val))
                return GetSortValue(val.Value);
            else
                return "";
        }

        /// <summary>
        /// Builds text whose ordinal order matches numeric order. Non-negative values are
        /// zero-padded to 20 digits, so 42 gives "00000000000000000042". Negative values are mapped
        /// to Int64.MaxValue minus their magnitude, so -5 gives "09223372036854775802".
        /// </summary>
        public static string GetSortValue(long v)
        {
            // The two formats are selected by sign, so they must keep negatives sorting before
            // non-negatives. long.MinValue makes Math.Abs throw OverflowException.
            if (v < 0)
            {
                return string.Format(StringTable.GetString(26902), (Int64.MaxValue - Math.Abs(v)).ToString("D20"));
            }
            else
            {
                return string.Format(StringTable.GetString(26911), v.ToString("D20"));
            }
        }
    }
}
