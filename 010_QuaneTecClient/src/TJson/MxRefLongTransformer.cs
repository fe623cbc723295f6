/*
 * Converts MxRefLong references, a 64-bit key plus optional display text, between object form and
 * JSON. Deserialize and Serialize cast the generic MxObject, building one from the schema if
 * needed, and pass it to TransformJson or TransformValue. JSON may be a bare integer (the key), a
 * bare string (the display text), or an object mixing Key, Value and DisplayValue. Output is the
 * bare key or an object of the scope's fields.
 */
using System;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
public class MxRefLongTransformer : MxValueTransformer
{
    public global::QuaneTec.Client.Object.MxRefLongSchema Schema { get; protected set; }

    public MxRefLongTransformer(global::QuaneTec.Client.Object.MxRefLongSchema sch)
    {
        Schema = sch;
    }

    public override bool Deserialize(string code, JToken from, ref global::QuaneTec.Client.Object.MxObject to)
    {
        global::QuaneTec.Client.Object.MxRefLong t = null;
        if (to != null)
        {
            t = to as global::QuaneTec.Client.Object.MxRefLong;
            if (t == null)
                throw new MxException("ERROR: invalid cast MxRefLongTransformer::Deserialize");
        }
        else
            to = t = (global::QuaneTec.Client.Object.MxRefLong)Schema.CreateObject();
        return TransformJson(code, from, ref t);
    }

    public override bool Serialize(Scope scope, global::QuaneTec.Client.Object.MxObject from, ref JToken to)
    {
        global::QuaneTec.Client.Object.MxRefLong f = from as global::QuaneTec.Client.Object.MxRefLong;
        if (f == null)
            throw new MxException("ERROR: invalid cast MxRefLongTransformer::Serialize");
        return TransformValue(scope, f, ref to);
    }

    public bool TransformJson(string code, JToken from, ref global::QuaneTec.Client.Object.MxRefLong to)
    {
        bool ok = true;
        Int64? v = null;
        string result = null;

        if (!Json.IsNull(from))
        {
            if (from.Type == JTokenType.Object)
            {
                foreach (var t in (JObject)from)
                {
                    // The meaning of Value depends on its type: an integer Value sets the key, and
                    // any other token sets the display text. Properties are read in order, so a
                    // later Key or DisplayValue overwrites an earlier Value;
                    // {"Value":"Five","Key":5} gives key 5 with display text Five.
                    if (MX.CaselessSysEqual("Value", t.Key))
                    {
                        if (t.Value.Type == JTokenType.Integer)
                            v = Json.ToInt64(t.Value);
                        else
                            result = Json.ToString(t.Value);
                    }
                    else if (MX.CaselessSysEqual("DisplayValue", t.Key))
                    {
                        result = Json.ToString(t.Value);
                    }
                    else if (MX.CaselessSysEqual("Key", t.Key))
                    {
                        v = Json.ToInt64(t.Value);
                    }
                }
            }
            else if (from.Type == JTokenType.Integer)
            {
                // A bare integer is the key when the code is absent, Value or Key; other codes
                // reject it.
                if (code == null ||
                    MX.CaselessSysEqual("Value", code) ||
                    MX.CaselessSysEqual("Key", code))
                {
                    v = Json.ToInt64(from);
                }
                else
                {
                    ok = false;
                }
            }
            else if (from.Type == JTokenType.String)
            {
                // A bare string is the display text when the code is DisplayValue or Value; other
                // codes reject it.
                if (MX.CaselessSysEqual("DisplayValue", code) ||
                    MX.CaselessSysEqual("Value", code))
                {
                    result = Json.ToString(from);
                }
                else
                {
                    ok = false;
                }
            }
            else
                ok = false;
        }

        if (!ok)
            return false;

        // Clearing first means a field absent from the input ends up reset rather than keeping its
        // old value.
        to.Clear();
        if (v.HasValue)
            to.Value = v.Value;
        if (result != null)
            to.DisplayValue = result;
        return true;
    }

    public bool TransformValue(Scope scope, global::QuaneTec.Client.Object.MxRefLong from, ref JToken to)
    {
        bool ok = true;
        if (from.HasValue)
        {
            if (Scope.IsValid(scope))
            {
                JObject o = new JObject();
                foreach (string s in scope.GetScope())
                {
                    // Value and Key are aliases on output too: a scope naming both writes the same
                    // number under each name.
                    if (MX.CaselessSysEqual(s, "Value") ||
                        MX.CaselessSysEqual(s, "Key"))
                        o.Add(s, Json.Int64To(from.Value));
                    else if (MX.CaselessSysEqual(s, "DisplayValue"))
                        o.Add(s, Json.ToString(from.DisplayValue));
                }
                to = o;
            }
            else
            {
                to = Json.Int64To(from.Value);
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
