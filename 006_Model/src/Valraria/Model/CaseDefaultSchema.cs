/*
 * Describes the case-default field type: it reports the type name "CaseDefault" and marks every
 * instance as both a default entry and internal.
 */
using Valraria.Model.Access;

namespace Valraria.Model
{
    public class CaseDefaultSchema : CaseSchema
    {
        public override string ValrariaType
        {
            get
            {
                return "CaseDefault";
            }
        }

        public CaseDefaultSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            // Limit the number of CaseDefaults to one. 
            this.DefaultEntry = true;
            this.Internal = true;
        }
    }
}
