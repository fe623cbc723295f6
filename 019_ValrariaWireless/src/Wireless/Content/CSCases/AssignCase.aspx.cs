/*
 * Shows one customer service case and lets a user with modify rights reassign it with a new status
 * and note. Page_Load reads the case named by the "key" query value on every request. On first
 * load it also fills the labels, the assign-to list without the current assignee, and the status
 * list. btnOk_OnClick either passes the choices through session to the follow-up actions page, or
 * calls Assign directly and returns to the case details; btnCancel_OnClick returns to the details
 * without saving.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Mail;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using RenvaZa;
using Valraria.Data;
using Valraria.Web;
using Valraria.Wireless;

namespace Wireless.Content.CSCases
{
    /// <summary>
    ///		Page to assign a customer service case.
    /// </summary>
    public class TAssignCase : MaxWirelessPage
    {
        #region "Protected variables to bind to labels"
        protected string interfaceStringOk = string.Empty;
        protected string interfaceStringCancel = string.Empty;
        /// <summary>
        /// Page title, set from the assign-case resource in SetInterfaceStrings.
        /// </summary>
        protected string sTitle = string.Empty;

        protected string interfaceStringCaseNumber = string.Empty;
        protected string interfaceStringCompanyIndividual = string.Empty;
        protected string interfaceStringContact = string.Empty;
        protected string interfaceStringCurrentlyAssignedTo = string.Empty;
        protected string interfaceStringAssignTo = string.Empty;
        protected string interfaceStringStatus = string.Empty;
        protected string interfaceStringNote = string.Empty;
        protected string interfaceStringAction = string.Empty;        
        protected string interfaceStringNoValue = string.Empty;

        /// <summary>
        /// Case values shown on the page, filled by PreparePage and PopulateDropDownLists on first
        /// load only.
        /// </summary>
        protected string strCaseNumber = string.Empty;
        protected string strCompanyIndividual = string.Empty;
        protected string strContact = string.Empty;
        protected string strCurrentlyAssignedTo = string.Empty;
        protected string strAssignTo = string.Empty;
        protected string strStatus = string.Empty;
        protected string strNote = string.Empty;
        protected string strAction = string.Empty;

        /// <summary>
        /// Each entry is a two-element ArrayList of display text and field value, built by
        /// BindList.
        /// </summary>
        protected ArrayList assignToList = new ArrayList();
        protected ArrayList statusList = new ArrayList();
        /// <summary>
        /// Inline style for the Ok control; set to hidden when no one is left to assign the case
        /// to.
        /// </summary>
        protected string strOkVisibility = "visibility:visible";

        #endregion

        #region page controls
        protected HtmlAnchor A1;
        protected HtmlAnchor A2;
        protected HtmlForm formAssignCaseContent;
        protected Literal erMsg;
        protected HtmlTextArea tNote;
        /// <summary>
        /// Hidden inputs carrying the chosen assignee, status, note and follow-up flag back on
        /// postback; cbFollowUpAction holds "true" when follow-up is checked.
        /// </summary>
        protected HtmlInputHidden textAssignToType;
        protected HtmlInputHidden textStatusType;
        protected HtmlInputHidden textNote;
        protected HtmlInputHidden cbFollowUpAction;
        #endregion

        #region page members
        private Encodable CurrentKey;
        private AddressBookMaster abMaster;
        private CSCase CurrentCase;
        private CSCaseAccess caseAccess;
        private OptionAccess optAccess;
        private User CurrentUser;
        private UserAccess userAccess;
        private StrResourceMgr m_StrMgr = null;
        #endregion

        #region custom methods

        /// <summary>
        /// Loads the string resource manager from session, sets the title, button and no-value
        /// labels, then binds the page.
        /// </summary>
        private void SetInterfaceStrings()
        {
            m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];
            interfaceStringOk = m_StrMgr.GetString(-1, "MNU_TXT_DONE", true);
            interfaceStringCancel = m_StrMgr.GetString(-1, "GEN_TXT_CANCEL", true);
            sTitle = m_StrMgr.GetString(-1, "GEN_CSCASES_ASSIGN_CASE", true);
            interfaceStringNoValue = m_StrMgr.GetString(-1, "GEN_TXT_NO_VALUE", true);
            this.DataBind();
        }
        #endregion

        protected void Page_Load(object sender, System.EventArgs e)
        {
            SessionManagement.CheckAccess(this);

            //read query parameter to encode:
            CurrentKey = new Encodable(this, "key");

            //bind ascx language strings
            SetInterfaceStrings();

            // Read current user
            CurrentUser = SessionManagement.CurrentUser(this);
            // Rights are checked before the case is read, so a user without modify rights never
            // loads it.
            if (!CurrentUser.Rights.CustomerServiceModify.Value)
            {
                UrlManagement.NoRights(this, m_StrMgr.GetString(-1, "MSG_CSCASES_MODIFY", true));
                return;
            }

            string loginString = SessionManagement.LoginString(this);

            // instantiate access objects:
            abMaster = ValrariaSession.AbMaster;
            caseAccess = abMaster.CreateCSCaseAccess(loginString);
            // The case and access objects are loaded on postbacks too, because both button
            // handlers use CurrentKey, and the Ok handler also uses CurrentCase and caseAccess.
            CurrentCase = MaxData.getEntryByKey(caseAccess, CurrentKey.Value);

            optAccess = abMaster.CreateOptionAccess(loginString);
            userAccess = abMaster.CreateUserAccess(loginString);

            if (!IsPostBack)
            {
                PreparePage();

                PopulateDropDownLists();

                //assign the default actions available
                SetActions();
            }
        }

        protected void btnCancel_OnClick(object sender, System.EventArgs e)
        {
            // Clears the substitute back link, then returns to the case details without saving
            // anything.
            BackLinkManagement.ClearSubst(this);
            Redirection.MobileRedirect(this, UrlManagement.CSCaseDetailsUrl(CurrentKey));
        }

        protected void btnOk_OnClick(object sender, System.EventArgs e)
        {
            string newNote = textNote.Value.Trim();

            // With follow-up checked, the chosen values and the case's parent and contact keys go
            // to the actions page through session keys, with the "assign" action; nothing is saved
            // here.
            if(cbFollowUpAction.Value.Trim() == "true")
            {
                //go to follow up action page if follow up action is checked
                Session["__cscase_assign_to"] = textAssignToType.Value.Trim();
                Session["__cscase_status"] = textStatusType.Value.Trim();
                Session["__cscase_note"] = textNote.Value.Trim();
                Session["__cscase_parent_key"] = CurrentCase.ParentKey;
                Session["__cscase_contact_key"] = CurrentCase.ContactKey.Value;
                Redirection.MobileRedirect(this, UrlManagement.CSCaseActionsUrl(CurrentKey, "assign"));
            }
            else
            {
                try
                {
                    // The status text must parse as an integer; a parse failure is caught by the
                    // general handler below and shown as an error.
                    caseAccess.Assign(CurrentCase, false, Int32.Parse(textStatusType.Value.Trim()), textAssignToType.Value.Trim(), newNote, false, false, false, false);
                }
                catch (MxFindObjectException)
                {
                    // A missing template is reported in erMsg and the handler returns, so the page
                    // stays open for another try.
                    erMsg.Text = "<b style='color:red'>*" + m_StrMgr.GetString(-1, "MSG_CSCASES_NO_TEMPLATE_ASSIGNED", true) + "</b>";
                    return;
                }
                catch (Exception ex)
                {
                    // Other failures show the general message followed by the exception text, and
                    // the page stays open.
                    erMsg.Text = "<b style='color:red'>*" + m_StrMgr.GetString(-1, "GEN_CSCASES_GENERAL_EXP", true) + ex.ToString() + "</b>";
                    return;
                }

                Redirection.MobileRedirect(this, UrlManagement.CSCaseDetailsUrl(CurrentKey));
            }
        }

        #region "custom methods"

        //a utility method to prepare control values for rendering:        	
        private void PreparePage()
        {
            // The contact and current-assignee labels are set only when those values are
            // non-empty; otherwise their labels stay empty.
            interfaceStringCaseNumber = m_StrMgr.GetString(-1, "GEN_CSCASES_CASE_NUMBER", true) + ":";
            strCaseNumber = CurrentCase.CaseNumber.Value;
            interfaceStringCompanyIndividual = m_StrMgr.GetString(-1, "GEN_CSCASES_COMPANY_INDIVIDUAL", true);
            strCompanyIndividual = CurrentCase.ParentName.Value;

            if (!string.IsNullOrEmpty(CurrentCase.ContactName.Value))
            {
                interfaceStringContact = m_StrMgr.GetString(-1, "GEN_CSCASES_CONTACT", true);
                strContact = CurrentCase.ContactName.Value;
            }

            if (!string.IsNullOrEmpty(CurrentCase.AssignedTo.Value))
            {
                interfaceStringCurrentlyAssignedTo = m_StrMgr.GetString(-1, "GEN_CSCASES_CURRENTLY_ASSIGNED_TO", true);
                strCurrentlyAssignedTo = MaxData.getUserDisplayNameByKey(this, userAccess, CurrentCase.AssignedTo.Value);
            }
            interfaceStringAssignTo = m_StrMgr.GetString(-1, "GEN_CSCASES_ASSIGN_TO", true);
            interfaceStringStatus = m_StrMgr.GetString(-1, "GEN_CSCASES_STATUS", true);
            interfaceStringNote = m_StrMgr.GetString(-1, "GEN_CSCASES_NOTE", true);
        }

        //utility method to populate all the drop down lists
        private void PopulateDropDownLists()
        {
            OptionList optList = MaxData.ReadCSManagersAndRepresentativesList(this.Page, caseAccess);
            assignToList = BindList(optList);

            // if the case is assigned, remove the currently assigned user from assign to drop down
            if (!string.IsNullOrEmpty(CurrentCase.AssignedTo.Value))
            {
                // The current assignee is matched by field value, the second element of each
                // entry; setting i to Count ends the loop after the first match.
                MobileListItem item = new MobileListItem(MaxData.getUserDisplayNameByKey(this, userAccess, CurrentCase.AssignedTo.Value), CurrentCase.AssignedTo.Value); 

                int index = -1;
                ArrayList iArrList = null;

                for (int i = 0; i < assignToList.Count; i++)
                {
                    iArrList = (ArrayList)assignToList[i];
                    String value = (String)iArrList[1];
                    if (value == item.Value)
                    {
                        index = i;
                        i = assignToList.Count;
                    }
                }

                if (index != -1)
                {
                    assignToList.RemoveAt(index);
                }
            }

            // With no one left, a single "&nbsp" placeholder pair is added, Ok is hidden and
            // strAssignTo is emptied. Otherwise the first entry's value becomes the default
            // choice.
            if (assignToList.Count == 0)
            {
                ArrayList iArrList = new ArrayList();
                iArrList.Add("&nbsp");
                iArrList.Add("&nbsp");
                assignToList.Add(iArrList);
                strOkVisibility = "visibility:hidden";
                strAssignTo = string.Empty;
            }
            else
            {
                ArrayList iArrList = (ArrayList)assignToList[0];
                strAssignTo = (String)iArrList[1];
            }

            OptionList optStatusList = caseAccess.ReadStatusOptionListForEscalate();
            statusList = BindList(optStatusList);
            // The default selected status is the fixed value 57998, not the case's current status.
            strStatus = 57998.ToString();            
        } 

        // utilitiy method to set the actions available
        private void SetActions()
        {
            // Sets only the follow-up actions label; no other action state is prepared.
            interfaceStringAction = m_StrMgr.GetString(-1, "GEN_CSCASES_APPLY_FOLLOW_UP_ACTIONS", true);
        }

        // a utility method to convert an option list to an array of display value & field value pairs
        private ArrayList BindList(OptionList optList)
        {
            // Sorts the options, skips any with an empty field value, and uses "&nbsp" for a blank
            // display text; for example, value "U3" with display " " gives ["&nbsp", "U3"].
            ArrayList ddList = new ArrayList();
            optList = MaxData.SortOptionList(optList);

            foreach (Option opt in optList)
            {
                if (0 < opt.FieldValue.Length)
                {
                    ArrayList arrList = new ArrayList();
                    if (opt.DisplayValue.Trim().Length == 0)
                    {
                        arrList.Add("&nbsp"); 
                    }
                    else
                    {
                        arrList.Add(opt.DisplayValue);
                    }                    
                    arrList.Add(opt.FieldValue);
                    ddList.Add(arrList);                     
                }
            }

            return ddList;
        }

        #endregion
    }
}
