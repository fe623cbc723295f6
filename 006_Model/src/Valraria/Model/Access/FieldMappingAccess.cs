namespace Valraria.Model.Access
{
    using System;
    using Valraria.Model.Query;
    using Models;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of field mapping object.
    /// </summary>
    public interface IFieldMappingAccess : IAccess
    {
        /// <summary>
        /// Reads field mapping object by its unique key. 
        /// </summary>
        /// <param name="o">
        /// Field mapping object instance to be read.
        /// </param>
        /// <param name="scope">
        /// Scope (set of columns withing table) to be read.
        /// </param>
        /// <param name="key">
        /// Unique field mapping key.
        /// </param>
        /// <returns>
        /// True, if reading of field mapping object has been done successfully. 
        /// Otherwise, false.
        /// </returns>
        bool Read(IFieldMappingObject o, IScope scope, FieldMappingKey key);

        /// <summary>
        /// Creates field mapping object at the repository and underling levels.
        /// </summary>
        /// <param name="o">
        /// Field mapping object to be created.
        /// </param>
        /// <param name="scope">
        /// Field Mapping scope.
        /// </param>
        /// <returns>
        /// True, if creation of field mapping object has been done successfully. 
        /// Otherwise, false.
        /// </returns>
        bool Create(IFieldMappingObject o, IScope scope);

        /// <summary>
        /// Updates field mapping object at the repository and underling levels. 
        /// </summary>
        /// <param name="o">
        /// Field mapping object to be updated.
        /// </param>
        /// <param name="scope">
        /// Field Mapping scope.
        /// </param>
        /// <returns>
        /// True, if update of field mapping object has been done successfully. 
        /// Otherwise, false.
        /// </returns>
        bool Update(IFieldMappingObject o, IScope scope);

        /// <summary>
        /// Deletes field mapping object  from the database.
        /// </summary>
        /// <param name="o">
        /// Field mapping to be deleted.
        /// </param>
        void Delete(IFieldMappingObject o);

        /// <summary>
        /// Sets security context. 
        /// </summary>
        /// <param name="ctx">
        /// Security context.
        /// </param>
        void SetSecurity(Security.ISecContext ctx);

    }

    /// <summary>
    /// Field mapping searcher
    /// </summary>
    public interface IFieldMappingSearcher :
    ISearcher<IFieldMappingObject>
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
        void SetSecurity(Valraria.Model.Security.ISecContext ctx);

        /// <summary>
        /// Reads field mapping object list based on sql-like statement <paramref name="q"/>.
        /// </summary>
        /// <param name="sch">
        /// Field mapping schema.
        /// </param>
        /// <param name="scope">
        /// Scope of the entity - set of fields that willb be read.
        /// </param>
        /// <param name="q">
        /// String criteria.
        /// </param>
        /// <param name="option">
        /// Reading options.
        /// </param>
        /// <returns>
        /// True, if did not finish by error; otherwise, false - reading operation
        /// has not been completed succesfully.
        /// </returns>
        bool Read(FieldMappingSchema sch, IScope scope, Clause q, ReadOption option);
    }
}
