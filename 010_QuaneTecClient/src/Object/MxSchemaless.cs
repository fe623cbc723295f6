using System;

namespace QuaneTec.Client.Object
{
	/// <summary> @internal A special schema class used to implement schemaless/open parsing of Client Services data. Do not use. </summary>
	public class MxSchemaless<T> : MxSchema where T : MxObject, new()
	{
		public MxSchemaless(MxEnvironment env, FieldCode code) : base(env, code) { }
		/// <summary>
		/// The schema entry is accepted but not passed on to the base.
		/// </summary>
		public MxSchemaless(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code) { }

		public override MxObject CreateObject()
		{
			// Every call returns a new default T.
			return new T();
		}
	}
}
