/*
 * Carries ProductSetup create, read, update and delete requests to the client from the Access
 * base. Each call makes an operation bound to the shared Transformer (reads add Schema and a
 * scope), lets the optional callback alter it, and executes it with the matching client action.
 * Result code and message go through ReturnWith or ReturnWith1, and read data is used only for
 * code 0.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.Scopes;
using QuaneTec.Client.TJson;
using System;
using System.Collections.Generic;

namespace QuaneTec.Client
{
    public class ProductSetupAccess : Access
    {
        public ProductSetupSchema Schema { get; protected set; }
        public MxEntityTransformer< ProductSetupSchema, ProductSetup > Transformer { get; protected set; }

        public ProductSetupAccess(QuaneTecClient client, ProductSetupSchema schema) : base(client)
        {
            Schema = schema;
            // The default ProductSetupTransformer is built from Schema, which is why the schema is
            // assigned first.
            Transformer = new ProductSetupTransformer(Schema);
        }
        /// <summary>
        /// Any MxEntityTransformer for ProductSetup can replace the default.
        /// </summary>
        public ProductSetupAccess(QuaneTecClient client, ProductSetupSchema schema, MxEntityTransformer< ProductSetupSchema, ProductSetup > transformer) : base(client)
        {
            Schema = schema;
            Transformer = transformer;
        }
        public int Create( ProductSetup obj, Action<ProductSetupSaveOperation> fn = null )
        {
            ProductSetupSaveOperation op = new ProductSetupSaveOperation(Transformer, obj);
            // Running the callback before Execute lets it change what is sent.
            fn?.Invoke(op);
            var result = client.Execute(client.Create, op);
            return ReturnWith(result.Code, result.Msg);
        }
        public ProductSetup Read( Scope scope, ProductSetupKey key, Action<ProductSetupReadOperation> fn = null )
        {
            // Reading by key builds an equality clause on Key with MxEntityInt32KeyClause.
            var op = new ProductSetupReadOperation( Transformer, Schema, scope, new MxEntityInt32KeyClause("Key", "$EQ", key));
            fn?.Invoke(op);
            var result = client.Execute(client.Read, op);
            return result.Code == 0 ? ReturnWith1( op.GetData(), result.Msg) : ReturnWith1<ProductSetup>( null, result.Msg);
        }
        public IEnumerable< ProductSetup > Read( Scope scope, Query.Clause query, Action<ProductSetupReadOperation> fn = null )
        {
            var op = new ProductSetupReadOperation( Transformer, Schema, scope, query );
            fn?.Invoke(op);
            var result = client.Execute(client.Read, op);
            // On a non-zero code the typed null cast chooses the IEnumerable overload of
            // ReturnWith.
            return result.Code == 0 ? ReturnWith(op.GetData(), result.Msg) : ReturnWith((IEnumerable<ProductSetup>) null, result.Msg);
        }
        public int Update( ProductSetup obj, Action<ProductSetupSaveOperation> fn = null )
        {
            ProductSetupSaveOperation op = new ProductSetupSaveOperation(Transformer, obj);
            fn?.Invoke(op);
            var result = client.Execute(client.Update, op);
            return ReturnWith(result.Code, result.Msg);
        }
        public int Delete( ProductSetup obj, Action<ProductSetupSaveOperation> fn = null )
        {
            ProductSetupSaveOperation op = new ProductSetupSaveOperation(Transformer, obj);
            fn?.Invoke(op);
            var result = client.Execute(client.Delete, op);
            return ReturnWith(result.Code, result.Msg);
        }
    }
}
