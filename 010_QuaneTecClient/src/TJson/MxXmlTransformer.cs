/*
 * Converts MxXml values to and from JSON strings using MxXmlSchema.StringToXml and XmlToString. It
 * accepts a bare string or an object with a Value entry, and writes the same two shapes depending
 * on the scope.
 */
using System;
using QuaneTec.Client.Object;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson {
  public class MxXmlTransformer : MxValueTransformer {
    public MxXmlSchema Schema { get; protected set; }

    public MxXmlTransformer(MxXmlSchema sch) {
      Schema = sch;
    }
    
    public override bool Deserialize(string code, JToken from, ref MxObject to) {
      MxXml veTo;

      // An existing target must be an MxXml and is filled in place; otherwise the schema creates
      // one.
      if (to != null) {
        veTo = to as MxXml;
        if (veTo == null)
          throw new MxException("ERROR: invalid cast MxXmlTransformer::Serialize");
      }
      else
        to = veTo = Schema.CreateObject() as MxXml;

      return TransformJson(code, from, ref veTo);
    }
    
    public override bool Serialize(Scope scope, MxObject from, ref JToken to) {
      MxXml veFrom = from as MxXml;
      if (veFrom == null)
        throw new MxException("ERROR: invalid cast MxXmlTransformer::Serialize");
      return TransformValue(scope, veFrom, ref to);
    }
    
    public bool TransformJson(string code, JToken from, ref MxXml to) {
      var success = true;
      // Unlike the numeric and string transformers, nothing is cleared. A null token leaves the
      // target untouched and returns true.
      if (!Json.IsNull(from)) {
        if (from.Type == JTokenType.Object) {
          // Only a Value property is read, and it is written straight onto the target; other
          // properties are ignored.
          foreach (var kv in from as JObject) {
            if (MX.CaselessSysEqual("Value", kv.Key))
              to.Value = MxXmlSchema.StringToXml(Json.ToString(kv.Value));
          }
        }
        else if (from.Type == JTokenType.String) {
          // A bare string is accepted only for no code or the Value code. Other codes and
          // non-string tokens fail.
          if (code == null || MX.CaselessSysEqual("Value", code))
            to.Value = MxXmlSchema.StringToXml(Json.ToString(from));
          else 
            success = false;
        }
        else
          success = false;
      }
      return success;
    }
    
    public bool TransformValue(Scope scope, MxXml from, ref JToken to) {
      var success = true;
      if (from.HasValue) {
        // With a valid scope, only a Value name in the scope produces an entry, so a scope without
        // it yields an empty object.
        if (Scope.IsValid(scope)) {
          var o = new JObject();
          foreach (string snm in scope.GetScope()) {
            if (MX.CaselessSysEqual(snm, "Value"))
              o.Add(snm, Json.StringTo(MxXmlSchema.XmlToString(from.Value)));
          }
          to = o;
        }
        else
          to = Json.StringTo(MxXmlSchema.XmlToString(from.Value));
      }
      else
        to = null;
      return success;
    }
  }
}
