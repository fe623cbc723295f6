/*
 * Defines the sales team record: an entry schema whose key is an Int32 key rather than an entity
 * key, with a labelled sortable string, a UID enum and the shared metadata entries. CreateObject
 * and Validate bind it to SalesTeamObject, and GetDisplayValue reads a string property back from
 * such an object.
 */
using Valraria.Authentication;
using System;
using Newtonsoft.Json;
using System.Linq;


namespace Valraria.Model
{
    #region SalesTeamSchema
    public partial class SalesTeamSchema : MxObjectSchema
    {
        /// <summary>
        /// The type name is used exactly as returned here, so code that matches on it must use this
        /// same string.
        /// </summary>
        public override string ValrariaType { get { return "st"; } }

        public SalesTeamSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = Version_Current;
            Entry = true;
        }
        public override T CreateObject<T>()
        {
            return typeof(T).IsAssignableFrom(typeof(SalesTeamObject)) ? new SalesTeamObject(this) as T : default(T);
        }
        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // The key factory wraps each raw Int32 key k in a SalesTeamKey, and the key is
            // sortable.
            Add(new FieldCode(this.Code, "1053"), c => new MxInt32KeySchema("1003", this.AContext, c, k => new SalesTeamKey(k)) { Sortable = true }, propertyName);
            // ResourceId and Name are set as resource strings on this property, unlike the bare
            // string properties of the other sales schemas.
            Add(new FieldCode(this.Code, "1000"), c => new StringSchema(this.AContext, c) { ResourceId = "50414", Name = "50415", Sortable = true }, propertyName);
            Add(new FieldCode(this.Code, "5025"), c => new UidEnumSchema(this.AContext, c), propertyName);
            Add(new FieldCode(this.Code, "6126"), c => new StringSchema(this.AContext, c) { Queryable = new string[] { }, Assignable = false }, propertyName);
            Add(new FieldCode(this.Code, "6131"), c => new MetadataSchema(this.AContext, c) { Name = "6131", ResourceId = null, Nullable = false, Assignable = false, Internal = true }, propertyName);
        }

        /// <summary>
        /// Null gives null; an object with no "6124" value gives an empty string.
        /// </summary>
        public string GetDisplayValue(ISalesTeamObject o)
        {
            if (o == null) return null;
            return ((IHasPropertyValue)o).HasPropertyValue("6124") ? ((IMultiValue)o).Property<IStringValue>("6124").Value : "";
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null) return false;
            if (!typeof(SalesTeamObject).IsAssignableFrom(v.GetType())) return false;
            // Only reached when v is a SalesTeamObject or a subclass; earlier exits leave msg as
            // it was.
            return base.DoValidate(v as MxMultiValue, ref msg);
        }

        public static readonly VersionInfo Version_Current = new VersionInfo(0, 3);
    }
    #endregion
}//namespace Valraria.Model
