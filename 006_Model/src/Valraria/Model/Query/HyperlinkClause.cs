using System.Collections.Generic;

namespace Valraria.Model.Query
{
	/// <summary>
	/// Represent a filter on Hyperlink field.
	/// String comparison between value of this field (Schema/Code) and item or range of items.
	/// Possible operations: Equal, Between,...
	/// </summary>
	public class HyperlinkClause : ValueClause<IHyperlink>
	{
		/// <summary>
		/// Schema defining field.
		/// </summary>
		public HyperlinkSchema Schema { get; protected set; }

		/// <summary>
		/// Hands out the typed schema as the general field schema.
		/// </summary>
		public override MxFieldSchema GetSchema()
		{ return Schema; }

		/// <summary>
		/// To find parents, group of items that match parent Schema.
		/// No items in group.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of Hyperlink field</param>
		public HyperlinkClause(string op, HyperlinkSchema sch)
			: base(op, sch.Code)
		{
			// Each constructor stores sch because ToString and GetSchema read it without checks.
			Schema = sch;
		}// HyperlinkClause

		/// <summary>
		/// To find children, group of items that match parent item.
		/// List equal to one item.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of Hyperlink field</param>
		/// <param name="item">a single Hyperlink object </param>
		public HyperlinkClause(string op, HyperlinkSchema sch, IHyperlink item)
			: base(op, sch.Code, item)
		{
			Schema = sch;
		}// HyperlinkClause

		/// <summary>
		/// Range of items.
		/// List equal to all Hyperlink values between lower value (boundary includided) and upper value (boundary not included).
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of Hyperlink field</param>
		/// <param name="lb">lower boundary item</param>
		/// <param name="ub">upper boundary (not included) item</param>
		public HyperlinkClause(string op, HyperlinkSchema sch, IHyperlink lb, IHyperlink ub)
			: base(op, sch.Code, lb, ub)
		{
			Schema = sch;
		}// HyperlinkClause

		/// <summary>
		/// In a list of Hyperlink items.
		/// List equal to a list of Hyperlink items.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of Hyperlink field</param>
		/// <param name="items"> list of objects, any object of which matching will fulfill this clause</param>
		public HyperlinkClause(string op, HyperlinkSchema sch, IEnumerable<IHyperlink> items)
			: base(op, sch.Code, items)
		{
			Schema = sch;
		}// HyperlinkClause

		/// <summary>
		/// Text depends on item count: none, one value, a pair of bounds, or the first and last of
		/// a longer list followed by an ellipsis.
		/// </summary>
		public override string ToString()
		{
			switch (Count)
			{
				case 0:
					return string.Format("{0}{1}Empty", Schema.Code.ID, OP);
				case 1:
					return string.Format("{0}{1}{2})", Schema.Code.ID, OP, Value.Value);
				case 2:
					return string.Format("{0}{1}({2},{3})", Schema.Code.ID, OP, LowerItem.Value, UpperItem.Value);
				default:
					return string.Format("{0}{1}({2},{3}...)", Schema.Code.ID, OP, LowerItem.Value, UpperItem.Value); ;
			}
		}
	}
}
