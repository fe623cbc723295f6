/*
 * Shows the competitors or partners linked to an opportunity and removes the links the user
 * selects. The "mode" query value picks the list: "competitors" means competitors and any other
 * value means partners. Page_Load checks access and rights, loads the opportunity by its "key" and
 * fills selectionList on first load. On postback btnUnassign_OnClick applies the mandatory rule,
 * deletes each link named in the pipe-separated hidden field and returns to the opportunity's
 * details page.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Valraria.Wireless;
using Valraria;
using Valraria.Data;
using Valraria.Web;

namespace Valraria.Wireless.Content.Opportunities
{
    public class TEntryRemover : MaxWirelessPage
    {
        /// <summary>
        /// Stays "" when the query has no mode, which the page handles as partners.
        /// </summary>
        private string mode                             = "";
        private Encodable CurrentKey                    = null;
        private Valraria.Data.Opportunity CurrentOpp   = null;
        private Valraria.Data.OpportunityAccess oppAccess   = null;
        private RenvaZa.StrResourceMgr m_StrMgr = null;

        protected string strBackUrl = "";

        // page controls
        protected HtmlForm FormOppUnassign;
        protected Literal erMsg;
        /// <summary>
        /// Filled by the client with the chosen entry keys separated by "|", possibly with a
        /// trailing "|".
        /// </summary>
        protected HtmlInputHidden strSelectUnassign;

        // simple databind variables
        protected string interfaceStringUnassign    = "";
        protected string interfaceStringCancel      = "";
        protected string strTitleLabel              = "";
        protected string interfaceStringTitle       = "";
        /// <summary>
        /// Each entry is a two-item ArrayList: display name and entry key.
        /// </summary>
        protected ArrayList selectionList           = new ArrayList();

        private void SetInterfaceStrings()
        {
            m_StrMgr = (RenvaZa.StrResourceMgr)Session["StringResourceManager"];

            interfaceStringUnassign     = m_StrMgr.GetString(-1, "MNU_TXT_UNASSIGN", true);
            interfaceStringCancel       = m_StrMgr.GetString(-1, "GEN_TXT_CANCEL", true);

            // trigger simple data bind again to get the interface labels updated
            DataBind();
        }

        /// <summary>
        /// The modify right is checked only when a "key" parameter is present.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            SessionManagement.CheckAccess(this);
            SetInterfaceStrings();
            
            BackLinkManagement.ClearSubst(this);
            BackLinkManagement.SetSubst(this);

            oppAccess           = ValrariaSession.AbMaster.CreateOpportunityAccess(SessionManagement.LoginString(this));

            if (Request.QueryString["mode"] != null)
            {
                mode            = Request.QueryString["mode"];
            }

            if (Request.QueryString["key"] != null)
            {
                CurrentKey      = new Encodable(this, "key");
                if (CurrentKey != null)
                {
                    if (!SessionManagement.CurrentUser(this).Rights.OpportunityModify.Value)
                    {
                        throw new NoRightsException(m_StrMgr.GetString(-1, "MSG_OPP_MODIFY", true));
                    }
                    CurrentOpp      = MaxData.getEntryByKey(oppAccess, CurrentKey.Value);
                }
            }

            // The list is built only on first load; a postback works from the hidden field alone.
            if (!IsPostBack)
            {
                if (mode == "competitors")
                {
                    interfaceStringTitle    = m_StrMgr.GetString(-1, "GEN_TXT_UNASSIGN_COMPETITOR", true);
                    strTitleLabel           = m_StrMgr.GetString(-1, "GEN_OPP_ASSIGNED_COMPETITORS", true) + ": ";

                    Hashtable compAddresses = new Hashtable();
                    AbEntryList compList    = oppAccess.ReadFullCompetitorList(CurrentOpp.Key, ref compAddresses);
                    DisplayEntryList(compList);
                }
                else
                {
                    interfaceStringTitle    = m_StrMgr.GetString(-1, "GEN_TXT_UNASSIGN_PARTNER", true);
                    strTitleLabel           = m_StrMgr.GetString(-1, "GEN_OPP_ASSIGNED_PARTNERS", true) + ": ";

                    Hashtable partAddresses = new Hashtable();
                    AbEntryList partList    = oppAccess.ReadFullPartnerList(CurrentOpp.Key, ref partAddresses);
                    DisplayEntryList(partList);
                }
            }

            // Back link to the edit-entry page for the same key and mode.
            strBackUrl          = strAppPath + UrlManagement.OppEditEntryUrl(CurrentKey, mode);
        }

        /// <summary>
        /// Contacts get " - " and their company name appended, so a contact named X at company Y
        /// shows as "X - Y".
        /// </summary>
        private void DisplayEntryList(AbEntryList entryList)
        {
            selectionList.Clear();
            foreach (AbEntry e in entryList)
            {
                string fullname     = e.FullName.Value;

                // splice on name of company they belong to
                if (MaxData.IsContact(e))
                {
                    Valraria.Data.Contact contact   = (Valraria.Data.Contact)e;
                    fullname            = fullname + " - " + contact.CompanyName;
                }

                ArrayList li         = new ArrayList();
                li.Add(fullname);
                li.Add(e.Key);

                selectionList.Add(li);
            }
        }

        // jump through this hoop because the client side javascript was making this difficult
        private bool MandatoryFieldEmpty()
        {
            // Returns true and shows the matching message when the link type is mandatory and the
            // selection, with trailing pipes and whitespace trimmed, is empty. Only "competitors"
            // and "partners" are checked, so any other mode value passes.
            bool compAssigned           = CurrentOpp.CompetitorAssigned.Mandatory;
            bool partnerAssigned        = CurrentOpp.PartnerAssigned.Mandatory;

            string sUnassigned          = strSelectUnassign.Value.TrimEnd("|".ToCharArray()).Trim();

            if (mode == "competitors")
            {
                if (compAssigned && sUnassigned.Length == 0)
                {
                    string sMessage =  m_StrMgr.GetString(-1, "GEN_OPP_MANDATORY_COMPETITOR_ERROR", true);
                    erMsg.Text      = "<b style='color:red'>*" + sMessage + "</b>";
                    erMsg.Visible   = true;
                    return true;
                }
            }
            if (mode == "partners")
            {
                if (partnerAssigned && sUnassigned.Length == 0)
                {
                    string sMessage =  m_StrMgr.GetString(-1, "GEN_OPP_MANDATORY_PARTNER_ERROR", true);
                    erMsg.Text      = "<b style='color:red'>*" + sMessage + "</b>";
                    erMsg.Visible   = true;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Trailing pipes are dropped and empty pieces skipped, so "a||b|" yields the keys "a" and
        /// "b". Each key is removed as a competitor link in competitors mode and as a partner link
        /// otherwise.
        /// </summary>
        protected void btnUnassign_OnClick(object sender, System.EventArgs e)
        {
            if (MandatoryFieldEmpty())
            {
                return;
            }

            string vals = strSelectUnassign.Value.TrimEnd("|".ToCharArray());

            string[] keyArray = vals.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string key in keyArray)
            {
                if (mode == "competitors")
                {
                    oppAccess.DeleteCompetitorLink(CurrentOpp, key);

                }
                else
                {
                    oppAccess.DeletePartnerLink(CurrentOpp, key);
                }
            }

            // Removes four recipient-search entries from the session before redirecting.
            Session.Remove("Recipient_Search_For");
            Session.Remove("Recipient_Search_By");
            Session.Remove("Recipient_Search_Ignore_lead");
            Session.Remove("Recipient_Search_CompetitorOnly");

            Redirection.MobileRedirect(this, UrlManagement.OppDetailsUrl(CurrentKey));
        }

        /// <summary>
        /// Returns to the edit-entry page for the same key and mode without deleting anything.
        /// </summary>
        protected  void btnCancel_OnClick(object sender, System.EventArgs e)
        {
            Redirection.MobileRedirect(this, UrlManagement.OppEditEntryUrl(CurrentKey, mode));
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
