using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using RenvaZa;
using Valraria.Data;

namespace Valraria.Wireless
{
	/// <summary>
	/// Reads a saved search string into the conditions the prompt dialog edits: one ValueSet per field tested in a
	/// group, with the group's match-all setting and the values of its conditions. The data layer's reader
	/// (MxSearchString) walks the string and hands each condition to the Do* methods here.
	/// </summary>
	public class SearchStringParser : MxSearchString
	{
		private readonly ValrariaDataAccess mda;
		private readonly string ownerType;
		private readonly string searchString;
		private readonly Stack<bool> groups = new Stack<bool>();

		public SearchStringParser(ValrariaDataAccess mda, string ownerType, string searchString)
		{
			this.mda = mda;
			this.ownerType = ownerType;
			this.searchString = searchString ?? "";
			ValueSetArray = new ArrayList();
		}

		/// <summary>The conditions read (ValueSet items), in the order the search string names them.</summary>
		public ArrayList ValueSetArray { get; set; }

		/// <summary>Reads the search string; throws MxProcessSearchStringException when it can't be read.</summary>
		public void SetFilters()
		{
			ValueSetArray = new ArrayList();
			groups.Clear();
			InitString(searchString);
			SetFiltersGeneric();
		}

		protected override string VerifyField(string sField, int iOpCode, ref MxFieldInfo fldInfo)
		{
			fldInfo = null;
			return sField;
		}

		protected override void DoStartFilter(int iType)
		{
			groups.Push(iType == 1);
		}

		protected override void DoEndFilter()
		{
			if (groups.Count > 0)
				groups.Pop();
		}

		private bool MatchAll
		{
			get { return groups.Count == 0 || groups.Peek(); }
		}

		/// <summary>Adds a value to the condition on <paramref name="fieldCode"/> of the current group (a new one when
		/// the last condition tests another field or the other way).</summary>
		private void Add(string fieldCode, string fieldName, string op, ValueRange value, bool bNeg)
		{
			ValueSet last = ValueSetArray.Count > 0 ? (ValueSet)ValueSetArray[ValueSetArray.Count - 1] : null;
			if (last == null || last.FieldCode != fieldCode || last.IsEqual == bNeg || last.Operator != op || last.DoMatchAll != MatchAll)
			{
				last = new ValueSet { FieldCode = fieldCode, FieldName = fieldName, IsEqual = !bNeg, DoMatchAll = MatchAll, Operator = op };
				ValueSetArray.Add(last);
			}
			last.Values.Add(value);
		}

		protected override void DoKeyFilter(string sKeyValue)
		{
			Add("KEY", "KEY", "KEY", new ValueRange(sKeyValue, sKeyValue), false);
		}

		protected override void DoEqualFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
		{
			Add(sField, sFriendlyField, "EQ", new ValueRange(sSearch, sSearch), bNeg);
		}

		protected override void DoLikeFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
		{
			Add(sField, sFriendlyField, "LIKE", new ValueRange(sSearch, ""), bNeg);
		}

		protected override void DoRangeFilter(string sFriendlyField, string sField, string sMin, string sMax, bool bNeg)
		{
			Add(sField, sFriendlyField, "RANGE", new ValueRange(sMin, sMax), bNeg);
		}

		protected override void DoEqualFilterUDF(string sFieldKey, string sSearch, bool bNeg)
		{
			Add(START_UDF_KEY + sFieldKey, sFieldKey, "EQ", new ValueRange(sSearch, sSearch), bNeg);
		}

		protected override void DoLikeFilterUDF(string sFieldKey, string sSearch, bool bNeg)
		{
			Add(START_UDF_KEY + sFieldKey, sFieldKey, "LIKE", new ValueRange(sSearch, ""), bNeg);
		}

		protected override void DoRangeFilterUDF(string sFieldKey, string sMin, string sMax, bool bNeg)
		{
			Add(START_UDF_KEY + sFieldKey, sFieldKey, "RANGE", new ValueRange(sMin, sMax), bNeg);
		}

		protected override void DoAgeRangeFilterUDF(string sFieldKey, string sSearch, string sDateMin, string sDateMax, bool bNeg)
		{
			string[] ages = (sSearch ?? "").Split(new[] { ',' }, 2);
			Add(START_UDF_KEY + sFieldKey, sFieldKey, "AGERANGE",
				new ValueRangeAge(sDateMin, sDateMax, ages[0], ages.Length > 1 ? ages[1] : ""), bNeg);
		}

		#region Predefined dates

		// The predefined (rolling) date codes and the keys of their texts.
		private static readonly string[,] PredefinedDates =
		{
			{ DateTodayCode, "TODAY" }, { DateTomorrowCode, "TOMORROW" }, { DateYesterdayCode, "YESTERDAY" },
			{ DateAfterTodayCode, "AFTERTODAY" }, { DateBeforeTodayCode, "BEFORETODAY" }, { DateBeforeTomorrowCode, "BEFORETOMORROW" },
			{ DateThisWeekCode, "THISWEEK" }, { DateLastWeekCode, "LASTWEEK" }, { DateNextWeekCode, "NEXTWEEK" }, { DateWeek2DateCode, "WEEK2DATE" },
			{ DateThisMonthCode, "THISMONTH" }, { DateLastMonthCode, "LASTMONTH" }, { DateNextMonthCode, "NEXTMONTH" }, { DateMonth2DateCode, "MONTH2DATE" },
			{ DateYear2DateCode, "YEAR2DATE" }, { DateFiscalYear2DateCode, "FISCALYEAR2DATE" },
			{ DateCurrentFiscalYearCode, "CURFISCALYEAR" }, { DateCurrentFiscalQuarterCode, "CURFISCALQ" }, { DateCurrentCalendarYearCode, "CURCALYEAR" },
			{ DateLastFiscalYearCode, "LASTFISCALYEAR" }, { DateLastFiscalQuarterCode, "LASTFISCALQ" }, { DateLastCalendarYearCode, "LASTCALYEAR" },
			{ DateNextFiscalYearCode, "NEXTFISCALYEAR" }, { DateNextFiscalQuarterCode, "NEXTFISCALQ" }, { DateNextCalendarYearCode, "NEXTCALYEAR" },
			{ DateLast30DaysCode, "LAST_30_DAYS" }, { DateLast60DaysCode, "LAST_60_DAYS" }, { DateLast90DaysCode, "LAST_90_DAYS" },
			{ DateLast180DaysCode, "LAST_180_DAYS" }, { DateLast365DaysCode, "LAST_365_DAYS" },
			{ DateLast2MonthsCode, "LAST_2_MONTHS" }, { DateLast3MonthsCode, "LAST_3_MONTHS" }, { DateLast6MonthsCode, "LAST_6_MONTHS" }, { DateLast12MonthsCode, "LAST_12_MONTHS" },
			{ DateNext30DaysCode, "NEXT_30_DAYS" }, { DateNext60DaysCode, "NEXT_60_DAYS" }, { DateNext90DaysCode, "NEXT_90_DAYS" },
			{ DateNext180DaysCode, "NEXT_180_DAYS" }, { DateNext365DaysCode, "NEXT_365_DAYS" },
			{ DateNext2MonthsCode, "NEXT_2_MONTHS" }, { DateNext3MonthsCode, "NEXT_3_MONTHS" }, { DateNext6MonthsCode, "NEXT_6_MONTHS" }, { DateNext12MonthsCode, "NEXT_12_MONTHS" }
		};

		/// <summary>Every predefined date code, and its "no year" form, with its text.</summary>
		public static NameValueCollection GetPredefinedDateList(StrResourceMgr strResMgr)
		{
			NameValueCollection list = new NameValueCollection();
			for (int i = 0; i < PredefinedDates.GetLength(0); i++)
			{
				string key = "GEN_SEARCH_CONST_" + PredefinedDates[i, 1];
				list.Add(PredefinedDates[i, 0], strResMgr.GetString(-1, key, true));
				list.Add(GetNoYearCodeFromRegularCode(PredefinedDates[i, 0]), strResMgr.GetString(-1, key + "_NO_YEAR", true));
			}
			return list;
		}

		/// <summary>The text of a predefined date code (regular or "no year"); null when the value is no such code.</summary>
		public static string GetPredefinedDateText(string code)
		{
			StrResourceMgr strResMgr = HttpContext.Current == null || HttpContext.Current.Session == null ? null
				: HttpContext.Current.Session["StringResourceManager"] as StrResourceMgr;
			for (int i = 0; i < PredefinedDates.GetLength(0); i++)
			{
				string key = "GEN_SEARCH_CONST_" + PredefinedDates[i, 1];
				if (code == PredefinedDates[i, 0])
					return strResMgr == null ? key : strResMgr.GetString(-1, key, true);
				if (code == GetNoYearCodeFromRegularCode(PredefinedDates[i, 0]))
					return strResMgr == null ? key + "_NO_YEAR" : strResMgr.GetString(-1, key + "_NO_YEAR", true);
			}
			return null;
		}

		#endregion
	}

	/// <summary>Writes the prompt dialog's conditions back into a search string, with the data layer's builder.</summary>
	public class AdvancedSearch
	{
		private readonly ValrariaDataAccess mda;

		public AdvancedSearch(ValrariaDataAccess mda)
		{
			this.mda = mda;
		}

		/// <summary>The conditions (ValueSet items) joined with AND when <paramref name="matchAll"/>, else with OR;
		/// the values of one condition joined as the condition says.</summary>
		public string ConstructFieldsSearchString(bool matchAll, ArrayList valueSets)
		{
			List<string> conditions = new List<string>();
			foreach (ValueSet vs in valueSets)
			{
				List<string> values = new List<string>();
				foreach (ValueRange value in vs.Values)
					values.Add(Condition(vs, value));
				if (values.Count == 1)
					conditions.Add(values[0]);
				else if (values.Count > 1)
					conditions.Add(vs.DoMatchAll ? MakeAND(values.ToArray()) : MakeOR(values.ToArray()));
			}
			if (conditions.Count == 0)
				return "";
			return matchAll ? MxSearchString.MakeAND(conditions.ToArray()) : MxSearchString.MakeOR(conditions.ToArray());
		}

		private static string MakeAND(string[] parts) { return MxSearchString.MakeAND(parts); }

		private static string MakeOR(string[] parts) { return MxSearchString.MakeOR(parts); }

		private static string Condition(ValueSet vs, ValueRange value)
		{
			string field = vs.FieldCodeClean;
			bool neg = !vs.IsEqual;
			if (vs.Operator == "KEY")
				return MxSearchString.MakeKEY(value.NonQuotedTo.Length > 0 ? value.NonQuotedTo : value.NonQuotedFrom);
			ValueRangeAge age = value as ValueRangeAge;
			if (age != null && vs.Operator == "AGERANGE")
			{
				string ages = age.AgeFrom + "," + age.AgeTo;
				return neg ? MxSearchString.MakeNAGERANGE(field, ages, age.NonQuotedFrom, age.NonQuotedTo)
					: MxSearchString.MakeAGERANGE(field, ages, age.NonQuotedFrom, age.NonQuotedTo);
			}
			if (vs.Operator == "LIKE")
				return neg ? MxSearchString.MakeNLIKE(field, value.NonQuotedFrom) : MxSearchString.MakeLIKE(field, value.NonQuotedFrom);
			if (vs.Operator == "EQ" || !value.IsToSet() || value.NonQuotedFrom == value.NonQuotedTo)
			{
				// a list item's code is its To; a typed value is its From
				string v = value.NonQuotedTo.Length > 0 ? value.NonQuotedTo : value.NonQuotedFrom;
				return neg ? MxSearchString.MakeNEQ(field, v) : MxSearchString.MakeEQ(field, v);
			}
			return neg ? MxSearchString.MakeNRANGE(field, value.NonQuotedFrom, value.NonQuotedTo)
				: MxSearchString.MakeRANGE(field, value.NonQuotedFrom, value.NonQuotedTo);
		}
	}
}
