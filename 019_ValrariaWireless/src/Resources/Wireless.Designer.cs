namespace Resources {
    public partial class Wireless {
        
        public static string GEN_OPP_CLOSE_DATE {
            get {
                return ResourceManager.GetString("GEN_OPP_CLOSE_DATE", resourceCulture);
            }
        }
        
        public static string GEN_OPP_COMPANY {
            get {
                return ResourceManager.GetString("GEN_OPP_COMPANY", resourceCulture);
            }
        }
        
        public static string GEN_OPP_COMPANY_INDIVIDUAL {
            get {
                return ResourceManager.GetString("GEN_OPP_COMPANY_INDIVIDUAL", resourceCulture);
            }
        }
        
        public static string GEN_OPP_COMPETITORS {
            get {
                return ResourceManager.GetString("GEN_OPP_COMPETITORS", resourceCulture);
            }
        }
        
        public static string GEN_OPP_COMPLETION {
            get {
                return ResourceManager.GetString("GEN_OPP_COMPLETION", resourceCulture);
            }
        }
        
        public static string GEN_OPP_CONTACT {
            get {
                return ResourceManager.GetString("GEN_OPP_CONTACT", resourceCulture);
            }
        }
        
        public static string GEN_OPP_DESCRIPTION {
            get {
                return ResourceManager.GetString("GEN_OPP_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string GEN_OPP_DETAILS {
            get {
                return ResourceManager.GetString("GEN_OPP_DETAILS", resourceCulture);
            }
        }
        
        public static string GEN_OPP_EDIT_STATUS {
            get {
                return ResourceManager.GetString("GEN_OPP_EDIT_STATUS", resourceCulture);
            }
        }
        
        public static string GEN_OPP_FILTER {
            get {
                return ResourceManager.GetString("GEN_OPP_FILTER", resourceCulture);
            }
        }
        
        public static string GEN_OPP_FILTER_FOR {
            get {
                return ResourceManager.GetString("GEN_OPP_FILTER_FOR", resourceCulture);
            }
        }
        
        public static string GEN_OPP_IN_PROGRESS {
            get {
                return ResourceManager.GetString("GEN_OPP_IN_PROGRESS", resourceCulture);
            }
        }
        
        public static string GEN_OPP_LEADER {
            get {
                return ResourceManager.GetString("GEN_OPP_LEADER", resourceCulture);
            }
        }
        
        public static string GEN_OPP_LOST {
            get {
                return ResourceManager.GetString("GEN_OPP_LOST", resourceCulture);
            }
        }
        
        public static string GEN_OPP_MANDATORY_COMPETITOR_ERROR {
            get {
                return ResourceManager.GetString("GEN_OPP_MANDATORY_COMPETITOR_ERROR", resourceCulture);
            }
        }
        
        public static string GEN_OPP_MANDATORY_PARTNER_ERROR {
            get {
                return ResourceManager.GetString("GEN_OPP_MANDATORY_PARTNER_ERROR", resourceCulture);
            }
        }
        
        public static string GEN_OPP_NEW {
            get {
                return ResourceManager.GetString("GEN_OPP_NEW", resourceCulture);
            }
        }
        
        public static string GEN_OPP_NEXT_ACTION {
            get {
                return ResourceManager.GetString("GEN_OPP_NEXT_ACTION", resourceCulture);
            }
        }
        
        public static string GEN_OPP_NOT_USING_A_STRATEGY {
            get {
                return ResourceManager.GetString("GEN_OPP_NOT_USING_A_STRATEGY", resourceCulture);
            }
        }
        
        public static string GEN_OPP_PARTNER_PLURAL {
            get {
                return ResourceManager.GetString("GEN_OPP_PARTNER_PLURAL", resourceCulture);
            }
        }
        
        public static string GEN_OPP_PARTNER_SINGLE {
            get {
                return ResourceManager.GetString("GEN_OPP_PARTNER_SINGLE", resourceCulture);
            }
        }
        
        public static string GEN_OPP_PARTNERS {
            get {
                return ResourceManager.GetString("GEN_OPP_PARTNERS", resourceCulture);
            }
        }
        
        public static string GEN_OPP_PROB_CLOSING {
            get {
                return ResourceManager.GetString("GEN_OPP_PROB_CLOSING", resourceCulture);
            }
        }
        
        public static string GEN_OPP_PROJ_CLOSE_DATE {
            get {
                return ResourceManager.GetString("GEN_OPP_PROJ_CLOSE_DATE", resourceCulture);
            }
        }
        
        public static string GEN_OPP_SEARCH_OPP {
            get {
                return ResourceManager.GetString("GEN_OPP_SEARCH_OPP", resourceCulture);
            }
        }
        
        public static string GEN_OPP_SEARCH_PROCESS {
            get {
                return ResourceManager.GetString("GEN_OPP_SEARCH_PROCESS", resourceCulture);
            }
        }
        
        public static string GEN_OPP_SELETEVALFOR {
            get {
                return ResourceManager.GetString("GEN_OPP_SELETEVALFOR", resourceCulture);
            }
        }
        
        public static string GEN_OPP_START_DATE {
            get {
                return ResourceManager.GetString("GEN_OPP_START_DATE", resourceCulture);
            }
        }
        
        public static string GEN_OPP_STATUS {
            get {
                return ResourceManager.GetString("GEN_OPP_STATUS", resourceCulture);
            }
        }
        
        public static string GEN_OPP_SUSPENDED {
            get {
                return ResourceManager.GetString("GEN_OPP_SUSPENDED", resourceCulture);
            }
        }
        
        public static string GEN_OPP_VIEW {
            get {
                return ResourceManager.GetString("GEN_OPP_VIEW", resourceCulture);
            }
        }
        
        public static string GEN_OPP_WITH {
            get {
                return ResourceManager.GetString("GEN_OPP_WITH", resourceCulture);
            }
        }
        
        public static string GEN_OPP_WON {
            get {
                return ResourceManager.GetString("GEN_OPP_WON", resourceCulture);
            }
        }
        
        public static string GEN_OTHER_FIELDS {
            get {
                return ResourceManager.GetString("GEN_OTHER_FIELDS", resourceCulture);
            }
        }
        
        public static string GEN_OTHER_INFO {
            get {
                return ResourceManager.GetString("GEN_OTHER_INFO", resourceCulture);
            }
        }
        
        public static string GEN_OUTPUT_0_MINUTE {
            get {
                return ResourceManager.GetString("GEN_OUTPUT_0_MINUTE", resourceCulture);
            }
        }
        
        public static string GEN_OUTPUT_DAY {
            get {
                return ResourceManager.GetString("GEN_OUTPUT_DAY", resourceCulture);
            }
        }
        
        public static string GEN_OUTPUT_EXT {
            get {
                return ResourceManager.GetString("GEN_OUTPUT_EXT", resourceCulture);
            }
        }
        
        public static string GEN_OUTPUT_FOLDER {
            get {
                return ResourceManager.GetString("GEN_OUTPUT_FOLDER", resourceCulture);
            }
        }
        
        public static string GEN_OUTPUT_HOUR {
            get {
                return ResourceManager.GetString("GEN_OUTPUT_HOUR", resourceCulture);
            }
        }
        
        public static string GEN_OUTPUT_MINUTE {
            get {
                return ResourceManager.GetString("GEN_OUTPUT_MINUTE", resourceCulture);
            }
        }
        
        public static string GEN_OUTPUT_WEBSITE {
            get {
                return ResourceManager.GetString("GEN_OUTPUT_WEBSITE", resourceCulture);
            }
        }
        
        public static string GEN_OUTPUT_WEEK {
            get {
                return ResourceManager.GetString("GEN_OUTPUT_WEEK", resourceCulture);
            }
        }
        
        public static string GEN_PORTAL_ABOOK {
            get {
                return ResourceManager.GetString("GEN_PORTAL_ABOOK", resourceCulture);
            }
        }
        
        public static string GEN_PORTAL_CAL {
            get {
                return ResourceManager.GetString("GEN_PORTAL_CAL", resourceCulture);
            }
        }
        
        public static string GEN_PORTAL_CLIBRARY {
            get {
                return ResourceManager.GetString("GEN_PORTAL_CLIBRARY", resourceCulture);
            }
        }
        
        public static string GEN_PORTAL_CREATE_SHORTCUT {
            get {
                return ResourceManager.GetString("GEN_PORTAL_CREATE_SHORTCUT", resourceCulture);
            }
        }
        
        public static string GEN_PORTAL_CSCASES {
            get {
                return ResourceManager.GetString("GEN_PORTAL_CSCASES", resourceCulture);
            }
        }
        
        public static string GEN_PORTAL_DASHBOARDS {
            get {
                return ResourceManager.GetString("GEN_PORTAL_DASHBOARDS", resourceCulture);
            }
        }
        
        public static string GEN_PORTAL_LOG_IN_WITH {
            get {
                return ResourceManager.GetString("GEN_PORTAL_LOG_IN_WITH", resourceCulture);
            }
        }
        
        public static string GEN_PORTAL_LOGOUT {
            get {
                return ResourceManager.GetString("GEN_PORTAL_LOGOUT", resourceCulture);
            }
        }
        
        public static string GEN_PORTAL_MAXMOBILE {
            get {
                return ResourceManager.GetString("GEN_PORTAL_MAXMOBILE", resourceCulture);
            }
        }
        
        public static string GEN_PORTAL_NAV {
            get {
                return ResourceManager.GetString("GEN_PORTAL_NAV", resourceCulture);
            }
        }
        
        public static string GEN_PORTAL_OPPS {
            get {
                return ResourceManager.GetString("GEN_PORTAL_OPPS", resourceCulture);
            }
        }
        
        public static string GEN_PORTAL_QUICK_ACCESS {
            get {
                return ResourceManager.GetString("GEN_PORTAL_QUICK_ACCESS", resourceCulture);
            }
        }
        
        public static string GEN_PORTAL_QUICK_SEARCH {
            get {
                return ResourceManager.GetString("GEN_PORTAL_QUICK_SEARCH", resourceCulture);
            }
        }
        
        public static string GEN_PORTAL_SEARCH_CO_BY_NAME {
            get {
                return ResourceManager.GetString("GEN_PORTAL_SEARCH_CO_BY_NAME", resourceCulture);
            }
        }
        
        public static string GEN_PORTAL_SEARCH_PERSON_BY_LNAME {
            get {
                return ResourceManager.GetString("GEN_PORTAL_SEARCH_PERSON_BY_LNAME", resourceCulture);
            }
        }
        
        public static string GEN_PORTAL_TITLE {
            get {
                return ResourceManager.GetString("GEN_PORTAL_TITLE", resourceCulture);
            }
        }
        
        public static string GEN_PREFENCES_STARTUP_OPTION {
            get {
                return ResourceManager.GetString("GEN_PREFENCES_STARTUP_OPTION", resourceCulture);
            }
        }
        
        public static string GEN_PREFERENCE_START_GO_TO {
            get {
                return ResourceManager.GetString("GEN_PREFERENCE_START_GO_TO", resourceCulture);
            }
        }
        
        public static string GEN_PREFERENCES_NAVIGATION {
            get {
                return ResourceManager.GetString("GEN_PREFERENCES_NAVIGATION", resourceCulture);
            }
        }
        
        public static string GEN_PREFERENCES_NAVIGATION_TITLE {
            get {
                return ResourceManager.GetString("GEN_PREFERENCES_NAVIGATION_TITLE", resourceCulture);
            }
        }
        
        public static string GEN_PREFERENCES_VIEWACTIONSASLINKS {
            get {
                return ResourceManager.GetString("GEN_PREFERENCES_VIEWACTIONSASLINKS", resourceCulture);
            }
        }
        
        public static string GEN_PROBABILITY {
            get {
                return ResourceManager.GetString("GEN_PROBABILITY", resourceCulture);
            }
        }
        
        public static string GEN_QALIST_GROUP_DEFAULT {
            get {
                return ResourceManager.GetString("GEN_QALIST_GROUP_DEFAULT", resourceCulture);
            }
        }
        
        public static string GEN_QSEARCH_FLD_OPP_LEADER {
            get {
                return ResourceManager.GetString("GEN_QSEARCH_FLD_OPP_LEADER", resourceCulture);
            }
        }
        
        public static string GEN_QSEARCH_FLD_TEAM_NAME {
            get {
                return ResourceManager.GetString("GEN_QSEARCH_FLD_TEAM_NAME", resourceCulture);
            }
        }
        
        public static string GEN_QUICK_SEARCH_PLACEHOLDER {
            get {
                return ResourceManager.GetString("GEN_QUICK_SEARCH_PLACEHOLDER", resourceCulture);
            }
        }
        
        public static string GEN_QUICK_SEARCH_PLACEHOLDER_FOR_PHONE {
            get {
                return ResourceManager.GetString("GEN_QUICK_SEARCH_PLACEHOLDER_FOR_PHONE", resourceCulture);
            }
        }
        
        public static string GEN_RESOLVE_NOFITY_AB_EMAIL {
            get {
                return ResourceManager.GetString("GEN_RESOLVE_NOFITY_AB_EMAIL", resourceCulture);
            }
        }
        
        public static string GEN_RESOLVE_NOTIFY_OWNER_EMAIL {
            get {
                return ResourceManager.GetString("GEN_RESOLVE_NOTIFY_OWNER_EMAIL", resourceCulture);
            }
        }
        
        public static string GEN_RESOLVE_NOTIFY_USER_EMAIL {
            get {
                return ResourceManager.GetString("GEN_RESOLVE_NOTIFY_USER_EMAIL", resourceCulture);
            }
        }
        
        public static string GEN_RFQ_DAILY {
            get {
                return ResourceManager.GetString("GEN_RFQ_DAILY", resourceCulture);
            }
        }
        
        public static string GEN_RFQ_DAY_OF_MONTH {
            get {
                return ResourceManager.GetString("GEN_RFQ_DAY_OF_MONTH", resourceCulture);
            }
        }
        
        public static string GEN_RFQ_MONTHLY {
            get {
                return ResourceManager.GetString("GEN_RFQ_MONTHLY", resourceCulture);
            }
        }
        
        public static string GEN_RFQ_UNKNOWN {
            get {
                return ResourceManager.GetString("GEN_RFQ_UNKNOWN", resourceCulture);
            }
        }
        
        public static string GEN_RFQ_WEEKLY {
            get {
                return ResourceManager.GetString("GEN_RFQ_WEEKLY", resourceCulture);
            }
        }
        
        public static string GEN_RFQ_YEARLY {
            get {
                return ResourceManager.GetString("GEN_RFQ_YEARLY", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_AUTHOR {
            get {
                return ResourceManager.GetString("GEN_SEARCH_AUTHOR", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_BASIC_FIELDS {
            get {
                return ResourceManager.GetString("GEN_SEARCH_BASIC_FIELDS", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_CREATE_DATE {
            get {
                return ResourceManager.GetString("GEN_SEARCH_CREATE_DATE", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_FILE_NAME {
            get {
                return ResourceManager.GetString("GEN_SEARCH_FILE_NAME", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_LAST_MODIFY_DATE {
            get {
                return ResourceManager.GetString("GEN_SEARCH_LAST_MODIFY_DATE", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_BTN_CANCEL {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_BTN_CANCEL", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_BTN_SEARCH {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_BTN_SEARCH", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_CONDITION_AND {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_CONDITION_AND", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_CONDITION_OR {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_CONDITION_OR", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_ERROR_AT_LEAST_ONE {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_ERROR_AT_LEAST_ONE", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_FROM {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_FROM", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_FROM1 {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_FROM1", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_HEADER {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_HEADER", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_INVALID_FROM {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_INVALID_FROM", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_INVALID_NUMERIC_RANGE {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_INVALID_NUMERIC_RANGE", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_INVALID_RANGE {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_INVALID_RANGE", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_INVALID_TO {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_INVALID_TO", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_MATCH_ALL_MOBILE {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_MATCH_ALL_MOBILE", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_MATCH_ANY_MOBILE {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_MATCH_ANY_MOBILE", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_OR {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_OR", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_SEARCH_CONDITION {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_SEARCH_CONDITION", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_SPECIFY_VALUES {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_SPECIFY_VALUES", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_SPECIFY_VALUES_FOR_SAVED_SEARCH {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_SPECIFY_VALUES_FOR_SAVED_SEARCH", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_PROMPT_TO {
            get {
                return ResourceManager.GetString("GEN_SEARCH_PROMPT_TO", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_RESULT {
            get {
                return ResourceManager.GetString("GEN_SEARCH_RESULT", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_SHOW_ALL {
            get {
                return ResourceManager.GetString("GEN_SEARCH_SHOW_ALL", resourceCulture);
            }
        }
        
        public static string GEN_SETTINGS_SELECT_COLUMN_SETUP_VIEW {
            get {
                return ResourceManager.GetString("GEN_SETTINGS_SELECT_COLUMN_SETUP_VIEW", resourceCulture);
            }
        }
        
        public static string GEN_SHOW_BLANK_FIELDS {
            get {
                return ResourceManager.GetString("GEN_SHOW_BLANK_FIELDS", resourceCulture);
            }
        }
        
        public static string GEN_SHOW_HIDDEN_FIELDS {
            get {
                return ResourceManager.GetString("GEN_SHOW_HIDDEN_FIELDS", resourceCulture);
            }
        }
        
        public static string GEN_SHOW_HIDDEN_ITEMS {
            get {
                return ResourceManager.GetString("GEN_SHOW_HIDDEN_ITEMS", resourceCulture);
            }
        }
        
        public static string GEN_STARTUP_OPTION_EMPTY_LIST {
            get {
                return ResourceManager.GetString("GEN_STARTUP_OPTION_EMPTY_LIST", resourceCulture);
            }
        }
        
        public static string GEN_STARTUP_OPTION_FAV_LIST {
            get {
                return ResourceManager.GetString("GEN_STARTUP_OPTION_FAV_LIST", resourceCulture);
            }
        }
        
        public static string GEN_STARTUP_OPTION_MY_CASES {
            get {
                return ResourceManager.GetString("GEN_STARTUP_OPTION_MY_CASES", resourceCulture);
            }
        }
        
        public static string GEN_STARTUP_OPTION_MY_CURRENT_CASES {
            get {
                return ResourceManager.GetString("GEN_STARTUP_OPTION_MY_CURRENT_CASES", resourceCulture);
            }
        }
        
        public static string GEN_STARTUP_OPTION_SAVED_SEARCH {
            get {
                return ResourceManager.GetString("GEN_STARTUP_OPTION_SAVED_SEARCH", resourceCulture);
            }
        }
        
        public static string GEN_STARTUP_OPTION_SEARCH_SCREEN {
            get {
                return ResourceManager.GetString("GEN_STARTUP_OPTION_SEARCH_SCREEN", resourceCulture);
            }
        }
        
        public static string GEN_STR_FROMAT_00 {
            get {
                return ResourceManager.GetString("GEN_STR_FROMAT_00", resourceCulture);
            }
        }
        
        public static string GEN_TASK_COMP {
            get {
                return ResourceManager.GetString("GEN_TASK_COMP", resourceCulture);
            }
        }
        
        public static string GEN_TASK_ENTER_A_ACTIVITY {
            get {
                return ResourceManager.GetString("GEN_TASK_ENTER_A_ACTIVITY", resourceCulture);
            }
        }
        
        public static string GEN_TASK_INCOMP {
            get {
                return ResourceManager.GetString("GEN_TASK_INCOMP", resourceCulture);
            }
        }
        
        public static string GEN_TASK_MARK_COMPLETE {
            get {
                return ResourceManager.GetString("GEN_TASK_MARK_COMPLETE", resourceCulture);
            }
        }
        
        public static string GEN_TASK_MARK_INCOMPLETE {
            get {
                return ResourceManager.GetString("GEN_TASK_MARK_INCOMPLETE", resourceCulture);
            }
        }
        
        public static string GEN_TASK_PERSONAL {
            get {
                return ResourceManager.GetString("GEN_TASK_PERSONAL", resourceCulture);
            }
        }
        
        public static string GEN_TASK_PRIV {
            get {
                return ResourceManager.GetString("GEN_TASK_PRIV", resourceCulture);
            }
        }
        
        public static string GEN_TASKS_PLURAL {
            get {
                return ResourceManager.GetString("GEN_TASKS_PLURAL", resourceCulture);
            }
        }
        
        public static string GEN_TASKS_SINGULAR {
            get {
                return ResourceManager.GetString("GEN_TASKS_SINGULAR", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_ADD_AB_ENTRY {
            get {
                return ResourceManager.GetString("GEN_TITLE_ADD_AB_ENTRY", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_ADD_HYPERLINK_DOCUMENT {
            get {
                return ResourceManager.GetString("GEN_TITLE_ADD_HYPERLINK_DOCUMENT", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_APPT_DETAILS {
            get {
                return ResourceManager.GetString("GEN_TITLE_APPT_DETAILS", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_MODIFY_COMPANY {
            get {
                return ResourceManager.GetString("GEN_TITLE_MODIFY_COMPANY", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_MODIFY_CONTACT {
            get {
                return ResourceManager.GetString("GEN_TITLE_MODIFY_CONTACT", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_MODIFY_CSCASE {
            get {
                return ResourceManager.GetString("GEN_TITLE_MODIFY_CSCASE", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_MODIFY_INDIVIDUAL {
            get {
                return ResourceManager.GetString("GEN_TITLE_MODIFY_INDIVIDUAL", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_MODIFY_OPP {
            get {
                return ResourceManager.GetString("GEN_TITLE_MODIFY_OPP", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_NEW_COMPANY {
            get {
                return ResourceManager.GetString("GEN_TITLE_NEW_COMPANY", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_NEW_CONTACT {
            get {
                return ResourceManager.GetString("GEN_TITLE_NEW_CONTACT", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_NEW_CSCASE {
            get {
                return ResourceManager.GetString("GEN_TITLE_NEW_CSCASE", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_NEW_DOCUMENT {
            get {
                return ResourceManager.GetString("GEN_TITLE_NEW_DOCUMENT", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_NEW_HYPERLINK_DOCUMENT {
            get {
                return ResourceManager.GetString("GEN_TITLE_NEW_HYPERLINK_DOCUMENT", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_NEW_INDIVIDUAL {
            get {
                return ResourceManager.GetString("GEN_TITLE_NEW_INDIVIDUAL", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_NEW_OPP {
            get {
                return ResourceManager.GetString("GEN_TITLE_NEW_OPP", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_REC_DETAILS {
            get {
                return ResourceManager.GetString("GEN_TITLE_REC_DETAILS", resourceCulture);
            }
        }
        
        public static string GEN_TrialStatus_Title {
            get {
                return ResourceManager.GetString("GEN_TrialStatus_Title", resourceCulture);
            }
        }
        
        public static string GEN_TXT_ACTIVITIES {
            get {
                return ResourceManager.GetString("GEN_TXT_ACTIVITIES", resourceCulture);
            }
        }
        
        public static string GEN_TXT_ACTIVITY_SUBJECT {
            get {
                return ResourceManager.GetString("GEN_TXT_ACTIVITY_SUBJECT", resourceCulture);
            }
        }
        
        public static string GEN_TXT_ADDR_BOOK {
            get {
                return ResourceManager.GetString("GEN_TXT_ADDR_BOOK", resourceCulture);
            }
        }
        
        public static string GEN_TXT_ALL {
            get {
                return ResourceManager.GetString("GEN_TXT_ALL", resourceCulture);
            }
        }
        
        public static string GEN_TXT_ALL_CATALOG_LIST {
            get {
                return ResourceManager.GetString("GEN_TXT_ALL_CATALOG_LIST", resourceCulture);
            }
        }
        
        public static string GEN_TXT_ALL_FAVORITE_LIST {
            get {
                return ResourceManager.GetString("GEN_TXT_ALL_FAVORITE_LIST", resourceCulture);
            }
        }
        
        public static string GEN_TXT_AM {
            get {
                return ResourceManager.GetString("GEN_TXT_AM", resourceCulture);
            }
        }
        
        public static string GEN_TXT_AVAILABILITY {
            get {
                return ResourceManager.GetString("GEN_TXT_AVAILABILITY", resourceCulture);
            }
        }
        
        public static string GEN_TXT_BACK {
            get {
                return ResourceManager.GetString("GEN_TXT_BACK", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CALENDAR {
            get {
                return ResourceManager.GetString("GEN_TXT_CALENDAR", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CAMPAIGN {
            get {
                return ResourceManager.GetString("GEN_TXT_CAMPAIGN", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CANCEL {
            get {
                return ResourceManager.GetString("GEN_TXT_CANCEL", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CASE_DEADLINE {
            get {
                return ResourceManager.GetString("GEN_TXT_CASE_DEADLINE", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CASE_FOLLOW_UP {
            get {
                return ResourceManager.GetString("GEN_TXT_CASE_FOLLOW_UP", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CASE_FOR {
            get {
                return ResourceManager.GetString("GEN_TXT_CASE_FOR", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CASE_SUBJECT {
            get {
                return ResourceManager.GetString("GEN_TXT_CASE_SUBJECT", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CASES {
            get {
                return ResourceManager.GetString("GEN_TXT_CASES", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CITY {
            get {
                return ResourceManager.GetString("GEN_TXT_CITY", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CLEAR_ALL {
            get {
                return ResourceManager.GetString("GEN_TXT_CLEAR_ALL", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CLEAR_VALUE {
            get {
                return ResourceManager.GetString("GEN_TXT_CLEAR_VALUE", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CLIBRARY {
            get {
                return ResourceManager.GetString("GEN_TXT_CLIBRARY", resourceCulture);
            }
        }
        
        public static string GEN_TXT_COLUMN_SETUP {
            get {
                return ResourceManager.GetString("GEN_TXT_COLUMN_SETUP", resourceCulture);
            }
        }
        
        public static string GEN_TXT_COMPANY {
            get {
                return ResourceManager.GetString("GEN_TXT_COMPANY", resourceCulture);
            }
        }
        
        public static string GEN_TXT_COMPANY_INDIVIDUAL {
            get {
                return ResourceManager.GetString("GEN_TXT_COMPANY_INDIVIDUAL", resourceCulture);
            }
        }
        
        public static string GEN_TXT_COMPETITORS_ONLY {
            get {
                return ResourceManager.GetString("GEN_TXT_COMPETITORS_ONLY", resourceCulture);
            }
        }
        
        public static string GEN_TXT_COMPLETION_DETAILS {
            get {
                return ResourceManager.GetString("GEN_TXT_COMPLETION_DETAILS", resourceCulture);
            }
        }
        
        public static string GEN_TXT_COMPOSE_EMAIL {
            get {
                return ResourceManager.GetString("GEN_TXT_COMPOSE_EMAIL", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CONTACT_INDIVIDUAL_NAME {
            get {
                return ResourceManager.GetString("GEN_TXT_CONTACT_INDIVIDUAL_NAME", resourceCulture);
            }
        }
        
        public static string GEN_TXT_COUNTRY {
            get {
                return ResourceManager.GetString("GEN_TXT_COUNTRY", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CSCASES {
            get {
                return ResourceManager.GetString("GEN_TXT_CSCASES", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CURRENCY {
            get {
                return ResourceManager.GetString("GEN_TXT_CURRENCY", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CURRENT_WORKING_STATUS {
            get {
                return ResourceManager.GetString("GEN_TXT_CURRENT_WORKING_STATUS", resourceCulture);
            }
        }
    }
}
