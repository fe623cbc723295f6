/*
 * Reads and writes entity keys as JSON, either as a bare string for the key value or as an object
 * carrying Value, EntityType, Id and Number. Deserialize reuses or creates the target before
 * TransformJson parses the token, and Serialize hands the key to TransformValue. Both transform
 * methods are virtual, so subclasses can replace the format.
 */
using QuaneTec.Client.Object;
using Newtonsoft.Json.Linq;
using System;

namespace QuaneTec.Client.TJson
{
 public class MxEntityKeyTransformer : MxValueTransformer
 {
  public MxEntityKeySchema Schema { get; protected set; }

  /// <summary>
  /// The schema may be omitted, but Deserialize then needs a non-null target, because creating a
  /// new key goes through Schema.
  /// </summary>
  public MxEntityKeyTransformer(MxEntityKeySchema sch = null)
  { Schema = sch; }

  public override bool Deserialize(string code, JToken from, ref MxObject to)
  {
   MxEntityKey obj;
   if (to != null)
   {
    if ((obj = to as MxEntityKey) == null)
     throw new MxException("ERROR: invalid cast MxEntityKeyTransformer::Deserialize");
   }
   else
    to = obj = Schema.CreateObject() as MxEntityKey;
   return TransformJson(code, from, ref obj);
  }

  public override bool Serialize(Scope scope, MxObject from, ref JToken to)
  {
   MxEntityKey obj;
   if ((obj = from as MxEntityKey) == null)
    throw new MxException("ERROR: invalid cast MxEntityKeyTransformer::Serialize");
   return TransformValue(scope, obj, ref to);
  }

  public virtual bool TransformJson(string code, JToken from, ref MxEntityKey to)
  {
   var result = true;
   string val = null;
   string itm = null;
   int? etp = null;
   int? num = null;
   if (!Json.IsNull(from))
   {
    if (from.Type == JTokenType.Object)
    {
     // Keys compare without case and are read with ToObject, so {"EntityType": 3, "Id": "x"} sets
     // etp to 3 and itm to "x". Any other key throws NotImplementedException.
     foreach (var prop in (JObject) from)
      if (MX.CaselessSysEqual(prop.Key, "Value"))
       val = prop.Value.ToObject<string>();
      else if (MX.CaselessSysEqual(prop.Key, "EntityType"))
       etp = prop.Value.ToObject<int>();
      else if (MX.CaselessSysEqual(prop.Key, "Id"))
       itm = prop.Value.ToObject<string>();
      else if (MX.CaselessSysEqual(prop.Key, "Number"))
       num = prop.Value.ToObject<int>();
      else
       throw new NotImplementedException(string.Format("ERROR: invalid property of EntityKey: {0}", prop.Key));
    }
    else if (from.Type == JTokenType.String)
    {
     if (code == null || MX.CaselessSysEqual("Value", code))
      val = Json.ToString(from);
     else
      result = false; // Not a property of Object
    }
    else
     result = false; // Unsupported/unexpected token type
   }

   if (result)
   {
    // Assign runs when at least one part is present, for example only Number 5, and its result
    // becomes the return value. With no parts present the key is cleared.
    if (!string.IsNullOrEmpty(val) || etp.HasValue || !string.IsNullOrEmpty(itm) || num.HasValue)
     result = to.Assign(val, etp, itm, num);
    else
     to.Clear();
   }
   return result;
  }

  public virtual bool TransformValue(Scope scope, MxEntityKey from, ref JToken to)
  {
   var result = true;
   if (from.HasValue)
   {
    // With a valid scope, only the listed names are written, with EntityType as an integer.
    // Otherwise the bare Value string is emitted, and a key with no value becomes null.
    if (Scope.IsValid(scope))
    {
     var obj = new JObject();
     foreach (var scp in scope.GetScope())
      if (MX.CaselessSysEqual(scp, "Value"))
       obj.Add(scp, Json.StringTo(from.Value));
      else if (MX.CaselessSysEqual(scp, "EntityType"))
       obj.Add(scp, Json.IntegerTo((int) from.EntityType));
      else if (MX.CaselessSysEqual(scp, "ID"))
       obj.Add(scp, Json.StringTo(from.Id));
      else if (MX.CaselessSysEqual(scp, "Number"))
       obj.Add(scp, Json.IntegerTo(from.Number));
     to = obj;
    }
    else
     to = Json.StringTo(from.Value);
   }
   else
    to = null;   
   return result;
  }
 }
}
