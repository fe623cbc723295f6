using System;

namespace QuaneTec.Client.Object
{
	public class MxCurrency : MxNumeric
	{
		public string Code { get; set; }

		public MxCurrency() { }

		/// <summary> @internal Create an empty numeric object using the specified schema. </summary>
		public MxCurrency(MxCurrencySchema sch) : base(sch) { }

		/// <summary> @internal Create a object that contains the specified value. No validation is performed! </summary>
		public MxCurrency(MxCurrencySchema sch, double value, string code)
			: base(sch, value)
		{
			Code = code;
		}

		/// <summary>
		/// Copies only when the target has no value and this object does. A target that already
		/// holds a value is left unchanged. Throws when the target is not an MxCurrency.
		/// </summary>
		public override void CloneTo(MxObject v)
		{
			MxCurrency cur = v as MxCurrency;
			if (cur == null) throw new InvalidCastException();

			// only copy if there's something to copy!
			if (!cur.HasValue && HasValue)
			{
				cur.Value = Value;
				cur.Code = Code;
			}
		}

		public override void Clear()
		{
			Code = null;
			base.Clear();
		}

		public override string ToString()
		{
			string ret;
			if (HasValue)
			{
				// A value without a currency code renders with a trailing '?', e.g. "12.5?".
				if (Code != null) ret = string.Format("{0}{1}", Value, Code);
				else ret = string.Format("{0}?", Value);
			}
			else ret = "NoValue";

			return ret;
		}
	}
}
