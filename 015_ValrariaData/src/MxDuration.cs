using System;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
	// Summary:
	//     Valraria duration names.  For example, years, months, days.
	[Serializable]
	public class MxDurationNames
	{
		// Summary:
		//     Initializes a new instance of the MxDurationNames class.
		public MxDurationNames ()
		{
		}
		
		// Names of years, months, and days.
		public string sDay;
		public string sDays;
		public string sMonth;
		public string sMonths;
		public string sYear;
		public string sYears;
	}

	// Summary:
	//     Represents a Valraria duration object containing a number of days.
	[Serializable]
	public class MxDuration : MxField
	{
		#region Fields
		
		// today's date
		internal DateTime m_Today;
		
		// duration!  big deal!  it's just an integer thing!
		internal int m_iDays;
		/// <summary>
		/// Bit 0 shows years, bit 1 months, bit 2 days and bit 3 rounds by moving the start six
		/// months out.
		/// </summary>
		internal int m_lAttributes;	// flag that decides what to show
		
		#endregion
		
		#region Properties
		
		internal int ValueNoCheck { set { m_iDays = value; } }

		#endregion

		#region Helper Methods
		
		internal void SetValue (int newVal) {
			// make sure a change is allowed
			checkModifiable ();
			m_iDays = newVal;
		}

		#endregion
		
		#region Duration Attributes
		
		// Did the user specify to show years?.
		private bool ShowYears { get { return 0 != (m_lAttributes & 0x0001); } }
		
		// Did the user specify to show months?.
		private bool ShowMonths { get { return 0 != (m_lAttributes >> 1 & 0x0001); } }
		
		// Did the user specify to show days?.
		private bool ShowDays { get { return 0 != (m_lAttributes >> 2 & 0x0001); } }
		
		// Did the user specify to round years?.
		private bool RoundYears { get { return 0 != (m_lAttributes >> 3 & 0x0001); } }
		
		#endregion
		
		#region Constructor

		#region MxDuration (For Valraria Database Fields)

		// Summary:
		//     Initializes a new instance of the MxDuration class.
		//
		// Parameters:
		//   FieldName:
		//     The name of the field in a Valraria database entity.
		//
		//   ResourceId:
		//     The name of the field as defined by a Valraria resource dll.
		//
		//   Modifiable:
		//     This value is true if the field can be modified by client code otherwise it
		//     is false.
		public MxDuration (string FieldName, string ResourceId, [MarshalAs(UnmanagedType.U1)] bool Modifiable) : base()
		{
			bool bRetVal = false;

			try
			{
				m_sFieldName = FieldName;
				m_sFieldLabel = "";
				m_bModifiable = Modifiable;
				m_bMandatory = false;
				m_bOptionListExclusive = false;
				m_iOptionListId = 0;
				m_iOptionListVariable = 0;
				m_sResourceId = ResourceId;
				m_iDays = 0;
				m_lAttributes = 0;

				bRetVal = true;
			}
			finally { if (!bRetVal) Dispose(true); }
		}

		#endregion

		#endregion		
		
		#region IDisposable Implementation
		
		private void DoNothing ()
		{
		}
		
		// Summary:
		//     Releases all resources used by this instance.
		//
		// Parameters:
		//   disposing:
		//     This parameter determines the alternative action that the method takes depending
		//     on its value.
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose ([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try { DoNothing (); }
				finally { base.Dispose (true); }
			}
			else
				base.Dispose (false);
		}
		
		#endregion
		
		#region Overrides
		
		// Summary:
		//     Converts the current instance to a string.
		//
		// Returns:
		//     Returns the string representation of the number of days.
		public override string ToString () { return Convert.ToString (m_iDays); }

		// Summary:
		//     Converts the current instance to a more user friendly string.
		//
		// Parameters:
		//   pCulture:
		//     The culture to use when converting the current instance to a more user friendly
		//     string.
		//
		//   sCurrencyPrefix:
		//     The currency prefix to use when converting the current instance to a more
		//     user friendly string.  This parameter is not used for a duration object.
		//
		//   DurationNames:
		//     An object containing custom names for the duration unit. i.e. years, month,
		//     days.
		//
		// Returns:
		//     Returns a more user friendly string representation of this instance.
		public override string ToFriendlyString (CultureInfo pCulture, string sCurrencyPrefix, MxDurationNames DurationNames)
		{
			int iDays = m_iDays;
			int iYears = 0;
			int iMonths = 0;
			bool bInvert = false;
			// With neither years nor months shown, the value stays a plain day count and the
			// calendar arithmetic below is skipped.
			if ((0 == (m_lAttributes & 0x0001)) && (0 == (m_lAttributes >> 1 & 0x0001)))
			{
				// Default case for simple calculations of number of days.
				var determine = iDays;
				if (determine < 0)
				{
					// We store (-) negative due dates explicitly to display an
					// (-) overdue action.
					iDays = (int) -determine;
					bInvert = true;
				}
			}
			else
			{
				DateTime dt1 = m_Today;
				DateTime dt2 = m_Today;
				// A non-negative value counts back from today, giving the range (today minus days,
				// today); a negative value counts forward with the sign kept for display.
				if (iDays >= 0) {
					try {
						dt1 = m_Today.AddDays ((double) -iDays);
					// Rounding shifts the start back six months, e.g. 1 year 7 months becomes 2
					// years 1 month when years are counted.
					if (0 != (m_lAttributes >> 3 & 0x0001))
						dt1 = dt1.AddMonths (-6);
					}
					catch (Exception) { }
				}
				else {
					try {
						iDays = -iDays;
					bInvert = true;
					dt2 = m_Today.AddDays ((double) iDays);
					if (0 != (m_lAttributes & 8)) dt2 = dt2.AddMonths (6);
					}
					catch (Exception) { }
				}
				var lastMonth = false;
				if (dt2.Day >= dt1.Day)
					lastMonth = true;
				// Whole years count only when the end month is later, or the same month with an
				// end day no earlier than the start day.
				if ((dt2.Month > dt1.Month) || ((dt2.Month == dt1.Month) && lastMonth))
				{
					iYears = dt2.Year - dt1.Year;
					iMonths = dt2.Month - dt1.Month;
					iDays = dt2.Day - dt1.Day;
				}
				else
				{
					iYears = dt2.Year - dt1.Year - 1;
					iMonths = dt2.Month - dt1.Month + 12;
					iDays = dt2.Day - dt1.Day;
				}
				// When the end day is earlier than the start day, the last month is not complete,
				// so days are counted from the same day in the month before the end date.
				if (!lastMonth) {
					--iMonths;
				
					// The end date day can be after the previous day's start date day.
					// In this case calculations are not correct.
					try {
						DateTime temp = dt2.AddMonths (-1);
						int daysInMonth = DateTime.DaysInMonth (temp.Year, temp.Month);
						int daysInStartMonth = 0;
						// The start day is capped at that month's length, e.g. Jan 31 to Mar 2
						// counts from Feb 28 (or 29).
						if (dt1.Day <= daysInMonth)
							daysInStartMonth = dt1.Day;
						else
							daysInStartMonth = daysInMonth;
						DateTime dt3 = new DateTime (temp.Year, temp.Month, daysInStartMonth);
						temp = dt3;
						TimeSpan ts3 = dt2 - dt3;
						iDays = ts3.Days;
					}
					catch (Exception) { }
				}
			}
		
			// This is where the code is written.
			string sFriendlyString = "";
			if (bInvert)
				sFriendlyString = "(-) ";
		
			bool bWriteComma = false;		// write comma or not
			int loop = m_lAttributes;		// switcher on whether to display a unit
			if (0 != (loop & 0x0001))
			{
				// Years are written when non-zero, or when they are the only unit switched on, so
				// the output is never empty.
				if ((0 != iYears) || ((0 == (loop >> 1 & 0x0001)) && (0 == (loop >> 2 & 0x0001))))
				{
					sFriendlyString = sFriendlyString + iYears + " ";
					if (1 == iYears)
						sFriendlyString = sFriendlyString + DurationNames.sYear;
					else
						sFriendlyString = sFriendlyString + DurationNames.sYears;
					bWriteComma = true;
				}
			}
		
			if (0 != (loop >> 1 & 0x0001)) {
				// Months are written when non-zero, or when nothing has been written yet and days
				// are switched off.
				if ((0 != iMonths) || (!bWriteComma && (0 == (loop >> 2 & 0x0001)))) {
					if (bWriteComma)
						sFriendlyString = sFriendlyString + " ";
					if (1 == iMonths)
						sFriendlyString = sFriendlyString + iMonths + " " + DurationNames.sMonth;
					else
						sFriendlyString = sFriendlyString + iMonths + " " + DurationNames.sMonths;
					bWriteComma = true;
				}
			}
		
			if (0 != (loop >> 2 & 0x0001)) {
				// Days are written when non-zero or as the fallback, e.g. an all-zero result with
				// every unit on reads "0 days".
				if ((0 != iDays) || !bWriteComma) {
					if (bWriteComma)
						sFriendlyString = sFriendlyString + " ";
					if (1 == iDays)
						sFriendlyString = sFriendlyString + iDays + " " + DurationNames.sDay;
					else
						sFriendlyString = sFriendlyString + iDays + " " + DurationNames.sDays;
				}
			}
		
			// invert the display string
			if (bInvert)
				sFriendlyString = sFriendlyString + " overdue";
		
			return sFriendlyString;
		}
		
		// Summary:
		//     Converts the current instance to a more user friendly string.
		//
		// Parameters:
		//   pCulture:
		//     The culture to use when converting the current instance to a more user friendly
		//     string.
		//
		//   sCurrencyPrefix:
		//     The currency prefix to use when converting the current instance to a more
		//     user friendly string.  This parameter is not used for a duration object.
		//
		// Returns:
		//     Returns a more user friendly string representation of this instance.
		public override string ToFriendlyString (CultureInfo pCulture, string sCurrencyPrefix)
		{
			string sOwnerAddressBookKey = "";
			// Empty keys are passed for both owners, so the names come from the default localized
			// strings or the English fallbacks below.
			return this.ToFriendlyString (pCulture, sCurrencyPrefix, MxDuration.GetDurationNames (sOwnerAddressBookKey, sOwnerAddressBookKey));
		}
		
		// Summary:
		//     Converts the current instance to a more user friendly string.
		//
		// Returns:
		//     Returns a more user friendly string representation of this instance.
		public override string ToFriendlyString ()
		{
			string sNoCulture = "";
			return this.ToFriendlyString (MxField.createCulture (sNoCulture), sNoCulture);
		}

		// Summary:
		//     Gets the duration unit names for a specific user.
		//
		// Parameters:
		//   OwnerAddressBookKey:
		//     A global address book key.
		//
		//   OwnerAddressBookUserId:
		//     A user's address book key.
		//
		// Returns:
		//     Returns a duration names object containing all the user specific duration
		//     names.  For example, years, months, days.
		public static MxDurationNames GetDurationNames (string OwnerAddressBookKey, string OwnerAddressBookUserId)
		{
			var names = new MxDurationNames ();
			var dict = MxAbObject.GetCustomizedSharedStrings (OwnerAddressBookKey, OwnerAddressBookUserId);
		
			string sDay = "day";
			string sDays = "days";
			string sMonth = "month";
			string sMonths = "months";
			string sYear = "year";
			string sYears = "years";
			// Any name missing from the localized table falls back to the English default.
			if (dict ["MetricDayNameSingular"] != null)
				sDay = dict ["MetricDayNameSingular"];
			if (dict ["MetricDayNamePlural"] != null)
				sDays = dict ["MetricDayNamePlural"];
			if (dict ["MetricMonthNameSingular"] != null)
				sMonth = dict ["MetricMonthNameSingular"];
			if (dict ["MetricMonthNamePlural"] != null)
				sMonths = dict ["MetricMonthNamePlural"];
			if (dict ["MetricYearNameSingular"] != null)
				sYear = dict ["MetricYearNameSingular"];
			if (dict ["MetricYearNamePlural"] != null)
				sYears = dict ["MetricYearNamePlural"];
			names.sDay = sDay;
			names.sDays = sDays;
			names.sMonth = sMonth;
			names.sMonths = sMonths;
			names.sYear = sYear;
			names.sYears = sYears;
			return names;
		}
		
		#endregion

		#region Properties
		
		// Summary:
		//     Gets or sets the value of the duration represented by this instance of the
		//     MxDuration class. The Value property represents the number of days between
		//     the current date and the duration date.
		public int Value
		{
			set { SetValue (value); }
			get { return m_iDays; }
		}

		// Summary:
		//     Gets a value indicating whether the value of the Duration data member is null.
		public override bool IsNull { get { return false; } }

		#endregion
	}
}
