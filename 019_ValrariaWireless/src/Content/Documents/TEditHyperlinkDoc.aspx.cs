/*
 * Serves a wireless page that edits a hyperlink document. The document is either an ordinary
 * document attached to a parent record or an existing company library document, and the page can
 * also create new ordinary hyperlink documents. Page_Load reads request parameters to choose the
 * mode, loads the record, fills the form on the first request through displayDocForm or
 * displayCompanyLibDocForm, and builds the back link. Owner, read access, date, time and category
 * travel in hidden inputs, while the protected lists and strings feed the markup's pickers. On
 * save, btnOk_OnClick routes to saveDoc or saveCompanyLibDoc, which rebuild the record from the
 * posted controls, write it, then redirect or show an error in erMsg.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Valraria.Web;
using RenvaZa;
using Valraria.Data;
using Valraria.Portal.Shared;

namespace Valraria.Wireless.Content.Documents
{
    /// <summary>
    /// bring up the hyperlink doc form
    /// </summary>
    public partial class TEditHyperlinkDoc : MaxWirelessPage
    {
        //public variable
        protected string interfaceStringCancel="";
        /// <summary>
        /// Localized labels and messages are filled in Page_Load on every request; label strings
        /// get a trailing colon and warning strings a leading asterisk.
        /// </summary>
        protected string interfaceStringSave="";
        protected string interfaceStringTitle;
        protected string interfaceStringName="";
        protected string interfaceStringOwner="";
        protected string interfaceStringRead="";
        protected string interfaceStringDate="";
        protected string interfaceStringTime="";
        protected string interfaceStringCategory="";
        protected string interfaceStringHyperlink="";
        protected string interfaceStringDescription="";
        protected string interfaceStringWarnEmptyName="";
        protected string interfaceStringWarnEmptyHyperlink="";

        //hold list of options for owner and read access fields
        protected ArrayList ownerSelections = new ArrayList();
        /// <summary>
        /// Each entry in the owner, read access and category lists is a two-element ArrayList
        /// holding the display text first and the stored field value second.
        /// </summary>
        protected ArrayList readAccessSelections = new ArrayList();

        /// <summary>
        /// Initial owner and read access values written into the page so the pickers can preselect
        /// them; they come from the user's defaults for a new document or from the stored record.
        /// </summary>
        protected string strInitOwner = "", strInitRead = "";
        protected string strSelectDate = "";

        /// <summary>
        /// Quarter-hour time choices from 00:00 to 23:45 on 1900-01-01, plus the record's own time
        /// when it falls between two choices; strSelectTime holds the selected value as a tick
        /// count.
        /// </summary>
        protected ArrayList timeList = new ArrayList();
        protected string strSelectTime = "";

        protected ArrayList CategorySelections = new ArrayList();
        protected string strSelectCategory = "";

        /// <summary>
        /// Link target for leaving the form, recomputed at the end of every Page_Load unless the
        /// existing-document lookup returns no rows.
        /// </summary>
        protected string backUrl = "";

        //private variable
        private Document CurrentEntry;
        /// <summary>
        /// Only one of CurrentEntry and CurrentCompanyLibDoc is loaded per request, chosen by
        /// isCompanyLib.
        /// </summary>
        private CompanyLibDocInfo CurrentCompanyLibDoc;
        private Encodable folderKey; //only for cLib

        private StrResourceMgr m_StrMgr;

        protected AddressBookMaster abMaster;
        /// <summary>
        /// Request parameters, each an empty string when absent; a non-empty companyLibDocKey
        /// switches the page into company library mode.
        /// </summary>
        protected string m_DocumentKey;
        protected string m_CompanyLibDocKey;
        protected string m_ParentKey;
        protected bool isCompanyLib = false;
        protected bool isFromCLibSearchReslut = false;
        /// <summary>
        /// True only when no docKey is given and the page is not in company library mode, so
        /// company library documents can only be edited here, never created.
        /// </summary>
        private bool isNewDoc = false;

        protected void Page_Load(object sender, EventArgs e)
        {
            SessionManagement.CheckAccess(this);

            // The string resource manager is taken from session and used for every label and
            // message on the page.
            m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];
            interfaceStringTitle = m_StrMgr.GetString(-1, "GEN_DOC_EDIT_DOC", true);
            interfaceStringCancel = m_StrMgr.GetString(-1, "GEN_TXT_CANCEL", true);
            interfaceStringSave = m_StrMgr.GetString(-1, "GEN_TXT_SAVE", true);
            interfaceStringName = m_StrMgr.GetString(-1, "FLD_DOC_NAME", true)+":";
            interfaceStringOwner = m_StrMgr.GetString(-1, "FLD_ABOOK_FULL_ACCESS2", true)+":";
            interfaceStringRead = m_StrMgr.GetString(-1, "FLD_ABOOK_READ_ACCESS2", true)+":";
            interfaceStringDate = m_StrMgr.GetString(-1, "FLD_DOC_DATE", true) + ":";
            interfaceStringTime = m_StrMgr.GetString(-1, "FLD_DOC_TIME", true) + ":";
            interfaceStringCategory = m_StrMgr.GetString(-1, "FLD_DOC_CATEGORY", true) + ":";
            interfaceStringHyperlink = m_StrMgr.GetString(-1, "GEN_DOC_TYPE_HYPER_LINK", true) + ":";
            interfaceStringDescription = m_StrMgr.GetString(-1, "GEN_TXT_DESCRIPTION", true) + ":";
            interfaceStringWarnEmptyName = "*" + m_StrMgr.GetString(-1, "MSG_EMTPY_NAME", true);
            interfaceStringWarnEmptyHyperlink = "*" + m_StrMgr.GetString(-1, "MSG_HYPERLINK_BLANK", true);


            // The Request indexer searches the query string, form, cookies and server variables in
            // turn, so these keys may arrive from either the URL or a posted field.
            m_DocumentKey = (Request["docKey"] == null) ? string.Empty : Request["docKey"];
            m_ParentKey = (Request["parentkey"] == null) ? string.Empty : Request["parentkey"];
            m_CompanyLibDocKey = (Request["companyLibDocKey"] == null) ? string.Empty : Request["companyLibDocKey"];
            // m_CompanyLibDocKey is never null after the line above, so only the length test
            // decides the mode.
            if (m_CompanyLibDocKey != null && m_CompanyLibDocKey.Length > 0)
            {
                isCompanyLib = true;
                folderKey = new Encodable(this, "folderKey");
                // Any value of FromSearchResult, even an empty one, marks the search-results
                // origin; only its absence leaves this false.
                isFromCLibSearchReslut = (Request["FromSearchResult"] == null) ? false : true;
            }

            abMaster = ValrariaSession.AbMaster;
            String strLoginString = SessionManagement.LoginString(this);

            // Only a new document gets the add title; edits keep the edit title set above.
            if (m_DocumentKey == string.Empty && !isCompanyLib)
            {
                isNewDoc = true;
                interfaceStringTitle = m_StrMgr.GetString(-1, "GEN_TITLE_ADD_HYPERLINK_DOCUMENT", true);
            }

            // Existing records are reloaded on every request, including postbacks, because the
            // save methods modify CurrentEntry or CurrentCompanyLibDoc in place.
            if (!isNewDoc)
            {
                if (isCompanyLib)
                {
                    CurrentCompanyLibDoc = abMaster.CreateCompanyLibAccess(strLoginString).ReadDocumentInfo(m_CompanyLibDocKey);
                }
                else
                {
                    // The document is looked up by its key, and the first match is used.
                    DocumentList currentList = abMaster.CreateDocumentAccess(strLoginString).ReadList(Search.KEY(m_DocumentKey));
                    if (currentList.Count > 0)
                    {
                        CurrentEntry = currentList[0];
                    }
                    else
                    {
                        // With no match the load stops here: the form is not filled and backUrl
                        // stays empty.
                        return;
                    }
                }
            }

            // The form is filled only on the first request; on postback the controls keep their
            // posted values for the save handler to read.
            if (!IsPostBack)
            {
                if (isCompanyLib)
                {
                    displayCompanyLibDocForm();
                }
                else
                {
                    displayDocForm();
                }
            }

            //set proper back url link
            if (isCompanyLib)
            {
                // From search results the back link returns there; otherwise it goes to the
                // library folder view, with the folder key when one is held.
                if (isFromCLibSearchReslut)
                {
                    backUrl = strAppPath + "/Content/CompanyLibrary/TSearchResults.aspx?key=" + Server.UrlEncode(folderKey.Value);
                }
                else if (folderKey != null)
                {
                    backUrl = strAppPath + "/Content/CompanyLibrary/TDefault.aspx?key=" + Server.UrlEncode(folderKey.Value);
                }
                else
                {
                    backUrl = strAppPath + "/Content/CompanyLibrary/TDefault.aspx";
                }
            }
            else
            {
                if (!isNewDoc)
                {
                    backUrl = strAppPath + "/Content/Documents/TDetails.aspx?key=" + Server.UrlEncode(CurrentEntry.Key) + "&parentkey=" + Server.UrlEncode(m_ParentKey);
                }
                else
                {
                    // A new document returns to the parent's search results, with the parent key
                    // passed as both key and parentkey.
                    backUrl = strAppPath + "/Content/Documents/TSearchResults.aspx?key=" + Server.UrlEncode(this.m_ParentKey) + "&parentkey=" + Server.UrlEncode(this.m_ParentKey);
                }
            }
        }

        /// <summary>
        /// Fills the ordinary document form from CurrentEntry, or from a new Document for the
        /// parent when creating, and builds the time, owner, read access and category option lists.
        /// </summary>
        private void displayDocForm()
        {
            if(isNewDoc)
            {
                CurrentEntry = new Document(m_ParentKey);
            }
            //get current user time zone
            TimeZoneHelper.GetLoginUserTimeZoneHelper("__cu");
            // For an existing record the stored date string is parsed with DateTime.Parse under
            // the current culture, then shown as yyyy-MM-dd.
            DateTime dt = ( isNewDoc ? DateTime.Now : DateTime.Parse(CurrentEntry.DateTime.DateValue));
            textSelectedDate.Value = string.Format("{0:yyyy-MM-dd}", dt);
            this.strSelectDate = textSelectedDate.Value;

            //display time from db
            DateTime currentTme = (isNewDoc ? DateTime.Now : DateTime.Parse(CurrentEntry.DateTime.TimeValue));
            // Only hour and minute are kept: the time is placed on 1900-01-01 with seconds zeroed,
            // and its tick count is what the hidden input and saveDoc exchange.
            DateTime tempDt = new DateTime(1900, 1, 1, 0, 0, 0);
            DateTime targetDt = new DateTime(1900, 1, 1, currentTme.Hour, currentTme.Minute, 0);
            this.textSelectedTime.Value = targetDt.Ticks.ToString();
            this.strSelectTime = targetDt.Ticks.ToString();
            timeList.Add(tempDt);
            // Starting from 00:00, each of hours 0 to 22 adds four 15-minute steps and hour 23
            // adds three, giving 1 + 92 + 3 = 96 entries that end at 23:45.
            int num = 4;
            for (int i = 0; i < 24; i++)
            {
                if (i == 23)
                {
                    num = 3;
                }
                for (int j = 0; j < num; j++)
                {
                    tempDt = tempDt.AddMinutes(15.0);
                    timeList.Add(tempDt);
                }
            }


            // Inserts the record's own time between its neighbors so it can be selected; 10:07
            // lands between 10:00 and 10:15. An exact quarter-hour already exists and is not
            // inserted, and a time after 23:45 has no following entry, so it is not added either.
            for (int i = 0; i < this.timeList.Count-1; i++)
            {
                if (targetDt > (DateTime)timeList[i] && targetDt < (DateTime)timeList[i + 1])
                {
                    timeList.Insert(i + 1, targetDt);
                    break;
                }
            }

            //get access type
            bool isHyperlinkType = (isNewDoc || CurrentEntry.IsAHyperlink.Value == 1) ? true : false;

            // A new document counts as a hyperlink, and an existing one only when IsAHyperlink is
            // 1; otherwise the hyperlink input starts blank. The hyperlink text itself is held in
            // NoteText.
            docName.Value = CurrentEntry.Description.Value;
            docName.MaxLength = CurrentEntry.Description.MaximumCharacters;
            dochyperlink.Value = (isHyperlinkType) ? CurrentEntry.NoteText.Value : "";
            dochyperlink.MaxLength = CurrentEntry.LongDescription.MaximumCharacters;
            tDesc.Value = CurrentEntry.LongDescription.Value;

            DefaultDocument defaultDoc;
            // A new document takes owner, read access and category from the user's default
            // document for the parent's object type; if none is returned, the hidden inputs stay
            // unset.
            if (isNewDoc)
            {
                defaultDoc = GetDefaultDocument(ObjectType.GetObjectType(m_ParentKey));

                if (defaultDoc != null)
                {
                    textSelectedOwner.Value = defaultDoc.Owner.Value;
                    textSelectedRead.Value = defaultDoc.ReadAccess.Value;
                    textSelectedCategory.Value = defaultDoc.Category.Value;

                    strInitOwner = defaultDoc.Owner.Value;
                    strInitRead = defaultDoc.ReadAccess.Value;
                    strSelectCategory = defaultDoc.Category.Value;
                }
            }
            else
            {
                textSelectedOwner.Value = CurrentEntry.Owner.Value;
                textSelectedRead.Value = CurrentEntry.ReadAccess.Value;
                textSelectedCategory.Value = CurrentEntry.Category.Value;

                strInitOwner = CurrentEntry.Owner.Value;
                strInitRead = CurrentEntry.ReadAccess.Value;
                strSelectCategory = CurrentEntry.Category.Value;
            }

            // Option lists are read for the record's own fields, so for a new document they come
            // from the freshly built Document.
            OptionList ownerOptions = abMaster.CreateOptionAccess(LoginString).ReadList(CurrentEntry.Owner, false);
            OptionList readOptions = abMaster.CreateOptionAccess(LoginString).ReadList(CurrentEntry.ReadAccess, false);

            User user = SessionManagement.CurrentUser(this);
            ownerSelections.Clear();
            readAccessSelections.Clear();
            // Users without the private-entries right are offered only the option with an empty
            // field value for owner and read access, and if none exists that list stays empty;
            // users with the right are offered every option.
            if (!user.Rights.AllowPrivateEntries.Value)
            {
                ArrayList ownerOption = new ArrayList();
                foreach (Option option in ownerOptions)
                {
                    if (option.FieldValue.Length == 0)
                    {
                        ownerOption.Add(option.DisplayValue);
                        ownerOption.Add(option.FieldValue);
                        ownerSelections.Add(ownerOption);
                        break;
                    }
                }
                ownerOption = new ArrayList();
                foreach (Option option in readOptions)
                {
                    if (option.FieldValue.Length == 0)
                    {
                        ownerOption.Add(option.DisplayValue);
                        ownerOption.Add(option.FieldValue);
                        readAccessSelections.Add(ownerOption);
                        break;
                    }
                }
            }
            else
            {
                foreach (Option option in ownerOptions)
                {
                    ArrayList ownerOption = new ArrayList();
                    ownerOption.Add(option.DisplayValue);
                    ownerOption.Add(option.FieldValue);
                    ownerSelections.Add(ownerOption);
                }
                foreach (Option option in readOptions)
                {
                    ArrayList ownerOption = new ArrayList();
                    ownerOption.Add(option.DisplayValue);
                    ownerOption.Add(option.FieldValue);
                    readAccessSelections.Add(ownerOption);
                }
            }

            //load category option
            OptionList categoryOption = abMaster.CreateOptionAccess(LoginString).ReadList(this.CurrentEntry.Category);
            // Categories are offered in full, whatever the user's rights.
            foreach (Option option in categoryOption)
            {
                ArrayList categoryData = new ArrayList();
                categoryData.Add(option.DisplayValue);
                categoryData.Add(option.FieldValue);
                CategorySelections.Add(categoryData);
            }
        }

        /// <summary>
        /// Picks the default-document reader by the parent's object type code: 2, 3 and 4 use the
        /// CS case, opportunity and campaign readers, and any other code falls back to the address
        /// book entry reader, each for the current user.
        /// </summary>
        private DefaultDocument GetDefaultDocument(int modulType)
        {
            DocumentAccess docAcc = abMaster.CreateDocumentAccess(LoginString);
            switch (modulType)
            {
                case 2:
                    return docAcc.ReadDefaultCSCaseDocument(CurrentUser.Key);
                case 3:
                    return docAcc.ReadDefaultOpportunityDocument(CurrentUser.Key);
                case 4:
                    return docAcc.ReadDefaultCampaignDocument(CurrentUser.Key);
                default: 
                    return docAcc.ReadDefaultAbEntryDocument(CurrentUser.Key);
            }
        }

        /// <summary>
        /// Fills the form from CurrentCompanyLibDoc the way displayDocForm does, but without date
        /// and time, and reads the hyperlink text from the company library document note.
        /// </summary>
        private void displayCompanyLibDocForm()
        {
            bool isHyperlinkType = (CurrentCompanyLibDoc.DataType == LibraryDataType.Hyperlink) ? true : false;

            docName.Value = CurrentCompanyLibDoc.Name.Value;
            docName.MaxLength = CurrentCompanyLibDoc.Name.MaximumCharacters;
            dochyperlink.Value = (isHyperlinkType) ? abMaster.CreateCompanyLibAccess(LoginString).ReadDocumentNote(CurrentCompanyLibDoc.Key) : "";
            // The hyperlink length limit here is a fixed value rather than one taken from a
            // field's MaximumCharacters.
            dochyperlink.MaxLength = 7999;

            textSelectedOwner.Value = CurrentCompanyLibDoc.Owner.Value;
            textSelectedRead.Value = CurrentCompanyLibDoc.ReadAccess.Value;
            strInitOwner = CurrentCompanyLibDoc.Owner.Value;
            strInitRead = CurrentCompanyLibDoc.ReadAccess.Value;

            OptionList ownerOptions = abMaster.CreateOptionAccess(LoginString).ReadList(CurrentCompanyLibDoc.Owner, false);
            OptionList readOptions = abMaster.CreateOptionAccess(LoginString).ReadList(CurrentCompanyLibDoc.ReadAccess, false);

            User user = SessionManagement.CurrentUser(this);
            ownerSelections.Clear();
            readAccessSelections.Clear();
            // Without the private-entries right, the restriction matches the option whose display
            // text is exactly "Public", unlike the ordinary form, which matches an empty field
            // value.
            if (!user.Rights.AllowPrivateEntries.Value)
            {
                ArrayList ownerOption = new ArrayList();
                foreach (Option option in ownerOptions)
                {
                    if (option.DisplayValue == "Public")
                    {
                        ownerOption.Add(option.DisplayValue);
                        ownerOption.Add(option.FieldValue);
                        ownerSelections.Add(ownerOption);
                        break;
                    }
                }
                ownerOption = new ArrayList();
                foreach (Option option in readOptions)
                {
                    if (option.DisplayValue == "Public")
                    {
                        ownerOption.Add(option.DisplayValue);
                        ownerOption.Add(option.FieldValue);
                        readAccessSelections.Add(ownerOption);
                        break;
                    }
                }
            }
            else
            {
                foreach (Option option in ownerOptions)
                {
                    ArrayList ownerOption = new ArrayList();
                    ownerOption.Add(option.DisplayValue);
                    ownerOption.Add(option.FieldValue);
                    ownerSelections.Add(ownerOption);
                }
                foreach (Option option in readOptions)
                {
                    ArrayList ownerOption = new ArrayList();
                    ownerOption.Add(option.DisplayValue);
                    ownerOption.Add(option.FieldValue);
                    readAccessSelections.Add(ownerOption);
                }
            }

            //load category option
            OptionList categoryOption = abMaster.CreateOptionAccess(LoginString).ReadList(this.CurrentCompanyLibDoc.Category);
            foreach (Option option in categoryOption)
            {
                ArrayList categoryData = new ArrayList();
                categoryData.Add(option.DisplayValue);
                categoryData.Add(option.FieldValue);
                CategorySelections.Add(categoryData);
            }
            // The category is set after its option list is built, whereas the ordinary form sets
            // it before.
            textSelectedCategory.Value = this.CurrentCompanyLibDoc.Category.Value;
            this.strSelectCategory = textSelectedCategory.Value;
        }

        /// <summary>
        /// Both save paths rely on Page_Load having already loaded the record and set the mode
        /// flags for this postback.
        /// </summary>
        protected void btnOk_OnClick(object sender, EventArgs e)
        {
            if (isCompanyLib)
            {
                saveCompanyLibDoc();
            }
            else
            {
                saveDoc();
            }
        }

        /// <summary>
        /// Rebuilds CurrentEntry from the posted controls, checks the date and the description
        /// length, then inserts or updates the hyperlink document and redirects to its details
        /// page; any validation or save failure is shown in erMsg and the page stays open.
        /// </summary>
        private void saveDoc()
        {
            if (isNewDoc)
            {
                // A new Document is built again here because the one from displayDocForm only
                // lived for the first request.
                CurrentEntry = new Document(m_ParentKey);
            }

            CurrentEntry.Description.Value = docName.Value;
            // Owner and read access are copied only when the field reports itself modifiable;
            // otherwise the loaded values are kept.
            if (CurrentEntry.Owner.Modifiable)
            {
                CurrentEntry.Owner.Value = textSelectedOwner.Value;
            }
            if (CurrentEntry.ReadAccess.Modifiable)
            {
                CurrentEntry.ReadAccess.Value = textSelectedRead.Value;
            }
            DateTime tDt = DateTime.Now;
            try
            {
                // The date must be three dash-separated integers; fewer parts, non-numbers, an
                // unparsable tick count or an impossible date all throw and land in the catch
                // below.
                String Date = textSelectedDate.Value;
                string[] ArrayDate = Date.Split('-');
                string year = ArrayDate[0];
                string month = ArrayDate[1];
                string day = ArrayDate[2];

                // Hour and minute come from the tick value built in displayDocForm, and its
                // 1900-01-01 date is discarded. Example: ticks for 14:30 on that day plus a posted
                // date Y-M-D give Y-M-D 14:30:00, stored as text with .000 milliseconds.
                long ticks = long.Parse( textSelectedTime.Value);
                DateTime dt = new DateTime(ticks);

                int Time_Hour = dt.Hour;
                int Time_Minutes = dt.Minute;
                tDt = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day), Time_Hour, Time_Minutes, 0);
                string targetTime = tDt.ToString("yyyy-MM-dd HH:mm:ss.000");
                CurrentEntry.DateTime.Value = targetTime;
            }
            catch (Exception)
            {
                // The date label, with its trailing colon and spaces trimmed, is inserted into the
                // localized invalid-date message.
                string strMessage = String.Format(m_StrMgr.GetString(-1, "MSG_CS_INVALID_DATE_FORMAT", true), interfaceStringDate.TrimEnd(": ".ToCharArray()));
                erMsg.Text = "<b style='color:red'>*" + strMessage + "</b>";
                erMsg.Visible = true;
                return;
            }

            CurrentEntry.Category.Value = textSelectedCategory.Value;
          
            // Over-long description text stops the save here with a message naming the field's
            // limit.
            if (tDesc.Value.Length > CurrentEntry.LongDescription.MaximumCharacters)
            {
                String Error = String.Format(m_StrMgr.GetString(-1, "MSG_DOC_DESCRT_TXT_TOO_LONG", true), this.CurrentEntry.LongDescription.MaximumCharacters);
                erMsg.Text = "<b style='color:red'>*" + Error + "</b>";
                erMsg.Visible = true;
                return ;
            }
            CurrentEntry.LongDescription.Value = tDesc.Value;

            // OperationStart returns a status that OperationEnd must receive; OperationEnd is
            // called on both the success and failure paths, and before the redirect on success.
            String status = ValrariaSession.AbMaster.OperationStart(ValrariaSession.LoginString);
            try
            {
                AddressBookMaster abMaster = ValrariaSession.AbMaster;

                if (isNewDoc)
                {
                    // The hyperlink text travels as a separate argument to the insert or update
                    // call rather than as a field of CurrentEntry.
                    abMaster.CreateDocumentAccess(LoginString).InsertHyperlinkDocument(CurrentEntry, dochyperlink.Value);
                }
                else
                {
                    abMaster.CreateDocumentAccess(LoginString).UpdateHyperlinkDocument(CurrentEntry, dochyperlink.Value);
                }

                ValrariaSession.AbMaster.OperationEnd(ValrariaSession.LoginString, status);
                // Keys are URL-encoded before being passed to the details URL builder.
                Redirection.MobileRedirect(this, UrlManagement.DocDetailsUrl(HttpUtility.UrlEncode(this.CurrentEntry.Key),HttpUtility.UrlEncode(this.m_ParentKey)) );
            }
            catch (Exception exc)
            {
                ValrariaSession.AbMaster.OperationEnd(ValrariaSession.LoginString, status);
                String Message = m_StrMgr.GetString(-1, "MSG_ABOOK_SAVING_DOC", true) + " " + exc.Message;
                erMsg.Text = "<b style='color:red'>*" + Message + "</b>";
                erMsg.Visible = true;
            }
        }

        /// <summary>
        /// Applies the posted values to CurrentCompanyLibDoc, rejects a new name that already
        /// exists in the folder, updates the record and its hyperlink note, then redirects back to
        /// where the user came from.
        /// </summary>
        private void saveCompanyLibDoc()
        {
            AddressBookMaster abMaster = ValrariaSession.AbMaster;
            CompanyLibAccess cLibAccess = abMaster.CreateCompanyLibAccess(LoginString);

            bool isInsertDocumentOperation = false;
            // A duplicate-name check is needed only when the name changes in more than letter case
            // or surrounding spaces; renaming "Report" to " report " skips the check.
            if (CurrentCompanyLibDoc.Name.Value.Trim().ToLower() != docName.Value.Trim().ToLower())
            {
                isInsertDocumentOperation = true;
            }
            
            CurrentCompanyLibDoc.Name.Value = docName.Value;
            if (CurrentCompanyLibDoc.Owner.Modifiable)
            {
                CurrentCompanyLibDoc.Owner.Value = textSelectedOwner.Value;
            }
            if (CurrentCompanyLibDoc.ReadAccess.Modifiable)
            {
                CurrentCompanyLibDoc.ReadAccess.Value = textSelectedRead.Value;
            }
            CurrentCompanyLibDoc.Category.Value = textSelectedCategory.Value;
            // The folder's entries are read before the try block, so a failure here is not turned
            // into an erMsg message.
            CompanyLibInfoList docList = cLibAccess.ReadList(folderKey.Value, null);
            try
            {
                if (isInsertDocumentOperation)
                {
                    foreach (CompanyLibInfo doc in docList)
                    {
                        // This comparison is exact and case-sensitive: with the name changed to
                        // "Plan", an existing "Plan" throws while an existing "plan" does not.
                        if (String.Compare(doc.Name.Value, CurrentCompanyLibDoc.Name.Value, false) == 0)
                        {
                            // Throwing routes the duplicate-name message through the catch below,
                            // which prefixes it with the general saving error.
                            throw new Exception(m_StrMgr.GetString(-1, "MSG_CLIB_DUPNAME_EXIST", true));
                        }
                    }
                }
                // The record is written first, then the hyperlink text as the document's note.
                cLibAccess.Update(CurrentCompanyLibDoc);
                string hyperLink = dochyperlink.Value;
                cLibAccess.UpdateDocumentNote(CurrentCompanyLibDoc.Key, hyperLink);

                // Redirect targets follow the same three cases as backUrl in Page_Load.
                if (isFromCLibSearchReslut)
                {
                    Redirection.MobileRedirect(this, "/Content/CompanyLibrary/TSearchResults.aspx?key=" + HttpUtility.UrlEncode(folderKey.Value));
                }
                else if (folderKey != null)
                {
                    Redirection.MobileRedirect(this, "/Content/CompanyLibrary/TDefault.aspx?key="+HttpUtility.UrlEncode(folderKey.Value));
                }
                else
                {
                    Redirection.MobileRedirect(this, UrlManagement.CLibraryListUrl());
                }
            }
            catch (Exception ex)
            {
                String Message = m_StrMgr.GetString(-1, "MSG_ABOOK_SAVING_DOC", true) + " " + ex.Message;
                erMsg.Text = "<b style='color:red'>*" + Message + "</b>";
                erMsg.Visible = true;
            }
        }
    }
}
