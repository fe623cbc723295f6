namespace Resources {
    public partial class RenvaZa {

        public static string GEN_DIALOG_CLOSE {
            get {
                return ResourceManager.GetString("GEN_DIALOG_CLOSE", resourceCulture);
            }
        }

        public static string GEN_DIALOG_INSERT {
            get {
                return ResourceManager.GetString("GEN_DIALOG_INSERT", resourceCulture);
            }
        }

        public static string GEN_DIALOG_OK {
            get {
                return ResourceManager.GetString("GEN_DIALOG_OK", resourceCulture);
            }
        }

        public static string GEN_EMPTY_USERS_DEPARTMENT {
            get {
                return ResourceManager.GetString("GEN_EMPTY_USERS_DEPARTMENT", resourceCulture);
            }
        }

        public static string GEN_ENTER_GROUP_TITLE {
            get {
                return ResourceManager.GetString("GEN_ENTER_GROUP_TITLE", resourceCulture);
            }
        }

        public static string GEN_ERROR_NO_MAINTENANCE {
            get {
                return ResourceManager.GetString("GEN_ERROR_NO_MAINTENANCE", resourceCulture);
            }
        }

        public static string GEN_FULL_ACCESS {
            get {
                return ResourceManager.GetString("GEN_FULL_ACCESS", resourceCulture);
            }
        }

        public static string GEN_GROUP_DEL_MSG {
            get {
                return ResourceManager.GetString("GEN_GROUP_DEL_MSG", resourceCulture);
            }
        }

        public static string GEN_GRP_ID {
            get {
                return ResourceManager.GetString("GEN_GRP_ID", resourceCulture);
            }
        }

        public static string GEN_GRP_NAME {
            get {
                return ResourceManager.GetString("GEN_GRP_NAME", resourceCulture);
            }
        }

        public static string GEN_HELP_SOURCE_HOSTED {
            get {
                return ResourceManager.GetString("GEN_HELP_SOURCE_HOSTED", resourceCulture);
            }
        }

        public static string GEN_HELP_SOURCE_INSTRUCTION {
            get {
                return ResourceManager.GetString("GEN_HELP_SOURCE_INSTRUCTION", resourceCulture);
            }
        }

        public static string GEN_HELP_SOURCE_INSTRUCTION1 {
            get {
                return ResourceManager.GetString("GEN_HELP_SOURCE_INSTRUCTION1", resourceCulture);
            }
        }

        public static string GEN_HELP_SOURCE_LOCAL {
            get {
                return ResourceManager.GetString("GEN_HELP_SOURCE_LOCAL", resourceCulture);
            }
        }

        public static string GEN_HELP_SOURCE_PROMPT {
            get {
                return ResourceManager.GetString("GEN_HELP_SOURCE_PROMPT", resourceCulture);
            }
        }

        public static string GEN_HELP_SOURCE_TITLE {
            get {
                return ResourceManager.GetString("GEN_HELP_SOURCE_TITLE", resourceCulture);
            }
        }

        public static string GEN_ITEM_ALL {
            get {
                return ResourceManager.GetString("GEN_ITEM_ALL", resourceCulture);
            }
        }

        public static string GEN_ITEM_NAME_REQUIRED_FIELD {
            get {
                return ResourceManager.GetString("GEN_ITEM_NAME_REQUIRED_FIELD", resourceCulture);
            }
        }

        public static string GEN_KEYFIELD_SHOWKFFOR {
            get {
                return ResourceManager.GetString("GEN_KEYFIELD_SHOWKFFOR", resourceCulture);
            }
        }

        public static string GEN_KEYFIELD_UNIQUE_CLICKS {
            get {
                return ResourceManager.GetString("GEN_KEYFIELD_UNIQUE_CLICKS", resourceCulture);
            }
        }

        public static string GEN_KEYFIELD_UNIQUE_OPENED_EMAILS {
            get {
                return ResourceManager.GetString("GEN_KEYFIELD_UNIQUE_OPENED_EMAILS", resourceCulture);
            }
        }

        public static string GEN_KEYFIELD_VIEW_CHANGE {
            get {
                return ResourceManager.GetString("GEN_KEYFIELD_VIEW_CHANGE", resourceCulture);
            }
        }

        public static string GEN_LBL_LOCK_USER_ACCTS {
            get {
                return ResourceManager.GetString("GEN_LBL_LOCK_USER_ACCTS", resourceCulture);
            }
        }

        public static string GEN_LBL_LOCKOUT_DURATION {
            get {
                return ResourceManager.GetString("GEN_LBL_LOCKOUT_DURATION", resourceCulture);
            }
        }

        public static string GEN_LBL_NO_LOCKED_OUT {
            get {
                return ResourceManager.GetString("GEN_LBL_NO_LOCKED_OUT", resourceCulture);
            }
        }

        public static string GEN_LICENSE_STATUS_CONTINUE {
            get {
                return ResourceManager.GetString("GEN_LICENSE_STATUS_CONTINUE", resourceCulture);
            }
        }

        public static string GEN_LICENSE_STATUS_ERROR_DESCRIPTION {
            get {
                return ResourceManager.GetString("GEN_LICENSE_STATUS_ERROR_DESCRIPTION", resourceCulture);
            }
        }

        public static string GEN_LICENSE_STATUS_ERROR_HEADER {
            get {
                return ResourceManager.GetString("GEN_LICENSE_STATUS_ERROR_HEADER", resourceCulture);
            }
        }

        public static string GEN_LICENSE_STATUS_SUBTITLE {
            get {
                return ResourceManager.GetString("GEN_LICENSE_STATUS_SUBTITLE", resourceCulture);
            }
        }

        public static string GEN_LICENSE_STATUS_TITLE {
            get {
                return ResourceManager.GetString("GEN_LICENSE_STATUS_TITLE", resourceCulture);
            }
        }

        public static string GEN_LOADING_WAIT {
            get {
                return ResourceManager.GetString("GEN_LOADING_WAIT", resourceCulture);
            }
        }

        public static string GEN_LOGIN_CREDENTIAL {
            get {
                return ResourceManager.GetString("GEN_LOGIN_CREDENTIAL", resourceCulture);
            }
        }

        public static string GEN_LOGIN_REMEMBER_ME {
            get {
                return ResourceManager.GetString("GEN_LOGIN_REMEMBER_ME", resourceCulture);
            }
        }

        public static string GEN_LOGIN_SQL_AUTH {
            get {
                return ResourceManager.GetString("GEN_LOGIN_SQL_AUTH", resourceCulture);
            }
        }

        public static string GEN_LOGIN_WAIT {
            get {
                return ResourceManager.GetString("GEN_LOGIN_WAIT", resourceCulture);
            }
        }

        public static string GEN_LOGIN_WINDOW_AUTH {
            get {
                return ResourceManager.GetString("GEN_LOGIN_WINDOW_AUTH", resourceCulture);
            }
        }

        public static string GEN_MERGE_FLD_LIST_BASIC {
            get {
                return ResourceManager.GetString("GEN_MERGE_FLD_LIST_BASIC", resourceCulture);
            }
        }

        public static string GEN_MERGE_FLD_LIST_BASIC_CS {
            get {
                return ResourceManager.GetString("GEN_MERGE_FLD_LIST_BASIC_CS", resourceCulture);
            }
        }

        public static string GEN_MERGE_FLD_LIST_BASIC_OPP {
            get {
                return ResourceManager.GetString("GEN_MERGE_FLD_LIST_BASIC_OPP", resourceCulture);
            }
        }

        public static string GEN_MERGE_FLD_LIST_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("GEN_MERGE_FLD_LIST_DIALOG_TITLE", resourceCulture);
            }
        }

        public static string GEN_MERGE_FLD_LIST_OWNER_TYPE_UNKNOWN {
            get {
                return ResourceManager.GetString("GEN_MERGE_FLD_LIST_OWNER_TYPE_UNKNOWN", resourceCulture);
            }
        }

        public static string GEN_MERGE_FLD_LIST_UDF {
            get {
                return ResourceManager.GetString("GEN_MERGE_FLD_LIST_UDF", resourceCulture);
            }
        }

        public static string GEN_MERGE_FLD_LIST_UDF_CS {
            get {
                return ResourceManager.GetString("GEN_MERGE_FLD_LIST_UDF_CS", resourceCulture);
            }
        }

        public static string GEN_MERGE_FLD_LIST_UDF_OPP {
            get {
                return ResourceManager.GetString("GEN_MERGE_FLD_LIST_UDF_OPP", resourceCulture);
            }
        }

        public static string GEN_MOB_ADD {
            get {
                return ResourceManager.GetString("GEN_MOB_ADD", resourceCulture);
            }
        }

        public static string GEN_MOB_ADV_SETTINGS {
            get {
                return ResourceManager.GetString("GEN_MOB_ADV_SETTINGS", resourceCulture);
            }
        }

        public static string GEN_MOB_ADV_TITLE {
            get {
                return ResourceManager.GetString("GEN_MOB_ADV_TITLE", resourceCulture);
            }
        }

        public static string GEN_MOB_COL_DATE {
            get {
                return ResourceManager.GetString("GEN_MOB_COL_DATE", resourceCulture);
            }
        }

        public static string GEN_MOB_COL_NAME {
            get {
                return ResourceManager.GetString("GEN_MOB_COL_NAME", resourceCulture);
            }
        }

        public static string GEN_MOB_INIMOB_WDEPLOY {
            get {
                return ResourceManager.GetString("GEN_MOB_INIMOB_WDEPLOY", resourceCulture);
            }
        }

        public static string GEN_MOB_REMOVE {
            get {
                return ResourceManager.GetString("GEN_MOB_REMOVE", resourceCulture);
            }
        }

        public static string GEN_MOB_SELALL {
            get {
                return ResourceManager.GetString("GEN_MOB_SELALL", resourceCulture);
            }
        }

        public static string GEN_MOB_UNSELALL {
            get {
                return ResourceManager.GetString("GEN_MOB_UNSELALL", resourceCulture);
            }
        }

        public static string GEN_MOBILE_MAX_NUM_RENTRIES_RETURN {
            get {
                return ResourceManager.GetString("GEN_MOBILE_MAX_NUM_RENTRIES_RETURN", resourceCulture);
            }
        }

        public static string GEN_MOBILE_MODIFY_OPTION {
            get {
                return ResourceManager.GetString("GEN_MOBILE_MODIFY_OPTION", resourceCulture);
            }
        }

        public static string GEN_MODIFY_KEY_FIELD_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("GEN_MODIFY_KEY_FIELD_DIALOG_TITLE", resourceCulture);
            }
        }

        public static string GEN_MODIFY_SETTINGS {
            get {
                return ResourceManager.GetString("GEN_MODIFY_SETTINGS", resourceCulture);
            }
        }

        public static string GEN_MSG_CLICK_HERE {
            get {
                return ResourceManager.GetString("GEN_MSG_CLICK_HERE", resourceCulture);
            }
        }

        public static string GEN_PORTAL_ABOUT {
            get {
                return ResourceManager.GetString("GEN_PORTAL_ABOUT", resourceCulture);
            }
        }

        public static string GEN_PORTAL_ADMIN_GUIDE {
            get {
                return ResourceManager.GetString("GEN_PORTAL_ADMIN_GUIDE", resourceCulture);
            }
        }

        public static string GEN_PORTAL_CONTENT {
            get {
                return ResourceManager.GetString("GEN_PORTAL_CONTENT", resourceCulture);
            }
        }

        public static string GEN_PORTAL_CURR_USER {
            get {
                return ResourceManager.GetString("GEN_PORTAL_CURR_USER", resourceCulture);
            }
        }

        public static string GEN_PORTAL_DATE {
            get {
                return ResourceManager.GetString("GEN_PORTAL_DATE", resourceCulture);
            }
        }

        public static string GEN_PORTAL_HEADER {
            get {
                return ResourceManager.GetString("GEN_PORTAL_HEADER", resourceCulture);
            }
        }

        public static string GEN_PORTAL_LOG_IN_WITH {
            get {
                return ResourceManager.GetString("GEN_PORTAL_LOG_IN_WITH", resourceCulture);
            }
        }

        public static string GEN_PORTAL_NEW_EMPLOY_AB {
            get {
                return ResourceManager.GetString("GEN_PORTAL_NEW_EMPLOY_AB", resourceCulture);
            }
        }

        public static string GEN_PORTAL_ONLINE_CONTENT {
            get {
                return ResourceManager.GetString("GEN_PORTAL_ONLINE_CONTENT", resourceCulture);
            }
        }

        public static string GEN_PREF_AB {
            get {
                return ResourceManager.GetString("GEN_PREF_AB", resourceCulture);
            }
        }

        public static string GEN_PREF_AB_DOC_CATEGORY {
            get {
                return ResourceManager.GetString("GEN_PREF_AB_DOC_CATEGORY", resourceCulture);
            }
        }

        public static string GEN_PREF_AB_NOTE_CATEGORY {
            get {
                return ResourceManager.GetString("GEN_PREF_AB_NOTE_CATEGORY", resourceCulture);
            }
        }

        public static string GEN_PREF_AB_OPP {
            get {
                return ResourceManager.GetString("GEN_PREF_AB_OPP", resourceCulture);
            }
        }

        public static string GEN_PREF_AB_OPP_CAMP_CS {
            get {
                return ResourceManager.GetString("GEN_PREF_AB_OPP_CAMP_CS", resourceCulture);
            }
        }

        public static string GEN_PREF_ABADON {
            get {
                return ResourceManager.GetString("GEN_PREF_ABADON", resourceCulture);
            }
        }

        public static string GEN_PREF_ACCESS_TO_CAL {
            get {
                return ResourceManager.GetString("GEN_PREF_ACCESS_TO_CAL", resourceCulture);
            }
        }

        public static string GEN_PREF_ACCESS_TO_HOTLIST {
            get {
                return ResourceManager.GetString("GEN_PREF_ACCESS_TO_HOTLIST", resourceCulture);
            }
        }

        public static string GEN_PREF_ACTION {
            get {
                return ResourceManager.GetString("GEN_PREF_ACTION", resourceCulture);
            }
        }

        public static string GEN_PREF_ADD_ITEM {
            get {
                return ResourceManager.GetString("GEN_PREF_ADD_ITEM", resourceCulture);
            }
        }

        public static string GEN_PREF_ADD_KEY_FLD {
            get {
                return ResourceManager.GetString("GEN_PREF_ADD_KEY_FLD", resourceCulture);
            }
        }

        public static string GEN_PREF_ADD_MODIFY_MULTI_USER_APPT {
            get {
                return ResourceManager.GetString("GEN_PREF_ADD_MODIFY_MULTI_USER_APPT", resourceCulture);
            }
        }

        public static string GEN_PREF_ALARM_ON {
            get {
                return ResourceManager.GetString("GEN_PREF_ALARM_ON", resourceCulture);
            }
        }

        public static string GEN_PREF_ALL_USERS {
            get {
                return ResourceManager.GetString("GEN_PREF_ALL_USERS", resourceCulture);
            }
        }

        public static string GEN_PREF_ALW_MANDATORY {
            get {
                return ResourceManager.GetString("GEN_PREF_ALW_MANDATORY", resourceCulture);
            }
        }

        public static string GEN_PREF_ASSIGN_NUM {
            get {
                return ResourceManager.GetString("GEN_PREF_ASSIGN_NUM", resourceCulture);
            }
        }

        public static string GEN_PREF_ASSIGNED_FLD {
            get {
                return ResourceManager.GetString("GEN_PREF_ASSIGNED_FLD", resourceCulture);
            }
        }

        public static string GEN_PREF_ASSIGNED_FLD_PARAM {
            get {
                return ResourceManager.GetString("GEN_PREF_ASSIGNED_FLD_PARAM", resourceCulture);
            }
        }

        public static string GEN_PREF_ASSO_ITEM {
            get {
                return ResourceManager.GetString("GEN_PREF_ASSO_ITEM", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_ADDRESS_BOOK {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_ADDRESS_BOOK", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_AUDIT_SETTINGS {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_AUDIT_SETTINGS", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_AUDIT_SETTINGS_DESC {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_AUDIT_SETTINGS_DESC", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_BTN_DELETE {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_BTN_DELETE", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_BTN_EDIT {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_BTN_EDIT", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_BTN_VIEW_REPORT {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_BTN_VIEW_REPORT", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_CS_CASE {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_CS_CASE", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_DATE_RANGE {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_DATE_RANGE", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_DELETE_CONFIRMATION {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_DELETE_CONFIRMATION", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_DELETE_CONFIRMATION_DESC {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_DELETE_CONFIRMATION_DESC", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_DELETE_LOGS_OLDER {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_DELETE_LOGS_OLDER", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_DOCUMENTS {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_DOCUMENTS", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_EXPORT {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_EXPORT", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_FIELDS {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_FIELDS", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_FROM {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_FROM", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_LOG_TIME_ERROR {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_LOG_TIME_ERROR", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_MANAGE_AUDIT_LOG {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_MANAGE_AUDIT_LOG", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_MANAGE_AUDIT_LOG_DESC {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_MANAGE_AUDIT_LOG_DESC", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_NOTES {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_NOTES", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_OPPORTUNITIES {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_OPPORTUNITIES", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_OPTION_DAYS {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_OPTION_DAYS", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_OPTION_MONTHS {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_OPTION_MONTHS", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_OPTION_YEARS {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_OPTION_YEARS", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_PRINT {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_PRINT", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_REPORT_FOR {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_REPORT_FOR", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_SIZE_GB {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_SIZE_GB", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_SIZE_KB {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_SIZE_KB", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_SIZE_MB {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_SIZE_MB", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_SIZE_OF_LOG {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_SIZE_OF_LOG", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_TO {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_TO", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_USER {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_USER", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_VIEW_REPORT {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_VIEW_REPORT", resourceCulture);
            }
        }

        public static string GEN_PREF_AUDIT_VIEW_REPORT_DESC {
            get {
                return ResourceManager.GetString("GEN_PREF_AUDIT_VIEW_REPORT_DESC", resourceCulture);
            }
        }

        public static string GEN_PREF_AVAIL_ASSIGN {
            get {
                return ResourceManager.GetString("GEN_PREF_AVAIL_ASSIGN", resourceCulture);
            }
        }

        public static string GEN_PREF_AVAIL_ESCALATE {
            get {
                return ResourceManager.GetString("GEN_PREF_AVAIL_ESCALATE", resourceCulture);
            }
        }

        public static string GEN_PREF_AVAIL_KEY_FLD {
            get {
                return ResourceManager.GetString("GEN_PREF_AVAIL_KEY_FLD", resourceCulture);
            }
        }

        public static string GEN_PREF_AVAIL_RESOLVE {
            get {
                return ResourceManager.GetString("GEN_PREF_AVAIL_RESOLVE", resourceCulture);
            }
        }

        public static string GEN_PREF_AVAILABLE_USER {
            get {
                return ResourceManager.GetString("GEN_PREF_AVAILABLE_USER", resourceCulture);
            }
        }

        public static string GEN_PREF_BTN_MANDATORY {
            get {
                return ResourceManager.GetString("GEN_PREF_BTN_MANDATORY", resourceCulture);
            }
        }

        public static string GEN_PREF_BTN_MODIFY_OPS {
            get {
                return ResourceManager.GetString("GEN_PREF_BTN_MODIFY_OPS", resourceCulture);
            }
        }

        public static string GEN_PREF_BTN_OPTIONAL {
            get {
                return ResourceManager.GetString("GEN_PREF_BTN_OPTIONAL", resourceCulture);
            }
        }

        public static string GEN_PREF_CAL_CARRY_FORWARD {
            get {
                return ResourceManager.GetString("GEN_PREF_CAL_CARRY_FORWARD", resourceCulture);
            }
        }

        public static string GEN_PREF_CAL_INCABS {
            get {
                return ResourceManager.GetString("GEN_PREF_CAL_INCABS", resourceCulture);
            }
        }

        public static string GEN_PREF_CAL_SHOW_NON_WORK_DAYS {
            get {
                return ResourceManager.GetString("GEN_PREF_CAL_SHOW_NON_WORK_DAYS", resourceCulture);
            }
        }

        public static string GEN_PREF_CAL_SUPPRESS {
            get {
                return ResourceManager.GetString("GEN_PREF_CAL_SUPPRESS", resourceCulture);
            }
        }

        public static string GEN_PREF_CALHOTLIST {
            get {
                return ResourceManager.GetString("GEN_PREF_CALHOTLIST", resourceCulture);
            }
        }

        public static string GEN_PREF_CAMP_DOC_CATEGORY {
            get {
                return ResourceManager.GetString("GEN_PREF_CAMP_DOC_CATEGORY", resourceCulture);
            }
        }

        public static string GEN_PREF_CAMP_MONITORING_SETTINGS {
            get {
                return ResourceManager.GetString("GEN_PREF_CAMP_MONITORING_SETTINGS", resourceCulture);
            }
        }

        public static string GEN_PREF_CAMP_NOTE_CATEGORY {
            get {
                return ResourceManager.GetString("GEN_PREF_CAMP_NOTE_CATEGORY", resourceCulture);
            }
        }

        public static string GEN_PREF_CAMPS {
            get {
                return ResourceManager.GetString("GEN_PREF_CAMPS", resourceCulture);
            }
        }

        public static string GEN_PREF_CARRY_FORWARD_APP {
            get {
                return ResourceManager.GetString("GEN_PREF_CARRY_FORWARD_APP", resourceCulture);
            }
        }

        public static string GEN_PREF_CASES {
            get {
                return ResourceManager.GetString("GEN_PREF_CASES", resourceCulture);
            }
        }

        public static string GEN_PREF_CATEOGRIES {
            get {
                return ResourceManager.GetString("GEN_PREF_CATEOGRIES", resourceCulture);
            }
        }

        public static string GEN_PREF_CO_LIB_DOC_CATEGORY {
            get {
                return ResourceManager.GetString("GEN_PREF_CO_LIB_DOC_CATEGORY", resourceCulture);
            }
        }

        public static string GEN_PREF_COMP_REASON {
            get {
                return ResourceManager.GetString("GEN_PREF_COMP_REASON", resourceCulture);
            }
        }

        public static string GEN_PREF_COMPLETE {
            get {
                return ResourceManager.GetString("GEN_PREF_COMPLETE", resourceCulture);
            }
        }

        public static string GEN_PREF_COMPLETE_REASON {
            get {
                return ResourceManager.GetString("GEN_PREF_COMPLETE_REASON", resourceCulture);
            }
        }

        public static string GEN_PREF_CONF_RATING {
            get {
                return ResourceManager.GetString("GEN_PREF_CONF_RATING", resourceCulture);
            }
        }

        public static string GEN_PREF_CONFIRM_SYSTEM_OPTION_CHANGE {
            get {
                return ResourceManager.GetString("GEN_PREF_CONFIRM_SYSTEM_OPTION_CHANGE", resourceCulture);
            }
        }

        public static string GEN_PREF_COPY_EMAIL_SYS_BCC {
            get {
                return ResourceManager.GetString("GEN_PREF_COPY_EMAIL_SYS_BCC", resourceCulture);
            }
        }

        public static string GEN_PREF_CREATOR {
            get {
                return ResourceManager.GetString("GEN_PREF_CREATOR", resourceCulture);
            }
        }

        public static string GEN_PREF_CS_DOC_CATEGORY {
            get {
                return ResourceManager.GetString("GEN_PREF_CS_DOC_CATEGORY", resourceCulture);
            }
        }

        public static string GEN_PREF_CS_NOTE_CATEGORY {
            get {
                return ResourceManager.GetString("GEN_PREF_CS_NOTE_CATEGORY", resourceCulture);
            }
        }

        public static string GEN_PREF_CS_NOTI_DEF_TEMP_NAME {
            get {
                return ResourceManager.GetString("GEN_PREF_CS_NOTI_DEF_TEMP_NAME", resourceCulture);
            }
        }

        public static string GEN_PREF_DAYS {
            get {
                return ResourceManager.GetString("GEN_PREF_DAYS", resourceCulture);
            }
        }

        public static string GEN_PREF_DEFAULT_CASE_RESPONSE_TIME {
            get {
                return ResourceManager.GetString("GEN_PREF_DEFAULT_CASE_RESPONSE_TIME", resourceCulture);
            }
        }

        public static string GEN_PREF_DEFAULT_CASE_STATUS {
            get {
                return ResourceManager.GetString("GEN_PREF_DEFAULT_CASE_STATUS", resourceCulture);
            }
        }

        public static string GEN_PREF_DEFAULT_VAL {
            get {
                return ResourceManager.GetString("GEN_PREF_DEFAULT_VAL", resourceCulture);
            }
        }

        public static string GEN_PREF_DEL_ITEM_CONFIRM {
            get {
                return ResourceManager.GetString("GEN_PREF_DEL_ITEM_CONFIRM", resourceCulture);
            }
        }

        public static string GEN_PREF_DEL_KEYFIELDS_CONFIRM {
            get {
                return ResourceManager.GetString("GEN_PREF_DEL_KEYFIELDS_CONFIRM", resourceCulture);
            }
        }

        public static string GEN_PREF_DEL_NO_ITEM_SEL {
            get {
                return ResourceManager.GetString("GEN_PREF_DEL_NO_ITEM_SEL", resourceCulture);
            }
        }

        public static string GEN_PREF_DEL_SEL_ITEMS {
            get {
                return ResourceManager.GetString("GEN_PREF_DEL_SEL_ITEMS", resourceCulture);
            }
        }

        public static string GEN_PREF_DESCRIPTION {
            get {
                return ResourceManager.GetString("GEN_PREF_DESCRIPTION", resourceCulture);
            }
        }

        public static string GEN_PREF_DESEL_ALL {
            get {
                return ResourceManager.GetString("GEN_PREF_DESEL_ALL", resourceCulture);
            }
        }

        public static string GEN_PREF_DETAILS {
            get {
                return ResourceManager.GetString("GEN_PREF_DETAILS", resourceCulture);
            }
        }

        public static string GEN_PREF_DONOT_SOLICIT {
            get {
                return ResourceManager.GetString("GEN_PREF_DONOT_SOLICIT", resourceCulture);
            }
        }

        public static string GEN_PREF_DONT_DISPLAY_HOLIDAY {
            get {
                return ResourceManager.GetString("GEN_PREF_DONT_DISPLAY_HOLIDAY", resourceCulture);
            }
        }

        public static string GEN_PREF_EMAIL {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL", resourceCulture);
            }
        }

        public static string GEN_PREF_EMAIL_APPT_NOTIFICATION {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_APPT_NOTIFICATION", resourceCulture);
            }
        }

        public static string GEN_PREF_EMAIL_AUSERV_ACCOUNT_NAME {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_ACCOUNT_NAME", resourceCulture);
            }
        }

        public static string GEN_PREF_EMAIL_AUSERV_ALL_HEADER {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_ALL_HEADER", resourceCulture);
            }
        }
    }
}
