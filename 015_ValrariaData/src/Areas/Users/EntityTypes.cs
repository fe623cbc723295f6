namespace Valraria.Data
{
	/// <summary>The kind of entity a row-level rights record belongs to (EntityRights, EntityRightsAccess).</summary>
	internal enum EntityTypes
	{
		Company,
		Contact,
		Opportunity,
	}
}
