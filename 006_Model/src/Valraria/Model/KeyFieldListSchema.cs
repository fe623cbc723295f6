/*
 * Defines the schema of KeyFieldList objects: its type name, version and entry flags, the fields
 * it registers, and how it creates and validates objects. CreateObject produces KeyFieldListObject
 * instances bound to this schema, and those objects use the schema to look up field schemas. The
 * Name field's key schema uses key type "14" and builds KeyFieldListKey values, matching the
 * prefix that KeyFieldListKey writes and checks.
 */
using System;

namespace Valraria.Model
{
    /// <summary>
    /// The MxObject schema class.
    /// </summary>
    public class KeyFieldListSchema : MxObjectSchema
    {
        public override string ValrariaType
        {
            // This is also the type that KeyFieldListObject.CopyTo reports when the target has the
            // wrong type.
            get { return "KeyFieldList"; }
        }

        public KeyFieldListSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            Version = new VersionInfo(0, 1);
            Internal = false;
            Entry = true;
        }

        /// <summary>
        /// Child-class objects.
        /// </summary>
        public override T CreateObject<T>()
        {
            // True for KeyFieldListObject and for any base class or interface it implements, such
            // as IKeyFieldListObject; any other T gives null.
            if (typeof(T).IsAssignableFrom(typeof(KeyFieldListObject)))
                return new KeyFieldListObject(this) as T;
            return null;
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // Registers nine fields; only RecordID is marked not assignable.
            Add(new FieldCode(Code, "Name"),
                c => (MxFieldSchema) new MxInt32KeySchema("14", AContext, c,
                    (sch => new KeyFieldListKey(sch)))
                    {Sortable = true}, propertyName);
            Add(new FieldCode(Code, "Definition"), c => (MxFieldSchema) new StringSchema(AContext, c)
                {Sortable = true}, propertyName);

            Add(new FieldCode(Code, "SearchClass"), c => (MxFieldSchema) new StringSchema(AContext, c) {Queryable = new string[0]},
                propertyName);
            Add(new FieldCode(Code, "AccessSecurity"),
                c => (MxFieldSchema) new SecAccess2LvlSchema(AContext, c) {Queryable = new string[0]}, propertyName);
            Add(new FieldCode(Code, "CreatedBy"), c => (MxFieldSchema) new UidSchema(AContext, c) {Sortable = true},
                propertyName);
            Add(new FieldCode(Code, "ModifiedBy"), c => (MxFieldSchema) new UidSchema(AContext, c) {Sortable = true},
                propertyName);
            Add(new FieldCode(Code, "ModifiedOn"),
                c => (MxFieldSchema) new DateTimeSchema(AContext.DateTimeContext, AContext, c) {Sortable = true},
                propertyName);

            Add(new FieldCode(Code, "Title"),
                c => (MxFieldSchema) new StringSchema(AContext, c), propertyName);

            Add(new FieldCode(Code, "RecordID"), c => (MxFieldSchema) new StringSchema(AContext, c)
                {
                    Queryable = new string[0],
                    Assignable = false
                },
                propertyName);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;
            // Null, or any value that is not a KeyFieldListObject, fails without setting msg;
            // otherwise DoValidate does the work.
            if (typeof(KeyFieldListObject).IsAssignableFrom(v.GetType()))
                return DoValidate(v as MxMultiValue, ref msg);
            return false;
        }
    }
}
