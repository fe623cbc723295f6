namespace Valraria.Model
{
    using Models;

    /// <summary>
    /// WidgetLayoutObject contract.
    /// </summary>
    public interface IWidgetLayoutObject : IObject
    {
        /// <summary>
        /// Schema of the mutli-value object
        /// </summary>
        new WidgetLayoutSchema Schema { get; }

        /// <summary>
        /// Key typed as WidgetLayoutKey, hiding the base IObject key; ResetKey below takes the same
        /// type.
        /// </summary>
        new WidgetLayoutKey Key { get; }

        /// <summary>
        /// Reset key of the object
        /// </summary>
        /// <param name="key">
        /// New key
        /// </param>
        void ResetKey(WidgetLayoutKey key);
    }
}
