using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections;

using Valraria.Model;
using Valraria.Model.Access;

internal class MetadataSearch : MxDisposable, IMetadataSearcher
{
    #region Properties

    /// <summary>
    /// The Database Context associated to the Access Object
    /// </summary>
    public IAccessContext Context { get; protected set; }

    /// <summary>
    /// The last error code in this Access Object
    /// </summary>
    public ErrorCode LastErrorCode { get; protected set; }
    #endregion Properties

    #region Attributes

    /// <summary>
    /// The list is cleared at the start of each Read and enumerated by GetEnumerator, so an
    /// enumeration running during a Read sees a changing list.
    /// </summary>
    protected List<IMetadataObject> metadataObjects = new List<IMetadataObject>();  //The query results identified by keyCode
    protected MetadataSchema schema;                                                //The database schema we are connected
    protected IScope scope;                                                       //The current searching scope
    #endregion Attributes

    /// <summary>
    /// Data MetadataSearch Constructor
    /// </summary>
    /// <param name="c">Access context of the database</param>
    /// <param name="initializer">Optional initializer invoked on the new searcher</param>
    public MetadataSearch(AccessContext c, Action<MetadataSearch> initializer = null)
    {
        Context = c;

        // Unknown2 stands until the first Read completes. LastErrorCode becomes Ok only after a
        // full Read.
        LastErrorCode = ErrorCode.Unknown2;

        // The UdfDefinitionAccess flag is cleared once, at construction, and only when the context
        // and that access object both exist.
        if (Context != null && Context.UdfDefinitionAccess != null)
            Context.UdfDefinitionAccess.ItemsInScope = false;

        // The initializer runs after Context and LastErrorCode are set, so it can read them.
        if (initializer != null)
            initializer(this);
    }

    #region Methods

    /// <summary>
    /// Project function
    /// </summary>
    /// <param name="schema">Access MetadataSchema</param>
    /// <param name="scope">Access Searching Scope</param>
    /// <param name="q">Query clause criteria</param>
    /// <param name="options">Reading options, i.e. sort order</param>
    /// <returns>True if there are some retrieved elements</returns>
    public bool Read(MetadataSchema schema, IScope scope, Valraria.Model.Query.Clause q, ReadOption options)
    {
        // The code stays PopulatingResult until the very end, so an exception thrown during the
        // scan leaves that code visible rather than Ok.
        LastErrorCode = ErrorCode.PopulatingResult;

        //Clean up the potential results from previous project
        metadataObjects.Clear();

        //Save the current Access Schema locally
        this.schema = schema;

        //Save the current Access Searching Scope locally
        Scope read = new Scope(scope);
        // The searcher keeps a copy of the caller's scope. The collector's field codes are added
        // to that copy, so the caller's scope is never enlarged, and later AddSchemaObject calls
        // use the enlarged copy.
        this.scope = read;

        //Initialize Volatile Object Pre-Reads
        if (scope.Contains(nameof(IValrariaSchemaObject.CustomizationLabel)))
            Context.CustomizationLabel.PreRead(Context); // Pre-Read Customization Labels

        // Pre-reads depend on the caller's original scope, not on the enlarged copy. A label or
        // formula referenced only inside the query condition therefore triggers no pre-read here.
        if (scope.Contains(nameof(IValrariaSchemaObject.Formula)))
            Context.Formula.PreRead(Context); // Pre-Read Formulas

        //Collect the fields and entities referenced by the query condition
        ClauseFieldCollector collector = new ClauseFieldCollector(Context);
        // The collector must visit the clause before the scan below, because both the extra scope
        // codes and the set of entities to scan come from it. A clause that names no entity yields
        // no results, and Read returns false.
        collector.Visit(q);

        //Add the collected fields to scope, so all referenced fields will be selected
        foreach (string code in collector.Scodes)
            read.Add(code);

        //Prepare a collection to be populated
        Dictionary<string, IMetadataObject> masterSelect = new Dictionary<string, IMetadataObject>();

        //Scan the Table and Sub-Table of every collected entity
        foreach (KeyValuePair<string, MxFieldSchema> tableKp in collector.Entities)
        {
            // The User entity is matched case-insensitively and is built from every non-internal
            // entry schema rather than from its own field schema. Any other entity is passed
            // through "as MxMultiValueSchema", so an entity value of another schema type arrives
            // as null and fails inside AddSchemaProperties.
            if (ModelHelpers.EqualSysCaseless(tableKp.Key, nameof(IValrariaSchemaObject.User))) //User objects are built from all entry schemas, so needs separate method
                AddEntrySchemas(ref masterSelect);

            else //By default all rended (grouped or loose) objects will be read.
                AddSchemaProperties(ref masterSelect, tableKp.Value as MxMultiValueSchema);
        }

        //Applying filters from query condition on retrieved results
        MetadataEvaluator eval = new MetadataEvaluator(Context);
        // Only entries that pass the query are kept; the collector and property walks may gather
        // more than the query asks for, so this filter decides the final result set. Entries
        // arrive in dictionary order unless the key sort below applies.
        metadataObjects.AddRange(masterSelect.Values.Where(c => eval.Evaluate(q, c)));

        //Plain Sort before any Cursor Specific sort in OData windowing-paging is supported
        if (options != null && options.SortOrder.Count == 1 && options.HasSortOrderField(nameof(IValrariaSchemaObject.Key)))
            if (options.SortOrder[0].Direction == QueryParameter.ParameterDescending)
                metadataObjects.Sort((c, d) => ModelHelpers.SysString.Compare(d.Key.Value, c.Key.Value));
            else
                metadataObjects.Sort((c, d) => ModelHelpers.SysString.Compare(c.Key.Value, d.Key.Value));

        //Let's indicate we are done and return.
        LastErrorCode = ErrorCode.Ok;

        //Return the count of the result at this point.
        return this.metadataObjects.Count > 0;
    }

    /// <summary>
    /// Adding the properties of every non-internal entry schema into a dictionary
    /// </summary>
    /// <param name="master">The master dictionary what is useful to be kept</param>
    protected void AddEntrySchemas(ref Dictionary<string, IMetadataObject> master)
    {
        // Only entry schemas that are not internal contribute. Each one goes through "as
        // MxObjectSchema", so a schema of another type arrives as null.
        IEnumerable<MxFieldSchema> fs = ModelHelpers.GetSchemas(Context).Where(c => !c.Internal && c.Entry);

        // Every schema writes into the same dictionary, and keys already present are kept. Schemas
        // visited earlier take precedence.
        foreach (MxFieldSchema f in fs)
            AddSchemaProperties(ref master, f as MxObjectSchema);
    }

    /// <summary>
    /// Adding a loose or grouped tables with its property field into a dictionary
    /// </summary>
    /// <param name="master">The master dictionary what is useful to be kept</param>
    /// <param name="table">The table as a master switch scope, and kept as a factory of information about it</param>
    /// <param name="parent">Its own AppliesTo bundle, see the Grouped table description, null for no filter</param>
    /// <param name="security">Stored security scope, null for no filter</param>
    /// <param name="filter">Specific filter for a particular project. i.e. UDF, null for no filter</param>
    protected void AddSchemaProperties(ref Dictionary<string, IMetadataObject> master, MxMultiValueSchema table, string[] parent = null, ISecStatus security = null, Func<MxFieldSchema, bool> filter = null)
    { 
        //Default value initializer must be in this context, so a possible member field overriding any object constructors 
        table.CreateAllProperties();

        //populating the master list of properties will drive the "table" properties
        if (!(security != null || schema.SchemaMode))
            security = table.GetDefaultSecStatus();

        //Analyze every property in the "table" master definition
        foreach (MxFieldSchema fs in table)
        {
            //We will never retrieves any internal fields 
            if (fs.Internal || (filter != null && filter(fs))) continue;

            //We will create a "currenty" evaluating field simulating the current property in the table definition
            AddSchemaObject(ref master, table, fs, security, parent);

            //Multi-value typed UDFs also has the "entry" or no entry concepts, so include the current entity as a filter 
            if (fs is MxMultiValueSchema fsm)
            {
                // An Entry multi-value field adds only its default property, and only when one is
                // set. A grouped field instead recurses into all its properties, passing its own
                // AppliesTo as the parent and keeping the outer security and filter.
                if (fsm.Entry)
                {
                    if (fsm.DefaultProperty != null)
                        AddSchemaObject(ref master, fsm, fsm[fsm.DefaultProperty], security, parent);
                }
                else
                    //recursion is the very nature of tables, when grouped (not Entry), we multi-populate every property in this schema, but driven by its own "AppliesTo" bundle
                    AddSchemaProperties(ref master, fsm, fsm.AppliesTo, security, filter);
            }
        }
    }

    /// <summary>
    /// A helper function to populate objects under current schema
    /// </summary>
    /// <param name="master">The master dictionary what is useful to be kept</param>
    /// <param name="table">The table as a master switch scope, and kept as a factory of information about it</param>
    /// <param name="field">The field in the above nominated table as the iterator with struct of restrictions, and considering its security</param>
    /// <param name="security">Stored security scope</param>
    /// <param name="parent">Its own AppliesTo bundle, see the Grouped table description</param>
    protected void AddSchemaObject(ref Dictionary<string, IMetadataObject> master, MxMultiValueSchema table, MxFieldSchema field, ISecStatus security, string[] parent = null)
    {
        //Create a generic metadata object exchanging the ObjectSchema's role
        IMetadataObject fo = schema.CreateObject<IMetadataObject>();

        //Populating a generic object with specific designation of property in the table.
        field.UpdateMetadata(fo, scope, table.CreatePropertySecStatus(schema[MetadataSchema.EntityPropertyName] as SecStatusSchema, field, security), null, parent);

        //Manage maintaining differences
        AddObject(ref master, fo);
    }

    /// <summary>
    /// A function for registering a single value object into a master list
    /// </summary>
    /// <param name="master">The master list where object is registered into</param>
    /// <param name="item">The object in question</param>
    internal void AddObject(ref Dictionary<string, IMetadataObject> master, IMetadataObject item)
    {
        //Developer is entitled to smuggle a null as one of IMetadataObject what is NOT derivable from the COM Object to above routine.
        if (item == null) return;

        //Hopefully it is not duplicating with existing one
        if (!master.ContainsKey(item.Key.Value))
            master.Add(item.Key.Value, item);
    }

    /// <summary>
    /// A function for registering a collection of single value objects into a master list
    /// </summary>
    /// <param name="master">The master list where object is registered into</param>
    /// <param name="items">The collection in question</param>
    internal void AddObjects(ref Dictionary<string, IMetadataObject> master, IEnumerable<IMetadataObject> items)
    {
        //Developer is entitled to smuggle a null as one of IMetadataObject what is NOT derivable from the COM Object to above routine.
        if (items == null) return;

        //Hopefully it is not duplicating with existing one
        foreach (IMetadataObject item in items)
            AddObject(ref master, item);
    }

    #region Overrides

    /// <summary>
    /// Messages from a particular service that supports OData Paging.
    /// </summary>
    /// <returns>True if its an OData service otherwise False</returns>
    public virtual bool IsPagingSupported() { return false; }

    /// <summary>
    /// OData NextPage link, e.g. $skiptoken=[key field name] [key value].
    /// Please note, only one field is supported at the moment.
    /// </summary>
    /// <param name="options">Reading options, NextPage must comply to paging preferences</param>
    /// <returns> String representing the next page link </returns>
    public virtual string GetNextPageKey(ReadOption options) { return null; }
    #endregion Overrides

    /// <summary>
    /// Enumerates the retrieved results
    /// </summary>
    /// <returns>An enumerator over the retrieved results</returns>
    public IEnumerator<IMetadataObject> GetEnumerator()
    {
        // The enumerator runs over the live list, so a Read called during enumeration invalidates
        // it.
        return metadataObjects.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
    #endregion Methods

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }
}

// Left out of the build: an older copy of ISearcher<T>/IMetadataSearcher; SearcherInterfaces.cs and Interfaces.cs hold the ones the searchers implement.
#if LEFT_OUT_DUPLICATE
namespace Valraria.Model.Access
{
    /// <summary>
    /// An Access Object for searching results
    /// </summary>
    internal interface ISearcher<T> : IEnumerable<T>
    {
        /// <summary>
        /// Project function
        /// </summary>
        /// <param name="scope">Access Searching Scope</param>
        /// <param name="where">Query conditional statement</param>
        /// <returns> True if the result is not empty otherwise False</returns>
        bool Read(MetadataSchema schema, IScope scope, Query.Clause where, ReadOption option = null);
    }
    /// <summary>
    /// A marking interface for Valraria Search Access Object
    /// </summary>
    internal interface IMetadataSearcher : ISearcher<IMetadataObject>, IAccess { }
}
#endif
