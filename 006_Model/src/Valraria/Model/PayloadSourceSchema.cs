/*
 * Describes "PayloadSource" objects. Their fields point to leads, a company entry and an
 * opportunity, and every reference is nullable and not assignable. CreateObject returns a
 * PayloadSourceObject bound to this schema when T can hold it. Validate rejects null and
 * wrong-typed values, then runs the shared checks.
 */
using System;
using System.Linq;

namespace Valraria.Model
{
    public class PayloadSourceSchema : MxObjectSchema
    {
        public override string ValrariaType
        { get { return "PayloadSource"; } }

        public PayloadSourceSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            this.DefaultProperty = PropertyName.Name;

            this.Version = new VersionInfo(0, 1);
            this.Entry = true;
        }

        public override T CreateObject<T>()
        {
            // When T cannot hold a PayloadSourceObject, the result is default(T), which is null.
            if (typeof(T).IsAssignableFrom(typeof(PayloadSourceObject)))
                return new PayloadSourceObject(this) as T;
            return default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            var fd = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };

            // Lead, MainLead, MainContact and MainParty all use LeadSchema with ClientType.Lead.
            // They differ only in their field code and Name.
            Add(new FieldCode(Code, PropertyCode.Lead), mi => new Valraria.Model.LeadSchema(AContext, mi, ClientType.Lead) { Name = PropertyName.Lead, Nullable = true, Assignable = false }, propertyName);
            // Company uses AbEntrySchema with ClientType.AbEntry, whereas the target schema uses
            // ClientType.Company for the same code.
            Add(new FieldCode(Code, PropertyCode.Company), mi => new Valraria.Model.AbEntrySchema(AContext, mi, ClientType.AbEntry) { Name = PropertyName.Company, Nullable = true, Assignable = false }, propertyName);
            Add(new FieldCode(Code, PropertyCode.MainLead), mi => new Valraria.Model.LeadSchema(AContext, mi, ClientType.Lead) { Name = PropertyName.MainLead, Nullable = true, Assignable = false }, propertyName);
            Add(new FieldCode(Code, PropertyCode.MainContact), mi => new Valraria.Model.LeadSchema(AContext, mi, ClientType.Lead) { Name = PropertyName.MainContact, Nullable = true, Assignable = false }, propertyName);
            Add(new FieldCode(Code, PropertyCode.MainParty), mi => new Valraria.Model.LeadSchema(AContext, mi, ClientType.Lead) { Name = PropertyName.MainParty, Nullable = true, Assignable = false }, propertyName);
            // Each reference field sets Name to the matching PropertyName, and none of them sets
            // Queryable.
            Add(new FieldCode(Code, PropertyCode.Opportunity), mi => new Valraria.Model.OpportunitySchema(AContext, mi) { Name = PropertyName.Opportunity, Nullable = true, Assignable = false }, propertyName);
            Add(new FieldCode(Code, PropertyCode.Name), mi => new Valraria.Model.StringSchema(AContext, mi) { Assignable = false, Queryable = new string[] {  } }, propertyName);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null) return false;
            if (!typeof(PayloadSourceObject).IsAssignableFrom(v.GetType())) return false;
            // The type check above means this cast always receives the validated value.
            return DoValidate(v as MxMultiValue, ref msg);
        }
    }
}
