namespace Valraria.Model.Access.Sql
{
    /// <summary>
    /// Numeric file identifiers for record tables, stored as short.
    /// </summary>
    public enum FileNumber : short
    {
        CLIENT_FILE = 1,
        USER_FIELDS_FILE = 2,
        HOTLIST_FILE = 4,
        LETTERS_FILE = 5,
        NOTES_FILE = 6,
        APPOINTMENTS_FILE = 7,
        USERS_FILE = 9,
        USER_FIELD_DEFS_FILE = 10,
        OPPORTUNITY_FILE = 16,
        OPPORTUNITY_LINK_FILE = 26,
        CASES_FILE = 59,
        DOCUMENTS_FILE = 60,
        CONFIG_FILE = 61,
        EMAIL_FILE = 63,
        DESCRIPTIONS_FILE = 77,
        /// <summary>
        /// Setup and data for user-defined columns are kept as two neighbouring files, 82 and 83.
        /// </summary>
        COLUMN_FILE = 82, /* User defined column setup */
        COLUMN_DATA_FILE = 83, /* User defined column data */
        /// <summary>
        /// Stored searches and favorite lists each split a header file from a detail file, numbered
        /// in consecutive pairs.
        /// </summary>
        SEARCH_CATALOG_FILE = 84, /* Contains header data for stored searches */
        SEARCH_CATALOG_ITEMS_FILE = 85, /* Contains the details (fields etc.) for stored searches */
        FAVORITE_LIST_FILE = 86, /* Contains header data for favorite lists */
        FAVORITE_LIST_DATA_FILE = 87, /* Contains the details for favorite lists */
        RIGHT_FILE = 93, /* Contains roles and privileges data */
        CUSTOM_INDEPENDENT_FILE = 99,
        CUSTOM_CHILD_FILE = 100,
        CUSTOMIZATION_FILE = 105,
        CUSTOM_STRING_FILE = 106,
        CUSTOM_DEP_FILE = 107,
        ROW_LEVEL_RIGHTS_FILE = 117,
        FORMULA_FILE = 118,
        AUDITLOG_FILE = 120,
        EMAILPROFILE_FILE = 121,
        SALESPROCESS_FILE = 122, /* File that contains Opportunity sales processes */
        SALESPROCESSSTAGE_FILE = 123, /* File that contains Opportunity sales process stages */
        REPORTTEMPLATES_FILE = 124,
        CUSTOM_LINK_FILE = 125,
        PHONE_LOG_FILE = 126, /* File that contains phonelog data */
        PRODUCT_DEFINITION_FILE = 153, /* Product definitions */
        IMPORT_HISTORY_FILE = 154,
        PRODUCT_FILE = 155, /* Products */
        LEADS_FILE = 156, /* Leads */
        PROCESSSETUP_FILE = 157, /* Process setup */
        PROCESS_FILE = 158, /* Processes */
        LINK_FILE = 159
	}
}
