/*
 * Defines the CustomizationLink record type at version 0.2, marked as an entry and internal.
 * AddProperty registers two keys and the audit fields, none of them sortable. CreateObject returns
 * a CustomizationLinkObject or null. Validate filters by runtime type before the base DoValidate
 * runs.
 */
using System;
using System.Text;

namespace Valraria.Model
{
    /// <summary>
    /// Object containing schema for CustomizationLinkSchema class 
    /// </summary>
    public class CustomizationLinkSchema : MxObjectSchema
    {
        public override string ValrariaType
        { get { return "CustomLink"; } }

        public static readonly VersionInfo Version_Current = new VersionInfo(0, 2);

        public CustomizationLinkSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            Version = Version_Current;

            Entry = true;
            Internal = true;
        }

        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(CustomizationLinkObject)))
                return new CustomizationLinkObject(this) as T;
            return default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // The 32-bit key builds a CustomizationLinkKey. The 64-bit kL below builds a
            // CustomizationKey, the same key type CustomizationStringSchema uses for its kL.
            var ck = Add(new FieldCode(Code, "kS"), c =>
                new MxInt32KeySchema("k", AContext, c, keySchema => new CustomizationLinkKey(keySchema)), propertyName);
            var kL = Add(new FieldCode(Code, "kL"), c =>
                new MxInt64KeySchema("kL", AContext, c, keySchema => new CustomizationKey(keySchema)), propertyName);
            // The field name comes from the string table at run time and holds a UID; the returned
            // schema is not kept.
            Add(new FieldCode(Code, StringTableLoader.GetString(26043)), c => new UidSchema(this.AContext, c), propertyName);
            var cU = Add(new FieldCode(Code, "cU"), c => new UidSchema(this.AContext, c), propertyName);
            var cD = Add(new FieldCode(Code, "cD"), c => new DateTimeSchema(this.AContext.DateTimeContext, this.AContext, c), propertyName);
            var uU = Add(new FieldCode(Code, "uU"), c => new UidSchema(this.AContext, c), propertyName);
            var uD = Add(new FieldCode(Code, "uD"), c => new DateTimeSchema(this.AContext.DateTimeContext, this.AContext, c), propertyName);
            // kP cannot be assigned and has an empty Queryable list.
            var k = Add(new FieldCode(Code, "kP"), c => new StringSchema(this.AContext, c) { Queryable = new string[0], Assignable = false }, propertyName);
        }

        /// <summary>
        /// Null or a value of another type returns false without setting msg; a
        /// CustomizationLinkObject is passed to DoValidate.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;
            else if (!typeof(CustomizationLinkObject).IsAssignableFrom(v.GetType()))
                return false;

            return DoValidate(v as MxMultiValue, ref msg);
        }
    }
}
