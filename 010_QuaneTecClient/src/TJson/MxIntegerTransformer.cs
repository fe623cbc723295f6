/*
 * Converts between JSON tokens and an MxInteger that holds an int value and an optional display
 * string. Deserialize validates or creates the target and calls TransformJson. TransformJson
 * accepts an object with "Value"/"DisplayValue" keys or a single bare token, clears the target,
 * and sets whichever parts were found. Serialize validates the type and calls TransformValue.
 * TransformValue writes a scoped JObject, or the bare integer when no valid scope is given.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Transport;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson
{
    public class MxIntegerTransformer : MxValueTransformer
    {
        public new MxIntegerSchema Schema { get; protected set; }

        public MxIntegerTransformer(MxIntegerSchema sch)
        {
            Schema = sch;
        }

        /// <summary>
        /// A target of another type raises MxException; a null target is replaced through the ref
        /// with one created by Schema.
        /// </summary>
        public override bool Deserialize(string code, JToken from, ref MxObject to)
        {
            MxInteger o;
            if (to != null)
            {
                o = to as MxInteger;
                if (o == null)
                {
                    throw new MxException("ERROR: invalid cast MxIntegerTransformer::Deserialize");
                }
            }
            else
            {
                o = Schema.CreateObject() as MxInteger;
                to = o;
            }
            return TransformJson(code, from, ref o);
        }

        public override bool Serialize(Scope scope, MxObject from, ref JToken to)
        {
            var o = from as MxInteger;
            if (o == null)
            {
                throw new MxException("ERROR: invalid cast MxIntegerTransformer::Serialize");
            }
            return TransformValue(scope, o, ref to);
        }

        /// <summary>
        /// Unlike the key transformers, both parts are applied independently rather than one taking
        /// precedence. Example: {"Value":7,"DisplayValue":"seven"} sets Value 7 and DisplayValue
        /// "seven". {"DisplayValue":"seven"} alone leaves Value unset after the clear. Unlisted
        /// keys are ignored.
        /// </summary>
        public bool TransformJson(string code, JToken from, ref MxInteger to)
        {
            var ok = true;

            int? ival = null;
            var dval = (string)null;

            // A null token skips parsing, so the clear below empties the integer and true is
            // returned.
            if (!Json.IsNull(from))
            {
                if (from.Type == JTokenType.Object)
                {
                    var o = from as JObject;
                    foreach (var keyVal in o)
                    {
                        if (MX.CaselessSysEqual("Value", keyVal.Key))
                        {
                            ival = Json.ToInteger(keyVal.Value);
                        }
                        else if (MX.CaselessSysEqual("DisplayValue", keyVal.Key))
                        {
                            dval = Json.ToString(keyVal.Value);
                        }
                    }
                }
                else if (from.Type == JTokenType.Integer)
                {
                    // A bare integer is the value when the code is null or "Value"; under
                    // "DisplayValue" it fails.
                    if (code == null || MX.CaselessSysEqual("Value", code))
                    {
                        ival = Json.ToInteger(from);
                    }
                    else
                    {
                        // unknown
                        ok = false;
                    }
                }
                else if (from.Type == JTokenType.String)
                {
                    // A bare string is only accepted as the display text, under code
                    // "DisplayValue".
                    if (MX.CaselessSysEqual("DisplayValue", code))
                    {
                        dval = Json.ToString(from);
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
            // Rejected shapes return before Clear, so the target keeps its previous contents.
            if (!ok)
            {
                return false;
            }
            // Every accepted input ends in true. Any failure inside Json.ToInteger or
            // Json.ToString surfaces from those helpers, not through the return value.
            to.Clear();
            if (ival.HasValue)
            {
                to.Value = ival.Value;
            }
            if (dval != null)
            {
                to.DisplayValue = dval;
            }
            return true;
        }

        /// <summary>
        /// An integer without a value serializes to null. A valid scope produces a JObject keyed
        /// with the scope's own spelling of "Value" and "DisplayValue". Without one, only the
        /// integer is written, and the display text is dropped.
        /// </summary>
        public bool TransformValue(Scope scope, MxInteger from, ref JToken to)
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
                            jobj.Add(code, Json.IntegerTo(from.Value));
                        }
                        else if (MX.CaselessSysEqual(code, "DisplayValue"))
                        {
                            jobj.Add(code, Json.ToString(from.DisplayValue));
                        }
                    }
                    to = jobj;
                }
                else
                {
                    to = Json.IntegerTo(from.Value);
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
