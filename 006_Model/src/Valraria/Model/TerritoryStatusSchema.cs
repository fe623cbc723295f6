/*
 * Integer field schema whose display text comes from the customization label cache for a fixed set
 * of status values.
 */
namespace Valraria.Model
{
	public class TerritoryStatusSchema : RefIntegerSchema
	{
		/// <summary>
		/// Only these five integers have their own labels.
		/// </summary>
		public enum Status
		{
			Unassigned = 0,
			Unaligned = 1,
			SetByUser = 101,
			SetByRule = 102,
			SetByManager = 201
		}

		public TerritoryStatusSchema(IAccessContext ctx, FieldCode code)
			: base(ctx, code)
		{
		}

		public override string GetDisplayValue(int value)
		{
			string result = string.Empty;
			// Labels are loaded once before the first lookup.
			if (!AContext.CustomizationLabel.Cached)
			{
				AContext.CustomizationLabel.PreRead(AContext);
			}
			switch ((Status)value)
			{
			case Status.Unassigned:
				result = AContext.CustomizationLabel.Get("Extensions/System AbEntry/Internal", "Internal State: Never defined");
				break;
			case Status.Unaligned:
				result = AContext.CustomizationLabel.Get("Extensions/System AbEntry/Internal", "Internal State: Not aligned");
				break;
			case Status.SetByUser:
				result = AContext.CustomizationLabel.Get("Extensions/System AbEntry/Internal", "Internal State: Set by User");
				break;
			case Status.SetByRule:
				result = AContext.CustomizationLabel.Get("Extensions/System AbEntry/Internal", "Internal State: Set by Territory Rules");
				break;
			case Status.SetByManager:
				result = AContext.CustomizationLabel.Get("Extensions/System AbEntry/Internal", "Internal State: Set by Manager");
				break;
			// Any other integer, for example 5, falls through to the "Non-" label instead of
			// failing the cast.
			default:
				result = AContext.CustomizationLabel.Get("Extensions/System AbEntry/Internal", "Internal State: Non-");
				break;
			}
			return result;
		}
	}
}
