/*
 * Lets a user change an opportunity's status along with its closing details: revenue, close date,
 * lost-to competitor, reason and completion comment. Page_Load checks access and the modify right,
 * then loads the opportunity by the encoded "key" query value. On first load it fills the initial
 * field values and three option lists from the stored opportunity. On postback it takes the values
 * the client posted in hidden fields and works on the opportunity held in session under
 * "__max_current_opp_entry". The two static web methods build the lost-to and reason lists from
 * that same session entry, and btnOk_OnClick, which runs after Page_Load, validates the posted
 * values, saves and redirects to the details page.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using Valraria.Wireless;
using Valraria;
using Valraria.Data;
using Valraria.Web;
using System.Web.Services;

namespace Valraria.Wireless.Content.Opportunities
{
    public class TEditStatus : MaxWirelessPage
    {
        /// <summary>
        /// Wraps the "key" query-string value; its Value is used to read the opportunity and to
        /// build the details-page URL for every redirect.
        /// </summary>
        private Encodable                   CurrentKey              = null;
        private Valraria.Data.Opportunity  CurrentOpp              = null;
        /// <summary>
        /// Session login string; every access object this page creates is bound to it.
        /// </summary>
        private string                      LoginString             = "";
        private Valraria.Data.AddressBookMaster abMaster           = null;
        private Valraria.Data.OpportunityAccess oppAccess          = null;
        /// <summary>
        /// Set from session by SetInterfaceStrings; every label and error message on the page is
        /// read through it, so SetInterfaceStrings must run before any of them.
        /// </summary>
        private RenvaZa.StrResourceMgr m_StrMgr     = null;

        // page controls
        protected   HtmlForm        FormOppEditStatus;
        protected   Literal         erMsg;
        protected   HtmlTextArea    statusComment;
        /// <summary>
        /// Hidden inputs the client fills; they carry the chosen status, reason, close date,
        /// URL-encoded lost-to key and revenue back on postback.
        /// </summary>
        protected   HtmlInputHidden strSelectStatus;
        protected   HtmlInputHidden strSelectReason;
        protected   HtmlInputHidden strSelectDate;
        protected   HtmlInputHidden strSelectLostTo;
        protected   HtmlInputHidden strSelectRevenue;

        // display list and style variables
        protected   ArrayList       statusList              = new ArrayList();
        protected   ArrayList       lostToList              = new ArrayList();
        protected   ArrayList       reasonList              = new ArrayList();
        /// <summary>
        /// Initial values rendered into the page: read from the stored opportunity on first load,
        /// or echoed back from the posted hidden fields on postback.
        /// </summary>
        protected   string          sInitDate               = "";
        protected   string          sInitStatus             = "";
        protected   string          sInitLostTo             = "";
        protected   string          sInitReason             = "";
        protected   string          sInitRevenue            = "";
        protected   string          sInitComment            = "";
        /// <summary>
        /// Maximum completion comment length as text; only set on first load, so it stays empty on
        /// postback.
        /// </summary>
        protected   string          maxComment              = "";
        protected   string          strBackUrl              = "";

        // simple databind variables
        protected   string          interfaceStringOk       = "";
        protected   string          interfaceStringCancel   = "";
        protected   string          interfaceHeaderTitle    = "";
        protected   string          interfaceStringStatus   = "";
        protected   string          interfaceStringRevenue  = "";
        protected   string          interfaceStringDate     = "";
        protected   string          interfaceStringReason   = "";
        protected   string          interfaceStringComment  = "";
        protected   string          interfaceStringLostto   = "";

        /// <summary>
        /// Loads the resource manager and the base labels; Page_Load calls it before the rights
        /// check because the NoRightsException message also comes from m_StrMgr.
        /// </summary>
        private void SetInterfaceStrings()
        {
            m_StrMgr = (RenvaZa.StrResourceMgr)Session["StringResourceManager"];

            interfaceStringOk           = m_StrMgr.GetString(-1, "GEN_TXT_SAVE", true);
            interfaceStringCancel       = m_StrMgr.GetString(-1, "GEN_TXT_CANCEL", true);
            interfaceHeaderTitle        = m_StrMgr.GetString(-1, "GEN_OPP_EDIT_STATUS", true);
            interfaceStringStatus       = m_StrMgr.GetString(-1, "FLD_OPP_STATUS", true) + ": ";
            interfaceStringRevenue      = m_StrMgr.GetString(-1, "GEN_TXT_OPP_REVENUE", true);
            interfaceStringDate         = m_StrMgr.GetString(-1, "GEN_TXT_OPP_DATE", true) + ": ";
            interfaceStringReason       = m_StrMgr.GetString(-1, "GEN_TXT_OPP_REASON", true);
            interfaceStringComment      = m_StrMgr.GetString(-1, "GEN_TXT_OPP_COMMENT", true);
            interfaceStringLostto       = m_StrMgr.GetString(-1, "GEN_TXT_OPP_LOST_TO", true) + ": ";

            // trigger simple data bind again to get the interface labels updated
            DataBind();
        }

        /// <summary>
        /// Runs the access check and then the modify-right check before reading any data. ASP.NET
        /// runs it before the button handlers, so the fields it sets (CurrentKey, LoginString,
        /// abMaster, oppAccess, CurrentOpp) are the ones those handlers use.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            SessionManagement.CheckAccess(this);
            SetInterfaceStrings();
            
            BackLinkManagement.ClearSubst(this);
            BackLinkManagement.SetSubst(this);

            if (!SessionManagement.CurrentUser(this).Rights.OpportunityModify.Value)
            {
                throw new NoRightsException(m_StrMgr.GetString(-1, "MSG_OPP_MODIFY", true));
            }

            if (Request.QueryString["key"] != null)
            {
                CurrentKey = new Encodable(this, "key");
            }

            LoginString = SessionManagement.LoginString(this);
            abMaster    = ValrariaSession.AbMaster;
            oppAccess   = abMaster.CreateOpportunityAccess(LoginString);
            // Reads the stored opportunity by key; on postback this is replaced below by the
            // session copy.
            CurrentOpp  = MaxData.getEntryByKey(oppAccess, CurrentKey.Value);

            // initialize the display list items
            if (IsPostBack)
            {
                sInitStatus     = strSelectStatus.Value;
                sInitRevenue    = strSelectRevenue.Value;
                sInitDate       = strSelectDate.Value;
                sInitLostTo     = strSelectLostTo.Value;
                sInitReason     = strSelectReason.Value;
                sInitComment    = statusComment.Value;

                // The session copy is the same object the web methods read; the posted lost-to
                // value is URL-decoded because getLostToListItems URL-encodes keys for the client.
                CurrentOpp = (Valraria.Data.Opportunity)(Session["__max_current_opp_entry"]);
                CurrentOpp.LostTo.Value   = Server.UrlDecode(strSelectLostTo.Value);
                // An empty reason field leaves the reason unchanged instead of reaching int.Parse.
                if (strSelectReason.Value.Length > 0)
                {
                    CurrentOpp.Reason.Value = int.Parse(strSelectReason.Value);
                }

                SetStatusListItems();
                lostToList  = getLostToListItems();
                // The reason list is chosen by the session opportunity's current status, not by
                // the status just posted.
                reasonList  = getReasonListItems(CurrentOpp.Status.Value.ToString());
            }
            else
            {
                // First load: every initial value comes from the stored opportunity.
                sInitStatus     = CurrentOpp.Status.Value.ToString();
                // the following inconsitency is how the desktop works
                if (sInitStatus == "2" || sInitStatus == "0")
                {
                    sInitDate = string.Format("{0:yyyy-MM-dd}", DateTime.Now);
                }
                else
                {
                    // Other statuses use the stored close date, falling back to today when it is
                    // null or empty; either way the text is yyyy-MM-dd, the form btnOk_OnClick
                    // splits on '-' into year, month and day.
                    if (CurrentOpp.CloseDate.Value == null || CurrentOpp.CloseDate.Value.Length == 0)
                    {
                        sInitDate = string.Format("{0:yyyy-MM-dd}", DateTime.Now);
                    }
                    else
                    {
                        DateTime dt = DateTime.Parse(CurrentOpp.CloseDate.Value);
                        sInitDate = string.Format("{0:yyyy-MM-dd}", dt);
                    }
                }

                sInitLostTo     = CurrentOpp.LostTo.Value;
                sInitReason     = CurrentOpp.Reason.Value.ToString();
                sInitComment    = CurrentOpp.CompletionComment.Value;

                // the following inconsitency is how the desktop works
                if (CurrentOpp.Status.Value == 3)
                {
                    sInitRevenue =  CurrentOpp.ActualRevenue.Value.ToString();
                }
                else
                {
                    // Status 3 shows actual revenue and every other status shows forecast revenue;
                    // btnOk_OnClick likewise writes ActualRevenue only for status "3".
                    sInitRevenue    = CurrentOpp.ForecastRevenue.Value.ToString();
                }

                maxComment      = CurrentOpp.CompletionComment.MaximumCharacters.ToString();

                SetStatusListItems();
                lostToList      = getLostToListItems();
                reasonList      = getReasonListItems(CurrentOpp.Status.Value.ToString());
            }

            string sCurrencyFriendlyName    = "";
            string sCurrencyPrefix          = "";
            string sCorporateCurrencyPrefix = "";

            // True only when a corporate currency is configured; the revenue label then ends with
            // " (prefix): ", so a prefix of "$" gives " ($): ", otherwise with ": ".
            Boolean b = GetCurrencyInfo(CurrentOpp.RevenueCurrencyKey.ToString(), ref sCurrencyFriendlyName, ref sCurrencyPrefix, ref sCorporateCurrencyPrefix);
            if (b)
            {
                interfaceStringRevenue += " (" + sCurrencyPrefix + "): ";
            }
            else
            {
                interfaceStringRevenue += ": ";
            }

            // Mandatory fields get an asterisk before the colon, matching the mandatory checks in
            // btnOk_OnClick.
            if (CurrentOpp.Reason.Mandatory)
            {
                interfaceStringReason += "*: ";
            }
            else
            {
                interfaceStringReason += ": ";
            }

            if (CurrentOpp.CompletionComment.Mandatory)
            {
                interfaceStringComment += "*: ";
            }
            else
            {
                interfaceStringComment += ": ";
            }

            // \r\n cannot be passed directly to ajax client because results in javascript error
            // so convert to the escape sequences \r\n which can be unescaped on javascript side
            sInitComment = sInitComment.Replace("\r\n", "\\r\\n");

            // Back link to the opportunity's details page, prefixed with the application path.
            strBackUrl      = strAppPath + UrlManagement.OppDetailsUrl(CurrentKey);
        }

        /// <summary>
        /// Builds statusList from the option list of the Status field. Options without a display
        /// value get a localized name by code: "2" in progress, "3" won, "4" lost, "5" abandoned,
        /// "6" suspended; any other code keeps its empty text. The item whose value equals
        /// sInitStatus is flagged "True", so sInitStatus must be set before this is called.
        /// </summary>
        private void SetStatusListItems()
        {
            statusList.Clear();

            Valraria.Data.OptionAccess oAccess = abMaster.CreateOptionAccess(LoginString);
            Valraria.Data.OptionList oList     = oAccess.ReadList(CurrentOpp.Status);

            foreach (Valraria.Data.Option o in oList)
            {
                string sDisplayValue = o.DisplayValue;
                if (sDisplayValue.Length == 0)
                {
                    if (o.FieldValue == "2")
                    {
                        sDisplayValue = m_StrMgr.GetString(-1, "GEN_OPP_IN_PROGRESS", true);
                    }
                    else if (o.FieldValue == "3")
                    {
                        sDisplayValue = m_StrMgr.GetString(-1, "GEN_OPP_WON", true);
                    }
                    else if (o.FieldValue == "4")
                    {
                        sDisplayValue = m_StrMgr.GetString(-1, "GEN_OPP_LOST", true);
                    }
                    else if (o.FieldValue == "5")
                    {
                        sDisplayValue = m_StrMgr.GetString(-1, "GEN_OPP_ABANDONED", true);
                    }
                    else if (o.FieldValue == "6")
                    {
                        sDisplayValue = m_StrMgr.GetString(-1, "GEN_OPP_SUSPENDED", true);
                    }
                }

                ArrayList li    = new ArrayList();
                li.Add(sDisplayValue);
                li.Add(o.FieldValue);
                if (sInitStatus == o.FieldValue)
                {
                    li.Add(true.ToString());
                }
                else
                {
                    li.Add(false.ToString());
                }

                statusList.Add(li);
            }
        }

        /// <summary>
        /// Clears the three out strings first and returns false only when no corporate currency key
        /// exists, leaving all three empty. An empty currency key falls back to the corporate key.
        /// The friendly name comes from the first option whose value matches the key exactly; if
        /// none matches it stays empty while both prefixes are still read.
        /// </summary>
        private bool GetCurrencyInfo(string sCurrencyKey, ref string sCurrencyFriendlyName, ref string sCurrencyPrefix, ref string sCorporateCurrencyPrefix)
        {
            bool bCurrencyFlags = true;

            sCurrencyFriendlyName = "";
            sCurrencyPrefix = "";
            sCorporateCurrencyPrefix = "";
            string sCurrentCurrencyKey = sCurrencyKey;
            string sCorporateCurrencyKey = oppAccess.ReadCorporateCurrencyKey();
            if (sCorporateCurrencyKey.Length > 0)
            {
                if (sCurrentCurrencyKey.Length == 0)
                {
                    sCurrentCurrencyKey = sCorporateCurrencyKey.ToString();
                }

                // These locals shadow the fields of the same names but come from the same sources
                // Page_Load uses.
                AddressBookMaster abMaster = ValrariaSession.AbMaster;
                string loginString = SessionManagement.LoginString(this);
                Valraria.Data.OptionList currencyDisplayList = MaxData.ReadOptionList(this, abMaster.CreateOptionAccess(loginString), new Valraria.Data.Opportunity().RevenueCurrencyKey);

                foreach (Valraria.Data.Option o in currencyDisplayList)
                {
                    if (o.FieldValue.CompareTo(sCurrentCurrencyKey) == 0)
                    {
                        sCurrencyFriendlyName = o.DisplayValue.ToString();
                        break;
                    }
                }

                // Get the prefix for the currency selected.
                sCurrencyPrefix = oppAccess.ReadCurrencyPrefix(sCurrentCurrencyKey);
                sCorporateCurrencyPrefix = oppAccess.ReadCurrencyPrefix(sCorporateCurrencyKey);
            }
            else
            {
                bCurrencyFlags = false; // No currencies defined.
            }
            return bCurrencyFlags;
        }

        /// <summary>
        /// Static page method, so it reads everything from the session instead of page fields and
        /// returns null when ValrariaSession.AbMaster is null. Otherwise the first item is a blank
        /// choice, flagged when the opportunity has no lost-to value, followed by one item per
        /// competitor linked to the opportunity with its name and URL-encoded key.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static ArrayList getLostToListItems()
        {
            HttpSessionState session    = HttpContext.Current.Session;

            ArrayList returnList        = null;

            // first case is if it's opportunity lostto (competitor)
            if (ValrariaSession.AbMaster != null)
            {
                // read some session data
                Valraria.Data.AddressBookMaster abMaster   = ValrariaSession.AbMaster;
                string LoginString                          = (string)session["loginString"];
                _ = (RenvaZa.StrResourceMgr)session["StringResourceManager"];
                Valraria.Data.OpportunityAccess oppAccess  = abMaster.CreateOpportunityAccess(LoginString);
                Opportunity CurrentOpp                      = (Valraria.Data.Opportunity)session["__max_current_opp_entry"];

                returnList          = new ArrayList();

                // blank item
                ArrayList li        = new ArrayList();
                li.Add(string.Empty);
                li.Add(string.Empty);
                if (CurrentOpp.LostTo.Value == null || CurrentOpp.LostTo.Value.Length == 0)
                {
                    li.Add(true.ToString());
                }
                else
                {
                    li.Add(false.ToString());
                }
                returnList.Add(li);

                
                Hashtable cAddresses    = new Hashtable();
                AbEntryList cList       = oppAccess.ReadFullCompetitorList(CurrentOpp.Key, ref cAddresses);

                Valraria.Data.AbEntryAccess eAccess    = abMaster.CreateAbEntryAccess(LoginString);

                // The stored lost-to value is looked up as an entry key; the found entry's key is
                // encoded if there is one, otherwise the raw value is, so the comparison below
                // always matches on encoded keys.
                string sCurrValue       = CurrentOpp.LostTo.Value;
                string sCurrKeyEncoded  = "";
                if (sCurrValue != "")
                {
                    AbEntryList entry   = eAccess.ReadList(Search.KEY(sCurrValue));
                    sCurrKeyEncoded     = System.Web.HttpUtility.UrlEncode(sCurrValue);
                    if (entry != null && entry.Count > 0)
                        sCurrKeyEncoded  = System.Web.HttpUtility.UrlEncode(entry[0].Key);
                }
                
                foreach (AbEntry e in cList)
                {
                    ArrayList l         = new ArrayList();
                    l.Add(MaxData.getEntryName(eAccess, e.Key));
                    string sKeyEncoded  = System.Web.HttpUtility.UrlEncode(e.Key);
                    l.Add(sKeyEncoded);
                    // A competitor is flagged when its encoded key equals the stored one; when no
                    // lost-to value is stored, none is flagged.
                    if (sKeyEncoded == sCurrKeyEncoded)
                    {
                        l.Add(true.ToString());
                    }
                    else
                    {
                        l.Add(false.ToString());
                    }

                    returnList.Add(l);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Static page method returning the reason options for the given status code; Int16.Parse
        /// means a non-numeric or out-of-range status throws. Each item is flagged when its value
        /// equals the session opportunity's current reason, and the method returns null when
        /// AbMaster is null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static ArrayList getReasonListItems(string status)
        {
            HttpSessionState session    = HttpContext.Current.Session;
            ArrayList returnList        = null;

            if (ValrariaSession.AbMaster != null)
            {
                // read some session data
                Valraria.Data.AddressBookMaster abMaster   = ValrariaSession.AbMaster;
                string LoginString                          = (string)session["loginString"];
                _ = (RenvaZa.StrResourceMgr)session["StringResourceManager"];
                Valraria.Data.OpportunityAccess oppAccess  = abMaster.CreateOpportunityAccess(LoginString);
                Opportunity CurrentOpp                      = (Valraria.Data.Opportunity)session["__max_current_opp_entry"];

                returnList          = new ArrayList();

                OptionList rList    = oppAccess.GetReasonListForStatus(Int16.Parse(status));
                foreach (Option opt in rList)
                {
                    ArrayList li    = new ArrayList();
                    li.Add(opt.DisplayValue);
                    li.Add(opt.FieldValue);
                    if (opt.FieldValue == CurrentOpp.Reason.Value.ToString())
                    {
                        li.Add(true.ToString());
                    }
                    else
                    {
                        li.Add(false.ToString());
                    }

                    returnList.Add(li);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Each validation failure writes a red message into erMsg and returns before
        /// oppAccess.Update, so nothing is saved on that path.
        /// </summary>
        protected void btnOk_OnClick(object sender, System.EventArgs e)
        {
            // read values from ctl
            string status       = strSelectStatus.Value;
            string revenue      = "";
            string sDate        = "";
            string sLostTo      = "";
            string comment      = statusComment.Value;

            // open completed or deffered case
            if (status == "2" || status == "0")
            {
                // the following is how desktop works, opp considered still open
                // so only update status field
                if (CurrentOpp.Status.Value == 0 && status == "0")
                {
                    // do nothing beacuse not a valid state transformation
                    Redirection.MobileRedirect(this, UrlManagement.OppDetailsUrl(CurrentKey));                                        
                }

                // Re-reading the stored entry means only the status field is written; the lost-to
                // and reason values applied to the session copy in Page_Load are not saved on this
                // path.
                Valraria.Data.Opportunity storedOpp = MaxData.getEntryByKey(oppAccess, CurrentKey.Value);
                storedOpp.Status.Value = Int32.Parse(status);
                oppAccess.Update(storedOpp);
                Redirection.MobileRedirect(this, UrlManagement.OppDetailsUrl(CurrentKey));

                return;
            }

            // not deffered so a closed status value
            CurrentOpp.Status.Value = Int32.Parse(status);

            // revenue
            if (status == "3") // won
            {
                try
                {
                    revenue                     = strSelectRevenue.Value;
                    CurrentOpp.ActualRevenue.Value         = Convert.ToDouble(revenue);
                }
                catch (Exception ex)
                {
                    string sMessage = string.Format(m_StrMgr.GetString(-1, "MSG_OPP_INVALID_VAL_ENTERED", true), ex.Message);
                    erMsg.Text =  "<b style='color:red'>*" + sMessage + "</b>";
                    erMsg.Visible   = true;

                    return;
                }
            }
            else if (status == "4") // lost
            {
                // The lost-to key arrives URL-encoded, as produced by getLostToListItems.
                sLostTo                 = Server.UrlDecode(strSelectLostTo.Value);
                CurrentOpp.LostTo.Value = sLostTo;
            }

            // date
            DateTime closeDate  = DateTime.Now;
            // Expects yyyy-MM-dd; fewer than three parts, non-numeric parts or an impossible day
            // throw into the catch below, which shows the invalid-date message. A StartDate that
            // DateTime.Parse cannot read lands there too.
            try
            {
                sDate               = strSelectDate.Value;
                string[] d          = sDate.Split('-');
                string year         = d[0];
                string month        = d[1];
                string day          = d[2];
                closeDate           = new DateTime(Int32.Parse(year), Int32.Parse(month), Int32.Parse(day));

                // Compare Close Date & Start Date and show an error if Close Date is earlier
                DateTime dtStartDate = System.DateTime.Parse(CurrentOpp.StartDate.Value);
                // Compare is above zero when the start date is later than the close date, which is
                // midnight of the chosen day.
                if (DateTime.Compare(dtStartDate, closeDate) > 0)
                {
                    string sMessage = m_StrMgr.GetString(-1, "MSG_CLOSE_DATE_EARLIER_THAN_START_DATE", true);
                    erMsg.Text =  "<b style='color:red'>*" + sMessage + "</b>";
                    erMsg.Visible   = true;

                    return;
                }

                // The date goes back to a culture-dependent short date string and is then parsed
                // into the stored date form by MaxData.
                sDate                       = closeDate.ToShortDateString();
                CurrentOpp.CloseDate.Value  = MaxData.ParseStringToMxDateTime(sDate);
            }
            catch
            {
                string sMessage = m_StrMgr.GetString(-1, "MSG_APPT_EDIT_ERR_INVALID_DATE", true);
                erMsg.Text =  "<b style='color:red'>*" + sMessage + "</b>";
                erMsg.Visible   = true;

                return;
            }

            // reason
            if (CurrentOpp.Reason.Mandatory && strSelectReason.Value == "0")
            {
                // missing mandatory reason field, so give an error
                string sMessage = m_StrMgr.GetString(-1, "MSG_OPP_MANDATORY_FIELD_MISSING", true);
                erMsg.Text =  "<b style='color:red'>*" + sMessage + "</b>";
                erMsg.Visible   = true;

                return;
            }
            else
            {
                // A reason of "0" counts as no reason for the mandatory check above; an empty
                // value leaves the stored reason as is.
                if (strSelectReason.Value.Length > 0)
                {
                    CurrentOpp.Reason.Value     = Int32.Parse(strSelectReason.Value);
                }

                // comment
                // check if it's mandatory and empty
                if (CurrentOpp.CompletionComment.Mandatory && string.IsNullOrEmpty(comment))
                {
                    // An empty comment fails only when the field is mandatory; otherwise it moves
                    // on to the length check.
                    string sMessage = m_StrMgr.GetString(-1, "MSG_OPP_MANDATORY_FIELD_MISSING", true);
                    erMsg.Text      =  "<b style='color:red'>*" + sMessage + "</b>";
                    erMsg.Visible   = true;

                    return;
                }
                else if (comment.Length > CurrentOpp.CompletionComment.MaximumCharacters)
                {
                    // trunicate to exactly fit max field chars
                    CurrentOpp.CompletionComment.Value  = comment.Substring(0, CurrentOpp.CompletionComment.MaximumCharacters);
                }
                else
                {
                    // Within the limit the comment is stored as typed; above it, the previous
                    // branch keeps exactly MaximumCharacters characters, so a limit of 10 keeps
                    // the first 10 of a 14-character comment.
                    CurrentOpp.CompletionComment.Value  = comment;
                }

                // Reached only when every check has passed.
                oppAccess.Update(CurrentOpp);

                // closed won triggers something else on desktop - AbEntry lost flag cleared
                if (CurrentOpp.Status.Value == 3 && CurrentUser.Rights.AbEntryModify.Value)
                {
                    // Only for a won opportunity and only when the user may modify address book
                    // entries: LeadStatus is set to 0 on the parent entry, and on the linked
                    // contact when a contact key is set. An entry that is not found is skipped.
                    Valraria.Data.AbEntryAccess eAccess    = abMaster.CreateAbEntryAccess(LoginString);
                    Valraria.Data.AbEntry entry            = MaxData.getEntryByKey(eAccess, CurrentOpp.ParentKey);
                    if (entry != null)
                    {
                        entry.LeadStatus.Value = 0;
                        eAccess.Update(entry);
                    }

                    string sContactKey          = CurrentOpp.ContactKey.Value;
                    if (sContactKey != null && sContactKey.Length > 0)
                    {
                        Valraria.Data.AbEntry contact  = MaxData.getEntryByKey(eAccess, sContactKey);
                        if (contact != null)
                        {
                            contact.LeadStatus.Value    = 0;
                            eAccess.Update(contact);
                        }
                    }
                }
            }

            // back to details page
            Redirection.MobileRedirect(this, UrlManagement.OppDetailsUrl(CurrentKey));            
        }

        /// <summary>
        /// Clears the back-link substitution set in Page_Load and returns to the details page
        /// without saving.
        /// </summary>
        protected  void btnCancel_OnClick(object sender, System.EventArgs e)
        {
            BackLinkManagement.ClearSubst(this);

            Redirection.MobileRedirect(this, UrlManagement.OppDetailsUrl(CurrentKey));
        }

        #region Web Form Designer generated code

        /// <summary>
        /// Calls the designer's InitializeComponent, which is empty here, before base.OnInit.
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
        ///        Required method for Designer support - do not modify
        ///        the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
        }
        #endregion
    }
}
