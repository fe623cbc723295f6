namespace Valraria.Model.Access
{
    using System.Collections.Generic;
    using Valraria.Model.Query;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of appointment object.
    /// </summary>
    public interface IAppointmentAccess : IAccess
    {
        /// <summary>
        /// Sets the security context used by this access object.
        /// </summary>
        void SetSecurity(Security.ISecContext sctx);

        /// <summary>
        /// Reads by key alone, with no schema or scope argument.
        /// </summary>
        IAppointmentObject Read(AppointmentKey key);

        /// <summary>
        /// The object is passed by ref, so the implementation may replace the caller's instance.
        /// </summary>
        bool Create(ref IAppointmentObject o, IScope scope);

        /// <summary>
        /// Also passed by ref. updateHint is a sequence of user keys given with the update.
        /// </summary>
        bool Update(ref IAppointmentObject o, IScope scope, IEnumerable<UidKey> updateHint);

        /// <summary>
        /// Deletes the single given appointment; the Clause overload below deletes by criteria.
        /// </summary>
        void Delete(IAppointmentObject o);

        /// <summary>
        /// Updates all appointments matching the criteria
        /// </summary>
        /// <returns>
        /// Number of updated appointments
        /// </returns>
        int Update(IAppointmentObject o, IScope scope, Clause q, IEnumerable<UidKey> updateHint);

        /// <summary>
        /// Deletes all appointments matching the criteria
        /// </summary>
        /// <returns>
        /// Number of deleted appointments
        /// </returns>
        int Delete(Clause q);
    }

    /// <summary>
    /// Appointment searcher
    /// </summary>
    public interface IAppointmentSearcher :
        ISearcher<IAppointmentObject>
    {
        /// <summary>
        /// A list of user keys exposed by the searcher.
        /// </summary>
        List<UidKey> KeyHint { get; }

        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// Record count passed as top, defaulting to 0.
        /// </summary>
        bool Read(AppointmentSchema sch, IScope scope, Clause q, int top = 0);

        /// <summary>
        /// Overload taking ReadOption in place of a record count.
        /// </summary>
        bool Read(AppointmentSchema sch, IScope scope, Clause q, ReadOption option);

        /// <summary>
        /// Sets the security context for this searcher.
        /// </summary>
        void SetSecurity(Security.ISecContext sctx);
    }
}
