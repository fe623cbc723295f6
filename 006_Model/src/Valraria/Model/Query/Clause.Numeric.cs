/*
 * Clause on a floating-point numeric field that holds the NumericSchema and exposes its bounds as
 * doubles. It stores its values in the same XML form as the integer clause, with an empty value
 * element for an item without a value, and ParseXml reads that form back into INumeric items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using Valraria.Data.Schema;
using Valraria.Model.Schema;

namespace Valraria.Model.Query
{
    public class NumericClause : ValueClause<INumeric>
    {
        #region Construction

        #region Properties

        public NumericSchema Schema { get; protected set; }

        public override MxFieldSchema GetSchema() { return Schema; }

        /// <summary>
        /// Value and LowerValue both return the lower item's value; UpperValue returns the upper
        /// one.
        /// </summary>
        public double Value { get { return LowerItem.Value; } }

        public double LowerValue { get { return LowerItem.Value; } }

        public double UpperValue { get { return UpperItem.Value; } }

        #endregion

        public NumericClause(string op, NumericSchema sch) 
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        public NumericClause(string op, NumericSchema sch, INumeric item)
            : base(op, sch.Code, item)
        {
            Schema = sch;
        }

        public NumericClause(string op, NumericSchema sch, INumeric lb, INumeric ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }

        public NumericClause(string op, NumericSchema sch, IEnumerable<INumeric> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }
        #endregion

        #region XML Generation

        /// <summary>
        /// Each double is written as XElement content, which formats it with XML number rules, so
        /// the text does not depend on the current culture.
        /// </summary>
        public override string ToXml()
        {
            var e = new XElement("values");

            if (Items != null)
            {
                foreach (INumeric v in Items)
                {
                    if (v.HasValue)
                    {
                        e.Add(new XElement("value", v.Value));
                    }
                    else
                    {
                        e.Add(new XElement("value"));
                    }
                }
            }

            return XmlSchema.XmlToString(
                new XDocument(
                    new XDeclaration("1.0", "UTF-8", null),
                        new XElement("condition", e)
                )
            );
        }

        /// <summary>
        /// Rebuilds the whole item list from the value elements in document order, one INumeric per
        /// element.
        /// </summary>
        public override void ParseXml(string xml)
        {
            var doc = XmlSchema.StringToXml(xml);
            items = new List<INumeric>(doc.Descendants("value").Select(c => InNumerciParse(c)));
        }
        #endregion

        /// <summary>
        /// Prints a two-bound range when HasValues holds and a single lower value otherwise. With
        /// no value it prints only the operator and schema code.
        /// </summary>
        public override string ToString()
        {
            if (HasValue)
            {
                if (HasValues)
                {
                    return string.Format("{0} Schema = \"{1}\" [{2}..{3}]", OP, Schema.Code.ToString(), LowerItem.ToString(), UpperItem.ToString());
                }
                return string.Format("{0} Schema = \"{1}\" [{2}]", OP, Schema.Code.ToString(), LowerItem.ToString());
            }
            return string.Format("{0} Schema = \"{1}\"", OP, Schema.Code.ToString());
        }

        /// <summary>
        /// The schema creates the Numeric first, and a self-closing element leaves it without a
        /// value. Otherwise the explicit double cast parses the text with XML number rules and
        /// throws FormatException on text that is not a number.
        /// </summary>
        private Numeric InNumerciParse(XElement c)
        {
            var d = Schema.CreateObject<Numeric>();
            if (!c.IsEmpty)
                d.Value = (double)c;
            return d;
        }
    }
}
