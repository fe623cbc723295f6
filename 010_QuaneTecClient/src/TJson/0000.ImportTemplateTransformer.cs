using System;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
/// <summary>
/// Entity transformer for import templates, keyed by the "Key" property. It adds no special
/// per-property handling.
/// </summary>
public class ImportTemplateTransformer : MxEntityTransformer<Web.Data.Client.Object.ImportTemplateSchema, Web.Data.Client.Object.ImportTemplate>
{
    public ImportTemplateTransformer(Web.Data.Client.Object.ImportTemplateSchema schema) : base(schema, "Key")
    {
    }

    public override MxTransformer GetTransformer(string scode, Web.Data.Client.Object.MxObject fld)
    {
        return base.GetTransformer(scode, fld);
    }

    public override ClauseTransformer CreateClauseTransformer()
    {
        return new ImportTemplateClauseTransformer(Schema);
    }
}

}//namespace TJson
