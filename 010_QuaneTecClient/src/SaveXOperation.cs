/*
 * Save request that wraps one object of type T under "Data". It adds an "Options" object carrying
 * ReadAfterSave only when that flag was set explicitly. When the response's Data parses to a
 * non-null object, that object replaces the held one, so the operation then holds the returned
 * object.
 */
using QuaneTec.Client.Object;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client
{
	public class SaveXOperation<S, T> : SaveOperation
		where S : MxEntitySchema
		where T : MxBase
	{
		protected S schema;
		protected T O;

		/// <summary>
		/// Null means unset: the property reports false, but BuildJsonOptions then omits Options
		/// entirely, which differs from an explicit false.
		/// </summary>
		public bool? readAfterSave;
		public bool ReadAfterSave
		{
			get
			{
				return readAfterSave ?? false;
			}
			set
			{
				readAfterSave = value;
			}
		}


		// Constructor
		public SaveXOperation(S sch, T obj, Scope scp = null) : base(sch.Name)
		{
			this.schema = sch;
			this.O = obj;
		}

		internal override JToken BuildJson()
		{
			var jobj = new JObject();

			var jdat = Json.ObjectTo<T>(O);
			jobj.Add("Data", jdat);

			JObject jopt = null;
			if( this.BuildJsonOptions(ref jopt) ) {
				jobj.Add("Options", (JToken) jopt);
			}

			return jobj;
		}

		/// <summary>
		/// A non-object response is ignored; the parsed Data replaces the held object when present.
		/// </summary>
		internal override void ParseJson(JToken jt)
		{
			var jobj = jt as JObject;
			if (jobj == null) {
				return;
			}

			T orsp;
			Json.ToObject<T>(out orsp, jobj["Data"]);
			if (orsp != null) {
				this.O = orsp;
			}
		}

		protected override bool BuildJsonOptions(ref JObject jopt)
		{
			if (!this.readAfterSave.HasValue)
				return false;

			if (jopt == null)
				jopt = new JObject();

			jopt.Add("ReadAfterSave", Json.ToBoolean(this.ReadAfterSave));
			return true;
		}
	}
}
