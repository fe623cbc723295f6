namespace Valraria.Model
{
	/// <summary>
	/// Property codes shared by the schemas and objects of the setup entities (widgets, tasks, territories,
	/// processes, recent and related entries); each names the property it stands for.
	/// </summary>
	public static class FieldName
	{
		public const string CODE = "CODE";
		public const string Category = "Category";
		public const string CreatedBy = "CreatedBy";
		public const string DATE_TIME = "DATE_TIME";
		public const string DOCUMENT_VERSION_ID = "DOCUMENT_VERSION_ID";
		public const string DateTime = "DateTime";
		public const string ENTITY_TYPE = "ENTITY_TYPE";
		public const string Id = "Id";
		public const string KEY_ID = "KEY_ID";
		public const string Key = "Key";
		public const string Keys = "Keys";
		public const string NAME = "NAME";
		public const string Name = "Name";
		public const string OwnedBy = "OwnedBy";
		public const string P_RELATEDENTRY_RELATE_TO = "P_RELATEDENTRY_RELATE_TO";
		public const string SecGroup = "SecGroup";
		public const string UID = "UID";
		public const string User = "User";
		public const string UserId = "UserId";
		public const string XmlStream = "XmlStream";
	}

	/// <summary>Display operators offered in a field's Queryable list.</summary>
	public static class OperatorList
	{
		public const string Equal = "eq";
		public const string NotEqual = "neq";
		public const string LessThanOrEqual = "le";
		public const string GreaterThanOrEqual = "ge";
	}

	/// <summary>Type names (ValrariaType) of the enum and two-level access schemas.</summary>
	public static class MajorType
	{
		public const string Enum2 = "Enum2";
		public const string SecAccess2Lvl = "SecAccess2Lvl";
	}

	/// <summary>Names of the attributes a schema reports through GetAttributes.</summary>
	public static class AttributeName
	{
		public const string IsMulti = "IsMulti";
	}
}
