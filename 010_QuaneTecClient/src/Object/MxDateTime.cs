/*
 * Holds an optional DateTime with HasDate and HasTime flags, and hands ISO parsing and formatting
 * to MxDateTimeSchema's static helpers with a time zone taken from the schema environment's
 * context. Reading Value unset throws InvalidOperationException from the nullable cast.
 */
using System;

namespace QuaneTec.Client.Object
{
	/// <summary>
	/// A date, or a date and time. ISO text is read and written in the time zone of the schema's
	/// environment (UTC without one); whether a time is present follows the ISO text.
	/// </summary>
	public class MxDateTime : MxValue
	{
		public MxDateTimeSchema Schema { get; protected set; }
		protected DateTime? _value;

		public override bool HasValue { get { return _value != null; } }
		public DateTime Value { get { return (DateTime)_value; } set { _value = value; } }
		public bool HasDate { get; protected set; }
		public bool HasTime { get; protected set; }
		public override string DisplayValue { get; set; }

		/// <summary>
		/// Both flags start true until parsing or the value constructor changes them.
		/// </summary>
		public MxDateTime() { HasDate = HasTime = true; }
		public MxDateTime(MxDateTimeSchema sch) : this() { Schema = sch; }
		/// <summary>
		/// This constructor does not chain to this(), so Schema stays null and Context gives UTC.
		/// </summary>
		public MxDateTime(DateTime value, bool hasDate, bool hasTime) { Value = value; HasDate = hasDate; HasTime = hasTime; }

		protected IDateTimeContext Context { get { return Schema != null && Schema.Environment != null ? Schema.Environment.DateTimeContext : null; } }

		public bool ParseIso(string iso) { return ParseIso(iso, Context); }

		public bool ParseIso(string iso, IDateTimeContext ctx)
		{
			DateTime dt; bool hasDate, hasTime;
			// Empty text or a failed parse returns false and leaves the value and both flags as
			// they were.
			if (string.IsNullOrEmpty(iso)) return false;
			if (!MxDateTimeSchema.ParseIso(out dt, out hasDate, out hasTime, iso, ctx != null && ctx.TimeZoneInfo != null ? ctx.TimeZoneInfo : TimeZoneInfo.Utc)) return false;
			Value = dt; HasDate = hasDate; HasTime = hasTime;
			return true;
		}

		public string ToIso() { return ToIso(Context); }

		public string ToIso(IDateTimeContext ctx)
		{
			var tzi = ctx != null && ctx.TimeZoneInfo != null ? ctx.TimeZoneInfo : TimeZoneInfo.Utc;
			// The designator is written when there is no context, otherwise as the context says.
			return MxDateTimeSchema.ToIso(Value, HasDate, HasTime, tzi, ctx == null || ctx.TimeZoneDesignator);
		}

		public override void CloneTo(MxObject v)
		{
			var d = v as MxDateTime;
			if (d == null) throw new InvalidCastException();
			// Flags travel with the value, and only into an empty target.
			if (!d.HasValue && HasValue) { d.Value = Value; d.HasDate = HasDate; d.HasTime = HasTime; }
		}

		/// <summary>
		/// HasDate and HasTime are left as they were.
		/// </summary>
		public override void Clear() { _value = null; DisplayValue = null; }

		public override string ToString() { return HasValue ? ToIso() : "NoValue"; }
	}
}
