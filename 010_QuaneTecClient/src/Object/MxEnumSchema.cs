namespace QuaneTec.Client.Object
{
	/// <summary>
	/// Enum schema holding the schema of its items in Item.
	/// </summary>
	public class MxEnumSchema<ISchema, I> : MxSchema where ISchema : MxSchema where I : MxObject
	{		
		public ISchema Item { get; protected set; }

		public MxEnumSchema(MxEnvironment env, FieldCode code, ISchema sitem) : base(env, code) 
		{
			Item = sitem; 
		}

		public MxEnumSchema(MxEnvironment env, FieldCode code, ISchema sitem, SchemaEntry o) : base(env, code, o) 
		{
			Item = sitem; 
		}

        public override MxObject CreateObject()
        {
            return new MxEnum<ISchema, I>(this);
        }
    }
}
