/*
 * Resolves a few fixed string values to localized labels from the access context's customization
 * label cache.
 */
using Valraria.Model;

class LabelledStringSchema : RefStringSchema
{
	public LabelledStringSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
	{
		// Values are limited to 10 characters and offered as options.
		MaxLength = 10;
		HasOption = true;
	}

	public override string GetDisplayValue(IStringValue o)
	{
		string customization = string.Empty;
		if (ModelHelpers.HasValue(o))
		{
			// The label cache is loaded once before the first lookup.
			if (!AContext.CustomizationLabel.Cached)
			{
				AContext.CustomizationLabel.PreRead(AContext);
			}
			// Matching is case-insensitive through ToSysLower; any other value, or a value-less
			// one, gives an empty string.
			switch (ModelHelpers.ToSysLower(o.Value))
			{
				case "ma_config_appauth":
					customization = AContext.CustomizationLabel.Get("Administrative", "Web Self-Service");
					break;
				case "ma_config_views":
					customization = AContext.CustomizationLabel.Get("Administrative", "Views");
					break;
				case "ma_config_webservice":
					customization = AContext.CustomizationLabel.Get("Administrative", "Web Service");
					break;
			}
		}
		return customization;
	}
}
