namespace Valraria.Model.Access
{
    using Valraria.Model.Query;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of custom child object.
    /// </summary>
    public interface ICustomChildAccess : IAccess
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
        bool Create(ICustomChildObject o, IScope scope);

        /// <summary>
        /// Takes a CustomChildAccessOptions argument alongside the scope.
        /// </summary>
        bool Update(ICustomChildObject o, IScope scope, CustomChildAccessOptions opt);

        /// <summary>
        /// Delete returns a bool here.
        /// </summary>
        bool Delete(ICustomChildObject o);
    }

    /// <summary>
    /// Custom child object searcher
    /// </summary>
    public interface ICustomChildSearcher :
        ISearcher<ICustomChildObject>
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
        bool Read(CustomChildSchema sch, IScope scope, Clause q, int top = 0);

        /// <summary>
        /// Overload taking ReadOption in place of a record count.
        /// </summary>
        bool Read(CustomChildSchema sch, IScope scope, Clause q, ReadOption options);
    }
}
