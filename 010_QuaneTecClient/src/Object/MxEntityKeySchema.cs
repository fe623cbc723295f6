using System;

namespace QuaneTec.Client.Object
{
	/// <summary> EntityKeySchema is a specialized schema designed to handle the common keys of all entities. </summary>
	public sealed class MxEntityKeySchema : MxSchema 
	{
		/// <summary>
		/// The factory is supplied by the owning entry so the key type matches that entry. It is
		/// invoked on every CreateObject call.
		/// </summary>
		private Func<MxEntityKey> KeyCreator;

		/// <summary> @internal Create an MxEntityKeySchema with the specified schema code. </summary>
		public MxEntityKeySchema(MxEnvironment env, FieldCode code, Func<MxEntityKey> keyCreator)
			: base(env, code)
		{
			KeyCreator = keyCreator;
		}

		/// <summary> @internal Create an MxEntityKeySchema with the specified schema code and schema entry. </summary>
		public MxEntityKeySchema(MxEnvironment env, FieldCode code, Func<MxEntityKey> keyCreator, SchemaEntry o) 
			: base(env, code, o)
		{
			KeyCreator = keyCreator;
		}

		/// <summary> Used by the client framework to instantiate an 'empty' MxEntityKey instance. </summary>
		public override MxObject CreateObject()
		{
			// Returns whatever the factory builds. A null factory makes this throw.
			return KeyCreator();
		}
	}
}
