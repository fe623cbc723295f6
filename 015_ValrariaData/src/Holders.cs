/*
 * Collects constant holders, enums and a few small helpers so that the data code can name its
 * object names, column names, ids and codes by symbol instead of literal. Most members are
 * compile-time constants, but some are static readonly because their value comes from a method
 * call or from another static readonly field. Several holders copy one source constant, so members
 * of different classes end up with equal text and have to change together. The helper methods turn
 * a value into text in three ways: the object-typed ones through Convert.ToString, the int-keyed
 * ones through HiddenString.Get, and RefName through a ResourceManager lookup that falls back to
 * the name. Enums count up from zero or from the last explicit value, and many declare alias names
 * that share a number with an earlier member.
 */
using System;

namespace Valraria.Data
{
	// Constant holders and enums that the files use, with the members called: a string
	// constant holds its own name, numbers are distinct, enum members count from zero. Accessors of
	// the integer-keyed string tables give the id as text (see HiddenStrings.cs); a name-keyed one
	// gives the key.
	public static class AB
	{
		/// <summary>
		/// C# copies a const value into every place that uses it, so a changed constant here
		/// reaches another assembly only after that assembly is rebuilt; the static readonly fields
		/// in this file are read at run time instead.
		/// </summary>
		public const string CUSTOMIZATION = "CUSTOMIZATION";
		public const string CUSTOMIZATION_LINK = "CUSTOMIZATION_LINK";
		public const string CUSTOMIZATION_STRING = "CUSTOMIZATION_STRING";
	}
	public static class APP_TYPE
	{
		public const int CAMPAIGN_REASON = 17; // CampaignReason.Type and OMSObject.CreateOMSObject take 17-19
	}
	/// <summary>
	/// Members are alphabetical and count from 0: ACCOUNT_MANAGER is 0, FIRST_NAME 18,
	/// PHONE1_NUMBER 26 and ZIP_CODE 42, for 43 members. Adding a field anywhere but after ZIP_CODE
	/// renumbers every member below it, which changes any value kept elsewhere as a number.
	/// </summary>
	public enum AccAdminFields
	{
		ACCOUNT_MANAGER,
		ACCOUNT_TYPE,
		ADDRESS_LINE_1,
		ADDRESS_LINE_2,
		CATEGORY,
		CITY,
		CLIENT_ID,
		COMPANY_NAME,
		COUNTRY,
		DEPARTMENT,
		DIVISION,
		DONT_SOLICIT,
		EMAIL1_ADDRESS,
		EMAIL1_DESCRIPTION,
		EMAIL2_ADDRESS,
		EMAIL2_DESCRIPTION,
		EMAIL3_ADDRESS,
		EMAIL3_DESCRIPTION,
		FIRST_NAME,
		LAST_NAME,
		MAXEXCHANGE_ID,
		MIDDLE_NAME,
		OWNER,
		PARTNER,
		PHONE1_DESCRIPTION,
		PHONE1_EXTENSION,
		PHONE1_NUMBER,
		PHONE2_DESCRIPTION,
		PHONE2_EXTENSION,
		PHONE2_NUMBER,
		PHONE3_DESCRIPTION,
		PHONE3_EXTENSION,
		PHONE3_NUMBER,
		PHONE4_DESCRIPTION,
		PHONE4_EXTENSION,
		PHONE4_NUMBER,
		POSITION,
		SALUTATION,
		STATE_PROVINCE,
		TERRITORY,
		TITLE,
		WEBSITE,
		ZIP_CODE,
	}
	public static class ActionPlanRes
	{
		public const string sActionPlanKey = "sActionPlanKey";
		public const string sActionPlanKeyList = "sActionPlanKeyList";
		public const string sPlanKeyEmpty = "sPlanKeyEmpty";
	}
	/// <summary>
	/// eType names no 4, but (ActionPlanSys.eType)4 is still a legal value; its ToString gives "4",
	/// so a packed Entity_Type of 4 reads back as an unnamed member. default(eType) is
	/// typeAbClientUnlinked (0).
	/// </summary>
	public static class ActionPlanSys
	{
		// The entity a plan hangs off, as ActionPlan.cs packs it into Entity_Type.
		public enum eType { typeAbClientUnlinked = 0, typeAbClientLinked = 1, typeClient = 2, typeOpp = 3, typeCampaign = 5 }
	}
	public static class AddressRights
	{
		public const string MaxpropAddressKeyPrefix = "MaxpropAddressKeyPrefix";
	}
	/// <summary>
	/// Auto is 0, so a new or zeroed AlignmentType field reads as Auto; Center is 1, Left 2 and
	/// Right 3.
	/// </summary>
	public enum AlignmentType
	{
		Auto,
		Center,
		Left,
		Right,
	}
	public static class AppResource
	{
		/// <summary>
		/// Convert.ToString(object) gives an empty string for null and formats numbers and dates
		/// with the current culture, so 1.5 becomes "1,5" under a culture with a decimal comma.
		/// HiddenString.Get, by contrast, formats its ids with the invariant culture.
		/// </summary>
		public static string GetString(object p0) { return Convert.ToString(p0); }
	}
	public static class AppResources
	{
		public const string aaUser = "aaUser";
		public const string aeActionPlanId = "aeActionPlanId";
		public const string aeActionPlanNumber = "aeActionPlanNumber";
		public const string aeActivityId = "aeActivityId";
		public const string aeAlarm = "aeAlarm";
		public const string aeClient = "aeClient";
		public const string aeCompleted = "aeCompleted";
		public const string aeContactNumber = "aeContactNumber";
		public const string aeCreationDate = "aeCreationDate";
		public const string aeCreator = "aeCreator";
		public const string aeData = "aeData";
		public const string aeDate = "aeDate";
		public const string aeEntryType = "aeEntryType";
		public const string aeIcon = "aeIcon";
		public const string aeLead = "aeLead";
		public const string aeLeadID = "aeLeadID";
		public const string aeLeadNumber = "aeLeadNumber";
		public const string aeOpportunity = "aeOpportunity";
		public const string aeOpportunityNumber = "aeOpportunityNumber";
		public const string aeOwner = "aeOwner";
		public const string aeParent = "aeParent";
		public const string aeParentCont = "aeParentCont";
		public const string aePersonal = "aePersonal";
		public const string aePriority = "aePriority";
		public const string aeRecordID = "aeRecordID";
		public const string aeRelation = "aeRelation";
		public const string aeStep = "aeStep";
		public const string aeSubject = "aeSubject";
		public const string aeTime = "aeTime";
		public const string aeTimeless = "aeTimeless";
		public const string apDateOffset = "apDateOffset";
		public const string apDateOffsetUnit = "apDateOffsetUnit";
	}
	public static class ApplicationStrings
	{
		public const string INDEX_OUT_OF_RANGE = "INDEX_OUT_OF_RANGE";
	}
	/// <summary>
	/// The three date-range kinds differ only by number (1, 2, 3), so a test against one of them
	/// does not match the other two.
	/// </summary>
	public static class CampaignSearchType
	{
		public const int SearchTypeDateRange = 1;
		public const int SearchTypeDateRange1 = 2;
		public const int SearchTypeDateRange2 = 3;
	}
	/// <summary>
	/// Alphabetical from Abandoned 0 to Updated 7, with New at 5. default(CampaignStatus) is
	/// Abandoned, so a status that was never set reads as Abandoned, not New.
	/// </summary>
	public enum CampaignStatus
	{
		Abandoned,
		CompleteWithFailure,
		Completed,
		Failed,
		InProcess,
		New,
		Suspended,
		Updated,
	}
	public static class CampaignType
	{
		// Type codes of Campaign.GetHardCodedDescOf (0, 10, 15, 20, 30); the automated ones are 10-30.
		public const int FixedDateAutomatedCampaign = 15;
		/// <summary>
		/// 0 is also the value of an int that was never assigned, so an unset campaign type
		/// compares equal to TraditionalCampaign.
		/// </summary>
		public const int TraditionalCampaign = 0;
	}
	public static class ConfigCompanyName
	{
		public const string OpportunityTbl = "OpportunityTbl";
		public const string SalesProcessStageTbl = "SalesProcessStageTbl";
		public const string SalesProcessTbl = "SalesProcessTbl";
	}
	public static class ConstColumnText
	{
		public const string kWITH_STRING = "kWITH_STRING";
	}
	public static class ConstString
	{
		public const string PRIVATE_COLUMN_SETUP = "PRIVATE_COLUMN_SETUP";
		public const string kSPACE = "kSPACE";
	}
	public static class Constants
	{
		public const string AddBookColumnSetupIdForQuotas = "AddBookColumnSetupIdForQuotas";
		public const string AddBookColumnSetupTypeForQuotas = "AddBookColumnSetupTypeForQuotas";
		public const string CONFIG_RESOURCE = "CONFIG_RESOURCE";
		public const string RESOURCES_RESOURCE = "RESOURCES_RESOURCE";
		public const string USERS_RESOURCE = "USERS_RESOURCE";
		public const string AllUsers = "AllUsers";
		public const string KEY_ACCOUNT = MxObjectType.MX_AB_ENTRY; // the object names the record keys are built with (AbEntry/Contact/CSCase/Opportunity keys)
		public const string KEY_CAMPAIGN_REC = "KEY_CAMPAIGN_REC";
		public const string KEY_CAMP_CONTACTS = "KEY_CAMP_CONTACTS";
		/// <summary>
		/// Declared static readonly, not const, so its value is fixed when Constants is first
		/// initialized and it cannot serve as a switch case label or inside another const.
		/// KEY_OPPORTUNITY below is the same; KEY_CASE holds the same value as
		/// MxClass.sxMxcServiceRequest.
		/// </summary>
		public static readonly string KEY_CASE = CSCase.KeyName;
		/// <summary>
		/// Through MxConstants.OBJ_CONTACT this is "ContactView", the same text as
		/// Enums.g_sEnumerator_Contact, MxClass.sxMxcContact and MxObjectType.MX_CONTACT, so any of
		/// these names compares equal to the others.
		/// </summary>
		public const string KEY_CONTACT = MxConstants.OBJ_CONTACT;
		public const string KEY_CUSTOM_CAMPAIGN_REC = "KEY_CUSTOM_CAMPAIGN_REC";
		public const string KEY_CUST_CAMPAIGN_LEAD = "KEY_CUST_CAMPAIGN_LEAD";
		public const string KEY_CUST_OPPORTUNITY = "KEY_CUST_OPPORTUNITY";
		public const string KEY_CUST_OPP_CONTACT = "KEY_CUST_OPP_CONTACT";
		public const string KEY_INBOX = "KEY_INBOX";
		public const string KEY_LEADS = "KEY_LEADS";
		public static readonly string KEY_OPPORTUNITY = Opportunity.KeyName;
		public const string KEY_OPP_CONTACTS = "KEY_OPP_CONTACTS";
		public const string KEY_PROCESS = "KEY_PROCESS";
		public const string KEY_SEARCH_SUFFIX = "KEY_SEARCH_SUFFIX";
		public const string KEY_SOLUTION = "KEY_SOLUTION";
		public const string KEY_TAB = "KEY_TAB";
		public const string MXD_DETAIL_CLIENT_ID = "MXD_DETAIL_CLIENT_ID";
		public const string MXD_DETAIL_CONTACT_NUMBER = "MXD_DETAIL_CONTACT_NUMBER";
		public const string MXD_DETAIL_SEQUENCE_NO = "MXD_DETAIL_SEQUENCE_NO";
		public const string MXD_DETAIL_TYPE_ID = "MXD_DETAIL_TYPE_ID";
		public const string MXD_DURATION_CREATE_MONTH = "MXD_DURATION_CREATE_MONTH";
		public const string MXD_DURATION_CREATE_YEAR = "MXD_DURATION_CREATE_YEAR";
		public const string MXD_DURATION_CREATE_ZONE = "MXD_DURATION_CREATE_ZONE";
		public const string MXD_DURATION_MODIFIED_DAY = "MXD_DURATION_MODIFIED_DAY";
		public const string MXD_DURATION_MODIFIED_MONTH = "MXD_DURATION_MODIFIED_MONTH";
		public const string MXD_DURATION_MODIFIED_YEAR = "MXD_DURATION_MODIFIED_YEAR";
		public const string MXD_DURATION_MODIFIED_ZONE = "MXD_DURATION_MODIFIED_ZONE";
		public const string MXD_UDF_CREATION_ZONE = "MXD_UDF_CREATION_ZONE";
		public const string MXD_UDF_LCHANGE_DAY = "MXD_UDF_LCHANGE_DAY";
		public const string MXD_UDF_LCHANGE_MONTH = "MXD_UDF_LCHANGE_MONTH";
		public const string MXD_UDF_LCHANGE_YEAR = "MXD_UDF_LCHANGE_YEAR";
		public const string MXD_UDF_LCHANGE_ZONE = "MXD_UDF_LCHANGE_ZONE";
		public const string MXD_UDF_SETUP_NAME = "MXD_UDF_SETUP_NAME";
		public const string MXD_UDF_TRANSIT_DAY = "MXD_UDF_TRANSIT_DAY";
		public const string MXD_UDF_TRANSIT_MONTH = "MXD_UDF_TRANSIT_MONTH";
		public const string MXD_UDF_TRANSIT_YEAR = "MXD_UDF_TRANSIT_YEAR";
		public const string MXD_UDF_TRANSIT_ZONE = "MXD_UDF_TRANSIT_ZONE";
		public const string MXN_DETAIL_OBJECT = "MXN_DETAIL_OBJECT";
		public const string MXN_FAVORITE_INTERFACE = "MXN_FAVORITE_INTERFACE";
		public const string STR_EMPTY_STRING = "STR_EMPTY_STRING";
		public const string UNIT_SEPARATOR = "UNIT_SEPARATOR";
		public const string ktypeAppointment = "ktypeAppointment";
		public const string ktypeNotes = "ktypeNotes";
		public const string ktypeUDFValues = "MAAccess.UDFValuesTbl"; // the UDF values object, by the name AbEntryRelationshipAccess creates it with
	}
	public static class Consts
	{
		public const string AllowDot = "AllowDot";
		public const string DetailTbl_Name = "DetailTbl_Name";
		public const string FormulaTbl_Name = "FormulaTbl_Name";
		/// <summary>
		/// The same literal is written out again in GeneralLib.CONST_UdfDefs,
		/// MaAccess.MACLSID_MaUDFDefsTbl and MaxTypes.UdfSetupLib rather than referenced, so
		/// renaming it means editing all four to keep them equal.
		/// </summary>
		public const string UDFDefsTbl_Name = "MAAccess.UDFDefsTbl"; // the UDF definitions object, by the name AbEntryRelationshipAccess creates it with
		/// <summary>
		/// Its literal repeats in Constants.ktypeUDFValues, MaAccess.MACLSID_MaUDFValuesTbl and
		/// MaOmDirectAccessClsid.omUDFValuesTbl; a change has to be made in all four places to keep
		/// them equal.
		/// </summary>
		public const string UDFValsTbl_Name = "MAAccess.UDFValuesTbl"; // the UDF values object, by the name AbEntryRelationshipAccess creates it with
		public static class Errors
		{
			public const string UnknownUdfType = "UnknownUdfType";
		}
		public static class LayoutManager
		{
			public const string TableTypeClient = "TableTypeClient";
			public const string TableTypeHomeOrg = "TableTypeHomeOrg";
		}
		public static class SearchOptions
		{
			public const string All_Restriction_Ignored_Age = "All_Restriction_Ignored_Age";
			public const string All_Restriction_Ignored_Lookup = "All_Restriction_Ignored_Lookup";
		}
		public static class TableTypes
		{
			public const string BRANCH = "BRANCH";
			public const string CAMPAIGN = "CAMPAIGN";
			public const string CLIENT = "CLIENT";
			public const string EMPLOYEE = "EMPLOYEE";
			public const string HOMEORGINFO = "HOMEORGINFO";
		}
		public static class UDF
		{
			public const string Client_ID_Number = "Client_ID_Number";
			public const string Code_Number = "Code_Number";
			public const string Style_Number = "Style_Number";
			public const string Table_Activity = "Table_Activity";
			public const string Table_Branch = "Table_Branch";
			public const string Table_Client = "Table_Client";
			public const string Table_Contact = "Table_Contact";
			public const string Table_Employee = "Table_Employee";
			public const string Table_Home_Org = "Table_Home_Org";
			public const string Table_Location = "Table_Location";
			public const string _valraria_dedicated_comp_alias_id = "_valraria_dedicated_comp_alias_id";
		}
		public static class UdfModule
		{
			public const string Campaign = "Campaign";
			public const string Document = "Document";
			public const string Opportunity = "Opportunity";
			public const string Order = "Order";
			public const string Project = "Project";
			public const string Quote = "Quote";
			public const string SalesProcess = "SalesProcess";
			public const string ServiceTicket = "ServiceTicket";
		}
	}
	public static class ContactRights
	{
		public const string MaxpropContactKeyPrefix = "MaxpropContactKeyPrefix";
	}
	public static class CorporationRights
	{
		public const string MaxpropCorporationKeyPrefix = "MaxpropCorporationKeyPrefix";
	}
	/// <summary>
	/// Common is 0 and Unknown is 7, the last member, so an unset CustomizationResType reads as
	/// Common rather than Unknown.
	/// </summary>
	public enum CustomizationResType
	{
		Common,
		Dialog,
		EntityCategoryDef,
		EntityCategoryEntry,
		Field,
		Menu,
		String,
		Unknown,
	}
	/// <summary>
	/// 1 and 2 are distinct powers of two, so the two states can be combined (1 | 2 = 3) and each
	/// tested apart with a bitwise and.
	/// </summary>
	public static class DBStateFlags
	{
		public const int ARCHIVED = 1;
		public const int CLOSED = 2;
	}
	public static class DataAccess
	{
		public const string Column_SortValue = "Column_SortValue";
		public const string Column_Text = "Column_Text";
		public const string TYPE_ID = "TYPE_ID";
	}
	public static class DataConst
	{
		public const string cSALES_PROCESS_STAGE_Tbl = "cSALES_PROCESS_STAGE_Tbl";
		public const string cSALES_PROCESS_Tbl = "cSALES_PROCESS_Tbl";
		public const string cSEPARATOR = "cSEPARATOR";
	}
	public static class DateFieldNames
	{
		public const string DUEDATE = "DUEDATE";
	}
	public static class Dictionaries
	{
		public static class Iso
		{
			public const string LiveObject = "LiveObject";
		}
		public static class Names
		{
			public const string CreatedByFile = "CreatedByFile";
			public const string DateCreatedFile = "DateCreatedFile";
			public const string DateModifiedFile = "DateModifiedFile";
			public const string DescriptionFilterFile = "DescriptionFilterFile";
			public const string EmailStatus = "EmailStatus";
			public const string ExtensionProntoFile = "ExtensionProntoFile";
			public const string File = "File";
			public const string ModifiedByFile = "ModifiedByFile";
			public const string OwnerFile = "OwnerFile";
			public const string PathName = "PathName";
			public const string ProntoFileName = "ProntoFileName";
			public const string ProntoFileNameLabel = "ProntoFileNameLabel";
			public const string ProntoFileSize = "ProntoFileSize";
			public const string ProntoFileStatus = "ProntoFileStatus";
			public const string TemplateDescription = "TemplateDescription";
		}
		public static class Objects
		{
			/// <summary>
			/// Same text as Dictionaries.Names.File, so the two compare equal although they sit in
			/// different nested holders.
			/// </summary>
			public const string File = "File";
		}
	}
	public static class DurationFieldNames
	{
		public const string DURATION17 = "DURATION17";
		public const string DURATION3 = "DURATION3";
		public const string DURATION4 = "DURATION4";
		public const string DURATION5 = "DURATION5";
	}
	/// <summary>
	/// This holder and the E-prefixed ones after it use small ints starting at 1, so an int of 0
	/// matches none of their members. Numbers are distinct only within one holder:
	/// EClientType.Opportunity and EOopportunityStatus.Closed are both 1, while
	/// ESalesProcessType.Opportunity is 2.
	/// </summary>
	public static class EClientType
	{
		public const int Opportunity = 1;
	}
	public static class EEventCode
	{
		public const int NotFound = 1;
	}
	public static class EInteractionAttr
	{
		public const int Status = 1;
		public const int To = 2;
	}
	public static class EInteractionType
	{
		public const int InternalNote = 1;
		public const int NoteToContact = 2;
	}
	public static class ENotifyFlag
	{
		public const int Others = 1;
	}
	public static class EOopportunityStatus
	{
		public const int Closed = 1;
	}
	public static class ESalesProcessType
	{
		public const int Definition = 1;
		public const int Opportunity = 2;
	}
	public static class ESelectType
	{
		public const int Exact = 1;
		public const int First = 2;
	}
	public static class EStatusIntChangeType
	{
		public const int Auto = 1;
	}
	public static class Entity
	{
		public const string MX_CONTACT_MANAGER_OBJ_CODE = "MX_CONTACT_MANAGER_OBJ_CODE";
	}
	public static class EntityRightsDataType
	{
		// The rights rows of address book entries are kept under master table 1 (AbEntryAccess.CopyOfSpecialRecord.cs,
		// and the entity type AbEntryAccess.FieldValues.cs reads them with).
		public const int AbEntry = 1;
	}
	public static class EntryGroup
	{
		public const int ENTRY = 1;
	}
	public static class Enums
	{
		public const string g_sAccServerDetail = "g_sAccServerDetail";
		public const string g_sAccServerRLS = "g_sAccServerRLS";
		public const string g_sEMAIL_MATCH_PREFIX = "g_sEMAIL_MATCH_PREFIX";
		public const string g_sEMAIL_MATCH_SUFFIX = "g_sEMAIL_MATCH_SUFFIX";
		public const string g_sENTRY_CHOICE_NEW_ADDRESS_OVERWRITE = "g_sENTRY_CHOICE_NEW_ADDRESS_OVERWRITE";
		public const string g_sEnumerator_AbEntry = MxObjectType.MX_AB_ENTRY; // the entry key names, as the entries write them
		public const string g_sEnumerator_Address = "ADDRESS"; // address keys, as Address writes them
		/// <summary>
		/// Static readonly because MxConstants.OBJ_COMPANY is itself static readonly, and a const
		/// cannot be initialized from such a field. Its value is therefore whatever ar.coe returned
		/// when MxConstants was initialized.
		/// </summary>
		public static readonly string g_sEnumerator_Company = MxConstants.OBJ_COMPANY;
		/// <summary>
		/// "ContactView", the same text as MxConstants.OBJ_CONTACT and Constants.KEY_CONTACT.
		/// </summary>
		public const string g_sEnumerator_Contact = MxConstants.OBJ_CONTACT;
		public const string g_sEnumerator_Entry = "g_sEnumerator_Entry";
		/// <summary>
		/// "Individual", through MxConstants.OBJ_INDIVIDUAL, the same text as
		/// MxObjectType.MX_INDIVIDUALCONTACT.
		/// </summary>
		public const string g_sEnumerator_Individual = MxConstants.OBJ_INDIVIDUAL;
		public const string g_sEnumerator_Journal = "g_sEnumerator_Journal";
		public const string g_sEnumerator_LeadPrefix = "g_sEnumerator_LeadPrefix";
		public const string g_sLDC_INVIDUALS_RECORD_PREFIX = "g_sLDC_INVIDUALS_RECORD_PREFIX";
		public const string g_sPUNCTUATION_COMMA = "g_sPUNCTUATION_COMMA";
		public const string g_sPUNCTUATION_COMMA_SPACE = "g_sPUNCTUATION_COMMA_SPACE";
		public const string g_sPUNCTUATION_SINGLEQUOTE = "g_sPUNCTUATION_SINGLEQUOTE";
		public const string g_sPUNCTUATION_SLASH = "g_sPUNCTUATION_SLASH";
		public const string g_sRECORDTYPE_ANSWERINGMACHINE = "g_sRECORDTYPE_ANSWERINGMACHINE";
		public const string g_sRECORDTYPE_CONTACT = "g_sRECORDTYPE_CONTACT";
		public const string g_sRECORDTYPE_HOMEPAGE = "g_sRECORDTYPE_HOMEPAGE";
		/// <summary>
		/// Resources here binds to the internal Resources class of this namespace, so the value is
		/// "N", the same as MxConstants.RECORD_TYPE_INDIVIDUAL. Because a const copies its value,
		/// the public Enums exposes it even though Resources is internal.
		/// </summary>
		public const string g_sRECORDTYPE_INDIVIDUAL = Resources.EntryType_Individual; // the record type Individual.WriteToAccount writes
		public const string g_sRECORDTYPE_WEBPAGE = "g_sRECORDTYPE_WEBPAGE";
		public const string g_sSEARCH_CLOSE = "g_sSEARCH_CLOSE";
		public const string g_sSEARCH_ITEM_OPEN = "g_sSEARCH_ITEM_OPEN";
		public const string g_sSEARCH_LIST_EMPTY = "g_sSEARCH_LIST_EMPTY";
		public const string g_sSEARCH_LIST_OPEN = "g_sSEARCH_LIST_OPEN";
	}
	public static class EventInteractionActionType
	{
		public const int Delete = 1;
	}
	public static class FieldId
	{
		public const int NamesDistributionMethodOut = 1;
	}
	public static class Fields
	{
		public const string FIELD_CREATOR_ID = "FIELD_CREATOR_ID";
		public const string FIELD_DESCRIPTION = "FIELD_DESCRIPTION";
		public const string FIELD_ENTRY_TYPE = "FIELD_ENTRY_TYPE";
		public const string FIELD_ID_L_SETUP_CREATOR_ID = "FIELD_ID_L_SETUP_CREATOR_ID";
		public const string FIELD_ID_L_SETUP_LAST_MODIFY_DATE = "FIELD_ID_L_SETUP_LAST_MODIFY_DATE";
		public const string FIELD_ID_L_SETUP_NAME = "FIELD_ID_L_SETUP_NAME";
		public const string FIELD_ID_L_SETUP_OBJECT_TYPE = "FIELD_ID_L_SETUP_OBJECT_TYPE";
		public const string FIELD_ID_L_SETUP_OWNER_ID = "FIELD_ID_L_SETUP_OWNER_ID";
		public const string FIELD_ID_L_SETUP_READONLY_ID = "FIELD_ID_L_SETUP_READONLY_ID";
		public const string FIELD_ID_L_SETUP_TAG_INFO = "FIELD_ID_L_SETUP_TAG_INFO";
		public const string FIELD_ID_L_SETUP_VIEWID = "FIELD_ID_L_SETUP_VIEWID";
		public const string FIELD_LAST_MODIFY_DATE = "FIELD_LAST_MODIFY_DATE";
		public const string FIELD_OWNER_ID = "FIELD_OWNER_ID";
		public const string FIELD_READONLY_ID = "FIELD_READONLY_ID";
		public const string FIELD_SETUP_COLUMN_ID = "FIELD_SETUP_COLUMN_ID";
		public const string FIELD_TAG_INFO = "FIELD_TAG_INFO";
		public const string KEY_Id_Objtype_Separator = "KEY_Id_Objtype_Separator";
		public const string OBJECT_COLUMN_SETUP = "OBJECT_COLUMN_SETUP";
	}
	/// <summary>
	/// Members are listed alphabetically but numbered by month. default(FiscalYearStartMonth) is
	/// January (0), not NotSet (-1), so an unset field means January. A stored 12 casts to an
	/// undefined member whose ToString is "12".
	/// </summary>
	public enum FiscalYearStartMonth
	{
		// Stored values 0 to 11 (MxAbAccessFiscal.ReadFiscalYearStartMonth, GetMonthName adds 1).
		NotSet = -1,
		April = 3,
		August = 7,
		December = 11,
		February = 1,
		January = 0,
		July = 6,
		June = 5,
		March = 2,
		May = 4,
		November = 10,
		October = 9,
		September = 8,
	}
	public static class Format
	{
		public const int Header = 1;
		public const int Icon = 2;
	}
	public static class G0GMYA08XPFxfHIBBEMZ0oMg
	{
		public const string ID13721 = "ID13721";
		public const string ID23238 = "ID23238";
		public const string ID36364 = "ID36364";
		public const string ID3877 = "ID3877";
		public const string ID39251 = "ID39251";
		public const string ID41710 = "ID41710";
		public const string ID42915 = "ID42915";
		public const string ID4324 = "ID4324";
		public const string ID45210 = "ID45210";
		public const string ID47801 = "ID47801";
		public const string ID50746 = "ID50746";
		public const string ID5505 = "ID5505";
		public const string ID55799 = "ID55799";
		public const string ID58044 = "ID58044";
		public const string ID6017 = "ID6017";
		public const string ID61426 = "ID61426";
		public const string ID62415 = "ID62415";
		public const string ID63401 = "ID63401";
		public const string ID64382 = "ID64382";
		public const string ID7452 = "ID7452";
		public const string ID7521 = "ID7521";
	}
	public static class GeneralLib
	{
		public const string CONST_AbEntry = "CONST_AbEntry";
		public const string CONST_AbPhoneNum = "CONST_AbPhoneNum";
		public const string CONST_CSCase = "CONST_CSCase";
		public const string CONST_Campaign = "CONST_Campaign";
		public const string CONST_CampaignBatches = "CONST_CampaignBatches";
		public const string CONST_CampaignServers = "CONST_CampaignServers";
		public const string CONST_MaDetailMaster = "CONST_MaDetailMaster";
		public const string CONST_Opportunity = "CONST_Opportunity";
		public const string CONST_UdfDefault = "CONST_UdfDefault";
		public const string CONST_UdfDefaultCSCase = "CONST_UdfDefaultCSCase";
		public const string CONST_UdfDefaultOpportunity = "CONST_UdfDefaultOpportunity";
		public const string CONST_UdfDefs = "MAAccess.UDFDefsTbl"; // the UDF definitions object, by the name AbEntryRelationshipAccess creates it with
		public const string CONST_UdfDependency = "CONST_UdfDependency";
		public const string CONST_UdfSetup = "CODDEF"; // the setup key UdfSetup writes
		public const string CONST_UdfSetupDef = "CONST_UdfSetupDef";
		/// <summary>
		/// Equal to MxUdfRes.MxRefNameKey, "UdfSetupTableItem", so the two names compare equal.
		/// </summary>
		public const string CONST_UdfSetupTableItem = MxUdfRes.MxRefNameKey;
		public const string CONST_User1 = "CONST_User1";
	}
	public static class GetMergeFieldType
	{
		public const int AbEntryMetaStructure = 1;
		public const int CSCaseMetaStructure = 2;
		public const int CampaignMetaStructure = 3;
		public const int OpportunityMetaStructure = 4;
		public const int QuotaMetaStructure = 5;
		public const int TaskMetaStructure = 6;
		public const int UserInfoMetaStructure = 7;
	}
	public static class GlobalDefines
	{
		public const string ErrorResourceFile = "ErrorResourceFile";
		public const string PAD_CHAR = "PAD_CHAR";
		public const string POSSIBLE_SUITCASE_BUILDER_INVALID_GROUP_IDS = "POSSIBLE_SUITCASE_BUILDER_INVALID_GROUP_IDS";
		/// <summary>
		/// A const initialized from MxKey.GROUP_TAG, which must therefore be a compile-time
		/// constant. sOBJTYPE_USERS likewise takes MxKey.USER_TAG, the value shared with
		/// MxClass.sxMxcUser, MxConstants.MX_USER_CLASS and
		/// MaGlobal.StandardObjectKeys.OBJECT_USER.
		/// </summary>
		public const string sOBJTYPE_GROUPS = MxKey.GROUP_TAG;
		public const string sOBJTYPE_RIGHTSTBL = "sOBJTYPE_RIGHTSTBL";
		public const string sOBJTYPE_USERS = MxKey.USER_TAG;
	}
	public static class GlobalValue
	{
		public const string kColumnViewTypeABEntryGrid = "kColumnViewTypeABEntryGrid";
		public const string kColumnViewTypeCSCaseGrid = "kColumnViewTypeCSCaseGrid";
		public const string kColumnViewTypeCampaignGrid = "kColumnViewTypeCampaignGrid";
		public const string kColumnViewTypeOpportunityGrid = "kColumnViewTypeOpportunityGrid";
		public const string kColumnViewTypeTaskGrid = "kColumnViewTypeTaskGrid";
		public const string kUdfCSCaseType = "kUdfCSCaseType";
		public const string kUdfCampaignType = "kUdfCampaignType";
		public const string kUdfContactType = "kUdfContactType";
		public const string kUdfOpportunityType = "kUdfOpportunityType";
		public const string kUdfTaskType = "kUdfTaskType";
	}
	/// <summary>
	/// Inside MxConstants the simple name IndicatorHelpers means the nested
	/// MxConstants.IndicatorHelpers, not this class. The two hold different texts:
	/// labelFinancialSummary... here and financialSummary... there.
	/// </summary>
	public static class IndicatorHelpers
	{
		public const string labelFieldValue = "labelFieldValue";
		public const string labelFinancialSummaryStageFourActual = "labelFinancialSummaryStageFourActual";
		public const string labelFinancialSummaryStageFourProbability = "labelFinancialSummaryStageFourProbability";
		public const string labelFinancialSummaryStageOneActual = "labelFinancialSummaryStageOneActual";
		public const string labelFinancialSummaryStageOneProbability = "labelFinancialSummaryStageOneProbability";
		public const string labelFinancialSummaryStageThreeActual = "labelFinancialSummaryStageThreeActual";
		public const string labelFinancialSummaryStageThreeProbability = "labelFinancialSummaryStageThreeProbability";
		public const string labelFinancialSummaryStageTwoActual = "labelFinancialSummaryStageTwoActual";
		public const string labelFinancialSummaryStageTwoProbability = "labelFinancialSummaryStageTwoProbability";
	}
	public static class KeyFlags
	{
		public const int FlagKeyObject = 1;
	}
	public static class KeyLiterals
	{
		public const string sAll = "sAll";
	}
	public static class KeyType
	{
		public const string ID_FAVORITES = "FAVLST"; // the object name favourite-list keys are built with (FavoriteList.setKey)
	}
	public static class LeadAction
	{
		public const string KeyName = "KeyName";
		public const string SecondaryKeyName = "SecondaryKeyName";
	}
	public enum LibraryDataType
	{
		/// <summary>
		/// EmbededDocument is 0 and Folder 1. Because the aliases below share these numbers,
		/// Enum.ToString of 0 or 12 may give either name, and a switch cannot list both a member
		/// and its alias as cases.
		/// </summary>
		EmbededDocument,
		Folder,
		Hyperlink = 12, // a letter's Table_Id (DocumentAccess stores hyperlinks in table 12)
		/// <summary>
		/// Counts on from Hyperlink's 12: Note is 13, CLib_DocType_WebPage 14 and DataTypeBlog 15.
		/// Changing Hyperlink's value, or inserting a member before Note, renumbers these three.
		/// </summary>
		Note,
		CLib_DocType_WebPage,
		DataTypeBlog,
		// The names the wireless site (019) uses.
		CLib_DocType_HyperLink = Hyperlink,
		DataTypeDocument = EmbededDocument,
		Web = CLib_DocType_WebPage,
	}
	public static class Link
	{
		public const string CompositeName = "CompositeName";
		public const string HistoryName = "HistoryName";
		public const string LinkName = "LinkName";
	}
	public static class ListSeparator
	{
		public const string SemiColon = "SemiColon";
		public const string Tilda = "Tilda";
	}
	public static class MaAccess
	{
		public const string MACLSID_MaDetail = "MACLSID_MaDetail";
		public const string MACLSID_MaDetailDefs = "MACLSID_MaDetailDefs";
		public const string MACLSID_MaUDFDefsTbl = "MAAccess.UDFDefsTbl"; // the UDF definitions object, by the name AbEntryRelationshipAccess creates it with
		public const string MACLSID_MaUDFValuesTbl = "MAAccess.UDFValuesTbl"; // the UDF values object, by the name AbEntryRelationshipAccess creates it with
	}
	public static class MaConstants
	{
		public const string CASENOTIFY_CASEID_TO_READ_ALL_CCGROUP = "CASENOTIFY_CASEID_TO_READ_ALL_CCGROUP";
		public const string CONFIG_APPLICATIONCODE_VALRARIA = "CONFIG_APPLICATIONCODE_VALRARIA";
		public const string CONFIG_KEYCODE_DISABLED = "CONFIG_KEYCODE_DISABLED";
		public const string CONFIG_STRINGVALUE_YES = "CONFIG_STRINGVALUE_YES";
		public const string CONFIG_SUBKEYCODE_HIDE_DISABLED_USER = "CONFIG_SUBKEYCODE_HIDE_DISABLED_USER";
		public const string FIELD_AB_RHCR_STATUS_ID = "FIELD_AB_RHCR_STATUS_ID";
		public const string FIELD_OD_TYPE_ID = "FIELD_OD_TYPE_ID";
		public const string FIELD_OPP_OPPORTUNITY_NUMBER_ID = "FIELD_OPP_OPPORTUNITY_NUMBER_ID";
		public const string ROLE_RESPONSIBLE = "ROLE_RESPONSIBLE";
		public const string TABLE_ENTITY = "TABLE_ENTITY";
		public const string TABLE_INQUIRY = "TABLE_INQUIRY";
		public const string TABLE_OPP = "TABLE_OPP";
		public const string cmOCSalesProcess = "cmOCSalesProcess";
	}
	/// <summary>
	/// FieldIds holds the single key "fAddress2", compared ordinally and case-sensitively by the
	/// default comparer. FieldIds["fAddress2"] returns "fAddress2"; any other key throws
	/// KeyNotFoundException unless it is read with TryGetValue.
	/// </summary>
	public static class MaFieldName
	{
		// The merge field id of a field name (each holds its own name).
		public static readonly System.Collections.Generic.Dictionary<string, string> FieldIds =
			new System.Collections.Generic.Dictionary<string, string> { { "fAddress2", "fAddress2" } };
		public const string fAddress2 = "fAddress2";
		public const string fContactWebSite = "fContactWebSite";
		public const string fDash = "fDash";
		public const string fEmailAddress = "fEmailAddress";
		public const string fFirst_Name = "fFirst_Name";
		public const string fFull_Name = "fFull_Name";
		public const string fGroup_Access_Rights = "fGroup_Access_Rights";
		public const string fOwner = "fOwner";
		public const string fPound = "fPound";
		public const string fQuote = "fQuote";
		public const string fcarriage_return_line_feed = "fcarriage_return_line_feed";
		public const string fcompany_name = "fcompany_name";
		/// <summary>
		/// fdash and fDash are separate constants whose texts differ only in case. String equality
		/// in .NET is case-sensitive by default, so the two do not match each other.
		/// </summary>
		public const string fdash = "fdash";
		public const string fdouble_quote = "fdouble_quote";
		public const string fsingle_quote = "fsingle_quote";
		public const string leftDelimiter = "leftDelimiter";
		public const string mergeFieldPrefix = "mergeFieldPrefix";
		public const string rightDelimiter = "rightDelimiter";
		public const string trimEof = "trimEof";
		public const string vAddress2Id = "vAddress2Id";
		public const string vContactEmailAddress1 = "vContactEmailAddress1";
		public const string vContactWebsite = "vContactWebsite";
	}
	public static class MaGlobal
	{
		/// <summary>
		/// The case link types are 1 and 2 here, and the opportunity link types below reuse 1 and
		/// 2, so a link type number alone does not tell which kind of link it is.
		/// </summary>
		public static class CaseLinkPrimaryTypes
		{
			public const int CASE_CASENOTIFY = 1;
			public const int CASE_NOTIFY = 2;
		}
		public static class OpnNotifyFlags
		{
			public const int OPN_NOTIFY_ENABLED = 1;
		}
		public static class OppLinkPrimaryTypes
		{
			public const int OPP_NOTIFY = 1;
			public const int OPP_OPNNOTIFY = 2;
		}
		public static class StandardObjectKeys
		{
			public const string OBJECT_USER = MxKey.USER_TAG; // the object name user keys are built with (User.GetUserKeyFromId)
		}
	}
	public static class MaKeyKind
	{
		public const string ab = "ab";
		public const string activity = "activity";
		public const string activityPlan = "activityPlan";
		public const string activityPlanCs = "activityPlanCs";
		public const string activityPlanMaster = "activityPlanMaster";
		public const string activityPlanTemplate = "activityPlanTemplate";
		public const string activityTemplate = "activityTemplate";
		public const string campaign = "campaign";
		public const string campaignMaster = "campaignMaster";
		public const string client = "client";
		public const string opp = "opp";
		public const string task = "task";
		public const string taskTemplate = "taskTemplate";
	}
	public static class MaObjects
	{
		public const string Addresses = "Addresses";
	}
	public static class MaOmDirectAccessClsid
	{
		public const string omActionPlanTbl = "omActionPlanTbl";
		public const string omActionPlanTemplateTbl = "omActionPlanTemplateTbl";
		public const string omActionTemplateTbl = "omActionTemplateTbl";
		public const string omNotesTbl = "omNotesTbl";
		public const string omUDFValuesTbl = "MAAccess.UDFValuesTbl"; // the UDF values object, by the name AbEntryRelationshipAccess creates it with
	}
	public static class MaOmViewClsid
	{
		public const string omAppointments = "omAppointments";
		public const string omHotList = "omHotList";
	}
	public static class MaRecord
	{
		public const string PROP_RECORD_ID = "PROP_RECORD_ID"; // a DataTable column name (EmailDocumentHash)
	}
	public static class MaTableConstants
	{
		public const string ConfigTable = "ConfigTable";
		public const string DetailDefTable = "DetailDefTable";
	}
	public static class MaTables
	{
		public const string ActivityId = "ActivityId";
		public const string RegardingID = "RegardingID";
	}
	/// <summary>
	/// AlwaysMandatory is 0, Mandatory 1 and Optional 2, so an unset MandatoryDefinition reads as
	/// AlwaysMandatory.
	/// </summary>
	public enum MandatoryDefinition
	{
		AlwaysMandatory,
		Mandatory,
		Optional,
	}
	/// <summary>
	/// CS is 0 and Opportunity 6, and the three owners after it take 7, 8 and 9. Appending after
	/// CompanySales keeps the earlier numbers, while inserting a member above Opportunity shifts
	/// every later one.
	/// </summary>
	public enum MandatoryFieldsOwner
	{
		CS,
		CampaignAuto,
		CampaignTradition,
		Company,
		Contact,
		Individual,
		Opportunity,
		// owners the admin site hides in some editions; no fields are built for them (MandatoryFields.InitMe)
		TeamInternalContact,
		ActivityWithAccount,
		CompanySales,
	}
	/// <summary>
	/// Alphabetical from Aborted 0 to Unknown 7, with New at 4, so default(MarketingActivityStatus)
	/// is Aborted, not New.
	/// </summary>
	public enum MarketingActivityStatus
	{
		Aborted,
		Completed,
		CompletedButNotConfirm,
		Error,
		New,
		Pending,
		Processing,
		Unknown,
	}
	public enum MarketingPlanActivityType
	{
		Email,
		Fax,
		Print,
	}
	public static class MaxDataLocal
	{
		/// <summary>
		/// Same conversion as AppResource.GetString: a null argument gives an empty string, and
		/// numbers are formatted with the current culture.
		/// </summary>
		public static string GetString(object p0) { return Convert.ToString(p0); }
	}
	public static class MaxDef
	{
		public const string FIELD_ADDRESS1 = "FIELD_ADDRESS1";
		public const string FIELD_ADDRESS2 = "FIELD_ADDRESS2";
		public const string FIELD_CITY = "FIELD_CITY";
		public const string FIELD_COMPANY = "FIELD_COMPANY";
		public const string FIELD_COUNTRY = "FIELD_COUNTRY";
		public const string FIELD_DEPARTMENT = "FIELD_DEPARTMENT";
		public const string FIELD_DIVISION = "FIELD_DIVISION";
		public const string FIELD_EMAIL_ADDRESS = "FIELD_EMAIL_ADDRESS";
		public const string FIELD_EXT1 = "FIELD_EXT1";
		public const string FIELD_EXT2 = "FIELD_EXT2";
		public const string FIELD_EXT3 = "FIELD_EXT3";
		public const string FIELD_EXT4 = "FIELD_EXT4";
		public const string FIELD_FIRST_NAME = "FIELD_FIRST_NAME";
		public const string FIELD_INIT = "FIELD_INIT";
		public const string FIELD_LAST_NAME = "FIELD_LAST_NAME";
		public const string FIELD_MR_MS = "FIELD_MR_MS";
		public const string FIELD_PHONE1 = "FIELD_PHONE1";
		public const string FIELD_PHONE2 = "FIELD_PHONE2";
		public const string FIELD_PHONE3 = "FIELD_PHONE3";
		public const string FIELD_PHONE4 = "FIELD_PHONE4";
		public const string FIELD_POSITION = "FIELD_POSITION";
		public const string FIELD_REPORT_TO = "FIELD_REPORT_TO";
		public const string FIELD_SALUTATION = "FIELD_SALUTATION";
		public const string FIELD_STATE = "FIELD_STATE";
		public const string FIELD_WEBSITE = "FIELD_WEBSITE";
		public const string FIELD_ZIPCODE = "FIELD_ZIPCODE";
	}
	public static class MaxFossilKeys
	{
		// Whether the day of a date is one of the user's working days (the calendar preferences).
		public static bool bDayInUserWorkWeek(User pUser, DateTime date)
		{
			// A null pUser throws NullReferenceException here, before the date is looked at.
			User.CalendarClass calendar = pUser.Calendar;
			// Only the day of the week counts; the time of day and DateTimeKind are ignored. For
			// example, 00:00 and 23:59 on the same Friday both return calendar.WorkFriday.
			switch (date.DayOfWeek)
			{
				case DayOfWeek.Sunday: return calendar.WorkSunday.Value;
				case DayOfWeek.Monday: return calendar.WorkMonday.Value;
				case DayOfWeek.Tuesday: return calendar.WorkTuesday.Value;
				case DayOfWeek.Wednesday: return calendar.WorkWednesday.Value;
				case DayOfWeek.Thursday: return calendar.WorkThursday.Value;
				case DayOfWeek.Friday: return calendar.WorkFriday.Value;
				// DateTime.DayOfWeek is one of seven days and six are handled above, so this
				// branch is taken for Saturday.
				default: return calendar.WorkSaturday.Value;
			}
		}
	}
	public static class MaxTable
	{
		public const string ipAccount = "ipAccount";
		public const string ipAppointments = "ipAppointments";
		public const string ipCustomChild = "ipCustomChild";
		public const string ipDetailDefs = "ipDetailDefs";
		public const string ipDetails = "ipDetails";
		public const string ipHotList = "ipHotList";
		public const string ipLetters = "ipLetters";
		public const string ipNotes = "ipNotes";
		public const string ipOppLinks = "ipOppLinks";
		public const string ipOpportunityTbl = "ipOpportunityTbl";
		public const string ipRowLevelRights = "ipRowLevelRights";
		public const string ipSCase = "ipSCase";
	}
	public static class MaxTypes
	{
		public const string BbAcct = "BbAcct";
		public const string BbContact = "BbContact";
		public const string BbOpty = "BbOpty";
		public const string ReferralComment = "ReferralComment";
		public const string ReferralCommentAcct = "ReferralCommentAcct";
		public const string ReferralCommentCon = "ReferralCommentCon";
		public const string Task = "Task";
		public const string UdfSetupLib = "MAAccess.UDFDefsTbl"; // the UDF definitions object, by the name AbEntryRelationshipAccess creates it with
		public const string UdfValue = "UdfValue";
		public const string UdtItem = "UdtItem";
		public const string UdtList = "UdtList";
		public const string UdtSetup = "CODDEF"; // the object name UdfSetup keys are written with
	}
	/// <summary>
	/// Two code sets share this enum: 15 and 16 are catalog rule types, while 0 and 1 are user
	/// notification rules. default(MonitoringRuleType) is therefore NotifyOnScheduling.
	/// </summary>
	public enum MonitoringRuleType
	{
		// The catalog Type codes MonitoringRule stores and tests (HasMonitoredChanges: 15, 16).
		CSCase = 16,
		Opportunity = 15,
		// The notification rules of a user (018 copies them with a user's preferences).
		NotifyOnScheduling = 0,
		NotifyOnServer = 1,
	}
	public static class Msg
	{
		/// <summary>
		/// Because the parameter is a string, Convert.ToString returns p0 unchanged, null included.
		/// The object overload behind AppResource.GetString turns null into an empty string
		/// instead.
		/// </summary>
		public static string get_LDS(string p0) { return Convert.ToString(p0); }
	}
	/// <summary>
	/// This holder, MxAbHotListMarshaler and MxAbStageTblMarshaler give CLSID.OBJECT_NAME the same
	/// text, so comparing that value cannot tell the three apart.
	/// </summary>
	public static class MxAbApptTblMarshaler
	{
		public static class CLSID
		{
			public const string OBJECT_NAME = "OBJECT_NAME";
		}
	}
	public static class MxAbConstants
	{
		public const string EMPTY_KEY = "EMPTY_KEY";
	}
	/// <summary>
	/// Only 2 and 5 are named. default(MxAbEntityType) is 0, which names no member, and its
	/// ToString is "0".
	/// </summary>
	public enum MxAbEntityType
	{
		// The entity type numbers of MxAbObject.GetEntityTypeFromKey whose field lists
		// MxFieldDef.ComposeFieldList builds: the 66xx list is the opportunity's, the 67xx the case's.
		MXABENTITYCOMPANY = 2,
		MXABENTITYCONTACT = 5,
	}
	public static class MxAbHotListMarshaler
	{
		public static class CLSID
		{
			public const string OBJECT_NAME = "OBJECT_NAME";
		}
	}
	public static class MxAbLookupItemList
	{
		public const string OPTION_LIST_IN = "OPTION_LIST_IN";
		public const string sm_sLookupListIdSep = "sm_sLookupListIdSep";
	}
	public static class MxAbStageTblMarshaler
	{
		public static class CLSID
		{
			public const string OBJECT_NAME = "OBJECT_NAME";
		}
	}
	public static class MxCLiterals
	{
		public const string kszDefaultDisplayScore = "kszDefaultDisplayScore";
		public const string kszDisplayScoreDesc = "kszDisplayScoreDesc";
		public const string kszName = "kszName";
		public const string kszObjectIdDesc = "kszObjectIdDesc";
		public const string kszPlatformGenerated = "kszPlatformGenerated";
		public const string kszSuccessFactorDescriptionDesc = "kszSuccessFactorDescriptionDesc";
		public const string kszSuccessFactorSpecialTypeDesc = "kszSuccessFactorSpecialTypeDesc";
		public const string kszText = "kszText";
		public const string kszWeightDesc = "kszWeightDesc";
	}
	public static class MxCampaignAccount
	{
		public const string CAMPAIGNACCOUNT_INTERFACE_NAME = "CAMPAIGNACCOUNT_INTERFACE_NAME";
		public const string CAMPAIGNACCOUNT_OBJECT_NAME = "CAMPAIGNACCOUNT_OBJECT_NAME";
	}
	public static class MxClass
	{
		public const string FORMULATBL = "FORMULATBL";
		public const string UDFDEFSTBL = "UDFDEFSTBL";
		public const string UDFDEPENDENCY = "UDFDEPENDENCY";
		public const string sxMxcAddrbook = MxObjectType.MX_AB_ENTRY; // the object names the parent keys are built with (AbEntry/Contact/Opportunity/CSCase/User keys)
		public const string sxMxcCompetitor = "sxMxcCompetitor";
		/// <summary>
		/// "ContactView", through MxConstants.OBJ_CONTACT.
		/// </summary>
		public const string sxMxcContact = MxConstants.OBJ_CONTACT;
		public const string sxMxcContactPool = "sxMxcContactPool";
		public const string sxMxcCtDetDef = "sxMxcCtDetDef";
		public const string sxMxcDetDef = "sxMxcDetDef";
		public const string sxMxcFavoritesDef = "sxMxcFavoritesDef";
		public const string sxMxcFavoritesface = "sxMxcFavoritesface";
		public const string sxMxcHierarchyGroup = "sxMxcHierarchyGroup";
		public const string sxMxcKeyfield = "sxMxcKeyfield";
		public const string sxMxcLeadList = "sxMxcLeadList";
		public const string sxMxcMisc = "sxMxcMisc";
		/// <summary>
		/// Static readonly because its value comes from the method ar.coe; its neighbours are
		/// compile-time constants. With the accessor shown, ar.coe gives the id's digits, so this
		/// holds "19326".
		/// </summary>
		public static readonly string sxMxcOpportunity = ar.coe(19326);
		public const string sxMxcProblem = "sxMxcProblem";
		public const string sxMxcSalesGroup = "sxMxcSalesGroup";
		public const string sxMxcSalesTeam = "sxMxcSalesTeam";
		public const string sxMxcSchedule = "sxMxcSchedule";
		public const string sxMxcSearch = "sxMxcSearch";
		public const string sxMxcServiceItem = "sxMxcServiceItem";
		/// <summary>
		/// Static readonly, read from CSCase.KeyName like Constants.KEY_CASE, so the two hold the
		/// same value.
		/// </summary>
		public static readonly string sxMxcServiceRequest = CSCase.KeyName;
		/// <summary>
		/// Equal to MxKey.USER_TAG, so it matches MxConstants.MX_USER_CLASS,
		/// GlobalDefines.sOBJTYPE_USERS and MaGlobal.StandardObjectKeys.OBJECT_USER.
		/// </summary>
		public const string sxMxcUser = MxKey.USER_TAG;
	}
	public static class MxConst
	{
		public const string APPT_DATACODE = "APPT_DATACODE";
		public const string APPT_DEFAULT_CALENDAR_NAME = "APPT_DEFAULT_CALENDAR_NAME";
	}
	/// <summary>
	/// MxConstants nests classes named Resources, Type, IndicatorHelpers and TeamTypes. Inside it,
	/// those simple names mean the nested classes and hide the namespace's own, which is why
	/// RECORD_TYPE_CONTACT below spells out Valraria.Data.Resources.
	/// </summary>
	public static class MxConstants
	{
		public const string MX_OPP_CLASS = "MX_OPP_CLASS";
		public const string MX_SALES_TEAM_ID_CLASS = "MX_SALES_TEAM_ID_CLASS";
		public const string MX_STRING_EMPTY = "MX_STRING_EMPTY";
		public const string MX_STRING_SALESLDR = "MX_STRING_SALESLDR";
		public const string MX_STRING_SPACE = "MX_STRING_SPACE";
		public const string MX_STRING_STAR = "MX_STRING_STAR";
		public const string MX_TOKEN_INSTD_EDITABLE = "MX_TOKEN_INSTD_EDITABLE";
		public const string MX_TOKEN_INTERNAL_OPPID_SUFFIX = "MX_TOKEN_INTERNAL_OPPID_SUFFIX";
		public const string MX_TOKEN_INTERNAL_RECORD_OWNER = "MX_TOKEN_INTERNAL_RECORD_OWNER";
		public const string MX_TOKEN_MBR_ASSOC_PRIMARY = "MX_TOKEN_MBR_ASSOC_PRIMARY";
		public const string MX_TOKEN_PLXSALESTEAM = "MX_TOKEN_PLXSALESTEAM";
		public const string MX_TOKEN_SORT_ORDER_ASCENDING = "MX_TOKEN_SORT_ORDER_ASCENDING";
		public const string MX_TOKEN_SORT_ORDER_DESCENDING = "MX_TOKEN_SORT_ORDER_DESCENDING";
		public const string MX_USER_CLASS = MxKey.USER_TAG; // user keys, as User writes them
		public const string MX_USER_CRM_ADMIN = "MX_USER_CRM_ADMIN";
		public const string MX_USER_CRM_MGR = "MX_USER_CRM_MGR";
		/// <summary>
		/// The string NONE here and the int TeamTeamCodes.NONE (1) are different members; within
		/// MxConstants a bare NONE is this string.
		/// </summary>
		public const string NONE = "NONE";
		public const string SUPER = "SUPER";
		public static class ContextKeys
		{
			public const string TEAM_ID_FILTER_ID = "TEAM_ID_FILTER_ID";
		}
		public static class FieldName
		{
			public const string ContactAddress = "ContactAddress";
			public const string ContactAddressDb = "ContactAddressDb";
			public const string ContactAmountDb = "ContactAmountDb";
			public const string ContactCall = "ContactCall";
			public const string ContactCallDb = "ContactCallDb";
			public const string ContactFirstName = "ContactFirstName";
			public const string ContactFirstNameDb = "ContactFirstNameDb";
			public const string ContactLastNameDb = "ContactLastNameDb";
			public const string PhysicalName = "PhysicalName";
			public const string TerritoryName = "TerritoryName";
		}
		public static class FieldNamesDb
		{
			public const string StageFourActual = "StageFourActual";
			public const string StageFourProb = "StageFourProb";
			public const string StageOneActual = "StageOneActual";
			public const string StageOneProb = "StageOneProb";
			public const string StageThreeActual = "StageThreeActual";
			public const string StageThreeProb = "StageThreeProb";
			public const string StageTwoActual = "StageTwoActual";
			public const string StageTwoProb = "StageTwoProb";
		}
		public static class IExpressChartFunctions
		{
			public const int COUNT = 1;
		}
		public static class IndicatorHelpers
		{
			public const string financialSummaryStageFourActual = "financialSummaryStageFourActual";
			public const string financialSummaryStageFourProbability = "financialSummaryStageFourProbability";
			public const string financialSummaryStageOneActual = "financialSummaryStageOneActual";
			public const string financialSummaryStageOneProbability = "financialSummaryStageOneProbability";
			public const string financialSummaryStageThreeActual = "financialSummaryStageThreeActual";
			public const string financialSummaryStageThreeProbability = "financialSummaryStageThreeProbability";
			public const string financialSummaryStageTwoActual = "financialSummaryStageTwoActual";
			public const string financialSummaryStageTwoProbability = "financialSummaryStageTwoProbability";
			public const string indicatorDefaultLabelExtension = "indicatorDefaultLabelExtension";
		}
		public static class Resources
		{
			public const string Name = "Valraria.Data"; // the root namespace of the assembly's resources
		}
		public static class SmallStrings
		{
			/// <summary>
			/// Placed after a column name and a space, as in "Name ASC" or "Name DESC", these form
			/// a DataView or DataTable.Select sort clause; several such clauses are joined with
			/// commas.
			/// </summary>
			public const string ASCENDING = "ASC"; // DataTable.Select sort keywords
			public const string DESCENDING = "DESC";
		}
		public static class Strings
		{
			public const string COLLECTION_KEY_DELIMITER = "COLLECTION_KEY_DELIMITER";
			public const string GET_ALL_PRIVATE = "GET_ALL_PRIVATE";
			/// <summary>
			/// With two metrics, id 4 with value 10 and id 7 with value 2, the text is "4=10;7=2;".
			/// Splitting it on ';' with default options leaves an empty last piece, and each other
			/// piece splits on '=' into an id and a value.
			/// </summary>
			public const string METRIC_DELIM = ";"; // a metric value is "id=value;", as DashboardAccess writes it
			public const string METRIC_SEPERATOR = "=";
		}
		public static class TablesNames
		{
			public const string Balances = "Balances";
		}
		public static class TeamMemberRole
		{
			public const int TEAM_LEADER = 1;
		}
		public static class TeamTeamCodes
		{
			public const int NONE = 1;
		}
		/// <summary>
		/// SALES_TEAM is 1, the same as the top-level TeamTypes.Sales, while TeamType.Sales is 2;
		/// inside MxConstants, TeamTypes means this nested class.
		/// </summary>
		public static class TeamTypes
		{
			public const int SALES_TEAM = 1;
		}
		/// <summary>
		/// Inside MxConstants, Type names this class, so code placed here that means System.Type
		/// has to qualify it.
		/// </summary>
		public static class Type
		{
			public const string QUOTA = "QUOTA";
			public const string TEAM = "TEAM";
			public const string TEAM_MEMBER = "TEAM_MEMBER";
			public const string USER = "USER";
		}
		public static class Types
		{
			/// <summary>
			/// Type.GetType resolves these names without an assembly name because they are core
			/// library types. Lookup is case-sensitive and returns null on no match, so
			/// "system.double" would give null rather than throw.
			/// </summary>
			public const string TYPE_DOUBLE = "System.Double"; // Type.GetType names (QuotaAccess)
			public const string TYPE_INTEGER = "System.Int32";
			public const string TYPE_MX_DATE = "System.DateTime";
			public const string TYPE_STRING = "System.String";
		}
		public const string AB_DUP_CHECK_FIELD_CFG_KEYCODE_BASE = "AB_DUP_CHECK_FIELD_CFG_KEYCODE_BASE";
		public const string AB_DUP_CHECK_FIELD_CFG_SEQUENCE1_SUFFIX = "AB_DUP_CHECK_FIELD_CFG_SEQUENCE1_SUFFIX";
		public const string AB_DUP_CHECK_FIELD_CFG_SEQUENCE2_SUFFIX = "AB_DUP_CHECK_FIELD_CFG_SEQUENCE2_SUFFIX";
		public const string AB_DUP_CHECK_FIELD_CFG_SEQUENCE3_SUFFIX = "AB_DUP_CHECK_FIELD_CFG_SEQUENCE3_SUFFIX";
		public const string ACCESS_LIB_ID = "ACCESS_LIB_ID";
		public const string ADDRESS_ACCE = "ADDRESS_ACCE";
		public const string DATA_LIB_ID = "DATA_LIB_ID";
		public const string LETTERS_ACCE = "LETTERS_ACCE";
		public const string NAME_TYPE_COMPANY = "NAME_TYPE_COMPANY";
		public const string NAME_TYPE_UNKNOWN = "NAME_TYPE_UNKNOWN";
		public const string OBJ_ABQUERYGROUPNODE = "OBJ_ABQUERYGROUPNODE";
		/// <summary>
		/// Static readonly since ar.coe is a method call; with the accessor shown it holds "17532",
		/// and Enums.g_sEnumerator_Company copies it when MxConstants is initialized.
		/// </summary>
		public static readonly string OBJ_COMPANY = ar.coe(17532); // the object names the entries build their keys with (BuildKey)
		public const string OBJ_CONTACT = "ContactView";
		public const string OBJ_INDIVIDUAL = "Individual";
		public static readonly string RECORD_TYPE_COMPANY = AbEntry.RECORD_TYPE_ORGANIZATION; // the record types the entries write
		/// <summary>
		/// Fully qualified because inside MxConstants the simple name Resources binds to the nested
		/// MxConstants.Resources, which has no EntryType_Contact. The value is "EntryType_Contact",
		/// as in MxMa.MX_RECTYPE_CON.
		/// </summary>
		public const string RECORD_TYPE_CONTACT = Valraria.Data.Resources.EntryType_Contact;
		public const string RECORD_TYPE_INDIVIDUAL = Valraria.Data.Resources.EntryType_Individual;
		public const string ROWLEVELRIGHTS_ACCE = "ROWLEVELRIGHTS_ACCE";
		public const string SYSTEM_ACCE = "SYSTEM_ACCE";
	}
	public static class MxConsts
	{
		public const string EntryTypeCSCase = "EntryTypeCSCase";
		public const string EntryTypeCompany = "EntryTypeCompany";
		public const string EntryTypeIndividual = "EntryTypeIndividual";
		public const string EntryTypeOpportunity = "EntryTypeOpportunity";
		public const string EntryTypePerson = "EntryTypePerson";
		public const string MxConfigSettingGroupCodeHideLoggingNotes = "MxConfigSettingGroupCodeHideLoggingNotes";
		public const string MxConfigSettingGroupCodeShowTreeView = "MxConfigSettingGroupCodeShowTreeView";
		public const string MxConfigSettingKeyCodeGlobalUser = "MxConfigSettingKeyCodeGlobalUser";
		public const string SiteSettingFieldGroupCode = "SiteSettingFieldGroupCode";
		public const string SiteSettingFieldKeyCode = "SiteSettingFieldKeyCode";
		public const string SiteSettingFieldTaskCode = "SiteSettingFieldTaskCode";
	}
	public static class MxCursorType
	{
		public const int ctFwd = 1;
		public const int ctKeyset = 2;
	}
	public static class MxDataType
	{
		public const int mxDATE = 1;
		public const int mxDBLONG = 2;
		public const int mxDIRDATE = 3;
		public const int mxINT = 4;
		public const int mxLONG = 5;
		public const int mxSHORT = 6;
		public const int mxSTR = 7;
	}
	public static class MxDetailValueType
	{
		// Compared with a detail definition's Client_Type.
		public const int SELECTION = 2;
		public const int TEXT = 1;
	}
	public static class MxEmail
	{
		public const string ATTACHMENT_REF_TYPE_SUFFIX = "ATTACHMENT_REF_TYPE_SUFFIX";
		public const string BCC = "BCC";
		public const string CC = "CC";
		public const string TO = "TO";
	}
	public static class MxError
	{
		public static class Code
		{
			public const uint FRCODE_E_TARGET_NOT_FOUND = 1;
		}
	}
	/// <summary>
	/// DateTime is 0, Double 1, Integer 2, String 3, Table 4 and Unknown 5. The aliases at the end
	/// reuse 0 to 3, so Date and DateTime are one value and cannot both be switch cases.
	/// </summary>
	public enum MxFieldDataType
	{
		DateTime,
		Double,
		Integer,
		String,
		Table,
		Unknown,
		/// <summary>
		/// Currency, OptionField and UserField come after Unknown as 6, 7 and 8, so Unknown is not
		/// the largest value.
		/// </summary>
		Currency,
		OptionField,
		UserField,
		// The names the web pages use.
		Date = DateTime,
		Numeric = Double,
		Unsigned = Integer,
		Alpha = String,
	}
	/// <summary>
	/// Bits 8 to 12 are five bits, read as (style &gt;&gt; 8) &amp; 0x1F. A style of 0x0305 gives
	/// 3, a string, and 0x0601 gives 6, a duration. Codes 0 to 3 match MxUdf.MX_UDF_TYPE, and 6
	/// matches UdfStyleFlags.Duration.
	/// </summary>
	public static class MxFieldType
	{
		// A UDF's data type, bits 8 to 12 of its style (UdfDefinition's switch: 0 table to 6 duration).
		public const int MX_FIELD_TYPE_BOOL = 4;
		public const int MX_FIELD_TYPE_DATE = 1;
		public const int MX_FIELD_TYPE_DOUBLE = 2;
		public const int MX_FIELD_TYPE_DURATION = 6;
		public const int MX_FIELD_TYPE_INT = 5;
		public const int MX_FIELD_TYPE_STRING = 3;
		public const int MX_FIELD_TYPE_TABLE = 0;
	}
	/// <summary>
	/// These texts equal SprequeryDef's friendly names for the same three fields, so either holder
	/// can be used to name them.
	/// </summary>
	public static class MxForConfigSetting
	{
		public const string s_ApplicationCode = "ApplicationCode";
		public const string s_KeyCode = "KeyCode";
		public const string s_TaskCode = "TaskCode";
	}
	public static class MxForContact
	{
		public const string s_contact_number = "s_contact_number";
	}
	public static class MxForDefaultStartupView
	{
		public const string s_CONTENT = "s_CONTENT";
		public const string s_EXPRS = "s_EXPRS";
		public const string s_REQUESTTYPE = "s_REQUESTTYPE";
	}
	public static class MxForDetailDefs
	{
		public const string s_DetailDefType = "s_DetailDefType";
	}
	public static class MxForDetailDefsOption
	{
		public const string s_RCContact = "s_RCContact";
	}
	public static class MxForRelatedListType
	{
		public const string s_Individual = "s_Individual";
	}
	/// <summary>
	/// For example, mxGroupDate | mxLONG is 2 | 0x200 = 0x202 (514), and (value &amp; mxLONG) != 0
	/// tests the long bit without disturbing the group kind held in the low bits.
	/// </summary>
	public static class MxGroupedDataType
	{
		// Or-ed together by Column.4.cs: distinct bits.
		public const int mxCOUNTER = 0x100;
		public const int mxGroupCounter = 1;
		public const int mxGroupDate = 2;
		public const int mxGroupString = 4;
		public const int mxLONG = 0x200;
	}
	public static class MxKeywordFields
	{
		public const string sFavListDataMachineId = "sFavListDataMachineId";
		public const string sFavListDescription = "sFavListDescription";
		public const string sFavListRelatedTo = "sFavListRelatedTo";
		public const string sFavListType = "sFavListType";
	}
	public static class MxLocalize
	{
		public const string IDS_ACCESS_ERR_NOUFDEFFLDR = "IDS_ACCESS_ERR_NOUFDEFFLDR";
	}
	public static class MxMa
	{
		public const string CLIENT_ID_PREFIX = "CLIENT_ID_PREFIX";
		public const string MX_CONFIG_DATATYPE_INT = "MX_CONFIG_DATATYPE_INT";
		public const string MX_RECTYPE_ACC = "MX_RECTYPE_ACC";
		public const string MX_RECTYPE_COM = "MX_RECTYPE_COM";
		/// <summary>
		/// Resolves to the namespace's Resources class, so the value is "EntryType_Contact", the
		/// same as MxConstants.RECORD_TYPE_CONTACT.
		/// </summary>
		public const string MX_RECTYPE_CON = Resources.EntryType_Contact; // the contact record type the entry list filters on
		public const string MX_RECTYPE_IC = "MX_RECTYPE_IC";
		public const string MX_RECTYPE_USR = "MX_RECTYPE_USR";
		public const string USER_NAME_SYSTEM = "USER_NAME_SYSTEM";
	}
	public static class MxObjectIdValue
	{
		public const string COMPANY = "COMPANY";
		public const string IDENT_NUM = "IDENT_NUM";
		public const string IDENT_NUM_OLD = "IDENT_NUM_OLD";
		public const string SALES_PROCESS = "SalesProcess"; // the key names the admin site's option tree reads
		public const string SALES_PROCESS_STAGE = "SalesProcessStage";
	}
	public static class MxObjectNames
	{
		public const string sCase = "sCase";
		public const string sOppSearcher = "sOppSearcher";
		public const string sOpportunity = "sOpportunity";
	}
	public static class MxObjectType
	{
		/// <summary>
		/// Constants.KEY_ACCOUNT, Enums.g_sEnumerator_AbEntry and MxClass.sxMxcAddrbook all copy
		/// this constant, so changing it changes all three.
		/// </summary>
		public const string MX_AB_ENTRY = "MX_AB_ENTRY";
		public const string MX_ADDRESS = "MX_ADDRESS";
		public const string MX_CONTACT = MxConstants.OBJ_CONTACT; // the names Contact/Individual.BuildKey give the keys they hand to AbEntry.ToAccountKey
		public const string MX_INDIVIDUALCONTACT = MxConstants.OBJ_INDIVIDUAL;
	}
	public static class MxOppLinkConstants
	{
		public const int CO_CON = 1;
	}
	public static class MxOpportunityData
	{
		public const string ACTUAL_REVENUE = "ACTUAL_REVENUE";
		public const string CAMPAIGN_ID = "CAMPAIGN_ID";
		public const string COMMENT = "COMMENT";
		public const string CONTACT = "CONTACT";
		public const string COST = "COST";
		public const string CREATE_DATE = "CREATE_DATE";
		public const string CURRENCYID = "CURRENCYID";
		public const string FORECAST_REVENUE = "FORECAST_REVENUE";
		public const string LAST_MODIFY_DATE = "LAST_MODIFY_DATE";
		public const string LOCATION_STATE = "LOCATION_STATE";
		public const string NAME = "NAME";
		public const string NEXTACTION = "NEXTACTION";
		public const string NEXT_ACTION_DATE = "NEXT_ACTION_DATE";
		public const string NEXT_ACTIVITY = "NEXT_ACTIVITY";
		public const string NEXT_ACTIVITY_DATE = "NEXT_ACTIVITY_DATE";
		public const string OBJECTIVE = "OBJECTIVE";
		public const string START_DATE = "START_DATE";
		/// <summary>
		/// These codes are strings, not ints. OppStatusType.OST_DORMANT as an int is 6, whose text
		/// equals STATUS_SUSPENDED; IN_PROGRESS's 2 has no OppStatusType member.
		/// </summary>
		public const string STATUS_IN_PROGRESS = "2"; // opportunity status codes of 019 TSearchResultsTable/TEditStatus
		public const string STATUS_SUSPENDED = "6";
		public const string STRATEGY = "STRATEGY";
		public const string USERID = "USERID";
	}
	public static class MxPartialKeys
	{
		public const string CONTACT_2 = "CONTACT_2";
		public const string FAVORITE_LIST_2 = "FAVORITE_LIST_2";
		public const string SEARCH_CATALOG_2 = "SEARCH_CATALOG_2";
	}
	public static class MxRefs
	{
		// The localized name of a reference item from the lookup resources.
		public static string RefName(System.Resources.ResourceManager resources, string name)
		{
			// ResourceManager.GetString returns null for a key the resource set lacks, and ??
			// turns that into the name itself; for example, "Red" with no entry gives "Red".
			try
			{
				return resources.GetString(name) ?? name;
			}
			catch (System.Resources.MissingManifestResourceException)
			{
				// A missing resource set for the neutral culture also falls back to the name.
				// Other exceptions pass through: a null resources throws NullReferenceException,
				// and a null name makes GetString throw ArgumentNullException.
				return name;
			}
		}
	}
	public static class MxRes
	{
		public const string MxGroupKeyNew = "MxGroupKeyNew";
		public const string idsFieldLabel_CREATE_DATE = "idsFieldLabel_CREATE_DATE";
		public const string idsFieldSqlTableData_CREATE_DATE = "idsFieldSqlTableData_CREATE_DATE";
		public const string idsFieldSqlTableData_CREATOR_ID = "idsFieldSqlTableData_CREATOR_ID";
		public const string idsFieldSqlTableData_INACTIVE = "idsFieldSqlTableData_INACTIVE";
		public const string idsFieldSqlTableData_NAME = "idsFieldSqlTableData_NAME";
		public const string idsFieldSqlTableData_SYSTEM = "idsFieldSqlTableData_SYSTEM";
		public const string idsMobjectItemRightOptionKey = "idsMobjectItemRightOptionKey";
	}
	/// <summary>
	/// DESCRIPTION has the same text in the two field holders and the two label holders, and
	/// PROBABILITY_OF_CLOSE and TARGET_AGE match between the stage field and stage label holders,
	/// so field and label constants compare equal.
	/// </summary>
	public static class MxSalesProcessField
	{
		public const string DESCRIPTION = "DESCRIPTION";
	}
	public static class MxSalesProcessLabel
	{
		public const string DESCRIPTION = "DESCRIPTION";
	}
	public static class MxSalesProcessStageField
	{
		public const string DESCRIPTION = "DESCRIPTION";
		public const string PROBABILITY_OF_CLOSE = "PROBABILITY_OF_CLOSE";
		public const string TARGET_AGE = "TARGET_AGE";
	}
	public static class MxSalesProcessStageLabel
	{
		public const string DESCRIPTION = "DESCRIPTION";
		public const string PROBABILITY_OF_CLOSE = "PROBABILITY_OF_CLOSE";
		public const string TARGET_AGE = "TARGET_AGE";
	}
	public static class MxSchemaConstants
	{
		public const string S_REALNAME_OPPLINK_OPPLINK_OPP_ID = "S_REALNAME_OPPLINK_OPPLINK_OPP_ID";
		public const string S_REALNAME_OPPROOT_OPP_STATUS = "S_REALNAME_OPPROOT_OPP_STATUS";
	}
	public static class MxSearchLexer
	{
		public const string FIELDID_SEQ = "FIELDID_SEQ";
	}
	public static class MxSearchStringErrors
	{
		public const string INVALID_FIELD = "INVALID_FIELD";
		public const string NOT_SEARCHABLE = "NOT_SEARCHABLE";
	}
	public static class MxSearchStringValue
	{
		public const string EMAIL_COMPANY = "EMAIL_COMPANY";
		public const string EMAIL_PROFILE_ADDRESS = "EMAIL_PROFILE_ADDRESS";
		public const string EMAIL_TYPE = "EMAIL_TYPE";
	}
	public static class MxSort
	{
		public const string CAMPAIGN_ID = "CAMPAIGN_ID";
		public const string KEYWORDS = "KEYWORDS";
		public const string PRIVATE_FIELD_1 = "PRIVATE_FIELD_1";
		public const string RECORD_TYPE = "RECORD_TYPE";
	}
	public static class MxSortOrder
	{
		/// <summary>
		/// Rows with Code_Id 3, 7 and 5 come back as 7, 5, 3 under this sort, so the first row
		/// holds the largest id.
		/// </summary>
		public const string CODEID = "Code_Id DESC"; // highest first, the order the next free id is read in
		public const string TYPEID = "Type_Id DESC";
	}
	public static class MxStringFormatter
	{
	}
	public static class MxTableNames
	{
		public const string CURRENCY = "Currency"; // currency keys, as Currency writes them
		public const string DETAIL_DEFS = "DETAIL_DEFS";
	}
	public static class MxUdf
	{
		public static class MX_UDF_TYPE
		{
			// The same style bits 8 to 12 as MxFieldType (UdfAccess.InsertUpdate.cs decodes them likewise).
			public const int MxUdf_TYPE_ALPHANUMERIC = 3;
			public const int MxUdf_TYPE_DATETIME = 1;
			public const int MxUdf_TYPE_NUMERIC = 2;
			public const int MxUdf_TYPE_TABLE = 0;
		}
	}
	public static class MxUdfData
	{
		public const string CURRENT_STAGE_AGE = "CURRENT_STAGE_AGE";
		public const string ORIGINAL_PROCESS = "ORIGINAL_PROCESS";
	}
	public static class MxUdfRes
	{
		public const string LookupBaseName = "LookupBaseName";
		public const string MxRefNameKey = "UdfSetupTableItem"; // the table-item key name the admin site's option tree reads
		public const string MxUdfAlternateKey = "MxUdfAlternateKey";
		public const string MxUdfSysKey = "MxUdfSysKey";
		public const string idsFieldLabel_ALTERNATE_ID = "idsFieldLabel_ALTERNATE_ID";
		public const string idsFieldLabel_ALTERNATE_SORT_VALUE = "idsFieldLabel_ALTERNATE_SORT_VALUE";
		public const string idsFieldLabel_CODE_ID = "idsFieldLabel_CODE_ID";
		public const string idsFieldLabel_CREATOR = "idsFieldLabel_CREATOR";
		public const string idsFieldLabel_DEFAULT = "idsFieldLabel_DEFAULT";
		public const string idsFieldLabel_IS_INACTIVE = "idsFieldLabel_IS_INACTIVE";
		public const string idsFieldLabel_IS_SYSTEM_FIELD = "idsFieldLabel_IS_SYSTEM_FIELD";
		public const string idsFieldLabel_NAME = "idsFieldLabel_NAME";
		public const string idsFieldLabel_ONE_TOUCH = "idsFieldLabel_ONE_TOUCH";
		public const string idsFieldLabel_OWNER = "idsFieldLabel_OWNER";
		public const string idsFieldLabel_READ_ACCESS = "idsFieldLabel_READ_ACCESS";
		public const string idsFieldLabel_REQUESTED_BY = "idsFieldLabel_REQUESTED_BY";
		public const string idsFieldLabel_TYPE_ID = "idsFieldLabel_TYPE_ID";
		public const string idsFieldSqlTableData_ALTERNATE_SORT_VALUE = "idsFieldSqlTableData_ALTERNATE_SORT_VALUE";
		public const string idsFieldSqlTableData_CODE_ID = "idsFieldSqlTableData_CODE_ID";
		public const string idsFieldSqlTableData_DATA_MACHINE_ID = "idsFieldSqlTableData_DATA_MACHINE_ID";
		public const string idsFieldSqlTableData_HOTLIST = "idsFieldSqlTableData_HOTLIST";
		public const string idsFieldSqlTableData_MANDATORY = "idsFieldSqlTableData_MANDATORY";
		public const string idsFieldSqlTableData_OWNER_ID = "idsFieldSqlTableData_OWNER_ID";
		public const string idsFieldSqlTableData_READ_PRIV_ID = "idsFieldSqlTableData_READ_PRIV_ID";
		public const string idsFieldSqlTableData_REQUESTOR_ID = "idsFieldSqlTableData_REQUESTOR_ID";
		public const string idsFieldSqlTableData_TYPE_ID = "idsFieldSqlTableData_TYPE_ID";
	}
	public static class MxUtilities
	{
	}
	public static class MxUtils
	{
	}
	public static class MxdCLiterals
	{
		public const string kszDisplayScore = "kszDisplayScore";
		public const string kszName = "kszName";
		public const string kszObjectId = "kszObjectId";
		public const string kszOriginalLibraryId = "kszOriginalLibraryId";
		public const string kszSuccessFactor = "kszSuccessFactor";
		public const string kszSuccessFactorDescription = "kszSuccessFactorDescription";
		public const string kszSuccessFactorSpecialType = "kszSuccessFactorSpecialType";
		public const string kszWeight = "kszWeight";
	}
	/// <summary>
	/// g returns its argument unchanged, null included, so My.g(null) is null.
	/// </summary>
	public static class My
	{
		// A hidden string keyed by a short text (see HiddenStrings.cs): the key is given as the text.
		internal static string g(string id) { return id; }
	}
	public static class MyMaxContactData
	{
		public const string MAXMAILING_ADDRESS_COMPANYORCONTACT_COLUMN_NAME = "MAXMAILING_ADDRESS_COMPANYORCONTACT_COLUMN_NAME";
	}
	public static class NeMxFields
	{
	}
	public static class NormalFieldNames
	{
		public const string QUOTE_3 = "QUOTE_3";
	}
	public static class NoteFieldNames
	{
		public const string MODE_ALL_TEXT_CAPS = "MODE_ALL_TEXT_CAPS";
		public const string OPTION_ALL_CAPS = "OPTION_ALL_CAPS";
	}
	/// <summary>
	/// OBJTYPE and OPTIONLISTCATEGORY number address book, campaign, case and opportunity with the
	/// same numbers, 1 to 4, in the same order.
	/// </summary>
	public static class OBJTYPE
	{
		public const int OBJTYPE_ADDRESSBOOK = 1;
		public const int OBJTYPE_CAMPAIGN = 2;
		public const int OBJTYPE_CASE = 3;
		public const int OBJTYPE_OPPORTUNITY = 4;
	}
	public static class OPTIONLISTCATEGORY
	{
		public const int OPTIONLISTCATEGORY_ADDRESSBOOK = 1;
		public const int OPTIONLISTCATEGORY_CAMPAIGN = 2;
		public const int OPTIONLISTCATEGORY_CASE = 3;
		public const int OPTIONLISTCATEGORY_OPPORTUNITY = 4;
	}
	public static class OPTIONLIST_SYSTEM_IDS
	{
		public const int OPTIONLIST_OPPLISTSETTING = 1;
	}
	public static class OppLinkType
	{
		// The link types of AbEntryAccess.CreateLink/DeleteLink/ReadLinkedList: 1 partner, 2 competitor.
		public const int CPASS_LINK_TYPE_COMPETITOR = 2;
		public const int CPASS_LINK_TYPE_PARTNER = 1;
	}
	public static class OppRatingType
	{
		public const int OPP_RATING = 1;
	}
	/// <summary>
	/// Only 3 to 6 are named. default(OppStatusType) is 0, which names no member, so its ToString
	/// is "0".
	/// </summary>
	public enum OppStatusType
	{
		// The opportunity status codes (019 TEditStatus: 3 won, 4 lost, 5 abandoned, 6 suspended).
		OST_CANCELLED = 5,
		OST_DORMANT = 6,
		OST_LOST = 4,
		OST_WON = 3,
	}
	public static class OpportunityCompletionReasonTypeID
	{
		// The reason types of OpportunityAccess.GetReasonListForStatus/ReadReasonNameFromId (10, 11, 12, 16).
		public const int Cancelled = 12;
		public const int ChangeInStatus = 16;
		public const int Lost = 11;
		public const int Won = 10;
	}
	public static class OpportunityRes
	{
		public const string ID_PARTNER_ADDED = "ID_PARTNER_ADDED";
	}
	public static class OpportunityRights
	{
		public const string MaxpropMaxpropOpportunityKeyPrefix = "MaxpropMaxpropOpportunityKeyPrefix";
	}
	public static class OptionListID
	{
		// Ids that OptionAccess.ReadList serves (its switch pairs each with what the list holds); the
		// others (82101 on, and 1-3) are distinct numbers only.
		public const int OPTIONLIST_AB_ACCOUNTMANAGER = 82101;
		public const int OPTIONLIST_AB_CITY = 1;
		public const int OPTIONLIST_AB_COMPANYNAME = 82102;
		public const int OPTIONLIST_AB_COUNTRY = 2;
		public const int OPTIONLIST_AB_DEPARTMENT = 82103;
		public const int OPTIONLIST_AB_DIVISION = 82104;
		public const int OPTIONLIST_AB_EMAILDESCRIPTION = 82105;
		public const int OPTIONLIST_AB_ENTRYTYPE = 82106;
		public const int OPTIONLIST_AB_MRMS = 82107;
		public const int OPTIONLIST_AB_PHONEDESCRIPTION = 82108;
		public const int OPTIONLIST_AB_POSITION = 82109;
		public const int OPTIONLIST_AB_SALUTATION = 82110;
		public const int OPTIONLIST_AB_STATEPROVINCE = 3;
		public const int OPTIONLIST_ACTIVITY_SUBJECT = 82111;
		public const int OPTIONLIST_APP_PRIORITY = 82112;
		public const int OPTIONLIST_APP_REQ_FREQ = 82113;
		public const int OPTIONLIST_APP_RSVP = 82028;
		public const int OPTIONLIST_ART_EXTENSION = 82031;
		public const int OPTIONLIST_ART_OWNER = 82114;
		public const int OPTIONLIST_ART_STATUS = 82030;
		public const int OPTIONLIST_CALENDARHOTLISTACCESS = 82002;
		public const int OPTIONLIST_CALENDAR_VIEW = 82115;
		public const int OPTIONLIST_CAMPREASON = 82116;
		public const int OPTIONLIST_CAMPTEMPLATE = 82012;
		public const int OPTIONLIST_CAMPTYPE = 82011;
		public const int OPTIONLIST_CMPA_STATUS = 82033;
		public const int OPTIONLIST_CREATOR = 82117;
		public const int OPTIONLIST_CS_ASSIGNEDTO = 82024;
		public const int OPTIONLIST_CS_CATEGORY = 82118;
		public const int OPTIONLIST_CS_FEE_TYPE = 82119;
		public const int OPTIONLIST_CS_ORIGIN = 82120;
		public const int OPTIONLIST_CS_PRIORITY = 82121;
		public const int OPTIONLIST_CS_PRODUCT = 82122;
		public const int OPTIONLIST_CS_QUEUE = 82123;
		public const int OPTIONLIST_CS_REASON = 82124;
		public const int OPTIONLIST_CS_SEVERITY = 82125;
		public const int OPTIONLIST_CS_STATUS = 82126;
		public const int OPTIONLIST_CS_SUBJECT = 82127;
		public const int OPTIONLIST_CS_TYPE = 82128;
		public const int OPTIONLIST_CURRENCY = 82055;
		public const int OPTIONLIST_DOCUMENTCATEGORY = 82129;
		public const int OPTIONLIST_MODIFYCURRENTLISTOPTION = 82130;
		public const int OPTIONLIST_NEWS_LINKTYPE = 82131;
		public const int OPTIONLIST_NEWS_TOPIC = 82132;
		public const int OPTIONLIST_NOTECATEGORY = 82133;
		public const int OPTIONLIST_NOTETYPE = 82134;
		public const int OPTIONLIST_OPPOBJECTIVE = 82135;
		public const int OPTIONLIST_OPPREASON = 82136;
		public const int OPTIONLIST_OPPSTATUS = 82137;
		public const int OPTIONLIST_OPPTEAMNAME = 82138;
		public const int OPTIONLIST_OPP_NEXTACTION = 82139;
		public const int OPTIONLIST_OPP_PROCESS = 82140;
		public const int OPTIONLIST_OPP_RATING = 82007;
		public const int OPTIONLIST_OPP_STAGE = 82141;
		public const int OPTIONLIST_OPP_STRATEGY = 82052;
		public const int OPTIONLIST_OWNER = 82001;
		public const int OPTIONLIST_READACCESS = 82142;
		public const int OPTIONLIST_TERRITORY = 82058;
		public const int OPTIONLIST_TERRITORYSTATUS = 82143;
		public const int OPTIONLIST_USERS_WHO_CAN_SEE_CALENDAR_OF_LOGGED_IN_USER = 82003;
		public const int OPTIONLIST_USER_PEGBOARD_STATUS_OVERRIDE = 82144;
	}
	public static class OptionSetValue
	{
		public enum eEnum_UdfType
		{
			UdfType_String,
			UdfType_List,
		}
	}
	public enum PrefixRuleType
	{
		Multivalue,
		UsersAndGroups,
	}
	/// <summary>
	/// ToJetColName is an extension method, so rule.ToJetColName() works on any PrefixRuleType. It
	/// gives "Multivalue" for 0 and "UsersAndGroups" for 1; an undefined value such as
	/// (PrefixRuleType)5 gives "5".
	/// </summary>
	public static class PrefixRuleTypeNames
	{
		// The name of the value data set dictionary of a rule type (its own name).
		public static string ToJetColName(this PrefixRuleType t) { return t.ToString(); }
	}
	/// <summary>
	/// Nested in Properties, so Properties.Resources is a different class from the internal
	/// Valraria.Data.Resources. Every IDI_org_ name has an IDS_org_ name with the same suffix, 32
	/// of each.
	/// </summary>
	public static class Properties
	{
		public static class Resources
		{
			public const string DEFAULTLOGINID = "DEFAULTLOGINID";
			public const string HOTLISTSELECTUSERSEARCHPLACEHOLDER = "HOTLISTSELECTUSERSEARCHPLACEHOLDER";
			public const string IDI_org_AddModifyMultiUserAppointments = "IDI_org_AddModifyMultiUserAppointments";
			public const string IDI_org_AddressFormat = "IDI_org_AddressFormat";
			public const string IDI_org_AppointmentEmailNotification = "IDI_org_AppointmentEmailNotification";
			public const string IDI_org_CalendarUserBusy = "IDI_org_CalendarUserBusy";
			public const string IDI_org_CalendarUserModify = "IDI_org_CalendarUserModify";
			public const string IDI_org_DefaultAlarmLeadUnits = "IDI_org_DefaultAlarmLeadUnits";
			public const string IDI_org_DefaultAlarmLeadValue = "IDI_org_DefaultAlarmLeadValue";
			public const string IDI_org_DefaultAlarmOn = "IDI_org_DefaultAlarmOn";
			public const string IDI_org_DefaultCalendarView = "IDI_org_DefaultCalendarView";
			public const string IDI_org_FirstWeekOfYear = "IDI_org_FirstWeekOfYear";
			public const string IDI_org_ForwardUnfinishedAppointments = "IDI_org_ForwardUnfinishedAppointments";
			public const string IDI_org_HotlistUserBusy = "IDI_org_HotlistUserBusy";
			public const string IDI_org_HotlistUserModify = "IDI_org_HotlistUserModify";
			public const string IDI_org_IgnoreAllAlarmsAndNotifications = "IDI_org_IgnoreAllAlarmsAndNotifications";
			public const string IDI_org_IgnoreConflictChecking = "IDI_org_IgnoreConflictChecking";
			public const string IDI_org_IgnoreHolidays = "IDI_org_IgnoreHolidays";
			public const string IDI_org_IncludeABsInEmailReminders = "IDI_org_IncludeABsInEmailReminders";
			public const string IDI_org_IncludeICalAttachment = "IDI_org_IncludeICalAttachment";
			public const string IDI_org_IntervalMinutes = "IDI_org_IntervalMinutes";
			public const string IDI_org_ShowNonWorkDays = "IDI_org_ShowNonWorkDays";
			public const string IDI_org_StartOfWeekDay = "IDI_org_StartOfWeekDay";
			public const string IDI_org_SuppressFollowUp = "IDI_org_SuppressFollowUp";
			public const string IDI_org_UseShortDateFormat = "IDI_org_UseShortDateFormat";
			public const string IDI_org_WorkFriday = "IDI_org_WorkFriday";
			public const string IDI_org_WorkMonday = "IDI_org_WorkMonday";
			public const string IDI_org_WorkSaturday = "IDI_org_WorkSaturday";
			public const string IDI_org_WorkSunday = "IDI_org_WorkSunday";
			public const string IDI_org_WorkThursday = "IDI_org_WorkThursday";
			public const string IDI_org_WorkTuesday = "IDI_org_WorkTuesday";
			public const string IDI_org_WorkWednesday = "IDI_org_WorkWednesday";
			public const string IDI_org_WorkingHoursFrom = "IDI_org_WorkingHoursFrom";
			public const string IDI_org_WorkingHoursTo = "IDI_org_WorkingHoursTo";
			public const string IDS_org_AddModifyMultiUserAppointments = "IDS_org_AddModifyMultiUserAppointments";
			public const string IDS_org_AddressFormat = "IDS_org_AddressFormat";
			public const string IDS_org_AppointmentEmailNotification = "IDS_org_AppointmentEmailNotification";
			public const string IDS_org_CalendarUserBusy = "IDS_org_CalendarUserBusy";
			public const string IDS_org_CalendarUserModify = "IDS_org_CalendarUserModify";
			public const string IDS_org_DefaultAlarmLeadUnits = "IDS_org_DefaultAlarmLeadUnits";
			public const string IDS_org_DefaultAlarmLeadValue = "IDS_org_DefaultAlarmLeadValue";
			public const string IDS_org_DefaultAlarmOn = "IDS_org_DefaultAlarmOn";
			public const string IDS_org_DefaultCalendarView = "IDS_org_DefaultCalendarView";
			public const string IDS_org_FirstWeekOfYear = "IDS_org_FirstWeekOfYear";
			public const string IDS_org_ForwardUnfinishedAppointments = "IDS_org_ForwardUnfinishedAppointments";
			public const string IDS_org_HotlistUserBusy = "IDS_org_HotlistUserBusy";
			public const string IDS_org_HotlistUserModify = "IDS_org_HotlistUserModify";
			public const string IDS_org_IgnoreAllAlarmsAndNotifications = "IDS_org_IgnoreAllAlarmsAndNotifications";
			public const string IDS_org_IgnoreConflictChecking = "IDS_org_IgnoreConflictChecking";
			public const string IDS_org_IgnoreHolidays = "IDS_org_IgnoreHolidays";
			public const string IDS_org_IncludeABsInEmailReminders = "IDS_org_IncludeABsInEmailReminders";
			public const string IDS_org_IncludeICalAttachment = "IDS_org_IncludeICalAttachment";
			public const string IDS_org_IntervalMinutes = "IDS_org_IntervalMinutes";
			public const string IDS_org_ShowNonWorkDays = "IDS_org_ShowNonWorkDays";
			public const string IDS_org_StartOfWeekDay = "IDS_org_StartOfWeekDay";
			public const string IDS_org_SuppressFollowUp = "IDS_org_SuppressFollowUp";
			public const string IDS_org_UseShortDateFormat = "IDS_org_UseShortDateFormat";
			public const string IDS_org_WorkFriday = "IDS_org_WorkFriday";
			public const string IDS_org_WorkMonday = "IDS_org_WorkMonday";
			public const string IDS_org_WorkSaturday = "IDS_org_WorkSaturday";
			public const string IDS_org_WorkSunday = "IDS_org_WorkSunday";
			public const string IDS_org_WorkThursday = "IDS_org_WorkThursday";
			public const string IDS_org_WorkTuesday = "IDS_org_WorkTuesday";
			public const string IDS_org_WorkWednesday = "IDS_org_WorkWednesday";
			public const string IDS_org_WorkingHoursFrom = "IDS_org_WorkingHoursFrom";
			public const string IDS_org_WorkingHoursTo = "IDS_org_WorkingHoursTo";
		}
	}
	/// <summary>
	/// 1 and 2 are distinct bits, so both can be set at once (3) and each tested with a bitwise
	/// and.
	/// </summary>
	public static class QRYTYPE_flags
	{
		public const int QRY_NOTNOTEQUAL = 1;
		public const int QRY_NOTPARTIAL = 2;
	}
	public static class RS
	{
		public const string OBJECT_NOT_FOUND = "OBJECT_NOT_FOUND";
		public const string TITLE = "TITLE";
	}
	public static class RelatedTo
	{
		public const int Contact = 1;
		public const int Organization = 2;
	}
	public static class ResourceNameConstants
	{
		public const string BridaTixObject_OpportunityCompletionReason = "BridaTixObject_OpportunityCompletionReason";
		public const string BridaTixObject_Strategy = "BridaTixObject_Strategy";
		public const string DocumentNameTrimChars = "DocumentNameTrimChars";
		public const string Error_InvalidRangeSearchField = "Error_InvalidRangeSearchField";
		public const string FriendlyFieldName_Process = "FriendlyFieldName_Process";
		public const string InvalidUserKeyValue = "InvalidUserKeyValue";
		public const string MinimumSearchText = "MinimumSearchText";
		public const string MxKey_AbEntry = "MxKey_AbEntry";
		public const string MxKey_Company = "MxKey_Company";
		public const string MxKey_Contact = "MxKey_Contact";
		public const string MxKey_Currency = "MxKey_Currency";
		public const string MxKey_FavoriteList = "MxKey_FavoriteList";
		public const string MxKey_Grid = "MxKey_Grid";
		public const string MxKey_Individual = "MxKey_Individual";
		public const string MxKey_Number = "MxKey_Number";
		public const string MxKey_OppStrategy = "MxKey_OppStrategy";
		public const string MxKey_Opportunity = "MxKey_Opportunity";
		public const string MxKey_User = "MxKey_User";
		public const string MxKey_UserDefinedField = "MxKey_UserDefinedField";
		public const string NoteCategoryReplaceText = "NoteCategoryReplaceText";
		public const string NoteCategorySearchText = "NoteCategorySearchText";
		public const string SearchField_Age = "SearchField_Age";
		public const string SearchField_Campaign = "SearchField_Campaign";
		public const string SearchField_CloseByDate = "SearchField_CloseByDate";
		public const string SearchField_CompletionReason = "SearchField_CompletionReason";
		public const string SearchField_ContactId = "SearchField_ContactId";
		public const string SearchField_Cost = "SearchField_Cost";
		public const string SearchField_CreateDate = "SearchField_CreateDate";
		public const string SearchField_Currency = "SearchField_Currency";
		public const string SearchField_DueDate = "SearchField_DueDate";
		public const string SearchField_Figure = "SearchField_Figure";
		public const string SearchField_ModifyDate = "SearchField_ModifyDate";
		public const string SearchField_Name = "SearchField_Name";
		public const string SearchField_PrimaryContactId = "SearchField_PrimaryContactId";
		public const string SearchField_Status = "SearchField_Status";
		public const string SearchKey_ActualRevenue = "SearchKey_ActualRevenue";
		public const string SearchKey_CloseByDate = "SearchKey_CloseByDate";
		public const string SearchKey_CloseDate = "SearchKey_CloseDate";
		public const string SearchKey_Comment = "SearchKey_Comment";
		public const string SearchKey_CompletionReason = "SearchKey_CompletionReason";
		public const string SearchKey_Cost = "SearchKey_Cost";
		public const string SearchKey_CreateDate = "SearchKey_CreateDate";
		public const string SearchKey_CreationDate = "SearchKey_CreationDate";
		public const string SearchKey_DueDate = "SearchKey_DueDate";
		public const string SearchKey_ForecastRevenue = "SearchKey_ForecastRevenue";
		public const string SearchKey_LastModifyDate = "SearchKey_LastModifyDate";
		public const string SearchKey_LocationState = "SearchKey_LocationState";
		public const string SearchKey_Name = "SearchKey_Name";
		public const string SearchKey_NextAction = "SearchKey_NextAction";
		public const string SearchKey_NextActivityDate = "SearchKey_NextActivityDate";
		public const string SearchKey_Objective = "SearchKey_Objective";
		public const string SearchKey_OpportunityName = "SearchKey_OpportunityName";
		public const string SearchKey_Source = "SearchKey_Source";
		public const string SearchKey_StartDate = "SearchKey_StartDate";
		public const string SearchKey_Type = "SearchKey_Type";
		public const string SearchKey_UserID = "SearchKey_UserID";
		public const string USearchField_AccountID = "USearchField_AccountID";
		public const string USearchField_Actual = "USearchField_Actual";
		public const string USearchField_CloseByDate = "USearchField_CloseByDate";
		public const string USearchField_CloseDate = "USearchField_CloseDate";
		public const string USearchField_Competitor = "USearchField_Competitor";
		public const string USearchField_CompletionReason = "USearchField_CompletionReason";
		public const string USearchField_Contact = "USearchField_Contact";
		public const string USearchField_CreateByID = "USearchField_CreateByID";
		public const string USearchField_CreateDate = "USearchField_CreateDate";
		public const string USearchField_CsvFilename = "USearchField_CsvFilename";
		public const string USearchField_Currency = "USearchField_Currency";
		public const string USearchField_CurrentProjectStage = "USearchField_CurrentProjectStage";
		public const string USearchField_Customer = "USearchField_Customer";
		public const string USearchField_DueDate = "USearchField_DueDate";
		public const string USearchField_Figure = "USearchField_Figure";
		public const string USearchField_LastModDate = "USearchField_LastModDate";
		public const string USearchField_LinkedEntry = "USearchField_LinkedEntry";
		public const string USearchField_LinkedEntryName = "USearchField_LinkedEntryName";
		public const string USearchField_LocationState = "USearchField_LocationState";
		public const string USearchField_ModifyByID = "USearchField_ModifyByID";
		public const string USearchField_ModifyDate = "USearchField_ModifyDate";
		public const string USearchField_Name = "USearchField_Name";
		public const string USearchField_NextAction = "USearchField_NextAction";
		public const string USearchField_NextActionDate = "USearchField_NextActionDate";
		public const string USearchField_NextActivity = "USearchField_NextActivity";
		public const string USearchField_Number = "USearchField_Number";
		public const string USearchField_OppStrategy = "USearchField_OppStrategy";
		public const string USearchField_OpportunityNumber = "USearchField_OpportunityNumber";
		public const string USearchField_OriginalProject = "USearchField_OriginalProject";
		public const string USearchField_Owner = "USearchField_Owner";
		public const string USearchField_Partner = "USearchField_Partner";
		public const string USearchField_Probability = "USearchField_Probability";
		public const string USearchField_Process = "USearchField_Process";
		public const string USearchField_Reference = "USearchField_Reference";
		public const string USearchField_SecondLinkedEntry = "USearchField_SecondLinkedEntry";
		public const string USearchField_SecondLinkedEntryName = "USearchField_SecondLinkedEntryName";
		public const string USearchField_Source = "USearchField_Source";
		public const string USearchField_SourceDate = "USearchField_SourceDate";
		public const string USearchField_SourceDescription = "USearchField_SourceDescription";
		public const string USearchField_StageAge = "USearchField_StageAge";
		public const string USearchField_StartDate = "USearchField_StartDate";
		public const string USearchField_Status = "USearchField_Status";
		public const string USearchField_Type = "USearchField_Type";
		public const string USearchField_UserID = "USearchField_UserID";
		public const string UdfDateRangePrefix = "UdfDateRangePrefix";
	}
	public static class ResourceNames
	{
		public const string FennoRex = "FennoRex";
	}
	/// <summary>
	/// Equipment is 0, Money 1 and Person 2, so an unset ResourceType reads as Equipment.
	/// </summary>
	public enum ResourceType
	{
		Equipment,
		Money,
		Person,
	}
// Internal: the web sites have their own Resources classes, which a public one here would hide.
	internal static class Resources
	{
		public const string AbEntryCustomStringsBaseName = "AbEntryCustomStringsBaseName";
		public const string AccountOfAddressBook = "AccountOfAddressBook";
		public const string Account_FieldName_EntryType = "Record_Type"; // the column the entry-type filter tests against the record types
		public const string CdMoneyToStringFormat = "CdMoneyToStringFormat";
		public const string EntityName_Company = "EntityName_Company";
		public const string EntityName_Contact = "EntityName_Contact";
		public const string EntityName_Individual = "EntityName_Individual";
		public const string EntityName_Note = "Note"; // the object name NoteAccess.Delete tests
		/// <summary>
		/// Static readonly while its neighbours are const, so MxConstants.RECORD_TYPE_COMPANY,
		/// which copies it, has to be static readonly as well.
		/// </summary>
		public static readonly string EntryType_Company = AbEntry.RECORD_TYPE_ORGANIZATION; // the record type Company.WriteToAccount writes
		/// <summary>
		/// This holds its own name, unlike EntryType_Individual, which holds "N".
		/// MxConstants.RECORD_TYPE_CONTACT and MxMa.MX_RECTYPE_CON copy it.
		/// </summary>
		public const string EntryType_Contact = "EntryType_Contact";
		public const string EntryType_Inactive_Contact = "EntryType_Inactive_Contact";
		public const string EntryType_Individual = "N"; // the record type Individual.WriteToAccount writes
		public const string FirstLevelDelim = "FirstLevelDelim";
		/// <summary>
		/// Takes an int id and returns HiddenString.Get's text, so GetString(120) is "120".
		/// </summary>
		public static string GetString(int p0) { return HiddenString.Get(p0); }
		public const string RowLevelRights = "RowLevelRights";
		public const string SearchType_AllRecords = "SearchType_AllRecords";
		public const string SearchType_AllRecords_sl = "SearchType_AllRecords_sl";
		public const string SearchType_FavoriteOnly = "SearchType_FavoriteOnly";
		public const string Sort_AbEntry_Common = "Sort_AbEntry_Common";
	}
	/// <summary>
	/// aemActivity is 0 and the aem members run alphabetically to aemUser at 19, so
	/// default(RightCodePermissions) is aemActivity.
	/// </summary>
	public enum RightCodePermissions
	{
		aemActivity,
		aemCompany,
		aemContact,
		aemContactArchive,
		aemEmail,
		aemEmailTemplate,
		aemExtendedField,
		aemExtendedFieldOption,
		aemFax,
		aemGroup,
		aemIncident,
		aemMail,
		aemMailingProspect,
		aemMassMailer,
		aemPhoneCall,
		aemProspect,
		aemSnailMailer,
		aemTransaction,
		aemTransactionArchive,
		aemUser,
		/// <summary>
		/// The SEC_ members continue the count: SEC_LIB_COMPETITOR is 20, SEC_OPP 27 and
		/// SEC_DASHBOARD 33. Inserting a member above them shifts every one.
		/// </summary>
		SEC_LIB_COMPETITOR,
		SEC_KB_FILES,
		SEC_UDF_MAP,
		SEC_NOTES,
		SEC_DOCS,
		SEC_MAIL_ADDR,
		SEC_ORD,
		SEC_OPP,
		SEC_LIB_STRATEGY,
		SEC_CAMP,
		SEC_KB,
		SEC_LIB_ACTIONPLAN,
		SEC_QUOTA,
		SEC_DASHBOARD,
		// The names the web pages use for the kinds above.
		SEC_CONTACTS = aemContact,
		/// <summary>
		/// The aliases take the numbers of the members they name: SEC_CONTACTS 2, SEC_LEADS 15,
		/// SEC_UDF 6, SEC_CS 10 and SEC_USERGROUP 9. ToString of those numbers may give either
		/// name.
		/// </summary>
		SEC_LEADS = aemProspect,
		SEC_UDF = aemExtendedField,
		SEC_CS = aemIncident,
		SEC_USERGROUP = aemGroup,
	}
	/// <summary>
	/// CrystalMaxPrinted is 0, EmailWithRTE 1, HtmlEmail 2, PDFWithRTE 3, PrintPreview 4, Printer 5
	/// and RTFWithRTE 6, and the aetp members run from 7 to 13.
	/// </summary>
	public enum RightCodePrintings
	{
		CrystalMaxPrinted,
		EmailWithRTE,
		HtmlEmail,
		PDFWithRTE,
		PrintPreview,
		Printer,
		RTFWithRTE,
		aetpByLabel,
		aetpByReport,
		aetpCreateModifyPrintOptions,
		aetpDesignerModule,
		aetpMergeModule,
		aetpRemoveExistingPrintOptions,
		aetpReportsModule,
		// The names the web pages use.
		SEC_PRINT_PRINTER = Printer,
		/// <summary>
		/// SEC_PRINT_PRINTER is 5, SEC_PRINT_FILE_RTF 6, SEC_PRINT_PDF 3, SEC_PRINT_EMAIL 1,
		/// SEC_PRINT_HTML 2, SEC_PRINT_WINDOW 4 and SEC_PRINT_CUSTOM_REPORT 0, the numbers of the
		/// members they name.
		/// </summary>
		SEC_PRINT_FILE_RTF = RTFWithRTE,
		SEC_PRINT_PDF = PDFWithRTE,
		SEC_PRINT_EMAIL = EmailWithRTE,
		SEC_PRINT_HTML = HtmlEmail,
		SEC_PRINT_WINDOW = PrintPreview,
		SEC_PRINT_CUSTOM_REPORT = CrystalMaxPrinted,
	}
	/// <summary>
	/// EditCurOtherUsers is 0, EntriesSeeingPrivate 8, EntriesSeeingPublic 9, GlobalEdit 11,
	/// AllowDelete 34 and Bypass_Data_Access_for_Deleting_Items 35.
	/// </summary>
	public enum RightCodePrivileges
	{
		EditCurOtherUsers,
		EditDistFld,
		EditEmailTemplates,
		EditInfoOtherUsers,
		EditKeyFields,
		EditNotes,
		EditPrivateFld,
		EditSysTables,
		EntriesSeeingPrivate,
		EntriesSeeingPublic,
		Export,
		GlobalEdit,
		Import,
		ModifyNoteProperties,
		NewTransferOtherUsers,
		ReadAuditLog,
		Sync,
		aeprArchive,
		aeprChooseLanguage,
		aeprCreateCampaignOffer,
		aeprCreateEditGroupCalendars,
		aeprFollowDendriteProcess,
		aeprInstallUpgradeAlarms,
		aeprMembershipAccess,
		aeprModifyAnotherUsersPreferences,
		aeprModifyAnotherUsersRights,
		aeprModifyCompanies,
		aeprModifyGroupLeaderList,
		aeprModifyPublicGroups,
		aeprPasswordPolicy,
		aeprRunSCP,
		aeprViewAlarms,
		aeprViewArchive,
		aeprViewGroupCalendars,
		AllowDelete,
		Bypass_Data_Access_for_Deleting_Items,
		// The names the web pages use.
		AllowPublicEntries = EntriesSeeingPublic,
		/// <summary>
		/// 9 and 8 each have four names. Enum.Parse accepts any of them, but formatting 9 gives
		/// just one name, so a text round trip need not return the name that went in.
		/// </summary>
		Public_Item = EntriesSeeingPublic,
		PRIV_PUBLIC = EntriesSeeingPublic,
		AllowPrivateEntries = EntriesSeeingPrivate,
		Private_Item = EntriesSeeingPrivate,
		PRIV_PRIVATE = EntriesSeeingPrivate,
		PRIV_GLOBAL_EDIT = GlobalEdit,
		PRIV_TRANSFER = NewTransferOtherUsers,
		PRIV_IMPORT = Import,
		PRIV_EXPORT = Export,
		PRIV_SYNC = Sync,
		PRIV_SYS_EDIT = EditSysTables,
		PRIV_NOTE_PROP = ModifyNoteProperties,
		PRIV_EMAIL_TEMPLATE = EditEmailTemplates,
		PRIV_KEY_TEMPLATE = EditKeyFields,
		PRIV_DISTRIBUTION_FLD = EditDistFld,
		PRIV_AUDITLOG = ReadAuditLog,
		SITEADMIN_SEC_OTHERNOTE = EditNotes,
		SITEADMIN_SEC_PRIVENTRY = EditPrivateFld,
		SITEADMIN_GENINFO = EditInfoOtherUsers,
		SITEADMIN_MANAGE_CURRENCY = EditCurOtherUsers,
	}
	/// <summary>
	/// Administrator is 0, CSManager 1, CSRepresentative 2, KBAppreciator 3, SalesManager 4 and
	/// SalesRepresentative 5; the aett roles take 6 to 11.
	/// </summary>
	public enum RightCodeUserRoles
	{
		Administrator,
		CSManager,
		CSRepresentative,
		KBAppreciator,
		SalesManager,
		SalesRepresentative,
		aettGroupAdministrator,
		aettLimitedAdministrator,
		aettLimitedUser,
		aettSystemAdministrator,
		aettUser,
		aettWebUser,
		// The names the web pages use.
		SEC_ADMIN = Administrator,
		SEC_CS_MGR = CSManager,
		SEC_CS_REP = CSRepresentative,
		SEC_LIB_APPROVER = KBAppreciator,
		SEC_SALES_MGR = SalesManager,
		SEC_SALES_REP = SalesRepresentative,
	}
	/// <summary>
	/// Allow is 0, so a RightValues field left unset reads as Allow, not Default (1) or Inherit
	/// (5). Deny is 2, False 3, Grant 4, True 6 and Unchanged 7.
	/// </summary>
	public enum RightValues
	{
		Allow,
		Default,
		Deny,
		False,
		Grant,
		Inherit,
		True,
		Unchanged,
		// The names the web pages use: never, yes, as before (tri-state boxes), on, off.
		Disallow = Deny,
		/// <summary>
		/// NEV and Disallow are both 2 (Deny), YESV is 0, PREV 7, None 1, On 6 and Off 3. A switch
		/// can hold only one case per number.
		/// </summary>
		NEV = Deny,
		YESV = Allow,
		PREV = Unchanged,
		None = Default,
		On = True,
		Off = False,
	}
	public static class RmClientRight
	{
		public const int ClientRightAdministrator = 1;
		public const int ClientRightModifyAllRecords = 2;
	}
	/// <summary>
	/// All is 0, so an unset SearchNoteType means All.
	/// </summary>
	public enum SearchNoteType
	{
		All,
		Competitor,
		NotApplicable,
	}
	public static class ServerLib
	{
		public static class Msg
		{
			/// <summary>
			/// Behaves like the top-level Msg.get_LDS, returning a string argument unchanged;
			/// inside ServerLib the simple name Msg means this nested class.
			/// </summary>
			public static string get_LDS(string p0) { return Convert.ToString(p0); }
		}
	}
	public static class SharedConstants
	{
		public const string CONTACT_CONTACTNUMBER_LEFT = "CONTACT_CONTACTNUMBER_LEFT";
		public const string DEFAULT_OPPORTUNITY_CONTACT_NUMBER = "DEFAULT_OPPORTUNITY_CONTACT_NUMBER";
		public const string DEFAULT_OPPORTUNITY_DATE_STRING = "DEFAULT_OPPORTUNITY_DATE_STRING";
		public const string OPPORTUNITY_CONTACT_NUMBER = "OPPORTUNITY_CONTACT_NUMBER";
		public const string SHARED_CONSTANT_WORD_STRATEGY = "SHARED_CONSTANT_WORD_STRATEGY";
		public const string SORT_APPEND_CHAR = "SORT_APPEND_CHAR";
		public const string S_ABENTRY_KEY_OBJNAME = "S_ABENTRY_KEY_OBJNAME";
		public const string S_ACTIVITY_KEY_OBJNAME = "S_ACTIVITY_KEY_OBJNAME";
		public const string S_CLASS_ACCOUNT = "S_CLASS_ACCOUNT";
		public const string S_CLASS_OPPLINK_SEARCHER = "S_CLASS_OPPLINK_SEARCHER";
		public const string S_CONTACT_KEY_OBJNAME = "S_CONTACT_KEY_OBJNAME";
		public const string S_OPPORTUNITY_KEY_OBJNAME = "S_OPPORTUNITY_KEY_OBJNAME";
		public const string S_OPPORTUNITY_STRATEGY_KEY_OBJNAME = "S_OPPORTUNITY_STRATEGY_KEY_OBJNAME";
		public const string S_OPP_STATUS_CHANGED_CANCELLED_SUBJECT = "S_OPP_STATUS_CHANGED_CANCELLED_SUBJECT";
		public const string S_OPP_STATUS_CHANGED_DELETED_SUBJECT = "S_OPP_STATUS_CHANGED_DELETED_SUBJECT";
		public const string S_OPP_STATUS_CHANGED_LOST_SUBJECT = "S_OPP_STATUS_CHANGED_LOST_SUBJECT";
		public const string S_OPP_STATUS_CHANGED_WON_SUBJECT = "S_OPP_STATUS_CHANGED_WON_SUBJECT";
		public const string S_PROPOSAL_KEY_OBJNAME = "S_PROPOSAL_KEY_OBJNAME";
		public const string S_TEXT_ALERT = "S_TEXT_ALERT";
		public const string S_TEXT_FAVORITE = "S_TEXT_FAVORITE";
		public const string S_TEXT_STRATEGY_ALERT = "S_TEXT_STRATEGY_ALERT";
		public const string SharedConstant_ResourceManager_UI = "SharedConstant_ResourceManager_UI";
	}
	public static class SharedString
	{
		public const string CurrencyUnitId = "CurrencyUnitId";
		public const string DurationId = "DurationId";
		public const string ReminderDropDown = "ReminderDropDown";
		public const string UserExpressionSplitter = "UserExpressionSplitter";
		public const string stArrayIndexOverflow = "stArrayIndexOverflow";
	}
	public static class SharedUtil
	{
		public const string NoValueAssignedCode = "NoValueAssignedCode";
	}
	public static class SharedUtilityDefinitions
	{
		public static class DatabaseConstants
		{
			public const string LIST_SEPERATOR = "LIST_SEPERATOR";
		}
	}
	public static class SprequeryDef
	{
		public const string COL_NAME__CONFIG_SETTING_APPCODE = "COL_NAME__CONFIG_SETTING_APPCODE";
		public const string COL_NAME__CONFIG_SETTING_KEY = "COL_NAME__CONFIG_SETTING_KEY";
		public const string COL_NAME__CONFIG_SETTING_SUBKEY = "COL_NAME__CONFIG_SETTING_SUBKEY";
		public const string COL_NAME__CONFIG_SETTING_TASKCODE = "COL_NAME__CONFIG_SETTING_TASKCODE";
		public const string COL_NAME__CONFIG_SETTING_VALUE = "COL_NAME__CONFIG_SETTING_VALUE";
		public const string CSTR_ERR_SEARCHSTRING_UNSUPPORTED_FIELD = "CSTR_ERR_SEARCHSTRING_UNSUPPORTED_FIELD";
		public const string CSTR_ERR_SEARCHSTRING_VERIFY_FAIL_FIELD = "CSTR_ERR_SEARCHSTRING_VERIFY_FAIL_FIELD";
		public const string CSTR_ERR_SEARCHSTRING_VERIFY_FAIL_OP = "CSTR_ERR_SEARCHSTRING_VERIFY_FAIL_OP";
		// The friendly field names of a config-setting search are those ConfigSettingAccess searches by.
		public const string CstrFRIENDLY_FIELD__CONFIG_SETTING_APPCODE = "ApplicationCode";
		/// <summary>
		/// KeyCode is the same text as MxForConfigSetting.s_KeyCode, and ApplicationCode and
		/// TaskCode match their s_ counterparts the same way.
		/// </summary>
		public const string CstrFRIENDLY_FIELD__CONFIG_SETTING_KEY = "KeyCode";
		/// <summary>
		/// MODULECODE and VALUE hold their own names, unlike the four members that hold searchable
		/// field names.
		/// </summary>
		public const string CstrFRIENDLY_FIELD__CONFIG_SETTING_MODULECODE = "CstrFRIENDLY_FIELD__CONFIG_SETTING_MODULECODE";
		public const string CstrFRIENDLY_FIELD__CONFIG_SETTING_SUBKEY = "SubKeyCode";
		public const string CstrFRIENDLY_FIELD__CONFIG_SETTING_TASKCODE = "TaskCode";
		public const string CstrFRIENDLY_FIELD__CONFIG_SETTING_VALUE = "CstrFRIENDLY_FIELD__CONFIG_SETTING_VALUE";
	}
	public static class StrategyType
	{
		public const int STRATEGYTYPE_LIBRARY = 1;
	}
	public static class StringResources
	{
		/// <summary>
		/// Same as HiddenString.Get, so Get(7) is "7".
		/// </summary>
		public static string Get(int p0) { return HiddenString.Get(p0); }
		public const string LABEL_ALPHANUM_URL_STYLE = "LABEL_ALPHANUM_URL_STYLE";
		public const string LABEL_DECIMAL = "LABEL_DECIMAL";
		public const string LABEL_ENCRYPTED = "LABEL_ENCRYPTED";
		public const string LABEL_UDF_FORMULA = "LABEL_UDF_FORMULA";
		public const string LABEL_URL = "LABEL_URL";
		public const string LABEL_USE_CURRENCY_SYMBOL = "LABEL_USE_CURRENCY_SYMBOL";
		public const string LENGTH = "LENGTH";
	}
	public static class StringTableItem
	{
		/// <summary>
		/// Also returns the id as invariant digits, so GetAt(4) gives "4".
		/// </summary>
		public static string GetAt(int p0) { return HiddenString.Get(p0); }
	}
	/// <summary>
	/// Ids 1 to 10 in order; passed to StringTableItem.GetAt, kUDF_CalculateDays would give "4" and
	/// kUDF_RoundYearsExcludeMonthDay "10".
	/// </summary>
	public static class StringTableItemStringId
	{
		public const int kUDFSingleSelection = 1;
		public const int kUDF_AnnuallyRecurringEvent = 2;
		public const int kUDF_AnnuallyRecurringEventWithYear = 3;
		public const int kUDF_CalculateDays = 4;
		public const int kUDF_CalculateMonths = 5;
		public const int kUDF_CalculateYears = 6;
		public const int kUDF_CalculationFormula = 7;
		public const int kUDF_FieldRefNrcl = 8;
		public const int kUDF_IncludeInHotlist = 9;
		public const int kUDF_RoundYearsExcludeMonthDay = 10;
	}
	public static class Strings
	{
		/// <summary>
		/// The object overload of Convert.ToString, so null gives an empty string, as in
		/// AppResource.GetString.
		/// </summary>
		public static string GetString(object p0) { return Convert.ToString(p0); }
		public const string mxStepActivityCnt = "mxStepActivityCnt";
		public const string mxStepAuthorId = "mxStepAuthorId";
		public const string mxStepCost = "mxStepCost";
		public const string mxStepCreateDate = "mxStepCreateDate";
		public const string mxStepDescription = "mxStepDescription";
		public const string mxStepDuration = "mxStepDuration";
		public const string mxStepDynamicStrat = "mxStepDynamicStrat";
		public const string mxStepIDummy1 = "mxStepIDummy1";
		public const string mxStepInterval = "mxStepInterval";
		public const string mxStepLDummy1 = "mxStepLDummy1";
		public const string mxStepLDummy2 = "mxStepLDummy2";
		public const string mxStepName = "mxStepName";
		public const string mxStepOrigStepId = "mxStepOrigStepId";
		public const string mxStepSubType = "mxStepSubType";
		public const string mxStepSzDummy1 = "mxStepSzDummy1";
		public const string mxStepType = "mxStepType";
		public static class ID
		{
			public const string PRIMARY_KEY = "PRIMARY_KEY";
		}
	}
	public static class SystemFieldNames
	{
		public const string CLOSEDATE = "CLOSEDATE";
		public const string CREATEDATE = "CREATEDATE";
		public const string MODIFYDATE = "MODIFYDATE";
		public const string SOURCE = "SOURCE";
		public const string STATUS = "STATUS";
		public const string TYPE = "TYPE";
	}
	/// <summary>
	/// Alphabetical, not ranked: Audit is 0, Browsable 1, Modify 2, Read 3 and Standard 4, so
	/// Modify sorts below Read, and an unset value reads as Audit.
	/// </summary>
	public enum TeamMemberRights
	{
		Audit,
		Browsable,
		Modify,
		Read,
		Standard,
	}
	/// <summary>
	/// Leader is 0, so an unset TeamMemberRoles means Leader, not Member (1).
	/// </summary>
	public enum TeamMemberRoles
	{
		Leader,
		Member,
	}
	/// <summary>
	/// TeamType.Sales is 2, while TeamTypes.Sales and MxConstants.TeamTypes.SALES_TEAM are 1, so
	/// values from these holders do not match one another.
	/// </summary>
	public static class TeamType
	{
		public const int Marketing = 1;
		public const int Sales = 2;
	}
	public static class TeamTypes
	{
		public const int Sales = 1;
	}
	public static class Tokens
	{
		public const string UDFFmtAddressBook1 = "UDFFmtAddressBook1";
		public const string UDFFmtAddressBook2 = "UDFFmtAddressBook2";
		public const string UDFP2FmtAddressBook = "UDFP2FmtAddressBook";
	}
	public static class TraceTable
	{
		public const string TRACE_NOTIFICATION_COLUMN = "TRACE_NOTIFICATION_COLUMN";
	}
	public static class UDefs
	{
		/// <summary>
		/// Ordinary methods rather than properties, so callers write UDefs.get_UDF_AFLD_SIZE().
		/// Each returns a fixed text equal to its name without the get_ prefix.
		/// </summary>
		public static string get_UDF_AFLD_SIZE() { return "UDF_AFLD_SIZE"; }
		public static string get_UDF_ENCRYPT() { return "UDF_ENCRYPT"; }
		public static string get_UDF_URLSTYLE() { return "UDF_URLSTYLE"; }
		public static string get_UDF_FORMULA() { return "UDF_FORMULA"; }
		public static string get_UDF_NFLD_PLACES() { return "UDF_NFLD_PLACES"; }
		public static string get_USE_REAL_CURRENCY_SIGN() { return "USE_REAL_CURRENCY_SIGN"; }
	}
	public static class UdfFkeyTypeConverter
	{
		public const string sNullFieldEncodedRep = "sNullFieldEncodedRep";
	}
	public enum UdfSetupFor
	{
		/// <summary>
		/// AbEntry is 0, CSCase 1, Campaign 2, CompanyLibrary 3, Custom 4, Lead 5, Opportunity 6,
		/// Result 7 and User 8.
		/// </summary>
		AbEntry,
		CSCase,
		Campaign,
		CompanyLibrary,
		Custom,
		Lead,
		Opportunity,
		Result,
		User,
		// The names the object model (006 UdfSetupFolderAccess) gives the same folder kinds.
		AE_ANY = AbEntry,
		/// <summary>
		/// The aliases reuse those numbers: AE_ANY 0, AE_OPPORTUNITY_TYPE 6, CAMPAIGN_TYPE 2,
		/// CASE_TYPE 1 and MX_USER 8.
		/// </summary>
		AE_OPPORTUNITY_TYPE = Opportunity,
		CAMPAIGN_TYPE = Campaign,
		CASE_TYPE = CSCase,
		/// <summary>
		/// AEAREA below is User + 1 = 9. It follows User's value, so inserting a member before User
		/// moves both, and a member added after AEAREA would take 10.
		/// </summary>
		MX_USER = User,
		// Area and exchange folders: no record kind of their own, so no client type (0).
		AEAREA = User + 1,
	}
	public static class UdfStyleFlags
	{
		public const byte Duration = 6; // style bits 8 to 12, as MxFieldType.MX_FIELD_TYPE_DURATION
	}
	public static class UserData
	{
		public const string UnchangedLabel = "UnchangedLabel";
	}
	public static class VContact
	{
		public const string IndividualContactsGuideKeyCompanyViewValue = "IndividualContactsGuideKeyCompanyViewValue";
	}
	public static class VOption
	{
		public const string ProductOptionsKey = "ProductOptionsKey";
	}
	public static class ValrariaErrorMessages
	{
		/// <summary>
		/// Passed to Utilities.LoadString, which goes through HiddenString.Get, this yields
		/// "99001".
		/// </summary>
		public const int IDS_NONE_SELECTED_RAD = 99001; // an id of the hidden table (Utilities.LoadString(int))
	}
	public static class ValrariaSR
	{
		public static class User2
		{
			/// <summary>
			/// Takes a string, so Convert.ToString returns p0 unchanged and a null stays null.
			/// </summary>
			public static string GetString(string p0) { return Convert.ToString(p0); }
		}
	}
	public static class WriteEventObject
	{
		public const string Opportunity = "Opportunity";
	}
	/// <summary>
	/// In MacroLib each idX member has an idXInfo partner, 12 pairs in all. The pair for entity
	/// type is split: idEntityType sits in MxCore and idEntityTypeInfo in TalkBase.
	/// </summary>
	public static class cResourceStrings
	{
		public static class MacroLib
		{
			public const string idBlobLen = "idBlobLen";
			public const string idBlobLenInfo = "idBlobLenInfo";
			public const string idBodyBlob = "idBodyBlob";
			public const string idBodyBlobInfo = "idBodyBlobInfo";
			public const string idCategory = "idCategory";
			public const string idCategoryInfo = "idCategoryInfo";
			public const string idClientID = "idClientID";
			public const string idClientIDInfo = "idClientIDInfo";
			public const string idContactNumber = "idContactNumber";
			public const string idContactNumberInfo = "idContactNumberInfo";
			public const string idCreator = "idCreator";
			public const string idCreatorInfo = "idCreatorInfo";
			public const string idDescription = "idDescription";
			public const string idDescriptionInfo = "idDescriptionInfo";
			public const string idModDateTime = "idModDateTime";
			public const string idModDateTimeInfo = "idModDateTimeInfo";
			public const string idOwner = "idOwner";
			public const string idOwnerInfo = "idOwnerInfo";
			public const string idReadAccess = "idReadAccess";
			public const string idReadAccessInfo = "idReadAccessInfo";
			public const string idSubject = "idSubject";
			public const string idSubjectInfo = "idSubjectInfo";
			public const string idTemplateType = "idTemplateType";
			public const string idTemplateTypeInfo = "idTemplateTypeInfo";
		}
		public static class MxCore
		{
			public const string idEntityType = "idEntityType";
		}
		public static class TalkBase
		{
			public const string idEntityTypeInfo = "idEntityTypeInfo";
		}
		public static class TemplateLib
		{
			public const string idRecordId = "idRecordId";
			public const string idRecordIdInfo = "idRecordIdInfo";
			public const string obj_TemplateLib = "obj_TemplateLib";
			public const string obj_TemplateLibExcel = "obj_TemplateLibExcel";
		}
		public static class TemplateLibExcel
		{
			public const string idRefSetupId = "idRefSetupId";
			public const string idRefSetupIdInfo = "idRefSetupIdInfo";
			public const string idReportId = "idReportId";
			public const string idReportIdInfo = "idReportIdInfo";
		}
	}
	public static class eActionTemplateType
	{
		public const int tActivity = 1;
		public const int tTask = 2;
	}
	public static class eMxTableId
	{
		public const int eMxTableId_Cat = 1;
		public const int eMxTableId_WebFormMapping = 2;
	}
	/// <summary>
	/// 0x65 is 101. tUser is 0, so an unset eOwnerType reads as a user owner.
	/// </summary>
	public enum eOwnerType
	{
		// The Owner_Type codes Appointment.Organize reads: 0 user, 1 location, 2 resource, 0x65 text location.
		tAuto = 0x65,
		tOther = 1,
		tResource = 2,
		tUser = 0,
	}
	/// <summary>
	/// Numbered 0 to 3 alphabetically, which does not line up with MxFieldType: eUdfInteger is 2,
	/// where MX_FIELD_TYPE_INT is 5 and MX_FIELD_TYPE_DOUBLE is 2.
	/// </summary>
	public enum eUdfDataTypes
	{
		eUdfCurrency,
		eUdfDate,
		eUdfInteger,
		eUdfText,
	}
	/// <summary>
	/// Alphabetical from ADDRESSES 0 to UDFS 12, with INVALIDABCODE at 5 among the real tables; an
	/// unset value reads as ADDRESSES.
	/// </summary>
	public enum enumAbTableName
	{
		ADDRESSES,
		COMPANIES,
		CONTRACT,
		EVENTS,
		GROUP,
		INVALIDABCODE,
		INVOICES,
		MESSAGES,
		NOTES,
		OPPORTUNITIES,
		PEOPLE,
		TASKS,
		UDFS,
	}
// EntryTypeEnum: the kinds of entry whose key fields 018 lists.
	public enum EntryTypeEnum
	{
		/// <summary>
		/// Company is 0, Individual 1 and Contact 2, and the lead kinds follow in the same order at
		/// 3 to 5, so Company + 3 is CompanyLead. Opportunity is 6, Campaign 7 and CSCase 8.
		/// </summary>
		Company,
		Individual,
		Contact,
		CompanyLead,
		IndividualLead,
		ContactLead,
		Opportunity,
		Campaign,
		CSCase,
	}
// ConfigSettingType: 018 passes SYSTEM (0: no record limit) to ConfigSettingAccess.ReadList.
	public enum ConfigSettingType
	{
		/// <summary>
		/// SYSTEM is 0, so it is also default(ConfigSettingType).
		/// </summary>
		SYSTEM,
	}
// CustomizationAction: how AddressBookMaster.ImportXmlToDb applies a customization (018).
	public enum CustomizationAction
	{
		/// <summary>
		/// Reset is 0 and Append 1, so an unset CustomizationAction means Reset.
		/// </summary>
		Reset,
		Append,
	}
// OptionListType: option lists 018 reads with OptionAccess.ReadList (ids distinct from the
// OptionListID ones).
	public static class OptionListType
	{
		public const int ABDupCheckingMatchFields = 82201;
		public const int ABDupCheckingModifierField = 82202;
	}
// AccessModeTypes: the entry type argument of UdfAccess.ReadKeyFieldDefinitionList /
// ModifyKeyFieldDefinitionList that 018 passes.
	public static class AccessModeTypes
	{
		/// <summary>
		/// 0 is also the value of an int that was never assigned, so such an argument reads as
		/// Create.
		/// </summary>
		public const int Create = 0;
	}
}
