using System;
using System.Collections;
using System.Configuration;
using System.Globalization;
using System.Text;
using System.Threading;
using Valraria.Data;

namespace Valraria.Wireless
{
	/// <summary>
	/// Helpers of the mobile pages: dates in the Mx format (yyyy-MM-dd HH:mm), the culture of the pages, the date
	/// picker's texts, the remember-me cookie's password, entry types and simple list tests. (The helpers that read
	/// the address book are in MaxData.Data.cs.)
	/// </summary>
	public static partial class MaxData
	{
		public const string MxDateFormat = "yyyy-MM-dd";
		public const string MxDateTimeFormat = "yyyy-MM-dd HH:mm";

		#region Remember-me password

		/// <summary>Scrambles the password kept in the remember-me cookie with the code stored beside it (a time
		/// stamp): the UTF-8 bytes XOR the code's characters, written as hex.</summary>
		public static string EncryptString(string text, string code)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
			Scramble(bytes, code);
			StringBuilder hex = new StringBuilder(bytes.Length * 2);
			foreach (byte b in bytes)
				hex.Append(b.ToString("x2"));
			return hex.ToString();
		}

		/// <summary>The password EncryptString scrambled with the same code; "" when the text isn't one.</summary>
		public static string DecryptString(string text, string code)
		{
			text = text ?? "";
			if (text.Length % 2 != 0)
				return "";
			byte[] bytes = new byte[text.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
				if (!byte.TryParse(text.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i]))
					return "";
			Scramble(bytes, code);
			return Encoding.UTF8.GetString(bytes);
		}

		private static void Scramble(byte[] bytes, string code)
		{
			if (string.IsNullOrEmpty(code))
				return;
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] ^= (byte)code[i % code.Length];
		}

		#endregion

		#region Dates

		/// <summary>A date as an Mx date: yyyy-MM-dd.</summary>
		public static string ParseDateTimeToMxDate(DateTime date)
		{
			return date.ToString(MxDateFormat, CultureInfo.InvariantCulture);
		}

		/// <summary>A date and time as an Mx date-time (yyyy-MM-dd HH:mm); only the date when <paramref name="withTime"/>
		/// is false.</summary>
		public static string ParseDateTimeToMxDateTime(DateTime date, bool withTime)
		{
			return date.ToString(withTime ? MxDateTimeFormat : MxDateFormat, CultureInfo.InvariantCulture);
		}

		/// <summary>A date-time text in the invariant form ("yyyy-MM-dd HH:mm:ss.fff", or any form the current culture
		/// reads) as an Mx date-time.</summary>
		public static string ParseStringToMxDateTime(string value)
		{
			DateTime date;
			if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				date = DateTime.Parse(value, CultureInfo.CurrentCulture);
			return ParseDateTimeToMxDateTime(date, true);
		}

		private static DateTime ParseMx(string mx)
		{
			mx = (mx ?? "").Trim().Replace(',', ' ');
			DateTime date;
			string[] formats = { "yyyy-MM-dd HH:mm:ss", MxDateTimeFormat, MxDateFormat, "yyyy-MM-dd HH:mm:ss.fff" };
			if (DateTime.TryParseExact(mx, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				return date;
			return DateTime.Parse(mx, CultureInfo.InvariantCulture);
		}

		/// <summary>The date and time of an Mx date-time field, as text in the current culture (for DateTime.Parse).</summary>
		public static string ParseMxDateToDateTime(MxDateTime value)
		{
			return ParseMx(value.Value).ToString(CultureInfo.CurrentCulture);
		}

		/// <summary>The date of an Mx date-time field.</summary>
		public static DateTime ParseMxDateToDateOnly(MxDateTime value)
		{
			return ParseMx(value.Value).Date;
		}

		/// <summary>The date and time of an Mx date-time field (for its time of day).</summary>
		public static DateTime ParseMxDateToTimeOnly(MxDateTime value)
		{
			return ParseMx(value.Value);
		}

		public static bool IsSameDate(DateTime first, DateTime second)
		{
			return first.Date == second.Date;
		}

		/// <summary>The culture's long date pattern without its day of the week.</summary>
		public static string GetDatePatternWithoutWeekday(CultureInfo culture)
		{
			string pattern = culture.DateTimeFormat.LongDatePattern;
			foreach (string weekday in new[] { "dddd, ", "dddd ", ", dddd", " dddd", "dddd" })
				pattern = pattern.Replace(weekday, "");
			return pattern.Trim(' ', ',');
		}

		#endregion

		#region Culture and date picker

		/// <summary>The culture the pages are shown in (the request's, set by Global.BeginRequest).</summary>
		public static CultureInfo GetPortalCulture()
		{
			return Thread.CurrentThread.CurrentCulture;
		}

		public static string GetPortalCultureString()
		{
			return GetPortalCulture().Name;
		}

		private static DateTimeFormatInfo DateFormatOf(string language)
		{
			try
			{
				return CultureInfo.CreateSpecificCulture(language).DateTimeFormat;
			}
			catch (Exception)
			{
				return CultureInfo.CurrentCulture.DateTimeFormat;
			}
		}

		/// <summary>The date picker's short day names, Sunday first, comma-separated.</summary>
		public static string getDatePickerShortDayNames(string language)
		{
			return string.Join(",", DateFormatOf(language).ShortestDayNames);
		}

		public static string getDatePickerFullDayName(string language)
		{
			return string.Join(",", DateFormatOf(language).DayNames);
		}

		public static string getDatePickerFullMonthName(string language)
		{
			string[] months = DateFormatOf(language).MonthNames;
			return string.Join(",", months, 0, 12);
		}

		/// <summary>The date picker's header: the month and year pattern.</summary>
		public static string getDatePickerheaderFormat(string language)
		{
			return DateFormatOf(language).YearMonthPattern;
		}

		/// <summary>The first day of the week (0 = Sunday).</summary>
		public static int getDatePickerStartDayOfWeek(string language)
		{
			return (int)DateFormatOf(language).FirstDayOfWeek;
		}

		#endregion

		#region Settings and lists

		/// <summary>The largest document or attachment that may be uploaded, in KB (setting EmailAttachmentLimitSizeInKB;
		/// 10240 when it isn't set).</summary>
		public static int GetDocumentSizeLimit()
		{
			int limit;
			if (int.TryParse(ConfigurationManager.AppSettings["EmailAttachmentLimitSizeInKB"], out limit) && limit > 0)
				return limit;
			return 10240;
		}

		/// <summary>Whether <paramref name="list"/> holds <paramref name="item"/> (compared as text).</summary>
		public static bool isContains(IEnumerable list, object item)
		{
			if (list == null)
				return false;
			string wanted = Convert.ToString(item, CultureInfo.InvariantCulture);
			foreach (object element in list)
				if (Equals(element, item) || Convert.ToString(element, CultureInfo.InvariantCulture) == wanted)
					return true;
			return false;
		}

		#endregion

		#region Entries and activities

		public static bool IsCompany(AbEntry entry)
		{
			return entry is Company;
		}

		public static bool IsIndividual(AbEntry entry)
		{
			return entry is Individual;
		}

		public static bool IsContact(AbEntry entry)
		{
			return entry is Contact;
		}

		/// <summary>"Company", "Individual" or "Contact" ("" for another kind of entry).</summary>
		public static string GetEntryTypeString(AbEntry entry)
		{
			if (IsCompany(entry))
				return "Company";
			if (IsContact(entry))
				return "Contact";
			if (IsIndividual(entry))
				return "Individual";
			return "";
		}

		/// <summary>The calendar's icon of an appointment or task (under Content/Calendar/images), by whether it is done.</summary>
		public static string getIconUrl(Appointment appointment)
		{
			return appointment.Completed.Value != 0 ? "images/ico_appt_done.png" : "images/ico_appt.png";
		}

		public static string getIconUrl(Task task)
		{
			return task.Completed.Value != 0 ? "images/ico_task_done.png" : "images/ico_task.png";
		}

		#endregion
	}
}
