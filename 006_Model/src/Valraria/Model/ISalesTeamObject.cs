namespace Valraria.Model
{
    using Models;

    /// <summary>
    /// ISalesTeamObject contract.
    /// </summary>
    public interface ISalesTeamObject :
        IObject
    {
        /// <summary>
        /// Schema of the mutli-value object
        /// </summary>
        new SalesTeamSchema Schema { get; }

        /// <summary>
        /// Key typed as SalesTeamKey, hiding the base IObject key; ResetKey below is the only
        /// member here that replaces it.
        /// </summary>
        new SalesTeamKey Key { get; }

        /// <summary>
        /// Reset key of the object
        /// </summary>
        /// <param name="key">
        /// New key
        /// </param>
        void ResetKey(SalesTeamKey key);
    }
}
