using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;
using QuaneTec.Client.Query;

namespace QuaneTec.Client
{
    /// <summary>
    /// Create, read, update, delete and field-option access for opportunities. Each call replaces
    /// the messages returned by GetLastMessages.
    /// </summary>
    public class OpportunityAccess : Access
    {
        /// <summary>
        /// Current Opportunity object schema
        /// </summary>
        public OpportunitySchema Schema { get; protected set; }
        public MxEntityTransformer<OpportunitySchema, Opportunity> Transformer { get; protected set; }

        #region Constructors
        /// <summary>
        /// Builds the default OpportunityTransformer from the given schema. Use the other overload
        /// to supply a custom transformer.
        /// </summary>
        public OpportunityAccess(QuaneTecClient client, OpportunitySchema schema)
            : base(client)
        {
            Schema = schema;
            Transformer = new OpportunityTransformer(Schema);
        }
        public OpportunityAccess(QuaneTecClient client, OpportunitySchema schema, MxEntityTransformer<OpportunitySchema, Opportunity> transformer)
            : base(client)
        {
            Schema = schema;
            Transformer = transformer;
        }
        #endregion

        #region Service Call Methods

        /// <summary>
        /// Create a new Opportunity record in database.
        /// </summary>
        /// <param name="obj">Opportunity object to be added.</param>
        /// <param name="fn">Callback function to set parameter values(options) before service call.</param>
        /// <returns>
        /// Zero represent success. Refer to OperationResult constants for detail error code definitions.
        /// </returns>
        public int Create(Opportunity obj, Action<OpportunitySaveOperation> fn = null)
        {
            // The callback runs after construction and before Execute, so options such as
            // CreateWithKey set inside it are sent with the request.
            var x = new OpportunitySaveOperation(this.Transformer, obj);
            if (fn != null) { fn(x); }
            // Create, update and delete use the opportunity-specific service methods, unlike the
            // import and address book classes, which use the generic ones.
            QuaneTecClient.Result res = this.client.Execute(this.client.OpportunityCreate, x);
            return ReturnWith(res.Code, res.Msg);
        }

        /// <summary>
        /// Read an Opportunity object with specified key from database.
        /// </summary>
        /// <param name="key">Key of the Opportunity object to be returned.</param>
        /// <param name="fn">Callback function to set parameter values(scope) before service call.</param>
        /// <returns>
        /// The Opportunity object read.
        /// </returns>
        public Opportunity Read(Scope scope, OpportunityKey key, Action<OpportunityReadOperation> fn = null)
        {
            // The key becomes an equality clause on the "Key" field. The result is the first
            // match, or null when nothing comes back.
            var x = new OpportunityReadOperation(this.Transformer, this.Schema, scope, new MxEntityKeyClause("Key", "$EQ", key));
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Read, x);
            if (res.Code != 0) { return ReturnWith1<Opportunity>(null, res.Msg); }
            return ReturnWith1(x.GetData(), res.Msg);
        }

        /// <summary>
        /// Query Opportunity object(s) with specified query condition from database.
        /// </summary>
        /// <param name="query">Query condition.</param>
        /// <param name="fn">Callback function to set parameter values(scope) before service call.</param>
        /// <returns>
        /// The Opportunity objects read, or null on failure.
        /// </returns>
        public IEnumerable<Opportunity> Read(Scope scope, Clause query, Action<OpportunityReadOperation> fn = null)
        {
            // A nonzero result code yields null rather than an empty sequence. Callers must tell
            // failure apart from no matches.
            var x = new OpportunityReadOperation(this.Transformer, this.Schema, scope, query);
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Read, x);
            if (res.Code != 0) { return ReturnWith<Opportunity>(null, res.Msg); }
            return ReturnWith(x.GetData(), res.Msg);
        }

        /// <summary>
        /// Update an existing Opportunity record in database.
        /// </summary>
        /// <param name="obj">Opportunity object to be updated.</param>
        /// <param name="fn">Callback function to set parameter values(options) before service call.</param>
        /// <returns>
        /// Zero represent success. Refer to OperationResult constants for detail error code definitions.
        /// </returns>
        public int Update(Opportunity obj, Action<OpportunitySaveOperation> fn = null)
        {
            // Builds the same save operation type as Create. Only the service method chosen
            // differs.
            var x = new OpportunitySaveOperation(this.Transformer, obj);
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.OpportunityUpdate, x);
            return ReturnWith(res.Code, res.Msg);
        }

        /// <summary>
        /// Delete an Opportunity object with specified key from database.
        /// </summary>
        /// <param name="obj">Opportunity object to be deleted.</param>
        /// <param name="fn">Callback function to set parameter values(options) before service call.</param>
        /// <returns>
        /// Zero represent success. Refer to OperationResult constants for detail error code definitions.
        /// </returns>
        public int Delete(Opportunity obj, Action<OpportunitySaveOperation> fn = null)
        {
            // Delete sends the whole object through a save operation. The key carried by the
            // object decides what is removed.
            var x = new OpportunitySaveOperation(this.Transformer, obj);
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.OpportunityDelete, x);
            return ReturnWith(res.Code, res.Msg);
        }
        /// <summary>
        /// scope must be non-null and fn is required. fn is called once per scope entry, with the
        /// same operation each time, and only when the call succeeds.
        /// </summary>
        public int ReadFieldOption(Scope scope, Action<string, ReadFieldOptionOperation> fn)
        {
            // The entity name is fixed to "Opportunity" here, while read and save take it from the
            // schema code.
            var x = new ReadFieldOptionOperation("Opportunity", this.Transformer, this.Schema, scope, null, false);
            QuaneTecClient.Result res = this.client.Execute(this.client.OpportunityGetFieldOptions, x);
            if (res.Code == 0)
            {
                // On failure the callback is never invoked, and only the code and messages report
                // the error.
                foreach (var s in scope.GetScope())
                {
                    fn(s, x);
                }
            }
            return ReturnWith(res.Code, res.Msg);
        }
        #endregion
    }
}
