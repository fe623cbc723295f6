/*
 * Multi-value container for privilege flags built from PrivilegesSchema. That schema supplies the
 * field schema for each property code as it is first used, and the code ID that incoming field
 * codes are resolved against.
 */
using System;
using System.Text;
using Valraria.Data;

namespace Valraria.Model
{
    public class PrivilegesField : MxMultiValue
    {
        private PrivilegesSchema schema;

        public PrivilegesSchema Schema
        {
            get { return schema; }
            protected set { schema = value; }
        }

        public override string DisplayValue { get { return null; } }

        public PrivilegesField(PrivilegesSchema schema)
        {
            Schema = schema;
        }

        /// <summary>
        /// When no schema is supplied, it is looked up by scode, and null is returned for codes the
        /// schema lacks. Otherwise the given schema creates the value.
        /// </summary>
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
            {
                fsch = Schema[scode];
                if (fsch == null)
                    return null;
            }
            return fsch.CreateObject<IValue>();
        }

        public override void Compact(IValue o)
        {
        }

        public override bool Equals(MxMultiValue o)
        {
            if (o == null || !typeof(PrivilegesField).IsAssignableFrom(o.GetType())) return false;
            return base.Equals(o);
        }

        public override string ToString()
        {
            // Uses the same fixed set text as PermissionsField, or the unset text when empty.
            return HasValue ? StringTable.GetString(60094) : StringTable.GetString(17741);
        }

        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode, null);
        }
    }
}
