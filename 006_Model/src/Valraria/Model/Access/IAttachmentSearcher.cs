namespace Valraria.Model.Access
{
    using Valraria.Model.Query;

    /// <summary>
    /// Attachment searcher
    /// </summary>
    public interface IAttachmentSearcher :
        ISearcher<IAttachmentObject>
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
        /// The only read method here; the result is false on error and LastErrorCode holds the
        /// code.
        /// </summary>
        bool Read(AttachmentSchema sch, IScope scope, Clause q, ReadOption option);
    }
}
