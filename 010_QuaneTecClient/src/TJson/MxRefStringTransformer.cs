/*
 * Converts MxRefString references, a string key plus display text, between object form and JSON.
 * Deserialize and Serialize verify the runtime type of the MxObject, creating one from the schema
 * when none is passed, and pass it to TransformJson or TransformValue. Input is a bare string or
 * an object with Key, Value and DisplayValue properties. Output is the bare key string or an
 * object limited to the scope's fields.
 */
using System;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
public class MxRefStringTransformer : MxValueTransformer
{
    public global::QuaneTec.Client.Object.MxRefStringSchema Schema { get; protected set; }

    public MxRefStringTransformer(global::QuaneTec.Client.Object.MxRefStringSchema sch)
    {
        Schema = sch;
    }

    public override bool Deserialize(string code, JToken from, ref global::QuaneTec.Client.Object.MxObject to)
    {
        global::QuaneTec.Client.Object.MxRefString t = null;
        if (to != null)
        {
            t = to as global::QuaneTec.Client.Object.MxRefString;
            if (t == null)
                throw new MxException("ERROR: invalid cast MxRefStringTransformer::Deserialize");
        }
        else
            to = t = (global::QuaneTec.Client.Object.MxRefString)Schema.CreateObject();
        return TransformJson(code, from, ref t);
    }

    public override bool Serialize(Scope scope, global::QuaneTec.Client.Object.MxObject from, ref JToken to)
    {
        global::QuaneTec.Client.Object.MxRefString f = from as global::QuaneTec.Client.Object.MxRefString;
        if (f == null)
            throw new MxException("ERROR: invalid cast MxRefStringTransformer::Serialize");
        return TransformValue(scope, f, ref to);
    }

    public bool TransformJson(string code, JToken from, ref global::QuaneTec.Client.Object.MxRefString to)
    {
        bool ok = true;
        string id = null;
        string display = null;

        if (!Json.IsNull(from))
        {
            if (from.Type == JTokenType.Object)
            {
                foreach (var t in (JObject)from)
                {
                    // Key and Value both name the identifier; when both appear, the later one in
                    // the object wins. Other property names are skipped.
                    if (MX.CaselessSysEqual("Key", t.Key) ||
                        MX.CaselessSysEqual("Value", t.Key))
                    {
                        id = Json.ToString(t.Value);
                    }
                    else if (MX.CaselessSysEqual("DisplayValue", t.Key))
                    {
                        display = Json.ToString(t.Value);
                    }
                }
            }
            else if (from.Type == JTokenType.String)
            {
                // A bare string becomes the identifier when the code is absent, Key or Value, and
                // the display text when the code is DisplayValue. Any other code fails, and so do
                // non-string scalars such as numbers.
                if (code == null ||
                    MX.CaselessSysEqual("Key", code) ||
                    MX.CaselessSysEqual("Value", code))
                {
                    id = Json.ToString(from);
                }
                else if (MX.CaselessSysEqual("DisplayValue", code))
                {
                    display = Json.ToString(from);
                }
                else
                {
                    ok = false;
                }
            }
            else
                ok = false;
        }

        // Rejected input returns before Clear, so only in that case does the target keep its
        // previous contents.
        if (!ok)
            return false;

        to.Clear();
        if (id != null)
            to.Value = id;
        if (display != null)
            to.DisplayValue = display;
        return true;
    }

    public bool TransformValue(Scope scope, global::QuaneTec.Client.Object.MxRefString from, ref JToken to)
    {
        bool ok = true;
        if (from.HasValue)
        {
            if (Scope.IsValid(scope))
            {
                JObject o = new JObject();
                foreach (string s in scope.GetScope())
                {
                    // On output both aliases carry the same key string.
                    if (MX.CaselessSysEqual(s, "Key") ||
                        MX.CaselessSysEqual(s, "Value"))
                        o.Add(s, Json.StringTo(from.Value));
                    else if (MX.CaselessSysEqual(s, "DisplayValue"))
                        o.Add(s, Json.ToString(from.DisplayValue));
                }
                to = o;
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
