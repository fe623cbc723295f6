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
    /// Access for address book entries, using the generic create, update and delete service
    /// methods.
    /// </summary>
    public class AbEntryAccess : Access
    {
        /// <summary>
        /// Set only by the first constructor. The transformer overload leaves it false.
        /// </summary>
        protected bool sqlDriver;

        /// <summary>
        /// Current AbEntry object schema
        /// </summary>
        public AbEntrySchema Schema { get; protected set; }
        public MxEntityTransformer<AbEntrySchema, AbEntry> Transformer { get; protected set; }

        #region Constructors
        /// <summary>
        /// sqlDriver defaults to false, and the default AbEntryTransformer is built from the
        /// schema.
        /// </summary>
        public AbEntryAccess(QuaneTecClient client, AbEntrySchema schema, bool sqlDriver = false)
            : base(client)
        {
            Schema = schema;
            Transformer = new AbEntryTransformer(Schema);
            this.sqlDriver = sqlDriver;
        }
        /// <summary>
        /// Takes a concrete AbEntryTransformer rather than the generic base type used by the other
        /// access classes.
        /// </summary>
        public AbEntryAccess(QuaneTecClient client, AbEntrySchema schema, AbEntryTransformer transformer)
            : base(client)
        {
            Schema = schema;
            Transformer = transformer;
        }
        #endregion

        #region Service Call Methods

        /// <summary>
        /// Create a new AbEntry record in database.
        /// </summary>
        /// <param name="obj">AbEntry object to be added.</param>
        /// <param name="fn">Callback function to set parameter values(options) before service call.</param>
        /// <returns>
        /// Zero represent success. Refer to OperationResult constants for detail error code definitions.
        /// </returns>
        public int Create(AbEntry obj, Scope scope = null, Action<AbEntrySaveOperation> fn = null)
        {
            // The callback can set CreateWithKey, CreateNewAddress or IgnoreDefault before the
            // request is sent.
            var x = new AbEntrySaveOperation(this.Transformer, obj);
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Create, x);
            return ReturnWith(res.Code, res.Msg);
        }
        /// <summary>
        /// Read an Ab Entry object with specified key from database.
        /// </summary>
        /// <param name="key">Key of the AbEntry object to be returned.</param>
        /// <param name="fn">Callback function to set parameter values(scope) before service call.</param>
        /// <returns>
        /// The AbEntry object read, or null on failure.
        /// </returns>
        public AbEntry Read(Scope scope, AbEntryKey key, Action<AbEntryReadOperation> fn = null)
        {
            // Builds a generic key clause for equality on "Key". Template reads use the
            // Int32 variant instead.
            var x = new AbEntryReadOperation(this.Transformer, this.Schema, scope, new MxEntityKeyClause("Key", "$EQ", key));
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Read, x);
            // On failure it returns null and stores the messages, so check GetLastMessages for the
            // reason.
            if (res.Code != 0) { return ReturnWith1<AbEntry>(null, res.Msg); }
            return ReturnWith1(x.GetData(), res.Msg);
        }

        /// <summary>
        /// Read an Ab Entry object with specified query condition from database.
        /// </summary>
        /// <param name="query">The query of the AbEntry object to be returned.</param>
        /// <param name="fn">Callback function to set parameter values(scope) before service call.</param>
        /// <returns>
        /// The AbEntry objects read, or null on failure.
        /// </returns>
        public IEnumerable<AbEntry> Read(Scope scope, Clause query, Action<AbEntryReadOperation> fn = null)
        {
            // A nonzero result code gives null, not an empty sequence.
            var x = new AbEntryReadOperation(this.Transformer, this.Schema, scope, query);
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Read, x);
            if (res.Code != 0) { return ReturnWith<AbEntry>(null, res.Msg); }
            return ReturnWith(x.GetData(), res.Msg);
        }

        /// <summary>
        /// Update an existing AbEntry record in database.
        /// </summary>
        /// <param name="obj">AbEntry object to be updated.</param>
        /// <param name="fn">Callback function to set parameter values(options) before service call.</param>
        /// <returns>
        /// Zero represent success. Refer to OperationResult constants for detail error code definitions.
        /// </returns>
        public int Update(AbEntry obj, Action<AbEntrySaveOperation> fn = null)
        {
            // The callback runs before Execute, so flags set in it are included in the update.
            var x = new AbEntrySaveOperation(this.Transformer, obj);
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Update, x);
            return ReturnWith(res.Code, res.Msg);
        }

        /// <summary>
        /// Delete an Ab Entry object with specified key from database.
        /// </summary>
        /// <param name="obj">AbEntry object to be deleted.</param>
        /// <param name="fn">Callback function to set parameter values(options) before service call.</param>
        /// <returns>
        /// Zero represent success. Refer to OperationResult constants for detail error code definitions.
        /// </returns>
        public int Delete(AbEntry obj, Action<AbEntrySaveOperation> fn = null)
        {
            // The same save operation type is used for delete. The object's key selects the
            // record.
            var x = new AbEntrySaveOperation(this.Transformer, obj);
            if (fn != null) { fn(x); }
            QuaneTecClient.Result res = this.client.Execute(this.client.Delete, x);
            return ReturnWith(res.Code, res.Msg);
        }
        /// <summary>
        /// scope is dereferenced only on success, but fn is required then. fn receives each scope
        /// entry along with the shared operation.
        /// </summary>
        public int ReadFieldOption(Scope scope, Action<string, ReadFieldOptionOperation> fn)
        {
            // The entity name is fixed to "AbEntry" instead of the schema code ID.
            var x = new ReadFieldOptionOperation("AbEntry", this.Transformer, this.Schema, scope, null, false);
            QuaneTecClient.Result res = this.client.Execute(this.client.AbEntryGetFieldOptions, x);
            if (res.Code == 0)
            {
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
