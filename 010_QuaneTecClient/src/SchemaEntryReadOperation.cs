/*
 * Specializes the generic read operation for SchemaEntry types, but sends the entity name Schema
 * rather than SchemaEntry to the base.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.Scopes;
using QuaneTec.Client.TJson;

namespace QuaneTec.Client
{
    public class SchemaEntryReadOperation : ReadEntityOperation< SchemaEntrySchema, SchemaEntry >
    {
        public SchemaEntryReadOperation(MxEntityTransformer< SchemaEntrySchema, SchemaEntry > transformer, SchemaEntrySchema schema, Scope scope, Clause query) : base( "Schema", transformer, schema, scope, query ) { }
    }
}
