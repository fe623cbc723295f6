namespace Valraria.Model
{
    /// <summary>
    /// IValue interface.
    /// </summary>
    public interface IValue
    {
        /// <summary>
        /// Gets value indicating whether any value (scalar, complex) is set.
        /// </summary>
        bool HasValue { get; }

        /// <summary>
        /// Gets value indicating whether metadata object is set.
        /// </summary>
        bool HasMetadata { get; }

        /// <summary>
        /// Gets metadata object of this value.
        /// </summary>
        IMetadataObject Metadata { get; }

        /// <summary>
        /// Clears value.
        /// </summary>
        void Clear();

        /// <summary>
        /// Copies all content to the destination object.
        /// </summary>
        /// <param name="dest">
        /// Destination object.
        /// </param>
        void CopyTo(IValue dest);

        /// <summary>
        /// Gets measure of the 'age' of the object, ETag should 
        /// be changed after any update or change in the object
        /// </summary>
        /// <returns>
        /// ETag of the object
        /// </returns>
        int GetETag();

        /// <summary>
        /// Compact array
        /// </summary>
        void Compact(IValue o);

        /// <summary>
        /// Gets display value, if any.
        /// </summary>
        string DisplayValue { get; }
    }
}
