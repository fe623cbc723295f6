/*
 * Holds the list of e-mail entries of an EmailEnumSchema field. Its scope contains the single code
 * GM, and the scope of GM is gathered from the entries themselves. ToString formats every entry
 * into one bracketed label.
 */
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model
{
    public class EmailEnumField : MxEnum2Array<EmailEnumSchema, EmailSchema, IEmailField>, IEmailEnumField
    {
        public EmailEnumField(EmailEnumSchema schema) : base(schema, 3)
        {
        }
        public bool Contains(string scode)
        {
            return scode == "GM";
        }

        public IEnumerable<string> GetScope()
        {
            return new string[] {"GM"} ;
        }

        public IScope GetPropertyScope(string scode)
        {
            if (scode == "GM")
            {
                var result = new List<string>();
                // Scopes of all non-null entries are merged and Distinct removes codes that
                // several entries share.
                foreach (var item in this)
                {
                    if (item != null)
                        result.AddRange(item.GetScope());
                }
                return new Scope(result.Distinct());
            }
            else
                return null;
        }

        public void SetScope(IScope scope)
        {
        }

        public override string ToString()
        {
            string items = null;

            foreach (EmailField item in this)
            {
                string val;
                // Null or empty entries add an empty slot, and any part without a value stays
                // blank, so two entries where the first is null print as {, C=True T=x A=y}.
                if (item == null || !item.HasValue)
                    val = "";
                else
                    val = string.Format("C={0} T={1} A={2}", item.Property<BooleanFieldValue>(EmailSchema.CNTypeCode).HasValue? item.Property<BooleanFieldValue>(EmailSchema.CNTypeCode).Value.ToString():"", item.Property<StringValue>(EmailSchema.TypeCode).HasValue ? item.Property<StringValue>(EmailSchema.TypeCode).Value.ToString() : "", item.Property<StringValue>(EmailSchema.AddressCode).HasValue? item.Property<StringValue>(EmailSchema.AddressCode).Value.ToString():"");
                
                // The opening brace is added with the first entry, and later entries are joined
                // with a comma and a space.
                if (items == null)
                    items = "{" + val;
                else
                    items = items + ", " + val;
            }
            items += "}";

            return string.Format("[ {0}={1} ]", this.Schema.Code.ID, items);
        }
    }
}
