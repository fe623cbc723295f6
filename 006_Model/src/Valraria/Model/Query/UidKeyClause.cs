namespace Valraria.Model.Query
{
    using System;
    using System.Linq;    
    using System.Xml.Linq;

    /// <summary>
    /// Represents a clause based on UID key, containing a schema and UID keys, used for queries on references
    /// </summary>
    public class UidKeyClause : ValueClause<UidKey>
    {
        /// <summary>
        /// Gets the uid field schema for building queries
        /// </summary>
        public MxFieldSchema Schema { get; protected set; }
        
        /// <summary>
        /// Gets the uid field schema for building queries
        /// </summary>
        /// <returns>MxFieldSchema object</returns>
        public override MxFieldSchema GetSchema() { return this.Schema; }
        
        /// <summary>
        /// Creates a uid clause with one or no UID key parameters
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">UID field schema</param>
        public UidKeyClause(string op, MxFieldSchema sch) : base(op, sch.Code) 
        { 
            Schema = sch; 
        }
        
        /// <summary>
        /// Creates a uid clause with one UID key parameter
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">UID field schema</param>
        /// <param name="uid">First parameter</param>
        public UidKeyClause(string op, MxFieldSchema sch, string uid) : base(op, sch.Code) 
        { 
            Schema = sch;
            // The key is created through the schema so it belongs to this field's type before the
            // uid text is assigned. It is then added as the single parameter.
            var key = Schema.CreateObject<UidKey>();
            key.Assign(uid);
            AddValue(key);
        }

        /// <summary>
        /// Creates a uid clause with one UID key parameter
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">UID field schema</param>
        /// <param name="item">First parameter</param>
        public UidKeyClause(string op, MxFieldSchema sch, UidKey item) : base(op, sch.Code, item) 
        { 
            Schema = sch; 
        }

        /// <summary>
        /// Creates a uid clause with two UID key parameters
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">UID field schema</param>
        /// <param name="lb">First parameter</param>
        /// <param name="ub">Second parameter</param>
        public UidKeyClause(string op, MxFieldSchema sch, UidKey lb, UidKey ub) : base(op, sch.Code, lb, ub) 
        { 
            Schema = sch; 
        }

        /// <summary>
        /// Creates a uid clause with multiple UID key parameters
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">UID field schema</param>
        /// <param name="items">Collection of parameters</param>
        public UidKeyClause(string op, MxFieldSchema sch, System.Collections.Generic.IEnumerable<UidKey> items) : base(op, sch.Code, items) 
        { 
            Schema = sch; 
        }

        /// <summary>
        /// Checks if current object contains public reference(s)
        /// </summary>
        /// <returns>True if contains any public UID, false otherwise</returns>
        public bool ContainsPublic() 
        { 
            // An empty or null-free empty list never enters the loop, so it yields true. Any item
            // without a value also counts as public and returns true at once.
            bool contains_public = true;
            foreach(UidKey key in this.Items) 
            {
                // The first item that has no value or is public ends the scan with true. Only a
                // list whose items all have non-public values yields false.
                if (!key.HasValue || UidKey.IsPublic(key)) return true;
                else contains_public = false;
            }
            return contains_public;
        }

        /// <summary>
        /// Converts current clause into a human-readable format
        /// </summary>
        /// <returns>The name, operator and parameters of clause</returns>
        public override string ToString()
        {
            // Placeholder text stands in for missing bounds, so a range with an open end still
            // prints. The type name is appended with the given prefix stripped.
            int count = this.Count;
            // a single item without value ...
            if (count == 1 && !LowerItem.HasValue) return string.Format("(UID({0} {1} {2})", Schema.Code.ID, OP, typeof(UidKey).ToString().Replace(StringTableLoader.GetString(38249), ""));
            // two items - it's a range operation ...
            if (count == 2) return string.Format("(UID({0} {1} [{2};{3}]) {4}", Schema.Code.ID, OP, (LowerItem.HasValue ? LowerItem.Uid : StringTableLoader.GetString(31506)), (UpperItem.HasValue ? UpperItem.Uid : StringTableLoader.GetString(31506)), typeof(UidKey).ToString().Replace(StringTableLoader.GetString(38249), ""));
            // more than two items - it's a range operation with step ...
            if (count > 2) return string.Format("(UID({0} {1} {2}-{3}) {4}", Schema.Code.ID, OP, (LowerItem.HasValue ? LowerItem.Uid : StringTableLoader.GetString(31506)), (UpperItem.HasValue ? UpperItem.Uid : StringTableLoader.GetString(31506)), typeof(UidKey).ToString().Replace(StringTableLoader.GetString(38249), ""));            
            // otherwise, display only the first (lower) item as Uid ...
            return string.Format("(UID({0} {1} {2}) {3}", Schema.Code.ID, OP, LowerItem.Uid, typeof(UidKey).ToString().Replace(StringTableLoader.GetString(38249), ""));
        }
        
        /// <summary>
        /// Serializes current uid clause object into XML
        /// </summary>
        /// <returns>XML-serialized object as string</returns>
        public override string ToXml() {
            // Items without a value are written as empty elements, which keeps their positions for
            // ParseXml. Items with a value are written as their Uid text.
            XElement xml = new XElement(StringTableLoader.GetString(58921));
            if (this.Items != null) {
                foreach (UidKey uid in this.Items) {
                    if (uid.HasValue) xml.Add(new XElement(StringTableLoader.GetString(31508), uid.Uid));
                    else xml.Add(new XElement(StringTableLoader.GetString(31508)));
                }
            }
            return XmlSchema.XmlToString(new XDocument(new XDeclaration(StringTableLoader.GetString(62523), StringTableLoader.GetString(58928), null), new XElement(StringTableLoader.GetString(58942), xml)));
        }

        /// <summary>
        /// De-serializes an XML string into current uid clause object
        /// </summary>
        /// <param name="xml">XML-serialized object as string</param>
        public override void ParseXml(string xml) {
            XDocument clause = XmlSchema.StringToXml(xml);
            items = clause.Descendants(StringTableLoader.GetString(31508)).Select(n => { 
                // Every element yields a fresh key from the schema, including empty ones. This
                // keeps the parsed count equal to the written count, and only non-blank text is
                // assigned.
                UidKey key = this.Schema.CreateObject<UidKey>();                
                if (!n.IsEmpty && !string.IsNullOrEmpty(n.Value)) key.Assign(n.Value);
                return key;
            }).ToList();
        }
    }
}
