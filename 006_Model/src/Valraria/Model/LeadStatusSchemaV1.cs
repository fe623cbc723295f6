/*
 * Integer-backed status field with options. It maps stored 1, 2 and 3 to Active, Converted and
 * Archived, and every other value to Unqualified.
 */
namespace Valraria.Model
{
	public class LeadStatusSchemaV1 : RefIntegerSchema
	{
		public enum Status
		{
			Unqualified,
			Active,
			Converted,
			Archived
		}

		public LeadStatusSchemaV1(IAccessContext ctx, FieldCode code)
			: base(ctx, code)
		{
			base.HasOption = true;
		}

		/// <summary>
		/// For example, 0, -1 or 7 all give Unqualified.
		/// </summary>
		public static Status Data2Status(int value)
		{
			switch (value)
			{
			case 1:
				return Status.Active;
			case 2:
				return Status.Converted;
			case 3:
				return Status.Archived;
			default:
				return Status.Unqualified;
			}
		}

		public override string GetDisplayValue(int value)
		{
			// Customization labels are pre-read once, when the cache is not yet filled.
			if (!AContext.CustomizationLabel.Cached)
			{
				AContext.CustomizationLabel.PreRead(AContext);
			}
			switch (value)
			{
			// The default branch covers 0 and out-of-range values, as Data2Status does.
			default:
				return AContext.CustomizationLabel.Get(StringTableLoader.GetString(52270), StringTableLoader.GetString(50114));
			case 1:
				return AContext.CustomizationLabel.Get(StringTableLoader.GetString(63659), StringTableLoader.GetString(26380));
			case 2:
				return AContext.CustomizationLabel.Get(StringTableLoader.GetString(50134), StringTableLoader.GetString(50152));
			case 3:
				return AContext.CustomizationLabel.Get(StringTableLoader.GetString(50162), StringTableLoader.GetString(50059));
			}
		}
	}
}
