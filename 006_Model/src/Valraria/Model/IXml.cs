namespace Valraria.Model
{
    using System.Xml.Linq;

    /// <summary>
    /// IXml interface.
    /// </summary>
    public interface IXml : IValue
    {
        /// <summary>
        /// Gets or sets XML document.
        /// </summary>
        XDocument Value { get; set; }
    }
}
