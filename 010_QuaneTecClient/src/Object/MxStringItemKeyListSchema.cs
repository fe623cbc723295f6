/*
 * Schema for string item key lists; its factory builds an MxStringItemKeyList bound to this
 * schema, so created lists carry it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace QuaneTec.Client.Object
{
	public class MxStringItemKeyListSchema : MxListSchema<MxStringItemKey>
	{
		public MxStringItemKeyListSchema(MxEnvironment env, FieldCode code) : base(env, code) { }
		public MxStringItemKeyListSchema(SchemaEntry o) : base(o) { }

		public override MxObject CreateObject()
		{
			return new MxStringItemKeyList(this);
		}
	}
}
