/*
 * Maps an EmailAddress to and from JSON. Deserialize and Serialize are the type-checked entry
 * points: they cast the generic MxObject, creating a new one from the schema when none is
 * supplied, and pass it to TransformJson or TransformValue. Input may be a bare string, parsed as
 * a full address value, or an object with Address, DisplayName and Value properties. Output is
 * either the Value string or an object limited to the scope's fields.
 */
using System;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
public class EmailAddressTransformer : MxValueTransformer
{
    public global::QuaneTec.Client.Object.EmailAddressSchema Schema { get; protected set; }

    public EmailAddressTransformer(global::QuaneTec.Client.Object.EmailAddressSchema sch)
    {
        Schema = sch;
    }

    public override bool Deserialize(string fcode, JToken from, ref global::QuaneTec.Client.Object.MxObject to)
    {
        global::QuaneTec.Client.Object.EmailAddress t = null;
        // A null target is replaced by a fresh object from the schema and returned through the ref
        // parameter; a target of another type throws MxException.
        if (to == null)
            to = t = (global::QuaneTec.Client.Object.EmailAddress)Schema.CreateObject();
        else
        {
            t = to as global::QuaneTec.Client.Object.EmailAddress;
            if (t == null)
                throw new MxException("ERROR: invalid cast EmailAddressTransformer::Deserialize");
        }
        return TransformJson(fcode, from, ref t);
    }

    public override bool Serialize(Scope scope, global::QuaneTec.Client.Object.MxObject from, ref JToken to)
    {
        global::QuaneTec.Client.Object.EmailAddress f = from as global::QuaneTec.Client.Object.EmailAddress;
        if (f == null)
        {
            throw new MxException("ERROR: invalid cast EmailAddressTransformer::Serialize");
        }
        return TransformValue(scope, f, ref to);
    }

    public bool TransformJson(string code, JToken from, ref global::QuaneTec.Client.Object.EmailAddress to)
    {
        bool ok = true;
        string address = null;
        string display = null;
        string value = null;

        if (!Json.IsNull(from))
        {
            if (from.Type == JTokenType.Object)
            {
                // Property names that are not recognised are ignored rather than rejected, and a
                // repeated name keeps its last value.
                foreach (var v in (JObject)from)
                {
                    if (MX.CaselessSysEqual("Address", v.Key))
                        address = Json.ToString(v.Value);
                    else if (MX.CaselessSysEqual("DisplayName", v.Key))
                        display = Json.ToString(v.Value);
                    if (MX.CaselessSysEqual("Value", v.Key))
                        value = Json.ToString(v.Value);
                }
            }
            else if (from.Type == JTokenType.String)
            {
                if (code == null || MX.CaselessSysEqual("Value", code))
                    value = Json.ToString(from);
                else
                    ok = false;
            }
            else
                ok = false;
        }

        // When the token is rejected the target is left untouched. It is cleared only after this
        // check, so null JSON yields an empty address.
        if (!ok)
            return false;

        to.Clear();

        // A non-empty Value takes priority and is parsed whole, discarding any Address or
        // DisplayName in the same object. Otherwise the two parts are copied one by one, as with
        // {"Address":"a@b","DisplayName":"A"}.
        if (String.IsNullOrEmpty(value))
        {
            if (address != null)
                to.Address = address;
            if (display != null)
                to.DisplayName = display;
        }
        else
        {
            ok = to.ParseValue(value);
        }

        return ok;
    }

    public bool TransformValue(Scope scope, global::QuaneTec.Client.Object.EmailAddress from, ref JToken to)
    {
        bool ok = true;
        if (from.HasValue)
        {
            if (Scope.IsValid(scope))
            {
                JObject o = new JObject();
                // Fields are emitted only for the scope names Address, DisplayName and Value, in
                // scope order; other names add nothing.
                foreach (string s in scope.GetScope())
                {
                    if (MX.CaselessSysEqual(s, "Address"))
                        o.Add(s, Json.StringTo(from.Address));
                    else if (MX.CaselessSysEqual(s, "DisplayName"))
                        o.Add(s, Json.StringTo(from.DisplayName));
                    else if (MX.CaselessSysEqual(s, "Value"))
                        o.Add(s, Json.StringTo(from.Value));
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
