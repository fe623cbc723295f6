/*
 * Represents one search catalog entry as a property bag keyed by the SearchCatalogKey stored under
 * MxValue.ID_CODE. Its display value comes from the schema, and ToString falls back to the first
 * street line when no display value is stored. CopyTo moves field values into another entry,
 * limited to a scope when one is given.
 */
using System;
using System.Collections.Generic;

namespace Valraria.Model
{
    public class SearchCatalogObject : MxObject, ISearchCatalogObject
    {
        /// <summary>Code of the first street line shown when the entry has no display value.</summary>
        private const string Street1_SCode = "Street1";
        private SearchCatalogSchema searchCatalogSchema;

        #region IValrariaObject

        public SearchCatalogSchema Schema { get { return searchCatalogSchema; } protected set { searchCatalogSchema = value; } }

        #endregion

        public SearchCatalogKey Key
        {
            get
            {
                return Property<SearchCatalogKey>(MxValue.ID_CODE);
            }
        }

        public override string DisplayValue
        {
            get { return Schema.GetDisplayValue(this); }
        }

        public SearchCatalogObject(SearchCatalogSchema sch)
        {
            Schema = sch;
        }
        public override MxKey GetKey()
        {
            return Key;
        }

        /// <summary>
        /// Copies a non-null key into the stored key property instead of replacing it; null clears
        /// that property.
        /// </summary>
        public void ResetKey(SearchCatalogKey key)
        {
            if (key != null)
                key.CopyTo(Property<SearchCatalogKey>(MxValue.ID_CODE));
            else
                Property<SearchCatalogKey>(MxValue.ID_CODE).Clear();
        }

        #region overrids

        /// <summary>
        /// The target first takes this object's schema. Then each property of the scope is copied,
        /// using this object's own scope when none is given. A property without a value is skipped
        /// unless its field is nullable, so nullable fields are copied even when empty. Target
        /// properties outside the scope keep their values, and a target that is not a
        /// SearchCatalogObject throws.
        /// </summary>
        public override void CopyTo(IObject o, IScope scope = null)
        {
            var curder = o as SearchCatalogObject;

            if (curder == null) throw new MxInvalidCastException(o, this.Schema.ValrariaType);

            curder.Schema = this.Schema;

            foreach (var p in (scope ?? this).GetScope())
            {
                if (!HasPropertyValue(p) && !Schema[p].Nullable) continue;
                Property<IValue>(p).CopyTo(curder.Property<IValue>(p));
            }
        }

        /// <summary>
        /// Subclasses pass the type check; null and other types are unequal before the base
        /// comparison.
        /// </summary>
        public override bool Equals(MxObject o)
        {
            if (o == null) return false;
            if (!typeof(SearchCatalogObject).IsAssignableFrom(o.GetType())) return false;
            return base.Equals((MxMultiValue)o);
        }

        /// <summary>
        /// A null fsch is resolved from the schema by scode and returned to the caller through ref,
        /// then it builds the field's value.
        /// </summary>
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
                fsch = Schema[scode];

            return fsch.CreateObject<IValue>();
        }

        #endregion

        #region overrideable and instrumental

        /// <summary>
        /// Label precedence is the display value, then Street1, then the first property with a
        /// value as &lt;code=value&gt;, and finally "&lt;n/a&gt;".
        /// </summary>
        public override string ToString()
        {
            if (HasPropertyValue(MxValue.DISPLAYVALUE_CODE))
                return ("<" + this[MxValue.DISPLAYVALUE_CODE].ToString() + ">");

            else if (HasPropertyValue(Street1_SCode))
                return ("<" + this[Street1_SCode].ToString() + ">");

            else if (HasValue)
            {
                foreach (var code in this.Properties.Keys)
                {
                    if (Properties[code].HasValue)
                        return ("<" + code + "=" + this[code].ToString() + ">");
                }
            }
            return ("<n/a>");
        }

        /// <summary>
        /// Makes fcode relative to this schema's code ID and returns the scode that
        /// FieldCode.ParseScode extracts; fcode may change for the caller.
        /// </summary>
        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }

        #endregion
    }
}
