namespace Valraria.Model
{
    using Models;

    /// <summary>
    /// WidgetObject contract.
    /// </summary>
    public interface IWidgetObject : IObject
    {
        /// <summary>
        /// Schema of the mutli-value object
        /// </summary>
        new WidgetSchema Schema { get; }

        /// <summary>
        /// Key typed as WidgetKey, hiding the base IObject key; ResetKey below takes the same type.
        /// </summary>
        new WidgetKey Key { get; }

        /// <summary>
        /// Reset key of the object
        /// </summary>
        /// <param name="key">
        /// New key
        /// </param>
        void ResetKey(WidgetKey key);
    }
}
