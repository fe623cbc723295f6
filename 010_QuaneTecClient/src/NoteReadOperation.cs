/*
 * Ties the generic entity read operation to Note types, passing the entity name Note to the base.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.Scopes;
using QuaneTec.Client.TJson;

namespace QuaneTec.Client
{
    public class NoteReadOperation : ReadEntityOperation< NoteSchema, Note >
    {
        public NoteReadOperation(MxEntityTransformer< NoteSchema, Note > transformer, NoteSchema schema, Scope scope, Clause query) : base( "Note", transformer, schema, scope, query ) { }
    }
}
