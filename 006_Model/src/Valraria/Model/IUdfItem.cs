namespace Valraria.Model
{
    /// <summary>
    /// UDF item contract
    /// </summary>
    public interface IUdfItem : IMultiValue, IScope
    {
        /// <summary>
        /// Gets key of the UDF item.
        /// </summary>
        new UdfItemKey Key { get; }

        /// <summary>
        /// Gets schema of the UDE item.
        /// </summary>
        new UdfItemSchema Schema { get; }
    }
}
