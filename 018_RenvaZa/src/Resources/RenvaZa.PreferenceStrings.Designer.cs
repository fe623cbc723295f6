namespace Resources {
    public partial class RenvaZa {
        
        public static string GEN_PREF_EMAIL_AUSERV_BATCH_MODE {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_BATCH_MODE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_BATCH_SIZE {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_BATCH_SIZE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_CAM_STATIC_URL {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_CAM_STATIC_URL", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_CHARACTER_SET {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_CHARACTER_SET", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_CONFIRM_PASSWORD {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_CONFIRM_PASSWORD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_CYCLE_TIME {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_CYCLE_TIME", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_DAY {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_DAY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_FOOTER {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_FOOTER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_FROM {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_FROM", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_HEADER {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_HEADER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_HEADER_HOSTED {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_HEADER_HOSTED", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_HOUR {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_HOUR", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_MINUTE {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_MINUTE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_MONTH {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_MONTH", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_NUMERIC_VALUE_REQUIRED {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_NUMERIC_VALUE_REQUIRED", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_OVERRIDE {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_OVERRIDE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_OVERRIDE_HOSTED {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_OVERRIDE_HOSTED", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_PASSWORD {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_PASSWORD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_PSWD_MATCH_ERROR {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_PSWD_MATCH_ERROR", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_SERVICE_COMPUTER {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_SERVICE_COMPUTER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_SMTP_REQUIRES_AUTH {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_SMTP_REQUIRES_AUTH", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_SMTP_SERVER {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_SMTP_SERVER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_SMTP_SERVER_PORT {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_SMTP_SERVER_PORT", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_TLS {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_TLS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUSERV_WEEK {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUSERV_WEEK", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUTHENTICATION_REQUIRED {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUTHENTICATION_REQUIRED", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_AUTOSAVE_UNSENT {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_AUTOSAVE_UNSENT", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_COMPOSE_IN_HTML {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_COMPOSE_IN_HTML", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_DEL_EMAIL_FROM_SP {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_DEL_EMAIL_FROM_SP", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_DISP_WARNING {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_DISP_WARNING", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_ENCRYPTION_NONE {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_ENCRYPTION_NONE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_ENCRYPTION_SSL {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_ENCRYPTION_SSL", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_ENCRYPTION_TLS {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_ENCRYPTION_TLS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_IMAP_ENCRYPTION {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_IMAP_ENCRYPTION", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_IMAP_HEADER {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_IMAP_HEADER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_IMAP_SERVER {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_IMAP_SERVER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_IMAPSMTPCREDENTIALSTHESAME {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_IMAPSMTPCREDENTIALSTHESAME", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_INCLUDE_EMAIL_BODY {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_INCLUDE_EMAIL_BODY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_OPTIN_TYPES {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_OPTIN_TYPES", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_REQUIRED_FIELD {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_REQUIRED_FIELD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_RETYPE_MESSAGE {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_RETYPE_MESSAGE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_RUN_IN_PROGRESS {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_RUN_IN_PROGRESS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_RUN_TEST {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_RUN_TEST", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_SAVE_COPY_TO_DOC {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_SAVE_COPY_TO_DOC", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_SEND_FROM_DOC_TAB {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_SEND_FROM_DOC_TAB", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_SERVER {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_SERVER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_SERVER_DELETED_ITEMS_FOLDER {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_SERVER_DELETED_ITEMS_FOLDER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_SERVER_DELETED_ITEMS_FOLDER_DEFAULT {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_SERVER_DELETED_ITEMS_FOLDER_DEFAULT", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_SERVER_PORT {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_SERVER_PORT", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_SERVER_PORT_IMAP {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_SERVER_PORT_IMAP", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_SERVER_SENT_ITEMS_FOLDER {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_SERVER_SENT_ITEMS_FOLDER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_SERVER_SENT_ITEMS_FOLDER_DEFAULT {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_SERVER_SENT_ITEMS_FOLDER_DEFAULT", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_SHOW_UNREAD_BLUE {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_SHOW_UNREAD_BLUE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_SMTP_ENCRYPTION {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_SMTP_ENCRYPTION", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_SMTP_HEADER {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_SMTP_HEADER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_SMTP_SERVER {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_SMTP_SERVER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_TEST_BODY {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_TEST_BODY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_TEST_COMPLETED {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_TEST_COMPLETED", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_TEST_EMAIL {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_TEST_EMAIL", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_TEST_EMAIL_FROM {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_TEST_EMAIL_FROM", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_TEST_EMAIL_TO {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_TEST_EMAIL_TO", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_TEST_SMTP_HEADER {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_TEST_SMTP_HEADER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_TEST_SUBJECT {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_TEST_SUBJECT", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_TYPES {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_TYPES", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAIL_VALIDATEADDRESSESBEFORESENDING {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAIL_VALIDATEADDRESSESBEFORESENDING", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAILTYPE_CATEGORY {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAILTYPE_CATEGORY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAILTYPE_CATEGORY_EMAIL_NOT_REQUIRED {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAILTYPE_CATEGORY_EMAIL_NOT_REQUIRED", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAILTYPE_CATEGORY_EMAIL_REQUIRED {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAILTYPE_CATEGORY_EMAIL_REQUIRED", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAILTYPE_DEFAULT_LABEL {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAILTYPE_DEFAULT_LABEL", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAILTYPE_DEFAULT_STRING {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAILTYPE_DEFAULT_STRING", resourceCulture);
            }
        }
        
        public static string GEN_PREF_EMAILTYPE_DESCRIPTION {
            get {
                return ResourceManager.GetString("GEN_PREF_EMAILTYPE_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string GEN_PREF_ERROR_WHEN_SAVING {
            get {
                return ResourceManager.GetString("GEN_PREF_ERROR_WHEN_SAVING", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FIRST_WEEK_OF_YEAR {
            get {
                return ResourceManager.GetString("GEN_PREF_FIRST_WEEK_OF_YEAR", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FISCAL_YEAR_START_MONTH {
            get {
                return ResourceManager.GetString("GEN_PREF_FISCAL_YEAR_START_MONTH", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FLD_WITH_CUSTOMIZABLE_VAL {
            get {
                return ResourceManager.GetString("GEN_PREF_FLD_WITH_CUSTOMIZABLE_VAL", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_ADD_CATEGORY {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_ADD_CATEGORY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_DUPCHK {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_DUPCHK", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_DUPCHK_1ST_MATCH {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_DUPCHK_1ST_MATCH", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_DUPCHK_2ND_MATCH {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_DUPCHK_2ND_MATCH", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_DUPCHK_3RD_MATCH {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_DUPCHK_3RD_MATCH", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_DUPCHK_ALLOW_PARTIAL_MATCH {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_DUPCHK_ALLOW_PARTIAL_MATCH", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_DUPCHK_CHECKDUP {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_DUPCHK_CHECKDUP", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_DUPCHK_DUP_ENTERBY {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_DUPCHK_DUP_ENTERBY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_DUPCHK_DUPCHKLIST {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_DUPCHK_DUPCHKLIST", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_DUPCHK_FLD_TO_MATCH {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_DUPCHK_FLD_TO_MATCH", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_DUPCHK_TITLE {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_DUPCHK_TITLE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_LAST_CONTACT_TITLE {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_LAST_CONTACT_TITLE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_LASTCONTACT {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_LASTCONTACT", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_MODIFY_CATEGORY {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_MODIFY_CATEGORY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_TAB_CATEGORY {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_TAB_CATEGORY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_TAB_DUPCHK {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_TAB_DUPCHK", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AB_TAB_LAST_CONTACT {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AB_TAB_LAST_CONTACT", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_AUDITING {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_AUDITING", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_CAMP {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_CAMP", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_CAMP_ADD_COMP_REASON {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_CAMP_ADD_COMP_REASON", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_CAMP_FLD {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_CAMP_FLD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_CAMP_MONITOR {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_CAMP_MONITOR", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_CS_ADD_FLD {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_CS_ADD_FLD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_CS_FLD {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_CS_FLD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_CS_MODIFY_FLD {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_CS_MODIFY_FLD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_CS_MODIFY_OPTIONS {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_CS_MODIFY_OPTIONS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_CS_MONITOR {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_CS_MONITOR", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_CS_NOTIFICATION {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_CS_NOTIFICATION", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_CS_OPTIONS {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_CS_OPTIONS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_EMAIL_SERVER {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_EMAIL_SERVER", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_KEY_FLD {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_KEY_FLD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_KEY_FLD_ADD {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_KEY_FLD_ADD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_KEY_FLD_MODIFY {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_KEY_FLD_MODIFY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_LCATION_RES_MODIFY_ITEM {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_LCATION_RES_MODIFY_ITEM", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_LOCATION_RES {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_LOCATION_RES", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_LOCATION_RES_ADD_ITEM {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_LOCATION_RES_ADD_ITEM", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_MAN_FLD {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_MAN_FLD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_OPP {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_OPP", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_OPP_ADD_COMP_REASON {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_OPP_ADD_COMP_REASON", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_OPP_ADD_CONF_RATING {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_OPP_ADD_CONF_RATING", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_OPP_ADD_STAGE {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_OPP_ADD_STAGE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_OPP_FLD {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_OPP_FLD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_OPP_MONITOR {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_OPP_MONITOR", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_SECURITY_SETTINGS {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_SECURITY_SETTINGS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_SYS_ADD_ITEM {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_SYS_ADD_ITEM", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_SYS_FLD {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_SYS_FLD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_SYS_MODIFY_ITEM {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_SYS_MODIFY_ITEM", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FOR_USER_GROUP_OPTIONS {
            get {
                return ResourceManager.GetString("GEN_PREF_FOR_USER_GROUP_OPTIONS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FORMAT {
            get {
                return ResourceManager.GetString("GEN_PREF_FORMAT", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FRIDAY {
            get {
                return ResourceManager.GetString("GEN_PREF_FRIDAY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FROM {
            get {
                return ResourceManager.GetString("GEN_PREF_FROM", resourceCulture);
            }
        }
        
        public static string GEN_PREF_FULL_ACCESS {
            get {
                return ResourceManager.GetString("GEN_PREF_FULL_ACCESS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_HOURS {
            get {
                return ResourceManager.GetString("GEN_PREF_HOURS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_IGNORE_ALARM_NOTIFY {
            get {
                return ResourceManager.GetString("GEN_PREF_IGNORE_ALARM_NOTIFY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_IGNORE_CONFLICT_CHECKING {
            get {
                return ResourceManager.GetString("GEN_PREF_IGNORE_CONFLICT_CHECKING", resourceCulture);
            }
        }
        
        public static string GEN_PREF_ITEM {
            get {
                return ResourceManager.GetString("GEN_PREF_ITEM", resourceCulture);
            }
        }
        
        public static string GEN_PREF_KEYFIELDS {
            get {
                return ResourceManager.GetString("GEN_PREF_KEYFIELDS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_LAST_MODIFIED_BY {
            get {
                return ResourceManager.GetString("GEN_PREF_LAST_MODIFIED_BY", resourceCulture);
            }
        }
        
        public static string GEN_PREF_LEAD {
            get {
                return ResourceManager.GetString("GEN_PREF_LEAD", resourceCulture);
            }
        }
        
        public static string GEN_PREF_LIST_NAME {
            get {
                return ResourceManager.GetString("GEN_PREF_LIST_NAME", resourceCulture);
            }
        }
        
        public static string GEN_PREF_LOCATION_RESOURCE {
            get {
                return ResourceManager.GetString("GEN_PREF_LOCATION_RESOURCE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_LOCRES {
            get {
                return ResourceManager.GetString("GEN_PREF_LOCRES", resourceCulture);
            }
        }
        
        public static string GEN_PREF_LOGGING {
            get {
                return ResourceManager.GetString("GEN_PREF_LOGGING", resourceCulture);
            }
        }
        
        public static string GEN_PREF_LOGGING_BOTH {
            get {
                return ResourceManager.GetString("GEN_PREF_LOGGING_BOTH", resourceCulture);
            }
        }
        
        public static string GEN_PREF_LOGGING_JOURNAL {
            get {
                return ResourceManager.GetString("GEN_PREF_LOGGING_JOURNAL", resourceCulture);
            }
        }
        
        public static string GEN_PREF_LOGGING_NONE {
            get {
                return ResourceManager.GetString("GEN_PREF_LOGGING_NONE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_LOGGING_NOTES {
            get {
                return ResourceManager.GetString("GEN_PREF_LOGGING_NOTES", resourceCulture);
            }
        }
        
        public static string GEN_PREF_LOGGING_NOTES_PHONE {
            get {
                return ResourceManager.GetString("GEN_PREF_LOGGING_NOTES_PHONE", resourceCulture);
            }
        }
        
        public static string GEN_PREF_LOSS {
            get {
                return ResourceManager.GetString("GEN_PREF_LOSS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_MANFIELDS {
            get {
                return ResourceManager.GetString("GEN_PREF_MANFIELDS", resourceCulture);
            }
        }
        
        public static string GEN_PREF_MANFIELDS_OWNERNAME_ACA {
            get {
                return ResourceManager.GetString("GEN_PREF_MANFIELDS_OWNERNAME_ACA", resourceCulture);
            }
        }
        
        public static string GEN_PREF_MANFIELDS_OWNERNAME_CNT {
            get {
                return ResourceManager.GetString("GEN_PREF_MANFIELDS_OWNERNAME_CNT", resourceCulture);
            }
        }
        
        public static string GEN_PREF_MANFIELDS_OWNERNAME_CPY {
            get {
                return ResourceManager.GetString("GEN_PREF_MANFIELDS_OWNERNAME_CPY", resourceCulture);
            }
        }
    }
}
