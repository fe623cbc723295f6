/*
 * Holds an optional 64-bit integer with an optional schema and display text, and prints NoValue
 * when no number is set.
 */
using System.Linq.Expressions;
using System.Data.SqlTypes;

namespace QuaneTec.Client.Object {
	public class MxLong : MxValue {
		protected long? _value;
		public MxLongSchema Schema {
			get;
			protected set;
		}
		public override bool HasValue {
			get {
				return _value.HasValue;
			}
		}
		/// <summary>
		/// Reading Value while HasValue is false throws InvalidOperationException from the
		/// nullable.
		/// </summary>
		public long Value {
			get {
				return _value.Value;
			}
			set {
				_value = value;
			}
		}
		public override string DisplayValue {
			get;
			set;
		}

		public MxLong() {
			Schema = null;
			_value = null;
			DisplayValue = null;
		}

		public MxLong(long value) {
			Schema = null;
			Value = value;
			DisplayValue = null;
		}

		public MxLong(MxLongSchema sch) {
			Schema = sch;
			_value = null;
			DisplayValue = null;
		}
		public MxLong(MxLongSchema sch, long value) {
			Schema = sch;
			Value = value;
			DisplayValue = null;
		}

		/// <summary>
		/// Throws InvalidCastException for a target that is not an MxLong. The number is copied
		/// only from a set source into an empty target, so a target that already holds a number
		/// keeps it.
		/// </summary>
		public override void CloneTo(MxObject v) {
			MxLong o = v as MxLong;
			if (o == null) {
				throw new System.InvalidCastException();
			}

			if (!o.HasValue && HasValue) {
				o.Value = Value;
			}
		}


		/// <summary>
		/// Only the number is reset; DisplayValue keeps its text.
		/// </summary>
		public override void Clear() {
			_value = null;
		}

		public string ToDisplayValue() {
			throw new System.NotImplementedException("ToDo");
		}

		public override string ToString() {
			if (HasValue)
				return string.Format("{0}", Value);
			else
				return "NoValue";
		}
	}
}
