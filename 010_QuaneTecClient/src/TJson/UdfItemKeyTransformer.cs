/*
 * Converts UdfItemKey values between object form and JSON; a key can be given as a parseable Value
 * string or as an integer ID. Deserialize and Serialize cast the generic MxObject, creating one
 * from the MxKeySchema when none is supplied, and pass it to TransformJson or TransformValue.
 * Output is either the Value string or an object with the scope's Value and ID fields.
 */
using System;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
public class UdfItemKeyTransformer : MxValueTransformer
{
    public global::QuaneTec.Client.Object.MxKeySchema Schema { get; protected set; }

    public UdfItemKeyTransformer(global::QuaneTec.Client.Object.MxKeySchema sch)
    {
        Schema = sch;
    }

    public override bool Deserialize(string code, JToken from, ref global::QuaneTec.Client.Object.MxObject to)
    {
        global::QuaneTec.Client.Object.UdfItemKey t = null;
        if (to != null)
        {
            t = to as global::QuaneTec.Client.Object.UdfItemKey;
            if (t == null)
                throw new MxException("ERROR: invalid cast UdfItemKeyTransformer::Deserialize");
        }
        else
            to = t = (global::QuaneTec.Client.Object.UdfItemKey)Schema.CreateObject();
        return TransformJson(code, from, ref t);
    }

    public override bool Serialize(Scope scope, global::QuaneTec.Client.Object.MxObject from, ref JToken to)
    {
        global::QuaneTec.Client.Object.UdfItemKey f = from as global::QuaneTec.Client.Object.UdfItemKey;
        if (f == null)
            throw new MxException("ERROR: invalid cast UdfItemKeyTransformer::Serialize");
        return TransformValue(scope, f, ref to);
    }

    public bool TransformJson(string code, JToken from, ref global::QuaneTec.Client.Object.UdfItemKey to)
    {
        bool ok = true;
        string value = null;
        int? id = null;
        if (!Json.IsNull(from))
        {
            if (from.Type == JTokenType.Object)
            {
                // Names match case-insensitively, and unknown properties are ignored.
                foreach (var v in (JObject)from)
                {
                    if (MX.CaselessSysEqual("Value", v.Key))
                        value = Json.ToString(v.Value);
                    else if (MX.CaselessSysEqual("ID", v.Key))
                        id = Json.ToInteger(v.Value);
                }
            }
            else if (from.Type == JTokenType.String)
            {
                if (code == null || MX.CaselessSysEqual("Value", code))
                    value = Json.ToString(from);
                else
                    ok = false;
            }
            else if (from.Type == JTokenType.Integer)
            {
                // A bare integer is accepted only when the code names ID. For example, code "id"
                // with 42 leads to Assign(42), while a code of Value rejects the integer.
                if (MX.CaselessSysEqual("ID", code))
                    id = Json.ToInteger(from);
                else
                    ok = false;
            }
            else
                ok = false;
        }

        if (!ok)
            return false;

        to.Clear();
        // A Value string wins over an ID when both are present. With neither, the key stays
        // cleared and the call returns true.
        if (value != null)
        {
            ok = to.TryParse(value);
        }
        else if (id.HasValue)
        {
            ok = to.Assign(id.Value);
        }

        return ok;
    }

    public bool TransformValue(Scope scope, global::QuaneTec.Client.Object.UdfItemKey from, ref JToken to)
    {
        bool ok = true;
        if (from.HasValue)
        {
            // Without a valid scope only the Value string is written; the ID appears only when the
            // scope names it.
            if (Scope.IsValid(scope))
            {
                JObject o = new JObject();
                foreach (string s in scope.GetScope())
                {
                    if (MX.CaselessSysEqual(s, "Value"))
                        o.Add(s, Json.StringTo(from.Value));
                    else if (MX.CaselessSysEqual(s, "ID"))
                        o.Add(s, Json.Int32To(from.Id));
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

}// namespace TJson
