/*
 * Schema and value types for e-mail addresses, both single and as a multi-select list. The list
 * schema holds an item schema that validates and creates single EmailAddressField values, and the
 * list validates by running each item's own schema check. A field holds an address and an optional
 * display name, renders them as "name <address>", and parses that form through
 * System.Net.Mail.MailAddress. Equality compares the rendered text, ignoring case.
 */
using System;
using System.Collections.Generic;

namespace Valraria.Model
{
    public class EmailAddressEnumSchema : MxEnum2Schema<EmailAddressSchema>
    {
        public EmailAddressEnumSchema(IAccessContext ctx, FieldCode code)
            : base(@"Email Addresses", ctx, code)
        {
            // The item schema gets a code built from the list's code and "L".
            Item = new EmailAddressSchema(ctx, new FieldCode(code, @"L"));
            SingleSelect = false;
            HasOption = false;
        }

        /// <summary>
        /// A request for the list type or a base of it yields a list. A type that can hold a single
        /// field yields a field on the item schema, and anything else gives null.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(EmailAddressEnumField)))
                return new EmailAddressEnumField(this) as T;

            if (typeof(T).IsAssignableFrom(typeof(EmailAddressField)))
                return new EmailAddressField(Item) as T;

            return null;
        }

        /// <summary>
        /// A null or non-list value fails without setting a message; otherwise the first invalid
        /// item stops the check with its message.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null) return false;
            if (!typeof(EmailAddressEnumField).IsAssignableFrom(v.GetType()))
                return false;

            foreach (EmailAddressField f in (EmailAddressEnumField)v)
            {
                if (!f.Schema.Validate(f, ref msg))
                    return false;
            }
            return true;
        }
    }

    public class EmailAddressEnumField : MxEnum2List<EmailAddressEnumSchema, EmailAddressSchema, EmailAddressField>
    {
        public EmailAddressEnumField(EmailAddressEnumSchema schema) : base(schema) { }

    }

    public class EmailAddressSchema : MxFieldSchema
    {
        public override string ValrariaType => @"EMAIL_ADDRESS";

        public EmailAddressSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
        }

        /// <summary>
        /// A null or non-e-mail value fails with an empty message, an empty field passes, and a
        /// display name without an address fails. An exception from the address check counts as
        /// invalid.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null) return BuildMessage(ref msg, "");
            EmailAddressField email = v as EmailAddressField;
            if (email == null) return BuildMessage(ref msg, "");
            if (!email.HasValue) return true;
            if (string.IsNullOrEmpty(email.Address)) return BuildMessage(ref msg, @"no address");
            try
            {
                if (Valraria.Data.Email.IsValidEmailAddress(email.Address)) return true;
            }
            catch (Exception)
            {
            }
            return BuildMessage(ref msg, @"The e-mail address '{0}' is not valid.", email.Address);
        }

        /// <summary>
        /// Writes the message only when the caller passed a non-null string, and always returns
        /// false so callers can return its result directly.
        /// </summary>
        protected bool BuildMessage(ref string message, string fmt, params object[] args)
        {
            if (message != null)
                message = string.Format(fmt, args);
            return false;
        }

        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(EmailAddressField)))
                return new EmailAddressField(this) as T;

            return null;
        }
    }

    public class EmailAddressField : MxValue, IValue
    {
        private EmailAddressSchema schema;
        public EmailAddressSchema Schema
        {
            get { return schema; }
            protected set { schema = value; }
        }

        /// <summary>
        /// A display name alone counts as a value even when there is no address.
        /// </summary>
        public override bool HasValue => !string.IsNullOrEmpty(Address) || !string.IsNullOrEmpty(DisplayName);

        public string Value
        {
            get
            {
                return this.GetValue();
            }
        }

        private string address;
        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        private string displayName;
        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        public override string DisplayValue
        {
            get
            {
                if (HasValue)
                    return GetValue();
                return "";
            }
        }

        public EmailAddressField(EmailAddressSchema schema)
        {
            this.Schema = schema;
        }

        #region object
        public override void Clear()
        {
            Address = null;
            DisplayName = null;
            base.Clear();
        }

        public override void CopyTo(IValue dest)
        {
            EmailAddressField d = dest as EmailAddressField;
            // A destination of any other type, including null, throws before anything is copied.
            if (!(dest is EmailAddressField))
                throw new MxInvalidCastException(dest, Schema.ValrariaType, null);

            d.DisplayName = this.DisplayName;
            d.Address = this.Address;
            base.CopyTo(dest);
        }

        public override int GetETag()
        {
            return this.GetHashCode();
        }

        public override void Compact(IValue o)
        {
            throw new NotImplementedException();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EmailAddressField);
        }

        public override int GetHashCode()
        {
            if (HasValue) 
                return Value.GetHashCode();
            // All empty fields hash to zero; otherwise the hash comes from the rendered text.
            return 0;
        }

        public bool Equals(IValue o)
        {
            return Equals(o as EmailAddressField);
        }

        public bool Equals(EmailAddressField o)
        {
            if (o == null)
                return false;
            // Compares the rendered "name <address>" text, so the same address with different
            // display names is not equal.
            return string.Compare(Value, o.Value, StringComparison.InvariantCultureIgnoreCase) == 0;
        }
        #endregion object

        /// <summary>
        /// Without a display name the bare address is returned, which may be null.
        /// </summary>
        public string GetValue()
        {
            return string.IsNullOrEmpty(DisplayName)
                ? Address
                : string.Format(@"{0} <{1}>", DisplayName, Address);
        }

        /// <summary>
        /// The fields change only after MailAddress accepts the input, so on failure they keep
        /// their previous values and false is returned. An empty display name is stored as null.
        /// </summary>
        public bool ParseValue(string v)
        {
            try
            {
                var m = new System.Net.Mail.MailAddress(v);
                DisplayName = string.IsNullOrEmpty(m.DisplayName) ? null : m.DisplayName;
                Address = m.Address;
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            return HasValue ? Value : @"";
        }
    }
}
