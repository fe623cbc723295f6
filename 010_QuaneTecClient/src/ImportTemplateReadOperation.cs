/*
 * Passes ImportTemplate reads to the shared read base under the fixed name "ImportTemplate"; key
 * reads from the access class arrive as an Int32 key clause.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client
{
    public class ImportTemplateReadOperation : ReadEntityOperation<ImportTemplateSchema, ImportTemplate>
    {
        public ImportTemplateReadOperation(TJson.MxEntityTransformer<ImportTemplateSchema, ImportTemplate> transformer, ImportTemplateSchema schema, Scope scope, Clause query)
            : base("ImportTemplate", transformer, schema, scope, query)
        {
        }
    }
}
