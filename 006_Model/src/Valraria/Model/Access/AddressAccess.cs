namespace Valraria.Model.Access
{
    using Valraria.Model.Query;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of address object.
    /// </summary>
    public interface IAddressAccess : IAccess
    {
        /// <summary>
        /// The bool result reports whether the create succeeded.
        /// </summary>
        bool Create(IAddressObject o, IScope scope);

        /// <summary>
        /// The bool result reports whether the update succeeded.
        /// </summary>
        bool Update(IAddressObject o, IScope scope);

        /// <summary>
        /// Unlike most Delete methods here, this one returns a bool.
        /// </summary>
        bool Delete(IAddressObject o);

        /// <summary>
        /// Sets the security context used by this access object.
        /// </summary>
        void SetSecurity(Security.ISecContext ctx);
    }

    /// <summary>
    /// Address searcher
    /// </summary>
    public interface IAddressSearcher :
        ISearcher<IAddressObject>
    {
        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// Record count passed as top, defaulting to 0.
        /// </summary>
        bool Read(AddressSchema sch, IScope scope, Clause q, int top = 0);

        /// <summary>
        /// Overload taking ReadOption in place of a record count.
        /// </summary>
        bool Read(AddressSchema sch, IScope scope, Clause q, ReadOption options);

        /// <summary>
        /// Sets the security context for this searcher.
        /// </summary>
        void SetSecurity(Security.ISecContext ctx);
    }
}
