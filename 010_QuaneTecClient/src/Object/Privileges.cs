/*
 * Holds a user's privilege flags as a multi-value bag looked up by schema code, with items created
 * through the PrivilegesSchema it was built with.
 */
namespace QuaneTec.Client.Object
{
	using System;
	using MX = global::QuaneTec.Client.MX;

	/// <summary>
	/// Represents an Users privileges.
	/// </summary>
	public class Privileges : MxMultiValue
	{
		/// <summary>
		/// Schema
		/// </summary>
		public PrivilegesSchema Schema
		{
			get;
			protected set;
		}

		public Privileges(PrivilegesSchema sch)
			: base("AddressBook") {
			Schema = sch;
		}

		protected override MxObject CreateObject(string scode) {	return Schema.CreateObject(scode); }

		protected override MxObject GetOrCreateProperty(string fcode)
		{
			// The name is resolved with ParseScode against this schema's ID; when no schema code
			// results, MxException is thrown instead of creating a property.
			string scode = MX.ParseScode(ref fcode, Schema.Code.ID);
			if (string.IsNullOrEmpty(scode))
			{ throw new MxException("ERROR: unknown property {0}", scode); }

			return GetOrCreateProperty(scode, fcode);
		}
		
		public override bool TryGetProperty<T>(string fcode, out T p)
		{
			p = null;
			string scode = MX.ParseScode(ref fcode, Schema.Code.ID);
			if (string.IsNullOrEmpty(scode)) return false;

			// A found property that is not of type T leaves p null, so the method returns false.
			if (TryGetProperty(scode, fcode, out MxObject o)) { p = o as T; }

			return p != null;
		}
	}
}
