namespace Valraria.Model
{
    /// <summary>
    /// Interface that is used to define entities based on the schema
    /// </summary>
    public interface ISchemaObject : IMetadataObject
    {
        /// <summary>
        /// Gets field schema of the object
        /// </summary>
        new MxFieldSchema FieldSchema { get; }
    }
}
