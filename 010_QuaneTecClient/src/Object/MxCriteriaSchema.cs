/*
 * Schema for criteria values, whose CreateObject returns a new MxCriteria. The constructors never
 * set Schema, so it stays null until assigned.
 */
using System;
using Newtonsoft.Json;

namespace QuaneTec.Client.Object
{
	[JsonConverter(typeof(MxObjectSchemaJsonConverter))]
	public class MxCriteriaSchema : MxSchema
	{
		public MxMultiValueSchema Schema
		{
			get;
			set;
		}

		public MxCriteriaSchema(MxEnvironment env, FieldCode code) : base(env, code)
		{
		}

		public MxCriteriaSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
		{
		}

		public override MxObject CreateObject()
		{
			return new MxCriteria(this);
		}
	}
}
