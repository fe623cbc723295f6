/*
 * Defines the sales stage setup record: an entry schema that registers its own key, a reference
 * key to a sales process setup, and string, numeric and sortable integer properties, then
 * validates and creates SalesStageSetupObject instances. The reference on "6129" uses the same
 * GUID string as the key registered in SalesProcessSetupSchema, which is how a stage setup is tied
 * to a process setup.
 */
using Valraria.Authentication;
using System;
using Newtonsoft.Json;
using System.Linq;


namespace Valraria.Model
{
    #region SalesStageSetupSchema
    public partial class SalesStageSetupSchema : MxObjectSchema
    {
        public override string ValrariaType { get { return "SalesStageSetup"; } }
        public SalesStageSetupSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Entry = true;
            Version = Version_Current;
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            Add(new FieldCode(this.Code, "1053"), c => new MxEntityKeySchema("{3AFD15EF-CC2B-4539-B1BD-0C351623C90F}", this.AContext, c, k => new SalesStageSetupKey(k)), propertyName);
            // Unlike the other entries, this field code also carries the process setup GUID, and
            // the factory wraps raw keys in SalesProcessSetupKey, not SalesStageSetupKey, so the
            // value is a key of another record.
            Add(new FieldCode(this.Code, "{7ED29ECB-A384-480F-9F54-8738AE7B8695}", "6129"), c => new MxEntityKeySchema("{7ED29ECB-A384-480F-9F54-8738AE7B8695}", this.AContext, c, k => new SalesProcessSetupKey(k)), propertyName);
            Add(new FieldCode(this.Code, "6149"), c => new StringSchema(this.AContext, c), propertyName);
            Add(new FieldCode(this.Code, "6125"), c => new NumericSchema(this.AContext, c), propertyName);
            // Only this integer property is marked sortable here; the matching integer on
            // SalesStageSchema is registered without that flag.
            Add(new FieldCode(this.Code, "6132"), c => new IntegerSchema(this.AContext, c) { Sortable = true }, propertyName);
            Add(new FieldCode(this.Code, "6126"), c => new StringSchema(this.AContext, c) { Queryable = new string[] { }, Assignable = false }, propertyName);
            Add(new FieldCode(this.Code, "6131"), c => new MetadataSchema(this.AContext, c) { Name = "6131", ResourceId = null, Nullable = false, Assignable = false, Internal = true }, propertyName);
        }
        /// <summary>
        /// A null value or one whose runtime type is not SalesStageSetupObject or a subclass
        /// returns false with msg unchanged.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null) return false;
            if (!typeof(SalesStageSetupObject).IsAssignableFrom(v.GetType())) return false;
            return base.DoValidate(v as MxMultiValue, ref msg);
        }

        public override T CreateObject<T>()
        {
            return typeof(T).IsAssignableFrom(typeof(SalesStageSetupObject)) ? new SalesStageSetupObject(this) as T : default(T);
        }

        public static readonly VersionInfo Version_Current = new VersionInfo(0, 4);
    }
    #endregion
}
