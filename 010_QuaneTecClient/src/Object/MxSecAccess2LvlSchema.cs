using System;
using System.Linq;
using QuaneTec.Client;

namespace QuaneTec.Client.Object
{
	public class MxSecAccess2LvlSchema : MxSchema
	{
		/// <summary> @internal Create a 2 Level Access schema, for usage with Accounts, Opportunities, etc. Should be constructed in the 
		/// background by the parsers.
		/// </summary>
		public MxSecAccess2LvlSchema(MxEnvironment env, FieldCode code) : base(env, code) { }

		/// <summary> @internal Create a 2 Level Access schema from the schema entry provided. </summary>
		public MxSecAccess2LvlSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o) { }

		/// <summary>
		/// Each call returns a new two-level access value with empty read and write lists.
		/// </summary>
		public override MxObject CreateObject()
		{
			return new MxSecAccess2Lvl(this);
		}
	}
}
