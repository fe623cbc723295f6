/*
 * Reads and writes boolean values as JSON, either as a bare true/false or as an object holding
 * Value and DisplayValue. Deserialize reuses the target or makes one from the schema, then
 * TransformJson parses the token. Serialize hands the object to TransformValue, which picks the
 * output shape from the requested scope.
 */
using QuaneTec.Client.Object;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
 public class MxBooleanTransformer : MxValueTransformer
 {
  public MxBooleanSchema Schema { get; protected set; }

  public MxBooleanTransformer(MxBooleanSchema sch)
  { Schema = sch; }

  public override bool Deserialize(string code, JToken from, ref MxObject to)
  {
   MxBoolean obj;
   // A supplied target must already be an MxBoolean or an exception is thrown. A null target is
   // replaced by a fresh one from the schema, returned through to.
   if (to != null)
   {
    if ((obj = to as MxBoolean) == null)
     throw new MxException("ERROR: invalid cast MxBooleanTransformer::Deserialize");
   }
   else
    to = obj = Schema.CreateObject() as MxBoolean;
   return TransformJson(code, from, ref obj);
  }

  public override bool Serialize(Scope scope, MxObject from, ref JToken to)
  {
   MxBoolean obj;
   if ((obj = from as MxBoolean) == null)
    throw new MxException("ERROR: invalid cast MxBooleanTransformer::Serialize");
   return TransformValue(scope, obj, ref to);
  }

  public bool TransformJson(string code, JToken from, ref MxBoolean to)
  {
   var result = true;
   bool? nval = null;
   string sval = null;
   if (!Json.IsNull(from))
   {
    if (from.Type == JTokenType.Object)
    {
     foreach (var prop in (JObject) from)
      if (MX.CaselessSysEqual("Value", prop.Key))
       nval = Json.ToBoolean(prop.Value);
      else if (MX.CaselessSysEqual("DisplayValue", prop.Key))
       sval = Json.ToString(prop.Value);
    }
    else if (from.Type==JTokenType.Boolean)
    {
     // code names the property a bare token belongs to. For example, true with code null or
     // "Value" sets Value to true, while a bare boolean under any other code is rejected.
     if (code == null || MX.CaselessSysEqual("Value", code))
      nval = Json.ToBoolean(from);
     else
      result = false; // Not a property of Object
    }
    else if (from.Type == JTokenType.String)
    {
     if (MX.CaselessSysEqual("DisplayValue", code))
      sval = Json.ToString(from);
     else
      result = false; // Not a property of Object
    }
    else
     result = false; // Unsupported/unexpected token type
   }
   // Parsing finishes before anything is written, so a rejected token returns false and leaves the
   // target untouched. A token that Json.IsNull accepts, or an empty object, just clears it.
   if (!result)
    return false;

   to.Clear();
   if (nval.HasValue)
    to.Value = nval.Value;
   if (sval != null)
    to.DisplayValue = sval;

   return true;
  }

  public bool TransformValue(Scope scope, MxBoolean from, ref JToken to)
  {
   var result = true;
   if (from.HasValue)
   {
    // With a valid scope, only the names listed there are written, in the caller's spelling.
    // Without a scope the bare boolean is emitted, and an object with no value serializes to null.
    if (Scope.IsValid(scope))
    {
     var obj = new JObject();
     foreach (var scp in scope.GetScope())
      if (MX.CaselessSysEqual(scp, "Value"))
       obj.Add(scp, Json.BooleanTo(from.Value));
      else if (MX.CaselessSysEqual(scp, "DisplayValue"))
       obj.Add(scp, Json.StringTo(from.DisplayValue));
     to = obj;
    }
    else
     to = Json.BooleanTo(from.Value);
   }
   else
    to = null;   
   return result;
  }
 }
}
