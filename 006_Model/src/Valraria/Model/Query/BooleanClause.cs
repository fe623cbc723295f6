/*
 * Query condition on a boolean field, with a compact XML form. Values are kept as IBooleanValue
 * items in the ValueClause base, and a plain bool can be wrapped through the schema's
 * CreateObject. ToXml and ParseXml turn the item list into a CONSTRAINT document and back, writing
 * true as 1 and false as 0. ToString gives a short readable form chosen by item count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Valraria.Model.Query
{
    public class BooleanClause : ValueClause<IBooleanValue>
    {
        public BooleanSchema Schema { get; protected set; }

        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        // Convenience properties for simple comparison
        public bool Value { get { return this.LowerItem.Value; } }
        public bool LowerValue { get { return this.LowerItem.Value; } }
        public bool UpperValue { get { return this.UpperItem.Value; } }

        public BooleanClause(string op, BooleanSchema sch) : base(op, sch.Code)
        {
            this.Schema = sch;
        }
        /// <summary>
        /// Wraps the bool in a new BooleanFieldValue made by the schema, then stores it with
        /// SetValue; Schema is assigned first because CreateObject is called on it.
        /// </summary>
        public BooleanClause(string op, BooleanSchema sch, bool value) : base(op, sch.Code)
        {
            this.Schema = sch;
            BooleanFieldValue val = this.Schema.CreateObject<BooleanFieldValue>();
            val.Value = value;
            this.SetValue(val);
        }
        public BooleanClause(string op, BooleanSchema sch, IBooleanValue value) : base(op, sch.Code, value)
        {
            this.Schema = sch;
        }
        public BooleanClause(string op, BooleanSchema sch, IBooleanValue lb, IBooleanValue ub) : base(op, sch.Code, lb, ub)
        {
            this.Schema = sch;
        }
        public BooleanClause(string op, BooleanSchema sch, IEnumerable<IBooleanValue> items) : base(op, sch.Code, items)
        {
            this.Schema = sch;
        }

        /// <summary>
        /// Example: items true, false and one without a value give CONSTRAINT/UDFITEM with children
        /// V=1, V=0 and an empty V; a null item list gives an empty UDFITEM.
        /// </summary>
        public override string ToXml()
        {
            XElement elem = new XElement("UDFITEM");
            if (this.Items != null)
            {
                foreach (var item in this.Items)
                {
                    if (item.HasValue)
                    {
                        elem.Add(new XElement("V", item.Value ? 1 : 0));
                    }
                    else
                    {
                        elem.Add(new XElement("V"));
                    }
                }

            }

            return XmlSchema.XmlToString(new XDocument(
                new XDeclaration("1.0", "utf-16", null),
                new XElement("CONSTRAINT", elem)));
        }
        public override void ParseXml(string xml)
        {
            XDocument doc = XmlSchema.StringToXml(xml);
            // Replaces the whole item list. Every V element anywhere in the document becomes a new
            // BooleanFieldValue: an empty V stays unset, "0" gives false, any other integer such
            // as "2" gives true, and non-numeric text makes Convert.ToInt32 throw.
            this.items = doc.Descendants("V").Select(e => { BooleanFieldValue item = this.Schema.CreateObject<BooleanFieldValue>(); if (!e.IsEmpty) item.Value = Convert.ToInt32(e.Value) == 0 ? false : true; return item; }).ToList<IBooleanValue>();

        }

        public override string ToString()
        {
            // Count 0 prints "none", 1 the single value, 2 a from/to range, and more only the
            // first two values followed by "..."; a missing value shows as NULL.
            switch (Count)
            {
                case 0:
                    return string.Format("{0} {1} none", this.Schema.Code.ID, this.OP);
                case 1:
                    return string.Format("{0} {1} {2}", this.Schema.Code.ID, this.OP, ModelHelpers.HasValue(this.LowerItem) ? this.LowerItem.Value.ToString() : "NULL");
                case 2:
                    return string.Format("{0} {1} (from {2} to {3})", this.Schema.Code.ID, this.OP, ModelHelpers.HasValue(this.LowerItem) ? this.LowerItem.Value.ToString() : "NULL", ModelHelpers.HasValue(this.UpperItem) ? this.UpperItem.Value.ToString() : "NULL");
                default:
                    return string.Format("{0} {1} ({2}, {3}, ...) ", this.Schema.Code.ID, this.OP, ModelHelpers.HasValue(this.LowerItem) ? this.LowerItem.Value.ToString() : "NULL", ModelHelpers.HasValue(this.UpperItem) ? this.UpperItem.Value.ToString() : "NULL");
            }
        }
    }
}
