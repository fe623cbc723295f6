/*
 * Converts MxAttribute values, which hold named entries, between JSON objects and objects.
 * Deserialize reuses or creates the target and calls TransformJson, which copies each member of a
 * JSON object into the attribute through SetValue, chosen by token type. Serialize calls
 * TransformValue, which writes every entry back as a JSON object member and ignores the scope.
 */
namespace QuaneTec.Client.TJson
{

using global::QuaneTec.Client.Object;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MxAttributeTransformer : MxValueTransformer 
{
    public MxAttributeTransformer()
    {
        
    }

    //## base METHODS

    public override bool Deserialize(string code, JToken from, ref MxObject to)
    {
        MxAttribute obj;

        if (to != null) {
            if ((obj = to as MxAttribute) == null) throw new MxException("ERROR: invalid cast MxAttributeTransformer::Deserialize");
        }
        else to = obj = new MxAttribute();
        
        return TransformJson(code, from, ref obj);
    }    

    public override bool Serialize(Scope scope, MxObject from, ref Newtonsoft.Json.Linq.JToken to)
    {
        var obj = from as MxAttribute;
        if (obj == null) throw new MxException("ERROR: invalid cast MxAttributeTransformer::Serialize");
        return TransformValue(scope, obj, ref to);
    }

    //## OTHERS
    public bool TransformJson(string code, JToken from, ref MxAttribute to)
    {
        var result = true;

        // A null token returns true without touching the target, and any token that is not an
        // object returns false.
        if (!Json.IsNull(from))
        {
            if (from.Type == JTokenType.Object) foreach (var kp in (JObject)from) {
                // Only string, integer, boolean, float and null members are copied; arrays, nested
                // objects and other token types are skipped without changing the result.
                if(kp.Value != null) {
                    if(kp.Value.Type == JTokenType.String) to.SetValue(kp.Key, Json.ToString(kp.Value));
                    else if(kp.Value.Type == JTokenType.Integer) to.SetValue(kp.Key, Json.ToInteger(kp.Value));
                    else if(kp.Value.Type == JTokenType.Boolean) to.SetValue(kp.Key, Json.ToBoolean(kp.Value));
                    else if(kp.Value.Type == JTokenType.Float) to.SetValue(kp.Key, Json.ToNumeric(kp.Value));
                    else if(kp.Value.Type == JTokenType.Null) to.SetValue(kp.Key, null);
                }
            }
            else result = false;
        }
        return result;
    }

    public bool TransformValue(Scope scope, MxAttribute from, ref JToken to)
    {
        var result = true;

        // An attribute without a value serializes as a null token rather than an empty object.
        if (from.HasValue) 
        {
            var obj = new JObject();
            foreach (var entry in from) {
                obj.Add(entry.Key, Json.ObjectTo<object>(entry.Value));
            }
            to = obj;
        }
        else to = null;
        return result;
    }
}
}
