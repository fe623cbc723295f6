/*
 * Handles FavoriteList requests with a save operation that can add Append and Remove flags to its
 * JSON options, and an access class that builds read and save operations, lets a callback adjust
 * them and runs them through client.Execute. Callers set AppendMemberKeys or RemoveMemberKeys
 * inside the fn callback of Create, Update or Delete, since that is where the operation is
 * reachable before it is sent. Reads return data only for result code 0.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.Scopes;
using QuaneTec.Client.TJson;
using System;
using System.Collections.Generic;

namespace QuaneTec.Client
{
    public class FavoriteListSaveOperation : SaveEntityOperation< FavoriteListSchema, FavoriteList >
    {
        /// <summary>
        /// Null means the flag was never assigned; this, not the value, decides whether an option
        /// entry is written.
        /// </summary>
        protected bool? _appendMemberKeys;
        protected bool? _removeMemberKeys;
        public bool AppendMemberKeys
        {
            // Reads as false when unassigned, so the getter cannot tell an explicit false from no
            // setting.
            get { return _appendMemberKeys ?? false; }
            set { _appendMemberKeys = value; }
        }
        public bool RemoveMemberKeys
        {
            get { return _removeMemberKeys ?? false; }
            set { _removeMemberKeys = value; }
        }
        public FavoriteListSaveOperation( MxEntityTransformer< FavoriteListSchema, FavoriteList > transformer, FavoriteList obj) : base( "FavoriteList", transformer, obj, null ) { }
        /// <summary>
        /// Extends the options built by the base. Example: with only AppendMemberKeys = false
        /// assigned, jopt gets an Append entry built from false, no Remove entry, and the method
        /// returns true.
        /// </summary>
        protected override bool BuildJsonOptions( ref Newtonsoft.Json.Linq.JObject jopt)
        {
            bool empty = base.BuildJsonOptions( ref jopt );
            if (_appendMemberKeys != null || _removeMemberKeys != null) {
                // jopt is created here if the base left it null, so the flag entries always have
                // an object to go into.
                if (jopt == null) jopt = new Newtonsoft.Json.Linq.JObject();
                if (_appendMemberKeys != null)
                    jopt.Add("Append", Json.ToBoolean(AppendMemberKeys));
                if (_removeMemberKeys != null)
                    jopt.Add("Remove", Json.ToBoolean(RemoveMemberKeys));
                // Whenever either flag was assigned the result is true, whatever the base
                // returned; otherwise the base's result passes through unchanged.
                empty = true;
            }
            return empty;
        }
    }
    public class FavoriteListAccess : Access
    {
        public FavoriteListSchema Schema { get; protected set; }
        public MxEntityTransformer< FavoriteListSchema, FavoriteList > Transformer { get; protected set; }

        public FavoriteListAccess(QuaneTecClient client, FavoriteListSchema schema) : base(client)
        {
            Schema = schema;
            // Schema is set first because the default FavoriteListTransformer is built from the
            // property.
            Transformer = new FavoriteListTransformer(Schema);
        }
        public FavoriteListAccess(QuaneTecClient client, FavoriteListSchema schema, FavoriteListTransformer transformer) : base(client)
        {
            Schema = schema;
            Transformer = transformer;
        }
        public int Create( FavoriteList obj, Scope scope = null, Action<FavoriteListSaveOperation> fn = null )
        {
            FavoriteListSaveOperation op = new FavoriteListSaveOperation(Transformer, obj);
            fn?.Invoke(op);
            var result = client.Execute(client.Create, op);
            return ReturnWith(result.Code, result.Msg);
        }
        public FavoriteList Read( Scope scope, FavoriteListKey key, Action<FavoriteListReadOperation> fn = null )
        {
            // A single-key read is an equality clause on the field Key, here built with
            // MxInt32KeyClause.
            var op = new FavoriteListReadOperation( Transformer, Schema, scope, new MxInt32KeyClause("Key", "$EQ", key));
            fn?.Invoke(op);
            var result = client.Execute(client.Read, op);
            // A non-zero code passes null, not the operation's data, to ReturnWith1.
            return result.Code == 0 ? ReturnWith1( op.GetData(), result.Msg) : ReturnWith1<FavoriteList>( null, result.Msg);
        }
        public IEnumerable< FavoriteList > Read( Scope scope, Query.Clause query, Action<FavoriteListReadOperation> fn = null )
        {
            var op = new FavoriteListReadOperation( Transformer, Schema, scope, query );
            fn?.Invoke(op);
            var result = client.Execute(client.Read, op);
            return result.Code == 0 ? ReturnWith(op.GetData(), result.Msg) : ReturnWith((IEnumerable<FavoriteList>) null, result.Msg);
        }
        public int Update( FavoriteList obj, Action<FavoriteListSaveOperation> fn = null )
        {
            FavoriteListSaveOperation op = new FavoriteListSaveOperation(Transformer, obj);
            fn?.Invoke(op);
            var result = client.Execute(client.Update, op);
            return ReturnWith(result.Code, result.Msg);
        }
        public int Delete( FavoriteList obj, Action<FavoriteListSaveOperation> fn = null )
        {
            FavoriteListSaveOperation op = new FavoriteListSaveOperation(Transformer, obj);
            fn?.Invoke(op);
            var result = client.Execute(client.Delete, op);
            return ReturnWith(result.Code, result.Msg);
        }
        public int ReadFieldOption( Scope scope, Action<string, ReadFieldOptionOperation> fn )
        {
            // Field options are fetched through client.FieldOptionsRead; fn then runs once per
            // scoped field name, only after code 0, sharing this operation.
            ReadFieldOptionOperation op = new ReadFieldOptionOperation("FavoriteList", Transformer, Schema, scope);
            var result = client.Execute(client.FieldOptionsRead, op);
            if( result.Code == 0 )
                foreach( var field in scope.GetScope() )
                    fn( field, op );
            return ReturnWith(result.Code, result.Msg);
        }
    }
}
