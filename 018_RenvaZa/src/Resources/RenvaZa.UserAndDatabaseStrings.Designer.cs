namespace Resources {
    public partial class RenvaZa {
        
        public static string GEN_UDF_YESNO_ITEMS {
            get {
                return ResourceManager.GetString("GEN_UDF_YESNO_ITEMS", resourceCulture);
            }
        }

        public static string GEN_UDFITEM_DEFAULT_INDICATOR {
            get {
                return ResourceManager.GetString("GEN_UDFITEM_DEFAULT_INDICATOR", resourceCulture);
            }
        }

        public static string GEN_UNLIMITED_LICENSE {
            get {
                return ResourceManager.GetString("GEN_UNLIMITED_LICENSE", resourceCulture);
            }
        }

        public static string GEN_USER_ACCESS_SETTING {
            get {
                return ResourceManager.GetString("GEN_USER_ACCESS_SETTING", resourceCulture);
            }
        }

        public static string GEN_USER_ADD_USER {
            get {
                return ResourceManager.GetString("GEN_USER_ADD_USER", resourceCulture);
            }
        }

        public static string GEN_USER_ADD_USER1 {
            get {
                return ResourceManager.GetString("GEN_USER_ADD_USER1", resourceCulture);
            }
        }

        public static string GEN_USER_ASSIGN_USER_TO_GRP {
            get {
                return ResourceManager.GetString("GEN_USER_ASSIGN_USER_TO_GRP", resourceCulture);
            }
        }

        public static string GEN_USER_AVAILABLE_GRP_TEAM {
            get {
                return ResourceManager.GetString("GEN_USER_AVAILABLE_GRP_TEAM", resourceCulture);
            }
        }

        public static string GEN_USER_BASIC_INFO {
            get {
                return ResourceManager.GetString("GEN_USER_BASIC_INFO", resourceCulture);
            }
        }

        public static string GEN_USER_CHANGE_PSWD {
            get {
                return ResourceManager.GetString("GEN_USER_CHANGE_PSWD", resourceCulture);
            }
        }

        public static string GEN_USER_CHANGE_PSWD1 {
            get {
                return ResourceManager.GetString("GEN_USER_CHANGE_PSWD1", resourceCulture);
            }
        }

        public static string GEN_USER_CONFIRM_PSWD {
            get {
                return ResourceManager.GetString("GEN_USER_CONFIRM_PSWD", resourceCulture);
            }
        }

        public static string GEN_USER_COPY_PROP {
            get {
                return ResourceManager.GetString("GEN_USER_COPY_PROP", resourceCulture);
            }
        }

        public static string GEN_USER_COPY_PROP_FROM {
            get {
                return ResourceManager.GetString("GEN_USER_COPY_PROP_FROM", resourceCulture);
            }
        }

        public static string GEN_USER_CP_PROP {
            get {
                return ResourceManager.GetString("GEN_USER_CP_PROP", resourceCulture);
            }
        }

        public static string GEN_USER_DEL_ERROR {
            get {
                return ResourceManager.GetString("GEN_USER_DEL_ERROR", resourceCulture);
            }
        }

        public static string GEN_USER_DEL_MSG {
            get {
                return ResourceManager.GetString("GEN_USER_DEL_MSG", resourceCulture);
            }
        }

        public static string GEN_USER_DEL_TEXT {
            get {
                return ResourceManager.GetString("GEN_USER_DEL_TEXT", resourceCulture);
            }
        }

        public static string GEN_USER_DEL_USER {
            get {
                return ResourceManager.GetString("GEN_USER_DEL_USER", resourceCulture);
            }
        }

        public static string GEN_USER_DISABLED {
            get {
                return ResourceManager.GetString("GEN_USER_DISABLED", resourceCulture);
            }
        }

        public static string GEN_USER_EDIT_PROP_SECURITY_GRP {
            get {
                return ResourceManager.GetString("GEN_USER_EDIT_PROP_SECURITY_GRP", resourceCulture);
            }
        }

        public static string GEN_USER_ENABLED {
            get {
                return ResourceManager.GetString("GEN_USER_ENABLED", resourceCulture);
            }
        }

        public static string GEN_USER_GMTOFFSET {
            get {
                return ResourceManager.GetString("GEN_USER_GMTOFFSET", resourceCulture);
            }
        }

        public static string GEN_USER_GRP_NAME_ID {
            get {
                return ResourceManager.GetString("GEN_USER_GRP_NAME_ID", resourceCulture);
            }
        }

        public static string GEN_USER_GRP_TEAM {
            get {
                return ResourceManager.GetString("GEN_USER_GRP_TEAM", resourceCulture);
            }
        }

        public static string GEN_USER_INTERNET_INFO {
            get {
                return ResourceManager.GetString("GEN_USER_INTERNET_INFO", resourceCulture);
            }
        }

        public static string GEN_USER_MEMBER_OF {
            get {
                return ResourceManager.GetString("GEN_USER_MEMBER_OF", resourceCulture);
            }
        }

        public static string GEN_USER_MODIFY_ACCESS_SETTING {
            get {
                return ResourceManager.GetString("GEN_USER_MODIFY_ACCESS_SETTING", resourceCulture);
            }
        }

        public static string GEN_USER_MODIFY_USER {
            get {
                return ResourceManager.GetString("GEN_USER_MODIFY_USER", resourceCulture);
            }
        }

        public static string GEN_USER_MODIFY_USER_ACCESS_SETTING {
            get {
                return ResourceManager.GetString("GEN_USER_MODIFY_USER_ACCESS_SETTING", resourceCulture);
            }
        }

        public static string GEN_USER_NEW_PSWD {
            get {
                return ResourceManager.GetString("GEN_USER_NEW_PSWD", resourceCulture);
            }
        }

        public static string GEN_USER_OLD_PSWD {
            get {
                return ResourceManager.GetString("GEN_USER_OLD_PSWD", resourceCulture);
            }
        }

        public static string GEN_USER_PREF {
            get {
                return ResourceManager.GetString("GEN_USER_PREF", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_ADDR_FORMAT {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_ADDR_FORMAT", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_ALL_USERS {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_ALL_USERS", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_CAMP {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_CAMP", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_COMP_TASK {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_COMP_TASK", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_COPY_NONE {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_COPY_NONE", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_CS {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_CS", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_DATE_FORMAT {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_DATE_FORMAT", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_DEFAULT_SETTING {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_DEFAULT_SETTING", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_DOC {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_DOC", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_EMAIL {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_EMAIL", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_ENV {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_ENV", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_INSERT {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_INSERT", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_LBL {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_LBL", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_LONG_FORMAT {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_LONG_FORMAT", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_MODIFIED_TASK {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_MODIFIED_TASK", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_NONE {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_NONE", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_OPP {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_OPP", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_OPTIONS {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_OPTIONS", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_PHONECALL {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_PHONECALL", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_SCHE_TASK {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_SCHE_TASK", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_SECTION_CAL {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_SECTION_CAL", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_SECTION_FORMAT {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_SECTION_FORMAT", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_SECTION_HEADER {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_SECTION_HEADER", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_SECTION_LOG {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_SECTION_LOG", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_SECTION_NOTIFICATION {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_SECTION_NOTIFICATION", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_SECTION_OVERVIEW {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_SECTION_OVERVIEW", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_SECTION_TRANSFER {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_SECTION_TRANSFER", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_SHORT_FORMAT {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_SHORT_FORMAT", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_TIMER {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_TIMER", resourceCulture);
            }
        }

        public static string GEN_USER_PREF_VIEW_RESULT_TBL {
            get {
                return ResourceManager.GetString("GEN_USER_PREF_VIEW_RESULT_TBL", resourceCulture);
            }
        }

        public static string GEN_USER_PROP_FOR {
            get {
                return ResourceManager.GetString("GEN_USER_PROP_FOR", resourceCulture);
            }
        }

        public static string GEN_USER_PSWD_RESET_EMAIL_CONTENT {
            get {
                return ResourceManager.GetString("GEN_USER_PSWD_RESET_EMAIL_CONTENT", resourceCulture);
            }
        }

        public static string GEN_USER_PSWD_RESET_EMAIL_SUBJECT {
            get {
                return ResourceManager.GetString("GEN_USER_PSWD_RESET_EMAIL_SUBJECT", resourceCulture);
            }
        }

        public static string GEN_USER_PSWD_STRENGTH1 {
            get {
                return ResourceManager.GetString("GEN_USER_PSWD_STRENGTH1", resourceCulture);
            }
        }

        public static string GEN_USER_PSWD_STRENGTH2 {
            get {
                return ResourceManager.GetString("GEN_USER_PSWD_STRENGTH2", resourceCulture);
            }
        }

        public static string GEN_USER_REPORTS_TO_NONE {
            get {
                return ResourceManager.GetString("GEN_USER_REPORTS_TO_NONE", resourceCulture);
            }
        }

        public static string GEN_USER_RESET_PSWD {
            get {
                return ResourceManager.GetString("GEN_USER_RESET_PSWD", resourceCulture);
            }
        }

        public static string GEN_USER_RESET_PSWD_NO {
            get {
                return ResourceManager.GetString("GEN_USER_RESET_PSWD_NO", resourceCulture);
            }
        }

        public static string GEN_USER_RESET_PSWD_YES {
            get {
                return ResourceManager.GetString("GEN_USER_RESET_PSWD_YES", resourceCulture);
            }
        }

        public static string GEN_USER_SAVE_SETTINGS {
            get {
                return ResourceManager.GetString("GEN_USER_SAVE_SETTINGS", resourceCulture);
            }
        }

        public static string GEN_USER_SEARCHALL {
            get {
                return ResourceManager.GetString("GEN_USER_SEARCHALL", resourceCulture);
            }
        }

        public static string GEN_USER_SEARCHFOR {
            get {
                return ResourceManager.GetString("GEN_USER_SEARCHFOR", resourceCulture);
            }
        }

        public static string GEN_USER_SECTION_TITLE {
            get {
                return ResourceManager.GetString("GEN_USER_SECTION_TITLE", resourceCulture);
            }
        }

        public static string GEN_USER_SEL_PROP_TO_COPY {
            get {
                return ResourceManager.GetString("GEN_USER_SEL_PROP_TO_COPY", resourceCulture);
            }
        }

        public static string GEN_USER_TEAM_MARKETING {
            get {
                return ResourceManager.GetString("GEN_USER_TEAM_MARKETING", resourceCulture);
            }
        }

        public static string GEN_USER_TEAM_SALES {
            get {
                return ResourceManager.GetString("GEN_USER_TEAM_SALES", resourceCulture);
            }
        }

        public static string GEN_USER_TEAM_SECURITY {
            get {
                return ResourceManager.GetString("GEN_USER_TEAM_SECURITY", resourceCulture);
            }
        }

        public static string GEN_USER_TIMEZONE {
            get {
                return ResourceManager.GetString("GEN_USER_TIMEZONE", resourceCulture);
            }
        }

        public static string GEN_USER_TRANSFER_CASE {
            get {
                return ResourceManager.GetString("GEN_USER_TRANSFER_CASE", resourceCulture);
            }
        }

        public static string GEN_USER_TRANSFER_CASE_TO_ANOTHER {
            get {
                return ResourceManager.GetString("GEN_USER_TRANSFER_CASE_TO_ANOTHER", resourceCulture);
            }
        }

        public static string GEN_USER_TRANSFER_NOTE {
            get {
                return ResourceManager.GetString("GEN_USER_TRANSFER_NOTE", resourceCulture);
            }
        }

        public static string GEN_USER_TRANSFER_NOTE_TO_ANOTHER {
            get {
                return ResourceManager.GetString("GEN_USER_TRANSFER_NOTE_TO_ANOTHER", resourceCulture);
            }
        }

        public static string GEN_USER_UDF {
            get {
                return ResourceManager.GetString("GEN_USER_UDF", resourceCulture);
            }
        }

        public static string GEN_USER_USERLIST {
            get {
                return ResourceManager.GetString("GEN_USER_USERLIST", resourceCulture);
            }
        }

        public static string GEN_USER_VIEW_ACCESS_SETTING {
            get {
                return ResourceManager.GetString("GEN_USER_VIEW_ACCESS_SETTING", resourceCulture);
            }
        }

        public static string GEN_USER_VIEW_WINDOWS_USER_ACOUNT {
            get {
                return ResourceManager.GetString("GEN_USER_VIEW_WINDOWS_USER_ACOUNT", resourceCulture);
            }
        }

        public static string GEN_USER_VIEW_WINDOWS_USER_ACOUNT_DEL_CONFIRM {
            get {
                return ResourceManager.GetString("GEN_USER_VIEW_WINDOWS_USER_ACOUNT_DEL_CONFIRM", resourceCulture);
            }
        }

        public static string GEN_USER_VIEW_WINDOWS_USER_ACOUNT_EDIT {
            get {
                return ResourceManager.GetString("GEN_USER_VIEW_WINDOWS_USER_ACOUNT_EDIT", resourceCulture);
            }
        }

        public static string GEN_USER_VIEW_WINDOWS_USER_ACOUNT_EDIT_LABEL {
            get {
                return ResourceManager.GetString("GEN_USER_VIEW_WINDOWS_USER_ACOUNT_EDIT_LABEL", resourceCulture);
            }
        }

        public static string GEN_USER_VIEW_WINDOWS_USER_ACOUNT_EDIT_NOTE {
            get {
                return ResourceManager.GetString("GEN_USER_VIEW_WINDOWS_USER_ACOUNT_EDIT_NOTE", resourceCulture);
            }
        }

        public static string GEN_WARNING_MESSAGE {
            get {
                return ResourceManager.GetString("GEN_WARNING_MESSAGE", resourceCulture);
            }
        }

        public static string GEN_WARNING_MESSAGE_POSSIBLE_VALUES {
            get {
                return ResourceManager.GetString("GEN_WARNING_MESSAGE_POSSIBLE_VALUES", resourceCulture);
            }
        }

        public static string GEN_WARNING_MESSAGE_SHOWING_INCORRECT {
            get {
                return ResourceManager.GetString("GEN_WARNING_MESSAGE_SHOWING_INCORRECT", resourceCulture);
            }
        }

        public static string GEN_WARNING_MESSAGE_SOME_VALUES {
            get {
                return ResourceManager.GetString("GEN_WARNING_MESSAGE_SOME_VALUES", resourceCulture);
            }
        }
        
        public static string LBL_Startup_LastScreen {
            get {
                return ResourceManager.GetString("LBL_Startup_LastScreen", resourceCulture);
            }
        }

        public static string MESSAGE_PURCHASE_URL_LABEL {
            get {
                return ResourceManager.GetString("MESSAGE_PURCHASE_URL_LABEL", resourceCulture);
            }
        }

        public static string MNU_PREF_DAILY {
            get {
                return ResourceManager.GetString("MNU_PREF_DAILY", resourceCulture);
            }
        }

        public static string MNU_PREF_MONTHLY {
            get {
                return ResourceManager.GetString("MNU_PREF_MONTHLY", resourceCulture);
            }
        }

        public static string MNU_PREF_WEEKLY {
            get {
                return ResourceManager.GetString("MNU_PREF_WEEKLY", resourceCulture);
            }
        }

        public static string MNU_PREF_WEEKLY_LIST {
            get {
                return ResourceManager.GetString("MNU_PREF_WEEKLY_LIST", resourceCulture);
            }
        }

        public static string MSG_CUSTOMIZATION_RESETCOMPLETE {
            get {
                return ResourceManager.GetString("MSG_CUSTOMIZATION_RESETCOMPLETE", resourceCulture);
            }
        }

        public static string MSG_DB_PASSWORD_EXPIRED_USE_WEB {
            get {
                return ResourceManager.GetString("MSG_DB_PASSWORD_EXPIRED_USE_WEB", resourceCulture);
            }
        }

        public static string MSG_DB_PASSWORD_SENSITIVITY_USE_WEB {
            get {
                return ResourceManager.GetString("MSG_DB_PASSWORD_SENSITIVITY_USE_WEB", resourceCulture);
            }
        }

        public static string MSG_DB_SECURITY_DISABLED {
            get {
                return ResourceManager.GetString("MSG_DB_SECURITY_DISABLED", resourceCulture);
            }
        }

        public static string MSG_DBM_AB_INCOMPATIABLE {
            get {
                return ResourceManager.GetString("MSG_DBM_AB_INCOMPATIABLE", resourceCulture);
            }
        }

        public static string MSG_DBM_AB_LOGIN_FAIL {
            get {
                return ResourceManager.GetString("MSG_DBM_AB_LOGIN_FAIL", resourceCulture);
            }
        }

        public static string MSG_DBM_AB_NOT_FOUND {
            get {
                return ResourceManager.GetString("MSG_DBM_AB_NOT_FOUND", resourceCulture);
            }
        }

        public static string MSG_DBM_AB_OLD {
            get {
                return ResourceManager.GetString("MSG_DBM_AB_OLD", resourceCulture);
            }
        }

        public static string MSG_DBM_AB_UPGRADED {
            get {
                return ResourceManager.GetString("MSG_DBM_AB_UPGRADED", resourceCulture);
            }
        }

        public static string MSG_DBM_ADMIN_LOGIN_FAIL {
            get {
                return ResourceManager.GetString("MSG_DBM_ADMIN_LOGIN_FAIL", resourceCulture);
            }
        }

        public static string MSG_DBM_CREATE_AB_FAIL {
            get {
                return ResourceManager.GetString("MSG_DBM_CREATE_AB_FAIL", resourceCulture);
            }
        }

        public static string MSG_DBM_CREATE_MAX_DB_FAIL {
            get {
                return ResourceManager.GetString("MSG_DBM_CREATE_MAX_DB_FAIL", resourceCulture);
            }
        }

        public static string MSG_DBM_DB_EXSITED {
            get {
                return ResourceManager.GetString("MSG_DBM_DB_EXSITED", resourceCulture);
            }
        }

        public static string MSG_DBM_DB_UNAVAILABLE {
            get {
                return ResourceManager.GetString("MSG_DBM_DB_UNAVAILABLE", resourceCulture);
            }
        }

        public static string MSG_DBM_EMPLOY_DB_FAIL {
            get {
                return ResourceManager.GetString("MSG_DBM_EMPLOY_DB_FAIL", resourceCulture);
            }
        }

        public static string MSG_DBM_ImportWithReset {
            get {
                return ResourceManager.GetString("MSG_DBM_ImportWithReset", resourceCulture);
            }
        }

        public static string MSG_DBM_InImporting {
            get {
                return ResourceManager.GetString("MSG_DBM_InImporting", resourceCulture);
            }
        }

        public static string MSG_DBM_INVALID_USERID {
            get {
                return ResourceManager.GetString("MSG_DBM_INVALID_USERID", resourceCulture);
            }
        }

        public static string MSG_DBM_InvalidAbName {
            get {
                return ResourceManager.GetString("MSG_DBM_InvalidAbName", resourceCulture);
            }
        }

        public static string MSG_DBM_InvalidDbName {
            get {
                return ResourceManager.GetString("MSG_DBM_InvalidDbName", resourceCulture);
            }
        }

        public static string MSG_DBM_LOGIN_FAIL {
            get {
                return ResourceManager.GetString("MSG_DBM_LOGIN_FAIL", resourceCulture);
            }
        }

        public static string MSG_DBM_LOGIN_FAIL_USER {
            get {
                return ResourceManager.GetString("MSG_DBM_LOGIN_FAIL_USER", resourceCulture);
            }
        }

        public static string MSG_DBM_NON_MAX_DB {
            get {
                return ResourceManager.GetString("MSG_DBM_NON_MAX_DB", resourceCulture);
            }
        }

        public static string MSG_DBM_NOT_ADMIN {
            get {
                return ResourceManager.GetString("MSG_DBM_NOT_ADMIN", resourceCulture);
            }
        }

        public static string MSG_DBM_PASSWORD_NOT_ENTERED {
            get {
                return ResourceManager.GetString("MSG_DBM_PASSWORD_NOT_ENTERED", resourceCulture);
            }
        }

        public static string MSG_DBM_REMOVE_DB_FAIL {
            get {
                return ResourceManager.GetString("MSG_DBM_REMOVE_DB_FAIL", resourceCulture);
            }
        }

        public static string MSG_DBM_ResetCustomization {
            get {
                return ResourceManager.GetString("MSG_DBM_ResetCustomization", resourceCulture);
            }
        }

        public static string MSG_DBM_SA_LOGIN {
            get {
                return ResourceManager.GetString("MSG_DBM_SA_LOGIN", resourceCulture);
            }
        }

        public static string MSG_DBM_SEL_AB_TO_LOGIN {
            get {
                return ResourceManager.GetString("MSG_DBM_SEL_AB_TO_LOGIN", resourceCulture);
            }
        }

        public static string MSG_DBM_SYS_DB {
            get {
                return ResourceManager.GetString("MSG_DBM_SYS_DB", resourceCulture);
            }
        }

        public static string MSG_DBMANAGEMENT_NO_MAPPING {
            get {
                return ResourceManager.GetString("MSG_DBMANAGEMENT_NO_MAPPING", resourceCulture);
            }
        }

        public static string MSG_DUPLICATE_KEYFIELD {
            get {
                return ResourceManager.GetString("MSG_DUPLICATE_KEYFIELD", resourceCulture);
            }
        }

        public static string MSG_IMPORT_FILE_INVALID {
            get {
                return ResourceManager.GetString("MSG_IMPORT_FILE_INVALID", resourceCulture);
            }
        }

        public static string MSG_IMPORT_FILENAME_MISSING {
            get {
                return ResourceManager.GetString("MSG_IMPORT_FILENAME_MISSING", resourceCulture);
            }
        }

        public static string MSG_INVALID_AB_NAME {
            get {
                return ResourceManager.GetString("MSG_INVALID_AB_NAME", resourceCulture);
            }
        }

        public static string MSG_INVALID_DB_NAME {
            get {
                return ResourceManager.GetString("MSG_INVALID_DB_NAME", resourceCulture);
            }
        }

        public static string MSG_INVALID_EMAIL {
            get {
                return ResourceManager.GetString("MSG_INVALID_EMAIL", resourceCulture);
            }
        }

        public static string MSG_INVALID_PSWD {
            get {
                return ResourceManager.GetString("MSG_INVALID_PSWD", resourceCulture);
            }
        }

        public static string MSG_INVALID_USERID {
            get {
                return ResourceManager.GetString("MSG_INVALID_USERID", resourceCulture);
            }
        }

        public static string MSG_KEYFIELD_GROUP_TITLE_EMPTY {
            get {
                return ResourceManager.GetString("MSG_KEYFIELD_GROUP_TITLE_EMPTY", resourceCulture);
            }
        }

        public static string MSG_LOCKED_OUT {
            get {
                return ResourceManager.GetString("MSG_LOCKED_OUT", resourceCulture);
            }
        }

        public static string MSG_LOGIN_ADDR_BOOK_INCOMPATIBLE {
            get {
                return ResourceManager.GetString("MSG_LOGIN_ADDR_BOOK_INCOMPATIBLE", resourceCulture);
            }
        }

        public static string MSG_LOGIN_ADDR_BOOK_MISSING {
            get {
                return ResourceManager.GetString("MSG_LOGIN_ADDR_BOOK_MISSING", resourceCulture);
            }
        }

        public static string MSG_LOGIN_ADDR_BOOK_OLD {
            get {
                return ResourceManager.GetString("MSG_LOGIN_ADDR_BOOK_OLD", resourceCulture);
            }
        }

        public static string MSG_LOGIN_ADDR_BOOK_UPGRADED {
            get {
                return ResourceManager.GetString("MSG_LOGIN_ADDR_BOOK_UPGRADED", resourceCulture);
            }
        }

        public static string MSG_LOGIN_CANT_GET_AB_MASTER {
            get {
                return ResourceManager.GetString("MSG_LOGIN_CANT_GET_AB_MASTER", resourceCulture);
            }
        }

        public static string MSG_LOGIN_DB_UNAVAILABLE {
            get {
                return ResourceManager.GetString("MSG_LOGIN_DB_UNAVAILABLE", resourceCulture);
            }
        }

        public static string MSG_LOGIN_SUCCESS {
            get {
                return ResourceManager.GetString("MSG_LOGIN_SUCCESS", resourceCulture);
            }
        }

        public static string MSG_MAX_APPTEMP_EMPTY {
            get {
                return ResourceManager.GetString("MSG_MAX_APPTEMP_EMPTY", resourceCulture);
            }
        }

        public static string MSG_MAX_DURATION_EMPTY {
            get {
                return ResourceManager.GetString("MSG_MAX_DURATION_EMPTY", resourceCulture);
            }
        }

        public static string MSG_MOB_ADD_TOOMANYUSERS {
            get {
                return ResourceManager.GetString("MSG_MOB_ADD_TOOMANYUSERS", resourceCulture);
            }
        }

        public static string MSG_MOB_BB_NOTE {
            get {
                return ResourceManager.GetString("MSG_MOB_BB_NOTE", resourceCulture);
            }
        }

        public static string MSG_MOB_INIT_CONFIRM {
            get {
                return ResourceManager.GetString("MSG_MOB_INIT_CONFIRM", resourceCulture);
            }
        }

        public static string MSG_MOB_INIT_NO_EMAIL {
            get {
                return ResourceManager.GetString("MSG_MOB_INIT_NO_EMAIL", resourceCulture);
            }
        }

        public static string MSG_MOB_INIT_NO_EMAIL_USER {
            get {
                return ResourceManager.GetString("MSG_MOB_INIT_NO_EMAIL_USER", resourceCulture);
            }
        }

        public static string MSG_MOB_INIT_NOUSERS {
            get {
                return ResourceManager.GetString("MSG_MOB_INIT_NOUSERS", resourceCulture);
            }
        }

        public static string MSG_MOB_USER_LICENSE {
            get {
                return ResourceManager.GetString("MSG_MOB_USER_LICENSE", resourceCulture);
            }
        }

        public static string MSG_MOB_USER_NOEMAIL {
            get {
                return ResourceManager.GetString("MSG_MOB_USER_NOEMAIL", resourceCulture);
            }
        }

        public static string MSG_MULTI_FIELD_FOUND {
            get {
                return ResourceManager.GetString("MSG_MULTI_FIELD_FOUND", resourceCulture);
            }
        }

        public static string MSG_PORTAL_UNAVAILABLE {
            get {
                return ResourceManager.GetString("MSG_PORTAL_UNAVAILABLE", resourceCulture);
            }
        }

        public static string MSG_PREF_ABDUP_DISABLE_FOLLOWING_DUPLISTS {
            get {
                return ResourceManager.GetString("MSG_PREF_ABDUP_DISABLE_FOLLOWING_DUPLISTS", resourceCulture);
            }
        }

        public static string MSG_PREF_ADD_USER_WITHOUT_EMAIL {
            get {
                return ResourceManager.GetString("MSG_PREF_ADD_USER_WITHOUT_EMAIL", resourceCulture);
            }
        }

        public static string MSG_PREF_ALARM_LEAD_TIME_RANGE {
            get {
                return ResourceManager.GetString("MSG_PREF_ALARM_LEAD_TIME_RANGE", resourceCulture);
            }
        }

        public static string MSG_PREF_CAMP_MONITORING_PORT_INVALID_RANGE {
            get {
                return ResourceManager.GetString("MSG_PREF_CAMP_MONITORING_PORT_INVALID_RANGE", resourceCulture);
            }
        }

        public static string MSG_PREF_CAMP_REASON_MAY_NOT_DEL {
            get {
                return ResourceManager.GetString("MSG_PREF_CAMP_REASON_MAY_NOT_DEL", resourceCulture);
            }
        }

        public static string MSG_PREF_DEL_CAMPAIGN_ITEM_CONFIRM {
            get {
                return ResourceManager.GetString("MSG_PREF_DEL_CAMPAIGN_ITEM_CONFIRM", resourceCulture);
            }
        }

        public static string MSG_PREF_DEL_STAGE_RATING_REASON_CONFIRM {
            get {
                return ResourceManager.GetString("MSG_PREF_DEL_STAGE_RATING_REASON_CONFIRM", resourceCulture);
            }
        }

        public static string MSG_PREF_EMPTY_VAL {
            get {
                return ResourceManager.GetString("MSG_PREF_EMPTY_VAL", resourceCulture);
            }
        }
    }
}
