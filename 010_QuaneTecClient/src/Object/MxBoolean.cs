/*
 * Holds an optional boolean; Value casts the nullable field, so reading it unset throws
 * InvalidOperationException and callers check HasValue first.
 */
using System;

namespace QuaneTec.Client.Object
{
	public class MxBoolean : MxValue
	{
		public MxBooleanSchema Schema { get; protected set; }
		protected bool? _value;

		public override bool HasValue { get { return _value != null; } }
		public bool Value { get { return (bool)_value; } set { _value = value; } }
		public override string DisplayValue { get; set; }

		public MxBoolean() { }
		public MxBoolean(bool value) { Value = value; }
		public MxBoolean(MxBooleanSchema sch) { Schema = sch; }

		public override void CloneTo(MxObject v)
		{
			var b = v as MxBoolean;
			if (b == null) throw new InvalidCastException();
			// Copies only into a target that has no value; a set target keeps its own.
			if (!b.HasValue && HasValue) b.Value = Value;
		}

		public override void Clear() { _value = null; DisplayValue = null; }

		/// <summary>
		/// Unset values print "NoValue".
		/// </summary>
		public override string ToString() { return HasValue ? Value.ToString() : "NoValue"; }
	}
}
