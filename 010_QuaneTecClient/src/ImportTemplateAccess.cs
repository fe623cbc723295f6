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
    /// Access for import templates over the generic create, read, update and delete service
    /// methods.
    /// </summary>
    public class ImportTemplateAccess : Access
    {
        /// <summary>
        /// Current ImportTemplate object schema
        /// </summary>
        public ImportTemplateSchema Schema { get; protected set; }
        public MxEntityTransformer<ImportTemplateSchema, ImportTemplate> Transformer { get; protected set; }

        #region Constructors
        /// <summary>
        /// Builds the default ImportTemplateTransformer. The overload below accepts any compatible
        /// transformer.
        /// </summary>
        public ImportTemplateAccess(QuaneTecClient client, ImportTemplateSchema schema)
            : base(client)
        {
            Schema = schema;
            Transformer = new ImportTemplateTransformer(Schema);
        }
        public ImportTemplateAccess(QuaneTecClient client, ImportTemplateSchema schema, MxEntityTransformer<ImportTemplateSchema, ImportTemplate> transformer)
            : base(client)
        {
            Schema = schema;
            Transformer = transformer;
        }
        #endregion

        #region Service Call Methods

        /// <summary>
        /// Create a new ImportTemplate record in database.
        /// </summary>
        /// <param name="obj">ImportTemplate object to be added.</param>
        /// <param name="fn">Callback function to set parameter values(options) before service call.</param>
        /// <returns>
        /// Zero represent success. Refer to OperationResult constants for detail error code definitions.
        /// </returns>
        public int Create(ImportTemplate obj, Action<ImportTemplateSaveOperation> fn = null)
        {
            // The save operation adds no options of its own. Anything extra must come from the
            // callback or the base class.
            var x = new ImportTemplateSaveOperation(this.Transformer, obj);
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Create, x);
            return ReturnWith(res.Code, res.Msg);
        }

        /// <summary>
        /// Read a ImportTemplate object with specified key from database.
        /// </summary>
        /// <param name="key">Key of the ImportTemplate object to be returned.</param>
        /// <param name="fn">Callback function to set parameter values(scope) before service call.</param>
        /// <returns>
        /// The ImportTemplate object read.
        /// </returns>
        public ImportTemplate Read(Scope scope, ImportTemplateKey key, Action<ImportTemplateReadOperation> fn = null)
        {
            // Template keys are matched with an Int32 key clause on "Key". The result is the first
            // match, or null.
            var x = new ImportTemplateReadOperation(this.Transformer, this.Schema, scope, new MxInt32KeyClause("Key", "$EQ", key));
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Read, x);
            if (res.Code != 0) { return ReturnWith1<ImportTemplate>(null, res.Msg); }
            return ReturnWith1(x.GetData(), res.Msg);
        }

        /// <summary>
        /// Query ImportTemplate object(s) with specified query condition from database.
        /// </summary>
        /// <param name="query">Query condition.</param>
        /// <param name="fn">Callback function to set parameter values(scope) before service call.</param>
        /// <returns>
        /// The ImportTemplate objects read, or null on failure.
        /// </returns>
        public IEnumerable<ImportTemplate> Read(Scope scope, Clause query, Action<ImportTemplateReadOperation> fn = null)
        {
            // A null return means the service reported an error; an empty sequence means no
            // matches.
            var x = new ImportTemplateReadOperation(this.Transformer, this.Schema, scope, query);
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Read, x);
            if (res.Code != 0) { return ReturnWith<ImportTemplate>(null, res.Msg); }
            return ReturnWith(x.GetData(), res.Msg);
        }

        /// <summary>
        /// Update an existing ImportTemplate record in database.
        /// </summary>
        /// <param name="obj">ImportTemplate object to be updated.</param>
        /// <param name="fn">Callback function to set parameter values(options) before service call.</param>
        /// <returns>
        /// Zero represent success. Refer to OperationResult constants for detail error code definitions.
        /// </returns>
        public int Update(ImportTemplate obj, Action<ImportTemplateSaveOperation> fn = null)
        {
            // Update and Delete differ from Create only in the client method passed to Execute.
            var x = new ImportTemplateSaveOperation(this.Transformer, obj);
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Update, x);
            return ReturnWith(res.Code, res.Msg);
        }

        /// <summary>
        /// Delete an ImportTemplate object with specified key from database.
        /// </summary>
        /// <param name="obj">ImportTemplate object to be deleted.</param>
        /// <param name="fn">Callback function to set parameter values(options) before service call.</param>
        /// <returns>
        /// Zero represent success. Refer to OperationResult constants for detail error code definitions.
        /// </returns>
        public int Delete(ImportTemplate obj, Action<ImportTemplateSaveOperation> fn = null)
        {
            // The whole object is sent, and its key selects the record to remove.
            var x = new ImportTemplateSaveOperation(this.Transformer, obj);
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Delete, x);
            return ReturnWith(res.Code, res.Msg);
        }
        #endregion
    }
}
