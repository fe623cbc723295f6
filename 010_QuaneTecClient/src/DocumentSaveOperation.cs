/*
 * Specializes the generic save operation for Document under the entity name Document, with null as
 * the last base argument.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;
using Newtonsoft.Json;

namespace QuaneTec.Client
{
    public class DocumentSaveOperation : SaveEntityOperation< DocumentSchema, Document >
    {
        public DocumentSaveOperation( MxEntityTransformer< DocumentSchema, Document > transformer, Document obj) : base( "Document", transformer, obj, null ) { }
    }
}
