/*
 * Passes an ImportTemplate to the shared save base under the fixed name "ImportTemplate", and is
 * used for create, update and delete alike.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;

namespace QuaneTec.Client
{
    public class ImportTemplateSaveOperation : SaveEntityOperation<ImportTemplateSchema, ImportTemplate>
    {
        public ImportTemplateSaveOperation(TJson.MxEntityTransformer<ImportTemplateSchema, ImportTemplate> transformer, ImportTemplate obj)
            : base("ImportTemplate", transformer, obj, null)
        {
        }
    }
}
