namespace Valraria.Model
{
    using Models;

    /// <summary>
    /// ISearchCatalogObject contract.
    /// </summary>
    public interface ISearchCatalogObject :
        IObject
    {
        /// <summary>
        /// Schema of the mutli-value object
        /// </summary>
        new SearchCatalogSchema Schema { get; }

        /// <summary>
        /// Key typed as SearchCatalogKey, hiding the base IObject key; change it through ResetKey,
        /// which takes the same type.
        /// </summary>
        new SearchCatalogKey Key { get; }

        /// <summary>
        /// Reset key of the object
        /// </summary>
        /// <param name="key">
        /// New key
        /// </param>
        void ResetKey(SearchCatalogKey key);
    }
}
