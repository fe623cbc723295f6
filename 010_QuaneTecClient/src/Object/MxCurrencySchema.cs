using System;
using System.Linq;

namespace QuaneTec.Client.Object
{
	public class MxCurrencySchema : MxNumericSchema
	{
		/// <summary> @internal Create a currency entry schema from the schema code. </summary>
		public MxCurrencySchema(MxEnvironment env, FieldCode code) : base(env, code) { }

		/// <summary> @internal Build a currency entry schema from the schema entry </summary>
		public MxCurrencySchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o) { }

		/// <summary>
		/// Each call returns a new empty MxCurrency bound to this schema.
		/// </summary>
		public override MxObject CreateObject()
		{
			return new MxCurrency(this);
		}
	}
}
