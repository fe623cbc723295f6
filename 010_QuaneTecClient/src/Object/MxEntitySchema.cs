using System;
using System.Linq;

namespace QuaneTec.Client.Object {
	/// <summary>
	/// This represents the schema for a complex object
	/// </summary>
	public abstract class MxEntitySchema : MxMultiValueSchema {

		#region Constructors and Destructor

		// Instantiates a class with the given code and builds the subitems from the given model
		public MxEntitySchema(MxEnvironment env, FieldCode code) : base(env, code) {
		}

		// Instantiates a class with the given code and builds the subitems from the given model
		public MxEntitySchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o) {
		}

		#endregion Constructors and Destructor
	}
}
