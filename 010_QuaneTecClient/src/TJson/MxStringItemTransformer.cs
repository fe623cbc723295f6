/*
 * Serializes string items and their keys. MxStringItemTransformer is a multi-value transformer: it
 * checks or creates the MxStringItem and runs the base TransformJson or TransformObject. When the
 * base asks for a field transformer, it hands MxStringItemKey fields to
 * MxStringItemKeyTransformer. That key transformer reads a key from a bare string or an object's
 * Value member. It writes the key back as a string or, under a valid scope, as an object with a
 * Value field.
 */
namespace QuaneTec.Client.TJson
{

using global::QuaneTec.Client.Object;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MxStringItemTransformer : MxMultiValueTransformer 
{
    //## CONSTRUCTOR
    public MxStringItemTransformer(MxStringItemSchema schema) : base("Key")
    {
        Schema = schema;
    }

    //## PROPERTIES

    public MxStringItemSchema Schema { get; protected set; }

    //## base METHODS
    
    public override bool Deserialize(string code, JToken from, ref MxObject to)
    {
        MxMultiValue obj;

        if (to != null) {
            if ((obj = to as MxStringItem) == null) throw new MxException("ERROR: invalid cast MxEntityTransformer::Deserialize");
        }
        else to = obj = Schema.CreateObject() as MxStringItem;

        return TransformJson(code, from, ref obj);
    }

    public override bool Serialize(Scope scope, MxObject from, ref JToken to)
    {
        var obj = from as MxStringItem;
        if (obj == null) throw new MxException("ERROR: invalid cast MxEntityTransformer::Serialize");
        return TransformObject(scope, obj, ref to);
    }

    public override MxTransformer GetTransformer(string scode, MxObject fld)
    {
        // Key fields are matched by runtime type before the base lookup, and a fresh key
        // transformer is created on every call.
        if (fld is MxStringItemKey) return new MxStringItemKeyTransformer();
        return base.GetTransformer(scode, fld);
    }

    protected override string ParseScode(ref string fcode) 
    {
        return MX.ParseScode(ref fcode, Schema.Code.ID);
    }
}

public class MxStringItemKeyTransformer : MxValueTransformer 
{
    //## CONSTRUCTOR
    public MxStringItemKeyTransformer()
    {
    }

    //## base METHODS

    public override bool Deserialize(string fcode, JToken from, ref MxObject to)
    {
        MxStringItemKey obj;

        if (to != null) {
            if ((obj = to as MxStringItemKey) == null) throw new MxException("ERROR: invalid cast MxStringItemKeyTransformer::Deserialize");
        }
        else to = obj = new MxStringItemKey();
        
        return TransformJson(fcode, from, ref obj);
    }

    public override bool Serialize(Scope scope, MxObject from, ref Newtonsoft.Json.Linq.JToken to)
    {
        var obj = from as MxStringItemKey;
        if (obj == null) throw new MxException("ERROR: invalid cast MxStringItemKeyTransformer::Serialize");
        return TransformValue(scope, obj, ref to);
    }

    public bool TransformJson(string code, JToken from, ref MxStringItemKey to)
    {
        var    result  = true;
        string value   = null;

        if (!Json.IsNull(from))
        {
            // Members other than Value are ignored here, whereas a string token with a code other
            // than Value fails.
            if (from.Type == JTokenType.Object) foreach (var kp in (JObject)from) {
                if (MX.CaselessSysEqual("Value", kp.Key)) value = Json.ToString(kp.Value);
            }
            else if (from.Type == JTokenType.String) 
            {
                if (code == null || MX.CaselessSysEqual("Value", code)) value = Json.ToString(from);
                else result = false;
            }
            else result = false;
        }
        if (!result) return false;
        // Clearing happens only after the token passed the type checks, so a rejected token leaves
        // the old key intact; a null token leaves an empty key and returns true.
        to.Clear();
        // With a value present, the result is whatever TryParse reports.
        if (value != null) result = to.TryParse(value);
        return result;
    }

    public bool TransformValue(Scope scope, MxStringItemKey from, ref JToken to)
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
