using System;

namespace Valraria.Model
{
	/// <summary>
	/// Track a value using a currency code.
	/// </summary>
	public class Currency : Numeric, ICurrency
	{
		private string _code;

		/// <summary>
		/// The currency code.
		/// </summary>
		public string CurrencyCode
		{
			get { return _code; }
			set { _code = value; }
		} // CurrencyCode

		/// <summary>
		/// Return a value that can be used as sort criteria for the value.
		/// </summary>
		public override string SortValue
		{
			get { return Schema.GetSortValue(this); }
		} // SortValue

		/// <summary>
		/// Create a currency value.
		/// </summary>
		public Currency(CurrencySchema sch)
			: base(sch)
		{
		} // Currency

		/// <summary>
		/// Copy this value to another.
		/// </summary>
		public override void CopyTo(IValue obj)
		{
			ICurrency target = obj as ICurrency;
			if (!(obj is ICurrency))
				throw new MxInvalidCastException(obj, "ICurrency");

			// The code is copied only when a number is present. A null amount leaves the target's
			// old code in place.
			if (_value.HasValue)
				target.CurrencyCode = CurrencyCode;

			// Call the base so that we still see our own etag.
			base.CopyTo(obj);
		} // CopyTo

		public override bool Equals(object o)
		{
			return Equals(o as ICurrency);
		} // Equals

		public override bool Equals(IValue o)
		{
			return Equals(o as ICurrency);
		} // Equals

		/// <summary>
		/// Compare to another currency.
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		public bool Equals(ICurrency v)
		{
			if (v == null)
				return false;
			// Different codes make values unequal even when the amounts match, and two null codes
			// count as equal.
			if (CurrencyCode != v.CurrencyCode)
				return false;

			return base.Equals((IValue)v);
		} // Equals

		/// <summary>
		/// Get a hash code.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			int hashcode = base.GetHashCode();

			// A null code adds nothing, so it hashes the same as the bare number.
			if (CurrencyCode != null)
				hashcode = (hashcode * 31) + CurrencyCode.GetHashCode();

			return hashcode;

		} // GetHashCode
	} // class Currency
} // namespace
