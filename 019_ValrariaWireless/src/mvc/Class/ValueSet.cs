using System;
using System.Collections;
using System.Globalization;

namespace Valraria.Wireless
{
	/// <summary>
	/// One condition of a saved search as the prompt dialog edits it: the field it tests (code and name), whether it
	/// tests for equality or its opposite, whether all values must match, and its values (ValueRange or
	/// ValueRangeAge items).
	/// </summary>
	[Serializable]
	public class ValueSet
	{
		public ValueSet()
		{
			Values = new ArrayList();
			IsEqual = true;
			FieldCode = "";
			FieldName = "";
		}

		/// <summary>The field's code as the search string names it (a UDF's key carries its marker).</summary>
		public string FieldCode { get; set; }

		/// <summary>The field's code without the UDF marker and quotes, as the field lists know it.</summary>
		public string FieldCodeClean
		{
			get
			{
				string code = (FieldCode ?? "").Trim('"');
				int colon = code.IndexOf(':');
				if (colon >= 0 && code.StartsWith(Valraria.Data.MxSearchString.START_UDF_KEY.Substring(0, colon)))
					code = code.Substring(colon + 1).Trim('"');
				return code;
			}
		}

		public string FieldName { get; set; }

		/// <summary>False for a "not equal" / "not like" / "not in range" condition.</summary>
		public bool IsEqual { get; set; }

		/// <summary>True when every value must match (AND), false when any may (OR).</summary>
		public bool DoMatchAll { get; set; }

		/// <summary>How the condition tests its field: EQ, LIKE, RANGE, AGERANGE or KEY.</summary>
		public string Operator { get; set; }

		public ArrayList Values { get; set; }
	}

	/// <summary>A value, or a range of values, of a search condition. For list fields From is the text shown and To the
	/// item's code; for ranges From and To are the bounds. Dates are Mx dates (yyyy-MM-dd) or predefined date codes.</summary>
	[Serializable]
	public class ValueRange
	{
		public const string IgnoreYearText = "/Ignore Year";

		public ValueRange(string from, string to)
		{
			From = from ?? "";
			To = to ?? "";
		}

		public string From { get; set; }

		public string To { get; set; }

		public string NonQuotedFrom
		{
			get { return Unquote(From); }
		}

		public string NonQuotedTo
		{
			get { return Unquote(To); }
		}

		/// <summary>Whether the range has an upper bound.</summary>
		public bool IsToSet()
		{
			return NonQuotedTo.Length > 0;
		}

		/// <summary>A date range that compares day and month only (an anniversary): its codes start with the
		/// no-year marker.</summary>
		public bool IgnoreYear
		{
			get
			{
				string from = NonQuotedFrom;
				return from.Contains(IgnoreYearText)
					|| (from.StartsWith("#") && from == Valraria.Data.MxSearchString.GetNoYearCodeFromRegularCode(from));
			}
		}

		public DateTime FromDate
		{
			get { return ParseDate(NonQuotedFrom); }
		}

		public DateTime ToDate
		{
			get { return IsToSet() ? ParseDate(NonQuotedTo) : FromDate; }
		}

		internal static string Unquote(string value)
		{
			value = (value ?? "").Trim();
			if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
				value = value.Substring(1, value.Length - 2).Replace("\"\"", "\"");
			return value;
		}

		/// <summary>An Mx date ("yyyy-MM-dd", with an optional time) as a DateTime; DateTime.MinValue when it is none.</summary>
		internal static DateTime ParseDate(string mxDate)
		{
			DateTime date;
			string d = (mxDate ?? "").Trim();
			if (d.Length >= 10 && DateTime.TryParseExact(d.Substring(0, 10), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				return date;
			return DateTime.MinValue;
		}
	}

	/// <summary>A duration entered as years, months and days (each may be empty).</summary>
	[Serializable]
	public class DurationValue
	{
		public DurationValue()
		{
			years = "";
			months = "";
			days = "";
		}

		public string years { get; set; }
		public string months { get; set; }
		public string days { get; set; }

		public bool IsEmpty
		{
			get { return string.IsNullOrEmpty(years) && string.IsNullOrEmpty(months) && string.IsNullOrEmpty(days); }
		}

		/// <summary>The duration as a search string writes it: "years|months|days".</summary>
		public override string ToString()
		{
			return (years ?? "") + "|" + (months ?? "") + "|" + (days ?? "");
		}
	}

	/// <summary>A condition on an age (a duration since a date field's date): the date bounds, or a predefined date
	/// code, and the ages as "years|months|days".</summary>
	[Serializable]
	public class ValueRangeAge : ValueRange
	{
		public ValueRangeAge(string from, string to, DurationValue ageFrom, DurationValue ageTo, bool isDateRange)
			: base(from, to)
		{
			AgeFrom = ageFrom == null ? "" : ageFrom.ToString();
			AgeTo = ageTo == null || ageTo.IsEmpty ? "" : ageTo.ToString();
			IsDateRange = isDateRange;
		}

		public ValueRangeAge(string from, string to, string ageFrom, string ageTo)
			: base(from, to)
		{
			AgeFrom = ageFrom ?? "";
			AgeTo = ageTo ?? "";
		}

		public string AgeFrom { get; set; }

		public string AgeTo { get; set; }

		/// <summary>Whether the condition is a range of dates (rather than of ages).</summary>
		public bool IsDateRange { get; set; }

		public new bool IsToSet()
		{
			return AgeTo.Length > 0 || base.IsToSet();
		}
	}
}
