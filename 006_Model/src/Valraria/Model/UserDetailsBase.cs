/*
 * Generic base for objects described by a UserDetailsBaseSchema: it keeps the schema, exposes the
 * key stored in the REFID property, and builds properties on demand from the schema.
 */
using System;
using System.Collections.Generic;
using Valraria.Data;
using Valraria.Struct;

namespace Valraria.Model
{
    public abstract class UserDetailsBase<T>
      : MxObject
      where T : UserDetailsBaseSchema
    {
        public UserKey Key { get { return Property<UserKey>(MAXID.REFID); } }
        public T Schema { get; protected set; }

        public override string DisplayValue { get { return null; } }

        public override MxKey GetKey()
        {
            return Key;
        }

        public UserDetailsBase(T sch)
        {
            Schema = sch;
        }

        /// <summary>
        /// A non-null key is copied into the existing REFID property rather than replacing it; null
        /// clears that property.
        /// </summary>
        public void ResetKey(UserKey key)
        {
            if (key != null)
                key.CopyTo(Property<UserKey>(MAXID.REFID));
            else
                Property<UserKey>(MAXID.REFID).Clear();
        }

        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
            {
                // Without a supplied field schema, the code is looked up in the object's schema,
                // and an unknown code yields null.
                fsch = ((MxMultiValueSchema)this.Schema)[scode];
                if (fsch == null)
                    return null;
            }
            return fsch.CreateObject<IValue>();
        }
    }
}
