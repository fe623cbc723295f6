/*
 * Converts MxString values to and from JSON, either as a bare string or as an object with Value
 * (or Key) and DisplayValue entries. Deserialize reuses or creates the target before TransformJson
 * parses. Serialize checks the type and TransformValue writes the output.
 */
using System;
using QuaneTec.Client.Object;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson {
  public class MxStringTransformer : MxValueTransformer {
    public MxStringSchema Schema { get; protected set; }

    public MxStringTransformer(MxStringSchema sch) {
      Schema = sch;
    }
    
    public override bool Deserialize(string code, JToken from, ref MxObject to) {
      MxString vsTo;

      // An existing target must be an MxString. Otherwise one comes from the schema, or a plain
      // MxString is created when there is no schema.
      if (to != null) {
        vsTo = to as MxString;
        if (vsTo == null)
          throw new MxException("ERROR: invalid cast MxStringTransformer::Deserialize");
      }
      else if (Schema != null)
        to = vsTo = Schema.CreateObject() as MxString;
      else
        to = vsTo = new MxString();

      return TransformJson(code, from, ref vsTo);
    }
    
    public override bool Serialize(Scope scope, MxObject from, ref JToken to) {
      MxString vsFrom = from as MxString;
      if (vsFrom == null)
        throw new MxException("ERROR: invalid cast MxStringTransformer::Serialize");
      return TransformValue(scope, vsFrom, ref to);
    }
    
    public bool TransformJson(string code, JToken from, ref MxString to) {
      var success = true;
      String Value = null;
      String DisplayValue = null;
      if (!Json.IsNull(from)) {
        if (from.Type == JTokenType.Object) {
          foreach (var kv in from as JObject) {
            // Property names "Key" and "Value" both fill Value, so either spelling deserializes
            // the same way.
            if (MX.CaselessSysEqual(kv.Key, "Key", "Value")) 
              Value = Json.ToString(kv.Value);
            else if (MX.CaselessSysEqual("DisplayValue", kv.Key))
              DisplayValue = Json.ToString(kv.Value);
          }
        }
        else if (from.Type == JTokenType.String) {
          // A bare string fills Value for no code, Key or Value, and fills DisplayValue for the
          // DisplayValue code. Any other code fails, as do numbers and other token types.
          if (code == null || MX.CaselessSysEqual(code, "Key", "Value")) 
            Value = Json.ToString(from);
          else if (MX.CaselessSysEqual("DisplayValue", code)) 
            DisplayValue = Json.ToString(from);
          else 
            success = false;
        }
        else 
          success = false;
      }        
      if (! success)
        return false;

      // The target is cleared only once parsing succeeded; a null token clears it and returns
      // true.
      to.Clear();
      
      if (Value != null)
        to.Value = Value;
      
      if (DisplayValue != null)
        to.DisplayValue = DisplayValue;

      return true;
    }
    
    public bool TransformValue(Scope scope, MxString from, ref JToken to) {
      var success = true;
      if (from.HasValue) {
        if (Scope.IsValid(scope)) {
          var o = new JObject();
          foreach (string snm in scope.GetScope()) {
            // Scope names Key or Value each write Value under the name as the scope spells it.
            if (MX.CaselessSysEqual(snm, "Key", "Value"))
              o.Add(snm, Json.StringTo(from.Value));
            else if (MX.CaselessSysEqual(snm, "DisplayValue"))
              o.Add(snm, Json.StringTo(from.DisplayValue));
          }
          to = o;
        }
        else
          to = Json.StringTo(from.Value);
      }
      else
        to = null;
        
      return success;
    }
  }
}
