/*
 * Narrows the generic entity read operation to Product types, handing the entity name Product and
 * the query clause to the base.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.Scopes;
using QuaneTec.Client.TJson;

namespace QuaneTec.Client
{
    public class ProductReadOperation : ReadEntityOperation< ProductSchema, Product >
    {
        public ProductReadOperation(MxEntityTransformer< ProductSchema, Product > transformer, ProductSchema schema, Scope scope, Clause query) : base( "Product", transformer, schema, scope, query ) { }
    }
}
