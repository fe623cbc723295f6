namespace Valraria.Model.Access
{
    using Valraria.Model.Query;

    /// <summary>
    /// Activity visibility searcher
    /// </summary>
    public interface IActivityVisibilitySearcher :
        ISearcher<IActivityVisibilityObject>
    {
        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// Sets security context.
        /// </summary>
        void SetSecurity(Security.ISecContext sctx);

        /// <summary>
        /// Only read method on this searcher; errors surface through the bool result and
        /// LastErrorCode.
        /// </summary>
        bool Read(ActivityVisibilitySchema sch, IScope scope, Clause q, ReadOption options);
    }
}
