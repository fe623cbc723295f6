/*
 * Converts MxUidKey values to and from JSON in two shapes. Key form is a bare string or an object
 * with Value and UID entries. Object form wraps the key under Key beside a DisplayName. UidObject
 * chooses the shape: true means object form both ways, false means key form, and null reads object
 * form but writes through TransformUnknown.
 */
using System;
using QuaneTec.Client.Object;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson {
  public class MxUidKeyTransformer : MxValueTransformer {
    /// <summary>
    /// Tri-state shape selector read by Deserialize and Serialize; the parameterless constructor
    /// sets it to true.
    /// </summary>
    internal bool? UidObject;
    
    public MxUidKeyTransformer() {
      UidObject = true;
    }

    public MxUidKeyTransformer(bool? uidObject) {
      UidObject = uidObject;
    }
    
    public override bool Deserialize(string code, JToken from, ref MxObject to) {
      MxUidKey ukTo;

      // An existing target must be an MxUidKey and is filled in place; otherwise a fresh MxUidKey
      // is created.
      if (to != null) {
        ukTo = to as MxUidKey;
        if (ukTo == null)
          throw new MxException("ERROR: invalid cast MxUidKeyTransformer::Deserialize");
      }
      else
        to = ukTo = new MxUidKey();

      var success = true;
      if (UidObject != null) {
        if ((bool)UidObject)
          success = TransformObject(code, from, ref ukTo);
        else
          success = TransformKey(code, from, ref ukTo);
      }
      else 
        success = TransformObject(code, from, ref ukTo);

      return success;
    }
    
    public override bool Serialize(Scope scope, MxObject from, ref JToken to) {
      bool success;
      if (UidObject != null) {
        if ((bool)UidObject)
          success = TransformObject(scope, (MxUidKey)from, ref to);
        else
          success = TransformKey(scope, (MxUidKey)from, ref to);      
      }  
      else
        success = TransformUnknown(scope, (MxUidKey)from, ref to);

      return success; 
    }

    public bool TransformKey(string code, JToken from, ref MxUidKey to) {
      var success = true;
      String Value = null;
      String UID = null;
      if (!Json.IsNull(from)) {
        if (from.Type == JTokenType.Object) {
          foreach (var kv in from as JObject) {
            if (MX.CaselessSysEqual("Value", kv.Key))
              Value = Json.ToString(kv.Value);
            else if (MX.CaselessSysEqual("UID", kv.Key))
              UID = Json.ToString(kv.Value);
          }
        }
        else if (from.Type == JTokenType.String) {
          if (code == null || MX.CaselessSysEqual("Value", code))
            Value = Json.ToString(from);
          else if (MX.CaselessSysEqual("UID", code))
            UID = Json.ToString(from);
          else 
            success = false;
        }
        else 
          success = false;
      }         
      if (! success)
        return false;
        
      // When both Value and UID are present, Value wins and UID is ignored. With neither,
      // including a null token, the key is cleared and the call succeeds.
      if (Value != null)
        success = to.TryParse(Value);
      else if (UID != null)
        success = to.Assign(UID);
      else
        to.Clear();

      return success;
    }
    
    public bool TransformObject(string code, JToken from, ref MxUidKey to) {
      var success = true;
      // The target is cleared before parsing, so its earlier contents are lost even when parsing
      // then fails.
      to.Clear();
      
      if (!Json.IsNull(from)) {
        if (from.Type == JTokenType.Object) {
          if (string.IsNullOrEmpty(code)) {
            foreach (var kvFrom in from as JObject) {
              string kvfnm = kvFrom.Key;
              // The result of MX.ParseScode is matched against Key, DisplayName and UID. kvfnm,
              // passed by ref, becomes the code for the Key branch.
              string kvfpsnm = MX.ParseScode(ref kvfnm);
              // success is overwritten by each Key or UID property, so it reports only the last
              // one handled.
              if (MX.CaselessSysEqual("Key", kvfpsnm))
                success = TransformKey(kvfnm, kvFrom.Value, ref to);
              else if (MX.CaselessSysEqual("DisplayName", kvfpsnm)) 
                to.DisplayName = Json.ToString(kvFrom.Value);
              else if (MX.CaselessSysEqual("UID", kvfpsnm)) 
                success = TransformKey(kvfpsnm, kvFrom.Value, ref to);
            }
          }
          else if (MX.CaselessSysEqual(code, "key"))
            success = TransformKey(null, from, ref to);
          else 
            success = false;
        }
        else if (from.Type == JTokenType.String) {
          // A string with the DisplayName code sets only the name. Any other code is made
          // key-relative with MX.GetRelative before key parsing.
          if (code != null) {
            if (MX.CaselessSysEqual(code, "DisplayName"))
              to.DisplayName = Json.ToString(from);
            else 
              success = TransformKey(MX.GetRelative(code, "Key"), from, ref to);
          }
          else 
            success = TransformKey(null, from, ref to);
        }
        else 
          success = false;
      }
      return success;
    }

    public bool TransformKey(Scope scope, MxUidKey from, ref JToken to) {
      var success = true;
      // A null key, or one without a value, serializes to a null token.
      if (from != null && from.HasValue) { 
        if (Scope.IsValid(scope)) {
          var o = new JObject();
          // Scope names other than Value and UID make the result false, yet the partial object is
          // still assigned to to.
          foreach (string snm in scope.GetScope()) {
            if (MX.CaselessSysEqual("Value", snm))
              o.Add(snm, Json.StringTo(from.Value));
            else if (MX.CaselessSysEqual("UID", snm))
              o.Add(snm, Json.StringTo(from.Uid));
            else
              success = false;
          }
          to = o;
        }
        else {
          to = Json.StringTo(from.Value);
        }
      }
      else
        to = null;
      return success;
    }
    
    public bool TransformObject(Scope scope, MxUidKey from, ref JToken to) {
      var success = true;
      if (from != null && from.HasValue) {
        // Without a valid scope, object form falls back to key form, which then writes the bare
        // Value string.
        if (Scope.IsValid(scope)) {
          var o = new JObject();
          foreach (string snm in scope.GetScope()) {
            if (MX.CaselessSysEqual("Key", snm)) {
              JToken t = null;
              // The Key entry is built from the nested Key scope and is left out if that
              // conversion fails.
              if (TransformKey(scope.GetPropertyScope("Key"), from, ref t))
                o.Add(snm, t);
            }
            else if (MX.CaselessSysEqual("DisplayName", snm))
              o.Add(snm, Json.StringTo(from.DisplayName));
            else
              success = false;
          }
          to = o;
        }
        else
          success = TransformKey(scope, from, ref to);
      }
      else
        to = null;
      return success;
    }
    
    public bool TransformUnknown(Scope scope, MxUidKey from, ref JToken to) {
      var success = true;
      if (from != null && from.HasValue) {
        // With UidObject null, scoped output throws MxException, and unscoped output is the bare
        // Value string.
        if (Scope.IsValid(scope))
          throw new MxException("???", ErrorCode.Unknown);
        to = Json.StringTo(from.Value);
      }
      else
        to = null;
      return success;
    }
  }
}
