/*
 * Defines ColumnItem, a multi-value object whose properties come from its ColumnItemSchema and
 * whose codes resolve against that schema's ID. Also defines ColumnViewRow, a list of ColumnItem
 * entries treated as a single value. Neither supplies display text.
 */
using System;

namespace Valraria.Model
{
    public class ColumnItem : MxMultiValue
    {
        #region Constructors

        private ColumnItemSchema schema;
        /// <summary>
        /// Declared with new, so it hides the base Schema; the lookups in this class go through
        /// this field.
        /// </summary>
        public new ColumnItemSchema Schema
        {
            get { return this.schema; }
            protected set { this.schema = value; }
        }

        public override string DisplayValue
        {
            get { return null; }
        }

        public ColumnItem(ColumnItemSchema sch)
        {
            this.Schema = sch;
        }

        #endregion

        #region Formatting/Equality

        public override bool Equals(MxMultiValue o)
        {
            if (o == null) return false;			// see if object actually has a value
            if (!typeof(ColumnItem).IsAssignableFrom(o.GetType())) return false;		// see if object is of the same class
            return base.Equals(o);
        }

        /// <summary>
        /// Takes the schema from the caller if one is given, otherwise from Schema by code, and
        /// returns it through ref along with the new property value.
        /// </summary>
        protected override IValue CreateProperty(String scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
            {
                fsch = Schema[scode];
            }
            return fsch.CreateObject<IValue>();
        }

        public override string ToString()
        {
            return (HasValue) ? "{ColumnItem object}" : "<null>";
        }

        /// <summary>
        /// ParseRelative first rewrites fcode against this schema's ID, and ParseScode then reads
        /// the property code from the result, possibly changing fcode again.
        /// </summary>
        protected override String ResolvePropertyCode(ref String fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }

        #endregion
    }

    /// <summary>
    /// Joins the list behavior of MxListEnum with IValue so that a whole row of column items can
    /// act as one value.
    /// </summary>
    public class ColumnViewRow: MxListEnum<ColumnItem>, IValue
    {
        public override string DisplayValue
        {
            get { return null; }
        }
        public ColumnViewRow() : base()
        {

        }
    }
}
