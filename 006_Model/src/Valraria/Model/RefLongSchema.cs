/*
 * Provides an abstract long-valued schema in which each subclass turns a raw long into display
 * text. The ILongValue overload calls that hook only when a value is present and turns a null
 * result into "". CreateObject returns a plain LongValue when T is exactly ILongValue, and a
 * RefLongField otherwise.
 */
using System;

namespace Valraria.Model
{
    public abstract class RefLongSchema : LongSchema
    {
        public abstract string GetDisplayValue(long value);

        public override string ValrariaType
        {
            get { return StringTable.GetString(26354); }
        }

        public RefLongSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
        }

        public override bool Equals(object obj)
        {
            // Same-reference shortcut; every other comparison is left to LongSchema.
            if (this == obj)
            {
                return true;
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string GetDisplayValue(ILongValue o)
        {
            if (ModelHelpers.HasValue(o))
            {
                var result = GetDisplayValue(o.Value);
                // A subclass returning null still yields an empty string, so callers never see
                // null.
                return result == null ? "" : result;
            }

            return "";
        }

        public override T CreateObject<T>()
        {
            if (typeof(T) == typeof(ILongValue))
            {
                return new LongValue(this) as T;
            }
            // Any T other than ILongValue lands here; an incompatible T yields null through `as`.
            return new RefLongField(this) as T;
        }
    }

    /// <summary>
    /// Adds nothing to LongField beyond requiring a RefLongSchema at construction.
    /// </summary>
    public class RefLongField : LongField
    {
        public RefLongField(RefLongSchema schema)
            : base(schema)
        {
        }
    }

}
