/*
 * Serialises ImportTemplate entities through the generic entity transformer keyed by "Key". Field
 * transformers come from the base lookup unchanged, and filter clauses use an
 * ImportTemplateClauseTransformer for the same schema.
 */
using System;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
public class ImportTemplateTransformer : MxEntityTransformer<global::QuaneTec.Client.Object.ImportTemplateSchema, global::QuaneTec.Client.Object.ImportTemplate>
{
    public ImportTemplateTransformer(global::QuaneTec.Client.Object.ImportTemplateSchema schema) : base(schema, "Key")
    {
    }

    public override MxTransformer GetTransformer(string scode, global::QuaneTec.Client.Object.MxObject fld)
    {
        return base.GetTransformer(scode, fld);
    }

    public override ClauseTransformer CreateClauseTransformer()
    {
        return new ImportTemplateClauseTransformer(Schema);
    }
}

}//namespace TJson
