/*
 * Schema for a multi-select list of e-mail entries. Each entry uses one internal EmailSchema at
 * the sub-code GM, and this schema creates both the list and its entries.
 */
namespace Valraria.Model
{
    public class EmailEnumSchema : MxEnum2Schema<EmailSchema>
    {
        public EmailEnumSchema(IAccessContext ctx, FieldCode code) : base("EmailEnum", ctx, code)
        {
            Item = new EmailSchema(ctx, new FieldCode(code, "GM"))
            {
                Name = "Email",
                Internal = true,
            };

            SingleSelect = false;
            HasOption = false;
        }

        public override T CreateObject<T>()
        {
            // The list type is checked first, so a requested type that both classes satisfy gets
            // the list; any other type gets null.
            if (typeof(T).IsAssignableFrom(typeof(EmailEnumField)))
                return new EmailEnumField(this) as T;
            else if (typeof(T).IsAssignableFrom(typeof(EmailField)))
                return new EmailField(Item) as T;
            else
                return default(T);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v is null || !typeof(EmailEnumField).IsAssignableFrom(v.GetType())) return false;
            // Anything that is not an EmailEnumField fails. Null entries are skipped, and the
            // first entry its schema rejects stops validation, leaving that schema's message in
            // msg.
            foreach (EmailField x in (EmailEnumField)v)
                if (x != null && !x.Schema.Validate(x, ref msg)) return false;

            return true;
        }
    }
}
