using System;
using QuaneTec.Client.Rest;

namespace QuaneTec.Client.Object
{
	// Defines the fields and properties of an Import template list
	public class ImportTemplateSchema : MxEntrySchema
	{
		public ImportTemplateSchema(MxEnvironment env, FieldCode code) : base(env, code)
		{
		}

		public override MxObject CreateObject() => new ImportTemplate(this);


		public override bool AddProperty(SchemaEntry o)
		{
			var handled = true;
			var scode = o.Property<MxString>("key").Value;
			var type = o.Property<MxString>("type").Value;
			var fcode = new FieldCode(Code, scode);
			// Key gets a typed int32 key schema; every other field is left to the base schema with
			// no compatibility check.
			if (MX.CaselessSysEqual(scode, "key"))
			{
				AddProperty(scode, new MxInt32KeySchema(Environment, fcode, () => new ImportTemplateKey(), o));
			}
			else
			{
				handled = base.AddProperty(o);
			}

			return handled;
		}
		/// <summary>
		/// This handles values by their default type
		/// </summary>
		/// <param name="scode">A string representation of a field code</param>
		/// <returns></returns>
		protected override bool CreateDefaultProperty(string scode)
		{
			if (!MX.CaselessSysEqual("key", scode))
			{
				return false;
			}

			// Default key field when the schema does not declare one.
			AddProperty("Key", x => new MxInt32KeySchema(Environment, x, () => new ImportTemplateKey()));
			return true;
		}
	}

	// The details of an import template
	public class ImportTemplateKey : MxInt32Key
	{
		public ImportTemplateKey() : base("ImportTemplate")
		{
		}

		/// <summary>
		/// The id goes to MxInt32Key, which does the packing and checks.
		/// </summary>
		public ImportTemplateKey(int id) : base("ImportTemplate", id)
		{
		}
	}

	// The data from an import template
	public class ImportTemplate : MxEntry<ImportTemplateSchema, ImportTemplateKey>
	{
		public ImportTemplate(ImportTemplateSchema sch) : base(sch)
		{
		}

		/// <summary>
		/// Shows the key first, then the name, then the base text.
		/// </summary>
		public override string ToString()
		{
			if (HasValue)
			{
				if (HasPropertyValue("key"))
				{
					return $"Key={Key}";
				}

				if (HasPropertyValue("name"))
				{
					return $"Name={Property("name")}";
				}
			}

			return base.ToString();
		}
	}


}
