namespace Valraria.Model
{
    using Models;

    /// <summary>
    /// ISalesStageObject contract.
    /// </summary>
    public interface ISalesStageObject :
        IObject
    {
        /// <summary>
        /// Schema of the mutli-value object
        /// </summary>
        new SalesStageSchema Schema { get; }

        /// <summary>
        /// Key typed to this object's own key class; it hides the base IObject key so callers get
        /// SalesStageKey without a cast.
        /// </summary>
        new SalesStageKey Key { get; }

        /// <summary>
        /// Reset key of the object
        /// </summary>
        /// <param name="key">
        /// New key
        /// </param>
        void ResetKey(SalesStageKey key);
    }
}
