// Constant holders that the files read. Each constant names
// the property, column, key or token it stands for: its value is its own name; the numeric ones
// (option and type codes) number their members from 1.

internal static class AccessType
{
	/// <summary>
	/// The value comes from DateTimePart.Off rather than a literal, so it changes whenever that
	/// constant does. Because this is a const, DateTimePart.Off must itself be a compile-time
	/// constant whose type converts to int.
	/// </summary>
	public const int None = Valraria.Model.DateTimePart.Off;
}

/// <summary>
/// The values are uppercase, so an ordinal comparison against a differently cased spelling of the
/// same column name, such as "Begin_Time", does not match.
/// </summary>
internal static class AppointmentObjectSchema
{
	public const string ASSIGNED_TO = "ASSIGNED_TO";
	public const string BEGIN_TIME = "BEGIN_TIME";
}

internal static class BUILTIN
{
	public const string ANY = "ANY";
	public const string FFLG = "FFLG";
	public const string META = "META";
	public const string UDFD = "UDFD";
}

/// <summary>
/// The numbers follow declaration order rather than alphabetical order: DateTime1 is 1, Numeric1 is
/// 2 and String2 is 3. Since these are plain ints rather than an enum, the compiler will not stop a
/// BaseField number from being passed where an OptionCode or ValueTypes number is expected.
/// </summary>
internal static class BaseField
{
	public const int DateTime1 = 1;
	public const int Numeric1 = 2;
	public const int String2 = 3;
}

internal static class CaptionKeyword
{
	public const string RECENT_COLUMN_SETUPS = "RECENT_COLUMN_SETUPS";
	public const string RECENT_COLUMN_SETUPS_S = "RECENT_COLUMN_SETUPS_S";
	public const string RECENT_ENTRIES_LIST = "RECENT_ENTRIES_LIST";
	public const string RECENT_ENTRIES_LIST_S = "RECENT_ENTRIES_LIST_S";
	public const string RECENT_FAVORITE_LISTS = "RECENT_FAVORITE_LISTS";
}

internal static class ClassicOP
{
	public const string SMARTLIST = "SMARTLIST";
}

internal static class ClauseOp
{
	public const string BT = "BT";
}

internal static class CodeName
{
	public const string RECENT_TYPE = "RECENT_TYPE";
	public const string RECENT_TYPE_ID = "RECENT_TYPE_ID";
}

internal static class ColumnSetupSet
{
	/// <summary>Property codes of the column setup schema: its key is "kS".</summary>
	public static class Members
	{
		public const string Key = "kS";
	}
}

internal static class ConstField
{
	public const string AA_INT_KEY = "AA_INT_KEY";
}

internal static class DataIndex
{
	public const string NoteDataIndexOccurrencetype = "NoteDataIndexOccurrencetype";
	public const string NoteDataIndexOccurrencetypeSetId = "NoteDataIndexOccurrencetypeSetId";
}

internal static class DateTimeComponents
{
	/// <summary>
	/// This shares its source with AccessType.None, so the two constants always hold the same
	/// number.
	/// </summary>
	public const int None = Valraria.Model.DateTimePart.Off;
}

internal static class DateTimeunit
{
	public const int yearmonthday = 1;
}

internal static class DestinationSchema
{
	/// <summary>
	/// This is a static readonly instance built the first time the class is used, not a
	/// compile-time constant, so it cannot appear in a switch case label or an attribute argument.
	/// Every reader gets the same object.
	/// </summary>
	public static readonly Valraria.Model.FieldCode FullAddressSchema = new Valraria.Model.FieldCode("FullAddressSchema");
}

internal static class DurationHelpers
{
	public const string Days = "Days";
	public const string YM = "YM";
	public const string Years = "Years";
}

internal static class EndDateSchema
{
	public const string MX_PROPERTY_ENDDATE = "MX_PROPERTY_ENDDATE";
}

internal static class EntityTypeName
{
	public const string COMPANY = "COMPANY";
	public const string CUSING_PROCESS = "CUSING_PROCESS";
	public const string OPPORTUNITY = "OPPORTUNITY";
	public const string PROSPECT_PROCSS = "PROSPECT_PROCSS";
}

internal static class FieldCodeString
{
	public const string Name = "Name";
	public const string Uid = "Uid";
}

internal static class FieldNames
{
	public const string Key = "Key";
}

internal static class GenericUserGroup
{
	public const string Code_Key = "Code_Key";
	public const string Code_Name = "Code_Name";
}

internal static class Localized
{
	public const string UDF_ADMIN_ONLY = "UDF_ADMIN_ONLY";
	public const string UDF_DEF_PREFIX = "UDF_DEF_PREFIX";
	public const string UDF_MMI_TYPEID = "UDF_MMI_TYPEID";
	public const string UDF_TYPEID_PREFIX = "UDF_TYPEID_PREFIX";
}

internal static class LockModeType
{
	public const string NoLock = "NoLock";
}

/// <summary>Record limit of the address-book list reads: the full list, with no limit (0).</summary>
internal static class MaSearchViewOption
{
	public const int FullInfo = 0;
}

/// <summary>
/// The class holds 29 uppercase codes. Several of them share their text with constants in other
/// holders ("NAME" also appears in QueryableProperties and Common, "TYPE" in MxTask), so a string
/// compare cannot tell which holder a value came from.
/// </summary>
internal static class MAXID
{
	public const string ASSISTANT_EMAIL = "ASSISTANT_EMAIL";
	public const string COLOR = "COLOR";
	public const string DEPARTMENT = "DEPARTMENT";
	public const string DISABLED = "DISABLED";
	public const string DIVISION = "DIVISION";
	public const string EMAIL = "EMAIL";
	public const string FAX = "FAX";
	public const string FIRSTNAME = "FIRSTNAME";
	public const string FULLNAME = "FULLNAME";
	public const string GREETING = "GREETING";
	public const string HOME = "HOME";
	public const string LASTNAME = "LASTNAME";
	public const string MOBILE = "MOBILE";
	public const string NAME = "NAME";
	public const string OFFICE = "OFFICE";
	public const string PERMISSIONS = "PERMISSIONS";
	public const string PERSONAL_EMAIL = "PERSONAL_EMAIL";
	public const string POSITION = "POSITION";
	public const string PRIVILEGES = "PRIVILEGES";
	public const string REFID = "REFID";
	public const string RESOURCE_ID = "RESOURCE_ID";
	public const string ROLEID = "ROLEID";
	public const string SUPERIOR = "SUPERIOR";
	public const string SUPERVISOR_EMAIL = "SUPERVISOR_EMAIL";
	public const string TELEPHONE = "TELEPHONE";
	public const string TITLE = "TITLE";
	public const string TYPE = "TYPE";
	public const string USER = "USER";
	public const string USERPROPERTIES = "USERPROPERTIES";
}

/// <summary>
/// The members are sorted in ordinal string order, which is why UD10N through UD14N come before
/// UD1V. The UD codes run from 1 to 18, with the suffix V on 1–4 and 15–18 and N on 5–14, so code
/// that builds one of these names from a number has to pick the suffix per number.
/// </summary>
internal static class MXFC
{
	public const string MXFC_CUS_CSTS = "MXFC_CUS_CSTS";
	public const string MXFC_CUS_CTTS = "MXFC_CUS_CTTS";
	public const string MXFC_CUS_MSTS = "MXFC_CUS_MSTS";
	public const string MXFC_CUS_MTTS = "MXFC_CUS_MTTS";
	public const string MXFC_CUS_NOTE = "MXFC_CUS_NOTE";
	public const string MXFC_CUS_SEC_ACCESS = "MXFC_CUS_SEC_ACCESS";
	public const string MXFC_CUS_STATUS = "MXFC_CUS_STATUS";
	public const string MXFC_CUS_UD10N = "MXFC_CUS_UD10N";
	public const string MXFC_CUS_UD11N = "MXFC_CUS_UD11N";
	public const string MXFC_CUS_UD12N = "MXFC_CUS_UD12N";
	public const string MXFC_CUS_UD13N = "MXFC_CUS_UD13N";
	public const string MXFC_CUS_UD14N = "MXFC_CUS_UD14N";
	public const string MXFC_CUS_UD15V = "MXFC_CUS_UD15V";
	public const string MXFC_CUS_UD16V = "MXFC_CUS_UD16V";
	public const string MXFC_CUS_UD17V = "MXFC_CUS_UD17V";
	public const string MXFC_CUS_UD18V = "MXFC_CUS_UD18V";
	public const string MXFC_CUS_UD1V = "MXFC_CUS_UD1V";
	public const string MXFC_CUS_UD2V = "MXFC_CUS_UD2V";
	public const string MXFC_CUS_UD3V = "MXFC_CUS_UD3V";
	public const string MXFC_CUS_UD4V = "MXFC_CUS_UD4V";
	public const string MXFC_CUS_UD5N = "MXFC_CUS_UD5N";
	public const string MXFC_CUS_UD6N = "MXFC_CUS_UD6N";
	public const string MXFC_CUS_UD7N = "MXFC_CUS_UD7N";
	public const string MXFC_CUS_UD8N = "MXFC_CUS_UD8N";
	public const string MXFC_CUS_UD9N = "MXFC_CUS_UD9N";
	public const string MXFC_MSG_ATTACHMENT = "MXFC_MSG_ATTACHMENT";
	public const string MXFC_MSG_CC = "MXFC_MSG_CC";
	public const string MXFC_MSG_ETIME = "MXFC_MSG_ETIME";
	public const string MXFC_MSG_FROM = "MXFC_MSG_FROM";
	public const string MXFC_MSG_ID = "MXFC_MSG_ID";
	public const string MXFC_MSG_LINK = "MXFC_MSG_LINK";
	public const string MXFC_MSG_REPLYTO = "MXFC_MSG_REPLYTO";
	public const string MXFC_MSG_STATUS = "MXFC_MSG_STATUS";
	public const string MXFC_MSG_STIME = "MXFC_MSG_STIME";
	public const string MXFC_MSG_SUBJECT = "MXFC_MSG_SUBJECT";
	public const string MXFC_MSG_TO = "MXFC_MSG_TO";
	public const string MXFC_MSG_TYPE = "MXFC_MSG_TYPE";
	public const string MXFC_MSG_USER = "MXFC_MSG_USER";
}

internal static class MaxApiDefines
{
	public const string DATETIME_INTERNAL_FORMAT = "DATETIME_INTERNAL_FORMAT";
	public const string DATE_INTERNAL_FORMAT = "DATE_INTERNAL_FORMAT";
}

internal static class MinorType
{
	public const string AutoId = "__id"; // the key property code of the schemas (FolderSchema, ImportSchema, ...)
	public const string Current = "Current";
	public const string FormulaExpression = "FormulaExpression";
	public const string Guid = "Guid";
	public const string Public = "Public";
	public const string PublicAccess = "PublicAccess";
	public const string PublicAccess_Id = "PublicAccess_Id";
}

internal static class MtvSchema44
{
	/// <summary>
	/// Every member is a shared static readonly FieldCode, built once when MtvSchema44 is first
	/// touched. The object, not only its text, is what callers receive.
	/// </summary>
	public static readonly Valraria.Model.FieldCode AliasCodeId = new Valraria.Model.FieldCode("AliasCodeId");
	public static readonly Valraria.Model.FieldCode AliasId = new Valraria.Model.FieldCode("AliasId");
	public static readonly Valraria.Model.FieldCode AppliesTo = new Valraria.Model.FieldCode("AppliesTo");
	/// <summary>
	/// Unlike its neighbours, this FieldCode carries operator text rather than its own name. Its
	/// "&lt;&gt;" matches SgRelNEq.ID, but here it is wrapped in a FieldCode instead of being held
	/// as a string.
	/// </summary>
	public static readonly Valraria.Model.FieldCode SgRelNEq = new Valraria.Model.FieldCode("<>");
	public static readonly Valraria.Model.FieldCode UdfFolder = new Valraria.Model.FieldCode("UdfFolder");
	public static readonly Valraria.Model.FieldCode UdfFolder_Id = new Valraria.Model.FieldCode("UdfFolder_Id");
	public static readonly Valraria.Model.FieldCode UdfNameId = new Valraria.Model.FieldCode("UdfNameId");
}

internal static class MxEntityNames
{
	public const string ABBREV_ENTRY = "ABBREV_ENTRY";
	public const string CAMPAIGN = "CAMPAIGN";
	public const string CURRENCY_EXCHANGE = "CURRENCY_EXCHANGE";
}

/// <summary>
/// MxOp.Eq ("Eq"), QueryableOp.Equal ("Equal"), SqlOperator.OP_Equal ("OP_Equal"), codeMax.opEQ
/// ("opEQ") and QueryOps.EQUALS ("EQUALS") are five different strings. A value taken from one
/// holder therefore never compares equal to another holder's equality constant.
/// </summary>
internal static class MxOp
{
	public const string Eq = "Eq";
	public const string Ne = "Ne";
}

internal static class MxTask
{
	public const string ID = "ID";
	public const string LEAD_KEY = "LEAD_KEY";
	public const string OPTION_TYPE = "OPTION_TYPE";
	public const string PARENT_KEY = "PARENT_KEY";
	public const string TYPE = "TYPE";
	public const string UID = "UID";
}

internal static class Native
{
	public const string ADDRESS_DEPARTMENT = "ADDRESS_DEPARTMENT";
	public const string ADDRESS_FIRST_NAME = "ADDRESS_FIRST_NAME";
	public const string ADDRESS_LAST_NAME = "ADDRESS_LAST_NAME";
	public const string ADDRESS_POSITION = "ADDRESS_POSITION";
	public const string ADDRESS_TITLE = "ADDRESS_TITLE";
	public const string USER_ID = "USER_ID";
	public const string USER_NAME = "USER_NAME";
	public const string USER_ROLE_ID = "USER_ROLE_ID";
	public const string USER_TYPE_STRUCT = "USER_TYPE_STRUCT";
}

internal static class NoParentKey
{
	public const string NoParent = "NoParent";
}

internal static class OpCode
{
	public const string OPCODE_EQUALS = "OPCODE_EQUALS";
	public const string OPCODE_EXISTS = "OPCODE_EXISTS";
	public const string OPCODE_IN = "OPCODE_IN";
	public const string OPCODE_ISBLANK = "OPCODE_ISBLANK";
}

internal static class OpKeys
{
	public const string NOT = "NOT";
	public const string OR = "OR";
}

/// <summary>
/// Each number is written out by hand, from CompanyKey = 1 to Source = 8, so inserting a member
/// does not shift the others. The compiler does accept two int constants with the same value, so a
/// new entry has to pick an unused number itself.
/// </summary>
internal static class OptionCode
{
	public const int CompanyKey = 1;
	public const int ContactGroup = 2;
	public const int DeleteStatus = 3;
	public const int JobTitle = 4;
	public const int LeadStatus = 5;
	public const int LeadStrength = 6;
	public const int ResponsibleUser = 7;
	public const int Source = 8;
}

internal static class PredicateCode
{
	public const string And = "And";
}

internal static class PropertyCode
{
	/// <summary>
	/// This is one of the few constants whose value differs from its member name: code keyed on the
	/// text "Id" matches APK, and a lookup for "APK" finds nothing. "Id" is also distinct, by case
	/// and form, from MxTask.ID ("ID") and MinorType.AutoId ("__id").
	/// </summary>
	public const string APK = "Id";
	public const string Code = "Code";
	public const string Company = "Company";
	public const string Contact = "Contact";
	public const string Individual = "Individual";
	public const string Lead = "Lead";
	public const string MainContact = "MainContact";
	public const string MainLead = "MainLead";
	public const string MainParty = "MainParty";
	public const string Name = "Name";
	public const string NotificationMessageGroupBackupId = "NotificationMessageGroupBackupId";
	public const string NotificationSetupGroupName = "NotificationSetupGroupName";
	public const string Opportunity = "Opportunity";
	public const string PNA = "PNA";
	public const string Parent = "Parent";
	public const string PayloadRule = "PayloadRule";
	public const string PayloadSource = "PayloadSource";
	public const string PayloadTarget = "PayloadTarget";
	public const string RefreshCounter = "RefreshCounter";
	public const string Subject = "Subject";
}

/// <summary>
/// QueryOps.RANGE_SEPARATOR and QueryableValues.RANGE_SEPARATOR hold identical text, as do
/// QueryOps.AND/OR and OpKeys.OR. Values from these holders can therefore be compared directly even
/// though they are declared apart.
/// </summary>
internal static class QueryOps
{
	public const string AND = "AND";
	public const string EQUALS = "EQUALS";
	public const string GREATER_THAN = "GREATER_THAN";
	public const string LESS_THAN = "LESS_THAN";
	public const string LIST_DELIMITER = "LIST_DELIMITER";
	public const string NOT_EQUALS = "NOT_EQUALS";
	public const string NOT_WITHIN = "NOT_WITHIN";
	public const string OR = "OR";
	public const string RANGE_SEPARATOR = "RANGE_SEPARATOR";
	public const string WITHIN = "WITHIN";
	public const string WITHIN_OR_EQUAL = "WITHIN_OR_EQUAL";
}

internal static class QueryParameter
{
	public const string ParameterDescending = "ParameterDescending";
}

internal static class QueryableOp
{
	public const string Equal = "Equal";
	public const string NotEqual = "NotEqual";
}

/// <summary>
/// Six of these names (ADDRESS_1, ADDRESS_2, CITY, NAME, POSTAL, STATE) reappear in QueryableValues
/// with identical text. ID exists only here, while KEY, CLASS_END and RANGE_SEPARATOR exist only
/// there.
/// </summary>
internal static class QueryableProperties
{
	public const string ADDRESS_1 = "ADDRESS_1";
	public const string ADDRESS_2 = "ADDRESS_2";
	public const string CITY = "CITY";
	public const string ID = "ID";
	public const string NAME = "NAME";
	public const string POSTAL = "POSTAL";
	public const string STATE = "STATE";
}

internal static class QueryableValues
{
	public const string ADDRESS_1 = "ADDRESS_1";
	public const string ADDRESS_2 = "ADDRESS_2";
	public const string CITY = "CITY";
	public const string CLASS_END = "CLASS_END";
	public const string KEY = "KEY";
	public const string NAME = "NAME";
	public const string POSTAL = "POSTAL";
	public const string RANGE_SEPARATOR = "RANGE_SEPARATOR";
	public const string STATE = "STATE";
}

/// <summary>
/// ReadForUpdate is 1, the same number as ReadMode.ForUpdate. Because both are plain ints, they
/// compare equal and can be swapped for each other without a cast.
/// </summary>
internal static class ReadType
{
	public const int ReadForUpdate = 1;
}

/// <summary>
/// Null holds the four-letter string "Null", not a null reference, so a check such as value == null
/// does not catch it, and string.IsNullOrEmpty returns false for it.
/// </summary>
internal static class ReservedCodes
{
	public const string BuiltinUsers = "BuiltinUsers";
	public const string BuiltinsUsersGuid = "BuiltinsUsersGuid";
	public const string Creator = "Creator";
	public const string Managers = "Managers";
	public const string Null = "Null";
}

internal static class ScopeOption
{
	public const string Opportunity = "Opportunity";
}

internal static class SgRelEqOrGrt
{
	/// <summary>
	/// The value is the operator text "&gt;=" itself rather than the member's name, as with
	/// SgRelNEq.ID ("&lt;&gt;") and SgRelEq.ID ("=").
	/// </summary>
	public const string ID = ">=";
}

internal static class SgRelNEq
{
	public const string ID = "<>";
}

internal static class SortOrderType
{
	public const string Ascending = "Ascending";
}

internal static class SqlField
{
	public const string CurrencyCode = "CurrencyCode";
}

internal static class SqlOperator
{
	public const string OP_Equal = "OP_Equal";
}

internal static class SqlTable
{
	public const string Currency = "Currency";
	public const string LocaleTable = "LocaleTable";
}

internal static class StartText2Schema
{
	public const string MX_PROPERTY_STARTDATE = "MX_PROPERTY_STARTDATE";
}

internal static class SubscribedListSchema
{
	public const string SubscribedPropertyID = "SubscribedPropertyID";
}

namespace Valraria.Model
{
	/// <summary>
	/// SystemTypes is the only holder in this file declared inside namespace Valraria.Model. Other
	/// code reaches it as Valraria.Model.SystemTypes, or by its short name after using
	/// Valraria.Model, while every other holder here sits in the global namespace.
	/// </summary>
	internal static class SystemTypes
	{
		public const int Udf = 1;
	}
}

internal static class TXMProviderKeys
{
	public const string DATALAYER_OWNINGOBJECTNOTFOUND = "DATALAYER_OWNINGOBJECTNOTFOUND";
	public const string DEFAULT_ADDRESS_DESCRIPTION = "DEFAULT_ADDRESS_DESCRIPTION";
	public const string SEARCH_ConditionABAddress = "SEARCH_ConditionABAddress";
}

internal static class TypeName
{
	public const string RecentEntry = "RecentEntry";
}

internal static class UIDStrings
{
	public const string ManagerUidType = "ManagerUidType";
	public const string UserUidType = "UserUidType";
}

/// <summary>
/// The constant is reached through three nested static classes, as V2_0.Core.Restrict.All. The
/// outer classes hold nothing except that path.
/// </summary>
internal static class V2_0
{
	public static class Core
	{
		/// <summary>The applies-to value that stands for every kind at once.</summary>
		public static class Restrict
		{
			public const string All = "All";
		}
	}
}

internal static class ValrariaTypes
{
	public const string ActivityVisibility = "ActivityVisibility";
}

/// <summary>
/// MxListUdf is 1 and MxMultiSelectUdf is 2. As ints they carry no type checking against other code
/// families that also start at 1.
/// </summary>
internal static class ValueTypes
{
	public const int MxListUdf = 1;
	public const int MxMultiSelectUdf = 2;
}

/// <summary>Resource names of the model's general messages.</summary>
internal static class R
{
	/// <summary>
	/// From outside R, the constant is reached as R.Model.General.ValidationFailMsg. This nested
	/// Model class is separate from the Valraria.Model namespace, which the fully qualified name
	/// still reaches.
	/// </summary>
	public static class Model
	{
		public static class General
		{
			public const string ValidationFailMsg = "ValidationFailMsg";
		}
	}
}

internal static class XCaption
{
	public const string SchemaError = "SchemaError";
}

internal static class X_BaseType
{
	public const int External_Key = 1;
}
/// <summary>UDF type ids of the string and numeric user-defined fields.</summary>
internal enum TypeCode
{
	/// <summary>
	/// Only the first member has an explicit value, so the later ones count up from it:
	/// StringWOption is 2, Int32 is 3 and Double is 4. Reordering or inserting a member renumbers
	/// every member after it.
	/// </summary>
	String = 1,
	StringWOption,
	Int32,
	Double,
}

/// <summary>Data types of a UDF definition record (its DataType).</summary>
internal enum TYPEDATA
{
	/// <summary>
	/// NUMERIC through LIST take 2 to 5 by implicit increment. default(TYPEDATA) is 0, which names
	/// no member, so a field of this type that was never assigned holds an unnamed value.
	/// </summary>
	STRING = 1,
	NUMERIC,
	TIMESTAMP,
	DURATION,
	LIST,
}

/// <summary>Data types of the user-defined columns.</summary>
internal enum UdfDataType : short
{
	/// <summary>
	/// The underlying type is short, so each value needs an explicit cast to go into an int
	/// variable: Text is 1 and UserField is 5. As with TYPEDATA, 0 names no member.
	/// </summary>
	Text = 1,
	Number,
	DateTime,
	HotLink,
	UserField,
}

/// <summary>Data types of the custom-object fields.</summary>
internal static class MxUdfDataType
{
	/// <summary>
	/// These are int constants rather than an enum, so they fit wherever an int is expected without
	/// a cast. Yn is 1 and String is 4.
	/// </summary>
	public const int Yn = 1;
	public const int Integer = 2;
	public const int Decimal = 3;
	public const int String = 4;
}

/// <summary>Alert kinds of an appointment (its AlertFlag).</summary>
internal enum AlarmType
{
	/// <summary>
	/// None is 0, which is also default(AlarmType), so an alert flag that was never set reads as
	/// None.
	/// </summary>
	None = 0,
	RepeatingAlarmTone = 1,
}

/// <summary>The row limits a record is loaded with: all rows, or the single row being updated.</summary>
internal static class ReadMode
{
	/// <summary>
	/// DefaultFetchMode and Base are both 0, so no code can tell them apart by value; a switch on
	/// this number cannot have separate case labels for the two.
	/// </summary>
	public const int DefaultFetchMode = 0;
	public const int Base = 0;
	public const int ForUpdate = 1;
}

internal static class AppointmentFlag
{
	/// <summary>Owner kinds of an appointment's attendee rows, as Appointment.OwnerType numbers them.</summary>
	internal enum Attendee
	{
		/// <summary>
		/// Each member copies the number of its OwnerType counterpart, so casting between Attendee
		/// and OwnerType keeps the owner kind, with OrgLoc mapping to Division. If OwnerType is
		/// renumbered, these values move with it.
		/// </summary>
		User = (int)Valraria.Model.Appointment.OwnerType.User,
		Resource = (int)Valraria.Model.Appointment.OwnerType.Resource,
		Location = (int)Valraria.Model.Appointment.OwnerType.Location,
		/// <summary>The organisation's location, which the appointment writer stores as a division.</summary>
		OrgLoc = (int)Valraria.Model.Appointment.OwnerType.Division,
	}
}

/// <summary>Calculation methods and aggregates of the formula fields.</summary>
internal static class CalculateMethod
{
	public const string StdMethod = "StdMethod";
	/// <summary>
	/// Count takes its text from Query.Aggregate.Count. For this to compile, that member must
	/// itself be a const string, and Count then always equals it.
	/// </summary>
	public const string Count = Valraria.Model.Query.Aggregate.Count;
	public const string Age = "Age";
}

/// <summary>Field numbers of the campaign-subscriber base fields.</summary>
internal enum X_SchemaType
{
	/// <summary>
	/// Sort_Order and Publish_Date become 2 and 3 by implicit increment, so their order in this
	/// list is their numbering.
	/// </summary>
	Name = 1,
	Sort_Order,
	Publish_Date,
}

internal static class CalendarUserKeys
{
	public const string Key = "Key";
}

internal static class GlobalProperties
{
	/// <summary>
	/// "KEY" here and in Common differs only by case from the "Key" of FieldNames and
	/// CalendarUserKeys. An ordinal comparison treats the two spellings as different.
	/// </summary>
	public const string KEY = "KEY";
}

/// <summary>The relation operator "equal" of the security-group filters.</summary>
internal static class SgRelEq
{
	public const string ID = "=";
}

internal static class Tables
{
	public const string ColumnSetup = "ColumnSetup";
}

/// <summary>
/// FieldId.ID and FieldId.COMPANY have the same text as MxTask.ID and EntityTypeName.COMPANY. A
/// string alone cannot show which holder produced it.
/// </summary>
internal static class FieldId
{
	public const string CASENUMBER = "CASENUMBER";
	public const string CASENUMBER_ID = "CASENUMBER_ID";
	public const string COMPANY = "COMPANY";
	public const string ColumnLabel_CODE = "ColumnLabel_CODE";
	public const string HelpID_CODE = "HelpID_CODE";
	public const string ID = "ID";
	public const string InstructionID_CODE = "InstructionID_CODE";
	public const string IsPremissionSet_CODE = "IsPremissionSet_CODE";
	public const string Key_CODE = "Key_CODE";
	public const string Key_NAME = "Key_NAME";
	public const string Name_CODE = "Name_CODE";
	public const string OPPORTUNITYNUMBER = "OPPORTUNITYNUMBER";
	public const string OPPORTUNITYNUMBER_ID = "OPPORTUNITYNUMBER_ID";
	public const string ReminderBox_CODE = "ReminderBox_CODE";
	public const string Text_CODE = "Text_CODE";
}

/// <summary>
/// The codes fall into groups by prefix (cptype, fld, fn, op). opAEQ and opANE are strings distinct
/// from opEQ and opNE, so a check for one pair does not match the other.
/// </summary>
internal static class codeMax
{
	public const string cptypeNum = "cptypeNum";
	public const string cptypePhoneMulti = "cptypePhoneMulti";
	public const string fldPhoneAreaCode = "fldPhoneAreaCode";
	public const string fldPhoneExtension = "fldPhoneExtension";
	public const string fldPhoneLocalNumber = "fldPhoneLocalNumber";
	public const string fldPhoneType = "fldPhoneType";
	public const string fnCount = "fnCount";
	public const string fnMax = "fnMax";
	public const string fnMin = "fnMin";
	public const string fnSum = "fnSum";
	public const string opAEQ = "opAEQ";
	public const string opANE = "opANE";
	public const string opEQ = "opEQ";
	public const string opGE = "opGE";
	public const string opGT = "opGT";
	public const string opISNULL = "opISNULL";
	public const string opLE = "opLE";
	public const string opLT = "opLT";
	public const string opNE = "opNE";
	public const string opNOTNULL = "opNOTNULL";
}

internal static class Common
{
	/// <summary>
	/// UID here has the same text as MxTask.UID, while FieldCodeString.Uid ("Uid") differs from
	/// both by case.
	/// </summary>
	public const string KEY = "KEY";
	public const string NAME = "NAME";
	public const string UID = "UID";
}

/// <summary>Names of the numeric-field attributes a schema reports through GetAttributes.</summary>
internal static class codeAttributes
{
	public const string decPlaces = "decPlaces";
	public const string fieldMax = "fieldMax";
	public const string fieldMin = "fieldMin";
}

/// <summary>Field codes of the note object (its subject is the schema's "Topic" field) and of the opportunity object.</summary>
internal static class Fields
{
	public const string SubjectCode = "Topic";
	/// <summary>The opportunity schema's description field.</summary>
	public const string DescriptionCode = "DESCRIPTION";
}

/// <summary>
/// The 32-bit FNV-1a hash of a string's UTF-16 code units, by which column factories switch on a name
/// before comparing it exactly.
/// </summary>
internal static class StringHasher
{
	/// <summary>
	/// The result depends only on the sequence of UTF-16 code units. Equal strings always give
	/// equal hashes, but unequal strings can collide, which is why a match on the hash still needs
	/// an exact comparison. Because it hashes chars rather than UTF-8 bytes, a string with a
	/// non-ASCII character can hash differently from byte-based FNV-1a output.
	/// </summary>
	public static uint Fnv1aHash(string s)
	{
		// The hash starts from the 32-bit FNV offset basis, so both a null string and a string
		// with no characters return 2166136261 unchanged.
		uint hash = 2166136261;
		// A null string is not an error here: it skips the loop and returns the starting value,
		// which gives it the same hash as a string with no characters.
		if (s != null)
			foreach (char c in s)
				hash = unchecked((hash ^ c) * 16777619);
		// The unsigned result can be switched on directly as a uint, and two calls with the same
		// text always return the same value.
		return hash;
	}
}
