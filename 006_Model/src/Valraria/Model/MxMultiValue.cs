/*
 * Base for values made of named sub-properties, each itself an IValue. Subclasses supply
 * ResolvePropertyCode, which splits a field code into a leading sub-code and a remainder, and
 * CreateProperty, which builds a missing property from its field schema. Lookups check Properties
 * and then aProperties for the sub-code and recurse into a nested MxMultiValue for the remainder;
 * GetOrCreateProperty adds what is missing on the way. Only entries in Properties take part in
 * scope, copying, equality and hashing, while aProperties holds the same values under their other
 * IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model
{
    public abstract class MxMultiValue : MxValue, IMultiValue, IHasPropertyValue, IScope
    {
        protected abstract string ResolvePropertyCode(ref string fcode);
        protected abstract IValue CreateProperty(string scode, ref MxFieldSchema fsch);

        public override bool HasValue
        {
            get
            {
                // An object with no properties, or with none holding a value, reports false.
                foreach (var prop in Properties)
                {
                    if (!ModelHelpers.HasValue(prop.Value)) continue;
                    return true;
                }
                return false;
            }
        }

        public override string DisplayValue
        {
            get
            {
                if (this.HasPropertyValue(MxPropertyName.Name))
                    return this.Property<IStringValue>(MxPropertyName.Name).Value;
                return "";
            }
        }

        public override bool HasMetadata { get { return HasProperty(MxPropertyName.Metadata); } }
        public override IMetadataObject Metadata
        {
            get { return Property<IMetadataObject>(MxPropertyName.Metadata); }
        }

        /// <summary>
        /// Properties holds each value under the ID that matched the sub-code it was created for;
        /// aProperties maps the field's other IDs to the same value. Both compare keys with
        /// ModelHelpers.SysString.Comparer.
        /// </summary>
        protected Dictionary<string, IValue> Properties = new Dictionary<string, IValue>(ModelHelpers.SysString.Comparer);
        protected Dictionary<string, IValue> aProperties = new Dictionary<string, IValue>(ModelHelpers.SysString.Comparer);

        public MxMultiValue() { }

        public override void Clear()
        {
            foreach (var v in Properties.Values)
                v.Clear();
            base.Clear();
        }

        public override void Compact(IValue o) 
        {  }

        public override void CopyTo(IValue obj)
        {
            var to = obj as MxMultiValue;
            if (to == null)
                throw new MxInvalidCastException(obj, GetType().Name);
            // Properties are copied before base.CopyTo runs; a target that is not an MxMultiValue
            // throws MxInvalidCastException.
            CopyToProperties(to, this);
            base.CopyTo(obj);
        }

        protected void CopyToProperties(MxMultiValue to, IScope scope)
        {
            foreach (var scode in scope.GetScope())
            {
                if (TryGetProperty(scode, out IValue p))
                {
                    // A property with neither value nor metadata clears the target's matching
                    // property, creating it there if needed, so no stale value is left behind.
                    // Codes in scope that this object lacks are skipped.
                    if (p.HasValue || p.HasMetadata)
                        p.CopyTo(to.Property2(scode));
                    else to.Property2(scode).Clear();
                }
            }
        }

        public override int GetETag()
        {
            int h = 19;
            // Ordering by key makes the result independent of insertion order. For two properties
            // with ETags 5 and 7: 19*31+5 = 594, then 594*31+7 = 18421. Null entries and
            // aProperties are not included.
            foreach (var p in Properties.OrderBy(c => c.Key))
            {
                if (p.Value != null) h = h * 31 + p.Value.GetETag();
            }
            return h;
        }

        #region 管理属性

        /// <param name="scode">原始属性子编码</param>
        public bool HasProperty(string scode)
        {
            return TryGetProperty(scode, out IValue v);
        }

        /// <param name="scode">原始属性子编码</param>
        public bool HasPropertyValue(string scode)
        {
            // True only when the property already exists and ModelHelpers.HasValue accepts it;
            // unlike Property, this never creates the property.
            return TryGetProperty(scode, out IValue v)
                ? ModelHelpers.HasValue(v)
                : false;
        }

        /// <param name="scode">原始属性子编码</param>
        public static bool HasPropertyValue(IValue o, string scode)
        {
            var m = o as MxMultiValue;
            return m == null ? false :
                m.HasPropertyValue(scode);
        }

        /// <param name="scode">原始属性子编码</param>
        /// <typeparam name="T">属性类型</typeparam>
        public bool HasPropertyValue<T>(string scode, Func<T, bool> check) where T : class, IValue
        {
            // The check runs only when the property exists, has a value and is a T; in every other
            // case the result is false.
            if (!TryGetProperty(scode, out IValue v)) return false;
            if (!v.HasValue) return false;
            T p = v as T;
            if (p == null) return false;
            return check(p);
        }

        /// <param name="scode">原始属性子编码</param>
        /// <typeparam name="T">属性类型</typeparam>
        public bool ExecuteIfPropertyHasValue<T>(string scode, Action<T> fn) where T : class, IValue
        {
            // Same gating as HasPropertyValue<T>; the return value tells whether fn ran.
            if (!TryGetProperty(scode, out IValue v)) return false;
            if (!v.HasValue) return false;
            T p = v as T;
            if (p == null) return false;
            fn(p);
            return true;
        }

        /// <param name="scode">原始属性子编码</param>
        /// <typeparam name="T">属性类型</typeparam>
        public V GetValueOrDefault<T, V>(string scode, Func<T, V> fn) where T : class, IValue
        {
            // fn receives null both when the property is missing and when it is not a T, so it
            // must handle null.
            if (!TryGetProperty(scode, out IValue p)) return fn(null);
            return fn(p as T);
        }

        /// <param name="scode">原始属性子编码</param>
        /// <typeparam name="T">属性类型</typeparam>
        public T Property<T>(string scode) where T : class, IValue
        {
            // Creates the property if missing; returns null when the code is unknown to the schema
            // or the value is not a T.
            return GetOrCreateProperty(scode) as T;
        }

        /// <param name="fcode">原始属性子编码</param>
        public IValue Property2(string fcode)
        {
            return GetOrCreateProperty(fcode);
        }

        /// <param name="scode">原始属性子编码</param>
        public IValue this[string scode]
        {
            get { return Property2(scode); }
        }

        #endregion

        #region Property管理实现

        /// <param name="fcode">原始属性子编码</param>
        public bool TryGetProperty(string fcode, out IValue p)
        {
            p = null;
            // ResolvePropertyCode returns the leading sub-code and leaves the rest in fcode, with
            // fcode null when nothing follows.
            string scode = ResolvePropertyCode(ref fcode);
            if (!Properties.TryGetValue(scode, out IValue v) &&
                !aProperties.TryGetValue(scode, out v)) return false;
            // A remaining code can only be resolved inside a nested MxMultiValue; any other value
            // type makes the lookup fail.
            if (fcode != null)
            {
                var m = v as MxMultiValue;
                return m == null ? false :
                    m.TryGetProperty(fcode, out p);
            }
            else p = v;
            return p != null;
        }

        /// <param name="fcode">原始属性子编码</param>
        public bool TryGetProperty<T>(string fcode, out T p) where T : class, IValue
        {
            p = null;
            if (!TryGetProperty(fcode, out IValue v)) return false;
            p = v as T;
            return true;
        }

        /// <param name="fcode">原始属性子编码</param>
        public IValue GetOrCreateProperty(string fcode)
        {
            string scode = ResolvePropertyCode(ref fcode);
            if (!Properties.TryGetValue(scode, out IValue v) &&
                !aProperties.TryGetValue(scode, out v))
            {
                // fsch starts null so the subclass looks up the field schema itself; it must set
                // fsch whenever it returns a value, because fsch.Code is used to register it. A
                // null result means the code is unknown and nothing is added.
                MxFieldSchema fsch = null;
                v = CreateProperty(scode, ref fsch);
                if (v == null) return null;
                AddProperty(scode, fsch.Code, v);
            }
            if (fcode != null)
            {
                var m = v as MxMultiValue;
                return m == null ? null :
                    m.GetOrCreateProperty(fcode);
            }
            return v;
        }

        /// <param name="scode">属性编码（完整查找）</param>
        /// <param name="code">属性代码</param>
        /// <param name="v">属性值容器</param>
        protected void AddProperty(string scode, FieldCode code, IValue v)
        {
            // A field code can carry several IDs. The ID equal to scode goes into Properties and
            // every other ID into aProperties, all pointing at the same value; an ID already
            // present keeps its earlier value.
            foreach (var cid in code.GetIDs())
            {
                if (FieldCode.Equals(cid, scode))
                {
                    if (Properties.TryGetValue(cid, out IValue o))
                        continue;
                    Properties.Add(cid, v);
                }
                else
                {
                    if (aProperties.TryGetValue(cid, out IValue o))
                        continue;
                    aProperties.Add(cid, v);
                }
            }
        }

        protected void DelProperty(FieldCode code)
        {
            // Removes every ID of the code from both dictionaries, undoing AddProperty.
            foreach (var cid in code.GetIDs())
            {
                Properties.Remove(cid);
                aProperties.Remove(cid);
            }
        }

        #endregion

        #region Scope

        public IEnumerable<KeyValuePair<string, IValue>> GetProperties()
        {
            return Properties;
        }

        public bool Contains(string scode)
        {
            if (Properties.ContainsKey(scode)) return true;
            if (aProperties.ContainsKey(scode)) return true;
            return false;
        }

        public IEnumerable<string> GetScope()
        {
            // Returns a snapshot list, so callers may create properties while iterating without
            // invalidating the enumeration.
            return Properties.Keys.ToList();
        }

        /// <summary>
        /// Looks up scode directly, without ResolvePropertyCode, and returns null when the property
        /// is missing or is not an IScope.
        /// </summary>
        public IScope GetPropertyScope(string scode)
        {
            if (Properties.TryGetValue(scode, out IValue v) && v is IScope)
                return (IScope)v;
            if (aProperties.TryGetValue(scode, out v) && v is IScope)
                return (IScope)v;
            return null;
        }

        public void SetScope(IScope scope)
        {
            // The scope is always the keys of Properties and cannot be replaced.
            throw new NotSupportedException("MxMultiValue.SetScope");
        }

        #endregion

        public override bool Equals(object obj)
        {
            return Equals(obj as MxMultiValue);
        }

        public virtual bool Equals(MxMultiValue o)
        {
            if (o == null) return false;

            // Equal only when both hold the same keys in Properties with pairwise equal values;
            // aProperties is ignored.
            if (Properties.Count != o.Properties.Count) return false;
            foreach (var f in Properties)
            {
                if (!o.Properties.TryGetValue(f.Key, out IValue v))
                    return false;
                if (f.Value != null)
                {
                    if (!f.Value.Equals(v)) return false;
                }
                else
                {
                    if (v != null) return false;
                }
            }
            return true;
        }

        public virtual bool EqualsSubset(MxMultiValue o)
        {
            if (o == null) return false;
            // Requires this to have at least as many entries as o, then compares only keys present
            // in both; keys that o lacks are skipped. For example, with this {a, b} and o {a},
            // only a is compared.
            if (Properties.Count < o.Properties.Count) return false;
            foreach (var f in Properties)
            {
                if (!o.Properties.TryGetValue(f.Key, out IValue v))
                    continue;
                if (f.Value != null)
                {
                    if (!f.Value.Equals(v)) return false;
                }
                else
                {
                    if (v != null) return false;
                }
            }
            return true;
        }

        public virtual bool Equals(IValue o)
        {
            return Equals(o as MxMultiValue);
        }

        public override int GetHashCode()
        {
            int h = 19;
            // Same computation as GetETag, so equal ETags give equal hash codes.
            foreach (var p in Properties.OrderBy(c => c.Key))
            {
                if (p.Value != null) h = h * 31 + p.Value.GetETag();
            }
            return h;
        }
    }
}
