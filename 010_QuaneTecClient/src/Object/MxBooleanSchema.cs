/*
 * Schema for boolean values. Both constructors only forward to MxSchema, and CreateObject returns
 * a new MxBoolean tied to this schema.
 */
using System;
using Newtonsoft.Json;

namespace QuaneTec.Client.Object
{
	[JsonConverter(typeof(MxObjectSchemaJsonConverter))]
	public class MxBooleanSchema : MxSchema
	{
		#region Constructors

		public MxBooleanSchema(MxEnvironment env, FieldCode code) : base(env, code)
		{
		}

		public MxBooleanSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
		{
		}

		#endregion Constructors

		#region Overrides

		public override MxObject CreateObject()
		{
			return new MxBoolean(this);
		}

		#endregion Overrides
	} // class MxBooleanSchema
} // namespace QuaneTec.Client.Object
