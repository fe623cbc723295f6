/*
 * Schema for a non-assignable numeric field holding a duration in seconds or days, rendered as
 * human-readable text. DoDisplayValue picks the renderer from the precision and the format. With
 * no format it gives automatic week, day, hour and minute text. With a format it gives a
 * calendar-based year, month and day breakdown measured back from the current time of the anchor
 * date field or of the access context. Only the constructor that takes a field definition resolves
 * an anchor, by reading a bracketed duration formula. Label words come from a list built once per
 * instance.
 */
using Valraria.Model.Access;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model
{
	public class DurationSchema : NumericSchema
	{
		public override string ValrariaType => @"DURATION";

		/// <summary>
		/// Date field whose clock supplies "now" for formatted day durations; when null, the access
		/// context's clock is used.
		/// </summary>
		private DateTimeSchema anchor;
		public DateTimeSchema Anchor
		{
			get { return anchor; }
			protected set { anchor = value; }
		}

		private string method;
		public string Method
		{
			get { return method; }
			set { method = value; }
		}

		private string format;
		public string Format
		{
			get { return format; }
			set { format = value; }
		}

		private DurationPrecission precission;
		public DurationPrecission Precission
		{
			get { return precission; }
			set { precission = value; }
		}

		public DurationSchema(IAccessContext ctx, FieldCode code, DurationPrecission precission)
			: base(ctx, code)
		{
			// The field is never assignable. The label list is cleared so DurationStrings builds
			// it on first use.
			Assignable = false;
			Anchor = null;
			Precission = precission;
			Method = CalculateMethod.StdMethod;
			Format = null;
			durationStrings = null;
		}

		public DurationSchema(IAccessContext ctx, FieldCode code, DateTimeSchema anchor, DurationPrecission precission)
			: base(ctx, code)
		{
			Assignable = false;
			Anchor = anchor;
			Precission = precission;
			Method = CalculateMethod.StdMethod;
			Format = null;
			durationStrings = null;
		}

		/// <summary>
		/// Precision is always days here; method and format come from the definition, the anchor
		/// from its duration formula, and Count is the only aggregation offered.
		/// </summary>
		public DurationSchema(IAccessContext ctx, MxMultiValueSchema parent, FieldCode code, UdfDefinitionRecord def)
			: base(ctx, code, def)
		{
			Assignable = false;
			Anchor = ResolveAnchor(parent, def);
			Precission = DurationPrecission.Days;
			Method = def.CalculationMethod;
			Format = def.Format;
			durationStrings = null;
			Aggregatable = new string[] { CalculateMethod.Count, };
		}

		#region object

		public override bool Equals(object obj)
		{
			// Reference equality short-circuits; otherwise the base schema decides, which keeps
			// GetHashCode consistent with Equals.
			if (this == obj) return true;
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		#endregion object

		/// <summary>
		/// No operators are offered by default for duration fields.
		/// </summary>
		public override string[] GetDefaultOperators()
		{
			return new string[] { };
		}

		public override T CreateObject<T>()
		{
			// The as cast yields null when T cannot hold a Duration.
			return new Duration(this) as T;
		}
        public override string GetDisplayValue(INumeric o)
        {
            // A missing value and a renderer that returns null both display as an empty string.
            if (ModelHelpers.HasValue(o))
            {
                return DoDisplayValue(o.Value) ?? "";
            }
            return "";
        }

        #region queries and operators

        public string DoDisplayValue(double value)
		{
			// Seconds precision has no formatted renderer, so a seconds field with a format gives
			// null; precisions other than seconds and days also give null.
			switch (Precission)
			{
				case DurationPrecission.Seconds:
					if (Format == null)
					{
						return Seconds2AutoDisplayValue(value, 2);
					}
					else
					{
						return null;
					}

				case DurationPrecission.Days:
					if (Format == null)
					{
						return Days2AutoDisplayValue(value, 2);
					}
					else
					{
						// The reference "now" comes from the anchor's date-time context when an
						// anchor was resolved, otherwise from the access context.
						if (Anchor != null)
							return Days2DisplayValue(value, Anchor.DateTimeContext.Now, Format, Method);
						else
							return Days2DisplayValue(value, AContext.DateTimeContext.Now, Format, Method);
					}
			}
			return null;
		}

		public override void GetAttributes(Attributes attrb)
		{
			// Any precision other than seconds is reported as DAYS.
			switch (Precission)
			{
				case DurationPrecission.Seconds:
					attrb.SetValue(@"PRECISSION", @"SECONDS");
					break;
				default:
					attrb.SetValue(@"PRECISSION", @"DAYS");
					break;
			}
			if (Anchor != null)
				attrb.SetValue(@"ANCHOR", Anchor.Code.FID);
			else
				attrb.SetValue(@"ANCHOR", null);
			attrb.SetValue(@"METHOD", Method);
			// A null or empty format is reported as AUTO, matching the automatic rendering in
			// DoDisplayValue.
			if (string.IsNullOrEmpty(Format))
				attrb.SetValue(@"FORMAT", @"AUTO");
			else
				attrb.SetValue(@"FORMAT", Format);
		}

		/// <summary>
		/// Splits a second count into weeks, days, hours, minutes and seconds, keeping at most
		/// depth nonzero units, largest first. Example: 90061 gives 0 weeks, 1 day, 1 hour, and
		/// stops at depth 2 with "1 day 1 hour".
		/// </summary>
		public string Seconds2AutoDisplayValue(double value, int depth = 2)
		{
			List<string> results = new List<string>();
			double weeks = Math.Floor(value / (7 * 24 * 3600));
			// More than 52 whole weeks and more than 4 whole weeks each return a fixed phrase
			// instead of a breakdown.
			if (weeks > 52) return "few decades";
			if (weeks > 4) return "many years";
			if (weeks != 0)
			{
				if (weeks > 1) results.Add(string.Format("{0:F1} weeks", weeks));
				else if (weeks == 1) results.Add("1 week");
			}
			// Zero units add nothing, so depth counts only the units actually shown.
			if (results.Count == depth) return string.Join(@" ", results);
			double days = Math.Floor((value - weeks * 7 * 24 * 3600) / (24 * 3600));
			if (days > 1) results.Add(string.Format("{0:F0} days", days));
			else if (days == 1) results.Add("1 day");
			if (results.Count == depth) return string.Join(@" ", results);
			double hours = Math.Floor((value - weeks * 7 * 24 * 3600 - days * 24 * 3600) / 3600);
			if (hours > 1) results.Add(string.Format("{0:F0} hours", hours));
			else if (hours == 1) results.Add("1 hour");
			if (results.Count == depth) return string.Join(@" ", results);
			double minutes = Math.Floor((value - weeks * 7 * 24 * 3600 - days * 24 * 3600 - hours * 3600) / 60);
			if (minutes > 1) results.Add(string.Format("{0:F0} minutes", minutes));
			else if (minutes == 1) results.Add("1 minute");
			if (results.Count == depth) return string.Join(@" ", results);
			double seconds = Math.Floor(value - weeks * 7 * 24 * 3600 - days * 24 * 3600 - hours * 3600 - minutes * 60);
			if (seconds > 1) results.Add(string.Format("{0:F0} seconds", seconds));
			else if (seconds == 1) results.Add("1 second");
			else results.Add(@"");
			// With no nonzero unit, the single empty entry makes the result an empty string.
			return string.Join(@" ", results);
		}

		/// <summary>
		/// Uses the same scheme for a day count, with only weeks and days, and floor drops any
		/// fractional day. For example 10 gives 1 week and 3 days, rendered as "1 week 3 days".
		/// </summary>
		public string Days2AutoDisplayValue(double value, int depth = 2)
		{
			List<string> results = new List<string>();
			double weeks = Math.Floor(value / 7);
			if (weeks > 52) return "few decades";
			if (weeks > 4) return "many years";
			if (weeks != 0)
			{
				if (weeks > 1) results.Add(string.Format("{0:F1} weeks", weeks));
				else if (weeks == 1) results.Add("1 week");
			}
			if (results.Count != depth)
			{
				double days = Math.Floor((value - weeks * 7));
				if (days > 1) results.Add(string.Format("{0:F0} days", days));
				else if (days == 1) results.Add("1 day");
			}
			return string.Join(@" ", results);
		}

		/// <summary>
		/// Builds text such as "1 year 2 months 3 days" from the format: YM shows all three parts,
		/// Years only years, Days only days, and any other format no parts. A negative value is a
		/// future interval, marked by a "Now + " prefix and a " (future)" suffix.
		/// </summary>
		public string Days2DisplayValue(double value, DateTime today, string format, string calculateMethod)
		{
			int months = 0;
			int years = 0;
			bool b = false;
			bool isYears = format == DurationHelpers.YM || format == DurationHelpers.Years;
			bool isMonths = format == DurationHelpers.YM;
			bool isDays = format == DurationHelpers.YM || format == DurationHelpers.Days;
			// With the Age method the interval is lengthened by six months, so the year count
			// rises half a year before the full anniversary.
			bool deducted = calculateMethod == CalculateMethod.Age;
			if (isYears || isMonths)
			{
				//
				// do our own rounding/calculation - for months and year, DateTime simplify calculations
				//
				DateTime start = today;
				DateTime next = today;
				// A positive value counts back from today to get start, and a negative one counts
				// forward to get next, so next is the later date. On an out-of-range exception the
				// catch keeps whatever date was assigned before the throw, at worst today.
				if (value >= 0)
				{
					try
					{
						start = today.AddDays(-value);
						if (deducted) start = start.AddMonths(-6);
					}
					catch { }
				}
				else
				{
					try
					{
						value = -value;
						b = true;
						next = today.AddDays(value);
						if (deducted) next = next.AddMonths(6);
					}
					catch { }

				}
				// Year, month and day differences are first taken field by field. They are then
				// borrowed downward when next falls earlier in the year or month than start.
				bool startIsEarlierThenNextDayInMonth = next.Day >= start.Day;
				bool startDateIsEarlierThanNextInYear = next.Month > start.Month || (next.Month == start.Month && startIsEarlierThenNextDayInMonth);
				years = next.Year - start.Year;
				months = next.Month - start.Month;
				//
				// calculate days korrectly when needed
				//
				value = next.Day - start.Day;
				// Borrow a year when next's month and day come before start's, which turns a
				// negative month difference positive.
				if (startDateIsEarlierThanNextInYear == false)
				{
					//
					// need to reduce the interval
					//
					years--;
					months += 12;
				}
				// Borrow a month and count days from start's day of month in the month before
				// next, clamped to that month's length. Example: start on day 20 and next on day 5
				// two months later gives 1 month, then 15 days if the middle month has 30 days.
				if (startIsEarlierThenNextDayInMonth == false)
				{
					//
					// Now need to reduce the interval, and still have the correct number of days in second interval.
					// this requires that the previous month is computed, and now days is days ine the start month.
					//
					months--;
					try
					{
						DateTime prevMonth = next.AddMonths(-1);
						int daysInMonth = DateTime.DaysInMonth(prevMonth.Year, prevMonth.Month);
						prevMonth = new DateTime(prevMonth.Year, prevMonth.Month,
							start.Day <= daysInMonth ? start.Day : daysInMonth);
						value = (next - prevMonth).Days;
					}
					catch { }
				}
			}
			else if (value < 0)
			{
				// For the days-only formats the value stays the raw day count, made positive for a
				// future interval.
				value = -value;
				b = true;
			}
			//
			// format
			// 
			string prefix = "";
			if (b) prefix = @"Now + ";
			bool any = false;
			if (isYears)
			{
				// Years are shown when nonzero, or as zero when years is the only requested part.
				if (years != 0 || (!isMonths && !isDays))
				{
					prefix += years + " " + (years == 1 ? DurationStrings[4] : DurationStrings[5]);
					any = true;
				}
			}
			if (isMonths)
			{
				// Months are shown when nonzero, or when nothing is shown yet and days are not
				// requested.
				if (months != 0 || (!any & !isDays))
				{
					if (any) prefix += " ";
					prefix += months + " " + (months == 1 ? DurationStrings[2] : DurationStrings[3]);
					any = true;
				}
			}
			// Days are shown when nonzero or when nothing else was shown, so a zero interval still
			// reads as zero days; F0 rounds any fractional day count.
			if ((isDays)
				&& (value != 0 || any == false))
			{
				if (any) prefix += " ";
				prefix += value.ToString(@"F0") + " " + (value == 1 ? DurationStrings[0] : DurationStrings[1]);
				any = true;
			}
			if (b) prefix += " (future)";
			return prefix;
		}

		/// <summary>
		/// Label words by index: 0 day, 1 days, 2 month, 3 months, 4 year, 5 years;
		/// Days2DisplayValue relies on this order.
		/// </summary>
		protected List<string> durationStrings;

		/// <summary>
		/// Built on first access and reused afterwards; each constructor nulls the backing field,
		/// so every instance builds its own list.
		/// </summary>
		public List<string> DurationStrings
		{
			get
			{
				if (durationStrings == null)
				{
					string day = @" day";
					string days = @" days";
					string month = @" month";
					string months = @" months";
					string year = @"year";
					string years = @"years";
					durationStrings = new List<string>();
					durationStrings.Add(day);
					durationStrings.Add(days);
					durationStrings.Add(month);
					durationStrings.Add(months);
					durationStrings.Add(year);
					durationStrings.Add(years);
				}
				return durationStrings;
			}
		}

		#endregion queries and operators

		/// <summary>
		/// Reads the field's duration formula and accepts it only if wrapped in square brackets.
		/// Two space-separated numbers are parsed to look up a type id, whose property on parent
		/// becomes the anchor. Three parts starting with DateOver name a formula field by their
		/// second part. Any other shape, any parse or lookup exception, or a property that is not a
		/// date schema gives null.
		/// </summary>
		public DateTimeSchema ResolveAnchor(MxMultiValueSchema parent, UdfDefinitionRecord def)
		{
			if (def == null) return null;
			try
			{
				string f = AContext.UdfDefinitionAccess.ReadDurationFormulaById(UdfDefinition.ClientType, UdfDefinition.TypeId);
				if (string.IsNullOrEmpty(f)) return null;
				if (!f.StartsWith(@"[") || !f.EndsWith(@"]"))
				{
					return null;
				}
				f = f.Substring(1, f.Length - 2);
				string[] elements = f.Split(' ');

				if (elements.Length == 2)
				{
					ulong ct = ulong.Parse(elements[0]);
					uint mi = uint.Parse(elements[1]);
					// A zero type id means no match, so the result stays null.
					var t = AContext.UdfDefinitionAccess.ReadTypeIdByDataMachineId(ct, mi);
					if (t != 0)
					{
						return parent.GetProperty(UdfDefinitionRecord.TypeId2Code(t)) as DateTimeSchema;
					}
				}
				else if (elements.Length == 3 && elements[0] == @"DateOver")
				{
					return ResolveFormulaField(parent, elements[1]) as DateTimeSchema;
				}
			}
			catch { }
			return null;
		}

		/// <summary>
		/// Maps a fixed set of formula names to the property of parent with the same name; any
		/// other name gives null.
		/// </summary>
		internal static MxFieldSchema ResolveFormulaField(MxMultiValueSchema parent, string formula)
		{
			switch (formula)
			{
				case @"FirstBirthDateTime":
					return parent.GetProperty(@"FirstBirthDateTime");
				case @"FirstStartDate":
					return parent.GetProperty(@"FirstStartDate");
				case @"FirstWentToDate":
					return parent.GetProperty(@"FirstWentToDate");
				case @"LastBirthDateTime":
					return parent.GetProperty(@"LastBirthDateTime");
				case @"LastWentToDate":
					return parent.GetProperty(@"LastWentToDate");
				case @"SecondLastStartDate":
					return parent.GetProperty(@"SecondLastStartDate");
				case @"SecondLastWentToDate":
					return parent.GetProperty(@"SecondLastWentToDate");
				case @"StartDate":
					return parent.GetProperty(@"StartDate");
				case @"WentToDate":
					return parent.GetProperty(@"WentToDate");
				case @"BirthDate":
					return parent.GetProperty(@"BirthDate");
			}
			return null;
		}
	}
}
