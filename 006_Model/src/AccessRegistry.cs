/*
 * Builds a lookup table from string keys to small factory delegates that create data-access and
 * search objects for one AccessContext and an optional callback. The constructor fills the table
 * once. Resolve then picks a factory either by an explicit key or, when none is given, by the full
 * name of the generic type argument. It calls that factory and returns the new object. If nothing
 * matches, it throws an MxException whose text lists every registered key. Keys come in two forms:
 * the FullName of an access interface, and strings read from StringTableLoader by number. Several
 * such keys can point at the same constructor or at alternative classes for one interface.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;

/// <summary>
/// T is the interface a caller wants back; it must be a reference type implementing IAccess so each
/// factory can finish with "as T". If the constructed object does not implement T, that cast yields
/// null and Resolve returns null rather than throwing.
/// </summary>
internal class AccessRegistry<T> where T : class, IAccess
{
    /// <summary>
    /// Maps each key to the delegate that builds its object. Lookups use the default string
    /// comparer, so keys match exactly and case-sensitively. The field is protected, so a derived
    /// registry can read or extend the same table after the base constructor has filled it.
    /// </summary>
    protected Dictionary<string, Factory> factoryMap;

    /// <summary>
    /// Registers every known factory eagerly. No access object is created here: each lambda only
    /// runs when Resolve invokes it, and each invocation constructs a fresh instance with new, so
    /// two Resolve calls never share an object.
    /// </summary>
    public AccessRegistry()
    {
        // Dictionary.Add throws ArgumentException when a key is already present. Every
        // typeof(...).FullName and every string returned by StringTableLoader.GetString below must
        // therefore differ from all the others, or constructing the registry fails before any
        // Resolve call.
        this.factoryMap = new Dictionary<string, Factory>();
        // Each entry follows the same pattern: the context c is passed through unchanged, and the
        // callback a (typed Action<T>) is cast to the constructor's own Action type. Action is
        // contravariant, so with T = IAbEntryAccess the cast is an identity conversion and the
        // callback arrives intact. If the runtime delegate cannot be converted, "as" gives null
        // and the constructor receives no callback instead of an exception.
        this.factoryMap.Add(typeof(IAbEntryAccess).FullName, (Factory)((c, a) => new AbEntryAccessor(c, a as Action<IAbEntryAccess>) as T));
        this.factoryMap.Add(typeof(IAbEntrySearcher).FullName, (Factory)((c, a) => new AbEntrySearch(c, a as Action<IAbEntrySearcher>) as T));
        // The string-table keys here are aliases that callers pass as the explicit key argument of
        // Resolve. This one reaches the same AbEntryAccessor as the IAbEntryAccess type-name
        // entry. AbEntryAccess2, AbEntrySearcher2 and AbEntrySearcher have no type-name entry, so
        // they can only be obtained through their string-table keys.
        this.factoryMap.Add(StringTableLoader.GetString(6339), (Factory)((c, a) => new AbEntryAccessor(c, a as Action<IAbEntryAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(6376), (Factory)((c, a) => new AbEntryAccess2(c, a as Action<IAbEntryAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(6289), (Factory)((c, a) => new AbEntrySearch(c, a as Action<IAbEntrySearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(6328), (Factory)((c, a) => new AbEntrySearcher2(c, a as Action<IAbEntrySearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(6243), (Factory)((c, a) => new AbEntrySearcher(c, a as Action<IAbEntrySearcher>) as T));
        // IUdfDefinitionAccess resolves by type name to UdfDefinitionAccess. UdfDefinitionAccess3
        // is registered only under a string-table key, so a caller that omits the key never gets
        // it.
        this.factoryMap.Add(typeof(IUdfDefinitionAccess).FullName, (Factory)((c, a) => new UdfDefinitionAccess(c, a as Action<IUdfDefinitionAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(6165), (Factory)((c, a) => new UdfDefinitionAccess(c, a as Action<IUdfDefinitionAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(6200), (Factory)((c, a) => new UdfDefinitionAccess3(c, a as Action<IUdfDefinitionAccess>) as T));
        // For notes, the type-name keys pick NoteAccess4 and NoteSearcher. NoteAccess2 and
        // NoteAccess3 appear only under string-table keys. NoteAccess3 receives its callback
        // converted to Action<INoteSearcher>, not Action<INoteAccess>.
        this.factoryMap.Add(typeof(INoteAccess).FullName, (Factory)((c, a) => new NoteAccess4(c, a as Action<INoteAccess>) as T));
        this.factoryMap.Add(typeof(INoteSearcher).FullName, (Factory)((c, a) => new NoteSearcher(c, a as Action<INoteSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(8169), (Factory)((c, a) => new NoteAccess4(c, a as Action<INoteAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(8075), (Factory)((c, a) => new NoteSearcher(c, a as Action<INoteSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(8119), (Factory)((c, a) => new NoteAccess2(c, a as Action<INoteAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(8029), (Factory)((c, a) => new NoteAccess3(c, a as Action<INoteSearcher>) as T));
        // Document access defaults to DocumentAccessor, and DocumentAccess2 needs its string-table
        // key. For searching, the type-name key gives DocumentSearcher2, while DocumentSearcher is
        // reachable only by key.
        this.factoryMap.Add(typeof(IDocumentAccess).FullName, (Factory)((c, a) => new DocumentAccessor(c, a as Action<IDocumentAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7941), (Factory)((c, a) => new DocumentAccessor(c, a as Action<IDocumentAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7971), (Factory)((c, a) => new DocumentAccess2(c, a as Action<IDocumentAccess>) as T));
        this.factoryMap.Add(typeof(IDocumentSearcher).FullName, (Factory)((c, a) => new DocumentSearcher2(c, a as Action<IDocumentSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7893), (Factory)((c, a) => new DocumentSearcher2(c, a as Action<IDocumentSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7933), (Factory)((c, a) => new DocumentSearcher(c, a as Action<IDocumentSearcher>) as T));
        // Address access and search default to AddressAccess2 and AddressSearcher.
        // AddressSearcher2 has only a string-table key.
        this.factoryMap.Add(typeof(IAddressAccess).FullName, (Factory)((c, a) => new AddressAccess2(c, a as Action<IAddressAccess>) as T));
        this.factoryMap.Add(typeof(IAddressSearcher).FullName, (Factory)((c, a) => new AddressSearcher(c, a as Action<IAddressSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7841), (Factory)((c, a) => new AddressAccess2(c, a as Action<IAddressAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7758), (Factory)((c, a) => new AddressSearcher(c, a as Action<IAddressSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7797), (Factory)((c, a) => new AddressSearcher2(c, a as Action<IAddressSearcher>) as T));
        // ISchemaAccess is served by SchemaWriter and ISchemaSearcher by SchemaSearcher2.
        // SchemaSearcher is available only through its string-table key.
        this.factoryMap.Add(typeof(ISchemaAccess).FullName, (Factory)((c, a) => new SchemaWriter(c, a as Action<ISchemaAccess>) as T));
        this.factoryMap.Add(typeof(ISchemaSearcher).FullName, (Factory)((c, a) => new SchemaSearcher2(c, a as Action<ISchemaSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7704), (Factory)((c, a) => new SchemaWriter(c, a as Action<ISchemaAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7620), (Factory)((c, a) => new SchemaSearcher2(c, a as Action<ISchemaSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7650), (Factory)((c, a) => new SchemaSearcher(c, a as Action<ISchemaSearcher>) as T));
        // MetadataSearch is registered under both its interface name and one string-table key, so
        // either form of lookup yields the same class.
        this.factoryMap.Add(typeof(IMetadataSearcher).FullName, (Factory)((c, a) => new MetadataSearch(c, a as Action<IMetadataSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7572), (Factory)((c, a) => new MetadataSearch(c, a as Action<IMetadataSearcher>) as T));
        // Unlike most entries, the callback here is converted to an Action of the concrete class
        // UdfDefinitionAccess2 rather than of its interface. It is passed on only when the runtime
        // delegate converts to that type.
        this.factoryMap.Add(typeof(IUdfDefinitionAccess2).FullName, (Factory)((c, a) => new UdfDefinitionAccess2(c, a as Action<UdfDefinitionAccess2>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7608), (Factory)((c, a) => new UdfDefinitionAccess2(c, a as Action<UdfDefinitionAccess2>) as T));
        // An IRecordSource request is served by EntityRightsAccessor, both by type name and by its
        // string-table alias.
        this.factoryMap.Add(typeof(IRecordSource).FullName, (Factory)((c, a) => new EntityRightsAccessor(c, a as Action<IRecordSource>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7528), (Factory)((c, a) => new EntityRightsAccessor(c, a as Action<IRecordSource>) as T));
        // ITaskAccess resolves to TaskAccess2 and ITaskSearcher to TaskSearcher2. TaskWriter and
        // TaskSearcher are reachable only with their string-table keys.
        this.factoryMap.Add(typeof(ITaskAccess).FullName, (Factory)((c, a) => new TaskAccess2(c, a as Action<ITaskAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7447), (Factory)((c, a) => new TaskAccess2(c, a as Action<ITaskAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7473), (Factory)((c, a) => new TaskWriter(c, a as Action<ITaskAccess>) as T));
        this.factoryMap.Add(typeof(ITaskSearcher).FullName, (Factory)((c, a) => new TaskSearcher2(c, a as Action<ITaskSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7391), (Factory)((c, a) => new TaskSearcher2(c, a as Action<ITaskSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7419), (Factory)((c, a) => new TaskSearcher(c, a as Action<ITaskSearcher>) as T));
        // IAuditLogSearcher resolves to AuditLogReader2; AuditLogSearch needs its string-table
        // key.
        this.factoryMap.Add(typeof(IAuditLogSearcher).FullName, (Factory)((c, a) => new AuditLogReader2(c, a as Action<IAuditLogSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7331), (Factory)((c, a) => new AuditLogReader2(c, a as Action<IAuditLogSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7243), (Factory)((c, a) => new AuditLogSearch(c, a as Action<IAuditLogSearcher>) as T));
        // The order of Add calls does not change which factory a key finds; this key, added before
        // the ITerritoryAccess entry, still reaches only TerritoryAccess2. By type name, territory
        // access gives TerritoryAccessor and territory search gives TerritorySearcher2.
        // TerritorySearcher is key-only.
        this.factoryMap.Add(StringTableLoader.GetString(7295), (Factory)((c, a) => new TerritoryAccess2(c, a as Action<ITerritoryAccess>) as T));
        this.factoryMap.Add(typeof(ITerritoryAccess).FullName, (Factory)((c, a) => new TerritoryAccessor(c, a as Action<ITerritoryAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(7202), (Factory)((c, a) => new TerritoryAccessor(c, a as Action<ITerritoryAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5065), (Factory)((c, a) => new TerritorySearcher(c, a as Action<ITerritorySearcher>) as T));
        this.factoryMap.Add(typeof(ITerritorySearcher).FullName, (Factory)((c, a) => new TerritorySearcher2(c, a as Action<ITerritorySearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5118), (Factory)((c, a) => new TerritorySearcher2(c, a as Action<ITerritorySearcher>) as T));
        // Custom-object requests by type name give CustomObjectAccess and CustomObjectReader.
        // CustomAccessor and CustomSearcher are registered only under string-table keys.
        this.factoryMap.Add(typeof(ICustomAccess).FullName, (Factory)((c, a) => new CustomObjectAccess(c, a as Action<ICustomAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5031), (Factory)((c, a) => new CustomObjectAccess(c, a as Action<ICustomAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4943), (Factory)((c, a) => new CustomAccessor(c, a as Action<ICustomAccess>) as T));
        this.factoryMap.Add(typeof(ICustomSearcher).FullName, (Factory)((c, a) => new CustomObjectReader(c, a as Action<ICustomSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4971), (Factory)((c, a) => new CustomObjectReader(c, a as Action<ICustomSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4893), (Factory)((c, a) => new CustomSearcher(c, a as Action<ICustomSearcher>) as T));
        // Child custom objects follow the same split: CustomChildAccess and CustomChildReader by
        // type name, with CustomChildAccess2 and CustomChildSearcher only by key.
        this.factoryMap.Add(typeof(ICustomChildAccess).FullName, (Factory)((c, a) => new CustomChildAccess(c, a as Action<ICustomChildAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4923), (Factory)((c, a) => new CustomChildAccess(c, a as Action<ICustomChildAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4840), (Factory)((c, a) => new CustomChildAccess2(c, a as Action<ICustomChildAccess>) as T));
        this.factoryMap.Add(typeof(ICustomChildSearcher).FullName, (Factory)((c, a) => new CustomChildReader(c, a as Action<ICustomChildSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4753), (Factory)((c, a) => new CustomChildReader(c, a as Action<ICustomChildSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4672), (Factory)((c, a) => new CustomChildSearcher(c, a as Action<ICustomChildSearcher>) as T));
        // Email profiles have one class per interface, each listed under both its type name and
        // one string-table alias.
        this.factoryMap.Add(typeof(IEmailProfileAccess).FullName, (Factory)((c, a) => new EmailProfileAccess(c, a as Action<IEmailProfileAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4715), (Factory)((c, a) => new EmailProfileAccess(c, a as Action<IEmailProfileAccess>) as T));
        this.factoryMap.Add(typeof(IEmailProfileSearcher).FullName, (Factory)((c, a) => new EmailProfileSearcher(c, a as Action<IEmailProfileSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4637), (Factory)((c, a) => new EmailProfileSearcher(c, a as Action<IEmailProfileSearcher>) as T));
        // IUserSearcher resolves by type name to UserAccess2, not to UserSearcher. UserSearcher
        // can be reached only with its own string-table key.
        this.factoryMap.Add(typeof(IUserSearcher).FullName, (Factory)((c, a) => new UserAccess2(c, a as Action<IUserSearcher>) as T));
        this.factoryMap.Add(typeof(IUserAccess).FullName, (Factory)((c, a) => new UserAccessor(c, a as Action<IUserAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4545), (Factory)((c, a) => new UserAccess2(c, a as Action<IUserSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(16711), (Factory)((c, a) => new UserSearcher(c, a as Action<IUserSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4589), (Factory)((c, a) => new UserAccessor(c, a as Action<IUserAccess>) as T));
        // IFolderAccess resolves by type name to UdfSetupFolderAccess. FolderAccess and
        // FolderSearcher are registered only under string-table keys.
        this.factoryMap.Add(typeof(IFolderSearcher).FullName, (Factory)((c, a) => new FolderSearcher2(c, a as Action<IFolderSearcher>) as T));
        this.factoryMap.Add(typeof(IFolderAccess).FullName, (Factory)((c, a) => new UdfSetupFolderAccess(c, a as Action<IFolderAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4495), (Factory)((c, a) => new FolderSearcher2(c, a as Action<IFolderSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4533), (Factory)((c, a) => new FolderSearcher(c, a as Action<IFolderSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4447), (Factory)((c, a) => new UdfSetupFolderAccess(c, a as Action<IFolderAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4475), (Factory)((c, a) => new FolderAccess(c, a as Action<IFolderAccess>) as T));
        // Appointment search and access each map to a single class, reachable both by interface
        // name and by alias.
        this.factoryMap.Add(typeof(IAppointmentSearcher).FullName, (Factory)((c, a) => new AppointmentSearcher(c, a as Action<IAppointmentSearcher>) as T));
        this.factoryMap.Add(typeof(IAppointmentAccess).FullName, (Factory)((c, a) => new AppointmentAccess(c, a as Action<IAppointmentAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4387), (Factory)((c, a) => new AppointmentSearcher(c, a as Action<IAppointmentSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4299), (Factory)((c, a) => new AppointmentAccess(c, a as Action<IAppointmentAccess>) as T));
        // IOpportunitySearcher resolves to OpportunitySearch and IOpportunityAccess to
        // OpportunityAccess4. OpportunityReader, SqlOpportunityReader and OpportunityAccess2 exist
        // only under string-table keys. All three searcher variants accept the callback as
        // Action<IOpportunitySearcher>.
        this.factoryMap.Add(typeof(IOpportunitySearcher).FullName, (Factory)((c, a) => new OpportunitySearch(c, a as Action<IOpportunitySearcher>) as T));
        this.factoryMap.Add(typeof(IOpportunityAccess).FullName, (Factory)((c, a) => new OpportunityAccess4(c, a as Action<IOpportunityAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4338), (Factory)((c, a) => new OpportunityReader(c, a as Action<IOpportunitySearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4256), (Factory)((c, a) => new OpportunitySearch(c, a as Action<IOpportunitySearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4171), (Factory)((c, a) => new SqlOpportunityReader(c, a as Action<IOpportunitySearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4218), (Factory)((c, a) => new OpportunityAccess4(c, a as Action<IOpportunityAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4131), (Factory)((c, a) => new OpportunityAccess2(c, a as Action<IOpportunityAccess>) as T));
        // The campaign and campaign-subscriber entries, and the sales-stage entry below, are one
        // class per interface, each with a type-name key and one alias.
        this.factoryMap.Add(typeof(ICampaignSearcher).FullName, (Factory)((c, a) => new CampaignSearchReader(c, a as Action<ICampaignSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(6096), (Factory)((c, a) => new CampaignSearchReader(c, a as Action<ICampaignSearcher>) as T));
        this.factoryMap.Add(typeof(ICampaignAccess).FullName, (Factory)((c, a) => new CampaignAccess(c, a as Action<ICampaignAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(6020), (Factory)((c, a) => new CampaignAccess(c, a as Action<ICampaignAccess>) as T));
        this.factoryMap.Add(typeof(ICampaignSubscriberSearcher).FullName, (Factory)((c, a) => new CampaignSubscriberSearch(c, a as Action<ICampaignSubscriberSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(6062), (Factory)((c, a) => new CampaignSubscriberSearch(c, a as Action<ICampaignSubscriberSearcher>) as T));
        this.factoryMap.Add(typeof(ICampaignSubscriberAccess).FullName, (Factory)((c, a) => new CampaignSubscriberAccess(c, a as Action<ICampaignSubscriberAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5988), (Factory)((c, a) => new CampaignSubscriberAccess(c, a as Action<ICampaignSubscriberAccess>) as T));
        this.factoryMap.Add(typeof(ISalesStageSetupSearcher).FullName, (Factory)((c, a) => new SalesStageSetupSearcher(c, a as Action<ISalesStageSetupSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5904), (Factory)((c, a) => new SalesStageSetupSearcher(c, a as Action<ISalesStageSetupSearcher>) as T));
        // Cases have two extra searchers and one extra access class. CaseSearch2, CaseSearch and
        // CaseAccess2 are key-only, while the interface names give CaseSearcher and CaseAccess.
        this.factoryMap.Add(typeof(ICaseSearcher).FullName, (Factory)((c, a) => new CaseSearcher(c, a as Action<ICaseSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5827), (Factory)((c, a) => new CaseSearcher(c, a as Action<ICaseSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5871), (Factory)((c, a) => new CaseSearch2(c, a as Action<ICaseSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5783), (Factory)((c, a) => new CaseAccess2(c, a as Action<ICaseAccess>) as T));
        this.factoryMap.Add(typeof(ICaseAccess).FullName, (Factory)((c, a) => new CaseAccess(c, a as Action<ICaseAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5821), (Factory)((c, a) => new CaseAccess(c, a as Action<ICaseAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5727), (Factory)((c, a) => new CaseSearch(c, a as Action<ICaseSearcher>) as T));
        // From here the pattern is mostly one class per interface, registered twice so the same
        // object type comes back whether Resolve is called with or without a key.
        this.factoryMap.Add(typeof(ISearchCatalogAccess).FullName, (Factory)((c, a) => new SearchCatalogAccess(c, a as Action<ISearchCatalogAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5638), (Factory)((c, a) => new SearchCatalogAccess(c, a as Action<ISearchCatalogAccess>) as T));
        this.factoryMap.Add(typeof(ISearchCatalogSearcher).FullName, (Factory)((c, a) => new SearchCatalogSearcher(c, a as Action<ISearchCatalogSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5685), (Factory)((c, a) => new SearchCatalogSearcher(c, a as Action<ISearchCatalogSearcher>) as T));
        this.factoryMap.Add(typeof(IFreeTimeSearcher).FullName, (Factory)((c, a) => new FreeTimeSearcher(c, a as Action<IFreeTimeSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5606), (Factory)((c, a) => new FreeTimeSearcher(c, a as Action<IFreeTimeSearcher>) as T));
        this.factoryMap.Add(typeof(IEventSearcher).FullName, (Factory)((c, a) => new EventSearcher(c, a as Action<IEventSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5514), (Factory)((c, a) => new EventSearcher(c, a as Action<IEventSearcher>) as T));
        this.factoryMap.Add(typeof(INotificationSetupSearcher).FullName, (Factory)((c, a) => new NotificationSetupSearcher(c, a as Action<INotificationSetupSearcher>) as T));
        this.factoryMap.Add(typeof(INotificationSetupAccess).FullName, (Factory)((c, a) => new NotificationSetupStore(c, a as Action<INotificationSetupAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5555), (Factory)((c, a) => new NotificationSetupSearcher(c, a as Action<INotificationSetupSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5480), (Factory)((c, a) => new NotificationSetupStore(c, a as Action<INotificationSetupAccess>) as T));
        this.factoryMap.Add(typeof(INotificationMessageSearcher).FullName, (Factory)((c, a) => new NotificationMessageSearcher(c, a as Action<INotificationMessageSearcher>) as T));
        this.factoryMap.Add(typeof(INotificationMessageAccess).FullName, (Factory)((c, a) => new NotificationMessageAccess(c, a as Action<INotificationMessageAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5403), (Factory)((c, a) => new NotificationMessageSearcher(c, a as Action<INotificationMessageSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5330), (Factory)((c, a) => new NotificationMessageAccess(c, a as Action<INotificationMessageAccess>) as T));
        this.factoryMap.Add(typeof(IConfigurationSettingSearcher).FullName, (Factory)((c, a) => new ConfigurationSettingReader(c, a as Action<IConfigurationSettingSearcher>) as T));
        this.factoryMap.Add(typeof(IConfigurationSettingAccess).FullName, (Factory)((c, a) => new ConfigurationSettingWriter(c, a as Action<IConfigurationSettingAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5263), (Factory)((c, a) => new ConfigurationSettingReader(c, a as Action<IConfigurationSettingSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5191), (Factory)((c, a) => new ConfigurationSettingWriter(c, a as Action<IConfigurationSettingAccess>) as T));
        this.factoryMap.Add(typeof(IProductSetupSearcher).FullName, (Factory)((c, a) => new ProductSetupSearcher(c, a as Action<IProductSetupSearcher>) as T));
        this.factoryMap.Add(typeof(IProductSetupAccess).FullName, (Factory)((c, a) => new ProductSetupAccess(c, a as Action<IProductSetupAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5245), (Factory)((c, a) => new ProductSetupSearcher(c, a as Action<IProductSetupSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(5165), (Factory)((c, a) => new ProductSetupAccess(c, a as Action<IProductSetupAccess>) as T));
        this.factoryMap.Add(typeof(IProductSearcher).FullName, (Factory)((c, a) => new ProductSearcher(c, a as Action<IProductSearcher>) as T));
        this.factoryMap.Add(typeof(IProductAccess).FullName, (Factory)((c, a) => new ProductAccess(c, a as Action<IProductAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3027), (Factory)((c, a) => new ProductSearcher(c, a as Action<IProductSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2950), (Factory)((c, a) => new ProductAccess(c, a as Action<IProductAccess>) as T));
        // Currency access is served by CurrencyAccess2; no separate currency searcher is
        // registered here.
        this.factoryMap.Add(typeof(ICurrencyAccess).FullName, (Factory)((c, a) => new CurrencyAccess2(c, a as Action<ICurrencyAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(16973), (Factory)((c, a) => new CurrencyAccess2(c, a as Action<ICurrencyAccess>) as T));
        this.factoryMap.Add(typeof(IImportSearcher).FullName, (Factory)((c, a) => new ImportSearcher(c, a as Action<IImportSearcher>) as T));
        this.factoryMap.Add(typeof(IImportAccess).FullName, (Factory)((c, a) => new ImportAccess(c, a as Action<IImportAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2991), (Factory)((c, a) => new ImportSearcher(c, a as Action<IImportSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2897), (Factory)((c, a) => new ImportAccess(c, a as Action<IImportAccess>) as T));
        this.factoryMap.Add(typeof(IImportTemplateSearcher).FullName, (Factory)((c, a) => new ImportTemplateSearcher(c, a as Action<IImportTemplateSearcher>) as T));
        this.factoryMap.Add(typeof(IImportTemplateAccess).FullName, (Factory)((c, a) => new ImportTemplateAccess(c, a as Action<IImportTemplateAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2937), (Factory)((c, a) => new ImportTemplateSearcher(c, a as Action<IImportTemplateSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2859), (Factory)((c, a) => new ImportTemplateAccess(c, a as Action<IImportTemplateAccess>) as T));
        this.factoryMap.Add(typeof(IEmailMessageSearcher).FullName, (Factory)((c, a) => new EmailMessageSearcher(c, a as Action<IEmailMessageSearcher>) as T));
        this.factoryMap.Add(typeof(IEmailMessageAccess).FullName, (Factory)((c, a) => new EmailMessageAccess(c, a as Action<IEmailMessageAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2779), (Factory)((c, a) => new EmailMessageSearcher(c, a as Action<IEmailMessageSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2699), (Factory)((c, a) => new EmailMessageAccess(c, a as Action<IEmailMessageAccess>) as T));
        // Favorite lists mix the forms. IFavoriteListSearcher gives FavoriteListSearcher and
        // IFavoriteListAccess gives FavoriteListWriter. FavoriteListReader and FavoriteListAccess2
        // are reachable only by their string-table keys.
        this.factoryMap.Add(StringTableLoader.GetString(2745), (Factory)((c, a) => new FavoriteListReader(c, a as Action<IFavoriteListSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2665), (Factory)((c, a) => new FavoriteListSearcher(c, a as Action<IFavoriteListSearcher>) as T));
        this.factoryMap.Add(typeof(IFavoriteListSearcher).FullName, (Factory)((c, a) => new FavoriteListSearcher(c, a as Action<IFavoriteListSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2589), (Factory)((c, a) => new FavoriteListAccess2(c, a as Action<IFavoriteListAccess>) as T));
        this.factoryMap.Add(typeof(IFavoriteListAccess).FullName, (Factory)((c, a) => new FavoriteListWriter(c, a as Action<IFavoriteListAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2499), (Factory)((c, a) => new FavoriteListWriter(c, a as Action<IFavoriteListAccess>) as T));
        this.factoryMap.Add(typeof(ISecGroupSearcher).FullName, (Factory)((c, a) => new SecGroupSearcher(c, a as Action<ISecGroupSearcher>) as T));
        this.factoryMap.Add(typeof(ISecGroupAccess).FullName, (Factory)((c, a) => new SecGroupAccess(c, a as Action<ISecGroupAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(16775), (Factory)((c, a) => new SecGroupSearcher(c, a as Action<ISecGroupSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2549), (Factory)((c, a) => new SecGroupAccess(c, a as Action<ISecGroupAccess>) as T));
        // ISalesTeamSearcher resolves to SalesTeamReader2, and no sales-team access interface is
        // registered.
        this.factoryMap.Add(typeof(ISalesTeamSearcher).FullName, (Factory)((c, a) => new SalesTeamReader2(c, a as Action<ISalesTeamSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2463), (Factory)((c, a) => new SalesTeamReader2(c, a as Action<ISalesTeamSearcher>) as T));
        // SAML2 configuration search and access each resolve to one class under both key forms.
        this.factoryMap.Add(typeof(ISAML2ConfigSearcher).FullName, (Factory)((c, a) => new SamlConfigSearcher(c, a as Action<ISAML2ConfigSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2380), (Factory)((c, a) => new SamlConfigSearcher(c, a as Action<ISAML2ConfigSearcher>) as T));
        this.factoryMap.Add(typeof(ISAML2ConfigAccess).FullName, (Factory)((c, a) => new SamlConfigAccess(c, a as Action<ISAML2ConfigAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2419), (Factory)((c, a) => new SamlConfigAccess(c, a as Action<ISAML2ConfigAccess>) as T));
        this.factoryMap.Add(typeof(IColumnSetupSearcher).FullName, (Factory)((c, a) => new ColumnSetupReader(c, a as Action<IColumnSetupSearcher>) as T));
        this.factoryMap.Add(typeof(IColumnSetupAccess).FullName, (Factory)((c, a) => new ColumnSetupAccess(c, a as Action<IColumnSetupAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2336), (Factory)((c, a) => new ColumnSetupReader(c, a as Action<IColumnSetupSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2263), (Factory)((c, a) => new ColumnSetupAccess(c, a as Action<IColumnSetupAccess>) as T));
        this.factoryMap.Add(typeof(IKeyFieldListSearcher).FullName, (Factory)((c, a) => new KeyFieldListSearcher(c, a as Action<IKeyFieldListSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2180), (Factory)((c, a) => new KeyFieldListSearcher(c, a as Action<IKeyFieldListSearcher>) as T));
        this.factoryMap.Add(typeof(IKeyFieldDefinitionSearcher).FullName, (Factory)((c, a) => new KeyFieldDefinitionSearcher(c, a as Action<IKeyFieldDefinitionSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2216), (Factory)((c, a) => new KeyFieldDefinitionSearcher(c, a as Action<IKeyFieldDefinitionSearcher>) as T));
        this.factoryMap.Add(typeof(IWidgetLayoutSearcher).FullName, (Factory)((c, a) => new WidgetLayoutSearcher(c, a as Action<IWidgetLayoutSearcher>) as T));
        this.factoryMap.Add(typeof(IWidgetLayoutAccess).FullName, (Factory)((c, a) => new WidgetLayoutAccess(c, a as Action<IWidgetLayoutAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2150), (Factory)((c, a) => new WidgetLayoutSearcher(c, a as Action<IWidgetLayoutSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(2070), (Factory)((c, a) => new WidgetLayoutAccess(c, a as Action<IWidgetLayoutAccess>) as T));
        this.factoryMap.Add(typeof(IWidgetConfigSearcher).FullName, (Factory)((c, a) => new WidgetConfigSearcher(c, a as Action<IWidgetConfigSearcher>) as T));
        this.factoryMap.Add(typeof(IWidgetConfigAccess).FullName, (Factory)((c, a) => new WidgetConfigAccess(c, a as Action<IWidgetConfigAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4036), (Factory)((c, a) => new WidgetConfigSearcher(c, a as Action<IWidgetConfigSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(4084), (Factory)((c, a) => new WidgetConfigAccess(c, a as Action<IWidgetConfigAccess>) as T));
        this.factoryMap.Add(typeof(IRecentEntrySearcher).FullName, (Factory)((c, a) => new RecentEntrySearcher(c, a as Action<IRecentEntrySearcher>) as T));
        this.factoryMap.Add(typeof(IRecentEntryAccess).FullName, (Factory)((c, a) => new RecentEntryAccess(c, a as Action<IRecentEntryAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3994), (Factory)((c, a) => new RecentEntrySearcher(c, a as Action<IRecentEntrySearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3913), (Factory)((c, a) => new RecentEntryAccess(c, a as Action<IRecentEntryAccess>) as T));
        // ILeadSearcher resolves by type name to LeadSearcher2. LeadSearcher has only a
        // string-table key, and another alias also leads to LeadSearcher2.
        this.factoryMap.Add(typeof(ILeadSearcher).FullName, (Factory)((c, a) => new LeadSearcher2(c, a as Action<ILeadSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3966), (Factory)((c, a) => new LeadSearcher(c, a as Action<ILeadSearcher>) as T));
        this.factoryMap.Add(typeof(ILeadAccess).FullName, (Factory)((c, a) => new LeadAccess(c, a as Action<ILeadAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3877), (Factory)((c, a) => new LeadSearcher2(c, a as Action<ILeadSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3789), (Factory)((c, a) => new LeadAccess(c, a as Action<ILeadAccess>) as T));
        this.factoryMap.Add(typeof(IAttachmentAccess).FullName, (Factory)((c, a) => new AttachmentAccess(c, a as Action<IAttachmentAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3819), (Factory)((c, a) => new AttachmentAccess(c, a as Action<IAttachmentAccess>) as T));
        this.factoryMap.Add(typeof(IRelatedEntrySearcher).FullName, (Factory)((c, a) => new RelatedEntrySearcher(c, a as Action<IRelatedEntrySearcher>) as T));
        this.factoryMap.Add(typeof(IRelatedEntryAccess).FullName, (Factory)((c, a) => new RelatedEntryAccess(c, a as Action<IRelatedEntryAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3743), (Factory)((c, a) => new RelatedEntrySearcher(c, a as Action<IRelatedEntrySearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3663), (Factory)((c, a) => new RelatedEntryAccess(c, a as Action<IRelatedEntryAccess>) as T));
        this.factoryMap.Add(typeof(IProcessSetupSearcher).FullName, (Factory)((c, a) => new ProcessSetupSearcher(c, a as Action<IProcessSetupSearcher>) as T));
        this.factoryMap.Add(typeof(IProcessSetupAccess).FullName, (Factory)((c, a) => new ProcessSetupAccess(c, a as Action<IProcessSetupAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3709), (Factory)((c, a) => new ProcessSetupSearcher(c, a as Action<IProcessSetupSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3629), (Factory)((c, a) => new ProcessSetupAccess(c, a as Action<IProcessSetupAccess>) as T));
        this.factoryMap.Add(typeof(IProcessStageSetupSearcher).FullName, (Factory)((c, a) => new ProcessStageSetupSearcher(c, a as Action<IProcessStageSetupSearcher>) as T));
        this.factoryMap.Add(typeof(IProcessStageSetupAccess).FullName, (Factory)((c, a) => new ProcessStageSetupAccess(c, a as Action<IProcessStageSetupAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3539), (Factory)((c, a) => new ProcessStageSetupSearcher(c, a as Action<IProcessStageSetupSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3464), (Factory)((c, a) => new ProcessStageSetupAccess(c, a as Action<IProcessStageSetupAccess>) as T));
        this.factoryMap.Add(typeof(IProcessStageSearcher).FullName, (Factory)((c, a) => new ProcessStageSearcher(c, a as Action<IProcessStageSearcher>) as T));
        this.factoryMap.Add(typeof(IProcessStageAccess).FullName, (Factory)((c, a) => new ProcessStageAccess(c, a as Action<IProcessStageAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3515), (Factory)((c, a) => new ProcessStageSearcher(c, a as Action<IProcessStageSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3435), (Factory)((c, a) => new ProcessStageAccess(c, a as Action<IProcessStageAccess>) as T));
        // IFieldMappingAccess is served by SqlFieldMappingAccess under both key forms.
        this.factoryMap.Add(typeof(IFieldMappingAccess).FullName, (Factory)((c, a) => new SqlFieldMappingAccess(c, a as Action<IFieldMappingAccess>) as T));
        this.factoryMap.Add(typeof(IFieldMappingSearcher).FullName, (Factory)((c, a) => new FieldMappingSearcher(c, a as Action<IFieldMappingSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3353), (Factory)((c, a) => new SqlFieldMappingAccess(c, a as Action<IFieldMappingAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3279), (Factory)((c, a) => new FieldMappingSearcher(c, a as Action<IFieldMappingSearcher>) as T));
        this.factoryMap.Add(typeof(IPayloadAccess).FullName, (Factory)((c, a) => new PayloadAccess(c, a as Action<IPayloadAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3327), (Factory)((c, a) => new PayloadAccess(c, a as Action<IPayloadAccess>) as T));
        this.factoryMap.Add(typeof(ICalendarLegendAccess).FullName, (Factory)((c, a) => new CalendarLegendWriter(c, a as Action<ICalendarLegendAccess>) as T));
        this.factoryMap.Add(typeof(ICalendarLegendSearcher).FullName, (Factory)((c, a) => new CalendarLegendSearcher(c, a as Action<ICalendarLegendSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3232), (Factory)((c, a) => new CalendarLegendWriter(c, a as Action<ICalendarLegendAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3156), (Factory)((c, a) => new CalendarLegendSearcher(c, a as Action<ICalendarLegendSearcher>) as T));
        this.factoryMap.Add(typeof(IActivityVisibilitySearcher).FullName, (Factory)((c, a) => new ActivityVisibilitySearcher(c, a as Action<IActivityVisibilitySearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3194), (Factory)((c, a) => new ActivityVisibilitySearcher(c, a as Action<IActivityVisibilitySearcher>) as T));
        this.factoryMap.Add(typeof(IInteractionSearcher).FullName, (Factory)((c, a) => new InteractionReader(c, a as Action<IInteractionSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(3120), (Factory)((c, a) => new InteractionReader(c, a as Action<IInteractionSearcher>) as T));
        this.factoryMap.Add(typeof(IPhoneLogAccess).FullName, (Factory)((c, a) => new PhoneLogAccess(c, a as Action<IPhoneLogAccess>) as T));
        this.factoryMap.Add(typeof(IPhoneLogSearcher).FullName, (Factory)((c, a) => new PhoneLogSearcher(c, a as Action<IPhoneLogSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(999), (Factory)((c, a) => new PhoneLogSearcher(c, a as Action<IPhoneLogSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(907), (Factory)((c, a) => new PhoneLogAccess(c, a as Action<IPhoneLogAccess>) as T));
        // FieldOptionAccess is built from the context alone; the callback argument is not passed
        // to it under either key.
        this.factoryMap.Add(typeof(IFieldOptionAccess).FullName, (Factory)((c, a) => new FieldOptionAccess(c) as T));
        this.factoryMap.Add(StringTableLoader.GetString(957), (Factory)((c, a) => new FieldOptionAccess(c) as T));
        this.factoryMap.Add(typeof(IUdfItemDefinitionSearcher).FullName, (Factory)((c, a) => new UdfItemReader(c, a as Action<IUdfItemDefinitionSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(866), (Factory)((c, a) => new UdfItemReader(c, a as Action<IUdfItemDefinitionSearcher>) as T));
        this.factoryMap.Add(typeof(IAddOnDetailSearcher).FullName, (Factory)((c, a) => new AddOnDetailSearcher(c, a as Action<IAddOnDetailSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(799), (Factory)((c, a) => new AddOnDetailSearcher(c, a as Action<IAddOnDetailSearcher>) as T));
        // The final pair registers currency exchange search and access. Any further interface must
        // be added here with a unique key before Resolve can find it.
        this.factoryMap.Add(typeof(ICurrencyExchangeSearcher).FullName, (Factory)((c, a) => new CurrencyExchangeSearch(c, a as Action<ICurrencyExchangeSearcher>) as T));
        this.factoryMap.Add(typeof(ICurrencyExchangeAccess).FullName, (Factory)((c, a) => new CurrencyExchangeAccess(c, a as Action<ICurrencyExchangeAccess>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(718), (Factory)((c, a) => new CurrencyExchangeSearch(c, a as Action<ICurrencyExchangeSearcher>) as T));
        this.factoryMap.Add(StringTableLoader.GetString(762), (Factory)((c, a) => new CurrencyExchangeAccess(c, a as Action<ICurrencyExchangeAccess>) as T));
    }

    /// <summary>
    /// Returns a newly built T for context c. With key left null, the lookup key is
    /// typeof(T).FullName. For example, AccessRegistry&lt;ITaskSearcher&gt;.Resolve(ctx) finds the
    /// ITaskSearcher entry and returns a new TaskSearcher2. Passing the string-table key from the
    /// TaskSearcher line instead returns a TaskSearcher. An explicit key bypasses T for lookup, so
    /// the built object may not implement T, and then the result is null.
    /// </summary>
    public T Resolve(AccessContext c, Action<T> a = null, string key = null)
    {
        // Stays null if no lookup succeeds; it is only invoked when found is true.
        Factory creator = null;
        // An explicit key wins over the type name even when T is also registered, so a caller can
        // choose an alternative implementation for the same interface.
        bool found = key == null
            ? this.factoryMap.TryGetValue(typeof(T).FullName, out creator)
            : this.factoryMap.TryGetValue(key, out creator);
        // The callback a is handed to the factory unchanged; each factory decides how to convert
        // it for its constructor.
        if (found)
            return creator(c, a);
        // Reached only on a miss. The builder starts with room for 1024 characters and grows if
        // the key list is longer.
        StringBuilder stringBuilder = new StringBuilder(1024);
        // Each registered key is formatted through a string-table pattern and appended, so the
        // error text shows every key a caller could have used.
        foreach (string str in this.factoryMap.Keys)
            stringBuilder.AppendFormat(StringTableLoader.GetString(692), (object)str);
        // The message reports the explicit key when one was given, and the type name otherwise, so
        // it always shows the value that was actually looked up.
        if (key != null)
            throw new MxException(string.Format(StringTableLoader.GetString(700), (object)key, (object)stringBuilder.ToString()));
        throw new MxException(string.Format(StringTableLoader.GetString(607), (object)typeof(T).FullName, (object)stringBuilder.ToString()));
    }

    /// <summary>
    /// Signature every registered lambda matches: a context plus an optional callback typed on the
    /// registry's T, returning T. It is nested and protected, so only this class and derived
    /// registries can build or invoke factories.
    /// </summary>
    protected delegate T Factory(AccessContext context, Action<T> action = null);
}
