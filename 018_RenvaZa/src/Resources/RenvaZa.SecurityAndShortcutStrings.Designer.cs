namespace Resources {
    public partial class RenvaZa {
        
        public static string GEN_PREF_MANFIELDS_OWNERNAME_CS {
            get {
                return ResourceManager.GetString("GEN_PREF_MANFIELDS_OWNERNAME_CS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_MANFIELDS_OWNERNAME_IND {
            get {
                return ResourceManager.GetString("GEN_PREF_MANFIELDS_OWNERNAME_IND", resourceCulture);
            }
        }
        
        public static string GEN_PREF_MANFIELDS_OWNERNAME_OPP {
            get {
                return ResourceManager.GetString("GEN_PREF_MANFIELDS_OWNERNAME_OPP", resourceCulture);
            }
        }
        
        public static string GEN_PREF_MANFIELDS_OWNERNAME_TCA {
            get {
                return ResourceManager.GetString("GEN_PREF_MANFIELDS_OWNERNAME_TCA", resourceCulture);
            }
        }
        
        public static string GEN_PREF_MAXEXCHANGE {
            get {
                return ResourceManager.GetString("GEN_PREF_MAXEXCHANGE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_MINS {
            get {
                return ResourceManager.GetString("GEN_PREF_MINS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_MODFIY_ITEM {
            get {
                return ResourceManager.GetString("GEN_PREF_MODFIY_ITEM", resourceCulture);
            }
        }
        
        public static string GEN_PREF_MODIFY_KEY_FLD {
            get {
                return ResourceManager.GetString("GEN_PREF_MODIFY_KEY_FLD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_MODIFY_OPTION {
            get {
                return ResourceManager.GetString("GEN_PREF_MODIFY_OPTION", resourceCulture);
            }
        }
        
        public static string GEN_PREF_MONDAY {
            get {
                return ResourceManager.GetString("GEN_PREF_MONDAY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_NAME {
            get {
                return ResourceManager.GetString("GEN_PREF_NAME", resourceCulture);
            }
        }
        
        public static string GEN_PREF_NONE {
            get {
                return ResourceManager.GetString("GEN_PREF_NONE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_NONLEAD {
            get {
                return ResourceManager.GetString("GEN_PREF_NONLEAD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_NOTE_DOC_CATEGORY {
            get {
                return ResourceManager.GetString("GEN_PREF_NOTE_DOC_CATEGORY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_NOTI_TAB_NAME {
            get {
                return ResourceManager.GetString("GEN_PREF_NOTI_TAB_NAME", resourceCulture);
            }
        }
        
        public static string GEN_PREF_NOTIFICATION_ALWAYS {
            get {
                return ResourceManager.GetString("GEN_PREF_NOTIFICATION_ALWAYS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_NOTIFICATION_ASK {
            get {
                return ResourceManager.GetString("GEN_PREF_NOTIFICATION_ASK", resourceCulture);
            }
        }
        
        public static string GEN_PREF_NOTIFICATION_NEVER {
            get {
                return ResourceManager.GetString("GEN_PREF_NOTIFICATION_NEVER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_OPP_DOC_CATEGORY {
            get {
                return ResourceManager.GetString("GEN_PREF_OPP_DOC_CATEGORY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_OPP_NOTE_CATEGORY {
            get {
                return ResourceManager.GetString("GEN_PREF_OPP_NOTE_CATEGORY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_OPP_STAGE_COL_NAME {
            get {
                return ResourceManager.GetString("GEN_PREF_OPP_STAGE_COL_NAME", resourceCulture);
            }
        }
        
        public static string GEN_PREF_OPP_STAGE_COL_PROBABILITY_CLOSE {
            get {
                return ResourceManager.GetString("GEN_PREF_OPP_STAGE_COL_PROBABILITY_CLOSE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_OPP_STAGE_COL_TARGET_AGE {
            get {
                return ResourceManager.GetString("GEN_PREF_OPP_STAGE_COL_TARGET_AGE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_OPPS {
            get {
                return ResourceManager.GetString("GEN_PREF_OPPS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_OVERVIEWPAGE {
            get {
                return ResourceManager.GetString("GEN_PREF_OVERVIEWPAGE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_OVERVIEWPAGE_GO_TO_MWD {
            get {
                return ResourceManager.GetString("GEN_PREF_OVERVIEWPAGE_GO_TO_MWD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_OVERVIEWPAGE_OPTIONS {
            get {
                return ResourceManager.GetString("GEN_PREF_OVERVIEWPAGE_OPTIONS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_OVERVIEWPAGE_SHOW_COMPANY_ANNOUNCEMENTS {
            get {
                return ResourceManager.GetString("GEN_PREF_OVERVIEWPAGE_SHOW_COMPANY_ANNOUNCEMENTS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_OVERVIEWPAGE_SHOW_DASHBOARDS {
            get {
                return ResourceManager.GetString("GEN_PREF_OVERVIEWPAGE_SHOW_DASHBOARDS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_OVERVIEWPAGE_SHOW_TASKS_AND_APPTS {
            get {
                return ResourceManager.GetString("GEN_PREF_OVERVIEWPAGE_SHOW_TASKS_AND_APPTS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_OVERVIEWPAGE_STARTUP {
            get {
                return ResourceManager.GetString("GEN_PREF_OVERVIEWPAGE_STARTUP", resourceCulture);
            }
        }
        
        public static string GEN_PREF_OWNER {
            get {
                return ResourceManager.GetString("GEN_PREF_OWNER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_PROBABILITY_CLOSE {
            get {
                return ResourceManager.GetString("GEN_PREF_PROBABILITY_CLOSE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_PROBABILITY_CLOSE_EXTENTION {
            get {
                return ResourceManager.GetString("GEN_PREF_PROBABILITY_CLOSE_EXTENTION", resourceCulture);
            }
        }
        
        public static string GEN_PREF_PROCESSES_AND_STAGES {
            get {
                return ResourceManager.GetString("GEN_PREF_PROCESSES_AND_STAGES", resourceCulture);
            }
        }
        
        public static string GEN_PREF_PROD_SERV {
            get {
                return ResourceManager.GetString("GEN_PREF_PROD_SERV", resourceCulture);
            }
        }
        
        public static string GEN_PREF_RATING {
            get {
                return ResourceManager.GetString("GEN_PREF_RATING", resourceCulture);
            }
        }
        
        public static string GEN_PREF_READ_ACCESS {
            get {
                return ResourceManager.GetString("GEN_PREF_READ_ACCESS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_REQ_BY {
            get {
                return ResourceManager.GetString("GEN_PREF_REQ_BY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_REQUIRE {
            get {
                return ResourceManager.GetString("GEN_PREF_REQUIRE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SATURDAY {
            get {
                return ResourceManager.GetString("GEN_PREF_SATURDAY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SECURITY {
            get {
                return ResourceManager.GetString("GEN_PREF_SECURITY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SECURITY_BTN_EDIT {
            get {
                return ResourceManager.GetString("GEN_PREF_SECURITY_BTN_EDIT", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SECURITY_LBL_MIN_CHARACTER_TYPES {
            get {
                return ResourceManager.GetString("GEN_PREF_SECURITY_LBL_MIN_CHARACTER_TYPES", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SECURITY_LBL_MIN_LENGTH {
            get {
                return ResourceManager.GetString("GEN_PREF_SECURITY_LBL_MIN_LENGTH", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SECURITY_PASSWORD_CHARACTER_TYPES {
            get {
                return ResourceManager.GetString("GEN_PREF_SECURITY_PASSWORD_CHARACTER_TYPES", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SECURITY_PASSWORD_COMPLEXITY {
            get {
                return ResourceManager.GetString("GEN_PREF_SECURITY_PASSWORD_COMPLEXITY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SEL_ALL {
            get {
                return ResourceManager.GetString("GEN_PREF_SEL_ALL", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SEL_USER_CASE_MONITOR {
            get {
                return ResourceManager.GetString("GEN_PREF_SEL_USER_CASE_MONITOR", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SEL_USER_OPP_MONITOR {
            get {
                return ResourceManager.GetString("GEN_PREF_SEL_USER_OPP_MONITOR", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SELECTED_USER {
            get {
                return ResourceManager.GetString("GEN_PREF_SELECTED_USER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SEND_COPY_EMAIL_SYS_BCC {
            get {
                return ResourceManager.GetString("GEN_PREF_SEND_COPY_EMAIL_SYS_BCC", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SET_TO_HIDDEN {
            get {
                return ResourceManager.GetString("GEN_PREF_SET_TO_HIDDEN", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SHOW_COMPLETE_APP {
            get {
                return ResourceManager.GetString("GEN_PREF_SHOW_COMPLETE_APP", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SHOW_COMPLETE_TASK {
            get {
                return ResourceManager.GetString("GEN_PREF_SHOW_COMPLETE_TASK", resourceCulture);
            }
        }
        
        public static string GEN_PREF_STAGE_AND_PROB {
            get {
                return ResourceManager.GetString("GEN_PREF_STAGE_AND_PROB", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SUBTITLE {
            get {
                return ResourceManager.GetString("GEN_PREF_SUBTITLE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SUBTITLE_CAMP {
            get {
                return ResourceManager.GetString("GEN_PREF_SUBTITLE_CAMP", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SUBTITLE_MULTI_ITEMS {
            get {
                return ResourceManager.GetString("GEN_PREF_SUBTITLE_MULTI_ITEMS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SUNDAY {
            get {
                return ResourceManager.GetString("GEN_PREF_SUNDAY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SUSPEND {
            get {
                return ResourceManager.GetString("GEN_PREF_SUSPEND", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SYS_FLD1 {
            get {
                return ResourceManager.GetString("GEN_PREF_SYS_FLD1", resourceCulture);
            }
        }
        
        public static string GEN_PREF_SYSTEMFIELDS {
            get {
                return ResourceManager.GetString("GEN_PREF_SYSTEMFIELDS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_TAB_DETAILS {
            get {
                return ResourceManager.GetString("GEN_PREF_TAB_DETAILS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_TAB_FLD {
            get {
                return ResourceManager.GetString("GEN_PREF_TAB_FLD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_TAB_KEY_FIELDS {
            get {
                return ResourceManager.GetString("GEN_PREF_TAB_KEY_FIELDS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_TAB_MONITOR {
            get {
                return ResourceManager.GetString("GEN_PREF_TAB_MONITOR", resourceCulture);
            }
        }
        
        public static string GEN_PREF_TAB_NOTIFICATION {
            get {
                return ResourceManager.GetString("GEN_PREF_TAB_NOTIFICATION", resourceCulture);
            }
        }
        
        public static string GEN_PREF_TAB_OPTION {
            get {
                return ResourceManager.GetString("GEN_PREF_TAB_OPTION", resourceCulture);
            }
        }
        
        public static string GEN_PREF_TARGET_AGE {
            get {
                return ResourceManager.GetString("GEN_PREF_TARGET_AGE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_TARGET_AGE_EXTENTION {
            get {
                return ResourceManager.GetString("GEN_PREF_TARGET_AGE_EXTENTION", resourceCulture);
            }
        }
        
        public static string GEN_PREF_THURSDAY {
            get {
                return ResourceManager.GetString("GEN_PREF_THURSDAY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_TITLE {
            get {
                return ResourceManager.GetString("GEN_PREF_TITLE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_TO {
            get {
                return ResourceManager.GetString("GEN_PREF_TO", resourceCulture);
            }
        }
        
        public static string GEN_PREF_TRANSFER {
            get {
                return ResourceManager.GetString("GEN_PREF_TRANSFER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_TUESDAY {
            get {
                return ResourceManager.GetString("GEN_PREF_TUESDAY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_TYPE {
            get {
                return ResourceManager.GetString("GEN_PREF_TYPE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_USER_GROUP_OPTIONS_HIDE_OPP_CS_LOGGING_NOTES_VALUE {
            get {
                return ResourceManager.GetString("GEN_PREF_USER_GROUP_OPTIONS_HIDE_OPP_CS_LOGGING_NOTES_VALUE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_USER_GROUP_OPTIONS_SHOW_ONLY_MEMBERS {
            get {
                return ResourceManager.GetString("GEN_PREF_USER_GROUP_OPTIONS_SHOW_ONLY_MEMBERS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_USERGROUPOPTIONS {
            get {
                return ResourceManager.GetString("GEN_PREF_USERGROUPOPTIONS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_VAL_FOR_CATEGORY {
            get {
                return ResourceManager.GetString("GEN_PREF_VAL_FOR_CATEGORY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_VIEW_OPTIONS {
            get {
                return ResourceManager.GetString("GEN_PREF_VIEW_OPTIONS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_WEDNESDAY {
            get {
                return ResourceManager.GetString("GEN_PREF_WEDNESDAY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_WEEK_NUMBER {
            get {
                return ResourceManager.GetString("GEN_PREF_WEEK_NUMBER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_WEEK_NUMBER_OPTION_FIRST_FOUR {
            get {
                return ResourceManager.GetString("GEN_PREF_WEEK_NUMBER_OPTION_FIRST_FOUR", resourceCulture);
            }
        }
        
        public static string GEN_PREF_WEEK_NUMBER_OPTION_FIRST_FULL {
            get {
                return ResourceManager.GetString("GEN_PREF_WEEK_NUMBER_OPTION_FIRST_FULL", resourceCulture);
            }
        }
        
        public static string GEN_PREF_WEEK_NUMBER_OPTION_JANUARY_FIRST {
            get {
                return ResourceManager.GetString("GEN_PREF_WEEK_NUMBER_OPTION_JANUARY_FIRST", resourceCulture);
            }
        }
        
        public static string GEN_PREF_WEEKS {
            get {
                return ResourceManager.GetString("GEN_PREF_WEEKS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_WIN {
            get {
                return ResourceManager.GetString("GEN_PREF_WIN", resourceCulture);
            }
        }
        
        public static string GEN_PREF_WORK_DAYS {
            get {
                return ResourceManager.GetString("GEN_PREF_WORK_DAYS", resourceCulture);
            }
        }
        
        public static string GEN_READ_ACCESS {
            get {
                return ResourceManager.GetString("GEN_READ_ACCESS", resourceCulture);
            }
        }
        
        public static string GEN_SAAS_RELEASE_DATE {
            get {
                return ResourceManager.GetString("GEN_SAAS_RELEASE_DATE", resourceCulture);
            }
        }
        
        public static string GEN_SEARCH_FIELD {
            get {
                return ResourceManager.GetString("GEN_SEARCH_FIELD", resourceCulture);
            }
        }
        
        public static string GEN_SECTION_TITLE_DBM {
            get {
                return ResourceManager.GetString("GEN_SECTION_TITLE_DBM", resourceCulture);
            }
        }
        
        public static string GEN_SECTION_TITLE_HOME {
            get {
                return ResourceManager.GetString("GEN_SECTION_TITLE_HOME", resourceCulture);
            }
        }
        
        public static string GEN_SECTION_TITLE_MOBILE {
            get {
                return ResourceManager.GetString("GEN_SECTION_TITLE_MOBILE", resourceCulture);
            }
        }
        
        public static string GEN_SECTION_TITLE_PREF {
            get {
                return ResourceManager.GetString("GEN_SECTION_TITLE_PREF", resourceCulture);
            }
        }
        
        public static string GEN_SECTION_TITLE_SECGRP {
            get {
                return ResourceManager.GetString("GEN_SECTION_TITLE_SECGRP", resourceCulture);
            }
        }
        
        public static string GEN_SECTION_TITLE_TEAM {
            get {
                return ResourceManager.GetString("GEN_SECTION_TITLE_TEAM", resourceCulture);
            }
        }
        
        public static string GEN_SECTION_TITLE_UDF {
            get {
                return ResourceManager.GetString("GEN_SECTION_TITLE_UDF", resourceCulture);
            }
        }
        
        public static string GEN_SECTION_TITLE_USER {
            get {
                return ResourceManager.GetString("GEN_SECTION_TITLE_USER", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_ACCESS_SETTING_FOR {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_ACCESS_SETTING_FOR", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_ACCESS_SETTINGS {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_ACCESS_SETTINGS", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_ADD_GRP {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_ADD_GRP", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_ADD_MEMBER_FROM {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_ADD_MEMBER_FROM", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_AVAILABLE_USER {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_AVAILABLE_USER", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_GENERAL_INFO {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_GENERAL_INFO", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_GRP_MEMBER {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_GRP_MEMBER", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_GRP_NAME_ID {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_GRP_NAME_ID", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_ID {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_ID", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_INTERNAL_ERR {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_INTERNAL_ERR", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_MEMBER {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_MEMBER", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_MODIFY_GRP {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_MODIFY_GRP", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_NAME {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_NAME", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_REMOVE_MEMBER_FROM {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_REMOVE_MEMBER_FROM", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_SG {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_SG", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_TEAM_LIST {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_TEAM_LIST", resourceCulture);
            }
        }
        
        public static string GEN_SECUREGROUP_USER_ACCESS_SETTINGS {
            get {
                return ResourceManager.GetString("GEN_SECUREGROUP_USER_ACCESS_SETTINGS", resourceCulture);
            }
        }
        
        public static string GEN_SECURITY_SETTINGS {
            get {
                return ResourceManager.GetString("GEN_SECURITY_SETTINGS", resourceCulture);
            }
        }
        
        public static string GEN_SEL_MERGE_FLD_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("GEN_SEL_MERGE_FLD_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string GEN_SELECTED_USER_RESET_PSWD {
            get {
                return ResourceManager.GetString("GEN_SELECTED_USER_RESET_PSWD", resourceCulture);
            }
        }
        
        public static string GEN_SELECTED_USER_RESET_PSWD_CONFIRM {
            get {
                return ResourceManager.GetString("GEN_SELECTED_USER_RESET_PSWD_CONFIRM", resourceCulture);
            }
        }
        
        public static string GEN_SETUP_UDF_FORMULA_OPPORTUNITY_LEADER {
            get {
                return ResourceManager.GetString("GEN_SETUP_UDF_FORMULA_OPPORTUNITY_LEADER", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_AB {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_AB", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_AUDITING {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_AUDITING", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_CAMPS {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_CAMPS", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_CASES {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_CASES", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_DBMDEL {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_DBMDEL", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_DBMIMPORT {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_DBMIMPORT", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_DBMNEW {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_DBMNEW", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_DBMOPEN {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_DBMOPEN", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_DBMRESET {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_DBMRESET", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_EMAIL {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_EMAIL", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_KEYFIELDS {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_KEYFIELDS", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_LOCRES {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_LOCRES", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_MANFIELDS {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_MANFIELDS", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_OPPS {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_OPPS", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_SECURITY {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_SECURITY", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_SYSTEMFIELDS {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_SYSTEMFIELDS", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_AB {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_AB", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_CAL {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_CAL", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_CAM {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_CAM", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_CS {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_CS", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_DAS {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_DAS", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_DOCUMENTLIBRARY {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_DOCUMENTLIBRARY", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_EMAIL {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_EMAIL", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_EXCELREPORTLIBRARY {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_EXCELREPORTLIBRARY", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_KB {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_KB", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_LIB {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_LIB", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_MWD {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_MWD", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_MWD_DASHBOARD {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_MWD_DASHBOARD", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_OPP {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_OPP", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_PERSONALSETUP {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_PERSONALSETUP", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_QUA {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_QUA", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_REP {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_REP", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_TITLE_TASK {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_TITLE_TASK", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_UDFAB {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_UDFAB", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_UDFCAM {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_UDFCAM", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_UDFCS {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_UDFCS", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_UDFOPP {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_UDFOPP", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_UDFUSER {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_UDFUSER", resourceCulture);
            }
        }
        
        public static string GEN_SHORTCUT_USERGROUPOPTIONS {
            get {
                return ResourceManager.GetString("GEN_SHORTCUT_USERGROUPOPTIONS", resourceCulture);
            }
        }
        
        public static string GEN_STARRED_COMPANY {
            get {
                return ResourceManager.GetString("GEN_STARRED_COMPANY", resourceCulture);
            }
        }
        
        public static string GEN_STARRED_CONTACT {
            get {
                return ResourceManager.GetString("GEN_STARRED_CONTACT", resourceCulture);
            }
        }
        
        public static string GEN_STARRED_INDIVIDUAL {
            get {
                return ResourceManager.GetString("GEN_STARRED_INDIVIDUAL", resourceCulture);
            }
        }
        
        public static string GEN_TAB_ACCESS_RIGHT {
            get {
                return ResourceManager.GetString("GEN_TAB_ACCESS_RIGHT", resourceCulture);
            }
        }
    }
}
