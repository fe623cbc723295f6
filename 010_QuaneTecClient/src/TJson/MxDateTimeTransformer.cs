/*
 * Reads and writes date-time values as JSON strings, either alone or inside an object with Value
 * and DisplayValue. Deserialize reuses or creates the target and lets TransformJson parse the
 * token. Serialize hands the object to TransformValue, which writes the text that ToIso produces.
 */
using QuaneTec.Client.Object;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
 public class MxDateTimeTransformer : MxValueTransformer
 {
  public MxDateTimeSchema Schema { get; protected set; }

  public MxDateTimeTransformer(MxDateTimeSchema sch)
  { Schema = sch; }

  public override bool Deserialize(string fcode, JToken from, ref MxObject to)
  {
   MxDateTime obj;
   // A given target must be an MxDateTime or an exception is thrown. A null target is replaced by
   // a schema-made object, returned through to.
   if (to != null)
   {
    if ((obj = to as MxDateTime) == null)
     throw new MxException("ERROR: invalid cast MxDateTimeTransformer::Deserialize");
   }
   else
    to = obj = Schema.CreateObject() as MxDateTime;
   return TransformJson(fcode, from, ref obj);
  }

  public override bool Serialize(Scope scope, MxObject from, ref JToken to)
  {
   MxDateTime obj;
   if ((obj = from as MxDateTime) == null)
    throw new MxException("ERROR: invalid cast MxDateTimeTransformer::Serialize");
   return TransformValue(scope, obj, ref to);
  }

  public bool TransformJson(string code, JToken from, ref MxDateTime to)
  {
   var result = true;
   string nval = null;
   string sval = null;
   if (!Json.IsNull(from))
   {
    if (from.Type == JTokenType.Object)
    {
     foreach (var prop in (JObject) from)
      if (MX.CaselessSysEqual("Value", prop.Key))
       nval = Json.ToString(prop.Value);
      else if (MX.CaselessSysEqual("DisplayValue", prop.Key))
       sval = Json.ToString(prop.Value);
    }
    else if (from.Type == JTokenType.String)
    {
     // A bare string goes to Value when code is null or "Value", and to DisplayValue when code is
     // "DisplayValue". Any other code is rejected.
     if (code == null || MX.CaselessSysEqual("Value", code))
      nval = Json.ToString(from);
     else if (MX.CaselessSysEqual("DisplayValue", code))
      sval = Json.ToString(from);
     else
      result = false; // Not a property of Object
    }
    else
     result = false; // Unsupported/unexpected token type
   }
   if (result)
   {
    to.Clear();
    // ParseIso runs after clearing, so its result becomes the return value and the target is
    // already cleared if it fails. Empty Value text just leaves the value unset.
    if (!string.IsNullOrEmpty(nval))
     result = to.ParseIso(nval);
    if (sval != null)
     to.DisplayValue = sval;
   }
   return result;
  }

  public bool TransformValue(Scope scope, MxDateTime from, ref JToken to)
  {
   var result = true;
   if (from.HasValue)
   {
    // A valid scope yields an object holding only the listed names. Otherwise the ToIso string is
    // emitted, and a date-time with no value becomes null.
    if (Scope.IsValid(scope))
    {
     var obj = new JObject();
     foreach (var scp in scope.GetScope())
      if (MX.CaselessSysEqual(scp, "Value"))
       obj.Add(scp, Json.StringTo(from.ToIso()));
      else if (MX.CaselessSysEqual(scp, "DisplayValue"))
       obj.Add(scp, Json.ToString(from.DisplayValue));
     to = obj;
    }
    else
     to = Json.StringTo(from.ToIso());
   }
   else
    to = null;
   return result;
  }
 }
}
