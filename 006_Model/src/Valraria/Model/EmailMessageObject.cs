using System.Linq;

namespace Valraria.Model
{
    /// <summary>
    /// An object for the email message entity where properties are set via a properties collection.
    /// </summary>
    public class EmailMessageObject : MxObject, IEmailMessageObject
    {
        /// <summary>
        /// The schema of this object.
        /// </summary>
        public EmailMessageSchema Schema { get; protected set; }
        /// <summary>
        /// A convenience method to get the key.
        /// </summary>
        public EmailMessageKey Key { get { return Property<EmailMessageKey>("_key"); } }
        /// <summary>
        /// <see cref="IMxObject.DisplayValue"/>
        /// </summary>
        public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }
        
        /// <summary>
        /// Constructs an EmailMessage from the supplied schema.
        /// </summary>
        /// <param name="sch"></param>
        public EmailMessageObject(EmailMessageSchema sch) { this.Schema = sch; }
        /// <summary>
        /// <see cref="IEntityObject.GetKey"/>
        /// </summary>
        /// <returns></returns>
        public override MxKey GetKey() { return Key; }
        /// <summary>
        /// <see cref="MxObject.CreateProperty"/>
        /// </summary>
        /// <param name="scode"></param>
        /// <param name="fsch"></param>
        /// <returns></returns>
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            // The schema may not know the code; a null result reports that no property exists
            // rather than throwing.
            if (fsch == null) { fsch = Schema[scode]; if (fsch == null) { return null; } }
            return fsch.CreateObject<IValue>();
        }
        /// <summary>
        /// Resets the key part of the object, with the specified key. If the supplied key is null, the key will be cleared to an empty key.
        /// </summary>
        /// <param name="key"></param>
        public void ResetKey(EmailMessageKey key)
        {
            // The key is copied into the existing "_key" value, so callers holding that key object
            // see the change.
            if (key != null) { key.CopyTo(Property<EmailMessageKey>("_key")); }
            else { Property<EmailMessageKey>("_key").Clear(); }
        }
        /// <summary>
        /// Copies the properties from this object to the destination object with the given scope.
        /// </summary>
        /// <param name="_to"></param>
        /// <param name="scope"></param>
        public override void CopyTo(IObject _to, IScope scope)
        {
            // The destination must be an EmailMessageObject; any other type is rejected before
            // anything is written.
            var to = _to as EmailMessageObject;
            if (to == null) { throw new MxInvalidCastException(_to, Schema.ValrariaType); }
            // The destination takes this schema first, so its properties are created from the same
            // field definitions.
            to.Schema = Schema;
            // A null scope means this object's own scope, so every property it covers is copied.
            if (scope == null) { scope = this; }
            foreach (var scode in scope.GetScope())
            {
                // An unset value is still copied when the field is nullable, so the destination is
                // cleared rather than keeping an old value.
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
            // Subclasses of EmailMessageObject also pass this check; equality of values is left to
            // the base.
            if (typeof(EmailMessageObject).IsAssignableFrom(o.GetType()) == false) { return false; }
            return base.Equals(o);
        }
        /// <summary>
        /// <see cref="IMxObject.ToString()"/>
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string dstr;
            // The bracket is left open here, so the result has no closing "]".
            if (HasValue == false) { dstr = "<NULL>"; }
            else if (HasPropertyValue("name")) { dstr = "[" + this["name"].ToString(); }
            else if (HasPropertyValue("subject")) { dstr = "[" + this["subject"].ToString(); }
            else { dstr = "[UNNAMED"; }
            return dstr;
        }
        /// <summary>
        /// <see cref="MxObject.ResolvePropertyCode(ref string)"/>
        /// </summary>
        /// <param name="fcode"></param>
        /// <returns></returns>
        protected override string ResolvePropertyCode(ref string fcode)
        {
            // The code is first made relative to this schema's ID, then the property code is taken
            // from it.
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }
    }
}
