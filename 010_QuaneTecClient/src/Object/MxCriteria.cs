using System;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.Object
{
	/// <summary> A criteria field: its value is a query clause on the entity named by Schema.Schema. </summary>
	public class MxCriteria : MxObject
	{
		public MxCriteriaSchema Schema { get; protected set; }
		public Clause Value { get; set; }
		public override bool HasValue { get { return Value != null; } }

		public MxCriteria(MxCriteriaSchema sch) { Schema = sch; }

		public override void CloneTo(MxObject o)
		{
			var c = o as MxCriteria;
			if (c == null) throw new InvalidCastException();
			if (!c.HasValue && HasValue) c.Value = Value;
		}

		public override void Clear() { Value = null; }

		public override string ToString() { return HasValue ? Value.ToString() : "NoValue"; }
	}
}
