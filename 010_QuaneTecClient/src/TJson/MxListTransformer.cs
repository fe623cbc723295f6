/*
 * Converts between JSON and MxList<T>, a list of items of type T. Deserialize validates or creates
 * the target and calls TransformJson, which picks the array out of an object's "Items" key, a bare
 * array or a single string. The DeserializeItems overloads empty the list and then add each
 * converted item. Serialize validates the type and calls TransformValue, which uses SerializeItems
 * to build a JArray, either bare or inside a scoped JObject.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Transport;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson
{
    public class MxListTransformer<T> : MxValueTransformer
    {
        public new MxListSchema<T> Schema { get; protected set; }

        public MxListTransformer(MxListSchema<T> sch)
        {
            Schema = sch;
        }

        /// <summary>
        /// Any non-MxList&lt;T&gt; target raises MxException; a null target is replaced through the
        /// ref with one from Schema.
        /// </summary>
        public override bool Deserialize(string code, JToken from, ref MxObject to)
        {
            MxList<T> o;
            if (to != null)
            {
                o = to as MxList<T>;
                if (o == null)
                {
                    throw new MxException("ERROR: invalid cast MxListTransformer::Deserialize");
                }
            }
            else
            {
                o = Schema.CreateObject() as MxList<T>;
                to = o;
            }
            return TransformJson(code, from, ref o);
        }

        public override bool Serialize(Scope scope, MxObject from, ref JToken to)
        {
            var o = from as MxList<T>;
            if (o == null)
            {
                throw new MxException("ERROR: invalid cast MxListTransformer::Serialize");
            }
            return TransformValue(scope, o, ref to);
        }

        /// <summary>
        /// A null token clears the list. In object form, only "Items" changes the list, and its
        /// result becomes the return value. An object with just "DisplayValue" or unknown keys
        /// returns true and leaves the list as it was. A non-array "Items" becomes null through `as
        /// JArray`, so the call returns false.
        /// </summary>
        public bool TransformJson(string code, JToken from, ref MxList<T> to)
        {
            var ok = true;
            if (!Json.IsNull(from))
            {
                if (from.Type == JTokenType.Object)
                {
                    var o = from as JObject;
                    foreach (var keJson in o)
                    {
                        if (MX.CaselessSysEqual("Items", keJson.Key))
                        {
                            ok = this.DeserializeItems(keJson.Value as JArray, ref to);
                        }
                        else if (MX.CaselessSysEqual("DisplayValue", keJson.Key))
                        {
                            // we know about it... just ignore it
                        }
                    }
                }
                else if (from.Type == JTokenType.Array)
                {
                    // The token is known to be an array here, so the cast succeeds,
                    // DeserializeItems returns true, and ok stays true.
                    DeserializeItems(from as JArray, ref to);
                }
                else
                {
                    // Any other token goes to the single-token overload, which accepts only a
                    // string.
                    ok = DeserializeItems(from, ref to);
                }
            }
            else
            {
                // "null"
                to.Clear();
            }
            return ok;
        }

        /// <summary>
        /// An empty list gives a null token. In a scoped JObject, "DisplayValue" is always written
        /// as an empty string.
        /// </summary>
        public bool TransformValue(Scope scope, MxList<T> from, ref JToken to)
        {
            var ok = true;
            if (from.HasValue)
            {
                if (Scope.IsValid(scope))
                {
                    var jobj = new JObject();
                    foreach (var code in scope.GetScope())
                    {
                        if (MX.CaselessSysEqual(code, "Items"))
                        {
                            jobj.Add(code, SerializeItems(from));
                        }
                        else if (MX.CaselessSysEqual(code, "DisplayValue"))
                        {
                            jobj.Add(code, new JValue(""));
                        }
                    }
                    to = jobj;
                }
                else
                {
                    to = SerializeItems(from);
                }
            }
            else
            {
                to = null;
            }
            return ok;
        }

        /// <summary>
        /// SetNoItems runs before the loop, so the array replaces the list instead of appending to
        /// it. Example: ["a","b"] leaves exactly two items. Each element is converted with
        /// ToObject&lt;T&gt;. A null array returns false without touching the list.
        /// </summary>
        protected bool DeserializeItems(JArray jarr, ref MxList<T> o)
        {
            if (jarr == null)
            {
                return false;
            }
            o.SetNoItems();
            foreach (var it in jarr)
            {
                o.Add(it.ToObject<T>());
            }
            return true;
        }

        /// <summary>
        /// Example: the token "a" makes a one-item list. Numbers, booleans and other token types
        /// return false and leave the list unchanged.
        /// </summary>
        protected bool DeserializeItems(JToken jt, ref MxList<T> o)
        {
            if (jt.Type == JTokenType.String)
            {
                o.SetNoItems();
                o.Add(jt.ToObject<T>());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each item is wrapped in a JValue, so T must be a type JValue can hold.
        /// </summary>
        protected JToken SerializeItems(MxList<T> o)
        {
            var jarr = new JArray();
            foreach (var it in o.Items)
            {
                jarr.Add(new JValue(it));
            }
            return jarr;
        }
    }
}
