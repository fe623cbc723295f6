/*
 * Converts MxNumeric values to and from JSON. Deserialize reuses or creates the target and leaves
 * parsing to TransformJson. Serialize checks the type and leaves output to TransformValue. Both
 * directions accept a bare number or an object with Value and DisplayValue entries, and the field
 * code or scope chooses which.
 */
using System;
using QuaneTec.Client.Object;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson {
  public class MxNumericTransformer : MxValueTransformer {
    public MxNumericSchema Schema { get; protected set; }

    public MxNumericTransformer(MxNumericSchema sch) {
      Schema = sch;
    }
    
    public override bool Deserialize(string code, JToken from, ref MxObject to) {
      MxNumeric veTo;

      // An existing target is filled in place and must already be an MxNumeric; without one, a new
      // object comes from the schema.
      if (to != null) {
        veTo = to as MxNumeric;
        if (veTo == null)
          throw new MxException("ERROR: invalid cast MxNumericTransformer::Deserialize");
      }
      else
        to = veTo = Schema.CreateObject() as MxNumeric;

      return TransformJson(code, from, ref veTo);
    }
    
    public override bool Serialize(Scope scope, MxObject from, ref JToken to) {
      MxNumeric veFrom = from as MxNumeric;
      if (veFrom == null)
        throw new MxException("ERROR: invalid cast MxNumericTransformer::Serialize");
      return TransformValue(scope, veFrom, ref to);
    }
    
    public bool TransformJson(string code, JToken from, ref MxNumeric to) {
      var success = true;
      double? Value = null;
      string DisplayValue = null;
      // A null token skips parsing, so the target is cleared below and the call still succeeds.
      if (!Json.IsNull(from)) {
        if (from.Type == JTokenType.Object) {
          foreach (var kv in from as JObject) {
            if (MX.CaselessSysEqual("Value", kv.Key))
              Value = Json.ToNumeric(kv.Value);
            else if (MX.CaselessSysEqual("DisplayValue", kv.Key))
              DisplayValue = Json.ToString(kv.Value);
          }
        }
        else if (from.Type == JTokenType.Float || from.Type == JTokenType.Integer) {
          // A bare number fills Value only for no code or the Value code; for example, code
          // "DisplayValue" with the number 5 fails.
          if (code == null || MX.CaselessSysEqual("Value", code))
            Value = Json.ToNumeric(from);
          else 
            success = false;
        }
        else if (from.Type == JTokenType.String) {
          if (MX.CaselessSysEqual("DisplayValue", code)) 
            DisplayValue = Json.ToString(from);
        }
        else
          success = false;
      }
      if (! success)
        return false;

      // Clearing happens only after parsing succeeded, so a rejected token leaves the target as it
      // was.
      to.Clear();
      
      if (Value != null)
        to.Value = (double)Value;
      
      if (DisplayValue != null)
        to.DisplayValue = DisplayValue;

      return true;
    }
    
    public bool TransformValue(Scope scope, MxNumeric from, ref JToken to) {
      var success = true;
      if (from.HasValue) {
        // With a valid scope the output is an object holding only the Value and DisplayValue names
        // the scope lists. For example, a scope of Value and Other yields an object with just a
        // Value entry.
        if (Scope.IsValid(scope)) {
          var o = new JObject();
          foreach (string snm in scope.GetScope()) {
            if (MX.CaselessSysEqual(snm, "Value"))
              o.Add(snm, Json.NumericTo(from.Value));
            else if (MX.CaselessSysEqual(snm, "DisplayValue"))
              o.Add(snm, Json.StringTo(from.DisplayValue));
          }
          to = o;
        }
        else
          to = Json.NumericTo(from.Value);
      }
      else
        to = null;
      return success;
    }
  }
}
