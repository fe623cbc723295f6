namespace Valraria.Model
{
    /// <summary>
    /// Provides an implementation of IColumnSetupObject.
    /// </summary>
    public class ColumnSetupObject : MxObject, IColumnSetupObject
    {
        /// <summary>
        /// The schema of this object.
        /// </summary>
        public ColumnSetupSchema Schema { get; protected set; }
        /// <summary>
        /// A convenience method to get the key.
        /// </summary>
        public ColumnSetupKey Key { get { return Property<ColumnSetupKey>("_key"); } }
        /// <summary>
        /// <see cref="IMxObject.DisplayValue"/>
        /// </summary>
        public override string DisplayValue { get { return null; } }
        /// <summary>
        /// These fields are never set in the shown code, so FullAccess and ReadAccess return null
        /// unless a subclass assigns them.
        /// </summary>
        protected string fullAccess, readAccess;

        /// <summary>
        /// Constructs a ColumnSetup object from the supplied schema.
        /// </summary>
        /// <param name="sch"></param>
        public ColumnSetupObject(ColumnSetupSchema sch)
        {
            // Schema is required by CopyTo, CreateProperty and ResolvePropertyCode; a null schema
            // fails at first use.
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
        public void ResetKey(ColumnSetupKey key)
        {
            // The key is copied into the existing "_key" value instead of replacing it.
            if (key != null) { key.CopyTo(Property<ColumnSetupKey>("_key")); }
            else { Property<ColumnSetupKey>("_key").Clear(); }
        }
        /// <summary>
        /// Copies the properties from this object to the destination object with the given scope.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="scope"></param>
        public override void CopyTo(IObject o, IScope scope = null)
        {
            // Only a ColumnSetupObject can receive the copy; other types raise
            // MxInvalidCastException.
            var to = o as ColumnSetupObject;
            if (to == null) { throw new MxInvalidCastException(o, Schema.ValrariaType); }
            // The schema is shared before copying so the destination resolves the same fields.
            to.Schema = Schema;
            if (scope == null) { scope = this; }
            foreach (var scode in scope.GetScope())
            {
                // Unset non-nullable values are skipped; unset nullable ones are copied so the
                // destination ends up unset too.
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
            // Subclasses pass this type check; the base compares the values.
            if (typeof(ColumnSetupObject).IsAssignableFrom(o.GetType()) == false) { return false; }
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
            // Unlike the other objects, a code the schema does not know is not checked for null
            // here, so CreateObject is called on a null schema.
            if (fsch == null) { fsch = Schema[scode]; }
            return fsch.CreateObject<IValue>();
        }
        /// <summary>
        /// <see cref="IMxObject.ToString()"/>
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string dstr;
            // Preference order is name, then value; the brackets show which one was used.
            if (HasValue == false) { dstr = "<NULL>"; }
            else if (HasPropertyValue("name")) { dstr = "[" + this["name"].ToString() + "]"; }
            else if (HasPropertyValue("value")) { dstr = "(" + this["value"].ToString() + ")"; }
            else { dstr = "<UNNAMED>"; }
            return dstr;
        }
        /// <summary>
        /// <see cref="MxObject.ResolvePropertyCode(ref string)"/>
        /// </summary>
        /// <param name="fcode"></param>
        /// <returns></returns>
        protected override string ResolvePropertyCode(ref string fcode)
        {
            // Relative codes are resolved against this schema's ID before the property code is
            // extracted.
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }

        public string FullAccess { get { return fullAccess; } }
        public string ReadAccess { get { return readAccess; } }
    }
}
