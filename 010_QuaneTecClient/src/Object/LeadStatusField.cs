/*
 * A lead status value holding named sub-properties whose objects come from its LeadStatusSchema.
 * Dotted field codes are passed through MX.ParseScode, which takes fcode by reference, before
 * lookup or creation.
 */
namespace QuaneTec.Client.Object {
	public class LeadStatusField : MxMultiValue {
		public LeadStatusSchema Schema {
			get;
			protected set;
		}

		public LeadStatusField(LeadStatusSchema sch) : base("Value") {
			Schema = sch;
		}

		protected override MxObject CreateObject(string scode) {
			return Schema.CreateObject(scode);
		}

		// fcode in the form of prop.subprop....subprop.sprop
		protected override MxObject GetOrCreateProperty(string fcode) {
			// An empty leading code throws MxException instead of creating anything.
			string scode = MX.ParseScode(ref fcode, Schema.Code.ID);
			if (string.IsNullOrEmpty(scode)) {
				throw new MxException("ERROR: unknown property {0}", scode);
			}

			return GetOrCreateProperty(scode, fcode);
		}
		/// <summary>
		/// Returns false when no leading code is parsed, when the lookup fails, or when the found
		/// object is not a T, because the as cast then gives null.
		/// </summary>
		public override bool TryGetProperty<T>(string fcode, out T p) {
			p = default(T);
			string scode = MX.ParseScode(ref fcode, Schema.Code.ID);
			if (string.IsNullOrEmpty(scode)) {
				return false;
			}

			MxObject op;
			if (TryGetProperty(scode, fcode, out op)) {
				p = op as T;
			}

			return (p != null);
		}
	}
}
