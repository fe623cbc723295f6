/*
 * Wraps Note create, read, update, delete and field-option requests around the client from the
 * Access base. Each method creates an operation on the shared Transformer, lets the optional
 * callback edit it, then executes it with the matching client action and reports the code and
 * message through ReturnWith or ReturnWith1. Data is taken from a read operation only when the
 * code is 0.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.Scopes;
using QuaneTec.Client.TJson;
using System;
using System.Collections.Generic;

namespace QuaneTec.Client
{
    public class NoteAccess : Access
    {
        public NoteSchema Schema { get; protected set; }
        public MxEntityTransformer< NoteSchema, Note > Transformer { get; protected set; }

        public NoteAccess(QuaneTecClient client, NoteSchema schema) : base(client)
        {
            Schema = schema;
            // The default NoteTransformer is created from the Schema property, so the assignment
            // above must come first.
            Transformer = new NoteTransformer(Schema);
        }
        public NoteAccess(QuaneTecClient client, NoteSchema schema, NoteTransformer transformer) : base(client)
        {
            Schema = schema;
            Transformer = transformer;
        }
        public int Create( Note obj, Scope scope = null, Action<NoteSaveOperation> fn = null )
        {
            NoteSaveOperation op = new NoteSaveOperation(Transformer, obj);
            // Callback edits land before Execute, so they shape the request actually sent.
            fn?.Invoke(op);
            var result = client.Execute(client.Create, op);
            return ReturnWith(result.Code, result.Msg);
        }
        public Note Read( Scope scope, NoteKey key, Action<NoteReadOperation> fn = null )
        {
            // The key is matched by an equality clause on Key built with MxInt32KeyClause.
            var op = new NoteReadOperation( Transformer, Schema, scope, new MxInt32KeyClause("Key", "$EQ", key));
            fn?.Invoke(op);
            var result = client.Execute(client.Read, op);
            return result.Code == 0 ? ReturnWith1( op.GetData(), result.Msg) : ReturnWith1<Note>( null, result.Msg);
        }
        public IEnumerable< Note > Read( Scope scope, Query.Clause query, Action<NoteReadOperation> fn = null )
        {
            var op = new NoteReadOperation( Transformer, Schema, scope, query );
            fn?.Invoke(op);
            var result = client.Execute(client.Read, op);
            // The cast selects the IEnumerable overload of ReturnWith for the null returned after
            // a non-zero code.
            return result.Code == 0 ? ReturnWith(op.GetData(), result.Msg) : ReturnWith((IEnumerable<Note>) null, result.Msg);
        }
        public int Update( Note obj, Action<NoteSaveOperation> fn = null )
        {
            NoteSaveOperation op = new NoteSaveOperation(Transformer, obj);
            fn?.Invoke(op);
            var result = client.Execute(client.Update, op);
            return ReturnWith(result.Code, result.Msg);
        }
        public int Delete( Note obj, Action<NoteSaveOperation> fn = null )
        {
            NoteSaveOperation op = new NoteSaveOperation(Transformer, obj);
            fn?.Invoke(op);
            var result = client.Execute(client.Delete, op);
            return ReturnWith(result.Code, result.Msg);
        }
        public int ReadFieldOption( Scope scope, Action<string, ReadFieldOptionOperation> fn )
        {
            ReadFieldOptionOperation op = new ReadFieldOptionOperation("Note", Transformer, Schema, scope);
            var result = client.Execute(client.NoteGetFieldOptions, op);
            if( result.Code == 0 )
                foreach( var field in scope.GetScope() )
                    fn( field, op );
            return ReturnWith(result.Code, result.Msg);
        }
    }
}
