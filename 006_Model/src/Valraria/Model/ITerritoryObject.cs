namespace Valraria.Model
{
    using Models;

    /// <summary>
    /// ITerritoryObject contract.
    /// </summary>
    public interface ITerritoryObject :
        IObject
    {
        /// <summary>
        /// Schema of the mutli-value object
        /// </summary>
        new TerritorySchema Schema { get; }

        new TerritoryKey Key { get; }

        /// <summary>
        /// Reset key of the object
        /// </summary>
        /// <param name="key">
        /// New key
        /// </param>
        void ResetKey(TerritoryKey key);
    }
}
