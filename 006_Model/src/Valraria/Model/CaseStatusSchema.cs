/*
 * Defines case-status items for the Case client type, creates CaseStatus values, and adds a
 * derived, non-assignable Group Key field beside each property it registers.
 */
using Valraria.Model.Access;

namespace Valraria.Model
{
    public class CaseStatusSchema : UdfItemSchema
    {
        public override string ValrariaType { get { return "EnumField<CaseStatus>"; } }

        public CaseStatusSchema(IAccessContext ctx, FieldCode code, UdfDefinitionRecord def) : base(ctx, code, ClientType.Case, def) { }

        protected override void AddProperty(string propertyName, bool includeLabels = false)
        {
            base.AddProperty(propertyName, includeLabels);

            // The group key schema receives this schema so it can read its item ids and convert
            // configured references into codes.
            this.Add(new FieldCode(Code, "Group Key"), (c) =>
            {
                return new CaseStatusGroupKeyEnumSchema(AContext, this, c) { Name = "Group Key", Assignable = false };
            }, propertyName);
        }

        public override T CreateObject<T>()
        {
            // Matches when T is CaseStatus or a type it implements or derives from; other requests
            // return null.
            if (typeof(T).IsAssignableFrom(typeof(CaseStatus)))
                return new CaseStatus(this) as T;
            return null;
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;
            if (!typeof(CaseStatus).IsAssignableFrom(v.GetType()))
                return false;

            return DoValidate(v as MxMultiValue, ref msg);
        }

        /// <summary>
        /// Resolved and Abandoned are the codes that the group key schema gives all three keys by
        /// default.
        /// </summary>
        public enum Status : int
        {
            Resolved = 57993,
            Abandoned = 57994,
            WaitCustomer = 57995,
            CallBack = 57996,
            Escalated = 57997,
            Assigned = 57998,
            UnAssigned = 57999,
        };
    }
}
