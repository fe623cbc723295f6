using System;
using QuaneTec.Client.Rest;

namespace QuaneTec.Client.Object
{
#if false // a second ImportSchema: the one built is in ImportSchema.cs, which also adds the declared fields
	// Defines the fields and properties of an Import list
	public class ImportSchema : MxEntrySchema
	{
		public ImportSchema(MxEnvironment env, FieldCode code) : base(env, code)
		{
		}

		public override MxObject CreateObject() => new Import(this);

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

			// Only the default key is typed here; every declared field goes to the base schema.
			AddProperty("Key", x => new MxEntityKeySchema(Environment, x, () => new ImportKey()));
			return true;
		}
	}
#endif

	// The details of an import 
	public class ImportKey : MxEntityKeyBase
	{
		public ImportKey() : base("Import")
		{
			// The type is fixed here and restored by Clear, so Assign with another entity type
			// fails.
			EntityType = MX.EntityType.Import;
		}

		public ImportKey(string id, int number) : base("Import")
		{
			EntityType = MX.EntityType.Import;
			// A null or empty id throws instead of giving a half-built key.
			if (!Assign(id, number))
			{
				throw new InvalidProgramException();
			}
		}

		public override void Clear()
		{
			base.Clear();
			EntityType = MX.EntityType.Import;
		}
	}

	// The data from an import
	public class Import : MxEntry<ImportSchema, ImportKey>
	{
		public Import(ImportSchema sch) : base(sch)
		{
		}

		/// <summary>
		/// Prefers the key, then the name.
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
