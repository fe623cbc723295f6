/*
 * Specializes the generic save operation for ProductSetup types under the entity name
 * ProductSetup, with null as the last base argument.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;
using Newtonsoft.Json;

namespace QuaneTec.Client
{
    public class ProductSetupSaveOperation : SaveEntityOperation< ProductSetupSchema, ProductSetup >
    {
        public ProductSetupSaveOperation( MxEntityTransformer< ProductSetupSchema, ProductSetup > transformer, ProductSetup obj) : base( "ProductSetup", transformer, obj, null ) { }
    }
}
