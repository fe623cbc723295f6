using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Valraria.Model.Query
{
	/// <summary>
	/// Represent a filter on CaseStatus field.
	/// String comparison between value of this field (Schema/Code) and item or range of items.
	/// Possible operations: Equal, Between,...
	/// </summary>
	public class CaseStatusClause : ValueClause<ICaseStatus>
	{
		/// <summary>
		/// Schema defining field.
		/// </summary>
		public CaseStatusSchema Schema { get; protected set; }

		public override MxFieldSchema GetSchema()
		{ return Schema; }

		/// <summary>
		/// To find parents, group of items that match parent Schema.
		/// No items in group.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of CaseStatus field</param>
		public CaseStatusClause(string op, CaseStatusSchema sch)
			: base(op, sch.Code)
		{
			Schema = sch;
		}// CaseStatusClause

		/// <summary>
		/// To find children, group of items that match parent item.
		/// List equal to one item.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of CaseStatus field</param>
		/// <param name="item">a single CaseStatus object </param>
		public CaseStatusClause(string op, CaseStatusSchema sch, ICaseStatus item)
			: base(op, sch.Code, item)
		{
			Schema = sch;
		}// CaseStatusClause

		/// <summary>
		/// Range of items.
		/// List equal to all CaseStatus values between lower value (boundary includided) and upper value (boundary not included).
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of CaseStatus field</param>
		/// <param name="lb">lower boundary item</param>
		/// <param name="ub">upper boundary (not included) item</param>
		public CaseStatusClause(string op, CaseStatusSchema sch, ICaseStatus lb, ICaseStatus ub)
			: base(op, sch.Code, lb, ub)
		{
			Schema = sch;
		}// CaseStatusClause

		/// <summary>
		/// In a list of CaseStatus items.
		/// List equal to a list of CaseStatus items.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of CaseStatus field</param>
		/// <param name="items"> list of objects, any object of which matching will fulfill this clause</param>
		public CaseStatusClause(string op, CaseStatusSchema sch, IEnumerable<ICaseStatus> items)
			: base(op, sch.Code, items)
		{
			Schema = sch;
		}// CaseStatusClause

		/// <summary>
		/// Each item becomes one CaseStatus element; an item with no key is written as an empty
		/// element so that ParseXml can restore it as a keyless item and the item count is kept.
		/// </summary>
		public override string ToXml()
		{
			var elt = new XElement("ListCaseStatus");
			if (Items != null)
				foreach (var obj in Items)
					if (obj.Key.HasValue)
						elt.Add(new XElement("CaseStatus", obj.Key.Value));
					else
						elt.Add(new XElement("CaseStatus"));
			return
				XmlSchema.XmlToString(new XDocument(
					  new XDeclaration("1.0", "UTF-8", null)
					, new XElement("CaseStatusClause",
						 elt
						)
					));
		}// ToXml

		/// <summary>
		/// Replaces the whole item list. Empty elements give a fresh object with no key; text that
		/// TryParse cannot read also leaves the key unset, with no error.
		/// </summary>
		public override void ParseXml(string xml)
		{
			XDocument doc = XmlSchema.StringToXml(xml);
			// Descendants finds CaseStatus elements at any depth, in document order, so order from
			// ToXml is kept.
			items = doc.Descendants("CaseStatus").Select(v => ParseCaseStatus(v)).ToList<ICaseStatus>();
			CaseStatus ParseCaseStatus(XElement elt)
			{
				var res = Schema.CreateObject<CaseStatus>();
				if (!elt.IsEmpty)
					res.Key.TryParse(elt.Value);
				return res;
			}// ParseCaseStatus
		}// ParseXml

		/// <summary>
		/// Zero items give "Empty"; one item prints its key; two print the bounds; more print the
		/// first and last with an ellipsis. Value.Key.Value is read directly, so an item without a
		/// key is not allowed here.
		/// </summary>
		public override string ToString()
		{
			switch (Count)
			{
				case 0:
					return string.Format("{0}{1}Empty", Schema.Code.ID, OP);
				case 1:
					return string.Format("{0}{1}{2})", Schema.Code.ID, OP, Value.Key.Value);
				case 2:
					return string.Format("{0}{1}({2},{3})", Schema.Code.ID, OP, LowerItem.Key.Value, UpperItem.Key.Value);
				default:
					return string.Format("{0}{1}({2},{3}...)", Schema.Code.ID, OP, LowerItem.Key.Value, UpperItem.Key.Value); ;
			}
		}
	}
}
