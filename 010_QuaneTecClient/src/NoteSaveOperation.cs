/*
 * Ties the generic save operation to Note types under the entity name Note, with null as the last
 * base argument.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;
using Newtonsoft.Json;

namespace QuaneTec.Client
{
    public class NoteSaveOperation : SaveEntityOperation< NoteSchema, Note >
    {
        public NoteSaveOperation( MxEntityTransformer< NoteSchema, Note > transformer, Note obj) : base( "Note", transformer, obj, null ) { }
    }
}
