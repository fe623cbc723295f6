using System;

namespace QuaneTec.Client.Object
{
	/// <summary> MxInt64KeySchema is a specialized schema designed to handle the common keys of all entities. </summary>
	public sealed class MxInt64KeySchema : MxSchema
	{
		/// <summary>
		/// The factory is supplied by the owning entry so the key type matches that entry. It is
		/// invoked on every CreateObject call.
		/// </summary>
		private Func<MxInt64Key> KeyCreator;

		/// <summary> @internal Create an MxInt64KeySchema with the specified schema code. </summary>
		public MxInt64KeySchema(MxEnvironment env, FieldCode code, Func<MxInt64Key> keyCreator)
			: base(env, code)
		{
			KeyCreator = keyCreator;
		}

		/// <summary> @internal Create an MxInt64KeySchema with the specified schema code and schema entry. </summary>
		public MxInt64KeySchema(MxEnvironment env, FieldCode code, Func<MxInt64Key> keyCreator, SchemaEntry o) 
			: base(env, code, o)
		{
			KeyCreator = keyCreator;
		}

		/// <summary> @internal Used by the client framework to instantiate an 'empty' MxInt64Key instance. </summary>
		public override MxObject CreateObject()
		{
			// Returns whatever the factory builds. A null factory makes this throw.
			return KeyCreator();
		}
	}
}
