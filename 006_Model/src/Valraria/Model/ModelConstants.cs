namespace Valraria.Model
{
	/// <summary>Codes and column names the callers read from ModelHelpers; each names what it stands for.</summary>
	public static partial class ModelHelpers
	{
		public const string Description = "Description";
		public const string Direction = "Direction";
		public const string Entity = "Entity";
		public const string In = "In";
		public const string Key = "Key";
		public const string MetaData = "MetaData";
		public const string NullString = "NullString";
		public const string Out = "Out";
		public const string PhoneLog = "PhoneLog";
		public const string PhoneLogDirectionIn = "PhoneLogDirectionIn";
		public const string PhoneLogDirectionOut = "PhoneLogDirectionOut";
		public const string Property = "Property";
		public const string SecurityStatus = "SecurityStatus";
		public const string calendar_TABLENAME = "calendar_TABLENAME";
		public const string calendar_activityuid_FIELD = "calendar_activityuid_FIELD";
		public const string calendar_colour_FIELD = "calendar_colour_FIELD";
		public const string calendar_combinedid_FIELD = "calendar_combinedid_FIELD";
		public const string calendar_gid_FIELD = "calendar_gid_FIELD";
		public const string calendar_gmtendtime_FIELD = "calendar_gmtendtime_FIELD";
		public const string calendar_gmtstarttime_FIELD = "calendar_gmtstarttime_FIELD";
		public const string calendar_location_FIELD = "calendar_location_FIELD";
		public const string calendar_owner_FIELD = "calendar_owner_FIELD";
		public const string calendar_parent_FIELD = "calendar_parent_FIELD";
		public const string calendar_priority_FIELD = "calendar_priority_FIELD";
		public const string calendar_synckey_FIELD = "calendar_synckey_FIELD";
		public const string calendar_tsupdated_FIELD = "calendar_tsupdated_FIELD";
		public const string calendar_wfinstance_FIELD = "calendar_wfinstance_FIELD";
		public const string key = "key";

		/// <summary>System strings that field codes carry as extra codes.</summary>
		public static class SysStrings
		{
			public const string MXSTR_CUS_PROJECT_STS = "MXSTR_CUS_PROJECT_STS";
		}

		/// <summary>Field codes of the address-book, favorite-list, security and UDF records, grouped by record.</summary>
		public static class ADDRESSBOOK
		{
			public static class FIELD
			{
				public const string ID = "ID";
			}
		}
		public static class FAVORITELIST
		{
			public static class FIELD
			{
				public const string NATIVE_SCRIPT_ID = "NATIVE_SCRIPT_ID";
				public const string RELATED_TO = "RELATED_TO";
			}
		}
		public static class SECURITY
		{
			public static class FIELD
			{
				public const string LOCKED_2LVL = "LOCKED_2LVL";
				public const string READ2LOCK = "READ2LOCK";
				public const string READ2LOCK_2LVL = "READ2LOCK_2LVL";
			}
		}
		public static class UDF
		{
			public static class FIELD
			{
				public const string PROJECT = "PROJECT";
			}
		}
	}

	/// <summary>Codes and column names the callers read from AddressSchema; each names what it stands for.</summary>
	public partial class AddressSchema
	{
		/// <summary>Code of the reference to the owning address-book entry ("Rf").</summary>
		public static readonly FieldCode ParentKeySchema = new FieldCode("Rf");
		/// <summary>Code of the current-address flag ("Cu"), true on the parent entry's main location.</summary>
		public static readonly FieldCode IsMainLocationSchema = new FieldCode("Cu");
		public static readonly FieldCode OldAddressIDSchema = new FieldCode("OldAddressID");

		public const string ACCESS_COUNT_COL = "ACCESS_COUNT_COL";
		public const string AccessCount = "AccessCount";
		public const string AddressUserID = "AddressUserID";
		public const string CommNow = "CommNow";
		public const string IREFERENCE_COL = "IREFERENCE_COL";
		public const string KEY_CODE_COL = "KEY_CODE_COL";
		public const string KEY_LIST_COL = "KEY_LIST_COL";
		public const string KeyCode = "KeyCode";
		public const string KeyList = "KeyList";
		public const string KeySeparator = "KeySeparator";
		public const string LastAccess = "LastAccess";
		public const string MODIFIED_COL = "MODIFIED_COL";
		public const string Modified = "Modified";
		public const string NOW_COL = "NOW_COL";
		public const string Now = "Now";
		public const string PRIORITY_COL = "PRIORITY_COL";
		public const string ParameterPrefix = "ParameterPrefix";
		public const string Priority = "Priority";
		public const string REFERENCE_COL = "REFERENCE_COL";
		public const string Reference = "Reference";
		public const string SORT_ORDER_COL = "SORT_ORDER_COL";
		public const string SUBFIELD_POBOX_PREFIX = "SUBFIELD_POBOX_PREFIX";
		public const string SUBFIELD_POBOX_SUFFIX = "SUBFIELD_POBOX_SUFFIX";
		public const string SUBSCRIBED_LIST_COL = "SUBSCRIBED_LIST_COL";
		public const string SYSTEM_ID_COL = "SYSTEM_ID_COL";
		public const string SortOrder = "SortOrder";
		public const string SubscribedList = "SubscribedList";
		public const string TYPE_CODE_COL = "TYPE_CODE_COL";
		public const string TypeCode = "TypeCode";
		public const string TypeKey = "TypeKey";
		public const string USER_COMM_NOW_COL = "USER_COMM_NOW_COL";
		public const string USER_ID_COL = "USER_ID_COL";
		public const string UserCommNow = "UserCommNow";
		public const string UserID = "UserID";
		public const string _ADDRESSBOOK_TABLE_NAME = "_ADDRESSBOOK_TABLE_NAME";
		public const string _KEY_ = "_KEY_";
		public const string _KEY_DB_NAME = "_KEY_DB_NAME";
		public const string _SYSTEMID_ = "_SYSTEMID_";
	}

	/// <summary>Codes and column names the callers read from AppointmentSchema; each names what it stands for.</summary>
	public partial class AppointmentSchema
	{
		public const string MX_COLUMN_ID = "MX_COLUMN_ID";
		public const string MX_COLUMN_NUMBER = "MX_COLUMN_NUMBER";
		public const string MX_FIELD_APPT_RECURRINGPATTERN = "MX_FIELD_APPT_RECURRINGPATTERN";
		public const string MX_FIELD_ENDDATE = "MX_FIELD_ENDDATE";
		public const string MX_FIELD_OWNERID = "MX_FIELD_OWNERID";
		public const string MX_FIELD_STARTDATE = "MX_FIELD_STARTDATE";
		public const string MX_FIELD_USERS = "MX_FIELD_USERS";
		public const string MX_PROPERTY_KEY = "MX_PROPERTY_KEY";
	}

	/// <summary>Scope codes and entity names that the metadata searcher reads: the label and formula
	/// pre-reads, the user entity and the key sort field.</summary>
	public static class IValrariaSchemaObject
	{
		public const string CustomizationLabel = "CustomizationLabel";
		public const string Formula = "Formula";
		public const string User = "User";
		public const string Key = "Key";
	}

	/// <summary>Type names that the field schemas give as their ValrariaType.</summary>
	public static class MxDataType
	{
		public const string Role = "Role";
	}

	public partial class GeoLocationSchema
	{
		public const string FN_LONGITUDE = "FN_LONGITUDE";
		public const string FN_LATITUDE = "FN_LATITUDE";
		public const string FN_AUTOSUMMARY = "FN_AUTOSUMMARY";
		public const string FN_DISPLAYVALUE = "FN_DISPLAYVALUE";
		public const string FN_METADATA = FieldCodes.Metadata;
	}

	public partial class AuditLogSchema
	{
		public const string CreateDate = "CreateDate";
		public const string Agent = "Agent";
		public const string Application = "Application";
		public const string Creator = "Creator";
		public const string Operation = "Operation";
		public const string OperationType = "OperationType";
		public const string Source = "Source";
		public const string Target = "Target";
		public const string TargetBefore = "TargetBefore";
	}

	public partial class FolderSchema
	{
		// The applies-to ("foldtype", the AppliesToEnumSchema field), name and custom-order fields of
		// FolderSchema; the description, sub-folder and tag codes name no field there and hold their
		// own names.
		public const string AppliesToProperty = "foldtype";
		public const string NameProperty = "foldname";
		public const string OrderProperty = "foldorder";
		public const string DescriptionProperty = "DescriptionProperty";
		public const string AppliesToSubFolderProperty = "AppliesToSubFolderProperty";
		public const string TagProperty = "TagProperty";
	}

	public partial class LeadSchema
	{
		/// <summary>Code of the lead key property (the code the schema registers the key under).</summary>
		public static readonly string Scope_Key = MxValue.ID_CODE;
		/// <summary>Code of the entity-type property, bound by the recent-entry mapper.</summary>
		public const string EntityTypeProperty = "EntityTypeProperty";
		/// <summary>Code of the property that the lead searcher's inner read always takes into its scope.</summary>
		public const string QueryType = "QueryType";
		/// <summary>Names of the note and document collections that a converted lead's records are copied from.</summary>
		public const string Notes = "Notes";
		public const string Documents = "Documents";
	}

	public abstract partial class MxObject
	{
		/// <summary>Scope code standing for the object itself.</summary>
		public const string SELF = "SELF";

		/// <summary>Code of the key property that an object reads its key from.</summary>
		protected static readonly string KeyFieldName = MxValue.ID_CODE;

		/// <summary>Codes of an object's key and name properties.</summary>
		protected static readonly string keyref = MxValue.ID_CODE;
		protected const string nameref = "Name";
	}
	public partial class UidKey
	{
		/// <summary>Registry keys of the searchers that list every group and every user: the default ones.</summary>
		public static readonly string Query4GroupsSym = typeof(Access.ISecGroupSearcher).FullName;
		public static readonly string Query4UsersSym = typeof(Access.IUserSearcher).FullName;

		/// <summary>The system user, who sees and changes everything (the data layer's "MASTER"), and its key.</summary>
		public const string MasterUid = "MASTER";
		public static readonly UidKey Administrator = new UidKey(MasterUid);

		/// <summary>Display text of a uid whose name is not known: the uid itself.</summary>
		public const string GetUid = "{0}";
	}
	public abstract partial class MxObjectSchema
	{
		/// <summary>Codes an object schema registers its key and name properties under.</summary>
		protected static readonly string keyref = MxValue.ID_CODE;
		protected const string nameref = "Name";

		/// <summary>Code of the property whose text an entry schema shows as the entry's display value.</summary>
		public const string DisplayKeyCode = "DisplayKeyCode";

		/// <summary>Property codes of the process, process-stage and process-setup schemas (ProcessSchema.cs).</summary>
		protected const string _ASSIGNABLE = "ASSIGNABLE";
		protected const string _CONFIG_XML = "CONFIG_XML";
		protected const string _CREATED = "CREATED";
		protected const string _DBLINK_UID = "DBLINK_UID";
		protected const string _DURATION = "DURATION";
		protected const string _IMPORTED_ID = "IMPORTED_ID";
		protected const string _MODIFIED = "MODIFIED";
		protected const string _MODIFIED_BY = "MODIFIED_BY";
		protected const string _MODIFIELD = "MODIFIELD";
		protected const string _MODIFIELD_BY = "MODIFIELD_BY";
		protected const string _NAME = "NAME";
		protected const string _OBJECT_ID_FIELD = "OBJECT_ID_FIELD";
		protected const string _OUTCOME = "OUTCOME";
		protected const string _OWNER = "OWNER";
		protected const string _PROCESS_ID = "PROCESS_ID";
		protected const string _PROCESS_STAGE_ID = "PROCESS_STAGE_ID";
		protected const string _PROCESS_STAGE_NAME = "PROCESS_STAGE_NAME";
		protected const string _REV = "REV";
		protected const string _SCHEDULE_END = "SCHEDULE_END";
		protected const string _SCHEDULE_START = "SCHEDULE_START";
		protected const string _SKIP = "SKIP";
		protected const string _TABLE_ID = "TABLE_ID";
		protected const string _TABLE_INFO = "TABLE_INFO";
	}
}
