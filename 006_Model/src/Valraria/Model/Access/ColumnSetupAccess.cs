namespace Valraria.Model.Access
{
    using Valraria.Model.Query;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of column setup object.
    /// </summary>
    public interface IColumnSetupAccess : IAccess
    {
        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// The bool result reports whether the create succeeded; LastErrorCode is also exposed.
        /// </summary>
        bool Create(IColumnSetupObject o, IScope scope);

        /// <summary>
        /// The bool result reports whether the update succeeded.
        /// </summary>
        bool Update(IColumnSetupObject o, IScope scope);

        /// <summary>
        /// Returns nothing; LastErrorCode is the only error channel exposed here.
        /// </summary>
        void Delete(IColumnSetupObject o);
    }

    /// <summary>
    /// Column setup searcher
    /// </summary>
    public interface IColumnSetupSearcher :
        ISearcher<IColumnSetupObject>
    {
        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// Sets the security context for this searcher.
        /// </summary>
        void SetSecurity(Security.ISecContext sctx);

        /// <summary>
        /// The result is false on error, with LastErrorCode holding the code.
        /// </summary>
        bool Read(ColumnSetupSchema sch, IScope scope, Clause q, ReadOption options);
    }
}
