/*
 * Describes an enumeration whose items follow the supplied MxRefIntegerSchema, and creates
 * TypeEnum objects bound to this schema.
 */
namespace QuaneTec.Client.Object
{
	using System;


	/// <summary>
	/// Schema for Type: MxEnum composed by MxRefInteger items.
	/// </summary>
	public class TypeEnumSchema : MxEnumSchema<MxRefIntegerSchema, MxRefInteger>
	{
		public TypeEnumSchema(MxEnvironment env, FieldCode code, MxRefIntegerSchema itemSchema)
			: base(env, code, itemSchema)
		{
		}

		public TypeEnumSchema(MxEnvironment env, FieldCode code, MxRefIntegerSchema itemSchema, SchemaEntry o)
			: base(env, code, itemSchema, o)
		{
		}


		public override MxObject CreateObject() { return new TypeEnum(this); }
	}
}
