/*
 * Field schema for role values: it reports MxDataType.Role, offers equal as its default operator,
 * validates any value whose type implements IRole, and creates Role instances bound to this
 * schema.
 */
using Valraria.Data;

namespace Valraria.Model
{
    public class RoleSchema : MxFieldSchema
    {
        public override string ValrariaType
        {
            get { return MxDataType.Role; }
        }

        public RoleSchema(IAccessContext ctx, FieldCode code) : base(ctx, code) { }

        public override string[] GetDefaultOperators()
        {
            return new[] { "equal" };
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (!typeof(IRole).IsAssignableFrom(v.GetType()))
                return false;
            return true;
        }

        public override T CreateObject<T>()
        {
            // Yields null when T is not compatible with Role.
            return new Role(this) as T;
        }
    }
}
