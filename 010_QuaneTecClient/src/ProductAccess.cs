/*
 * Sends Product create, read, update and delete requests through the client held by the Access
 * base. Each method builds an operation on the shared Transformer, offers it to the optional
 * callback, and then executes it; reads keep the operation's data only when the result code is 0.
 * Create takes no scope, and no field-option call is offered here.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.Scopes;
using QuaneTec.Client.TJson;
using System;
using System.Collections.Generic;

namespace QuaneTec.Client
{
    public class ProductAccess : Access
    {
        public ProductSchema Schema { get; protected set; }
        public MxEntityTransformer< ProductSchema, Product > Transformer { get; protected set; }

        public ProductAccess(QuaneTecClient client, ProductSchema schema) : base(client)
        {
            Schema = schema;
            // Schema is assigned before the default ProductTransformer is built from it.
            Transformer = new ProductTransformer(Schema);
        }
        /// <summary>
        /// Accepts any MxEntityTransformer for Product, not only a ProductTransformer.
        /// </summary>
        public ProductAccess(QuaneTecClient client, ProductSchema schema, MxEntityTransformer< ProductSchema, Product > transformer) : base(client)
        {
            Schema = schema;
            Transformer = transformer;
        }
        public int Create( Product obj, Action<ProductSaveOperation> fn = null )
        {
            ProductSaveOperation op = new ProductSaveOperation(Transformer, obj);
            fn?.Invoke(op);
            var result = client.Execute(client.Create, op);
            return ReturnWith(result.Code, result.Msg);
        }
        public Product Read( Scope scope, ProductKey key, Action<ProductReadOperation> fn = null )
        {
            // The single-key read is an equality clause on Key built with MxEntityInt32KeyClause.
            var op = new ProductReadOperation( Transformer, Schema, scope, new MxEntityInt32KeyClause("Key", "$EQ", key));
            fn?.Invoke(op);
            var result = client.Execute(client.Read, op);
            // With a non-zero code null replaces the data and goes to ReturnWith1 with the
            // message.
            return result.Code == 0 ? ReturnWith1( op.GetData(), result.Msg) : ReturnWith1<Product>( null, result.Msg);
        }
        public IEnumerable< Product > Read( Scope scope, Query.Clause query, Action<ProductReadOperation> fn = null )
        {
            var op = new ProductReadOperation( Transformer, Schema, scope, query );
            fn?.Invoke(op);
            var result = client.Execute(client.Read, op);
            return result.Code == 0 ? ReturnWith(op.GetData(), result.Msg) : ReturnWith((IEnumerable<Product>) null, result.Msg);
        }
        public int Update( Product obj, Action<ProductSaveOperation> fn = null )
        {
            ProductSaveOperation op = new ProductSaveOperation(Transformer, obj);
            // The callback sees the operation before Execute, so its changes are sent with the
            // update.
            fn?.Invoke(op);
            var result = client.Execute(client.Update, op);
            return ReturnWith(result.Code, result.Msg);
        }
        public int Delete( Product obj, Action<ProductSaveOperation> fn = null )
        {
            ProductSaveOperation op = new ProductSaveOperation(Transformer, obj);
            fn?.Invoke(op);
            var result = client.Execute(client.Delete, op);
            return ReturnWith(result.Code, result.Msg);
        }
    }
}
