/*
 * Shows a stored e-mail type string as the name of the user-defined definition record whose CodeId
 * equals that string read as an unsigned 16-bit number.
 */
using Valraria.Model.Access;

namespace Valraria.Model
{
    public class EmailTypeSchema : RefStringSchema
    {
        public EmailTypeSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            HasOption = true;
        }

        public override string GetDisplayValue(IStringValue o)
        {
            if (ModelHelpers.HasValue(o))
            {
                var access = AContext.UdfDefinitionAccess;
                access.ItemsInScope = true;
                // A value that does not parse as a ushort matches no record, so for example abc
                // gives an empty name while 12 finds the record with CodeId 12.
                var udfDefinitionRecord = AContext.UdfDefinitionAccess
                    .ReadItemsById(7, 60057)
                    ?.Find(c => ushort.TryParse(o.Value, out var res) && c.CodeId == res);

                // A missing list or an unmatched code both produce an empty string rather than
                // null.
                return udfDefinitionRecord == null ? "" : udfDefinitionRecord.Name;
            }
            return "";
        }
    }
}
