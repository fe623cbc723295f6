/*
 * Converts between JSON tokens and an MxInt32Key, which carries a string value and an Int32 ID.
 * Deserialize checks or creates the target object and passes it to TransformJson. TransformJson
 * collects a string and/or an ID from the token, clears the key, and then fills it. Serialize
 * checks the type and passes the key to TransformValue. TransformValue writes either a JObject
 * with only the properties the scope asks for, or the bare string value.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Transport;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson
{
    public class MxInt32KeyTransformer : MxValueTransformer
    {
        public new MxInt32KeySchema Schema { get; protected set; }

        /// <summary>
        /// When no schema is given, Deserialize must get a non-null target, because creating a new
        /// key goes through Schema.CreateObject.
        /// </summary>
        public MxInt32KeyTransformer(MxInt32KeySchema sch = null)
        {
            Schema = sch;
        }

        /// <summary>
        /// Reuses `to` when it is an MxInt32Key and throws MxException for any other type. When
        /// `to` is null, a fresh key is created from Schema and handed back through the ref.
        /// </summary>
        public override bool Deserialize(string code, JToken from, ref MxObject to)
        {
            MxInt32Key o;
            if (to != null)
            {
                o = to as MxInt32Key;
                if (o == null)
                {
                    throw new MxException("ERROR: invalid cast MxInt32KeyTransformer::Deserialize");
                }
            }
            else
            {
                o = Schema.CreateObject() as MxInt32Key;
                to = o;
            }
            return TransformJson(code, from, ref o);
        }

        public override bool Serialize(Scope scope, MxObject from, ref JToken to)
        {
            var o = from as MxInt32Key;
            if (o == null)
            {
                throw new MxException("ERROR: invalid cast MxInt32KeyTransformer::Serialize");
            }
            return TransformValue(scope, o, ref to);
        }

        /// <summary>
        /// Accepts three token shapes: an object whose "Value"/"ID" keys are matched
        /// case-insensitively (other keys are ignored), a bare string, or a bare integer. The code
        /// names the property that a bare token stands for. Example: {"Value":"abc","ID":5} gives
        /// strval "abc" and intval 5. Because the string wins below, only TryParse("abc") decides
        /// the result.
        /// </summary>
        public bool TransformJson(string code, JToken from, ref MxInt32Key to)
        {
            var ok = true;

            var strval = (string)null;
            int? intval = null;

            // A null token skips parsing with ok still true, so the key is cleared below and true
            // is returned.
            if (!Json.IsNull(from))
            {
                if (from.Type == JTokenType.Object)
                {
                    var o = from as JObject;
                    foreach (var keyVal in o)
                    {
                        if (MX.CaselessSysEqual("Value", keyVal.Key))
                        {
                            strval = Json.ToString(keyVal.Value);
                        }
                        else if (MX.CaselessSysEqual("ID", keyVal.Key))
                        {
                            intval = Json.ToInteger(keyVal.Value);
                        }
                    }
                }
                else if (from.Type == JTokenType.String)
                {
                    // A bare string counts as the value when no code is given or the code is
                    // "Value". With code "ID", a string is rejected.
                    if (code == null || MX.CaselessSysEqual("Value", code))
                    {
                        strval = Json.ToString(from);
                    }
                    else
                    {
                        // unknown
                        ok = false;
                    }
                }
                else if (from.Type == JTokenType.Integer)
                {
                    // Unlike the string case, a bare integer is taken only under code "ID".
                    if (MX.CaselessSysEqual("ID", code))
                    {
                        intval = Json.ToInteger(from);
                    }
                    else
                    {
                        // unknown
                        ok = false;
                    }
                }
                else
                {
                    ok = false;
                }
            }
            // Returning before Clear leaves the target's earlier contents untouched for any
            // rejected shape.
            if (!ok)
            {
                return false;
            }
            // Clearing first means a null token, or an object with neither property, leaves the
            // key empty and returns true.
            to.Clear();
            // The string form takes precedence: an ID is assigned only when no "Value" string was
            // read.
            if (strval != null)
            {
                ok = to.TryParse(strval);
            }
            else if (intval.HasValue)
            {
                ok = to.Assign(intval.Value);
            }
            return ok;
        }

        /// <summary>
        /// An empty key serializes to a null token. With a valid scope, each property is named
        /// exactly as the scope spells it, and unknown codes are dropped. Example: scope
        /// "id","value" gives {"id":5,"value":"abc"}. The result is always true.
        /// </summary>
        public bool TransformValue(Scope scope, MxInt32Key from, ref JToken to)
        {
            var ok = true;
            if (from.HasValue)
            {
                if (Scope.IsValid(scope))
                {
                    var jobj = new JObject();
                    foreach (var code in scope.GetScope())
                    {
                        if (MX.CaselessSysEqual(code, "Value"))
                        {
                            jobj.Add(code, Json.StringTo(from.Value));
                        }
                        else if (MX.CaselessSysEqual(code, "ID"))
                        {
                            jobj.Add(code, Json.Int32To(from.Id));
                        }
                    }
                    to = jobj;
                }
                else
                {
                    to = Json.StringTo(from.Value);
                }
            }
            else
            {
                to = null;
            }
            return ok;
        }
    }
}
