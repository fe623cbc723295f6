/*
 * One selectable entry of a table search field: its key, its display text, its selected and hidden
 * flags, and an internal sort value.
 */
using System;
using System.Web.Mvc;

namespace Valraria.Wireless.mvc.Classes.SearchField
{
    [Serializable]
    public class SearchTableItemCondition : ISearchTableItemCondition, ISearchCondition
    {
        public bool Selected { get; set; }
        public string Key { get; set; }
        public bool Hidden { get; set; }

        internal string SortValue {get; set;}

        [AllowHtmlAttribute]
        public string DisplayValue { get; set; }
    }
}
