namespace Valraria.Model.Access
{
    using Valraria.Model.Query;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of campaign subscriber object.
    /// </summary>
    public interface ICampaignSubscriberAccess : IAccess
    {
        /// <summary>
        /// A subscriber is located by its address book entry key together with the parent campaign
        /// key.
        /// </summary>
        ErrorCode Read(ICampaignSubscriberObject o, AbEntryKey key, CampaignKey parentKey, IScope scope);

        /// <summary>
        /// Returns void, so no success result comes back from this call.
        /// </summary>
        void Create(ICampaignSubscriberObject o, IScope scope, CampaignSubscriberAccessOptions options);

        /// <summary>
        /// Returns void, so no success result comes back from this call.
        /// </summary>
        void Update(ICampaignSubscriberObject o, IScope scope, CampaignSubscriberAccessOptions options);

        /// <summary>
        /// Removes the given subscriber; returns nothing.
        /// </summary>
        void Delete(ICampaignSubscriberObject o);
    }

    /// <summary>
    /// Campaign subscriber searcher
    /// </summary>
    public interface ICampaignSubscriberSearcher :
        ISearcher<ICampaignSubscriberObject>
    {
        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// Record count passed as top, defaulting to 0.
        /// </summary>
        bool Read(CampaignSubscriberSchema sch, IScope scope, Clause q, int top = 0);

        /// <summary>
        /// Overload taking ReadOption in place of a record count.
        /// </summary>
        bool Read(CampaignSubscriberSchema sch, IScope scope, Clause q, ReadOption options);
    }
}
