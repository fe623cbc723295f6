/*
 * Schema for PrivilegesField. It registers fifteen boolean privilege flags and one read-only
 * string field, and validates values only by type.
 */
using System.Linq;
using System.Text;
using Valraria.Data;

namespace Valraria.Model
{
    public class PrivilegesSchema : MxMultiValueSchema
    {
        public override string ValrariaType { get { return StringTable.GetString(60348); } }

        public PrivilegesSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
        }

        public override string[] GetDefaultOperators()
        {
            return new string[0];
        }

        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(PrivilegesField)))
                return new PrivilegesField(this) as T;

            return default(T);
        }

        /// <summary>
        /// Each flag code is resolved through the string table into a child field code, and all
        /// fifteen flags share CreateFlagSchema. The closing string field cannot be assigned and
        /// has an empty Queryable list.
        /// </summary>
        protected override void AddProperty(string propertyName, bool includeLabels = false)
        {
            int[] flagCodes = { 60236, 60247, 60261, 50322, 60276, 60275, 60160, 60179, 60200, 60101, 60117, 60137, 60032, 60062, 60079 };
            foreach (int flagCode in flagCodes)
                Add(new FieldCode(Code, StringTable.GetString(flagCode)), CreateFlagSchema, propertyName);

            Add(new FieldCode(Code, StringTable.GetString(16462)), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[0] }, propertyName);
        }

        /// <summary>
        /// Checks only the type; the individual flag values are not inspected.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null || !typeof(PrivilegesField).IsAssignableFrom(v.GetType())) return false;
            return true;
        }

        /// <summary>
        /// Each flag is a boolean with an empty Queryable list.
        /// </summary>
        private MxFieldSchema CreateFlagSchema(FieldCode code)
        {
            return new BooleanSchema(AContext, code) { Queryable = new string[0] };
        }
    }
}
