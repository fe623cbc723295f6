namespace Valraria.Model.Access
{
    using Valraria.Model.Query;

    /// <summary>
    /// Event searcher
    /// </summary>
    public interface IEventSearcher :
        ISearcher<IEventObject>
    {
        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// The only read method here; no SetSecurity member on this searcher.
        /// </summary>
        bool Read(EventSchema sch, IScope scope, Clause q, ReadOption options);
    }
}
