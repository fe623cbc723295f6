/*
 * Converts a security status, made of the CanRead, CanUpdate and CanDelete flags and a display
 * text, to and from JSON. Reading gathers the flags into nullable locals, then clears the target
 * and sets only the parts that appeared, so a missing flag keeps whatever Clear leaves it as.
 * Writing needs a valid scope and emits only the properties the scope lists; without a scope, the
 * output is null.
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
    public class MxSecStatusTransformer : MxValueTransformer
    {
        public MxSecStatusSchema Schema { get; protected set; }
        public MxSecStatusTransformer(MxSecStatusSchema sch)
        {
            Schema = sch;
        }
        /// <summary>
        /// Throws MxException for another object type. When to is null, a status is created from
        /// the schema.
        /// </summary>
        public override bool Deserialize(string fcode, JToken from, ref MxObject to)
        {
            MxSecStatus o;

            if (null != to)
            {
                if (null == (o = to as MxSecStatus)) throw new MxException("ERROR: invalid cast MxSecStatusTransformer::Deserialize");
            }
            else
            {
                to = o = Schema.CreateObject() as MxSecStatus;
            }
            return TransformJson(fcode, from, ref o);
        }
        public override bool Serialize(Scope scope, MxObject from, ref JToken to)
        {
            MxSecStatus o;
            
            if (null == (o = from as MxSecStatus)) throw new MxException("ERROR: invalid cast MxSecStatusTransformer::Serialize");
            return TransformValue(scope, o, ref to);
        }
        /// <summary>
        /// Example: {"CanRead": true, "DisplayValue": "x"} clears the target, then sets CanRead to
        /// true and DisplayValue to "x". CanUpdate and CanDelete are not assigned, and unknown
        /// properties are ignored.
        /// </summary>
        public bool TransformJson(string code, JToken from, ref MxSecStatus to)
        {
            var r = true;
            bool? CanRead = null;
            bool? CanUpdate = null;
            bool? CanDelete = null;
            string displayValue = null;

            if (!Json.IsNull(from))
            {
                if (JTokenType.Object == from.Type)
                {
                    foreach (var e in (JObject)(object)from)
                    {
                        if (MX.CaselessSysEqual("CanRead", e.Key))
                        {
                            CanRead = Json.ToBoolean(e.Value);
                        }
                        else if (MX.CaselessSysEqual("CanUpdate", e.Key))
                        {
                            CanUpdate = Json.ToBoolean(e.Value);
                        }
                        else if (MX.CaselessSysEqual("CanDelete", e.Key))
                        {
                            CanDelete = Json.ToBoolean(e.Value);
                        }
                        else if (MX.CaselessSysEqual("DisplayValue", e.Key))
                        {
                            displayValue = Json.ToString(e.Value);
                        }
                    }
                }
                else if (JTokenType.String == from.Type)
                {
                    // A bare string is accepted only as DisplayValue when code says so. Any other
                    // code, and any number or array token, returns false before the target is
                    // cleared.
                    if (MX.CaselessSysEqual("DisplayValue", code))
                    {
                        displayValue = Json.ToString(from);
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
            // A JSON null still reaches Clear, so it resets the status and returns true.
            if (!r) return false;

            to.Clear();
            if (null != CanRead) to.CanRead = (bool)CanRead;
            if (null != CanUpdate) to.CanUpdate = (bool)CanUpdate;
            if (null != CanDelete) to.CanDelete = (bool)CanDelete;
            if (null != displayValue) to.DisplayValue = displayValue;

            return true;
        }
        /// <summary>
        /// A status without a value and a call without a valid scope both produce null. Scope names
        /// are matched caselessly and written under the scope's own spelling, unknown names are
        /// skipped, and the method returns true in every path.
        /// </summary>
        public bool TransformValue(Scope scope, MxSecStatus from, ref JToken to)
        {
            var res = true;

            if (from.HasValue)
            {
                if (Scope.IsValid(scope))
                {
                    var o = new JObject();

                    foreach (var k in scope.GetScope())
                    {
                        if (MX.CaselessSysEqual(k, "CanRead"))
                        {
                            o.Add(k, Json.BooleanTo(from.CanRead));
                        }
                        else if (MX.CaselessSysEqual(k, "CanUpdate"))
                        {
                            o.Add(k, Json.BooleanTo(from.CanUpdate));
                        }
                        else if (MX.CaselessSysEqual(k, "CanDelete"))
                        {
                            o.Add(k, Json.BooleanTo(from.CanDelete));
                        }
                        else if (MX.CaselessSysEqual(k, "DisplayValue"))
                        {
                            o.Add(k, Json.StringTo(from.DisplayValue));
                        }
                    }
                    to = o;
                }
                else
                {
                    to = null;
                }
            }
            else
            {
                to = null;
            }
            return res;
        }
    }
}
