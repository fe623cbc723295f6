/*
 * Serves a mobile page that shows one calendar task, looked up by the encoded "key" query value.
 * Page_Load works out the back link from the query flags and session state, then calls
 * PrepareMaxData and DisplayDetailsTask, which loads the task into CurrentTask and CurrentKey.
 * That call order matters, because the footer URLs and the permission check that follow read those
 * fields. DisplayDetailsTask may first toggle the task's completion and redirect to the same URL
 * without the toggle flag. AttendeeComparer orders ArrayList rows by their first element.
 */
using System;
using System.Collections;
using RenvaZa;
using Valraria.Data;
using Valraria.Web;
using System.Web;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Valraria.Wireless.Content.Calendar
{
	/*****************************************************************************
	 * Ensures scrolling list values are displayed in Alphabetical Order
	 * 
	 * Allows for sorting of all kinds of ArrayList[] objects
	 ****************************************************************************/
	internal class AttendeeComparer : IComparer
	{
		/// <summary>
		/// Each argument must be an ArrayList whose element 0 is a string, or the casts throw.
		/// Names are trimmed and compared case-insensitively, so " beta" and "Alpha" compare as
		/// "beta" against "alpha", giving a positive result and putting "Alpha" first.
		/// </summary>
		public int Compare( object x, object y )
		{  
			ArrayList tx = (ArrayList)x;
			ArrayList ty = (ArrayList)y;

			//Sort by User Name.  values stored in first element of ArrayList.				
			int compName = String.Compare(((string)tx[0]).Trim(), ((string)ty[0]).Trim(), true);
			return compName;

		}

	}//End Class AttendeeComparer

	/// <summary>
	/// The protected string fields are filled during Page_Load and read by the page markup; each
	/// starts empty, so any field a branch doesn't set renders as nothing.
	/// </summary>
	public class TDetailsTask : MaxWirelessPage
	{
		// variables for general use
		protected string strTitle = "";
		/// <summary>
		/// Localised menu and label texts, looked up from the session string resource manager in
		/// Page_Load and DisplayFields.
		/// </summary>
		protected string interfaceStringTaskAction = "";
		protected string interfaceModify = "";
		protected string interfaceDelete = "";
		protected string interfaceComplete = "";
		protected string interfaceStringTaskWith = "";
		/// <summary>
		/// Display text and link for the item the task belongs to, built by GetParentName; the link
		/// stays empty when the parent can't be linked.
		/// </summary>
		protected string strTaskWith = "";
		protected string strTaskWithUrl = "";
		/// <summary>
		/// Holds the extra case or opportunity detail lines that GetParentName appends as HTML with
		/// "&lt;br&gt;" separators.
		/// </summary>
		protected string strParent = "";
		protected string strParentUrl = "";
		protected string strTaskDate = "";
		protected string strTaskTime = "";
		/// <summary>
		/// Footer action targets, built after the task is loaded because they need CurrentKey and
		/// parentkeyOpend.
		/// </summary>
		protected string strActionModifyUrl = "";
		protected string strActionDeleteUrl = "";
		protected string strCompleteUrl = "";
		protected string strActivity = "";

		/// <summary>
		/// One two-element ArrayList per detail row, as [label, value], added by DisplayFields in
		/// display order.
		/// </summary>
		protected System.Collections.ArrayList taskList = new System.Collections.ArrayList();

		//page encoding
		private Encodable CurrentKey;

		//valraria objects
		private string LoginString;
		/// <summary>
		/// Data access objects created by PrepareMaxData for the current login; they are null until
		/// it runs.
		/// </summary>
		private AddressBookMaster abMaster;
		private AbEntryAccess abAccess;
		private LeadAccess leadAccess;
		private CSCaseAccess caseAccess;
		private OpportunityAccess oppAccess;
		private TaskAccess taskAccess;
		private OptionAccess optAccess;
		/// <summary>
		/// Null when no task matches the key, in which case nothing is displayed and canModifyAll
		/// stays false.
		/// </summary>
		private Valraria.Data.Task CurrentTask;
        private TaskDetailsOutput taskDet;

		// variables for general use
		private RenvaZa.StrResourceMgr m_StrMgr;


		//Parent Key "or selfkey" in opened url
		protected string parentkeyOpend = "";

		//flag to determine if calendar is originated
		private bool bOpenedFromCalendar = false;


		/* permissions */
		protected bool canModifyAll;
		
		/// <summary>
		/// Overlay user control declared for the page markup.
		/// </summary>
		protected global::Wireless.UserControls.Overlay idOverlay;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Runs before any query string is read, so access is checked ahead of all other work.
			SessionManagement.CheckAccess(this);
			// The flag matches "true" in any letter case.
			if ((Request.QueryString["openedFromCalendar"] != null) && (Request.QueryString["openedFromCalendar"].ToUpperInvariant().Equals("TRUE"))) 
			{
				bOpenedFromCalendar =  true;
			}
			
			// Get Current Key
			Encodable currentKey = null;
			// This local key is used only for the Mark Complete URL; the CurrentKey field is set
			// separately by GetCurrentTask.
			if (Request.QueryString["key"] != null)
				currentKey = new Encodable(this, "key");
			
			// Get Deleted Flag.
			bool TaskDeleted = false;
			if (Request.QueryString["deleted"] != null)
				TaskDeleted = Request.QueryString["deleted"].ToString().ToUpper().Equals("FALSE");
				
			// Get Valraria Application Path
			string appPath = Redirection.MobileApplicationPath(Request);

			// Reset Tasks details backlink if we comming from the pages that are NOT task details
			if (BackLinkManagement.GetLastPage(this) != "blCalTaskDetails") {
				// Keeps this page's own backlink when the previous page was also task details,
				// such as after the completion redirect, and resets it when arriving from
				// elsewhere.
				BackLinkManagement.Clear(this, "blCalTaskDetails");		
			}
			
			// Clear backlinks from the pages that are not task details
			BackLinkManagement.Clear(this, "blABDetailsPage");
			

			// Set  current backlink to my back link			
			BackLinkManagement.setBackLinkUrl(this, "blCalTaskDetails");
			
			//Get string resource manager
			this.m_StrMgr = (RenvaZa.StrResourceMgr)Session["StringResourceManager"];

			//Get Strings for Interface
			this.interfaceModify =  m_StrMgr.GetString(-1, "MNU_TXT_MODIFY", true);
			this.interfaceDelete =  m_StrMgr.GetString(-1, "MNU_TXT_DELETE", true);
			this.interfaceStringTaskAction =  m_StrMgr.GetString(-1, "MNU_TXT_ACTIONS", true);
			// Default back target; the branches below override it according to how the page was
			// opened.
			this.stringBackUrl = BackLinkManagement.BackUrl;
			this.interfaceStringTaskWith =  m_StrMgr.GetString(-1, "FLD_CAL_TASK_WITH", true).Trim() + ": ";
			
			string strBackToCalendar;
			// Precedence is calendar flag first, then parentkey, then the calendar fallback. The
			// calendar cases both restore the last calendar search from session as the query
			// string.
			if (this.bOpenedFromCalendar)
			{
				this.stringBackUrl = appPath + "/Content/Calendar/TDefault.aspx";
				
				strBackToCalendar = (string)(Session[TDefault.CalendarSearchStr]);
				if((strBackToCalendar != null) && (strBackToCalendar.Length > 0)) {
					this.stringBackUrl += "?" + strBackToCalendar;
				}
				
				
			} else if (Request.QueryString["parentkey"] != null) {
				Encodable parentkey = new Encodable(this, "parentkey");
				// Kept URL-encoded because it is passed on as a query value in the modify, delete
				// and complete URLs.
				this.parentkeyOpend = Server.UrlEncode(parentkey.Value);
				this.stringBackUrl = this.strAppPath + UrlManagement.AbEntryApptsUrl(parentkey, false);

			}else
                {
                    this.stringBackUrl = appPath + "/Content/Calendar/TDefault.aspx";

                    strBackToCalendar = (string)(Session[TDefault.CalendarSearchStr]);
                    if ((strBackToCalendar != null) && (strBackToCalendar.Length > 0))
                    {
                        this.stringBackUrl += "?" + strBackToCalendar;
                    }
                }


			if ( (TaskDeleted) && this.bOpenedFromCalendar )
			{
				// Overrides every earlier back target.
				this.stringBackUrl = appPath + UrlManagement.CalendarPage();

			}


			bool isTaskCreatedFromOpp = false;
			
			if (Request.QueryString["createdFromOpp"] != null)
				isTaskCreatedFromOpp = Request.QueryString["createdFromOpp"].ToString().ToUpper().Equals("TRUE");

			// Applied after the deleted check, so a task opened from an opportunity with a
			// parentkey always returns to the address book entry's appointments.
			if (isTaskCreatedFromOpp && Request.QueryString["parentkey"] != null)
			{
				Encodable parentkey = new Encodable(this, "parentkey");
				this.parentkeyOpend = Server.UrlEncode(parentkey.Value);
				this.stringBackUrl = this.strAppPath + UrlManagement.AbEntryApptsUrl(parentkey, false);
			}
			
			
			// Must run first: GetCurrentTask inside DisplayDetailsTask reads through taskAccess.
			PrepareMaxData();			
			DisplayDetailsTask();

			//Get the various 'Action Urls' for the footer menu items
			this.strActionModifyUrl = getActionUrl("MODIFY");
			// Both calls read CurrentKey and parentkeyOpend, which are set by the steps above.
			this.strActionDeleteUrl = getActionUrl("DELETE");

			//if a parent key was opened then add it to the Mark Complete query string
			if (this.parentkeyOpend.Length > 0 )
			{
				// The next request sees complete=true and toggles the task's completion state in
				// DisplayDetailsTask.
				this.strCompleteUrl = this.strAppPath + UrlManagement.TaskDetailsUrl(currentKey, new Encodable(this,"parentKey", true, this.parentkeyOpend), isTaskCreatedFromOpp) + "&complete=true";
			}
			else
			{
				this.strCompleteUrl = this.strAppPath + UrlManagement.TaskDetailsUrl(currentKey) + "&complete=true";
			}

			if(bOpenedFromCalendar) 
			{
				this.strCompleteUrl += "&&openedFromCalendar=true";
			} 
			else if (isTaskCreatedFromOpp && Request.QueryString["parentkey"] != null)
			{
				Encodable parentkey = new Encodable(this, "parentkey");
				// The parent key is added only when the URL doesn't already contain "&parentkey=".
				// The check is case-sensitive, so it prevents a duplicate of that exact spelling.
				if (this.strCompleteUrl.IndexOf("&parentkey=") < 0) //not found so append parentKey
				{
                    this.strCompleteUrl += "&parentkey=" + Server.UrlEncode(parentkey.Value) ;
				}
				
			}

			// Computed only on the first load of a found task; on postbacks or a missing task
			// canModifyAll keeps its default of false.
			if ( !IsPostBack && CurrentTask != null )
			{
				//check if user has administrator rights
				Valraria.Data.User thisUser = Session["__cCalu"] as Valraria.Data.User;
				UserAccess userAccess = ValrariaSession.AbMaster.CreateUserAccess(SessionManagement.LoginString(this));

				// if the calendar user is the same, supply administrator rights to every object
				if ( thisUser != null && thisUser.UserId.Value == this.CurrentUser.UserId.Value )
				{
					// When the calendar being viewed belongs to the signed-in user, rights come
					// down to ownership: true only if the task owner key equals the user's key.
					this.canModifyAll = (CurrentTask.Owner.Value == CurrentUser.Key);
				}
				else
				{
					// For another user's calendar, the owner key is resolved to a user ID, and
					// MaxData decides whether this session may modify that user's tasks.
					string owner_userid = MaxData.GetUserIDByKey(this, userAccess, CurrentTask.Owner.Value);					
					this.canModifyAll = MaxData.CanModifySelectedUsersTask(Session, userAccess, owner_userid);
				}
			
			}

			// Discards whatever is stored under the task edit session key each time details are
			// shown.
			Session.Remove("__MAX_TASK_EDIT_SESSION__");

		}

		/// <summary>
		/// General Prepartion of Valraria Objects for read access
		/// </summary>
		private void PrepareMaxData()
		{
			// Every access object is created from the same login string, so all reads on the page
			// share one user's rights.
			LoginString = SessionManagement.LoginString(this);
			abMaster = ValrariaSession.AbMaster;
			abAccess = abMaster.CreateAbEntryAccess(LoginString);
			leadAccess = abMaster.CreateLeadAccess(LoginString);
			caseAccess = abMaster.CreateCSCaseAccess(LoginString);
			oppAccess = abMaster.CreateOpportunityAccess(LoginString);
			taskAccess = abMaster.CreateTaskAccess(LoginString);
			optAccess = abMaster.CreateOptionAccess(LoginString);


		}

		
		/// <summary>
		/// Get the action url from the specified action i.e. MODIFY, AddTASK, DELETE
		/// </summary>
		/// <param name="CurrentAction">Specified Action</param>
		/// <returns>The action url</returns>
		private string getActionUrl(string CurrentAction)
		{
			// Variables
			string parent =        (CurrentTask != null) ? CurrentTask.ParentKey.Value : "";
			// Only the MODIFY, AddTASK and DELETE actions are handled; any other value returns an
			// empty string.
			string strActionUrl =  "";
			
			switch (CurrentAction)
			{
				case("MODIFY"): 
				
					//Clear Page's backlinks
					BackLinkManagement.Clear(this, "blCalTaskEditDetails");																		
					// The modify URL carries the encoded parent key, which is empty when none was
					// opened.
					strActionUrl =  this.strAppPath + UrlManagement.EditTaskUrl(this.CurrentKey, parentkeyOpend);
					break;
				

				case("AddTASK"): 
				
					//Clear Page's backlinks
					BackLinkManagement.Clear(this, "blCalTaskEditDetails");

					strActionUrl =  this.strAppPath + UrlManagement.EditTaskUrl();
					break;

				case("DELETE"): 
				
					//Clear Page's backlinks
					BackLinkManagement.Clear(this, "blCalTaskDeletePage");

					// The parent key is passed on only when one was opened, so deleting can return
					// to that entry. Otherwise null is passed and only the calendar flag steers
					// the return.
					if (this.parentkeyOpend.Length > 0 )
					{
						Encodable parent_ = new Encodable(this, "parentKey", true, this.parentkeyOpend);
						strActionUrl =  this.strAppPath + UrlManagement.ActivityDeleteUrl(CurrentKey, parent_, bOpenedFromCalendar);
					}
					else
					{
						strActionUrl =  this.strAppPath + UrlManagement.ActivityDeleteUrl(CurrentKey, null, bOpenedFromCalendar);
					}
					break;
			}

			return strActionUrl;

		}


		private void DisplayDetailsTask()
		{
			// No matching task leaves every display field empty and skips the completion toggle.
			if (!GetCurrentTask())
				return;

			if (Request.QueryString["complete"] != null && Request.QueryString["complete"].ToLower() == "true")
			{
				// The toggle is saved before the redirect, so the redirected request shows the new
				// state.
				performComplete();
				// The pattern contains no regex special characters, so it removes the literal text
				// in any letter case. For example, "...?key=X&complete=true" becomes "...?key=X".
				string plainUrl = Regex.Replace(Request.RawUrl, "&complete=true", "", RegexOptions.IgnoreCase);
				// Redirects only when something was removed, and the new URL has no complete flag,
				// so reloading does not toggle again. With endResponse true, the rest of the page
				// does not run.
				if (plainUrl != Request.RawUrl)
					Response.Redirect(plainUrl, true);
			}

			this.strTitle = m_StrMgr.GetString(-1, "GEN_TXT_VIEW_TASK", true);

			DisplayFields();

		}

		/// <summary>
		/// retrieves the task for the current key passed in, returns false if it's null 
		/// </summary>
		/// <returns></returns>
		private bool GetCurrentTask()
		{
			// Always sets CurrentKey from the query, even when no task is found, so later URL
			// builders still have a key.
			CurrentKey = new Encodable(this, "key");
			TaskList tasks = taskAccess.ReadList(Search.KEY(CurrentKey.Value));
			
			if (tasks.Count > 0)
			{
				// Only the first match is used if the search returns several.
				CurrentTask = tasks[0];
				return true;
			}
			else
			{
				return false;				
			}
		}

		/// <summary>
		/// builds and assigns a string for each task detail to be displayed on the page
		/// </summary>
		private void DisplayFields()
		{
			// DateTime.Parse uses the current culture. The format gives abbreviated weekday,
			// abbreviated month, day without padding, and four-digit year.
			DateTime taskDate = DateTime.Parse(this.CurrentTask.DateTime.Value);
			this.strTaskDate = taskDate.ToString("ddd, MMM d, yyyy");

			// Timeless tasks show no time; the others show the current culture's short time.
			if (!CurrentTask.Timeless.Value)
				this.strTaskTime = string.Format( "{0}", MaxData.ParseMxDateToTimeOnly(CurrentTask.DateTime).ToShortTimeString() );
			else
				this.strTaskTime = "";

			// Encoded first so the inserted "<br />" tags stay markup. Only "\r\n" pairs become
			// breaks.
			this.strActivity = Server.HtmlEncode(this.CurrentTask.Text.Value).Replace("\r\n", "<br />");

			// Rows are priority, creator, assigned-to and completion status, in that order.
			ArrayList taskDo = new ArrayList();
			taskDo.Add( m_StrMgr.GetString(-1, "GEN_CAL_PRIORITY", true) );
			taskDo.Add( CurrentTask.Priority.Value );
			taskList.Add( taskDo );
				
			UserAccess userAccess = abMaster.CreateUserAccess ( LoginString );
			taskDo = new ArrayList();
			taskDo.Add( m_StrMgr.GetString(-1, "FLD_NOTE_CREATOR", true) );
			taskDo.Add( MaxData.getUserDisplayNameByKey(this, userAccess, CurrentTask.Creator.Value ));			
			taskList.Add( taskDo );

			taskDo = new ArrayList();
			taskDo.Add( m_StrMgr.GetString(-1, "GEN_CSCASES_ASSIGNED_TO", true) );
			taskDo.Add( MaxData.GetOptionListDisplayValue(this, optAccess, CurrentTask.Owner));			
			taskList.Add( taskDo );

			taskDo = new ArrayList();
			taskDo.Add( m_StrMgr.GetString(-1, "FLD_CAL_COMP", true) );
			// Only a value of 1 counts as complete; any other value shows as incomplete.
			taskDo.Add( (CurrentTask.Completed.Value==1? m_StrMgr.GetString(-1, "GEN_TASK_COMP", true): m_StrMgr.GetString(-1, "GEN_TASK_INCOMP", true) ));			
			taskList.Add( taskDo );

			// The toggle label offers the opposite of the current state, matching performComplete.
			if (CurrentTask.Completed.Value == 1)
				this.interfaceComplete = m_StrMgr.GetString(-1, "GEN_TASK_MARK_INCOMPLETE", true);
			else
				this.interfaceComplete = m_StrMgr.GetString(-1, "GEN_TASK_MARK_COMPLETE", true);

			// The task or contact parent wins over the lead key. The lead is passed with an empty
			// contact key, so no contact fallback applies to it.
			if (0<CurrentTask.ParentKey.Value.Length || 0 < CurrentTask.ParentContactKey.Value.Length)
				strTaskWith = GetParentName(CurrentTask.ParentKey.Value, CurrentTask.ParentContactKey.Value);
			else if (0<CurrentTask.LeadKey.Value.Length)
				strTaskWith = GetParentName(CurrentTask.LeadKey.Value, "");
						
		}//end DisplayFields

		/// <summary>
		/// retrieves the name of the parent key for the given parentKey and a blank contactParentKey
		/// </summary>
		/// <param name="parentKey"></param>
		/// <returns></returns>
		private string GetParentName(string parentKey)
		{
			//default as task return
			return GetParentName(parentKey, null);
		}

		/// <summary>
		/// retrieves the name of the parent key for the given opportunity or case/issue view
		/// </summary>
		/// <param name="parentKey"></param>
		/// <param name="parentContactKey"></param>
		/// <returns></returns>
		private string GetParentName(string parentKey, string parentContactKey)
		{
			// Variables
			bool canReadParent = true;
			// Default type name for the not-found message; each case replaces it before its
			// lookups, so a failure names the type being resolved.
			string strParentType = m_StrMgr.GetString(-1, "GEN_HOTLIST_PARENT", true);
			string appPath = Redirection.MobileApplicationPath(Request);
			// Strips a trailing colon from resource labels before ": " or a value is appended, so
			// "Campaign:" becomes "Campaign: " and not "Campaign:: ".
			char[] totrimfrom = {':'};

			try {
				// This local shadows the strParent field. The method returns the local, while the
				// case and opportunity branches write their extra lines to the field through
				// this.strParent.
				string strParent		= "";
				string strParentName	= "";
				string strParentContact = "";

				// The numeric object type of the key chooses the branch. Unlisted types fall
				// through and return an empty string.
				int key_type = ObjectType.GetObjectType(parentKey);
				switch (key_type)
				{
					case (1): // Code for Address Book entry
						
						//Set the correct Parent type
						strParentType	= m_StrMgr.GetString(-1, "GEN_HOTLIST_ABOOK_ENTRY", true);
						AbEntry aParent = MaxData.getEntryByKey(abAccess, parentKey);
						
						// A lookup returning null shows the private-entry text and sets no link.
						if (aParent == null)
							strParent = m_StrMgr.GetString(-1, "GEN_HOTLIST_PRIVATE_ENTRY", true);
						else
						{
							strParent = Server.HtmlEncode(MaxData.getEntryNameWithFirstNameFirst(aParent, true));
							strTaskWithUrl = appPath + UrlManagement.AbDetailsPageUrl(Server.UrlEncode(aParent.Key)) + "&fromLink=" + Server.UrlEncode( this.CurrentKey.Value );
						}
						break;


					
					case(10): // Individual
					case(12): // Generic Contact
						
						//Set the correct Parent type
						strParentType		= m_StrMgr.GetString(-1, "GEN_HOTLIST_ABOOK_ENTRY", true);
						// Unlike case 1, there is no null check here; a missing entry throws and
						// ends in the not-found message.
						AbEntry ab			=  MaxData.getEntryByKey(abAccess, parentKey);
						strParent			= MaxData.getEntryNameWithFirstNameFirst(ab, true);
						
						//Add company to display if any
						if (ab is Individual)
						{
							// Individuals get their company appended, e.g. name "A" and company
							// "B" give "A - B"; the result is HTML-encoded on the next step.
							string strCompanyName = ((Individual)ab).CompanyName.Value;
							if (strCompanyName != null && strCompanyName.Length > 0)
								strParent = Server.HtmlDecode( string.Format("{0} - {1}", strParent, strCompanyName ));							
						
						}//end of Individual
							
						strParent			= Server.HtmlEncode(strParent);
						strTaskWithUrl		= appPath + UrlManagement.AbDetailsPageUrl(Server.UrlEncode(ab.Key)) + "&fromLink=" + Server.UrlEncode( this.CurrentKey.Value );
						break;
					
					case(11): //Contact
						
						//Set the correct Parent type
						strParentType		= m_StrMgr.GetString(-1, "GEN_HOTLIST_ABOOK_ENTRY", true);
						// Stays as the unidentified-contact text when the lookup returns null. The
						// cast throws if the entry isn't a Contact, which gives the not-found
						// message.
						strParent			= m_StrMgr.GetString(-1, "GEN_HOTLIST_UNIDENTIFIED_CONTACT", true);
						Contact contact		=  (Contact)MaxData.getEntryByKey(abAccess, parentKey);
						if (contact != null)
						{
							strParentName		= MaxData.getEntryNameWithFirstNameFirst(contact, true); // of contact
							strParentContact	 = MaxData.findParentNameOfContactWithFirstNameFirst(this.abAccess, contact);	// parent of contact

							// The display text is the contact name, a dash, and the contact's
							// parent name.
							strParent			= Server.HtmlEncode( string.Format("{0} - {1}", strParentName, strParentContact) );
							strTaskWithUrl		= appPath + UrlManagement.AbDetailsPageUrl(Server.UrlEncode(contact.Key)) + "&fromLink=" + Server.UrlEncode( this.CurrentKey.Value );

						}
						break;
					
					case (2): // Customer service case

						//Check for Read access
						if (!SessionManagement.CurrentUser(this).Rights.CustomerServiceRead.Value)
						{
							// Without case read rights the branch still resolves names and the
							// link, but the detail lines are replaced by the personal-appointment
							// text.
							canReadParent = false;
						}

						//Set the correct Parent type
						strParentType			= m_StrMgr.GetString(-1, "GEN_HOTLIST_CS_CASE", true);;
						CSCase cscase			= MaxData.getCSCaseByKey(caseAccess, parentKey);
						// Reads the case's company before the contact fallbacks; it is the final
						// fallback for both name and link.
						string s_company_name	= MaxData.getEntryName(MaxData.getEntryByKey(abAccess, cscase.ParentKey));
						
						//Use ContactKey first. If Unavailable try ParentContactKey
						if ( cscase.ContactKey.Value!=string.Empty )
						{
							// A failed contact lookup or Contact cast drops to the task's
							// parentContactKey, and if that fails too, to the company.
							try
							{
								string s_contact_name	= MaxData.getEntryNameWithFirstNameFirst(MaxData.getEntryByKey(abAccess, cscase.ContactKey.Value), true);
								strParentName = s_contact_name;
								strParentContact=MaxData.findParentNameOfContactWithFirstNameFirst(abAccess,(Contact)MaxData.getEntryByKey(abAccess, cscase.ContactKey.Value), true);
								strParentName+= " - ";
								strParentName += strParentContact;
								this.strTaskWithUrl = appPath + UrlManagement.AbDetailsPageUrl(Server.UrlEncode(cscase.ContactKey.Value)) + "&fromLink=" + Server.UrlEncode( this.CurrentKey.Value );

							}
							catch
							{
								String s_contact_name;
								try
								{
									s_contact_name	= MaxData.getEntryName(MaxData.getEntryByKey(abAccess, parentContactKey));
									strParentContact=MaxData.findParentNameOfContactWithFirstNameFirst(abAccess,(Contact)MaxData.getEntryByKey(abAccess, parentContactKey), true);
									strParentName = (s_contact_name + " - " + strParentContact);
									this.strTaskWithUrl = appPath + UrlManagement.AbDetailsPageUrl(Server.UrlEncode(parentContactKey)) + "&fromLink=" + Server.UrlEncode( this.CurrentKey.Value );
								}
								catch
								{
									strParentName = s_company_name;
									this.strTaskWithUrl = appPath + UrlManagement.AbDetailsPageUrl(Server.UrlEncode(cscase.ParentKey)) + "&fromLink=" + Server.UrlEncode( this.CurrentKey.Value );
								}
							}
						}
						else
						{
							strParentName = s_company_name;
							this.strTaskWithUrl = appPath + UrlManagement.AbDetailsPageUrl(Server.UrlEncode(cscase.ParentKey)) + "&fromLink=" + Server.UrlEncode( this.CurrentKey.Value );
						}
						
						// The local return value is only the resolved name; the case details below
						// go to the field.
						strParent = Server.HtmlEncode(strParentName);

						//Determine Parent Url
						Encodable encodedkey = null;
						// The parent link prefers the task's ParentKey and uses ParentContactKey
						// only when ParentKey is empty. No link is set when both are empty or read
						// rights are missing.
						if (CurrentTask.ParentKey.Value.Length > 0)
							encodedkey = new Encodable(this, "parentKey", true, CurrentTask.ParentKey.Value);
						else if (CurrentTask.ParentContactKey.Value.Length > 0)
							encodedkey = new Encodable(this, "parentKey", true, CurrentTask.ParentContactKey.Value);

						if (encodedkey != null)
						{
							if (canReadParent)
								this.strParentUrl = appPath + UrlManagement.ActivityParentUrl(encodedkey);
						}

						if ( canReadParent )
						{						
							//add case for display
							string strCaseSubject = cscase.Subject.Value;
							// The resource text is used as a format template filled with the case
							// number, then followed by the encoded company name.
							this.strParent += string.Format( m_StrMgr.GetString(-1, "GEN_CASE_NUMBER_FOR", true).Trim().TrimEnd(totrimfrom), cscase.CaseNumber.Value ).Trim() 
								+ " " + Server.HtmlEncode(s_company_name) + "<br>";
							this.strParent += m_StrMgr.GetString(-1, "GEN_TXT_CASE_SUBJECT", true).Trim() + " "
								+ Server.HtmlEncode(strCaseSubject) + "<br>";
						
							//add follow-up date for display
							string strFollowUpDate = "";
							if (0 < cscase.DeadlineDate.Value.Length)
							{
								try
								{
									// An unparsable deadline leaves the follow-up empty, but the
									// label is still appended.
									DateTime dFollowUp = DateTime.Parse(cscase.DeadlineDate.Value);
									strFollowUpDate = dFollowUp.ToShortDateString() + " " + dFollowUp.ToShortTimeString();
								}
								catch (Exception)
								{
									strFollowUpDate = "";
								}
							}
							this.strParent += m_StrMgr.GetString(-1, "GEN_TXT_CASE_FOLLOW_UP", true).Trim() + " " + strFollowUpDate;
						}
						else
						{
							this.strParent = m_StrMgr.GetString(-1, "GET_TXT_PERSONAL_APPT", true); //  Personal Appt.
						}
						break;
					
					case (3): // Opportunity

						//Check for Read access
						if (!SessionManagement.CurrentUser(this).Rights.OpportunityRead.Value)
						{
							// As with cases, missing opportunity read rights replace the detail
							// lines, here with the unavailable text.
							canReadParent = false;
						}

						//Set the correct Parent type
						strParentType = m_StrMgr.GetString(-1, "GEN_HOTLIST_OPPT", true);
						Opportunity o = MaxData.getOppEntryByKey(this.oppAccess, parentKey);
						// The company name is the default display and the final fallback for the
						// contact chain below.
						string s_company_name2 = MaxData.getEntryName(MaxData.getEntryByKey(this.abAccess, o.ParentKey));
						strParentName = s_company_name2;
						//Determine Parent Url
						Encodable encodedkey2 = null;
						if (CurrentTask.ParentKey.Value.Length > 0)
							encodedkey2 = new Encodable(this, "parentKey", true, CurrentTask.ParentKey.Value);
						else if (CurrentTask.ParentContactKey.Value.Length > 0)
							encodedkey2 = new Encodable(this, "parentKey", true, CurrentTask.ParentContactKey.Value);

						if (encodedkey2 != null)
						{
							if (canReadParent)
								this.strParentUrl = appPath + UrlManagement.ActivityParentUrl(encodedkey2);
						}

						//Use ContactKey first. If Unavailable try ParentContactKey
						if (o.ContactKey.Value!=string.Empty)
						{
							try
							{
								string s_contact_name	= MaxData.getEntryNameWithFirstNameFirst(MaxData.getEntryByKey(this.abAccess, o.ContactKey.Value), true);
								strParentName = s_contact_name;
								string contact_parent=MaxData.findParentNameOfContactWithFirstNameFirst(this.abAccess,(Contact)MaxData.getEntryByKey(this.abAccess, o.ContactKey.Value), true);
								strParentName += " - " + contact_parent;
								this.strTaskWithUrl = appPath + UrlManagement.AbDetailsPageUrl(Server.UrlEncode(o.ContactKey.Value)) + "&fromLink=" + Server.UrlEncode( this.CurrentKey.Value );
							}
							catch
							{
								try
								{
									String s_contact_name	= MaxData.getEntryName(MaxData.getEntryByKey(this.abAccess, parentContactKey));
								
									string contact_parent=MaxData.findParentNameOfContactWithFirstNameFirst(this.abAccess,(Contact)MaxData.getEntryByKey(this.abAccess, parentContactKey), true);
									strParentName = (s_contact_name + " - " + contact_parent);
									this.strTaskWithUrl = appPath + UrlManagement.AbDetailsPageUrl(Server.UrlEncode(parentContactKey)) + "&fromLink=" + Server.UrlEncode( this.CurrentKey.Value );

								}
								catch
								{
									strParentName = s_company_name2;
									this.strTaskWithUrl = appPath + UrlManagement.AbDetailsPageUrl(Server.UrlEncode(o.ParentKey)) + "&fromLink=" + Server.UrlEncode( this.CurrentKey.Value );
								}
							}
						}
						else
							this.strTaskWithUrl = appPath + UrlManagement.AbDetailsPageUrl(Server.UrlEncode(o.ParentKey)) + "&fromLink=" + Server.UrlEncode( this.CurrentKey.Value );

						strParent = Server.HtmlEncode(strParentName);

						if (canReadParent)
						{

							string strObjective = o.Objective.Value;
							// Adds the "for" line with the company, and the objective line only
							// when the objective is non-empty.
							this.strParent += m_StrMgr.GetString(-1, "GEN_TXT_OPP_FOR", true).Trim().TrimEnd(totrimfrom) + " " + Server.HtmlEncode(s_company_name2) + "<br>";
							if (strObjective != "")
								this.strParent += m_StrMgr.GetString(-1, "GEN_TXT_OPP_OBJECTIVE", true).Trim() + " " + Server.HtmlEncode(strObjective);
						}
						else
						{
							this.strParent = m_StrMgr.GetString(-1, "GET_TXT_OPPORTUNITY_UNAVAILABLE", true); //  Opportunity Unavailable 
						}
						break;
						
					case (4): // Campaign
						//Set the correct Parent type
						strParentType = m_StrMgr.GetString(-1, "GEN_TXT_CAMPAIGN", true);

						//Build parent name and url
						Valraria.Data.CampaignAccess ca = abMaster.CreateCampaignAccess(LoginString);
						// A campaign not found leaves the result empty; a start date that can't be
						// parsed throws and gives the not-found message.
						Valraria.Data.Campaign targetCampaign = MaxData.getCampaignEntryByKey(ca, parentKey);

						if (targetCampaign != null)
						{
							// Builds a two-line HTML label of campaign name and start date, in the
							// same date format as the task date.
							strParentName += m_StrMgr.GetString(-1, "GEN_TXT_CAMPAIGN", true).Trim().TrimEnd(totrimfrom) + ": ";
							strParentName += Server.HtmlEncode(targetCampaign.Name.Value);

							strParentName += "<br>" + m_StrMgr.GetString(-1, "FLD_OPP_START_DATE", true).Trim().TrimEnd(totrimfrom) + ": ";
							DateTime campaignStartDate = DateTime.Parse(targetCampaign.StartDate.Value);
							string strCampaignStartDate = campaignStartDate.ToString("ddd, MMM d, yyyy");
							strParentName += strCampaignStartDate;

							strParent  = strParentName;
							// Cleared because the campaign text carries its own label, so no "task
							// with" prefix is shown.
							this.interfaceStringTaskWith =  "";
						}

						break;

					case (19): // Lead
						//Set the correct Parent type
						strParentType = m_StrMgr.GetString(-1, "GEN_HOTLIST_LEAD", true);
						Valraria.Data.Lead targetLead =  MaxData.getLeadEntryByKey(leadAccess, parentKey);
						if (targetLead != null)
						{
							strParent = targetLead.FirstName.Value;
							// The space is added only when a first name exists. For example, first
							// "A", last "B" and company "C" give "A B - C", and an empty first
							// name gives "B - C".
							strParent += strParent.Length > 0 ? " " + targetLead.LastName.Value : targetLead.LastName.Value;
							strParent += targetLead.Company.Value.Length > 0 ? " - " + targetLead.Company.Value : "";
							strParent = Server.HtmlEncode(strParent);
						}
						else
						{
							// Shown when the lead lookup returns null.
							strParent = "[Access Denied]";
						}
						// Leads never get a link from this page.
						this.strTaskWithUrl = "";
						break;

				}//end Switch

				return strParent;

			} 
			catch 
			{
				// Any exception in the lookups ends here; the resource text is a format template
				// that receives the parent type name.
				return String.Format(m_StrMgr.GetString(-1, "GEN_HOTLIST_NOT_FOUND", true), strParentType); //Code for Item Not Found
			}
		}

		/// <summary>
		/// performs a 'complete' on the current task: sets the task as complete or incomplete and redisplays the page
		/// </summary>
		private void performComplete()
		{
			// Flips between 1 and 0; any value other than 1 becomes 1. Update then saves the
			// changed task.
			CurrentTask.Completed.Value = (this.CurrentTask.Completed.Value == 1)? 0: 1;
			taskAccess.Update(CurrentTask);
		}


		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so designer wiring exists before the Init
		/// event handlers run.
		/// </summary>
		protected override void OnInit(EventArgs e)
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
	}
}
