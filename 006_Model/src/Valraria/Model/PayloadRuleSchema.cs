/*
 * Describes "PayloadRule" objects. The constructor sets Name as the default property, version 0.1
 * and the entry flag. CreateObject builds a PayloadRuleObject bound to this schema. AddProperty
 * registers four nullable enum-mapping fields and a read-only Name. Validate accepts only
 * PayloadRuleObject values before running the shared checks.
 */
using System;
using System.Linq;

namespace Valraria.Model
{
    public class PayloadRuleSchema : MxObjectSchema
    {
        public override string ValrariaType
        { get { return "PayloadRule"; } }

        public PayloadRuleSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            this.DefaultProperty = PropertyName.Name;

            this.Version = new VersionInfo(0, 1);
            this.Entry = true;
        }

        public override T CreateObject<T>()
        {
            // The object is built only when T is PayloadRuleObject or a type it derives from or
            // implements. For any other T the method returns default(T), which is null.
            if (typeof(T).IsAssignableFrom(typeof(PayloadRuleObject)))
                return new PayloadRuleObject(this) as T;
            return default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            var fd = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };

            // Company, Contact, Individual and Opportunity are each stored as nullable enum
            // mappings, not as entity schemas.
            Add(new FieldCode(Code, PropertyCode.Company), mi => new Valraria.Model.FieldMappingSchema.MapEnumSchema(AContext, mi, null) { Nullable = true }, propertyName);
            Add(new FieldCode(Code, PropertyCode.Contact), mi => new Valraria.Model.FieldMappingSchema.MapEnumSchema(AContext, mi, null) { Nullable = true }, propertyName);
            Add(new FieldCode(Code, PropertyCode.Individual), mi => new Valraria.Model.FieldMappingSchema.MapEnumSchema(AContext, mi, null) { Nullable = true }, propertyName);
            Add(new FieldCode(Code, PropertyCode.Opportunity), mi => new Valraria.Model.FieldMappingSchema.MapEnumSchema(AContext, mi, null) { Nullable = true }, propertyName);
            // Name cannot be assigned and has an empty Queryable list.
            Add(new FieldCode(Code, PropertyCode.Name), mi => new Valraria.Model.StringSchema(AContext, mi) { Assignable = false, Queryable = new string[] {  } }, propertyName);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null) return false;
            if (!typeof(PayloadRuleObject).IsAssignableFrom(v.GetType())) return false;
            // This call is reached only after the type check, so the cast passes the same value as
            // an MxMultiValue.
            return DoValidate(v as MxMultiValue, ref msg);
        }
    }
}
