/*
 * Edits an existing customer-service case or creates a new one under a parent address-book entry,
 * on a mobile web page. Page_Load reads the "key", "parentkey" and "contactkey" request values,
 * checks the modify or insert right that applies, builds the data-access objects and fills the
 * form through DisplayForm. On a post-back, tempSave first stores the posted values in session.
 * After DisplayForm has loaded the stored case, retrieveFromTempSave copies those values back, so
 * user edits survive each round trip. btnOk_OnClick validates and saves the case, then redirects
 * to its details, and btnCancel_OnClick clears session state and returns to the page the edit
 * started from.
 */
using System;
using System.Collections;

using Valraria.Data;
using Valraria.Portal.Shared;
using Valraria.Wireless.PanelControls.CSCases;
using RenvaZa;
using Valraria.Web;

namespace Valraria.Wireless.Content.CSCases
{
	public class TModify : Valraria.Wireless.MaxWirelessPage
	{
		#region protected
		/// <summary>
		/// Localized labels used by the page markup. SetInterfaceStrings fills them, and
		/// setMandatoryLabel and setMandatoryLabelWithFieldsCheck later add "*" markers and red
		/// spans to them.
		/// </summary>
		protected string interfaceStringCompanyIndiv = "";
		protected string interfaceStringContact = "";
		protected string interfaceStringSubject = "";
		protected string interfaceStringCaseDescription = "";
		protected string interfaceStringResolution = "";
		protected string interfaceStringBilling = "";
		protected string interfaceStringOk = "";
		protected string interfaceStringCancel = "";
		protected string interfaceStringCaseBillType = "";
		protected string interfaceStringCaseBillTime = "";
		protected string interfaceStringCaseBillRate = "";
		protected string interfaceStringCaseBillFee = "";
		protected string interfaceStringCaseResolveNote = "";

		/// <summary>
		/// Form display values. strCaseStatus must hold an integer, because both mandatory-label
		/// methods pass it to int.Parse.
		/// </summary>
		protected string sTitle = "";
		protected string strCompanyIndiv = "";
		protected string strContact = "";
		protected string strObjective = "";
		protected string strDescription = "";
		protected string strCaseStatus = "";
		protected string strCaseBillType = "";
		protected string strCaseBillTime = "";
		protected string strCaseBillRate = "";
		protected string strCaseBillFee = "";
		protected string strCaseResolveNote = "";

		/// <summary>
		/// Text of the last error, which is also written into erMsg as a red bold line.
		/// </summary>
		protected string errorMsg = "";

		protected System.Collections.ArrayList resolveTimeList = new System.Collections.ArrayList();
		/// <summary>
		/// Bill-type choices, each a two-item ArrayList of display text and field value, built by
		/// getOptionList.
		/// </summary>
		protected System.Collections.ArrayList billtypeList = new System.Collections.ArrayList();

		/// <summary>
		/// Raw AddFromCS request value, appended unencoded as AddFrom to the redirect after a save.
		/// </summary>
		protected string parentCSKey = "";

		/// <summary>
		/// Session key for the PanelControls snapshot written by tempSave; both a successful save
		/// and a cancel remove it.
		/// </summary>
		protected const string strCSEditSessionId = "__MAX_CS_EDIT_SESSION__";

		protected System.Web.UI.MobileControls.Image backLink;

		protected System.Web.UI.HtmlControls.HtmlForm FormEditCS;
		protected System.Web.UI.WebControls.Literal erMsg;
		protected System.Web.UI.HtmlControls.HtmlInputText tSubject;
		protected System.Web.UI.HtmlControls.HtmlTextArea tDescription;
		protected System.Web.UI.HtmlControls.HtmlTextArea tSolutionNote;
		/// <summary>
		/// Hidden inputs that carry selections made on the client. btnOk_OnClick parses the status
		/// and bill-type values with int.Parse, so they must be integers.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden textSelectedStatus;
		protected System.Web.UI.HtmlControls.HtmlInputHidden textSelectedBillType;
		protected System.Web.UI.HtmlControls.HtmlInputHidden textSelectedBillTime;
		protected System.Web.UI.HtmlControls.HtmlInputHidden textSelectedBillRate;
		protected System.Web.UI.HtmlControls.HtmlInputHidden textSelectedBillFee;
		#endregion

		#region private
		private Valraria.Wireless.PanelControls.CSCases.PanelControls pcs;
		private AddressBookMaster abMaster;
		/// <summary>
		/// Each key stays null when its Encodable constructor throws in Page_Load; a non-null
		/// ParentKey switches the page into insert mode.
		/// </summary>
		private Encodable CurrentKey;
		private Encodable ParentKey;
		private Encodable ContactKey;
		private bool bIsInsert;
		/// <summary>
		/// Rebuilt on each request by DisplayForm, and again by btnOk_OnClick before saving.
		/// </summary>
		private Valraria.Data.CSCase CurrentEntry = null;
		protected System.Web.UI.MobileControls.Image mainLink;
		private Valraria.Data.AbEntryAccess abEntryAccess;
		private Valraria.Data.CSCaseAccess eAccess;
		private Valraria.Data.UserAccess userAccess;
		private Valraria.Data.UdfAccess udfAccess;
		private Valraria.Data.DetailFieldAccess dfAccess;
		private Valraria.Data.CurrencyAccess currencyAccess;
		private StrResourceMgr m_StrMgr = null;
		#endregion

        private string LoginString;

		protected bool isAddFromCS = false;

		/// <summary>
		/// Reads labels from the session's string resource manager, so currencyAccess must already
		/// exist, as Page_Load arranges. The subject label has trailing ':' and '*' trimmed and
		/// "*:" appended, so "Subject:" becomes "Subject*:".
		/// </summary>
		private void SetInterfaceStrings()
		{
			m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];

			char[] char2Trim = new char[]{':', '*'};

			interfaceStringCompanyIndiv = m_StrMgr.GetString(-1, "GEN_CSCASES_COMPANY_INDIVIDUAL", true);
			interfaceStringContact = m_StrMgr.GetString(-1, "GEN_CSCASES_CONTACT", true);
			interfaceStringSubject = m_StrMgr.GetString(-1, "GEN_TXT_CASE_SUBJECT", true).TrimEnd(char2Trim) + "*:";

			interfaceStringCaseDescription = m_StrMgr.GetString(-1, "GEN_CSCASES_CASE_DESCRIPTION", true) + "*:";
			interfaceStringResolution = m_StrMgr.GetString(-1, "GEN_CSCASES_RESOLUTION", true);
			interfaceStringBilling = m_StrMgr.GetString(-1, "GEN_CSCASES_SOLUTION_BILLING", true);
			interfaceStringOk = m_StrMgr.GetString(-1, "GEN_TXT_SAVE", true);
			interfaceStringCancel = m_StrMgr.GetString(-1, "GEN_TXT_CANCEL", true);

			string strCorporateCurrencyCode = "";
			// The rate and fee labels show a currency prefix only when a corporate currency key
			// exists and its prefix is not blank; with the prefix "$", a "Rate" label becomes
			// "Rate ($):".
			string key = currencyAccess.ReadCorporateCurrencyKey();
			if (0 < key.Length)
			{
				strCorporateCurrencyCode = currencyAccess.ReadCurrencyPrefix(key);
			}

			interfaceStringCaseBillType = m_StrMgr.GetString(-1, "GEN_CSCASES_BILLING_TYPE", true)+":";
			interfaceStringCaseBillTime = m_StrMgr.GetString(-1, "GEN_CSCASES_BILLABLE_TIME", true)+":";

			if (0 < strCorporateCurrencyCode.Trim().Length)
			{
				interfaceStringCaseBillRate = m_StrMgr.GetString(-1, 
					"GEN_CSCASES_BILLING_RATE", true)+" ("+strCorporateCurrencyCode+"):";
				interfaceStringCaseBillFee = m_StrMgr.GetString(-1, 
					"GEN_CSCASES_CASE_FEE", true)+" ("+strCorporateCurrencyCode+"):";
			}
			else
			{
				interfaceStringCaseBillRate = m_StrMgr.GetString(-1, "GEN_CSCASES_BILLING_RATE", true)+":";
				interfaceStringCaseBillFee = m_StrMgr.GetString(-1, "GEN_CSCASES_CASE_FEE", true)+":";
			}

			interfaceStringCaseResolveNote = m_StrMgr.GetString(-1, "GEN_CSCASES_SOLUTION_NOTES", true);
			DataBind();
		}

		/// <summary>
		/// Order matters: access and right checks, data-access setup, labels, capture of posted
		/// values, loading the case, restoring the captured values, then highlighting of missing
		/// fields.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			SessionManagement.CheckAccess(this);

			// The back-link substitution is recorded only when none exists, so later post-backs
			// keep the first return target.
			if (string.IsNullOrEmpty(BackLinkManagement.GetSubst(this)))
			{
				BackLinkManagement.SetSubst(this);
			}

			CurrentKey = null;
		 
			// AddFromCS marks a case created from another case; its value is carried into the
			// redirect after saving.
			if (null != Request.QueryString["AddFromCS"])
			{
				isAddFromCS = true;
				parentCSKey = Request.QueryString["AddFromCS"];
            }			
			// A missing or unreadable key leaves its field null; the swallowed exception is how
			// absence is detected.
			try 
			{
				CurrentKey = new Encodable(this, "key");
			}
			catch (System.Exception) {}
			try 
			{
				ParentKey = new Encodable(this, "parentkey");
			}
			catch (System.Exception) {}
			try
			{
				ContactKey = new Encodable(this, "contactkey");
			}
			catch (System.Exception) {}

			// Insert mode wins whenever a parent key is present, even if "key" is also supplied.
			bIsInsert = (null != ParentKey);

			abMaster = Valraria.Web.ValrariaSession.AbMaster;
            LoginString = SessionManagement.LoginString(this);

            abEntryAccess = abMaster.CreateAbEntryAccess(LoginString);
            userAccess = abMaster.CreateUserAccess(LoginString);
			udfAccess = abMaster.CreateUdfAccess(LoginString);
			dfAccess = abMaster.CreateDetailFieldAccess(LoginString);
            eAccess = abMaster.CreateCSCaseAccess(LoginString);
			currencyAccess = abMaster.CreateCurrencyAccess(LoginString);

			m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];

			// Only an existing case without a parent key needs CustomerServiceModify; every other
			// request, including one with no keys at all, needs CustomerServiceInsert. Either
			// failure throws NoRightsException with a localized message.
			if(!bIsInsert&&CurrentKey!=null)
			{
				if(!SessionManagement.CurrentUser(this).Rights.CustomerServiceModify.Value)
				{
					throw new NoRightsException(m_StrMgr.GetString(-1, "MSG_CSCASES_MODIFY", true));
				}
				if(null == eAccess)
				{
                    eAccess = abMaster.CreateCSCaseAccess(LoginString);
				}
			}
			else
			{
				if(!SessionManagement.CurrentUser(this).Rights.CustomerServiceInsert.Value)
				{
					throw new NoRightsException(m_StrMgr.GetString(-1, "MSG_CSCASES_CREATE", true));
				}
			}
			SetInterfaceStrings();

			// A fresh container for each request; it is replaced below by the session copy when
			// one exists.
			pcs = new Valraria.Wireless.PanelControls.CSCases.PanelControls();

			// Posted values are captured before DisplayForm overwrites the controls with the
			// stored case values.
			if(IsPostBack)
			{
				tempSave();
			}
			DisplayForm();
		
			// Any stored snapshot, including one left by an earlier visit on a first load,
			// overrides the values DisplayForm just set. An exception here is ignored, leaving the
			// DisplayForm values in place.
			try
			{
				if(Session[strCSEditSessionId]!=null)
				{
					pcs = (Valraria.Wireless.PanelControls.CSCases.PanelControls)Session[strCSEditSessionId];
					retrieveFromTempSave();
				}
			}
			catch(System.Exception){}

			// Runs last so the red highlighting reflects the final form values.
			setMandatoryLabelWithFieldsCheck();
		}

		/// <summary>
		/// Runs after Page_Load, so the strCaseBill* fields already hold the posted values restored
		/// from session. Each validation or save failure writes a red message into erMsg and
		/// returns without redirecting.
		/// </summary>
		protected void btnOk_OnClick(Object sender, System.EventArgs e)
		{
            string LoginString = SessionManagement.LoginString(this);
            eAccess = Valraria.Web.ValrariaSession.AbMaster.CreateCSCaseAccess(LoginString);

			try
			{
				if (!bIsInsert && CurrentKey != null)
				{
					//'Modify existing case
					CurrentEntry = MaxData.getEntryByKey(eAccess, CurrentKey.Value);
				}
				else
				{
					//'New case
					Valraria.Data.DefaultCSCaseEntry defaultEntry = eAccess.ReadDefaultCSCaseEntry(SessionManagement.CurrentUser(this).Key);
					// A new case is built from the current user's default entry. Its deadline
					// comes from the response-time preference, starting at the current time in the
					// user's time zone.
					CurrentEntry = new Valraria.Data.CSCase(this.ParentKey.Value, defaultEntry, eAccess);

					TimeZoneHelper tzHelper = TimeZoneHelper.GetLoginUserTimeZoneHelper("__cu");
					CurrentEntry.DeadlineDate.Value = eAccess.GenerateDeadlineDateByResponseTimePreference(tzHelper.ConvertServerTimeToUserTime(DateTime.Now));

					CurrentEntry.SetFieldLabels(Session["CurrentAddressBookKey"].ToString(),SessionManagement.CurrentUser(this).UserId.Value);
					Session.Remove("__new_case_contact_key");
				}
				CurrentEntry.CheckMandatoryFields();

				//Set the contact 
				if (null != ContactKey)
				{
					CurrentEntry.ContactKey.Value = ContactKey.Value;
				}
				CurrentEntry.Subject.Value =tSubject.Value;
			
				//Make sure that the description does not exceed the maximum allowable size
				String sDescription = tDescription.Value;
				// Truncates the description to the field limit; with a limit of 10, "abcdefghijkl"
				// is stored as "abcdefghij".
				if (sDescription.Length > CurrentEntry.Description.MaximumCharacters)
				{
					CurrentEntry.Description.Value = sDescription.Substring(0, CurrentEntry.Description.MaximumCharacters);
				}
				else
				{
					CurrentEntry.Description.Value = sDescription;
				}
				//Set the Status
				bool isResolvedCase = MaxData.IsAResolvedCSCaseStatus(this, eAccess, int.Parse(textSelectedStatus.Value.Trim()));

				//Set the Billing Values
				CurrentEntry.FeeType.Value = int.Parse(textSelectedBillType.Value.Trim()); 
        
				// The label is updated before each parse, so a failure names the field that was
				// being parsed. A blank value counts as 0, and Double.Parse uses the current
				// culture. For example, a valid time with rate "abc" reports the billing-rate
				// label.
				String sBillValFieldLabel = "unknown";
				try
				{
					sBillValFieldLabel = m_StrMgr.GetString(-1, "GEN_CS_RESOLVE_BILLABLE_TIME", true);
					string s1 = strCaseBillTime;
					if (s1.Trim().Length==0) s1="0"; 
					CurrentEntry.BillableTime.Value = Double.Parse(s1);
					sBillValFieldLabel = m_StrMgr.GetString(-1, "GEN_CS_RESOLVE_BILLING_RATE", true);
					string s2 = strCaseBillRate;
					if (s2.Trim().Length==0) s2="0"; 
					CurrentEntry.BillingRate.Value = Double.Parse(s2);
					sBillValFieldLabel = m_StrMgr.GetString(-1, "GEN_CS_RESOLVE_FEE", true);
					string s3 = strCaseBillFee;
					if (s3.Trim().Length==0) s3="0"; 
					CurrentEntry.Fee.Value = Double.Parse(s3);
				}
				catch (System.Exception) //inform the billing value input error
				{
					errorMsg = String.Format(m_StrMgr.GetString(-1, "MSG_CS_RESOLVE_INVALID_VAL_ENTERED", true),sBillValFieldLabel);
					erMsg.Text = "<b style='color:red'>*" + errorMsg + "</b>";
					erMsg.Visible = true;
					return;
				}
				//Set the other fields which should contain their default values
				foreach (Valraria.Data.MxField sField in CurrentEntry.FieldList)
				{
					if ( sField.Mandatory
						&& sField.FieldName != (CurrentEntry.ContactName.FieldName)
						&& sField.FieldName != (CurrentEntry.Category.FieldName)
						&& sField.FieldName != (CurrentEntry.Product.FieldName)
						&& sField.FieldName != (CurrentEntry.ResolvedBy.FieldName)
						&& sField.FieldName != (CurrentEntry.ResolvedDate.FieldName)
						&& sField.FieldName != (CurrentEntry.Queue.FieldName)
						&& sField.FieldName != (CurrentEntry.Type.FieldName)
						&& sField.FieldName != (CurrentEntry.Reason.FieldName)
						&& sField.FieldName != (CurrentEntry.Origin.FieldName)
						&& sField.FieldName != (CurrentEntry.DeadlineDate.FieldName)
						&& sField.FieldName != (CurrentEntry.Status.FieldName)
						&& sField.FieldName != (CurrentEntry.CaseOwner.FieldName)
						&& sField.FieldName != (CurrentEntry.AssignedTo.FieldName)
						&& sField.FieldName != (CurrentEntry.Priority.FieldName)
						&& sField.FieldName != (CurrentEntry.Severity.FieldName)
						&& sField.FieldName != (CurrentEntry.ArticleNumber.FieldName)
						)
					{
						if (sField.ToString().Trim().Length==0 
							|| ( sField.GetType().Name.IndexOf("MxInteger") > -1 && sField.ToString() == "0" )
							)
						{
							// A missing solution number is accepted when a solution note was typed
							// or the chosen status is not a resolved one; otherwise the save stops
							// with the mandatory-field message.
							if( sField.FieldName == (CurrentEntry.SolutionNumber.FieldName) 
								&& ( tSolutionNote.Value.Trim().Length > 0 || isResolvedCase == false )
								)
							{
							}
							else
							{
								errorMsg = m_StrMgr.GetString(-1, "MSG_CSCASES_MANDATORY_FIELD_MISSING", true);
								erMsg.Text = "<b style='color:red'>*" + errorMsg + "</b>";
								erMsg.Visible = true;
								return;
							}
						}
					}
				}

				// Data-layer MxException messages from Update or Insert are shown as they are. The
				// back-link substitution is cleared only after an update.
				if (!bIsInsert && CurrentKey != null)
				{
					try
					{
						eAccess.Update(CurrentEntry);
					}
					catch (Valraria.Data.MxException mxe)
					{
						errorMsg = mxe.Message;
						erMsg.Text = "<b style='color:red'>*" + errorMsg + "</b>";
						erMsg.Visible = true;
						return;
					}
					BackLinkManagement.ClearSubst(this);
				}
				else
				{
					try
					{
						eAccess.Insert(CurrentEntry);

						// After the insert, user-defined and detail-field definitions are read for
						// the new key and filled with the current user's defaults. Only fields
						// that are non-null, not durations, not formula-style and have non-empty
						// text are inserted.
						Valraria.Data.UdfDefinitionList udfDef = 
							udfAccess.ReadUdfDefinitionAndUdfList(CurrentEntry.Key, true);

						Valraria.Data.UdfDefinitionList dfDef = 
							dfAccess.ReadUdfDefinitionAndUdfList(CurrentEntry.Key, true);

						udfAccess.LoadCurrentUserDefaultCSCaseEntryValues(ref udfDef);
						dfAccess.LoadCurrentUserDefaultCSCaseEntryValues(ref dfDef);

						foreach (Valraria.Data.UdfDefinition udf in udfDef)
						{
							if (null != udf.Field 
								&& !(udf.Field is Valraria.Data.MxDuration) 
								&& !udf.FormulaStyle 
								&& !String.IsNullOrEmpty(udf.Field.ToString())
								)
							{
								udfAccess.Insert(udf.Field, CurrentEntry.Key);
							}
						}
						foreach (Valraria.Data.UdfDefinition df in dfDef)
						{
							if (null != df.Field 
								&& !(df.Field is Valraria.Data.MxDuration) 
								&& !df.FormulaStyle
								&& !String.IsNullOrEmpty(df.Field.ToString())
								)
							{
								dfAccess.Insert(df.Field, CurrentEntry.Key);
							}
						}
					}
					catch (Valraria.Data.MxException mxe)
					{
						errorMsg = mxe.Message;
						erMsg.Text = "<b style='color:red'>*" + errorMsg + "</b>";
						erMsg.Visible = true;
						return;
					}
				}
				
				// The solution note is stored after either path. The session snapshot is dropped
				// so the next visit starts from stored data.
				eAccess.SetSolutionNote(CurrentEntry, tSolutionNote.Value);
				Session.Remove(strCSEditSessionId);

				Encodable key = new Encodable(this, "key", true, CurrentEntry.Key);
				
				// A redirect from another case appends the AddFromCS value unencoded; a redirect
				// for a parent appends the parent key URL-encoded.
				if (isAddFromCS)
				{
					string strAddFrom="&AddFrom="+parentCSKey;
					Redirection.MobileRedirect(this, UrlManagement.CSCaseDetailsUrl(key)+strAddFrom);
				}
				else
				{
					if(null!=ParentKey && ParentKey.Value.Length>0)
					{				   
						string strAddFrom="&AddFrom="+Server.UrlEncode(ParentKey.Value);
						Redirection.MobileRedirect(this, UrlManagement.CSCaseDetailsUrl(key)+strAddFrom);
					}
					else
					{
						Redirection.MobileRedirect(this, UrlManagement.CSCaseDetailsUrl(key));
					}				
				}
			}
			catch (Valraria.Data.InputDataException ide)
			{
				errorMsg = ide.Message;
				erMsg.Text = "<b style='color:red'>*" + errorMsg + "</b>";
				erMsg.Visible = true;
			}
			catch(System.Exception ex)
			{
				errorMsg=m_StrMgr.GetString(-1, "MSG_CSCASES_SAVE_EXP", true)+ex.Message;
				erMsg.Text = "<b style='color:red'>*" + errorMsg + "</b>";
				erMsg.Visible = true;
			}
		}

		/// <summary>
		/// Clears the back-link substitution and the edit state. It returns to the first origin
		/// stored in session, checking case, then opportunity, then address-book entry, and removes
		/// that key. When none is set, no redirect happens.
		/// </summary>
		protected void btnCancel_OnClick(Object sender, System.EventArgs e)
		{
			BackLinkManagement.ClearSubst(this);
			Session.Remove("__new_case_contact_key");
			Session.Remove(strCSEditSessionId);
			if(null != Session["__current_case_key"])
			{
				string strKey = Session["__current_case_key"].ToString();
				Session.Remove("__current_case_key");

                Encodable key = new Encodable(this, "parentkey", false, strKey);
				Redirection.MobileRedirect(this, UrlManagement.CSCaseDetailsUrl(key));
			}
			else if(null != Session["__current_opp_key"])
			{
				string strKey = Session["__current_opp_key"].ToString();
				Session.Remove("__current_opp_key");

                Encodable key = new Encodable(this, "parentkey", false, strKey);
				Redirection.MobileRedirect(this, UrlManagement.OppDetailsUrl(key));
			}
			else if(null != Session["__current_abentry_key"])
			{
				string strKey = Session["__current_abentry_key"].ToString();
				Session.Remove("__current_abentry_key");
				Redirection.MobileRedirect(this, UrlManagement.AbDetailsPageUrl(strKey));
			}
		}

		/// <summary>
		/// Loads the case (the existing one by key, or a new one under the parent), then fills the
		/// bill-type options, the display values and the mandatory markers.
		/// </summary>
		private void  DisplayForm()
		{
			if (null == eAccess)
			{
                eAccess = abMaster.CreateCSCaseAccess(LoginString);
			}

			Valraria.Data.OptionAccess orderAccess = abMaster.CreateOptionAccess(LoginString);

			if (!bIsInsert && CurrentKey != null)
			{
				//'Modify existing case
				CurrentEntry = MaxData.getEntryByKey(eAccess, CurrentKey.Value);
			}
			else
			{
				Valraria.Data.DefaultCSCaseEntry defaultEntry = eAccess.ReadDefaultCSCaseEntry(SessionManagement.CurrentUser(this).Key);
				// Without stored defaults, the new case starts blank under the parent.
				if (null != defaultEntry)
				{
					CurrentEntry = new Valraria.Data.CSCase(ParentKey.Value, defaultEntry, eAccess);
				}
				else
				{
					CurrentEntry = new Valraria.Data.CSCase(ParentKey.Value);
				}
				TimeZoneHelper tzHelper = TimeZoneHelper.GetLoginUserTimeZoneHelper("__cu");
				CurrentEntry.DeadlineDate.Value = eAccess.GenerateDeadlineDateByResponseTimePreference(tzHelper.ConvertServerTimeToUserTime(DateTime.Now));

				CurrentEntry.SetFieldLabels(Session["CurrentAddressBookKey"].ToString(),SessionManagement.CurrentUser(this).UserId.Value);
            }

			CurrentEntry.CheckMandatoryFields();

            // No blank entry and no sorting, so the "&nbsp" argument has no effect here.
            billtypeList = getOptionList(orderAccess, CurrentEntry.FeeType, false, "&nbsp", false);
      
			
			DisplayCSCase();

			setMandatoryLabel();
			resolveTimeList.Clear();
		}

		/// <summary>
		/// Sets the title and the company and contact names. For an existing case, each name is
		/// shown only when both its key and its name are non-empty.
		/// </summary>
		private void DisplayCSCase()
		{
			if (!bIsInsert && CurrentKey != null)
			{
				sTitle = m_StrMgr.GetString(-1, "GEN_TITLE_MODIFY_CSCASE", true);
				if (!String.IsNullOrEmpty(CurrentEntry.ParentKey) && !String.IsNullOrEmpty(CurrentEntry.ParentName.Value))
				{
					strCompanyIndiv = CurrentEntry.ParentName.Value;
				}
				if (!String.IsNullOrEmpty(CurrentEntry.ContactKey.Value) && !String.IsNullOrEmpty(CurrentEntry.ContactName.Value))
				{
					strContact = CurrentEntry.ContactName.Value;
				}
			}
			else
			{
				sTitle = m_StrMgr.GetString(-1, "GEN_TITLE_NEW_CSCASE", true);
				// When the parent key names a contact, the company is that contact's parent entry.
				// If that entry cannot be read, the contact's stored parent text is used instead.
				MxKey key = new MxKey(ParentKey.Value);
				if (key.IsForObject(typeof(Contact).Name))
				{
					Contact contact = (Contact)MaxData.getEntryByKey(abEntryAccess, ParentKey.Value);
					AbEntry parent = MaxData.getEntryByKey(abEntryAccess, contact.ParentKey.Value);
					if (null != parent)
					{
						strCompanyIndiv = parent.FullName.Value;
					} 
					else
					{
						strCompanyIndiv = contact.Parent.Value;
					}
					strContact = contact.FullName.Value;
				}
				else
				{
					strCompanyIndiv = MaxData.getEntryName(MaxData.getEntryByKey(abEntryAccess, this.ParentKey.Value), true);
					if (null != ContactKey)
					{
						strContact = MaxData.getEntryName(MaxData.getEntryByKey(abEntryAccess, this.ContactKey.Value), true);
					}
				}
			}

			tSubject.Value = CurrentEntry.Subject.Value;
			// The maxlength attributes follow the field limits so the browser caps input;
			// btnOk_OnClick still truncates the description.
			tSubject.Attributes["maxlength"] = CurrentEntry.Subject.MaximumCharacters.ToString();
			tDescription.Value = CurrentEntry.Description.Value;
			tDescription.Attributes["maxlength"] = CurrentEntry.Description.MaximumCharacters.ToString();
			strCaseStatus = CurrentEntry.Status.Value.ToString();
			strCaseBillType = CurrentEntry.FeeType.Value.ToString();
			// Billing numbers are formatted with the portal culture.
			strCaseBillTime = CurrentEntry.BillableTime.ToFriendlyString(MaxData.GetPortalCultureString());
			strCaseBillRate = CurrentEntry.BillingRate.ToFriendlyString(MaxData.GetPortalCultureString());
			strCaseBillFee = CurrentEntry.Fee.ToFriendlyString(MaxData.GetPortalCultureString());;
			// The note is JavaScript-string-encoded because it is emitted inside a script string.
			strCaseResolveNote = System.Web.HttpUtility.JavaScriptStringEncode(eAccess.GetSolutionNote(CurrentEntry));
		}

		/// <summary>
		/// Returns [display, value] pairs and skips options with an empty value, showing
		/// "&amp;nbsp" for a blank display. For example, with bAddBlank set, ("High","3"), ("","2")
		/// and ("X","") yield [blank," "], ["High","3"] and ["&amp;nbsp","2"]. Errors while reading
		/// are swallowed, and the list built so far is returned.
		/// </summary>
		private ArrayList getOptionList(Valraria.Data.OptionAccess oOptionAccess, Valraria.Data.MxField oField, bool bAddBlank, string sBlankDisplayValue, bool bSort)
		{
			ArrayList returnList = new ArrayList();
			if (bAddBlank)
			{
				ArrayList blankOption = new ArrayList();
				blankOption.Add(sBlankDisplayValue);
				blankOption.Add(" ");
				returnList.Add(blankOption);
			}
			try
			{
				Valraria.Data.OptionList optionList = MaxData.ReadOptionList(this, oOptionAccess, oField);
				if (bSort)
				{
					optionList = MaxData.SortOptionList(optionList);
				}
				foreach(Valraria.Data.Option opt in optionList)
				{
					if (0 < opt.FieldValue.Length)
					{
						ArrayList Option = new ArrayList();
						if (opt.DisplayValue.Trim().Length==0)
						{
							Option.Add("&nbsp");
						}
						else
						{
							Option.Add(opt.DisplayValue);
						}
						Option.Add(opt.FieldValue);
						returnList.Add(Option);
					}
				}                
			}
			catch (Exception){}
		return returnList;
		}


		/// <summary>
		/// Copies the raw posted values, with status and billing taken from the hidden inputs, into
		/// pcs and stores it in session so they outlast DisplayForm's reload.
		/// </summary>
		private void tempSave()
		{	
			pcs.strSubject = tSubject.Value;
			pcs.strDescription = tDescription.Value;
			pcs.strCaseStatus = this.textSelectedStatus.Value;
			pcs.strCaseBillType = this.textSelectedBillType.Value;
			pcs.strCaseBillTime = this.textSelectedBillTime.Value;
			pcs.strCaseBillRate = this.textSelectedBillRate.Value;
			pcs.strCaseBillFee = this.textSelectedBillFee.Value;
			pcs.strCaseResolveNote = this.tSolutionNote.Value;
			Session[strCSEditSessionId] = pcs;
		}

		/// <summary>
		/// Subject and description go back into the controls unchanged. The other values are
		/// JavaScript-string-encoded, since the page emits them into script.
		/// </summary>
		private void retrieveFromTempSave()
		{			
			tSubject.Value = pcs.strSubject;
			tDescription.Value  =pcs.strDescription;
			strCaseStatus = System.Web.HttpUtility.JavaScriptStringEncode(pcs.strCaseStatus);
			strCaseBillType =  System.Web.HttpUtility.JavaScriptStringEncode(pcs.strCaseBillType);
			strCaseBillTime = System.Web.HttpUtility.JavaScriptStringEncode(pcs.strCaseBillTime);
			strCaseBillRate = System.Web.HttpUtility.JavaScriptStringEncode(pcs.strCaseBillRate);
			strCaseBillFee = System.Web.HttpUtility.JavaScriptStringEncode(pcs.strCaseBillFee);
			strCaseResolveNote = System.Web.HttpUtility.JavaScriptStringEncode(pcs.strCaseResolveNote);
		}

		/// <summary>
		/// Trimming the trailing ':' and '*' before appending "*:" keeps the marker single, so both
		/// "Contact:" and "Contact*:" become "Contact*:". The billing heading gets a bare "*" when
		/// any billing field, or the solution number on a resolved status, is mandatory.
		/// </summary>
		private void setMandatoryLabel()
		{
			char[] char2Trim = new char[]{':', '*'};

			if (CurrentEntry.ContactName.Mandatory)
			{
				interfaceStringContact = interfaceStringContact.Trim().TrimEnd(char2Trim) + "*:";
			}
			if (CurrentEntry.Subject.Mandatory)
			{
				interfaceStringSubject = interfaceStringSubject.Trim().TrimEnd(char2Trim) + "*:";
			}
			if (CurrentEntry.Description.Mandatory)
			{
				interfaceStringCaseDescription = interfaceStringCaseDescription.Trim().TrimEnd(char2Trim) + "*:";
			}
			bool bAnyMandatory =false;
			if (CurrentEntry.FeeType.Mandatory)
			{
				interfaceStringCaseBillType = interfaceStringCaseBillType.Trim().TrimEnd(char2Trim)+ "*:";
				bAnyMandatory    =true;
			}
			if (CurrentEntry.BillableTime.Mandatory)
			{
				interfaceStringCaseBillTime = interfaceStringCaseBillTime.Trim().TrimEnd(char2Trim)+ "*:";
				bAnyMandatory    =true;
			}
			if (CurrentEntry.BillingRate.Mandatory)
			{
				interfaceStringCaseBillRate = interfaceStringCaseBillRate.Trim().TrimEnd(char2Trim)+ "*:";
				bAnyMandatory    =true;
			}
			if (CurrentEntry.Fee.Mandatory)
			{
				interfaceStringCaseBillFee = interfaceStringCaseBillFee.Trim().TrimEnd(char2Trim)+ "*:";
				bAnyMandatory    =true;
			}
			bool isResolvedCase = MaxData.IsAResolvedCSCaseStatus(this, eAccess, int.Parse(this.strCaseStatus.Trim()));
			if (isResolvedCase && CurrentEntry.SolutionNumber.Mandatory)
			{
				interfaceStringCaseResolveNote = interfaceStringCaseResolveNote.Trim().TrimEnd(char2Trim)+ "*:";
				bAnyMandatory    =true;
			}
			if (bAnyMandatory) interfaceStringBilling = interfaceStringBilling.Trim().TrimEnd(char2Trim)+ "*";
		}

		/// <summary>
		/// Wraps the labels of empty required values in a red span. Any existing span is stripped
		/// first so markup does not nest. Subject and description are checked whatever their
		/// Mandatory flag says, and a bill type of "0" counts as empty. For example, an empty
		/// subject turns "Subject*:" into "&lt;span style='color:red'&gt;Subject*:&lt;/span&gt;".
		/// </summary>
		private void setMandatoryLabelWithFieldsCheck()
		{
			char[] char2Trim = new char[]{':', '*'};

			if (tSubject.Value.Trim().Length == 0)
			{
				interfaceStringSubject = "<span style='color:red'>" + 
					interfaceStringSubject.Trim().Replace("<span style='color:red'>","").Replace("</span>","").TrimEnd(char2Trim) + "*:</span>";
			}
			
			if (tDescription.Value.Trim().Length == 0)
			{
				interfaceStringCaseDescription = "<span style='color:red'>" + 
					interfaceStringCaseDescription.Trim().Replace("<span style='color:red'>","").Replace("</span>","").TrimEnd(char2Trim) + "*:</span>";
			}
			
			bool bAnyMandatory =false;
			if (CurrentEntry.FeeType.Mandatory)
			{
				if (strCaseBillType.Trim().Length == 0 || strCaseBillType.Trim() == "0")
				{
					interfaceStringCaseBillType = "<span style='color:red'>" + 
						interfaceStringCaseBillType.Trim().TrimEnd(char2Trim).Replace("<span style='color:red'>","").Replace("</span>","").TrimEnd(char2Trim)+ "*:</span>";
					bAnyMandatory    =true;
				}
			}
			if (CurrentEntry.BillableTime.Mandatory && strCaseBillTime.Trim().Length == 0)
			{
				interfaceStringCaseBillTime = "<span style='color:red'>" + 
					interfaceStringCaseBillTime.Trim().TrimEnd(char2Trim).Replace("<span style='color:red'>","").Replace("</span>","").TrimEnd(char2Trim)+ "*:</span>";
				bAnyMandatory    =true;
			}
			if (CurrentEntry.BillingRate.Mandatory && strCaseBillRate.Trim().Length == 0)
			{
				interfaceStringCaseBillRate = "<span style='color:red'>" + 
					interfaceStringCaseBillRate.Trim().TrimEnd(char2Trim).Replace("<span style='color:red'>","").Replace("</span>","").TrimEnd(char2Trim)+ "*:</span>";
				bAnyMandatory    =true;
			}
			if (CurrentEntry.Fee.Mandatory && strCaseBillFee.Trim().Length == 0)
			{
				interfaceStringCaseBillFee = "<span style='color:red'>" + 
					interfaceStringCaseBillFee.Trim().TrimEnd(char2Trim).Replace("<span style='color:red'>","").Replace("</span>","").TrimEnd(char2Trim)+ "*:</span>";
				bAnyMandatory    =true;
			}
			bool isResolvedCase = MaxData.IsAResolvedCSCaseStatus(this, eAccess, int.Parse(this.strCaseStatus.Trim()));
			if (isResolvedCase && CurrentEntry.SolutionNumber.Mandatory && strCaseResolveNote.Trim().Length == 0)
			{
				interfaceStringCaseResolveNote = "<span style='color:red'>" + 
					interfaceStringCaseResolveNote.Trim().TrimEnd(char2Trim).Replace("<span style='color:red'>","").Replace("</span>","").TrimEnd(char2Trim)+ "*:</span>";
				bAnyMandatory    =true;
			}
			if (bAnyMandatory)
			{
				interfaceStringBilling = "<span style='color:red'>" + 
					interfaceStringBilling.Trim().TrimEnd(char2Trim).Replace("<span style='color:red'>","").Replace("</span>","").TrimEnd(char2Trim) + "*</span>";
			}
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so any handlers it wires exist before the
		/// base initialization.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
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
		#endregion
	}
}
