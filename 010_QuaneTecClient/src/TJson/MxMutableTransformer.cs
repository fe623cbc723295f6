/*
 * Reads JSON into an MxMutable, a holder for one object whose concrete type is chosen from the
 * incoming data. The schema maps registered names to an entry with a schema and an optional
 * transformer. An object token is tried key by key against registered names, and the first one
 * that deserializes wins. Otherwise the whole token is tried under the "*" entry. When nothing
 * fits, Object is null and Unknown is true. Serializing always produces a null token.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Transport;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson
{
    public class MxMutableTransformer : MxValueTransformer
    {
        public new MxMutableSchema Schema { get; protected set; }

        public MxMutableTransformer(MxMutableSchema sch)
        {
            Schema = sch;
        }

        /// <summary>
        /// A target of the wrong type raises MxException; a null target is created from Schema and
        /// returned through the ref.
        /// </summary>
        public override bool Deserialize(string code, JToken from, ref MxObject to)
        {
            MxMutable o;
            if (to != null)
            {
                o = to as MxMutable;
                if (o == null)
                {
                    throw new MxException("ERROR: invalid cast MxMutableTransformer::Deserialize");
                }
            }
            else
            {
                o = Schema.CreateObject() as MxMutable;
                to = o;
            }
            return TransformJson(code, from, ref o);
        }

        public override bool Serialize(Scope scope, MxObject from, ref JToken to)
        {
            var o = from as MxMutable;
            if (o == null)
            {
                throw new MxException("ERROR: invalid cast MxMutableTransformer::Serialize");
            }
            return TransformValue(scope, o, ref to);
        }

        /// <summary>
        /// The code parameter is not consulted. Example: {"Case":{...}} with "Case" registered
        /// passes the inner value to that entry's transformer. A key that fails to deserialize is
        /// skipped, and the next key is tried.
        /// </summary>
        public bool TransformJson(string code, JToken from, ref MxMutable to)
        {
            var ok = true;
            if (!Json.IsNull(from))
            {
                // `unk` becomes true once a registered key was read, which tells the fallback
                // below to stay out.
                var unk = false;
                if (from.Type == JTokenType.Object)
                {
                    foreach (var c in from as JObject)
                    {
                        if (Schema.IsRegistered(c.Key))
                        {
                            var tmp = (MxObject)null;
                            if (DeserializeObject(c.Key, c.Value, ref tmp))
                            {
                                to.Object = tmp;
                                to.Unknown = false;
                                unk = true;
                                break;
                            }
                        }
                    }
                }
                // Non-object tokens reach this fallback directly and are read whole under the "*"
                // entry.
                if (!unk)
                {
                    var tmp = (MxObject)null;
                    if (DeserializeObject("*", from, ref tmp))
                    {
                        to.Object = tmp;
                        to.Unknown = false;
                    }
                    else
                    {
                        to.Object = null;
                        to.Unknown = true;
                    }
                }
            }
            else
            {
                to.Clear();
            }
            // Always true: failure is recorded in Unknown, not in the return value.
            return ok;
        }

        /// <summary>
        /// Writes a null token and reports success whatever the holder contains.
        /// </summary>
        public bool TransformValue(Scope scope, MxMutable from, ref JToken to)
        {
            var ok = true;
            to = null;
            return ok;
        }

        #region Serialization

        /// <summary>
        /// A name missing from Schema.Entities returns false and leaves `to` untouched. Otherwise
        /// `to` is replaced by a fresh object from the entry's schema before the transformer runs,
        /// so callers should discard `to` on a false result. The child is read with a null code.
        /// </summary>
        protected bool DeserializeObject(string name, JToken from, ref MxObject to)
        {
            MxMutableSchema.Info info;
            if (!Schema.Entities.TryGetValue(name, out info))
            {
                return false;
            }
            to = info.Schema.CreateObject();
            MxTransformer tr;
            // An entry without its own transformer gets one built from its schema; that
            // transformer is not stored back into the entry.
            if (info.Transformer == null)
            {
                tr = CreateTransformer(info.Schema);
                if (tr == null)
                {
                    return false;
                }
            }
            else
            {
                tr = info.Transformer;
            }
            return tr.Deserialize(null, from, ref to);
        }

        /// <summary>
        /// Only four schema types are supported; any other returns null, and DeserializeObject then
        /// fails. The first matching `is` test decides the transformer.
        /// </summary>
        protected MxTransformer CreateTransformer(MxSchema sch)
        {
            MxTransformer tr;
            if (sch is AbEntrySchema)
            {
                tr = new AbEntryTransformer(sch as AbEntrySchema);
            }
            else if (sch is OpportunitySchema)
            {
                tr = new OpportunityTransformer(sch as OpportunitySchema);
            }
            else if (sch is CaseSchema)
            {
                tr = new CaseTransformer(sch as CaseSchema);
            }
            else if (sch is MxEntityKeySchema)
            {
                tr = new MxEntityKeyTransformer(sch as MxEntityKeySchema);
            }
            else
            {
                tr = null;
            }
            return tr;
        }

        #endregion Serialization
    }
}
