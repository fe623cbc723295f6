namespace Valraria.Model.Access
{
    using System.Collections.Generic;
    using Valraria.Model.Query;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of add-on detail object.
    /// </summary>
    public interface IAddOnDetailAccess : IAccess
    {
        /// <summary>
        /// Overload taking an explicit scope; the overload below has no scope parameter.
        /// </summary>
        bool Create(IAddOnDetailObject o, IScope scope, AddOnDetailAccessOptions opt);

        /// <summary>
        /// Same as above without a scope argument.
        /// </summary>
        bool Create(IAddOnDetailObject o, AddOnDetailAccessOptions opt);

        /// <summary>
        /// Overload taking an explicit scope; the overload below has no scope parameter.
        /// </summary>
        bool Update(IAddOnDetailObject o, IScope scope, AddOnDetailAccessOptions opt);

        /// <summary>
        /// Same as above without a scope argument.
        /// </summary>
        bool Update(IAddOnDetailObject o, AddOnDetailAccessOptions opt);

        /// <summary>
        /// Returns nothing, so failure is not reported through a result.
        /// </summary>
        void Delete(IAddOnDetailObject o);

        /// <summary>
        /// The check list is passed by ref, so the implementation may replace the list instance
        /// itself.
        /// </summary>
        void Validate(IAddOnDetailObject o, ref List<ValidationFieldCheck> v);
    }

    /// <summary>
    /// Add-on detail searcher
    /// </summary>
    public interface IAddOnDetailSearcher :
        ISearcher<IAddOnDetailObject>
    {
        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// Record count passed as top, defaulting to 0.
        /// </summary>
        bool Read(AddOnDetailSchema sch, IScope scope, Clause q, int top = 0);

        /// <summary>
        /// Overload taking ReadOption in place of a record count.
        /// </summary>
        bool Read(AddOnDetailSchema sch, IScope scope, Clause q, ReadOption options);

        /// <summary>
        /// Security context is set on the searcher; the access interface above has no such member.
        /// </summary>
        void SetSecurity(Security.ISecContext ctx);
    }
}
