/*
 * Object schema base whose constructors always pass "Key" as the second base argument; the named
 * overload also stores Name.
 */
using Newtonsoft.Json;

namespace Valraria.Model
{
    public abstract partial class MxObjectSchema : MxMultiValueSchema
    {
        public MxObjectSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, "Key", code) 
        {
        }

        public MxObjectSchema(IAccessContext ctx, FieldCode code, string name)
            : base(ctx, "Key", code) 
        {
            Name = name;
        }
    }
}
