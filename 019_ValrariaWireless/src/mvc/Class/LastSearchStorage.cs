using System;
using System.Web;
using System.Web.SessionState;

namespace Valraria.Wireless
{
	/// <summary>
	/// Keeps the settings of the last saved search run for an owner type (match any or all, the status or entry type
	/// flags, how the result list is treated, the lead condition) in the session, where the next search of that owner
	/// type finds them.
	/// </summary>
	public class LastSearchStorage
	{
		private readonly HttpSessionState session;
		private readonly string ownerType;

		/// <param name="session">The session to keep them in; null for the current request's.</param>
		public LastSearchStorage(HttpSessionState session, string ownerType)
		{
			this.session = session ?? HttpContext.Current.Session;
			this.ownerType = ownerType;
		}

		/// <summary>The session key the settings of <paramref name="ownerType"/> are kept under.</summary>
		public static string SessionKey(string ownerType)
		{
			return "__LastSearchSettings_" + ownerType;
		}

		/// <param name="matchAny">1 when any condition may match, 0 when all must.</param>
		/// <param name="flags">The owner type's status (or entry type) flags, in the saved search's order.</param>
		/// <param name="modifyCurrentListOption">How the result is applied to the current list.</param>
		/// <param name="leadCondition">A LeadsOnlyConst value.</param>
		public void SaveSearchSettings(int matchAny, object[] flags, int modifyCurrentListOption, int leadCondition)
		{
			session[SessionKey(ownerType)] = new object[] { matchAny, flags, modifyCurrentListOption, leadCondition };
		}
	}
}
