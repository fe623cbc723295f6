using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Xml.Serialization;

using Valraria.Database;



namespace Campaigns
{
    public partial class Redirect : System.Web.UI.Page
    {
        private const string PARAM_AB = "AB";
        private const string PARAM_PROG_ID = "ProgId";
        private const string PARAM_ACT_ID = "ActId";
        private const string PARAM_CLI_ID = "CliId";

        // For Single Opt-out solution
        private const string PARAM_CONT_NUM = "ContNum";
        /// <summary>
        /// These are the parameter names the page reads for campaign link requests.
        /// </summary>
        private const string PARAM_EMAIL_ADDRESS = "EmailAddress";
        private const string PARAM_EMAIL_TYPE = "EmailType";
        private const string PARAM_REQUEST = "Request";
        private const string PARAM_URLINDEX = "URLIndex";
        private const string PARAM_EMAIL_UNSUBSCRIBEALL = "Unsubscribeall";
        private string emailAddresDes = "";

        /// <summary>
        /// These are the request names that choose which action the page handles.
        /// </summary>
        private const string REQUEST_NAME_EMAIL_OPENED = "open";
        private const string REQUEST_NAME_LINK_CLICKED = "redirect";
        private const string REQUEST_NAME_UNSUBSCRIBEAll = "unsubscribeall";
        private const string REQUEST_NAME_UNSUBSCRIBEEMAIL = "unsubscribesingle";

        private const string REQUEST_NAME_MANAGEEMAILPREFERENCE = "managepreference";
        private const string REQUEST_NAME_UPDATINGPREFERENCE = "preferenceupdate";

        /// <summary>
        /// These numeric codes record the event reason: 0 for open, 1 for link click and 2 for
        /// unsubscribe.
        /// </summary>
        private const int REQUEST_TYPE_EMAIL_OPENED = 0;
        private const int REQUEST_TYPE_LINK_CLICKED = 1;
        private const int REQUEST_TYPE_UNSUBSCRIBE = 2;

        // Contact authentication via email link 
        private string sToken;
        // ParamAB is the name of the address book DB
        private string sPrmABName;
        // ParamProgId is the program ID of the Campaign
        private int nPrmProgId;
        // ParamActId is the action ID of the contact acting the campaign
        private int nPrmActId;
        // Contact ID (Guid)
        private string sPrmCliId;
        /// <summary>
        /// Contact number used by the single opt-out handling.
        /// </summary>
        private int nPrmContNum;
        // Email type in the preference center
        private int nPrmEmailType;
        // Unsubscribe All check from the preference center
        private bool bPrmUnsubscribeAll;
        // Request type is used for the event reason for data capture
        private int nPrmRequest;
        // Url Index is used for identifying the link in the email message
        private int nPrmURLIndex;
        // Email Address of the contact
        private string sPrmEmailAddress = "";
        /// <summary>
        /// Target address for a clicked link.
        /// </summary>
        private string sRedirectURL = "";
        // Unsubscribe single email check
        private bool bPrmUnsubscribeEmail;
        // EmailType description
        private string sEmailTypeDes = "";

        // This dictionary contains standard string resources to be used for all campaign pages
        // along with the custom language strings of the campaign
        private Dictionary<string, string> CustomStrings;


        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected override void OnInit(EventArgs e)
        {
            // Components are set up before base.OnInit raises the Init event.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {

        }

        private bool ReadPageParams()
        {
            return true;
        }

        private bool UpdateStatistics()
        {
            return false;
        }

        /// <summary>
        /// Only the manage-preference request shows the preference panel. Every other value,
        /// including null, shows the unsubscribe panel, and exactly one panel is ever visible.
        /// </summary>
        private void initForm(string request)
        {
            if (request == REQUEST_NAME_MANAGEEMAILPREFERENCE)
            {
                panelUnsubscribe.Visible = false;
                panelEmailPreference.Visible = true;
            }
            else
            {
                panelUnsubscribe.Visible = true;
                panelEmailPreference.Visible = false;
            }
        }
    }
}
