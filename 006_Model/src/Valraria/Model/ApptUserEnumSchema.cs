/*
 * Follows the same pattern as the address book enumeration, but for appointment users. It pairs a
 * multi-select enum schema that reports type "AUExt" and whose items use an ApptUserSchema under
 * the "Key" sub-code with the list field that schema creates. Validation hands each user in the
 * list to that user's own schema.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model
{
    public sealed class ApptUserEnumSchema : MxEnum2Schema<ApptUserSchema>
    {
        public override string ValrariaType
        {
            get
            {
                return "AUExt";
            }
        }

        public ApptUserEnumSchema(IAccessContext ctx, FieldCode code)
            : base("ApptUser.EnumValue", ctx, code)
        {
            Item = new ApptUserSchema(ctx, new FieldCode(code, "Key"));
            SingleSelect = false;
        }

        /// <summary>
        /// The list type is tested first, so a T of object gets an ApptUserEnumField; a T that
        /// matches neither type yields null.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(ApptUserEnumField)))
            {
                return new ApptUserEnumField(this) as T;
            }
            else if (typeof(T).IsAssignableFrom(typeof(ApptUserObject)))
            {
                return new ApptUserObject(Item) as T;
            }
            return null;
        }

        public override bool Validate(IValue v, ref String msg)
        {
            if (v == null) return false;
            if (!typeof(ApptUserEnumField).IsAssignableFrom(v.GetType())) return false;
            // Returns false at the first user whose schema rejects it, with msg as that schema
            // left it; a list with no users is valid.
            foreach (var item in (ApptUserEnumField)v)
            {
                if (!item.Schema.Validate(item, ref msg))
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class ApptUserEnumField : MxEnum2List<ApptUserEnumSchema, ApptUserSchema, ApptUserObject>
    {
        public ApptUserEnumField(ApptUserEnumSchema schema) : base(schema) { }

        public IEnumerable<UidKey> Keys
        {
            get
            {
                // Lazily yields the keys of users whose key has a value, recomputed each time it
                // is enumerated.
                return this.Where(c => c.Key.HasValue).Select(c => c.Key);
            }
        }
    }
}
