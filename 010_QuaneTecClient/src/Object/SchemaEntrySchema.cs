/*
 * The schema that describes schema entries themselves, meaning the SchemaEntry objects that other
 * AddProperty methods read for "key", "type", "appliesTo", "Name", "Alias" and "attributes".
 * CreateProperties adds, for each name in the requested scope, a property of the matching schema
 * kind. CreateDefaultProperty supplies only the string "Key".
 */
namespace QuaneTec.Client.Object
{
	using System;
	public class SchemaEntrySchema : MxEntitySchema 
	{
		public SchemaEntrySchema(MxEnvironment env, FieldCode code) : base(env, code)
		{
		}

		public override MxObject CreateObject()
		{
			return new SchemaEntry(this);
		}

		/// <summary>
		/// Key, Type and Name are strings. AppliesTo, Queryable and Alias are lists of strings,
		/// Attributes is a schemaless MxAttribute, and HasOption is a boolean. Any other name
		/// throws NotImplementedException, and properties added earlier in the loop remain.
		/// </summary>
		public void CreateProperties(Scope scp)	
		{
			foreach (string scode in scp.GetScope()) 
			{
				FieldCode fcode = new FieldCode(Code, scode);

				if (MX.CaselessSysEqual(scode, "Key")) 
				{
					AddProperty(scode, new MxStringSchema(Environment, fcode));
				}
				else if (MX.CaselessSysEqual(scode, "Type") ||
						MX.CaselessSysEqual(scode, "Name")) 
				{
					AddProperty(scode, new MxStringSchema(Environment, fcode));
				}
				else if (MX.CaselessSysEqual(scode, "AppliesTo") ||
						MX.CaselessSysEqual(scode, "Queryable") ||
						MX.CaselessSysEqual(scode, "Alias")) 
				{
					AddProperty(scode, new MxListSchema<string>(Environment, fcode));
				} 
				else if (MX.CaselessSysEqual(scode, "Attributes"))
				{
					AddProperty(scode, new MxSchemaless<MxAttribute>(Environment, fcode));
				}
				else if (MX.CaselessSysEqual(scode, "HasOption"))
				{
					AddProperty(scode, new MxBooleanSchema(Environment, fcode));
				}
				else 
				{
					throw new NotImplementedException("ToDo");
				}
			}
		}

		protected override bool CreateDefaultProperty(string scode)
		{
			if (!MX.CaselessSysEqual("key", scode)) 
			{
				return false;
			}

			AddProperty("Key", x => new MxStringSchema(Environment, x));

			return true;
		}
	}
}
