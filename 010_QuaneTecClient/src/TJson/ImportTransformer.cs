namespace QuaneTec.Client.TJson
{

using global::QuaneTec.Client.Object;

/// <summary>
/// Import entities, keyed by "Key"; field lookup is the base behaviour.
/// </summary>
public class ImportTransformer : MxEntityTransformer<ImportSchema, Import> {

    public ImportTransformer(ImportSchema schema) : base(schema, "Key") 
    {
    }

    public override MxTransformer GetTransformer(string scode, MxObject fld)
    {
        return base.GetTransformer(scode, fld);
    }   
        
    public override ClauseTransformer CreateClauseTransformer() 
    {
        return new ImportClauseTransformer(Schema);
    }
}
}
