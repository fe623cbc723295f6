/*
 * Renders the properties page for one document: either a regular document given by key and
 * parentkey, or a company library document given by companyLibDocKey and folderKey. It also serves
 * page methods that show a stored email document. Page_Load reads the query string, sets flags
 * from the user's rights and calls DisplayTombstone. That method loads the record, fills
 * strDisplayText through DisplayDocument or DisplayCompanyLibDoc, and sets the view, modify and
 * replace URLs and the hide flags that the markup reads. GetEmailContent builds the email's HTML
 * and keeps the message in session under a generated id, which its download links use and
 * CleanEmailSession removes.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.SessionState;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Services;

using Valraria;
using RenvaZa;
using Valraria.Data;
using Valraria.Web;

namespace Valraria.Wireless.Content.Documents
{
    /// <summary>
    /// Shows the properties of a document or of a company library document.
    /// </summary>
    public partial class TDetails : MaxWirelessPage
    {
        private string CurrentAction = "-none-";

        // Local page variables.
        public const bool DoNotShowEmptyRows = true;
        private string Title;
        /// <summary>
        /// Key of the regular document being shown, parsed from the "key" query value; it stays
        /// null when that value is absent.
        /// </summary>
        protected Encodable CurrentKey;
        /// <summary>
        /// Key of the containing folder from "parentkey"; it is passed on to the email, delete,
        /// hyperlink-edit and replace pages.
        /// </summary>
        private Encodable ParentKey;
        /// <summary>
        /// Set only by the regular-document branch of DisplayTombstone; it stays null for a company
        /// library document, and SendEmailDoc and the video check read it.
        /// </summary>
        private Document CurrentEntry;
        /// <summary>
        /// Company library record loaded by DisplayTombstone when isCompanyLib is true.
        /// </summary>
        private CompanyLibDocInfo CurrentCompanyLibDoc;
        /// <summary>
        /// Raw companyLibDocKey request value, or empty when absent; a non-empty value switches the
        /// page to company library mode.
        /// </summary>
        protected string m_CompanyLibDocKey;
        /// <summary>
        /// Read only in company library mode and passed to the hyperlink editor so it can return to
        /// the same folder.
        /// </summary>
        private Encodable folderKey;
        /// <summary>
        /// Document access created in DisplayTombstone for the regular branch and used to look the
        /// entry up by CurrentKey.
        /// </summary>
        private DocumentAccess eAccess;
        /// <summary>
        /// Taken from session in Page_Load; the Display methods use it for every label, so they
        /// must run after it is set.
        /// </summary>
        private StrResourceMgr m_StrMgr;
        protected System.Web.UI.HtmlControls.HtmlAnchor Ae;
        protected System.Web.UI.HtmlControls.HtmlAnchor Ad;
        /// <summary>
        /// Set when the user has no email address or the document type cannot be emailed; the
        /// markup reads it to hide the email action.
        /// </summary>
        protected bool hideEmailButton = false;
        /// <summary>
        /// Starts from the delete right and may be set again while the owner is checked; nothing in
        /// this page sets it back to false.
        /// </summary>
        protected bool hideDelete = false;
        /// <summary>
        /// Set when the shown document is a hyperlink, in which case strViewUrl holds the link
        /// target and not a download address.
        /// </summary>
        protected bool isHyperlink = false;
        /// <summary>
        /// Set for regular documents of type 3, whose view URL is the in-page anchor that
        /// GetEmailContent fills.
        /// </summary>
        protected bool isEmailDoc = false;
        /// <summary>
        /// Set in Page_Load before the company library pass of DisplayTombstone; it selects the
        /// branch there and blanks the Replace label afterwards.
        /// </summary>
        protected bool isCompanyLib = false;
        protected HtmlForm FormDocDetail;

        /// <summary>
        /// Localised button labels filled in Page_Load; Replace and Modify are cleared to empty
        /// when the user may not use those actions.
        /// </summary>
        protected string interfaceStringCancel = "";
        protected string interfaceStringEmail = "";
        protected string interfaceStringDelete = "";
        protected string interfaceStringView = "";
        protected string interfaceStringModify = "";
        protected string interfaceStringReplace = "";
        protected string interfaceStringTitle = "";

        /// <summary>
        /// HTML built by DisplayDocument or DisplayCompanyLibDoc; values are HTML-encoded before
        /// they are appended.
        /// </summary>
        protected string strDisplayText = "";
        /// <summary>
        /// Target of the Open action; later steps in DisplayTombstone overwrite it, and it is
        /// cleared for video files.
        /// </summary>
        protected string strViewUrl = "";
        protected string strModifyUrl = "";
        protected string strReplaceUrl = "";

        /// <summary>
        /// Extensions compared exactly against the lower-cased DocumentType, so an entry with or
        /// without a leading dot matches only a value written the same way.
        /// </summary>
        private static string[] videoExtensions
            = {".3g2",
                ".3gp",
                ".asf",
                ".asx",
                ".avi",
                ".flv",
                ".m4v",
                ".mov",
                ".mp4",
                ".mpg",
                ".rm",
                "mkv",
                ".swf",
                ".vob",
                ".wmv",
                "mpeg",
                "asf",
                "vpg",
                "dif",
                "dlx",
                "dv",
                "fli",
                "m1v",
                "m2v",
                "m2ts",
                "mjpg",
                "moov",
                "mpe",
                "mpg4",
                "mv",
                "mv4",
                "qt",
                "qtc",
                "rmvb",
                "rv",
                ".ts",
                "vdo",
                "viv",
                "vob",
                "vivo",
                ".webm"//Feb.11(20), tracker# 12226, this extension works as Video but not through WINDOWS MEDIA PLAYER, only through a browser
            };
        /// <summary>
        /// Sets up labels, keys and rights, then loads the document through DisplayTombstone. The
        /// Replace/Modify blanking and the back URL must come after that call, because they depend
        /// on flags and keys that it reads or sets.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // in this page, a trace lines are WARNS:
            // this is done only because the trace is breaking at some operation and it fails silently
            //leave that entry!
            Trace.IsEnabled = false;
            Trace.TraceMode = System.Web.TraceMode.SortByTime;
            Trace.Warn("PageLoad started...");

            SessionManagement.CheckAccess(this);
            BackLinkManagement.ClearSubst(this);
            BackLinkManagement.setBackLinkUrl(this, "blDocDetailsPage");

            // String resource manager for internationalisation.
            m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];

            // Replace and Modify share one resource key, so both show the same text unless one is
            // blanked below.
            interfaceStringTitle = m_StrMgr.GetString(-1, "GEN_DOC_PROPERTIES", true);// "document properties")
            interfaceStringCancel = m_StrMgr.GetString(-1, "GEN_TXT_BACK", true);//Back
            interfaceStringEmail = m_StrMgr.GetString(-1, "MNU_TXT_EMAIL_DOCUMENT", true);//Email Document
            interfaceStringDelete = m_StrMgr.GetString(-1, "MNU_TXT_DELETE", true);//Delete
            interfaceStringView = m_StrMgr.GetString(-1, "GEN_TXT_OPEN", true);//Open
            interfaceStringReplace = m_StrMgr.GetString(-1, "GEN_DOC_EDIT", true);//Replace
            interfaceStringModify = m_StrMgr.GetString(-1, "GEN_DOC_EDIT", true);//Modify

            this.DataBind();

            // Encodable reads the named query value itself; the field stays null when the value is
            // missing.
            if (Request.QueryString["key"] != null)
            {
                CurrentKey = new Encodable(this, "key");
            }

            if (Request.QueryString["parentkey"] != null)
            {
                ParentKey = new Encodable(this, "parentkey");
            }

            // First setting of hideDelete; the owner check in the Display methods can only add to
            // it.
            if (!SessionManagement.CurrentUser(this).Rights.DocumentDelete.Value)
            {
                this.hideDelete = true;
            }

            Trace.Write("PageLoad init ended...");

            // Add logic for normal tombstone
            if (Request.QueryString["key"] != null && Request.QueryString["parentkey"] != null)
            {
                DisplayTombstone();
            }

            // Add logic for company library document tombstone.
            m_CompanyLibDocKey = Request["companyLibDocKey"] == null ? string.Empty : Request["companyLibDocKey"];
            if (m_CompanyLibDocKey != null && m_CompanyLibDocKey.Length > 0)
            {
                isCompanyLib = true;
                this.folderKey = new Encodable(this, "folderKey");
                // When the regular keys and companyLibDocKey are both supplied, DisplayTombstone
                // runs a second time and its company library output replaces strDisplayText from
                // the first pass.
                DisplayTombstone();
            }

            // Runs after DisplayTombstone because isEmailDoc is set there; Replace is hidden
            // without modify rights and for library or email documents.
            if (!CurrentUser.Rights.DocumentModify.Value
                || this.isCompanyLib
                || this.isEmailDoc)
            { 
                interfaceStringReplace = ""; 
            }

            if (!CurrentUser.Rights.DocumentModify.Value)
            {
                interfaceStringModify = "";
            }

            //refrencing the same BackURL stored at BackLinkManagement class....
            this.stringBackUrl = BackLinkManagement.BackUrl;
            // Returning to the upload or hyperlink-edit page after they sent the user here would
            // loop, so Back is pointed at the search results for the same key and parent instead.
            if (stringBackUrl.Contains("Documents/TDocUpload.aspx")
                || stringBackUrl.Contains("Documents/TEditHyperlinkDoc.aspx"))
            {
                stringBackUrl = this.strAppPath + "/Content/Documents/TSearchResults.aspx?key="
                                + Server.UrlEncode(CurrentKey.Value) + "&parentkey=" + Server.UrlEncode(ParentKey.Value);
            }

            // A blank or whitespace-only address counts as missing, because the value is trimmed
            // before its length is tested.
            if (CurrentUser.Details.EmailAddress.Value.Trim().Length == 0)
            {
                this.hideEmailButton = true;
            }
            Trace.Warn("PageLoad ended...");

        }

        /// <summary>
        /// Static page method called from the client. It works only through HttpContext's session,
        /// and returns null without a session master and an empty string when no document matches
        /// the key.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string GetEmailContent(string dockeyValue)
        {
            string emailContentString = "";

            System.Web.SessionState.HttpSessionState session = System.Web.HttpContext.Current.Session;

            if (ValrariaSession.AbMaster == null)
                return null;
            AddressBookMaster abMaster = ValrariaSession.AbMaster;
            string loginString = (string)session["loginString"];

            DocumentAccess dAccess = abMaster.CreateDocumentAccess(loginString);
            // Search by key; only the first match is used.
            DocumentList dList = dAccess.ReadList(Search.KEY(dockeyValue));
            StrResourceMgr mgr = (StrResourceMgr)session["StringResourceManager"];
            
            if (dList.Count > 0)
            {
                EmailAccess eAccess = abMaster.CreateEmailAccess(loginString);
                Email theMsg = eAccess.ReadEmailFromDocument(dList[0]);

                // Email records without their own timestamp take the document's timestamp, so the
                // Sent line always has a value to parse.
                if (theMsg.DateTime.IsNull)
                {
                    theMsg.DateTime = dList[0].DateTime;
                }

                string theMessageId = ImapUtility.GetNewMessageId();
                // The message is kept in session so DownloadFile.aspx and the embedded-image links
                // can read it by id; CleanEmailSession removes it under the same name.
                session["Message" + theMessageId] = theMsg;

                string emailContent = "<p>";
                // Hidden span carrying the message id in the returned markup, where client code
                // can find it.
                emailContent = emailContent + "<span id='__hide_max_email_mid__' style='display:none' value='" + theMessageId + "'></span>";

                string from = "<b>" + HttpUtility.HtmlEncode(mgr.GetString(-1, "GEN_CAL_FROM", true)) + "</b>";
                emailContent += from;
                emailContent = emailContent + "<br>" + HttpUtility.HtmlEncode(theMsg.From.Value) + "<br>";

                string sent = "<b>" + HttpUtility.HtmlEncode(mgr.GetString(-1, "GEN_TXT_SENT", true)) + "</b>";
                emailContent += sent;
                // The weekday is stripped from the culture's long date pattern. Longer tokens go
                // first: removing "ddd" from "dddd, MMMM" before "dddd" would leave "d, MMMM", a
                // day-of-month token. For en-US, "dddd, MMMM d, yyyy" becomes "MMMM d, yyyy", and
                // adding "h:mm tt" gives the final format.
                string format = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern;
                format = format.Replace(", dddd", "");
                format = format.Replace(", ddd", "");
                format = format.Replace("dddd, ", "");
                format = format.Replace("ddd, ", "");
                format = format.Replace("dddd", "");
                format = format.Replace("ddd", "");
                string dateString = theMsg.DateTime.Value;
                // Parsed with the current culture; a stored value in another format makes Parse
                // throw.
                DateTime dt = DateTime.Parse(dateString);
                dateString = dt.ToString(format + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);

                emailContent = emailContent + "<br>" + HttpUtility.HtmlEncode(dateString) + "<br>";

                string to = "<b>" + HttpUtility.HtmlEncode(mgr.GetString(-1, "GEN_ABOOK_EMAIL_TO", true)) + ":</b>";
                emailContent += to;
                emailContent = emailContent + "<br>" + HttpUtility.HtmlEncode(theMsg.To.Value) + "<br>";

                string cc = theMsg.Cc.Value;
                if (cc != null && cc.Length > 0)
                {
                    string ccstr = "<b>" + HttpUtility.HtmlEncode(mgr.GetString(-1, "GEN_ABOOK_EMAIL_CC", true)) + ":</b>";
                    emailContent += ccstr;
                    emailContent = emailContent + "<br>" + HttpUtility.HtmlEncode(cc) + "<br>";
                }

                string bcc = theMsg.Bcc.Value;
                if (bcc != null && bcc.Length > 0)
                {
                    string bccstr = "<b>" + HttpUtility.HtmlEncode(mgr.GetString(-1, "GEN_ABOOK_EMAIL_BCC", true)) + ":</b>";
                    emailContent += bccstr;
                    emailContent = emailContent + "<br>" + HttpUtility.HtmlEncode(bcc) + "<br>";
                }

                string subject = theMsg.Subject.Value;
                if (subject != null && subject.Length > 0)
                {
                    string sub = "<b>" + HttpUtility.HtmlEncode(mgr.GetString(-1, "GEN_ABOOK_EMAIL_SUBJECT", true)) + "</b>";
                    emailContent += sub;
                    emailContent = emailContent + "<br>" + HttpUtility.HtmlEncode(subject) + "<br>";
                }
                // The Attachments header is written when any attachment exists, even if every one
                // of them turns out to be an embedded image.
                if (theMsg.Attachments.Count > 0)
                {
                    string downloadaspx = Redirection.MobileApplicationPath(System.Web.HttpContext.Current.Request) + "/Content/Common/DownloadFile.aspx";
                    string att = "<b>" + HttpUtility.HtmlEncode(mgr.GetString(-1, "GEN_ABOOK_EMAIL_ATTACHED", true)) + "</b>";

                    emailContent += att;

                    for (int i = 0; i < theMsg.Attachments.Count; i++)
                    {
                        Attachment at = theMsg.Attachments[i];
                        // Embedded images are skipped here because ProcessEmbeddedImage shows them
                        // inline; i remains the position in the full Attachments list, so the
                        // attachmentIndx in each link still points at the right item.
                        if (!ImapUtility.IsEmbeddedImageAttachment(at))
                        {
                            // force=yes is sent on every link, and the file name is HTML-encoded
                            // before it becomes link text.
                            string link = string.Format("<a href='{0}?sessionKey={1}&attachmentIndx={2}&force=yes' class='normal_link' target='_blank'>{3}</a>&nbsp;&nbsp;",
                                downloadaspx, theMessageId, i, HttpUtility.HtmlEncode(at.Filename.Value));
                            emailContent = emailContent + "<br>" + link;
                        }
                    }
                    emailContent += "<br>";
                }

                string content = theMsg.Body.Value;
                string bodyType = theMsg.Type.ToString();
                // Links are processed on the raw body. CRLF then becomes <br/>, and select tags
                // are escaped as text. Embedded images are resolved next, and sanitising comes
                // last, so everything inserted earlier also passes through the sanitizer.
                content = ImapUtility.ProcessLink(content);
                content = content.Replace("\r\n", "<br/>")
                        .Replace("<select", "&lt;select")
                        .Replace("select>", "select&gt;");

                //process embedded images
                content = ImapUtility.ProcessEmbeddedImage(content, theMsg, theMessageId);

                //keep only markup that runs nothing (no scripts, event handlers or script links)
                content = new Ganss.Xss.HtmlSanitizer().Sanitize(content);

                string body = "<br><b>" + HttpUtility.HtmlEncode(mgr.GetString(-1, "GEN_ABOOK_EMAIL_BODY", true)) + "</b>";
                emailContent += body;

                // The sanitised body is the only part added without HtmlEncode, because it is
                // meant to render as markup.
                emailContent = emailContent + "<br><div style=\"background:#FFFFFF; margin-top:1px;padding: 0px 10px 0px 10px;\" class=\"ui-body ui-body-c ui-corner-all\">" + content + "</div><br>";

                return emailContent;
            }

            // Empty string when the key matched no document, which lets the client tell this case
            // apart from the missing-session null.
            return emailContentString;
        }

        /// <summary>
        /// Page method that drops the session copy of a message stored by GetEmailContent; it does
        /// nothing when there is no session master.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static void CleanEmailSession(string mid) 
        {
            System.Web.SessionState.HttpSessionState session = System.Web.HttpContext.Current.Session;

            if (ValrariaSession.AbMaster == null)
                return;

            session.Remove("Message" + mid);
        }

        /// <summary>
        /// Postback handler; uses CurrentEntry.Key, which is available only because Page_Load ran
        /// DisplayTombstone for a regular document on this request.
        /// </summary>
        protected void SendEmailDoc(System.Object sender, System.EventArgs e)
        {
            BackLinkManagement.Clear(this, "blDocEmailPage");
            Redirection.MobileRedirect(this, UrlManagement.DocWriteEmail(new Encodable(this, "dockey", true, CurrentEntry.Key), this.ParentKey));
        }

        /// <summary>
        /// Passes the current key and parent to the delete page; the button is hidden through
        /// hideDelete rather than checked again here.
        /// </summary>
        protected void DeleteDoc(System.Object sender, System.EventArgs e)
        {
            BackLinkManagement.Clear(this, "blDocDeletePage");
            Redirection.MobileRedirect(this, UrlManagement.DocDeleteUrl(this.CurrentKey, this.ParentKey));
        }
#region TOMBSTONE
        
        /// <summary>
        /// Loads the record for the current mode, fills strDisplayText and sets the view, modify
        /// and replace URLs. Later assignments to strViewUrl take precedence: hyperlink over
        /// download, email anchor over both, and the video check last of all.
        /// </summary>
        private void DisplayTombstone()
        {
            // Add company library doc info if necessary.
            AddressBookMaster abMaster = ValrariaSession.AbMaster;
            string loginString = SessionManagement.LoginString(this);

            if (isCompanyLib)
            {
                // Display company library doc info.
                CompanyLibAccess cia = abMaster.CreateCompanyLibAccess(loginString);
                // Read before DisplayCompanyLibDoc, which renders CurrentCompanyLibDoc and does
                // not load it.
                CurrentCompanyLibDoc = cia.ReadDocumentInfo(m_CompanyLibDocKey);
                this.DisplayCompanyLibDoc();
                // Hyperlink and web-page library entries have no file to send, so the email action
                // is hidden.
                if (CurrentCompanyLibDoc.DataType == LibraryDataType.CLib_DocType_HyperLink
                    || CurrentCompanyLibDoc.DataType == LibraryDataType.CLib_DocType_WebPage)
                {
                    hideEmailButton = true;
                }

                // Only hyperlinks skip the download URL; web-page entries still get one.
                if (this.CurrentCompanyLibDoc.DataType != LibraryDataType.CLib_DocType_HyperLink)
                {
                    this.strViewUrl = this.strAppPath + "/Content/CompanyLibrary/TDocdownload.aspx?key="
                            + Server.UrlEncode(this.CurrentCompanyLibDoc.Key);
                }

                if (this.CurrentCompanyLibDoc.DataType == LibraryDataType.CLib_DocType_HyperLink)
                {
                    // It's a hyperlink, so change the view and modify URL's.
                    isHyperlink = true;

                    // Read the document note text.
                    string noteText = cia.ReadDocumentNote(CurrentCompanyLibDoc.Key);

                    // Escape back slashes and quotes in the URL.
                    noteText = noteText.Replace("\\", @"\\");
                    // Backslashes are doubled before quotes are escaped. In the other order, the
                    // backslash added before each quote would itself be doubled.
                    noteText = noteText.Replace("'", "\\'");
                    if (noteText.Contains("://") == false)
                    {
                        noteText = "http://" + noteText;
                    }
                    this.strViewUrl = noteText;

                    // The editor gets the library key and folderKey, unlike the regular-document
                    // branch, which passes docKey and parentkey.
                    this.strModifyUrl = this.strAppPath + "/Content/Documents/TEditHyperlinkDoc.aspx?companyLibDocKey="
                        + Server.UrlEncode(CurrentCompanyLibDoc.Key) + "&folderKey=" + Server.UrlEncode(this.folderKey.Value);
                }
            }
            else
            {
                // Display regular doc info.
                this.eAccess = abMaster.CreateDocumentAccess(loginString);
                // Everything after this in the branch assumes a document was found for CurrentKey.
                this.CurrentEntry = MaxData.getDocumentByKey(this.eAccess, this.CurrentKey.Value);
                this.DisplayDocument();
                // Document types 3, 8 and 12 hide the email action; the replace URL below excludes
                // the same three.
                if (CurrentEntry.Type.Value == 3 || CurrentEntry.Type.Value == 8 || CurrentEntry.Type.Value == 12)
                {
                    hideEmailButton = true;
                }
                // Type 8 gets no download URL; unless the hyperlink step below sets one,
                // strViewUrl stays empty for it.
                if (this.CurrentEntry.Type.Value != 8)
                {
                    this.strViewUrl = this.strAppPath + "/Content/Common/DownloadFile.aspx?documentKey="
                            + Server.UrlEncode(this.CurrentEntry.Key);
                }

                if (this.CurrentEntry.IsAHyperlink.Value == 1)
                {
                    // It's a hyperlink, so change the view and modify URL's.
                    isHyperlink = true;

                    // Escape back slashes and quotes in the URL.
                    string noteText = this.CurrentEntry.NoteText.Value;
                    noteText = noteText.Replace("\\", @"\\");
                    noteText = noteText.Replace("'", "\\'");
                    if (noteText.Contains("://") == false)
                    {
                        noteText = "http://" + noteText;
                    }
                    // Trimmed only in this branch, so the link opens without surrounding
                    // whitespace from the note.
                    this.strViewUrl = noteText.Trim();

                    this.strModifyUrl = this.strAppPath + "/Content/Documents/TEditHyperlinkDoc.aspx?docKey="
                        + Server.UrlEncode(this.CurrentEntry.Key) + "&parentkey=" + Server.UrlEncode(this.ParentKey.Value);
                }
                
                // Type 3 is handled as an email document: Open points to the in-page section that
                // GetEmailContent fills, replacing any URL set above.
                if (this.CurrentEntry.Type.Value == 3)
                {
                    isEmailDoc = true;
                    this.strViewUrl = "#EmalDocContent";
                }
                // Replace is offered only for types outside 3, 8 and 12; Page_Load may still blank
                // the label by rights.
                if (this.CurrentEntry.Type.Value != 3 &&
                                    this.CurrentEntry.Type.Value != 8 &&
                                    this.CurrentEntry.Type.Value != 12)
                {
                    this.strReplaceUrl = this.strAppPath + "/Content/Documents/TDocUpload.aspx?docKey="
                            + Server.UrlEncode(this.CurrentEntry.Key) + "&parentkey=" + Server.UrlEncode(this.ParentKey.Value);
                }
            }

            // CurrentEntry is set only by the regular branch, so the video check applies only when
            // a regular document has been loaded on this request.
            if (CurrentEntry == null)
            {
                return;
            }

            // Lower-cased so that an upper-case DocumentType matches the lower-case entries.
            string extension = CurrentEntry.DocumentType.Value.ToLower();
            foreach (string extnToCheck in videoExtensions)
            {
                if (extnToCheck == extension)
                {
                    // A video match clears the view URL and stops the scan at the first hit, so no
                    // Open target is given for video files.
                    strViewUrl = "";
                    return;
                }
            }
        }

        /// <summary>
        /// Builds the regular document's tombstone in strDisplayText: name, owner, read access,
        /// date, time, then optional category, hyperlink and long description. While resolving the
        /// owner it may set hideDelete.
        /// </summary>
        private void DisplayDocument()
        {
            Document Doc = CurrentEntry;
            AddressBookMaster abMaster = ValrariaSession.AbMaster;
            string loginString = SessionManagement.LoginString(this);
            UserAccess uAccess = abMaster.CreateUserAccess(loginString);

            // Write the wireless tombstone.
            this.strDisplayText = "<p>";

            // add document name.
            string strDocName = "<b>" + Server.HtmlEncode(m_StrMgr.GetString(-1, "FLD_DOC_NAME", true)) + ":</b>";
            this.strDisplayText += strDocName;
            string strValue = Doc.Description.Value;
            this.strDisplayText = this.strDisplayText + "<br>" + Server.HtmlEncode(strValue) + "<br>";

            // add owner display name.
            string strOwnerDisplayName = "<b>" + m_StrMgr.GetString(-1, "FLD_ABOOK_FULL_ACCESS2", true) + ":</b>";
            this.strDisplayText += strOwnerDisplayName;
            string owner = Doc.Owner.Value;
            // An empty owner means the document is public; the owner-based delete check below is
            // then skipped.
            if (owner.Length == 0)
            {
                owner = m_StrMgr.GetString(-1, "GEN_TXT_PUBLIC", true);
            }
            else
            {
                uAccess = abMaster.CreateUserAccess(loginString);
                owner = MaxData.getUserDisplayNameByKey(this, uAccess, owner);

                // When the key yields no user display name, the option list for that field is
                // searched for an entry whose value equals the key, and its display text is used.
                if (owner.Length == 0)
                {
                    User currentUser = SessionManagement.CurrentUser(this);
                    OptionAccess optionAccess = abMaster.CreateOptionAccess(loginString);
                    OptionList defaultOptionList = optionAccess.ReadList(Doc.Owner, false);

                    foreach (Option opt in defaultOptionList)
                    {
                        if (opt.FieldValue == CurrentEntry.Owner.Value)
                        {
                            owner = opt.DisplayValue;
                            break;
                        }
                    }
                }
                // Disable delete when user is viewing properties of doc created by another user.
                // read only,  allow to modify anyone's doc, owner is me
                if (!CurrentUser.Rights.AllowModifyOtherUsersPrivateEntries.Value
                    && CurrentEntry.Owner.Value != ""
                    && CurrentEntry.Owner.Value != CurrentUser.Key)
                {
                    // Reached only when the user may not modify others' private entries and the
                    // owner is someone else. For a group owner, delete stays visible only if the
                    // user is a member of that group; for any other owner it is hidden.
                    if (ObjectType.GetObjectType(CurrentEntry.Owner.Value) == ObjectType.Group)
                    {
                        GroupList gl = uAccess.ReadGroupList(CurrentUser);
                        bool flagFound = false;
                        foreach (Group grp in gl)
                        {
                            if (grp.Key == CurrentEntry.Owner.Value)
                            {
                                flagFound = true;
                                break;
                            }
                        }
                        if (flagFound == false)
                        {
                            hideDelete = true;
                        }
                    }
                    else
                    {
                        hideDelete = true;
                    }
                }
            }
            // A name that could not be resolved at all still leaves the line break, so the next
            // label starts on its own line.
            if (owner.Length > 0)
            {
                this.strDisplayText = this.strDisplayText + "<br>" + Server.HtmlEncode(owner) + "<br>";
            }
            else
            {
                this.strDisplayText = this.strDisplayText + "<br>";
            }

            // Write read access.
            string strReadAccess = "<b>" + m_StrMgr.GetString(-1, "FLD_ABOOK_READ_ACCESS2", true) + ":</b>";
            this.strDisplayText += strReadAccess;
            string readAccess = Doc.ReadAccess.Value;
            // Read access follows the same rules as owner: empty means public, then user name
            // lookup, then option list fallback, but it never changes hideDelete.
            if (readAccess.Length == 0)
            {
                readAccess = m_StrMgr.GetString(-1, "GEN_TXT_PUBLIC", true);
            }
            else
            {
                uAccess = abMaster.CreateUserAccess(loginString);
                readAccess = MaxData.getUserDisplayNameByKey(this, uAccess, readAccess);
                if (readAccess.Length == 0)
                {
                    User currentUser = SessionManagement.CurrentUser(this);
                    OptionAccess optionAccess = abMaster.CreateOptionAccess(loginString);
                    OptionList defaultOptionList = optionAccess.ReadList(Doc.ReadAccess, false);

                    foreach (Option opt in defaultOptionList)
                    {
                        if (opt.FieldValue == CurrentEntry.ReadAccess.Value)
                        {
                            readAccess = opt.DisplayValue;
                            break;
                        }
                    }
                }
            }
            if (readAccess.Length > 0)
            {
                this.strDisplayText = this.strDisplayText + "<br>" + Server.HtmlEncode(readAccess) + "<br>";
            }
            else
            {
                this.strDisplayText = this.strDisplayText + "<br>";
            }

            // Add date.
            string strLabel = "<b>" + m_StrMgr.GetString(-1, "FLD_DOC_DATE", true) + ":</b>";
            this.strDisplayText += strLabel;
            // "MMM d, yyyy" gives an abbreviated month, an unpadded day and a four-digit year,
            // with the month name taken from the current culture.
            string dateString = (DateTime.Parse(Doc.DateTime.Value)).ToString("MMM d, yyyy");
            this.strDisplayText = this.strDisplayText + "<br>" + dateString + "<br>";

            // Add time.
            strLabel = "<b>" + m_StrMgr.GetString(-1, "FLD_DOC_TIME", true) + ":</b>";
            this.strDisplayText += strLabel;
            // The time part of the same timestamp is formatted by Common.WriteTime, which also
            // receives the page.
            string timeString = Common.WriteTime(this, Doc.DateTime.Value);
            this.strDisplayText = this.strDisplayText + "<br>" + timeString + "<br>";

            // Add category.
            string category = Doc.Category.Value;
            // Category, hyperlink and description lines appear only when they have content, unlike
            // owner and read access, which always get a line.
            if (category != null && category.Length > 0)
            {
                strLabel = "<b>" + m_StrMgr.GetString(-1, "FLD_DOC_CATEGORY", true) + ":</b>";
                this.strDisplayText += strLabel;
                this.strDisplayText = this.strDisplayText + "<br>" + Server.HtmlEncode(category) + "<br>";
            }

            // Add link text for hyperlinks
            if (CurrentEntry.IsAHyperlink.Value == 1)
            {
                // The same escaping and scheme prefix as the view URL are applied here before the
                // text is HTML-encoded for display.
                string noteText = CurrentEntry.NoteText.Value;
                noteText = noteText.Replace("\\", @"\\");
                noteText = noteText.Replace("'", "\\'");
                if (noteText.Contains("://") == false)
                {
                    noteText = "http://" + noteText;
                }
                strLabel = "<b>" + m_StrMgr.GetString(-1, "GEN_DOC_TYPE_HYPER_LINK", true) + ":</b>";
                this.strDisplayText += strLabel;
                this.strDisplayText = this.strDisplayText + "<br>" + Server.HtmlEncode(noteText) + "<br>";
            }

            // Add description.
            string description = Doc.LongDescription.Value;
            if (description != null && description.Length > 0)
            {
                strLabel = "<b>" + m_StrMgr.GetString(-1, "GEN_TXT_DESCRIPTION", true) + ":</b>";
                this.strDisplayText += strLabel;
                this.strDisplayText = this.strDisplayText + "<br>" + Server.HtmlEncode(description);
            }
        }

        /// <summary>
        /// Builds the library document's tombstone from Name, Owner, ReadAccess, CreationDate and
        /// Category. It has no hyperlink or description lines and uses the GEN_DOC_OWNER label
        /// instead of the access label that regular documents use.
        /// </summary>
        private void DisplayCompanyLibDoc()
        {
            CompanyLibDocInfo cDoc = CurrentCompanyLibDoc;
            AddressBookMaster abMaster = ValrariaSession.AbMaster;
            string loginString = SessionManagement.LoginString(this);
            UserAccess uAccess = abMaster.CreateUserAccess(loginString);

            // Write the wireless tombstone.
            this.strDisplayText = "<p>";

            // add document name.
            string strDocName = "<b>" + Server.HtmlEncode(m_StrMgr.GetString(-1, "FLD_DOC_NAME", true)) + ":</b>";
            this.strDisplayText += strDocName;
            string strValue = cDoc.Name.Value;
            this.strDisplayText = this.strDisplayText + "<br>" + Server.HtmlEncode(strValue) + "<br>";

            // add owner display name.
            string strOwnerDisplayName = "<b>" + m_StrMgr.GetString(-1, "GEN_DOC_OWNER", true) + ":</b>";
            this.strDisplayText += strOwnerDisplayName;
            string owner = cDoc.Owner.Value;
            if (owner.Length == 0)
            {
                owner = m_StrMgr.GetString(-1, "GEN_TXT_PUBLIC", true);
            }
            else
            {
                uAccess = abMaster.CreateUserAccess(loginString);
                owner = MaxData.getUserDisplayNameByKey(this, uAccess, owner);
                if (owner.Length == 0)
                {
                    User currentUser = SessionManagement.CurrentUser(this);
                    OptionAccess optionAccess = abMaster.CreateOptionAccess(loginString);
                    OptionList options = optionAccess.ReadList(cDoc.Owner, false);
                    foreach (Option opt in options)
                    {
                        // Here the delete check runs only when the display-name lookup returned
                        // nothing and an option matched the owner key. When the owner resolves to
                        // a user name directly, hideDelete keeps the value set from the delete
                        // right.
                        if (opt.FieldValue == CurrentCompanyLibDoc.Owner.Value)
                        {
                            owner = opt.DisplayValue;
                            // Disable delete when user is viewing properties of doc created by another user.
                            // read only,  allow to modify anyone's doc, owner is me
                            if (!CurrentUser.Rights.AllowModifyOtherUsersPrivateEntries.Value
                                && CurrentCompanyLibDoc.Owner.Value != ""
                                && CurrentCompanyLibDoc.Owner.Value != CurrentUser.Key)
                            {
                                if (ObjectType.GetObjectType(CurrentCompanyLibDoc.Owner.Value) == ObjectType.Group)
                                {
                                    // Group membership is read for the session user loaded just
                                    // above.
                                    GroupList gl = uAccess.ReadGroupList(currentUser);
                                    bool flagFound = false;
                                    foreach (Group grp in gl)
                                    {
                                        if (grp.Key == CurrentCompanyLibDoc.Owner.Value)
                                        {
                                            flagFound = true;
                                            break;
                                        }
                                    }
                                    if (flagFound == false)
                                    {
                                        hideDelete = true;
                                    }

                                }
                                else
                                {
                                    hideDelete = true;
                                }
                            }
                            break;
                        }
                    }
                }
            }
            if (owner.Length > 0)
            {
                this.strDisplayText = this.strDisplayText + "<br>" + Server.HtmlEncode(owner) + "<br>";
            }
            else
            {
                this.strDisplayText = this.strDisplayText + "<br>";
            }

            // Write read access.
            string strReadAccess = "<b>" + m_StrMgr.GetString(-1, "FLD_ABOOK_READ_ACCESS2", true) + ":</b>";
            this.strDisplayText += strReadAccess;
            string readAccess = cDoc.ReadAccess.Value;
            if (readAccess.Length == 0)
            {
                readAccess = m_StrMgr.GetString(-1, "GEN_TXT_PUBLIC", true);
            }
            else
            {
                uAccess = abMaster.CreateUserAccess(loginString);
                readAccess = MaxData.getUserDisplayNameByKey(this, uAccess, readAccess);
                if (readAccess.Length == 0)
                {
                    User currentUser = SessionManagement.CurrentUser(this);
                    OptionAccess optionAccess = abMaster.CreateOptionAccess(loginString);
                    OptionList defaultOptionList = optionAccess.ReadList(cDoc.ReadAccess, false);

                    foreach (Option opt in defaultOptionList)
                    {
                        if (opt.FieldValue == CurrentCompanyLibDoc.ReadAccess.Value)
                        {
                            readAccess = opt.DisplayValue;
                            break;
                        }
                    }
                }
            }
            if (readAccess.Length > 0)
            {
                this.strDisplayText = this.strDisplayText + "<br>" + Server.HtmlEncode(readAccess) + "<br>";
            }
            else
            {
                this.strDisplayText = this.strDisplayText + "<br>";
            }

            // Add date.
            string strLabel = "<b>" + m_StrMgr.GetString(-1, "FLD_DOC_DATE", true) + ":</b>";
            this.strDisplayText += strLabel;
            // Date and time come from CreationDate, parsed with the current culture as in
            // DisplayDocument.
            string dateString = (DateTime.Parse(cDoc.CreationDate.Value)).ToString("MMM d, yyyy");
            this.strDisplayText = this.strDisplayText + "<br>" + dateString + "<br>";

            // Add time.
            strLabel = "<b>" + m_StrMgr.GetString(-1, "FLD_DOC_TIME", true) + ":</b>";
            this.strDisplayText += strLabel;
            string timeString = Common.WriteTime(this, cDoc.CreationDate.Value);
            this.strDisplayText = this.strDisplayText + "<br>" + timeString + "<br>";

            // Add category.
            string category = cDoc.Category.Value;
            if (category != null && category.Length > 0)
            {
                strLabel = "<b>" + m_StrMgr.GetString(-1, "FLD_DOC_CATEGORY", true) + ":</b>";
                this.strDisplayText += strLabel;
                this.strDisplayText = this.strDisplayText + "<br>" + Server.HtmlEncode(category) + "<br>";
            }
        }

        /// <summary>
        /// Designer setup runs before base.OnInit so that any wiring it adds is in place when the
        /// base class raises Init.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
#endregion TOMBSTONE
    }
}
