/*
 * Declares the schemas for view setups, view setup items, column views and column view items. Each
 * one validates a value by checking that it is of the matching object type and then running the
 * shared DoValidate. Each creates a new matching object bound to itself. In AddProperty, each
 * registers its properties as sub-codes of its own Code, with a factory that builds each
 * property's schema when needed. The first three schemas have one restricted string property each;
 * the column view item schema has integer and string properties.
 */
using System;
using System.Linq;

namespace Valraria.Model
{
    public class ViewSetupSchema : MxMultiValueSchema
    {
        /// <summary>
        /// The is check runs first, so DoValidate never sees a value of another type, and a null
        /// value fails.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            return v is ViewSetup && DoValidate(v as MxMultiValue, ref msg);
        }

        #region Constructor

        public override string ValrariaType
        {
            get
            {
                return "ViewSetupExt";
            }
        }

        public ViewSetupSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
        }

        #endregion

        /// <summary>
        /// Registers the fixed "Rows" sub-code whatever propertyName holds; propertyName is only
        /// passed on to Add.
        /// </summary>
        protected override void AddProperty(String propertyName, bool includeLabels)
        {
            base.Add(new FieldCode(Code, "Rows"), (FieldCode c) => CreateRowPropertySchema(c), propertyName);
        }

        /// <summary>
        /// Both paths build a ViewSetup on this schema; the as cast returns null when T cannot hold
        /// a ViewSetup.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T) == typeof(ViewSetup))
                return new ViewSetup(this) as T;

            return new ViewSetup(this) as T;
        }

        #region Not yet implemented
        public Object CreateRow(IValue o)
        {
            return null;
        }
        public void CreateColumnAndMerge()
        {

        }
        #endregion

        #region Private Methods
        /// <summary>
        /// This string schema gets an empty Queryable list and Assignable set to false, unlike the
        /// plain string schemas that ColumnViewItemSchema uses for ScriptAlias and DataFormat.
        /// </summary>
        private MxFieldSchema CreateRowPropertySchema(FieldCode c)
        {
            return new StringSchema(AContext, c) { Queryable = new String[] { }, Assignable = false };
        }
        #endregion
    }

    public class ViewSetupItemSchema : MxMultiValueSchema
    {
        public override bool Validate(IValue v, ref string msg)
        {
            // Accepts ViewSetupItem and its derived types only, then applies DoValidate.
            return v is ViewSetupItem && DoValidate(v as MxMultiValue, ref msg);
        }

        #region Constructor

        public override string ValrariaType
        {
            get
            {
                return "ViewSetupItemExt";
            }
        }

        public ViewSetupItemSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
        }

        #endregion

        /// <summary>
        /// Registers just the "Cell" sub-code, whose schema CreateCellPropertySchema builds when
        /// needed.
        /// </summary>
        protected override void AddProperty(String propertyName, bool includeLabels)
        {
            base.Add(new FieldCode(Code, "Cell"), (FieldCode c) => CreateCellPropertySchema(c), propertyName);
        }

        /// <summary>
        /// Returns a new ViewSetupItem for any T; a T that cannot hold it gets null from the as
        /// cast.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T) == typeof(ViewSetupItem))
                return new ViewSetupItem(this) as T;

            return new ViewSetupItem(this) as T;
        }

        #region Private Methods
        private MxFieldSchema CreateCellPropertySchema(FieldCode c)
        {
            return new StringSchema(AContext, c) { Queryable = new String[] { }, Assignable = false };
        }
        #endregion
    }

    public class ColumnViewSchema : MxMultiValueSchema
    {
        public override bool Validate(IValue v, ref string msg)
        {
            // The value must be a ColumnView before DoValidate runs; anything else, including
            // null, fails.
            return v is ColumnView && DoValidate(v as MxMultiValue, ref msg);
        }

        #region Constructor

        public override string ValrariaType
        {
            get
            {
                return "ColumnViewExt";
            }
        }

        public ColumnViewSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
        }

        #endregion

        protected override void AddProperty(String propertyName, bool includeLabels)
        {
            // A column view exposes a single "SChildRows" property with the same restricted string
            // schema as Rows and Cell.
            base.Add(new FieldCode(Code, "SChildRows"), (FieldCode c) => CreateColumnPropertySchema(c), propertyName);
        }

        public override T CreateObject<T>()
        {
            if (typeof(T) == typeof(ColumnView))
                return new ColumnView(this) as T;

            // As with the other schemas, any T gets a new ColumnView, or null when the cast does
            // not fit.
            return new ColumnView(this) as T;
        }

        #region Private Methods
        private MxFieldSchema CreateColumnPropertySchema(FieldCode c)
        {
            return new StringSchema(AContext, c) { Queryable = new String[] { }, Assignable = false };
        }
        #endregion
    }

    public class ColumnViewItemSchema : MxMultiValueSchema
    {
        public override bool Validate(IValue v, ref string msg)
        {
            return v is ColumnViewItem && DoValidate(v as MxMultiValue, ref msg);
        }

        #region Constructor

        public override string ValrariaType
        {
            get
            {
                return "ColumnViewItemExt";
            }
        }

        public ColumnViewItemSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
        }

        #endregion

        /// <summary>
        /// Registers six properties in this order: HIndex, Width and SortOrder as integers,
        /// ScriptAlias and DataFormat as plain strings, and SColumnValue as a restricted string.
        /// </summary>
        protected override void AddProperty(String propertyName, bool includeLabels)
        {
            base.Add(new FieldCode(Code, "HIndex"), (FieldCode c) => CreateHIndexPropertySchema(c), propertyName);
            base.Add(new FieldCode(Code, "Width"), (FieldCode c) => CreateWidthPropertySchema(c), propertyName);
            base.Add(new FieldCode(Code, "SortOrder"), (FieldCode c) => CreateSortOrderPropertySchema(c), propertyName);
            base.Add(new FieldCode(Code, "ScriptAlias"), (FieldCode c) => CreateScriptAliasPropertySchema(c), propertyName);
            base.Add(new FieldCode(Code, "DataFormat"), (FieldCode c) => CreateDataFormatPropertySchema(c), propertyName);
            base.Add(new FieldCode(Code, "SColumnValue"), (FieldCode c) => CreateColumnValuePropertySchema(c), propertyName);
        }

        public override T CreateObject<T>()
        {
            if (typeof(T) == typeof(ColumnViewItem))
                return new ColumnViewItem(this) as T;

            return new ColumnViewItem(this) as T;
        }

        #region Private Methods
        /// <summary>
        /// HIndex, Width and SortOrder each get an IntegerSchema with default settings.
        /// </summary>
        private MxFieldSchema CreateHIndexPropertySchema(FieldCode c)
        {
            return new IntegerSchema(AContext, c);
        }

        private MxFieldSchema CreateWidthPropertySchema(FieldCode c)
        {
            return new IntegerSchema(AContext, c);
        }

        private MxFieldSchema CreateSortOrderPropertySchema(FieldCode c)
        {
            return new IntegerSchema(AContext, c);
        }

        private MxFieldSchema CreateScriptAliasPropertySchema(FieldCode c)
        {
            return new StringSchema(AContext, c);
        }

        private MxFieldSchema CreateDataFormatPropertySchema(FieldCode c)
        {
            return new StringSchema(AContext, c);
        }

        /// <summary>
        /// Within this schema, only this property gets the empty Queryable list and Assignable set
        /// to false.
        /// </summary>
        private MxFieldSchema CreateColumnValuePropertySchema(FieldCode c)
        {
            return new StringSchema(AContext, c) { Queryable = new String[] { }, Assignable = false };
        }
        #endregion
    }
}
