using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Access;
using Valraria.Model.Security;

    internal class LeadSearcher :
        AccessBase, ILeadSearcher
    {
        #region Private members

        /// <summary>
        /// A reference to the SecContext used when issuing queries.
        /// </summary>
        protected ISecContext securityContext;

        /// <summary>
        /// A reference to the inner database searcher (when available).
        /// </summary>
        protected ILeadSearcher innerSearcher;

        /// <summary>
        /// A reference to the lead record used to build lead objects.
        /// </summary>
        protected LeadRecord leadObjectBuilder;

        /// <summary>
        /// A reference to a scope supplied by the app-level to indicate the current context that app-level properties will be loaded from.
        /// </summary>
        protected IScope scope;

        /// <summary>
        /// Setting, initialized via Read, holding the options used when the objects are built.
        /// </summary>
        protected ReadOption readOption;
        
        /// <summary>
        /// Flag indicating that a default record for Lead should be returned (loaded with app-level properties).
        /// </summary>
        protected bool defaultMode;

        #endregion
        
        /// <summary>
        /// Gets the error code of the recently performed operation.
        /// </summary>
        public ErrorCode LastErrorCode 
        {
            get
            {
                // Before the first Read there is no inner searcher, so Unknown2 is reported.
                if (innerSearcher == null)
                    return ErrorCode.Unknown2;
                return innerSearcher.LastErrorCode;
            }
        }
        
        /// <summary>
        /// Instantiate new instance of this class.
        /// </summary>
        /// <param name="context">An access context containing database connections.</param>
        /// <param name="init">A function that can be used to set flags on instance.</param>

        public LeadSearcher(IAccessContext context, Action<ILeadSearcher> init = null)
            : base(context)
        { // Allow flags to be set after Context is set. 
            // Runs after the base constructor, so init can rely on Context being set.
            if (init != null) {
                init(this);
            }
        }
        
        /// <summary>
        /// Sets security definition for this instance of this class.
        /// </summary>
        /// <param name="sctx">Security definition that contain values of the currently signed in user.</param>
        public void SetSecurityContext(ISecContext sctx)
        {
            // Set security for this instance
            securityContext = sctx;
        }

        /// <summary>
        /// Allows reading objects from the database.
        /// </summary>
        /// <param name="schema">Schema definition. The value defines type of object that will be read from the database.</param>
        /// <param name="scope">When retrieving app-level properties, identifies the folder id for which the user wishes to retrieve the app-level properties.</param>
        /// <param name="q">Query definition that will limit the result set of the read operation.</param>
        /// <param name="top">Specified how many results to return.  If zero is specified (default), all results that match the query definition will be returned.</param>
        /// <returns>True if read operation succeeded, False otherwise.</returns>
        public bool Read(LeadSchema schema, IScope scope, Clause q, Int32 top = 0)
        {
            // A top of zero returns all matches, as the ReadOption built here carries it.
            return Read(schema, scope, q, new ReadOption(top));
        }

        /// <summary>
        /// Allows reading objects from the database.
        /// </summary>
        /// <param name="schema">Schema definition. The value defines type of object that will be read from the database.</param>
        /// <param name="scope">When retrieving app-level properties, identifies the folder id for which the user wishes to retrieve the app-level properties.</param>
        /// <param name="q">Query definition that will limit the result set of the read operation.</param>
        /// <param name="options">A ReadOption object that indicates the options desired when performing the read.</param>
        /// <returns>True if read operation succeeded, False otherwise.</returns>
        public bool Read(LeadSchema schema, IScope scope, Clause q, ReadOption options)
        {
            // Read from database
            innerSearcher = Context.CreateAccess<ILeadSearcher>(null,null);
            // The inner read always uses the lead query scope, with the Default property only in
            // default mode; the caller's scope is kept only for building objects.
            if (!innerSearcher.Read(schema, new Scope(LeadSchema.QueryType, (options.DefaultMode ? schema.DefaultProperty : null)), q, options))
            {
                // In default mode a failed read is not an error; enumeration then yields one
                // default lead instead of results.
                if (options.DefaultMode)
                    defaultMode = true;
                  else
                  return false; // there's nothing else we can do
            }

            // Save a copy of the scope
            this.scope = scope;
            // These values must be stored before the builder is created, because LoadFieldValues
            // and later builds read scope and readOption.
            readOption = options;

            // Make sure this object is avail should an object need to be created
            leadObjectBuilder = new LeadRecord(Context, schema)
            {
                Creator = () => new LeadList(schema, true) { SearchMode = true, DefaultMode = options.DefaultMode },
                UdfCreator = () => new ClientCodeTable(Context, true),
                PhoneCreator = () => new EntityLinkAccess(Context),
                EmailCreator = () => new EntityTableAccess(Context),
                LinkCreator = () => new LinkAccess(Context),
                PorcessStageCreator = () => new ProcessRepository(Context),
                PorcessStageSetupCreator = () => new ProcessStageQuery(Context)
            };
            // Field values load once per Read and are shared by every lead built during
            // enumeration.
            leadObjectBuilder.LoadFieldValues(this.scope);

            return true;
        }

        /// <summary>
        /// Determines if paging option was supported by this object.
        /// </summary>
        /// <returns>True if paging was in effect, False otherwise.</returns>
        public override bool IsPagingSupported()
        {
            if (innerSearcher == null)
                return false;

            return innerSearcher.IsPagingSupported();
        }

        /// <summary>
        /// Returns key into next page.
        /// </summary>
        /// <param name="options">Options object that had previously been passed to the Read operation.</param>
        /// <returns>Key to the next page.</returns>
        public override string GetNextPageKey(ReadOption options)
        {
            if (innerSearcher == null)
                return null;

            return innerSearcher.GetNextPageKey(options);
        }

        /// <summary>
        /// Allows iteration over the results of the previous read operation.
        /// </summary>
        /// <returns>Objects from the result set.</returns>
        public IEnumerator<ILeadObject> GetEnumerator()
        {
            // Return default instance of leadobject
            if (defaultMode)
            {
                // Exactly one default lead is yielded; any inner results are ignored.
                yield return CreateDefaultLead();
                yield break;
            }

            // Enumerating before Read yields nothing.
            if (innerSearcher == null)
                yield break;

            foreach (ILeadObject o in innerSearcher)
            {
                // The single builder is cleared and reused per item, so each lead must be built
                // before the next one is requested; a lead that fails to load comes back as null.
                yield return LoadLead(o);
            }
        }

        /// <summary>
        /// Provides an untyped iterator over this class.
        /// </summary>
        /// <returns>An iterator.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }        
        
        #region Private methods

        /// <summary>
        /// A private method that creates a default class object for use when reading default objects of this type. The object will be initialized with default values.
        /// </summary>
        /// <returns>A default object of this class, prepopulated with defaults.</returns>
        internal ILeadObject CreateDefaultLead()
        {
            // Clear drops state from any previous build so it cannot leak into the default object.
            leadObjectBuilder.Clear();
            return leadObjectBuilder.BuildLeadObject(leadObjectBuilder.Schema.CreateObject<ILeadObject>(), scope, readOption, true);
        }

        /// <summary>
        /// A private method that performs object initialization and materialization.
        /// </summary>
        /// <param name="holder">An object that was read from the database.</param>
        /// <returns>A initialized object of this class.</returns>
        internal ILeadObject LoadLead(ILeadObject holder)
        {
            leadObjectBuilder.Clear();

            // Reloads the full record by key on the current connection; the searched holder
            // supplies only the key and is then filled by BuildLeadObject.
            if (!leadObjectBuilder.LoadFromDatabase(Connection, null, holder.Key, readOption))
                return null;

            return leadObjectBuilder.BuildLeadObject(holder, scope, readOption, false);

        }


        #endregion Private methods
        #region IDisposable members
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both disposals are guarded because either field may be unset if Read was never
                // called or stopped early.
                if (leadObjectBuilder != null)
                {
                    leadObjectBuilder.Dispose();
                }
                if (innerSearcher != null)
                {
                    innerSearcher.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
