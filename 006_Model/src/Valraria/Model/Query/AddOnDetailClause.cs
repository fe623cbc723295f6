using System.Collections.Generic;

namespace Valraria.Model.Query
{
	/// <summary>
	/// Represent a filter on AddOnDetail field.
	/// String comparison between value of this field (Schema/Code) and item or range of items.
	/// Possible operations: Equal, Between,...
	/// </summary>
	public class AddOnDetailClause : ValueClause<IAddOnDetailObject>
	{
		/// <summary>
		/// Schema defining field.
		/// </summary>
		public AddOnDetailSchema Schema { get; protected set; }

		/// <summary>
		/// Returns the typed schema as its general field schema so shared query code can read the
		/// field.
		/// </summary>
		public override MxFieldSchema GetSchema()
		{ return Schema; }

		/// <summary>
		/// To find parents, group of items that match parent Schema.
		/// No items in group.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of AddOnDetail field</param>
		public AddOnDetailClause(string op, AddOnDetailSchema sch)
			: base(op, sch.Code)
		{
			// Schema must be set in every constructor; GetSchema and ToString read it without a
			// null check.
			Schema = sch;
		}// AddOnDetailClause

		/// <summary>
		/// To find children, group of items that match parent item.
		/// List equal to one item.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of AddOnDetail field</param>
		/// <param name="obj">a single AddOnDetail object </param>
		public AddOnDetailClause(string op, AddOnDetailSchema sch, IAddOnDetailObject obj)
			: base(op, sch.Code, obj)
		{
			Schema = sch;
		}// AddOnDetailClause

		/// <summary>
		/// Range of items.
		/// List equal to all AddOnDetail values between lower value (boundary includided) and upper value (boundary not included).
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of AddOnDetail field</param>
		/// <param name="lb">lower boundary item</param>
		/// <param name="ub">upper boundary (not included) item</param>
		public AddOnDetailClause(string op, AddOnDetailSchema sch, IAddOnDetailObject lb, IAddOnDetailObject ub)
			: base(op, sch.Code, lb, ub)
		{
			Schema = sch;
		}// AddOnDetailClause

		/// <summary>
		/// In a list of AddOnDetail items.
		/// List equal to a list of AddOnDetail items.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of AddOnDetail field</param>
		/// <param name="items"> list of objects, any object of which matching will fulfill this clause</param>
		public AddOnDetailClause(string op, AddOnDetailSchema sch, IEnumerable<IAddOnDetailObject> items)
			: base(op, sch.Code, items)
		{
			Schema = sch;
		}// AddOnDetailClause

		/// <summary>
		/// Gives only operator and field code, with no values, so two clauses on the same field
		/// look alike.
		/// </summary>
		public override string ToString()
		{
			return  $"{OP}&{Schema.Code}";
		}
	}
}
