namespace Valraria.Model
{
    /// <summary>
    /// Contract for SecGroup metadata
    /// </summary>
    public interface ISecGroupObject : IObject
    {
        /// <summary>
        /// Gets schema of the SecGroup object
        /// </summary>
        new SecGroupSchema Schema { get; }

        /// <summary>
        /// Gets key of the SecGroup object
        /// </summary>
        new SecGroupKey Key { get; }

        /// <summary>
        /// Reset key of the SecGroup object
        /// </summary>
        /// <param name="key">New key</param>
        void ResetKey(SecGroupKey key);
    }
}
