using System;

namespace QuaneTec.Client.Object
{
	/// <summary>
	/// Defines the access rights to an entity
	/// </summary>
	/// <remarks>
	/// Tthis does not represent any schema as such
	/// </remarks>
	public class MxSecAccessSchema : MxSchema
	{
		/// <summary>
		/// Instantiates a class with the given code and builds the subobjects from the given schema
		/// </summary>
		/// <param name="env">Environment to support this field</param>
		/// <param name="code">The field code to use</param>
		public MxSecAccessSchema(MxEnvironment env, FieldCode code) : base(env, code)
		{
		}

		/// <summary>
		/// Instantiates a class with the given code and builds the subobjects from the given schema
		/// </summary>
		/// <param name="env">Environment to support this field</param>
		/// <param name="code">The field code to use</param>
		/// <param name="o">Description of the field</param>
		public MxSecAccessSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
		{
		}

		/// <summary>
		/// This will create an empty instance related to this schema and its type
		/// </summary>
		/// <returns>An new instance</returns>
		public override MxObject CreateObject() => new MxSecAccess(this);
	}
}
