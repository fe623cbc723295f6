namespace Valraria.Model.Access
{
    using Valraria.Model.Query;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of email message object.
    /// </summary>
    public interface IEmailMessageAccess : IAccess
    {
        /// <summary>
        /// Sets the security context used by this access object.
        /// </summary>
        void SetSecurity(Security.ISecContext sctx);

        /// <summary>
        /// Fills the passed-in object; the bool reports success.
        /// </summary>
        bool Read(IEmailMessageObject o, IScope scope, EmailMessageKey key);

        /// <summary>
        /// The bool result reports whether the create succeeded.
        /// </summary>
        bool Create(IEmailMessageObject o, IScope scope);

        /// <summary>
        /// The bool result reports whether the update succeeded.
        /// </summary>
        bool Update(IEmailMessageObject o, IScope scope);

        /// <summary>
        /// Returns nothing, so failure is not reported through a result.
        /// </summary>
        void Delete(IEmailMessageObject o);
    }

    /// <summary>
    /// Email message searcher
    /// </summary>
    public interface IEmailMessageSearcher :
        ISearcher<IEmailMessageObject>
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
        bool Read(EmailMessageSchema sch, IScope scope, Clause q, ReadOption option);
    }
}
