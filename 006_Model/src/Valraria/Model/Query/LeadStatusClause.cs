using System.Collections.Generic;

namespace Valraria.Model.Query
{
	/// <summary>
	/// Represent a filter on LeadStatus field.
	/// String comparison between value of this field (Schema/Code) and item or range of items.
	/// Possible operations: Equal, Between,...
	/// </summary>
	public class LeadStatusClause : ValueClause<LeadStatus>
	{
		/// <summary>
		/// Schema defining field.
		/// </summary>
		public LeadStatusSchema Schema { get; protected set; }

		/// <summary>
		/// Gives shared query code the typed schema as the general field schema.
		/// </summary>
		public override MxFieldSchema GetSchema()
		{ return Schema; }

		/// <summary>
		/// To find parents, group of items that match parent Schema.
		/// No items in group.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of LeadStatus field</param>
		public LeadStatusClause(string op, LeadStatusSchema sch)
			: base(op, sch.Code)
		{
			// Every constructor stores sch, because GetSchema returns it to callers.
			Schema = sch;
		}// LeadStatusClause

		/// <summary>
		/// To find children, group of items that match parent item.
		/// List equal to one item.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of LeadStatus field</param>
		/// <param name="item">a single LeadStatus object </param>
		public LeadStatusClause(string op, LeadStatusSchema sch, LeadStatus item)
			: base(op, sch.Code, item)
		{
			Schema = sch;
		}// LeadStatusClause

		/// <summary>
		/// Range of items.
		/// List equal to all LeadStatus values between lower value (boundary includided) and upper value (boundary not included).
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of LeadStatus field</param>
		/// <param name="lb">lower boundary item</param>
		/// <param name="ub">upper boundary (not included) item</param>
		public LeadStatusClause(string op, LeadStatusSchema sch, LeadStatus lb, LeadStatus ub)
			: base(op, sch.Code, lb, ub)
		{
			Schema = sch;
		}// LeadStatusClause

		/// <summary>
		/// In a list of LeadStatus items.
		/// List equal to a list of LeadStatus items.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of LeadStatus field</param>
		/// <param name="items"> list of objects, any object of which matching will fulfill this clause</param>
		public LeadStatusClause(string op, LeadStatusSchema sch, IEnumerable<LeadStatus> items)
			: base(op, sch.Code, items)
		{
			Schema = sch;
		}// LeadStatusClause
	}
}
