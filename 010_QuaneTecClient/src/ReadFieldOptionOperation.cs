/*
 * Requests field options for an entity schema and reads typed lists back out of the response. The
 * request's Data is either the serialized object or just its key. When the object is serialized,
 * the scope is built from its own property tree. Options carries the requested scope. After
 * ParseJson stores the response's Data object, Get reads a named property as plain JSON values.
 * GetData instead walks nested properties through the schema and transformer tree and deserializes
 * MxObjects.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;

namespace QuaneTec.Client
{
    public class ReadFieldOptionOperation : Operation
    {
        protected JObject jdata;
        protected MxMultiValue Object;
        protected MxKey Key;
        protected Scope Scope;
        /// <summary>
        /// Inside the generic methods this field is hidden by their type parameter, also named T,
        /// so GetData reaches it through this.T.
        /// </summary>
        protected MxMultiValueTransformer T;
        protected MxMultiValueSchema Schema;

        public bool Generic { get; protected set; }

        public ReadFieldOptionOperation(string opName, MxMultiValueTransformer transformer, MxEntitySchema schema, Scope scope, MxKey key = null, bool generic = false)
            : base(opName)
        {
            T = transformer;
            Schema = schema;
            Scope = scope;
            Key = key;
            Generic = generic;
            Object = null;
        }

        public ReadFieldOptionOperation(string opName, MxMultiValueTransformer transformer, MxEntitySchema schema, Scope scope, MxKey key, MxMultiValue obj, bool generic = false)
            : base(opName)
        {
            T = transformer;
            Schema = schema;
            Scope = scope;
            Object = obj;
            Generic = generic;
            Key = key;
        }

        /// <summary>
        /// Mirrors the object's shape: multi-value properties become nested scopes and all others
        /// become plain keys, so serialization covers every property the object holds.
        /// </summary>
        protected Scope BuildScope(MxMultiValue obj)
        {
            Scope t = new Scope();
            foreach (var p in obj.GetProperties())
            {
                if (p.Value is MxMultiValue)
                {
                    t.Add(p.Key, BuildScope((MxMultiValue)p.Value));
                }
                else
                {
                    t.Add(p.Key);
                }
            }
            return t;
        }

        internal override JToken BuildJson()
        {
            JObject opt = new JObject();

            // The object takes precedence over the key, and with neither, no Data is sent.
            if (Object != null && Object.HasValue)
            {
                JToken data = new JObject();
                T.Serialize(BuildScope(Object), Object, ref data);
                opt.Add("Data", data);
            }
            else if (Key != null && Key.HasValue)
            {
                opt.Add("Data", new JObject(new JProperty("Key", Key.Value)));
            }

            opt.Add("Options", BuildJsonScope(Scope));

            return opt;
        }

        internal override void ParseJson(JToken jt)
        {
            JObject jo = jt as JObject;
            if (jo == null)
                return;

            // Get and GetData read jdata, so they can only be used after an object response has
            // been parsed.
            jdata = jo["Data"] as JObject;
        }

        public IEnumerable<T> Get<T>(string property)
        {
            // A missing property, or one whose value is null, gives an empty sequence. Otherwise
            // each element is converted with ToObject.
            var c = MX.ParseScode(ref property, Schema.Code.FullID);
            var jp = jdata.Property(c);
            if (jp == null || jp.Value == null)
                yield break;

            foreach (var t in jp.Value as IEnumerable<JToken>)
            {
                yield return t.ToObject<T>();
            }
        }

        /// <summary>
        /// Because this is an iterator, the MxException checks below run on the first MoveNext, not
        /// when GetData is called.
        /// </summary>
        public IEnumerable<T> GetData<T>(string property) where T : MxObject
        {
            var c = MX.ParseScode(ref property, Schema.Code.FullID);
            var o = Schema.CreateObject(c);
            if (o == null)
            {
                throw new MxException("Property {0} doesn't exist", property);
            }
            var tr = this.T.GetTransformer(c, o);
            if (tr == null)
            {
                throw new MxException("ERROR: Property {0} doesn't have JSON transformer", property);
            }

            JProperty jp = jdata.Property(c);
            var schema = Schema;
            // Each pass goes down one level. The child schema is found, the next part of property
            // is parsed, and the child transformer and JSON property are looked up. The walk stops
            // when the value is not an object or the schema at that level is not multi-value. The
            // cast below throws if a level's transformer is not multi-value.
            while (jp != null && jp.Value is JObject)
            {
                schema = schema.Property(c) as MxMultiValueSchema;
                if (schema == null)
                {
                    break;
                }
                c = MX.ParseScode(ref property, null);
                o = schema.CreateObject(c);
                tr = ((MxMultiValueTransformer)tr).GetTransformer(c, o);
                jp = (jp.Value as JObject).Property(c);
            }
            if (jp == null || jp.Value == null)
                yield break;

            // A collection-valued object is deserialized once from the whole value and its items
            // are yielded. A failed or valueless result yields nothing.
            if (o is IEnumerable<T>)
            {
                o = null;
                if (!tr.Deserialize(null, jp.Value, ref o) || !o.HasValue)
                    yield break;

                foreach (T value in (IEnumerable<T>)o)
                    yield return value;

                yield break;
            }

            // Otherwise each element is deserialized on its own. The first failure ends the
            // sequence, and results that are not T come out as null.
            foreach (var t in jp.Value as IEnumerable<JToken>)
            {
                o = null;
                if (!tr.Deserialize(null, t, ref o))
                {
                    yield break;
                }
                var v = o as T;
                yield return v;
            }
        }

    }
}
