namespace Valraria.Model
{
    using Models;

    /// <summary>
    /// ISalesStageSetupObject contract.
    /// </summary>
    public interface ISalesStageSetupObject :
        IObject
    {
        /// <summary>
        /// Schema of the mutli-value object
        /// </summary>
        new SalesStageSetupSchema Schema { get; }

        /// <summary>
        /// Key typed as SalesStageSetupKey, hiding the base IObject key; ResetKey below takes the
        /// same type, so the two stay matched.
        /// </summary>
        new SalesStageSetupKey Key { get; }

        /// <summary>
        /// Reset key of the object
        /// </summary>
        /// <param name="key">
        /// New key
        /// </param>
        void ResetKey(SalesStageSetupKey key);
    }
}
