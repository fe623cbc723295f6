using System;
using System.Linq;
using System.Web;
using Valraria.Data;

using Valraria.Wireless.mvc;
using Valraria.Wireless.mvc.Models.Shared;
using System.Web.Mvc;

namespace Valraria.Wireless.mvc.Classes.SearchField
{
    /// <summary>
    /// A search condition that can paint what type of from and to values the condition has.
    /// </summary>
    [Serializable]
    public class SearchRangeCondition : ISearchRangeCondition
    {

        /// <summary>
        /// Set when the condition stands for "no value assigned" instead of a real value.
        /// </summary>
        public bool IsNoValueSelected { get; set; }

        public bool IsSingleValue
        {
            get;
            set;
        }
    }
}
