namespace Valraria.Model.Access
{
    /// <summary>
    /// Provides access to the currency settings.
    /// </summary>
    public interface ICurrencyAccess : IAccess, System.IDisposable
    {
        /// <summary>
        /// Sets the security context for currency reads.
        /// </summary>
        void SetSecurity(Security.ISecContext sctx);

        /// <summary>
        /// Reads code of the corporate currency
        /// </summary>
        string ReadCorporateCurrencyCode();
    }
}
