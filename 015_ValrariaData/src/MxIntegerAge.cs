using System;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
	// Summary:
	//     Represents a Valraria age object containing an age in days.
	[Serializable]
	public class MxIntegerAge : MxInteger
	{
		#region Constructor

		// Summary:
		//     Initializes a new instance of the MxIntegerAge class.
		//
		// Parameters:
		//   FieldName:
		//     The name of the field in a Valraria database entity.
		//
		//   ResourceId:
		//     The name of the field as defined by a Valraria resource dll.
		//
		//   MinimumValue:
		//     The minimum value acceptable for an age contained in this instance.
		//
		//   MaximumValue:
		//     The maximum value acceptable for an age contained in this instance.
		//
		//   Modifiable:
		//     This value is true if the field can be modified by client code otherwise it
		//     is false.
		public MxIntegerAge (string FieldName, string ResourceId, int MinimumValue, int MaximumValue, [MarshalAs(UnmanagedType.U1)] bool Modifiable) : base (FieldName, ResourceId, MinimumValue, MaximumValue, Modifiable)
		{
			bool bRetVal = false;

			try
			{
				// Until StartDate is set, the age is the stored integer; setting a start date
				// switches the age to one computed from the dates.
				m_calculateFromDate = false;
				m_startDate = DateTime.Now;
				m_today = DateTime.Now;

				bRetVal = true;
			}
			finally { if (!bRetVal) Dispose(true); }
		}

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
		//     Converts the current instance to a more user friendly string.
		//
		// Parameters:
		//   pCulture:
		//     The culture to use when converting the current instance to a more user friendly
		//     string.
		//
		//   sCurrencyPrefix:
		//     The currency prefix to use when converting the current instance to a more
		//     user friendly string.  This parameter is not used for an age object.
		//
		// Returns:
		//     Returns a more user friendly string representation of this instance.
		public override string ToFriendlyString (CultureInfo pCulture, string sCurrencyPrefix) {
			string sNothing = "";
			return this.ToFriendlyString (pCulture, sCurrencyPrefix, MxDuration.GetDurationNames (sNothing, sNothing));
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
		//     user friendly string.  This parameter is not used for an age object.
		//
		//   DurationNames:
		//     An object containing custom names for the duration unit. i.e. years, month,
		//     days.
		//
		// Returns:
		//     Returns a more user friendly string representation of this instance.
		public override string ToFriendlyString (CultureInfo pCulture, string sCurrencyPrefix, MxDurationNames DurationNames)
		{
			// This is the default age in days.
			int iAgeInDays = m_iValue;
		
			// We may opt to calculate a duration ourselves based on today's date.
			if (m_calculateFromDate)
			{
				// The cast truncates toward zero, so a partial day does not count, e.g. 2.9 days
				// shows as 2.
				try { iAgeInDays = (int) (m_today - m_startDate).TotalDays; }
				catch (Exception) { iAgeInDays = 0; }
			}
		
			// This is where the code is written.
			bool bInvert = false;
		
			// We store (-) negative due dates explicitly to display an (-) overdue action.
			if (iAgeInDays < 0)
			{
				iAgeInDays = -iAgeInDays;
				bInvert = true;
			}
		
			// Not using MxDuration as the supplied value is for age not one day
			// before a certain date.  In this case, 14 years is 14 years.
			string sFriendlyString = "";
			if (bInvert)
				sFriendlyString = "(-) ";
		
			// Write the number followed by days.
			string sMetric;
			if (1 == iAgeInDays)
				sMetric = DurationNames.sDay;
			else
				sMetric = DurationNames.sDays;
			// Singular is used only for exactly 1; a value of 0 takes the plural name.
			sFriendlyString = sFriendlyString + iAgeInDays + " " + sMetric;
			if (bInvert)
				sFriendlyString = sFriendlyString + " overdue";
		
			return sFriendlyString;
		}

		// Summary:
		//     Converts the current instance to a string.
		//
		// Returns:
		//     Returns a string representation of this instance.
		public override string ToString ()
		{
			// Get the number of (+) positive days to today (not including today).
			int iAgeInDays = m_iValue;
			if (m_calculateFromDate) {
				try {
					// Must use the same formula as ToFriendlyString, so both show the same day
					// count.
					iAgeInDays = (int) (m_today - m_startDate).TotalDays;
				}
				catch (Exception) { iAgeInDays = 0; }
			}
		
			return iAgeInDays.ToString ();
		}
		
		#endregion

		#region Properties
		
		// Summary:
		//     Sets the start date of the age object. The age is then calculated based on
		//     the number of days between this start date and the current date.
		public string StartDate
		{
			set {
				try {
					// Text that cannot be parsed is ignored, leaving the previous start date and
					// mode as they were.
					var startDate = DateTime.Parse (value, CultureInfo.InvariantCulture);
					m_startDate = startDate;
					m_calculateFromDate = true;
				}
				catch (Exception) { }
			}
		}
		
		// Summary:
		//     Sets today's date.
		public DateTime TodaysDate { set { m_today = value; } }

		#endregion

		#region Fields

		internal bool m_calculateFromDate;
		internal DateTime m_startDate;
		internal DateTime m_today;

		#endregion
	}
}
