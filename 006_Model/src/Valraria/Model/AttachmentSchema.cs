/*
 * Defines the schema for attachment objects. On construction it takes a compatibility version from
 * the access context, or falls back to Version_Current. It creates AttachmentObject instances when
 * the requested type can hold one, and registers eight fields whose codes are built from table
 * strings. Validation accepts only DocumentObject values before handing off to DoValidate.
 */
namespace Valraria.Model {
    public class AttachmentSchema : MxObjectSchema {
        public static readonly VersionInfo Version_Current =
            new VersionInfo(0, 3);

        public override string ValrariaType
            => StringTableLoader.GetString(54784);

        public AttachmentSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code) {
            // Version_Current is used when there is no context, the context reports no entry for
            // this type, or ChangeCompatibility rejects the reported version; short-circuiting
            // means ChangeCompatibility only ever sees a value the context supplied.
            if (ctx == null
                || !ctx.GetCompatibility(ValrariaType, out var v)
                || !ChangeCompatibility(v)) {
                Version = Version_Current;
            }
        }

        /// <summary>
        /// Gives null instead of throwing when T cannot hold an AttachmentObject; for example,
        /// object yields a new AttachmentObject, while an unrelated T yields null.
        /// </summary>
        public override T CreateObject<T>()
            => (typeof(T).IsAssignableFrom(typeof(AttachmentObject)))
                ? new AttachmentObject(this) as T
                : null;

        protected override void AddProperty(string propertyName, bool includeLabels) {
            // The key field's schema wraps each key schema it receives in an AttachmentKey.
            Add(
                new FieldCode(Code, StringTableLoader.GetString(16533)),
                c => new MxEntityKeySchema(
                    StringTableLoader.GetString(54823),
                    AContext,
                    c,
                    ks => new AttachmentKey(ks)),
                propertyName);
            Add(
                new FieldCode(Code, StringTableLoader.GetString(54801)),
                c => new StringSchema(AContext, c, StringTableLoader.GetString(54801)),
                propertyName);
            Add(
                new FieldCode(Code, StringTableLoader.GetString(9014)),
                c => new StringSchema(AContext, c, StringTableLoader.GetString(9014)) {
                    Internal = true
                },
                propertyName);
            // This field code is built from two table strings, unlike the others.
            Add(
                new FieldCode(Code, StringTableLoader.GetString(53255), StringTableLoader.GetString(53362)),
                c => new StringSchema(AContext, c, StringTableLoader.GetString(53255)),
                propertyName);
            Add(
                new FieldCode(Code, StringTableLoader.GetString(53339)),
                c => new IntegerSchema(AContext, c) {
                    Name = StringTableLoader.GetString(53339)
                },
                propertyName);
            Add(
                new FieldCode(Code, StringTableLoader.GetString(54810)),
                c => new BinarySchema(AContext, c, StringTableLoader.GetString(54810)) {
                    Internal = true
                },
                propertyName);
            // The date-time field draws on the context's DateTimeContext and is marked sortable.
            Add(
                new FieldCode(Code, StringTableLoader.GetString(17713)),
                c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) {
                    Sortable = true
                },
                propertyName);
            // This string field cannot be assigned, and its empty Queryable array lists no query
            // options.
            Add(
                new FieldCode(Code, StringTableLoader.GetString(16462)),
                c => new StringSchema(AContext, c) {
                    Assignable = false,
                    Queryable = new string[0]
                },
                propertyName);
        }

        /// <summary>
        /// Null or non-DocumentObject values return false without touching msg; otherwise
        /// DoValidate receives the value cast as MxMultiValue.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
            => (v is null)
            ? false
            : (!(typeof(DocumentObject).IsAssignableFrom(v.GetType())))
            ? false
            : DoValidate(v as MxMultiValue, ref msg);
    }
}
