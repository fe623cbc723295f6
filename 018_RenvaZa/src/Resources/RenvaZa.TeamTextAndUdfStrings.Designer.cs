namespace Resources {
    public partial class RenvaZa {
        
        public static string GEN_TAB_GENERAL {
            get {
                return ResourceManager.GetString("GEN_TAB_GENERAL", resourceCulture);
            }
        }

        public static string GEN_TAB_GENERAL_INF {
            get {
                return ResourceManager.GetString("GEN_TAB_GENERAL_INF", resourceCulture);
            }
        }
        
        public static string GEN_TAB_GRPTEAM {
            get {
                return ResourceManager.GetString("GEN_TAB_GRPTEAM", resourceCulture);
            }
        }
        
        public static string GEN_TAB_UDF {
            get {
                return ResourceManager.GetString("GEN_TAB_UDF", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_AVAILABLE_USERS {
            get {
                return ResourceManager.GetString("GEN_TEAM_AVAILABLE_USERS", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_AvailableUsers {
            get {
                return ResourceManager.GetString("GEN_TEAM_AvailableUsers", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_DEL_MSG {
            get {
                return ResourceManager.GetString("GEN_TEAM_DEL_MSG", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_DETAILS_MEMBER_RIGHT_AUDIT {
            get {
                return ResourceManager.GetString("GEN_TEAM_DETAILS_MEMBER_RIGHT_AUDIT", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_DETAILS_MEMBER_RIGHT_EDIT {
            get {
                return ResourceManager.GetString("GEN_TEAM_DETAILS_MEMBER_RIGHT_EDIT", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_DETAILS_MEMBER_RIGHT_STANDARD {
            get {
                return ResourceManager.GetString("GEN_TEAM_DETAILS_MEMBER_RIGHT_STANDARD", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_DETAILS_MEMBER_ROLE_LEADER {
            get {
                return ResourceManager.GetString("GEN_TEAM_DETAILS_MEMBER_ROLE_LEADER", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_DETAILS_MEMBER_ROLE_MEMBER {
            get {
                return ResourceManager.GetString("GEN_TEAM_DETAILS_MEMBER_ROLE_MEMBER", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_General {
            get {
                return ResourceManager.GetString("GEN_TEAM_General", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_MEMBER {
            get {
                return ResourceManager.GetString("GEN_TEAM_MEMBER", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_Members {
            get {
                return ResourceManager.GetString("GEN_TEAM_Members", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_NAME {
            get {
                return ResourceManager.GetString("GEN_TEAM_NAME", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_NOT_EXIST {
            get {
                return ResourceManager.GetString("GEN_TEAM_NOT_EXIST", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_Rights {
            get {
                return ResourceManager.GetString("GEN_TEAM_Rights", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_Status {
            get {
                return ResourceManager.GetString("GEN_TEAM_Status", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_SUBTITLE {
            get {
                return ResourceManager.GetString("GEN_TEAM_SUBTITLE", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_TITLE {
            get {
                return ResourceManager.GetString("GEN_TEAM_TITLE", resourceCulture);
            }
        }

        public static string GEN_TEAM_TITLE_AddFrom {
            get {
                return ResourceManager.GetString("GEN_TEAM_TITLE_AddFrom", resourceCulture);
            }
        }

        public static string GEN_TEAM_TITLE_AddTeam {
            get {
                return ResourceManager.GetString("GEN_TEAM_TITLE_AddTeam", resourceCulture);
            }
        }

        public static string GEN_TEAM_TITLE_GeneralInfo {
            get {
                return ResourceManager.GetString("GEN_TEAM_TITLE_GeneralInfo", resourceCulture);
            }
        }

        public static string GEN_TEAM_TITLE_ModifyTeam {
            get {
                return ResourceManager.GetString("GEN_TEAM_TITLE_ModifyTeam", resourceCulture);
            }
        }

        public static string GEN_TEAM_TITLE_RemoveFrom {
            get {
                return ResourceManager.GetString("GEN_TEAM_TITLE_RemoveFrom", resourceCulture);
            }
        }

        public static string GEN_TEAM_TITLE_TeamList {
            get {
                return ResourceManager.GetString("GEN_TEAM_TITLE_TeamList", resourceCulture);
            }
        }

        public static string GEN_TEAM_TITLE_TeamMembers {
            get {
                return ResourceManager.GetString("GEN_TEAM_TITLE_TeamMembers", resourceCulture);
            }
        }
        
        public static string GEN_TEAM_TYPE {
            get {
                return ResourceManager.GetString("GEN_TEAM_TYPE", resourceCulture);
            }
        }

        public static string GEN_TITLE_DBM {
            get {
                return ResourceManager.GetString("GEN_TITLE_DBM", resourceCulture);
            }
        }

        public static string GEN_TITLE_DBMDEL {
            get {
                return ResourceManager.GetString("GEN_TITLE_DBMDEL", resourceCulture);
            }
        }

        public static string GEN_TITLE_DBMIMPORT {
            get {
                return ResourceManager.GetString("GEN_TITLE_DBMIMPORT", resourceCulture);
            }
        }

        public static string GEN_TITLE_DBMNEW {
            get {
                return ResourceManager.GetString("GEN_TITLE_DBMNEW", resourceCulture);
            }
        }

        public static string GEN_TITLE_DBMOPEN {
            get {
                return ResourceManager.GetString("GEN_TITLE_DBMOPEN", resourceCulture);
            }
        }

        public static string GEN_TITLE_DBMRESET {
            get {
                return ResourceManager.GetString("GEN_TITLE_DBMRESET", resourceCulture);
            }
        }
        
        public static string GEN_TITLE_USERPREF {
            get {
                return ResourceManager.GetString("GEN_TITLE_USERPREF", resourceCulture);
            }
        }
        
        public static string GEN_TrialStatus_Title {
            get {
                return ResourceManager.GetString("GEN_TrialStatus_Title", resourceCulture);
            }
        }
        
        public static string GEN_TXT_AB {
            get {
                return ResourceManager.GetString("GEN_TXT_AB", resourceCulture);
            }
        }
        
        public static string GEN_TXT_ADD {
            get {
                return ResourceManager.GetString("GEN_TXT_ADD", resourceCulture);
            }
        }
        
        public static string GEN_TXT_ADD_NEW_VALUE {
            get {
                return ResourceManager.GetString("GEN_TXT_ADD_NEW_VALUE", resourceCulture);
            }
        }
        
        public static string GEN_TXT_ADD_PROCESSES {
            get {
                return ResourceManager.GetString("GEN_TXT_ADD_PROCESSES", resourceCulture);
            }
        }
        
        public static string GEN_TXT_ADD_SATGES {
            get {
                return ResourceManager.GetString("GEN_TXT_ADD_SATGES", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CAMP {
            get {
                return ResourceManager.GetString("GEN_TXT_CAMP", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CHANGE {
            get {
                return ResourceManager.GetString("GEN_TXT_CHANGE", resourceCulture);
            }
        }
        
        public static string GEN_TXT_COMPANY {
            get {
                return ResourceManager.GetString("GEN_TXT_COMPANY", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CONTACT {
            get {
                return ResourceManager.GetString("GEN_TXT_CONTACT", resourceCulture);
            }
        }
        
        public static string GEN_TXT_CS_CASE {
            get {
                return ResourceManager.GetString("GEN_TXT_CS_CASE", resourceCulture);
            }
        }
        
        public static string GEN_TXT_DOCUMENT {
            get {
                return ResourceManager.GetString("GEN_TXT_DOCUMENT", resourceCulture);
            }
        }
        
        public static string GEN_TXT_ENABLE_USER_TRACK {
            get {
                return ResourceManager.GetString("GEN_TXT_ENABLE_USER_TRACK", resourceCulture);
            }
        }
        
        public static string GEN_TXT_FOR {
            get {
                return ResourceManager.GetString("GEN_TXT_FOR", resourceCulture);
            }
        }
        
        public static string GEN_TXT_IND {
            get {
                return ResourceManager.GetString("GEN_TXT_IND", resourceCulture);
            }
        }
        
        public static string GEN_TXT_ITEM {
            get {
                return ResourceManager.GetString("GEN_TXT_ITEM", resourceCulture);
            }
        }
        
        public static string GEN_TXT_LEADER {
            get {
                return ResourceManager.GetString("GEN_TXT_LEADER", resourceCulture);
            }
        }
        
        public static string GEN_TXT_LIST {
            get {
                return ResourceManager.GetString("GEN_TXT_LIST", resourceCulture);
            }
        }
        
        public static string GEN_TXT_LOCATION {
            get {
                return ResourceManager.GetString("GEN_TXT_LOCATION", resourceCulture);
            }
        }
        
        public static string GEN_TXT_LOCKED {
            get {
                return ResourceManager.GetString("GEN_TXT_LOCKED", resourceCulture);
            }
        }
        
        public static string GEN_TXT_MAXEX {
            get {
                return ResourceManager.GetString("GEN_TXT_MAXEX", resourceCulture);
            }
        }
        
        public static string GEN_TXT_MOBILE_ACCESS {
            get {
                return ResourceManager.GetString("GEN_TXT_MOBILE_ACCESS", resourceCulture);
            }
        }
        
        public static string GEN_TXT_MOBILE_HIDE_AUTO_LOGIN {
            get {
                return ResourceManager.GetString("GEN_TXT_MOBILE_HIDE_AUTO_LOGIN", resourceCulture);
            }
        }
        
        public static string GEN_TXT_MODIFY {
            get {
                return ResourceManager.GetString("GEN_TXT_MODIFY", resourceCulture);
            }
        }
        
        public static string GEN_TXT_NAME_REQUIRED_FIELD {
            get {
                return ResourceManager.GetString("GEN_TXT_NAME_REQUIRED_FIELD", resourceCulture);
            }
        }
        
        public static string GEN_TXT_NOTE {
            get {
                return ResourceManager.GetString("GEN_TXT_NOTE", resourceCulture);
            }
        }
        
        public static string GEN_TXT_OPP {
            get {
                return ResourceManager.GetString("GEN_TXT_OPP", resourceCulture);
            }
        }
        
        public static string GEN_TXT_OR {
            get {
                return ResourceManager.GetString("GEN_TXT_OR", resourceCulture);
            }
        }
        
        public static string GEN_TXT_PROCESS {
            get {
                return ResourceManager.GetString("GEN_TXT_PROCESS", resourceCulture);
            }
        }
        
        public static string GEN_TXT_REASON {
            get {
                return ResourceManager.GetString("GEN_TXT_REASON", resourceCulture);
            }
        }
        
        public static string GEN_TXT_RES {
            get {
                return ResourceManager.GetString("GEN_TXT_RES", resourceCulture);
            }
        }
        
        public static string GEN_TXT_SALESTEAM {
            get {
                return ResourceManager.GetString("GEN_TXT_SALESTEAM", resourceCulture);
            }
        }
        
        public static string GEN_TXT_SHOW_MORE {
            get {
                return ResourceManager.GetString("GEN_TXT_SHOW_MORE", resourceCulture);
            }
        }
        
        public static string GEN_TXT_STAGE {
            get {
                return ResourceManager.GetString("GEN_TXT_STAGE", resourceCulture);
            }
        }
        
        public static string GEN_TXT_STATUS {
            get {
                return ResourceManager.GetString("GEN_TXT_STATUS", resourceCulture);
            }
        }
        
        public static string GEN_TXT_USER {
            get {
                return ResourceManager.GetString("GEN_TXT_USER", resourceCulture);
            }
        }
        
        public static string GEN_TXT_USER_TRACK {
            get {
                return ResourceManager.GetString("GEN_TXT_USER_TRACK", resourceCulture);
            }
        }
        
        public static string GEN_TXT_USER_TRACK_POLICY {
            get {
                return ResourceManager.GetString("GEN_TXT_USER_TRACK_POLICY", resourceCulture);
            }
        }
        
        public static string GEN_TXT_USER_TRACK_POLICY_LINK {
            get {
                return ResourceManager.GetString("GEN_TXT_USER_TRACK_POLICY_LINK", resourceCulture);
            }
        }
        
        public static string GEN_TXT_USER_TRACK_POLICY_NOTE {
            get {
                return ResourceManager.GetString("GEN_TXT_USER_TRACK_POLICY_NOTE", resourceCulture);
            }
        }
        
        public static string GEN_TXT_VIDEO_HELP {
            get {
                return ResourceManager.GetString("GEN_TXT_VIDEO_HELP", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ACCESS_RIGHT {
            get {
                return ResourceManager.GetString("GEN_UDF_ACCESS_RIGHT", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ADD_AGE {
            get {
                return ResourceManager.GetString("GEN_UDF_ADD_AGE", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ADD_ALPHANUMERIC {
            get {
                return ResourceManager.GetString("GEN_UDF_ADD_ALPHANUMERIC", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ADD_DATE {
            get {
                return ResourceManager.GetString("GEN_UDF_ADD_DATE", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ADD_FLD {
            get {
                return ResourceManager.GetString("GEN_UDF_ADD_FLD", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ADD_FOLDER {
            get {
                return ResourceManager.GetString("GEN_UDF_ADD_FOLDER", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ADD_FORMULA {
            get {
                return ResourceManager.GetString("GEN_UDF_ADD_FORMULA", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ADD_NUMERIC {
            get {
                return ResourceManager.GetString("GEN_UDF_ADD_NUMERIC", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ADD_TBL {
            get {
                return ResourceManager.GetString("GEN_UDF_ADD_TBL", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ADD_YESNO {
            get {
                return ResourceManager.GetString("GEN_UDF_ADD_YESNO", resourceCulture);
            }
        }
        
        public static string GEN_UDF_AGE_FLD {
            get {
                return ResourceManager.GetString("GEN_UDF_AGE_FLD", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ALPHA_FLD {
            get {
                return ResourceManager.GetString("GEN_UDF_ALPHA_FLD", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ANNUALLY_RECUR {
            get {
                return ResourceManager.GetString("GEN_UDF_ANNUALLY_RECUR", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ATTRIBUTE {
            get {
                return ResourceManager.GetString("GEN_UDF_ATTRIBUTE", resourceCulture);
            }
        }
        
        public static string GEN_UDF_CALCULATION_METHOD {
            get {
                return ResourceManager.GetString("GEN_UDF_CALCULATION_METHOD", resourceCulture);
            }
        }
        
        public static string GEN_UDF_CALCULATION_METHOD_ACTUAL {
            get {
                return ResourceManager.GetString("GEN_UDF_CALCULATION_METHOD_ACTUAL", resourceCulture);
            }
        }
        
        public static string GEN_UDF_CALCULATION_METHOD_NEAREST {
            get {
                return ResourceManager.GetString("GEN_UDF_CALCULATION_METHOD_NEAREST", resourceCulture);
            }
        }
        
        public static string GEN_UDF_CO {
            get {
                return ResourceManager.GetString("GEN_UDF_CO", resourceCulture);
            }
        }
        
        public static string GEN_UDF_CONTACT {
            get {
                return ResourceManager.GetString("GEN_UDF_CONTACT", resourceCulture);
            }
        }
        
        public static string GEN_UDF_CREATION_DETAILS {
            get {
                return ResourceManager.GetString("GEN_UDF_CREATION_DETAILS", resourceCulture);
            }
        }
        
        public static string GEN_UDF_CREATOR {
            get {
                return ResourceManager.GetString("GEN_UDF_CREATOR", resourceCulture);
            }
        }
        
        public static string GEN_UDF_DATE_FIELD {
            get {
                return ResourceManager.GetString("GEN_UDF_DATE_FIELD", resourceCulture);
            }
        }
        
        public static string GEN_UDF_DATE_FLD {
            get {
                return ResourceManager.GetString("GEN_UDF_DATE_FLD", resourceCulture);
            }
        }
        
        public static string GEN_UDF_DEL {
            get {
                return ResourceManager.GetString("GEN_UDF_DEL", resourceCulture);
            }
        }
        
        public static string GEN_UDF_DEL_NO_FIELD_SELECTED {
            get {
                return ResourceManager.GetString("GEN_UDF_DEL_NO_FIELD_SELECTED", resourceCulture);
            }
        }
        
        public static string GEN_UDF_DESCRIPTION {
            get {
                return ResourceManager.GetString("GEN_UDF_DESCRIPTION", resourceCulture);
            }
        }

        public static string GEN_UDF_DISPLAY_AS_HYPERLINK
        {
            get
            {
                return ResourceManager.GetString("GEN_UDF_DISPLAY_AS_HYPERLINK", resourceCulture);
            }
        }

        public static string GEN_UDF_ENCRPT {
            get {
                return ResourceManager.GetString("GEN_UDF_ENCRPT", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FLD_MAYBE_ADDED {
            get {
                return ResourceManager.GetString("GEN_UDF_FLD_MAYBE_ADDED", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FLD_NAME {
            get {
                return ResourceManager.GetString("GEN_UDF_FLD_NAME", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FLD_PROP {
            get {
                return ResourceManager.GetString("GEN_UDF_FLD_PROP", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FOLDER {
            get {
                return ResourceManager.GetString("GEN_UDF_FOLDER", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FOLDER_NAME {
            get {
                return ResourceManager.GetString("GEN_UDF_FOLDER_NAME", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FOLDER_PROP {
            get {
                return ResourceManager.GetString("GEN_UDF_FOLDER_PROP", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FOLDER1 {
            get {
                return ResourceManager.GetString("GEN_UDF_FOLDER1", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FOR_AB {
            get {
                return ResourceManager.GetString("GEN_UDF_FOR_AB", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FOR_CAM {
            get {
                return ResourceManager.GetString("GEN_UDF_FOR_CAM", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FOR_CS {
            get {
                return ResourceManager.GetString("GEN_UDF_FOR_CS", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FOR_OPP {
            get {
                return ResourceManager.GetString("GEN_UDF_FOR_OPP", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FOR_USER {
            get {
                return ResourceManager.GetString("GEN_UDF_FOR_USER", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FORMAT {
            get {
                return ResourceManager.GetString("GEN_UDF_FORMAT", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FORMAT_DAYS {
            get {
                return ResourceManager.GetString("GEN_UDF_FORMAT_DAYS", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FORMAT_YEARS {
            get {
                return ResourceManager.GetString("GEN_UDF_FORMAT_YEARS", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FORMAT_YEARS_MONTHS_DAYS {
            get {
                return ResourceManager.GetString("GEN_UDF_FORMAT_YEARS_MONTHS_DAYS", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FORMULA_FLD {
            get {
                return ResourceManager.GetString("GEN_UDF_FORMULA_FLD", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FORMULA_HEADER {
            get {
                return ResourceManager.GetString("GEN_UDF_FORMULA_HEADER", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FORMULA_INSERT_FIELD {
            get {
                return ResourceManager.GetString("GEN_UDF_FORMULA_INSERT_FIELD", resourceCulture);
            }
        }
        
        public static string GEN_UDF_FORMULA_MERGEFIELD_SESSION_EXPIRED {
            get {
                return ResourceManager.GetString("GEN_UDF_FORMULA_MERGEFIELD_SESSION_EXPIRED", resourceCulture);
            }
        }

        public static string GEN_UDF_FORMULA_RETURNTYPE {
            get {
                return ResourceManager.GetString("GEN_UDF_FORMULA_RETURNTYPE", resourceCulture);
            }
        }

        public static string GEN_UDF_FORMULA_RETURNTYPE_ALPHANUMERIC {
            get {
                return ResourceManager.GetString("GEN_UDF_FORMULA_RETURNTYPE_ALPHANUMERIC", resourceCulture);
            }
        }

        public static string GEN_UDF_FORMULA_RETURNTYPE_DATE {
            get {
                return ResourceManager.GetString("GEN_UDF_FORMULA_RETURNTYPE_DATE", resourceCulture);
            }
        }

        public static string GEN_UDF_FORMULA_RETURNTYPE_NUMERIC {
            get {
                return ResourceManager.GetString("GEN_UDF_FORMULA_RETURNTYPE_NUMERIC", resourceCulture);
            }
        }

        public static string GEN_UDF_HEADER {
            get {
                return ResourceManager.GetString("GEN_UDF_HEADER", resourceCulture);
            }
        }
        
        public static string GEN_UDF_INCLUDE_HIDDEN {
            get {
                return ResourceManager.GetString("GEN_UDF_INCLUDE_HIDDEN", resourceCulture);
            }
        }
        
        public static string GEN_UDF_IND {
            get {
                return ResourceManager.GetString("GEN_UDF_IND", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ITEM_DEFAULT {
            get {
                return ResourceManager.GetString("GEN_UDF_ITEM_DEFAULT", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ITEM_NAME {
            get {
                return ResourceManager.GetString("GEN_UDF_ITEM_NAME", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ITEM_NO_FIELD_SELECTED {
            get {
                return ResourceManager.GetString("GEN_UDF_ITEM_NO_FIELD_SELECTED", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ITEM_PROP {
            get {
                return ResourceManager.GetString("GEN_UDF_ITEM_PROP", resourceCulture);
            }
        }
        
        public static string GEN_UDF_ITEMS {
            get {
                return ResourceManager.GetString("GEN_UDF_ITEMS", resourceCulture);
            }
        }
        
        public static string GEN_UDF_MANDATORY {
            get {
                return ResourceManager.GetString("GEN_UDF_MANDATORY", resourceCulture);
            }
        }
        
        public static string GEN_UDF_MANDATORY_ALWAYS {
            get {
                return ResourceManager.GetString("GEN_UDF_MANDATORY_ALWAYS", resourceCulture);
            }
        }
        
        public static string GEN_UDF_MANDATORY_CONDITION {
            get {
                return ResourceManager.GetString("GEN_UDF_MANDATORY_CONDITION", resourceCulture);
            }
        }
        
        public static string GEN_UDF_MANDATORY_NEVER {
            get {
                return ResourceManager.GetString("GEN_UDF_MANDATORY_NEVER", resourceCulture);
            }
        }
        
        public static string GEN_UDF_MAX_FLD_LENGTH {
            get {
                return ResourceManager.GetString("GEN_UDF_MAX_FLD_LENGTH", resourceCulture);
            }
        }
        
        public static string GEN_UDF_MODIFY {
            get {
                return ResourceManager.GetString("GEN_UDF_MODIFY", resourceCulture);
            }
        }
        
        public static string GEN_UDF_MODIFY_TBL_ITEM {
            get {
                return ResourceManager.GetString("GEN_UDF_MODIFY_TBL_ITEM", resourceCulture);
            }
        }
        
        public static string GEN_UDF_MODIFY_YESNO_ITEM {
            get {
                return ResourceManager.GetString("GEN_UDF_MODIFY_YESNO_ITEM", resourceCulture);
            }
        }
        
        public static string GEN_UDF_MOVE_NO_FIELD_SELECTED {
            get {
                return ResourceManager.GetString("GEN_UDF_MOVE_NO_FIELD_SELECTED", resourceCulture);
            }
        }
        
        public static string GEN_UDF_MOVEDOWN {
            get {
                return ResourceManager.GetString("GEN_UDF_MOVEDOWN", resourceCulture);
            }
        }
        
        public static string GEN_UDF_MOVETO {
            get {
                return ResourceManager.GetString("GEN_UDF_MOVETO", resourceCulture);
            }
        }
        
        public static string GEN_UDF_MOVEUP {
            get {
                return ResourceManager.GetString("GEN_UDF_MOVEUP", resourceCulture);
            }
        }
        
        public static string GEN_UDF_NAME {
            get {
                return ResourceManager.GetString("GEN_UDF_NAME", resourceCulture);
            }
        }
        
        public static string GEN_UDF_NEW_VALUE {
            get {
                return ResourceManager.GetString("GEN_UDF_NEW_VALUE", resourceCulture);
            }
        }
        
        public static string GEN_UDF_NUM_UDF_CURRENCY {
            get {
                return ResourceManager.GetString("GEN_UDF_NUM_UDF_CURRENCY", resourceCulture);
            }
        }
        
        public static string GEN_UDF_NUM_UDF_PLACES {
            get {
                return ResourceManager.GetString("GEN_UDF_NUM_UDF_PLACES", resourceCulture);
            }
        }
        
        public static string GEN_UDF_NUMERIC_FLD {
            get {
                return ResourceManager.GetString("GEN_UDF_NUMERIC_FLD", resourceCulture);
            }
        }
        
        public static string GEN_UDF_PARENT_FOLDER {
            get {
                return ResourceManager.GetString("GEN_UDF_PARENT_FOLDER", resourceCulture);
            }
        }
        
        public static string GEN_UDF_REQ_BY {
            get {
                return ResourceManager.GetString("GEN_UDF_REQ_BY", resourceCulture);
            }
        }
        
        public static string GEN_UDF_REQ_BY1 {
            get {
                return ResourceManager.GetString("GEN_UDF_REQ_BY1", resourceCulture);
            }
        }
        
        public static string GEN_UDF_RESET_ORDER {
            get {
                return ResourceManager.GetString("GEN_UDF_RESET_ORDER", resourceCulture);
            }
        }
        
        public static string GEN_UDF_RETAIN_YEAR {
            get {
                return ResourceManager.GetString("GEN_UDF_RETAIN_YEAR", resourceCulture);
            }
        }
        
        public static string GEN_UDF_SAVE_AS {
            get {
                return ResourceManager.GetString("GEN_UDF_SAVE_AS", resourceCulture);
            }
        }

        public static string GEN_UDF_SET_HIDDEN
        {
            get
            {
                return ResourceManager.GetString("GEN_UDF_SET_HIDDEN", resourceCulture);
            }
        }

        public static string GEN_UDF_SINGLE_VAL {
            get {
                return ResourceManager.GetString("GEN_UDF_SINGLE_VAL", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TABLE_FLD {
            get {
                return ResourceManager.GetString("GEN_UDF_TABLE_FLD", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TABLE_ITEM {
            get {
                return ResourceManager.GetString("GEN_UDF_TABLE_ITEM", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TABLE_ITEMS {
            get {
                return ResourceManager.GetString("GEN_UDF_TABLE_ITEMS", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TITLE_UDFAB {
            get {
                return ResourceManager.GetString("GEN_UDF_TITLE_UDFAB", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TITLE_UDFCAM {
            get {
                return ResourceManager.GetString("GEN_UDF_TITLE_UDFCAM", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TITLE_UDFCS {
            get {
                return ResourceManager.GetString("GEN_UDF_TITLE_UDFCS", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TITLE_UDFOPP {
            get {
                return ResourceManager.GetString("GEN_UDF_TITLE_UDFOPP", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TITLE_UDFUSER {
            get {
                return ResourceManager.GetString("GEN_UDF_TITLE_UDFUSER", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TYPE {
            get {
                return ResourceManager.GetString("GEN_UDF_TYPE", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TYPE_AGE {
            get {
                return ResourceManager.GetString("GEN_UDF_TYPE_AGE", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TYPE_ALPHANUM {
            get {
                return ResourceManager.GetString("GEN_UDF_TYPE_ALPHANUM", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TYPE_ALPHANUM_ENCRYPTED {
            get {
                return ResourceManager.GetString("GEN_UDF_TYPE_ALPHANUM_ENCRYPTED", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TYPE_DATE {
            get {
                return ResourceManager.GetString("GEN_UDF_TYPE_DATE", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TYPE_FORMULA {
            get {
                return ResourceManager.GetString("GEN_UDF_TYPE_FORMULA", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TYPE_NUM {
            get {
                return ResourceManager.GetString("GEN_UDF_TYPE_NUM", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TYPE_TBL {
            get {
                return ResourceManager.GetString("GEN_UDF_TYPE_TBL", resourceCulture);
            }
        }
        
        public static string GEN_UDF_TYPE_YESNO {
            get {
                return ResourceManager.GetString("GEN_UDF_TYPE_YESNO", resourceCulture);
            }
        }
        
        public static string GEN_UDF_UNRECOGNIZED_FIELD {
            get {
                return ResourceManager.GetString("GEN_UDF_UNRECOGNIZED_FIELD", resourceCulture);
            }
        }
        
        public static string GEN_UDF_YESNO_FLD {
            get {
                return ResourceManager.GetString("GEN_UDF_YESNO_FLD", resourceCulture);
            }
        }
        
        public static string GEN_UDF_YESNO_ITEM {
            get {
                return ResourceManager.GetString("GEN_UDF_YESNO_ITEM", resourceCulture);
            }
        }
    }
}
