namespace Valraria.Data
{
	// Names the AbEntryAccess pieces use bare. The key object names are those the entry classes
	// write into their keys (Individual, Contact, Company); the config-setting fields are those
	// ConfigSettingAccess searches by. The rest each hold their own name.
	public partial class AbEntryAccess
	{
		internal const string TABLEINDIVIDUAL = "Individual";
		internal const string TABLECONTACT = "ContactView";
		internal static readonly string TABLECOMPANY = ar.coe(17532);
		internal const string TABLEEXTERNALACCTENTRY = "TABLEEXTERNALACCTENTRY";
		internal const string ACCESS_SEP = MxKey.DELIM;
		internal const string VERB_APPLICATIONCODE = MxForConfigSetting.s_ApplicationCode;
		internal const string VERB_TASKCODE = MxForConfigSetting.s_TaskCode;
		internal const string VERB_KEY = MxForConfigSetting.s_KeyCode;
		internal const string ENHANCED_STARTUP_VIEW_OPTION_LASTSEARCH = "ENHANCED_STARTUP_VIEW_OPTION_LASTSEARCH";
		internal const string ENHANCED_STARTUP_VIEW_OPTION_LASTLIST = "ENHANCED_STARTUP_VIEW_OPTION_LASTLIST";
		internal const string ENHANCED_STARTUP_VIEW_OPTION_ALLCONTACTS = "ENHANCED_STARTUP_VIEW_OPTION_ALLCONTACTS";
		internal const string VALUE_BOOL_TRUE = "VALUE_BOOL_TRUE";
		internal const string VALUE_KEYCODE_CONFIG_DEF_SCAT_ID_4 = "VALUE_KEYCODE_CONFIG_DEF_SCAT_ID_4";
		internal const string LAST_SEARCH_CATALOG = "LAST_SEARCH_CATALOG";
		internal const int LOWEST_NUMBER = 0;
		internal const string MXTAGINDIVIDUALENTRY = "MXTAGINDIVIDUALENTRY";
		internal const string MXTAGCONTACT = "MXTAGCONTACT";
		internal const string TYPEEVENTCONTACT = "TYPEEVENTCONTACT";
		internal const string TYPEEVENTSPONSOR = "TYPEEVENTSPONSOR";
	}
}
