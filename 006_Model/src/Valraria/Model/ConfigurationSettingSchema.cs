/*
 * Defines the ConfigurationSetting record type at version 0.2, marked internal and as an entry. It
 * follows the same pattern as the other schemas: AddProperty registers fields under FieldCodes
 * derived from Code, CreateObject returns a ConfigurationSettingObject or null, and Validate
 * checks the runtime type before calling the base DoValidate. Unlike the integer keys used
 * elsewhere, its key field uses a plain KeySchema.
 */
using System;
using System.Text;

namespace Valraria.Model
{
    /// <summary>
    /// Object containing schema for ConfigurationSettingSchema class 
    /// </summary>
    public class ConfigurationSettingSchema : MxObjectSchema
    {
        public override string ValrariaType
        { get { return "CnfigStng"; } }

        public static readonly VersionInfo Version_Current = new VersionInfo(0, 2);

        public ConfigurationSettingSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            Version = Version_Current;
            Internal = true;

            Entry = true;
        }

        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(ConfigurationSettingObject)))
                return new ConfigurationSettingObject(this) as T;
            return default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // The factory lambda turns the key schema into a ConfigurationSettingKey; the key is
            // sortable.
            var kS = Add(new FieldCode(Code, "kS"), c =>
                new KeySchema("Key", AContext, c, keySchema => new ConfigurationSettingKey(keySchema)) { Sortable = true
            }, propertyName);
            // The three version strings are internal, so they are kept alongside the setting but
            // marked hidden.
            var dbVersion = Add(new FieldCode(Code, "dbVersion"), c => new StringSchema(this.AContext, c) { Internal = true }, propertyName);
            var mxVersion = Add(new FieldCode(Code, "mxVersion"), c => new StringSchema(this.AContext, c) { Internal = true }, propertyName);
            var studioVersion = Add(new FieldCode(Code, "studioVersion"), c => new StringSchema(this.AContext, c) { Internal = true }, propertyName);
            // The field name is read from the string table at run time rather than written inline.
            // The result of Add is not kept in a local.
            Add(new FieldCode(Code, StringTableLoader.GetString(29510)), c => new StringSchema(this.AContext, c) { Internal = true }, propertyName);
            // The name and the three value fields vL, vI and vS are all nullable. Only the name
            // and the two dates are sortable.
            var nm = Add(new FieldCode(Code, "nm"), c => new StringSchema(this.AContext, c) { Nullable = true, Sortable = true }, propertyName);
            var vL = Add(new FieldCode(Code, "vL"), c => new StringSchema(this.AContext, c) { Nullable = true }, propertyName);
            var vI = Add(new FieldCode(Code, "vI"), c => new IntegerSchema(this.AContext, c) { Nullable = true }, propertyName);
            var vS = Add(new FieldCode(Code, "vS"), c => new StringSchema(this.AContext, c) { Nullable = true }, propertyName);
            var cD = Add(new FieldCode(Code, "cD"), c => new DateTimeSchema(this.AContext.DateTimeContext, this.AContext, c) { Sortable = true }, propertyName);
            var uD = Add(new FieldCode(Code, "uD"), c => new DateTimeSchema(this.AContext.DateTimeContext, this.AContext, c) { Sortable = true}, propertyName);
            // kP is not assignable and has an empty Queryable list, matching the other schemas.
            var k = Add(new FieldCode(Code, "kP"), c => new StringSchema(this.AContext, c) { Queryable = new string[0], Assignable = false }, propertyName);
        }

        /// <summary>
        /// Returns false for null or for any value that is not a ConfigurationSettingObject,
        /// leaving msg unchanged; otherwise DoValidate decides.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;
            else if (!typeof(ConfigurationSettingObject).IsAssignableFrom(v.GetType()))
                return false;

            return DoValidate(v as MxMultiValue, ref msg);
        }
    }
}
