namespace Valraria.Model
{
    using System;

    /// <summary>
    /// String list option contract
    /// </summary>
    public interface IStringEnumOption : IValue
    {
        /// <summary>
        /// Key of the option within its string list; settable, unlike element keys elsewhere.
        /// </summary>
        StringItemKey Key { get; set;  }

        /// <summary>
        /// Text shown for the option, settable here while IValue exposes it read-only.
        /// </summary>
        string DisplayValue { get; set; }
    }
}
