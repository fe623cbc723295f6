/*
 * Clause on an integer field that holds the IntegerSchema, offers its bounds as plain ints and
 * round-trips its values through a small XML document. Values can come as value objects or as
 * plain ints; the int overloads build IntegerValue objects through the schema before handing them
 * to the base. ToXml writes one value element per item, empty for an item without a value.
 * ParseXml rebuilds the item list from those elements, keeping their order and count.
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
    #region IntegerClause

    public class IntegerClause : ValueClause<IIntegerValue>
    {
        #region Construction

        #region Properties

        public IntegerSchema Schema { get; protected set; }

        public override MxFieldSchema GetSchema() { return Schema; }

        /// <summary>
        /// Value and LowerValue both read the lower item; UpperValue reads the upper item.
        /// </summary>
        public int Value { get { return LowerItem.Value; } }

        public int LowerValue { get { return LowerItem.Value; } }

        public int UpperValue { get { return UpperItem.Value; } }

        #endregion

        public IntegerClause(string op, IntegerSchema sch) 
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        public IntegerClause(string op, IntegerSchema sch, IIntegerValue item) 
            : base(op, sch.Code, item)
        {
            Schema = sch;
        }

        public IntegerClause(string op, IntegerSchema sch, IIntegerValue lb, IIntegerValue ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }

        public IntegerClause(string op, IntegerSchema sch, IEnumerable<IIntegerValue> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }

        /// <summary>
        /// The int is wrapped in an IntegerValue made by the schema's CreateObject and then set as
        /// the clause's single value.
        /// </summary>
        public IntegerClause(string op, IntegerSchema sch, int item)
            : base(op, sch.Code)
        {
            Schema = sch;
            var obj = sch.CreateObject<IntegerValue>();
            obj.Value = item;
            SetValue(obj);
        }

        /// <summary>
        /// Builds two IntegerValue objects and passes them as one list, lower first and upper
        /// second.
        /// </summary>
        public IntegerClause(string op, IntegerSchema sch, int lb, int ub)
            : base(op, sch.Code)
        {
            Schema = sch;
            var lRef = sch.CreateObject<IntegerValue>();
            lRef.Value = lb;

            var uRef = sch.CreateObject<IntegerValue>();
            uRef.Value = ub;

            SetValues(new IntegerValue[] { lRef, uRef });
        }

        #endregion

        #region XML Generation

        /// <summary>
        /// Example: items 3, one without a value, and 7 give
        /// &lt;condition&gt;&lt;values&gt;&lt;value&gt;3&lt;/value&gt;&lt;value
        /// /&gt;&lt;value&gt;7&lt;/value&gt;&lt;/values&gt;&lt;/condition&gt;. The empty element
        /// keeps its slot, so ParseXml gives back three items. When Items is null, the values
        /// element is written empty.
        /// </summary>
        public override string ToXml()
        {
            var e = new XElement("values");

            if (Items != null)
            {
                foreach (IIntegerValue v in Items)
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
        /// Replaces the item list with one entry per value element found anywhere in the document,
        /// in document order.
        /// </summary>
        public override void ParseXml(string xml)
        {
            var doc = XmlSchema.StringToXml(xml);
            items = new List<IIntegerValue>(doc.Descendants("value").Select(c => InIntergerParse(c)));
        }
        #endregion

        /// <summary>
        /// With more than two items the text shows only the lower and upper item and marks the
        /// count as unknown. Two items show a bracketed range and one item shows a single value. A
        /// clause without values shows just the operator and field ID.
        /// </summary>
        public override string ToString()
        {
            if (HasValue)
            {
                if (Count > 2)
                {
                    return string.Format("{0} Schema = \"{1}\" {2}..{3} with unknown count", OP, Schema.Code.ID, LowerItem.ToString(), UpperItem.ToString());
                }
                else if (Count == 2)
                {
                    return string.Format("{0} Schema = \"{1}\" [{2}..{3}]", OP, Schema.Code.ID, LowerItem.ToString(), UpperItem.ToString());
                }
                return string.Format("{0} Schema = \"{1}\" [{2}]", OP, Schema.Code.ID, LowerItem.ToString());
            }
            return string.Format("{0} Schema = \"{1}\"", OP, Schema.Code.ID);
        }

        /// <summary>
        /// A self-closing element gives an IntegerValue with no Value set. Other text goes through
        /// Convert.ToInt32, which throws FormatException on non-numeric text and OverflowException
        /// outside the Int32 range.
        /// </summary>
        private IntegerValue InIntergerParse(XElement c)
        {
            if (!c.IsEmpty)
            {
                var d = Schema.CreateObject<IntegerValue>();
                d.Value = Convert.ToInt32(c.Value);
                return d;
            }
            return Schema.CreateObject<IntegerValue>();
        }
    }

    #endregion
}
