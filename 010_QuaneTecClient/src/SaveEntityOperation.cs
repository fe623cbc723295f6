/*
 * Sends one entity's data and writes the server's reply back into that same entity, with
 * ReadAfterSave as its only option.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;

namespace QuaneTec.Client
{
    public class SaveEntityOperation<S, T> : SaveOperation where S : MxEntitySchema where T : MxEntity<S>
    {
        protected S schema;
        protected T O;
        protected Scope scopeSave;
        public bool? readAfterSave;
        public bool ReadAfterSave { get { return readAfterSave ?? false; } set { readAfterSave = value; } }

        public SaveEntityOperation(string opName, MxMultiValueTransformer transformer, T obj, Scope scopeSave = null)
            : base(opName, transformer)
        {
            O = obj;
            this.scopeSave = scopeSave;
        }

        internal override JToken BuildJson()
        {
            JObject opt = new JObject();
            JToken data = null;
            if (transformer != null)
                transformer.Serialize(scopeSave ?? Scope.CreateScope(O), O, ref data);
            opt.Add("Data", data);

            JObject jopt = null;
            if (BuildJsonOptions(ref jopt)) {
                opt.Add("Options", jopt);
            }

            return opt;
        }

        internal override void ParseJson(JToken jt)
        {
            JObject jo = jt as JObject;
            if (jo == null)
                return;

            if (transformer != null)
            {
                // The response's Data is deserialized with O as the target, so the caller's entity
                // can pick up values returned by the server.
                var vv = (MxObject)O;
                transformer.Deserialize(null, jo["Data"], ref vv);
            }
        }

        protected override bool BuildJsonOptions(ref JObject jopt)
        {
            // Unset means no Options block. Once set, even false is written and true is returned.
            // Options from base classes are not added here.
            if (readAfterSave == null)
                return false;

            if (jopt == null) {
                jopt = new JObject();
            }

            jopt.Add("ReadAfterSave", Json.ToBoolean(ReadAfterSave));
            
            return true;
        }
    }
}
