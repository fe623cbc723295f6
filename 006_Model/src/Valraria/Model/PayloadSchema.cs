/*
 * Describes "Payload" objects, which combine a source, a target and a rule as nested object
 * schemas, plus a read-only Name. CreateObject returns a PayloadObject bound to this schema.
 * Validate checks the value's type before delegating to the shared validation.
 */
using System;
using System.Linq;

namespace Valraria.Model
{
    public class PayloadSchema : MxObjectSchema
    {
        public override string ValrariaType
        { get { return "Payload"; } }

        public PayloadSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            this.DefaultProperty = PropertyName.Name;

            this.Version = new VersionInfo(0, 1);
            this.Entry = true;
           
        }

        public override T CreateObject<T>()
        {
            // Requesting an unrelated type gives null rather than throwing.
            if (typeof(T).IsAssignableFrom(typeof(PayloadObject)))
                return new PayloadObject(this) as T;
            return default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            var fd = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };

            // Each nested part gets its own schema built from a child field code. Its empty
            // Queryable list is set here, on top of what that schema's own constructor sets.
            Add(new FieldCode(Code, PropertyCode.PayloadSource), mi => new Valraria.Model.PayloadSourceSchema(AContext, mi) { Queryable = new string[] {  } }, propertyName);
            Add(new FieldCode(Code, PropertyCode.PayloadTarget), mi => new Valraria.Model.PayloadTargetSchema(AContext, mi) { Queryable = new string[] {  } }, propertyName);
            Add(new FieldCode(Code, PropertyCode.PayloadRule), mi => new Valraria.Model.PayloadRuleSchema(AContext, mi) { Queryable = new string[] {  } }, propertyName);
            Add(new FieldCode(Code, PropertyCode.Name), mi => new Valraria.Model.StringSchema(AContext, mi) { Assignable = false, Queryable = new string[] {  } }, propertyName);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null) return false;
            if (!typeof(PayloadObject).IsAssignableFrom(v.GetType())) return false;
            // Null input and wrong-typed input both return false without setting msg.
            return DoValidate(v as MxMultiValue, ref msg);
        }
    }
}
