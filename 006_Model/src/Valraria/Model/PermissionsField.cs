/*
 * Multi-value container for permission entries. Each property is created on first access from the
 * field schema that PermissionsSchema returns for its code, and property codes are resolved
 * relative to that schema's code ID.
 */
using System;
using System.Text;
using Valraria.Data;

namespace Valraria.Model
{
    public class PermissionsField : MxMultiValue
    {
        private PermissionsSchema schema;

        public PermissionsSchema Schema
        {
            get { return schema; }
            protected set { schema = value; }
        }

        public PermissionsField(PermissionsSchema schema)
        {
            Schema = schema;
        }

        public override string DisplayValue { get { return null; } }

        /// <summary>
        /// Unknown scodes produce null, and a schema that was looked up is passed back to the
        /// caller through fsch.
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

        /// <summary>
        /// Does nothing, so compacting leaves this value unchanged.
        /// </summary>
        public override void Compact(IValue o)
        {
        }

        public override bool Equals(MxMultiValue o)
        {
            if (o == null || !typeof(PermissionsField).IsAssignableFrom(o.GetType())) return false;
            return base.Equals(o);
        }

        /// <summary>
        /// Gives one fixed text whenever any property is set, without listing the contents.
        /// </summary>
        public override string ToString()
        {
            return HasValue ? StringTable.GetString(60094) : StringTable.GetString(17741);
        }

        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode, null);
        }
    }
}
