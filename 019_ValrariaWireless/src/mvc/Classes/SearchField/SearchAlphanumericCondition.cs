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
    /// Represents the current state of an alpha/numeric field condition.
    /// </summary>
    [Serializable]
    public class SearchAlphanumericCondition : SearchRangeCondition
    {
        /// <summary>
        /// Gets or sets the value from.
        /// </summary>
        /// <value>The value from.</value>
        [AllowHtml]
        public string ValueFrom { get; set; }
        /// <summary>
        /// Gets or sets the value to.
        /// </summary>
        /// <value>The value to.</value>
        [AllowHtml]
        public string ValueTo { get; set; }
    }    
}
