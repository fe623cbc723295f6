/*
 * A multi-value object that passes "Key" to its base and creates its properties through its
 * MxStringItemSchema. Field codes are reduced with MX.ParseScode against the schema's code ID
 * before any lookup.
 */
using System;
using Newtonsoft.Json;

namespace QuaneTec.Client.Object
{
	public class MxStringItem : MxMultiValue
	{
		#region Properties

		public MxStringItemSchema Schema
		{
			get;
			protected set;
		}

		#endregion Properties

		#region Constructors

		public MxStringItem(MxStringItemSchema schema) : base("Key")
		{
			Schema = schema;
		}

		#endregion Constructors

		#region Overrides

		protected override MxObject CreateObject(string scode)
		{
			return Schema.CreateObject(scode);
		}

		/// <summary>
		/// Returns false when no scode can be parsed, when no property is found, or when the
		/// property found is not a T.
		/// </summary>
		public override bool TryGetProperty<T>(string fcode, out T p)
		{
			p = default(T);

			var scode = MX.ParseScode(ref fcode, Schema.Code.ID);

			if (string.IsNullOrEmpty(scode))
			{
				return false;
			}

			MxObject o;
			if (TryGetProperty(scode, fcode, out o))
			{
				p = o as T;
			}

			return p != null;
		}

		/// <summary>
		/// Unlike TryGetProperty, an unparsable code throws MxException here.
		/// </summary>
		protected override MxObject GetOrCreateProperty(string fcode)
		{
			var scode = MX.ParseScode(ref fcode, Schema.Code.ID);
			if (string.IsNullOrEmpty(scode))
			{
				throw new MxException("ERROR: unknown property {0}", scode);
			}

			return GetOrCreateProperty(scode, fcode);
		}

		public override string ToString()
		{
			if (HasPropertyValue("DisplayValue"))
			{
				return ("DisplayValue=" + this.Property("DisplayValue").ToString());
			}

			return base.ToString();
		}
		#endregion Overrides
	} // class MxStringItem
} // namespace QuaneTec.Client.Object
