/*
 * Builds the audit report page. On each load it takes the user's string resource manager from
 * session, puts localized text into labels and protected string properties, works out the report's
 * creation time, date range and user from query parameters, and fills the action filter dropdown.
 * The markup and client script read the protected properties. Many of them are HTML-encoded and
 * then JavaScript-string-encoded for use inside script literals. The export button runs
 * client-side CSV conversion. Its server click handler sends the hidden table field back as a file
 * download. Page_Load must assign m_StrResMgr before any other method here reads it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenvaZa;
using System.Text;
using System.Data;
using RenvaZa.Content;

// Read audit trail and generate system audit report

namespace RenvaZa.Content.Audit
{
    public partial class AuditSysReport : System.Web.UI.Page
    {
        /// <summary>
        /// Taken from session at the start of Page_Load on every request, including postbacks.
        /// Every localized lookup in this class goes through it, so it must be set before
        /// SetInterfaceStrings, GenratingReportDescription or the export handler run.
        /// </summary>
        private StrResourceMgr m_StrResMgr;
        protected string ADD_NEW_VALUE_LINK = string.Empty;
        /// <summary>
        /// Raw "type" query value, set in GenratingReportDescription. The export handler
        /// upper-cases it to build a resource key; for example "ab" becomes
        /// "GEN_AUDIT_FILE_FOR_AB".
        /// </summary>
        protected string sModuleType { get; set; }
        protected string sAllUsers { get; set; }
        protected string sInsert { get; set; }
        protected string sAllActions { get; set; }
        protected string sModify { get; set; }
        protected string sDelete { get; set; }
        protected string sAdded { get; set; }
        protected string sRemoved { get; set; }
        protected string sFrom { get; set; }
        protected string sTo { get; set; }
        protected string sMultilineTo { get; set; }
        protected string sName { get; set; }
        protected string sObjective { get; set; }
        protected string sSubject { get; set; }
        protected string sCompany { get; set; }
        protected string sIndividual { get; set; }
        protected string sContact { get; set; }
        protected string sOpportunity { get; set; }
        protected string sCSCase { get; set; }
        protected string sNote { get; set; }
        protected string sDocument { get; set; }
        protected string sFullAccess { get; set; }
        protected string sReadAccess { get; set; }
        /// <summary>
        /// Set in GenratingReportDescription. Both start as the raw query values and end as
        /// timestamps of the form yyyy-MM-ddT00:00:00 and yyyy-MM-ddT23:59:59.
        /// </summary>
        protected string dFrom { get; set; }
        protected string dTo { get; set; }
        protected string sNoResultsFound { get; set; }
        protected string sContactOrIndividual { get; set; }
        protected string sCurrentCultureInfo { get; set; }
        protected string sTimeZoneInfo { get; set; }
        protected string sNoteCreatedOn { get; set; }
        protected string sDocumentCreatedOn { get; set; }
        protected string sBytes { get; set; }
        protected string sYes { get; set; }
        protected string sNo { get; set; }
        protected string sUserKey { get; set; }
        protected string sErrorMessage { get; set; }
        protected string sTimeOutMessage { get; set; }
        protected string sMore { get; set; }
        protected string sFilterMessage { get; set; }

        /// <summary>
        /// Loads every localized string the page needs. Label texts are HTML-decoded. Values read
        /// by client script are mostly HTML-encoded and then JavaScript-string-encoded.
        /// </summary>
        private void SetInterfaceStrings()
        {
            // "ab" selects the AB suffix and "opp" selects OPP. Any other value, including one in
            // a different case, falls through to CS.
            string sType = Request["type"].ToString();
            string sSubModuleName = "";

            // Format the type of page using StringResourceManager
            if (sType == "ab")
                sSubModuleName = "AB";
            else if (sType == "opp")
                sSubModuleName = "OPP";
            else
                sSubModuleName = "CS";

            // The title is two resources joined by a space: the general audit title, then the
            // module-specific one, for example GEN_AUDIT_TITLE_FOR_OPP.
            Title.Text = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDIT_TITLE", true)) + " " + System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDIT_TITLE_FOR_" + sSubModuleName, true));
            FilterActionlbl.Text = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDIT_FILTER_LABEL", true));
            dateRange.Text = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDIT_DATERANGE_LABEL", true));
            user.Text = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDIT_USER", true));
            changedDate.Text = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDIT_COL_CHANGED_DATE", true));
            changedby.Text = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDIT_COL_CHANGED_BY", true));
            action.Text = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDIT_COL_ACTION", true));
            objectCol.Text = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDIT_COL_OBJECT", true));
            entry.Text = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDIT_COL_ENTRY", true));
            field.Text = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDIT_COL_FIELD", true));
            valueChanged.Text = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDIT_COL_CHANGED_VALUE", true));
            // Goes through HtmlEncode first and JavaScriptStringEncode second. Markup characters
            // are escaped, and quotes and backslashes are escaped so the text can sit inside a
            // JavaScript string literal.
            filtermsg.Text = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_AUDITING_FILTER_MESSAGE", true)));

            // Same two-step encoding as filtermsg. PopulateDropdownList later uses this value and
            // sModify and sDelete as dropdown item text.
            sAllUsers = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_USER_PREF_ALL_USERS", true)));
            sAllActions = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_AUDITING_ALL_ACTIONS", true)));
            // This value is only HTML-decoded, not script-encoded. It becomes the text of the
            // dropdown item with value "1".
            sInsert = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDITING_INSERT", true));
            sModify = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_AUDITING_MODIFY", true)));
            sDelete = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_AUDITING_DELETE", true)));
            sAdded = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDITING_ADDED", true));
            sRemoved = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDITING_REMOVED", true));
            sFrom = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_AUDITING_FROM", true)));
            sTo = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDITING_TO", true));
            sMultilineTo = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_AUDITING_MULTILINE_TO", true)));
            sName = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_AUDITING_NAME", true)));
            sObjective = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_AUDITING_OBJECTIVE", true)));
            sSubject = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_AUDITING_SUBJECT", true)));
            sCompany = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_TXT_COMPANY", true));
            sContact = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_TXT_CONTACT", true)));
            sIndividual = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_TXT_IND", true)));
            
            sOpportunity = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_SHORTCUT_OPPS", true)));
            sCSCase = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_SHORTCUT_CASES", true)));
            sNoteCreatedOn = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDITING_NOTE_CREATED_ON", true));
            sDocumentCreatedOn = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDITING_DOCUMENT_CREATED_ON", true));
            sYes = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_AUDITING_YES", true)));
            sNo = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_AUDITING_NO", true)));
            sBytes = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_AUDITING_DOCUMENT_BYTES", true)));
            sNote = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_TXT_NOTE", true)));
            sDocument = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_TXT_DOCUMENT", true)));
            sFullAccess = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDITING_FULL_ACCESS", true));
            sReadAccess = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDITING_READ_ACCESS", true));
            sMore = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_TXT_SHOW_MORE", true));
            sContactOrIndividual = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_AUDITING_CONTACT_INDIVIDUAL", true)));
            sNoResultsFound = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDITING_NO_RESULTS_FOUND", true));
            // The export button caption goes through the same HTML-then-JavaScript encoding as the
            // script-facing properties.
            exportExcelBtn.Text = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_AUDITING_EXPORT_EXCEL", true)));
            sErrorMessage = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_AUDITING_ERROR_MESSAGE", true)));
            sTimeOutMessage = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_AUDITING_TIMEOUT_MESSAGE", true)));
        }

        /// <summary>
        /// Order matters. The resource manager comes first, then the strings. The report
        /// description needs the manager. The dropdown needs sAllActions, sInsert, sModify and
        /// sDelete from SetInterfaceStrings.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            m_StrResMgr = (StrResourceMgr)Session["StringResourceManager"]; // Use this manager to always check for the latest culture selected by the user
            SetInterfaceStrings(); // Load the language strings used by the client page
            
            // Client script reads the web API base address, with "/json" appended, from this
            // hidden field.
            hidAPIURL.Value = RenvaZa.WebAPIUtility.GetAPIUrl() + "/json";
            GenratingReportDescription();
            PopulateDropdownList();
            // Clicking runs the client-side CSV conversion. The server-side export handler later
            // reads hidAuditSystemTable.
            exportExcelBtn.Attributes.Add("onclick",
                                               "javascript:AuditLogReader.ConvertTableToCSV();");
            // The button starts disabled on every load, and nothing in this class enables it.
            exportExcelBtn.Enabled = false;
            
        }

        /// <summary>
        /// Fills creationDate, dateRangeDes and userDes. It also sets sModuleType, dFrom, dTo,
        /// sCurrentCultureInfo, sTimeZoneInfo and sUserKey for the markup and the export handler.
        /// </summary>
        private void GenratingReportDescription()
        {
            // Time and Date 
            DateTime dtSvrTime = Valraria.Portal.Shared.TimeZoneHelper.GetLoginUserTimeZoneHelper("loggedInUser").ConvertServerTimeToUserTime(DateTime.Now);
            // Server time is converted to the logged-in user's time zone, then shown as the long
            // date, a dash, and the short time.
            creationDate.Text = dtSvrTime.ToLongDateString() + " - " + dtSvrTime.ToShortTimeString();

            // Report Date Range          
            sModuleType = Request["type"].ToString();
            dFrom = Request["from"].ToString();
            dTo = Request["to"].ToString();
            
            // There are four cases. With both dates, both are reformatted. With only "from", "to"
            // becomes today. With only "to", "from" stays empty and the first placeholder of the
            // format string gets an empty string. With neither, the all-dates text is shown.
            if (!string.IsNullOrEmpty(dFrom) && !string.IsNullOrEmpty(dTo))
            {
                // The display form is a short month name, the day without padding and a four-digit
                // year. The later lines parse this string again.
                dFrom = DateTime.Parse(dFrom).ToString("MMM d, yyyy");
                dTo = DateTime.Parse(dTo).ToString("MMM d, yyyy");
                dateRangeDes.Text = string.Format(m_StrResMgr.GetString(-1, "GEN_AUDIT_DATERANGE", true), dFrom, dTo);                
            }
            else if (!string.IsNullOrEmpty(dFrom) && string.IsNullOrEmpty(dTo))
            {
                dFrom = DateTime.Parse(dFrom).ToString("MMM d, yyyy");
                dTo = DateTime.Today.ToString("MMM d, yyyy");
                dateRangeDes.Text = string.Format(m_StrResMgr.GetString(-1, "GEN_AUDIT_DATERANGE", true), dFrom, dTo);
            }
            
            else if (string.IsNullOrEmpty(dFrom) && !string.IsNullOrEmpty(dTo))
            {
                dTo = DateTime.Parse(dTo).ToString("MMM d, yyyy");
                dateRangeDes.Text = string.Format(m_StrResMgr.GetString(-1, "GEN_AUDIT_DATERANGE", true), dFrom, dTo);
            }
            
            else
            {
                dateRangeDes.Text = m_StrResMgr.GetString(-1, "GEN_AUDIT_ALL_DATES", true);
            }

            // The second pass turns the display strings into yyyy-MM-dd. An empty "from" becomes
            // the fixed lower bound 1900-01-01. In the only-"from" case, dTo already holds today's
            // display string and is parsed back here.
            if (string.IsNullOrEmpty(dFrom))
            {
                dFrom = "1900-01-01";
            }
            else
            {
                dFrom = DateTime.Parse(dFrom).ToString("yyyy-MM-dd");
            }
            
            if (string.IsNullOrEmpty(dTo))
            {
                // This is reached only when neither date was given, because every other branch
                // above has already filled dTo.
                dTo = DateTime.Today.ToString("yyyy-MM-dd");
            }
            else
            {
                dTo = DateTime.Parse(dTo).ToString("yyyy-MM-dd");
            }
            // The time suffixes make the range cover the whole of both the first and the last day.
            dFrom = dFrom + "T00:00:00";
            dTo = dTo + "T23:59:59";

            // Get CultureInfo and TimeZone Offset
            string cultureInfo = Request["cultureInfo"].ToString();
            sCurrentCultureInfo = System.Web.HttpUtility.JavaScriptStringEncode(cultureInfo);
            // The time zone value is always sent to the page empty.
            sTimeZoneInfo = "";

            // The user name is HTML-encoded because it goes straight into a label's text.
            userDes.Text = System.Web.HttpUtility.HtmlEncode(Request["user"].ToString());
            sUserKey = Request["key"].ToString();
            // A key of "0" becomes an empty string before JavaScript-string encoding. Any other
            // value is encoded as given.
            if (sUserKey == "0")
            {
                sUserKey = "";
            }
            sUserKey = System.Web.HttpUtility.JavaScriptStringEncode(sUserKey);
        }

        /// <summary>
        /// Item values 0 to 3 pair with All, Insert, Modify and Delete in that order. The texts
        /// come from SetInterfaceStrings, so this must run after it.
        /// </summary>
        private void PopulateDropdownList()
        {
            FilterActionDrop.Items.Add(new ListItem(sAllActions, "0"));
            FilterActionDrop.Items.Add(new ListItem(sInsert, "1"));
            FilterActionDrop.Items.Add(new ListItem(sModify, "2"));
            FilterActionDrop.Items.Add(new ListItem(sDelete, "3"));
        }

        /// <summary>
        /// Writes whatever the client put in the hidden table field as a CSV attachment. It relies
        /// on sModuleType, which Page_Load sets before the click event runs.
        /// </summary>
        protected void ExportToExcelButton_Click(object sender, EventArgs e)
        {
            string hidAuditSystemTableVal = hidAuditSystemTable.Value;
            // The file name is two resources joined, plus ".csv", for example GEN_AUDIT_FILE_NAME
            // then GEN_AUDIT_FILE_FOR_CS.
            string sFilename = System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDIT_FILE_NAME", true)) + System.Web.HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_AUDIT_FILE_FOR_" + sModuleType.ToUpper(), true)) + ".csv";
            Response.AppendHeader("content-disposition", "attachment;filename=" + sFilename);
            Response.Charset = "";
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.ContentType = "application/vnd.ms-excel";
            Response.ContentEncoding = Encoding.UTF8;
            // The UTF-8 byte order mark is written before the text so spreadsheet programs read
            // the file as UTF-8.
            Response.BinaryWrite(Encoding.UTF8.GetPreamble());

            Response.Write(hidAuditSystemTableVal);
            Response.Flush();
            // Ending the response stops the rest of the page from rendering, so the download holds
            // only the CSV text.
            Response.End();

        }
    }
}
