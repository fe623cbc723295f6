namespace Valraria.Model
{
    /// <summary>
    /// Provides an implementation of IFavoriteListObject.
    /// </summary>
    public class FavoriteListObject : MxObject, IFavoriteListObject
    {
        /// <summary>
        /// The schema of this object.
        /// </summary>
        public FavoriteListSchema Schema { get; protected set; }
        /// <summary>
        /// A convenience method to get the key.
        /// </summary>
        public FavoriteListKey Key { get { return Property<FavoriteListKey>("_key"); } }
        /// <summary>
        /// <see cref="IMxObject.DisplayValue"/>
        /// </summary>
        public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }
        /// <summary>
        /// Never assigned in the shown code; the access properties return null unless a subclass
        /// sets them.
        /// </summary>
        protected string fullAccess, readAccess;

        /// <summary>
        /// Constructs a FavoriteList from the supplied schema.
        /// </summary>
        /// <param name="sch"></param>
        public FavoriteListObject(FavoriteListSchema sch) 
        { 
            Schema = sch;
        }
        /// <summary>
        /// <see cref="IEntityObject.GetKey"/>
        /// </summary>
        /// <returns></returns>
        public override MxKey GetKey() { return Key; }
        /// <summary>
        /// Resets the key part of the object, with the specified key. If the supplied key is null, the key will be cleared to an empty key.
        /// </summary>
        /// <param name="key"></param>
        public void ResetKey(FavoriteListKey key)
        {
            // The supplied key is copied into the existing "_key" value.
            if (key != null) { key.CopyTo(Property<FavoriteListKey>("_key")); }
            else { Property<FavoriteListKey>("_key").Clear(); }
        }
        /// <summary>
        /// Copies the properties from this object to the destination object with the given scope.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="scope"></param>
        public override void CopyTo(IObject o, IScope scope = null)
        {
            // Only a FavoriteListObject can receive the copy.
            var to = o as FavoriteListObject;
            if (to == null) { throw new MxInvalidCastException(o, Schema.ValrariaType); }
            // The schema is shared first so the destination's properties come from the same field
            // definitions.
            to.Schema = Schema;
            if (scope == null) { scope = this; }
            foreach (var scode in scope.GetScope())
            {
                // Nullable unset values are still copied, which clears them in the destination.
                if (!HasPropertyValue(scode) && Schema[scode].Nullable == false) { continue; } // Do nothing if the value is not set.
                Property<IValue>(scode).CopyTo(to.Property<IValue>(scode)); // Copy the values.
            }
        }
        /// <summary>
        /// <see cref="IObject.Equals(IObject)"/>
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public override bool Equals(MxObject o)
        {
            if (o == null) { return false; }
            // Subclasses are accepted; values are compared by the base.
            if (typeof(FavoriteListObject).IsAssignableFrom(o.GetType()) == false) { return false; }
            return base.Equals(o);
        }
        /// <summary>
        /// <see cref="MxObject.CreateProperty"/>
        /// </summary>
        /// <param name="scode"></param>
        /// <param name="fsch"></param>
        /// <returns></returns>
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            // Unknown codes give a null property instead of an exception.
            if (fsch == null) { fsch = Schema[scode]; if (fsch == null) { return null; } }
            return fsch.CreateObject<IValue>();
        }
        /// <summary>
        /// <see cref="IMxObject.ToString()"/>
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Name and value are checked before HasValue, so either one wins over the generic
            // form.
            if (HasPropertyValue("name")) { return "[" + this["name"].ToString() + "]"; }
            else if (HasPropertyValue("value")) { return "(" + this["value"].ToString() + ")"; }
            else if (HasValue)
            {
                // The first property with a value is shown with its key; the prefix comes from the
                // string table.
                foreach (var key in Properties.Keys) { if (Properties[key].HasValue) { return StringTableLoader.GetString(17949) + key + ":" + this[key].ToString() + "]"; } }
            }
            // Also reached when HasValue is true but no single property reports a value.
            return "<NULL>";
        }
        /// <summary>
        /// <see cref="MxObject.ResolvePropertyCode(ref string)"/>
        /// </summary>
        /// <param name="fcode"></param>
        /// <returns></returns>
        protected override string ResolvePropertyCode(ref string fcode)
        {
            // Relative codes are resolved against this schema's ID first.
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }

        public string FullAccess { get { return fullAccess; } }
        public string ReadAccess { get { return readAccess; } }
    }
}
