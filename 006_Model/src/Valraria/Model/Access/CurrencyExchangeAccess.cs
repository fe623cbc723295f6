namespace Valraria.Model.Access
{
    using Valraria.Model.Query;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of currency exchange object.
    /// </summary>
    public interface ICurrencyExchangeAccess : IAccess
    {
        /// <summary>
        /// Fills the passed-in object; the bool reports success.
        /// </summary>
        bool Read(ICurrencyExchangeObject o, IScope scope, CurrencyExchangeKey key);

        /// <summary>
        /// Takes a CurrencyExchangeOption argument alongside the scope.
        /// </summary>
        bool Create(ICurrencyExchangeObject o, IScope scope, CurrencyExchangeOption option);

        /// <summary>
        /// Takes a CurrencyExchangeOption argument alongside the scope.
        /// </summary>
        bool Update(ICurrencyExchangeObject o, IScope scope, CurrencyExchangeOption option);

        /// <summary>
        /// Returns nothing, so failure is not reported through a result.
        /// </summary>
        void Delete(ICurrencyExchangeObject o);
    }

    /// <summary>
    /// Currency exchange searcher
    /// </summary>
    public interface ICurrencyExchangeSearcher :
        ISearcher<ICurrencyExchangeObject>
    {
        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// Record count passed as top, defaulting to 0.
        /// </summary>
        bool Read(CurrencyExchangeSchema sch, IScope scope, Clause q, int top = 0);

        /// <summary>
        /// Overload taking ReadOption in place of a record count.
        /// </summary>
        bool Read(CurrencyExchangeSchema sch, IScope scope, Clause q, ReadOption option);
    }
}
