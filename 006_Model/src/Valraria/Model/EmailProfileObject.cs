/*
 * Represents an e-mail profile record whose field values are created from its EmailProfileSchema
 * on demand, with its key kept in the PK property. Property codes are made relative to the schema
 * code before lookup, and ToString labels the record by its ID or NAME field.
 */
using System;

namespace Valraria.Model
{
    public class EmailProfileObject : MxObject, IEmailProfileObject
    {
        private EmailProfileSchema _schema;

        public EmailProfileSchema Schema { get { return _schema; } protected set { _schema = value; } }

        public EmailProfileKey Key { get { return Property<EmailProfileKey>(FieldCode.PK); } }

        public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }

        public EmailProfileObject(EmailProfileSchema sch)
        {
            Schema = sch;
        }

        public override MxKey GetKey()
        {
            return Key;
        }

        public void ResetKey(EmailProfileKey key)
        {
            // The key's content is copied into the existing PK value, or that value is cleared
            // when null is passed.
            if (key != null) key.CopyTo(Property<EmailProfileKey>(FieldCode.PK));
            else Property<EmailProfileKey>(FieldCode.PK).Clear();
        }

        public override void CopyTo(IObject _to, IScope scope = null)
        {
            // The target must be an EmailProfileObject or subclass. Its schema is not reassigned
            // here; the properties are handed to CopyToProperties along with the scope.
            if (!(_to is EmailProfileObject to))
                throw new MxInvalidCastException(_to, Schema.ValrariaType);
            
            CopyToProperties(to, scope);
        }

        public override bool Equals(MxObject o)
        {
            if (o is null || !typeof(EmailProfileObject).IsAssignableFrom(o.GetType())) return false;

            return base.Equals(o);
        }

        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            // An explicit field schema is used first, then the schema entry for the code; an
            // unknown code yields null.
            if (fsch == null && (fsch = Schema[scode]) == null) return null;

            return fsch.CreateObject<IValue>();
        }


        public override string ToString()
        {
            // The ID field is preferred, then NAME, then the first property with a value, and
            // [EMPTY] when nothing is set.
            if (HasPropertyValue(StringTable.GetString(16879))) return "[ ID=" + this[StringTable.GetString(16879)].ToString() + " ]";
            if (HasPropertyValue(StringTable.GetString(61360)))
                return "[ NAME=" + this[StringTable.GetString(61360)].ToString() + " ]";
            if (HasValue)
            {
                foreach (var value in this.Properties.Keys)
                    if (this.Properties[value].HasValue) return "[ " + value + "=" + this[value].ToString() + " ]";
            }

            return "[EMPTY]";
        }

        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }
    }
}
