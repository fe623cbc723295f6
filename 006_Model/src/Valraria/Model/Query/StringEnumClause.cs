namespace Valraria.Model.Query
{
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Represents a clause based on a string enumerated type, containing a schema and string based enumerations, used for queries on string enum fields 
    /// </summary>
    public class StringEnumClause : ValueClause<StringItemKey>
    {
        /// <summary>
        /// Gets the string enum schema for building queries
        /// </summary>
        public StringEnumSchema Schema { get; protected set; }
        
        /// <summary>
        /// Gets the string enum schema
        /// </summary>
        /// <returns>XxxEnumSchema object</returns>
        public override MxFieldSchema GetSchema() { return this.Schema; }
        
        /// <summary>
        /// Creates a string enum clause with one or no string enum parameters
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">string field schema</param>
        public StringEnumClause(string op, StringEnumSchema sch) : base(op, sch.Code) 
        { 
            Schema = sch; 
        }
    
        /// <summary>
        /// Creates a string enum clause with one string enum parameter
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">string field schema</param>
        /// <param name="item">First parameter</param>
        public StringEnumClause(string op, StringEnumSchema sch, StringItemKey item) : base(op, sch.Code, item) 
        { 
            Schema = sch; 
        }

        /// <summary>
        /// Creates a string enum clause with two string enum parameters
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">string field schema</param>
        /// <param name="lb">First parameter</param>
        /// <param name="ub">Second parameter</param>
        public StringEnumClause(string op, StringEnumSchema sch, StringItemKey lb, StringItemKey ub) : base(op, sch.Code, lb, ub) 
        { 
            Schema = sch; 
        }

        /// <summary>
        /// Creates a string enum clause with multiple string enum parameters
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">string field schema</param>
        /// <param name="items">Collection of parameters</param>
        public StringEnumClause(string op, StringEnumSchema sch, System.Collections.Generic.IEnumerable<StringItemKey> items) : base(op, sch.Code, items) 
        {
            Schema = sch;
        }

        /// <summary>
        /// Serializes current string enum clause object into XML
        /// </summary>
        /// <returns>XML-serialized object as string</returns>
        public override string ToXml() {
            // Each item becomes one child element, so the item count and order survive the round
            // trip through ParseXml. An item without a value is written as an empty element rather
            // than skipped, which keeps its position in the list.
            XElement xml = new XElement(StringTableLoader.GetString(58921));
            if (this.Items != null) {
                foreach (StringItemKey nk in Items) {
                    // The value must convert to an Int32, or Convert.ToInt32 throws and no XML is
                    // produced. It is written as integer text and read back by ParseXml as that
                    // same text.
                    if (nk.HasValue) xml.Add(new XElement(StringTableLoader.GetString(31508), System.Convert.ToInt32(nk.Value)));
                    else xml.Add(new XElement(StringTableLoader.GetString(31508)));
                }
            }
            return XmlSchema.XmlToString(new XDocument(new XDeclaration(StringTableLoader.GetString(62523), StringTableLoader.GetString(58928), null), new XElement(StringTableLoader.GetString(58942), xml)));
        }

        /// <summary>
        /// De-serializes an XML string into current string enum clause object
        /// </summary>
        /// <param name="xml">XML-serialized object as string</param>
        public override void ParseXml(string xml) {
            XDocument clause = XmlSchema.StringToXml(xml);
            // This replaces the whole item list, and only the item elements are read. An empty
            // element becomes a key without a value, so the empty elements written by ToXml come
            // back as empty keys.
            items = clause.Descendants(StringTableLoader.GetString(31508)).Select(n => { return n.IsEmpty ? new StringItemKey() : new StringItemKey(n.Value); }).ToList();
        }

        /// <summary>
        /// Converts current clause into a human-readable format
        /// </summary>
        /// <returns>The name, operator and parameters of clause</returns>
        public override string ToString()
        {
            // With more than two items only the first and last are shown, so a list of five prints
            // as "lower-upper". Exactly two print as "[lower;upper]", and one prints alone. If
            // there is no value, only the field id and operator are shown.
            return
                HasValue
                ? (
                    Count > 2
                        ? string.Format("(ES({0} {1} {2}-{3})", Schema.Code.ID, OP, LowerItem.ToString(), UpperItem.ToString())
                        : (
                            Count == 2
                                ? string.Format("(ES({0} {1} [{2};{3}])", Schema.Code.ID, OP, LowerItem.ToString(), UpperItem.ToString())
                                : string.Format("(ES({0} {1} {2})", Schema.Code.ID, OP, LowerItem.ToString())
                        )
                )
                : string.Format("(ES({0} {1})", Schema.Code.ID, OP);
        }
    }
}
