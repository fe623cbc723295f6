/*
 * A user-defined field item: a multi-value whose sub-properties are created by its UdfItemSchema
 * and whose Key property is exposed as a UdfItemKey. Dotted field codes go through MX.ParseScode,
 * which takes fcode by reference, before lookup or creation.
 */
using QuaneTec.Client.Command;

namespace QuaneTec.Client.Object {
	public class UdfItem : MxMultiValue {
		public UdfItemSchema Schema {
			get;
			protected set;
		}
		/// <summary>
		/// Null when Key is absent or holds an object other than a UdfItemKey.
		/// </summary>
		public UdfItemKey Key {
			get {
				return Property("Key") as UdfItemKey;
			}
		}

		public UdfItem(UdfItemSchema sch) : base("Key") {
			Schema = sch;
		}

		protected override MxObject CreateObject(string scode) {
			return Schema.CreateObject(scode);
		}

		// fcode in the form of prop.subprop....subprop.sprop
		protected override MxObject GetOrCreateProperty(string fcode) {
			// An empty leading code throws MxException instead of creating a property.
			string scode = MX.ParseScode(ref fcode, Schema.Code.ID);
			if (string.IsNullOrEmpty(scode)) {
				throw new MxException("ERROR: unknown property {0}", scode);
			}

			return GetOrCreateProperty(scode, fcode);
		}
		/// <summary>
		/// Returns false when no leading code is parsed, when the lookup fails, or when the found
		/// object is not a T.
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
