/*
 * Key schema classes that pass a key type string, access context, field code and key factory
 * straight to KeySchema. Each class offers overloads for factories that take the schema or take
 * nothing, and the shorter overloads supply a default key type.
 */
using System;

namespace Valraria.Model
{
    public sealed class MxInt64KeySchema : KeySchema
    {
        public MxInt64KeySchema(string ktype, IAccessContext ctx, FieldCode code, Func<KeySchema, MxInt64KeyBase> creator) : base(ktype, ctx,
            code, creator)
        {
        }

        /// <summary>
        /// Defaults the key type to "2".
        /// </summary>
        public MxInt64KeySchema(IAccessContext ctx, FieldCode code, Func<MxInt64KeyBase> creator) : base("2", ctx, code,
            creator)
        {
        }
    }

    public sealed class MxInt32KeySchema : KeySchema
    {
        /// <summary>
        /// KeyFieldListSchema uses this overload with key type "14" for its Name field.
        /// </summary>
        public MxInt32KeySchema(string mtype, IAccessContext ctx, FieldCode code, Func<KeySchema, MxInt32KeyBase> creator)
            : base(mtype, ctx, code, creator)
        {
        }

        public MxInt32KeySchema(string mtype, IAccessContext ctx, FieldCode code, Func<MxInt32KeyBase> creator)
            : base(mtype, ctx, code, creator)
        {
        }

        /// <summary>
        /// Defaults the key type to "8".
        /// </summary>
        public MxInt32KeySchema(IAccessContext ctx, FieldCode code, Func<MxInt32KeyBase> creator)
            : base("8", ctx, code, creator)
        {
        }
    }

    public sealed class MxEntityKeySchema : KeySchema
    {
        public MxEntityKeySchema(string mtype, IAccessContext ctx, FieldCode code,
            Func<KeySchema, MxEntityKey> keycreator) : base(mtype, ctx, code, keycreator)
        {
        }

        public MxEntityKeySchema(string mtype, IAccessContext ctx, FieldCode code, Func<MxEntityKey> creator)
            : base(mtype, ctx, code, creator)
        {
        }

        /// <summary>
        /// This overload always passes "ZEntityKey" as the key type, together with the given
        /// ctx.
        /// </summary>
        public MxEntityKeySchema(IAccessContext ctx, FieldCode code, Func<MxEntityKey> creator) : base("ZEntityKey", ctx,
            code, creator)
        {
        }

        /// <summary>
        /// Child-class objects.
        /// </summary>
        public override T CreateObject<T>()
        {
            // Matches only MxEntityKey exactly, not its subclasses, and builds a key bound to this
            // schema; every other type is left to KeySchema.
            if (typeof(T).Equals(typeof(MxEntityKey)))
                return new MxEntityKey(this) as T;
            return base.CreateObject<T>();
        }
    }
}
