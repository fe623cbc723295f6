/*
 * Defines the security group record on the user-defined-field schema base, created with
 * ClientType.User: it registers a UID key, a length-limited name, read-only UID and timestamp
 * properties and a nullable UID enum. GetAppliesTo reports the group type only for client types
 * with one bit set, and Validate and CreateObject bind the schema to SecGroupObject.
 */
using Valraria.Authentication;
using Valraria.Data;
using System;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Valraria.Model
{
    #region SecGroupSchema
    public partial class SecGroupSchema : UdfObjectSchema
    {
        public override string ValrariaType { get { return "SecGroup"; } }
        /// <summary>
        /// The base receives ClientType.User, so the user-defined-field handling is set up for that
        /// client type before Version and Entry are set here.
        /// </summary>
        public SecGroupSchema(IAccessContext ctx, FieldCode code) : base(ctx, code, ClientType.User)
        {
            Version = Version_Current;
            Entry = true;
        }
        public override T CreateObject<T>()
        {
            return typeof(T).IsAssignableFrom(typeof(SecGroupObject)) ? new SecGroupObject(this) as T : default(T);
        }
        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            Add(new FieldCode(this.Code, "1053"), c => new UidKeySchema("SecGroup.UId", this.AContext, c, k => new SecGroupKey(k)) { Sortable = true }, propertyName);
            // Names longer than 40 characters are held to that limit by the string schema;
            // ResourceId and Name give the property its resource strings.
            Add(new FieldCode(this.Code, "49803"), c => new StringSchema(this.AContext, c) { ResourceId = "49804", Name = "49805", MaxLength = 40, Sortable = true }, propertyName);
            Add(new FieldCode(this.Code, "49815"), c => new UidSchema(this.AContext, c) { Assignable = false, Sortable = true }, propertyName);
            // The timestamp schema takes the access context's DateTimeContext, and it is read-only
            // and sortable.
            Add(new FieldCode(this.Code, "5190"), c => new DateTimeSchema(this.AContext.DateTimeContext, this.AContext, c) { Assignable = false, Sortable = true }, propertyName);
            // Nullable is set, so a group may carry no enum value; the empty Queryable array is
            // passed as is.
            Add(new FieldCode(this.Code, "5025"), c => new UidEnumSchema(this.AContext, c) { Queryable = new string[] { }, HasOption = true, Nullable = true }, propertyName);
            Add(new FieldCode(this.Code, "6126"), c => new StringSchema(this.AContext, c) { Queryable = new string[] { }, Assignable = false }, propertyName);
        }
        public string GetDisplayValue(ISecGroupObject o)
        {
            if (o == null) return null;
            return ((IHasPropertyValue)o).HasPropertyValue("6124") ? ((IMultiValue)o).Property<IStringValue>("6124").Value : "";
        }
        public override void PreReadDynamicProperties(IEnumerable<string> scodes)
        {
        }
        public override List<string> GetAppliesTo(int clientType)
        {
            // Masks everything but the 16 bit: clientType 17 gives 16 and the list gets
            // "SecGroup", while clientType 8 gives 0 and an empty list comes back.
            var dynamicValueTypeMask = clientType & 16;
            var appliesTo = new List<string>();
            if (dynamicValueTypeMask != 0)
                appliesTo.Add("SecGroup");
            // A new list is built on each call, so callers may change it without affecting later
            // results.
            return appliesTo;
        }
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null) return false;
            if (!typeof(SecGroupObject).IsAssignableFrom(v.GetType())) return false;
            return base.DoValidate(v as MxMultiValue, ref msg);
        }

        public static readonly VersionInfo Version_Current = new VersionInfo(0, 3);
    }
    #endregion
}
