/*
 * Describes a field that holds a query Clause. ClauseSchema creates the values, ClauseValue holds
 * a Clause with equality, hashing and copying based on it, and ClauseField adds a link back to its
 * schema. A value counts as present exactly when its Clause is non-null.
 */
using Valraria.Model.Query;
using System;
using System.Collections.Generic;

namespace Valraria.Model
{
    public class ClauseSchema : MxFieldSchema
    {
        public override string ValrariaType
        {
            get
            {
                return "Clause";
            }
        }
        public ClauseSchema(IAccessContext ctx, FieldCode code) : base(ctx, code) { }

        public override T CreateObject<T>()
        {
            // Only a request for exactly IClauseValue gets a bare value with no schema; any other
            // T gets a ClauseField, or null if T cannot hold one.
            if (typeof(T) == typeof(IClauseValue)) return new ClauseValue() as T;
            return new ClauseField(this) as T;
        }

        public override bool Validate(IValue v, ref String msg)
        {
            // Checks the value's type only; the Clause it holds, even a null one, is not examined.
            if (!typeof(IClauseValue).IsAssignableFrom(v.GetType()))
                return false;
            return true;
        }
    }

    public class ClauseValue : MxValue, IClauseValue
    {
        private Clause clause;

        public override bool HasValue
        {
            get
            {
                return Value != null;
            }
        }

        public Clause Value
        {
            get { return this.clause; }
            set { this.clause = value; }
        }

        public override string DisplayValue
        {
            get
            {
                return HasValue ? Value.ToString() : "";
            }
        }

        public ClauseValue()
        {
            this.Value = null;
        }

        public override void Clear()
        {
            this.Value = null;
            base.Clear();
        }

        /// <summary>
        /// Throws for a non-clause target before touching it; otherwise the target gets this
        /// value's Clause, and then the base copies its own state.
        /// </summary>
        public override void CopyTo(IValue obj)
        {
            IClauseValue clauseValue = obj as IClauseValue;
            if (!(obj is IClauseValue))
            {
                throw new MxInvalidCastException(obj, "Clause", null);
            }
            clauseValue.Value = this.Value;
            base.CopyTo(obj);
        }

        public override void Compact(IValue o)
        {

        }

        public virtual Boolean Equals(IValue obj)
        {
            return this.Equals(obj as ClauseValue);
        }
        public override bool Equals(object obj)
        {
            return this.Equals(obj as ClauseValue);
        }

        /// <summary>
        /// Two empty values are equal; otherwise equality is decided by the Clause's own Equals.
        /// </summary>
        public bool Equals(ClauseValue v)
        {
            if (v == null)
            {
                return false;
            }
            if (Value == null)
            {
                return v.Value == null;
            }
            return this.Value.Equals(v.Value);
        }

        /// <summary>
        /// Returning 0 for an empty value keeps equal empty values on the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return (HasValue ? Value.GetHashCode() : 0);
        }

        /// <summary>
        /// An empty value prints as "&lt;null&gt;", unlike DisplayValue, which gives an empty
        /// string.
        /// </summary>
        public override String ToString()
        {
            return HasValue ? Value.ToString() : "<null>";
        }

    }

    public class ClauseField : ClauseValue, IClauseField
    {
        private ClauseSchema schema;
        /// <summary>
        /// Declared with new, so it hides the base Schema; code that holds this object as a
        /// ClauseValue or base type sees the base member, not this schema.
        /// </summary>
        public new ClauseSchema Schema
        {
            get { return this.schema; }
            protected set { this.schema = value; }
        }

        public ClauseField(ClauseSchema sch)
        {
            this.Schema = sch;
        }
    }
}
