/*
 * Gives Case entities create, read, update and delete calls plus a field-option lookup, all sent
 * through the shared client. Each method builds one operation from the Schema and Transformer held
 * here and lets an optional callback adjust it. It then passes a one-element operation array to
 * client.Execute together with the matching client action. The response code and message go
 * through the inherited ReturnWith helpers, and reads hand over data only when the code is
 * NoError.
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
    public class CaseAccess : Access
    {
        public CaseSchema Schema { get; protected set; }
        public MxEntityTransformer<CaseSchema, Case> Transformer { get; protected set; }
        public CaseAccess(QuaneTecClient client, CaseSchema schema)
            : base(client)
        {
            this.Schema = schema;
            // When no transformer is supplied, one is built from the same schema, so Schema and
            // Transformer always describe one schema.
            this.Transformer = new CaseTransformer(this.Schema);

        }
        public CaseAccess(QuaneTecClient client, CaseSchema schema, CaseTransformer transformer)
            : base(client)
        {
            this.Schema = schema;
            this.Transformer = transformer;
        }

        public int Create(Case obj, Scope scope = null, Action<CaseSaveOperation> fn = null)
        {
            var writeOperation = new CaseSaveOperation(this.Transformer, obj);
            if (fn != null)
            {
                // The callback runs before Execute, so anything it sets on the operation becomes
                // part of the request.
                fn(writeOperation);
            }
            // Even a single operation is wrapped in an array because Execute takes a batch of
            // operations.
            var op = client.Execute(client.Create, new Operation[] { writeOperation });
            return ReturnWith(op.Code, op.Msg);
        }

        // Read from Key
        public Case Read(Scope scope, CaseKey key, Action<CaseReadOperation> fn = null)
        {
            // Case keys are entity keys, so they are matched by an MxEntityKeyClause.
            var readOperation = new CaseReadOperation(
                this.Transformer,
                this.Schema,
               scope,
               new MxEntityKeyClause("Key", "$EQ", key));
            if (fn != null)
            {
                fn(readOperation);
            }
            var r = client.Execute(client.Read, new Operation[] { readOperation });
            // Any code other than NoError skips GetData, and ReturnWith1 receives null together
            // with the server message.
            if (r.Code != (int)ErrorCode.NoError)
            {
                return this.ReturnWith1<Case>(null, r.Msg);
            }
            return this.ReturnWith1<Case>(readOperation.GetData(), r.Msg);
        }

        // Read from clause query
        /**
         * Read from clause query
         * (Parameter)
         * Scope: global / userLogin
         * query: Clause
         * (fn): Operation, set read fields to write
         * (Return)
         * IEnumerable<Case>
         */
        public IEnumerable<Case> Read(Scope scope, Clause query, Action<CaseReadOperation> fn = null)
        {
            var readOperation = new CaseReadOperation(
                this.Transformer,
                this.Schema,
               scope,
               query);
            if (fn != null)
            {
                fn(readOperation);
            }
            var r = client.Execute(client.Read, new Operation[] { readOperation });
            // As in the key read, a failed request never touches GetData and passes null on to
            // ReturnWith.
            if (r.Code != (int)ErrorCode.NoError)
            {
                return this.ReturnWith<Case>(null, r.Msg);
            }
            return this.ReturnWith<Case>(readOperation.GetData(), r.Msg);
        }

        public int Update(Case obj, Action<CaseSaveOperation> fn = null)
        {
            var writeOperation = new CaseSaveOperation(this.Transformer, obj);

            if (fn != null)
            {
                fn(writeOperation);
            }
            var op = client.Execute(client.Update, new Operation[] { writeOperation });
            return ReturnWith(op.Code, op.Msg);
        }

        public int Delete(Case obj, Action<CaseSaveOperation> fn = null)
        {
            var writeOperation = new CaseSaveOperation(this.Transformer, obj);
            if (fn != null)
            {
                fn(writeOperation);
            }
            var op = client.Execute(client.Delete, new Operation[] { writeOperation });
            return ReturnWith(op.Code, op.Msg);
        }

        public int ReadFieldOption(Scope scope, Action<string, ReadFieldOptionOperation> fn)
        {
            // The field-option request carries no query clause and passes false as its final flag.
            // It is sent through CaseGetFieldOptions rather than the generic Read action.
            var readOperation = new ReadFieldOptionOperation("Case", this.Transformer, this.Schema, scope, null, false);
            var op = client.Execute(client.CaseGetFieldOptions, new Operation[] { readOperation });
            if (op.Code == (int)ErrorCode.NoError)
            {
                // On success the callback runs once for each entry of scope.GetScope() and
                // receives that scope string along with the same operation object each time. On
                // failure it is never called.
                foreach (var s in scope.GetScope())
                {
                    fn(s, readOperation);
                }
            }

            // The result comes from ReturnWith on the response code and message, whether or not
            // the callback ran.
            return ReturnWith(op.Code, op.Msg);
        }
    }
}
