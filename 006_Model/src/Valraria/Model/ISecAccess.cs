namespace Valraria.Model
{
    /// <summary>
    /// Access list contract.
    /// </summary>
    public interface ISecAccess : IMxEnum2List<SecAccessSchema, UidKeySchema, UidKey>
    {
        /// <summary>
        /// Gets value indicating whether object is public
        /// </summary>
        bool IsPublic { get; }

        /// <summary>
        /// Make object public
        /// </summary>
        void MakePublic();
    }
}
