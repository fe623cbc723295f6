/*
 * Declares more access and searcher contracts for folders, free time, recent and related entries,
 * SAML2 configuration, sales stages and teams, schemas, search catalogs, security groups, tasks
 * and territories, plus the generic ISearcher<T> that each searcher here extends. ISearcher<T>
 * joins IAccess, IDisposable and IEnumerable<T> with paging calls, and since each searcher's Read
 * returns only a bool, enumeration is how results are reached. Access interfaces work on single
 * objects, with Read returning a bool, an ErrorCode or the object itself depending on the type.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using Valraria.Model.Security;
using Valraria.Model.Query;
using Valraria.Extensions;
using Valraria.Model;
using Valraria.Model.Extentions;
using Valraria.Data;

namespace Valraria.Model.Access
{
    public interface IFolderAccess : IAccess, IDisposable
    {
        /// <summary>
        /// Create, Update and Delete take only the object, with no IScope, and all three return
        /// bool; LastErrorCode sits beside them.
        /// </summary>
        ErrorCode LastErrorCode { get; }
        void SetSecurity(ISecContext sctx);
        bool Create(IFolderObject o);
        bool Update(IFolderObject o);
        bool Delete(IFolderObject o);
    }

    public interface IFolderSearcher : ISearcher<IFolderObject>, IAccess, IDisposable, IEnumerable<IFolderObject>
    {
        ErrorCode LastErrorCode { get; }
        void SetSecurity(ISecContext sctx);
        /// <summary>
        /// Parameters are named query and options here, while most searchers use q.
        /// </summary>
        bool Read(FolderSchema schema, IScope scope, Clause query, ReadOption options);
    }

    public interface IFreeTimeSearcher : ISearcher<IFreeTimeObject>, IAccess, IDisposable, IEnumerable<IFreeTimeObject>
    {
        ErrorCode LastErrorCode { get; }

        bool Read(FreeTimeSchema sch, IScope scope, Clause q, ReadOption options);

        void SetSecurity(ISecContext ctx);
    }

    public interface IRecentEntryAccess : IAccess, IDisposable
    {
        void SetSecurity(ISecContext sctx);

        bool Read(IRecentEntryObject o, IScope scope, RecentEntryKey key);

        bool Create(IRecentEntryObject o, IScope scope);

        /// <summary>
        /// Update takes an extra bool apppend that Create does not.
        /// </summary>
        bool Update(IRecentEntryObject o, IScope scope, bool apppend);

        void Delete(IRecentEntryObject o);
    }

    public interface IRecentEntrySearcher : ISearcher<IRecentEntryObject>, IAccess, IDisposable, IEnumerable<IRecentEntryObject>
    {
        ErrorCode LastErrorCode { get; }

        void SetSecurity(ISecContext ctx);

        bool Read(RecentEntrySchema sch, IScope scope, Clause q, ReadOption options);
    }

    public interface IRelatedEntryAccess : IAccess, IDisposable
    {
        ErrorCode LastErrorCode { get; }

        void SetSecurity(ISecContext sctx);

        bool Create(IRelatedEntryObject o, IScope scope);

        bool Update(IRelatedEntryObject o, IScope scope);

        /// <summary>
        /// Delete returns a bool here, whereas IRecentEntryAccess.Delete returns void.
        /// </summary>
        bool Delete(IRelatedEntryObject o);
    }

    public interface IRelatedEntrySearcher : ISearcher<IRelatedEntryObject>, IAccess, IDisposable, IEnumerable<IRelatedEntryObject>
    {
        ErrorCode LastErrorCode { get; }

        void SetSecurity(ISecContext ctx);

        bool Read(RelatedEntrySchema sch, IScope scope, Clause q, ReadOption options);
    }

    public interface ISAML2ConfigAccess : IAccess, IDisposable
    {
        /// <summary>
        /// Read fills o and returns an ErrorCode, while Create and Update return void, so writes
        /// report nothing through their return values.
        /// </summary>
        ErrorCode Read(ISAML2Config o, SAML2ConfigKey key, IScope scope);

        void Create(ISAML2Config o, IScope scope, SAML2ConfigAccessOptions options);

        void Update(ISAML2Config o, IScope scope, SAML2ConfigAccessOptions options);

        void Delete(ISAML2Config o);
    }

    public interface ISAML2ConfigSearcher : ISearcher<ISAML2Config>, IAccess, IDisposable, IEnumerable<ISAML2Config>
    {
        ErrorCode LastErrorCode { get; }

        bool Read(SAML2ConfigSchema sch, IScope scope, Clause q, int top = 0);

        bool Read(SAML2ConfigSchema sch, IScope scope, Clause q, ReadOption options);
    }

    public interface ISalesStageSetupSearcher : ISearcher<ISalesStageSetupObject>, IAccess, IDisposable, IEnumerable<ISalesStageSetupObject>
    {
        ErrorCode LastErrorCode { get; }

        bool Read(SalesStageSetupSchema sch, IScope scope, Clause q, ReadOption option);
    }

    public interface ISalesTeamSearcher : ISearcher<ISalesTeamObject>, IAccess, IDisposable, IEnumerable<ISalesTeamObject>
    {
        ErrorCode LastErrorCode { get; }

        void SetSecurity(ISecContext ctx);

        bool Read(SalesTeamSchema sch, IScope scope, Clause q, ReadOption option);
    }

    public interface ISchemaAccess : IAccess, IDisposable
    {
        void SetSecurity(ISecContext sctx);
        bool Create(ISchemaObject o, IScope scope);
        bool Update(ISchemaObject o, IScope scope);
        void Delete(ISchemaObject o, IScope scope);
    }

    public interface ISchemaSearcher : ISearcher<ISchemaObject>, IAccess, IDisposable, IEnumerable<ISchemaObject>
    {
        ErrorCode LastErrorCode { get; }

        void SetSecurity(ISecContext sctx);

        bool Read(SchemaSchema sch, IScope scope, Clause q, ReadOption options);
    }
    
    public interface ISearchCatalogAccess : IAccess, IDisposable
    {
        /// <summary>
        /// Returns SearchCatalogObject rather than the ISearchCatalogObject that the searcher
        /// enumerates.
        /// </summary>
        SearchCatalogObject Read(SearchCatalogSchema sch, IScope scope, SearchCatalogKey key);
    }

    public interface ISearchCatalogSearcher : ISearcher<ISearchCatalogObject>, IAccess, IDisposable, IEnumerable<ISearchCatalogObject>
    {
        ErrorCode LastErrorCode { get; }

        bool Read(SearchCatalogSchema schema, IScope scope, Clause q, ReadOption options);
    }

    public interface ISecGroupAccess: IAccess, IDisposable
    {
        ErrorCode Read(ISecGroupObject o, IScope scope, SecGroupKey key);

        bool Create(ISecGroupObject o, IScope scope);

        /// <summary>
        /// Takes the changed object and objOrg together, plus two separate bool flags, AppendToList
        /// and RemoveFromList.
        /// </summary>
        bool Update(ISecGroupObject o, ISecGroupObject objOrg, IScope scope, bool AppendToList, bool RemoveFromList);  

        void Delete(ISecGroupObject o);

        void SetSecurity(ISecContext sctx);
    }

    public interface ISecGroupMemberAccess: IAccess, IDisposable
    {
        /// <summary>
        /// Both methods take a SqlTransaction from the caller, so their commands can run inside a
        /// transaction the caller has already opened.
        /// </summary>
        bool Create(ISecGroupObject o, IScope scope, SqlTransaction t);

        bool Update(ISecGroupObject o, IScope scope, SqlTransaction t);
    }

    public interface ISecGroupSearcher : ISearcher<ISecGroupObject>, IAccess, IDisposable, IEnumerable<ISecGroupObject>
    {
        ErrorCode LastErrorCode { get; }

        void SetSecurity(ISecContext ctx);

        bool Read(SecGroupSchema sch, IScope scope, Clause q, ReadOption option);
    }

    public interface ISearcher<T>: IAccess, IDisposable, IEnumerable<T>
    {
        /// <summary>
        /// Lets a caller check first; GetNextPageKey takes the same ReadOption type that Read takes
        /// and returns the key as a string.
        /// </summary>
        bool IsPagingSupported();

        string GetNextPageKey(ReadOption options);
    }

    public interface ITaskAccess: IAccess, IDisposable
    {
        /// <summary>
        /// Read fills the task passed in and returns an ErrorCode, while Create and Update return
        /// bool.
        /// </summary>
        ErrorCode Read(ITaskObject o, IScope scope, TaskKey key);

        bool Create(ITaskObject o, IScope scope);

        bool Update(ITaskObject o, IScope scope);

        void Delete(ITaskObject o);

        void SetSecurity(ISecContext ctx);
    }

    public interface ITaskSearcher : ISearcher<ITaskObject>, IAccess, IDisposable, IEnumerable<ITaskObject>
    {
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// maxRecords is 0 when omitted; the ReadOption overload is the alternative.
        /// </summary>
        bool Read(TaskSchema schema, IScope scope, Clause q, int maxRecords = 0);

        bool Read(TaskSchema schema, IScope scope, Clause q, ReadOption options);

        void SetSecurity(ISecContext ctx);

    }

    public interface ITerritoryAccess : IAccess, IDisposable
    {
        /// <summary>
        /// Returns the territory object itself rather than filling one passed in.
        /// </summary>
        ITerritoryObject Read(TerritorySchema sch, IScope scope, TerritoryKey key);

        bool Create(ITerritoryObject o, IScope scope);

        bool Update(ITerritoryObject o, IScope scope);

        void Delete(ITerritoryObject o);
    }

    public interface ITerritorySearcher : ISearcher<ITerritoryObject>, IAccess, IDisposable, IEnumerable<ITerritoryObject>
    {
        ErrorCode LastErrorCode { get; }

        bool Read(TerritorySchema schema, IScope scope, Clause q, int maxRecords = 0);

        bool Read(TerritorySchema schema, IScope scope, Clause q, ReadOption options);
    }
}
