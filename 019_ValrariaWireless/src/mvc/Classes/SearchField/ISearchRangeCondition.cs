/*
 * Adds no-value and single-value flags to range conditions, and names the rolling periods a range
 * can use.
 */
namespace Valraria.Wireless.mvc.Classes.SearchField
{
    public interface ISearchRangeCondition : ISearchCondition
    {
        bool IsNoValueSelected { get; set; }
        bool IsSingleValue { get; set; }
    }

    public enum RollingRangeType
    {
        Today,
        ThisWeek,
        NextWeek,
        LastWeek
    }
}
