/*
 * Describes the Note object type and serves as its factory and validator. The constructor stamps
 * version 1.3 and marks the schema as an entry. AddProperty registers each field schema under a
 * code built from this schema's Code, each created lazily by a lambda that receives that code.
 * CreateObject builds NoteObject instances bound to this schema. Validate lets only NoteObject
 * values reach the shared DoValidate check.
 */
using System;

namespace Valraria.Model
{
    public class NoteSchema : MxObjectSchema
    {
        public static readonly VersionInfo CurrentVersion = new VersionInfo(1, 3);

        public override string ValrariaType { get { return "Note"; } }

        public NoteSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = NoteSchema.CurrentVersion;
            Entry = true;
        }

        public override T CreateObject<T>()
        {
            // Returns null, the default of a reference T, when T cannot hold a NoteObject; asking
            // for an unrelated type gives null rather than throwing.
            if (typeof(T).IsAssignableFrom(typeof(NoteObject)))
                return new NoteObject(this) as T;
            return default(T);
        }

        public string GetDisplayValue(INoteObject o)
        {
            // Three cases: a null object gives null, an object without a Topic value gives the
            // empty string, and otherwise the Topic text is returned.
            if (o == null)
                return null;
            if (o.HasPropertyValue("Topic"))
                return o.Property<IStringValue>("Topic").Value;
            return "";
        }

        /// <summary>
        /// Each field is registered under its own code. The Notes field reuses the Topic resource
        /// id.
        /// </summary>
        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // Key values are wrapped by NoteKey, which receives the value e that the key schema
            // passes in.
            Add(new FieldCode(Code, "Key"), c => new MxInt32KeySchema("Key", AContext, c, e => new NoteKey(e)) { Sortable = true }, propertyName);
            Add(new FieldCode(Code, "Topic"), c => new StringSchema(AContext, c) { ResourceId = "Topic", Name = "Topic", MaxLength = 50000 }, propertyName);
            Add(new FieldCode(Code, "Notes"), c => new StringSchema(AContext, c) { ResourceId = "Topic", Name = "Notes", MaxLength = 50000 }, propertyName);
            Add(new FieldCode(Code, "Type"), c => new StringSchema(AContext, c) { ResourceId = "NoteType", Name = "Type", MaxLength = 60, HasOption = true }, propertyName);
            Add(new FieldCode(Code, "Private"), c => new BooleanSchema(AContext, c) { ResourceId = "Private", Name = "Private", Sortable = true }, propertyName);
            Add(new FieldCode(Code, "NoteType"), c => new NoteTypeSchema(AContext, c) { ResourceId = "NoteObjectType", Name = "NoteType" }, propertyName);
            Add(new FieldCode(Code, "DateApp"), c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = "DateAndTime", Name = "DateApp", Sortable = true }, propertyName);
            Add(new FieldCode(Code, "Associate"), c => new UidSchema(AContext, c) { ResourceId = "Associate", Name = "Associate", Sortable = true, HasOption = true }, propertyName);
            // AssociateName cannot be assigned and is given an empty Queryable list.
            Add(new FieldCode(Code, "AssociateName"), c => new StringSchema(AContext, c) { Queryable = new string[0], Assignable = false }, propertyName);
            Add(new FieldCode(Code, "AssociateKey"), c => new MutableKeySchema(AContext, c) { Sortable = true, Aggregatable = new string[0] }, propertyName);
            Add(new FieldCode(Code, "Company"), c => new MutableObjectSchema(AContext, c) { Assignable = false }, propertyName);
            Add(new FieldCode(Code, "SecRead"), c => new SecAccess2LvlSchema(AContext, c), propertyName);
            // Unlike the other fields, SecStatus is coded with an extra array holding one empty
            // string.
            Add(new FieldCode(Code, "SecStatus", new string[] { "" }), c => new SecStatus2LvlSchema(AContext, c) { Assignable = false }, propertyName);
            // Duration is computed rather than set: Assignable is false, Method names its read
            // operation and Queryable lists its query operations. It is stored to the second and
            // may be null.
            Add(new FieldCode(Code, "Duration"), c => new DurationSchema(AContext, c, DurationPrecission.Seconds) { Name = "Duration", Nullable = true, Sortable = true, Assignable = false, Method = "NoteDuration.readOp", Queryable = new string[] { "NoteDuration.num", "NoteDuration.timeSpan", "NoteDuration.daySpan", "NoteDuration.hourSpan", "NoteDuration.minuteSpan", "NoteDuration.secondSpan", "NoteDuration.timeCalc", "NoteDuration.dayCalc" }, Format = null, Internal = true }, propertyName);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            // GetType on a non-null value admits NoteObject and its subclasses. Null or any other
            // type fails without setting msg.
            if (v == null || !typeof(NoteObject).IsAssignableFrom(v.GetType()))
                return false;
            return DoValidate(v as MxMultiValue, ref msg);
        }
    }
}
