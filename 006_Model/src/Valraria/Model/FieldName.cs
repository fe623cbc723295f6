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

	/// <summary>Field names of the custom-record and e-mail message schemas; each names the field it stands for.</summary>
	public static class Field
	{
		public const string CREATEDBY = "CREATEDBY";
		public const string CREATEDON = "CREATEDON";
		public const string CUSTOM_ID = "CUSTOM_ID";
		public const string EMAIL_MSG_ID = "EMAIL_MSG_ID";
		public const string MODIFIEDBY = "MODIFIEDBY";
		public const string MODIFIEDON = "MODIFIEDON";
		public const string NOTE = "NOTE";
		public const string SITECODE = "SITECODE";
		public const string USERDEF1 = "USERDEF1";
		public const string USERDEF2 = "USERDEF2";
		public const string USERDEF3 = "USERDEF3";
		public const string USERDEF4 = "USERDEF4";
		public const string USERDEF5 = "USERDEF5";
		public const string USERDEF6 = "USERDEF6";
		public const string USERDEF7 = "USERDEF7";
		public const string USERDEF8 = "USERDEF8";
		public const string USERDEF9 = "USERDEF9";
		public const string USERDEF10 = "USERDEF10";
		public const string USERDEF11 = "USERDEF11";
		public const string USERDEF12 = "USERDEF12";
		public const string USERDEF13 = "USERDEF13";
		public const string USERDEF14 = "USERDEF14";
		public const string USERDEF15 = "USERDEF15";
		public const string USERDEF16 = "USERDEF16";
		public const string USERDEF17 = "USERDEF17";
		public const string USERDEF18 = "USERDEF18";
	}
}
