namespace Valraria.Model.Access
{
    using Valraria.Model.Query;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of calendar legend object.
    /// </summary>
    public interface ICalendarLegendAccess : IAccess
    {
        /// <summary>
        /// Returns an ErrorCode rather than a bool, and fills the passed-in object instead of
        /// returning a new one.
        /// </summary>
        ErrorCode Read(ICalendarLegendObject o, IScope scope, CalendarLegendKey key);

        /// <summary>
        /// The bool result reports whether the create succeeded.
        /// </summary>
        bool Create(ICalendarLegendObject o, IScope scope);

        /// <summary>
        /// The bool result reports whether the update succeeded.
        /// </summary>
        bool Update(ICalendarLegendObject o, IScope scope);

        /// <summary>
        /// Returns nothing, so failure is not reported through a result.
        /// </summary>
        void Delete(ICalendarLegendObject o);

        /// <summary>
        /// Sets the security context used by this access object.
        /// </summary>
        void SetSecurity(Security.ISecContext sctx);
    }

    /// <summary>
    /// Calendar legend searcher
    /// </summary>
    public interface ICalendarLegendSearcher :
        ISearcher<ICalendarLegendObject>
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
        bool Read(CalendarLegendSchema sch, IScope scope, Clause q, ReadOption options);
    }
}
