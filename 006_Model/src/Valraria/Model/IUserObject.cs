namespace Valraria.Model
{
    /// <summary>
    /// Contract for the User metadata.
    /// </summary>
    public interface IUserObject : IObject
    {
        /// <summary>
        /// Gets schemna of the user metadata
        /// </summary>
        new UserSchema Schema { get; }

        /// <summary>
        /// Gets key of the user metadata
        /// </summary>
        new UserKey Key { get; }

        /// <summary>
        /// Sets new key of the user metadata
        /// </summary>
        /// <param name="key">
        /// New key
        /// </param>
        void ResetKey(UserKey key);
    }
}
