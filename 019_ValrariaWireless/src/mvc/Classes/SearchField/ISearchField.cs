/*
 * Contract for a search field of condition type T: id, label, MatchAll flag and conditions, plus a
 * NoValue variant.
 */
using System.Collections.Generic;

namespace Valraria.Wireless.mvc.Classes.SearchField
{
    public interface ISearchField<T>
    {
        string Id { get; set; }
        string Label { get; set; }
        bool MatchAll { get; set; }
        List<T> Conditions { get; set; }
    }

    public interface ISearchFieldNoValue<T> : ISearchField<T>
    {
        bool NoValue { get; set; }
    }
}
