/*
 * Holds the string codes that details pages attach to their action menu entries, plus display
 * strings for an empty choice, a separator row and an indent. The document, note and opportunity
 * assistants pass these constants as the value of each ActionItem they build. Any code that
 * matches a chosen value against them must therefore use exactly these strings, and changing a
 * value changes what those comparisons match.
 */
using System;

namespace Valraria.Wireless.DetailsOutput
{
	public class ActionItemValue
	{
		public const string None = "-none-";
		public const string Separator = "------------------";

		/// <summary>
		/// Six non-breaking spaces (U+00A0). Unlike ordinary spaces, a browser does not collapse
		/// them, so the indent stays visible on screen.
		/// </summary>
		public const string Indent = "\xA0\xA0\xA0\xA0\xA0\xA0";

		#region Actions applicable to most entry details pages

		/// <summary>
		/// Values are case-sensitive and follow no single pattern: some end in an upper-case word
		/// (ViewABENTRY), others are mixed case (ViewDaily). Copy them exactly rather than
		/// rebuilding them from the member names.
		/// </summary>
		public const string ViewAbEntry = "ViewABENTRY";
		public const string ViewAppointments = "ViewAPPTS";
		public const string ViewNotes = "ViewNOTES";
		public const string ViewDocuments = "ViewDOCUMENTS";
		public const string ViewCSCases = "ViewCSCASES"; // Customer Service Cases
		public const string ViewOpportunities = "ViewOPPTS";
		public const string ViewTasks = "ViewTASKS";
		public const string ViewUDFs = "ViewUDFS"; // User Defined Fields

		public const string ViewDaily = "ViewDaily";
		public const string ViewWeekly = "ViewWeekly";
		public const string ViewAll = "ViewAll";
		public const string ViewCustom = "ViewCustom";

		public const string EditContact = "EditContact";
		public const string EditProducts = "EditProducts";
		public const string EditCategories = "EditCategories";
		public const string EditSalesTeam = "EditSalesTeam";
		public const string EditCompetitors = "EditCompetitors";
		public const string EditPartners = "EditPartners";
		public const string EditStatus = "EditStatus";
		public const string EditMaxExchDistr = "EditMaxExchDistr";

		public const string AddCSCase = "AddCSCASE"; //Customer Service Case
		public const string AddAppointment = "AddAPPT";
		public const string AddNote = "AddNOTE";
		public const string AddOpportunity = "AddOPPTY";
		public const string AddTask = "AddTASK";
		public const string AddContact = "AddCONTACT";

		/// <summary>
		/// Modify and Delete carry no entity name, so the same two codes serve the note, document
		/// and opportunity menus alike.
		/// </summary>
		public const string Modify = "MODIFY";
		public const string Delete = "DELETE";

		public const string AssignCase = "AssignCase"; //Customer Service Case
		public const string EscalateCase = "EscalateCase"; //Customer Service Case
		public const string ResolveCase = "ResolveCase"; //Customer Service Case

		public const string AddToFavoriteList = "AddToFavoriteList";
		public const string RemoveFromFavoriteList = "RemoveFromFavoriteList";

		public const string ShowAllUnfinishedTasks = "ShowAllUnfinishedTasks";
		public const string HideAllUnfinishedTasks = "HideAllUnfinishedTasks";

		public const string NoteType = "NoteType";
		public const string DocCategory = "DocCategory";
		public const string UDF = "UDF";
		public const string DocType = "DocType";
		public const string DocSize = "DocSize";
		public const string DocAge = "DocAge";
		
		public const string DrawMap = "DrawMap";

		public const string SearchFileName = "SearchFileName";
		public const string SearchAuthor = "SearchAuthor";
		public const string SearchCreationDate = "SearchCreationDate";
		public const string SearchLastModifiedDate = "SearchLastModifiedDate";

		#endregion

		#region Actions applicable to Address Book search output page

		public const string WriteEmail = "WriteEmail";
		
		#endregion

		#region Action applicable to print documents

		/// <summary>
		/// EmailDocument is the value the document assistant adds for every document whose type
		/// value is not 3.
		/// </summary>
		public const string EmailDocument = "EmailDocument";
		public const string EmailDocuments = "EmailDocuments";
		#endregion
	}
}
