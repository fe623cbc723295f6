namespace Valraria.Model.Access
{
    using System;
    using Valraria.Model.Query;
    using Models;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of favorite list object.
    /// </summary>
    public interface IFavoriteListAccess : IAccess
    {
        /// <summary>
        /// Sets security context. 
        /// </summary>
        /// <param name="sctx">
        /// Security context.
        /// </param>
        void SetSecurity(Security.ISecContext sctx);

        /// <summary>
        /// Reads favorite list by its unique key. 
        /// </summary>
        /// <param name="o">
        /// Favorite lis tinstance to be read.
        /// </param>
        /// <param name="scope">
        /// Scope (set of columns withing table) to be read.
        /// </param>
        /// <param name="k">
        /// Unique favorite list key.
        /// </param>
        /// <returns>
        /// Error code ot the operation.
        /// </returns>
        ErrorCode Read(IFavoriteListObject o, IScope scope, FavoriteListKey k);

        /// <summary>
        /// Creates favorite list at the repository level.
        /// </summary>
        /// <param name="o">
        /// Favorite list to be created.
        /// </param>
        /// <param name="scope">
        /// Favorite list scope.
        /// </param>
        /// <returns>
        /// True, if creation of favorite list has been done successfully. 
        /// Otherwise, false.
        /// </returns>
        bool Create(IFavoriteListObject o, IScope scope);

        /// <summary>
        /// Updates favorite list at the repository level. 
        /// </summary>
        /// <param name="o">
        /// Favorite list to be updated.
        /// </param>
        /// <param name="scope">
        /// Favorite list scope.
        /// </param>
        /// <param name="bAppendToList">
        /// True if you want to append to list of Abentries; otherwise, false.
        /// </param>
        /// <param name="bRemoveFromList">
        /// True if you want to remove from list of Abentries; otherwise, false.
        /// </param>
        /// <returns>
        /// True, if update of favorite list has been done successfully. 
        /// Otherwise, false.
        /// </returns>
        bool Update(IFavoriteListObject o, IScope scope, bool bAppendToList, 
            bool bRemoveFromList);

        /// <summary>
        /// Deletes favorite list from the database.
        /// </summary>
        /// <param name="o">
        /// Favorite list to be deleted.
        /// </param>
        void Delete(IFavoriteListObject o);
    }

    /// <summary>
    /// Favorite list searcher
    /// </summary>
    public interface IFavoriteListSearcher :
        ISearcher<IFavoriteListObject>
    {
        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// Set security context.
        /// </summary>
        /// <param name="ctx">
        /// Security context to be set.
        /// </param>
        void SetSecurity(Security.ISecContext ctx);

        /// <summary>
        /// Reads favorite list based on sql-like statement <paramref name="q"/>.
        /// </summary>
        /// <param name="sch">
        /// Favorite list schema.
        /// </param>
        /// <param name="scope">
        /// Scope of the entity - set of fields that willb be read.
        /// </param>
        /// <param name="q">
        /// String criteria.
        /// </param>
        /// <param name="options">
        /// Read options.
        /// </param>
        /// <returns>
        /// True, if did not finish by error; otherwise, false - reading operation
        /// has not been completed succesfully.
        /// </returns>
        new bool Read(FavoriteListSchema sch, IScope scope, Clause q, ReadOption options);
    }
}
