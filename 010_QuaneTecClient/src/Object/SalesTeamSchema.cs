/*
 * Schema for sales teams. The "key" property gets a schema that produces SalesTeamKey values.
 * Every other property is passed to the base class. Before Level209 the key is detected from an
 * entry's "key" name. The three-argument AddProperty and CreateDefaultProperty handle it by
 * property code. CreatePropertyObject makes any key schema produce a SalesTeamKey.
 */
namespace QuaneTec.Client.Object
{
	using System;

	public class SalesTeamSchema : MxEntrySchema
	{
		public SalesTeamSchema(MxEnvironment env, FieldCode code) : base(env, code) 
		{
		}

		public SalesTeamSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o) 
		{
		}

		public override MxObject CreateObject()
		{
			return new SalesTeam(this);
		}

		public override bool AddProperty(SchemaEntry o)
		{
			// At Level209 or later this method does nothing beyond calling the base class.
			if (Environment.CompatibilityLevel >= MxCompatLevel.Level209) 
			{
				return base.AddProperty(o);
			}

			bool r = true;
			string key = o.Property<MxString>("key").Value;
			FieldCode fkey = new FieldCode(Code, key);

			if (MX.CaselessSysEqual(key, "key")) 
			{
				AddProperty(key, new MxInt32KeySchema(Environment, fkey, () => 
					new SalesTeamKey(), o));
			} 
			else 
			{
				r = base.AddProperty(o); 
			}

			return r;
		}

		protected override bool AddProperty(string type, string scode,
                SchemaEntry o)
		{
			bool r = true;

			if (MX.CaselessSysEqual(scode, "key")) 
			{
				// This path registers a plain MxKeySchema. The other two paths use an
				// MxInt32KeySchema.
				AddProperty(scode, new MxKeySchema(Environment, new FieldCode(Code, scode), () => 
                    new SalesTeamKey()));
			}
			else 
			{
				r = base.AddProperty(type, scode, o);
			}

			return r;
		}

		/// <summary>
		/// Any MxKeySchema yields a SalesTeamKey; all other schemas are passed to the base class.
		/// </summary>
		protected override MxObject CreatePropertyObject(MxSchema sch, string fcode)
		{
			if (sch is MxKeySchema)
			{
				return new SalesTeamKey();
			}

			return base.CreatePropertyObject(sch, fcode);
		}

		protected override bool CreateDefaultProperty(string scode)
		{
			if (!MX.CaselessSysEqual("key", scode)) 
			{
				return false;
			}

			AddProperty("Key", x => new MxInt32KeySchema(
					Environment, x, () => 
						new SalesTeamKey()));

			return true;
		}
	}
}
