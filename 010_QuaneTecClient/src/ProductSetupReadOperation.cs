/*
 * Specializes the generic entity read operation for ProductSetup types, giving the base the entity
 * name ProductSetup along with transformer, schema, scope and clause.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.Scopes;
using QuaneTec.Client.TJson;

namespace QuaneTec.Client
{
    public class ProductSetupReadOperation : ReadEntityOperation< ProductSetupSchema, ProductSetup >
    {
        public ProductSetupReadOperation(MxEntityTransformer< ProductSetupSchema, ProductSetup > transformer, ProductSetupSchema schema, Scope scope, Clause query) : base( "ProductSetup", transformer, schema, scope, query ) { }
    }
}
