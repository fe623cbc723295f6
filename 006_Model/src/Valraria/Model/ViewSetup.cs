/*
 * Holds the object types for the schemas in ViewSchema: ViewSetup, ViewSetupItem, ColumnView and
 * ColumnViewItem. Each is a multi-value object tied to its own schema through a Schema property
 * that hides the base one. Properties are created on demand from that schema. Incoming field codes
 * are first made relative to the schema's code ID before the property code is parsed. None of them
 * provides display text.
 */
using System;

namespace Valraria.Model
{
    public class ViewSetup : MxMultiValue
    {
        /// <summary>
        /// Reads the hiding Schema declared below, so it relies on the schema the constructor
        /// stored; ParseScode receives fcode by reference and may rewrite it.
        /// </summary>
        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }

        #region Constructors

        private ViewSetupSchema schema;
        /// <summary>
        /// Assigned by the constructor; the protected setter lets subclasses replace it.
        /// </summary>
        public new ViewSetupSchema Schema
        {
            get { return this.schema; }
            protected set { this.schema = value; }
        }

        public override string DisplayValue
        {
            get { return null; }
        }

        public ViewSetup(ViewSetupSchema schema)
        {
            this.Schema = schema;
        }

        #endregion

        #region Formatting/Equality


        /// <summary>
        /// Falls back to Schema when the caller passes no field schema, and sends the found schema
        /// back through ref; a code the schema does not define yields null rather than a property.
        /// </summary>
        protected override IValue CreateProperty(String scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
                fsch = Schema[scode];
            if (fsch == null)
                return null;
            return fsch.CreateObject<IValue>();
        }

        #endregion
    }

    public class ViewSetupItem : MxMultiValue
    {
        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }

        #region Constructors

        private ViewSetupItemSchema schema;
        public new ViewSetupItemSchema Schema
        {
            get { return this.schema; }
            protected set { this.schema = value; }
        }

        public override string DisplayValue
        {
            get { return null; }
        }

        public ViewSetupItem(ViewSetupItemSchema schema)
        {
            this.Schema = schema;
        }

        #endregion

        #region Formatting/Equality

        /// <summary>
        /// Uses the same lookup as ViewSetup: the caller's schema first, then Schema by code, and
        /// null if neither yields one.
        /// </summary>
        protected override IValue CreateProperty(String scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
                fsch = Schema[scode];
            if (fsch == null)
                return null;
            return fsch.CreateObject<IValue>();
        }

        #endregion
    }

    public class ColumnView : MxMultiValue
    {
        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }

        #region Constructors

        /// <summary>
        /// Hides the base Schema; ResolvePropertyCode and CreateProperty in this class read this
        /// field.
        /// </summary>
        private ColumnViewSchema schema;
        public new ColumnViewSchema Schema
        {
            get { return this.schema; }
            protected set { this.schema = value; }
        }

        public override string DisplayValue
        {
            get { return null; }
        }

        public ColumnView(ColumnViewSchema schema)
        {
            this.Schema = schema;
        }

        #endregion

        #region Formatting/Equality

        /// <summary>
        /// Unknown codes yield null rather than a property, so callers have to allow for a missing
        /// property.
        /// </summary>
        protected override IValue CreateProperty(String scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
                fsch = Schema[scode];
            if (fsch == null)
                return null;
            return fsch.CreateObject<IValue>();
        }

        #endregion
    }

    public class ColumnViewItem : MxMultiValue
    {
        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }

        #region Constructors

        private ColumnViewItemSchema schema;
        public new ColumnViewItemSchema Schema
        {
            get { return this.schema; }
            protected set { this.schema = value; }
        }

        public override string DisplayValue
        {
            get { return null; }
        }

        /// <summary>
        /// Stores the schema that CreateProperty and ResolvePropertyCode later read.
        /// </summary>
        public ColumnViewItem(ColumnViewItemSchema schema)
        {
            this.Schema = schema;
        }

        #endregion

        #region Formatting/Equality

        /// <summary>
        /// Lookup order is the schema passed in, otherwise Schema by code; the ref parameter
        /// carries the found schema back, and null means the code is unknown.
        /// </summary>
        protected override IValue CreateProperty(String scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
                fsch = Schema[scode];
            if (fsch == null)
                return null;
            return fsch.CreateObject<IValue>();
        }
        #endregion
    }
}
