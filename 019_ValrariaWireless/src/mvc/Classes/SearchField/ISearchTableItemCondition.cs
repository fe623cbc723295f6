/*
 * A condition for one table item: its key, display text and selection state.
 */
namespace Valraria.Wireless.mvc.Classes.SearchField
{
    public interface ISearchTableItemCondition : ISearchCondition
    {
        string Key { get; set; }
        string DisplayValue { get; set; }
        bool Selected { get; set; }
    }
}
