using System;
using System.Web.SessionState;
using Valraria.Data;

namespace Valraria.Wireless
{
	/// <summary>
	/// The column setup a list page shows when the user has picked none for the mobile pages: the one the user set as
	/// default for that grid, else the one with the given name, among the setups of the grid's kind.
	/// </summary>
	public class ColumnSetupSelection
	{
		public enum Grid
		{
			AddressBook,
			CSCase,
			Opportunity
		}

		private readonly HttpSessionState session;
		private readonly AddressBookMaster abMaster;
		private readonly string loginString;
		private readonly User user;

		public ColumnSetupSelection(HttpSessionState session, AddressBookMaster abMaster, string loginString, User user)
		{
			this.session = session;
			this.abMaster = abMaster;
			this.loginString = loginString;
			this.user = user;
		}

		/// <summary>The key of the setup to show for <paramref name="grid"/>; "" when the grid has no such setup.</summary>
		public string Get(Grid grid, string defaultName)
		{
			string sessionKey = "__ColumnSetupSelection_" + grid;
			string cached = session == null ? null : session[sessionKey] as string;
			if (!string.IsNullOrEmpty(cached))
				return cached;

			ColumnSetupAccess access = abMaster.CreateColumnSetupAccess(loginString);
			ColumnSetupList setups;
			string userDefault = "";
			switch (grid)
			{
				case Grid.AddressBook:
					setups = access.ReadAbEntryColumnSetupList();
					if (user != null && user.DefaultColumnSetups != null)
						userDefault = user.DefaultColumnSetups.AddressBookGrid.Value;
					break;
				case Grid.CSCase:
					setups = access.ReadCSCaseColumnSetupList();
					if (user != null && user.DefaultColumnSetups != null)
						userDefault = user.DefaultColumnSetups.CustomerServiceGrid.Value;
					break;
				default:
					setups = access.ReadOpportunityColumnSetupList();
					if (user != null && user.DefaultColumnSetups != null)
						userDefault = user.DefaultColumnSetups.OpportunityGrid.Value;
					break;
			}

			string result = "";
			int id;
			if (!string.IsNullOrEmpty(userDefault) && int.TryParse(userDefault, out id))
				userDefault = ColumnSetup.ConvertToKey(id);
			foreach (ColumnSetup setup in setups)
				if (!string.IsNullOrEmpty(userDefault) && setup.Key == userDefault)
					result = setup.Key;
			if (result.Length == 0)
				foreach (ColumnSetup setup in setups)
					if (string.Equals(setup.Name.Value, defaultName, StringComparison.OrdinalIgnoreCase))
					{
						result = setup.Key;
						break;
					}

			if (session != null && result.Length > 0)
				session[sessionKey] = result;
			return result;
		}
	}
}
