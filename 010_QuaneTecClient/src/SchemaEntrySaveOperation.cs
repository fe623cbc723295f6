/*
 * Saves SchemaEntry objects under the entity name Schema, taking an MxMultiValueTransformer and
 * passing null as the last base argument.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;
using Newtonsoft.Json;

namespace QuaneTec.Client
{
    public class SchemaEntrySaveOperation : SaveEntityOperation< SchemaEntrySchema, SchemaEntry >
    {
        public SchemaEntrySaveOperation( MxMultiValueTransformer transformer, SchemaEntry obj) : base( "Schema", transformer, obj, null ) { }
    }
}
