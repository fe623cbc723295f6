/*
 * Shows an integer code as the name of the user-defined definition record whose CodeId matches,
 * reading the list for a fixed id pair with items in scope; if the list is missing or no record
 * matches, the result is null.
 */
using Valraria.Model.Access;

namespace Valraria.Model
{
    public class CommentSchema : RefIntegerSchema
    {
        public CommentSchema(IAccessContext ctx, FieldCode code) : base(ctx, code) { HasOption = true; }

        public override string GetDisplayValue(int value)
        {
            var access = AContext.UdfDefinitionAccess;
            access.ItemsInScope = true;
            var udfDefinitionRecord = AContext.UdfDefinitionAccess
                .ReadItemsById(7, 60058)
                ?.Find(c => c.CodeId == value);

            return udfDefinitionRecord?.Name;
        }
    }
}
