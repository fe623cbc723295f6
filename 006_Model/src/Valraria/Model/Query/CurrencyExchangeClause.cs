using System.Collections.Generic;

namespace Valraria.Model.Query
{
	/// <summary>
	/// Represent a filter on CurrencyExchange field.
	/// String comparison between value of this field (Schema/Code) and item or range of items.
	/// Possible operations: Equal, Between,...
	/// </summary>
	public class CurrencyExchangeClause : ValueClause<ICurrencyExchangeObject>
	{
		/// <summary>
		/// Schema defining field.
		/// </summary>
		public CurrencyExchangeSchema Schema { get; protected set; }

		/// <summary>
		/// Gives the shared query code the general field schema.
		/// </summary>
		public override MxFieldSchema GetSchema()
		{ return Schema; }

		/// <summary>
		/// To find parents, group of items that match parent Schema.
		/// No items in group.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of CurrencyExchange field</param>
		public CurrencyExchangeClause(string op, CurrencyExchangeSchema sch)
			: base(op, sch.Code)
		{
			// GetSchema and ToString depend on Schema, so every constructor sets it.
			Schema = sch;
		}// CurrencyExchangeClause

		/// <summary>
		/// To find children, group of items that match parent item.
		/// List equal to one item.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of CurrencyExchange field</param>
		/// <param name="obj">a single CurrencyExchange object </param>
		public CurrencyExchangeClause(string op, CurrencyExchangeSchema sch, ICurrencyExchangeObject obj)
			: base(op, sch.Code, obj)
		{
			Schema = sch;
		}// CurrencyExchangeClause

		/// <summary>
		/// Range of items.
		/// List equal to all CurrencyExchange values between lower value (boundary includided) and upper value (boundary not included).
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of CurrencyExchange field</param>
		/// <param name="lb">lower boundary item</param>
		/// <param name="ub">upper boundary (not included) item</param>
		public CurrencyExchangeClause(string op, CurrencyExchangeSchema sch, ICurrencyExchangeObject lb, ICurrencyExchangeObject ub)
			: base(op, sch.Code, lb, ub)
		{
			Schema = sch;
		}// CurrencyExchangeClause

		/// <summary>
		/// In a list of CurrencyExchange items.
		/// List equal to a list of CurrencyExchange items.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of CurrencyExchange field</param>
		/// <param name="items"> list of objects, any object of which matching will fulfill this clause</param>
		public CurrencyExchangeClause(string op, CurrencyExchangeSchema sch, IEnumerable<ICurrencyExchangeObject> items)
			: base(op, sch.Code, items)
		{
			Schema = sch;
		}// CurrencyExchangeClause

		/// <summary>
		/// Shows operator and field code only, without any values.
		/// </summary>
		public override string ToString()
		{
			return  $"{OP}&{Schema.Code}";
		}
	}
}
