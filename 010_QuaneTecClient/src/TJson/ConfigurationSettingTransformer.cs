/*
 * Converts configuration settings and their composite keys between objects and JSON.
 * ConfigurationSettingTransformer is the entity transformer, and for the field code Key it hands
 * out a ConfigurationSettingKeyTransformer. That key transformer reads a key from a JSON object of
 * named parts, from a bare string value, or from an integer chosen by field code. It writes the
 * key either as a scoped object or as its plain string value. Reading collects every part into
 * locals first and assigns them only at the end, so the key object is not touched when a token or
 * property is rejected.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.ServiceModel.Channels;

using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;
using QuaneTec.Client.Query;
using QuaneTec.Client;
namespace QuaneTec.Client.TJson
{
    public class ConfigurationSettingKeyTransformer : MxValueTransformer
    {
        public MxKeySchema Schema { get; protected set; }
        public ConfigurationSettingKeyTransformer(MxKeySchema sch)
        {
            Schema = sch;
        }
        /// <summary>
        /// Reuses the passed key when it is a ConfigurationSettingKey and throws MxException for
        /// any other type. Otherwise it creates a key from the schema and hands it back through to
        /// before parsing.
        /// </summary>
        public override bool Deserialize(string code, JToken from, ref MxObject to)
        {
            ConfigurationSettingKey o;

            if (null != to)
            {
                if (null == (o = to as ConfigurationSettingKey)) throw new MxException("ERROR: invalid cast ConfigurationSettingKeyTransformer::Deserialize");
            }
            else
            {
                to = o = Schema.CreateObject() as ConfigurationSettingKey;
            }
            return TransformJson(code, from, ref o);
        }
        public override bool Serialize(Scope scope, MxObject from, ref JToken to)
        {
            ConfigurationSettingKey o;
            var scopes = scope;

            if (null == (o = from as ConfigurationSettingKey)) throw new MxException("ERROR: invalid cast ConfigurationSettingKeyTransformer::Serialize");
            return TransformValue(scopes, o, ref to);
        }
        /// <summary>
        /// code names the field when from is a bare string or integer. Example: {"Id": 5, "Code1":
        /// "A"} sets tid to 5 and tcode1 to "A", which leads to Assign(5, "A", null, null, null).
        /// </summary>
        public bool TransformJson(string code, JToken from, ref ConfigurationSettingKey to)
        {
            var r = true;
            string tvalue = null;
            string tcode1 = null, tcode2 = null, tcode3 = null, tcode4 = null;
            Int32? tid = null;

            // When Json.IsNull reports the token as null, no part is read, and the final Assign
            // receives four null codes.
            if (!Json.IsNull(from))
            {
                if (JTokenType.Object == from.Type)
                {
                    foreach (var e in (JObject)(object)from)
                    {
                        if (MX.CaselessSysEqual(e.Key, "Value"))
                        {
                            tvalue = Json.ToString(e.Value);
                        }
                        else if (MX.CaselessSysEqual(e.Key, "EntityType"))
                        {
                            Json.ToInt32(e.Value);
                        }
                        else if (MX.CaselessSysEqual(e.Key, "Id"))
                        {
                            tid = Json.ToInt32(e.Value);
                        }
                        else if (MX.CaselessSysEqual(e.Key, "Code1"))
                        {
                            tcode1 = Json.ToString(e.Value);
                        }
                        else if (MX.CaselessSysEqual(e.Key, "Code2"))
                        {
                            tcode2 = Json.ToString(e.Value);
                        }
                        else if (MX.CaselessSysEqual(e.Key, "Code3"))
                        {
                            tcode3 = Json.ToString(e.Value);
                        }
                        else if (MX.CaselessSysEqual(e.Key, "Code4"))
                        {
                            tcode4 = Json.ToString(e.Value);
                        }
                        else
                        {
                            // An unknown property rejects the whole object, although the loop
                            // still runs over the remaining properties.
                            r = false;
                        }
                    }
                }
                else if (JTokenType.String == from.Type)
                {
                    // A bare string is taken as the full key text only when no field code is given
                    // or the code is Value; any other code rejects it.
                    if (null == code || MX.CaselessSysEqual("Value", code))
                    {
                        tvalue = Json.ToString(from);
                    }
                    else
                    {
                        r = false;
                    }
                }
                else if (JTokenType.Integer == from.Type)
                {
                    if (MX.CaselessSysEqual("EntityType", code))
                    {
                        Json.ToInteger(from);
                    }
                    else if (MX.CaselessSysEqual("Id", code))
                    {
                        // A bare integer becomes the Id only when code names Id.
                        tid = Json.ToInteger(from);
                    }
                    else
                    {
                        r = false;
                    }
                }
                else
                {
                    r = false;
                }
            }
            if (!r) return false;

            // Precedence: a Value string wins and is parsed whole by TryParse. Failing that, an Id
            // selects the Assign overload that takes the id. Otherwise only the four codes are
            // assigned. The result of whichever call runs is returned.
            if (null != tvalue) r = to.TryParse(tvalue);
            else if (null != tid) r = to.Assign((Int32)tid, tcode1, tcode2, tcode3, tcode4);
            else r = to.Assign(tcode1, tcode2, tcode3, tcode4);
            return r;
        }
        /// <summary>
        /// A key without a value serializes to null. With a valid scope, each listed name among
        /// Value, EntityType, ID and Code1 to Code4 is added under the scope's own spelling, and
        /// unknown names are skipped. Without a scope, the key becomes its Value string alone. The
        /// method returns true in every path.
        /// </summary>
        public bool TransformValue(Scope scope, ConfigurationSettingKey from, ref JToken to)
        {
            var res = true;

            if (from.HasValue)
            {
                if (Scope.IsValid(scope))
                {
                    var to2 = new JObject();

                    foreach (var k in scope.GetScope())
                    {
                        if (MX.CaselessSysEqual(k, "Value"))
                        {
                            to2.Add(k, Json.StringTo(from.Value));
                        }
                        else if (MX.CaselessSysEqual(k, "EntityType"))
                        {
                            to2.Add(k, Json.Int32To(from.EntityType));
                        }
                        else if (MX.CaselessSysEqual(k, "ID"))
                        {
                            to2.Add(k, Json.Int32To(from.Id));
                        }
                        else if (MX.CaselessSysEqual(k, "Code1"))
                        {
                            to2.Add(k, Json.StringTo(from.Code1));
                        }
                        else if (MX.CaselessSysEqual(k, "Code2"))
                        {
                            to2.Add(k, Json.StringTo(from.Code2));
                        }
                        else if (MX.CaselessSysEqual(k, "Code3"))
                        {
                            to2.Add(k, Json.StringTo(from.Code3));
                        }

                        else if (MX.CaselessSysEqual(k, "Code4"))
                        {
                            to2.Add(k, Json.StringTo(from.Code4));
                        }
                    }
                    to = to2;
                }
                else
                {
                    to = Json.StringTo(from.Value);
                }
            }
            else
            {
                to = null;
            }
            return res;
        }
    }
    /// <summary>
    /// Entity transformer for configuration settings that uses Key as the key field code. Clause
    /// conversion goes to a ConfigurationSettingClauseTransformer built on the same schema.
    /// </summary>
    public class ConfigurationSettingTransformer : MxEntityTransformer<ConfigurationSettingSchema, ConfigurationSetting>
    {
        public ConfigurationSettingTransformer(ConfigurationSettingSchema schema)
            : base(schema, "Key")
        { }
        public override MxTransformer GetTransformer(string scode, MxObject fld)
        {
            // The Key code gets a new key transformer on each call, whatever fld holds; every
            // other code uses the base lookup.
            if (MX.CaselessSysEqual(scode, "Key"))
            {
                return new ConfigurationSettingKeyTransformer(null);
            }
            return base.GetTransformer(scode, fld);
        }
        public override ClauseTransformer CreateClauseTransformer()
        {
            return new ConfigurationSettingClauseTransformer(Schema);
        }
    }
}
