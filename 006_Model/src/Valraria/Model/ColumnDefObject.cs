/*
 * Represents one column definition as a multi-value object whose properties are created on demand
 * from its ColumnDefSchema, with property codes resolved relative to that schema's code ID.
 */
using System;

namespace Valraria.Model
{
    public class ColumnDefObject : MxMultiValue, IColumnDefObject
    {
        #region Constructors

        private ColumnDefSchema schema;
        /// <summary>
        /// Hides the base Schema with new; CreateProperty and ResolvePropertyCode read this one.
        /// </summary>
        public new ColumnDefSchema Schema
        {
            get { return this.schema; }
            protected set { this.schema = value; }
        }

        public override string DisplayValue
        {
            get { return null; }
        }

        public ColumnDefObject(ColumnDefSchema sch)
        {
            this.Schema = sch;
        }

        #endregion

        #region Formatting/Equality

        public override bool Equals(MxMultiValue o)
        {
            if (o == null) return false;			// see if object actually has a value
            if (!typeof(ColumnDefObject).IsAssignableFrom(o.GetType())) return false;		// see if object is of the same class
            return base.Equals(o);
        }

        /// <summary>
        /// When the caller supplies no schema, it is looked up by code and handed back through the
        /// ref parameter.
        /// </summary>
        protected override IValue CreateProperty(String scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
            {
                fsch = Schema[scode];
            }
            return fsch.CreateObject<IValue>();
        }

        /// <summary>
        /// Prints fixed text rather than any property value, or "&lt;null&gt;" when the object is
        /// empty.
        /// </summary>
        public override string ToString()
        {
            return (HasValue) ? "{ColumnDefinition object}" : "<null>";
        }

        protected override String ResolvePropertyCode(ref String fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }
        #endregion
    }
}
