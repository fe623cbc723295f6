/*
 * Gives Lead entities create, read, update and delete calls plus a field-option lookup through the
 * shared client. Every method builds a single operation from this object's Schema and Transformer,
 * lets an optional callback configure it, and executes it as a one-element array with the matching
 * client action. The inherited ReturnWith helpers turn the response code and message into the
 * result, and data is read from the operation only when the code is NoError.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QuaneTec.Client
{
    public class LeadAccess : Access
    {
        public LeadSchema Schema { get; protected set; }
        public MxEntityTransformer<LeadSchema, Lead> Transformer { get; protected set; }
        public LeadAccess(QuaneTecClient client, LeadSchema schema)
            : base(client)
        {
            this.Schema = schema;
            // Without a supplied transformer, one is created from the same schema, so the two
            // properties stay consistent.
            this.Transformer = new LeadTransformer(this.Schema);

        }
        public LeadAccess(QuaneTecClient client, LeadSchema schema, LeadTransformer transformer)
            : base(client)
        {
            this.Schema = schema;
            this.Transformer = transformer;
        }

        public int Create(Lead obj, Scope scope = null, Action<LeadSaveOperation> fn = null)
        {
            var writeOperation = new LeadSaveOperation(this.Transformer, obj);
            if (fn != null)
            {
                // The callback is applied before Execute, which is the only point where it can
                // still change what is sent.
                fn(writeOperation);
            }
            var op = client.Execute(client.Create, new Operation[] { writeOperation });
            return ReturnWith(op.Code, op.Msg);
        }

        // Read from Key
        public Lead Read(Scope scope, LeadKey key, Action<LeadReadOperation> fn = null)
        {
            // The key is matched by an MxEntityKeyClause on the "Key" field with the "$EQ"
            // operator.
            var readOperation = new LeadReadOperation(
                this.Transformer,
                this.Schema,
               scope,
               new MxEntityKeyClause("Key", "$EQ", key));
            if (fn != null)
            {
                fn(readOperation);
            }
            var r = client.Execute(client.Read, new Operation[] { readOperation });
            // On a non-NoError code, GetData is never called and ReturnWith1 receives null with
            // the server message.
            if (r.Code != (int)ErrorCode.NoError)
            {
                return this.ReturnWith1<Lead>(null, r.Msg);
            }
            return this.ReturnWith1<Lead>(readOperation.GetData(), r.Msg);
        }

        // Read from clause query
        /**
         * Read from clause query
         * (Parameter)
         * Scope: global / userLogin
         * query: Clause
         * (fn): Operation, set read fields to write
         * (Return)
         * IEnumerable<Lead>
         */
        public IEnumerable<Lead> Read(Scope scope, Clause query, Action<LeadReadOperation> fn = null)
        {
            var readOperation = new LeadReadOperation(
                this.Transformer,
                this.Schema,
               scope,
               query);
            if (fn != null)
            {
                fn(readOperation);
            }
            var r = client.Execute(client.Read, new Operation[] { readOperation });
            // A failed query likewise passes null rather than partial data on to ReturnWith.
            if (r.Code != (int)ErrorCode.NoError)
            {
                return this.ReturnWith<Lead>(null, r.Msg);
            }
            return this.ReturnWith<Lead>(readOperation.GetData(), r.Msg);
        }

        public int Update(Lead obj, Action<LeadSaveOperation> fn = null)
        {
            var writeOperation = new LeadSaveOperation(this.Transformer, obj);

            if (fn != null)
            {
                fn(writeOperation);
            }
            var op = client.Execute(client.Update, new Operation[] { writeOperation });
            return ReturnWith(op.Code, op.Msg);
        }

        public int Delete(Lead obj, Action<LeadSaveOperation> fn = null)
        {
            var writeOperation = new LeadSaveOperation(this.Transformer, obj);
            if (fn != null)
            {
                fn(writeOperation);
            }
            var op = client.Execute(client.Delete, new Operation[] { writeOperation });
            return ReturnWith(op.Code, op.Msg);
        }

        public int ReadFieldOption(Scope scope, Action<string, ReadFieldOptionOperation> fn)
        {
            // The request has no query clause and passes false as its final flag. It goes through
            // LeadGetFieldOptions rather than the generic Read action.
            var readOperation = new ReadFieldOptionOperation("Lead", this.Transformer, this.Schema, scope, null, false);
            var op = client.Execute(client.LeadGetFieldOptions, new Operation[] { readOperation });
            if (op.Code == (int)ErrorCode.NoError)
            {
                // The callback runs once for each entry of scope.GetScope() only after a NoError
                // response, each time with the scope string and the same shared operation.
                foreach (var s in scope.GetScope())
                {
                    fn(s, readOperation);
                }
            }

            // The code and message are returned through ReturnWith whether or not any callback
            // ran.
            return ReturnWith(op.Code, op.Msg);
        }
    }
}
