namespace Valraria.Model
{
    /// <summary>
    /// Access list with the sub access field.
    /// </summary>
    public interface ISecAccess2Lvl : IMultiValue, IScope
    {
        /// <summary>
        /// Gets schema of the object
        /// </summary>
        new SecAccess2LvlSchema Schema { get; }

        /// <summary>
        /// Gets value indicating whether access list is public
        /// </summary>
        bool IsPublic { get; }

        /// <summary>
        /// Make object public
        /// </summary>
        void MakePublic();
    }
}
