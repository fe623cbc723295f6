/*
 * Converts enumeration values, which hold a list of items, to and from JSON by passing each item
 * to a separate item transformer T. Reading accepts an object with an Items array, a bare array,
 * or a single string treated as a one-element array. Writing produces the item array, wrapped in
 * an object only when a valid scope lists Items. Target objects are reused when passed in and
 * otherwise created from the enumeration schema.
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
    public class MxEnumTransformer<ItemSchema, Item> : MxValueTransformer where ItemSchema : MxSchema where Item : MxObject
    {
        public MxEnumSchema<ItemSchema, Item> Schema { get; protected set; }
        /// <summary>
        /// The protected constructor leaves this null. DeserializeItems and SerializeItems call it
        /// for every item, so it has to be set before any items are converted.
        /// </summary>
        protected MxTransformer T;

        protected MxEnumTransformer(MxEnumSchema<ItemSchema, Item> schema)
        {
            Schema = schema;
        }
        public MxEnumTransformer(MxEnumSchema<ItemSchema, Item> schema, MxTransformer t)
        {
            Schema = schema;
            T = t;
        }
        /// <summary>
        /// Throws MxException when to holds another type or when the schema cannot create an
        /// enumeration. A newly created object is returned through to.
        /// </summary>
        public override bool Deserialize(string fcode, JToken from, ref MxObject to)
        {
            MxEnum<ItemSchema, Item> o;

            if (null != to)
            {
                if (null == (o = to as MxEnum<ItemSchema, Item>)) throw new MxException("ERROR: invalid cast MxEnumTransformer::Deserialize");
            }
            else
            {
                to = o = Schema.CreateObject() as MxEnum<ItemSchema, Item>;
                if (null == o) throw new MxException("ERROR: CreateObject return NULL, MxEnumTransformer::Deserialize");
            }
            return TransformJson(fcode, from, ref o);
        }
        public override bool Serialize(Scope scope, MxObject from, ref JToken to)
        {
            MxEnum<ItemSchema, Item> o = from as MxEnum<ItemSchema, Item>;
            if (null == o) throw new MxException("ERROR: invalid cast MxEnumTransformer::Serialize");
            return TransformValue(scope, o, ref to);
        }
        /// <summary>
        /// Example: the string "A" is wrapped as ["A"], so the enumeration ends up with the single
        /// item T makes from "A". A JSON null clears the enumeration and returns true. In the
        /// object form, only the Items property sets the result, and other properties are ignored.
        /// </summary>
        public bool TransformJson(string code, JToken from, ref MxEnum<ItemSchema, Item> to)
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
                    // Numbers, booleans and other token types return false without touching the
                    // enumeration.
                    r = false;
                }
            }
            else to.Clear();
            return r;
        }
        /// <summary>
        /// An enumeration without a value gives null. With a valid scope, the object gets only an
        /// Items entry, under the scope's spelling, and only when the scope lists it. Without a
        /// scope, the bare item array is returned.
        /// </summary>
        public bool TransformValue(Scope scope, MxEnum<ItemSchema, Item> from, ref JToken to)
        {
            var r = true;

            if (from.HasValue)
            {
                if (Scope.IsValid(scope))
                {
                    var o = new JObject();

                    foreach (var prop in scope.GetScope())
                    {
                        if (MX.CaselessSysEqual(prop, "Items"))
                        {
                            o.Add(prop, SerializeItems(from));
                        }
                    }
                    to = o;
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
            return r;
        }
        /// <summary>
        /// When the value is not an array, this returns false and leaves the enumeration as it was.
        /// Otherwise SetNoItems runs before any item is added. Each element goes through T, and
        /// elements T refuses are skipped. The result is true even when every element was refused,
        /// and an item of the wrong type is added as null by the as cast.
        /// </summary>
        protected bool DeserializeItems(JArray jarr, ref MxEnum<ItemSchema, Item> o)
        {
            if (null == jarr) return false;

            o.SetNoItems();
            foreach (var jt in jarr)
            {
                MxObject item = null;

                if (T.Deserialize(null, jt, ref item))
                {
                    o.Add(item as Item);
                }
            }
            return true;
        }
        /// <summary>
        /// Items are serialized without scope, and items T refuses are left out, so the array can
        /// be shorter than Items.
        /// </summary>
        protected JToken SerializeItems(MxEnum<ItemSchema, Item> o)
        {
            var jarr = new JArray();
            foreach (var item in o.Items)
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
