/*
 * Defines the schemas for products and for their setup sub-entry. ProductSchema maps server
 * entries by code: "key" to an Int32 entity key producing ProductKey, "setup" to a nested
 * ProductSetupSchema, "parentKey" to a generic entity key, and everything else to the base.
 * ProductSetupSchema handles its own "key" the same way with ProductSetupKey. ProductSetup
 * describes itself by key, SKU or name.
 */
namespace QuaneTec.Client.Object
{
	using System;

	/// <summary>
	/// ProductSchema
	/// </summary>
	public class ProductSchema : MxEntrySchema
	{
		public ProductSchema(MxEnvironment env, FieldCode code)
			: base(env, code) { }

		public override MxObject CreateObject() { return new Product(this); }

		public override bool AddProperty(SchemaEntry o)
		{
			bool success = true;

			string code = o.Property<MxString>("key").Value;
			_ = o.Property<MxString>("type").Value;
			FieldCode fcode = new FieldCode(Code, code);

			// Codes are matched without regard to case. Only the fallback branch can report
			// failure; the three special codes leave the result true.
			if (MX.CaselessSysEqual(code, "key"))
			{
				AddProperty(code, new MxEntityInt32KeySchema(Environment, fcode, delegate
				{
					return new ProductKey();
				}, o));
			}
			else if (MX.CaselessSysEqual(code, "setup"))
			{
				// The setup property gets its own schema, so its values become ProductSetup
				// objects keyed by ProductSetupKey.
				AddProperty(code, new ProductSetupSchema(Environment, fcode, o));
			}
			else if (MX.CaselessSysEqual(code, "parentKey"))
			{
				// parentKey accepts a plain MxEntityKey, so this schema does not fix the
				// referenced record's key class.
				AddProperty(code, new MxEntityKeySchema(Environment, fcode, delegate
				{
					return new MxEntityKey();
				}, o));
			}
			else
			{
				success = base.AddProperty(o);
			}
			return success;
		}

		protected override bool CreateDefaultProperty(string scode)
		{
			// Only "key" gets a default definition, an Int32 entity key schema producing
			// ProductKey; other codes return false.
			if (!MX.CaselessSysEqual("key", scode)) return false;

			AddProperty("Key", delegate(FieldCode x)
			{
				return new MxEntityInt32KeySchema(Environment, x,
					delegate { return new ProductKey(); });
			});
			return true;
		}
	}

	/// <summary>
	/// ProductSetupSchema
	/// </summary>
	public class ProductSetupSchema : MxEntrySchema
	{
		public ProductSetupSchema(MxEnvironment env, FieldCode code)
			: base(env, code) { }

		public ProductSetupSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
			: base(env, code, o) { }

		public override MxObject CreateObject() { return new ProductSetup(this); }

		public override bool AddProperty(SchemaEntry o)
		{
			bool success = true;

			string code = o.Property<MxString>("key").Value;
			_ = o.Property<MxString>("type").Value;
			FieldCode fcode = new FieldCode(Code, code);

			// Apart from "key", every setup entry goes to the base schema, and its result is
			// returned.
			if (MX.CaselessSysEqual(code, "key"))
			{
				AddProperty(code, new MxEntityInt32KeySchema(Environment, fcode, delegate
				{
					return new ProductSetupKey();
				}, o));
			}
			else
			{
				success = base.AddProperty(o);
			}
			return success;
		}

		protected override bool CreateDefaultProperty(string scode)
		{
			if (!MX.CaselessSysEqual("key", scode)) return false;

			AddProperty("Key", delegate (FieldCode x)
			{
				return new MxEntityInt32KeySchema(Environment, x,
					delegate { return new ProductSetupKey(); });
			});
			return true;
		}
	}

	/// <summary>
	/// ProductSetup
	/// </summary>
	public class ProductSetup : MxEntry<ProductSetupSchema, ProductSetupKey>
	{
		public ProductSetup(ProductSetupSchema sch)
			: base(sch) { }

		public override string ToString()
		{
			// The key takes precedence over SKU and SKU over name; with none set, or no value at
			// all, the base text is used.
			if (HasValue)
			{
				if (HasPropertyValue("key"))
				{
					return "Key=" + Key.ToString();
				}
				if (HasPropertyValue("sku"))
				{
					return "SKU=" + Property("sku").ToString();
				}
				if (HasPropertyValue("name"))
				{
					return "Name=" + Property("name").ToString();
				}
			}
			return base.ToString();
		}
	}
}
