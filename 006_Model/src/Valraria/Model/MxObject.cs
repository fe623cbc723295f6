/*
 * Base for objects that own a key: hashing follows the key's text, and copying moves properties
 * under a scope before the base value copy. Helpers read a parent key and the display text.
 */
using System;

namespace Valraria.Model
{
    public abstract partial class MxObject : MxMultiValue, IObject
    {
        public MxObject()
            : base()
        {
        }

        public abstract MxKey GetKey();

        public virtual void CopyTo(IObject obj, IScope scope)
        {
            var multi = obj as MxMultiValue;
            if ( multi == null)
                throw new MxInvalidCastException( obj, GetType().Name );

            CopyToProperties( multi, scope );

            base.CopyTo((IValue)obj);
        }

        public virtual bool Equals(MxObject o) { return base.Equals(o); }

        public override bool Equals(object o)
        {
            // An argument that is not an MxObject reaches Equals(MxObject) as null.
            return Equals(o as MxObject);
        }

        public override int GetHashCode()
        {
            // Returns 0 when there is no key or the key has no value, which matches
            // MxKey.GetHashCode.
            var key = GetKey();
            if (key != null && GetKey().HasValue)
                return GetKey().Value.GetHashCode();
            return 0;
        }

        public static MxKey GetParentKey(IMultiValue obj)
        {
            //  first get a Parent value for records
            var key = Mutable.GetKey(obj.Property<Mutable>("Parent"));
            //  hunt for reports key if none found
            if (!ModelHelpers.HasValue(key))
                key = Mutable.GetKey(obj.Property<Mutable>("ReportsTo"));
            // May still be empty when neither Parent nor ReportsTo yields a key.
            return key;
        }

        public string GetDisplayValue()
        {
            // A missing property gives an empty string, not null.
            if (HasProperty("DisplayValue"))
                return this.Property<StringValue>("DisplayValue").Value;
            else
                return String.Empty;
        }
    }
}
