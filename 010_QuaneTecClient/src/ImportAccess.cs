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
    /// Access for imports, sharing the generic service methods with the template and address book
    /// classes.
    /// </summary>
    public class ImportAccess : Access
    {
        /// <summary>
        /// Current Import object schema
        /// </summary>
        public ImportSchema Schema { get; protected set; }
        public MxEntityTransformer<ImportSchema, Import> Transformer { get; protected set; }

        #region Constructors
        /// <summary>
        /// Builds the default ImportTransformer from the schema. The schema is kept for read
        /// operations.
        /// </summary>
        public ImportAccess(QuaneTecClient client, ImportSchema schema)
            : base(client)
        {
            Schema = schema;
            Transformer = new ImportTransformer(Schema);
        }
        public ImportAccess(QuaneTecClient client, ImportSchema schema, MxEntityTransformer<ImportSchema, Import> transformer)
            : base(client)
        {
            Schema = schema;
            Transformer = transformer;
        }
        #endregion

        #region Service Call Methods

        /// <summary>
        /// Create a new Import record in database.
        /// </summary>
        /// <param name="obj">Import object to be added.</param>
        /// <param name="fn">Callback function to set parameter values(options) before service call.</param>
        /// <returns>
        /// Zero represent success. Refer to OperationResult constants for detail error code definitions.
        /// </returns>
        public int Create(Import obj, Action<ImportSaveOperation> fn = null)
        {
            // The callback can adjust the operation before it is executed. The return value is the
            // service result code, where zero means success.
            var x = new ImportSaveOperation(this.Transformer, obj);
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Create, x);
            return ReturnWith(res.Code, res.Msg);
        }

        /// <summary>
        /// Read a Import object with specified key from database.
        /// </summary>
        /// <param name="key">Key of the Import object to be returned.</param>
        /// <param name="fn">Callback function to set parameter values(scope) before service call.</param>
        /// <returns>
        /// The Import object read.
        /// </returns>
        public Import Read(Scope scope, ImportKey key, Action<ImportReadOperation> fn = null)
        {
            // Import keys are entity keys, matched by an entity key clause on "Key". Only the first
            // returned record is kept.
            var x = new ImportReadOperation(this.Transformer, this.Schema, scope, new MxEntityKeyClause("Key", "$EQ", key));
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Read, x);
            if (res.Code != 0) { return ReturnWith1<Import>(null, res.Msg); }
            return ReturnWith1(x.GetData(), res.Msg);
        }

        /// <summary>
        /// Query Import object(s) with specified query condition from database.
        /// </summary>
        /// <param name="query">Query condition.</param>
        /// <param name="fn">Callback function to set parameter values(scope) before service call.</param>
        /// <returns>
        /// The Import objects read, or null on failure.
        /// </returns>
        public IEnumerable<Import> Read(Scope scope, Clause query, Action<ImportReadOperation> fn = null)
        {
            // A nonzero code yields null. Callers should check the result for null before
            // enumerating it.
            var x = new ImportReadOperation(this.Transformer, this.Schema, scope, query);
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Read, x);
            if (res.Code != 0) { return ReturnWith<Import>(null, res.Msg); }
            return ReturnWith(x.GetData(), res.Msg);
        }

        /// <summary>
        /// Update an existing Import record in database.
        /// </summary>
        /// <param name="obj">Import object to be updated.</param>
        /// <param name="fn">Callback function to set parameter values(options) before service call.</param>
        /// <returns>
        /// Zero represent success. Refer to OperationResult constants for detail error code definitions.
        /// </returns>
        public int Update(Import obj, Action<ImportSaveOperation> fn = null)
        {
            // Uses the generic Update service method with the same save operation type as Create.
            var x = new ImportSaveOperation(this.Transformer, obj);
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Update, x);
            return ReturnWith(res.Code, res.Msg);
        }

        /// <summary>
        /// Delete an Import object with specified key from database.
        /// </summary>
        /// <param name="obj">Import object to be deleted.</param>
        /// <param name="fn">Callback function to set parameter values(options) before service call.</param>
        /// <returns>
        /// Zero represent success. Refer to OperationResult constants for detail error code definitions.
        /// </returns>
        public int Delete(Import obj, Action<ImportSaveOperation> fn = null)
        {
            // Delete sends the full object, and the record is chosen by the key it carries.
            var x = new ImportSaveOperation(this.Transformer, obj);
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Delete, x);
            return ReturnWith(res.Code, res.Msg);
        }
        #endregion
    }
}
