/*
 * Builds and parses Lead entity keys: Assign checks an id and number and packs them with the type
 * name into Value, and TryParse unpacks such a value back into Id and Number.
 */
using System;
using QuaneTec.Client.Command;

namespace QuaneTec.Client.Object {
	public class LeadKey : MxEntityKeyBase {
		public LeadKey() : base("Lead") {
			EntityType = MX.EntityType.Lead;
		}
		/// <summary>
		/// Throws InvalidProgramException when the id is empty or the number lies outside 0 to
		/// 59999.
		/// </summary>
		public LeadKey(string id, int number) : this() {
			if (!Assign(id, number)) {
				throw new InvalidProgramException();
			}
		}

		/// <summary>
		/// Sets EntityType back to Lead so a cleared key still reports the Lead type.
		/// </summary>
		public override void Clear() {
			base.Clear();
			EntityType = MX.EntityType.Lead;
		}

		public override bool Assign(string id, int number) {
			return Assign("Lead", id, number);
		}

		public bool Assign(string keyType, string id, int no) {
			if (MX.CaselessSysCompare(keyType, "Lead") != 0) {
				return false;
			}
			if (string.IsNullOrEmpty(id)) {
				return false;
			}
			if (no < 0 || no >= 60000) {
				return false;
			}

			Id = id;
			Number = no;
			// Assign("A1", 5) packs one string holding Lead, A1 and 5 joined by tabs.
			this.Value = MxKey.Pack(new[] { keyType + "\t" + id + "\t" + Convert.ToString(no) });

			return true;
		}

		public override bool TryParse(string value) {
			bool b = true;
			try {
				string[] items;
				if (!MxKey.Unpack(out items, value)) {
					return false;
				}

				// The unpacked value must have exactly three parts, type, id and number; a number
				// that is not an integer throws inside the try and returns false.
				if (items.Length != 3) {
					return false;
				}

				if (!MxKey.IsForObject(items, "Lead")) {
					return false;
				}

				Value = value;
				Id = items[1];
				Number = Convert.ToInt32(items[2]);
			}
			catch {
				b = false;
			}
			return b;
		}


	}
}
