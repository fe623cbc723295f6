/*
 * A mobile page that creates a document record with an uploaded file, or edits an existing one and
 * optionally replaces its file. Page_Load runs on every request. It checks the session, loads the
 * localized labels and reads "docKey" and "parentkey" from the request. An empty docKey builds a
 * new Document under the parent key; otherwise the existing entry is read by key. On the first
 * request only, displayDocForm fills the inputs and the owner, read-access and category lists that
 * the markup renders. On postback, btnOk_OnClick runs saveDoc, which copies the posted values back
 * into CurrentEntry, validates them and inserts or updates inside an OperationStart/OperationEnd
 * pair before redirecting to the document list.
 */
namespace Valraria.Wireless.Content.Documents
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using RenvaZa;
    using Valraria.Data;
    using Valraria.Web;

    /// <summary>
    /// Protected fields are set during Page_Load and displayDocForm and are read by the page markup
    /// when it renders.
    /// </summary>
    public class TDocUpload : MaxWirelessPage
    {
        protected string interfaceStringTitle;

        #region .   Controls   .
        protected HtmlAnchor A2;
        protected HtmlInputText docName;
        protected HtmlForm formModifyHyperlinkDoc;
        protected HtmlInputHidden textSelectedOwner;
        protected HtmlInputHidden textSelectedRead;
        protected HtmlInputHidden textSelectedCategory;
        protected Literal erMsg;
        protected FileUpload selectFile;
        protected HtmlTextArea tDesc;

        #endregion

        /// <summary>
        /// Rebuilt on every request in Page_Load, either as a new Document or as the first match
        /// for docKey; saveDoc writes the posted values into it.
        /// </summary>
        private Document CurrentEntry;

        private CompanyLibDocInfo CurrentCompanyLibDoc;

        private Encodable folderKey;

        private StrResourceMgr m_StrMgr;

        protected AddressBookMaster abMaster;

        /// <summary>
        /// An empty m_DocumentKey means a new document. m_ParentKey seeds the new Document, picks
        /// the default settings and builds the redirect and back URLs.
        /// </summary>
        protected string m_DocumentKey, m_ParentKey;
        /// <summary>
        /// Recomputed on every request from docKey, so saveDoc on a postback sees the same
        /// new-or-existing decision as the first load.
        /// </summary>
        protected bool isNew = false;

        protected String interfaceStringCancel = "",
                         interfaceStringSave = "",
                        interfaceStringName = "",
                        interfaceStringOwner = "",
                        interfaceStringRead = "",
                        interfaceStringCategory = "",
                        interfaceStringSelectFile = "",
                        interfaceStringDescription = "",
                        interfaceStringWarnEmptyName = "",
                        interfaceStringWarnEmptySelectFile = "",
                        interfaceStringWarnFileSizeTooBig = "",
                        interfaceStringWarnMaxFileSize = "";

        /// <summary>
        /// Each element is a two-item ArrayList holding the display text first and the stored field
        /// value second; readAccessSelections and CategorySelections use the same shape.
        /// </summary>
        protected ArrayList ownerSelections = new ArrayList();
        protected ArrayList readAccessSelections = new ArrayList();
        protected string strInitOwner = "";
        protected string strInitRead = "";
        protected string strSelectDate = "";
        protected string strCreator = "";
        protected ArrayList CategorySelections = new ArrayList();
        protected string strSelectCategory = "";
        protected string backUrl = "";
        /// <summary>
        /// The limit is multiplied by 1024 to give bytes, matching the check in saveDoc; a limit of
        /// 2048 becomes "2097152".
        /// </summary>
        protected string docSizeLimit = (MaxData.GetDocumentSizeLimit() * 1024).ToString();

        protected void Page_Load(object sender, System.EventArgs e)
        {
            //Check the session
            SessionManagement.CheckAccess(this);
            //Clear the variable in the session
            BackLinkManagement.ClearSubst(this);
            // Save the back link

            BackLinkManagement.setBackLinkUrl(this, "blDocUploadPage");
            // Every label below is looked up through this manager, which is taken from the
            // session.
            m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];

            interfaceStringTitle = m_StrMgr.GetString(-1, "GEN_DOC_EDIT_DOC", true);

            interfaceStringCancel = m_StrMgr.GetString(-1, "GEN_TXT_CANCEL", true); //"Cancel";
            interfaceStringSave = m_StrMgr.GetString(-1, "GEN_TXT_SAVE", true); // Save
            interfaceStringName = m_StrMgr.GetString(-1, "FLD_DOC_NAME", true) + ":"; //"Name:";
            interfaceStringOwner = m_StrMgr.GetString(-1, "FLD_ABOOK_FULL_ACCESS2", true) + ":";
            interfaceStringRead = m_StrMgr.GetString(-1, "FLD_ABOOK_READ_ACCESS2", true) + ":";
            interfaceStringCategory = m_StrMgr.GetString(-1, "FLD_DOC_CATEGORY", true) + ":"; //"Category:";
            interfaceStringSelectFile = m_StrMgr.GetString(-1, "GEN_TXT_SELECT_FILE", true) + ":"; // "Select File:";
            interfaceStringDescription = m_StrMgr.GetString(-1, "GEN_TXT_DESCRIPTION", true) + ":"; //"Description:";

            interfaceStringWarnEmptyName = "*" + m_StrMgr.GetString(-1, "MSG_EMTPY_NAME", true);// "*Name cannot be empty!";
            interfaceStringWarnEmptySelectFile = "*" + m_StrMgr.GetString(-1, "MSG_SELECTFILE_BLANK", true); // "*You must specify a file!";
            // The too-big text is formatted with the raw limit, while the max-size text divides it
            // by 1024, so a limit of 5120 shows 5120 and 5 respectively.
            interfaceStringWarnFileSizeTooBig = string.Format(m_StrMgr.GetString(-1, "MSG_FILE_TOO_BIG", true), MaxData.GetDocumentSizeLimit());
            interfaceStringWarnMaxFileSize = string.Format(m_StrMgr.GetString(-1, "MSG_MAX_UPLOAD_FILE_SIZE", true), MaxData.GetDocumentSizeLimit() / 1024);

            // Missing query values become empty strings, so the String.Empty comparison below
            // decides new versus existing.
            m_DocumentKey = ((Request["docKey"] == null) ? string.Empty : Request["docKey"]);
            m_ParentKey = ((Request["parentkey"] == null) ? string.Empty : Request["parentkey"]);
            abMaster = Valraria.Web.ValrariaSession.AbMaster;

            String strSessionString = SessionManagement.LoginString(this);

            if (m_DocumentKey == String.Empty)
            {
                // A new entry only receives the parent key here; its date, creator defaults and
                // fields are filled later by displayDocForm and saveDoc.
                CurrentEntry = new Document(m_ParentKey);
                isNew = true;
                interfaceStringTitle = m_StrMgr.GetString(-1, "GEN_TITLE_NEW_DOCUMENT", true);
            }
            else
            {
                // When no document matches the key, Page_Load returns at once, skipping the form
                // fill and the back-link setup, and CurrentEntry stays unset.
                DocumentList docList = abMaster.CreateDocumentAccess(strSessionString).ReadList(Search.KEY(m_DocumentKey));
                if (docList.Count > 0)
                {
                    CurrentEntry = docList[0];
                }
                else
                {
                    return;
                }
            }

            // The form is filled only on the first request, so on postback the controls keep the
            // posted values that saveDoc reads.
            if (!IsPostBack)
            {
                displayDocForm();
            }

            // set back Link
            backUrl = BackLinkManagement.BackUrl;
            // if it is a new document, back to the search results page
            if (isNew && backUrl.Contains("TDetails.aspx"))
            {
                // A new document started from a details page returns to the search results
                // instead, with both key and parentkey set to the parent key.
                backUrl = strAppPath + "/Content/Documents/TSearchResults.aspx?key=" + Server.UrlEncode(m_ParentKey) +
                      "&parentkey=" + Server.UrlEncode(m_ParentKey);
            }
        }

        private void displayDocForm()
        {
            Valraria.Portal.Shared.TimeZoneHelper.GetLoginUserTimeZoneHelper("__cu");

            // this is for new document, date and creator
            DateTime dateString = DateTime.Now;
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // Produces a date pattern without the weekday, followed by the culture's short time,
            // e.g. a date then "14:05" under a 24-hour culture.
            string dateFormat = MaxData.GetDatePatternWithoutWeekday(culture) + " " + culture.DateTimeFormat.ShortTimePattern;
            if (isNew)
            {
                strSelectDate = m_StrMgr.GetString(-1, "GEN_NOTE_DATE_TIME", true) + ": " + dateString.ToString(dateFormat, culture);
                strCreator = m_StrMgr.GetString(-1, "FLD_NOTE_CREATOR", true) + ": " + CurrentUser.DisplayName;
            }
            else // for display existing notes(creator may not be the current user! display the real creator)
            {
                // The stored date string is parsed with the current culture; saveDoc writes new
                // dates as "yyyy-MM-dd HH:mm:ss.000".
                dateString = DateTime.Parse(CurrentEntry.DateTime.Value);
                strSelectDate = m_StrMgr.GetString(-1, "GEN_NOTE_DATE_TIME", true) + ": " + dateString.ToString(dateFormat, culture);
                UserAccess userCaccess = abMaster.CreateUserAccess(LoginString);
                strCreator = m_StrMgr.GetString(-1, "FLD_NOTE_CREATOR", true) + ": " + MaxData.getUserDisplayNameByKey(this, userCaccess, CurrentEntry.Creator.Value);
            }

            //Document Name
            docName.Value = CurrentEntry.Description.Value;
            // Input limits come from the field metadata. The textarea has no MaxLength property,
            // so its limit goes in as a raw attribute, and saveDoc checks its length again on the
            // server.
            docName.MaxLength = CurrentEntry.Description.MaximumCharacters;

            //Description
            tDesc.Value = CurrentEntry.LongDescription.Value;
            tDesc.Attributes.Add("maxlength", CurrentEntry.LongDescription.MaximumCharacters.ToString());

            //Owner and Read selects
            if (isNew)
            {
                // copy defaults from configured default document type
                DefaultDocument def = GetDefaultDocument(ObjectType.GetObjectType(this.m_ParentKey));
                if (def != null)
                {
                    // The hidden fields carry the chosen owner, read access and category to the
                    // postback, where saveDoc reads them; if no default exists they stay empty.
                    this.textSelectedOwner.Value = def.Owner.Value;
                    this.textSelectedRead.Value = def.ReadAccess.Value;
                    this.textSelectedCategory.Value = def.Category.Value;
                    strInitOwner = def.Owner.Value;
                    strInitRead = def.ReadAccess.Value;
                    strSelectCategory = def.Category.Value;
                }
            }
            else
            {
                this.textSelectedOwner.Value = CurrentEntry.Owner.Value;
                this.textSelectedRead.Value = CurrentEntry.ReadAccess.Value;
                this.textSelectedCategory.Value = CurrentEntry.Category.Value;
                strInitOwner = CurrentEntry.Owner.Value;
                strInitRead = CurrentEntry.ReadAccess.Value;
                strSelectCategory = textSelectedCategory.Value;
            }

            //Document Owner list
            OptionList lstOwner = abMaster.CreateOptionAccess(LoginString).ReadList(CurrentEntry.Owner, false);

            //Document Read List
            OptionList lstRead = abMaster.CreateOptionAccess(LoginString).ReadList(CurrentEntry.ReadAccess, false);
            User user = SessionManagement.CurrentUser(this);

            // Cleared before refilling; CategorySelections below is not cleared and relies on
            // being filled once per request.
            ownerSelections.Clear();
            readAccessSelections.Clear();

            // Without the private-entries right, each list gets at most one item, namely the first
            // option whose field value is empty, and stays empty if there is none. Users with the
            // right get every option.
            if (!user.Rights.AllowPrivateEntries.Value)
            {
                ArrayList owner;
                foreach (Option opt in lstOwner)
                {
                    if (opt.FieldValue.Length == 0)
                    {
                        owner = new ArrayList();
                        owner.Add(opt.DisplayValue);
                        owner.Add(opt.FieldValue);
                        ownerSelections.Add(owner);
                        break;
                    }
                }
                foreach (Option opt in lstRead)
                {
                    if (opt.FieldValue.Length == 0)
                    {
                        owner = new ArrayList();
                        owner.Add(opt.DisplayValue);
                        owner.Add(opt.FieldValue);
                        readAccessSelections.Add(owner);
                        break;
                    }
                }
            }
            else
            {
                foreach (Option ownerOption in lstOwner)
                {
                    ArrayList array = new ArrayList();
                    array.Add(ownerOption.DisplayValue);
                    array.Add(ownerOption.FieldValue);
                    ownerSelections.Add(array);
                }
                foreach (Option readOption in lstRead)
                {
                    ArrayList array = new ArrayList();
                    array.Add(readOption.DisplayValue);
                    array.Add(readOption.FieldValue);
                    readAccessSelections.Add(array);
                }
            }


            // Categories are always offered in full, whatever the user's rights.
            OptionList lstCategory = abMaster.CreateOptionAccess(LoginString).ReadList(CurrentEntry.Category);
            foreach (Option opt in lstCategory)
            {
                ArrayList category = new ArrayList();
                category.Add(opt.DisplayValue);
                category.Add(opt.FieldValue);
                CategorySelections.Add(category);
            }
        }

        /// <summary>
        /// Chooses which default-document settings to read for the current user, based on the
        /// parent's object type: 2, 3 and 4 use the case, opportunity and campaign readers, and any
        /// other value falls back to the address-book entry reader.
        /// </summary>
        private Valraria.Data.DefaultDocument GetDefaultDocument(int modulType)
        {
            DocumentAccess docAccess = abMaster.CreateDocumentAccess(LoginString);
            switch (modulType)
            {
                case 2:
                    return docAccess.ReadDefaultCSCaseDocument(CurrentUser.Key);
                case 3:
                    return docAccess.ReadDefaultOpportunityDocument(CurrentUser.Key);
                case 4:
                    return docAccess.ReadDefaultCampaignDocument(CurrentUser.Key);
                default:
                    return docAccess.ReadDefaultAbEntryDocument(CurrentUser.Key);
            }
        }

        protected void btnOk_OnClick(Object sender, EventArgs e)
        {
            saveDoc();
        }

        /// <summary>
        /// All field copying and validation happens before OperationStart, so the early returns for
        /// a bad description never open an operation.
        /// </summary>
        private void saveDoc()
        {
            CurrentEntry.Description.Value = docName.Value;
            // Owner and read access are written only when their fields allow it, while the name
            // and category are always overwritten with the posted values.
            if (CurrentEntry.Owner.Modifiable)
            {
                CurrentEntry.Owner.Value = textSelectedOwner.Value;
            }
            if (CurrentEntry.ReadAccess.Modifiable)
            {
                CurrentEntry.ReadAccess.Value = textSelectedRead.Value;
            }

            if (isNew)
            {
                // New documents are stamped with the server's current local time in a fixed,
                // culture-independent format.
                DateTime inputDateTime = DateTime.Now;
                try
                {
                    string validTranslatedShowTime = inputDateTime.ToString("yyyy-MM-dd HH:mm:ss.000");
                    CurrentEntry.DateTime.Value = validTranslatedShowTime;
                }
                catch (Exception ex)
                {
                    string strDateTimeParseWarning = ex.Message;
                    erMsg.Text = "<b style='color:red'>*" + strDateTimeParseWarning + "</b>";
                    erMsg.Visible = true;
                    return;
                }
            }
            CurrentEntry.Category.Value = this.textSelectedCategory.Value;


            // On a too-long description the method returns with the error shown and nothing
            // stored, and the posted values remain in the form.
            if (tDesc.Value.Length > CurrentEntry.LongDescription.MaximumCharacters)
            {
                string errorTooLong = m_StrMgr.GetString(-1, "MSG_ABOOK_DESCRIPTION_TOO_LONG", true) + CurrentEntry.LongDescription.MaximumCharacters;
                erMsg.Text = "<b style='color:red'>*" + errorTooLong + "</b>";
                erMsg.Visible = true;
                return;
            }

            CurrentEntry.LongDescription.Value = tDesc.Value;
            // The returned key must be passed to OperationEnd. The success path, the size-limit
            // return and the catch block all do this.
            string key = Valraria.Web.ValrariaSession.AbMaster.OperationStart(Valraria.Web.ValrariaSession.LoginString);
            try
            {

                // RFC12479: Apply upload and file limits defined in registry on import document
                byte[] fileBytes = selectFile.FileBytes;
                AddressBookMaster abMaster = Valraria.Web.ValrariaSession.AbMaster;
                MemoryStream contentStream = new MemoryStream(fileBytes);

                // The limit is in KB, so with 1024 the cutoff is 1,048,576 bytes and a file one
                // byte larger is rejected before anything is written.
                long binarySize = selectFile.FileContent.Length;

                if (binarySize > MaxData.GetDocumentSizeLimit() * 1024)
                {
                    String docImportTooLarge = "*" + m_StrMgr.GetString(-1, "MSG_ABOOK_ATTACH_TOO_LARGE", true) + MaxData.GetDocumentSizeLimit() + "KB.";
                    erMsg.Text = "<b style='color:red'>" + docImportTooLarge + "</b>";
                    Valraria.Web.ValrariaSession.AbMaster.OperationEnd(Valraria.Web.ValrariaSession.LoginString, key);
                    erMsg.Visible = true;
                    return;
                }

                // A new document is inserted together with its file. An existing one has its
                // fields updated first, and its file data is replaced only when a file name was
                // posted.
                if (isNew)
                {
                    abMaster.CreateDocumentAccess(LoginString).Insert(CurrentEntry, selectFile.FileName, contentStream);
                }
                else
                {
                    abMaster.CreateDocumentAccess(LoginString).Update(CurrentEntry);
                    if (selectFile.FileName != "")
                    {
                        abMaster.CreateDocumentAccess(LoginString).SetData(CurrentEntry.Key, selectFile.FileName, contentStream);
                    }
                }
                // The operation is closed and the back link cleared before redirecting to the
                // document list for this entry and its parent.
                Valraria.Web.ValrariaSession.AbMaster.OperationEnd(Valraria.Web.ValrariaSession.LoginString, key);
                BackLinkManagement.Clear(this, "blDocUploadPage");
                Redirection.MobileRedirect(this,
                    UrlManagement.DocListAllUrl(new Encodable(this, "key", true, CurrentEntry.Key), new Encodable(this, "parentkey", true, m_ParentKey)));
            }
            catch (Exception ex)
            {
                // Any exception raised by the file or storage calls closes the operation and shows
                // its message after the localized save-failure text.
                Valraria.Web.ValrariaSession.AbMaster.OperationEnd(Valraria.Web.ValrariaSession.LoginString, key);
                String docImportFailForm = m_StrMgr.GetString(-1, "MSG_ABOOK_SAVING_DOC", true) + " " + ex.Message;
                erMsg.Text = "<b style='color:red'>*" + docImportFailForm + "</b>";
                erMsg.Visible = true;
                return;
            }
        }
    }
}
