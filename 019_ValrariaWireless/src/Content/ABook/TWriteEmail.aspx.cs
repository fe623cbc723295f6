/*
 * Composes and sends an email from a mobile web form for the logged-in user, prefilled from an
 * address book entry, lead, opportunity, case, document, library selection, or an appointment or
 * task notification. Page_Load reads optional encoded keys from the query string, derives the form
 * mode, and on the first visit builds a session-held Email whose Attachments collect the selected
 * documents. Form values survive trips to the recipient picker through session entries such as
 * "To" and "Body": StoreEmailInSession writes them, and RetrieveEmailFromSession reapplies them on
 * every request and then removes them. btnOk_OnClick validates the form, checks the attachment
 * size limit, logs the email as a document and/or note against the resolved entries, sends it, and
 * RedirectToParentPage clears the session state and navigates back according to which keys were
 * present.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using RenvaZa;
using Valraria.Data;
using Valraria.Portal.Shared;

namespace Valraria.Wireless.Content.ABook
{
	public class TWriteEmail : MaxWirelessPage
	{
		/// <summary>
		/// Localized label texts filled by SetInterfaceStrings and read by data-binding expressions
		/// in the markup; they stay empty until DataBind runs.
		/// </summary>
		protected string interfaceStringComposeEmail = "";
		protected string interfaceStringEmailTo = "";
		protected string interfaceStringEmailCC = "";
		protected string interfaceStringEmailBCC = "";
		protected string interfaceStringEmailSubj = "";
		protected string interfaceStringEmailBody = "";
		protected string interfaceStringEmailImportance = "";
		protected string interfaceStringLow = "";
		protected string interfaceStringNormal = "";
		protected string interfaceStringHigh = "";
		protected string interfacestringEmailLogging = "";
		protected string interfaceStringTextForNote = "";
		protected string interfaceStringSend = "";
		protected string interfaceStringCancel = "";
		protected string interfaceStringIncludBody = "";
		protected string interfaceStringSaveCopy = "";

		/// <summary>
		/// stringtextBody holds the user's signature, already prefixed with a blank line when
		/// non-empty. stringAttachmenttext is the comma-separated, HTML-encoded list of attached
		/// file names shown on the form.
		/// </summary>
		protected string stringtextSubject = "";
		protected string stringtextBody = "";
		protected string stringAttachmentLabe = "";
		protected string stringAttachmenttext = "";
		/// <summary>
		/// isNoteVisible also decides which save-copy checkbox (saveCopyN or saveCopyJ) is read and
		/// written when the form is stored, restored or submitted.
		/// </summary>
		protected bool isNoteVisible = true;
		protected bool isJournalVisible = true;

		/// <summary>
		/// Both are set only by setNoteJournalVisible; hideLogging becomes true only when note
		/// logging and document insert are both unavailable to the user.
		/// </summary>
		protected bool hideLogging = false;
		protected bool hideSaveCopy = false;

		protected string errorMsg = "";
		protected string noConnectionMsg = "";
		protected string strListType = "";

		/// <summary>
		/// Document keys to attach; Page_Load replaces this list on every request from the query
		/// string or the session.
		/// </summary>
		private ArrayList docKeyList = new ArrayList();

		protected System.Web.UI.MobileControls.Image backLink;

		/// <summary>
		/// Keys read from query parameters; each stays null when its parameter is absent or cannot
		/// be decoded, because every construction is wrapped in an empty catch.
		/// </summary>
		Encodable DocKey;
		Encodable ParentKey;
		Encodable FolderKey;
		Encodable CSCaseKey;
		Encodable CurrentKey;
		Encodable ApptKey;
		/// <summary>
		/// Raw appointment key, kept in session as "apptKey" so that it survives trips to the
		/// recipient picker.
		/// </summary>
		string strApptKey = "";
		Encodable TaskKey;
		/// <summary>
		/// Parent keys of the appointment or task; RedirectToParentPage and the recipient buttons
		/// choose their targets from them.
		/// </summary>
		Encodable appParentKey = null;
		Encodable taskParentKey = null;
		Encodable EmailAddress;
		string sToAddress;
		string tempFolderPath;

		/// <summary>
		/// Created fresh in btnOk_OnClick before AddAttachments fills it; it is null on every other
		/// path.
		/// </summary>
		AttachmentList attachmentList;

		protected string strSysBCC = "";
		protected System.Web.UI.MobileControls.Image mainLink;
		/// <summary>
		/// Mode codes stored in the hidMode hidden field so that postbacks keep the mode: "0"
		/// address book, "1" opportunity, "2" case.
		/// </summary>
		private const string CSCaseMode = "2";
		private const string OppMode = "1";
		private const string ABMode = "0";

		/// <summary>
		/// Data access objects built in Page_Load for the current login string; every handler
		/// relies on Page_Load having run first.
		/// </summary>
		private UserAccess uAccess;
		private EmailAccess eAccess;
		private AbEntryAccess abAccess;
		private DocumentAccess docAccess;
		User CurrentUser;

		StrResourceMgr m_StrMgr;
		private AddressBookMaster abMaster;
		string LoginString;

		public const bool DoNotShowEmptyRows = true;
		/// <summary>
		/// Navigation flags taken from query parameters; RetrieveEmailFromSession can overwrite
		/// some of them from session values saved before a picker trip.
		/// </summary>
		private bool isAppointmentNotification;
		private bool isTaskNotification;
		private bool isFromCalendar;
		private bool isFromABList;
		private bool isDelete;
		private bool isFromApptDetails;
		protected bool isLead;

		protected System.Web.UI.HtmlControls.HtmlForm FormEmailComDlg;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidMode;

		protected System.Web.UI.WebControls.Literal erMsg;
		protected System.Web.UI.HtmlControls.HtmlTextArea textTo;
		protected System.Web.UI.HtmlControls.HtmlTextArea textCC;
		protected System.Web.UI.HtmlControls.HtmlTextArea textBCC;
		protected System.Web.UI.HtmlControls.HtmlInputText tSubject;
		protected System.Web.UI.HtmlControls.HtmlTextArea tBody;

		protected System.Web.UI.HtmlControls.HtmlInputRadioButton chLow;
		protected System.Web.UI.HtmlControls.HtmlInputRadioButton chNormal;
		protected System.Web.UI.HtmlControls.HtmlInputRadioButton chHigh;

		protected System.Web.UI.HtmlControls.HtmlInputCheckBox incBody;
		protected System.Web.UI.HtmlControls.HtmlInputCheckBox saveCopyN;
		protected System.Web.UI.HtmlControls.HtmlTextArea tNote;
		protected System.Web.UI.HtmlControls.HtmlInputCheckBox saveCopyJ;

		/// <summary>
		/// Receives the "dockey" value, then the "key" value; when both are present the "key" value
		/// wins because it is assigned last.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden textEmailToLocalStorageKey;

		// Constructor
		public TWriteEmail() { }

		/// <summary>
		/// Sets string resource text for interface from StrResMgr.
		/// </summary>
		private void SetInterfaceStrings() {
			// The string resource manager must already be in session; the cast result is used
			// unchecked by every GetString call below.
			m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];

			interfaceStringComposeEmail = m_StrMgr.GetString(-1, "GEN_TXT_COMPOSE_EMAIL", true);

			// Only the To, CC and BCC labels get the trailing colon.
			string strColon = ":";
			interfaceStringEmailTo = m_StrMgr.GetString(-1, "GEN_ABOOK_EMAIL_TO", true) + strColon;
			interfaceStringEmailCC = m_StrMgr.GetString(-1, "GEN_ABOOK_EMAIL_CC", true) + strColon;
			interfaceStringEmailBCC = m_StrMgr.GetString(-1, "GEN_ABOOK_EMAIL_BCC", true) + strColon;
			interfaceStringEmailSubj = m_StrMgr.GetString(-1, "GEN_ABOOK_EMAIL_SUBJECT", true);
			interfaceStringEmailBody = m_StrMgr.GetString(-1, "GEN_ABOOK_EMAIL_BODY", true);
			interfaceStringEmailImportance = m_StrMgr.GetString(-1, "GEN_ABOOK_EMAIL_IMPORTANCE", true);
			interfacestringEmailLogging = m_StrMgr.GetString(-1, "GEN_ABOOK_EMAIL_LOGGING", true);
			interfaceStringTextForNote = m_StrMgr.GetString(-1, "GEN_TXT_NOTES", true);
			interfaceStringSend = m_StrMgr.GetString(-1, "GEN_ABOOK_SEND", true);
			interfaceStringCancel = m_StrMgr.GetString(-1, "GEN_TXT_CANCEL", true);
			interfaceStringLow = m_StrMgr.GetString(-1, "GEN_TXT_LOW", true);
			interfaceStringNormal = m_StrMgr.GetString(-1, "GEN_TXT_NORMAL", true);
			interfaceStringHigh = m_StrMgr.GetString(-1, "GEN_TXT_HIGH", true);
			interfaceStringIncludBody = m_StrMgr.GetString(-1, "GEN_EMAIL_INCLUDE_BODY", true);
			interfaceStringSaveCopy = m_StrMgr.GetString(-1, "GEN_EMAIL_SAVE_COPY", true);

			noConnectionMsg = m_StrMgr.GetString(-1, "MSG_EMAIL_NO_CONNECTION", true);

			// Evaluates the page's binding expressions so the label fields set above reach the
			// rendered controls.
			DataBind();
		}

		protected void Page_Load(Object sender, EventArgs e)
		{
			// The access check runs before anything reads session or data objects.
			SessionManagement.CheckAccess(this);

			SetInterfaceStrings();

			abMaster = Valraria.Web.ValrariaSession.AbMaster;
			LoginString = SessionManagement.LoginString(this);
			uAccess = abMaster.CreateUserAccess(LoginString);
			eAccess = abMaster.CreateEmailAccess(LoginString);
			abAccess = abMaster.CreateAbEntryAccess(LoginString);
			CurrentUser = SessionManagement.CurrentUser(this);

			// The signature is read before any branch that builds the body, because the
			// notification loaders and RetrieveEmailFromSession append or fall back to
			// stringtextBody.
			GetEmailSignature();

			// Without a sender address for the logged-in user the page stops here; no keys are
			// read and no form state is touched.
			if (!eAccess.IsEmailAddressDefinedForLoggedInUser())
			{
				UrlManagement.NoRights(this, m_StrMgr.GetString(-1, "MSG_ABOOK_VALID_EMAIL_ADDR", true));
				return;
			}

			// Retrieve current entry id

			DocKey = null;
			ParentKey = null;
			// Each optional key is read in its own try block so that one missing parameter does
			// not prevent reading the others.
			try
			{
				DocKey = new Encodable(this, "dockey");
				textEmailToLocalStorageKey.Value = DocKey.Value;
			}
			catch (Exception) { }
			try
			{
				ParentKey = new Encodable(this, "parentkey");
			}
			catch (Exception) { }

			CurrentKey = null;
			try
			{
				CurrentKey = new Encodable(this, "key");
				textEmailToLocalStorageKey.Value = CurrentKey.Value;
			}
			catch (Exception) { }

			// The mode comes from the object type encoded in the key; any key that is neither an
			// opportunity nor a case counts as an address book key.
			if (CurrentKey != null)
			{
				MxKey key = new MxKey(CurrentKey.Value);

				if ((key.IsForObject("Opportunity")))
				{
					// opp
					hidMode.Value = OppMode;
				}
				else if ((key.IsForObject("CSCase")))
				{
					// case
					hidMode.Value = CSCaseMode;
				}
				else
				{
					// ab
					hidMode.Value = ABMode;
				}
			}

			// Query flags count as set only for the text "true", compared case-insensitively; any
			// other value leaves the flag false.
			if ((null != Request.QueryString["fromABList"]) && (Request.QueryString["fromABList"].ToLower() == "true"))
			{
				isFromABList = true;
			}

			if ((null != Request.QueryString["fromApptDetails"]) && (Request.QueryString["fromApptDetails"].ToLower() == "true"))
			{
				isFromApptDetails = true;
			}

			if ((null != Request.QueryString["isLead"]) && (Request.QueryString["isLead"].ToLower() == "true"))
			{
				isLead = true;
			}

			ApptKey = null;
			// An appointment key marks the page as an appointment notification unless the visit
			// came from the appointment details page, where the key only serves navigation.
			try
			{
				ApptKey = new Encodable(this, "apptkey");
				strApptKey = ApptKey.Value;
				if (!isFromApptDetails)
				{
					isAppointmentNotification = true;
				}
				if ((null != Request.QueryString["deleted"]) && (Request.QueryString["deleted"].ToLower() == "true"))
				{
					isDelete = true;
				}
				if ((null != Request.QueryString["fromCalendar"]) && (Request.QueryString["fromCalendar"].ToLower() == "true"))
				{
					isFromCalendar = true;
				}
			}
			catch (Exception) { }

			TaskKey = null;
			try
			{
				TaskKey = new Encodable(this, "taskkey");
				isTaskNotification = true;
				if ((null != Request.QueryString["fromCalendar"]) && (Request.QueryString["fromCalendar"].ToLower() == "true"))
				{
					isFromCalendar = true;
				}

			}
			catch (Exception) { }

			FolderKey = null;
			try
			{
				FolderKey = new Encodable(this, "folderkey");
			}
			catch (Exception) { }

			CSCaseKey = null;
			try
			{
				CSCaseKey = new Encodable(this, "cscasekey");
			}
			catch (Exception) { }

			erMsg.Visible = false;
			// Per-session temporary folder under the application path, with forward slashes turned
			// into backslashes; for example "C:/site/" and session "abc" give "C:\site\Temp\abc\".
			tempFolderPath = Request.PhysicalApplicationPath.Replace("/", "\\") + "Temp\\" + Session.SessionID + "\\";

			// Parse email form values from session data

			sToAddress = "";
			// A To address is prefilled only when an entry key is present: first from the "email"
			// parameter, otherwise from the session value "__email_to_field"; if both fail it
			// stays empty.
			if (CurrentKey != null)
			{
				try
				{
					EmailAddress = new Encodable(this, "email");
					sToAddress = EmailAddress.Value.ToString();
				}
				catch (Exception)
				{
					try
					{
						sToAddress = Session["__email_to_field"].ToString();
					}
					catch (Exception) { }
				}
			}

			if (Request.QueryString["fromList"] != null) strListType = Request.QueryString["fromList"];

			// add doc keys to a list
			docKeyList = new ArrayList();
			bool isCompanyLibrary = false;
			if (DocKey != null)
			{
				docKeyList.Add(DocKey.Value);
			}
			else if (Request.QueryString["docsKeys"] != null)
			{
				// from folder and library select multiple files
				string docKeys = Request.QueryString["docsKeys"];
				// Trailing pipes are trimmed before splitting so that no empty key is produced;
				// for example "k1|k2|" yields "k1" and "k2".
				docKeys = Server.HtmlDecode(docKeys);
				docKeys = docKeys.TrimEnd("|".ToCharArray());
				string[] sKeys = docKeys.Split("|".ToCharArray());
				if ((sKeys != null) && (sKeys.Length > 0))
				{
					foreach (string key in sKeys)
					{
						docKeyList.Add(key);
					}
				}
				isCompanyLibrary = true;
				// The library selection is stored so that postbacks, whose URLs may lack docsKeys,
				// rebuild the same list from the session branch below.
				Session["__clibrary_selected_doc_keys"] = docKeyList;
			}
			else if (Session["__clibrary_selected_doc_keys"] != null)
			{
				docKeyList = (ArrayList)Session["__clibrary_selected_doc_keys"];
				isCompanyLibrary = true;
			}

			try
			{
				appParentKey = new Encodable(this, "appParentKey");
			}
			catch (Exception) { }

			try
			{
				taskParentKey = new Encodable(this, "taskParentKey");
			}
			catch (Exception) { }

			// Work that must happen only once per compose session: loading notification text,
			// setting the back link and creating the session-held message with its attachments.
			if (!IsPostBack)
			{
				// The appointment key is read again here, and the notification text is loaded only
				// when the session holds a non-empty logged note.
				if (Request.QueryString["apptkey"] != null)
				{
					ApptKey = null;
					try
					{
						ApptKey = new Encodable(this, "apptkey");
						isAppointmentNotification = true;
						object note = Session["__Logged_Note_Appt_Notify__"];
						if (note != null && 0 < note.ToString().Length)
						{
							isAppointmentNotification = true;
							loadAppointmentNotification((string)note);
						}
					}
					catch (Exception) { }
				}
				if (Request.QueryString["taskkey"] != null)
				{
					TaskKey = null;
					try
					{
						TaskKey = new Encodable(this, "taskkey");
						isTaskNotification = true;
						loadTaskNotification();
					}
					catch (Exception) { }
				}

				BackLinkManagement.ClearSubst(this);
				BackLinkManagement.SetSubst(this);

				// Each compose session gets its own session slot "__email_message" plus "msg" and
				// an 8-digit random number; the slot name is kept under
				// "__email_message_session_key" so later requests can find the message.
				String msgSession = "msg" + new Random((int)DateTime.Now.Ticks).Next(10000000, 99999999).ToString();
				Email message = new Email();
				Session["__email_message_session_key"] = msgSession;
				Session["__email_message" + msgSession] = message;

				// Must follow the slot creation above, because LoadDocumentAttachments reads the
				// message back from the session to add attachments to it.
				LoadDocumentAttachments(docKeyList, isCompanyLibrary);

				// first time loading form
				if (Session["To"] == null)
				{
					if (CurrentKey != null)
					{
						textTo.Value = GetToFromCurrentKey();
					}
					setNoteJournalVisible();
					initSettings();
					if (Session["Importance"] == null || Session["Importance"].ToString().Length == 0)
					{
						chNormal.Checked = true;
					}
				}
				else
				{
					setNoteJournalVisible();
					initSettings();
				}
			}
			else
			{
				// setNoteJournalVisible must run before StoreEmailInSession, because isNoteVisible
				// decides which save-copy checkbox is stored. The posted values go into session
				// and are read straight back by RetrieveEmailFromSession below.
				setNoteJournalVisible();
				StoreEmailInSession();
				initSettings();
			}

			// Runs on every request and removes the form entries it restores; click handlers such
			// as btnTo_OnClick run after Page_Load and store the values again.
			RetrieveEmailFromSession();

			//additional BCC read from configsettings
			ConfigSettingAccess configSetAccess = abMaster.CreateConfigSettingAccess(LoginString);
			// The system BCC setting only produces display text in strSysBCC, and only when its
			// value is non-empty.
			ConfigSetting confSet = configSetAccess.GetConfigSetting(string.Empty, string.Empty, "SYS_BCC_EMAIL", "");
			if (null != confSet)
			{
				if (0 < confSet.StringValue.Value.Length)
				{
					strSysBCC = string.Format(m_StrMgr.GetString(-1, "GEN_EMAIL_SYS_BCC_TO", true), confSet.StringValue.Value);
				}
			}
		}// end of Page_Load method

		/// <summary>
		/// Builds a display recipient of the form "\"Name\" &lt;address&gt;" from sToAddress; for
		/// example the name Ann Lee gives "\"Ann Lee\" &lt;" + sToAddress + "&gt;". A set list type
		/// or the hidMode value selects how the name is looked up, and the result is empty when no
		/// branch matches.
		/// </summary>
		private string GetToFromCurrentKey()
		{
			string sTo = "";
			if (strListType.Length > 0)
			{
				// Inside the list-type branch, a list type or a mode match in the address book
				// test is checked before the opportunity and case tests, so the address book test
				// wins when both could apply.
				if (strListType == "AB" || hidMode.Value == ABMode)
				{
					if (isLead)
					{
						sTo = "\"" + this.GetLeadEntryName(CurrentKey.Value) + "\"" + " <" + sToAddress + ">";
					}
					else
					{
						sTo = "\"" + GetAbEntryName(CurrentKey.Value) + "\" <" + sToAddress + ">";
					}
				}
				else if (strListType == "OPP" || hidMode.Value == OppMode)
				{
					sTo = "\"" + GetOppParentName(CurrentKey.Value) + "\" <" + sToAddress + ">";
				}
				else if (strListType == "CS" || hidMode.Value == CSCaseMode)
				{
					sTo = "\"" + GetCSParentName(CurrentKey.Value) + "\" <" + sToAddress + ">";
				}
			}
			else if (hidMode.Value == ABMode)
			{
				if (isLead)
				{
					sTo = "\"" + this.GetLeadEntryName(CurrentKey.Value) + "\"" + " <" + sToAddress + ">";
				}
				else
				{
					sTo = "\"" + this.GetAbEntryName(CurrentKey.Value) + "\"" + " <" + sToAddress + ">";
				}
			}
			else if (hidMode.Value == OppMode)
			{
				sTo = "\"" + this.GetOppParentName(CurrentKey.Value) + "\"" + " <" + sToAddress + ">";
			}
			else if (hidMode.Value == CSCaseMode)
			{
				sTo = "\"" + this.GetCSParentName(CurrentKey.Value) + "\"" + " <" + sToAddress + ">";
			}

			return sTo;
		}

		/// <summary>
		/// Follows the same branching as GetToFromCurrentKey but returns the key of the entry to
		/// log against: the current key for address book mode, or the contact or parent key of an
		/// opportunity or case.
		/// </summary>
		private string GetAbEntryKeyFromCurrentKey()
		{
			string sKey = "";
			if (strListType.Length > 0)
			{
				if (strListType == "AB" || hidMode.Value == ABMode)
				{
					sKey = CurrentKey.Value;
				}
				else if (strListType == "OPP" || hidMode.Value == OppMode)
				{
					sKey = GetOppParentKey(CurrentKey.Value);
				}
				else if (strListType == "CS" || hidMode.Value == CSCaseMode)
				{
					sKey = GetCSParentKey(CurrentKey.Value);
				}
			}
			else if (hidMode.Value == ABMode)
			{
				sKey = CurrentKey.Value;
			}
			else if (hidMode.Value == OppMode)
			{
				sKey = GetOppParentKey(CurrentKey.Value);
			}
			else if (hidMode.Value == CSCaseMode)
			{
				sKey = GetCSParentKey(CurrentKey.Value);
			}

			return sKey;
		}

		/// <summary>
		/// The stored signature is HTML-decoded for the plain-text body and prefixed with two line
		/// breaks so it sits below the typed text; an empty signature stays empty.
		/// </summary>
		private void GetEmailSignature()
		{
			// read email signature from personal option
			string sig = eAccess.GetEmailSignatureText();
			sig = System.Net.WebUtility.HtmlDecode(sig);
			if (0 < sig.Length)
			{
				sig = "\r\n\r\n" + sig;
			}
			stringtextBody = sig;
		}//GetEmailSignature

		/// <summary>
		/// Note logging is shown only if it is configured for the user, the user may insert notes,
		/// and email-to-note logging is enabled; the save-copy option is hidden without document
		/// insert rights.
		/// </summary>
		private void setNoteJournalVisible()
		{
			if (!eAccess.IsEmailLoggingNoteDefinedForLoggedInUser())
			{
				isNoteVisible = false;
			}
			else
			{
				isNoteVisible = true;
			}
			if (!eAccess.IsEmailLoggingJournalDefinedForLoggedInUser())
			{
				isJournalVisible = false;
			}
			else
			{
				isJournalVisible = true;
			}

			// Verify email rights and privilege
			if (!CurrentUser.Rights.NoteInsert.Value || !CurrentUser.Logging.EmailToNote.Value)
			{
				isNoteVisible = false;
			}
			if (!CurrentUser.Rights.DocumentInsert.Value)
			{
				hideSaveCopy = true;
			}

			// The logging area is hidden only when neither the note path nor the document path is
			// available.
			if (!CurrentUser.Rights.NoteInsert.Value || !CurrentUser.Logging.EmailToNote.Value)
			{
				if (!CurrentUser.Rights.DocumentInsert.Value)
				{
					hideLogging = true;
				}
			}
		}//setNoteJournalVisible

		/// <summary>
		/// Sets default checkbox states from the user's logging preferences; the rights checks
		/// below override them. On postbacks RetrieveEmailFromSession later replaces these defaults
		/// with the stored values.
		/// </summary>
		private void initSettings()
		{
			if (!eAccess.IsEmailLoggingNoteDefinedForLoggedInUser())
			{
				if (CurrentUser.Logging.DefaultSaveEmailToDocuments.Value)
				{
					saveCopyJ.Checked = true;
				}
			}
			else
			{
				if (CurrentUser.Logging.DefaultSaveEmailToDocuments.Value)
				{
					saveCopyN.Checked = true;
				}
				if (CurrentUser.Logging.DefaultSaveEmailBodyToNote.Value)
				{
					incBody.Checked = true;
				}
			}

			// Without note rights, or with email-to-note logging off, the include-body option is
			// hidden and the journal copy checkbox takes the save-to-documents default.
			if (!CurrentUser.Rights.NoteInsert.Value || !CurrentUser.Logging.EmailToNote.Value)
			{
				incBody.Checked = false;
				incBody.Visible = false;
				if (CurrentUser.Logging.DefaultSaveEmailToDocuments.Value)
				{
					saveCopyJ.Checked = true;
				}
			}
			// Without document insert rights both save-copy checkboxes are cleared and hidden,
			// whatever the defaults above set.
			if (!CurrentUser.Rights.DocumentInsert.Value)
			{
				saveCopyN.Checked = false;
				saveCopyN.Visible = false;
				saveCopyJ.Checked = false;
				saveCopyJ.Visible = false;
			}
		}// initSettings

		/// <summary>
		/// The session note can start with a semicolon-separated address list ended by the
		/// separator marker, followed by text whose first line names the action and which contains
		/// a "Subject:" line.
		/// </summary>
		private void loadAppointmentNotification(string sesText)
		{		
			string sText = sesText.ToString();
			string sUserEmails = "";
			int indexof = sText.IndexOf("<</////>>");
			if (0 <= indexof)
			{
				sUserEmails = sText.Substring(0, indexof);
				string[] sEmails = sUserEmails.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
				// Duplicates are removed only when there are two or more addresses. For example
				// "a;b;a" becomes "a; b; ", because only semicolons are trimmed from the end and
				// the trailing space stays. A single address is used as it is.
				if (sEmails.Length > 1)
				{
					ArrayList arrAddess = new ArrayList();
					foreach (string key in sEmails)
					{
						if (!arrAddess.Contains(key))
						{
							arrAddess.Add(key);
						}
					}
					sUserEmails = "";
					foreach (string key in arrAddess)
					{
						sUserEmails += key.Trim() + "; ";
					}
					sUserEmails = sUserEmails.TrimEnd(";".ToCharArray());
				}
				sText = sText.Substring(indexof + "<</////>>".Length); // remove all the emails part
			}
			int breakIndex = sText.IndexOf("\r\n");
			string sSubject = "";
			// The first line yields the subject prefix; when it contains "Created" it is replaced
			// by the localized notification subject.
			string sFirstLine = sText.Substring(0, breakIndex);	// first line for action created or updated or deleted
			if (0 <= sFirstLine.IndexOf("Created"))
			{
				sFirstLine = m_StrMgr.GetString(-1, "GEN_APPOINTMENT_NOTIFICATION_EMAIL_SUBJECT", true);
			}
			string sAppTitle = "";
			try
			{
				// The appointment title is the text between "\r\nSubject:" and the next line
				// break; errors from Substring are caught and leave the title empty.
				int subJectIndex = sText.IndexOf("\r\nSubject:") + "\r\nSubject:".Length;
				sAppTitle = sText.Substring(subJectIndex, sText.IndexOf("\r\n", subJectIndex) - subJectIndex);	// subject to do
			}
			catch (Exception) { }
			sSubject = sFirstLine + " - " + sAppTitle.Trim();
			// The RSVP reminder is appended unless the first line contains "Deleted". The check
			// runs after the "Created" replacement, so it tests the replaced text.
			if (-1 == sFirstLine.IndexOf("Deleted"))
			{
				sText += "\r\n" + "\r\n" + m_StrMgr.GetString(-1, "GEN_APPOINTMENT_NOTIFICATION_RSVP_REMINDER", true);
			}
			// The body is everything after the first line with leading CR and LF characters
			// removed, HTML-decoded and followed by the signature.
			string sNoteBody = sText.Substring(breakIndex + "\r\n".Length).TrimStart("\r\n".ToCharArray());
			sNoteBody = Server.HtmlDecode(sNoteBody);
			// Session values are set only when absent, so a draft saved before a picker trip takes
			// precedence over the notification text.
			if (null == Session["To"])
			{
				Session["To"] = sUserEmails;
			}
			if (null == Session["Subject"])
			{
				Session["Subject"] = sSubject;
			}
			if (null == Session["Attachment"])
			{
				Session["Attachment"] = stringAttachmenttext;
			}
			if (null == Session["Body"])
			{
				Session["Body"] = sNoteBody + stringtextBody;
			}
		}//loadAppointmentNotification

		/// <summary>
		/// Same layout as the appointment note but with a longer separator marker. The subject is
		/// the trimmed "Subject:" line and the body is the text after the first occurrence of that
		/// subject. A missing session note throws here, and the caller's catch absorbs it.
		/// </summary>
		private void loadTaskNotification()
		{
			abMaster.CreateTaskAccess(LoginString);
			string text = Session["__Logged_Note_task_Notify__"].ToString();
			string userEmails = "";
			int indexOf = text.IndexOf("<</////>><<=Max=App=deatil=break=>>");

			if (0 <= indexOf)
			{
				userEmails = text.Substring(0, indexOf);
				string[] splitEmail = userEmails.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

				if (splitEmail.Length > 1)
				{
					ArrayList arrAddess = new ArrayList();

					foreach (string key in splitEmail)
					{
						if (!arrAddess.Contains(key))
						{
							arrAddess.Add(key);
						}
					}
					userEmails = "";
					foreach (string key in arrAddess)
					{
						userEmails += key.Trim() + "; ";
					}
					userEmails = userEmails.TrimEnd(";".ToCharArray());
				}
				text = text.Substring(indexOf + "<</////>><<=Max=App=deatil=break=>>".Length); // remove all the emails part
			}

			string sSubject = "";

			int subJectIndex = text.IndexOf("\r\nSubject:") + "\r\nSubject:".Length;

			try
			{
				sSubject = text.Substring(subJectIndex, text.IndexOf("\r\n", subJectIndex) - subJectIndex).Trim();
			}
			catch (Exception) { }
			// When the subject is empty, IndexOf returns 0 and the body is the whole remaining
			// text with leading line breaks removed.
			string sNoteBody = text.Substring(text.IndexOf(sSubject) + sSubject.Length).TrimStart("\r\n".ToCharArray());

			sNoteBody = Server.HtmlDecode(sNoteBody);

			if (null == Session["To"])
			{
				Session["To"] = userEmails;
			}

			if (null == Session["Subject"])
			{
				Session["Subject"] = sSubject;
			}

			if (null == Session["Attachment"])
			{
				Session["Attachment"] = stringAttachmenttext;
			}
			if (null == Session["Body"])
			{
				Session["Body"] = sNoteBody + stringtextBody;
			}
		}// end of loadTaskNotification()

		/// <summary>
		/// Downloads each selected document and adds it to the session-held message as an
		/// attachment. Only a key that matches exactly one document is processed. The first failure
		/// of any kind stops the loop, leaving the attachments already added in place.
		/// </summary>
		private void LoadDocumentAttachments(ArrayList docKeyList, bool isCompanyLibrary)
		{
			if (docKeyList.Count > 0)
			{
				stringAttachmentLabe = m_StrMgr.GetString(-1, "GEN_ABOOK_EMAIL_ATTACHED", true);

				// create Attachment objects and add to the Email.Attachments
				Random rand = new Random((int)DateTime.Now.Ticks);
				DocumentAccess docAccess = abMaster.CreateDocumentAccess(LoginString);
				for (int i = 0; i < docKeyList.Count; i++)
				{
					string docKey = docKeyList[i].ToString();
					string filename = "";
					try
					{
						string msgSession = Session["__email_message_session_key"].ToString();
						Email message = (Email)Session["__email_message" + msgSession];

						DocumentList docListAll = docAccess.ReadList(MxSearchString.MakeKEY(docKey));
						if (docListAll.Count == 1)
						{
							byte[] docBytes = null;
							// Library items are checked for their data type: a note is attached as
							// an .html file built from its UTF-8 text, a web item puts its text
							// into the body, and other items are downloaded as files.
							if (isCompanyLibrary)
							{
								// need to find out if it is a note / link / file
								CompanyLibAccess libAccess = abMaster.CreateCompanyLibAccess(LoginString);
								CompanyLibInfoList libList = libAccess.ReadList(MxSearchString.MakeKEY(docKey));
								CompanyLibInfo library = libList[0];

								if (library.DataType == LibraryDataType.Note)
								{
									filename = library.Name.Value.Trim() + ".html";
									docBytes = new System.Text.UTF8Encoding(true).GetBytes(libAccess.ReadDocumentNote(docKey));
								}
								else if (library.DataType == LibraryDataType.Web)
								{
									string sNote = libAccess.ReadDocumentNote(docKey);
									// A web item adds no attachment because docBytes stays null.
									// RetrieveEmailFromSession fills the body with the signature
									// only when the body is empty, so this text remains unless a
									// saved Body draft exists.
									tBody.Value = sNote + "\r\n";
								}
								else
								{
									docAccess.DownloadBytes(docListAll[0], ref docBytes);
									// Library items of type 5 are named with a ".DOC" extension;
									// others use the document's own type suffix.
									if (docListAll[0].Type.Value == 5)
									{
										filename = library.Name.Value.Trim() + ".DOC";
									}
									else
									{
										filename = library.Name.Value.Trim() + docListAll[0].DocumentType;
									}
								}
							}
							else
							{
								docAccess.DownloadBytes(docListAll[0], ref docBytes);

								filename = docListAll[0].Description.Value.Trim() + docListAll[0].DocumentType;

								// Non-library documents of type 1 get the ".mxd" extension instead
								// of their type suffix.
								if (docListAll[0].Type.Value == 1)
								{
									filename = docListAll[0].Description.Value.Trim() + ".mxd";
								}
							}

							// Only downloaded content is attached; each name is HTML-encoded for
							// display and followed by ", " unless it belongs to the last key in
							// the list.
							if (docBytes != null)
							{
								Valraria.Data.Attachment attach = new Valraria.Data.Attachment();
								attach.CID.Value = "";
								attach.Data = new System.IO.MemoryStream(docBytes);
								attach.Filename.Value = filename;
								message.Attachments.Add(attach);

								stringAttachmenttext += HttpUtility.HtmlEncode(filename);
								if (i != (docKeyList.Count - 1))
								{
									stringAttachmenttext += ", ";
								}
							}
						}
					}
					catch (MxSupportedDocumentTypeException)
					{
						// When the failure came before a file name was known, the name is taken
						// from the document description, or else from a localized generic wording.
						if (filename == string.Empty)
						{
							DocumentList docList = docAccess.ReadList(Search.KEY(docKey));
							if (docList.Count > 0)
							{
								Document doc = docList[0];
								filename = doc.Description.Value;
							}
						}

						if (filename == string.Empty)
						{
							filename = m_StrMgr.GetString(-1, "GEN_EMAIL_DOC", true);
							if (docKeyList.Count > 0)
							{
								filename = m_StrMgr.GetString(-1, "GEN_EMAIL_ONE_DOC", true);
							}
						}
						errorMsg = string.Format(m_StrMgr.GetString(-1, "MSG_EXP_EMAIL_DOC_NOT_SUPPORT", true), HttpUtility.HtmlEncode(filename));
						erMsg.Text = "<span style='color:red'><b> *" + errorMsg + "</b><span>";
						erMsg.Visible = true;
						break;
					}
					catch (MxAppointmentLinkFromPersonalException)
					{
						if (filename == string.Empty)
						{
							DocumentList docList = docAccess.ReadList(Search.KEY(docKey));
							if (docList.Count > 0)
							{
								Document doc = docList[0];
								filename = doc.Description.Value;
							}
						}

						if (filename == string.Empty)
						{
							filename = m_StrMgr.GetString(-1, "GEN_EMAIL_DOC", true);
							if (docKeyList.Count > 0)
							{
								filename = m_StrMgr.GetString(-1, "GEN_EMAIL_ONE_DOC", true);
							}
						}
						errorMsg = string.Format(m_StrMgr.GetString(-1, "MSG_EXP_LINKED_EMAIL_DOC_NOT_SUPPORT", true), HttpUtility.HtmlEncode(filename));
						erMsg.Text = "<span style='color:red'><b> *" + errorMsg + "</b><span>";
						erMsg.Visible = true;
						break;
					}
					catch (Exception exp)
					{
						// Any other failure is reported together with the exception text.
						errorMsg = string.Format(m_StrMgr.GetString(-1, "MSG_EXP_EMAIL_CANNOT_ATTACH", true), HttpUtility.HtmlEncode(filename), exp.Message);
						erMsg.Text = "<span style='color:red'><b> *" + errorMsg + "</b><span>";
						erMsg.Visible = true;
						break;
					}
				} // END for loop
			}
		}// end of LoadDocumentAttachments

		/// <summary>
		/// Copies the session message's attachments into attachmentList and returns their total
		/// size in bytes. attachmentList must be created by the caller first. The result is 0 when
		/// no message is in session.
		/// </summary>
		private long AddAttachments()
		{
			long attachSize = 0;
			string msgSession = "__email_message" + (string)Session["__email_message_session_key"];
			Email message = (Email)Session[msgSession];
			if (message != null && message.Attachments != null)
			{
				foreach (Valraria.Data.Attachment att in message.Attachments)
				{
					attachSize += att.Data.Length;
					attachmentList.Add(att);
				}
			}
			return attachSize;
		}// end of method AddAttachments

		/// <summary>
		/// Keeps the part after the last backslash and requires an extension; for example
		/// "C:\tmp\a.txt" gives "a.txt", while "readme" throws with a localized message.
		/// </summary>
		private string PrepareFileName(string raw_filename)
		{
			int last_pos = -1;
			string filename = raw_filename;
			if ((last_pos = filename.LastIndexOf("\\")) > -1)
			{
				filename = filename.Substring(last_pos + 1);
			}
			if ((last_pos = filename.LastIndexOf(".")) == -1)
			{
				throw new Exception(m_StrMgr.GetString(-1, "MSG_EXP_EMAIL_INVALID_ATTACH", true));
			}

			return filename;
		}// end of method PrepareFileName

		/// <summary>
		/// Contacts and individuals are named "First Last" joined with a single space, companies by
		/// their company name; any other entry type gives an empty string.
		/// </summary>
		private string GetAbEntryName(string sKey)
		{
			string sName = "";

			AbEntryAccess abAccess = abMaster.CreateAbEntryAccess(LoginString);
			AbEntryList abList = abAccess.ReadList(Search.KEY(sKey));
			AbEntry abEnry = abList[0];

			if (MaxData.IsContact(abEnry))
			{
				Valraria.Data.Contact contact = (Valraria.Data.Contact)abEnry;
				sName = contact.FirstName.Value + ' ' + contact.LastName.Value;
			}
			else if (MaxData.IsIndividual(abEnry))
			{
				Individual indDetails = (Individual)abEnry;
				sName = indDetails.FirstName.Value + ' ' + indDetails.LastName.Value;
			}
			else if (MaxData.IsCompany(abEnry))
			{
				Company coDetails = (Company)abEnry;
				sName = coDetails.CompanyName.Value;
			}
			return sName;

		}//GetAbEntryName

		/// <summary>
		/// Returns the placeholder text when the lead list is null or empty for this login.
		/// </summary>
		private string GetLeadEntryName(string sKey)
		{
            string sName = "[Access Denied]";
			LeadAccess leadAccess = abMaster.CreateLeadAccess(LoginString);
			LeadList leadList = leadAccess.ReadList(Search.KEY(sKey));
			if ((null != leadList) && (0 < leadList.Count))
			{
				Lead lead = leadList[0];
				sName = lead.FirstName.Value + ' ' + lead.LastName.Value;
			}
			return sName;

		}//GetLeadEntryName

		/// <summary>
		/// The opportunity's contact key is preferred; the parent key is used only when the contact
		/// key is null or empty.
		/// </summary>
		private string GetOppParentKey(string sKey)
		{
			string sParent = "";

			OpportunityAccess oppAccess = abMaster.CreateOpportunityAccess(LoginString);
			Opportunity opp = MaxData.getEntryByKey(oppAccess, sKey);

			if (opp.ContactKey != null && 0 < opp.ContactKey.Value.Length)
			{
				sParent = opp.ContactKey.Value;
			}
			else
			{
				sParent = opp.ParentKey;
			}

			return sParent;
		} // GetOppParentKey

		/// <summary>
		/// Same rule as GetOppParentKey, applied to a case.
		/// </summary>
		private string GetCSParentKey(string sKey)
		{
			string sParent = "";

			CSCaseAccess csAccess = abMaster.CreateCSCaseAccess(LoginString);
			CSCase cs = MaxData.getEntryByKey(csAccess, sKey);

			if (cs.ContactKey != null && 0 < cs.ContactKey.Value.Length)
			{
				sParent = cs.ContactKey.Value;
			}
			else
			{
				sParent = cs.ParentKey;
			}

			return sParent;
		} // GetCSParentKey

		/// <summary>
		/// Opportunity recipients use the first-name-first form of the entry name, while case
		/// recipients use the plain entry name.
		/// </summary>
		private string GetOppParentName(string sKey)
		{
			string sName = MaxData.getEntryNameWithFirstNameFirst(abAccess, GetOppParentKey(sKey));
			return sName;
		} // GetOppParentName

		private string GetCSParentName(string sKey)
		{
			string sName = MaxData.getEntryName(abAccess, GetCSParentKey(sKey));
			return sName;
		} // GetCSParentName

		/// <summary>
		/// The order is: validate the To field, check the attachment size, read the options, record
		/// logging targets, log to each entry, send, then redirect. Logging happens before sending,
		/// so records can exist even when the send then fails.
		/// </summary>
		protected void btnOk_OnClick(Object sender, EventArgs e)
		{
			try
			{
				string bodyText = tBody.Value;

				if (this.textTo.Value.Trim().CompareTo(string.Empty) == 0)
				{
					throw new InputDataException(m_StrMgr.GetString(-1, "MSG_ABOOK_EMPTY_EMAIL_TO", true));
				}

				attachmentList = new AttachmentList();

				// add attachments
				long size = 0;
				// The limit is in kilobytes, 1024 by default, and can be overridden by the
				// EmailAttachmentLimitSizeInKB setting; 0 turns the check off. For example, with
				// 1024 KB allowed, 1,500,000 bytes exceed 1,048,576 and are reported as 1464 KB.
				int iEmailLimitSize = 1024; // in KiloBytes
				if (ConfigurationSettings.AppSettings["EmailAttachmentLimitSizeInKB"] != null)
				{
					iEmailLimitSize = Convert.ToInt32(ConfigurationSettings.AppSettings["EmailAttachmentLimitSizeInKB"].ToString());
				}

				size = AddAttachments();

				if ((iEmailLimitSize != 0) && (size > (iEmailLimitSize * 1024)))
				{
					errorMsg = string.Format(m_StrMgr.GetString(-1, "MSG_EXP_EMAIL_ATTACHMENT_SIZE", true), Convert.ToInt32(size / 1024), iEmailLimitSize);
					erMsg.Text = "<span style='color:red'><b> *" + errorMsg + "</b><span>";
					erMsg.Visible = true;
					return;
				}

				ArrayList alTo = SplitAddresses(this.textTo.Value);
				ArrayList alCc = SplitAddresses(this.textCC.Value);
				ArrayList alBcc = SplitAddresses(this.textBCC.Value);
				// Importance codes are 0 low, 1 normal and 2 high, with normal as the fallback;
				// StoreEmailInSession uses the same codes.
				int importance = 1;
				try
				{
					if (chLow.Checked)
					{
						importance = 0;
					}
					else if (chNormal.Checked)
					{
						importance = 1;
					}
					else if (chHigh.Checked)
					{
						importance = 2;
					}
				}
				catch (Exception)
				{
					importance = 1;
				}
				bool bIncludeBody = false;
				try
				{
					bIncludeBody = incBody.Checked;
				}
				catch (Exception)
				{
					bIncludeBody = false;
				}
				bool bSaveDoc = false;
				// Reads the save-copy checkbox that belongs to the current layout, as decided by
				// isNoteVisible in Page_Load.
				try
				{
					if (isNoteVisible)
					{
						bSaveDoc = saveCopyN.Checked;
					}
					else
					{
						bSaveDoc = saveCopyJ.Checked;
					}
				}
				catch (Exception)
				{
					bSaveDoc = false;
				}

				String logDetailKey = System.Guid.NewGuid().ToString();
				// A fresh GUID keys the helper's session data for this send only; the data is
				// cleared after logging.
				LoggingDetailHelper helper = new LoggingDetailHelper(Session, logDetailKey);

				List<string> sList = new List<string>();
				// The logging targets are the entry behind the current key, any keys saved in
				// "LoggingToKeys", and, for document emails, the document's parent key, which must
				// be in session as "__doc_parentkey".
				string sCurrentkey = GetAbEntryKeyFromCurrentKey();
				if (sCurrentkey.Length > 0)
				{
					sList.Add(sCurrentkey);
				}

				// get key from opportunity and case
				List<string> relationKeys = new List<string>();
				if (Session["LoggingToKeys"] != null)
				{
					relationKeys = (List<string>)Session["LoggingToKeys"];
				}
				sList.AddRange(relationKeys);

				if (DocKey != null)
				{
					string parentKey = Session["__doc_parentkey"].ToString();

					sList.Add(parentKey);
				}

				helper.UpdateDefaultLoggingOptions(CurrentUser.Logging.EmailToNote.Value, bSaveDoc);
				helper.Update(sList);

				string userFullEmailAddress = CurrentUser.DisplayName + "<" + CurrentUser.Details.EmailAddress.Value + ">";

				string sSavedTo = "";
				string sSavedCc = "";
				string sSavedBcc = "";

				string include_datastr = "";

				// Only To entries are checked for an empty "<...>" part; every To entry, including
				// empty ones, is then joined with ";", while Cc and Bcc are joined without checks.
				foreach (string sTo in alTo)
				{
					if ((null != sTo) && (0 < sTo.Length))
					{
						if (!this.checkEmailAddressInAngleBrackets(sTo))
						{
							errorMsg = m_StrMgr.GetString(-1, "MSG_EMAIL_BAD_EMAIL_ADDRESSES", true);
							erMsg.Text = "<span style='color:red'><b> *" + errorMsg + "</b><span>";
							erMsg.Visible = true;
							return;
						}
					}

					if (sSavedTo == "")
					{
						sSavedTo = sTo;
					}
					else
					{
						sSavedTo = sSavedTo + ";" + sTo;
					}
				}
				foreach (string sCc in alCc)
				{
					if (sSavedCc == "")
					{
						sSavedCc = sCc;
					}
					else
					{
						sSavedCc = sSavedCc + ";" + sCc;
					}
				}
				foreach (string sBcc in alBcc)
				{
					if (sSavedBcc == "")
					{
						sSavedBcc = sBcc;
					}
					else
					{
						sSavedBcc = sSavedBcc + ";" + sBcc;
					}
				}

				TimeZoneHelper userTimeZone = TimeZoneHelper.GetLoginUserTimeZoneHelper("__cu");
				// The logged send time is the server clock converted to the user's time zone.
				DateTime dtNow = userTimeZone.ConvertServerTimeToUserTime(DateTime.Now);

				DataView dv = helper.LoggingDetailView;
				{
					// When the helper has rows, the flags from the first row control logging for
					// all keys. The keys are either the resolved task parent, or the current
					// opportunity or case key followed by every row's AbKey.
					if (0 < dv.Count)
					{
						bool IsSaveNote = (bool)dv[0]["IsLogNote"];
						bool IsSaveDoc = (bool)dv[0]["IsSaveDoc"];
						List<string> keysNeedToLog = new List<string>();
						if (null != taskParentKey)
						{
							string sParentKey = "";
							string sDesKey = taskParentKey.Value;
							// Object type 2 resolves a case's parent and type 3 an opportunity's
							// parent; any other type uses the task parent key itself.
							int iType = ObjectType.GetObjectType(sDesKey);
							switch (iType)
							{
								case 2:
									CSCaseAccess csAccess = abMaster.CreateCSCaseAccess(LoginString);
									CSCase cscase = MaxData.getCSCaseByKey(csAccess, sDesKey);
									sParentKey = cscase.ParentKey;
									break;
								case 3:
									OpportunityAccess opportunityAccess = abMaster.CreateOpportunityAccess(LoginString);
									Opportunity saleses = MaxData.getOppEntryByKey(opportunityAccess, sDesKey);
									sParentKey = saleses.ParentKey;
									break;
								default:
									sParentKey = sDesKey;
									break;
							}
							keysNeedToLog.Add(sParentKey);
						}
						else
						{
							if ((hidMode.Value == OppMode) || (hidMode.Value == CSCaseMode))
							{
								keysNeedToLog.Add(CurrentKey.Value);
							}
							for (int i = 0; i < dv.Count; i++)
							{
								DataRowView drv = dv[i];
								string sName = drv["AbKey"].ToString();
								keysNeedToLog.Add(sName);
							}
						}
						foreach (string key in keysNeedToLog)
						{
							if (IsSaveDoc && CurrentUser.Rights.DocumentInsert.Value)
							{
								eAccess.SaveEmailAsDocument(key, dtNow, userFullEmailAddress, sSavedTo, sSavedCc, sSavedBcc, tSubject.Value, bodyText, false, attachmentList, importance, tSubject.Value, "", "", false);
							}

							if (IsSaveNote && CurrentUser.Rights.NoteInsert.Value)
							{
								// The body and note are HTML-encoded before the note is stored, so
								// their text is kept literally rather than read as markup.
								string enCodedBody = System.Net.WebUtility.HtmlEncode(bodyText);
								string enCodedNote = tNote.Value;
								enCodedNote = System.Net.WebUtility.HtmlEncode(enCodedNote);
								eAccess.InsertEmailNote(key, sSavedTo, sSavedCc, sSavedBcc, tSubject.Value, enCodedBody, bIncludeBody, enCodedNote, IsSaveDoc);
							}
							// The last-contact date is updated for every logged key except when
							// the entry is a lead.
							if (!isLead)
							{
								UpdateLastContactDateEmailSent(key);
							}
						}
					}
					else
					{
						// With no helper rows, logging happens only for a task parent, and the
						// checkbox values are used directly; here the body and note are stored
						// without HTML encoding.
						if (null != taskParentKey)
						{
							string sParentKey = "";
							string sDesKey = taskParentKey.Value;
							int iType = ObjectType.GetObjectType(sDesKey);

							switch (iType)
							{
								case 2:
									CSCaseAccess csAccess = abMaster.CreateCSCaseAccess(LoginString);
									CSCase cscase = MaxData.getCSCaseByKey(csAccess, sDesKey);
									sParentKey = cscase.ParentKey;
									break;
								case 3:
									OpportunityAccess opportunityAccess = abMaster.CreateOpportunityAccess(LoginString);
									Opportunity saleses = MaxData.getOppEntryByKey(opportunityAccess, sDesKey);
									sParentKey = saleses.ParentKey;
									break;
								default:
									sParentKey = sDesKey;
									break;
							}

							if (bSaveDoc && CurrentUser.Rights.DocumentInsert.Value)
							{
								eAccess.SaveEmailAsDocument(sParentKey, dtNow, userFullEmailAddress, sSavedTo, sSavedCc, sSavedBcc, tSubject.Value, bodyText, false, attachmentList, importance, tSubject.Value, "", "", false);
							}

							if (bIncludeBody && CurrentUser.Rights.NoteInsert.Value)
							{
								eAccess.InsertEmailNote(sParentKey, sSavedTo, sSavedCc, sSavedBcc, tSubject.Value, bodyText, bIncludeBody, tNote.Value, bSaveDoc);
							}
							UpdateLastContactDateEmailSent(sParentKey);
						}
					}
				}

				LoggingDetailHelper.Clear(Session, logDetailKey);

				// Sent after logging and after the helper is cleared; the redirect follows only if
				// sending does not throw.
				eAccess.SendTextEmail(alTo, alCc, alBcc, tSubject.Value, bodyText, attachmentList, importance, false, include_datastr, false);

				RedirectToParentPage();
			}// end of try block
			catch (InputDataException inpExp)
			{
				errorMsg = inpExp.Message;
				erMsg.Text = "<span style='color:red'><b> *" + errorMsg + "</b><span>";
				erMsg.Visible = true;
			}
			catch (Exception exp)
			{
				errorMsg = m_StrMgr.GetString(-1, "MSG_ABOOK_EXP_SAVING_NOTE", true) + exp.Message;
				erMsg.Text = "<span style='color:red'><b> *" + errorMsg + "</b><span>";
				erMsg.Visible = true;
			}
		}//end of OK button method

		/// <summary>
		/// Skipped for appointment notifications. Otherwise it requires the contact update
		/// preferences in session and updates only address book keys when the email-sent preference
		/// is on.
		/// </summary>
		private void UpdateLastContactDateEmailSent(string parentKey)
		{
			if (!isAppointmentNotification)
			{
				Valraria.Web.LastContactPref contactPrefs = (Valraria.Web.LastContactPref)Session["__LastContactUpdatePref"];

				if (AbEntry.KeyIsForAbEntry(parentKey) && contactPrefs.EmailSent)
				{
					abAccess.UpdateLastContactDate(parentKey, contactPrefs.ParentUpdate);
				}
			}
		}

		/// <summary>
		/// Only the first "&lt;...&gt;" pair is checked. For example "Ann &lt;&gt;" and "Ann &lt;
		/// &gt;" fail, "Ann &lt;a@b&gt;" passes, and text without angle brackets passes unchecked.
		/// </summary>
		private bool checkEmailAddressInAngleBrackets(string email)
		{
			System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(email, "<(.*?)>");
			if (m.Success)
			{
				string sAddress = m.Groups[1].Value;
				if (0 == sAddress.Trim().Length)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Splits on semicolons and drops only empty pieces. For example "a;;b;" gives "a" and "b",
		/// while "a; b" keeps " b" with its leading space.
		/// </summary>
		private System.Collections.ArrayList SplitAddresses(string sStringList)
		{
			System.Collections.ArrayList arrStrings = new System.Collections.ArrayList();
			string[] strings = sStringList.Split(";".ToCharArray());
			foreach (string EmailAddress in strings)
			{
				if (0 < EmailAddress.Length)
				{
					arrStrings.Add(EmailAddress);
				}
			}
			return arrStrings;
		}

		protected void btnCancel_OnClick(Object sender, EventArgs e)
		{
			RedirectToParentPage();
		}// end of Cancel button method

		private void RedirectToParentPage()
		{
			// The back link is read before it is cleared, because the fallback redirect below
			// still needs it.
			string backLink = BackLinkManagement.GetSubst(this);
			BackLinkManagement.ClearSubst(this);
			// clear session
			string msgSession = "__email_message" + (string)Session["__email_message_session_key"];
			Session.Remove(msgSession);
			Session.Remove("__email_message_session_key");
			Session.Remove("__clibrary_selected_doc_keys");
			Session.Remove("__Logged_Note_Appt_Notify__");
			Session.Remove("__Logged_Note_task_Notify__");

			Session.Remove("To");
			Session.Remove("LoggingToKeys");
			Session.Remove("Cc");
			Session.Remove("Bcc");
			Session.Remove("Subject");
			Session.Remove("Attachment");
			Session.Remove("Body");
			Session.Remove("Importance");
			Session.Remove("Note");
			Session.Remove("IncludeBody");
			Session.Remove("SaveDoc");
			Session.Remove("fromCalendar");
			Session.Remove("fromApptDetails");
			Session.Remove("apptKey");
			Session.Remove("apptParentKey");

			// Notifications return to the calendar, with the saved calendar query appended when
			// there is one, unless a parent key is known, in which case they go to that entry's
			// appointments.
			if (isAppointmentNotification)
			{
				if (isFromCalendar || null == appParentKey || appParentKey.Value.Length == 0)
				{
					string url = strAppPath + "/Content/Calendar/TDefault.aspx";
					string calendurl = (string)Session[Valraria.Wireless.Content.Calendar.TDefault.CalendarSearchStr];
					if (null != calendurl && 0 < calendurl.Length)
					{
						url = url + "?" + calendurl;
					}
					Redirection.MobileRedirect(this, url);
				}
				else if (null != appParentKey && 0 < appParentKey.Value.Length)
				{
					Redirection.MobileRedirect(this, UrlManagement.AbEntryApptsUrl(appParentKey, false));
				}
			}
			else if (isTaskNotification)
			{
				if (isFromCalendar || null == taskParentKey || taskParentKey.Value.Length == 0)
				{
					string url = strAppPath + "/Content/Calendar/TDefault.aspx";
					string calendurl = (string)Session[Valraria.Wireless.Content.Calendar.TDefault.CalendarSearchStr];
					if (null != calendurl && 0 < calendurl.Length)
					{
						url = url + "?" + calendurl;
					}
					Redirection.MobileRedirect(this, url);
				}
				else if (null != taskParentKey && 0 < taskParentKey.Value.Length)
				{
					Redirection.MobileRedirect(this, UrlManagement.AbEntryApptsUrl(taskParentKey, false));
				}
			}

			// Then the checks run in order: a case key, the current entry key with its several
			// sources, and finally the folder, document or appointment keys.
			if (null != CSCaseKey)
			{
				Redirection.MobileRedirect(this, UrlManagement.CSCaseDetailsUrl(new Encodable(this, "key", false, CSCaseKey.Value)));
			}
			else if (null != CurrentKey)
			{
				// List Attachment from Appointment Details page where List is Appointment
				if (BackLinkManagement.GetLastPage(this) == "blCalApptDetails")
				{
					if (isFromApptDetails)
					{
						Encodable encodeTempKey = new Encodable(this, "key", true, strApptKey);
						if (isFromCalendar)
						{
							Redirection.MobileRedirect(this, UrlManagement.AppointmentDetailsUrl(encodeTempKey, isFromCalendar));
						}
						else
						{
							string keyParent = appParentKey.Value;
							MxKey mxKey = new MxKey(keyParent);

							if (mxKey.IsForObject("CSCase") || mxKey.IsForObject("Opportunity"))
							{
								Redirection.MobileRedirect(this, UrlManagement.AppointmentDetailsUrl(encodeTempKey, appParentKey, true));
							}
							else
							{
								Redirection.MobileRedirect(this, UrlManagement.AppointmentDetailsUrl(encodeTempKey, appParentKey, false, false));
							}
						}
					}
					else
					{
						Redirection.MobileRedirect(this, backLink);
					}
				}
				else if (hidMode.Value == OppMode || hidMode.Value == CSCaseMode)  // Opp, CS Case Mode
				{
					if (hidMode.Value == OppMode)
					{
						Redirection.MobileRedirect(this, UrlManagement.OppDetailsUrl(CurrentKey));
					}
					else
					{
						Redirection.MobileRedirect(this, UrlManagement.CSCaseDetailsUrl(CurrentKey));
					}
				}
				else if (strListType.Length > 0)
				{
					if (strListType == "AB")
					{
						if (isTablet) //-tablet-
						{
							Redirection.MobileRedirect(this, "Content/ABook/TSearchResultsTable.aspx");
						}
						else
						{
							Redirection.MobileRedirect(this, "Content/ABook/TSearchResults.aspx");
						}
					}
					else if (strListType == "OPP")
					{
						if (isTablet) //-tablet-
						{
							Redirection.MobileRedirect(this, "Content/Opportunities/TSearchResultsTable.aspx");
						}
						else
						{
							Redirection.MobileRedirect(this, "Content/Opportunities/TSearchResults.aspx");
						}
					}
					if (strListType == "CS")
					{
						if (isTablet) //-tablet-
						{
							Redirection.MobileRedirect(this, "Content/CSCases/TSearchResultsTable.aspx");
						}
						else
						{
							Redirection.MobileRedirect(this, "Content/CSCases/TSearchResults.aspx");
						}
					}
				}
				else
				{
					if (isFromABList)
					{
						if (isTablet) //-tablet-
						{
							Redirection.MobileRedirect(this, "Content/ABook/TSearchResultsTable.aspx");
						}
						else
						{
							Redirection.MobileRedirect(this, "Content/ABook/TSearchResults.aspx");
						}
					}
					else
					{
						Redirection.MobileRedirect(this, UrlManagement.AbDetailsPageUrl(CurrentKey.Value));
					}
				}
			}
			else
			{
				if (FolderKey != null)
				{
					// Folder visits go back to the full library list only when "fromsearchresults"
					// is exactly "true"; otherwise they return to the folder list.
					if (null != Request.QueryString["fromsearchresults"] && Request.QueryString["fromsearchresults"].ToString() == "true")
					{
						Redirection.MobileRedirect(this, UrlManagement.CLibraryListAllUrl(new Encodable(this, "key", false, FolderKey.Value)));
					}
					else
					{
						Redirection.MobileRedirect(this, UrlManagement.CLibraryListUrl(new Encodable(this, "key", false, FolderKey.Value)));
					}
				}
				else if (DocKey != null)
				{
					Redirection.MobileRedirect(this, UrlManagement.DocDetailsUrl(new Encodable(this, "key", false, DocKey.Value), ParentKey));
				}
				else
				{
					if (isAppointmentNotification)
					{
						if (isDelete)
						{
							Redirection.MobileRedirect(this, UrlManagement.CalendarPage("", "", ""));
						}
						else
						{
							Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(ApptKey, "email", "to"));
						}
					}
				}
			}
		}// end of RedirectToParentPage

		/// <summary>
		/// Saves the draft before leaving for the recipient picker. The library selection and
		/// notification notes are removed from session, so the return visit rebuilds attachments
		/// from the URL and does not parse the notes again.
		/// </summary>
		protected void btnTo_OnClick(Object sender, EventArgs e)
		{
			StoreEmailInSession();
			Session.Remove("__clibrary_selected_doc_keys");
			Session.Remove("__Logged_Note_Appt_Notify__");
			Session.Remove("__Logged_Note_task_Notify__");
			// List Attachment from Appointment Details page where List is Appointment
			if (isFromApptDetails && isFromCalendar)
			{
				Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(ApptKey, "email", "to"));
			}
			else if (CurrentKey != null)
			{
				Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(CurrentKey, "email", "to"));
			}
			else if (null != FolderKey)
			{
				// The current document selection travels in the picker URL as pipe-joined,
				// URL-encoded keys, matching what Page_Load parses from "docsKeys".
				if (docKeyList.Count > 0)
				{
					string docsKey = "";
					for (int i = 0; i < docKeyList.Count; i++)
					{
						docsKey += docKeyList[i].ToString() + "|";
					}
					docsKey = docsKey.TrimEnd("|".ToCharArray());
					docsKey = Server.UrlEncode(docsKey);
					Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(FolderKey, docsKey, "email", "to"));
				}
				else
				{
					Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(FolderKey, "email", "to"));
				}
			}
			else if (DocKey != null)
			{
				Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(DocKey, ParentKey, "email", "to"));
			}
			else
			{
				// Without entry, folder or document keys, the picker is opened for the appointment
				// or task, with its parent key when one is known.
				if (isAppointmentNotification)
				{
					if (appParentKey != null)
					{
						Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(ApptKey, appParentKey, "email", "to"));
					}
					else
					{
						Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(ApptKey, "email", "to"));
					}
				}
				else if (isTaskNotification)
				{
					if (taskParentKey != null)
					{
						Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(TaskKey, taskParentKey, "email", "to"));
					}
					else
					{
						Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(TaskKey, "email", "to"));
					}
				}
			}
		}// end of btnTo_OnClick

		/// <summary>
		/// Same routing as btnTo_OnClick for the CC field, but the library selection and
		/// notification notes stay in session.
		/// </summary>
		protected void btnCc_OnClick(Object sender, EventArgs e)
		{
			StoreEmailInSession();
			// List Attachment from Appointment Details page where List is Appointment
			if (isFromApptDetails && isFromCalendar)
			{
				Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(ApptKey, "email", "cc"));
			}
			else if (CurrentKey != null)
			{
				Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(CurrentKey, "email", "cc"));
			}
			else if (null != FolderKey)
			{
				if (docKeyList.Count > 0)
				{
					string docsKey = "";
					for (int i = 0; i < docKeyList.Count; i++)
					{
						docsKey += docKeyList[i].ToString() + "|";
					}
					docsKey = docsKey.TrimEnd("|".ToCharArray());
					docsKey = Server.UrlEncode(docsKey);
					Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(FolderKey, docsKey, "email", "cc"));
				}
				else
				{
					Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(FolderKey, "email", "cc"));
				}
			}
			else if (DocKey != null)
			{
				Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(DocKey, ParentKey, "email", "cc"));
			}
			else
			{
				if (isAppointmentNotification)
				{
					if (appParentKey != null)
					{
						Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(ApptKey, appParentKey, "email", "cc"));
					}
					else
					{
						Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(ApptKey, "email", "cc"));
					}
				}
				else if (isTaskNotification)
				{
					if (taskParentKey != null)
					{
						Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(TaskKey, taskParentKey, "email", "cc"));
					}
					else
					{
						Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(TaskKey, "email", "cc"));
					}
				}
			}
		}// end of btnCc_OnClick

		/// <summary>
		/// Same routing as btnCc_OnClick for the BCC field.
		/// </summary>
		protected void btnBcc_OnClick(Object sender, EventArgs e)
		{
			StoreEmailInSession();
			// List Attachment from Appointment Details page where List is Appointment
			if (isFromApptDetails && isFromCalendar)
			{
				Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(ApptKey, "email", "bcc"));
			}
			else if (CurrentKey != null)
			{
				Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(CurrentKey, "email", "bcc"));
			}
			else if (null != FolderKey)
			{
				if (docKeyList.Count > 0)
				{
					string docsKey = "";
					for (int i = 0; i < docKeyList.Count; i++)
					{
						docsKey += docKeyList[i].ToString() + "|";
					}
					docsKey = docsKey.TrimEnd("|".ToCharArray());
					docsKey = Server.UrlEncode(docsKey);
					Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(FolderKey, docsKey, "email", "bcc"));
				}
				else
				{
					Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(FolderKey, "email", "bcc"));
				}
			}
			else if (DocKey != null)
			{
				Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(DocKey, ParentKey, "email", "bcc"));
			}
			else
			{
				if (isAppointmentNotification)
				{
					if (appParentKey != null)
					{
						Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(ApptKey, appParentKey, "email", "bcc"));
					}
					else
					{
						Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(ApptKey, "email", "bcc"));
					}
				}
				else if (isTaskNotification)
				{
					if (taskParentKey != null)
					{
						Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(TaskKey, taskParentKey, "email", "bcc"));
					}
					else
					{
						Redirection.MobileRedirect(this, UrlManagement.CLibraryPickRecipientUrl(TaskKey, "email", "bcc"));
					}
				}
			}
		}// end of btnBcc_OnClick

		/// <summary>
		/// Writes the form into session so that a later request can restore it. Importance is
		/// stored as "0", "1" or "2", and is left unchanged when no radio button is checked.
		/// </summary>
		private void StoreEmailInSession()
		{
			Session["To"] = textTo.Value;
			Session["Cc"] = textCC.Value;
			Session["Bcc"] = textBCC.Value;
			Session["Subject"] = tSubject.Value;
			Session["Attachment"] = stringAttachmenttext;
			Session["Body"] = tBody.Value;

			if (chLow.Checked)
			{
				Session["Importance"] = "0";
			}
			else if (chNormal.Checked)
			{
				Session["Importance"] = "1";
			}
			else if (chHigh.Checked)
			{
				Session["Importance"] = "2";
			}
			// With note logging shown, the note, include-body and note-layout save-copy values are
			// stored. Otherwise the note is blanked and the journal-layout save-copy value is
			// stored.
			if (isNoteVisible)
			{
				try
				{
					Session["Note"] = tNote.Value;
				}
				catch (Exception) { }
				try
				{
					Session["IncludeBody"] = incBody.Checked.ToString();
					Session["SaveDoc"] = saveCopyN.Checked.ToString();
				}
				catch (Exception) { }
			}
			else
			{
				Session["Note"] = "";
				Session["SaveDoc"] = saveCopyJ.Checked.ToString();
			}
			// Navigation values are written only when absent, so the first stored value is kept
			// across repeated picker trips.
			if (null == Session["fromCalendar"])
			{
				Session["fromCalendar"] = isFromCalendar.ToString();
			}
			if (null == Session["fromABList"])
			{
				Session["fromABList"] = isFromABList.ToString();
			}
			if (null == Session["fromApptDetails"])
			{
				Session["fromApptDetails"] = isFromApptDetails.ToString();
			}
			if (null == Session["apptKey"])
			{
				Session["apptKey"] = strApptKey;
			}
			if (null != appParentKey)
			{
				Session["apptParentKey"] = appParentKey.Value;
			}
		}// end of StoreEmailInSession

		/// <summary>
		/// Restores form values saved by StoreEmailInSession, then removes those entries so that
		/// they are applied once. The navigation entries stay until RedirectToParentPage removes
		/// them.
		/// </summary>
		private void RetrieveEmailFromSession()
		{
			if (Session["To"] != null)
			{
				textTo.Value = (string)Session["To"];
			}
			if (Session["Cc"] != null)
			{
				textCC.Value = (string)Session["Cc"];
			}
			if (Session["Bcc"] != null)
			{
				textBCC.Value = (string)Session["Bcc"];
			}
			if (Session["Subject"] != null)
			{
				tSubject.Value = (string)Session["Subject"];
			}
			if (Session["Body"] != null)
			{
				tBody.Value = (string)Session["Body"];
			}
			else
			{
				// The signature fills the body only when there is no saved body and the field is
				// still empty.
				if (tBody.Value == "")
				{
					tBody.Value = stringtextBody;
				}
			}
			// Normal importance is preselected only on a first load; on postbacks the posted radio
			// state is kept.
			if (Session["Importance"] == null || Session["Importance"].ToString().Length == 0)
			{
				if (!IsPostBack)
				{
					chNormal.Checked = true;
				}
			}
			else if (Session["Importance"].ToString() == "0")
			{
				chLow.Checked = true;
			}
			else if (Session["Importance"].ToString() == "1")
			{
				chNormal.Checked = true;
			}
			else if (Session["Importance"].ToString() == "2")
			{
				chHigh.Checked = true;
			}
			if (Session["Note"] != null && Session["Note"].ToString().Length > 0)
			{
				tNote.Value = Session["Note"].ToString();
			}
			if (Session["IncludeBody"] != null)
			{
				incBody.Checked = Session["IncludeBody"].ToString().ToLower() == "true";
			}
			// The saved flag goes to the checkbox of the current layout, mirroring how
			// StoreEmailInSession chose it.
			if (Session["SaveDoc"] != null)
			{
				if (isNoteVisible)
				{
					saveCopyN.Checked = Session["SaveDoc"].ToString().ToLower() == "true";
				}
				else
				{
					saveCopyJ.Checked = Session["SaveDoc"].ToString().ToLower() == "true";
				}
			}

			if (null != Session["fromCalendar"])
			{
				// bool.Parse expects the "True" or "False" text written by StoreEmailInSession.
				isFromCalendar = bool.Parse((string)Session["fromCalendar"]);
			}
			if (null != Session["fromABList"])
			{
				isFromABList = bool.Parse((string)Session["fromABList"]);
			}
			if (null != Session["fromApptDetails"])
			{
				isFromApptDetails = bool.Parse((string)Session["fromApptDetails"]);
			}
			if (null != Session["apptKey"])
			{
				strApptKey = Session["apptKey"].ToString();
			}
			if (null != Session["apptParentKey"] && Session["apptParentKey"].ToString().Length > 0)
			{
				string _parentkey = Session["apptParentKey"].ToString();
				// The appointment parent key is rebuilt from the saved raw value, so it survives
				// requests whose query string lacks it.
				appParentKey = new Encodable(this, "appParentKey", true, _parentkey);
			}

			Session.Remove("To");
			Session.Remove("Cc");
			Session.Remove("Bcc");
			Session.Remove("Subject");
			Session.Remove("Attachment");
			Session.Remove("Body");
			Session.Remove("Importance");
			Session.Remove("Note");
			Session.Remove("IncludeBody");
			Session.Remove("SaveDoc");
		}// end of RetrieveEmailFromSession

		/// <summary>
		/// Deletes the files inside the session's temporary folder and its subfolders, ignoring
		/// every error; the folders themselves are kept.
		/// </summary>
		private void CleanUpTempFolder()
		{
			try
			{
				if (tempFolderPath != "")
				{
					DirectoryInfo dInfo = new DirectoryInfo(tempFolderPath);
					if (dInfo.Exists)
					{
						RemoveFile(dInfo);
					}
				}
			}
			catch (Exception) { }
		}// end of CleanUpTempFolder

		/// <summary>
		/// Removes this folder's files, then recurses into each subfolder; a failure in one folder
		/// does not stop the others.
		/// </summary>
		private void RemoveFile(DirectoryInfo dInfo)
		{
			try
			{
				RemoveFiles(dInfo);
			}
			catch
			{
			}

			DirectoryInfo[] dirinfo = dInfo.GetDirectories();
			foreach (DirectoryInfo dirinfoNext in dirinfo)
			{
				try
				{
					RemoveFile(dirinfoNext);
				}
				catch
				{
				}
			}
		}// end of RemoveFile

		private void RemoveFiles(DirectoryInfo dInfo)
		{
			FileInfo[] fInfo = dInfo.GetFiles();

			foreach (FileInfo fInfoNext in fInfo)
			{
				try
				{
					// Attributes are reset to Normal first, so that read-only files can be
					// deleted.
					File.SetAttributes(fInfoNext.FullName, FileAttributes.Normal);
					fInfoNext.Delete();
				}
				catch (Exception)
				{
				}
			}
		}

		private void DisplayViewActionsCombos()
		{
		}

		/// <summary>
		/// The designer initialization runs before the base page's initialization.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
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
	}
}
