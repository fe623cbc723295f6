/*
 * Declares the data-access contracts for the model layer: access interfaces that read, create,
 * update and delete one object at a time, searchers whose Read returns only a bool and which are
 * themselves enumerable, and field-option handlers that list the values a field may take.
 * IFieldOptionAccess inherits every IFieldOption…Handler declared here and adds its own reads, so
 * one disposable object answers all option lookups. Most calls take a schema, an IScope and either
 * a FieldOption, a Clause or a ReadOption. Errors surface as bool or ErrorCode results and, on
 * many types, a LastErrorCode property. UDF definition records can be cached through
 * IUdfDefinitionCache<T>, whose constraint ties the record type to IUdfDefinitionRecordCache.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using Valraria.Model.Query;
using Valraria.Model;
using Valraria.Extensions;
using Valraria.Data;
using Valraria.Model.Security;

namespace Valraria.Model.Access
{
    /// <summary>
    /// Three inherited members share the name Read, so on this combined type the compiler picks the
    /// handler from the schema argument: IntegerSchema reaches the integer handler, StringSchema
    /// the string handler, and StringItemSchema2 (which also needs an IScope) the item handler.
    /// </summary>
    public interface IFieldOptionAccess : IAccess, IDisposable,
        IFieldOptionStringHandler,
        IFieldOptionIntegerHandler,
        IFieldOptionStringItem2Handler,
        IFieldOptionTerritoryHandler,
        IFieldOptionProcessHandler,
        IFieldOptionSalesProcessHandler,
        IFieldOptionLocationHandler,
        IFieldOptionResourceHandler,
        IFieldOptionApptUserHandler,
        IFieldOptionCalendarLegendLocationHandler,
        IFieldOptionCalendarLegendUserHandler,
        IFieldOptionUdfOptionHandler,
        IFieldOptionStringEnumOptionHandler,
        IFieldOptionUdfItemOptionHandler,
        IFieldOptionCurrecnyCodeHandler,
        IFieldOptionCurrencyISOCodeHandler
        {
            /// <summary>
            /// The reads declared on this interface all return sequences, so error state is kept
            /// here on the instance instead of in those return values.
            /// </summary>
            ErrorCode LastErrorCode { get; }

            /// <summary>
            /// Like ReadSalesTeam, ReadTerritory and the process reads, this takes a Clause q
            /// besides scope and options, unlike the appointment-user, location and resource reads,
            /// which have no Clause.
            /// </summary>
            IEnumerable<IAbEntryObject> ReadAbEntry(AbEntrySchema schema, IScope scope, Clause q, FieldOption options);

            IEnumerable<ISalesTeamObject> ReadSalesTeam(SalesTeamSchema schema, IScope scope, Clause q, FieldOption options);

            /// <summary>
            /// Takes the object being edited (IObject o) as well as the scope, so the statuses
            /// offered can vary with that object.
            /// </summary>
            IEnumerable<LeadStatus> ReadStatusFieldOptions(LeadStatusSchema schema, IObject o, IScope scope, FieldOption options);

            /// <summary>
            /// Two overloads: this one takes the reason schema and an int status and yields
            /// ILongValue items; the parameterless one returns raw Tuple&lt;long, string, int&gt;
            /// rows and takes no status.
            /// </summary>
            IEnumerable<ILongValue> ReadReasons(OpportunitySchema.ReasonSchema schema, int status);

            IEnumerable<Tuple<long, string, int>> ReadReasons();

            /// <summary>
            /// These four reads take no arguments and return plain strings, so no schema, scope or
            /// FieldOption shapes their result.
            /// </summary>
            IEnumerable<string> ReadSchemaAppliesTo();

            IEnumerable<string> ReadFolderAppliesTo();

            IEnumerable<string> ReadSAMLSigningAlgorithms();
            
            IEnumerable<string> ReadSAMLHTTPBindingType();

            /// <summary>
            /// Has the same parameter list as the inherited IFieldOptionIntegerHandler.Read; the
            /// distinct name keeps it apart from that member on this interface.
            /// </summary>
            IEnumerable<IIntegerValue> ReadNoteTypeFieldOptions(IntegerSchema schema, IObject o, FieldOption options);

            IEnumerable<UidKey> ReadUidKeyOption(MxFieldSchema schema, IObject o, IScope scope, FieldOption options);

            /// <summary>
            /// Takes a concrete Dictionary keyed by int; IUdfDefinitionAccess2.Update takes an
            /// IDictionary with the same type arguments, so one dictionary instance can be passed
            /// to either.
            /// </summary>
            bool Update(Dictionary<int, StringEnumField2> items, UdfDefinitionAccessOptions options);
        }

    public interface IFieldOptionApptUserHandler
    {
        IEnumerable<ApptUserObject> ReadApptUser(ApptUserSchema schema, IScope scope, FieldOption options);
    }

    public interface IFieldOptionCalendarLegendLocationHandler
    {
        IEnumerable<CalendarLegendLocation> ReadCalendarLegendLocation(CalendarLegendLocationSchema schema, IScope scope, FieldOption options);
    }

    public interface IFieldOptionCalendarLegendUserHandler
    {
        IEnumerable<CalendarLegendUser> ReadCalendarLegendUser(CalendarLegendUserSchema schema, IScope scope, FieldOption options);
    }

    public interface IFieldOptionCurrecnyCodeHandler
    {
        /// <summary>
        /// Takes a bool corporate flag; of the two ReadCurrencyISOCodes overloads, only the second
        /// takes the same flag.
        /// </summary>
        IEnumerable<IStringValue> ReadCurrencies(StringSchema fsch, bool corporate, FieldOption options);
    }

    public interface IFieldOptionCurrencyISOCodeHandler
    {
        IEnumerable<CurrencyISOCode> ReadCurrencyISOCodes(CurrencyISOCodeSchema fsch, FieldOption options);

        IEnumerable<CurrencyISOCode> ReadCurrencyISOCodes(CurrencyISOCodeSchema fsch, bool corporate, FieldOption options);
    }

    public interface IFieldOptionIntegerHandler
    {
        /// <summary>
        /// On IFieldOptionAccess this is the Read overload chosen when an IntegerSchema is passed.
        /// </summary>
        IEnumerable<IIntegerValue> Read(IntegerSchema schema, IObject obj, FieldOption options);

        /// <summary>The opportunity status values offered for an integer field, the zero member left out.</summary>
        IEnumerable<IIntegerValue> Select(MxFieldSchema schema);
    }

    public interface IFieldOptionLocationHandler
    {
        IEnumerable<LocationObject> ReadLocation(LocationSchema schema, IScope scope, FieldOption options);
    }

    public interface IFieldOptionProcessHandler
    {
        IEnumerable<IProcessSetupObject> ReadProcess(ProcessSetupSchema schema, IScope scope, Clause q, FieldOption options);

        /// <summary>
        /// Needs a ProcessSetupKey, placed first, in addition to the schema, scope, clause and
        /// options that ReadProcess takes.
        /// </summary>
        IEnumerable<IProcessStageSetupObject> ReadProcessStage(ProcessSetupKey key, ProcessStageSetupSchema schema, IScope scope, Clause q, FieldOption options);
    }

    public interface IFieldOptionResourceHandler
    {
        IEnumerable<ResourceObject> ReadResource(ResourceSchema schema, IScope scope, FieldOption options);
    }

    public interface IFieldOptionSalesProcessHandler
    {
        /// <summary>
        /// ReadSalesProcessSetup takes neither FieldOption nor IObject, while ReadSalesStageSetup
        /// takes both, so stage options can vary with the object being edited.
        /// </summary>
        IEnumerable<ISalesProcessSetupObject> ReadSalesProcessSetup(SalesProcessSetupSchema fsch, IScope scope);

        IEnumerable<ISalesStageSetupObject> ReadSalesStageSetup(SalesStageSetupSchema schema, IScope scope, IObject obj, FieldOption options);
    }

    public interface IFieldOptionStringEnumOptionHandler
    {
        /// <summary>
        /// Keyed only by an int typeId and a scope, with no schema or FieldOption, as is
        /// ReadUdfOptions.
        /// </summary>
        IEnumerable<IStringEnumOption> ReadStringEnumOptions(int typeId, IScope scope);
    }

    public interface IFieldOptionStringHandler
    {
        IEnumerable<IStringValue> Read(StringSchema schema, IObject obj, FieldOption options);

        /// <summary>
        /// RetrieveStrings replaces the IObject of Read with an int typeId, so it needs no object
        /// instance.
        /// </summary>
        IEnumerable<IStringValue> RetrieveStrings(StringSchema schema, int typeId, FieldOption options);
    }

    public interface IFieldOptionStringItem2Handler
    {
        /// <summary>
        /// The only one of the three Read overloads on IFieldOptionAccess that also takes an
        /// IScope.
        /// </summary>
        IEnumerable<IStringItem2> Read(StringItemSchema2 schema, IObject obj, IScope scope, FieldOption options);
    }

    public interface IFieldOptionTerritoryHandler
    {
        IEnumerable<ITerritoryObject> ReadTerritory(TerritorySchema schema, IScope scope, Clause q, FieldOption options);
    }

    public interface IFieldOptionUdfItemOptionHandler
    {
        /// <summary>
        /// Takes only the schema and scope, without a FieldOption.
        /// </summary>
        IEnumerable<IUdfItem> ReadUdfItems(UdfItemSchema fsch, IScope scope);
    }

    public interface IFieldOptionUdfOptionHandler
    {
        IEnumerable<IUdfOption> ReadUdfOptions(int typeId, IScope scope);
    }

    public interface IImportAccess : IAccess, IDisposable
    {
        /// <summary>
        /// Create, Read, Update and Delete below take no ISecContext, so this setter is the only
        /// way this interface offers to supply one.
        /// </summary>
        void SetSecurity(ISecContext sctx);

        /// <summary>
        /// Read fills the object passed in and reports success as a bool; Create and Update take
        /// the same object and scope, while Delete takes the object alone.
        /// </summary>
        bool Read(IImportObject o, IScope scope, ImportKey key);

        bool Create(IImportObject o, IScope scope);

        bool Update(IImportObject o, IScope scope);

        void Delete(IImportObject o);
    }

    /// <summary>
    /// Read returns only a bool, so this interface offers no way to reach the matched imports other
    /// than enumerating the searcher itself; paging comes from ISearcher&lt;T&gt;.
    /// </summary>
    public interface IImportSearcher : ISearcher<IImportObject>, IAccess, IDisposable, IEnumerable<IImportObject>
    {
        /// <summary>
        /// Read's bool says only whether it succeeded; an ErrorCode is available here.
        /// </summary>
        ErrorCode LastErrorCode { get; }

        void SetSecurity(ISecContext sctx);

        bool Read(ImportSchema sch, IScope scope, Clause q, ReadOption option);
    }

    public interface IImportTemplateAccess : IAccess, IDisposable
    {
        void SetSecurity(ISecContext sctx);

        /// <summary>
        /// Same shape as IImportAccess, keyed by ImportTemplateKey.
        /// </summary>
        bool Read(IImportTemplateObject o, IScope scope, ImportTemplateKey key);

        bool Create(IImportTemplateObject o, IScope scope);

        bool Update(IImportTemplateObject o, IScope scope);

        void Delete(IImportTemplateObject o);
    }

    public interface IImportTemplateSearcher : ISearcher<IImportTemplateObject>, IAccess, IDisposable, IEnumerable<IImportTemplateObject>
    {
        ErrorCode LastErrorCode { get; }

        void SetSecurity(ISecContext sctx);

        bool Read(ImportTemplateSchema sch, IScope scope, Clause q, ReadOption option);
    }

    public interface IInteractionSearcher : ISearcher<IInteractionObject>, IAccess, IDisposable, IEnumerable<IInteractionObject>
    {
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// Unlike most searchers in this file, takes no SetSecurity call; scope and query go
        /// straight into Read.
        /// </summary>
        bool Read(InteractionSchema schema, IScope scope, Clause q, ReadOption options);
    }

    public interface IKeyFieldDefinitionSearcher : ISearcher<IKeyFieldDefinitionObject>, IAccess, IDisposable, IEnumerable<IKeyFieldDefinitionObject>
    {
        ErrorCode LastErrorCode { get; }

        void SetSecurity(ISecContext ctx);

        bool Read(KeyFieldDefinitionSchema sch, IScope scope, Clause q, ReadOption option);
    }

    public interface IKeyFieldListSearcher : ISearcher<IKeyFieldListObject>, IAccess, IDisposable, IEnumerable<IKeyFieldListObject>
    {
        ErrorCode LastErrorCode { get; }

        void SetSecurity(ISecContext ctx);

        bool Read(KeyFieldListSchema sch, IScope scope, Clause q, ReadOption option);
    }

    public interface ILeadAccess: IAccess, IDisposable
    {
        bool Read(ILeadObject o, IScope scope, LeadKey key);

        /// <summary>
        /// Create and Update take a LeadAccessOption, which Read and Delete do not.
        /// </summary>
        bool Create(ILeadObject o, IScope scope, LeadAccessOption option);

        bool Update(ILeadObject o, IScope scope, LeadAccessOption option);

        void Delete(ILeadObject o);

        /// <summary>
        /// Takes a sequence of strings and returns nothing, so any effect can show only in later
        /// calls on the same instance.
        /// </summary>
        void PreReadDynamicOptions(IEnumerable<string> options);
    }

    public interface ILeadSearcher : ISearcher<ILeadObject>, IAccess, IEnumerable<ILeadObject>, IDisposable
    {
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// Two Read overloads: one takes an int top that is 0 when omitted, the other a ReadOption;
        /// the note, opportunity, phone log, SAML2 config, task and territory searchers have the
        /// same pair, the last two naming it maxRecords.
        /// </summary>
        bool Read(LeadSchema sch, IScope scope, Clause q, int top = 0);

        bool Read(LeadSchema sch, IScope scope, Clause q, ReadOption option);
    }

    public interface IMetadataSearcher : ISearcher<IMetadataObject>, IAccess, IDisposable, IEnumerable<IMetadataObject>
    {
        ErrorCode LastErrorCode { get; }

        bool Read(MetadataSchema sch, IScope scope, Clause q, ReadOption options);
    }

    public interface INoteAccess : IAccess, IDisposable
    {
        void SetSecurity(ISecContext ctx);

        /// <summary>
        /// ReadById returns an INoteObject, while Read fills a caller's object and reports an
        /// ErrorCode rather than a bool.
        /// </summary>
        INoteObject ReadById(NoteSchema schema, IScope scope, NoteKey key);

        ErrorCode Read(INoteObject o, IScope scope, NoteKey key);

        /// <summary>
        /// Looks a note up by UidKey instead of NoteKey.
        /// </summary>
        INoteObject ReadDefault(NoteSchema sch, IScope spcope, UidKey uid);

        bool Create(INoteObject o, IScope scope);

        bool Update(INoteObject o, IScope scope);

        void Delete(INoteObject o);

        /// <summary>
        /// Returns nothing; takes a schema, a note object, a scope and a Clause.
        /// </summary>
        void Copy(NoteSchema schema, INoteObject o, IScope scope, Clause q);
    }

    public interface INoteSearcher : ISearcher<INoteObject>, IAccess, IDisposable, IEnumerable<INoteObject>
    {
        ErrorCode LastErrorCode { get; }

        void SetSecurity(ISecContext ctx);

        bool Read(NoteSchema schema, IScope scope, Clause q, int top = 0);

        bool Read(NoteSchema schema, IScope scope, Clause q, ReadOption options);
    }

    public interface INotificationMessageAccess : IAccess, IDisposable
    {
        void SetSecurity(ISecContext sctx);

        bool Read(INotificationMessageObject o, IScope scope, NotificationMessageKey key);

        bool Create(INotificationMessageObject o, IScope scope);

        bool Update(INotificationMessageObject o, IScope scope);

        void Delete(INotificationMessageObject o);

        /// <summary>
        /// Second Delete overload taking a Clause instead of an object; INotificationSetupAccess
        /// has the same pair.
        /// </summary>
        void Delete(Clause q);
    }

    public interface INotificationMessageSearcher : ISearcher<INotificationMessageObject>, IAccess, IDisposable, IEnumerable<INotificationMessageObject>
    {
        ErrorCode LastErrorCode { get; }

        bool Read(NotificationMessageSchema sch, IScope scope, Clause q, ReadOption option);
    }

    public interface INotificationSetupAccess : IAccess, IDisposable
    {
        void SetSecurity(ISecContext sctx);

        bool Read(INotificationSetupObject o, IScope scope, NotificationSetupKey key);

        bool Create(INotificationSetupObject o, IScope scope);

        bool Update(INotificationSetupObject o, IScope scope);

        void Delete(INotificationSetupObject o);

        void Delete(Clause q);
    }

    public interface INotificationSetupSearcher : ISearcher<INotificationSetupObject>, IAccess, IDisposable, IEnumerable<INotificationSetupObject>
    {
        ErrorCode LastErrorCode { get; }

        void SetSecurity(ISecContext sctx);

        bool Read(NotificationSetupSchema sch, IScope scope, Clause q, ReadOption option);
    }

    public interface IOpportunityAccess : IAccess, IDisposable
    {
        /// <summary>
        /// Create and Update each come with and without an IScope argument, all four taking
        /// OpportunityAccessOptions.
        /// </summary>
        bool Create(IOpportunityObject o, IScope scope, OpportunityAccessOptions opt);

        bool Create(IOpportunityObject o, OpportunityAccessOptions opt);

        bool Update(IOpportunityObject o, IScope scope, OpportunityAccessOptions opt);

        bool Update(IOpportunityObject o, OpportunityAccessOptions opt);

        void Delete(IOpportunityObject o);

        /// <summary>
        /// v is passed by ref, so the caller must hand in an assigned variable, and the
        /// implementation may replace the list that variable refers to as well as add to it.
        /// </summary>
        void Validate(IOpportunityObject o, ref List<ValidationFieldCheck> v);
    }

    public interface IOpportunitySearcher : ISearcher<IOpportunityObject>, IAccess, IDisposable, IEnumerable<IOpportunityObject>
    {
        ErrorCode LastErrorCode { get; }

        bool Read(OpportunitySchema sch, IScope scope, Clause q, int top = 0);

        bool Read(OpportunitySchema sch, IScope scope, Clause q, ReadOption options);

        void SetSecurity(ISecContext ctx);
    }

    public interface IPayloadAccess : IAccess, IDisposable
    {
        /// <summary>
        /// Only Update is offered here, with two bool flags CopyNotes and CopyDocuments.
        /// </summary>
        bool Update(IPayloadObject o, IScope scope, bool CopyNotes, bool CopyDocuments);
    }

    public interface IPhoneLogAccess : IAccess, IDisposable
    {
        bool Read(IPhoneLogObject o, IScope scope, PhoneLogKey key);

        bool Create(IPhoneLogObject o, IScope scope, PhoneLogAccessOptions option);

        bool Update(IPhoneLogObject o, IScope scope, PhoneLogAccessOptions option);

        void Delete(IPhoneLogObject o);
    }

    public interface IPhoneLogSearcher : ISearcher<IPhoneLogObject>, IAccess, IDisposable, IEnumerable<IPhoneLogObject>
    {
        ErrorCode LastErrorCode { get; }

        bool Read(PhoneLogSchema sch, IScope scope, Clause q, int top = 0);

        bool Read(PhoneLogSchema schema, IScope scope, Clause q, ReadOption options);
    }

    public interface IProcessSetupAccess : IAccess, IDisposable
    {
        bool Read(IProcessSetupObject o, IScope scope, ProcessSetupKey key);

        bool Create(IProcessSetupObject o, IScope scope);

        bool Update(IProcessSetupObject o, IScope scope);

        void Delete(IProcessSetupObject o);

        void SetSecurity(ISecContext ctx);
    }

    public interface IProcessSetupSearcher : ISearcher<IProcessSetupObject>, IAccess, IDisposable, IEnumerable<IProcessSetupObject>
    {
        ErrorCode LastErrorCode { get; }

        bool Read(ProcessSetupSchema sch, IScope scope, Clause q, ReadOption option);

        void SetSecurity(ISecContext ctx);
    }

    public interface IProcessStageAccess : IAccess, IDisposable
    {
        #region

        /// <summary>
        /// Scope comes before key in this Read, whereas IProcessStageSetupAccess.Read and
        /// IProductAccess.Read take the key first; the key types differ, so swapped arguments fail
        /// to compile.
        /// </summary>
        bool Read(IProcessStageObject o, IScope scope, ProcessStageKey key);

        bool Create(IProcessStageObject o, IScope scope);

        bool Update(IProcessStageObject o, IScope scope);

        void Delete(IProcessStageObject o);

        void SetSecurity(ISecContext ctx);

        #endregion
    }

    public interface IProcessStageSearcher : ISearcher<IProcessStageObject>, IAccess, IDisposable, IEnumerable<IProcessStageObject>
    {
        ErrorCode LastErrorCode { get; }

        bool Read(ProcessStageSchema sch, IScope scope, Clause q, ReadOption option);

        void SetSecurity(ISecContext ctx);
    }

    public interface IProcessStageSetupAccess : IAccess, IDisposable
    {
        #region

        /// <summary>
        /// Key precedes scope here, the reverse of IProcessStageAccess.Read.
        /// </summary>
        bool Read(IProcessStageSetupObject o, ProcessStageSetupKey key, IScope scope);

        bool Create(IProcessStageSetupObject o, IScope scope);

        bool Update(IProcessStageSetupObject o, IScope scope);

        void Delete(IProcessStageSetupObject o);

        void SetSecurity(ISecContext ctx);

        #endregion
    }

    public interface IProcessStageSetupSearcher : ISearcher<IProcessStageSetupObject>, IAccess, IDisposable, IEnumerable<IProcessStageSetupObject>
    {
        ErrorCode LastErrorCode { get; }

        bool Read(ProcessStageSetupSchema sch, IScope scope, Clause q, ReadOption option);

        void SetSecurity(ISecContext ctx);

    }

    public interface IProductAccess: IAccess, IDisposable
    {
        void SetSecurity(ISecContext sctx);

        bool Read(IProductObject o, ProductKey key, IScope scope);

        bool Create(IProductObject o, IScope scope);

        bool Update(IProductObject o, IScope scope);

        void Delete(IProductObject o);
    }

    public interface IProductSearcher: ISearcher<IProductObject>, IAccess, IDisposable, IEnumerable<IProductObject>
    {
        ErrorCode LastErrorCode { get; }

        void SetSecurity(ISecContext sctx);

        bool Read(ProductSchema sch, IScope scope, Clause q, ReadOption options);
    }

    public interface IProductSetupAccess : IAccess, IDisposable
    {
        void SetSecurity(ISecContext sctx);

        /// <summary>
        /// Key before scope, matching IProductAccess.Read.
        /// </summary>
        bool Read(IProductSetupObject o, ProductSetupKey key, IScope scope);

        bool Create(IProductSetupObject o, IScope scope);

        bool Update(IProductSetupObject o, IScope scope);

        void Delete(IProductSetupObject o);
    }

    public interface IProductSetupSearcher : ISearcher<IProductSetupObject>, IAccess, IDisposable, IEnumerable<IProductSetupObject>
    {
        ErrorCode LastErrorCode { get; }

        void SetSecurity(ISecContext sctx);

        /// <summary>
        /// Clause comes first here and there is no ReadOption, unlike the other searchers in this
        /// file.
        /// </summary>
        bool Read(Clause q, ProductSetupSchema sch, IScope scope);
    }

    public interface IQueryHandler
    {
        /// <summary>
        /// Read-write record limit; Apply takes the query Clause separately.
        /// </summary>
        int MaxRecords { get; set; }

        void Apply(Clause q);

    }

    public interface IUdfDefinitionAccess : IAccess, IDisposable
    {
        void UseCache();

        /// <summary>
        /// Passing a cache requires UdfDefinitionRecord to be a class implementing
        /// IUdfDefinitionRecordCache, as the constraint on IUdfDefinitionCache&lt;T&gt; demands;
        /// the other overload takes no cache.
        /// </summary>
        void UseCache(IUdfDefinitionCache<UdfDefinitionRecord> cache);

        #region Single Record

        /// <summary>
        /// Every single-record read takes clientType first, then either an int typeId or a string
        /// path or code.
        /// </summary>
        UdfDefinitionRecord ReadFolderById(int clientType, int typeId);

        UdfDefinitionRecord ReadFolderByName(int clientType, string path);

        UdfDefinitionRecord ReadById(int clientType, int typeId);

        UdfDefinitionRecord ReadByCode(int clientType, string code);

        #endregion

        #region Multiple Records

        /// <summary>
        /// sharedTypeIds is null when the caller omits it.
        /// </summary>
        IEnumerable<UdfDefinitionRecord> Read(int clientType, int[] sharedTypeIds = null);

        IEnumerable<UdfDefinitionRecord> ReadByPhrase(int clientType, string phrase);

        #endregion

        /// <summary>
        /// Read-write flag on the instance, declared next to the item reads; FormulaInScope does
        /// the same for the formula read.
        /// </summary>
        bool ItemsInScope { get; set; }

        List<UdfDefinitionRecord> ReadItemsById(int clientType, int typeId);

        List<UdfDefinitionRecord> ReadItemsByPhrase(int clientType, int typeId, string phrase);

        int PreReadByCode(int clientType, IEnumerable<string> codes);

        /// <summary>
        /// Returns an int like PreReadByCode, but takes a sequence of type ids and no clientType.
        /// </summary>
        int PreReadItemsByIds(IEnumerable<int> typeIds);

        bool FormulaInScope { get; set; }

        string ReadDurationFormulaById(int clientType, int typeId);

        /// <summary>
        /// Takes an unsigned 64-bit and an unsigned 32-bit value and returns an int.
        /// </summary>
        int ReadTypeIdByDataMachineId(ulong Data_Machine_Id, uint Sequence_Number);
    }

    public interface IUdfDefinitionAccess2: IAccess, IDisposable
    {
        /// <summary>
        /// Unlike IUdfDefinitionAccess, this interface's writes take no scope and Delete returns a
        /// bool.
        /// </summary>
        ErrorCode LastErrorCode { get; }

        bool Create(IMetadataObject o);

        IMetadataObject Read(MetadataSchema schema, IScope scope, MxKey key);

        bool Update(IMetadataObject o);

        bool Update(IDictionary<int, StringEnumField2> items, UdfDefinitionAccessOptions options);

        bool Delete(IMetadataObject o);
    }

    // Caching Udf Definition by different means to improve performance
    public interface IUdfDefinitionCache<T> where T: class, IUdfDefinitionRecordCache
    {
        /// <summary>
        /// Because T must implement IUdfDefinitionRecordCache, an implementation can key each added
        /// def by its KeyCode, TypeIdCode, NameCode, TagCode or ItemCode.
        /// </summary>
        void Add(T def);

        bool Contains(string code);

        /// <summary>
        /// Try pattern: the bool tells whether a record was found, and C# requires the
        /// implementation to assign the out parameter even when it returns false.
        /// </summary>
        bool Get(string code, out T def);

        void AddItems(string codeTypeId, IEnumerable<T> items);

        bool ContainsItems(string codeTypeId);

        /// <summary>
        /// Items go in as any IEnumerable&lt;T&gt; under a string codeTypeId and come back from
        /// here as a List&lt;T&gt; under that same key.
        /// </summary>
        bool GetItems(string codeTypeId, out List<T> items);

        /// <summary>
        /// Removes entries selectively by whatever Predicate&lt;T&gt; the caller passes.
        /// </summary>
        void Clear(Predicate<T> fn);
    }

    public interface IUdfDefinitionRecordCache
    {
        /// <summary>
        /// Five read-only string properties that a cached record exposes for the cache's use.
        /// </summary>
        string KeyCode { get; }

        string TypeIdCode { get; }

        string NameCode { get; }
        
        string TagCode { get; }

        string ItemCode { get; }

    }
}
