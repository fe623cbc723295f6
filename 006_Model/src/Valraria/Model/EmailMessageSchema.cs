/*
 * Describes the fields of a stored email message and builds EmailMessageObject instances for it.
 * AddProperty registers only a fixed list of fields, each as a field code and a lambda that builds
 * its property schema; there is no user-defined field lookup. Nested enums name message states and
 * body formats. TypeSchema turns the stored body-format integer into display text.
 */
using System;
using System.Linq;

using Valraria.Data;

namespace Valraria.Model
{
    public class EmailMessageSchema : MxObjectSchema
    {
        /// <summary>
        /// By declaration order these values run from 0 (Unknown) to 4 (Failed).
        /// </summary>
        public enum Status
        {
            Unknown,
            Ready,
            InProgress,
            Done,
            Failed
        }

        public enum Type
        {
            Text,
            Html
        }

        public class TypeSchema : RefIntegerSchema
        {
            public TypeSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
            {
            }

            /// <summary>
            /// Maps the stored integer by Type's declaration order: 0 gives "Text", 1 gives "HTML",
            /// and any other number, such as 2 or -1, gives "Unknown".
            /// </summary>
            public override string GetDisplayValue(int value)
            {
                switch (value)
                {
                    case (int)Type.Text: return "Text";
                    case (int)Type.Html: return "HTML";
                    default: return "Unknown";
                }
            }
        }

        public static readonly VersionInfo Version_Current = new VersionInfo(0, 3);

        public override string ValrariaType => "EmailMessage";

        public EmailMessageSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = Version_Current;
            Entry = true;
        }

        /// <summary>
        /// Returns a new EmailMessageObject when T can hold one; for any other T it returns
        /// default(T), which is null.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(EmailMessageObject)))
                return new EmailMessageObject(this) as T;

            return default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // The key lambda wraps the key field schema in an EmailMessageKey.
            Add(new FieldCode(Code, MXFC.MXFC_MSG_ID), c => new MxEntityKeySchema(Field.EMAIL_MSG_ID, AContext, c, k => new EmailMessageKey(k)), propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_MSG_STIME), c => new UidSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_MSG_ETIME), c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_MSG_FROM), c => new EmailAddressSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_MSG_REPLYTO), c => new EmailAddressEnumSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_MSG_TO), c => new EmailAddressEnumSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_MSG_CC), c => new EmailAddressEnumSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_MSG_USER), c => new StringSchema(AContext, c), propertyName);
            // The type and subject fields get an empty operator list.
            Add(new FieldCode(Code, MXFC.MXFC_MSG_TYPE), c => new TypeSchema(AContext, c) { Queryable = new string[] { } }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_MSG_SUBJECT), c => new StringSchema(AContext, c) { Queryable = new string[] { } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(0x4072)), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[] { } }, propertyName);
            // Link and status are marked Internal, unsortable and without options. Status goes
            // through a plain IntegerSchema rather than a display-mapping schema like TypeSchema.
            Add(new FieldCode(Code, MXFC.MXFC_MSG_LINK), c => new StringSchema(AContext, c) { Queryable = new string[] { }, HasOption = false, Sortable = false, Internal = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_MSG_STATUS), c => new IntegerSchema(AContext, c) { Queryable = new string[] { }, HasOption = false, Sortable = false, Internal = true }, propertyName);
            // Attachments may be null; the third constructor argument is passed as null.
            Add(new FieldCode(Code, MXFC.MXFC_MSG_ATTACHMENT), c => new AttachmentEnumSchema(AContext, c, null) { Queryable = new string[] { }, HasOption = false, Sortable = false, Nullable = true }, propertyName);
        }

        /// <summary>
        /// Returns null for a null object, "" when there is no display-key value, and that value's
        /// string otherwise.
        /// </summary>
        public string GetDisplayValue(IEmailMessageObject o)
        {
            if (o == null)
                return null;

            if (o.HasPropertyValue(MxObjectSchema.DisplayKeyCode))
                return o.Property<IStringValue>(MxObjectSchema.DisplayKeyCode).Value;

            return "";
        }

        /// <summary>
        /// Only EmailMessageObject instances or subclasses reach DoValidate; null and any other
        /// type return false.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;

            if (!typeof(EmailMessageObject).IsAssignableFrom(v.GetType()))
                return false;

            return DoValidate(v as MxMultiValue, ref msg);
        }
    }
}
