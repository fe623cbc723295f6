using System;
using System.Web;
using System.Web.SessionState;
using RenvaZa;
using Valraria.Data;
using Valraria.Web;

namespace Valraria.Wireless
{
	/// <summary>
	/// The signed-in session's data access for code that has no page at hand (page methods, the MVC dialog): the
	/// session's user, string manager and the access objects of its address book, made on first use.
	/// </summary>
	public class ValrariaDataAccess
	{
		private readonly HttpSessionState session;
		private readonly AddressBookMaster abMaster;
		private readonly string loginString;
		private OptionAccess optionAccess;
		private UdfAccess udfAccess;
		private DetailFieldAccess detailFieldAccess;
		private SearchCatalogAccess searchCatalogAccess;
		private UserAccess userAccess;

		/// <summary>Throws UnauthorizedAccessException when the session holds no signed-in user.</summary>
		public ValrariaDataAccess()
		{
			session = HttpContext.Current.Session;
			abMaster = ValrariaSession.AbMaster;
			loginString = session == null ? null : session[SessionManagement.SI_LOGINSTRING] as string;
			if (abMaster == null || loginString == null)
				throw new UnauthorizedAccessException("The session has no signed-in user.");
		}

		public HttpSessionState Session
		{
			get { return session; }
		}

		public User CurrentUser
		{
			get { return session[SessionManagement.SI_CURRENTUSER] as User; }
		}

		public StrResourceMgr StrResMgr
		{
			get { return session["StringResourceManager"] as StrResourceMgr; }
		}

		public OptionAccess OptionAccess
		{
			get { return optionAccess ?? (optionAccess = abMaster.CreateOptionAccess(loginString)); }
		}

		public UdfAccess UdfAccess
		{
			get { return udfAccess ?? (udfAccess = abMaster.CreateUdfAccess(loginString)); }
		}

		public DetailFieldAccess DetailFieldAccess
		{
			get { return detailFieldAccess ?? (detailFieldAccess = abMaster.CreateDetailFieldAccess(loginString)); }
		}

		public SearchCatalogAccess SearchCatalogAccess
		{
			get { return searchCatalogAccess ?? (searchCatalogAccess = abMaster.CreateSearchCatalogAccess(loginString)); }
		}

		public UserAccess UserAccess
		{
			get { return userAccess ?? (userAccess = abMaster.CreateUserAccess(loginString)); }
		}
	}
}
