/*
 * Describes a multi-select list of leads. One LeadSchema, built for ClientType.Lead, serves as the
 * item schema that every element shares. CreateObject returns either the list field or a single
 * LeadObject bound to that item schema. Validate accepts only a LeadEnumField in which every lead
 * passes its own schema's check.
 */
using Valraria.Data;

namespace Valraria.Model
{
	public sealed class LeadEnumSchema : MxEnum2Schema<LeadSchema>
	{
		#region constructor

		public LeadEnumSchema(IAccessContext ctx, FieldCode code)
			: base(@"LeadEnum", ctx, code)
		{
            Item = new LeadSchema(ctx, new FieldCode(code, @"Item"), ClientType.Lead);
            SingleSelect = false;
        }

		#endregion

		#region methods

		public override T CreateObject<T>()
		{
            if (typeof(T).IsAssignableFrom(typeof(LeadEnumField)))
            {
                return new LeadEnumField(this) as T;
            }

            if (typeof(T).IsAssignableFrom(typeof(LeadObject)))
            {
                return new LeadObject(Item) as T;
            }

            // Any other requested type yields the default value.
            return default(T);
		}

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
            {
                return false;
            }

            if (typeof(LeadEnumField).IsAssignableFrom(v.GetType()) == false)
            {
                return false;
            }

            // Checking stops at the first lead that fails, and an empty list passes.
            foreach (LeadObject at in (LeadEnumField)v)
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
