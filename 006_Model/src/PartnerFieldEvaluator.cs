/*
 * Flags, through HasPartner, whether an evaluated opportunity field matches either of two field
 * codes.
 */
using System;
using Valraria.Model;
using Valraria.Model.Access;

internal class PartnerFieldEvaluator : UdfEvaluator<OpportunitySchema>
{
    public bool HasPartner { get; set; }
    public PartnerFieldEvaluator(OpportunitySchema c)
        : base(c)
    {
        HasPartner = false;
        // The handler only sets the flag, never clears it.
        Evaluators += (k, v) =>
        {
            if (FieldCode.Equals(v, StringTableLoader.GetString(27934)) || FieldCode.Equals(v, StringTableLoader.GetString(32879)))
            {
                HasPartner = true;
            }
        };
    }
}
