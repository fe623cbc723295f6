/*
 * Holds the date, time and ignore-year flags of a date-time field, together with static helpers
 * that turn ISO 8601 strings into DateTime values and back. Parsing first classifies a string as
 * date-and-time or date-only by looking for a "T". It then parses with the format table and styles
 * that the target time zone selects, and shifts the result into that zone. Formatting handles the
 * same two cases: date-and-time values are converted into the zone first, and date-only values are
 * written as they stand.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace QuaneTec.Client.Object
{
	[JsonConverter(typeof(MxObjectSchemaJsonConverter))]
	public class MxDateTimeSchema : MxSchema
	{
		#region Properties

		/// <summary>
		/// The flags are nullable so an unset value can be told apart. Reading Date, Time or
		/// IgnoreYear before it is assigned throws InvalidOperationException from Nullable.Value.
		/// </summary>
		protected bool? date;
		public bool Date
		{
			get { return date.Value; }
			set { date = value; }
		}

		protected bool? time;
		public bool Time
		{
			get { return time.Value; }
			set { time = value; }
		}

		protected bool? ignoreYear;
		public bool IgnoreYear
		{
			get { return ignoreYear.Value; }
			set { ignoreYear = value; }
		}

		#endregion Properties

		#region Constructors

		public MxDateTimeSchema(MxEnvironment env, FieldCode code)
			: base(env, code)
		{
		}

		public MxDateTimeSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
			: base(env, code, o)
		{
			MxAttribute attribute;
			// Flags come only from the entry's "attributes" object; without it all three stay
			// unset.
			if (o.TryGetProperty("attributes", out attribute))
			{
				attribute.GetValue<bool>("date", v => Date = v);
				attribute.GetValue<bool>("time", v => Time = v);
				attribute.GetValue<bool>("ignoreYear", v => IgnoreYear = v);
			}
		}

		#endregion Constructors

		#region Overrides

		public override MxObject CreateObject()
		{
			return new MxDateTime(this);
		}

		#endregion Overrides

		/// <summary>
		/// Returns false when parsing fails. On success with both date and time, dt is already
		/// shifted: a UTC zone forces Kind Utc, Local forces Kind Local, any other non-null zone
		/// converts into that zone, and a null zone leaves the parsed value as is. Date-only
		/// strings get no zone shift.
		/// </summary>
		public static bool ParseIso(out DateTime dt, out bool hasDate, out bool hasTime, string iso, TimeZoneInfo tzi)
		{
			HasDateAndTime(out hasDate, out hasTime, iso);
			if (hasDate && hasTime)
			{
				if (!ParseIso(out dt, iso, tzi))
					return false;
				if (tzi == TimeZoneInfo.Utc)
				{
					if (dt.Kind != DateTimeKind.Utc)
						ConvertToUtc(ref dt);
				}
				else if (tzi == TimeZoneInfo.Local)
				{
					if (dt.Kind != DateTimeKind.Local)
						ConvertToLocal(ref dt);
				}
				else if (tzi != null)
				{
					ConvertTo(ref dt, tzi);
				}
			}
			else if (hasDate)
			{
				if (!ParseIso(out dt, iso, tzi == TimeZoneInfo.Utc))
					return false;
			}
			else
			{
				throw new NotImplementedException();
			}
			return true;
		}

		/// <summary>
		/// Date-and-time values are converted into tzi first, then written with or without a
		/// designator as tzd says. Date-only values are written as yyyy-MM-dd with no conversion.
		/// </summary>
		internal static string ToIso(DateTime dt, bool hasDate, bool hasTime, TimeZoneInfo tzi, bool tzd)
		{
			if (hasDate && hasTime)
			{
				if (!ConvertTo(ref dt, tzi))
				{
					throw new MxException("");
				}
				return ToIso(dt, tzi, tzd);
			}
			else if (hasDate)
			{
				return ToIso(dt);
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		internal static string ToDisplayValue(DateTime dt, bool hasDate, bool hasTime, CultureInfo ci, TimeZoneInfo tzi)
		{
			if (hasDate && hasTime)
			{
				if (!ConvertTo(ref dt, tzi))
				{
					throw new MxException("");
				}
				return ToDisplayValue(dt, ci);
			}
			else if (hasDate)
			{
				return ToDisplayValue(dt, ci, false);
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Any zone other than TimeZoneInfo.Utc or TimeZoneInfo.Local goes through UTC. A null tzi
		/// reaches ConvertTimeFromUtc, which throws ArgumentNullException.
		/// </summary>
		internal static bool ConvertTo(ref DateTime dt, TimeZoneInfo tzi)
		{
			if (tzi == TimeZoneInfo.Utc)
			{
				return ConvertToUtc(ref dt);
			}
			if (tzi == TimeZoneInfo.Local)
			{
				return ConvertToLocal(ref dt);
			}
			return ConvertToTimeZone(ref dt, tzi);
		}

		/// <summary>
		/// Only Local values are shifted; Utc and Unspecified values keep their clock reading. The
		/// method returns true in every case.
		/// </summary>
		internal static bool ConvertToUtc(ref DateTime dt)
		{
			if (dt.Kind == DateTimeKind.Local)
			{
				dt = dt.ToUniversalTime();
			}
			return true;
		}

		/// <summary>
		/// Mirror of ConvertToUtc: only Utc values are shifted to local time.
		/// </summary>
		internal static bool ConvertToLocal(ref DateTime dt)
		{
			if (dt.Kind == DateTimeKind.Utc)
			{
				dt = dt.ToLocalTime();
			}
			return true;
		}

		/// <summary>
		/// ConvertTimeFromUtc reads its input as UTC, so a value of any other kind is first moved
		/// to UTC.
		/// </summary>
		internal static bool ConvertToTimeZone(ref DateTime dt, TimeZoneInfo tzi)
		{
			if (dt.Kind != DateTimeKind.Utc)
			{
				dt = dt.ToUniversalTime();
			}
			dt = TimeZoneInfo.ConvertTimeFromUtc(dt, tzi);
			return true;
		}

		/// <summary>
		/// "2020-01-02T10:00" gives date and time, "T10:00" gives time only, and "2020-01-02" gives
		/// date only. The "T" search is case-sensitive, while the leading check trims spaces and
		/// ignores case.
		/// </summary>
		internal static void HasDateAndTime(out bool hasDate, out bool hasTime, string iso)
		{
			if (iso.Contains("T"))
			{
				hasDate = !iso.Trim().StartsWith("T", StringComparison.OrdinalIgnoreCase);
				hasTime = true;
			}
			else
			{
				hasDate = true;
				hasTime = false;
			}
		}

		/// <summary>
		/// Every pattern needs a "T" time part. The patterns cover extended and basic dates, colon
		/// and compact times, and one to three fraction digits after "." or ",". The trailing K
		/// accepts a Z, an offset or nothing.
		/// </summary>
		internal static readonly string[] supportedIsoDateTimeFormats =
			{
				"yyyy-MM-ddTHH:mm:ss.fffK", "yyyyMMddTHH:mm:ss.fffK", "yyyy-MM-ddTHH:mm:ss,fffK", "yyyyMMddTHH:mm:ss,fffK",
				"yyyy-MM-ddTHH:mm:ss.ffK", "yyyyMMddTHH:mm:ss.ffK", "yyyy-MM-ddTHH:mm:ss,ffK", "yyyyMMddTHH:mm:ss,ffK",
				"yyyy-MM-ddTHH:mm:ss.fK", "yyyyMMddTHH:mm:ss.fK", "yyyy-MM-ddTHH:mm:ss,fK", "yyyyMMddTHH:mm:ss,fK",
				"yyyy-MM-ddTHH:mm:ssK", "yyyyMMddTHH:mm:ssK", "yyyy-MM-ddTHH:mmK", "yyyyMMddTHH:mmK",
				"yyyy-MM-ddTHHK", "yyyyMMddTHHK",
				"yyyy-MM-ddTHHmmss.fffK", "yyyyMMddTHHmmss.fffK", "yyyy-MM-ddTHHmmss,fffK", "yyyyMMddTHHmmss,fffK",
				"yyyy-MM-ddTHHmmss.ffK", "yyyyMMddTHHmmss.ffK", "yyyy-MM-ddTHHmmss,ffK", "yyyyMMddTHHmmss,ffK",
				"yyyy-MM-ddTHHmmss.fK", "yyyyMMddTHHmmss.fK", "yyyy-MM-ddTHHmmss,fK", "yyyyMMddTHHmmss,fK",
				"yyyy-MM-ddTHHmmssK", "yyyyMMddTHHmmssK", "yyyy-MM-ddTHHmmK", "yyyyMMddTHHmmK"
			};

		/// <summary>
		/// Fallback for compact dates such as 20200102, tried only after the general
		/// DateTime.TryParse fails.
		/// </summary>
		internal static readonly string[] supportedDateFormats =
			{
				"yyyyMMddK"
			};

		/// <summary>
		/// For zones other than UTC and Local, a time without a designator is read as wall-clock,
		/// while an offset after the "T" gives a UTC value; "2020-01-02T10:00+02:00" parses as 08:00
		/// UTC. A "Z" also gives a UTC value.
		/// </summary>
		internal static bool ParseIso(out DateTime dt, string iso, TimeZoneInfo tzi)
		{
			const DateTimeStyles dts = DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite;
			bool success;
			if (tzi == TimeZoneInfo.Utc)
			{
				// A string without a designator is read as UTC, and every result comes back with
				// Kind Utc.
				success = DateTime.TryParseExact(
					iso, supportedIsoDateTimeFormats, CultureInfo.InvariantCulture,
					dts | DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out dt);
			}
			else if (tzi == TimeZoneInfo.Local)
			{
				// A string without a designator is read as local time. Without AdjustToUniversal,
				// the result has Kind Local.
				success = DateTime.TryParseExact(
					iso, supportedIsoDateTimeFormats, CultureInfo.InvariantCulture,
					dts | DateTimeStyles.AssumeLocal, out dt);
			}
			else
			{
				// The sign search starts at the "T", so the date's hyphens do not count:
				// "2020-01-02T10:00" has no offset, but "2020-01-02T10:00-05:00" does.
				var i = iso.IndexOf('T');
				if (i >= 0)
				{
					i = iso.IndexOfAny(new[] { '+', '-' }, i);
					if (i > 0)
					{
						return DateTime.TryParseExact(
							iso, supportedIsoDateTimeFormats, CultureInfo.InvariantCulture,
							dts | DateTimeStyles.AdjustToUniversal, out dt);
					}
				}
				// RoundtripKind keeps a "Z" value as Kind Utc and leaves an undesignated value as
				// Unspecified.
				success = DateTime.TryParseExact(
					iso, supportedIsoDateTimeFormats, CultureInfo.InvariantCulture,
					dts | DateTimeStyles.RoundtripKind, out dt);
			}
			return success;
		}

		/// <summary>
		/// Relabels the parsed ticks as Utc or Local without shifting them, so "2020-01-02" is
		/// midnight of that day either way.
		/// </summary>
		internal static bool ParseIso(out DateTime dt, string iso, bool isUtc)
		{
			var styles = DateTimeStyles.None;
			if (!DateTime.TryParse(iso, CultureInfo.InvariantCulture, styles, out dt) &&
				!DateTime.TryParseExact(iso, supportedDateFormats, CultureInfo.InvariantCulture, styles, out dt))
			{
				return false;
			}
			dt = new DateTime(dt.Ticks, isUtc ? DateTimeKind.Utc : DateTimeKind.Local);
			return true;
		}

		/// <summary>
		/// No conversion happens here, so dt must already be in tzi. For other zones, the offset is
		/// taken from tzi at dt and written as a sign plus hh:mm, because TimeSpan formatting drops
		/// the sign. An offset of -5:30 gives "-05:30", and zero gives "+00:00".
		/// </summary>
		internal static string ToIso(DateTime dt, TimeZoneInfo tzi, bool designator)
		{
			if (designator)
			{
				if (tzi == TimeZoneInfo.Utc)
				{
					return dt.ToString("yyyy-MM-ddTHH:mm:ssZ");
				}
				if (tzi == TimeZoneInfo.Local)
				{
					return dt.ToString("yyyy-MM-ddTHH:mm:sszzz");
				}

				var sb = new System.Text.StringBuilder(64);
				sb.Append(dt.ToString("yyyy-MM-ddTHH:mm:ss"));
				var ts = tzi.GetUtcOffset(dt);
				sb.Append(ts < TimeSpan.Zero ? "-" : "+");
				sb.Append(ts.ToString(@"hh\:mm"));
				return sb.ToString();
			}
			return dt.ToString("yyyy-MM-ddTHH:mm:ss");
		}

		/// <summary>
		/// Takes the culture's long date pattern without the weekday and with an unpadded day, then
		/// adds its short time. For en-US, "dddd, MMMM d, yyyy" becomes "MMMM d, yyyy h:mm tt",
		/// giving "January 2, 2020 10:00 AM". The weekday tokens are removed before dd is replaced,
		/// so they cannot turn into dd. Double spaces left by removed tokens are collapsed.
		/// </summary>
		internal static string ToDisplayValue(DateTime dt, CultureInfo ci)
		{
			string format = "";
			format += ci.DateTimeFormat.LongDatePattern.Replace("dddd", "").Replace("ddd", "").Replace("dd", "d").Trim(", ".ToCharArray());
			format += " ";
			format += ci.DateTimeFormat.ShortTimePattern;
			string ret = dt.ToString(format, ci);
			ret = ret.Replace("  ", " ");
			return ret;
		}

		internal static string ToIso(DateTime dt)
		{
			return dt.ToString("yyyy-MM-dd");
		}

		/// <summary>
		/// Date-only variant of the method above. With noYear the year tokens are also dropped, so
		/// en-US gives "January 2" instead of "January 2, 2020".
		/// </summary>
		internal static string ToDisplayValue(DateTime dt, CultureInfo ci, bool noYear)
		{
			string format = ci.DateTimeFormat.LongDatePattern.Replace("dddd", "").Replace("ddd", "").Replace("dd", "d");
			if (noYear) format = format.Replace("yyyy", "").Replace("yyyy", "").Replace("yy", "");
			format = format.Trim(", ".ToCharArray());
			string ret = dt.ToString(format, ci);
			ret = ret.Replace("  ", " ");
			return ret;
		}
	}
}
