namespace Valraria.Model
{
    public class CustomizationStringObject : MxObject, ICustomizationStringObject
    {
        private CustomizationStringSchema _schema;

        public CustomizationStringSchema Schema
        {
            get { return _schema; }
            protected set { _schema = value; }
        }

        public CustomizationStringKey Key
        {
            get { return Property<CustomizationStringKey>("Key"); }
        }

        public override string DisplayValue
        {
            get { return null; }
        }

        public CustomizationStringObject(CustomizationStringSchema sch)
        {
            Schema = sch;
        }

        public override MxKey GetKey()
        {
            return Key;
        }

        /// <summary>
        /// The field schema is looked up by code only when the caller did not pass one; an unknown
        /// code yields null instead of a property.
        /// </summary>
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
                fsch = Schema[scode];
            if (fsch == null)
                return null;
            return fsch.CreateObject<IValue>();
        }

        /// <summary>
        /// reset the key to either the default or another given value
        /// </summary>
        /// <param name="key">if null the key is set to the default value other the the given</param>
        public void ResetKey(CustomizationStringKey key)
        {
            if (key != null)
                key.CopyTo(Property<CustomizationStringKey>("Key"));
            else
                Property<CustomizationStringKey>("Key").Clear();
        }

        /// <summary>
        ///     copy this object to the given other to be a duplicate
        /// </summary>
        /// <param name="_to"> object to copy to </param>
        /// <param name="scope"> copying scope </param>
        /// <exception cref="MxInvalidCastException">
        ///     if _to is not the concrete same type
        /// </exception>
        public override void CopyTo(IObject _to, IScope scope)
        {
            CustomizationStringObject to;
            // The loop runs at most once and only throws, acting as an if; the target must be a
            // CustomizationStringObject.
            for (to = _to as CustomizationStringObject; to == null;)
                throw new MxInvalidCastException(_to, Schema.ValrariaType);
            to.Schema = Schema;

            // With no scope given, the object's own scope decides which properties are copied.
            IScope copyScope = scope;
            if (scope == null)
                copyScope = this;

            foreach (var code in copyScope.GetScope())
            {
                // Empty properties are skipped unless the field is nullable, so a nullable empty
                // value clears the target's value while a non-nullable one leaves it as it was.
                if (!HasPropertyValue(code) && !Schema[code].Nullable)
                    continue;
                Property<IValue>(code).CopyTo(to.Property<IValue>(code));
            }
        }

        #region Equality Implementation

        /// <summary>
        /// is this object has a value and is considered the same as the given object
        /// </summary>
        /// <param name="o">the object to compare logical equality to</param>
        /// <returns>true if the objects are considered logically the same; false otherwise</returns>
        public override bool Equals(MxObject o)
        {
            for (; o == null;)
                return false;
            // A subclass instance counts as comparable, but the comparison still goes through the
            // base multi-value equality.
            if (!typeof(CustomizationStringObject).IsAssignableFrom(o.GetType()))
                return false;
            return base.Equals((MxMultiValue)o);
        }

        #endregion //Equality Implementation

        public override string ToString()
        {
            for (; !HasValue;)
                return "Empty Object";
            // Without an Id, PageSetup is preferred over FieldCode for the text.
            for (; !HasPropertyValue("Id");)
            {
                if (HasPropertyValue("PageSetup"))
                    return "PageSetup: " + this["PageSetup"];
                if (HasPropertyValue("FieldCode"))
                    return "FieldCode: " + this["FieldCode"];
                return "Key only Object";
            }
            return "Id: " + this["Id"];
        }

        protected override string ResolvePropertyCode(ref string fcode)
        {
            // The code is made relative to this schema's code before the short code is taken from
            // it.
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }
    }
}
