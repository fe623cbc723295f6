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
    /// Search criteria for duration fields.
    /// </summary>
    public class SearchDurationCondition : SearchRangeCondition
    {
        
        /// <summary>
        /// Gets or sets the year value from.
        /// </summary>
        /// <value>The year value from.</value>
        public string ValueFromYear { get; set; }
        /// <summary>
        /// Gets or sets the year value to.
        /// </summary>
        /// <value>The year value to.</value>
        public string ValueToYear { get; set; }
        /// <summary>
        /// Gets or sets the month value from.
        /// </summary>
        /// <value>The month value from.</value>
        public string ValueFromMonth { get; set; }
        /// <summary>
        /// Gets or sets the month value to.
        /// </summary>
        /// <value>The month value to.</value>
        public string ValueToMonth { get; set; }

        /// <summary>
        /// Gets or sets the day value from.
        /// </summary>
        /// <value>The day value from.</value>
        public string ValueFromDay { get; set; }
        /// <summary>
        /// Gets or sets the day value to.
        /// </summary>
        /// <value>The day value to.</value>
        public string ValueToDay { get; set; }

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
