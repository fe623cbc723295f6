/*
 * Holds an email address with an optional display name, formats the pair as one string, and parses
 * such a string back through System.Net.Mail.MailAddress. Two instances compare caselessly on that
 * formatted string.
 */
using System;


namespace QuaneTec.Client.Object {
	public class EmailAddress : MxValue {
		public EmailAddressSchema Schema {
			get;
			protected set;
		}
		public string Value {
			get {
				return GetValue();
			}
		}
		public string Address {
			get;
			set;
		}
		public string DisplayName {
			get;
			set;
		}

		public EmailAddress(EmailAddressSchema sch) {
			Schema = sch;
		}

		/// <summary>
		/// With Address A and DisplayName D this returns "D" &lt;A&gt; with D in quotes; without a
		/// display name it returns the bare Address, which is null when unset.
		/// </summary>
		public string GetValue() {
			string v;
			if (!string.IsNullOrEmpty(DisplayName)) {
				v = string.Format("\"{1}\" <{0}>", Address, DisplayName);
			}
			else {
				v = Address;
			}
			return v;

		}
		public override string DisplayValue {
			get {
				throw new NotImplementedException();
			}
			set {
				throw new NotImplementedException();
			}
		}
		/// <summary>
		/// Either field alone is enough to count as a value.
		/// </summary>
		public override bool HasValue {
			get {
				if (String.IsNullOrEmpty(Address) && String.IsNullOrEmpty(DisplayName)) {
					return false;
				}
				return true;
			}
		}

		public override void Clear() {
			Address = null; DisplayName = null;
		}

		/// <summary>
		/// Throws InvalidCastException for a target that is not an EmailAddress; when this one
		/// holds nothing, the target keeps its own fields rather than being cleared.
		/// </summary>
		public override void CloneTo(MxObject v) {
			EmailAddress o = v as EmailAddress;
			if (o == null) {
				throw new InvalidCastException();
			}

			if (HasValue) {
				o.Address = Address;
				o.DisplayName = DisplayName;
			}
		}

		/// <summary>
		/// An exception from MailAddress, for example on malformed text, returns false before
		/// either field is assigned; an empty parsed display name is stored as null.
		/// </summary>
		public bool ParseValue(string v) {
			try {
				var x = new System.Net.Mail.MailAddress(v);
				if (!string.IsNullOrEmpty(x.DisplayName)) {
					DisplayName = x.DisplayName;
				}
				else {
					DisplayName = null;
				}
				Address = x.Address;
			}
			catch {
				return false;
			}
			return true;
		}

		public override string ToString() {
			string v;
			if (HasValue) {
				v = Value;
			} else {
				v = "NoValue";
			}
			return v;
		}

		/// <summary>
		/// Because the formatted Value is compared, a different display name makes two addresses
		/// unequal even when Address matches.
		/// </summary>
		public bool Equals(EmailAddress o) {
			if (o == null) {
				return false;
			}
			return (MX.CaselessSysCompare(Value, o.Value) == 0);
		}
	}
}
