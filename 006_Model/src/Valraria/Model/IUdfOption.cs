namespace Valraria.Model
{
    /// <summary>
    /// UDF list option contract
    /// </summary>
    public interface IUdfOption : IStringEnumOption
    {
        /// <summary>
        /// Flag kept on the option itself, so an option can be marked inactive without removing it.
        /// </summary>
        bool Inactive { get; set;  }

        /// <summary>
        /// Separate value for ordering, so the sort order need not follow DisplayValue.
        /// </summary>
        string SortValue { get; set; }

        /// <summary>
        /// User key of whoever asked for the option.
        /// </summary>
        UidKey RequestedBy { get; set; }

        /// <summary>
        /// User key of whoever created the option.
        /// </summary>
        UidKey Creator { get; set; }
    }
}
