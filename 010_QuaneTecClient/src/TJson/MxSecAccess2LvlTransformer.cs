/*
 * Converts a two-level security access value, made of a Write list, a Read list and a display
 * text, to and from JSON. Each list is handled by its own MxSecAccessTransformer, which needs an
 * existing object to fill. Reading therefore fills two scratch MxSecAccess objects, then clears
 * the target and copies their entries into it. Writing emits Write, Read and DisplayValue as a
 * scope selects them; without a scope it writes both lists when they hold values.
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
    public class MxSecAccess2LvlTransformer : MxValueTransformer
    {
        public MxSecAccess2LvlSchema Schema { get; protected set; }
        private MxSecAccessTransformer WriteT;
        private MxSecAccessTransformer ReadT;

        public MxSecAccess2LvlTransformer(MxSecAccess2LvlSchema sch)
        {
            Schema = sch;
            WriteT = new MxSecAccessTransformer();
            ReadT = new MxSecAccessTransformer();
        }
        /// <summary>
        /// Throws MxException for a wrong object type. When to is null, a new value is created from
        /// the schema and passed back.
        /// </summary>
        public override bool Deserialize(string fcode, JToken from, ref MxObject to)
        {
            MxSecAccess2Lvl o;

            if (null != to)
            {
                if (null == (o = to as MxSecAccess2Lvl)) throw new MxException("ERROR: invalid cast MxSecAccess2LvlTransformer::Deserialize");
            }
            else
            {
                to = o = Schema.CreateObject() as MxSecAccess2Lvl;
            }
            return TransformJson(fcode, from, ref o);
        }
        public override bool Serialize(Scope scope, MxObject from, ref JToken to)
        {
            MxSecAccess2Lvl o;

            if (null == (o = from as MxSecAccess2Lvl)) throw new MxException("ERROR: invalid cast MxSecAccess2LvlTransformer::Serialize");
            return TransformValue(scope, o, ref to);
        }
        /// <summary>
        /// Because the scratch objects are filled first, a rejected token type leaves the target
        /// untouched. Example: {"Write": [k], "Read": []} clears the target and adds to Write the
        /// key the Write transformer reads from k. Read stays empty, and DisplayValue is not
        /// assigned.
        /// </summary>
        public bool TransformJson(string code, JToken from, ref MxSecAccess2Lvl to)
        {
            var r = true;
            // These are typed as MxObject because Deserialize takes ref MxObject. They must be
            // non-null, because MxSecAccessTransformer throws when given null.
            MxObject w = new MxSecAccess(), rd = new MxSecAccess();
            string displayValue = null;

            if (!Json.IsNull(from))
            {
                if (JTokenType.Object == from.Type)
                {
                    foreach (var e in (JObject)(object)from)
                    {
                        if (MX.CaselessSysEqual("Write", e.Key))
                        {
                            WriteT.Deserialize(null, e.Value, ref w);
                        }
                        else if (MX.CaselessSysEqual("Read", e.Key))
                        {
                            ReadT.Deserialize(null, e.Value, ref rd);
                        }
                        else if (MX.CaselessSysEqual("DisplayValue", e.Key))
                        {
                            displayValue = Json.ToString(e.Value);
                        }
                    }
                }
                else if (JTokenType.String == from.Type)
                {
                    // A bare string sets only the display text, and only when code is
                    // DisplayValue. Any other code leaves r true, so the target is still cleared.
                    if (MX.CaselessSysEqual("DisplayValue", code))
                    {
                        displayValue = Json.ToString(from);
                    }
                }
                else
                {
                    // Arrays, numbers and other token types return false before the target is
                    // cleared.
                    r = false;
                }
            }
            if (!r) return false;

            // This is reached for a JSON null too, so a null token leaves a cleared target with
            // nothing added.
            to.Clear();
            // Entries are copied one by one because the scratch objects are separate from the
            // target's own Write and Read lists.
            if (((MxSecAccess)w).HasValue)
            {
                foreach (MxUidKey el in (MxSecAccess)w)
                {
                    to.Write.Add(el);
                }
            }
            if (((MxSecAccess)rd).HasValue)
            {
                foreach (MxUidKey el in (MxSecAccess)rd)
                {
                    to.Read.Add(el);
                }
            }
            if (null != displayValue)
            {
                to.DisplayValue = displayValue;
            }
            return r;
        }
        /// <summary>
        /// A value without content becomes null. With a valid scope, Write and Read are written
        /// with their nested property scopes and DisplayValue as text, each under the scope's
        /// spelling. Without a scope, only lists that hold values are written and DisplayValue is
        /// left out, so the result is an empty object when neither list has values.
        /// </summary>
        public bool TransformValue(Scope scope, MxSecAccess2Lvl from, ref JToken to)
        {
            var res = true;

            if (from.HasValue)
            {
                var scopes = scope;
                var jo = new JObject();

                if (Scope.IsValid(scopes))
                {
                    foreach (var k in scopes.GetScope())
                    {
                        if (MX.CaselessSysEqual(k, "Write"))
                        {
                            JToken jt = null;

                            // The nested scope is looked up by the fixed name Write, while the
                            // output key keeps the spelling of k.
                            WriteT.Serialize(scopes.GetPropertyScope("Write"), from.Write, ref jt);
                            jo.Add(k, jt);
                        }
                        else if (MX.CaselessSysEqual(k, "Read"))
                        {
                            JToken jt = null;

                            ReadT.Serialize(scopes.GetPropertyScope("Read"), from.Read, ref jt);
                            jo.Add(k, jt);
                        }
                        else if (MX.CaselessSysEqual(k, "DisplayValue"))
                        {
                            jo.Add(k, Json.StringTo(from.DisplayValue));
                        }
                    }
                }
                else
                {
                    if (from.Write.HasValue)
                    {
                        JToken jt = null;
                        WriteT.Serialize(null, from.Write, ref jt);
                        jo.Add("Write", jt);
                    }
                    if (from.Read.HasValue)
                    {
                        JToken jt = null;
                        ReadT.Serialize(null, from.Read, ref jt);
                        jo.Add("Read", jt);
                    }                
                }
                to = jo;
            }
            else
            {
                to = null;
            }
            return res;
        }

    }
}
