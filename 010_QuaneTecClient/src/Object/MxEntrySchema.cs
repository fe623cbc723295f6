/*
 * Abstract base shared by AbEntrySchema, AddressSchema and NotificationSetupSchema. It adds
 * nothing to MxEntitySchema and only forwards both constructors.
 */
using System;
using Newtonsoft.Json;

namespace QuaneTec.Client.Object
{
	[JsonConverter(typeof(MxObjectSchemaJsonConverter))]
	public abstract class MxEntrySchema : MxEntitySchema
	{
		public MxEntrySchema(MxEnvironment env, FieldCode code) : base(env, code)
		{
		}

		public MxEntrySchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
		{
		}
	} // class MxEntrySchema
} // namespace QuaneTec.Client.Object
