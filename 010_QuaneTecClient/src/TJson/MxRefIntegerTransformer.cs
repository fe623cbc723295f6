/*
 * Converts an MxRefInteger field between Newtonsoft JSON tokens and the object. Deserialize checks
 * the target's type or creates one from the schema, then hands it to TransformJson. TransformJson
 * accepts an object with Value, Key or DisplayValue properties, or a bare integer or string whose
 * meaning the field code picks, and rejects other shapes before anything changes. Serialize casts
 * and calls TransformValue, which writes the parts the scope asks for as an object, or else the
 * bare integer key, or a null token when there is no value.
 */
using System;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
/// <summary>
/// Converts an MxRefInteger made of a 32-bit key and an optional display text. It mirrors
/// MxRefLongTransformer.
/// </summary>
public class MxRefIntegerTransformer : MxValueTransformer
{
    public global::QuaneTec.Client.Object.MxRefIntegerSchema Schema { get; protected set; }

    public MxRefIntegerTransformer(global::QuaneTec.Client.Object.MxRefIntegerSchema sch)
    {
        Schema = sch;
    }

    /// <summary>
    /// A null target is replaced by a new object from the schema, and the caller sees it through
    /// the ref parameter.
    /// </summary>
    public override bool Deserialize(string code, JToken from, ref global::QuaneTec.Client.Object.MxObject to)
    {
        global::QuaneTec.Client.Object.MxRefInteger t = null;
        if (to != null)
        {
            t = to as global::QuaneTec.Client.Object.MxRefInteger;
            // A target of another type throws instead of returning false.
            if (t == null)
                throw new MxException("ERROR: invalid cast MxRefIntegerTransformer::Deserialize");
        }
        else
            to = t = (global::QuaneTec.Client.Object.MxRefInteger)Schema.CreateObject();
        return TransformJson(code, from, ref t);
    }

    public override bool Serialize(Scope scope, global::QuaneTec.Client.Object.MxObject from, ref JToken to)
    {
        global::QuaneTec.Client.Object.MxRefInteger f = from as global::QuaneTec.Client.Object.MxRefInteger;
        if (f == null)
            throw new MxException("ERROR: invalid cast MxRefIntegerTransformer::Serialize");
        return TransformValue(scope, f, ref to);
    }

    public bool TransformJson(string code, JToken from, ref global::QuaneTec.Client.Object.MxRefInteger to)
    {
        bool ok = true;
        // These collect the parsed parts; null means the part was not seen, so nothing is assigned
        // for it later.
        Int32? v = null;
        string result = null;

        if (!Json.IsNull(from))
        {
            if (from.Type == JTokenType.Object)
            {
                // Properties are read in order, so a later one overwrites an earlier one:
                // {"Key":5,"Value":7} yields key 7. Unknown property names are skipped, not
                // rejected.
                foreach (var t in (JObject)from)
                {
                    if (MX.CaselessSysEqual("Value", t.Key))
                    {
                        // An integer Value sets the key, and any other token type sets the display
                        // text instead.
                        if (t.Value.Type == JTokenType.Integer)
                            v = Json.ToInteger(t.Value);
                        else
                            result = Json.ToString(t.Value);
                    }
                    else if (MX.CaselessSysEqual("DisplayValue", t.Key))
                    {
                        // DisplayValue and a non-integer Value both fill the same text, so
                        // whichever comes last wins.
                        result = Json.ToString(t.Value);
                    }
                    else if (MX.CaselessSysEqual("Key", t.Key))
                    {
                        // "Key" is always read as an integer, whatever its token type.
                        v = Json.ToInteger(t.Value);
                    }
                }
            }
            else if (from.Type == JTokenType.Integer)
            {
                // A null code accepts a bare integer as the key but rejects a bare string below.
                if (code == null ||
                    MX.CaselessSysEqual("Value", code) ||
                    MX.CaselessSysEqual("Key", code))
                {
                    v = Json.ToInteger(from);
                }
                else
                {
                    ok = false;
                }
            }
            else if (from.Type == JTokenType.String)
            {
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

        // A rejected shape returns here, before Clear, so the old value is kept.
        if (!ok)
            return false;

        // Key and display text are applied separately after clearing, so input holding only
        // display text leaves no key.
        to.Clear();
        if (v.HasValue)
            to.Value = v.Value;
        if (result != null)
            to.DisplayValue = result;
        // Every accepted shape, a JSON null included, reports success.
        return true;
    }

    public bool TransformValue(Scope scope, global::QuaneTec.Client.Object.MxRefInteger from, ref JToken to)
    {
        bool ok = true;
        if (from.HasValue)
        {
            // Only the scope names Value, Key and DisplayValue produce properties, under the names
            // as the scope spells them. For a scope of Key and DisplayValue the result is
            // {"Key":5,"DisplayValue":"text"}, and a scope with none of these names gives an empty
            // object.
            if (Scope.IsValid(scope))
            {
                JObject o = new JObject();
                foreach (string s in scope.GetScope())
                {
                    if (MX.CaselessSysEqual(s, "Value") ||
                        MX.CaselessSysEqual(s, "Key"))
                        o.Add(s, Json.IntegerTo(from.Value));
                    else if (MX.CaselessSysEqual(s, "DisplayValue"))
                        o.Add(s, Json.ToString(from.DisplayValue));
                }
                to = o;
            }
            else
            {
                // Without a scope only the integer key is written.
                to = Json.IntegerTo(from.Value);
            }
        }
        else
        {
            // A field with no value yields a C# null token, not a JSON null; the caller decides
            // how to write it.
            to = null;
        }
        return ok;
    }
}
}
