/*
 * Converts MxEntityInt32Key values between object form and JSON. Deserialize and Serialize check
 * the runtime type of the MxObject, creating a target from the schema when none is passed, then
 * call TransformJson or TransformValue. Accepted input is a bare string parsed as the whole key,
 * or an object with Value, RecordId, Id and Number properties. Output is either the Value string
 * or an object holding the scope's fields.
 */
using System;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
public class MxEntityInt32KeyTransformer : MxValueTransformer
{
    public global::QuaneTec.Client.Object.MxEntityInt32KeySchema Schema { get; protected set; }

    public MxEntityInt32KeyTransformer(global::QuaneTec.Client.Object.MxEntityInt32KeySchema sch)
    {
        Schema = sch;
    }

    public override bool Deserialize(string code, JToken from, ref global::QuaneTec.Client.Object.MxObject to)
    {
        global::QuaneTec.Client.Object.MxEntityInt32Key t = null;
        // An existing target of the wrong type throws MxException instead of being replaced.
        if (to != null)
        {
            t = to as global::QuaneTec.Client.Object.MxEntityInt32Key;
            if (t == null)
                throw new MxException("ERROR: invalid cast MxEntityInt32KeyTransformer::Deserialize");
        }
        else
            to = t = (global::QuaneTec.Client.Object.MxEntityInt32Key)Schema.CreateObject();
        return TransformJson(code, from, ref t);
    }

    public override bool Serialize(Scope scope, global::QuaneTec.Client.Object.MxObject from, ref JToken to)
    {
        global::QuaneTec.Client.Object.MxEntityInt32Key f = from as global::QuaneTec.Client.Object.MxEntityInt32Key;
        if (f == null)
            throw new MxException("ERROR: invalid cast MxEntityInt32KeyTransformer::Serialize");
        return TransformValue(scope, f, ref to);
    }

    public bool TransformJson(string code, JToken from, ref global::QuaneTec.Client.Object.MxEntityInt32Key to)
    {
        bool ok = true;
        string value = null;
        string id = null;
        int? recordid = null;
        int? number = null;
        if (!Json.IsNull(from))
        {
            if (from.Type == JTokenType.Object)
            {
                // Names match case-insensitively; any name other than the four listed throws
                // NotImplementedException.
                foreach (var v in (JObject)from)
                {
                    if (MX.CaselessSysEqual(v.Key, "Value"))
                    {
                        value = v.Value.ToObject<string>();
                    }
                    else if (MX.CaselessSysEqual(v.Key, "RecordId"))
                    {
                        recordid = v.Value.ToObject<int>();
                    }
                    else if (MX.CaselessSysEqual(v.Key, "Id"))
                    {
                        id = v.Value.ToObject<string>();
                    }
                    else if (MX.CaselessSysEqual(v.Key, "Number"))
                    {
                        number = v.Value.ToObject<int>();
                    }
                    else
                        throw new NotImplementedException(String.Format("ERROR: invalid property of EntityKey: {0}", v.Key));
                }
            }
            else if (from.Type == JTokenType.String)
            {
                // A bare string is accepted only when the code is absent or is Value. Other codes
                // return false before the key is cleared.
                if (code == null || MX.CaselessSysEqual("Value", code))
                    value = Json.ToString(from);
                else
                    ok = false;
            }
            else
                ok = false;
        }

        if (!ok)
            return false;

        // The key is cleared before assignment, so null JSON, or an object missing the needed
        // parts, leaves it empty while still returning true.
        to.Clear();
        if (value != null)
        {
            // Unlike the other failure paths, a Value that does not parse raises
            // InvalidOperationException instead of returning false.
            if (!to.TryParse(value))
                throw new InvalidOperationException();
        }
        else
        {
            // The parts are used only together. {"Id":"X","Number":2,"RecordId":7} calls
            // Assign("X", 2, 7), while the same object without RecordId leaves the key cleared.
            if (recordid.HasValue &&
                id != null &&
                number.HasValue)
            {
                to.Assign(id, number.Value, recordid.Value);
            }
        }

        return ok;
    }

    public bool TransformValue(Scope scope, global::QuaneTec.Client.Object.MxEntityInt32Key from, ref JToken to)
    {
        bool ok = true;
        // A key with no value serialises to null; otherwise the output depends on whether a usable
        // scope was passed.
        if (from.HasValue)
        {
            if (Scope.IsValid(scope))
            {
                JObject o = new JObject();
                foreach (string s in scope.GetScope())
                {
                    if (MX.CaselessSysEqual(s, "Value"))
                        o.Add(s, Json.StringTo(from.Value));
                    else if (MX.CaselessSysEqual(s, "RecordId"))
                        o.Add(s, Json.IntegerTo(from.RecordId));
                    else if (MX.CaselessSysEqual(s, "ID"))
                        o.Add(s, Json.StringTo(from.Id));
                    else if (MX.CaselessSysEqual(s, "Number"))
                        o.Add(s, Json.IntegerTo(from.Number));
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

}//namespace TJson
