/*
 * Passes an Import to the shared save base under the fixed name "Import", adding no options of its
 * own.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;

namespace QuaneTec.Client
{
    public class ImportSaveOperation : SaveEntityOperation<ImportSchema, Import>
    {
        public ImportSaveOperation(TJson.MxEntityTransformer<ImportSchema, Import> transformer, Import obj)
            : base("Import", transformer, obj, null)
        {
        }
    }
}
