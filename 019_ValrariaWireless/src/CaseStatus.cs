namespace Valraria.Wireless
{
	/// <summary>
	/// This is the Case Statuses for CS Cases
	/// </summary>
	public class CaseStatus
	{
		/// <summary>
		/// The posible start up page for the application
		/// </summary>
		public enum StartupKey
		{
			/// <summary>
			/// Ab search list on blank with no favorites
			/// </summary>
			ABEmptyList = 0,
			/// <summary>
			/// Show the search screen
			/// </summary>
			ABSearchScreen = 1,
			/// <summary>
			/// Show the last search
			/// </summary>
			ABSavedSearch = 2,
			/// <summary>
			/// Show the favorite list
			/// </summary>
			ABFavoriteList = 3,
			/// <summary>
			/// Opportunities post cases list 
			/// </summary>
			OppSearchScreen = 4,
			/// <summary>
			/// Opportunities open cases list
			/// </summary>
			OppSavedSearch = 5,
			/// <summary>
			/// Opportunities favorites list
			/// </summary>
			OppFavoriteList = 6,
			/// <summary>
			/// CS posdt cases list
			/// </summary>
			CsSearchScreen = 7,
			/// <summary>
			/// CS open cases list
			/// </summary>
			CsCases = 8,
			/// <summary>
			/// CS current cases list
			/// </summary>
			CsCurrentCases = 9,
			/// <summary>
			/// CS last search
			/// </summary>
			CsSavedSearch = 10,
			/// <summary>
			/// CS favorites list
			/// </summary>
			CsFavoriteList = 11
		}

		/// <summary>
		/// The possible cs cases action to be done
		/// </summary>
		public enum CaseValue
		{
			/// <summary>
			/// Resolve case
			/// </summary>
			ResolveCase = 57993,
			/// <summary>
			/// Escalate case
			/// </summary>
			EscalateCase = 57997,
			/// <summary>
			/// Assign case
			/// </summary>
			AssignCase = 57998
		}
	}
}
