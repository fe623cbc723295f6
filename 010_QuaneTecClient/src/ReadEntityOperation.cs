/*
 * Reads entities of one schema. The base class builds the scope and criteria request, and
 * ParseJson keeps the response's Data array. GetData turns each array element into a new entity
 * created from the schema. Paging and distinct options are kept in nullable fields, so only values
 * the caller set are written.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;
using QuaneTec.Client.Query;

namespace QuaneTec.Client
{
    public class ReadEntityOperation<S, T> : ReadOperation where S : MxEntitySchema where T : MxEntity<S>
    {
        protected S schema;
        protected JArray jdata;

        /// <summary>
        /// Null means not set; the getters then report -1 or false.
        /// </summary>
        protected int? top;
        public int Top { get { return top ?? -1; } set { top = value; } }
        protected bool? distinct;
        public bool Distinct { get { return distinct ?? false; } set { distinct = value; } }
        protected bool? skip;
        public bool Skip { get { return skip ?? false; } set { skip = value; } }
        protected bool? take;
        public bool Take { get { return take ?? false; } set { take = value; } }

        public ReadEntityOperation(string opName, MxMultiValueTransformer transformer, S schema, Scope scope, Clause query)
            : base(opName, transformer, scope, query)
        {
            this.schema = schema;
        }

        internal override void ParseJson(JToken jt)
        {
            JObject jo = jt as JObject;
            if (jo == null)
                return;

            // A missing or non-array Data leaves jdata null, and a non-object response leaves it
            // unchanged.
            jdata = jo["Data"] as JArray;
        }

        /// <summary>
        /// Call after ParseJson. Each enumeration creates and deserializes fresh objects, and an
        /// object that is not a T is yielded as null.
        /// </summary>
        public IEnumerable<T> GetData()
        {
            foreach (var t in jdata.AsJEnumerable()) {
                var o = schema.CreateObject();
                transformer.Deserialize(null, t, ref o);
                var v = o as T;
                yield return v;
            }
        }

        protected override bool BuildJsonOptions(ref JObject jopt)
        {
            // jopt is created only if at least one option was set. Each option is added only when
            // set, so an explicit false is still written.
            if (top.HasValue
                || distinct.HasValue
                || skip.HasValue
                || take.HasValue) {
                if (jopt == null) {
                    jopt = new JObject();
                }
                if (top.HasValue) {
                    jopt.Add("Top", Top);
                }
                if (distinct.HasValue) {
                    jopt.Add("Distinct", Distinct);
                }
                if (skip.HasValue) {
                    jopt.Add("Skip", Skip);
                }
                if (take.HasValue) {
                    jopt.Add("Take", Take);
                }
            }
            // The value returned is whatever the base implementation reports.
            return base.BuildJsonOptions(ref jopt);
        }
    }
}
