/*
 * A multi-value bag of Permission entries looked up by schema code, whose items are created
 * through the PermissionsSchema it was built with.
 */
namespace QuaneTec.Client.Object
{
	using System;

	public class Permissions : MxMultiValue
	{
		/// <summary>
		/// Schema
		/// </summary>
		public PermissionsSchema Schema
		{
			get;
			protected set;
		}

		public Permissions(PermissionsSchema sch) : base("AddressBook") { Schema = sch; }

		protected override MxObject CreateObject(string scode) { return Schema.CreateObject(scode); }

		protected override MxObject GetOrCreateProperty(string fcode)
		{
			// ParseScode derives the schema code from fcode, which it may rewrite, relative to
			// this schema's ID; an empty code raises MxException.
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

			// A property of another type yields null and false rather than an exception.
			if (TryGetProperty(scode, fcode, out MxObject o)) { p = o as T; }

			return p != null;
		}
	}
}
