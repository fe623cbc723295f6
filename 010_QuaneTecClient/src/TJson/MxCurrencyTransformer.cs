/*
 * Reads and writes currency amounts as JSON, either as a bare number or as an object with Value,
 * CurrencyCode and DisplayValue. Deserialize reuses the target or creates one from the schema and
 * lets TransformJson parse the token. Serialize passes the object to TransformValue, which picks
 * the output shape from the scope.
 */
using System;
using QuaneTec.Client.Object;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
 public class MxCurrencyTransformer : MxValueTransformer
 {
  public MxCurrencySchema Schema { get; protected set; }

  public MxCurrencyTransformer(MxCurrencySchema sch)
  { Schema = sch; }

  public override bool Deserialize(string code, JToken from, ref MxObject to)
  {
   MxCurrency obj;
   // A given target must be an MxCurrency or an exception is thrown. A null target is replaced by
   // a new object, returned through to.
   if (to != null)
   {
    if ((obj = to as MxCurrency) == null)
     throw new MxException("ERROR: invalid cast MxCurrencyTransformer::Deserialize");
   }
   else
    to = obj = Schema.CreateObject() as MxCurrency;
   return TransformJson(code, from, ref obj);
  }

  public override bool Serialize(Scope scope, MxObject from, ref JToken to)
  {
   MxCurrency obj;
   if ((obj = from as MxCurrency) == null)
    throw new MxException("ERROR: invalid cast MxCurrencyTransformer::Serialize");
   return TransformValue(scope, obj, ref to);
  }

  public bool TransformJson(string code, JToken from, ref MxCurrency to)
  {
   var result = true;
   double? nval = null;
   string code_val = null;
   string sval = null;
   if (!Json.IsNull(from))
   {
    if (from.Type == JTokenType.Object)
    {
     // Keys compare without case, so {"value": 12.5, "currencycode": "EUR"} sets Value to 12.5 and
     // Code to "EUR". Unknown keys are ignored.
     foreach (var prop in (JObject) from)
      if (MX.CaselessSysEqual("Value", prop.Key))
       nval = Json.ToNumeric(prop.Value);
      else if (MX.CaselessSysEqual("CurrencyCode", prop.Key))
       code_val = Json.ToString(prop.Value);
      else if (MX.CaselessSysEqual("DisplayValue", prop.Key))
       sval = Json.ToString(prop.Value);
    }
    else if (from.Type==JTokenType.Integer || from.Type==JTokenType.Float)
    {
     // Integers and floats alike fill Value, but only when code is null or "Value". For example, 7
     // with code null sets Value to 7.
     if (code == null || MX.CaselessSysEqual("Value", code))
      nval = Json.ToNumeric(from);
     else
      result = false; // Not a property of Object
    }
    else if (from.Type == JTokenType.String)
    {
     if (MX.CaselessSysEqual("CurrencyCode", code))
      code_val = Json.ToString(from);
     else if (MX.CaselessSysEqual("DisplayValue", code))
      sval = Json.ToString(from);
    }
    else
     result = false; // Unsupported/unexpected token type
   }
   if (!result)
    return false;

   // The target is cleared before assigning, so any part missing from the JSON ends up unset
   // rather than keeping its old value.
   to.Clear();
   if (nval.HasValue)
    to.Value = nval.Value;
   if (code_val!=null)
    to.Code = code_val;
   if (sval != null)
    to.DisplayValue = sval;

   return true;
  }

  public bool TransformValue(Scope scope, MxCurrency from, ref JToken to)
  {
   var result = true;
   if (from.HasValue)
   {
    // With a valid scope, each listed name is written in the caller's spelling. Otherwise the bare
    // amount is emitted, and a currency with no value becomes null.
    if (Scope.IsValid(scope))
    {
     var obj = new JObject();
     foreach (var scp in scope.GetScope())
      if (MX.CaselessSysEqual(scp, "Value"))
       obj.Add(scp, Json.NumericTo(from.Value));
      else if (MX.CaselessSysEqual(scp, "CurrencyCode"))
       obj.Add(scp, Json.StringTo(from.Code));
      else if (MX.CaselessSysEqual(scp, "DisplayValue"))
       obj.Add(scp, Json.StringTo(from.DisplayValue));
     to = obj;
    }
    else
     to = Json.NumericTo(from.Value);
   }
   else
    to = null;   
   return result;
  }
 }
}
