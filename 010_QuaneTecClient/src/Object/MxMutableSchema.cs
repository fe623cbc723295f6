/*
 * A schema whose values can take one of several shapes, each registered under a name together with
 * its own schema and transformer. CreateObject builds an MxMutable bound to this schema, and that
 * object can look up the registered shapes in Entities.
 */
namespace QuaneTec.Client.Object
{
    using System;
    using global::QuaneTec.Client.TJson;

    public class MxMutableSchema : MxSchema
    {
        /// <summary>
        /// Pairs the schema of one registered shape with the transformer that goes with it.
        /// </summary>
        public class Info
        {
            public MxSchema Schema;
            public MxTransformer Transformer;
        }

        public System.Collections.Generic.Dictionary<string, Info> Entities  { get; protected set; }

    	public MxMutableSchema(MxEnvironment env, FieldCode code) : base(env, code)
    	{
            Entities = new System.Collections.Generic.Dictionary<string, Info>();
    	}

    	public MxMutableSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
    	{
            Entities = new System.Collections.Generic.Dictionary<string, Info>();
    	}

        public override MxObject CreateObject()
        {
            return new MxMutable(this);
        }

        public bool IsRegistered(string name)
        {
            return Entities.ContainsKey(name);
        }

        /// <summary>
        /// A null name is stored under the "*" key. Registering a name that already exists returns
        /// false and keeps the earlier Info unchanged. For example, a second Register("x", ...)
        /// call leaves the first registration in place.
        /// </summary>
        public bool Register(string name, MxSchema s, MxTransformer t)
        {
            if (name == null) 
            {
                name = "*";
            }

            if (Entities.ContainsKey(name)) 
            {
                return false;
            }

            Entities.Add(name, new Info() 
                    { 
                        Schema = s, 
                        Transformer = t
                    });
            return true;
        }
    }
}
