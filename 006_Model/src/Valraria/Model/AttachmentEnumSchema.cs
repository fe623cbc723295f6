/*
 * Describes a multi-select list of attachments. The constructor builds one AttachmentSchema, coded
 * "Item" under this list's code, and uses it as the item schema that every element shares.
 * CreateObject hands out either the list field or a single attachment bound to that item schema.
 * Validate accepts only an AttachmentEnumField in which every element passes its own schema's
 * check, and it stops at the first one that fails.
 */
using Valraria.Data;

namespace Valraria.Model
{
	public sealed class AttachmentEnumSchema : MxEnum2Schema<AttachmentSchema>
	{
		#region constructor

		public AttachmentEnumSchema(IAccessContext ctx, FieldCode code, string name = null)
			: base(@"AttachmentEnum", ctx, code)
		{
            // name is not used

            Item = new AttachmentSchema(ctx, new FieldCode(code, @"Item"));
            SingleSelect = false;
        }

		#endregion

		#region methods

		public override T CreateObject<T>()
		{
            // The list check runs first, so if the requested type could hold either the list field
            // or an item, it gets the list field.
            if (typeof(T).IsAssignableFrom(typeof(AttachmentEnumField)))
            {
                return new AttachmentEnumField(this) as T;
            }

            if (typeof(T).IsAssignableFrom(typeof(AttachmentObject)))
            {
                return new AttachmentObject(Item) as T;
            }

            // Any other requested type gets the default value instead of an object.
            return default(T);
		}

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
            {
                return false;
            }

            if (typeof(AttachmentEnumField).IsAssignableFrom(v.GetType()) == false)
            {
                return false;
            }

            foreach (AttachmentObject at in (AttachmentEnumField)v)
            {
                if (at.Schema.Validate(at, ref msg) == false)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
