/*
 * Defines a multi-select enumeration schema whose items are address book entries, each described
 * by an AbEntrySchema under the "Key" sub-code, together with the list field it creates. The
 * schema builds either the whole list or a single entry object. It validates a list by passing
 * each entry to that entry's own schema.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model
{
    public class AbEntryEnumSchema : MxEnum2Schema<AbEntrySchema>
    {
        public AbEntryEnumSchema(IAccessContext ctx, FieldCode code, String name = null)
            : base("AbEntry.EnumValue", ctx, code)
        {
            Item = new AbEntrySchema(ctx, new FieldCode(code, "Key"), ClientType.AbEntry);
            SingleSelect = false;
        }

        /// <summary>
        /// A broad T such as object passes the first test and gets the list; a T that fits neither
        /// type gets null.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(AbEntryEnumField)))
            {
                return new AbEntryEnumField(this) as T;
            }
            else if (typeof(T).IsAssignableFrom(typeof(AbEntryObject)))
            {
                return new AbEntryObject(Item) as T;
            }
            return null;
        }

        public override bool Validate(IValue v, ref String msg)
        {
            if (v == null) return false;
            if (!typeof(AbEntryEnumField).IsAssignableFrom(v.GetType())) return false;
            // Stops at the first entry its schema rejects, leaving that schema's message in msg;
            // an empty list counts as valid.
            foreach (var item in (AbEntryEnumField)v)
            {
                if (!item.Schema.Validate(item, ref msg))
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class AbEntryEnumField : MxEnum2List<AbEntryEnumSchema, AbEntrySchema, IAbEntryObject>
    {
        public AbEntryEnumField(AbEntryEnumSchema schema) : base(schema) { }

        public IEnumerable<AbEntryKey> Keys
        {
            get
            {
                // Deferred query: entries without a key are skipped, and it is re-evaluated on
                // every enumeration.
                return this.Where(c => c.Key.HasValue).Select(c => c.Key);
            }
        }
    }
}
