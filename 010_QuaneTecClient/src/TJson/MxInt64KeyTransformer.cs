/*
 * Converts between JSON tokens and an MxInt64Key, which pairs a string value with a 64-bit ID.
 * Deserialize validates or creates the target. TransformJson reads an object with "Value"/"ID"
 * keys, a bare string or a bare integer, clears the key, and fills it either by parsing the string
 * or by assigning the ID. Serialize validates the type and calls TransformValue. TransformValue
 * emits a JObject restricted to the scope's codes, or the bare string value, or null when the key
 * is empty.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Transport;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson
{
    public class MxInt64KeyTransformer : MxValueTransformer
    {
        public new MxInt64KeySchema Schema { get; protected set; }

        /// <summary>
        /// The schema is only used to create a key when Deserialize is given a null target; passing
        /// null restricts this transformer to filling existing keys.
        /// </summary>
        public MxInt64KeyTransformer(MxInt64KeySchema sch)
        {
            Schema = sch;
        }

        /// <summary>
        /// Throws MxException when `to` is not an MxInt64Key. A null `to` is replaced, through the
        /// ref, by a key made from Schema.
        /// </summary>
        public override bool Deserialize(string code, JToken from, ref MxObject to)
        {
            MxInt64Key o;
            if (to != null)
            {
                o = to as MxInt64Key;
                if (o == null)
                {
                    throw new MxException("ERROR: invalid cast MxInt64KeyTransformer::Deserialize");
                }
            }
            else
            {
                o = Schema.CreateObject() as MxInt64Key;
                to = o;
            }
            return TransformJson(code, from, ref o);
        }

        public override bool Serialize(Scope scope, MxObject from, ref JToken to)
        {
            var o = from as MxInt64Key;
            if (o == null)
            {
                throw new MxException("ERROR: invalid cast MxInt64KeyTransformer::Serialize");
            }
            return TransformValue(scope, o, ref to);
        }

        /// <summary>
        /// Property names are matched without regard to case, and unrecognised object keys are
        /// skipped. Example: {"ID":9000000000} under no code leaves strval null and intval
        /// 9000000000, so the key is filled by Assign. Adding "Value":"x" would make TryParse("x")
        /// decide instead.
        /// </summary>
        public bool TransformJson(string code, JToken from, ref MxInt64Key to)
        {
            var ok = true;

            var strval = (string)null;
            // The ID is read into a long?, so incoming IDs keep their full 64-bit range.
            long? intval = null;

            // When Json.IsNull holds for the token, nothing is read, and the clear below empties
            // the key with a true result.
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
                            // The ID is read through the Newtonsoft explicit conversion to long?,
                            // not Json.ToInteger; a JSON null here yields null, and the ID is then
                            // not assigned.
                            intval = (long?)keyVal.Value;
                        }
                    }
                }
                else if (from.Type == JTokenType.String)
                {
                    // A bare string is read as the value under a null code or "Value"; any other
                    // code fails.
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
                    // A bare integer needs code "ID"; under a null code it is rejected, although a
                    // bare string is not.
                    if (MX.CaselessSysEqual("ID", code))
                    {
                        intval = (long?)from;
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
            // On rejection, the key keeps what it held before the call.
            if (!ok)
            {
                return false;
            }
            // Clear runs before filling, so a partial token never mixes with earlier contents.
            to.Clear();
            if (strval != null)
            {
                ok = to.TryParse(strval);
            }
            else if (intval.HasValue)
            {
                // Reached only when no string was read; the string form takes precedence over the
                // ID.
                ok = to.Assign(intval.Value);
            }
            return ok;
        }

        /// <summary>
        /// An empty key gives a null token. A valid scope gives a JObject whose keys keep the
        /// scope's spelling and include only "Value" and "ID" entries. Without a scope, the result
        /// is the bare string. The return value is always true.
        /// </summary>
        public bool TransformValue(Scope scope, MxInt64Key from, ref JToken to)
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
                            jobj.Add(code, Json.Int64To(from.Id));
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
