namespace QuaneTec.Client.TJson
{

using global::QuaneTec.Client.Object;


/// <summary>
/// Document entities, keyed by "Key", with document-specific clause handling.
/// </summary>
public class DocumentTransformer : MxEntityTransformer<DocumentSchema, Document> {

	public DocumentTransformer(DocumentSchema schema) : base(schema, "Key") 
    {
    }
    
    public override ClauseTransformer CreateClauseTransformer() 
    {
        return new DocumentClauseTransformer(Schema);
    }
}
}
