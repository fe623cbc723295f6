/*
 * Double value with an optional schema, where a null backing field means no value and prints as
 * "NoValue".
 */
using System;

namespace QuaneTec.Client.Object
{
    public class MxNumeric : MxValue
    {
        public MxNumericSchema Schema { get; protected set; }
        protected Nullable<double> _value;

        public override bool HasValue { get { return this._value != null; } }
        /// <summary>
        /// Reading Value while empty throws InvalidOperationException from the nullable cast, so
        /// check HasValue first.
        /// </summary>
        public double Value { get { return (double)this._value; } set { this._value = value; } }
        
        public override string DisplayValue { get; set; }

        public MxNumeric() {
            this.Schema = null;
            this._value = null;
            this.DisplayValue = null;
        }

        public MxNumeric(double value) {
            this.Schema = null;
            this.Value = value;
            this.DisplayValue = null;
        }

        public MxNumeric(MxNumericSchema sch)
        {
            this.Schema = sch;
            this._value = null;
            this.DisplayValue = null;
        }

        public MxNumeric(MxNumericSchema sch, double value) {
            this.Schema = sch;
            this.Value = value;
            this.DisplayValue = null;
        }

        /// <summary>
        /// Fills only a target that has no value yet, so an existing target value is never
        /// overwritten; a target that is not an MxNumeric throws InvalidCastException.
        /// </summary>
        public override void CloneTo(MxObject v)
        {
            MxNumeric n = v as MxNumeric;
            if (n == null)
                throw new InvalidCastException();

            if (!n.HasValue && this.HasValue)
                n.Value = this.Value;
        }
        /// <summary>
        /// Returns the object to the no-value state; Schema and DisplayValue are left as they are.
        /// </summary>
        public override void Clear() { this._value = null; }

        public override string ToString()
        {
            // The number is formatted with the current culture, so 1.5 can print as "1,5".
            return this.HasValue ? string.Format("{0}", this.Value) : "NoValue";
        }
    }
}
