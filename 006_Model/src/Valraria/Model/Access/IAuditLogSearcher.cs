namespace Valraria.Model.Access
{
    using Valraria.Model.Query;

    /// <summary>
    /// Audit log searcher
    /// </summary>
    public interface IAuditLogSearcher :
        ISearcher<IAuditLogObject>
    {
        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// No SetSecurity member on this searcher; the read is driven only by schema, scope, clause
        /// and options.
        /// </summary>
        bool Read(AuditLogSchema schema, IScope scope, Clause q, ReadOption options);
    }
}
