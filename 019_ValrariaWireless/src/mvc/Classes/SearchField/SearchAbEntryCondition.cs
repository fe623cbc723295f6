using System;
using System.Web;
using Valraria.Data;

using Valraria.Wireless.mvc;
using Valraria.Wireless.mvc.Models.Shared;
using System.Web.Mvc;

namespace Valraria.Wireless.mvc.Classes.SearchField
{
    /// <summary>
    /// Represents the current state of a Ab Entry condition.
    /// </summary>
    [Serializable]
    public class SearchAbEntryCondition : SearchRangeCondition
    {
        /// <summary>
        /// Gets or sets the display name of the address.
        /// </summary>
        /// <value>The display name of the address.</value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the Ab entry key.
        /// </summary>
        /// <value>The Ab entry key.</value>
        public string AbEntryKey { get; set; }
    }
}
