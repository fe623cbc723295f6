/*
 * Defines the sales stage record: the constructor stamps it as an entry at Version_Current, and
 * AddProperty registers a typed key, a nested stage setup, and string, numeric, integer and
 * boolean properties, each through a factory that receives its field code. GetDisplayValue reads
 * back the numeric "6124" property, while Validate and CreateObject bind the schema to
 * SalesStageObject.
 */
using Valraria.Authentication;
using System;
using Newtonsoft.Json;
using System.Linq;


namespace Valraria.Model
{
    #region SalesStageSchema
    public partial class SalesStageSchema : MxObjectSchema
    {
        public override string ValrariaType { get { return "SalesStage"; } }
        public SalesStageSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Entry = true;
            Version = Version_Current;
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            Add(new FieldCode(this.Code, "1053"), c => new MxEntityKeySchema("{F831F550-B19A-43B4-94C9-2021E7914C9E}", this.AContext, c, k => new SalesStageKey(k)), propertyName);
            // The nested setup is internal and not assignable, so it is carried with the stage but
            // is not set through it; HasOption is switched on for it.
            Add(new FieldCode(this.Code, "6127"), c => new SalesStageSetupSchema(this.AContext, c) { Internal = true, Assignable = false, HasOption = true }, propertyName);
            Add(new FieldCode(this.Code, "6149"), c => new StringSchema(this.AContext, c), propertyName);
            // This is the property GetDisplayValue formats, so changing its schema type breaks the
            // INumeric cast there.
            Add(new FieldCode(this.Code, "6124"), c => new NumericSchema(this.AContext, c), propertyName);
            Add(new FieldCode(this.Code, "6125"), c => new NumericSchema(this.AContext, c), propertyName);
            Add(new FieldCode(this.Code, "6132"), c => new IntegerSchema(this.AContext, c), propertyName);
            // The boolean is registered as internal, unlike the other scalar properties in this
            // list.
            Add(new FieldCode(this.Code, "6123"), c => new BooleanSchema(this.AContext, c) { Internal = true }, propertyName);
            Add(new FieldCode(this.Code, "6126"), c => new StringSchema(this.AContext, c) { Queryable = new string[] { }, Assignable = false }, propertyName);
            Add(new FieldCode(this.Code, "6131"), c => new MetadataSchema(this.AContext, c) { Name = "6131", ResourceId = null, Nullable = false, Assignable = false, Internal = true }, propertyName);
        }

        /// <summary>
        /// A null object gives null; a stage with no "6124" value gives an empty string. "6124" is
        /// registered above as numeric, so its value is shown as its numeric schema formats it.
        /// </summary>
        public string GetDisplayValue(ISalesStageObject o)
        {
            if (o == null) return null;
            return ((IHasPropertyValue)o).HasPropertyValue("6124") ? ((IMultiValue)o).Property<INumeric>("6124").DisplayValue : "";
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null) return false;
            // IsAssignableFrom on the runtime type lets subclasses of SalesStageObject through;
            // any other value fails before DoValidate runs.
            if (!typeof(SalesStageObject).IsAssignableFrom(v.GetType())) return false;
            return base.DoValidate(v as MxMultiValue, ref msg);
        }

        public override T CreateObject<T>()
        {
            // For T = SalesStageObject, a new instance bound to this schema is returned; for an
            // unrelated T, null comes back.
            return typeof(T).IsAssignableFrom(typeof(SalesStageObject)) ? new SalesStageObject(this) as T : default(T);
        }

        public static readonly VersionInfo Version_Current = new VersionInfo(0, 5);
    }
    #endregion
}
