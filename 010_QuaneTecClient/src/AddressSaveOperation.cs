/*
 * Fixes the generic save operation to Address types with entity name Address and passes null as
 * the base's fourth argument.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;
using Newtonsoft.Json;

namespace QuaneTec.Client
{
    public class AddressSaveOperation : SaveEntityOperation< AddressSchema, Address >
    {
        public AddressSaveOperation( MxEntityTransformer< AddressSchema, Address > transformer, Address obj) : base( "Address", transformer, obj, null ) { }
    }
}
