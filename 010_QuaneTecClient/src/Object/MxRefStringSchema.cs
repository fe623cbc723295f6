/*
 * A schema for reference strings: it keeps all of MxStringSchema's behaviour and only changes
 * CreateObject to build an MxRefString.
 */
namespace QuaneTec.Client.Object
{
    public class MxRefStringSchema : MxStringSchema
    {
		public MxRefStringSchema(MxEnvironment env, FieldCode code) : base(env, code) 
		{
		}		
    
		public MxRefStringSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o) 
		{
		}
 
        public override MxObject CreateObject()
        {
            return new MxRefString(this);
        }
    }
}
