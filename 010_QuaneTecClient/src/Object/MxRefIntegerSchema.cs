/*
 * A schema for reference integers: it keeps all of MxIntegerSchema's behaviour and only changes
 * CreateObject to build an MxRefInteger.
 */
namespace QuaneTec.Client.Object
{
	using System;

    public class MxRefIntegerSchema : MxIntegerSchema 
    { 
		public MxRefIntegerSchema(MxEnvironment env, FieldCode code) : base(env, code) 
		{
		}		
    
		public MxRefIntegerSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o) 
		{
		}

        public override MxObject CreateObject()
        {
            return new MxRefInteger(this);
        }
    }
}
