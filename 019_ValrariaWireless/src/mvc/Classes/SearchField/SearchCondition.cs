/*
 * Serializable search condition that adds nothing to ISearchCondition.
 */
using Valraria.Data;

namespace Valraria.Wireless.mvc.Classes.SearchField
{
    [System.Serializable()]
    public class SearchCondition : ISearchCondition
    {
    }
}
