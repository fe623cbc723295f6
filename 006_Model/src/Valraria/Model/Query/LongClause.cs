using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Valraria.Model.Query
{
	/// <summary>
	/// Represent a filter on Long field.
	/// String comparison between value of this field (Schema/Code) and item or range of items.
	/// Possible operations: Equal, Between,...
	/// </summary>
	public class LongClause : ValueClause<ILongValue>
	{
		/// <summary>
		/// Schema defining field.
		/// </summary>
		public LongSchema Schema { get; protected set; }

		/// <summary>
		/// Returns the Long schema as the general field schema.
		/// </summary>
		public override MxFieldSchema GetSchema()
		{ return Schema; }

		/// <summary>
		/// Current value
		/// </summary>
		public long Value
		{
			// Same as LowerValue: for a single item the first item is the value. Reading it with
			// no items depends on LowerItem.
			get { return LowerItem.Value; }
		}// value

		/// <summary>
		/// Lower value in range, included.
		/// </summary>
		public long LowerValue
		{
			get { return LowerItem.Value; }
		}// LowerValue

		/// <summary>
		/// Upper value in range, not included.
		/// </summary>
		public long UpperValue
		{
			// Exclusive upper bound; for a range of 10 and 20 the matches run from 10 to 19.
			get { return UpperItem.Value; }
		}// UpperValue

		/// <summary>
		/// To find parents, group of items that match parent Schema.
		/// No items in group.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of Long field</param>
		public LongClause(string op, LongSchema sch)
			: base(op, sch.Code)
		{
			Schema = sch;
		}// LongClause

		/// <summary>
		/// To find children, group of items that match parent item.
		/// List equal to one item.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of Long field</param>
		/// <param name="item">a single Long object </param>
		public LongClause(string op, LongSchema sch, ILongValue item)
			: base(op, sch.Code, item)
		{
			Schema = sch;
		}// LongClause

		/// <summary>
		/// Range of items.
		/// List equal to all Long values between lower value (boundary includided) and upper value (boundary not included).
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of Long field</param>
		/// <param name="lb">lower boundary item</param>
		/// <param name="ub">upper boundary (not included) item</param>
		public LongClause(string op, LongSchema sch, ILongValue lb, ILongValue ub)
			: base(op, sch.Code, lb, ub)
		{
			Schema = sch;
		}// LongClause

		/// <summary>
		/// In a list of Long items.
		/// List equal to a list of Long items.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of Long field</param>
		/// <param name="items"> list of objects, any object of which matching will fulfill this clause</param>
		public LongClause(string op, LongSchema sch, IEnumerable<ILongValue> items)
			: base(op, sch.Code, items)
		{
			Schema = sch;
		}// LongClause

		/// <summary>
		/// To find children, group of items that match parent item.
		/// List equal to one item.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of Long field</param>
		/// <param name="item">a single Long object </param>
		public LongClause(string op, LongSchema sch, long item)
			: base(op, sch.Code)
		{
			Schema = sch;
            LongValue value = sch.CreateObject<LongValue>();
            value.Value = item;
 			SetValue(value);

		}// LongClause

		/// <summary>
		/// Range of items.
		/// List equal to all Long values between lower value (boundary includided) and upper value (boundary not included).
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of Long field</param>
		/// <param name="lb">lower boundary item</param>
		/// <param name="ub">upper boundary (not included) item</param>
		public LongClause(string op, LongSchema sch, long lb, long ub)
			: base(op, sch.Code)
		{
			Schema = sch;
			LongValue LowerValue = sch.CreateObject<LongValue>();
            LowerValue.Value = lb;
			LongValue UpperValue = sch.CreateObject<LongValue>();
            UpperValue.Value = ub;
			SetValues(new ILongValue[] { LowerValue, UpperValue });

		}// LongClause

		/// <summary>
		/// An item with no value is written as an empty Long element so the item count survives a
		/// save and load.
		/// </summary>
		public override string ToXml()
		{
			var elt = new XElement("ListLong");
			if (Items != null)
				foreach (var obj in Items)
					if (obj.HasValue)
						elt.Add(new XElement("Long", obj.Value));
					else
						elt.Add(new XElement("Long"));
			return
				XmlSchema.XmlToString(new XDocument(
					  new XDeclaration("1.0", "UTF-8", null)
					, new XElement("LongClause",
						 elt
						)
					));
		}// ToXml

		/// <summary>
		/// Replaces all items. Empty elements give a LongValue with no value; non-numeric text
		/// makes Convert.ToInt64 throw a FormatException, and a number beyond the long range throws
		/// an OverflowException.
		/// </summary>
		public override void ParseXml(string xml)
		{
			XDocument doc = XmlSchema.StringToXml(xml);
			items = doc.Descendants("Long").Select(v => ParseLong(v)).ToList<ILongValue>();
			LongValue ParseLong(XElement elt)
			{
				if (!elt.IsEmpty)
				{
					var res = Schema.CreateObject<LongValue>();
					res.Value = Convert.ToInt64(elt.Value);
					return res;
				}// if
				return Schema.CreateObject<LongValue>();
			}// ParseLong
		}// ParseXml

		/// <summary>
		/// Operator comes before the field code here, unlike the CaseStatus and Hyperlink clauses.
		/// More than two items print the first and last with an ellipsis.
		/// </summary>
		public override string ToString()
		{
			if (HasValue)
			{
				if (Count > 2) return string.Format("{0}{1}({2},{3}...)", OP, Schema.Code.ID, LowerItem.ToString(), UpperItem.ToString());
				else if (Count == 2) return string.Format("{0}{1}({2},{3})", OP, Schema.Code.ID, LowerItem.ToString(), UpperItem.ToString());
				else return string.Format("{0}{1}({2})", OP, Schema.Code.ID, LowerItem.ToString());
			}
			else
				return string.Format("{0}{1}Empty", OP, Schema.Code.ID);
		}
	}
}
