using System;
using System.Linq;

namespace QuaneTec.Client.Object
{
	public class MxSecStatusSchema : MxSchema
	{
		/// <summary> @internal Create a status security schema from the schema code. </summary>
		public MxSecStatusSchema(MxEnvironment env, FieldCode code) : base(env, code) { }

		/// <summary> @internal Build a status security schema from the schema entry </summary>
		public MxSecStatusSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o) { }

		/// <summary>
		/// Each call returns a new MxSecStatus bound to this schema.
		/// </summary>
		public override MxObject CreateObject()
		{
			return new MxSecStatus(this);
		}
	}
}
