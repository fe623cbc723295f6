/*
 * Defines the CustomizationString record type at version 0.2, marked internal and as an entry.
 * AddProperty registers two keys, a name, a resource type, four optional strings and the audit
 * fields under FieldCodes derived from Code. CreateObject builds a CustomizationStringObject or
 * returns null for incompatible types, and Validate applies the usual type check before
 * DoValidate.
 */
using System;

namespace Valraria.Model
{
    /// <summary>
    /// Object containing schema for CustomizationStringSchema class 
    /// </summary>
    public class CustomizationStringSchema : MxObjectSchema
    {
        public override string ValrariaType
        { get { return "CustomStr"; } }

        public static readonly VersionInfo Version_Current = new VersionInfo(0, 2);

        public CustomizationStringSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            Version = Version_Current;
            Internal = true;

            Entry = true;
        }

        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(CustomizationStringObject)))
                return new CustomizationStringObject(this) as T;
            return default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            var kS = Add(new FieldCode(Code, "kS"), c =>
                new MxInt32KeySchema("Int32Key", AContext, c, keySchema => new CustomizationStringKey(keySchema)), propertyName);
            // kL uses the same CustomizationKey factory as CustomizationLinkSchema's kL.
            var kL = Add(new FieldCode(Code, "kL"), c =>
                new MxInt64KeySchema("Int64Key", AContext, c, keySchema => new CustomizationKey(keySchema)), propertyName);
            // nm is limited to 64 characters and is not marked nullable here.
            Add(new FieldCode(Code, "nm"), c => new StringSchema(this.AContext, c) { MaxLength = 64 }, propertyName);
            Add(new FieldCode(Code, "tP"), c => new CustomResourceTypeSchema(this.AContext, c), propertyName);
            // lS shares the 64-character limit but may be null. rS, vS and sS below are nullable
            // with no MaxLength set here.
            Add(new FieldCode(Code, "lS"), c => new StringSchema(this.AContext, c) { MaxLength = 64, Nullable = true }, propertyName);
            Add(new FieldCode(Code, "rS"), c => new StringSchema(this.AContext, c) { Nullable = true }, propertyName);
            Add(new FieldCode(Code, "vS"), c => new StringSchema(this.AContext, c) { Nullable = true }, propertyName);
            Add(new FieldCode(Code, "sS"), c => new StringSchema(this.AContext, c) { Nullable = true }, propertyName);
            var cU = Add(new FieldCode(Code, "cU"), c => new UidSchema(this.AContext, c), propertyName);
            var cD = Add(new FieldCode(Code, "cD"), c => new DateTimeSchema(this.AContext.DateTimeContext, this.AContext, c), propertyName);
            var uU = Add(new FieldCode(Code, "uU"), c => new UidSchema(this.AContext, c), propertyName);
            var uD = Add(new FieldCode(Code, "uD"), c => new DateTimeSchema(this.AContext.DateTimeContext, this.AContext, c), propertyName);
            // kP is registered last, cannot be assigned and has an empty Queryable list.
            var k = Add(new FieldCode(Code, "kP"), c => new StringSchema(this.AContext, c) { Queryable = new string[0], Assignable = false }, propertyName);
        }

        /// <summary>
        /// Returns false for null or any non-CustomizationStringObject value, leaving msg
        /// unchanged; otherwise DoValidate decides.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;
            else if (!typeof(CustomizationStringObject).IsAssignableFrom(v.GetType()))
                return false;

            return DoValidate(v as MxMultiValue, ref msg);
        }
    }
}
