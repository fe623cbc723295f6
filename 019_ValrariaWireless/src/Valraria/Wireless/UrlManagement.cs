/*
 * Builds the query-string URLs of the mobile pages from fixed page paths and name/value pairs, all
 * through one private builder, Url. Each public method names its page and its parameters in order;
 * the builder skips null values, writes bools as True or False, lets an Encodable write its own
 * pair, and appends anything else unencoded. The paths start with "/", so Redirection.MobileUrl
 * puts the application path in front of them; the map link is absolute and passes through
 * unchanged. NoRights is the one method that redirects instead of returning a URL.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;

namespace Valraria.Wireless
{
	/// <summary>
	/// The URLs of the mobile pages, from the site's root ("/Content/..."): callers put the application path in front
	/// (Redirection.MobileRedirect does it for them). Keys given as an Encodable are written under the Encodable's
	/// own parameter name; plain strings under the page's parameter name, as they are.
	/// </summary>
	public static class UrlManagement
	{
		/// <summary>
		/// Reads parameters as name, value pairs: element 0 is a name, element 1 its value, and so
		/// on. The loop runs while i + 1 &lt; Length, so a trailing name with no value is dropped.
		/// A null value drops its name as well, so Url("/p.aspx", "key", null, "mode", "contact")
		/// gives "/p.aspx?mode=contact", and with every value null the page path comes back bare.
		/// </summary>
		private static string Url(string page, params object[] parameters)
		{
			StringBuilder url = new StringBuilder(page);
			// Stays '?' until the first pair is written and becomes '&' after it, so pairs skipped
			// for null never leave a '?' or '&' behind.
			char separator = '?';
			for (int i = 0; i + 1 < parameters.Length; i += 2)
			{
				// Each even slot must hold a string name; anything else fails this cast with
				// InvalidCastException.
				string name = (string)parameters[i];
				object value = parameters[i + 1];
				if (value == null)
					continue;
				url.Append(separator);
				separator = '&';
				// An Encodable writes its whole name=value text through KeyValueAs, given the name
				// passed here. A bool is written as True or False. Any other value goes in through
				// its ToString with no URL encoding, which is why the methods below encode free
				// text, such as an email address or a message, before passing it.
				Encodable e = value as Encodable;
				if (e != null)
					url.Append(e.KeyValueAs(name));
				else if (value is bool)
					url.Append(name).Append('=').Append((bool)value ? "True" : "False");
				else
					url.Append(name).Append('=').Append(value);
			}
			return url.ToString();
		}

		// Address book
		public static string AbEntryDefaultUrl() { return "/Content/ABook/TDefault.aspx"; }
		/// <summary>
		/// The key is written by Url; a null key leaves no query string, so AbDetailsPageUrl(null)
		/// gives "/Content/ABook/TDetails.aspx".
		/// </summary>
		public static string AbDetailsPageUrl(Encodable key) { return Url("/Content/ABook/TDetails.aspx", "key", key); }
		public static string AbEntryModifyUrl(Encodable key) { return Url("/Content/ABook/TModifyDetailsCompany.aspx", "key", key); }
		/// <summary>
		/// Opens the individual form in contact mode under its parent; a null parentKey still
		/// leaves "?mode=contact".
		/// </summary>
		public static string AbEntryAddContactUrl(Encodable parentKey) { return Url("/Content/ABook/TModifyDetailsIndividual.aspx", "parentkey", parentKey, "mode", "contact"); }
		public static string AbEntryDeleteUrl(Encodable key) { return Url("/Content/ABook/TSearchResultAction.aspx", "key", key, "action", "delete"); }
		/// <summary>
		/// The two overloads differ for false: this one leaves fromParent out of the URL
		/// altogether, while the next writes fromParent=False.
		/// </summary>
		public static string AbEntryApptsUrl(Encodable key) { return Url("/Content/Calendar/TSearchResults.aspx", "parentkey", key, "type", "appt"); }
		public static string AbEntryApptsUrl(Encodable key, bool fromParent) { return Url("/Content/Calendar/TSearchResults.aspx", "parentkey", key, "type", "appt", "fromParent", fromParent); }
		public static string AbEntryTasksUrl(Encodable key, bool fromParent) { return Url("/Content/Calendar/TSearchResults.aspx", "parentkey", key, "type", "task", "fromParent", fromParent); }
		/// <summary>
		/// The email is URL-encoded here; a null email becomes "" and still writes an empty email=
		/// pair.
		/// </summary>
		public static string AbEntryWriteEmail(Encodable key, string email) { return Url("/Content/ABook/TWriteEmail.aspx", "key", key, "email", HttpUtility.UrlEncode(email ?? "")); }
		/// <summary>
		/// isTablet picks the table-layout page; both pages get the same key parameter.
		/// </summary>
		public static string AbSearchResultsUrl(Encodable key, bool isTablet) { return Url(isTablet ? "/Content/ABook/TSearchResultsTable.aspx" : "/Content/ABook/TSearchResults.aspx", "key", key); }
		/// <summary>
		/// contacts is passed as the string "true" in lower case, unlike bool values, which Url
		/// writes as True.
		/// </summary>
		public static string AbSearchContactsResultsUrl(Encodable key, bool isTablet) { return Url(isTablet ? "/Content/ABook/TSearchResultsTable.aspx" : "/Content/ABook/TSearchResults.aspx", "parentkey", key, "contacts", "true"); }
		/// <summary>
		/// entryKey and action are plain strings and go in as given, unencoded.
		/// </summary>
		public static string ModifyFavoriteListUrl(Encodable listKey, string entryKey, string action) { return Url("/Content/Common/TModifyFavoriteList.aspx", "key", listKey, "entrykey", entryKey, "action", action); }
		public static string UDFsListUrl(Encodable key) { return Url("/Content/UDFs/TDefault.aspx", "key", key); }
		/// <summary>
		/// udfkey, key and module are appended as given; in keyFieldEditUrl below, only value is
		/// URL-encoded.
		/// </summary>
		public static string EditUdfUrl(string udfKey, string entryKey, string module) { return Url("/Content/UDFs/TModify.aspx", "udfkey", udfKey, "key", entryKey, "module", module); }
		public static string keyFieldEditUrl(string entryKey, string typeId, string value) { return Url("/Content/Common/TModifyKeyField.aspx", "key", entryKey, "type", typeId, "value", HttpUtility.UrlEncode(value ?? "")); }
		/// <summary>
		/// An absolute http URL, not a site path: Redirection.MobileUrl returns a URL that does not
		/// start with "/" unchanged, so no application path is added to it.
		/// </summary>
		public static string DrawMapUrl(string address) { return "http://maps.google.com/maps?q=" + HttpUtility.UrlEncode(address ?? ""); }

		// Activities
		public static string CalendarPage() { return "/Content/Calendar/TDefault.aspx"; }
		public static string CalendarPage(string year, string month, string day)
		{
			// Returns the bare calendar page only when all three parts are null or empty.
			// Otherwise Url writes each non-null part, and an empty part still writes its name, so
			// year "" with month "3" gives "?y=&m=3".
			if (string.IsNullOrEmpty(year) && string.IsNullOrEmpty(month) && string.IsNullOrEmpty(day))
				return CalendarPage();
			return Url(CalendarPage(), "y", year, "m", month, "d", day);
		}
		public static string ActivityParentUrl(Encodable parentKey) { return Url("/Content/Common/TDetails.aspx", "key", parentKey); }
		public static string AppointmentDetailsUrl(Encodable key, bool openedFromCalendar) { return Url("/Content/Calendar/TDetailsAppt.aspx", "key", key, "openedFromCalendar", openedFromCalendar); }
		public static string AppointmentDetailsUrl(Encodable key, Encodable parentKey, bool openedFromCalendar) { return Url("/Content/Calendar/TDetailsAppt.aspx", "key", key, "parentkey", parentKey, "openedFromCalendar", openedFromCalendar); }
		/// <summary>
		/// The overloads add parentkey and createdFromOpp one at a time; each bool is always
		/// written as True or False, while a null parentKey is dropped.
		/// </summary>
		public static string AppointmentDetailsUrl(Encodable key, Encodable parentKey, bool openedFromCalendar, bool createdFromOpp) { return Url("/Content/Calendar/TDetailsAppt.aspx", "key", key, "parentkey", parentKey, "openedFromCalendar", openedFromCalendar, "createdFromOpp", createdFromOpp); }
		public static string TaskDetailsUrl(Encodable key) { return Url("/Content/Calendar/TDetailsTask.aspx", "key", key); }
		public static string TaskDetailsUrl(Encodable key, bool openedFromCalendar) { return Url("/Content/Calendar/TDetailsTask.aspx", "key", key, "openedFromCalendar", openedFromCalendar); }
		/// <summary>
		/// This overload takes no openedFromCalendar, so that parameter is absent from the URL
		/// rather than written as False.
		/// </summary>
		public static string TaskDetailsUrl(Encodable key, Encodable parentKey, bool createdFromOpp) { return Url("/Content/Calendar/TDetailsTask.aspx", "key", key, "parentkey", parentKey, "createdFromOpp", createdFromOpp); }
		public static string TaskDetailsUrl(Encodable key, Encodable parentKey, bool openedFromCalendar, bool createdFromOpp) { return Url("/Content/Calendar/TDetailsTask.aspx", "key", key, "parentkey", parentKey, "openedFromCalendar", openedFromCalendar, "createdFromOpp", createdFromOpp); }
		public static string EditAppointmentUrl() { return "/Content/Calendar/TEditAppointment.aspx"; }
		/// <summary>
		/// The overloads below build on the bare path that EditAppointmentUrl() returns with no
		/// query string.
		/// </summary>
		public static string EditAppointmentUrl(bool fromCalendar) { return Url(EditAppointmentUrl(), "fromCalendar", fromCalendar); }
		public static string EditAppointmentUrl(Encodable key) { return Url(EditAppointmentUrl(), "key", key); }
		public static string EditAppointmentUrl(Encodable key, bool fromCalendar) { return Url(EditAppointmentUrl(), "key", key, "fromCalendar", fromCalendar); }
		/// <summary>
		/// The appointment's key goes in under the name apptKey rather than key.
		/// </summary>
		public static string EditAppointmentResponseUrl(Encodable apptKey, bool fromCalendar) { return Url("/Content/Calendar/EditAppResponse.aspx", "apptKey", apptKey, "fromCalendar", fromCalendar); }
		public static string EditTaskUrl() { return "/Content/Calendar/TEditTask.aspx"; }
		/// <summary>
		/// parentKey is a plain string here, appended unencoded, unlike the Encodable parent keys
		/// elsewhere.
		/// </summary>
		public static string EditTaskUrl(Encodable key, string parentKey) { return Url(EditTaskUrl(), "key", key, "parentkey", parentKey); }
		public static string ActivityDeleteUrl(Encodable key, Encodable parentKey, bool openedFromCalendar) { return Url("/Content/Calendar/TDelete.aspx", "key", key, "parentkey", parentKey, "openedFromCalendar", openedFromCalendar); }
		public static string EditCategoriesUrl(string udfKey, string key, bool fromList) { return Url("/Content/Calendar/TModifyCategories.aspx", "udfkey", udfKey, "key", key, "fromList", fromList); }
		public static string EditProductsUrl(string udfKey, string key, bool fromList) { return Url("/Content/Common/TModifyProducts.aspx", "udfkey", udfKey, "key", key, "fromList", fromList); }
		public static string EditOppCategoriesUrl(string udfKey, string key, bool fromList) { return Url("/Content/Opportunities/TModifyCategories.aspx", "udfkey", udfKey, "key", key, "fromList", fromList); }

		// Customer service cases
		public static string CSCaseDefaultUrl() { return "/Content/CSCases/TDefault.aspx"; }
		public static string CSCaseDetailsUrl(Encodable key) { return Url("/Content/CSCases/TDetails.aspx", "key", key); }
		public static string CSCaseAddUrl(Encodable parentKey) { return Url("/Content/CSCases/TModify.aspx", "parentkey", parentKey); }
		public static string CSCaseAddUrl(Encodable parentKey, Encodable contactKey) { return Url("/Content/CSCases/TModify.aspx", "parentkey", parentKey, "contactkey", contactKey); }
		/// <summary>
		/// Only the exact, case-sensitive action "assign" opens the assign page; any other action,
		/// null included, opens the modify page for the key.
		/// </summary>
		public static string CSCaseActionsUrl(Encodable key, string action) { return action == "assign" ? Url("/Content/CSCases/AssignCase.aspx", "key", key) : Url("/Content/CSCases/TModify.aspx", "key", key); }
		/// <summary>
		/// parentkey lists the cases under an entry, while CSCaseSearchResultUrl passes key;
		/// isTablet again picks the table layout.
		/// </summary>
		public static string CSCaseListAllUrl(Encodable parentKey, bool isTablet) { return Url(isTablet ? "/Content/CSCases/TSearchResultsTable.aspx" : "/Content/CSCases/TSearchResults.aspx", "parentkey", parentKey); }
		public static string CSCaseSearchResultUrl(Encodable key, bool isTablet) { return Url(isTablet ? "/Content/CSCases/TSearchResultsTable.aspx" : "/Content/CSCases/TSearchResults.aspx", "key", key); }

		// Opportunities
		public static string OpportunityDefaultUrl() { return "/Content/Opportunities/TDefault.aspx"; }
		public static string OppDetailsUrl(Encodable key) { return Url("/Content/Opportunities/TDetails.aspx", "key", key); }
		public static string OppAddUrl(Encodable parentKey) { return Url("/Content/Opportunities/TModify.aspx", "parentkey", parentKey); }
		public static string OppAddUrl(Encodable parentKey, Encodable contactKey) { return Url("/Content/Opportunities/TModify.aspx", "parentkey", parentKey, "contactkey", contactKey); }
		public static string OppModifyUrl(Encodable key) { return Url("/Content/Opportunities/TModify.aspx", "key", key); }
		public static string OppDeleteUrl(Encodable key) { return Url("/Content/Opportunities/TDelete.aspx", "key", key); }
		public static string OppEditStatusUrl(Encodable key) { return Url("/Content/Opportunities/TEditStatus.aspx", "key", key); }
		public static string OppEditSalesTeamUrl(Encodable key) { return Url("/Content/Opportunities/TModifySalesTeam.aspx", "key", key); }
		/// <summary>
		/// OppEditContactUrl and OppEditEntryUrl build the same entry-picker URL from the same
		/// arguments.
		/// </summary>
		public static string OppEditContactUrl(Encodable key, string mode) { return Url("/Content/ABook/TEntryPicker.aspx", "key", key, "mode", mode); }
		public static string OppEditEntryUrl(Encodable key, string mode) { return Url("/Content/ABook/TEntryPicker.aspx", "key", key, "mode", mode); }
		public static string OppRemoveEntryUrl(Encodable key, string mode) { return Url("/Content/Opportunities/TEntryRemover.aspx", "key", key, "mode", mode); }
		public static string OppViewAbEntryUrl(Encodable key) { return Url("/Content/ABook/TDetails.aspx", "key", key); }
		public static string OpportunityListAllUrl(Encodable parentKey, bool isTablet) { return Url(isTablet ? "/Content/Opportunities/TSearchResultsTable.aspx" : "/Content/Opportunities/TSearchResults.aspx", "parentkey", parentKey); }
		public static string OpportunitySearchResultUrl(Encodable key, bool isTablet) { return Url(isTablet ? "/Content/Opportunities/TSearchResultsTable.aspx" : "/Content/Opportunities/TSearchResults.aspx", "key", key); }

		// Notes, documents and the company library
		public static string NoteAddUrl(Encodable parentKey, bool fromParent) { return Url("/Content/Notes/TModify.aspx", "parentkey", parentKey, "fromParent", fromParent); }
		/// <summary>
		/// key comes before parentkey in the query; either is dropped when null.
		/// </summary>
		public static string NoteListAllUrl(Encodable key, Encodable parentKey) { return Url("/Content/Notes/TSearchResults.aspx", "key", key, "parentkey", parentKey); }
		public static string DocListAllUrl(Encodable key, Encodable parentKey) { return Url("/Content/Documents/TSearchResults.aspx", "key", key, "parentkey", parentKey); }
		public static string DocDetailsUrl(Encodable key, Encodable parentKey) { return Url("/Content/Documents/TDetails.aspx", "key", key, "parentkey", parentKey); }
		public static string DocDeleteUrl(Encodable key, Encodable parentKey) { return Url("/Content/Documents/TDelete.aspx", "key", key, "parentkey", parentKey); }
		public static string DocWriteEmail(Encodable docKey, Encodable parentKey) { return Url("/Content/ABook/TWriteEmail.aspx", "dockey", docKey, "parentkey", parentKey); }
		public static string CLibraryListUrl() { return "/Content/CompanyLibrary/TDefault.aspx"; }
		/// <summary>
		/// A null folderKey gives the bare library page, the same as the overload above.
		/// </summary>
		public static string CLibraryListUrl(Encodable folderKey) { return Url(CLibraryListUrl(), "key", folderKey); }
		public static string CLibraryListAllUrl(Encodable folderKey) { return Url("/Content/CompanyLibrary/TSearchResults.aspx", "key", folderKey); }
		public static string CLibraryWriteEmail(Encodable folderKey) { return Url("/Content/ABook/TWriteEmail.aspx", "folderkey", folderKey); }
		public static string CLibraryPickRecipientUrl(Encodable key, string mode, string field) { return Url("/Content/ABook/TEntryPicker.aspx", "key", key, "mode", mode, "field", field); }
		/// <summary>
		/// Adds parentkey between key and mode; mode and field are plain strings, appended
		/// unencoded.
		/// </summary>
		public static string CLibraryPickRecipientUrl(Encodable key, Encodable parentKey, string mode, string field) { return Url("/Content/ABook/TEntryPicker.aspx", "key", key, "parentkey", parentKey, "mode", mode, "field", field); }

		/// <summary>Sends the browser to the no-rights page with <paramref name="message"/>.</summary>
		public static void NoRights(Page page, string message)
		{
			// The message is URL-encoded before Url appends it. MobileRedirect then puts the
			// application path in front of this "/"-rooted URL and calls Response.Redirect with
			// endResponse true, so the current page's processing stops here.
			Redirection.MobileRedirect(page, Url("/Content/Common/NoRights.aspx", "txt", HttpUtility.UrlEncode(message ?? "")));
		}
	}
}
