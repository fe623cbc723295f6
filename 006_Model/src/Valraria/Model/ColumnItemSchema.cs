/*
 * Describes a column item value at version 0.2 with four string properties. The first property is
 * also the default, and its StringSchema takes an extra lookup string as a third constructor
 * argument. The last two properties cannot be assigned. CreateObject and Validate tie the schema
 * to ColumnItem the same way the other schemas tie to their objects.
 */
using System;
namespace Valraria.Model
{
    public class ColumnItemSchema : MxMultiValueSchema
    {
        public static readonly VersionInfo Version_Current = new VersionInfo(0, 2);

        public override string ValrariaType => StringTableLoader.GetString(30174);

        public ColumnItemSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            DefaultProperty = StringTableLoader.GetString(16533);
            Version = Version_Current;
        }

        public override T CreateObject<T>()
        {
            return typeof(T).IsAssignableFrom(typeof(ColumnItem)) ? new ColumnItem(this) as T : default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // This code matches DefaultProperty, so the default property is the only one built
            // with the three-argument StringSchema constructor.
            Add(new FieldCode(Code, StringTableLoader.GetString(16533)), c => new StringSchema(AContext, c, StringTableLoader.GetString(30190)) { Queryable = new string[] { } }, propertyName);

            Add(new FieldCode(Code, StringTableLoader.GetString(30177)), c => new StringSchema(AContext, c) { Queryable = new string[] { } }, propertyName);

            Add(new FieldCode(Code, StringTableLoader.GetString(29677)), c => new StringSchema(AContext, c) { Queryable = new string[] { }, Assignable = false }, propertyName);

            Add(new FieldCode(Code, StringTableLoader.GetString(16462)), c => new StringSchema(AContext, c) { Queryable = new string[] { }, Assignable = false }, propertyName);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            return (v is object && typeof(ColumnItem).IsAssignableFrom(v.GetType()))
                ? DoValidate(v as MxMultiValue, ref msg)
                : false;
        }
    }
}
