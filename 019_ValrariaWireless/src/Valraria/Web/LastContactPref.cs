using System;
using Valraria.Data;
using Valraria.Wireless;

namespace Valraria.Web
{
	/// <summary>
	/// The address book's preference for when an entry's last contact date is updated, as the administration site's
	/// preferences keep it: the setting AB_LAST_CONTACT_DATE_UPDATE (no application or task code), a list of codes
	/// (AC completed appointment, EM e-mail sent, PA the parent entry too, ...); "AC,EM,PH,EO" when none is saved.
	/// </summary>
	[Serializable]
	public class LastContactPref
	{
		public const string KeyCode = "AB_LAST_CONTACT_DATE_UPDATE";
		public const string DefaultSetting = "AC,EM,PH,EO";

		public LastContactPref()
		{
			Apply(DefaultSetting);
		}

		public bool AppointmentCompleted { get; private set; }
		public bool EmailSent { get; private set; }
		/// <summary>Whether a contact's company or individual gets the date as well.</summary>
		public bool ParentUpdate { get; private set; }

		public void Read(ConfigSettingAccess access)
		{
			ConfigSettingList settings = access.ReadList(Search.AND(Search.EQ("KeyCode", KeyCode), Search.EQ("ApplicationCode", ""), Search.EQ("TaskCode", "")));
			Apply(settings.Count > 0 ? settings[0].StringValue.Value : DefaultSetting);
		}

		internal void Apply(string setting)
		{
			setting = setting ?? "";
			AppointmentCompleted = setting.Contains("AC");
			EmailSent = setting.Contains("EM");
			ParentUpdate = setting.Contains("PA");
		}
	}
}

namespace Valraria.Web
{
	/// <summary>The owners a record's owner key names (Valraria.Data.ObjectType.GetObjectType).</summary>
	public static class ValrariaSessionManager
	{
		public enum ObjectType
		{
			User = Valraria.Data.ObjectType.User,
			Group = Valraria.Data.ObjectType.Group
		}
	}
}
