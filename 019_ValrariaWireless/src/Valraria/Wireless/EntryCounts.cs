using System;

namespace Valraria.Wireless
{
	/// <summary>How many activities, notes, documents and filled-in user-defined fields an entry has (shown beside the
	/// details pages' links).</summary>
	public class EntryCounts
	{
		public int AppointmentCount { get; set; }
		public int TaskCount { get; set; }
		public int NoteCount { get; set; }
		public int DocumentCount { get; set; }
		public int UDFNonEmptyCount { get; set; }
	}
}

namespace Valraria.Wireless.Content.ABook
{
	/// <summary>The address book's search results page; here, the icons it shows for each kind of entry, which the
	/// other pages use too (paths from Content/ABook).</summary>
	public class TSearchResults : MaxWirelessPage
	{
		/// <summary>The icon of an entry type: Company, Individual or Contact, with "_Lead" for a lead.</summary>
		public static string entryImageUrl(string entryType)
		{
			return "Images/ico_" + entryType + ".png";
		}

		/// <summary>The small (pin) icon of an entry type.</summary>
		public static string entryPinImageUrl(string entryType)
		{
			return "Images/ico_pin_" + entryType + ".png";
		}
	}
}
