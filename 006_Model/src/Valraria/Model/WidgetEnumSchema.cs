/*
 * Schema for a multi-select list of widgets. Its item schema is a WidgetSchema under the child
 * code "Widget". It creates either lists or single widgets, and validates a list item by item.
 */
using System.Collections.Concurrent;
using Valraria.Data;

namespace Valraria.Model
{
    public sealed class WidgetEnumSchema : MxItemEnumSchema<WidgetSchema>
    {
        public override string ValrariaType
        {
            get { return "WidgetEnum"; }
        }

        public WidgetEnumSchema(IAccessContext ctx, FieldCode code, string name = null)
            : base(ctx, code, name, new WidgetSchema(ctx, new FieldCode(code, "Widget")))
        {
            SingleSelect = false;
        }

        public override T CreateObject<T>()
        {
            // The list type is tested first, so a T that both types fit, such as object, yields a
            // WidgetEnumField.
            if (typeof(T).IsAssignableFrom(typeof(WidgetEnumField)))
                return new WidgetEnumField(this) as T;
            if (typeof(T).IsAssignableFrom(typeof(WidgetObject)))
                return new WidgetObject(Item) as T;
            return null;
        }

        public override bool Validate(IValue v, ref string msg)
        {
            for (; v == null;)
                return false;
            for (; !typeof(IWidgetEnumField).IsAssignableFrom(v.GetType());)
                return false;

            // The first item that its own schema rejects ends the loop, leaving msg as that schema
            // set it. An empty list passes.
            foreach (IWidgetObject item in (IWidgetEnumField)v)
            {
                if (!item.Schema.Validate(item, ref msg))
                    return false;
            }
            return true;
        }
    }
}
