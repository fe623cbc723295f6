/*
 * Schema for territories. Every path that registers the "key" property gives it an
 * MxInt32KeySchema that produces TerritoryKey values, and every other property goes to the base
 * class. CreateObject builds Territory objects.
 */
namespace QuaneTec.Client.Object
{
	using System;

	public class TerritorySchema : MxEntrySchema
	{
		public TerritorySchema(MxEnvironment env, FieldCode code) : base(env, code) 
		{
		}

		public TerritorySchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o) 
		{
		}

		public override MxObject CreateObject()
		{
		    return new Territory(this);
		}

		public override bool AddProperty(SchemaEntry o)
		{
			// At Level209 or later the entry goes straight to the base class, which may in turn
			// call the three-argument overload below.
			if (Environment.CompatibilityLevel >= MxCompatLevel.Level209) 
			{
				return base.AddProperty(o);
			}

			string key = o.Property<MxString>("key").Value;
			FieldCode fkey = new FieldCode(Code, key);
			bool r = true;

			if (MX.CaselessSysEqual(key, "key")) 
			{
				AddProperty(key, new MxInt32KeySchema(Environment, fkey, () => 
					new TerritoryKey(), o));
			} 
			else 
			{
				r = base.AddProperty(o);
			}

			return r;
		}

		protected override bool AddProperty(string type, string scode, SchemaEntry o)
		{
			bool r = true;

			if (MX.CaselessSysEqual(scode, "key")) 
			{
				// The factory form lets AddProperty supply the field code x that is passed to the
				// key schema.
				AddProperty(scode, x => new MxInt32KeySchema(Environment, x, () =>
					new TerritoryKey()));
			}
			else 
			{
				r = base.AddProperty(type, scode, o);
			}

			return r;
		}

		/// <summary>
		/// Only "key", in any letter case, gets a default property; any other name returns false.
		/// </summary>
		protected override bool CreateDefaultProperty(string scode)
		{
			if (!MX.CaselessSysEqual("key", scode)) 
			{
				return false;
			}

			AddProperty("Key", x => new MxInt32KeySchema(Environment, x, () =>
					new TerritoryKey()));

			return true;
		}
	}
}
