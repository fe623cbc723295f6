namespace Valraria.Model.Access
{
    using System.Collections.Generic;
    using Valraria.Model.Query;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of case object.
    /// </summary>
    public interface ICaseAccess : IAccess
    {
        /// <summary>
        /// No scope parameter; the options argument accompanies the create.
        /// </summary>
        bool Create(ICaseObject o, CaseAccessOptions opt);

        /// <summary>
        /// No scope parameter; the options argument accompanies the update.
        /// </summary>
        bool Update(ICaseObject o, CaseAccessOptions opt);

        /// <summary>
        /// Returns nothing, so failure is not reported through a result.
        /// </summary>
        void Delete(ICaseObject o);

        /// <summary>
        /// The check list is passed by ref, so the implementation may replace the list instance
        /// itself.
        /// </summary>
        void Validate(ICaseObject o, ref List<ValidationFieldCheck> v);
    }

    /// <summary>
    /// Case searcher
    /// </summary>
    public interface ICaseSearcher :
        ISearcher<ICaseObject>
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
        bool Read(CaseSchema schema, IScope scope, Clause q, int top = 0);

        /// <summary>
        /// Overload taking ReadOption in place of a record count.
        /// </summary>
        bool Read(CaseSchema schema, IScope scope, Clause q, ReadOption options);
    }
}
