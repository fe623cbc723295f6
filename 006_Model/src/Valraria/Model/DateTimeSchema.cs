using System;
using System.Globalization;
using Valraria.Model.Access;

namespace Valraria.Model
{
	/// <summary>
	/// Values of DateTimeSchema.AllowDate and AllowTime: a negative value means the part is not
	/// allowed.
	/// </summary>
	public static class DateTimePart
	{
		public const int Off = -1;
		public const int On = 1;
	}

	/// <summary>
	/// Schema of a date, time or date-and-time field. Its date-time context tells the time zone of the
	/// user and whether the database stores UTC; the static helpers parse, convert and format the
	/// values that pass between the user, the query model and the database.
	/// </summary>
	public class DateTimeSchema : MxFieldSchema
	{
		public const string MxType = "DateTimeField";
		public override string ValrariaType { get { return MxType; } }

		public IDateTimeContext DateTimeContext { get; set; }

		/// <summary>A negative value means the date part is not allowed.</summary>
		public int AllowDate { get; set; }

		/// <summary>A negative value means the time part is not allowed.</summary>
		public int AllowTime { get; set; }

		public bool IgnoreYear { get; set; }

		private DateTimeEvaluator evaluator;

		/// <summary>Resolves the $NOW/$TODAY/... expressions a value of this schema may hold.</summary>
		public DateTimeEvaluator Evaluator
		{
			get { return evaluator ?? (evaluator = new DateTimeEvaluator(this, null)); }
		}

		public static string[] QueryOperators
		{
			get { return new string[] { StringTable.GetString(18245), StringTable.GetString(18241), StringTable.GetString(31543), StringTable.GetString(31550), StringTable.GetString(31430), StringTable.GetString(31426), StringTable.GetString(31438), StringTable.GetString(31434), StringTable.GetString(18253), StringTable.GetString(18249) }; }
		}

		public override string[] GetDefaultOperators()
		{
			return QueryOperators;
		}

		public DateTimeSchema(IDateTimeContext dtctx, IAccessContext ctx, FieldCode code) : base(ctx, code)
		{
			DateTimeContext = dtctx;
			Version = new VersionInfo(1, 0);
			AllowDate = DateTimePart.On;
			AllowTime = DateTimePart.On;
		}

		public DateTimeSchema(IDateTimeContext dtctx, IAccessContext ctx, FieldCode code, string name) : base(ctx, code, name)
		{
			DateTimeContext = dtctx;
			Version = new VersionInfo(1, 0);
			AllowDate = DateTimePart.On;
			AllowTime = DateTimePart.On;
		}

		public DateTimeSchema(IDateTimeContext dtctx, IAccessContext ctx, FieldCode code, UdfDefinitionRecord def) : base(ctx, code, def)
		{
			DateTimeContext = dtctx;
			Version = new VersionInfo(1, 0);
			AllowDate = DateTimePart.On;
			AllowTime = DateTimePart.On;

			Name = def.Name;
			Path = def.Path;
			AppliesTo = ClientName.ClientType2ClientName(def.ClientType);
			Nullable = true;
			Hidden = def.Inactive;
			if (def.Formula) Assignable = false;
			IgnoreYear = def.IgnoreYear;

			Aggregatable = new string[] { Aggregation.Count };

			HasSecDescriptor = true;
			if (!def.Formula)
			{
				FullAccess = def.FullAccess;
				ReadAccess = def.ReadAccess;
			}
		}

		/// <summary>
		/// IDateTimeValue and DateTimeValue get a plain value; any other T a DateTimeField.
		/// </summary>
		public override T CreateObject<T>()
		{
			if (typeof(T) == typeof(IDateTimeValue) || typeof(T) == typeof(DateTimeValue))
				return new DateTimeValue(this) as T;
			return new DateTimeField(this) as T;
		}

		public override void GetAttributes(Attributes attrb)
		{
			attrb.SetValue("date", AllowDate >= 0);
			attrb.SetValue("time", AllowTime >= 0);
			attrb.SetValue("ignoreYear", IgnoreYear);
		}

		/// <summary>
		/// A value must be a date-time value; a date where dates are not allowed, or a time where
		/// times are not allowed, fails with a message.
		/// </summary>
		public override bool Validate(IValue v, ref string msg)
		{
			var dt = v as IDateTimeValue;
			if (dt == null)
				return false;
			if (dt.Expression != null)
				return true;
			if ((dt.HasDate && AllowDate < 0) || (dt.HasTime && AllowTime < 0))
			{
				if (msg == null)
					msg = string.Format(StringTable.GetString(60745), Code.ID, dt.ToString(), ValrariaType);
				return false;
			}
			return true;
		}

		public virtual string GetDisplayValue(IDateTimeValue o)
		{
			if (!ModelHelpers.HasValue(o))
				return StringTable.GetString(17741);
			if (o.Expression != null)
				return o.Expression;
			var ci = DateTimeContext != null && DateTimeContext.CultureInfo != null ? DateTimeContext.CultureInfo : CultureInfo.InvariantCulture;
			var dt = o.Value;
			if (o.HasDate && o.HasTime)
			{
				if (DateTimeContext != null && DateTimeContext.TimeZoneInfo != null)
					ConvertTo(ref dt, DateTimeContext.TimeZoneInfo);
				return dt.ToString(DateTimeContext != null && DateTimeContext.ShortDateTimeFormat ? "g" : "f", ci);
			}
			if (o.HasDate)
				return IgnoreYear ? dt.ToString(ci.DateTimeFormat.MonthDayPattern, ci) : dt.ToString("d", ci);
			return dt.ToString("t", ci);
		}

		/// <summary>
		/// Sorts as text in time order: "yyyyMMddHHmmss" of the UTC instant, or of the calendar day
		/// for a date-only value.
		/// </summary>
		public string GetSortValue(IDateTimeValue o)
		{
			if (!ModelHelpers.HasValue(o) || o.Expression != null)
				return StringTable.GetString(17741);
			var dt = o.Value;
			if (o.HasTime && o.HasDate)
				ConvertToUtc(ref dt);
			return dt.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
		}

		#region Conversions
		/// <summary>Local values become UTC; UTC and unspecified values are left as they are.</summary>
		public static bool ConvertToUtc(ref DateTime dt)
		{
			if (dt.Kind == DateTimeKind.Local)
				dt = dt.ToUniversalTime();
			return true;
		}

		/// <summary>UTC values become local; local and unspecified values are left as they are.</summary>
		public static bool ConvertToLocal(ref DateTime dt)
		{
			if (dt.Kind == DateTimeKind.Utc)
				dt = dt.ToLocalTime();
			return true;
		}

		/// <summary>
		/// Brings a value into a zone: UTC and Local by kind, any other zone through UTC (the result
		/// is unspecified, a wall-clock time of that zone).
		/// </summary>
		public static bool ConvertTo(ref DateTime dt, TimeZoneInfo tzi)
		{
			if (tzi == null || tzi == TimeZoneInfo.Utc)
				return ConvertToUtc(ref dt);
			if (tzi == TimeZoneInfo.Local)
				return ConvertToLocal(ref dt);
			if (dt.Kind != DateTimeKind.Utc)
				dt = dt.ToUniversalTime();
			dt = TimeZoneInfo.ConvertTimeFromUtc(dt, tzi);
			return true;
		}

		/// <summary>
		/// Reads an unspecified value as a wall-clock time of the zone and turns it into UTC. Values
		/// that carry a kind already name their instant and only become UTC.
		/// </summary>
		public static bool ConvertFromZone(ref DateTime dt, TimeZoneInfo tzi)
		{
			if (dt.Kind == DateTimeKind.Unspecified && tzi != null)
			{
				dt = TimeZoneInfo.ConvertTimeToUtc(dt, tzi);
				return true;
			}
			return ConvertToUtc(ref dt);
		}

		/// <summary>Brings a value to the time basis of the database: UTC or local.</summary>
		public static bool NormalizeToDatabaseTime(ref DateTime dt, IDateTimeContext ctx)
		{
			if (ctx != null && ctx.IsDatabaseUtc)
				return ConvertToUtc(ref dt);
			return ConvertToLocal(ref dt);
		}
		#endregion

		#region Formatting
		/// <summary>
		/// ISO 8601 date and time. With the designator, UTC gets "Z" and any other zone its offset
		/// at that instant, e.g. "-05:00".
		/// </summary>
		public static string FormatWithZone(DateTime dt, TimeZoneInfo tzi, bool designator)
		{
			if (!designator)
				return dt.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
			if (tzi == null || tzi == TimeZoneInfo.Utc)
				return dt.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "Z";
			var offset = tzi.GetUtcOffset(dt);
			return dt.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
		}

		/// <summary>The form the database reads: "yyyy-MM-ddTHH:mm:ss.fff", with no zone.</summary>
		public static string FormatTime(DateTime dt)
		{
			return dt.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
		}

		public static string FormatDate(DateTime dt)
		{
			return dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		}
		#endregion

		#region Parsing
		static readonly string[] isoDateTimeFormats =
		{
			"yyyy-MM-ddTHH:mm:ss.FFFFFFFK", "yyyyMMddTHH:mm:ss.FFFFFFFK", "yyyy-MM-ddTHH:mm:ss,FFFFFFFK", "yyyyMMddTHH:mm:ss,FFFFFFFK",
			"yyyy-MM-ddTHH:mm:ssK", "yyyyMMddTHH:mm:ssK", "yyyy-MM-ddTHH:mmK", "yyyyMMddTHH:mmK", "yyyy-MM-ddTHHK", "yyyyMMddTHHK",
			"yyyy-MM-ddTHHmmss.FFFFFFFK", "yyyyMMddTHHmmss.FFFFFFFK", "yyyy-MM-ddTHHmmssK", "yyyyMMddTHHmmssK", "yyyy-MM-ddTHHmmK", "yyyyMMddTHHmmK",
			"yyyyMMddHHmmss", "yyyyMMddHHmm"
		};

		static readonly string[] isoDateFormats = { "yyyy-MM-dd", "yyyyMMdd", "yyyy-MM", "--MM-dd", "--MMdd" };

		static readonly string[] isoTimeFormats = { "THH:mm:ss.FFFFFFFK", "THH:mm:ssK", "THH:mmK", "THHmmssK", "THHmmK", "HH:mm:ss.FFFFFFF", "HH:mm:ss", "HH:mm" };

		/// <summary>
		/// Accepts the ISO 8601 forms: date and time ("2020-01-02T10:30:00Z", "20200102T103000",
		/// "20200102103000"), date alone ("2020-01-02") and time alone ("T10:30"). A date-and-time
		/// without a designator is a time of the context's zone; the result is in UTC or local time
		/// as that zone is UTC or not. A date alone keeps its calendar day.
		/// </summary>
		public static bool ParseIso(out DateTime dt, out bool hasDate, out bool hasTime, string iso, IDateTimeContext ctx)
		{
			hasDate = hasTime = false;
			dt = default(DateTime);
			if (string.IsNullOrWhiteSpace(iso))
				return false;
			iso = iso.Trim();
			var tzi = ctx != null && ctx.TimeZoneInfo != null ? ctx.TimeZoneInfo : TimeZoneInfo.Utc;
			const DateTimeStyles styles = DateTimeStyles.RoundtripKind;
			if (DateTime.TryParseExact(iso, isoDateTimeFormats, CultureInfo.InvariantCulture, styles, out dt))
			{
				hasDate = hasTime = true;
				if (dt.Kind == DateTimeKind.Unspecified)
					dt = TimeZoneInfo.ConvertTimeToUtc(dt, tzi);
				if (tzi != TimeZoneInfo.Utc)
					ConvertToLocal(ref dt);
				return true;
			}
			if (DateTime.TryParseExact(iso, isoDateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
			{
				hasDate = true;
				dt = DateTime.SpecifyKind(dt, tzi == TimeZoneInfo.Utc ? DateTimeKind.Utc : DateTimeKind.Local);
				return true;
			}
			if (DateTime.TryParseExact(iso, isoTimeFormats, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault | DateTimeStyles.RoundtripKind, out dt))
			{
				hasTime = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads stored or typed text in any invariant form ("2020-01-02", "2020-01-02 10:30",
		/// "10:30", ISO 8601), telling which parts it held. The value gets the database's kind: UTC
		/// when isUtc, local otherwise; a designator in the text is honoured first.
		/// </summary>
		public static bool TryParseAny(out DateTime dt, out bool hasDate, out bool hasTime, string text, bool isUtc)
		{
			hasDate = hasTime = false;
			dt = default(DateTime);
			if (string.IsNullOrWhiteSpace(text))
				return false;
			text = text.Trim();
			var styles = DateTimeStyles.AllowWhiteSpaces | (isUtc ? DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.AssumeLocal);
			if (DateTime.TryParseExact(text, isoDateTimeFormats, CultureInfo.InvariantCulture, styles, out dt)
				|| (DateTime.TryParse(text, CultureInfo.InvariantCulture, styles | DateTimeStyles.NoCurrentDateDefault, out dt) && (dt.Date != DateTime.MinValue.Date || dt.TimeOfDay == TimeSpan.Zero)))
			{
				hasDate = dt.Date != DateTime.MinValue.Date || !LooksLikeTime(text);
				hasTime = LooksLikeTime(text);
			}
			else if (DateTime.TryParseExact(text, isoDateFormats, CultureInfo.InvariantCulture, styles, out dt))
			{
				hasDate = true;
			}
			else if (DateTime.TryParse(text, CultureInfo.InvariantCulture, styles | DateTimeStyles.NoCurrentDateDefault, out dt))
			{
				hasTime = true;
			}
			else
				return false;
			if (!hasTime)
				dt = DateTime.SpecifyKind(dt.Date, isUtc ? DateTimeKind.Utc : DateTimeKind.Local);
			else if (isUtc)
				ConvertToUtc(ref dt);
			else
				ConvertToLocal(ref dt);
			return true;
		}

		public static bool TryParseWithFlags(out DateTime dt, out bool hasDate, out bool hasTime, string text, bool isUtc)
		{
			return TryParseAny(out dt, out hasDate, out hasTime, text, isUtc);
		}

		public static bool TryParseFallback(out DateTime dt, string text, bool isUtc)
		{
			return TryParseAny(out dt, out _, out _, text, isUtc);
		}

		public static bool TryParseFlexible(out DateTime dt, string text, bool isUtc)
		{
			return TryParseAny(out dt, out _, out _, text, isUtc);
		}

		public static bool TryParseTrimmed(out DateTime dt, string text, bool isUtc)
		{
			return TryParseAny(out dt, out _, out _, text == null ? null : text.Trim(), isUtc);
		}

		static bool LooksLikeTime(string text)
		{
			return text.IndexOf(':') >= 0 || text.IndexOf('T') > 0 || (text.Length >= 12 && text.Length <= 14 && char.IsDigit(text[0]));
		}
		#endregion
	}
}
