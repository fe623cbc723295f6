/*
 * The abstract base of every schema here. It stores the environment and field code, and each
 * subclass decides through CreateObject which value object to build.
 */
namespace QuaneTec.Client.Object
{
	public abstract class MxSchema
	{
	    public abstract MxObject CreateObject();

		public MxEnvironment Environment { get; protected set; }
		public FieldCode Code { get; protected set; }
		public string Name { get; protected set; }
		public MxList<string> Alias { get; protected set; }

		public MxSchema(MxEnvironment env, FieldCode code)
		{
			Environment = env;
			Code = code;
		}

		/// <summary>
		/// Name and Alias are read from the entry only when it has values for them. A null entry,
		/// or an entry without those values, leaves both properties null.
		/// </summary>
		public MxSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
		{
			Environment = env;
			Code = code;

			if (o != null)
			{
				if (o.HasPropertyValue("Name"))
				{
				    Name = o.Property<MxString>("Name").Value;
				}

				if (o.HasPropertyValue("Alias"))
				{
				    Alias = o.Property<MxList<string>>("Alias");
				}
			}
		}
	}
}
