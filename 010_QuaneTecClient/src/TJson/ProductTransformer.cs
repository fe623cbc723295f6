/*
 * Provides entity transformers for products and product setups, each passing "Key" to the entity
 * base and supplying its own clause transformer.
 */
namespace QuaneTec.Client.TJson
{

using global::QuaneTec.Client.Object;

public class ProductTransformer : MxEntityTransformer<ProductSchema, Product> {

	public ProductTransformer(ProductSchema schema) : base(schema, "Key") 
    {
    }

    public override MxTransformer GetTransformer(string scode, MxObject fld)
    {
        // The setup field gets a transformer from its own schema and parentKey gets an
        // MxEntityKeyTransformer with no schema; all other codes fall through to the base.
        if (MX.CaselessSysEqual(scode, "setup"))
            return new ProductSetupTransformer(((ProductSetup)fld).Schema);
        if (MX.CaselessSysEqual(scode, "parentKey"))    
            return new MxEntityKeyTransformer(null);
            
        return base.GetTransformer(scode, fld);
    }
    
    public override ClauseTransformer CreateClauseTransformer() 
    {
        return new ProductClauseTransformer(Schema);
    }
}

public class ProductSetupTransformer : MxEntityTransformer<ProductSetupSchema, ProductSetup> {
	public ProductSetupTransformer(ProductSetupSchema schema) : base(schema, "Key") 
    {
    }
    
    public override ClauseTransformer CreateClauseTransformer() 
    {
        return new ProductSetupClauseTransformer(Schema);
    }
}
}
