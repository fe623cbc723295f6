/*
 * Schema for SystemStringEnum fields. It sets three fixed queryable names, accepts every value in
 * Validate, and builds SystemStringEnum instances for the field.
 */
namespace Valraria.Model
{
    public class SystemStringEnumSchema : MxEnumSchema
    {
        public override string ValrariaType
        {
            get { return "SystemStringEnum"; }
        }

        public SystemStringEnumSchema(IAccessContext ctx, FieldCode code, string name)
            : base(ctx, code, name)
        {
            AContext = ctx;

            //
            // these values are always a hardcoded string list
            //
            Queryable = new[]
            {
                "MAStatuses",
                "KMStatuses",
                "MAStrings"
            };
        }

        public override bool Validate(IValue v, ref string msg)
        {
            return true;
        }

        public override T CreateObject<T>()
        {

            // Any T that SystemStringEnum can be assigned to, such as SystemStringEnum itself or
            // object, gets a new instance bound to this schema. Any other T gets null.
            if (typeof(T).IsAssignableFrom(typeof(SystemStringEnum)))
                return new SystemStringEnum(this) as T;

            return null;
        }
    }
}
