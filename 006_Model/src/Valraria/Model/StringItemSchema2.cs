/*
 * Defines the schema for StringItem2 values, versioned at 0.1. The base constructor receives the
 * same code string that AddProperty uses for the key field and that StringItem2.Key reads.
 * AddProperty registers nine fields: a key wrapped as StringItemKey, string, uid, boolean and
 * date/time fields, and a non-nullable internal metadata field. Validate rejects only null.
 */
using System;
using Valraria.Data;

namespace Valraria.Model
{
    public class StringItemSchema2 : MxMultiValueSchema
    {
        public static readonly VersionInfo CurrentVersion = new VersionInfo(0, 1);

        public override string ValrariaType
        {
            get { return StringTable.GetString(25997); }
        }

        public StringItemSchema2(IAccessContext ctx, FieldCode code)
            : base(ctx, StringTable.GetString(16533), code)
        {
            Version = CurrentVersion;
        }

        /// <summary>
        /// Returns default(T), which is null, unless T is StringItem2 or one of its base types or
        /// interfaces.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(StringItem2)))
            {
                return new StringItem2(this) as T;
            }

            return default(T);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
            {
                return false;
            }
            // No type check is made, so any non-null value validates.
            return true;
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            Add(new FieldCode(Code, StringTable.GetString(16533)), c => new KeySchema(StringTable.GetString(16533), AContext, c, k => new StringItemKey(k)), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(31529)), c => new StringSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(29677)), c => new StringSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(29687)), c => new UidSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(29691)), c => new BooleanSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17705)), c => new UidSchema(AContext, c), propertyName);
            // Uses the access context's date/time context directly, without the UTC-flagged
            // wrapper used in ProcessStageSetupSchema.
            Add(new FieldCode(Code, StringTable.GetString(17713)), c => new DateTimeSchema(AContext.DateTimeContext, AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(16462)), c => new StringSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(16467)), c => new MetadataSchema(AContext, c) { Name = StringTable.GetString(16467), Nullable = false, Assignable = false, Internal = true }, propertyName);
        }
    }
}
