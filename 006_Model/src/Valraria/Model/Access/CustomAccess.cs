namespace Valraria.Model.Access
{
    using Valraria.Model.Query;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of custom object.
    /// </summary>
    public interface ICustomAccess : IAccess
    {
        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// Sets the security context used by this access object.
        /// </summary>
        void SetSecurity(Security.ISecContext sctx);

        /// <summary>
        /// Create takes no options argument, unlike Update below.
        /// </summary>
        bool Create(ICustomObject o, IScope scope);

        /// <summary>
        /// Returns an ErrorCode and fills the passed-in object.
        /// </summary>
        ErrorCode Read(ICustomObject o, IScope scope, CustomKey key);

        /// <summary>
        /// Takes a CustomAccessOptions argument alongside the scope.
        /// </summary>
        bool Update(ICustomObject o, IScope scope, CustomAccessOptions opt);

        /// <summary>
        /// Delete returns a bool here.
        /// </summary>
        bool Delete(ICustomObject o);
    }

    /// <summary>
    /// Custom object searcher
    /// </summary>
    public interface ICustomSearcher :
        ISearcher<ICustomObject>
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
        /// Record count passed as top, defaulting to 0.
        /// </summary>
        bool Read(CustomSchema sch, IScope scope, Clause q, int top = 0);

        /// <summary>
        /// Overload taking ReadOption in place of a record count.
        /// </summary>
        bool Read(CustomSchema sch, IScope scope, Clause q, ReadOption options);
    }
}
