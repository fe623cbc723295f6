namespace Valraria.Model
{
	/// <summary>Entity type numbers of the favorite-list member rows (the EntityType column).</summary>
	public enum MxEntityType
	{
		AB = 1,
		Opportunity = 2,
		Case = 5,
		Lead = 19,
	}

	/// <summary>Display operators of the list and string field schemas.</summary>
	public static class MxQueryOperator
	{
		public const string Equal = "eq";
		public const string NotEqual = "neq";
		public const string Contain = "ct";
		public const string NotContain = "nct";
		public const string NotEmpty = "isnotempty";
		public const string Thesauraus = "thesaurus";
	}

	/// <summary>Type names (ValrariaType) of the user-defined string and string-list fields.</summary>
	public static class MxObjectClassType
	{
		public const string UDFStringType = "UDFString";
		public const string UDFStringEnumType = "UDFStringEnum";
	}

	/// <summary>Property codes shared by several schemas; each names the property it stands for.</summary>
	public static class MxPropertyName
	{
		public const string Description = "Description";
		public const string Key = "Key";
		public const string Metadata = "Metadata";
		public const string Name = "Name";
		public const string Next = "Next";
		public const string On = "On";
		public const string SecStatus = "SecStatus";
		public const string Title = "Title";
	}

	/// <summary>Field codes of the key-field list and UDF schemas; each names the field it stands for.</summary>
	public static class MxFieldCode
	{
		public const string DbId = "DbId";
		public const string KeyFieldList1 = "KeyFieldList1";
		public const string KeyFieldListParent = "KeyFieldListParent";
		public const string LastModified = "LastModified";
		public const string String1 = "String1";
	}

	/// <summary>Names of the attributes the UID list schema reports.</summary>
	public static class Attrib
	{
		public const string AllowMultiSelect = "AllowMultiSelect";
		public const string UseCode = "UseCode";
	}
	/// <summary>Names of the payload schemas' properties; each names the property it stands for.</summary>
	public static class PropertyName
	{
		public const string Name = "Name";
		public const string Company = "Company";
		public const string Contact = "Contact";
		public const string Individual = "Individual";
		public const string Lead = "Lead";
		public const string MainContact = "MainContact";
		public const string MainLead = "MainLead";
		public const string MainParty = "MainParty";
		public const string Opportunity = "Opportunity";
	}

	/// <summary>The entry types that the cross-reference value "All" of a custom-schema applies-to list stands for.</summary>
	public static class AppliesToCusXRefSchema
	{
		public const string Address = "Address";
		public const string Product = "Product";
		public const string Tag = "Tag";
	}

	/// <summary>Schema type names (each schema's ValrariaType) under which the workflow engines look the sales schemas up.</summary>
	public static class SchemaType
	{
		public const string SalesProcess = "SalesProcess";
		public const string SalesProcessSetup = "SalesProcessSetup";
		public const string SalesStageSetup = "SalesStageSetup";
	}

	/// <summary>The metadata program's schema: the properties of a schema object that scope a UDF folder query.</summary>
	public static class MetadataProgram
	{
		public static class Schema
		{
			public const string ExpressionScope = "ExpressionScope";
			public const string FolderScope = "FolderScope";
			public const string FolderNameProperty = "FolderNameProperty";
		}
	}
}
