namespace Resources {
    public partial class RenvaZa {
        
        public static string MSG_PREF_KEY_FLD_LIST_NAME_EXISTS {
            get {
                return ResourceManager.GetString("MSG_PREF_KEY_FLD_LIST_NAME_EXISTS", resourceCulture);
            }
        }
        
        public static string MSG_PREF_NAME_CREATE_DUPLICATE {
            get {
                return ResourceManager.GetString("MSG_PREF_NAME_CREATE_DUPLICATE", resourceCulture);
            }
        }
        
        public static string MSG_PREF_NAME_EXISTS {
            get {
                return ResourceManager.GetString("MSG_PREF_NAME_EXISTS", resourceCulture);
            }
        }
        
        public static string MSG_PREF_NAME_REQUIRED {
            get {
                return ResourceManager.GetString("MSG_PREF_NAME_REQUIRED", resourceCulture);
            }
        }
        
        public static string MSG_PREF_NOT_ALLOW_ASSIGN_CHANGE {
            get {
                return ResourceManager.GetString("MSG_PREF_NOT_ALLOW_ASSIGN_CHANGE", resourceCulture);
            }
        }
        
        public static string MSG_PREF_NOT_ALLOW_STATUS_CHANGE {
            get {
                return ResourceManager.GetString("MSG_PREF_NOT_ALLOW_STATUS_CHANGE", resourceCulture);
            }
        }
        
        public static string MSG_PREF_NOTI_RULE_INFO {
            get {
                return ResourceManager.GetString("MSG_PREF_NOTI_RULE_INFO", resourceCulture);
            }
        }
        
        public static string MSG_PREF_REASON_MAY_NOT_DEL {
            get {
                return ResourceManager.GetString("MSG_PREF_REASON_MAY_NOT_DEL", resourceCulture);
            }
        }
        
        public static string MSG_PREF_STAGE_MAY_NOT_DEL {
            get {
                return ResourceManager.GetString("MSG_PREF_STAGE_MAY_NOT_DEL", resourceCulture);
            }
        }
        
        public static string MSG_PREF_SYSOP_SYSTEM_CHANGE_FISCAL_YEAR {
            get {
                return ResourceManager.GetString("MSG_PREF_SYSOP_SYSTEM_CHANGE_FISCAL_YEAR", resourceCulture);
            }
        }
        
        public static string MSG_PREF_SYSOP_SYSTEM_ENABLE_MULTICURRENCY {
            get {
                return ResourceManager.GetString("MSG_PREF_SYSOP_SYSTEM_ENABLE_MULTICURRENCY", resourceCulture);
            }
        }
        
        public static string MSG_PREF_SYSOP_SYSTEM_UPDATE_CORP_CURRENCY {
            get {
                return ResourceManager.GetString("MSG_PREF_SYSOP_SYSTEM_UPDATE_CORP_CURRENCY", resourceCulture);
            }
        }
        
        public static string MSG_PREF_SYSOP_VOIP_OPTION_INCOMPLETE {
            get {
                return ResourceManager.GetString("MSG_PREF_SYSOP_VOIP_OPTION_INCOMPLETE", resourceCulture);
            }
        }
        
        public static string MSG_PREF_UDF_DEL_CONFIRM {
            get {
                return ResourceManager.GetString("MSG_PREF_UDF_DEL_CONFIRM", resourceCulture);
            }
        }
        
        public static string MSG_PSWD_NOT_COMPLEX {
            get {
                return ResourceManager.GetString("MSG_PSWD_NOT_COMPLEX", resourceCulture);
            }
        }
        
        public static string MSG_REQUEST_FIELDS {
            get {
                return ResourceManager.GetString("MSG_REQUEST_FIELDS", resourceCulture);
            }
        }
        
        public static string MSG_SAAS_WARNING_PURCHASE_EXPIRED {
            get {
                return ResourceManager.GetString("MSG_SAAS_WARNING_PURCHASE_EXPIRED", resourceCulture);
            }
        }
        
        public static string MSG_SAVING_WAIT {
            get {
                return ResourceManager.GetString("MSG_SAVING_WAIT", resourceCulture);
            }
        }
        
        public static string MSG_SECTION_DESCRIP_DBM {
            get {
                return ResourceManager.GetString("MSG_SECTION_DESCRIP_DBM", resourceCulture);
            }
        }
        
        public static string MSG_SECTION_DESCRIP_MOBILE {
            get {
                return ResourceManager.GetString("MSG_SECTION_DESCRIP_MOBILE", resourceCulture);
            }
        }
        
        public static string MSG_SECTION_DESCRIP_PREF {
            get {
                return ResourceManager.GetString("MSG_SECTION_DESCRIP_PREF", resourceCulture);
            }
        }
        
        public static string MSG_SECTION_DESCRIP_PREF_TEAM {
            get {
                return ResourceManager.GetString("MSG_SECTION_DESCRIP_PREF_TEAM", resourceCulture);
            }
        }
        
        public static string MSG_SECTION_DESCRIP_SECGRP {
            get {
                return ResourceManager.GetString("MSG_SECTION_DESCRIP_SECGRP", resourceCulture);
            }
        }
        
        public static string MSG_SECTION_DESCRIP_TEAM {
            get {
                return ResourceManager.GetString("MSG_SECTION_DESCRIP_TEAM", resourceCulture);
            }
        }
        
        public static string MSG_SECTION_DESCRIP_UDF {
            get {
                return ResourceManager.GetString("MSG_SECTION_DESCRIP_UDF", resourceCulture);
            }
        }
        
        public static string MSG_SECTION_DESCRIP_USER {
            get {
                return ResourceManager.GetString("MSG_SECTION_DESCRIP_USER", resourceCulture);
            }
        }
        
        public static string MSG_SECUREGROUP_DUPLICATE_ID {
            get {
                return ResourceManager.GetString("MSG_SECUREGROUP_DUPLICATE_ID", resourceCulture);
            }
        }
        
        public static string MSG_SECUREGROUP_DUPLICATE_NAME {
            get {
                return ResourceManager.GetString("MSG_SECUREGROUP_DUPLICATE_NAME", resourceCulture);
            }
        }
        
        public static string MSG_SECUREGROUP_INVALID_ID {
            get {
                return ResourceManager.GetString("MSG_SECUREGROUP_INVALID_ID", resourceCulture);
            }
        }
        
        public static string MSG_SECUREGROUP_REQUIRED_ID {
            get {
                return ResourceManager.GetString("MSG_SECUREGROUP_REQUIRED_ID", resourceCulture);
            }
        }
        
        public static string MSG_SECUREGROUP_REQUIRED_NAME {
            get {
                return ResourceManager.GetString("MSG_SECUREGROUP_REQUIRED_NAME", resourceCulture);
            }
        }
        
        public static string MSG_SECURITY_WIN_AUTH {
            get {
                return ResourceManager.GetString("MSG_SECURITY_WIN_AUTH", resourceCulture);
            }
        }
        
        public static string MSG_SG_ADDUSER_PRIVATECONFLICT {
            get {
                return ResourceManager.GetString("MSG_SG_ADDUSER_PRIVATECONFLICT", resourceCulture);
            }
        }
        
        public static string MSG_SG_ADDUSER_PUBLICCONFLICT {
            get {
                return ResourceManager.GetString("MSG_SG_ADDUSER_PUBLICCONFLICT", resourceCulture);
            }
        }
        
        public static string MSG_SG_ALLOWPRIVATE_OFF {
            get {
                return ResourceManager.GetString("MSG_SG_ALLOWPRIVATE_OFF", resourceCulture);
            }
        }
        
        public static string MSG_SG_ALLOWPUBLIC_OFF {
            get {
                return ResourceManager.GetString("MSG_SG_ALLOWPUBLIC_OFF", resourceCulture);
            }
        }
        
        public static string MSG_SYSOPTION_ADD_CURRENCYFLD {
            get {
                return ResourceManager.GetString("MSG_SYSOPTION_ADD_CURRENCYFLD", resourceCulture);
            }
        }
        
        public static string MSG_TEAM_DUPLICATE_NAME {
            get {
                return ResourceManager.GetString("MSG_TEAM_DUPLICATE_NAME", resourceCulture);
            }
        }
        
        public static string MSG_UDF_DEL_ALL_CONFIRMATION {
            get {
                return ResourceManager.GetString("MSG_UDF_DEL_ALL_CONFIRMATION", resourceCulture);
            }
        }
        
        public static string MSG_UDF_DEL_CONFIRM {
            get {
                return ResourceManager.GetString("MSG_UDF_DEL_CONFIRM", resourceCulture);
            }
        }
        
        public static string MSG_UDF_DEL_CONFIRMATION {
            get {
                return ResourceManager.GetString("MSG_UDF_DEL_CONFIRMATION", resourceCulture);
            }
        }
        
        public static string MSG_UDF_DEL_NO_RIGHTS {
            get {
                return ResourceManager.GetString("MSG_UDF_DEL_NO_RIGHTS", resourceCulture);
            }
        }
        
        public static string MSG_UDF_DEL_SYSTEM_FIELD {
            get {
                return ResourceManager.GetString("MSG_UDF_DEL_SYSTEM_FIELD", resourceCulture);
            }
        }
        
        public static string MSG_UDF_DEL_UNABLE {
            get {
                return ResourceManager.GetString("MSG_UDF_DEL_UNABLE", resourceCulture);
            }
        }
        
        public static string MSG_UDF_FOLDERLEVEL_OVERLIMIT {
            get {
                return ResourceManager.GetString("MSG_UDF_FOLDERLEVEL_OVERLIMIT", resourceCulture);
            }
        }
        
        public static string MSG_UDF_IN_FORMULA_DEL_CONFIRMATION {
            get {
                return ResourceManager.GetString("MSG_UDF_IN_FORMULA_DEL_CONFIRMATION", resourceCulture);
            }
        }
        
        public static string MSG_UDF_ITEM_DEL_CONFIRMATION {
            get {
                return ResourceManager.GetString("MSG_UDF_ITEM_DEL_CONFIRMATION", resourceCulture);
            }
        }
        
        public static string MSG_UDF_ITEM_RESET_ORDER_CONFIRMATION {
            get {
                return ResourceManager.GetString("MSG_UDF_ITEM_RESET_ORDER_CONFIRMATION", resourceCulture);
            }
        }
        
        public static string MSG_UDF_MANDATORY_CONDITION_BLANK {
            get {
                return ResourceManager.GetString("MSG_UDF_MANDATORY_CONDITION_BLANK", resourceCulture);
            }
        }
        
        public static string MSG_UDF_NAME_CONTAINS_INVALID_CHAR {
            get {
                return ResourceManager.GetString("MSG_UDF_NAME_CONTAINS_INVALID_CHAR", resourceCulture);
            }
        }
        
        public static string MSG_UDF_NAME_EXSITS {
            get {
                return ResourceManager.GetString("MSG_UDF_NAME_EXSITS", resourceCulture);
            }
        }
        
        public static string MSG_UDF_NAME_REQUIRED {
            get {
                return ResourceManager.GetString("MSG_UDF_NAME_REQUIRED", resourceCulture);
            }
        }
        
        public static string MSG_UDF_RESET_CONFIRM {
            get {
                return ResourceManager.GetString("MSG_UDF_RESET_CONFIRM", resourceCulture);
            }
        }
        
        public static string MSG_UDF_SELECT_TYPE {
            get {
                return ResourceManager.GetString("MSG_UDF_SELECT_TYPE", resourceCulture);
            }
        }
        
        public static string MSG_UDF_TABLE_ITEM_NAME_EXSITS {
            get {
                return ResourceManager.GetString("MSG_UDF_TABLE_ITEM_NAME_EXSITS", resourceCulture);
            }
        }
        
        public static string MSG_UDF_TOO_LONG {
            get {
                return ResourceManager.GetString("MSG_UDF_TOO_LONG", resourceCulture);
            }
        }
        
        public static string MSG_UDF_VALID_LENGTH {
            get {
                return ResourceManager.GetString("MSG_UDF_VALID_LENGTH", resourceCulture);
            }
        }
        
        public static string MSG_USER_ADDGRP_BOTHCONFLICT {
            get {
                return ResourceManager.GetString("MSG_USER_ADDGRP_BOTHCONFLICT", resourceCulture);
            }
        }
        
        public static string MSG_USER_ADDGRP_PRIVATECONFLICT {
            get {
                return ResourceManager.GetString("MSG_USER_ADDGRP_PRIVATECONFLICT", resourceCulture);
            }
        }
        
        public static string MSG_USER_ADDGRP_PUBLICCONFLICT {
            get {
                return ResourceManager.GetString("MSG_USER_ADDGRP_PUBLICCONFLICT", resourceCulture);
            }
        }
        
        public static string MSG_USER_ALLOWPRIVATE_OFFCONFLICT {
            get {
                return ResourceManager.GetString("MSG_USER_ALLOWPRIVATE_OFFCONFLICT", resourceCulture);
            }
        }
        
        public static string MSG_USER_ALLOWPUBLIC_OFFCONFLICT {
            get {
                return ResourceManager.GetString("MSG_USER_ALLOWPUBLIC_OFFCONFLICT", resourceCulture);
            }
        }
        
        public static string MSG_USER_CHANGE_EMAIL_FINISH {
            get {
                return ResourceManager.GetString("MSG_USER_CHANGE_EMAIL_FINISH", resourceCulture);
            }
        }
        
        public static string MSG_USER_CHANGE_EMAIL_SUBJECT {
            get {
                return ResourceManager.GetString("MSG_USER_CHANGE_EMAIL_SUBJECT", resourceCulture);
            }
        }
        
        public static string MSG_USER_DUPLICATED_EMAIL {
            get {
                return ResourceManager.GetString("MSG_USER_DUPLICATED_EMAIL", resourceCulture);
            }
        }
        
        public static string MSG_USER_EMPTY_EMAIL_ADDRESS {
            get {
                return ResourceManager.GetString("MSG_USER_EMPTY_EMAIL_ADDRESS", resourceCulture);
            }
        }
        
        public static string MSG_USER_EMPTY_LAST_NAME {
            get {
                return ResourceManager.GetString("MSG_USER_EMPTY_LAST_NAME", resourceCulture);
            }
        }
        
        public static string MSG_USER_EMPTY_USER_ID {
            get {
                return ResourceManager.GetString("MSG_USER_EMPTY_USER_ID", resourceCulture);
            }
        }
        
        public static string MSG_USER_EXISIT {
            get {
                return ResourceManager.GetString("MSG_USER_EXISIT", resourceCulture);
            }
        }
        
        public static string MSG_USER_NEW_EMAIL_ACTIVATION_CONTENT {
            get {
                return ResourceManager.GetString("MSG_USER_NEW_EMAIL_ACTIVATION_CONTENT", resourceCulture);
            }
        }
        
        public static string MSG_USER_NEW_EMAIL_CONTENT {
            get {
                return ResourceManager.GetString("MSG_USER_NEW_EMAIL_CONTENT", resourceCulture);
            }
        }
        
        public static string MSG_USER_NEW_USER_EMAIL_INVALID {
            get {
                return ResourceManager.GetString("MSG_USER_NEW_USER_EMAIL_INVALID", resourceCulture);
            }
        }
        
        public static string MSG_USER_NEW_USER_EMAIL_SENT {
            get {
                return ResourceManager.GetString("MSG_USER_NEW_USER_EMAIL_SENT", resourceCulture);
            }
        }
        
        public static string MSG_USER_NEW_USER_EMAIL_SUBJECT {
            get {
                return ResourceManager.GetString("MSG_USER_NEW_USER_EMAIL_SUBJECT", resourceCulture);
            }
        }
        
        public static string MSG_USER_NEW_USER_PASSWORD {
            get {
                return ResourceManager.GetString("MSG_USER_NEW_USER_PASSWORD", resourceCulture);
            }
        }
        
        public static string MSG_USER_NEW_USER_WINDOWS {
            get {
                return ResourceManager.GetString("MSG_USER_NEW_USER_WINDOWS", resourceCulture);
            }
        }
        
        public static string MSG_USER_PASSWORD_ERROR {
            get {
                return ResourceManager.GetString("MSG_USER_PASSWORD_ERROR", resourceCulture);
            }
        }
        
        public static string MSG_USER_PREVIOUS_EMAIL_CONTENT {
            get {
                return ResourceManager.GetString("MSG_USER_PREVIOUS_EMAIL_CONTENT", resourceCulture);
            }
        }
        
        public static string MSG_USER_SearchText_Validation {
            get {
                return ResourceManager.GetString("MSG_USER_SearchText_Validation", resourceCulture);
            }
        }
        
        public static string MSG_USER_TooManyEnabledUsers {
            get {
                return ResourceManager.GetString("MSG_USER_TooManyEnabledUsers", resourceCulture);
            }
        }
        
        public static string MSG_USER_TooManyEnabledUsers_1 {
            get {
                return ResourceManager.GetString("MSG_USER_TooManyEnabledUsers_1", resourceCulture);
            }
        }
        
        public static string MSG_USER_TooManyEnabledUsersCombined {
            get {
                return ResourceManager.GetString("MSG_USER_TooManyEnabledUsersCombined", resourceCulture);
            }
        }
        
        public static string MSG_USER_TooManyEnabledUsersCombinedNoMobile {
            get {
                return ResourceManager.GetString("MSG_USER_TooManyEnabledUsersCombinedNoMobile", resourceCulture);
            }
        }
        
        public static string MSG_USERID_INVALID_CHARACTERS {
            get {
                return ResourceManager.GetString("MSG_USERID_INVALID_CHARACTERS", resourceCulture);
            }
        }
        
        public static string WARNING_TRIAL_DAYS_LEFT {
            get {
                return ResourceManager.GetString("WARNING_TRIAL_DAYS_LEFT", resourceCulture);
            }
        }
        
        public static string WARNING_TRIAL_EXPIRED {
            get {
                return ResourceManager.GetString("WARNING_TRIAL_EXPIRED", resourceCulture);
            }
        }
    }
}
