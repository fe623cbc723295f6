/*
 * Defines the key of user-defined field items and the schema that builds those items. The key
 * accepts whole numbers from 1 to 65534, and the schema attaches key schemas that create
 * UdfItemKey objects.
 */
using System;
using QuaneTec.Client.Command;

namespace QuaneTec.Client.Object {
	public class UdfItemKey : MxKey {
		public int Id {
			get;
			protected set;
		}
		public UdfItemKey() {
		}

		/// <summary>
		/// A string that fails TryParse leaves the key unset, with Id 0.
		/// </summary>
		public UdfItemKey(string v) {
			TryParse(v);
		}

		public override void Clear() {
			base.Clear();
			Id = 0;
		}

		/// <summary>
		/// Id 5 stores Value "5"; 0, negatives and 65535 or more are rejected and the key is left
		/// unchanged.
		/// </summary>
		public virtual bool Assign(int id) {
			if (id <= 0 || id >= 0xFFFF) {
				return false;
			}

			Value = id.ToString();
			Id = id;

			return true;
		}

		/// <summary>
		/// Value keeps the text as given, so "007" stores "007" with Id 7. Empty, non-numeric or
		/// out-of-range text returns false and leaves the key unchanged.
		/// </summary>
		public override bool TryParse(string value) {
			if (string.IsNullOrEmpty(value)) {
				return false;
			}
			try {
				int id;
				if (!int.TryParse(value, out id)) {
					return false;
				}
				if (id <= 0 || id >= 0xFFFF) {
					return false;
				}
				Value = value;
				Id = id;
				return true;
			}
			catch {
			}
			return false;
		}
	}

	public class UdfItemSchema : MxMultiValueSchema {
		public UdfItemSchema(MxEnvironment env, FieldCode code)
			: base(env, code) {
		}

		public override MxObject CreateObject() {
			return new UdfItem(this);
		}
		protected override bool AddProperty(string type, string scode, SchemaEntry o) {
			bool b = true;

			FieldCode fcode = new FieldCode(Code, scode);
			// Codes that pass this CaselessSysEqual test against Key and Value both get a key
			// schema producing UdfItemKey objects.
			if (MX.CaselessSysEqual(scode, "Key", "Value")) {
				this.AddProperty(scode, new MxKeySchema(this.Environment, fcode, () => new UdfItemKey()));
			}
			else {
				b = base.AddProperty(type, scode, o);
			}
			return b;
		}


		/// <summary>
		/// Only Key, matched caselessly, gets a default key property; any other code returns false.
		/// </summary>
		protected override bool CreateDefaultProperty(string scode) {
			bool b = false;

			if (MX.CaselessSysEqual("Key", scode)) {
				AddProperty("Key", x => new MxKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new UdfItemKey()));
				b = true;
			}

			return b;
		}

	}
}
