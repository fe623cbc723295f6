using System.Collections.Generic;

namespace Valraria.Model.Query
{
	/// <summary>
	/// Represent a filter on Interaction field.
	/// String comparison between value of this field (Schema/Code) and item or range of items.
	/// Possible operations: Equal, Between,...
	/// </summary>
	public class InteractionClause : ValueClause<IInteractionObject>
	{
		/// <summary>
		/// Schema defining field.
		/// </summary>
		public InteractionSchema Schema { get; protected set; }

		/// <summary>
		/// Returns the typed schema for code that only knows the general field schema.
		/// </summary>
		public override MxFieldSchema GetSchema()
		{ return Schema; }

		/// <summary>
		/// To find parents, group of items that match parent Schema.
		/// No items in group.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of Interaction field</param>
		public InteractionClause(string op, InteractionSchema sch)
			: base(op, sch.Code)
		{
			// Schema is required by GetSchema and ToString in every instance, so each constructor
			// assigns it.
			Schema = sch;
		}// InteractionClause

		/// <summary>
		/// To find children, group of items that match parent item.
		/// List equal to one item.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of Interaction field</param>
		/// <param name="obj">a single Interaction object </param>
		public InteractionClause(string op, InteractionSchema sch, IInteractionObject obj)
			: base(op, sch.Code, obj)
		{
			Schema = sch;
		}// InteractionClause

		/// <summary>
		/// Range of items.
		/// List equal to all Interaction values between lower value (boundary includided) and upper value (boundary not included).
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of Interaction field</param>
		/// <param name="lb">lower boundary item</param>
		/// <param name="ub">upper boundary (not included) item</param>
		public InteractionClause(string op, InteractionSchema sch, IInteractionObject lb, IInteractionObject ub)
			: base(op, sch.Code, lb, ub)
		{
			Schema = sch;
		}// InteractionClause

		/// <summary>
		/// In a list of Interaction items.
		/// List equal to a list of Interaction items.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of Interaction field</param>
		/// <param name="items"> list of objects, any object of which matching will fulfill this clause</param>
		public InteractionClause(string op, InteractionSchema sch, IEnumerable<IInteractionObject> items)
			: base(op, sch.Code, items)
		{
			Schema = sch;
		}// InteractionClause

		/// <summary>
		/// Describes the clause by operator and field code alone, leaving out values.
		/// </summary>
		public override string ToString()
		{
			return  $"{OP}&{Schema.Code}";
		}
	}
}
