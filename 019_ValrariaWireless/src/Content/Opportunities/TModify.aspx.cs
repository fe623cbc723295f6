/*
 * Creates a new opportunity under an address-book entry or contact, or edits an existing one,
 * covering objective, description, sales process, stage and confidence rating. Page_Load reads the
 * keys from the request and checks rights. On a postback it stores the posted inputs in session,
 * lets DisplayForm rebuild the entry and option lists from the backend, then copies the stored
 * inputs back so the user's typing survives. btnOk_OnClick then validates and updates or inserts
 * the entry, saves the confidence rating and redirects to the detail page. btnCancel_OnClick
 * clears the session state and navigates back. Localized labels, selected values and option rows
 * are held in protected fields, and mandatory labels get an asterisk.
 */
namespace Valraria.Wireless.Content.Opportunities
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using Valraria.Data;
	using RenvaZa;
	using Valraria.Web;
	using Valraria.Portal.Shared;
	using System.Collections.Generic;
	using Valraria.Wireless.PanelControls.Opportunities;

	/// <summary>
	/// Summary description for TModify.
	/// </summary>
	public class TModify : MaxWirelessPage
	{
		/// <summary>
		/// Localized label texts filled by SetInterfaceStrings; the mandatory-label methods later
		/// append "*:" or wrap them in red spans.
		/// </summary>
		protected String sTitle = "";
		protected String interfaceStringStage = "";
		protected String interfaceStringProcess = ""; 
		protected String interfaceStringConfidence = ""; 
		protected String interfaceStringStatus = ""; 
		protected String interfaceStringCompanyIndiv = "";
		protected String interfaceStringContact = "";
		protected String interfaceStringObjective = "";
		protected String interfaceStringProduct = "";
		protected String interfaceStringCategory = "";
		protected String interfaceStringDescription = "";
		protected String interfaceStringOppAnalysis = "";
		
		protected String interfaceStringOk = "";
		protected String interfaceStringCancel = "";

		/// <summary>
		/// Preselected values and display names for the form: process and stage keys, confidence
		/// text, and the company, contact, product and category names.
		/// </summary>
		protected String strStage = "";
		protected String strProcess = "";
		protected String strConfidence = "";
		protected String strStatus = "";
		protected String strCompanyIndiv = "";
		protected String strCompanyIndivUrl = "";
        protected String strContact = "";
        protected String strContactUrl = "";
		protected String strProduct = "";
		protected String strCategory = "";

        protected String errorMsg = "";

		/// <summary>
		/// Option rows for the selectors; each row is a two-element ArrayList holding the display
		/// text first and the key or field value second.
		/// </summary>
		protected ArrayList confidenceList = new ArrayList();
		protected ArrayList StageList = new ArrayList();
		protected ArrayList ProcessList = new ArrayList();
		protected ArrayList NextActionList = new ArrayList();

        protected String maxObjective = "";
        protected String maxDescription = "";

        protected String oppGetStageItemsUrl = "";

		public const bool DoNotShowEmptyRows = true;

		protected System.Web.UI.MobileControls.Image backLink;
		
		private PanelControls pcs; 
        /// <summary>
        /// Session key under which tempSave stores the PanelControls snapshot of posted inputs;
        /// removed on successful save and on cancel.
        /// </summary>
        public const string strOppEditSessionId = "__MAX_OPP_EDIT_SESSION__";

		private AddressBookMaster abMaster;
		private String LoginString;
		private Encodable CurrentKey;
		private Encodable ParentKey;
		private Encodable ContactKey;
		/// <summary>
		/// True whenever a "parentkey" parameter was supplied, even if "key" is present too;
		/// selects insert handling throughout the page.
		/// </summary>
		private bool bIsInsert;
		private Opportunity CurrentEntry;
		protected System.Web.UI.MobileControls.Image mainLink;
		private AbEntryAccess abEntryAccess;
		private OpportunityAccess eAccess;
		private UserAccess userAccess;
		private UdfAccess udfAccess;
		private DetailFieldAccess dfAccess;
		private SalesProcessAccess salesProcessAccess;
		private StrResourceMgr m_StrMgr;

    
        /// <summary>
        /// Set by DisplayForm on every request, so btnOk_OnClick, which runs after Page_Load, can
        /// rely on it when saving the rating.
        /// </summary>
        private MyUdf confidenceRating;

		protected HtmlForm FormEditOpp;
		protected Literal erMsg;
		protected HtmlInputText tObjective;
		protected HtmlTextArea tDescription;
		protected HtmlInputHidden textSelectedStage;
		protected HtmlInputHidden textSelectedProcess;
		protected HtmlInputHidden textSelectedConfidence;

		/*
         * Set all the HTML strings to appropriate language.
         */ 
        private void SetInterfaceStrings()
        {
            // Must run before any rights check in Page_Load, because the NoRightsException
            // messages are read through m_StrMgr.
            m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];

            interfaceStringStage = m_StrMgr.GetString(-1, "FLD_OPP_STAGE", true) + ": ";
            interfaceStringProcess = m_StrMgr.GetString(-1, "FLD_OPP_PROCESS", true) + ": ";
            interfaceStringConfidence = m_StrMgr.GetString(-1, "FLD_OPP_CONFIDENCE_RATING", true) + ": ";
            interfaceStringStatus = m_StrMgr.GetString(-1, "FLD_OPP_STATUS", true) + ": ";
            interfaceStringCompanyIndiv = m_StrMgr.GetString(-1, "GEN_OPP_COMPANY_INDIVIDUAL", true);
            interfaceStringContact = m_StrMgr.GetString(-1, "GEN_OPP_CONTACT", true);
            interfaceStringObjective = m_StrMgr.GetString(-1, "GEN_TXT_OPP_OBJECTIVE", true);
            interfaceStringProduct = m_StrMgr.GetString(-1, "FLD_OPP_PROD_SERV", true) + ": ";
            interfaceStringCategory = m_StrMgr.GetString(-1, "FLD_OPP_CATEGORIES", true) + ": ";
            interfaceStringDescription = m_StrMgr.GetString(-1, "GEN_TXT_DESCRIPTION", true) + ": ";
            interfaceStringOppAnalysis = m_StrMgr.GetString(-1, "GEN_OPP_ANALYSIS", true);

            interfaceStringOk = m_StrMgr.GetString(-1, "GEN_TXT_SAVE", true);
            interfaceStringCancel = m_StrMgr.GetString(-1, "GEN_TXT_CANCEL", true);
            // DataBind runs here, before the mandatory-label methods rewrite these strings later
            // in Page_Load.
            DataBind();                
        }

        /// <summary>
        /// Event handlers such as btnOk_OnClick run after this method, so on every postback the
        /// entry, lists and restored inputs are already in place when they execute.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Check access.
            SessionManagement.CheckAccess(this);

            // Set the HTML strings to appropriate language.
            SetInterfaceStrings();

            // Only records the back-link substitute when none exists yet, so the target taken on
            // first arrival is kept across postbacks until a save or cancel clears it.
            if (string.IsNullOrEmpty(BackLinkManagement.GetSubst(this)))
            {
                BackLinkManagement.SetSubst(this);
            }

            // read posted parameters
            CurrentKey = null;
            // Any failure building a key leaves it null; the combination of null and non-null keys
            // then decides between edit and insert mode.
            try
            {
                CurrentKey = new Encodable(this, "key");
            }
            catch (Exception) {}

            ParentKey = null;
            try
            {
                ParentKey = new Encodable(this, "parentkey");
            }
            catch (Exception) {}

            ContactKey = null;
            try
            {
                ContactKey = new Encodable(this, "contactkey");
            }
            catch (Exception) { }

            bIsInsert = !(null == ParentKey);

            abMaster = ValrariaSession.AbMaster;
            LoginString = SessionManagement.LoginString(this);
            abEntryAccess = abMaster.CreateAbEntryAccess(LoginString);
            userAccess = abMaster.CreateUserAccess(LoginString);
            udfAccess = abMaster.CreateUdfAccess(LoginString);

            dfAccess = abMaster.CreateDetailFieldAccess(LoginString);
            salesProcessAccess = abMaster.CreateSalesProcessAccess(LoginString);

            // Edit mode needs "key" and no "parentkey" and requires the modify right; every other
            // combination is treated as an insert and requires the insert right.
            if (!bIsInsert && CurrentKey != null)
            {
                if (!SessionManagement.CurrentUser(this).Rights.OpportunityModify.Value)
                    throw new NoRightsException(m_StrMgr.GetString(-1, "MSG_OPP_MODIFY", true));

                if (null == eAccess)
                    eAccess = abMaster.CreateOpportunityAccess(LoginString);
            }
            else
            {
                if (!SessionManagement.CurrentUser(this).Rights.OpportunityInsert.Value)
                    throw new NoRightsException(m_StrMgr.GetString(-1, "MSG_OPP_CREATE", true));
            }
            
            pcs = new PanelControls();

            // Posted inputs are stashed before DisplayForm, because DisplayOpportunity overwrites
            // tObjective and tDescription with the stored entry's values.
            if (IsPostBack)
                tempSave();

            DisplayForm();

            try
            {
                // Restores the stashed inputs after the backend reload. A snapshot left in session
                // from an earlier request is also applied here, even on a first load.
                if (Session[strOppEditSessionId] != null)
                {
                    pcs = (PanelControls)Session[strOppEditSessionId];
                    retrieveFromTempSave();
                }
            }
            catch (Exception) { }

            // Runs last so the red mandatory markers reflect the restored values, not the backend
            // ones.
            setMandatoryLabelWithFieldsCheck();
        }

        protected void btnOk_OnClick(Object sender, EventArgs e)
        {
            // Recreates the entry from the backend or from defaults instead of using the one
            // DisplayForm built, so the saved object starts from current stored data.
            string sLoginString = SessionManagement.LoginString(this);
            eAccess = ValrariaSession.AbMaster.CreateOpportunityAccess(sLoginString);
					
			try
			{
                if (!bIsInsert && CurrentKey != null)
                {
                    CurrentEntry = MaxData.getEntryByKey(eAccess, CurrentKey.Value);
                }
                else 
				{
					// New entries take the creation date, and the start date when the default
					// leaves it empty, from the user's local date rather than the server's. The
					// value goes through a short-date string, so the time part is dropped.
					TimeZoneHelper tHelper = TimeZoneHelper.GetLoginUserTimeZoneHelper("__cu");				
					DateTime tNow = tHelper.ConvertServerTimeToUserTime(DateTime.Now);
					DefaultOpportunityEntry user = eAccess.ReadDefaultOpportunityEntry(SessionManagement.CurrentUser(this).Key, false);
					CurrentEntry = new Opportunity(ParentKey.Value, user);
                    CurrentEntry.CreationDate.Value = MaxData.ParseStringToMxDateTime(tNow.ToShortDateString());
					Session.Remove("__new_opp_contact_key");
					if (CurrentEntry.StartDate.Value.Length == 0)
					{
						CurrentEntry.StartDate.Value = MaxData.ParseStringToMxDateTime(tNow.ToShortDateString());
					}
				}

                eAccess.RefreshMandatoryFieldProperty(CurrentEntry);
                

				// the pageparam contact  may be  null
				if (ContactKey != null)
				{
					CurrentEntry.ContactKey.Value = ContactKey.Value;
				}

				// Requires Session["CurrentAddressBookKey"] to be set; a missing value throws and
				// ends up in the generic error branch below.
				CurrentEntry.SetFieldLabels(Session["CurrentAddressBookKey"].ToString(), SessionManagement.CurrentUser(this).UserId.Value);

				
				CurrentEntry.Objective.Value = tObjective.Value;
                string sDescription = tDescription.Value;
                // The description is cut to the field limit instead of rejected; with a limit of
                // 255, a 300-character text keeps its first 255 characters.
                if (sDescription.Length > CurrentEntry.Comment.MaximumCharacters)
                {
                    CurrentEntry.Comment.Value = sDescription.Substring(0, CurrentEntry.Comment.MaximumCharacters);
                }
                else
                {
                    CurrentEntry.Comment.Value = sDescription;
                }


				// A null result means the rating is mandatory but nothing was selected; the save
				// stops before any database write.
				UdfDefinition confidenceRatingUdf = PrepareConfidenceRatingToSave(confidenceRating.definition);
                if (confidenceRatingUdf == null)
                {
                    errorMsg = m_StrMgr.GetString(-1, "MSG_OPP_MANDATORY_FIELD_MISSING", true);
                    erMsg.Text = "<b style='color:red'>*" + HttpUtility.HtmlEncode(errorMsg) + "</b>";
                    erMsg.Visible = true;
                    return;
                }


                foreach (MxField field in CurrentEntry.FieldList)
                {
                    // Mandatory fields in this exclusion list are skipped here; the remaining
                    // mandatory ones, such as objective and comment, are checked against the
                    // values just copied from the form.
                    if (field.Mandatory 
                        && field.FieldName != CurrentEntry.ContactName.FieldName 
                        && field.FieldName != CurrentEntry.Category.FieldName 
                        && field.FieldName != CurrentEntry.Product.FieldName 
                        && field.FieldName != CurrentEntry.CompetitorAssigned.FieldName 
                        && field.FieldName != CurrentEntry.CompletionComment.FieldName 
                        && field.FieldName != CurrentEntry.Reason.FieldName
                        && field.FieldName != CurrentEntry.PartnerAssigned.FieldName
                        && field.FieldName != CurrentEntry.ForecastRevenue.FieldName
                        && field.FieldName != CurrentEntry.ActualRevenue.FieldName
                        && field.FieldName != CurrentEntry.CloseDate.FieldName
                        && field.FieldName != CurrentEntry.StartDate.FieldName
                        && field.FieldName != CurrentEntry.Cost.FieldName
                        && field.FieldName != CurrentEntry.NextAction.FieldName
                        && field.FieldName != CurrentEntry.CampaignAssigned.FieldName
                        && field.FieldName != CurrentEntry.CampaignName.FieldName)
                    {
                        // A field counts as missing when its text is empty, or when it is an
                        // MxInteger whose text is "0". The first missing field stops the save and
                        // shows one generic message.
                        if ((field.ToString()).Length == 0 || (field.GetType().Name.IndexOf("MxInteger") > -1 && field.ToString() == "0"))
                        {
                            errorMsg = m_StrMgr.GetString(-1, "MSG_OPP_MANDATORY_FIELD_MISSING", true);
                            erMsg.Text = "<b style='color:red'>*" + HttpUtility.HtmlEncode(errorMsg) + "</b>";
                            erMsg.Visible = true;
                            return;
                        }
                    }
                }
				
				if (!bIsInsert && CurrentKey != null)
                {
                    try
                    {
                        // sStage becomes the key of the stage flagged Current in the selected
                        // process; if several are flagged, the last one wins. It stays empty when
                        // no process is selected.
                        String sStage = "";
                        //Get existing stage key
                        if (textSelectedProcess.Value != "")
                        {
                            SalesProcessStageList stageList = salesProcessAccess.ReadSalesProcessStages(textSelectedProcess.Value);
                            foreach (SalesProcessStage stage in stageList)
                            {
                                if (stage.Current) sStage = stage.Key;
                            }
                        }
                        bool bProcessChanged = (textSelectedProcess.Value != CurrentEntry.SalesProcessKey.Value);
                        bool bStageChanged = (textSelectedStage.Value != sStage);

                        // Base fields are written first. A changed process is then applied
                        // together with the chosen stage; only when the process is unchanged is a
                        // stage change applied alone.
                        eAccess.Update(CurrentEntry);
                        if (bProcessChanged)
                        {
                            eAccess.UpdateSalesProcess(CurrentEntry, textSelectedProcess.Value, textSelectedStage.Value);
                        }
                        else if (bStageChanged)
                        {
                            eAccess.UpdateSalesStage(CurrentEntry, textSelectedStage.Value);                            
                        }
                        BackLinkManagement.ClearSubst(this);
                    }
                    catch (MxException ex)
                    {
                        errorMsg = ex.Message;
                        erMsg.Text = "<b style='color:red'>*" + HttpUtility.HtmlEncode(errorMsg) + "</b>";
                        erMsg.Visible = true;
                        return;
                    }
                }
                else 
				{
					try
					{
						// After the insert, a chosen process and stage are applied to the new key;
						// with no process selected none is set.
						eAccess.Insert(CurrentEntry);
                        if (textSelectedProcess.Value != "")
                        {
                            eAccess.UpdateSalesProcess(CurrentEntry, textSelectedProcess.Value, textSelectedStage.Value);                            
                        }
						// Both field lists are read for the new key and then filled with the
						// user's default opportunity values. Only fields that exist, are not
						// durations, are not formula-driven and have non-empty text are inserted.
						UdfDefinitionList udList = udfAccess.ReadUdfDefinitionAndUdfList(CurrentEntry.Key, true);
						UdfDefinitionList ddList = dfAccess.ReadUdfDefinitionAndUdfList(CurrentEntry.Key, true);
                        udfAccess.LoadCurrentUserDefaultOpportunityEntryValues(ref udList);
                        dfAccess.LoadCurrentUserDefaultOpportunityEntryValues(ref ddList);

						foreach(UdfDefinition def in udList)
						{
                            if (def.Field != null && !(def.Field is MxDuration) && !def.FormulaStyle && !string.IsNullOrEmpty(def.Field.ToString()))
                                udfAccess.Insert(def.Field, CurrentEntry.Key);
						}
						foreach(UdfDefinition d in ddList)
						{
                            if (d.Field != null && !(d.Field is MxDuration) && !d.FormulaStyle && !string.IsNullOrEmpty(d.Field.ToString()))
                                dfAccess.Insert(d.Field, CurrentEntry.Key);                            
						}

						//link competitors and partners from address book and default options
						if (!isTeamEdition)
						{
							// Competitors linked to the user's default opportunity are linked to
							// the new one as they are.
							DefaultOpportunityEntry defaultOppEntry = eAccess.ReadDefaultOpportunityEntry(SessionManagement.CurrentUser(this).Key,false);
							Hashtable poiniter = new Hashtable();

							//link competitors
							AbEntryList competitorList = eAccess.ReadCompetitorList(defaultOppEntry,ref poiniter);
							if (competitorList.Count > 0)
							{
								foreach (AbEntry abEntry in competitorList)
								{
									eAccess.AddCompetitorLink(CurrentEntry , abEntry , false ,"");
								}
							}
							//link partners
							AbEntryList partnerlist = eAccess.ReadFullPartnerList(CurrentEntry.Key, ref poiniter);
							// Default partners are linked only if the new entry does not already
							// have them. For example, if the new entry already lists partner A and
							// the default lists A and B, only B is added.
							ArrayList partnerKeyList = new ArrayList();
							if (partnerlist.Count > 0)
							{
								foreach (AbEntry entry in partnerlist)
								{
									partnerKeyList.Add(entry.Key);
								}
							}
							AbEntryList defaultPartnerlist = eAccess.ReadFullPartnerList(defaultOppEntry.Key, ref poiniter);
							if (defaultPartnerlist.Count > 0)
							{
								foreach (AbEntry entry in defaultPartnerlist)
								{
									String partnerKey = entry.Key;
									if (!partnerKeyList.Contains(partnerKey))
									{
										eAccess.AddPartnerLink(CurrentEntry , AbEntry.ToAbEntryKey(partnerKey), false,"");
									}
								}

							}
						}
					}
					catch (MxException ex)
					{
                        errorMsg = ex.Message;
                        erMsg.Text = "<b style='color:red'>*" + HttpUtility.HtmlEncode(errorMsg) + "</b>";
                        erMsg.Visible = true;
                        return;
					}

				}

				//update confidence rating
                udfAccess.Update(confidenceRatingUdf.Field, CurrentEntry.Key);
				
				// Clean up session data, remove the session items to allow adding more opportunities or notes
				try
				{
					Session.Remove("__current_abentry_key");
				}
				catch (Exception) {}
				
				try
				{
					Session.Remove("__current_opp_key");
				}
				catch (Exception) {}
				
				// The session snapshot is dropped only now, so a failed save above keeps the
				// user's inputs for the next postback.
				Encodable oppKey = new Encodable(this, "key", true, CurrentEntry.Key);
                Session.Remove(strOppEditSessionId);

                string added_from = "";
                // When the page was opened with a parent key, the detail URL also carries it as
                // AddFrom.
                if (ParentKey != null && ParentKey.Value.Length>0)
                {
                    added_from = "&AddFrom=" + Server.UrlEncode(ParentKey.Value);

                    Redirection.MobileRedirect(this, UrlManagement.OppDetailsUrl(oppKey) + added_from);
                }
                else
                {
                    Redirection.MobileRedirect(this, UrlManagement.OppDetailsUrl(oppKey));
                }

			}
            catch (InputDataException ex)
            {
                // Input errors show their own message; any other exception is shown prefixed with
                // the localized save-failure text.
                errorMsg = ex.Message;
                erMsg.Text = "<b style='color:red'>*" + HttpUtility.HtmlEncode(errorMsg) + "</b>";
                erMsg.Visible = true;
            }
			catch (Exception ex) 
			{
				errorMsg = m_StrMgr.GetString(-1, "MSG_OPP_SAVE_EXP", true) + ex.Message;
				erMsg.Text = "<b style='color:red'>*" + HttpUtility.HtmlEncode(errorMsg) + "</b>";
				erMsg.Visible = true;
			} 

		}		
        
        /// <summary>
        /// Sets bit 1 of UserInt every time, and also bit 0 when the definition had no field and an
        /// empty one is created. The field's table is cleared and then given the definition items
        /// whose display text equals the trimmed selection. The method returns null only when the
        /// rating is mandatory and the selection is blank, after the table has already been
        /// cleared. A non-matching selection leaves the table empty but is still returned.
        /// </summary>
        private UdfDefinition PrepareConfidenceRatingToSave(UdfDefinition udfDef)
        {
            MxField sourceField = udfDef.Field;

            udfDef.UserInt |= (1 << 1);
            if (udfDef.Field == null)
            {
                sourceField = udfDef.NewEmptyField(true);

                udfDef.UserInt |= (1 << 0);
            }
            MxTable sourceTable = (MxTable)sourceField;

            sourceTable.Items.Clear();

            if (CurrentEntry.Rating.Mandatory && string.IsNullOrEmpty(textSelectedConfidence.Value.Trim())) 
            {
                return null;
            }

            for (int i = 0; i < confidenceRating.definition.Items.Count; i++)
            {

                if (confidenceRating.definition.Items[i].DisplayValue == textSelectedConfidence.Value.Trim())
                {
                    sourceTable.Items.Add(confidenceRating.definition.Items[i]);
                }
            }
            return udfDef;
        }

        /// <summary>
        /// Clears the back-link substitute, the new-contact key and the input snapshot. It then
        /// goes to the opportunity details if an opportunity key is in session, otherwise to the
        /// address-book entry. With neither key present, no redirect happens and the page renders
        /// again.
        /// </summary>
        protected void btnCancel_OnClick(Object sender, EventArgs e)
		{

			BackLinkManagement.ClearSubst(this);
			Session.Remove("__new_opp_contact_key");
			
			if (Session[strOppEditSessionId] != null) 
			{
				Session.Remove(strOppEditSessionId);
			}

			if (Session["__current_opp_key"] != null) 
			{
				string sOppKey = Session["__current_opp_key"].ToString();
				Session.Remove("__current_opp_key");

                Redirection.MobileRedirect(this, UrlManagement.OppDetailsUrl(new Encodable(this, "parentkey", false, sOppKey)));
			} 
			else if (Session["__current_abentry_key"] != null) 
			{
				string sAbKey = Session["__current_abentry_key"].ToString();
				Session.Remove("__current_abentry_key");

                Redirection.MobileRedirect(this, UrlManagement.AbDetailsPageUrl(sAbKey));
			} 
		}
		
        /// <summary>
        /// Rebuilds, on every request, the entry (stored or from the user's defaults), the
        /// confidence, process and stage rows, and the preselected process and stage. It then marks
        /// mandatory labels and fills the display fields.
        /// </summary>
        private void DisplayForm()
		{
            if (null == eAccess)
                eAccess = abMaster.CreateOpportunityAccess(LoginString);

			OptionAccess optAccess = abMaster.CreateOptionAccess(LoginString);

			UdfDefinitionList udfList = new UdfDefinitionList();

			bool addMode = false;
			DefaultOpportunityEntry defaultOpp = null;

			if (!bIsInsert && CurrentKey != null) 
			{
				CurrentEntry = MaxData.getEntryByKey(eAccess, CurrentKey.Value);
				udfList = dfAccess.ReadUdfDefinitionAndUdfList(CurrentEntry.Key, true);
			}
			else
			{
				addMode = true;
				defaultOpp = eAccess.ReadDefaultOpportunityEntry(SessionManagement.CurrentUser(this).Key, false);
                CurrentEntry = new Opportunity(ParentKey.Value, defaultOpp);
                TimeZoneHelper tHelper = TimeZoneHelper.GetLoginUserTimeZoneHelper("__cu");
                DateTime tNow = tHelper.ConvertServerTimeToUserTime(DateTime.Now);
                CurrentEntry.CreationDate.Value = MaxData.ParseStringToMxDateTime(tNow.ToShortDateString());
				
				udfList = dfAccess.ReadUdfDefinitionAndUdfList(defaultOpp.Key, true);

			}

			maxObjective = CurrentEntry.Objective.MaximumCharacters.ToString();
			maxDescription = CurrentEntry.Comment.MaximumCharacters.ToString();
            
            
            eAccess.RefreshMandatoryFieldProperty(CurrentEntry);
            
            // The definition found under this ID in the detail-field list becomes
            // confidenceRating; its items are sorted before they become option rows.
            confidenceRating = UdfManager.GetMyUdfByID(udfList, 60045);
			Valraria.Data.OptionList confidenceOptions = MaxData.SortUdfTableItems(confidenceRating.definition);
			
			//sales process stage bug 10216
            ArrayList emptyConfidenceRow = new ArrayList();
            // A leading placeholder row allows the selector to show no rating chosen.
            emptyConfidenceRow.Add("&nbsp");
            emptyConfidenceRow.Add(" ");
            confidenceList.Add(emptyConfidenceRow);

			foreach (Valraria.Data.Option opt in confidenceOptions)
			{
                ArrayList tempContainer = new ArrayList();
                tempContainer.Add(opt.DisplayValue);
                tempContainer.Add(opt.FieldValue);
                confidenceList.Add(tempContainer);
			}
			
            SalesProcess _salesProcess = null;
            if (!String.IsNullOrEmpty(CurrentEntry.SalesProcessKey.Value))
            {
                _salesProcess = salesProcessAccess.ReadSalesProcessByKey(CurrentEntry.SalesProcessKey.Value);
            }

            string sDefaultProcess = "";

            string sProcessKey = "";
			SalesProcessList salesProcessList = salesProcessAccess.ReadSalesProcessDefinitions();
			for (int i = 0; i < salesProcessList.Count; i++)
			{
				SalesProcess salesProcess = salesProcessList[i];
				// When the entry's own process was derived from a definition (its
				// OriginalProcessKey matches), the entry's copy replaces that definition in the
				// list, so the row and its stages use the entry's key.
				if (_salesProcess != null)
				{
					if (_salesProcess.OriginalProcessKey == salesProcess.Key)
					{
						salesProcess = _salesProcess;
						sProcessKey = salesProcess.Key;
					}
					else if (_salesProcess.Key == salesProcess.Key)
					{
						sProcessKey = salesProcess.Key;
					}
				}
				
				SalesProcessStageList salesProcessStageList = salesProcessAccess.ReadSalesProcessStages(salesProcess.Key);
				// Only processes that have at least one stage are offered; the first such process
				// is remembered as the default.
				if (salesProcessStageList.Count > 0)
				{
                    ArrayList tempContainer = new ArrayList();
                    tempContainer.Add(System.Web.HttpUtility.HtmlEncode(salesProcess.Description.Value));
                    tempContainer.Add(salesProcess.Key);
                    ProcessList.Add(tempContainer);

					if (sDefaultProcess == "")
						sDefaultProcess = salesProcess.Key;
				}

			}

            // The entry's process is preselected. Otherwise, in add mode, a process is preselected
            // only when exactly one is offered. This count is taken before the blank row below is
            // inserted.
            if (sProcessKey != "") strProcess = sProcessKey;
            else if (addMode && ProcessList.Count == 1)
                strProcess = sDefaultProcess;

            // A blank first row is added when there is a choice to make, or when an existing entry
            // has no matching process. For example, in add mode one process gives no blank row and
            // a preselection, while two give a blank row and no preselection.
            if (ProcessList.Count > 1 || (!addMode && string.IsNullOrEmpty(sProcessKey)))
            {
                ArrayList emptyList = new ArrayList();
                emptyList.Add("");
                emptyList.Add("");
                ProcessList.Insert(0, emptyList);
            }

			strStage = "";

			bool firstRun = true;
			// Stage rows are built only for the preselected process; otherwise StageList stays
			// empty.
			if (!String.IsNullOrEmpty(strProcess))
			{
				//load the strStage if it exists.
				SalesProcessStageList salesProcessStageList = null;
				if (addMode)
				{
					salesProcessStageList = salesProcessAccess.ReadSalesProcessStages(strProcess, defaultOpp);
				}
				else 
				{
					salesProcessStageList = salesProcessAccess.ReadSalesProcessStages(strProcess);
				}
				foreach (SalesProcessStage salesProcessStage in salesProcessStageList)
				{
                    ArrayList tempContainer = new ArrayList();
                    tempContainer.Add(System.Web.HttpUtility.HtmlEncode(salesProcessStage.Description.Value));
                    tempContainer.Add(salesProcessStage.Key);
                    StageList.Add(tempContainer);
					// The first stage is taken, and any later stage flagged Current replaces it.
					// With stages S1, S2 (current) and S3, strStage ends as S2.
					if ((strStage == "" && firstRun != false) || salesProcessStage.Current)
						strStage = salesProcessStage.Key;
					firstRun = false;
				}

			}
			// Wrapped in double quotes so the value is a ready JavaScript string literal;
			// strAppPath comes from the base page.
			oppGetStageItemsUrl = "\"" + strAppPath + UrlManagement.OpportunityDefaultUrl() + "/GetStageItems\"";
        	
			setMandatoryLabel();
			DisplayOpportunity();                
		}

        /// <summary>
        /// Sets the title and the company and contact names, then product, category, objective,
        /// description and confidence text. In edit mode the names are shown only when both key and
        /// name are present.
        /// </summary>
        private void DisplayOpportunity()
		{
			
			if (!bIsInsert && CurrentKey != null)
			{
				sTitle = m_StrMgr.GetString(-1, "GEN_TITLE_MODIFY_OPP", true);

                if (!String.IsNullOrEmpty(CurrentEntry.ParentKey) && !String.IsNullOrEmpty(CurrentEntry.ParentName.Value))
                    strCompanyIndiv = CurrentEntry.ParentName.Value;
     
                if (!String.IsNullOrEmpty(CurrentEntry.ContactKey.Value) && !String.IsNullOrEmpty(CurrentEntry.ContactName.Value))
                    strContact = CurrentEntry.ContactName.Value;
			}
			else
			{
				sTitle = m_StrMgr.GetString(-1, "GEN_TITLE_NEW_OPP", true);
                              
				//create the parent key
				MxKey parentKeyInfo = new MxKey(ParentKey.Value);

				// When the parent key is a contact, the company shown is that contact's parent
				// entry, falling back to the contact's stored parent text if the lookup returns
				// null.
				if (parentKeyInfo.IsForObject("Contact"))
				{
					Contact contact = (Contact)MaxData.getEntryByKey(abEntryAccess, ParentKey.Value);
                    AbEntry parentAbEntry = MaxData.getEntryByKey(abEntryAccess, contact.ParentKey.Value);
                    if (parentAbEntry != null)
                        strCompanyIndiv = parentAbEntry.FullName.Value;
                    else
                        strCompanyIndiv = contact.Parent.Value;
					
					strContact = contact.FullName.Value;
				}
				else //for companyind
				{
					strCompanyIndiv = MaxData.getEntryName(MaxData.getEntryByKey(abEntryAccess, ParentKey.Value), true);
					if (ContactKey != null)
						strContact = MaxData.getEntryName(MaxData.getEntryByKey(abEntryAccess, ContactKey.Value), true);
				}


			}
            
            // Product and category values are read for the entry's key and joined with ", ".
            strProduct = dfAccess.GetFieldValue(60028, CurrentEntry.Key, ", ");
			strCategory = dfAccess.GetFieldValue(60025, CurrentEntry.Key, ", ");
			
			tObjective.Value = CurrentEntry.Objective.Value;
			tDescription.Value = CurrentEntry.Comment.Value;
			// Encoded for safe placement inside a JavaScript string.
			strConfidence = HttpUtility.JavaScriptStringEncode(confidenceRating.DisplayValue);
			 
		}		
		
		private bool GetCurrencyInfo(string sCurrencyKey,
			ref string sCurrencyFriendlyName, 
			ref string sCurrencyPrefix, 
			ref string sCorporateCurrencyPrefix) 
		{
			bool returnValue = true;

			//Default the display if the opportunity had never select the currency before
			sCurrencyFriendlyName = "";
			sCurrencyPrefix = "";
			sCorporateCurrencyPrefix = "";

			string strCurrencyKey = sCurrencyKey;
			string strCorporateCurrencyKey = eAccess.ReadCorporateCurrencyKey();
			
			if (strCorporateCurrencyKey.Length > 0 )
			{
				if (strCurrencyKey.Length == 0)
				{
					strCurrencyKey = strCorporateCurrencyKey.ToString();
				}

				AddressBookMaster abMaster = ValrariaSession.AbMaster;
				String LoginString = SessionManagement.LoginString(this);

				OptionList optionList = MaxData.ReadOptionList(this, abMaster.CreateOptionAccess(LoginString), new Opportunity().RevenueCurrencyKey);
				foreach (Option option in optionList)
				{
						if (option.FieldValue.CompareTo(strCurrencyKey) == 0)
						{
							sCurrencyFriendlyName = option.DisplayValue.ToString();
							break;
						}
				} 

				sCurrencyPrefix = eAccess.ReadCurrencyPrefix(strCurrencyKey);
				sCorporateCurrencyPrefix = eAccess.ReadCurrencyPrefix(strCorporateCurrencyKey);

			}
			else
			{
				returnValue = false;
			}

			return returnValue;
		}

        /// <summary>
        /// Append the * that indicates mandatory; 
        /// since the page is not storing the status of the mandatory fields in the postback, 
        /// and the page is refreshing the data from backend except the inputs, 
        /// the fields that are populated by the user will be evaluated again
        /// </summary>
        private void setMandatoryLabelWithFieldsCheck()
        {
            // The current label is first stripped of any earlier red span and of trailing ':' and
            // '*'. For example, "Objective*:" becomes "<span
            // style='color:red'>Objective*:</span>", not a doubled marker.
            char[] charsToTrim = { ':', '*' };

            if (CurrentEntry.Objective.Mandatory && tObjective.Value.Trim().Length == 0)
            {
                interfaceStringObjective = String.Format("<span style='color:{0}'>", "red") +
                    interfaceStringObjective.Trim().Replace(String.Format("<span style='color:{0}'>", "red"), "").Replace("</span>", "").TrimEnd(charsToTrim) +
                    String.Format("*:</span>");
            }

            if (CurrentEntry.Comment.Mandatory && tDescription.Value.Trim().Length == 0)
            {
                interfaceStringDescription = String.Format("<span style='color:{0}'>", "red") +
                    interfaceStringDescription.Trim().Replace(String.Format("<span style='color:{0}'>", "red"), "").Replace("</span>", "").TrimEnd(charsToTrim) +
                    String.Format("*:</span>");
            }

            Boolean bConfidenceChanged = false; 
            // strConfidence holds the restored snapshot value or the stored rating text; when the
            // rating is mandatory and this is empty, both the rating label and the analysis
            // heading turn red.
            if (CurrentEntry.Rating.Mandatory && strConfidence.Trim().Length == 0)
            {
                interfaceStringConfidence = String.Format("<span style='color:{0}'>", "red") +
                    interfaceStringConfidence.Trim().Replace(String.Format("<span style='color:{0}'>", "red"), "").Replace("</span>", "").TrimEnd(charsToTrim) +
                    String.Format("*:</span>");
                bConfidenceChanged = true;
            }
            if (bConfidenceChanged)
            {
                interfaceStringOppAnalysis = String.Format("<span style='color:{0}'>", "red") +
                    interfaceStringOppAnalysis.Trim().Replace(String.Format("<span style='color:{0}'>", "red"), "").Replace("</span>", "").TrimEnd(charsToTrim) +
                    String.Format("*:</span>");
            }
        }

        /// <summary>
        /// Appends "*:" to the labels of mandatory fields after trimming existing ':' and '*', so
        /// "Stage: " becomes "Stage*:". The analysis heading gets the marker only when the
        /// confidence rating is mandatory.
        /// </summary>
        private void setMandatoryLabel()
		{
			
            char[] charsToTrim = { ':', '*' };

			if (CurrentEntry.ContactName.Mandatory)
            {
                interfaceStringContact = interfaceStringContact.Trim().TrimEnd(charsToTrim) + "*:";
            }

			if (CurrentEntry.Product.Mandatory)
            {
                interfaceStringProduct = interfaceStringProduct.Trim().TrimEnd(charsToTrim) + "*:";
            }

			if (CurrentEntry.Category.Mandatory)
            {
                interfaceStringCategory = interfaceStringCategory.Trim().TrimEnd(charsToTrim) + "*:";
            }

            if (CurrentEntry.Objective.Mandatory)
            {
                interfaceStringObjective = interfaceStringObjective.Trim().TrimEnd(charsToTrim) + "*:";
            }

            if (CurrentEntry.Comment.Mandatory)
            {
                interfaceStringDescription = interfaceStringDescription.Trim().TrimEnd(charsToTrim) + "*:";
            }

            //sales process status stage confidence rating are the necessary info of the opportunity analysis

            bool bConfidenceMandatory = false;
			if (CurrentEntry.Rating.Mandatory)
            {
                interfaceStringConfidence = interfaceStringConfidence.Trim().TrimEnd(charsToTrim) + "*:";
                bConfidenceMandatory = true;
            }
            if (bConfidenceMandatory)
            {
                interfaceStringOppAnalysis = interfaceStringOppAnalysis.Trim().TrimEnd(charsToTrim) + "*:";
            }

			
		}
        
        /// <summary>
        /// Save the page information into a temp object
        /// </summary>
        private void tempSave()
        {
            // Values are taken from the posted controls, including the hidden inputs holding the
            // selected stage, process and confidence. The whole object replaces any earlier
            // snapshot in session.
            pcs.strObjective = tObjective.Value;
            pcs.strDescription = tDescription.Value;
            pcs.strStage = textSelectedStage.Value;
            pcs.strProcess = textSelectedProcess.Value;
            pcs.strConfidence = textSelectedConfidence.Value;

            Session[strOppEditSessionId] = pcs;
        }

        /// <summary>
        /// Paste the information from the temp obj into widget controls
        /// </summary>
        private void retrieveFromTempSave()
        {
            // Text inputs get the raw values back; stage, process and confidence are
            // JavaScript-encoded, replacing the preselections made by DisplayForm.
            tObjective.Value = pcs.strObjective;
            tDescription.Value = pcs.strDescription;
            strStage = HttpUtility.JavaScriptStringEncode(pcs.strStage);
            strProcess = HttpUtility.JavaScriptStringEncode(pcs.strProcess);
            strConfidence = HttpUtility.JavaScriptStringEncode(pcs.strConfidence);

        }


		/// <summary>
		/// The component setup runs before the base initialization.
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{

		}
	}
}
