/*
 * Binds the generic read and save entity operations to Custom, passing the fixed entity name
 * "Custom" to both bases; the save operation always passes null as the base's last argument.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client
{
    public class CustomReadOperation : ReadEntityOperation<CustomSchema, Custom>
    {
        public CustomReadOperation(MxEntityTransformer<CustomSchema, Custom> transformer,
                                         CustomSchema schema,
                                         Scope scope, Clause query)
            : base("Custom", transformer, schema, scope, query)
        { }
    }

    public class CustomSaveOperation : SaveEntityOperation<CustomSchema, Custom>
    {
        public CustomSaveOperation(MxEntityTransformer<CustomSchema, Custom> transformer, Custom obj)
            : base("Custom", transformer, obj, null)
        {
        }
    }
}
