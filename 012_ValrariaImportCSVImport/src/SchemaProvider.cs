/*
 * Supplies entity schemas and the option values of list fields for the import, reading both from
 * the service through one QuaneTecClient. Each Read*Schema method fetches its schema on the first
 * call with a scope of Key, Type and Name, then returns the same object on later calls. The note
 * schema also gets a ParentKey property added locally. InitializeTableFieldItems asks the service
 * for the options of the option-typed fields in a map and stores them per entity and field name.
 * GetFieldItems only reads that cache, so a field returns values only after it has been
 * initialized. BuiltInScopeProvider builds the property scope for reading one entity type from the
 * mapped fields plus the keys that entity needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Valraria.Import.CSVImport.JSON;
using QuaneTec.Client;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;

namespace Valraria.Import.CSVImport
{    
    /// <summary>
    /// Provide schemas based on the built-in schemas from the client library, these will be updated to fit the custom
    /// schema of the environment if it exists
    /// </summary>
    public class BuiltInSchemaProvider : ISchemaProvider
    {
        #region Member Variables

        QuaneTecClient m_client;

        /// <summary>
        /// Cached schemas, each null until its Read method first runs.
        /// </summary>
        AbEntrySchema m_AbSchema;
        AbEntryDefaultSchema m_AbDefaultSchema;
        OpportunitySchema m_OppSchema;
        OpportunityDefaultSchema m_OppDefaultSchema;
        CaseSchema m_CaseSchema;
        CaseDefaultSchema m_CaseDefaultSchema;
        LeadSchema m_LeadSchema;
        AddressSchema m_AddressSchema;
        NoteSchema m_NoteSchema;

        /// <summary>
        /// Option caches for the four entities that support field options, keyed by the field name
        /// as written in the map; keeping them apart lets the same field name on two entities hold
        /// its own values.
        /// </summary>
        Dictionary<string, List<object>> m_ItemListsAb;
        Dictionary<string, List<object>> m_ItemListsOpp;
        Dictionary<string, List<object>> m_ItemListsLead;
        Dictionary<string, List<object>> m_ItemListsCase;

        #endregion Member Variables

        #region Constructors

        /// <summary>
        /// Only stores the client and creates empty caches; nothing is read from the service until
        /// a Read method or InitializeTableFieldItems is called.
        /// </summary>
        public BuiltInSchemaProvider(QuaneTecClient client)
        {
            m_client = client;

            // create the item lists
            m_ItemListsAb = new Dictionary<string, List<object>>();
            m_ItemListsOpp = new Dictionary<string, List<object>>();
            m_ItemListsLead = new Dictionary<string, List<object>>();
            m_ItemListsCase = new Dictionary<string, List<object>>();
        }
        #endregion Constructors

        #region Schema Methods

        // return schema read from the client library, the schema is read once and cached
        public AbEntrySchema ReadAbEntrySchema(MxEnvironment env)
        {
            // The schema object is stored before ReadSchema fills it, and env is used only on this
            // first call; later calls return the stored object whatever env they pass.
            if (m_AbSchema == null)
            {
                m_AbSchema = new AbEntrySchema(env, new FieldCode("/AbEntry"));
                // Requests only the Key, Type and Name properties in the schema read.
                var scope = new Scope();
                scope.Add("Key");
                scope.Add("Type");
                scope.Add("Name");
                m_client.ReadSchema(m_AbSchema, new MxStringClause("Key", "$TREE", "/AbEntry"), scope);
            }

            return m_AbSchema;
        }

        public AbEntryDefaultSchema ReadAbEntryDefaultSchema(MxEnvironment env)
        {
            // Same read-once pattern as ReadAbEntrySchema, with its own field code and cache
            // field; env is ignored once the field is set.
            if (m_AbDefaultSchema == null)
            {
                m_AbDefaultSchema = new AbEntryDefaultSchema(env, new FieldCode("/AbEntryDefault"));
                var scope = new Scope();
                scope.Add("Key");
                scope.Add("Type");
                scope.Add("Name");
                m_client.ReadSchema(m_AbDefaultSchema, new MxStringClause("Key", "$TREE", "/AbEntryDefault"), scope);
            }

            return m_AbDefaultSchema;
        }

        public AddressSchema ReadAddressSchema(MxEnvironment env)
        {
            if (m_AddressSchema == null)
            {
                m_AddressSchema = new AddressSchema(env, new FieldCode("/Address"));
                var scope = new Scope();
                scope.Add("Key");
                scope.Add("Type");
                scope.Add("Name");
                m_client.ReadSchema(m_AddressSchema, new MxStringClause("Key", "$TREE", "/Address"), scope);
            }

            return m_AddressSchema;
        }

        public OpportunityDefaultSchema ReadOpportunityDefaultSchema(MxEnvironment env)
        {
            // Same read-once pattern; the remaining Read methods differ only in the entity path
            // and the field they cache into.
            if (m_OppDefaultSchema == null)
            {
                m_OppDefaultSchema = new OpportunityDefaultSchema(env, new FieldCode("/OpportunityDefault"));
                var scope = new Scope();
                scope.Add("Key");
                scope.Add("Type");
                scope.Add("Name");
                m_client.ReadSchema(m_OppDefaultSchema, new MxStringClause("key", "$TREE", "/OpportunityDefault"), scope);
            }

            return m_OppDefaultSchema;
        }

        public OpportunitySchema ReadOpportunitySchema(MxEnvironment env)
        {
            if (m_OppSchema == null)
            {
                m_OppSchema = new OpportunitySchema(env, new FieldCode("/Opportunity"));
                var scope = new Scope();
                scope.Add("Key");
                scope.Add("Type");
                scope.Add("Name");
                m_client.ReadSchema(m_OppSchema, new MxStringClause("key", "$TREE", "/Opportunity"), scope);
            }

            return m_OppSchema;
        }

        public CaseDefaultSchema ReadCaseDefaultSchema(MxEnvironment env)
        {
            if (m_CaseDefaultSchema == null)
            {
                m_CaseDefaultSchema = new CaseDefaultSchema(env, new FieldCode("/CaseDefault"));
                var scope = new Scope();
                scope.Add("Key");
                scope.Add("Type");
                scope.Add("Name");
                m_client.ReadSchema(m_CaseDefaultSchema, new MxStringClause("key", "$TREE", "/CaseDefault"), scope);
            }

            return m_CaseDefaultSchema;
        }

        public CaseSchema ReadCaseSchema(MxEnvironment env)
        {
            if (m_CaseSchema == null)
            {
                m_CaseSchema = new CaseSchema(env, new FieldCode("/Case"));
                var scope = new Scope();
                scope.Add("Key");
                scope.Add("Type");
                scope.Add("Name");
                m_client.ReadSchema(m_CaseSchema, new MxStringClause("key", "$TREE", "/Case"), scope);
            }

            return m_CaseSchema;
        }

        public LeadSchema ReadLeadSchema(MxEnvironment env)
        {
            if (m_LeadSchema == null)
            {
                m_LeadSchema = new LeadSchema(env, new FieldCode("/Lead"));
                var scope = new Scope();
                scope.Add("Key");
                scope.Add("Type");
                scope.Add("Name");
                m_client.ReadSchema(m_LeadSchema, new MxStringClause("key", "$TREE", "/Lead"), scope);
            }

            return m_LeadSchema;
        }

        public NoteSchema ReadNoteSchema(MxEnvironment env)
        {
            if (m_NoteSchema == null)
            {
                m_NoteSchema = new NoteSchema(env, new FieldCode("/Note"));
                var scope = new Scope();
                scope.Add("Key");
                scope.Add("Type");
                scope.Add("Name");
                m_client.ReadSchema(m_NoteSchema, new MxStringClause("Key", "$TREE", "/Note"), scope);

                // In addition to the schema building from ReadSchema, the ParentKey property needs to be
                // added to the Note schema as it is NOT defined in the schema metadata for the AB environment
                m_NoteSchema.AddProperty("ParentKey", (c) =>
                {
                    return new MxEntityKeySchema(env, c, () => { return new MxEntityKey(); });
                });
            }

            return m_NoteSchema;
        }
        #endregion

        #region Item Lists

        // Create list of values for a list in an entity based on an option field from an
        // entity schema and the given map, the supported schema types are string enum, integer, long,
        // string, uidkey, uidkey enum, sales team and lead status
        private void FillItems(MxEntrySchema schema, List<string> map, Dictionary<string, List<object>> itemCache, ReadFieldOptionOperation op)
        {
            string entityPrefix = schema.Code.ID;
            // Each mapped field the schema defines gets a list; a field whose schema type matches
            // no branch gets an empty list, and a field the schema lacks gets no entry.
            foreach (string f in map)
            {
                string fieldMapEntry = f;

                MxSchema itemSchema;
                if (schema.TryGetProperty(f, out itemSchema))
                {
                    var itemList = new List<object>();
                    // The branches are tested in this order and the first match wins, so a field
                    // with an MxUidKeyEnumSchema never reaches the MxUidKeySchema branch.
                    if (itemSchema is MxStringEnumSchema)
                    {
                        // op.GetData is called with the element type that matches the field's
                        // schema, and every returned item is stored as object.
                        foreach (var item in op.GetData<MxStringItem>(f))
                        {
                            itemList.Add(item);
                        }
                    }
                    else if (itemSchema is MxRefIntegerSchema)
                    {
                        foreach (var item in op.GetData<MxRefInteger>(f))
                        {
                            itemList.Add(item);
                        }
                    }
                    else if (itemSchema is MxRefLongSchema)
                    {
                        foreach (var item in op.GetData<MxRefLong>(f))
                        {
                            itemList.Add(item);
                        }
                    }
                    else if (itemSchema is MxRefStringSchema)
                    {
                        foreach (var item in op.GetData<MxRefString>(f))
                        {
                            itemList.Add(item);
                        }
                    }
                    else if (itemSchema is MxUidKeyEnumSchema)
                    {
                        var items = new List<MxUidKey>(op.GetData<MxUidKey>(f));
                        foreach (var item in items)
                        {
                            itemList.Add(item);
                        }
                    }
                    else if (itemSchema is MxUidKeySchema)
                    {
                        var item = new List<MxUidKey>(op.GetData<MxUidKey>(f));
                        foreach (var item1 in item)
                        {
                            itemList.Add(item1);
                        }
                    }
                    else if (itemSchema is SalesTeamSchema)
                    {
                        var item = new List<SalesTeam>(op.GetData<SalesTeam>(f));
                        foreach (var item1 in item)
                        {
                            itemList.Add(item1);
                        }
                    }
                    else if(itemSchema is LeadStatusSchema)
                    {
                        var item = new List<LeadStatusField>(op.GetData<LeadStatusField>(f));
                        foreach(var item1 in item)
                        {
                            itemList.Add(item1);
                        }
                    }
 
                    // A list already cached for the field is kept, so a later call for the same
                    // field discards the newly read values.
                    if (!itemCache.ContainsKey(fieldMapEntry))
                    {
                        itemCache.Add(fieldMapEntry, itemList);
                    }
                }
            }
        }

        // read the options of the mapped table fields of the schema's entity from the service and cache them
        // for GetFieldItems
        public void InitializeTableFieldItems(MxEntrySchema schema, List<string> map)
        {
            // Only fields the schema defines with one of the eight option schema types that
            // FillItems handles are requested; a null schema, or a map with none of them, returns
            // before any service call.
            var tableFields = new List<string>();
            foreach (string f in map)
            {
                MxSchema itemSchema;
                if (schema != null && schema.TryGetProperty(f, out itemSchema) &&
                    (itemSchema is MxStringEnumSchema || itemSchema is MxRefIntegerSchema || itemSchema is MxRefLongSchema ||
                     itemSchema is MxRefStringSchema || itemSchema is MxUidKeyEnumSchema || itemSchema is MxUidKeySchema ||
                     itemSchema is SalesTeamSchema || itemSchema is LeadStatusSchema))
                {
                    tableFields.Add(f);
                }
            }
            if (tableFields.Count == 0)
            {
                return;
            }

            // Example: for a map of three fields where only the second has an MxStringEnumSchema,
            // the scope and the request contain just that one field.
            var scope = new Scope(tableFields);
            ReadFieldOptionOperation op = null;
            QuaneTecClient.Result r = null;
            Dictionary<string, List<object>> itemCache = null;
            // The client call and the cache are chosen by the schema's runtime type; any other
            // schema type leaves r null, so nothing is read or cached.
            if (schema is AbEntrySchema)
            {
                op = new ReadFieldOptionOperation("AbEntry", new AbEntryTransformer((AbEntrySchema)schema), schema, scope, null, false);
                r = m_client.Execute(m_client.AbEntryGetFieldOptions, op);
                itemCache = m_ItemListsAb;
            }
            else if (schema is OpportunitySchema)
            {
                op = new ReadFieldOptionOperation("Opportunity", new OpportunityTransformer((OpportunitySchema)schema), schema, scope, null, false);
                r = m_client.Execute(m_client.OpportunityGetFieldOptions, op);
                itemCache = m_ItemListsOpp;
            }
            else if (schema is CaseSchema)
            {
                op = new ReadFieldOptionOperation("Case", new CaseTransformer((CaseSchema)schema), schema, scope, null, false);
                r = m_client.Execute(m_client.CaseGetFieldOptions, op);
                itemCache = m_ItemListsCase;
            }
            else if (schema is LeadSchema)
            {
                op = new ReadFieldOptionOperation("Lead", new LeadTransformer((LeadSchema)schema), schema, scope, null, false);
                r = m_client.Execute(m_client.LeadGetFieldOptions, op);
                itemCache = m_ItemListsLead;
            }

            // Options are cached only on an SC_OK result; on any other status the caches are left
            // as they were, and fields not cached before stay absent.
            if (r != null && r.Code == StatusCode.SC_OK)
            {
                FillItems(schema, tableFields, itemCache, op);
            }
        }

        /// <summary>
        /// Looks up the options cached by InitializeTableFieldItems for the schema's entity; a
        /// field never cached, a null schema or a schema of another type yields a new empty list.
        /// </summary>
        public List<object> GetFieldItems(MxEntrySchema schema, string field)
        {
            string key = field;
            List<object> itemList = new List<object>();
            if (schema is AbEntrySchema)
            {
                if (m_ItemListsAb.ContainsKey(key))
                {
                    // Returns the cached list itself, so changes the caller makes to it show up in
                    // later lookups.
                    itemList = m_ItemListsAb[key];
                }
            }
            else if (schema is OpportunitySchema)
            {
                if (m_ItemListsOpp.ContainsKey(key))
                {
                    itemList = m_ItemListsOpp[key];
                }
            }
            else if (schema is CaseSchema)
            {
                if (m_ItemListsCase.ContainsKey(key))
                {
                    itemList = m_ItemListsCase[key];
                }
            }
            else if (schema is LeadSchema)
            {
                if (m_ItemListsLead.ContainsKey(key))
                {
                    itemList = m_ItemListsLead[key];
                }
            }

            return itemList;
        }
        #endregion Item Lists
    }


    /// <summary>
    /// Provide a scope based on the build in client library scopes
    /// </summary>
    public class BuiltInScopeProvider : IScopeProvider
    {
        /// <summary>
        /// Builds the scope in three steps: Key always, then the Type and parent or link keys the
        /// entity type needs, then each mapped field.
        /// </summary>
        public Scope GetScopeFromMap(PhaseEntityType entityType, IEnumerable<MapField> fieldMap)
        {
            var scope = new Scope();
            scope.Add("Key");

            // Type is requested only for company, individual and contact.
            if (entityType == PhaseEntityType.company || entityType == PhaseEntityType.individual || entityType == PhaseEntityType.contact)
            {
                scope.Add("Type");
            }

            // add the key depending on the entity
            if (entityType == PhaseEntityType.contact)
            {
                // Contacts and addresses carry a ParentKey.
                scope.Add("ParentKey");
            }
            else if (entityType == PhaseEntityType.address)
            {
                scope.Add("ParentKey");
            }
            else if (entityType == PhaseEntityType.opportunity)
            {
                // Opportunities and cases get the keys of their linked AbEntry and Contact rather
                // than a ParentKey.
                scope.Add("AbEntry/Key");
                scope.Add("Contact/Key");
            }
            else if (entityType == PhaseEntityType.@case)
            {
                scope.Add("AbEntry/Key");
                scope.Add("Contact/Key");
            }

            foreach (var property in fieldMap)
            {
                string propName = property.Field;
                // The prefix is removed only when the entity type is address, so Address/City
                // becomes City; for any other type the path is added unchanged.
                if (entityType == PhaseEntityType.address && propName.StartsWith("Address/"))
                {
                    propName = propName.Substring("Address/".Length);
                }

                // Tested after the Address/ prefix is stripped, so for an address import a field
                // such as Address/Key/... is also left out of the scope; the comparison is
                // case-sensitive.
                if (propName.StartsWith("Key/") || propName.StartsWith("Note/"))
                {
                    // the Key property can contain a path indicating a reference on another entity than the one
                    // in the schema. The other schema must be included in the scope.
                    // Note: Can only reference a contact from an opportunity,
                    // the only field of the contact entity that will be imported is the contactc onAddress as Contact/Key/Contact/ConAddress
                    continue;
                }

                // A mapped Key, Type or ParentKey is passed to Scope.Add again even though it was
                // added above.
                scope.Add(propName);
            }
            return scope;
        }
    }

}
