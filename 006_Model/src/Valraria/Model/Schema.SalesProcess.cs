/*
 * Defines the sales process record: the constructor marks the schema as an entry at
 * Version_Current, and AddProperty registers each property's field code with a factory for its
 * child schema, including a typed key and a nested sales process setup schema. Validate and
 * CreateObject tie the schema to SalesProcessObject, and GetDisplayValue reads a display string
 * back from such an object.
 */
using Valraria.Authentication;
using System;
using Newtonsoft.Json;
using System.Linq;


namespace Valraria.Model
{
    #region SalesProcessSchema
    public partial class SalesProcessSchema : MxObjectSchema
    {
        public override string ValrariaType { get { return "SalesProcess"; } }
        /// <summary>
        /// Version_Current is static, so its initializer has already run by the time this instance
        /// constructor reads it.
        /// </summary>
        public SalesProcessSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Entry = true;
            Version = Version_Current;
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            Add(new FieldCode(this.Code, "1053"), c => new MxEntityKeySchema("{AD626893-6E83-469D-91BC-A67C142DC74D}", this.AContext, c, k => new SalesProcessKey(k)), propertyName);
            Add(new FieldCode(this.Code, "6127"), c => new SalesProcessSetupSchema(this.AContext, c) { Internal = true, Assignable = false, HasOption = true }, propertyName);
            Add(new FieldCode(this.Code, "6149"), c => new StringSchema(this.AContext, c) { Sortable = true }, propertyName);
            Add(new FieldCode(this.Code, "6126"), c => new StringSchema(this.AContext, c) { Queryable = new string[] { }, Assignable = false }, propertyName);
            Add(new FieldCode(this.Code, "6131"), c => new MetadataSchema(this.AContext, c) { Name = "6131", ResourceId = null, Nullable = false, Assignable = false, Internal = true }, propertyName);
        }

        /// <summary>
        /// Null in gives null out; an object with no "6124" value gives an empty string rather than
        /// null.
        /// </summary>
        public string GetDisplayValue(ISalesProcessObject o)
        {
            if (o == null) return null;
            return ((IHasPropertyValue)o).HasPropertyValue("6124") ? ((IMultiValue)o).Property<IStringValue>("6124").Value : "";
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null) return false;
            if (!typeof(SalesProcessObject).IsAssignableFrom(v.GetType())) return false;
            return base.DoValidate(v as MxMultiValue, ref msg);
        }

        public override T CreateObject<T>()
        {
            // For T = SalesProcessObject, or any type it can be assigned to, a new object bound to
            // this schema is returned; for an unrelated T the result is default(T), which is null
            // because the as cast needs a reference type.
            return typeof(T).IsAssignableFrom(typeof(SalesProcessObject)) ? new SalesProcessObject(this) as T : default(T);
        }

        public static readonly VersionInfo Version_Current = new VersionInfo(0, 4);
    }
    #endregion
}
