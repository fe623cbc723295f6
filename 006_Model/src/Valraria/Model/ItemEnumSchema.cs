namespace Valraria.Model
{
    /// <summary>
    /// Metadata with item list
    /// </summary>
    public interface ItemEnumSchema
    {
        /// <summary>
        /// Gets schema of the item
        /// </summary>
        /// <returns>
        /// Schema of the item's field
        /// </returns>
        MxMultiValueSchema GetItemSchema();
    }
}
