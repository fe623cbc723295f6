namespace Valraria.Model
{
    /// <summary>
    /// String item v2
    /// </summary>
    public interface IStringItem2 : IMultiValue, IScope, IMxCustomCompare
    {
        /// <summary>
        /// Geta schema of the strint item
        /// </summary>
        new StringItemSchema2 Schema { get; }

        /// <summary>
        /// Gets key of the selement
        /// </summary>
        new StringItemKey Key { get; }
    }
}
