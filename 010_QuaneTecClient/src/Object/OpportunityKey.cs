/*
 * Entity key for opportunities. Each constructor and Clear set EntityType to Opportunity. The id
 * constructor assigns the id and number and throws InvalidProgramException when Assign refuses
 * them.
 */
using System;

namespace QuaneTec.Client.Object
{
    public class OpportunityKey : MxEntityKeyBase
    {
        internal const string ObjectName = "Opportunity";

        public OpportunityKey () : base ("Opportunity")
        {
            this.EntityType = MX.EntityType.Opportunity;
        }
        public OpportunityKey (string id, int number = 0) : base ("Opportunity")
        {
            this.EntityType = MX.EntityType.Opportunity;
            if (!this.Assign (id, number))
                throw new InvalidProgramException();
        }

        public override void Clear()
        {
            // EntityType is set after base.Clear so a cleared key still keeps its entity type.
            base.Clear();
            this.EntityType = MX.EntityType.Opportunity;
        }
    }
}
