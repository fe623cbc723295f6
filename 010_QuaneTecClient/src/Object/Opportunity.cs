/*
 * Opportunity entry keyed by OpportunityKey; its text prefers the key, then the objective, and
 * otherwise falls back to the base entity text.
 */
namespace QuaneTec.Client.Object
{
    public class Opportunity : MxEntry<OpportunitySchema, OpportunityKey>
    {
        public Opportunity (OpportunitySchema sch) : base (sch) {}

        public override string ToString()
        {
            if (this.HasValue)
            {
                // The HasPropertyValue checks only read, so building the text never creates a
                // missing Key or objective property.
                if (this.HasPropertyValue("key"))
                    return "Key=" + this.Key.ToString();

                if (this.HasPropertyValue ("objective"))
                    return "Objective=" + this.Property("objective").ToString();
            }
            return base.ToString();
        }
    }
}
