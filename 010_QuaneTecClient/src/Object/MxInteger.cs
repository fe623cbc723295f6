/*
 * Integer value with an optional schema, where a null backing field means no value and prints as
 * "NoValue".
 */
using System;

namespace QuaneTec.Client.Object
{
    public class MxInteger : MxValue
    {
        public MxIntegerSchema Schema { get; protected set; }
        protected Nullable<int> _value;

        public override bool HasValue { get { return this._value != null; } }
        /// <summary>
        /// Reading Value while empty throws InvalidOperationException from the nullable cast, so
        /// check HasValue first.
        /// </summary>
        public int Value { get { return (int)this._value; } set { this._value = value; } }
        
        public override string DisplayValue { get; set; }

        public MxInteger() {
            this.Schema = null;
            this._value = null;
            this.DisplayValue = null;
        }

        public MxInteger(int value) {
            this.Schema = null;
            this.Value = value;
            this.DisplayValue = null;
        }

        public MxInteger(MxIntegerSchema sch)
        {
            this.Schema = sch;
            this._value = null;
            this.DisplayValue = null;
        }

        public MxInteger(MxIntegerSchema sch, int value) {
            this.Schema = sch;
            this.Value = value;
            this.DisplayValue = null;
        }

        /// <summary>
        /// Fills only a target that has no value yet, so an existing target value is never
        /// overwritten; a target that is not an MxInteger throws InvalidCastException.
        /// </summary>
        public override void CloneTo(MxObject v)
        {
            MxInteger i = v as MxInteger;
            if (i == null)
                throw new InvalidCastException();

            if (!i.HasValue && this.HasValue)
                i.Value = this.Value;
        }
        /// <summary>
        /// Returns the object to the no-value state; Schema and DisplayValue are left as they are.
        /// </summary>
        public override void Clear() { this._value = null; }

        public override string ToString()
        {
            return this.HasValue ? string.Format("{0}", this.Value) : "NoValue";
        }
    }
}
