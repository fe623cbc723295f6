namespace Valraria.Model.Access
{
    using System.Collections.Generic;
    using Valraria.Model.Query;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of campaign object.
    /// </summary>
    public interface ICampaignAccess : IAccess
    {
        /// <summary>
        /// Overload taking an explicit scope; the overload below has no scope parameter.
        /// </summary>
        bool Create(ICampaignObject o, IScope scope, CampaignAccessOptions opt);

        /// <summary>
        /// Same as above without a scope argument.
        /// </summary>
        bool Create(ICampaignObject o, CampaignAccessOptions opt);

        /// <summary>
        /// Overload taking an explicit scope; the overload below has no scope parameter.
        /// </summary>
        bool Update(ICampaignObject o, IScope scope, CampaignAccessOptions opt);

        /// <summary>
        /// Same as above without a scope argument.
        /// </summary>
        bool Update(ICampaignObject o, CampaignAccessOptions opt);

        /// <summary>
        /// Returns nothing, so failure is not reported through a result.
        /// </summary>
        void Delete(ICampaignObject o);

        /// <summary>
        /// The check list is passed by ref, so the implementation may replace the list instance
        /// itself.
        /// </summary>
        void Validate(ICampaignObject o, ref List<ValidationFieldCheck> v);
    }

    /// <summary>
    /// Campaign searcher
    /// </summary>
    public interface ICampaignSearcher :
        ISearcher<ICampaignObject>
    {
        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// Record count passed as top, defaulting to 0.
        /// </summary>
        bool Read(CampaignSchema sch, IScope scope, Clause q, int top = 0);

        /// <summary>
        /// Overload taking ReadOption in place of a record count.
        /// </summary>
        bool Read(CampaignSchema sch, IScope scope, Clause q, ReadOption options);

        /// <summary>
        /// Sets the security context for this searcher.
        /// </summary>
        void SetSecurity(Security.ISecContext ctx);
    }
}
