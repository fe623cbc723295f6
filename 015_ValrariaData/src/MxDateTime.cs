using System;
using System.Globalization ;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
	// Summary:
	//     Represents a Valraria date time object containing a date value and a time.
	[Serializable]
	public class MxDateTime : MxField
	{
		#region Virtual methods from Object
		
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
			// Only the managed branch runs the local cleanup; both branches always reach the base
			// so the key is released on every path.
			if (disposing)
			{
				try { DoNothing (); }
				finally { base.Dispose (true); }
			}
			else
				base.Dispose (false);
		}
		
		#endregion

		#region Constructor

		#region MxDateTime (For Valraria Database Fields)

		// Summary:
		//     Initializes a new instance of the MxDateTime class.
		//
		// Parameters:
		//   FieldName:
		//     The name of the field in a Valraria database entity.
		//
		//   ResourceId:
		//     The name of the field as defined by a Valraria resource dll.
		//
		//   NullPossible:
		//     This value is true if the field contains a null value otherwise it is false.
		//
		//   Modifiable:
		//     This value is true if the field can be modified by client code otherwise it
		//     is false.
		public MxDateTime (string FieldName, string ResourceId, [MarshalAs(UnmanagedType.U1)] bool NullPossible, [MarshalAs(UnmanagedType.U1)] bool Modifiable) : base()
		{
			// Stays false unless every assignment below completes, so the finally block disposes a
			// half-built instance instead of leaking its key.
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
				// Date and time start empty rather than null, so Value reads as an empty string
				// and IsNull is true until something is set.
				m_sDate = "";
				m_sTime = "";
				m_bNoYear = false;
				m_bIsNullPossible = NullPossible;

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
		
		#endregion
		
		#region Fields
	
		// Valraria mail merge date and time.
		public static string MxDateTimePattern { get { return "yyyy-MM-dd,HH:mm"; } }
		
		// Valraria mail merge date.
		public static string MxDatePattern { get { return "yyyy-MM-dd"; } }
		
		// Valraria mail merge time.
		public static string MxTimePattern { get { return "HH:mm"; } }
		
		internal bool m_bNoYear;
		private string m_sDate;
		private string m_sTime;
		private bool m_bIsNullPossible;
		/// <summary>
		/// Stored dates equal to MinValue or MaxValue with no time count as empty in Value, so both
		/// strings act as placeholder dates as well as bounds.
		/// </summary>
		internal static string MinValue = "1900-01-01";
		internal static string MaxValue = "2050-12-31";
		// The stored form of "no date" (it holds its own name).
		internal const string NO_DATE_CHR2 = "NO_DATE_CHR2";
		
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
		//     user friendly string.
		//
		//   bUseShortFormat:
		//     This value is true if the input culture's short date pattern is to be used
		//     otherwise the input culture's long date pattern.
		//
		// Returns:
		//     Returns a more user friendly string representation of this instance.
		public override string ToFriendlyString (CultureInfo pCulture, string sCurrencyPrefix, [MarshalAs(UnmanagedType.U1)] bool bUseShortFormat)
		{
			// The long pattern is the default; the short pattern replaces it only when
			// bUseShortFormat is true.
			string sDateTimePattern = pCulture.DateTimeFormat.LongDatePattern;
			if (bUseShortFormat)
				sDateTimePattern = pCulture.DateTimeFormat.ShortDatePattern;
			// Remove superfluous Day of Week. e.g. 'dddd, '
			sDateTimePattern = sDateTimePattern.Replace ("dddd", "").Replace ("gggg", "").Trim (", ".ToCharArray ());
			return this.ToFriendlyStringCustomFormat (pCulture, sDateTimePattern);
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
		//     user friendly string.
		//
		// Returns:
		//     Returns a more user friendly string representation of this instance.
		public override string ToFriendlyString (CultureInfo pCulture, string sCurrencyPrefix) {
			string sNoDayOfWeek = "";
			// Removes the weekday and era tokens, then trims leftover commas and spaces from both
			// ends, e.g. "dddd, MMMM d, yyyy" becomes "MMMM d, yyyy".
			string sDateTimePattern = pCulture.DateTimeFormat.LongDatePattern.Replace ("dddd", sNoDayOfWeek).Replace ("gggg", sNoDayOfWeek).Trim (", ".ToCharArray ());
			return this.ToFriendlyStringCustomFormat (pCulture, sDateTimePattern);
		}
		
		// Summary:
		//     Converts the current instance to a more user friendly string.
		//
		// Returns:
		//     Returns a more user friendly string representation of this instance.
		public override string ToFriendlyString () { return this.ToFriendlyString (new System.Globalization.CultureInfo ("te-ST", false)); }

		// Summary:
		//     Converts the current instance to a more user friendly string.
		//
		// Parameters:
		//   pCulture:
		//     The culture to use when converting the current instance to a more user friendly
		//     string.
		//
		//   sCustomDateFormat:
		//     The format used when converting the current instance to a more user friendly
		//     string.
		//
		// Returns:
		//     Returns a more user friendly string representation of this instance.
		public string ToFriendlyStringCustomFormat (CultureInfo pCulture, string sCustomDateFormat)
		{
			string sFriendlyString = "";
			try
			{
				// Careful!  Testing on 'Value.Length' need not always test
				// 'm_sDate.Length'.
				if (m_bNoYear || m_sDate.StartsWith ("0000-"))
				{
					// Year-less dates are stored as MM-DD or with a "0000-" prefix, and neither
					// parses as a DateTime, so a placeholder year is put in before parsing.
					string sTempDate = m_sDate;
					string sTempDate2 = sTempDate;
					int index = sTempDate.IndexOf (" ");
					if (index > 1)
						sTempDate2 = "2000" + m_sDate.Substring (0, index - 1);
					DateTime date2 = DateTime.Parse (sTempDate2, CultureInfo.InvariantCulture);
					// This branch ignores sCustomDateFormat and always shows weekday, month and
					// day without a year.
					sFriendlyString = date2.ToString ("dddd, MMMM dd", pCulture);
				}
				else
				{
					// First test if the current instance has a non-zero date as this may
					// be true even if the instance has a zero date.  In this case,
					// 'TryParse' and 'ToString' will work.
					DateTime d = DateTime.Now;
					// Parses Value rather than m_sDate, so a time-only instance gets the
					// placeholder date that Value supplies; text that does not parse yields an
					// empty string.
					if (DateTime.TryParse (Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
						sFriendlyString = d.ToString (sCustomDateFormat, pCulture);
					else
						sFriendlyString = "";
				}
			}
			catch (Exception) { sFriendlyString = ""; }
		
			// Notice how 'sCustomDateFormat' could have contained either a comma or a
			// dash.  However, to keep the user interface clean, we replace any comma with
			// a space.
			return sFriendlyString.Replace (",", " ");
		}
		
		// Summary:
		//     Converts the current instance to a string.
		//
		// Returns:
		//     Returns a string representation of this instance.
		public override string ToString ()
		{
			return Value;
		}
		
		#endregion

		#region Properties
		
		// Summary:
		//     Gets the value of the field represented by this instance of the MxDateTime
		//     class. The property value uses the following format: YYYY-MMM-DD hh:mm:ss.
		// 
		// Summary:
		//     Sets the value of the field represented by this instance of the MxDateTime
		//     class.
		public string Value {
			get {
				// An empty date, or one equal to either placeholder bound, reads as null only
				// while no time is set.
				if ((0 == m_sDate.Length) || (0 == m_sDate.CompareTo (MxDateTime.MinValue)) || (0 == m_sDate.CompareTo (MxDateTime.MaxValue)))
				{
					if (0 == m_sTime.Length)
						return "";
				}

				// This branch returns the stored date, even a placeholder bound, once a time is
				// present.
				if (m_sDate.Length > 0)
				{
					if (0 < m_sTime.Length)
						return m_sDate + " " + m_sTime;
					return m_sDate;
				}

				// Only reached with an empty date; a bare time is given a placeholder date so the
				// result still has the "date time" shape.
				string sValue = "";
				if (0 < m_sTime.Length)
				{
					if (m_bNoYear)
						sValue = MxDateTime.MinValue + " " + m_sTime;
					else
						sValue = MxDateTime.MaxValue + " " + m_sTime;
				}
				return sValue;
			}
			set {
				// validate date and time
				checkModifiable ();
				// The five flags ask for validation, full parsing, date, time and a reset to the
				// placeholder date before the new value is applied.
				SetValue (value, true, true, true, true, true);
			}
		}

		// Summary:
		//     Gets a value indicating whether the value of the data member DateTime is null.
		public override bool IsNull { get { return Value.Length == 0; } }

		// Summary:
		//     Gets or sets the value of the date from the current instance of the MxDateTime
		// class.
		public string DateValue
		{
			get { return m_sDate; }
			set {
				// validate date
				checkModifiable ();
				// Validates and sets only the date; the time is left unchanged.
				SetValue (value, true, false, true, false, false);
			}
		}

		// The time appended to the last day of a date range so that the whole day is included
		// (ZeroTime appends the start of a day the same way).
		internal const string m_strEndOfDayTime = " 23:59";

		// A date that compares unequal to every real date.
		internal const string MxNoneDate = "MxNoneDate";

		// Today's date, formatted as DateTime.ToString() formats it.
		internal static string MxToday { get { return DateTime.Today.ToString (); } }

		/// <summary>
		/// The upper bound of a date range as the data objects compare it: a date with no time gets
		/// the end of the day, a date with a time keeps it; both in "yyyy-MM-dd HH:mm". An empty or
		/// unparsable value is returned unchanged.
		/// </summary>
		internal static string ConvertFromSQLTimestamp (string DateValue)
		{
			if (string.IsNullOrEmpty (DateValue))
				return DateValue;
			DateTime date;
			if (!DateTime.TryParse (DateValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				return DateValue;
			if (DateValue.IndexOf (':') < 0)
				return date.ToString (MxDatePattern, CultureInfo.InvariantCulture) + m_strEndOfDayTime;
			return date.ToString ("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
		}
		// These forward to ConvertFromSQLTimestamp.
		internal static string DBDateFixup (string DateValue) { return ConvertFromSQLTimestamp (DateValue); }
		internal static string ParseDateTime (string DateValue) { return ConvertFromSQLTimestamp (DateValue); }
		internal static string Parse (string DateValue) { return ConvertFromSQLTimestamp (DateValue); }

		/// <summary>
		/// A date typed in the user's culture, as "yyyy-MM-dd"; an empty or unparsable value is
		/// returned unchanged.
		/// </summary>
		internal static string ConvertFromLocaleToACTDateFormat (string DateValue)
		{
			DateTime date;
			if (string.IsNullOrEmpty (DateValue) || !DateTime.TryParse (DateValue, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
				return DateValue;
			return date.ToString (MxDatePattern, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A date and time typed in the user's culture, as "yyyy-MM-dd HH:mm" with its time kept;
		/// an empty or unparsable value is returned unchanged.
		/// </summary>
		internal static string FormattedDateRetainTime (string DateValue)
		{
			DateTime date;
			if (string.IsNullOrEmpty (DateValue) || !DateTime.TryParse (DateValue, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
				return DateValue;
			return date.ToString ("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
		}

		// Summary:
		//     Appends a zero time value to a date.
		//
		// Parameters:
		//   DateValue:
		//     A string containing a date value.
		//
		// Returns:
		//     Returns a string containing the input date with a zero time value appended.
		public static string ZeroTime (string DateValue)
		{
			// Null and empty inputs come back unchanged, so a missing date never becomes a bare "
			// 00:00".
			if (!string.IsNullOrEmpty (DateValue)) {
				return (DateValue + " 00:00");
			}
			return (DateValue);
		}
		
		// Summary:
		//     Gets or sets the value of the time from the current instance of the MxDateTime
		//     class.
		public string TimeValue
		{
			get { return m_sTime; }
			set {
				// validate time
				checkModifiable ();
				// Only the time part is read and stored; CheckFull is false, so the date part of
				// the input is not parsed.
				SetValue (value, true, false, false, true, false);
			}
		}
		
		// Summary:
		//     Gets a value indicating whether the value of the DateTime data member is a
		//     null value.  A value of 1 indicates a null value is possible and a value of
		//     0 indicates a null value is not possible.
		public int NullPossible { get { return m_bIsNullPossible ? 1 : 0; } }

		#endregion

		#region Helper Properties
		
		// Summary:
		//     Sets both the the date and the time values on the MxDateTime instance but
		//     does not validate the date or time values before the update.  An exception
		//     will be thrown if the data being set is not in ISO format.
		//
		// Parameters:
		//   value:
		//     The date and time value to set in string representation. The format should
		//     be consistent with ISO 8601 format.
		internal string ValueNoCheck
		{
			set {
				// do not validate date and time
				SetValue (value, false, true, true, true, true);
			}
		}

		// Summary:
		//     Sets the date value of the MxDateTime instance from a full value without
		//     validation.
		//
		// Parameters:
		//   value:
		//     The string representation of both the date and the time value to set.  The
		//     format should be consistent with ISO 8601 format.
		internal string FullDateValueNoCheck
		{
			set {
				// do not validate date
				SetValue (value, false, false, true, false, false);
			}
		}
		
		// Summary:
		//     Sets the time value of the MxDateTime instance without validation.
		//
		// Parameters:
		//   value:
		//     The string representation of the time value on the MxDateTime instance.
		internal string FullTimeValueNoCheck
		{
			set {
				// do not validate time, the full value is passed
				SetValue (value, false, true, false, true, false);
			}
		}
	
		// Summary:
		//     Sets the date value of the MxDateTime instance without validation.
		//
		// Parameters:
		//   value:
		//     The string representation of the date value on the MxDateTime instance.
		internal string DateValueNoCheck
		{
			set {
				// do not validate date
				SetValue (value, false, false, true, false, false);
			}
		}
	
		// Summary:
		//     Sets the time value of the MxDateTime instance without validation.
		//
		// Parameters:
		//   value:
		//     The string representation of the time value on the MxDateTime instance.
		internal string TimeValueNoCheck
		{
			set {
				// do not validate time
				SetValue (value, false, false, false, true, false);
			}
		}

		#endregion

		#region Methods
		
		// Summary:
		//     Calculates the number of minutes between two dates.
		//
		// Parameters:
		//   From:
		//     A string representation of a date value following ISO 8601.
		//
		//   Until:
		//     A string representation of a date value following ISO 8601.
		//
		// Returns:
		//     Returns the number of minutes between two dates, or zero if either date
		//     is null or empty.
		internal static int MinutesDifference (string From, string Until)
		{
			// An empty or null value on either side gives 0, not an exception; unparsable text
			// still throws from DateTime.Parse.
			if (null != From && 0 < From.Length)
			{
				if (null != Until && 0 < Until.Length)
				{
					DateTime dateFrom = DateTime.Parse (From, CultureInfo.InvariantCulture);
					DateTime dateUntil = DateTime.Parse (Until, CultureInfo.InvariantCulture);
					TimeSpan minutesDiff = dateUntil - dateFrom;
					// The result rounds to the nearest minute and is negative when Until is
					// earlier than From; Convert.ToInt32 throws on overflow.
					return Convert.ToInt32 (minutesDiff.TotalMinutes);
				}
			}
			return 0;
		}

		// A date value moved by a number of minutes, in the "date time" form Value gives and
		// SetValue reads back; an empty value stays empty.
		internal static string AddMinutes (string DateValue, int Minutes)
		{
			if (null == DateValue || 0 == DateValue.Length)
				return "";
			DateTime date = DateTime.Parse (DateValue, CultureInfo.InvariantCulture);
			return date.AddMinutes (Minutes).ToString (MxDatePattern + " " + MxTimePattern, CultureInfo.InvariantCulture);
		}

		// A date value as the database compares it in searches, in MxDatePattern; an empty value
		// stays empty.
		internal static string ToSearchString (string DateValue)
		{
			if (null == DateValue || 0 == DateValue.Length)
				return "";
			DateTime date = DateTime.Parse (DateValue, CultureInfo.InvariantCulture);
			return date.ToString (MxDatePattern, CultureInfo.InvariantCulture);
		}

		// Summary:
		//     Prepends 'T' to a time value if such a time for a Valraria 8.5 and later
		//     database has been setup.
		//
		// Parameters:
		//   DateValue:
		//     A string containing a date value without the 'T' leader.
		//
		// Returns:
		//     Returns a string containing the input date with a 'T' predefixed to the time
		//     value.
		internal static string PrepareTimeValraria85 (string DateValue)
		{
			string _DateValue = DateValue;
			try
			{
				// This block runs only when the value has no colon, and then the parsed date is
				// rebuilt as "YYYY-MM-DD  T" with two spaces.
				if (0 > DateValue.IndexOf (":"))
				{
					if (DateValue.IndexOf (":") == 0)
					{
						DateValue = DateValue.Substring (2);
						DateTime now = DateTime.Now;
						DateValue = now.ToString ("yyyy-MM-dd") + "-" + DateValue;
					}
					var dateValue = DateTime.Parse (DateValue, CultureInfo.InvariantCulture);
					var month = dateValue.Month;
					var year = dateValue.Year;
					_DateValue = year.ToString ("0000") + "-" + month.ToString ("00");
					var day = dateValue.Day;
					_DateValue = _DateValue + "-" + day.ToString ("00");
					_DateValue = _DateValue + "  T";
				}
			}
			catch (Exception) {
				// Every parse failure is rethrown as the field exception, carrying the value built
				// up to that point.
				throw new MxDateTimeIsValidException ("PrepareTimeValraria85: " + _DateValue);
			}
			return _DateValue;
		}
		
		// Summary:
		//     Validates and sets the DateTime object whether or not validation is required.
		//
		// Parameters:
		//   Value:
		//     A string containing an indeterminate value.
		//
		//   CheckValid:
		//     This value is true if the Value is to be checked for validity otherwise it is
		//     false.
		//
		//   CheckFull:
		//     This value is true if the Value is to be checked as a full date and time otherwise
		//     it is false.
		//
		//   CheckDate:
		//     This value is true if the Value is to be checked as a date otherwise it is
		//     false.
		//
		//   CheckTime:
		//     This value is true if the Value is to be checked as a time otherwise it is
		//     false.
		//
		//   IsDefault:
		//     This value is true if the date and time are to be set to the MinDate value
		//     otherwise nothing is to be done.
		private void SetValue (string Value, [MarshalAs(UnmanagedType.U1)] bool CheckValid, [MarshalAs(UnmanagedType.U1)] bool CheckFull, [MarshalAs(UnmanagedType.U1)] bool CheckDate, [MarshalAs(UnmanagedType.U1)] bool CheckTime, [MarshalAs(UnmanagedType.U1)] bool IsDefault)
		{
			// Nothing to do when the value has not changed.
			if (null != Value)
			{
				// If the new value equals what is already stored for the parts being set, nothing
				// is changed or validated, so repeated assignments are no-ops.
				if (CheckDate)
				{
					if (CheckTime)
					{
						if (0 == Value.CompareTo ((m_sDate + " " + m_sTime).Trim ()))
							return;
					}
					else if (0 == Value.CompareTo (m_sDate))
						return;
				}
				else if (CheckTime)
				{
					if (0 == Value.CompareTo (m_sTime))
						return;
				}
			}

			// Null always clears both parts; an empty string clears them only when the field
			// allows null, otherwise it goes on to validation.
			if (null == Value || (m_bIsNullPossible && 0 == Value.Length)) { m_sDate = ""; m_sTime = ""; return; }

			// The reset runs before validation, so a value that later fails validation still
			// leaves the placeholder date and an empty time behind.
			if (IsDefault) {
				if (m_bNoYear)
					m_sDate = MxDateTime.MinValue;
				else
					m_sDate = MxDateTime.MaxValue;
				m_sTime = "";
			}
		
			if (CheckValid && CheckDate && 0 == Value.Length && !m_bIsNullPossible)
				throw new MxDateTimeIsNullPossibleException (InternalFieldName);
		
			int iValueLength = Value.Length;
			int iDateLength, iTimeLength;
			// The date ends at a space, or at the comma of MxDateTimePattern.
			int iDateAt = Value.IndexOfAny (new char[] { ' ', ',' });
		
			// Get the portion of the input string that is associated with the date.
			if (CheckDate || CheckFull) {
				// Index of the first dash, which is the length of the year, e.g. 4 for
				// "2024-05-06" and 2 for a year-less "05-06".
				iDateLength = Value.IndexOf ("-", StringComparison.Ordinal);
				int iDateLength2 = -1;
				if (iValueLength > iDateLength + 1) {
					iDateLength2 = Value.IndexOf ("-", iDateLength + 1, StringComparison.Ordinal);
					if (CheckValid) {
						try {
							// With a year, years before 1900 are rejected; a year part that is not
							// numeric also throws, and the catch turns that into the same
							// exception.
							if (!m_bNoYear && 1900 > Convert.ToInt32 (Value.Substring (0, iDateLength)))
								throw new MxDateTimeIsValidException (InternalFieldName);
						}
						catch (Exception) {
							throw new MxDateTimeIsValidException (InternalFieldName);
						}
					}
				}
		
				bool bDateFormat = true;

				// A date without a year, MM-DD.
				if (m_bNoYear && 2 == iDateLength)
				{
					// A year-less MM-DD input gets the "0000-" prefix so the offsets below work
					// just as they do for YYYY-MM-DD.
					Value = "0000-" + Value;
					iValueLength = Value.Length;
					iDateAt = Value.IndexOfAny (new char[] { ' ', ',' });
				}
				else if ((4 == iDateLength && 7 == iDateLength2)) {
					// YYYY-MM-DD as ValueLength may not be 10 if time is null.
				}
				else
				{
					// Fail!  YYYY-MM-DD
					bDateFormat = false;
				}
				
				// The date must fill exactly 10 characters, either the whole value or the text
				// before the first space; year-less dates keep only the MM-DD part.
				if (bDateFormat && (10 == iValueLength || 10 == iDateAt)) {
					if (CheckDate) {
						if (m_bNoYear)
							m_sDate = Value.Substring (5, 5);
						else
							m_sDate = Value.Substring (0, 10);
					}
				}
				else if (CheckValid)
					throw new MxDateTimeIsValidException (InternalFieldName);
			}
		
			// Get the section of the string that represents the time.
			if (!CheckTime && !CheckFull)
				return;
		
			// Skip past any space to the time.
			int iTimeAt = 0;
			// With no space in the input, the time is assumed to start at index 0, which is the
			// case for time-only input.
			if (0 < iDateAt)
				iTimeAt = iDateAt + 1;
		
			// Fail if less than HH:MM
			if (iTimeAt + 3 >= iValueLength) {
				if (CheckValid)
					throw new MxDateTimeIsValidException (InternalFieldName);
				return;
			}
		
			// Find where the colon is as this is our indicator that the time section
	        // follows (there's a one to two digit hour value before the colon).
			var iTimeColon = Value.IndexOf (":", iTimeAt, StringComparison.Ordinal);
			int iTimeColon2 = -1;     // default for times like (5:00)
			if (iTimeColon + 1 < iValueLength)
				iTimeColon2 = Value.IndexOf (":", iTimeColon + 1, StringComparison.Ordinal);
			// Unlike most other failures here, a missing colon throws even when CheckValid is
			// false.
			if (iTimeColon < 0)
			{
				// Fail!  No colon, thus no 'time'
				throw new MxDateTimeIsValidException (InternalFieldName);
			}
		
			// Test for both hours and seconds.
			iTimeLength = iTimeColon - iTimeAt;
			if (iTimeLength > 2)
			{
				// Fail!  Time of form (hhh:mm) too many hours, two of them at max
				throw new MxDateTimeIsValidException (InternalFieldName);
			}
		
			// We don't want to be tricky and allow a user to enter in "13:30,"
			// e.g. Test for seconds section and an invalid second throws an exception
			// for DateTime.Parse.
			if (0 < iTimeColon2) {
				// A second colon up to three places past the first marks seconds, and the rest of
				// the input is stored as the time without further checks.
				if ((iTimeColon2 > iTimeColon) && (iTimeColon2 - iTimeColon <= 3)) {
					// Success! 'Time' includes seconds and passes.
					if (CheckTime)
					m_sTime = Value.Substring (iTimeAt, iValueLength - iTimeAt);
					return;
				}
		
				if (CheckValid)
					throw new MxDateTimeIsValidException (InternalFieldName);
				return;
			}
		
			// Did the user forget to enter in the seconds? assume ":00" rather than be nice.
			if (iTimeColon + 3 <= Value.Length) {
				// HH:mm gets ":00" appended, e.g. "9:30" becomes "9:30:00"; any characters after
				// the minutes are dropped.
				if (CheckTime)
				m_sTime = Value.Substring (iTimeAt, iTimeLength + 3) + ":00";
				return;
			}
			
			if (CheckValid)
				throw new MxDateTimeIsValidException (InternalFieldName);
		}
		#endregion
	}
}
