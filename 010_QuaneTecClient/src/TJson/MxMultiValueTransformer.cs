/*
 * Base for transformers of composite records made of named properties. Each JSON key or scope key
 * is split by the subclass's ParseScode into a property code and a remainder. The property is then
 * fetched from the record, and GetTransformer picks a child transformer by the property's runtime
 * type. TransformObject walks a scope to build a JObject of serialized properties, or serializes
 * only the default property. TransformJson does the reverse, routing each JSON key, or the whole
 * token, to the matching property. New child transformers are created on every call, so no state
 * is shared between properties.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Transport;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson
{
    public abstract class MxMultiValueTransformer : MxTransformer
    {
        /// <summary>
        /// The property written on its own when TransformObject is called without a valid scope.
        /// </summary>
        public string DefaultProperty { get; protected set; }
        /// <summary>
        /// Subclasses supply the clause transformer and the key-splitting rule; records that are only
        /// read inside another (phones, roles, targets...) have no clause transformer.
        /// </summary>
        public virtual ClauseTransformer CreateClauseTransformer() { throw new System.NotSupportedException(GetType().Name); }
        /// <summary>
        /// Returns the property code at the front of fcode and leaves in fcode the remainder, which
        /// is passed on as the child's code.
        /// </summary>
        protected abstract string ParseScode(ref string fcode);

        public MxMultiValueTransformer(string defaultProperty)
        {
            DefaultProperty = defaultProperty;
        }

        /// <summary>
        /// Each scope entry's key selects a property, and its value is the child scope handed to
        /// that property's transformer. Properties whose Serialize returns false are omitted, and
        /// the scoped branch still returns true. Two scope keys that parse to the same code make
        /// JObject.Add throw. Without a valid scope, the default property is serialized bare, and
        /// its result is returned.
        /// </summary>
        public bool TransformObject(Scope scope, MxMultiValue from, ref JToken jt)
        {
            var ok = true;
            if (Scope.IsValid(scope))
            {
                var mv = new JObject();
                foreach (var kv in scope)
                {
                    var rest = kv.Key;
                    var code = ParseScode(ref rest);
                    var obj = from.Property(code);
                    var trans = GetTransformer(code, obj);
                    var tok = (JToken)null;
                    var res = trans.Serialize(kv.Value, obj, ref tok);
                    if (res == true)
                    {
                        mv.Add(code, tok);
                    }
                }
                jt = mv;
            }
            else
            {
                var code = DefaultProperty;
                var obj = from.Property(code);
                ok = GetTransformer(code, obj).Serialize(null, obj, ref jt);
            }
            return ok;
        }

        /// <summary>
        /// With no code, an object token is split key by key. Example: key "Owner.Name" could give
        /// property "Owner" and remainder "Name", depending on ParseScode. A non-object token goes
        /// to the record's DefaultPropertyName, and a null token clears the record. A non-empty
        /// code addresses one property directly, with the remainder as its code.
        /// </summary>
        public bool TransformJson(string code, JToken from, ref MxMultiValue to)
        {
            var ok = true;
            if (string.IsNullOrEmpty(code))
            {
                if (!Json.IsNull(from))
                {
                    if (from.Type == JTokenType.Object)
                    {
                        foreach (var jkv in from as JObject)
                        {
                            var rest = jkv.Key;
                            var propName = ParseScode(ref rest);

                            var obj = to.Property(propName);
                            // The loop stops at the first property that fails, so properties read
                            // before it keep their new values.
                            if (!this.GetTransformer(propName, obj).Deserialize(rest, jkv.Value, ref obj))
                            {
                                ok = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        var obj = to.Property(to.DefaultPropertyName);
                        ok = GetTransformer(to.DefaultPropertyName, obj).Deserialize(null, from, ref obj);
                    }
                }
                else
                {
                    to.Clear();
                }
            }
            else
            {
                var rest = code;
                var propName = ParseScode(ref rest);
                var obj = to.Property(propName);
                ok = GetTransformer(propName, obj).Deserialize(rest, from, ref obj);
            }
            return ok;
        }

        #region GetTransformer

        /// <summary>
        /// The first matching `is` test wins. If one listed type derives from another further down,
        /// moving a branch changes which transformer it gets. The key and entity-key transformers
        /// get a null schema, so they can only fill a property object that already exists. A null
        /// property, or one of an unlisted type, raises MxException naming the code, and the type
        /// name when there is one.
        /// </summary>
        public virtual MxTransformer GetTransformer(string scode, MxObject fld)
        {
            MxTransformer trans;
            if (fld is MxRefString)
            {
                trans = new MxRefStringTransformer(((MxRefString)fld).Schema);
            }
            else if (fld is MxRefLong)
            {
                trans = new MxRefLongTransformer(((MxRefLong)fld).Schema);
            }
            else if (fld is MxString)
            {
                trans = new MxStringTransformer(((MxString)fld).Schema);
            }
            else if (fld is MxBoolean)
            {
                trans = new MxBooleanTransformer(((MxBoolean)fld).Schema);
            }
            else if (fld is MxUidKey)
            {
                trans = new MxUidKeyTransformer(true);
            }
            else if (fld is MxRefInteger)
            {
                trans = new MxRefIntegerTransformer(((MxRefInteger)fld).Schema);
            }
            else if (fld is MxInteger)
            {
                trans = new MxIntegerTransformer(((MxInteger)fld).Schema);
            }
            else if (fld is MxCriteria)
            {
                trans = new MxCriteriaTransformer(((MxCriteria)fld).Schema);
            }
            else if (fld is MxUidKeyEnum)
            {
                trans = new MxUidKeyEnumTransformer(((MxUidKeyEnum)fld).Schema as MxUidKeyEnumSchema);
            }
            else if (fld is MxDateTime)
            {
                trans = new MxDateTimeTransformer(((MxDateTime)fld).Schema);
            }
            else if (fld is MxCurrency)
            {
                trans = new MxCurrencyTransformer((MxCurrencySchema)((MxCurrency)fld).Schema);
            }
            else if (fld is MxNumeric)
            {
                trans = new MxNumericTransformer(((MxNumeric)fld).Schema);
            }
            else if (fld is MxList<string>)
            {
                trans = new MxListTransformer<string>(((MxList<string>)fld).Schema);
            }
            else if (fld is MxEntityInt32Key)
            {
                trans = new MxEntityInt32KeyTransformer(null);
            }
            else if (fld is MxEntityKey)
            {
                trans = new MxEntityKeyTransformer(null);
            }
            else if (fld is MxInt32Key)
            {
                trans = new MxInt32KeyTransformer(null);
            }
            else if (fld is MxInt64Key)
            {
                trans = new MxInt64KeyTransformer(null);
            }
            else if (fld is MxMutable)
            {
                trans = new MxMutableTransformer(((MxMutable)fld).Schema);
            }
            else if (fld is MxSecAccess2Lvl)
            {
                trans = new MxSecAccess2LvlTransformer(((MxSecAccess2Lvl)fld).Schema);
            }
            else if (fld is MxSecStatus)
            {
                trans = new MxSecStatusTransformer(((MxSecStatus)fld).Schema);
            }
            else if (fld is MxStringEnum)
            {
                trans = new MxStringEnumTransformer(((MxStringEnum)fld).Schema as MxStringEnumSchema);
            }
            else if (fld is MxHyperlink)
            {
                trans = new MxHyperlinkTransformer(((MxHyperlink)fld).Schema);
            }
            else if (fld is Permission)
            {
                trans = new PermissionTransformer(((Permission)fld).Schema);
            }
            else if (fld == null)
            {
                throw new MxException("ERROR: internal MxMultiValueTransformer::GetTransformer({0})", scode);
            }
            else
            {
                throw new MxException("ERROR: internal MxMultiValueTransformer::GetTransformer({0}, {1})", scode, fld.GetType().Name);
            }
            return trans;
        }

        #endregion GetTransformer
    }
}
