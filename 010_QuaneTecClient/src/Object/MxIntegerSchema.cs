/*
 * Schema for integer values. The constructors only forward to MxSchema, and CreateObject returns a
 * new MxInteger tied to this schema.
 */
using System;
using Newtonsoft.Json;

namespace QuaneTec.Client.Object
{
	[JsonConverter(typeof(MxObjectSchemaJsonConverter))]
	public class MxIntegerSchema : MxSchema
	{
		public MxIntegerSchema(MxEnvironment env, FieldCode code) : base(env, code)
		{
		}

		public MxIntegerSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
		{
		}



		public override MxObject CreateObject()
		{
			return new MxInteger(this);
		}
	}
}
