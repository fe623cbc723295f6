using System;
using Valraria.Data;

namespace Valraria.Wireless
{
	/// <summary>The sort order a user saved for a column setup of a list (column and direction).</summary>
	public static class SortSettingHelper
	{
		/// <summary>The lists whose sort settings the mobile pages read (the module names the settings are kept
		/// under).</summary>
		public enum ModuleType
		{
			AddressBook,
			Opportunity,
			CustomerService
		}

		/// <summary>The sort setting of <paramref name="ownerKey"/> for the column setup; null when none is saved or
		/// when its column is not one of the setup's <paramref name="columnCount"/> columns.</summary>
		public static SortSettings ReadColSetupSortSetting(ConfigSettingAccess access, string ownerKey, ModuleType module,
			string columnSetupKey, int columnCount)
		{
			SortSettings setting = access.ReadColumnSetupSortSettings(ownerKey, SessionManagement.ApplicationName, module.ToString(), columnSetupKey);
			if (setting == null || setting.ColumnIndex < 0 || setting.ColumnIndex >= columnCount)
				return null;
			return setting;
		}
	}
}
