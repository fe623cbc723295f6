using System.Collections.Generic;

namespace Valraria.Model.Query
{
	/// <summary>
	/// Represent a filter on CaseStatusGroupKey field.
	/// String comparison between value of this field (Schema/Code) and item or range of items.
	/// Possible operations: Equal, Between,...
	/// </summary>
	public class CaseStatusGroupKeyClause : ValueClause<CaseStatusGroupKey>
	{
		/// <summary>
		/// Schema defining field.
		/// </summary>
		public CaseStatusGroupKeyEnumSchema Schema { get; protected set; }

		/// <summary>
		/// Returns the enum schema as the general field schema.
		/// </summary>
		public override MxFieldSchema GetSchema()
		{ return Schema; }

		/// <summary>
		/// To find parents, group of items that match parent Schema.
		/// No items in group.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of CaseStatusGroupKey field</param>
		public CaseStatusGroupKeyClause(string op, CaseStatusGroupKeyEnumSchema sch)
			: base(op, sch.Code)
		{
			// Each constructor keeps sch so that ToString and GetSchema can use it.
			Schema = sch;
		}// CaseStatusGroupKeyClause

		/// <summary>
		/// To find children, group of items that match parent item.
		/// List equal to one item.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of CaseStatusGroupKey field</param>
		/// <param name="item">a single CaseStatusGroupKey object </param>
		public CaseStatusGroupKeyClause(string op, CaseStatusGroupKeyEnumSchema sch, CaseStatusGroupKey item)
			: base(op, sch.Code, item)
		{
			Schema = sch;
		}// CaseStatusGroupKeyClause

		/// <summary>
		/// Range of items.
		/// List equal to all CaseStatusGroupKey values between lower value (boundary includided) and upper value (boundary not included).
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of CaseStatusGroupKey field</param>
		/// <param name="lb">lower boundary item</param>
		/// <param name="ub">upper boundary (not included) item</param>
		public CaseStatusGroupKeyClause(string op, CaseStatusGroupKeyEnumSchema sch, CaseStatusGroupKey lb, CaseStatusGroupKey ub)
			: base(op, sch.Code, lb, ub)
		{
			Schema = sch;
		}// CaseStatusGroupKeyClause

		/// <summary>
		/// In a list of CaseStatusGroupKey items.
		/// List equal to a list of CaseStatusGroupKey items.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of CaseStatusGroupKey field</param>
		/// <param name="items"> list of objects, any object of which matching will fulfill this clause</param>
		public CaseStatusGroupKeyClause(string op, CaseStatusGroupKeyEnumSchema sch, IEnumerable<CaseStatusGroupKey> items)
			: base(op, sch.Code, items)
		{
			Schema = sch;
		}// CaseStatusGroupKeyClause

		/// <summary>
		/// HasValues picks the pair form. Unlike the Long clause, a list of more than two items
		/// prints only the first and last, with no ellipsis, and the field appears as Code.ToString
		/// rather than its ID.
		/// </summary>
		public override string ToString()
		{
			if (HasValue)
			{
				if (HasValues)
					return string.Format("{0}{1}({2},{3})", OP, Schema.Code.ToString(), LowerItem.Value, UpperItem.Value);
				else
					return string.Format("{0}{1}({2})", OP, Schema.Code.ToString(), LowerItem.Value);
			}
			else
				return string.Format("{0}{1}Empty", OP, Schema.Code.ToString());
		}
	}
}
