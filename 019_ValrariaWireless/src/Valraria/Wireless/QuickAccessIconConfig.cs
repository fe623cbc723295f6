using System;
using System.Collections.Generic;
using Valraria.Data;
using Valraria.Web;

namespace Valraria.Wireless
{
	/// <summary>
	/// The quick-access icons of a user's home menu: saved searches and favourite lists the user pinned, kept as the
	/// user's configuration settings under "Mobile Quick Access Icon" (TaskCode the user id), one setting an icon:
	/// IntegerValue is the icon's group, StringValue "module|id|SavedSearch or FavoriteList|label".
	/// </summary>
	public class QuickAccessIconConfig
	{
		public const string KeyCode = "Mobile Quick Access Icon";

		public class QuickAccessIconInfo
		{
			public int IconGroupNumber;
			public string IconImage = "";
			public string IconLabel = "";
			/// <summary>ab, opp, cs or cam.</summary>
			public string IconModule = "";
			/// <summary>"id|SavedSearch" or "id|FavoriteList", as the home menu's quick-access search reads it.</summary>
			public string IconSearchKey = "";
		}

		private readonly ValrariaDataAccess mda;
		private readonly User user;

		public QuickAccessIconConfig(ValrariaDataAccess mda, User user)
		{
			this.mda = mda;
			this.user = user;
		}

		/// <summary>The user's icons, in the order of their groups; a setting not in the form above is skipped.</summary>
		public List<QuickAccessIconInfo> GetQAIconList()
		{
			ConfigSettingAccess access = ValrariaSession.AbMaster.CreateConfigSettingAccess((string)mda.Session[SessionManagement.SI_LOGINSTRING]);
			ConfigSettingList settings = access.ReadList(Search.AND(Search.EQ("KeyCode", KeyCode), Search.EQ("TaskCode", user.UserId.Value)));
			List<QuickAccessIconInfo> icons = new List<QuickAccessIconInfo>();
			foreach (ConfigSetting setting in settings)
			{
				string[] parts = (setting.StringValue.Value ?? "").Split(new[] { '|' }, 4);
				if (parts.Length < 4 || (parts[2] != "SavedSearch" && parts[2] != "FavoriteList"))
					continue;
				icons.Add(new QuickAccessIconInfo
				{
					IconGroupNumber = setting.IntegerValue.Value,
					IconModule = parts[0],
					IconSearchKey = parts[1] + "|" + parts[2],
					IconLabel = parts[3],
					IconImage = IconOf(parts[0])
				});
			}
			icons.Sort((a, b) => a.IconGroupNumber.CompareTo(b.IconGroupNumber));
			return icons;
		}

		private static string IconOf(string module)
		{
			switch (module)
			{
				case "opp": return "Content/ABook/Images/ico_Opp_72.png";
				case "cs": return "Content/ABook/Images/ico_Cscases_72.png";
				default: return "Content/ABook/Images/ico_AB_72.png";
			}
		}
	}
}
