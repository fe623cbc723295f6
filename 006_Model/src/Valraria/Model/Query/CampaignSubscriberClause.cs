using System.Collections.Generic;

namespace Valraria.Model.Query
{
	/// <summary>
	/// Represent a filter on CampaignSubscriber field.
	/// String comparison between value of this field (Schema/Code) and item or range of items.
	/// Possible operations: Equal, Between,...
	/// </summary>
	public class CampaignSubscriberClause : ValueClause<ICampaignSubscriberObject>
	{
		/// <summary>
		/// Schema defining field.
		/// </summary>
		public CampaignSubscriberSchema Schema { get; protected set; }

		/// <summary>
		/// Exposes the typed schema to shared query code as a general field schema.
		/// </summary>
		public override MxFieldSchema GetSchema()
		{ return Schema; }

		/// <summary>
		/// To find parents, group of items that match parent Schema.
		/// No items in group.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of CampaignSubscriber field</param>
		public CampaignSubscriberClause(string op, CampaignSubscriberSchema sch)
			: base(op, sch.Code)
		{
			// Every constructor stores the schema because GetSchema and ToString use it unchecked;
			// a null sch already fails at sch.Code in the base call.
			Schema = sch;
		}// CampaignSubscriberClause

		/// <summary>
		/// To find children, group of items that match parent item.
		/// List equal to one item.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of CampaignSubscriber field</param>
		/// <param name="obj">a single CampaignSubscriber object </param>
		public CampaignSubscriberClause(string op, CampaignSubscriberSchema sch, ICampaignSubscriberObject obj)
			: base(op, sch.Code, obj)
		{
			Schema = sch;
		}// CampaignSubscriberClause

		/// <summary>
		/// Range of items.
		/// List equal to all CampaignSubscriber values between lower value (boundary includided) and upper value (boundary not included).
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch">schema of CampaignSubscriber field</param>
		/// <param name="lb">lower boundary item</param>
		/// <param name="ub">upper boundary (not included) item</param>
		public CampaignSubscriberClause(string op, CampaignSubscriberSchema sch, ICampaignSubscriberObject lb, ICampaignSubscriberObject ub)
			: base(op, sch.Code, lb, ub)
		{
			Schema = sch;
		}// CampaignSubscriberClause

		/// <summary>
		/// In a list of CampaignSubscriber items.
		/// List equal to a list of CampaignSubscriber items.
		/// </summary>
		/// <param name="op">logical operation: Equal</param>
		/// <param name="sch"> schema of CampaignSubscriber field</param>
		/// <param name="items"> list of objects, any object of which matching will fulfill this clause</param>
		public CampaignSubscriberClause(string op, CampaignSubscriberSchema sch, IEnumerable<ICampaignSubscriberObject> items)
			: base(op, sch.Code, items)
		{
			Schema = sch;
		}// CampaignSubscriberClause

		/// <summary>
		/// Lists operator and field code only; the items do not appear.
		/// </summary>
		public override string ToString()
		{
			return  $"{OP}&{Schema.Code}";
		}
	}
}
