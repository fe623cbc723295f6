/*
 * Carries out create, read, update, delete and field-option requests for Address entities through
 * the client held by the Access base. Every call builds a new operation bound to the shared
 * Transformer (reads also get Schema and a scope), passes it to an optional callback for
 * adjustment, and only then runs it with client.Execute and the matching client action. Reads hand
 * back data only when the result code is 0; other calls return through ReturnWith with the code
 * and message.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.Scopes;
using QuaneTec.Client.TJson;
using System;
using System.Collections.Generic;

namespace QuaneTec.Client
{
    public class AddressAccess : Access
    {
        public AddressSchema Schema { get; protected set; }
        public MxEntityTransformer< AddressSchema, Address > Transformer { get; protected set; }

        public AddressAccess(QuaneTecClient client, AddressSchema schema) : base(client)
        {
            Schema = schema;
            // Schema is assigned first because the default transformer is built from the property,
            // not the parameter.
            Transformer = new AddressTransformer(Schema);
        }
        public AddressAccess(QuaneTecClient client, AddressSchema schema, AddressTransformer transformer) : base(client)
        {
            Schema = schema;
            Transformer = transformer;
        }
        public int Create( Address obj, Scope scope = null, Action<AddressSaveOperation> fn = null )
        {
            AddressSaveOperation op = new AddressSaveOperation(Transformer, obj);
            // Runs before Execute, so changes made by the callback become part of the request.
            fn?.Invoke(op);
            var result = client.Execute(client.Create, op);
            return ReturnWith(result.Code, result.Msg);
        }
        public Address Read( Scope scope, AddressKey key, Action<AddressReadOperation> fn = null )
        {
            // The key becomes an equality clause on the field Key, so a single-key read goes
            // through the same query path as the clause overload.
            var op = new AddressReadOperation( Transformer, Schema, scope, new MxEntityKeyClause("Key", "$EQ", key));
            fn?.Invoke(op);
            var result = client.Execute(client.Read, op);
            // On a non-zero code the operation's data is ignored and null goes to ReturnWith1 with
            // the message.
            return result.Code == 0 ? ReturnWith1( op.GetData(), result.Msg) : ReturnWith1<Address>( null, result.Msg);
        }
        public IEnumerable< Address > Read( Scope scope, Query.Clause query, Action<AddressReadOperation> fn = null )
        {
            var op = new AddressReadOperation( Transformer, Schema, scope, query );
            fn?.Invoke(op);
            var result = client.Execute(client.Read, op);
            return result.Code == 0 ? ReturnWith(op.GetData(), result.Msg) : ReturnWith((IEnumerable<Address>) null, result.Msg);
        }
        public int Update( Address obj, Action<AddressSaveOperation> fn = null )
        {
            AddressSaveOperation op = new AddressSaveOperation(Transformer, obj);
            fn?.Invoke(op);
            var result = client.Execute(client.Update, op);
            return ReturnWith(result.Code, result.Msg);
        }
        public int Delete( Address obj, Action<AddressSaveOperation> fn = null )
        {
            AddressSaveOperation op = new AddressSaveOperation(Transformer, obj);
            fn?.Invoke(op);
            var result = client.Execute(client.Delete, op);
            return ReturnWith(result.Code, result.Msg);
        }
        public int ReadFieldOption( Scope scope, Action<string, ReadFieldOptionOperation> fn )
        {
            ReadFieldOptionOperation op = new ReadFieldOptionOperation("Address", Transformer, Schema, scope);
            var result = client.Execute(client.AddressGetFieldOptions, op);
            if( result.Code == 0 )
                foreach( var field in scope.GetScope() )
                    fn( field, op );
            return ReturnWith(result.Code, result.Msg);
        }
    }
}
