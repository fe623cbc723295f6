/*
 * Binds the generic entity read operation to Address types, sending the fixed entity name Address
 * to the base.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.Scopes;
using QuaneTec.Client.TJson;

namespace QuaneTec.Client
{
    public class AddressReadOperation : ReadEntityOperation< AddressSchema, Address >
    {
        public AddressReadOperation(MxEntityTransformer< AddressSchema, Address > transformer, AddressSchema schema, Scope scope, Clause query) : base( "Address", transformer, schema, scope, query ) { }
    }
}
