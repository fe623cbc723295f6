/*
 * Defines the sales process setup record: an entry schema whose AddProperty pairs each field code
 * built from this.Code with a factory for its schema, and whose Validate and CreateObject accept
 * and build only SalesProcessSetupObject instances.
 */
using Valraria.Authentication;
using System;
using Newtonsoft.Json;
using System.Linq;


namespace Valraria.Model
{
    #region SalesProcessSetupSchema
    public partial class SalesProcessSetupSchema : MxObjectSchema
    {
        public override string ValrariaType { get { return "SalesProcessSetup"; } }
        public SalesProcessSetupSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Entry = true;
            Version = Version_Current;
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // The key factory wraps each raw key k in a SalesProcessSetupKey;
            // SalesStageSetupSchema points at setups through this same GUID string.
            Add(new FieldCode(this.Code, "1053"), c => new MxEntityKeySchema("{7ED29ECB-A384-480F-9F54-8738AE7B8695}", this.AContext, c, k => new SalesProcessSetupKey(k)), propertyName);
            Add(new FieldCode(this.Code, "6149"), c => new StringSchema(this.AContext, c) { Sortable = true }, propertyName);
            Add(new FieldCode(this.Code, "6126"), c => new StringSchema(this.AContext, c) { Queryable = new string[] { }, Assignable = false }, propertyName);
            Add(new FieldCode(this.Code, "6131"), c => new MetadataSchema(this.AContext, c) { Name = "6131", ResourceId = null, Nullable = false, Assignable = false, Internal = true }, propertyName);
        }
        /// <summary>
        /// Both early exits return false without setting msg, so callers can only trust msg when
        /// DoValidate ran.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null) return false;
            if (!typeof(SalesProcessSetupObject).IsAssignableFrom(v.GetType())) return false;
            return base.DoValidate(v as MxMultiValue, ref msg);
        }

        public override T CreateObject<T>()
        {
            return typeof(T).IsAssignableFrom(typeof(SalesProcessSetupObject)) ? new SalesProcessSetupObject(this) as T : default(T);
        }

        public static readonly VersionInfo Version_Current = new VersionInfo(0, 3);
    }
    #endregion
}
