/*
 * Builds and processes the "prompt for values" form of a saved search catalog entry. Index reads
 * the catalog entry by key and parses its stored search string into value sets. CreateFields turns
 * each value set into a typed SearchField (list, date, numeric, address book entry, duration or
 * text) and adds back and result URLs and localized labels. DoSearch receives the filled model and
 * finds each field again by an id built from its clean field code and position. It writes the
 * entered values into a fresh parse of the same string, then builds the final search string and
 * stores it and related state in session. The OwnerType field is shared state: CreateDataModel or
 * DoSearch sets it, and GetFields, GetSearchField, SaveSearchSettings and the session tag helpers
 * read it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.Mvc;
using Valraria.Data;
using RenvaZa;
using Valraria.Web;
using System.Data;
using System.ComponentModel.DataAnnotations;
using Valraria.Wireless.mvc.Classes.SearchField;
using Valraria.Wireless.Content.ABook;
using Valraria.Wireless.Comparers;
using RenvaZa.Comparers;

namespace Valraria.Wireless.mvc.Dialogs
{
    [Serializable]
    public class SearchCatalogPromptForValuesController : Controller
    {
        /// <summary>
        /// Owner type of the current search, such as "ABENTRY", "CSCASE", "OPPORTUNITY", "CAMPAIGN"
        /// or "TASK". GetFields can rewrite it by removing "_A", and later calls on the same
        /// instance then see the shortened value.
        /// </summary>
        private string OwnerType;
        /// <summary>
        /// Only CreateDataModel assigns this, from the "StringResourceManager" session entry. It is
        /// read by the not-found message in Index, the date and duration field loaders,
        /// PrepareUserList and the parse error in SetSearchConditions.
        /// </summary>
        StrResourceMgr m_strResMgr;
        
        // GET: SearchCatalog/SearchCatalogPromptForValues/5
        public ActionResult Index(string key, string module, string fromAllCategories)
        {
            try
            {
                // A missing or whitespace key shows the NoSearchCatalogSelected view without
                // opening any data access.
                if (String.IsNullOrWhiteSpace(key))
                {
                    return View("NoSearchCatalogSelected");
                }

                return View(CreateDataModel(key, module, fromAllCategories));
            }
            catch (Exception e)
            {
                // Unauthorized access and expired sessions go to the login page with
                // sessionTimeout=true. EntryNotFoundException, which CreateDataModel throws when
                // the key matches no catalog row, shows the shared not-found view. Any other
                // exception is passed as the model of the shared exception view.
                if (e is System.UnauthorizedAccessException || e is SessionExpiredException)
                { // force user to the login page
                    return Redirect("~/Default.aspx?sessionTimeout=true");
                }
                else if (e is EntryNotFoundException)
                {
                    ViewData.Add("message", m_strResMgr.GetString(-1, "MSG_DetailsEntryNotFound"));
                    return View("~/Views/Shared/EntryNotFound.cshtml");
                }
                else
                {
                    return View("~/Views/Shared/Exception.cshtml", e);
                }
            }
        }

        /// <summary>
        /// Maps the module to an owner type, loads the catalog entry and its search string, parses
        /// it, and assembles the view model: typed fields, back and result URLs, date picker
        /// strings and localized labels.
        /// </summary>
        private SearchCatalogPromptValuesModel CreateDataModel(string key, string module, string fromAllCategories)
        {
            ValrariaDataAccess mda = new ValrariaDataAccess();
            OwnerType = GetOwnerType(module);
            m_strResMgr = (StrResourceMgr)System.Web.HttpContext.Current.Session["StringResourceManager"];
            SearchCatalogList scl = mda.SearchCatalogAccess.ReadList(Search.KEY(key));
            // With no catalog row for the key, the thrown exception makes Index show the not-found
            // view instead of an empty form.
            if (scl.Count == 0)
            {
                throw new EntryNotFoundException();
            }
            // Only the first row of the list is used, for its display name and match-all setting.
            SearchCatalog sc = scl[0];
            // SetFilters fills the parser's ValueSetArray, which CreateFields then turns into one
            // prompt field per value set.
            string scString = mda.SearchCatalogAccess.ReadSearchString(key);
            SearchStringParser ss = new SearchStringParser(mda, OwnerType, scString);
            ss.SetFilters();
            
            // These start empty so the model still gets values when the culture lookup below
            // fails.
            string fieldNamesString = "";
            string fieldNamesFullString = "";
            string fieldMonthString = "";
            string headerFormatString = "";
            string startDayOfWeekString = "";

            try
            {
                // Only the browser's first preferred language is used. If Request.UserLanguages is
                // null or empty, indexing it throws, the catch ignores the error, and all five
                // picker strings stay empty.
                string lang = Request.UserLanguages[0];
                fieldNamesString = MaxData.getDatePickerShortDayNames(lang);
                fieldNamesFullString = MaxData.getDatePickerFullDayName(lang);
                fieldMonthString = MaxData.getDatePickerFullMonthName(lang);
                headerFormatString = MaxData.getDatePickerheaderFormat(lang);
                startDayOfWeekString = MaxData.getDatePickerStartDayOfWeek(lang).ToString();
            }
            catch (Exception) { }           
            
            string deviceType = "";

            // The device type comes from session and is used only when it is a non-empty string.
            if (Session["__Max_Mobile_Device_Type__"] != null)
            {
                if (Session["__Max_Mobile_Device_Type__"].ToString().Length > 0)
                {
                    deviceType = Session["__Max_Mobile_Device_Type__"].ToString();
                }
            }
            bool renderTableView = false;
            if (deviceType != null && deviceType.Length > 0)
            {
                // The match is a case-insensitive prefix test: "Tablet-Android" or "iPad3,4"
                // selects the table results pages, while "iPhone" keeps the list pages.
                if (deviceType.ToLower().StartsWith("ipad3") || deviceType.ToLower().StartsWith("tablet"))
                {
                    //equal views for all tablet devices
                    renderTableView = true;
                }
            }

            string redirectString = "";
            if (System.Web.HttpContext.Current.Request.QueryString["RedirectFrom"] != null)
            {
                // The RedirectFrom value goes through SessionManagement.ValidateRedirect before
                // any URL below includes it.
                redirectString = SessionManagement.ValidateRedirect(System.Web.HttpContext.Current.Request.QueryString["RedirectFrom"]);
            }

            string FromNavigationString = "";
            if(System.Web.HttpContext.Current.Request.QueryString["FromNav"] != null)
            {
                FromNavigationString = System.Web.HttpContext.Current.Request.QueryString["FromNav"];
            }

            // The address book pages are the defaults for both URLs. The "opp" and "cs" branches
            // replace them, so any other module value, such as "ab", keeps these.
            string urlResult = Url.Content("~") + "Content/ABook/TSearchResults.aspx";
            if(renderTableView)
            {
                urlResult = Url.Content("~") + "Content/ABook/TSearchResultsTable.aspx";
            }

            string urlBack   = Url.Content("~") + "Content/ABook/TDefault.aspx?searchType=basic";
            
            // For the address book the raw redirect value is appended as redirectFromAB, and
            // redirectString itself stays unprefixed.
            if (redirectString.Length > 0)
            {
              urlBack   += "&redirectFromAB=" + redirectString;
            }
            
            //module should be ab, opp, cs
            if (module == "opp")
            {
                urlResult = Url.Content("~") + "Content/Opportunities/TSearchResults.aspx";
                if (renderTableView)
                {
                    urlResult = Url.Content("~") + "Content/Opportunities/TSearchResultsTable.aspx";
                }

                if (redirectString.Length > 0)
                {
                    // From here on redirectString holds the prefixed form, for example
                    // "&redirectFromOPP=X" for RedirectFrom X. The all-categories branch below
                    // appends this prefixed value.
                    redirectString = "&redirectFromOPP=" + redirectString;
                }

                // The back URL for opportunities is rebuilt from scratch, so the address book
                // redirect appended above does not carry over.
                urlBack = Url.Content("~") + "Content/Opportunities/TDefault.aspx?searchType=basic" + redirectString;
            }
            else if (module == "cs")
            {
                urlResult = Url.Content("~") + "Content/CSCases/TSearchResults.aspx";
                if (renderTableView)
                {
                    urlResult = Url.Content("~") + "Content/CSCases/TSearchResultsTable.aspx";
                }

                if (redirectString.Length > 0)
                {
                    redirectString = "&redirectFromCS=" + redirectString;
                }

                urlBack = Url.Content("~") + "Content/CSCases/TDefault.aspx?searchType=basic" + redirectString;
            }

            // When opened from the all-categories list, the back URL points to that list whatever
            // the module. The redirect is added as a query parameter whose name depends on the
            // module, and other modules get none.
            if (fromAllCategories.ToLowerInvariant() == "true")
            {
                urlBack = Url.Content("~") + "Content/Common/AllCataLogList.aspx";
                if (redirectString.Length > 0)
                {
                    if(module =="ab")
                    {
                        urlBack += "?redirectFromAB=" +redirectString; 
                    }
                    else if(module == "opp")
                    {
                        urlBack += "?redirectFromOPP=" + redirectString; 
                    }
                    else if(module == "cs")
                    {
                        urlBack += "?redirectFromCS=" + redirectString;
                    }
                }
            }

            // This check comes last, so navigation-opened prompts always return to TPortNav.aspx,
            // overriding both module and all-categories back URLs.
            if (FromNavigationString.ToLowerInvariant() == "true")
            {
                urlBack = Url.Content("~") + "TPortNav.aspx";
            }

            // MatchAllString joins the localized "search condition" label with the match-all or
            // match-any text, chosen by MaxData.IsMatchAllSearch for this owner type and catalog.
            // Only the short day names are HTML-decoded, and the other picker strings are passed
            // through unchanged.
            SearchCatalogPromptValuesModel prepared = new SearchCatalogPromptValuesModel()
            {
                Module = module,
                FromAllCategories = fromAllCategories,
                StrBackUrl = urlBack,
                StrResultUrl = urlResult,
                OwnerType = OwnerType,
                SearchCatalogKey = key,
                SearchCatalogDisplayName = sc.DisplayName,
                Fields = CreateFields(ss, mda),
                MatchAllString = mda.StrResMgr.GetString(-1, "GEN_SEARCH_PROMPT_SEARCH_CONDITION") + ": " 
                         + (MaxData.IsMatchAllSearch(OwnerType, sc) ? mda.StrResMgr.GetString(-1, "GEN_SEARCH_PROMPT_MATCH_ALL_MOBILE") : mda.StrResMgr.GetString(-1, "GEN_SEARCH_PROMPT_MATCH_ANY_MOBILE")),
                SpecifyValuesString = mda.StrResMgr.GetString(-1, "GEN_SEARCH_PROMPT_SPECIFY_VALUES") + ": ",
                Header = mda.StrResMgr.GetString(-1, "GEN_SEARCH_PROMPT_HEADER"),
                SpecifyValuesForSavedSearchString = mda.StrResMgr.GetString(-1, "GEN_SEARCH_PROMPT_SPECIFY_VALUES_FOR_SAVED_SEARCH"),
                LabelSearch = mda.StrResMgr.GetString(-1, "GEN_SEARCH_PROMPT_BTN_SEARCH"),
                LabelCancel = mda.StrResMgr.GetString(-1, "GEN_SEARCH_PROMPT_BTN_CANCEL"),
                MVCDatePickerShortDayNames = Server.HtmlDecode(fieldNamesString),
                MVCDatePickerFullDayName = fieldNamesFullString,
                MVCDatePickerFullMonthName = fieldMonthString,
                MVCDatePickerheaderFormat = headerFormatString,
                MVCDatePickerFirstDayOfWeek = startDayOfWeekString
            };

            return prepared;
        }

        /// <summary>
        /// The counter goes up once per value set, in parser order. FindModelField in
        /// SetSearchConditions counts the same way, so ids built here match the ids searched for
        /// when the form is posted back.
        /// </summary>
        private List<SearchField> CreateFields(SearchStringParser ss, ValrariaDataAccess mda)
        {
            ArrayList rows = ss.ValueSetArray;
            List<SearchField> result = new List<SearchField>();

            // GetFields picks the field catalog by OwnerType and may shorten OwnerType first, so
            // it runs before any value set is handled.
            MaxFields fields = GetFields(mda);
            int counter = 0;
            
            foreach (ValueSet row in rows)
            {
                SearchField field = GetSearchField(row, fields, mda, counter++);
                if (field != null)
                {
                    result.Add(field);
                }
            }
            return result;
        }

        private SearchField GetSearchField(ValueSet vs, MaxFields fields, ValrariaDataAccess mda, int counter)
        {
            MaxField field = null;
            // When the owner's own field catalog lacks the code, cases and opportunities also look
            // it up among address book entry fields with the "ABENTRY_" prefix.
            field = fields.GetFieldByCleanCode(vs.FieldCodeClean);
            if (field == null)
            {
                if (OwnerType == "CSCASE" || OwnerType == "OPPORTUNITY")
                {
                    MaxAbEntryFields abEntryFields = new MaxAbEntryFields(mda, mda.CurrentUser.Rights.UdfRead.Value, "ABENTRY_", true);
                    field = abEntryFields.GetFieldByCleanCode(vs.FieldCodeClean);
                }
            }
            if (field == null)
            {
                // An unresolved field stops the whole form, and Index then shows the exception
                // view.
                throw new Exception("Cannot find a field: " + vs.FieldName + ", Code=" + vs.FieldCodeClean);
            }
            if (field.Type == MxFieldDataType.UserField)
            {
                // User field definitions are read from UdfAccess first, then from
                // DetailFieldAccess when that returns none. The first definition found is attached
                // to the field for the list-type test below.
                UdfDefinitionList udfDefinitionList = UdfManager.ReadUdfDefinitionList(mda.Session, mda.UdfAccess, OwnerType, field.Key, true);
                if (udfDefinitionList.Count == 0)
                {
                    udfDefinitionList = UdfManager.ReadUdfDefinitionList(mda.Session, mda.DetailFieldAccess, OwnerType, field.Key, true);
                }
                if (udfDefinitionList.Count > 0)
                {
                    field.Definition = udfDefinitionList[0];
                }
            }
            // The id joins the clean field code and the row position: the third value set on a
            // field with clean code COMPANY gives "COMPANY_2".
            string id = vs.FieldCodeClean + "_" + counter;

            // Field kinds are tested in a fixed order, and the first match decides: user-list user
            // fields and option fields, then dates, numerics, address book entry keys, durations,
            // and finally text.
            if ((field.Type == MxFieldDataType.UserField && field.Definition != null && field.Definition.DataType == MxUserFieldDataType.UserList) || field.Type == MxFieldDataType.OptionField)
            {
                SearchTableField result = new SearchTableField(id, vs.FieldName)
                {
                    ViewName = "~/Views/SearchCatalogPromptForValues/TableField.cshtml"
                };

                if (field is MaxFieldUser)
                {
                    // User-typed fields get their choices from PrepareUserList, which caches,
                    // sorts and adds the special user entries. Other list fields load their
                    // conditions from the field itself.
                    List<SearchTableItemCondition> fromAndValue = PrepareUserList(mda, field as MaxFieldUser);
                    result.LoadConditions(vs, fromAndValue, mda.StrResMgr, true);
                }
                else
                {
                    result.LoadConditions(vs, field, mda.StrResMgr, mda);
                }

                return result;
            }
            if (field.IsDate)
            {
                SearchDateField result = new SearchDateField(id, vs.FieldName)
                {
                    ViewName = "~/Views/SearchCatalogPromptForValues/DateField.cshtml"
                };
                // Date and duration fields load labels from the session resource manager
                // (m_strResMgr), while the other kinds use the data access object's StrResMgr.
                result.LoadConditions(vs, field, m_strResMgr);
                return result;
            }
            
            if (field.IsNumeric)
            {
                SearchNumericField result = new SearchNumericField(id, vs.FieldName)
                {
                    ViewName = "~/Views/SearchCatalogPromptForValues/NumericField.cshtml"
                };
                result.LoadConditions(vs, mda.StrResMgr);
                return result;
            }
            if (field.IsAbEntryKey)
            {
                SearchAbEntryField result = new SearchAbEntryField(id, vs.FieldName)
                {
                    ViewName = "~/Views/SearchCatalogPromptForValues/AbEntryField.cshtml"
                };
                result.LoadConditions(vs, field, mda.StrResMgr);
                return result;
            }
            if (field.IsDuration)
            {
                // The first value of a duration value set is treated as an age range. A non-empty
                // From selects the date-range view, and otherwise the plain duration view is used.
                ValueRangeAge valueRange = (ValueRangeAge)vs.Values[0];
                if (valueRange.From.Length > 0)
                {
                    SearchDurationFieldDateRange result = new SearchDurationFieldDateRange(id, vs.FieldName)
                    {
                        ViewName = "~/Views/SearchCatalogPromptForValues/DurationFieldDateRange.cshtml"
                    };
                    result.LoadConditions(vs, field, m_strResMgr);
                    return result;
                }
                else
                {
                    SearchDurationField result = new SearchDurationField(id, vs.FieldName)
                    {
                        ViewName = "~/Views/SearchCatalogPromptForValues/DurationField.cshtml"
                    };
                    result.LoadConditions(vs, field, m_strResMgr);
                    return result;
                }
            }
            else
            {
                SearchAlphanumericField result = new SearchAlphanumericField(id, vs.FieldName)
                {
                    ViewName = "~/Views/SearchCatalogPromptForValues/TextField.cshtml"
                };
                result.LoadConditions(vs);
                return result;
            }
        }

        /// <summary>
        /// Returns the field catalog for the current owner type, built with the current user's
        /// user-field read rights.
        /// </summary>
        public MaxFields GetFields(ValrariaDataAccess mda)
        {
            MaxFields result = null;
            User CurrentUser = mda.CurrentUser;

            // Address Book Entry Type check
            if (0 <= OwnerType.IndexOf("_A"))
            {
                // Strip the type off
                OwnerType = OwnerType.Replace("_A", "");
                result = new MaxAbEntryFields(mda, CurrentUser.Rights.UdfRead.Value, "ABENTRY_");
                return result;
            }
            
            switch (OwnerType)
            {
                case "ABENTRY": //Index into the correct list the Valraria AB Entry Fields.
                    result = new MaxAbEntryFields(mda, CurrentUser.Rights.UdfRead.Value, "");
                    break;

                case "CSCASE"://Find the correct fields.
                    result = new MaxCSCaseFields(mda, CurrentUser.Rights.UdfRead.Value);
                    break;

                case "OPPORTUNITY"://Get the correct set of Opportunity Fields.
                    result = new MaxOpportunityFields(mda, CurrentUser.Rights.UdfRead.Value);
                    break;

                case "CAMPAIGN":
                    result = new MaxCampaignFields(mda, CurrentUser.Rights.UdfRead.Value);
                    break;

                case "TASK":
                    result = new MaxTaskFields(mda, CurrentUser.Rights.UdfRead.Value);
                    break;

                default:
                    // Any owner type not listed, after "_A" handling, throws a plain exception.
                    throw new Exception();
            }
            return result;
        }

        /// <summary>
        /// The match ignores case. The default label shares the "AB" branch, so unknown modules map
        /// to ABENTRY: "xyz" gives ABENTRY, "Opp" gives OPPORTUNITY and "cam" gives CAMPAIGN.
        /// </summary>
        private static string GetOwnerType(string module)
        {
            string ot = module.ToUpperInvariant();
            //to match legacy code ab, cs, opp all must default to ABENTRY
            string result = "ABENTRY";
            switch (ot)
            {
                default:
                case "AB":
                    result = "ABENTRY";
                    break;
                case "CS":
                    result = "CSCASE";
                    break;
                case "OPP":
                    result = "OPPORTUNITY";
                    break;
                case "CAM":
                    result = "CAMPAIGN";
                    break;
                case "TASK":
                    result = "TASK";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Option lists already read, keyed by the field's Key. It is created on first use and lets
        /// several prompts on the same user field read the list only once per controller instance.
        /// </summary>
        Dictionary<string, OptionList> UserListDict;
        /// <summary>
        /// generate List of Field's option list for chosen dictionary value
        /// </summary>
        /// <param name="mda"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private List<SearchTableItemCondition> PrepareUserList(ValrariaDataAccess mda, MaxFieldUser field)
        {
            if (UserListDict == null)
            {
                UserListDict = new Dictionary<string, OptionList>();
            }
            OptionList displayedValues = null;
            MxField mxField = field.mxField;
            string key = mxField.Key;
            // The cached list is never modified afterwards, because both sort helpers return a new
            // OptionList, and the removals and inserts below work on that copy.
            if (UserListDict.ContainsKey(key))
            {
                displayedValues = UserListDict[key];
            }
            else
            {
                displayedValues = mda.OptionAccess.ReadSearchList(mxField);
                UserListDict.Add(key, displayedValues);
            }
            // Fields flagged DoMakeRangeFromPrevious are ordered by option value, and all others
            // by UserComparer.
            if (field.DoMakeRangeFromPrevious)
            {
                displayedValues = SortOptionListByValue(displayedValues);
            }
            else
            {
                displayedValues = SortOptionList(displayedValues);
            }

            // The five user-type system lists (users, salespeople, customer service people,
            // configured users and current user group) get extra handling: system users may be
            // removed, and current and public user entries are added.
            if (field.mxField.OptionListId == (int)MxSystemOptionId.User ||
                field.mxField.OptionListId == (int)MxSystemOptionId.Salesperson ||
                field.mxField.OptionListId == (int)MxSystemOptionId.CSPerson ||
                field.mxField.OptionListId == (int)MxSystemOptionId.ConfiguredUsers || 
                field.mxField.OptionListId == (int)MxSystemOptionId.CurrentUserGroup)
            {
                bool hosted = false;
                try
                {
                    // Hosted mode is on only when EnableHostedCloudMode equals "True" in any
                    // letter case. A missing setting or an error reading it leaves it off.
                    string cfg = ConfigurationManager.AppSettings["EnableHostedCloudMode"];
                    if (cfg != null)
                    {
                        hosted = 0 == string.Compare(cfg, System.Boolean.TrueString, true);
                    }
                }
                catch(Exception)
                {
                    hosted = false;
                }
                if (hosted)
                {
                    displayedValues = Common.RemoveSystemUsersFromList(displayedValues, mda.CurrentUser.UserId.Value);
                }
                
                //insert current and public user into list, assume that they may not be attached to the license server, so CLS won't be doing this for us
                if (displayedValues.Count > 0)
                {
                    // An entry with an empty field value at the head of the list is replaced by an
                    // option built from the public user code. Lists that do not start with such an
                    // entry get no public option.
                    if (string.IsNullOrEmpty(displayedValues[0].FieldValue))
                    {
                        //the file public user entry...remove it, replace it with the correct thing
                        displayedValues.RemoveAt(0);

                        Option optPublic = new Option(field.mxField.OptionListId, MxSearchString.UserPublicCode, Valraria.Data.User.GetUserKeyFromId(MxSearchString.UserPublicCode));
                        displayedValues.Insert(0, optPublic);
                    }
                }
                   
                Option optCurrent = new Option(field.mxField.OptionListId, m_strResMgr.GetString(-1,"GEN_SEARCH_CONST_CUR_USER"), Valraria.Data.User.GetUserKeyFromId(MxSearchString.UserCurrentCode));
                // The current-user option is inserted at index 0 after the public one, so the
                // final order is current user, public user (when present), then the sorted users.
                displayedValues.Insert(0, optCurrent);
            }

            List<SearchTableItemCondition> fromAndValue = new List<SearchTableItemCondition>();

            foreach (Option item in displayedValues)
            {
                // Options with an empty display text or the field value "0" are left out. In the
                // kept keys each "|" becomes ":", so "12|3" is sent as "12:3".
                if (item.DisplayValue != String.Empty && item.FieldValue != "0")
                {
                    SearchTableItemCondition sti = new SearchTableItemCondition() { 
                        Key = item.FieldValue.Replace("|", ":"),
                        DisplayValue = item.DisplayValue 
                    };
                    fromAndValue.Add(sti);
                }
            }
            return fromAndValue;
        }

        /// <summary>
        /// Copies the options into an ArrayList so they can be sorted with UserComparer, then
        /// copies them into a new OptionList. The input list keeps its order. ArrayList.Sort is not
        /// stable, so options the comparer treats as equal may swap places.
        /// </summary>
        private OptionList SortOptionList(OptionList optList)
        {
            ArrayList optionsList = new ArrayList();

            foreach (Option opt in optList)
            {
                optionsList.Add(opt);
            }

            UserComparer optComparer = new UserComparer();
            optionsList.Sort(optComparer);

            OptionList sortedList = new OptionList();
            for (int k = 0; k < optionsList.Count; k++)
            {
                sortedList.Add((Option)optionsList[k]);
            }

            return sortedList;
        }

        /// <summary>
        /// Same copy, sort and copy as SortOptionList, but ordered by OptionFieldValueComparer, and
        /// the input list is likewise left unchanged.
        /// </summary>
        private OptionList SortOptionListByValue(OptionList optList)
        {
            ArrayList optionsList = new ArrayList();

            foreach (Option opt in optList)
            {
                optionsList.Add(opt);
            }

            OptionFieldValueComparer optComparer = new OptionFieldValueComparer();
            optionsList.Sort(optComparer);

            OptionList sortedList = new OptionList();
            for (int k = 0; k < optionsList.Count; k++)
            {
                sortedList.Add((Option)optionsList[k]);
            }

            return sortedList;
        }

        /// <summary>
        /// Create a search string and returns it as a string.
        /// Can return an empty string.
        /// </summary>
        [HttpPost]
        public string DoSearch(SearchCatalogPromptValuesModel model)
        {
            // The reply is a prefixed string. On success it is "OK" plus the search string. A
            // ValidationException returns its message alone. Other exceptions return the message,
            // stack trace and inner exception text. The outer handler returns "SESSIONEXPIRED"
            // plus the message.
            try
            {
                ValrariaDataAccess mda = new ValrariaDataAccess();
                // The owner type comes from the posted model, because this request does not run
                // CreateDataModel.
                OwnerType = model.OwnerType;
                string strSearch = string.Empty;
                try
                {
                    // Because the inner catch takes every Exception, an
                    // UnauthorizedAccessException raised while building the search string comes
                    // back as error text. Only one raised before the inner try reaches the outer
                    // "SESSIONEXPIRED" handler.
                    strSearch = SetSearchConditions(mda, model);
                    // The result is also stored under a module-specific session key for "ab",
                    // "opp" and "cs" in any letter case. Other modules get only the entries
                    // written in SetSearchConditions.
                    if(model.Module.ToLowerInvariant() =="ab")
                    {
                        Session["__ab_srchstr"] = strSearch;
                    }
                    else if (model.Module.ToLowerInvariant() == "opp")
                    {
                        Session["__opp_srchstr"] = strSearch;
                    }
                    else if (model.Module.ToLowerInvariant() == "cs")
                    {
                        Session["__cscase_srchstr"] = strSearch;
                    }
                }
                catch (ValidationException exme)
                {
                    return exme.Message;
                }
                catch (Exception e)
                {
                    string strError = e.Message;
                    strError += "Stack trace: " + e.StackTrace;

                    if (e.InnerException != null)
                    {
                        strError += "**** Inner exception: " + e.InnerException.Message + "(Stack trace for inner: " + e.InnerException.StackTrace + ")";
                    }
                    return strError;
                }
                return "OK" + strSearch;
            }
            catch (UnauthorizedAccessException ex)
            {
                return "SESSIONEXPIRED" + ex.Message;
            }
        }

        /// <summary>
        /// Returns address book entries that match the typed text as JSON, for an entry picker.
        /// </summary>
        public ActionResult DoABEntrySearch(
          string SearchBy,
          string SearchFor,
          string ignoreLeads,
          string parameters)
        {
            AddressBookMaster mABMaster = ValrariaSession.AbMaster;
            // With no address book master in session, the action returns null instead of JSON.
            if (mABMaster == null)
            {
                return null;
            }

            var results = new ArrayList();

            // All three entry kinds are searched unless the parameters string contains
            // "contacts_only" anywhere, which limits results to contacts.
            FindMatchingSet fm = new FindMatchingSet();
            fm.fmCompany = true;
            fm.fmIndividual = true;
            fm.fmContact = true;

            if (parameters != null && parameters.Length > 0)
            {
                if (parameters.Contains("contacts_only"))
                {
                    fm.fmCompany = false;
                    fm.fmIndividual = false;
                }
            }

            string strSearchString = TEntryPicker.ConstructSearchString(SearchBy, SearchFor, fm);
            // When TEntryPicker builds an empty search string, no read happens and an empty JSON
            // array is returned.
            if (strSearchString != "")
            {
                // ignoreLeads must be "true" or "false" in any letter case, since other values
                // make Boolean.Parse throw. When true, a LeadStatus = "0" condition is ANDed onto
                // the search.
                if (Boolean.Parse(ignoreLeads))
                {
                    strSearchString = Search.AND(strSearchString, Search.EQ("LeadStatus", "0"));
                }
                string strUserSettingsKey = (string)Session["loginString"];
                // The limit starts at 500 and is replaced by the user's configured maximum. A
                // configured 0 becomes 1,000,000, and any error reading the configuration keeps
                // 500.
                int maxNumEntries = 500;
                try
                {
                    Valraria.Data.ConfigSettingAccess csa = mABMaster.CreateConfigSettingAccess(strUserSettingsKey);
                    maxNumEntries = MaxData.MaxNumEntriesReturns(csa);
                    if (maxNumEntries == 0)
                        maxNumEntries = 1000000;
                }
                catch { }
                AbEntryList lstAbEntry = mABMaster.CreateAbEntryAccess(strUserSettingsKey).ReadList(strSearchString, maxNumEntries);
                lstAbEntry = TEntryPicker.SortAbEntryList(lstAbEntry);
                foreach (AbEntry AbEntry in lstAbEntry)
                {
                    string sFirstColumn = "";
                    string sName = "";
                    string sCompanyFirstColumn = "";
                    string sCompanyName = "";
                    string sKey = "";
                    // The entry type string decides the cast. Contacts and individuals supply a
                    // name and company, companies only a company name, and other types leave all
                    // values empty.
                    string sType = MaxData.GetEntryTypeString(AbEntry);

                    if (sType == "Contact")
                    {
                        Contact contactEntry = (Contact)AbEntry;
                        sName = contactEntry.FullName.Value;
                        sCompanyName = contactEntry.CompanyName.Value;
                        sKey = contactEntry.Key;
                    }
                    else if (sType == "Individual")
                    {
                        Individual individualEntry = (Individual)AbEntry;
                        sName = individualEntry.FullName.Value;
                        sCompanyName = individualEntry.CompanyName.Value;
                        sKey = individualEntry.Key;
                    }
                    else if (sType == "Company")
                    {
                        Company companyEntry = (Company)AbEntry;
                        sCompanyName = companyEntry.CompanyName.Value;
                        sKey = companyEntry.Key;
                    }

                    // The display column is HTML-encoded text with markup. A contact "Ann Lee" at
                    // "Acme" gives "<b>Ann Lee</b><br>Acme". When there is no name, the company
                    // name starts the column in bold.
                    if (sName != "")
                        sFirstColumn = "<b>" + Server.HtmlEncode(sName);
                    if (sFirstColumn != "") sFirstColumn += "</b>";
                    if (sCompanyFirstColumn != "")
                        sFirstColumn += "<br>" + Server.HtmlEncode(sCompanyFirstColumn);
                    if (sCompanyName != "")
                    {
                        if (sFirstColumn != "") sFirstColumn += "<br>" + Server.HtmlEncode(sCompanyName);
                        else sFirstColumn += "<b>" + Server.HtmlEncode(sCompanyName);
                    }

                    // Each result is a three-item array: the entry key from AbEntry.ToAbEntryKey,
                    // the plain name, and the HTML column.
                    ArrayList item = new ArrayList();
                    item.Add(AbEntry.ToAbEntryKey(sKey));
                    item.Add(sName);
                    item.Add(sFirstColumn);
                    results.Add(item);
                }
            }

            return Json(results);
        }


        /// <summary>
        /// Rebuilds the id the way GetSearchField does and scans the posted fields for it. It
        /// returns null when the posted model has no field with that id.
        /// </summary>
        private SearchField FindModelField(SearchCatalogPromptValuesModel model, ValueSet vs, int counter)
        {
            string id = vs.FieldCodeClean + "_" + counter;
            foreach (SearchField field in model.Fields)
            {
                if (field.Id == id)
                {
                    return field;
                }
            }
            return null;
        }

        /// <summary>
        /// Applies the entered values to the saved search conditions, stores the resulting search string in the session and returns it.
        /// </summary>
        /// <returns></returns>
        private string SetSearchConditions(ValrariaDataAccess mda, SearchCatalogPromptValuesModel model)
        {
            // A key with no catalog row gives a new empty SearchCatalog instead of an error, so
            // the steps below still run with its default properties.
            SearchCatalogList sclist = mda.SearchCatalogAccess.ReadList(Search.KEY(model.SearchCatalogKey));
            SearchCatalog sc = new SearchCatalog();
            if(sclist.Count > 0)
            {
                sc = sclist[0];
            }
            string scString = mda.SearchCatalogAccess.ReadSearchString(model.SearchCatalogKey);
            SearchStringParser ss = new SearchStringParser(mda, OwnerType, scString);

            // LastSearchStorage receives the owner type and the catalog's settings through
            // SaveSearchSettings.
            LastSearchStorage lsc = new LastSearchStorage(null, OwnerType);
            int columnId = 0;
            // A column setup id that cannot be converted is ignored and stays 0, which also stops
            // the column setup session entry from being written below.
            try
            {
                if (sc.AssociatedColumnSetup.Value != string.Empty)
                    columnId = ColumnSetup.ConvertToId(sc.AssociatedColumnSetup.Value);

            }
            catch (Exception) { }
            // Returns true when the catalog matches all conditions (AND). That flag then drives
            // ConstructFieldsSearchString.
            bool bAddToMatch = SaveSearchSettings(mda, model, sc, lsc);

            // Process the search string.
            try
            {
                // A parse failure is ignored only for the empty strings "AND()" and "OR()".
                // Otherwise it becomes an exception with the localized message followed by the raw
                // string.
                ss.SetFilters();
            }
            catch (MxProcessSearchStringException)
            {
                if ((scString != "AND()") && (scString != "OR()"))
                {
                    throw new Exception(m_strResMgr.GetString(-1, "MSG_ADV_SEARCH_UNABLE_PARSE") + scString);
                }
            }
            MaxFields fields = GetFields(mda);

            // The counter goes up for every value set, matched or not, which keeps positions
            // aligned with the ids made in CreateFields.
            int counter = 0;
            ArrayList newValueSet = new ArrayList();
            foreach (ValueSet vs in ss.ValueSetArray)
            {
                SearchField field = FindModelField(model, vs, counter++);
                if(field != null)
                {
                    field.SetValues(vs, mda.StrResMgr);
                }
                // Value sets left with no values after the posted values are applied are dropped,
                // so they add no condition to the search.
                if (vs.Values.Count > 0)
                {
                    newValueSet.Add(vs);
                }
            }

            ss.ValueSetArray = newValueSet;

            // The remaining value sets and the column setup id are kept in session next to the
            // search string.
            Session["__CatalogValueSetRows"] = ss.ValueSetArray;

            Session["__CatalogValueColSetupId"] = columnId;




            // The update type is the Key of a new instance of the entity class for the owner type.
            // Owner types not listed, such as TASK, leave it empty.
            string uType = "";
            //Set the correct update type in order to process the search string correctly (standard and special fields).
            if (OwnerType == "ABENTRY") //Index into the correct list the Valraria AB Entry Fields.
            {
                uType = new AbEntry().Key;
            }
            else if (OwnerType == "CSCASE")//Find the correct fields.
            {
                uType = new CSCase().Key;
            }
            else if (OwnerType == "OPPORTUNITY")
            {
                uType = new Opportunity().Key;
            }
            else if (OwnerType == "CAMPAIGN")
            {
                uType = new Campaign().Key;
            }

            bool HadNoConditions = false;

            ArrayList lists = new ArrayList();
            AdvancedSearch searchStringConstructor = new AdvancedSearch(mda);
            // The field conditions are combined with AND or OR according to bAddToMatch.
            // PrepareSearchCatalogSearchString then applies the catalog's own settings and sets
            // HadNoConditions through the ref argument.
            string strSearchString = searchStringConstructor.ConstructFieldsSearchString(bAddToMatch, ss.ValueSetArray);
            strSearchString = MaxData.PrepareSearchCatalogSearchString(mda, sc, strSearchString, uType, lists, ref HadNoConditions);

            // The session tag depends on OwnerType and throws for owner types outside the four
            // listed there. HttpSessionState.Add overwrites an existing entry with the same name.
            Session.Add(GetCurrentSearchStringSessionTag(), strSearchString);
            Session[GetCurrentSearchStringSessionTag() + "_AddToList"] = HadNoConditions;
            Session.Add("__SaveListForUndoFlag", true);
            // The column setup id is stored only when it is positive, so a catalog without one
            // leaves any earlier session value in place.
            if(columnId>0)
                Session.Add(GetCurrentColumnSetupIdSessionTag(), columnId);
            return strSearchString;
        }

        /// <summary>
        /// Saves the catalog's match mode, status flags, list option and lead condition for the
        /// owner type. The first argument is 0 for AND and 1 for OR. It returns true for AND, and
        /// false for owner types not handled here, which save nothing.
        /// </summary>
        private bool SaveSearchSettings(ValrariaDataAccess mda, SearchCatalogPromptValuesModel model, SearchCatalog sc, LastSearchStorage lsc)
        {
            bool bAddToMatch = false;
            if (OwnerType == "OPPORTUNITY")
            {
                // The six opportunity status flags are passed in this fixed order: new, in
                // progress, won, lost, abandoned, suspended.
                bAddToMatch = !sc.PropertyOpportunityOr.Value;
                lsc.SaveSearchSettings(
                    !sc.PropertyOpportunityOr.Value ? 0 : 1,
                    new Object[] {sc.PropertyOpportunityNew.Value,
                            sc.PropertyOpportunityInProgress.Value,
                            sc.PropertyOpportunityWon.Value,
                            sc.PropertyOpportunityLost.Value,
                            sc.PropertyOpportunityAbandoned.Value,
                            sc.PropertyOpportunitySuspended.Value},
                    sc.ModifyCurrentListOption.Value,
                    ExtractLeadCondition(sc));
            }
            else if (OwnerType == "CAMPAIGN")
            {
                bAddToMatch = !sc.PropertyCampaignOr.Value;
                lsc.SaveSearchSettings(
                    !sc.PropertyCampaignOr.Value ? 0 : 1,
                    new Object[] {sc.PropertyCampaignNew.Value,
                            sc.PropertyCampaignInProgress.Value,
                            sc.PropertyCampaignCompleted.Value,
                            sc.PropertyCampaignAbandoned.Value,
                            sc.PropertyCampaignSuspended.Value},
                    sc.ModifyCurrentListOption.Value,
                    ExtractLeadCondition(sc));
            }
            else if (OwnerType == "ABENTRY")
            {
                // Address book searches pass the company, individual and contact flags in that
                // order.
                bAddToMatch = !sc.PropertyAbEntryOr.Value;
                lsc.SaveSearchSettings(
                    !sc.PropertyAbEntryOr.Value ? 0 : 1,
                    new Object[] {sc.PropertyAbEntryCompany.Value,
                            sc.PropertyAbEntryIndividual.Value,
                            sc.PropertyAbEntryContact.Value},
                    sc.ModifyCurrentListOption.Value,
                    ExtractLeadCondition(sc));
            }
            else if (OwnerType == "CSCASE")
            {
                bAddToMatch = !sc.PropertyCSCaseOr.Value;
                // Customer service cases have no status flags, so an empty array is passed.
                lsc.SaveSearchSettings(
                    !sc.PropertyCSCaseOr.Value ? 0 : 1,
                    new Object[0],
                    sc.ModifyCurrentListOption.Value,
                    ExtractLeadCondition(sc));
            }
            return bAddToMatch;
        }

        private bool isLastSearch(SearchCatalog sc)
        {
            // The name is compared after upper-casing, so "*Last Search" also matches.
            return (sc.DisplayName.ToUpper() == "*LAST SEARCH");
        }

        private string GetCurrentColumnSetupIdSessionTag()
        {
            // Adds "_ColSetupId" to the search string tag, giving for example
            // "_opp_searchstring_ColSetupId".
            return GetCurrentSearchStringSessionTag() + "_ColSetupId";
        }

        /// <summary>
        /// Maps the owner type to the session key that holds the current search string. Any owner
        /// type other than the four listed throws.
        /// </summary>
        private string GetCurrentSearchStringSessionTag()
        {
            switch (OwnerType)
            {
                case "ABENTRY":
                    return "_ab_searchstring";
                case "CSCASE":
                    return "_cs_searchstring";
                case "OPPORTUNITY":
                    return "_opp_searchstring";
                case "CAMPAIGN":
                    return "_camp_searchstring";
            }

            throw new Exception("GetCurrentSearchStringSessionTag(): Unknown Owner Type (\"" + OwnerType + "\").");
        }

        /// <summary>
        /// The address book lead properties are read for every owner type, and the first matching
        /// rule wins. Not-leads and leads together give LeadsAndNot, then not-leads, leads, my
        /// leads, and Ignore when none is set. With LeadsOnly and MyLeadsOnly both true the result
        /// is Leads.
        /// </summary>
        private static int ExtractLeadCondition(SearchCatalog sc)
        {
            if (sc.PropertyAbEntryNotLeadsOnly.Value && sc.PropertyAbEntryLeadsOnly.Value)
                return (int) LeadsOnlyConst.LeadsAndNot;
            if (sc.PropertyAbEntryNotLeadsOnly.Value)
                return (int) LeadsOnlyConst.Not_Leads;
            if (sc.PropertyAbEntryLeadsOnly.Value)
                return (int) LeadsOnlyConst.Leads;
            if (sc.PropertyAbEntryMyLeadsOnly.Value)
                return (int) LeadsOnlyConst.My_Leads;
            return (int) LeadsOnlyConst.Ignore;
        }

        public string GetAbEntryName(string key)
        {
            // Each call creates its own data access object and hands the key to
            // MaxData.getEntryName.
            return MaxData.getEntryName(new ValrariaDataAccess(), key);
        }
    }

}
