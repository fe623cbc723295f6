using System;
using System.Linq;
using System.Text;

namespace QuaneTec.Client.Object
{
	/// <summary>
	/// Base of all keys: the key travels as a packed string, the Base64 of its tab-separated parts
	/// (e.g. "User\t*" packs to "VXNlcgkq").
	/// </summary>
	public abstract class MxKey : MxValue
	{
		public string Value { get; protected set; }
		public override bool HasValue { get { return Value != null; } }
		public override string DisplayValue { get { return HasValue ? Value : ""; } set { TryParse(value); } }

		protected MxKey() { Value = null; }

		public abstract bool TryParse(string value);

		protected override object GetValue() { return Value; }

		public override bool Assign(string value) { return TryParse(value); }

		public override void Clear() { Value = null; }

		public override void CloneTo(MxObject o)
		{
			var key = o as MxKey;
			if (key == null) throw new InvalidCastException();
			if (!key.HasValue && HasValue) key.TryParse(Value);
		}

		public override bool Equals(object o)
		{
			var key = o as MxKey;
			if (key != null) return Value == key.Value;
			return o is string && Value == (string)o;
		}

		public override int GetHashCode() { return HasValue ? Value.GetHashCode() : 0; }

		public override string ToString() { return HasValue ? Value : "NoValue"; }

		/// <summary> Joins the parts as given (callers pass their own "\t" separators) and encodes them. </summary>
		public static string Pack(params string[] parts)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Concat(parts)));
		}

		/// <summary> Decodes a packed key into its tab-separated parts; false when it is not a packed key. </summary>
		public static bool Unpack(out string[] parts, string value)
		{
			parts = null;
			if (string.IsNullOrEmpty(value)) return false;
			try { parts = Encoding.UTF8.GetString(Convert.FromBase64String(value.Replace('_', '+'))).Split('\t'); }
			catch (FormatException) { return false; }
			return true;
		}

		/// <summary> True when the first part names one of the objects, without regard to case. </summary>
		public static bool IsForObject(string[] parts, params string[] names)
		{
			return parts != null && parts.Length > 0 && names.Any(n => MX.CaselessSysEqual(parts[0], n));
		}
	}
}
