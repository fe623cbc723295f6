/*
 * Defines the schema for a ProcessStageSetupObject entry object, which is versioned at 0.2. The
 * constructor stamps the version and marks the schema as an entry. AddProperty registers each
 * field as a FieldCode under this schema's Code, paired with a factory lambda that builds that
 * field's schema. CreateObject builds the matching object for a compatible requested type.
 * Validate accepts only non-null ProcessStageSetupObject instances and hands them to the base
 * DoValidate check.
 */
using System;
using Valraria.Data;

namespace Valraria.Model
{
    public class ProcessStageSetupSchema : MxObjectSchema
    {
        public override string ValrariaType
        {
            get { return StringTable.GetString(26319); }
        }

        public ProcessStageSetupSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            // The static CurrentVersion is initialized before any instance constructor runs, so it
            // is never unset here.
            Version = CurrentVersion;
            Entry = true;
        }

        /// <summary>
        /// T passes when it is ProcessStageSetupObject or one of its base types or interfaces; any
        /// other T gets default(T), which is null because of the `as T` reference conversion.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(ProcessStageSetupObject)))
            {
                return new ProcessStageSetupObject(this) as T;
            }

            return default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // Both DateTimeSchema fields below share this one wrapper; it flags stored values as
            // UTC while delegating the rest to the access context's own date/time context.
            var dateTimeContext = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };

            Add(new FieldCode(Code, StringTable.GetString(16533)), c => new MxEntityKeySchema(StringTable.GetString(26395), AContext, c, key => new ProcessStageSetupKey(key)), propertyName);
            // This FieldCode takes an extra string array, and its key schema wraps raw keys as
            // ProcessSetupKey, unlike the ProcessStageSetupKey of the field above.
            Add(new FieldCode(Code, StringTable.GetString(26456), new[] { StringTable.GetString(16529) }),
                c => new MxEntityKeySchema(StringTable.GetString(26456), AContext, c, key => new ProcessSetupKey(key)) { Name = StringTable.GetString(26456), Sortable = true }, propertyName);

            Add(new FieldCode(Code, StringTable.GetString(17891)), c => new StringSchema(AContext, c) { MaxLength = 255, Sortable = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(26343)), c => new NumericSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(26345)), c => new IntegerSchema(AContext, c) { Sortable = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(26307)), c => new StringSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17713)),
                c => new DateTimeSchema(dateTimeContext, AContext, c) { Name = StringTable.GetString(31616), ResourceId = StringTable.GetString(31638), AppliesTo = new[] { StringTable.GetString(16607) }, Sortable = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17705)),
                c => new UidSchema(AContext, c) { Name = StringTable.GetString(17705), ResourceId = StringTable.GetString(31732), AppliesTo = new[] { StringTable.GetString(16607) }, HasOption = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17609)),
                c => new DateTimeSchema(dateTimeContext, AContext, c) { Name = StringTable.GetString(31562), ResourceId = StringTable.GetString(31589), AppliesTo = new[] { StringTable.GetString(16607) }, Sortable = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17606)),
                c => new UidSchema(AContext, c) { Name = StringTable.GetString(31663), ResourceId = StringTable.GetString(31667), AppliesTo = new[] { StringTable.GetString(16607) }, HasOption = true }, propertyName);
            // Not assignable and given an empty Queryable list, so this field is read-only and
            // offers no query operators.
            Add(new FieldCode(Code, StringTable.GetString(16462)),
                c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[0] }, propertyName);

            // The metadata field is the only one here declared non-nullable and internal, and it
            // carries a null ResourceId.
            Add(new FieldCode(Code, StringTable.GetString(16467)), c => new MetadataSchema(AContext, c) { Name = StringTable.GetString(16467), ResourceId = null, Nullable = false, Assignable = false, Internal = true }, propertyName);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            // A null value fails without writing anything into msg.
            if (v == null)
            {
                return false;
            }

            if (typeof(ProcessStageSetupObject).IsAssignableFrom(v.GetType()))
            {
                // IsAssignableFrom lets subclasses of ProcessStageSetupObject pass as well.
                return DoValidate(v as MxMultiValue, ref msg);
            }

            return false;
        }

        public static readonly VersionInfo CurrentVersion = new VersionInfo(0, 2);
    }
}
