/*
 * Converts Permission values to and from JSON. Reading accepts an object with Create, Read,
 * Update, Delete and DisplayValue members. It also accepts a bare boolean or string, interpreted
 * through the field code. Writing emits only the members named in the scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson {
    public class PermissionTransformer : MxValueTransformer {

        public PermissionSchema Schema { get; protected set; }
        public PermissionTransformer(PermissionSchema sch) {
            this.Schema = sch;
        }

        public override bool Deserialize(string code, JToken from, ref MxObject to) {
            Permission val;
            // A null target gets a new Permission from the schema; an existing target that is not
            // a Permission throws MxException.
            if (to == null) to = val = this.Schema.CreateObject() as Permission;
            else if((val = to as Permission) == null) throw new MxException("ERROR: invalid cast PermissionTransformer::Deserialize");
            return TransformJson(code, from, ref val);
        }

        public override bool Serialize(Scope scope, MxObject from, ref JToken to) {
            Permission val;
            if ((val = from as Permission)== null) throw new MxException("ERROR: invalid cast PermissionTransformer::Serialize");
            return TransformValue(scope, val, ref to);
        }

        /// <summary>
        /// Values are collected into nullable locals first, so a rejected token returns false
        /// before to is touched. Member names match in any letter case, unknown members are
        /// ignored, and a flag whose value is not a JSON boolean is skipped.
        /// </summary>
        public bool TransformJson(string code, JToken from, ref Permission to) {
            bool ret = true;
            bool? create = null;
            bool? read = null;
            bool? update = null;
            bool? delete = null;
            string str = null;
            // A JSON null skips parsing with ret still true, so the permission is cleared and true
            // is returned.
            if(!Json.IsNull(from)) {
                if(from.Type == JTokenType.Object) {
                    foreach(KeyValuePair<string, JToken>k in (JObject)from) {
                        if(MX.CaselessSysEqual("Create", k.Key)) {
                            if(k.Value.Type == JTokenType.Boolean)
                                create = Json.ToBoolean(k.Value);
                        }
                        else if(MX.CaselessSysEqual("Read", k.Key)) {
                            if(k.Value.Type == JTokenType.Boolean)
                                read = Json.ToBoolean(k.Value);
                        }
                        else if(MX.CaselessSysEqual("Update", k.Key)) {
                            if(k.Value.Type == JTokenType.Boolean)
                                update = Json.ToBoolean(k.Value);
                        }
                        else if(MX.CaselessSysEqual("Delete", k.Key)) {
                            if(k.Value.Type == JTokenType.Boolean)
                                delete = Json.ToBoolean(k.Value);
                        }
                        else if(MX.CaselessSysEqual("DisplayValue", k.Key)) {
                            // DisplayValue is read through Json.ToString with no token-type check.
                            str = Json.ToString(k.Value);
                        }
                    }
                }
                else if(from.Type == JTokenType.Boolean) {
                    // A bare boolean is the Read flag when code is null or "Read"; for example,
                    // true under code "Create" returns false and changes nothing.
                    if(code == null || MX.CaselessSysEqual("Read", code)) {
                        read = Json.ToBoolean(from);
                    }
                    else ret = false;
                }
                else if(from.Type == JTokenType.String) {
                    // A bare string is accepted only as DisplayValue.
                    if(MX.CaselessSysEqual("DisplayValue", code)) {
                        str = Json.ToString(from);
                    }
                    else ret = false;
                }
                else ret = false;
            }
            if (!ret) return false;
            //EMPTY the permission
            to.Clear();
            //SET the permission
            if (create != null) to.Create = create;
            // After Clear only the members present in the input are set, so {"Read": true} yields
            // a permission where Read is the only member set.
            if (read != null) to.Read = read;
            if (update != null) to.Update = update;
            if (delete != null) to.Delete = delete;
            if (str != null) to.DisplayValue = str;
            return true;
        }

        /// <summary>
        /// Writes nothing to to when the scope is invalid, and null when the permission has no
        /// value. Scope names that match no member are skipped, and the JSON keys keep the scope's
        /// own spelling. Every path returns true.
        /// </summary>
        public bool TransformValue(Scope scope, Permission from, ref JToken to) {
            bool ret = true;
            if (from.HasValue) {
                if (Scope.IsValid(scope)) {
                    JObject o = new JObject();
                    foreach (string s in scope.GetScope()) {
                        if (MX.CaselessSysEqual(s, "Create")) o.Add(s, Json.ToBoolean(from.Create));
                        else if (MX.CaselessSysEqual(s, "Read")) o.Add(s, Json.ToBoolean(from.Read));
                        else if (MX.CaselessSysEqual(s, "Update")) o.Add(s, Json.ToBoolean(from.Update));
                        else if (MX.CaselessSysEqual(s, "Delete")) o.Add(s, Json.ToBoolean(from.Delete));
                        else if (MX.CaselessSysEqual(s, "DisplayValue")) o.Add(s, Json.ToString(from.DisplayValue));
                    }
                    to = o;
                }
            }
            else to = null;
            return ret;
        }
    }
}
