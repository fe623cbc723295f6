using System;
using QuaneTec.Client.Rest;

namespace QuaneTec.Client.Object
{
#if false // a second ProductSchema: the one built is in ProductSchema.cs (it keys products by MxEntityInt32KeySchema, as ProductKey needs)
	// Defines the fields and properties of a Product
	public class ProductSchema : MxEntrySchema
	{
		public ProductSchema(MxEnvironment env, FieldCode code) : base(env, code)
		{
		}

		public override MxObject CreateObject() => new Product(this);

		/// <summary>
		/// Adds a new property to this object using the fields from the schema parameter, where o defines the field to create.
		///
		/// All data related to the value (eg: types) are contained in the given field.
		/// </summary>
		/// <param name="o">A field to intialize with</param>
		/// <returns>Whether the property was added, and has been added to XPaths</returns>
		public override bool AddProperty(SchemaEntry o)
		{
			// From L2P9 on the base class handles all fields.
			if (Environment.CompatibilityLevel >= MX.CompatibilityLevel.L2P9)
			{
				return base.AddProperty(o);
			}

			var handled = true;

			// The value of apt is never used.
			var apt = o.Property<MxList<string>>("appliesTo");

			var scode = o.Property<MxString>("key").Value;

			var fcode = new FieldCode(Code, scode);
			if (MX.CaselessSysEqual(scode, "key"))
			{
				// Key uses an int32 key schema holding ProductKey.
				AddProperty(scode, new MxInt32KeySchema(Environment, fcode, () => new ProductKey(), o));
			}
			else
			{
				handled = base.AddProperty(o);
			}

			return handled;
		}
	}
#endif

	// Defines the fields and properties of a Product
	public class ProductKey : MxEntityInt32Key
	{
		public ProductKey() : base("Product")
		{
			EntityType = MX.EntityType.Product;
		}

		/// <summary>
		/// Needs a non-empty id and a non-zero record id, or it throws.
		/// </summary>
		public ProductKey(string id, int number, int recordId) : base("Product")
		{
			EntityType = MX.EntityType.Product;
			if (!Assign(id, number, recordId))
			{
				throw new InvalidProgramException();
			}
		}

		public override void Clear()
		{
			base.Clear();
			EntityType = MX.EntityType.Product;
		}
	}

	// The data from a Product
	public class Product : MxEntry<ProductSchema, ProductKey>
	{
		public Product(ProductSchema sch) : base(sch)
		{
		}

		/// <summary>
		/// Shows its key when present, otherwise the base text.
		/// </summary>
		public override string ToString()
		{
			if (HasValue && HasPropertyValue("key"))
			{
				return $"Key={Key}";
			}

			return base.ToString();
		}
	}
}
