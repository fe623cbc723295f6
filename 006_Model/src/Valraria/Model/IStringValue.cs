namespace Valraria.Model
{
    /// <summary>
    /// Contract for nested string value
    /// </summary>
    public interface IStringValue : IValue
    {
        /// <summary>
        /// Gets schema of the field
        /// </summary>
        StringSchema Schema { get; }

        /// <summary>
        /// Gets or sets nested value of the object
        /// </summary>
        string Value { get; set; }
    }
}
