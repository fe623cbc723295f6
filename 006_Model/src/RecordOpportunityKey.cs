/*
 * Builds an opportunity key from an audit log header's key id and number.
 */
using Valraria.Model;
using Valraria.Model.Access;

class RecordOpportunityKey : OpportunityKey
{
    public RecordOpportunityKey(AuditLogEntry header)
    {
        this.Assign(header.KeyId, header.KeyNumber);
    }
}
