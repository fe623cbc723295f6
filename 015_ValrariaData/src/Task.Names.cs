namespace Valraria.Data
{
	// Names Task uses bare. The key object names are the ones Task's own scopes declare locally
	// (CONTACT_R, OPPORTUNITY ...); key parts are joined by the key delimiter. The rest each hold
	// their own name.
	public partial class Task
	{
		internal const string CONTACT_R = "CONTACT_R";
		internal const string HOUSE_R = "HOUSE_R";
		internal const string GROUP_R = "GROUP_R";
		internal const string INDIVIDUAL_R = "INDIVIDUAL_R";
		internal const string LEAD_R = "LEAD_R";
		internal const string OPPORTUNITY = "OPPORTUNITY";
		internal const string OPPORTUNITY_ROLE = "OPPORTUNITY_ROLE";
		internal const string OPPORTUNITY_R = "OPPORTUNITY_R";
		internal const string PROSPECT_R = "PROSPECT_R";
		internal const string TASK_TYPE = "TASK_TYPE";
		internal const string ACTION_PLAN_OBJECT = "ACTION_PLAN_OBJECT";
		internal const string ACTIVITY_PLAN = "ACTIVITY_PLAN";
		internal const string KEY_SEPARATOR = MxKey.DELIM;
		internal const int DEFAULT_OPP_NUMBER = 0;
		internal const string DONT_HAVE_KEY = "DONT_HAVE_KEY";
		internal const string DISPLAY_FIELD_OWNER = "DISPLAY_FIELD_OWNER";
		internal const string NO_DATE_CHR2 = MxDateTime.NO_DATE_CHR2;
		internal const string NL = "\n";
		internal const string CRLF = "\r\n";
	}
}
