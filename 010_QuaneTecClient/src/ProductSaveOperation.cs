/*
 * Narrows the generic save operation to Product types under the entity name Product, passing null
 * as the base's last argument.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;
using Newtonsoft.Json;

namespace QuaneTec.Client
{
    public class ProductSaveOperation : SaveEntityOperation< ProductSchema, Product >
    {
        public ProductSaveOperation( MxEntityTransformer< ProductSchema, Product > transformer, Product obj) : base( "Product", transformer, obj, null ) { }
    }
}
