/*
 * Opportunity schema that reports its type name as OpportunityDefault and is flagged as internal
 * and as the default entry.
 */
namespace Valraria.Model
{
    public class OpportunityDefaultSchema : OpportunitySchema
    {
        #region Public Properties

        public override string ValrariaType => "OpportunityDefault";
        #endregion Public Properties

        #region Constructors

        public OpportunityDefaultSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            // These flags are set after the base constructor has run, so they take the place of
            // any value it gave them.
            this.Internal = true;
            this.DefaultEntry = true;
        }
        #endregion Constructors
    }
}
