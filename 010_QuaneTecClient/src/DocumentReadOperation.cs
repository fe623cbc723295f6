/*
 * Specializes the generic entity read operation for Document, passing the entity name Document
 * together with the transformer, schema, scope and query clause.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.Scopes;
using QuaneTec.Client.TJson;

namespace QuaneTec.Client
{
    public class DocumentReadOperation : ReadEntityOperation< DocumentSchema, Document >
    {
        public DocumentReadOperation(MxEntityTransformer< DocumentSchema, Document > transformer, DocumentSchema schema, Scope scope, Clause query) : base( "Document", transformer, schema, scope, query ) { }
    }
}
