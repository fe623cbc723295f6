/*
 * Query condition on a UDF item field, with an XML form built from the items' keys. ToXml writes
 * each item's Key value as a V element under CONSTRAINT/UDFITEM. ParseXml rebuilds the item list
 * by creating items through the schema and parsing each key back, and ToString picks its layout
 * from the item count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Valraria.Model.Query
{
    public class UdfItemClause : ValueClause<IUdfItem>
    {
        public UdfItemSchema Schema { get; protected set; }
        

        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public UdfItemClause(string op, UdfItemSchema sch) : base(op, sch.Code)
        {
            this.Schema = sch;
        }
        public UdfItemClause(string op, UdfItemSchema sch, IUdfItem item) : base(op, sch.Code, item)
        {
            this.Schema = sch;
        }
        public UdfItemClause(string op, UdfItemSchema sch, IUdfItem lb, IUdfItem up) : base(op, sch.Code, lb, up)
        {
            this.Schema = sch;
        }
        public UdfItemClause(string op, UdfItemSchema sch, IEnumerable<IUdfItem> items) : base(op, sch.Code, items)
        {
            this.Schema = sch;
        }
        /// <summary>
        /// With one or two arguments, C# picks the single-item or bound constructors, because those
        /// apply without expanding params; three or more items, or an array, land here.
        /// </summary>
        public UdfItemClause(string op, UdfItemSchema sch, params IUdfItem[] items) : base(op, sch.Code, items)
        {
            this.Schema = sch;
        }
        
        /// <summary>
        /// An item whose Key has no value becomes an empty V, which ParseXml turns back into an
        /// item with an unparsed key.
        /// </summary>
        public override string ToXml()
        {
            XElement elem = new XElement("UDFITEM");
            if (this.Items != null)
            {
                foreach (var item in this.Items)
                {
                    if (item.Key.HasValue)
                    {
                        elem.Add(new XElement("V", item.Key.Value));
                    }
                    else
                    {
                        elem.Add(new XElement("V"));
                    }
                }

            }

            return XmlSchema.XmlToString(new XDocument(
                new XDeclaration("1.0", "utf-16", null),
                new XElement("CONSTRAINT", elem))) ;
        }
        public override void ParseXml(string xml)
        {
            XDocument doc = XmlSchema.StringToXml(xml);
            // Replaces the item list. Each V anywhere in the document yields one new UdfItem made
            // by the schema, and only non-empty elements are parsed into its Key.
            this.items = doc.Descendants("V").Select(e => { UdfItem item = this.Schema.CreateObject<UdfItem>(); if(!e.IsEmpty) item.Key.TryParse(e.Value);  return item; }).ToList<IUdfItem>();

        }

        public override string ToString()
        {
            // Count chooses the layout: 0 gives "none", 1 the key of Value, 2 a from/to range of
            // the lower and upper keys, and more the first two keys followed by "...".
            int itemcountstatus = this.Count;
            switch (itemcountstatus)
            {
                case 0:
                    return string.Format("udf.{0} {1} none", this.Schema.Code.ID, this.OP);
                case 1:
                    return string.Format("udf.{0} {1} {2}", this.Schema.Code.ID, this.OP, this.Value.Key.Value);
                case 2:
                    return string.Format("udf.{0} {1} (from {2} to {3})", this.Schema.Code.ID, this.OP, this.LowerItem.Key.Value, this.UpperItem.Key.Value);
                default:
                    return string.Format("udf.{0} {1} ({2}, {3}, ...) ", this.Schema.Code.ID, this.OP, this.LowerItem.Key.Value, this.UpperItem.Key.Value);
            }
        }
    }
}
