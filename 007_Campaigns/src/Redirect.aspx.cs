/*
 * Records responses to campaign e-mails (opens, link clicks, unsubscribes) and serves the e-mail
 * preference page, all from one page driven by the query string. Page_Load loads a cached string
 * table, picks a panel from the Request value, reads the other query values into fields and logs
 * in to get a session token. It then shows the preference form, shows a confirmation, or records
 * the event through a COM host object. After recording, it answers with a spacer image, a redirect
 * to the clicked link, or an unsubscribe message. UpdateStatistics, initEmailTypes and
 * updateEmailProfile read the fields that ReadPageParams and Authenticate fill, so those two must
 * run first.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BridaTix;
using Valraria.Authentication;
using System.Runtime.InteropServices;
using System.Data;
using Valraria.SharedUtilities;



namespace Campaigns
{
	/// <summary>
	/// Handle user redirect request.
	/// 1. Get the request type: landed/clicked/unsubscribe
	/// 2. Update statistics in AB database by calling CampaignManager
	/// 3. If it's a click to a web link, redirect to the URL. Otherwise, display an acknowledgement for unsubscribe request 
	/// </summary>
	public class Redirect : System.Web.UI.Page {
		/// <summary>
		/// Built by populateEmailTypeChk as a suffix listing the checked e-mail types, and stays
		/// empty when none are checked; initEmailTypes appends it to the shown address.
		/// </summary>
		string emailAddresDes = "";

			//Request parameters
		// <summary>
		// Parameter name for MA database name
		// </summary>
		private const string PARAM_AB = "AB";
		// <summary>
		// Parameter name for Program Unique Identifier
		// </summary>
		private const string PARAM_PROG_ID = "ProgId";
		// <summary>
		// Parameter name for Campaign Unique Identifier
		// </summary>
		private const string PARAM_ACT_ID = "ActId";
		// <summary>
		// Parameter name for Client unique identifier
		// </summary>
		private const string PARAM_CLI_ID = "CliId";
		// <summary>
		// Parameter name for Contact Num
		// </summary>
		private const string PARAM_CONT_NUM = "ContNum";
		// <summary>
		// Parameter name for Email Address
		// </summary>
		private const string PARAM_EMAIL_ADDRESS = "EmailAddress";
		// <summary>
		// Parameter name for Email Type
		// </summary>
		private const string PARAM_EMAIL_TYPE = "EmailType";
		// <summary>
		// Parameter name for Request Type
		// </summary>
		private const string PARAM_REQUEST = "Request";
		// <summary>
		// Parameter name for URL Index
		// </summary>
		private const string PARAM_URLINDEX = "URLIndex";

		/// <summary>
		/// Read into bPrmUnsubscribeAll, which becomes true only when the value is exactly "True".
		/// </summary>
		private const string PARAM_EMAIL_UNSUBSCRIBEALL = "Unsubscribeall";

		//Request type names
		// <summary>
		// Request name of open tracking
		// </summary>
		private const string REQUEST_NAME_EMAIL_OPENED = "open";
		// <summary>
		// Request name of click tracking
		// </summary>
		private const string REQUEST_NAME_LINK_CLICKED = "redirect";
		// <summary>
		// Request name of unsubscribe tracking
		// </summary>
		private const string REQUEST_NAME_UNSUBSCRIBEAll = "unsubscribeall";

		private const string REQUEST_NAME_UNSUBSCRIBEEMAIL = "unsubscribesingle";

		/// <summary>
		/// Page_Load and initForm compare the raw Request against this value exactly, so only this
		/// lowercase spelling gets the preference form.
		/// </summary>
		private const string REQUEST_NAME_MANAGEEMAILPREFERENCE = "managepreference";

		/// <summary>
		/// Compared case-insensitively, which lets the "preferenceUpdate" redirect from
		/// btnSubmit_Click match.
		/// </summary>
		private const string REQUEST_NAME_UPDATINGPREFERENCE = "preferenceupdate";

		//Request type values
		// <summary>
		// Open tracking request
		// </summary>
		private const int REQUEST_TYPE_EMAIL_OPENED = 0;
		// <summary>
		// Click tracking request
		// </summary>
		private const int REQUEST_TYPE_LINK_CLICKED = 1;
		// <summary>
		// Unsubscribe tracking request
		// </summary>
		private const int REQUEST_TYPE_UNSUBSCRIBE = 2;

		//Request parameters for XML update
		// <summary>
		// SID
		// </summary>
		private string sToken;
		// <summary>
		// AB database name
		// </summary>
		private string sPrmABName;
		// <summary>
		// Program Unique ID
		// </summary>
		private int nPrmProgId;
		// <summary>
		// Campaign ID
		// </summary>
		private int nPrmActId;
		// <summary>
		// Client Unique ID
		// </summary>
		private string sPrmCliId;
		// <summary>
		// Contact Num
		// </summary>
		private int nPrmContNum;
		/// <summary>
		/// Set only for the two unsubscribe requests, from the EmailType value.
		/// </summary>
		private int nPrmEmailType;
		private bool bPrmUnsubscribeAll; 
		// <summary>
		// Request type:
		// 0 --> Open tracking;
		// 1 --> Click tracking;
		// 2 --> Unsubscribe
		// </summary>
		private int nPrmRequest;
		// <summary>
		// Unique link ID for click track only
		// </summary>
		private int nPrmURLIndex;

		/// <summary>
		/// True for both unsubscribe requests; it makes UpdateStatistics take the unsubscribe
		/// branch.
		/// </summary>
		private bool bPrmUnsubscribeEmail;
		/// <summary>
		/// May stay empty; initEmailTypes then takes the address from the stored profile, and
		/// UpdateStatistics also records statistics.
		/// </summary>
		private string sPrmEmailAddress = "";

		/// <summary>
		/// Filled from UpdateStatistics' returned value on non-unsubscribe requests, and used as
		/// the click redirect target.
		/// </summary>
		private string sRedirectURL = "";
		/// <summary>
		/// Description returned by UnsubscribeEmail, placed inside the single-unsubscribe message.
		/// </summary>
		private string sEmailTypeDes = "";
		/// <summary>
		/// Assigned first in Page_Load; CustomLoginString reads it and needs it to be set.
		/// </summary>
		private Dictionary<string, string> CustomStrings;

		/// <summary>
		/// Holds MessageText and MessageText1; initForm makes it or panelEmailPreference visible,
		/// never both.
		/// </summary>
		protected System.Web.UI.WebControls.Panel panelUnsubscribe;
		protected System.Web.UI.WebControls.Label MessageText;
		protected System.Web.UI.WebControls.Label MessageText1;
		protected System.Web.UI.WebControls.Panel panelEmailPreference;
		protected System.Web.UI.WebControls.Label Title;
		protected System.Web.UI.WebControls.Table MainTable;
		protected System.Web.UI.WebControls.Label Name;
		protected System.Web.UI.WebControls.Label NameTxt;
		protected System.Web.UI.WebControls.Label Email;
		protected System.Web.UI.WebControls.Label EmailTxt;
		protected System.Web.UI.WebControls.Label NotificationTxt1;
		protected System.Web.UI.WebControls.CheckBoxList EmailType;
		protected System.Web.UI.WebControls.Label NotificationTxt2;
		protected System.Web.UI.WebControls.Label endLine;
		protected System.Web.UI.WebControls.Button btnSubmit;
		#region Web Form Designer generated code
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
		#endregion

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Loaded before any branch, because every user-facing message below comes from
			// CustomLoginString.
			CustomStrings = ReadLoginPageCustomStrings(Application, Request);
			string strRequest = Request.QueryString["Request"].ToString();
			initForm(strRequest);

			// The confirmation request skips parameter reading and login, since the redirect from
			// btnSubmit_Click carries only Request.
			if (strRequest.ToLower() != REQUEST_NAME_UPDATINGPREFERENCE)
			{
				// A parse failure ends the request with no message shown.
				if (!ReadPageParams())
				{
					return;
				}
				
				try
				{
					// When the database id is not found, Authenticate returns without error and
					// sToken stays null.
					Authenticate();
				}
				catch
				{
					MessageText.Text = "Authentication failed";
					return;
				}
			}
			

			if (strRequest == REQUEST_NAME_MANAGEEMAILPREFERENCE) 
			{
					// The click handler is wired on every load, postbacks included, so ASP.NET can
					// raise it after Page_Load; the IsPostBack check keeps the list from being
					// rebuilt over the posted selections.
					initEmailPreferenceForm();
					if (!IsPostBack)
					{
						initEmailTypes();
					}
					return;
			}
			else if (strRequest.ToLower() == REQUEST_NAME_UPDATINGPREFERENCE)
			{
				MessageText.Text = CustomLoginString("GEN_PREPERENCE_MSG_CONFIRM");
				return;
			}

			// Returns false both on a refused update and on a COM exception; nothing is shown in
			// either case.
			if (!UpdateStatistics())
			{
				return;
			}

			// ReadPageParams leaves nPrmRequest unset for unrecognised request names, so on a
			// fresh page such a request arrives here as 0 and is handled as an open.
			if (REQUEST_TYPE_EMAIL_OPENED == nPrmRequest)
			{
				//For open tracking, just return a blank gif 
				Response.Redirect("spacer.gif");
			}
			else if (REQUEST_TYPE_LINK_CLICKED == nPrmRequest)
			{
			
				//For click tracking, redirect to the web link 
				if (sRedirectURL != null && (sRedirectURL.Length > 0))
				{
					if (!sRedirectURL.ToLower().StartsWith("http://") && !sRedirectURL.ToLower().StartsWith("https://"))
					{
						sRedirectURL = "http://" + sRedirectURL;
					}
					// Response.Redirect with only a URL ends the response, so nothing after this
					// runs.
					Response.Redirect (sRedirectURL);
				}
				else
				{
					MessageText.Text = "Landing page is not specified.";
				}
			}
			else if (REQUEST_TYPE_UNSUBSCRIBE == nPrmRequest)
			{
				// Both unsubscribe names map to the same request type, so the raw name decides
				// which message is shown.
				if (strRequest.ToLower() == REQUEST_NAME_UNSUBSCRIBEAll)
				{
						MessageText.Text = CustomLoginString("GEN_UNSUBSCRIBE_ALL_MSG1");
					MessageText1.Text = CustomLoginString("GEN_UNSUBSCRIBE_ALL_MSG2");
				}
				else if (strRequest.ToLower() == REQUEST_NAME_UNSUBSCRIBEEMAIL)
				{
					// Single-unsubscribe text is made of two custom strings with the type
					// description between them.
					MessageText.Text = CustomLoginString("GEN_UNSUBSCRIBE_SINGLE_MSG") + sEmailTypeDes + CustomLoginString("GEN_UNSUBSCRIBE_SINGLE_MSG_EMAILS");
				}
			}
		}

		/// <summary>
		/// Read request parameters
		/// </summary>
		/// <returns>True if parameters parsed successfully, False otherwise</returns>
		private bool ReadPageParams()
		{
			try
			{
				// Reset so that only click requests carry a link index.
				nPrmURLIndex = 0;
				// AB is required; when it is missing, ToString throws and the method returns
				// false.
				sPrmABName = Request.QueryString[PARAM_AB].ToString();
				if (Request.QueryString[PARAM_PROG_ID] != null)
				{
					nPrmProgId = int.Parse(Request.QueryString[PARAM_PROG_ID].ToString());
				}
				if (Request.QueryString[PARAM_ACT_ID] != null)
				{
					nPrmActId = int.Parse(Request.QueryString[PARAM_ACT_ID].ToString());
				}
				if (Request.QueryString[PARAM_CLI_ID] != null)
				{
					sPrmCliId = Request.QueryString[PARAM_CLI_ID].ToString();
				}
				if (Request.QueryString[PARAM_CONT_NUM] != null)
				{
					nPrmContNum = int.Parse(Request.QueryString[PARAM_CONT_NUM].ToString());
				}
				if (Request.QueryString[PARAM_EMAIL_UNSUBSCRIBEALL] != null)
				{
					bPrmUnsubscribeAll = ((Request.QueryString[PARAM_EMAIL_UNSUBSCRIBEALL].ToString() == "True")? true: false);
				}
				string requestName = Request.QueryString[PARAM_REQUEST].ToString();
				if (requestName.ToLower() == REQUEST_NAME_EMAIL_OPENED)
				{
					nPrmRequest = REQUEST_TYPE_EMAIL_OPENED;
				}
				else if (requestName.ToLower() == REQUEST_NAME_LINK_CLICKED)
				{
					nPrmRequest = REQUEST_TYPE_LINK_CLICKED;
					// URLIndex is required for clicks; a missing or non-numeric value makes the
					// method return false.
					nPrmURLIndex = int.Parse(Request.QueryString[PARAM_URLINDEX].ToString());
				}
				else if (requestName.ToLower() == REQUEST_NAME_UNSUBSCRIBEAll)
				{
					if (Request.QueryString[PARAM_EMAIL_ADDRESS] != null)
					{
						sPrmEmailAddress = Request.QueryString[PARAM_EMAIL_ADDRESS].ToString();
					}
					nPrmRequest = REQUEST_TYPE_UNSUBSCRIBE;
					// EmailType is required for unsubscribes and parsed the same way.
					nPrmEmailType = int.Parse(Request.QueryString[PARAM_EMAIL_TYPE].ToString());
					bPrmUnsubscribeEmail = true;
				}
				else if (requestName.ToLower() == REQUEST_NAME_UNSUBSCRIBEEMAIL)
				{
					if (Request.QueryString[PARAM_EMAIL_ADDRESS] != null)
					{
						sPrmEmailAddress = Request.QueryString[PARAM_EMAIL_ADDRESS].ToString();
					}
					nPrmRequest = REQUEST_TYPE_UNSUBSCRIBE;
					nPrmEmailType = int.Parse(Request.QueryString[PARAM_EMAIL_TYPE].ToString());
					bPrmUnsubscribeEmail = true;
				}
				else if (requestName.ToLower() == REQUEST_NAME_MANAGEEMAILPREFERENCE)
				{
					if (Request.QueryString[PARAM_EMAIL_ADDRESS] != null)
					{
						sPrmEmailAddress = Request.QueryString[PARAM_EMAIL_ADDRESS].ToString();
					}
				}
				else
				{
					// An unrecognised request name still counts as success and leaves nPrmRequest
					// at its prior value.
					return true;
				}
			}
			catch (Exception)
			{
				// Catches missing required keys and int.Parse format or overflow failures alike.
				return false;
			}

			return true;
		}

		/// <summary>
		/// Log in to the AB database and keep the session token
		/// </summary>
        private void Authenticate()
        {
            bool abIsCluster = false;
            DatabaseInfo ABInfo = LoginManager.GetDatabaseByDatabaseId(sPrmABName, abIsCluster);
            // An unknown database id leaves sToken null instead of throwing.
            if (ABInfo != null)
            {
                TokenManager masterTokenMgr = TokenManager.ConstructTokenManager(ABInfo.WindowsAuthentication);
                if (ABInfo.WindowsAuthentication)
                {
                    // Windows authentication logs in with empty user and password arguments.
                    sToken = Valraria.Authentication.LoginManagerSQL.LoginAuth(masterTokenMgr, ABInfo.Database, "", "", LoginManager.AppType.AppTypeCampaign);
                }
                else
                {
                    // the built-in e-mail user, with the password web.config's EmailUserPassword setting gives (by default "x")
                    string password = System.Web.Configuration.WebConfigurationManager.AppSettings["EmailUserPassword"] ?? "x";
                    sToken = Valraria.Authentication.LoginManagerSQL.Login(masterTokenMgr, ABInfo.Database, "EMAILUSER", password, "", "", LoginManager.AppType.AppTypeCampaign);
                }
            }
        }

		/// <summary>
		/// Request the AB database to update the statistics accordingly
		/// </summary>
		private bool UpdateStatistics()
		{
			// Stays false if a COM exception occurs before any call returns.
			bool bResult = false;
			object sReturn = null;
			object sEmailTypeDescription = null;

			Object maHost = null;
			try
			{
				// Held as object and cast to IMaHost for each call.
				maHost = new MaHostClass();
				((IMaHost)maHost).Init("", "", 2, "Campaign Manager", "MAHOST_LICENSE_KEY_PLACEHOLDER");
				
				//Unsubscribe
				if (bPrmUnsubscribeEmail)
				{
					// With an address, only the unsubscribe is performed and its result is
					// returned.
					if (!string.IsNullOrEmpty(sPrmEmailAddress))
					{
						string operationStamp = ((IMaHost)maHost).OperationStart(sToken);
						bResult = ((IMaHost)maHost).UnsubscribeEmail(sToken, sPrmCliId, nPrmContNum, sPrmEmailAddress, nPrmEmailType, bPrmUnsubscribeAll, ref sEmailTypeDescription);
						((IMaHost)maHost).OperationEnd(sToken, operationStamp);
					}
					else
					{
						// With no address, the unsubscribe runs first and the statistics update
						// follows; the second call's result replaces the first in bResult.
						string operationStamp = ((IMaHost)maHost).OperationStart(sToken);
						bResult = ((IMaHost)maHost).UnsubscribeEmail(sToken, sPrmCliId, nPrmContNum, sPrmEmailAddress, nPrmEmailType, bPrmUnsubscribeAll, ref sEmailTypeDescription);
						((IMaHost)maHost).OperationEnd(sToken, operationStamp);
						bResult = ((IMaHost)maHost).UpdateCampaignStatistics(sToken, nPrmProgId, nPrmActId, sPrmCliId, nPrmContNum, nPrmRequest, nPrmURLIndex, ref sReturn);
					}
					// The description comes back through the ref argument as an object and is cast
					// to string here.
					sEmailTypeDes = (string)sEmailTypeDescription;
				}
				else
				{
					bResult = ((IMaHost)maHost).UpdateCampaignStatistics(sToken, nPrmProgId, nPrmActId, sPrmCliId, nPrmContNum, nPrmRequest, nPrmURLIndex, ref sReturn);
					// For clicks, the ref result is the link target; for opens it is read but
					// unused.
					sRedirectURL = (string)sReturn;
				}
				// Releases the COM object once the calls have succeeded.
				ComObjects.Release(maHost);			
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
			return bResult;
		}

		private void initForm(string request)
		{
			// Exact comparison, matching the branch in Page_Load.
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

	private void initEmailPreferenceForm()
		{
			btnSubmit.Text = "Submit";
			// Needed on postback as well, because handlers are not kept between requests.
			btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
		}

		private void initEmailTypes()
		{
			object emailType = null;
			Title.Text = CustomLoginString("GEN_PREPERENCE_TITLE");
			Name.Text = CustomLoginString("GEN_PREPERENCE_NAME");
			Email.Text = CustomLoginString("GEN_PREPERENCE_EMAIL");
			object name = null;
			object address = null;
			Object maHost = null;
			try
			{
				maHost = new MaHostClass();
				((IMaHost)maHost).Init("", "", 2, "Campaign Manager", "MAHOST_LICENSE_KEY_PLACEHOLDER");
				((IMaHost)maHost).ReadEmailProfile(sToken, sPrmCliId, nPrmContNum, sPrmEmailAddress, ref name, ref address, ref emailType);

				// When the query gave no address, the one read from the profile is used for
				// display and later saves.
				if (string.IsNullOrEmpty(sPrmEmailAddress))
				{
					sPrmEmailAddress = (string)address;
				}
				
				// Yields null when the COM result is not an array; populateEmailTypeChk then
				// throws and the empty catch leaves the remaining fields blank.
				Array emailTypes = emailType as Array;
				// Must run before EmailTxt is set, because it fills emailAddresDes.
				populateEmailTypeChk(emailTypes);

				NameTxt.Text = (string)name;
				EmailTxt.Text = sPrmEmailAddress + (emailAddresDes != "" ? emailAddresDes : "");

				ComObjects.Release(maHost);	
			}
			catch
			{

			}
			// Set after the try block so these labels appear even when the profile read fails.
			NotificationTxt1.Text = CustomLoginString("GEN_PREPERENCE_MSG_NOTIFICATION_START");
			NotificationTxt2.Text = CustomLoginString("GEN_UNSUBSCRIBE_ALL_MSG2");
			btnSubmit.Text = CustomLoginString("GEN_PREPERENCE_SUBMIT");
		}

		private void populateEmailTypeChk(Array emailType)
		{	
			// Each row of the two-dimensional array holds id, name, description and a boolean
			// checked state in columns 0 to 3.
			for (int i = 0; i < emailType.GetLength(0); i ++)
			{
				string id = emailType.GetValue(i, 0).ToString();
				string name = emailType.GetValue(i, 1).ToString();
				string description = emailType.GetValue(i, 2).ToString();
				string text = "";
				bool status = (bool)emailType.GetValue(i, 3);
				if (!string.IsNullOrEmpty(description))
				{
					// The description is rendered as HTML under the name; an empty description
					// leaves just the name.
					text = name + "   <br /><div class='descriptionDiv'><span class='description'>" + description + "</span></div>";
				}
				// Index i matches row i only because the list starts empty, which holds since this
				// runs once per non-postback load.
				EmailType.Items.Add(new ListItem(name, id));
				EmailType.Items[i].Text = string.IsNullOrEmpty(text)? name : text;
				EmailType.Items[i].Value = id;
				EmailType.Items[i].Selected = status;

				if (status)
				{
					emailAddresDes += name + ", ";
				}
			}
			if (!string.IsNullOrEmpty(emailAddresDes))
			{
				// With "News" and "Offers" checked, "News, Offers, " is trimmed of trailing commas
				// and spaces. It becomes " (" + current-label + "News, Offers" + email-label +
				// ")".
				emailAddresDes = " (" + CustomLoginString("GEN_PREPERENCE_MSG_CURRENT") + emailAddresDes.TrimEnd(", ".ToCharArray()) + CustomLoginString("GEN_PREPERENCE_MSG_EMAIL") + ")";
			}
		}

		private void btnSubmit_Click(object sender, System.EventArgs e)
	    {
			Dictionary<int, bool> emailProfile = new Dictionary<int, bool>();
			for (int i = 0; i < EmailType.Items.Count; i ++)
			{
				// Each item value is the type id as text; a duplicate id would make Add throw.
				emailProfile.Add(Convert.ToInt32(EmailType.Items[i].Value), EmailType.Items[i].Selected);
			}
			// On failure the unsubscribe panel is shown with the error alongside the form.
			if (!updateEmailProfile(emailProfile))
			{
				panelUnsubscribe.Visible = true;
				MessageText.Text = "Unable to save email preferences.";
				return;
			}
			// Redirecting after a successful save shows the confirmation branch of Page_Load.
			Response.Redirect("Redirect.aspx?Request=preferenceUpdate");
		}

		private bool updateEmailProfile(Dictionary<int, bool> emailProfile)
		{
			// Starts true, so an empty profile counts as success.
			bool success = true;
			MaHost maHost = new MaHostClass();
			maHost.Init("", "", 2, "Campaign Manager", "MAHOST_LICENSE_KEY_PLACEHOLDER");
			try
			{
				foreach(KeyValuePair<int, bool> entry in emailProfile) 
				{
					// The save call sits to the left of &&, so every entry is still saved after an
					// earlier failure, while any single false keeps success false.
					success = maHost.SaveEmailProfile(sToken, sPrmCliId, nPrmContNum, sPrmEmailAddress, entry.Key, entry.Value) && success;
				}
			}
			catch 
			{
				// Any exception marks the whole save as failed; entries saved before it are not
				// undone.
				success = false;
			}
			ComObjects.Release(maHost);
			return success;
		}

		/// <summary>
		/// Returns the id-to-text table, shared through application state for 30 seconds.
		/// </summary>
		internal static Dictionary<string, string> ReadLoginPageCustomStrings(HttpApplicationState Application, HttpRequest Request)
        {
            Dictionary<string, string> CustomStrings = null;
   
            // Locks the Application object so the timestamp and table are read as a pair.
            lock (Application)
            {
                if (Application["EMPP_Custom_Strings_Time"] != null)
                {
                    DateTime CustomLoginStrings_Time = (DateTime)Application["EMPP_Custom_Strings_Time"];
                    // A table stored at time T is reused only until T plus 30 seconds; after that,
                    // the XML file is read again.
                    if (CustomLoginStrings_Time.AddSeconds(30) > DateTime.Now && Application["EMPP_Custom_Strings"] != null)
                        CustomStrings = (Dictionary<string, string>)Application["EMPP_Custom_Strings"];

                }

            }
            // The file is loaded outside the lock, so concurrent requests may each load it; the
            // last one stored wins.
            if (CustomStrings == null)
            {
                CustomStrings = new Dictionary<string, string>();
                string xmlfile = Request.PhysicalApplicationPath + "\\CustomString\\CampaignCustomString.xml";
                DataSet ds = new DataSet("TranslatedStrings");
                ds.ReadXml(xmlfile);
                DataTable dt = ds.Tables["TranslatedString"];
                foreach (DataRow dr in dt.Rows)
                {
                    // The as casts turn missing or DBNull cells into null.
                    string Id = dr["ID"] as string;
                    string Default = dr["Default"] as string;
                    string Replacement = dr["Replacement"] as string;
                    if (string.IsNullOrEmpty(Id))
                        continue;
                    // The first row for an id wins; later duplicates are ignored.
                    if (CustomStrings.ContainsKey(Id))
                        continue;
                    // A non-empty Replacement is preferred; otherwise only ids starting with GEN_
                    // get their Default, and other ids are left out.
                    if (!string.IsNullOrEmpty(Replacement))
                        CustomStrings.Add(Id, Replacement);
                    else if (Id.StartsWith("GEN_"))
                        CustomStrings.Add(Id, Default);
                }
                // The new table and its timestamp are stored together under the lock.
                lock (Application)
                {
                    Application["EMPP_Custom_Strings_Time"] = DateTime.Now;
                    Application["EMPP_Custom_Strings"] = CustomStrings;
                }
            }
            return CustomStrings;
        }

        public string CustomLoginString(string ID)
        {
            string s = null;
            // An unknown id yields null, which concatenation treats as empty and a Label renders
            // as nothing.
            if (CustomStrings.ContainsKey(ID))
                s = CustomStrings[ID];
            return s;
        }
	}
}
