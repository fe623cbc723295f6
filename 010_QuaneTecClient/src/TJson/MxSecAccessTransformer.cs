/*
 * Converts a security access list of MxUidKey entries to and from JSON, using one
 * MxUidKeyTransformer for every entry. It reads an object with an Items array, a bare array or a
 * single string. It writes either the bare array or a scoped object. It never creates the list
 * itself, so callers such as the two-level transformer must pass in an existing MxSecAccess.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.ServiceModel.Channels;

using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;
using QuaneTec.Client.Query;
using QuaneTec.Client;
namespace QuaneTec.Client.TJson
{
    public class MxSecAccessTransformer : MxValueTransformer
    {
        private MxUidKeyTransformer T;
        public MxSecAccessTransformer()
        {
            T = new MxUidKeyTransformer(true);
        }
        /// <summary>
        /// Throws MxException when to is null or is not an MxSecAccess, so creating the list is up
        /// to the caller.
        /// </summary>
        public override bool Deserialize(string fcode, JToken from, ref MxObject to)
        {
            MxSecAccess o;

            if (null != to)
            {
                if (null == (o = to as MxSecAccess)) throw new MxException("ERROR: invalid cast MxSecAccessTransformer::Deserialize");
            }
            else
            {
                throw new MxException("ERROR: object is null MxSecAccessTransformer::Deserialize");
            }
            return TransformJson(fcode, from, ref o);
        }
        public override bool Serialize(Scope scope, MxObject from, ref JToken to)
        {
            MxSecAccess o = from as MxSecAccess;
            if (null == o) throw new MxException("ERROR: invalid cas MxSecAccessTransformer::Serialize");
            return TransformValue(scope, o, ref to);
        }
        /// <summary>
        /// A string token is wrapped into a one-element array, and a JSON null clears the list and
        /// returns true. In the object form, only Items decides the result, and other properties
        /// are ignored. Other token types return false and leave the list unchanged.
        /// </summary>
        public bool TransformJson(string code, JToken from, ref MxSecAccess to)
        {
            var r = true;

            if (!Json.IsNull(from))
            {
                if (JTokenType.Object == from.Type)
                {
                    foreach (var e in (JObject)(object)from)
                    {
                        if (MX.CaselessSysEqual("Items", e.Key))
                        {
                            r = DeserializeItems(e.Value as JArray, ref to);
                        }
                    }
                }
                else if (JTokenType.Array == from.Type)
                {
                    DeserializeItems(from as JArray, ref to);
                }
                else if (JTokenType.String == from.Type)
                {
                    DeserializeItems(new JArray(from), ref to);
                }
                else
                {
                    r = false;
                }
            }
            else to.Clear();
            return r;

        }
        public bool TransformValue(Scope scope, MxSecAccess from, ref JToken to)
        {
            var res = true;

            if (from.HasValue)
            {
                if (Scope.IsValid(scope))
                {
                    var o = new JObject();

                    foreach (var k in scope.GetScope())
                    {
                        if (MX.CaselessSysEqual(k, "Items"))
                        {
                            o.Add(k, SerializeItems(from));
                        }
                        else if (MX.CaselessSysEqual(k, "DisplayValue"))
                        {
                            // When the scope asks for DisplayValue, it is written as an empty
                            // string.
                            o.Add(k, "");
                        }
                    }
                    to = o;
                }
                else
                {
                    // Without a valid scope, the output is the bare array of keys.
                    to = SerializeItems(from);
                }
            }
            else
            {
                to = null;
            }
            return res;
        }
        /// <summary>
        /// When the Items value is not an array, this returns false and changes nothing. Otherwise
        /// the list is cleared first and each element goes through T. Refused elements are skipped,
        /// and the result is true.
        /// </summary>
        protected bool DeserializeItems(JArray jarr, ref MxSecAccess o)
        {
            if (null == jarr) return false;
            
            o.Clear();
            foreach (var jt in jarr)
            {
                MxObject item = null;

                if (T.Deserialize(null, jt, ref item))
                {
                    o.Add(item as MxUidKey);
                }
            }
            return true;
        }
        /// <summary>
        /// Keys are serialized without scope, and keys T refuses are omitted.
        /// </summary>
        protected JToken SerializeItems(MxSecAccess o)
        {
            JArray jarr = new JArray();
            foreach (MxUidKey item in o)
            {
                JToken jt = null;

                if (T.Serialize(null, item, ref jt))
                {
                    jarr.Add(jt);
                }
            }
            return jarr;
        }
    }
}
