namespace Valraria.Model
{
    /// <summary>
    /// IXmlField interface.
    /// </summary>
    public interface IXmlField : IXml
    {
        /// <summary>
        /// Gets schema of field value.
        /// </summary>
        XmlSchema Schema { get; }
    }
}
