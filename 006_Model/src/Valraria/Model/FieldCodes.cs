namespace Valraria.Model
{
	/// <summary>
	/// Property codes of the campaign and interaction schemas; each names the property it stands for.
	/// UDFSeparator marks a user-defined field code ("$(typeId,0)"), and the Type* constants name key
	/// types.
	/// </summary>
	public static class FieldCodes
	{
		public const string AverageDealSize = "AverageDealSize";
		public const string CampaignCost = "CampaignCost";
		public const string Cost = "Cost";
		public const string Created = "Created";
		public const string CreatedBy = "CreatedBy";
		public const string CreationTime = "CreationTime";
		public const string Description = "Description";
		public const string ElapsedTime = "ElapsedTime";
		public const string ElapsedTimeMethod = "ElapsedTimeMethod";
		public const string EntityType = "EntityType";
		public const string Entity__File = "Entity__File";
		public const string Entity__Type = "Entity__Type";
		public const string Entity__UId = "Entity__UId";
		public const string Entity__UserType = "Entity__UserType";
		public const string Entry = "Entry";
		public const string EntryMultiple = "EntryMultiple";
		public const string ExternalCode = "ExternalCode";
		public const string FSimpleString = "FSimpleString";
		public const string File = "File";
		public const string FollowUpDate = "FollowUpDate";
		public const string Huid = "Huid";
		public const string InteractionDate = "InteractionDate";
		public const string InteractionStatus = "InteractionStatus";
		public const string IsPersonal = "IsPersonal";
		public const string Metadata = "Metadata";
		public const string Name = "Name";
		public const string Notes = "Notes";
		public const string Owner = "Owner";
		public const string ProjectedNumDeals = "ProjectedNumDeals";
		public const string SecStatus = "SecStatus";
		public const string StartDate = "StartDate";
		public const string Status = "Status";
		/// <summary>Codes of the standard item fields of a list, by the type of their value.</summary>
		public static class StdCode
		{
			public const string Int32 = "Int32";
		}
		public const string TooltipInteractionType = "TooltipInteractionType";
		public const string TooltipManager = "TooltipManager";
		public const string TypeEntityKey = "EntityKey";
		public const string TypeUid = "Uid";
		public const string UDFSeparator = "$";
		public const string UId = "UId";
		public const string UStringWOption = "UStringWOption";
		public const string UserType = "UserType";
		public const string ValidUserID = "ValidUserID";
	}
}
