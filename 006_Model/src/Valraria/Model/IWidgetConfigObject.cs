namespace Valraria.Model
{
    using Models;

    /// <summary>
    /// WidgetConfigObject contract.
    /// </summary>
    public interface IWidgetConfigObject : IObject
    {
        /// <summary>
        /// Schema of the mutli-value object
        /// </summary>
        new WidgetConfigSchema Schema { get; }

        /// <summary>
        /// Key typed as WidgetConfigKey, hiding the base IObject key; ResetKey below takes the same
        /// type.
        /// </summary>
        new WidgetConfigKey Key { get; }

        /// <summary>
        /// Reset key of the object
        /// </summary>
        /// <param name="key">
        /// New key
        /// </param>
        void ResetKey(WidgetConfigKey key);
    }
}
