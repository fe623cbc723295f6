/*
 * Passes Import reads to the shared read base under the fixed entity name "Import", with the
 * caller's scope and query.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client
{
    public class ImportReadOperation : ReadEntityOperation<ImportSchema, Import>
    {
        public ImportReadOperation(TJson.MxEntityTransformer<ImportSchema, Import> transformer, ImportSchema schema, Scope scope, Clause query)
            : base("Import", transformer, schema, scope, query)
        {
        }
    }
}
