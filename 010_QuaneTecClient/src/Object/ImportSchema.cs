/*
 * Builds Import objects from server schema entries. A "key" entry is routed to an entity key
 * schema whose factory produces ImportKey values, and every other entry is passed to the base
 * schema, whose result is returned.
 */
namespace QuaneTec.Client.Object
{
	using System;

	/// <summary>
	/// ImportSchema
	/// </summary>
	public class ImportSchema : MxEntrySchema
	{
		public ImportSchema(MxEnvironment env, FieldCode code)
			: base(env, code) { }

		public override MxObject CreateObject() { return new Import(this); }

		public override bool AddProperty(SchemaEntry o)
		{
			bool flag = true;

			string code = o.Property<MxString>("key").Value;
			string type = o.Property<MxString>("type").Value;
			FieldCode fcode = new FieldCode(Code, code);

			// On this branch the result stays true, because the AddProperty call's outcome is not
			// checked; only the base branch can report failure.
			if (MX.CaselessSysEqual(code, "key"))
			{
				AddProperty(code, new MxEntityKeySchema(Environment, fcode, delegate
				{
					return new ImportKey();
				}, o));
			}
			else
			{
				flag = base.AddProperty(o);
			}
			return flag;
		}

		protected override bool CreateDefaultProperty(string scode)
		{
			if (!MX.CaselessSysEqual("key", scode)) return false;

			AddProperty("Key", delegate(FieldCode x)
			{
				return new MxEntityKeySchema(Environment, x,
					delegate { return new ImportKey(); });
			});
			return true;
		}
	}
}
