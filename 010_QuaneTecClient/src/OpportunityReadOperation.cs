/*
 * Passes Opportunity reads to the shared read base, taking the entity identifier from the schema's
 * code rather than from a fixed string.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Query;
using QuaneTec.Client.Object;

namespace QuaneTec.Client
{
    public class OpportunityReadOperation : ReadEntityOperation<OpportunitySchema, Opportunity>
    {
        public OpportunityReadOperation(TJson.MxEntityTransformer<OpportunitySchema, Opportunity> transformer, OpportunitySchema schema, Scope scope, Clause query)
            : base(schema.Code.ID, transformer, schema, scope, query)
        {
        }
    }

}
