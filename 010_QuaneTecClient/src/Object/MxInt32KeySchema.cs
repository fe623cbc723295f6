using System;

namespace QuaneTec.Client.Object
{
	/// <summary> Int32KeySchema is a specialized schema designed to handle the common keys of all entities. </summary>
	public sealed class MxInt32KeySchema : MxSchema
	{
		/// <summary>
		/// The factory is supplied by the owning entry, e.g. one returning a NoteKey. It is called
		/// once per created object.
		/// </summary>
		private Func<MxInt32Key> KeyCreator;

		/// <summary> @internal Create an Int32KeySchema with the specified schema code. </summary>
		public MxInt32KeySchema(MxEnvironment env, FieldCode code, Func<MxInt32Key> keyCreator)
			: base(env, code)
		{
			KeyCreator = keyCreator;
		}

		/// <summary> @internal Create an Int32KeySchema with the specified schema code and schema entry. </summary>
		public MxInt32KeySchema(MxEnvironment env, FieldCode code, Func<MxInt32Key> keyCreator, SchemaEntry o) 
			: base(env, code, o)
		{
			KeyCreator = keyCreator;
		}

		/// <summary> @internal Used by the client framework to instantiate an 'empty' MxInt32Key instance. </summary>
		public override MxObject CreateObject()
		{
			// Returns whatever the factory builds. A null factory makes this throw.
			return KeyCreator();
		}
	}
}
