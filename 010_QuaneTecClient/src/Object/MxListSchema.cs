/*
 * A generic schema for lists whose elements are of type T. CreateObject builds an MxList<T> bound
 * to this schema.
 */
namespace QuaneTec.Client.Object
{
    public class MxListSchema<T> : MxSchema
    {
        public MxListSchema(MxEnvironment env, FieldCode code) : base(env, code)
        {
        }

        public MxListSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
        {
        }

        public override MxObject CreateObject()
        {
            return new MxList<T>(this);
        }
    }
}
