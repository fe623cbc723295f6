using System;
using System.Linq;
using System.Web;
using Valraria.Data;

using Valraria.Wireless.mvc;
using Valraria.Wireless.mvc.Models.Shared;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace Valraria.Wireless.mvc.Classes.SearchField
{
    /// <summary>
    /// Represents the current state of a date/time conditions.
    /// </summary>
    [Serializable]
    public class SearchDateCondition : SearchRangeCondition
    {
        /// <summary>
        /// Gets or sets the <see cref="System.DateTime"/> value from.
        /// </summary>
        /// <value>The <see cref="System.DateTime"/> value from.</value>
        [DataType(DataType.Date, ErrorMessage = "Please enter a valid 'From' date.")]
        public DateTime From { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="System.DateTime"/> value to.
        /// </summary>
        /// <value>The <see cref="System.DateTime"/> value to.</value>
        [DataType(DataType.Date, ErrorMessage = "Please enter a valid 'To' date.")]
        public DateTime To { get; set; }
    }
}
