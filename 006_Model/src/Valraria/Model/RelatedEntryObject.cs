/*
 * Holds one related entry as a property bag driven by its schema. Values come from the
 * RelatedEntrySchema given at construction, and the key is the RelatedEntryKey in KEY_ID. CopyTo
 * copies scoped field values into another RelatedEntryObject, Equals compares values in the base
 * class only for RelatedEntryObject instances, and ToString labels the entry by name or by its
 * relate-to field.
 */
using Valraria.Collections;
using Valraria.Data;
using System;
using System.Data.Common;

namespace Valraria.Model
{
    /// <summary>
    /// RelatedEntry Entry Data Class.
    /// </summary>
    public class RelatedEntryObject : MxObject, IRelatedEntryObject
    {
        #region Section

        public RelatedEntrySchema Schema { get; protected set; }
        #endregion
        #region Key

        public RelatedEntryKey Key => Property<RelatedEntryKey>(FieldName.KEY_ID);
        #endregion
        /// <summary>
        /// Always null for related entries.
        /// </summary>
        public override string DisplayValue => null;

        public RelatedEntryObject(RelatedEntrySchema sch) { Schema = sch; }
        public override MxKey GetKey() { return Key; }
        /// <summary>
        /// Falls back to Schema[scode] when no field schema is given, and hands the schema it used
        /// back through fsch.
        /// </summary>
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch) { fsch = fsch ?? Schema[scode]; return fsch.CreateObject<IValue>(); }
        #region Key

        /// <summary>
        /// Keeps the existing key property and only changes its contents: a null argument clears
        /// it, and any other key is copied into it.
        /// </summary>
        public void ResetKey(RelatedEntryKey key) { if (key != null) key.CopyTo(Property<RelatedEntryKey>(FieldName.KEY_ID)); else Property<RelatedEntryKey>(FieldName.KEY_ID).Clear(); }
        #endregion
        public override void CopyTo(IObject _to, IScope scope)
        {
            var to = _to as RelatedEntryObject;

            // Also thrown when _to is null, because the as cast then gives null.
            if (to == null)
                throw new MxInvalidCastException(_to, Schema.ValrariaType);

            // Source and target share one schema instance after this assignment.
            to.Schema = Schema;

            // Copies only the field codes of the given scope, or of this object's own scope when
            // no scope is passed.
            foreach (var fs in scope?.GetScope() ?? this.GetScope())
            {
                // An empty field is still copied when its schema is Nullable; a field that is
                // empty and not nullable leaves the target's property untouched.
                if (!this.HasPropertyValue(fs) && !Schema[fs].Nullable)
                    continue;

                this.Property<IValue>(fs).CopyTo(to.Property<IValue>(fs));
            }
        }

        public override bool Equals(MxObject o)
        {
            if (o == null)
                return false;

            if (!typeof(RelatedEntryObject).IsAssignableFrom(o.GetType()))
                return false;

            // Reached only when o is a RelatedEntryObject or a subclass of it.
            return base.Equals((MxMultiValue)o);
        }

        public override string ToString()
        {
            string res;
            if (HasValue)
            {
                // Label priority is NAME, then P_RELATEDENTRY_RELATE_TO, then 'undefined';
                // "(empty)" when the object holds no value.
                if (HasPropertyValue(FieldName.NAME))
                    res = "'" + this[FieldName.NAME].ToString();
                else
                    if (HasPropertyValue(FieldName.P_RELATEDENTRY_RELATE_TO))
                        res = "'" + this[FieldName.P_RELATEDENTRY_RELATE_TO].ToString();
                    else
                        res = "'undefined'";
            }
            else
            {
                res = "(empty)";
            }
            return res;
        }

        protected override string ResolvePropertyCode(ref string fcode)
        {
            // Turns fcode into a code relative to this schema, then splits off and returns its
            // scode.
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);

            return FieldCode.ParseScode(ref fcode);            
        }
    }
}
