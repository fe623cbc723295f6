using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using RenvaZa;
using Valraria.Data;

namespace Valraria.Wireless
{
	/// <summary>
	/// Checks an appointment being saved against the other appointments of its users and of its location: those that
	/// overlap its time are the conflicts, grouped by the user or location they involve.
	/// </summary>
	public class ConflictCheck
	{
		private AppointmentAccess apptAccess;
		private Appointment appointment;
		private readonly List<AppMember> users = new List<AppMember>();
		private string location = "";
		private readonly Dictionary<string, string> userNames = new Dictionary<string, string>();

		/// <summary>The conflicts of the last check, by user key or location (ConflictRecordGroup values); null before
		/// any check.</summary>
		public Hashtable ConflictGroups;

		/// <summary>Sets what the next checks look at: the appointment's users (and the calendar's user) and its
		/// location (a location key, or the typed location).</summary>
		public void PrepareCheckForAppointments(Page page, UserAccess userAccess, AppointmentAccess appointmentAccess, TaskAccess taskAccess,
			Appointment appt, AppMemberList members, string calendarUserKey, string locationList)
		{
			apptAccess = appointmentAccess;
			appointment = appt;
			location = locationList ?? "";
			users.Clear();
			userNames.Clear();
			if (members != null)
				foreach (AppMember member in members)
					if (!users.Exists(u => u.Key == member.Key))
						users.Add(member);
			if (!string.IsNullOrEmpty(calendarUserKey) && !users.Exists(u => u.Key == calendarUserKey))
			{
				User user = MaxData.UserByKey(userAccess, calendarUserKey);
				AppMember member = new AppMember();
				member.ResetKey(calendarUserKey);
				users.Insert(0, member);
				if (user != null)
					userNames[calendarUserKey] = user.DisplayName;
			}
		}

		/// <summary>Whether another appointment of the users or at the location overlaps [start, end); fills
		/// ConflictGroups.</summary>
		public bool IsThereAConflict(DateTime start, DateTime end)
		{
			ConflictGroups = new Hashtable();
			string from = MaxData.ParseDateTimeToMxDateTime(start.Date, true);
			string to = MaxData.ParseDateTimeToMxDateTime(end.Date.AddDays(1).AddMinutes(-1), true);
			string ownKey = appointment == null ? "" : appointment.Key;

			foreach (AppMember user in users)
			{
				string name;
				if (!userNames.TryGetValue(user.Key, out name))
					name = user.DisplayName;
				foreach (Appointment other in apptAccess.ReadListSpecial("", user.Key, "", from, to, true, 0))
					if (Overlaps(other, ownKey, start, end))
						Group(user.Key, name).Add(other);
			}

			if (location.Length > 0)
				foreach (Appointment other in apptAccess.ReadListSpecial("", "", "", from, to, true, 0))
					if (AtLocation(other) && Overlaps(other, ownKey, start, end))
						Group("location:" + location, location).Add(other);

			return ConflictGroups.Count > 0;
		}

		private ConflictRecordGroup Group(string key, string name)
		{
			ConflictRecordGroup group = (ConflictRecordGroup)ConflictGroups[key];
			if (group == null)
			{
				group = new ConflictRecordGroup(name);
				ConflictGroups[key] = group;
			}
			return group;
		}

		private static bool Overlaps(Appointment other, string ownKey, DateTime start, DateTime end)
		{
			if (ownKey.Length > 0 && other.Key == ownKey)
				return false;
			DateTime otherStart = MaxData.ParseMxDateToTimeOnly(other.DateTime);
			DateTime otherEnd = other.EndDateTime.IsNull ? otherStart : MaxData.ParseMxDateToTimeOnly(other.EndDateTime);
			return otherStart < end && otherEnd > start;
		}

		private bool AtLocation(Appointment other)
		{
			if (other.Locations == null)
				return false;
			for (int i = 0; i < other.Locations.Count; i++)
			{
				AppMember member = other.Locations[i] as AppMember;
				string value = member != null ? member.Key : Convert.ToString(other.Locations[i]);
				if (string.Equals(value, location, StringComparison.OrdinalIgnoreCase)
					|| (member != null && string.Equals(member.DisplayName, location, StringComparison.OrdinalIgnoreCase)))
					return true;
			}
			return false;
		}
	}

	/// <summary>The appointments that conflict for one user or one location.</summary>
	public class ConflictRecordGroup
	{
		private readonly List<Appointment> appointments = new List<Appointment>();

		public ConflictRecordGroup(string name)
		{
			Name = name ?? "";
		}

		public string Name { get; private set; }

		public void Add(Appointment appointment)
		{
			appointments.Add(appointment);
		}

		/// <summary>The conflict as the warning shows it: the name, then each appointment's time (and its subject when
		/// <paramref name="withSubjects"/>).</summary>
		public string GetCCMessage(bool withSubjects, StrResourceMgr strMgr)
		{
			List<string> items = new List<string>();
			foreach (Appointment appointment in appointments)
			{
				string item = Common.WriteTime(null, appointment.DateTime.Value);
				if (!appointment.EndDateTime.IsNull)
					item += " - " + Common.WriteTime(null, appointment.EndDateTime.Value);
				if (withSubjects && !string.IsNullOrEmpty(appointment.Text.Value))
					item += " " + System.Web.HttpUtility.HtmlEncode(appointment.Text.Value);
				items.Add(item);
			}
			return System.Web.HttpUtility.HtmlEncode(Name) + ": " + string.Join("; ", items.ToArray());
		}
	}
}
