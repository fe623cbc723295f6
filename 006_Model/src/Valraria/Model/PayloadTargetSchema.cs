/*
 * Describes "PayloadTarget" objects. Company, Contact and Individual are address-book entries with
 * distinct client types, alongside an opportunity and a read-only Name. CreateObject returns a
 * PayloadTargetObject bound to this schema. Validate accepts only that type before running the
 * shared checks.
 */
using System;
using System.Linq;

namespace Valraria.Model
{
    public class PayloadTargetSchema : MxObjectSchema
    {
        public override string ValrariaType
        { get { return "PayloadTarget"; } }

        public PayloadTargetSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            this.DefaultProperty = PropertyName.Name;

            this.Version = new VersionInfo(0, 1);
            this.Entry = true;
        }

        public override T CreateObject<T>()
        {
            // Returns default(T), which is null, when T cannot hold a PayloadTargetObject.
            if (typeof(T).IsAssignableFrom(typeof(PayloadTargetObject)))
                return new PayloadTargetObject(this) as T;
            return default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            var fd = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };

            // The three address-book fields share AbEntrySchema and differ only by ClientType:
            // Company, Contact or Individual. Each is nullable and not assignable.
            Add(new FieldCode(Code, PropertyCode.Company), mi => new Valraria.Model.AbEntrySchema(AContext, mi, ClientType.Company) { Name = PropertyName.Company, Nullable = true, Assignable = false }, propertyName);
            Add(new FieldCode(Code, PropertyCode.Contact), mi => new Valraria.Model.AbEntrySchema(AContext, mi, ClientType.Contact) { Name = PropertyName.Contact, Nullable = true, Assignable = false }, propertyName);
            Add(new FieldCode(Code, PropertyCode.Individual), mi => new Valraria.Model.AbEntrySchema(AContext, mi, ClientType.Individual) { Name = PropertyName.Individual, Nullable = true, Assignable = false }, propertyName);
            // Opportunity is an entity reference here, while the rule schema stores the same code
            // as an enum mapping.
            Add(new FieldCode(Code, PropertyCode.Opportunity), mi => new Valraria.Model.OpportunitySchema(AContext, mi) { Name = PropertyName.Opportunity, Nullable = true, Assignable = false }, propertyName);
            Add(new FieldCode(Code, PropertyCode.Name), mi => new Valraria.Model.StringSchema(AContext, mi) { Assignable = false, Queryable = new string[] {  } }, propertyName);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null) return false;
            if (!typeof(PayloadTargetObject).IsAssignableFrom(v.GetType())) return false;
            // Runs the shared validation only after the value has passed the type checks above.
            return DoValidate(v as MxMultiValue, ref msg);
        }
    }
}
