/*
 * Holds one recent entry as a property bag driven by its schema. Values come from the
 * RecentEntrySchema given at construction, and the key is the RecentEntryKey in KEY_ID. CopyTo
 * moves field values to another RecentEntryObject for a chosen scope, Equals compares values in
 * the base class only against RecentEntryObject instances, and ToString labels the entry.
 */
using Valraria.Collections;
using Valraria.Data;
using System;

namespace Valraria.Model
{
    /// <summary>
    /// Recent Data Class.
    /// </summary>
    public class RecentEntryObject : MxObject, IRecentEntryObject
    {
        #region Section

        public RecentEntrySchema Schema { get; protected set; }
        #endregion
        #region Key

        public RecentEntryKey Key => Property<RecentEntryKey>(FieldName.KEY_ID);
        #endregion
        /// <summary>
        /// Always null here.
        /// </summary>
        public override string DisplayValue => null;

        public RecentEntryObject(RecentEntrySchema sch) { Schema = sch; }

        public override MxKey GetKey() { return Key; }
        #region Key

        public void ResetKey(RecentEntryKey key)
        {
            // A non-null key is copied into the existing key property, and a null key clears it.
            if (key != null) key.CopyTo(Property<RecentEntryKey>(FieldName.KEY_ID));
                else Property<RecentEntryKey>(FieldName.KEY_ID).Clear();
        }
        #endregion
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch) { fsch = fsch ?? Schema[scode]; return fsch.CreateObject<IValue>(); }

        public override void CopyTo(IObject _to, IScope scope)
        {
            var to = _to as RecentEntryObject;

            // Also thrown when _to is null, since the as cast then yields null.
            if (to == null)
                throw new MxInvalidCastException(_to, Schema.ValrariaType);

            // The target takes this object's schema instance, so both objects then resolve fields
            // through the same schema.
            to.Schema = Schema;

            // The scope argument picks which field codes are copied; with no scope, or a scope
            // that returns null, this object's own scope is used.
            foreach (var fs in scope?.GetScope() ?? this.GetScope())
            {
                // Fields without a value are skipped unless their schema marks them Nullable, so
                // nullable fields are copied even when empty.
                if (!this.HasPropertyValue(fs) && !Schema[fs].Nullable)
                    continue;

                this.Property<IValue>(fs).CopyTo(to.Property<IValue>(fs));
            }
        }

        public override bool Equals(MxObject o)
        {
            if (o == null)
                return false;

            if (!typeof(RecentEntryObject).IsAssignableFrom(o.GetType()))
                return false;

            return base.Equals((MxMultiValue)o);
        }

        public override string ToString()
        {
            string res;
            if (HasValue)
            {
                if (HasPropertyValue(FieldName.NAME))
                    res = "'" + this[FieldName.NAME].ToString();
                else
                    if (HasPropertyValue(StringTable.GetString(16571)))
                    res = "'" + this[StringTable.GetString(16571)].ToString();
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
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);

            return FieldCode.ParseScode(ref fcode);            
        }
    }
}
