/*
 * Ties AbEntry reads to the shared read base, taking the entity identifier from the schema's code
 * rather than from a fixed name.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;

namespace QuaneTec.Client
{
    public class AbEntryReadOperation : ReadEntityOperation<AbEntrySchema, AbEntry>
    {
        public AbEntryReadOperation(MxEntityTransformer<AbEntrySchema, AbEntry> transformer, AbEntrySchema schema, Scope scope, Clause query)
            : base(schema.Code.ID, transformer, schema, scope, query)
        {
        }
    }
}
