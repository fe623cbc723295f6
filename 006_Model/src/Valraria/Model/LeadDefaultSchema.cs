using System.Data.Sql;

namespace Valraria.Model
{
    /// <summary>
    /// A schema for a Valraria Lead.
    /// </summary>
    public class LeadDefaultSchema : LeadSchema
    {
        /// <summary>
        /// Returns the name this type is known by to Valraria.
        /// </summary>
        public override string ValrariaType
        {
            get
            {
                return "maLead";
            }
        }

        /// <summary>
        /// Construct a new schema for a Lead.
        /// </summary>
        /// <param name="ctx">The context in which this schema should be registered.</param>
        /// <param name="code">A unique identifier for the new instance.</param>
        public LeadDefaultSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code, ClientType.Lead)
        {
            // The default lead shows its Name.Name1 property and is flagged internal and the
            // default entry.
            DefaultProperty = "Name.Name1";
            Internal = true;
            DefaultEntry = true;
        }
    }
}
