/*
 * Holds one customization link record as a property bag whose properties are created on demand
 * from its CustomizationLinkSchema. The key lives in the "Lcode" property, and Key, GetKey and
 * ResetKey all read or write that property. CopyTo moves the schema across first and then each
 * property in scope. ResolvePropertyCode turns incoming field codes into codes relative to this
 * schema's code.
 */
using Valraria.Data;
using System;
using System.Collections.Generic;

namespace Valraria.Model
{
    public class CustomizationLinkObject : MxObject, ICustomizationLinkObject
    {
        public CustomizationLinkSchema Schema { get; protected set; }

        public CustomizationLinkKey Key
        {
            get { return Property<CustomizationLinkKey>(@"Lcode"); }
        }

        public override string DisplayValue
        {
            get
            {
                return null;
            }
        }

        public CustomizationLinkObject(CustomizationLinkSchema sch)
        {
            Schema = sch;
        }

        public override MxKey GetKey()
        {
            return Key;
        }

        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            // When the caller passes no field schema, it is looked up by short code, and the ref
            // argument hands the found schema back to the caller.
            if (fsch == null)
            {
                fsch = Schema[scode];
            }

            // A short code the schema does not define yields no property rather than an exception.
            if (fsch == null)
            {
                return null;
            }

            return fsch.CreateObject<IValue>();
        }

        public void ResetKey(CustomizationLinkKey key)
        {
            // The key is copied into the existing Lcode property rather than replacing it, and a
            // null key clears that property instead.
            if (key != null)
            {
                key.CopyTo(Property<CustomizationLinkKey>(@"Lcode"));
            }
            else
            {
                Property<CustomizationLinkKey>(@"Lcode").Clear();
            }
        }

        public override void CopyTo(IObject _to, IScope scope)
        {
            CustomizationLinkObject to = _to as CustomizationLinkObject;
            // Only a CustomizationLinkObject target is accepted; any other type throws before any
            // property is copied.
            if (to != null)
            {
                to.Schema = Schema;
            }
            else
            {
                throw new MxInvalidCastException(_to, Schema.ValrariaType);
            }

            if (scope == null)
            {
                // With no scope given, the object's own property scope decides what is copied.
                scope = this;
            }

            foreach (string pcode in scope.GetScope())
            {
                // Properties without a value are skipped unless their schema is nullable, so an
                // empty nullable property overwrites the target's value while an empty
                // non-nullable one leaves the target as it was.
                if (!HasPropertyValue(pcode) && !Schema[pcode].Nullable)
                {
                    continue;
                }

                Property<IValue>(pcode).CopyTo(to.Property<IValue>(pcode));
            }
        }

        public override bool Equals(MxObject o)
        {
            if (o == null)
            {
                return false;
            }

            if (typeof(CustomizationLinkObject).IsAssignableFrom(o.GetType()) == false)
            {
                return false;
            }

            return base.Equals(o);
        }

        public override string ToString()
        {
            string str;

            // The result is a fragment that starts with a comma, such as ", Name: Foo", or an
            // empty string when the object has no value.
            if (HasValue == false)
            {
                str = @"";
            }
            else if (HasPropertyValue(@"Name"))
            {
                str = @", Name: " + this[@"Name"].ToString();
            }
            else
            {
                str = @", no Name";
            }

            return str;
        }

        protected override string ResolvePropertyCode(ref string fcode)
        {
            // The code is first made relative to this schema's code ID, and then ParseScode takes
            // the property's short code from it, with fcode passed by ref.
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }
    }
}
