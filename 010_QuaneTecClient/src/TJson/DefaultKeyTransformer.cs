/*
 * Converts an MxEntityKey to and from JSON, accepting either a bare string or an object with
 * Value, EntityType, Id, Number and Uid properties. TransformJson collects whichever properties it
 * finds and then fills the key from the most specific one present. TransformValue writes either an
 * object holding the fields named in a scope or just the key's Value string. Both report their
 * outcome through the bool result and the ref argument.
 */
using System;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
public class DefaultKeyTransformer : MxEntityKeyTransformer
{
    /// <summary>
    /// Set to null by the constructor; TransformJson reads and writes its own local variable of the
    /// same name, not this field.
    /// </summary>
    protected string uid;

    public DefaultKeyTransformer(global::QuaneTec.Client.Object.MxEntityKeySchema sch = null) : base(sch)
    {
        uid = null;
    }

    public override bool TransformJson(string code, JToken from, ref global::QuaneTec.Client.Object.MxEntityKey to)
    {
        bool ok = true;
        string value = null;
        string id = null;
        int? number = null;
        string uid = null;
        if (!Json.IsNull(from))
        {
            if (from.Type == JTokenType.Object)
            {
                foreach (var v in (JObject)from)
                {
                    // Property names match without regard to case, so "value" and "VALUE" both
                    // land here. Any name outside the five recognised ones throws
                    // NotImplementedException rather than returning false.
                    if (MX.CaselessSysEqual(v.Key, "Value"))
                    {
                        value = v.Value.ToObject<string>();
                    }
                    else if (MX.CaselessSysEqual(v.Key, "EntityType"))
                    {
                        v.Value.ToObject<int>();
                    }
                    else if (MX.CaselessSysEqual(v.Key, "Id"))
                    {
                        id = v.Value.ToObject<string>();
                    }
                    else if (MX.CaselessSysEqual(v.Key, "Number"))
                    {
                        number = v.Value.ToObject<int>();
                    }
                    else if (MX.CaselessSysEqual(v.Key, "Uid"))
                    {
                        uid = v.Value.ToObject<string>();
                    }
                    else
                        throw new NotImplementedException(String.Format("ERROR: invalid property of EntityKey: {0}", v.Key));
                }
            }
            else if (from.Type == JTokenType.String)
            {
                // A bare string is taken as the Value when no field code is given or the code is
                // Value, and as a Uid when the code is Uid. Any other code makes the call return
                // false without touching the key.
                if (code == null || MX.CaselessSysEqual("Value", code))
                    value = Json.ToString(from);
                else if (code == null || MX.CaselessSysEqual("Uid", code))
                    uid = Json.ToString(from);
                else
                    ok = false;
            }
            else
                ok = false;
        }

        // Order of precedence: a Value string wins, then a Uid (assigned with number 0), then an
        // Id plus Number pair. For example, {"Id":"A","Number":3} calls Assign("A", 3). An Id
        // without a Number, or null JSON, clears the key.
        if (ok)
        {
            if (value != null)
                ok = to.TryParse(value);
                else if (uid != null)
                     ok = to.Assign(uid, 0);
            else if (id != null && number.HasValue)
                ok = to.Assign(id, number.Value);
            else
                to.Clear();
        }

        return ok;
    }

    public override bool TransformValue(Scope scope, global::QuaneTec.Client.Object.MxEntityKey from, ref JToken to)
    {
        bool ok = true;
        // A key without a value serialises to null, and the method returns true on every path.
        if (from.HasValue)
        {
            if (Scope.IsValid(scope))
            {
                JObject o = new JObject();
                // Only names listed in the scope are written, in scope order, and unrecognised
                // names are skipped. A scope of Value and Number therefore yields an object with
                // exactly those two properties.
                foreach (string s in scope.GetScope())
                {
                    if (MX.CaselessSysEqual(s, "Value"))
                        o.Add(s, Json.StringTo(from.Value));
                    else if (MX.CaselessSysEqual(s, "EntityType"))
                        o.Add(s, Json.IntegerTo((int)(from.EntityType)));
                    else if (MX.CaselessSysEqual(s, "ID"))
                        o.Add(s, Json.StringTo(from.Id));
                    else if (MX.CaselessSysEqual(s, "Number"))
                        o.Add(s, Json.IntegerTo(from.Number));
                    else if (MX.CaselessSysEqual(s, "Uid"))
                        o.Add(s, Json.StringTo(from.GetDefaultEntryUid()));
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
