/*
 * Converts AuditLogKey values between JSON tokens and objects. Deserialize reuses a supplied
 * AuditLogKey or creates one through Schema.CreateObject, then hands off to TransformJson.
 * Serialize checks the type and hands off to TransformValue. A key is read from a bare string or
 * from an object with a Value member. It is written as a bare string or, under a valid scope, as
 * an object with just the requested Value field.
 */
namespace QuaneTec.Client.TJson
{

using global::QuaneTec.Client.Object;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class AuditLogKeyTransformer : MxValueTransformer 
{
    //## CONSTRUCTOR
    public AuditLogKeyTransformer(MxKeySchema sch = null) : base()
    {
        Schema = sch;
    }

    //## PROPERTIES
    public MxKeySchema Schema { get; protected set; }


    //## base METHODS

    public override bool Deserialize(string fcode, JToken from, ref MxObject to)
    {
        AuditLogKey obj;

        // A supplied target is reused only if it is an AuditLogKey, so the caller's instance is
        // filled in place.
        if (to != null) {
            if ((obj = to as AuditLogKey) == null) throw new MxException("ERROR: invalid cast AuditLogKeyTransformer::Deserialize");
        }
        else to = obj = Schema.CreateObject() as AuditLogKey;

        return TransformJson(fcode, from, ref obj);
    }

    public override bool Serialize(Scope scope, MxObject from, ref Newtonsoft.Json.Linq.JToken to)
    {
        var obj = from as AuditLogKey;
        if (obj == null) throw new MxException("ERROR: invalid cast AuditLogKeyTransformer::Serialize");
        return TransformValue(scope, obj, ref to);
    }


    //## OTHERS
    public bool TransformJson(string code, JToken from, ref AuditLogKey to)
    {
        var    result  = true;
        string value   = null;

        if (!Json.IsNull(from))
        {
            // Any member other than Value sets the result to false, but the loop keeps going; the
            // early return below then discards any Value already read, so {"Value":"x","Other":1}
            // returns false without parsing "x".
            if (from.Type == JTokenType.Object) foreach (var kp in (JObject)from) 
            {
                if (MX.CaselessSysEqual(kp.Key, "Value")) value = Json.ToString(kp.Value);
                else result = false;
            }
            else if (from.Type == JTokenType.String) 
            {
                // A string token is accepted only when no field code is given or the code names
                // Value.
                if (code == null || MX.CaselessSysEqual("Value", code)) value = Json.ToString(from);
                else result = false;
            }
            else result = false;
        }
        else to.Clear();
        if (!result) return false;
        // When a value was read, the final result is whatever TryParse reports.
        if (value != null) result = to.TryParse(value);
        return result;
    }

    public bool TransformValue(Scope scope, AuditLogKey from, ref JToken to)
    {
        var result = true;

        if (from.HasValue) {
            if (Scope.IsValid(scope)) {
                var obj = new JObject();
                foreach (var fld in scope.GetScope()) {
                    if (MX.CaselessSysEqual(fld, "Value")) obj.Add(fld, Json.StringTo(from.Value));
                }    
                to = obj;
            }
            else to = Json.StringTo(from.Value);    
        }
        else to = null;
        return result;
    }
}
}
